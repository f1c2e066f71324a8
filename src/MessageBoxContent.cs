/*
 * Fills the widgets of a bonus content prefab. Slider_MsgBox broadcasts Init with itself once the
 * prefab is loaded, then reaches each setter by name through SendMessage. Each setter writes one
 * label, texture or sprite, and the texture and sprite icon setters hide the other icon kind so
 * only one shows.
 */
using UnityEngine;

public class MessageBoxContent : MonoBehaviour
{
	public UITexture m_pobjTextureIcon;

	public UISprite m_pobjSpriteIcon;

	public UITexture m_pobjFrame;

	public UITexture m_pobjFrame_high;

	public UILabel m_pobjContractSkill;

	public StringIDLabel m_pobjLabelTitle;

	public UILabel m_pobjLabelDiscp;

	public UILabel m_pobjLabelCoins;

	public UILabel m_pobjLabelExp;

	public UILabel m_pobjLabelCount;

	public UILabel m_pobjLabelTrialStones;

	public GridAutoCenter m_pobjGrid;

	public UILabel m_points;

	public StringIDLabel m_strPointContent;

	public UILabel m_prop_Num;

	protected UIMessageBox m_pobjParent;

	public void Init(UIMessageBox parent)
	{
		m_pobjParent = parent;
	}

	/// <summary>
	/// Loads the star prefab asynchronously, adds count copies under the grid and then repositions
	/// the grid. A count of zero or less adds none, and stars from earlier calls are not removed.
	/// </summary>
	public void SetStar(int count)
	{
		ResourceSystem.LoadAsync("GUI/CommonWindows/BonusShowBox/Content/Star", delegate(Object prefab)
		{
			for (int i = 0; i < count; i++)
			{
				GameObject star = Object.Instantiate(prefab) as GameObject;
				star.transform.parent = m_pobjGrid.transform;
				star.transform.localScale = Vector3.one;
				star.transform.localPosition = Vector3.zero;
			}
			m_pobjGrid.RefreshPosition();
		});
	}

	public void SetIconCount(string count)
	{
		m_pobjLabelCount.text = "X " + count;
		m_pobjLabelCount.gameObject.SetActive(true);
	}

	/// <summary>
	/// The sprite icon is hidden at once, while the texture appears only when the asynchronous load
	/// finishes.
	/// </summary>
	public void SetTexture(string iconPath)
	{
		ResourceSystem.LoadAsync(iconPath, delegate(Object asset)
		{
			m_pobjTextureIcon.mainTexture = asset as Texture;
		});
		if (m_pobjSpriteIcon != null)
		{
			m_pobjSpriteIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Level "15" swaps to the high frame and an empty level keeps the normal frame. Any other
	/// level loads a different texture into the normal frame and hides the high one.
	/// </summary>
	public void SetContractLev(string level)
	{
		if (level == "15" && level != "")
		{
			m_pobjFrame.gameObject.SetActive(false);
			m_pobjFrame_high.gameObject.SetActive(true);
		}
		else if (level == "")
		{
			m_pobjFrame.gameObject.SetActive(true);
			m_pobjFrame_high.gameObject.SetActive(false);
		}
		else
		{
			m_pobjFrame.mainTexture = (ResourceSystem.Load("Imgs/Defaults/Contract_DiJie") as Texture);
			m_pobjFrame_high.gameObject.SetActive(false);
		}
	}

	public void SetContractSkillName(string name)
	{
		m_pobjContractSkill.text = name;
	}

	public void SetTitle(string stringID)
	{
		m_pobjLabelTitle.stringID = stringID;
	}

	public void FillTitle(string[] paramList)
	{
		m_pobjLabelTitle.Format(paramList);
	}

	public void SetDiscp(string name)
	{
		m_pobjLabelDiscp.text = name;
	}

	public void SetSprite(string name)
	{
		m_pobjSpriteIcon.spriteName = name;
		if (m_pobjTextureIcon != null)
		{
			m_pobjTextureIcon.gameObject.SetActive(false);
		}
	}

	public void SetCoins(string coins)
	{
		m_pobjLabelCoins.text = "X" + coins;
	}

	/// <summary>
	/// Unlike SetIconCount, this text has a leading space and the sprite icon is hidden.
	/// </summary>
	public void SetInoriStone(string stone)
	{
		m_pobjSpriteIcon.gameObject.SetActive(false);
		m_pobjLabelCount.text = " X " + stone;
		m_pobjLabelCount.gameObject.SetActive(true);
	}

	public void SetTrialStones(string num)
	{
		m_pobjLabelTrialStones.text = "X" + num;
	}

	public void SetExp(string exp)
	{
		m_pobjLabelExp.text = "X" + exp;
	}

	public void SetPointTitle(string title)
	{
		m_pobjLabelTitle.stringID = title;
	}

	public void SetPoints(string points)
	{
		m_points.text = "X " + points;
	}

	public void SetPropImg(string propId)
	{
		Common.LoadPropImg(propId, m_pobjTextureIcon);
	}

	public void SetPropInfo(string propInfo)
	{
		m_prop_Num.text = propInfo;
	}

	public void SetPointContent(string content)
	{
		m_strPointContent.stringID = content;
	}
}
