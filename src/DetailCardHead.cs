/*
 * Drives one card head widget: Create instantiates the prefab under a parent, then Init copies
 * name, race, stars, wait and fragment state from the card's base data and loads the portrait
 * asynchronously, optionally showing the skill badge and the detail icon. A null card goes to
 * InitBack, which clears the stored card and hides the portrait. The label, star and mask setters
 * write straight into their widget and skip it when it is not assigned.
 */
using System;
using UnityEngine;

public class DetailCardHead : MonoBehaviour
{
	public UITexture tex_main;

	public UILabel label_name;

	public UILabel label_wait;

	public UITexture tex_fragmentMask;

	public StarNumManager obj_stars;

	public GameObject obj_waitShow;

	public GameObject obj_Camp;

	public UITexture detail_icon;

	public GameObject skill_obj;

	public UITexture skill_icon;

	public UILabel skill_name;

	public UserCardInfo userCardInfo { get; protected set; }

	public CardData baseCardData { get; protected set; }

	public string race { get; protected set; }

	/// <summary>
	/// Hides the inherited Object.name, so assigning name through a DetailCardHead reference sets
	/// the label text, not the GameObject's name.
	/// </summary>
	public string name
	{
		set
		{
			if (label_name != null)
			{
				label_name.text = value;
			}
		}
	}

	public int wait
	{
		set
		{
			if (label_wait != null)
			{
				label_wait.text = value.ToString();
			}
		}
	}

	public int stars
	{
		set
		{
			// Unity's bool conversion treats a destroyed StarNumManager as missing, so the setter
			// skips it.
			if ((bool)obj_stars)
			{
				obj_stars.setStarNum(value, reposition: false);
			}
		}
	}

	public int washTime
	{
		set
		{
		}
	}

	public int superWashTime
	{
		set
		{
		}
	}

	/// <summary>
	/// The mask's own active flag is the stored state; without a mask the head reads as not a
	/// fragment and writes are ignored.
	/// </summary>
	public bool isFragment
	{
		get
		{
			if ((bool)tex_fragmentMask)
			{
				return tex_fragmentMask.gameObject.activeSelf;
			}
			return false;
		}
		set
		{
			if ((bool)tex_fragmentMask)
			{
				tex_fragmentMask.gameObject.SetActive(value);
			}
		}
	}

	public bool monochrome
	{
		set
		{
			Common.setGrayColor(base.gameObject, value);
		}
	}

	public bool showName
	{
		set
		{
			if ((bool)label_name)
			{
				label_name.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// True when a UIPanel is attached; setting true adds one only if none exists, setting false
	/// destroys the attached one at once.
	/// </summary>
	public bool independentPanel
	{
		get
		{
			return GetComponent<UIPanel>();
		}
		set
		{
			UIPanel panel = GetComponent<UIPanel>();
			if (value)
			{
				if (!panel)
				{
					base.gameObject.AddComponent<UIPanel>();
				}
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(panel);
			}
		}
	}

	/// <summary>
	/// Setting transform.parent keeps the world placement, so position, scale and rotation are
	/// reset afterwards to sit at the parent's origin.
	/// </summary>
	public static DetailCardHead Create(Transform parent)
	{
		GameObject prefab = ResourceSystem.Load<GameObject>("GUI/EvilWave/MapEvent/EvilWaveCardHead");
		GameObject headObject = UnityEngine.Object.Instantiate(prefab);
		DetailCardHead cardHead = headObject.GetComponent<DetailCardHead>();
		headObject.transform.parent = parent;
		headObject.transform.localPosition = Vector3.zero;
		headObject.transform.localScale = Vector3.one;
		headObject.transform.localEulerAngles = Vector3.zero;
		return cardHead;
	}

	public void Init(UserCardInfo userCard, bool isFrag = false, bool showSkill = false, bool showDetail = false)
	{
		userCardInfo = userCard;
		if (userCard == null)
		{
			InitBack();
			return;
		}
		baseCardData = userCard.BaseCard;
		name = baseCardData.CardName;
		race = baseCardData.Race;
		stars = baseCardData.Star;
		// int.Parse throws on a non-numeric Wait string, which stops Init before the fragment mask
		// and portrait are set.
		wait = int.Parse(baseCardData.Wait);
		isFragment = isFrag;
		tex_main.gameObject.SetActive(value: true);
		// The portrait turns visible now, but its texture is assigned only when the asynchronous
		// load completes.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(baseCardData.CardId), delegate(UnityEngine.Object asset)
		{
			tex_main.mainTexture = asset as Texture;
		});
		if (showSkill)
		{
			SetSkill();
		}
		if (showDetail)
		{
			SetDetail();
		}
	}

	private void SetDetail()
	{
		detail_icon.gameObject.SetActive(value: true);
	}

	private void SetSkill()
	{
		if (userCardInfo == null)
		{
			return;
		}
		// The skill section is shown before the lookup, so an unknown skill leaves it visible with
		// whatever icon and name it already had.
		skill_obj.SetActive(value: true);
		SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(userCardInfo.SkillNew);
		if (skillData == null)
		{
			Debug.LogWarning("date" + Singleton<SkillDataBase>.Instance.GetSkillData(userCardInfo.SkillNew));
			return;
		}
		try
		{
			skill_icon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory);
		}
		catch (Exception)
		{
			skill_icon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory);
		}
		skill_name.text = skillData.Name;
	}

	public void InitBack()
	{
		// Name and wait labels keep their previous text; only card data, stars, fragment mask and
		// portrait are reset.
		userCardInfo = null;
		baseCardData = null;
		stars = 0;
		isFragment = false;
		// Only hides the main texture; Init with a card shows it again.
		tex_main.gameObject.SetActive(value: false);
	}

	private void OnClickDetail()
	{
		if (userCardInfo != null)
		{
			CardRuneDetailsWindow.ShowUserCard(userCardInfo, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		}
	}
}
