using System;
using UnityEngine;

//城市各区信息
public class MapDistrict : MonoBehaviour
{
	//每个区的UI统一设置
	public void Init()
	{
		// The name is three characters of prefix followed by the district number.
		int num = int.Parse(base.name.Substring(3));
		// The number is split into three base-4 digits, each giving one color channel in steps of
		// 0.25; for 37 that is r 0.5, g 0.25, b 0.25. Numbers from 64 upward repeat earlier
		// colors.
		int num2 = num % 4;
		int num3 = Mathf.FloorToInt(num / 4) % 4;
		int num4 = Mathf.FloorToInt(num / 16) % 4;
		this.m_PiexlColor = new Color(0.25f * num4, 0.25f * num3, 0.25f * num2);
		this.infoPos = base.transform.Find("content/infoPos").transform;
		this.m_picture = base.transform.Find("content/picture").GetComponent<UITexture>();
		if (this.m_picture != null)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.m_picture.transform);
			this.m_size.x = bounds.size.x;
			this.m_size.y = bounds.size.y;
			this.m_PicOldMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			this.m_PicOldMat.mainTexture = this.m_picture.mainTexture;
			// The copy sits one unit behind and carries the additive material; selection swaps it
			// in for the picture.
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_picture.gameObject);
			gameObject.transform.parent = this.m_picture.transform.parent;
			gameObject.transform.localPosition = this.m_picture.transform.localPosition + new Vector3(0f, 0f, 1f);
			gameObject.transform.localScale = this.m_picture.transform.localScale;
			this.m_pictureCopy = gameObject;
			this.m_pictureCopy.SetActive(false);
			if (this.m_PicSelectMat == null)
			{
				Shader shader = Shader.Find("Mobile/Particles/Additive");
				this.m_PicSelectMat = new Material(shader);
			}
			this.m_PicSelectMat.mainTexture = this.m_picture.mainTexture;
			this.m_pictureCopy.GetComponent<UITexture>().material = this.m_PicSelectMat;
			if (this.m_PicOneColorMat == null)
			{
				// The flat-color material holds this district's unique color, which isInArea
				// compares against the clicked pixel.
				Shader shader2 = Shader.Find("Custom/Unlit - OneColor");
				this.m_PicOneColorMat = new Material(shader2);
				this.m_PicOneColorMat.color = this.m_PiexlColor;
				this.m_PicOneColorMat.SetVector("_Color", this.m_PiexlColor);
			}
			this.m_PicOneColorMat.mainTexture = this.m_picture.mainTexture;
		}
		UnityEngine.Object original = ResourceSystem.Load("GUI/OutCity/DistrictInfo");
		GameObject gameObject2 = UnityEngine.Object.Instantiate(original) as GameObject;
		gameObject2.transform.parent = base.transform.Find("content").transform;
		gameObject2.transform.localPosition = this.infoPos.localPosition;
		gameObject2.transform.localScale = Vector3.one;
		this.mapName = gameObject2.transform.Find("Label_mapName").GetComponent<UILabel>();
		this.sp_lock = gameObject2.transform.Find("icon_lock").GetComponent<UISprite>();
		this.skullIcon = gameObject2.transform.Find("MonsterIn").GetComponent<UISprite>();
		this.districtNameBg = gameObject2.transform.Find("NameBg").GetComponent<UISprite>();
		this.nightMareIcon = gameObject2.transform.Find("nightMareBg").GetComponent<UISprite>();
		this.nightMareLabel = gameObject2.transform.Find("Label_nightmare").GetComponent<UILabel>();
		this.mapName.gameObject.SetActive(true);
		this.mapName.transform.localScale = new Vector3(27f, 27f, 1f);
		this.mapName.color = new Color(0.85490197f, 0.85490197f, 0.85490197f, 1f);
		this.mapName.font = LanguageSystem.Instance.titleFont;
		this.m_picZSize = base.transform.localPosition.z;

		this.setOnlyMapPicMode();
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
		return base.name.Substring(3);
	}

	public bool isInArea(Color colorOfClickPoint)
	{
		return this.comparisonColor(this.m_PiexlColor, colorOfClickPoint);
	}

	//颜色对比
	private bool comparisonColor(Color c1, Color c2)
	{
		// A tolerance of 0.02 is well below the 0.25 step between district colors, so a clicked
		// color matches at most one district.
		float num = 0.02f;
		return Mathf.Abs(c1.r - c2.r) < num && Mathf.Abs(c1.g - c2.g) < num && Mathf.Abs(c1.b - c2.b) < num;
	}

	//得到大小
	public Vector3 getSize()
	{
		return base.GetComponent<BoxCollider>().size;
	}

	public void SetSelect(bool sel)
	{
		// Locked districts never change selection, and asking for the current state does nothing.
		if (!this.ifLocked() && !this.isSelected(sel))
		{
			this.m_bIsSelect = sel;
			if (sel)
			{
				Vector3 localPosition = base.transform.localPosition;
				// Raised by 2 on z while selected and restored to the position saved in Init
				// afterwards.
				localPosition.z = this.m_picZSize - 2f;
				base.transform.localPosition = localPosition;
				this.m_pictureCopy.SetActive(true);
				this.m_picture.gameObject.SetActive(false);
			}
			else
			{
				Vector3 localPosition2 = base.transform.localPosition;
				localPosition2.z = this.m_picZSize;
				base.transform.localPosition = localPosition2;
				this.m_pictureCopy.SetActive(false);
				this.m_picture.gameObject.SetActive(true);
			}
		}
	}

	//点击打开区
	public void openMap()
	{
		// Clicks are ignored while the unlock animation plays.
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
		// Switching the panel off and on again makes it rebuild with the new material.
		UIPanel component = base.GetComponent<UIPanel>();
		if (component != null)
		{
			component.gameObject.SetActive(false);
			component.gameObject.SetActive(true);
		}
	}

	public bool ifLocked()
	{
		// The lock marker's visibility is the only record of the locked state.
		return this.sp_lock.isActiveAndEnabled;
	}

	public bool isSelected(bool bl)
	{
		return this.m_bIsSelect == bl;
	}

	public void setMapName(string str)
	{
		// District 26 shows just the given name; every other district is prefixed with its number,
		// as "3.Name".
		this.mapName.text = ((!(base.name.Substring(3) == "26")) ? (base.name.Substring(3) + "." + str) : str);
	}

	public void setLockStatus(bool ifLock)
	{
		this.sp_lock.gameObject.SetActive(ifLock);
		this.mapName.gameObject.SetActive(!ifLock);
		this.SetColorGrayed(ifLock);
		this.districtNameBg.gameObject.SetActive(!ifLock);
	}

	public void setCloudVisible(bool bl)
	{
		Transform transform = base.transform.Find("content/cloud");
		if (transform != null)
		{
			transform.gameObject.SetActive(bl);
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

		// Only for one build name: the label fades toward the screen edge and hides once it would
		// run off screen.
		if (GameClient.Instance.m_strGameName == "CARDNEW-IPHONE-CHS-INTL" && this.mapName != null)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.mapName.transform);
			int width = Screen.width;
			float x = UICamera.currentCamera.WorldToScreenPoint(this.mapName.transform.position).x;
			// Estimated half-width of the label on screen plus a 15 pixel margin.
			float num = bounds.max.x * this.mapName.transform.localScale.x * 0.58f / 2f + 15f;
			if (width - x - num < 100f)
			{
				float num3 = (width - x - num) / width;
				this.districtNameBg.alpha = num3;
				this.mapName.alpha = num3;
			}
			else if (x - num < 100f)
			{
				float num4 = (x - num) / width;
				this.districtNameBg.alpha = num4;
				this.mapName.alpha = num4;
			}
			if (x - num < 0f || x + num > width)
			{
				this.mapName.gameObject.SetActive(false);
				this.districtNameBg.gameObject.SetActive(false);
				return;
			}
			this.districtNameBg.alpha = 1f;
			this.mapName.alpha = 1f;
			if (!this.ifLocked())
			{
				this.mapName.gameObject.SetActive(true);
				this.districtNameBg.gameObject.SetActive(true);
			}
		}
	}

	private bool _backbtnNameActive(float x, float y, float width, float height)
	{
		float num = x + width;
		float num2 = x - width;
		float num3 = y + height;
		if (y - height > 224f && num3 < 335f && 
            ((num2 > 430f && num2 < 542f) || (num < 542f && num > 430f)))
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
