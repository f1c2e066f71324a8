/*
 * Drives one district tile on the out-of-city map. Init reads the district number from the
 * object's name and builds the picture's materials, including a hidden copy of the picture that
 * uses an additive material. It also attaches the info widgets from a prefab. Each district gets
 * its own flat color, painted by the one-color material, and isInArea compares the color passed in
 * for the click point against it. SetSelect swaps the picture for its copy, setLockStatus switches
 * between a lock icon with a gray picture and a name with the normal picture, and openMap hands
 * the district id to the parent OutCityUI. Init must run before any other member, since they all
 * use the fields it fills.
 */
using System;
using UnityEngine;

//城市各区信息
public class MapDistrict : MonoBehaviour
{
	//每个区的UI统一设置
	public void Init()
	{
		// The name must have three leading characters followed by the district number;
		// Substring(3) and int.Parse throw on shorter or non-numeric names.
		int districtNumber = int.Parse(base.name.Substring(3));
		// Packs the number into two bits per channel, base 4. For 26, blue is 26 % 4 = 2, green is
		// 6 % 4 = 2 and red is 1 % 4 = 1, giving (0.25, 0.5, 0.5). Numbers 0 to 63 each get a
		// different color, and higher numbers wrap around.
		int blueLevel = districtNumber % 4;
		int greenLevel = Mathf.FloorToInt(districtNumber / 4) % 4;
		int redLevel = Mathf.FloorToInt(districtNumber / 16) % 4;
		this.m_PiexlColor = new Color(0.25f * redLevel, 0.25f * greenLevel, 0.25f * blueLevel);
		// Find returns null for a missing child, so reading .transform then throws.
		this.infoPos = base.transform.Find("content/infoPos").transform;
		this.m_picture = base.transform.Find("content/picture").GetComponent<UITexture>();
		if (this.m_picture != null)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.m_picture.transform);
			this.m_size.x = bounds.size.x;
			this.m_size.y = bounds.size.y;
			// Keeps the picture's original look so that setLockStatus(false) can restore it after
			// graying.
			this.m_PicOldMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			this.m_PicOldMat.mainTexture = this.m_picture.mainTexture;
			// The copy is offset by 1 in local z and stays hidden until SetSelect(true) shows it
			// in place of the original.
			GameObject pictureCopy = UnityEngine.Object.Instantiate<GameObject>(this.m_picture.gameObject);
			pictureCopy.transform.parent = this.m_picture.transform.parent;
			pictureCopy.transform.localPosition = this.m_picture.transform.localPosition + new Vector3(0f, 0f, 1f);
			pictureCopy.transform.localScale = this.m_picture.transform.localScale;
			this.m_pictureCopy = pictureCopy;
			this.m_pictureCopy.SetActive(false);
			// Because of the null checks, a repeated Init reuses the existing materials and only
			// refreshes their texture.
			if (this.m_PicSelectMat == null)
			{
				Shader shader = Shader.Find("Mobile/Particles/Additive");
				this.m_PicSelectMat = new Material(shader);
			}
			this.m_PicSelectMat.mainTexture = this.m_picture.mainTexture;
			this.m_pictureCopy.GetComponent<UITexture>().material = this.m_PicSelectMat;
			if (this.m_PicOneColorMat == null)
			{
				Shader oneColorShader = Shader.Find("Custom/Unlit - OneColor");
				this.m_PicOneColorMat = new Material(oneColorShader);
				this.m_PicOneColorMat.color = this.m_PiexlColor;
				this.m_PicOneColorMat.SetVector("_Color", this.m_PiexlColor);
			}
			this.m_PicOneColorMat.mainTexture = this.m_picture.mainTexture;
		}
		// The child names looked up below must exist in this prefab; otherwise GetComponent runs
		// on a null result and throws.
		UnityEngine.Object original = ResourceSystem.Load("GUI/OutCity/DistrictInfo");
		GameObject districtInfo = UnityEngine.Object.Instantiate(original) as GameObject;
		districtInfo.transform.parent = base.transform.Find("content").transform;
		districtInfo.transform.localPosition = this.infoPos.localPosition;
		districtInfo.transform.localScale = Vector3.one;
		this.mapName = districtInfo.transform.Find("Label_mapName").GetComponent<UILabel>();
		this.sp_lock = districtInfo.transform.Find("icon_lock").GetComponent<UISprite>();
		this.skullIcon = districtInfo.transform.Find("MonsterIn").GetComponent<UISprite>();
		this.districtNameBg = districtInfo.transform.Find("NameBg").GetComponent<UISprite>();
		this.nightMareIcon = districtInfo.transform.Find("nightMareBg").GetComponent<UISprite>();
		this.nightMareLabel = districtInfo.transform.Find("Label_nightmare").GetComponent<UILabel>();
		this.mapName.gameObject.SetActive(true);
		this.mapName.transform.localScale = new Vector3(27f, 27f, 1f);
		this.mapName.color = new Color(0.85490197f, 0.85490197f, 0.85490197f, 1f);
		this.mapName.font = LanguageSystem.Instance.titleFont;
		// Stores the starting local z, which SetSelect offsets from and later restores.
		this.m_picZSize = base.transform.localPosition.z;

		// Every district starts in flat-color mode with lock and name hidden, so ifLocked reports
		// false until setLockStatus(true) is called.
		this.setOnlyMapPicMode();
		// The animation component only exists after this line, so initUnlockAnimation and
		// playUnlockAnimation need Init to have run first.
		this.unlock_animation = base.gameObject.AddComponent<MapPointUnlockAnimation>();
	}

	public void initUnlockAnimation(AnimationCurve curve1, AnimationCurve curve2, GameObject shineAttention)
	{
		this.unlock_animation.init(this.sp_lock, this.m_picture, curve1, curve2, shineAttention);
	}

	public void setOnlyMapPicMode()
	{
		this.sp_lock.gameObject.SetActive(false);
		this.mapName.gameObject.SetActive(false);
		this.m_picture.material = this.m_PicOneColorMat;
	}

	public void setIcons()
	{
	}

	public void playUnlockAnimation()
	{
		this.unlock_animation.play();
	}

	public string getMapId()
	{
		// Uses the same three-character prefix rule as Init and returns the number as text without
		// parsing it.
		return base.name.Substring(3);
	}

	public bool isInArea(Color colorOfClickPoint)
	{
		return this.comparisonColor(this.m_PiexlColor, colorOfClickPoint);
	}

	//颜色对比
	private bool comparisonColor(Color c1, Color c2)
	{
		float tolerance = 0.02f;
		// Each channel must differ by less than 0.02. Because levels are 0.25 apart, a color
		// matches at most one district, and a blended edge color matches none.
		return Mathf.Abs(c1.r - c2.r) < tolerance && Mathf.Abs(c1.g - c2.g) < tolerance && Mathf.Abs(c1.b - c2.b) < tolerance;
	}

	//得到大小
	public Vector3 getSize()
	{
		// Throws if the object has no BoxCollider.
		return base.GetComponent<BoxCollider>().size;
	}

	public void SetSelect(bool sel)
	{
		// Locked districts ignore selection, and requesting the current state again does nothing.
		if (!this.ifLocked() && !this.isSelected(sel))
		{
			this.m_bIsSelect = sel;
			if (sel)
			{
				Vector3 localPosition = base.transform.localPosition;
				// Moves the whole district 2 below its starting local z while selected.
				localPosition.z = this.m_picZSize - 2f;
				base.transform.localPosition = localPosition;
				this.m_pictureCopy.SetActive(true);
				this.m_picture.gameObject.SetActive(false);
			}
			else
			{
				Vector3 localPosition = base.transform.localPosition;
				localPosition.z = this.m_picZSize;
				base.transform.localPosition = localPosition;
				this.m_pictureCopy.SetActive(false);
				this.m_picture.gameObject.SetActive(true);
			}
		}
	}

	//点击打开区
	public void openMap()
	{
		// Clicks are ignored while the unlock animation plays; after opening the map, the
		// animation is reset.
		if (!this.unlock_animation.isPlaying)
		{
			base.GetComponentInParent<OutCityUI>().openMapUI(base.name.Substring(3));
			this.unlock_animation.reset();
		}
	}

	private void SetColorGrayed(bool grayed)
	{
		if (grayed)
		{
			// The gray material is created once and reused, and its texture is assigned only at
			// creation.
			if (this.m_PicGrayedMat == null)
			{
				Shader shader = Shader.Find("Custom/Unlit - ColorGrayed");
				this.m_PicGrayedMat = new Material(shader);
				this.m_PicGrayedMat.mainTexture = this.m_picture.mainTexture;
			}
			this.m_picture.material = this.m_PicGrayedMat;
			this.m_picture.material.SetFloat("_Color_Rate", 0f);
		}
		else
		{
			this.m_picture.material = this.m_PicOldMat;
		}
		UIPanel panel = base.GetComponent<UIPanel>();
		if (panel != null)
		{
			// Turning the panel's object off and on again runs its disable and enable callbacks
			// after the material swap.
			panel.gameObject.SetActive(false);
			panel.gameObject.SetActive(true);
		}
	}

	public bool ifLocked()
	{
		// Lock state is not stored separately; it is read from whether the lock sprite is active
		// and enabled.
		return this.sp_lock.isActiveAndEnabled;
	}

	public bool isSelected(bool bl)
	{
		return this.m_bIsSelect == bl;
	}

	public void setMapName(string str)
	{
		// District "26" shows the bare name, while every other district gets a number prefix. For
		// example, district 5 with "Forest" shows "5.Forest".
		this.mapName.text = ((!(base.name.Substring(3) == "26")) ? (base.name.Substring(3) + "." + str) : str);
	}

	public void setLockStatus(bool ifLock)
	{
		// Unlocking restores the original material, which replaces the one-color mode set by Init.
		this.sp_lock.gameObject.SetActive(ifLock);
		this.mapName.gameObject.SetActive(!ifLock);
		this.SetColorGrayed(ifLock);
		this.districtNameBg.gameObject.SetActive(!ifLock);
	}

	public void setCloudVisible(bool bl)
	{
		// Districts without a cloud child are left unchanged.
		Transform cloud = base.transform.Find("content/cloud");
		if (cloud != null)
		{
			cloud.gameObject.SetActive(bl);
		}
	}

	public void setCounterStatus(bool ifCounter)
	{
		this.skullIcon.gameObject.SetActive(ifCounter);
	}

	public void setNightMareStatus(bool ifNightMare)
	{
		this.nightMareIcon.gameObject.SetActive(ifNightMare);
		this.nightMareLabel.gameObject.SetActive(ifNightMare);
	}

	//文字显示的范围
	private void Update()
	{

		if (GameClient.Instance.m_strGameName == "CARDNEW-IPHONE-CHS-INTL" && this.mapName != null)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.mapName.transform);
			int width = Screen.width;
			float x = UICamera.currentCamera.WorldToScreenPoint(this.mapName.transform.position).x;
			// Estimates half the label's screen width from its bounds' right edge times its x
			// scale, with a 0.58 factor and a 15 pixel margin.
			float halfLabelWidth = bounds.max.x * this.mapName.transform.localScale.x * 0.58f / 2f + 15f;
			// Within 100 pixels of the right edge the alpha is the remaining space over screen
			// width. For example, a screen 1000 wide with x at 950 and a half width of 20 gives 30
			// / 1000 = 0.03.
			if (width - x - halfLabelWidth < 100f)
			{
				float rightFadeAlpha = (width - x - halfLabelWidth) / width;
				this.districtNameBg.alpha = rightFadeAlpha;
				this.mapName.alpha = rightFadeAlpha;
			}
			else if (x - halfLabelWidth < 100f)
			{
				float leftFadeAlpha = (x - halfLabelWidth) / width;
				this.districtNameBg.alpha = leftFadeAlpha;
				this.mapName.alpha = leftFadeAlpha;
			}
			// A label crossing either screen edge hides both the name and its background, then
			// returns early.
			if (x - halfLabelWidth < 0f || x + halfLabelWidth > width)
			{
				this.mapName.gameObject.SetActive(false);
				this.districtNameBg.gameObject.SetActive(false);
				return;
			}
			this.districtNameBg.alpha = 1f;
			this.mapName.alpha = 1f;
			// Locked districts keep the name and background hidden.
			if (!this.ifLocked())
			{
				this.mapName.gameObject.SetActive(true);
				this.districtNameBg.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Checks whether a box centred on x, y with half-extents width and height lies in a fixed
	/// screen band. Its vertical span must be strictly inside 224 to 335, and either horizontal
	/// edge must be inside 430 to 542. For example, x 400 with width 50 gives edges 350 and 450, so
	/// the right edge qualifies.
	/// </summary>
	private bool _backbtnNameActive(float x, float y, float width, float height)
	{
		float rightEdge = x + width;
		float leftEdge = x - width;
		float topEdge = y + height;
		if (y - height > 224f && topEdge < 335f && 
            ((leftEdge > 430f && leftEdge < 542f) || (rightEdge < 542f && rightEdge > 430f)))
		{
			return true;
		}
		return false;
	}

	private GameObject m_pictureCopy;

	private Material m_PicOldMat;

	private Material m_PicSelectMat;

	private Material m_PicGrayedMat;

	private Material m_PicOneColorMat;
	private const string m_strSelectShader = "Mobile/Particles/Additive";

	private const string m_strGrayedShader = "Custom/Unlit - ColorGrayed";

	private const string m_strNormalShader = "Unlit/Transparent Colored";

	private const string m_strOneColorShader = "Custom/Unlit - OneColor";

	private Color m_PiexlColor = Color.white;

	private Vector2 m_size = Vector2.one;

	private bool m_bIsSelect;

	/// <summary>
	/// Holds the starting local z of the district, not a size.
	/// </summary>
	private float m_picZSize;

	private BoxCollider box;
	[HideInInspector]
	public UILabel mapName;

	private UITexture m_picture;

	private UISprite skullIcon;

	private UISprite nightMareIcon;

	private UILabel nightMareLabel;

	private UISprite sp_lock;

	[HideInInspector]
	public UISprite districtNameBg;

	private Transform infoPos;

	private MapPointUnlockAnimation unlock_animation;

	private GameObject info;
}
