/*
 * Shows one award entry from a JSON record. Init hides every visual part and clears the stored
 * card, rune and item. It builds a title from the optional "Type" field, then picks an icon, count
 * and star layout from "AwardType". Along the way it keeps at most one of a card, a rune, or a
 * name/description item. OnClick reads that stored value to open a card or rune details window or
 * a prop info box, so it only does something after Init has set one of them.
 */
using LitJson;
using System;
using UnityEngine;

public class CardAwardPrefabSkillNew : MonoBehaviour
{
	public GameObject m_cardHead;

	public GameObject m_skillHead;

	public UITexture m_uitexCardTex;

	public UISprite m_uiHeaderSprite;

	public StarNumManager m_StarNumManager;

	public UITexture m_texChip;

	public UILabel m_LabelName;

	public UILabel m_LabelValue;

	private UIButtonMessage m_btn;

	private RuneData m_runeData;

	private CardData m_cardData;

	private JsonData m_item;

	/// <summary>
	/// "AwardType" is read without a Contains check, so the record must have it. An AwardType
	/// matching no branch leaves only the card head and any title shown. Because all three stored
	/// fields are cleared first, an instance reused for another record never keeps the previous
	/// award's click target.
	/// </summary>
	public void Init(JsonData data)
	{
		m_cardHead.gameObject.SetActive(value: true);
		m_skillHead.gameObject.SetActive(value: false);
		m_uitexCardTex.gameObject.SetActive(value: false);
		m_uiHeaderSprite.gameObject.SetActive(value: false);
		m_StarNumManager.gameObject.SetActive(value: false);
		m_texChip.gameObject.SetActive(value: false);
		m_runeData = null;
		m_cardData = null;
		m_item = null;
		m_btn = GetComponent<UIButtonMessage>();
		// A missing label is replaced by a disabled stand-in instance so the text writes below never
		// hit null; that instance is never shown.
		if (m_LabelName == null)
		{
			GameObject labelNameObject = new GameObject("LabelName");
			labelNameObject.SetActive(value: false);
			labelNameObject.transform.parent = transform;
			m_LabelName = labelNameObject.AddComponent<UILabel>();
			m_LabelName.enabled = false;
		}
		else
		{
			m_LabelName.gameObject.SetActive(value: false);
		}
		// Unlike the name label, this replacement is created without a parent and is left active.
		if (m_LabelValue == null)
		{
			m_LabelValue = new GameObject("LabelValue").AddComponent<UILabel>();
		}
		else
		{
			m_LabelValue.gameObject.SetActive(value: false);
		}
		// Cleared here because the Type handling below appends with += rather than assigning.
		m_LabelName.text = "";
		if (data.Contains("Type"))
		{
			if (data["Type"].ToString() == "1" || data["Type"].ToString() == "2" || data["Type"].ToString() == "3" || data["Type"].ToString() == "6")
			{
				DateTime time = Common.GetTime(data["Time"].ToString());
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = time.Month + "/" + time.Day + LanguageSystem.Instance.IDTable.GetUIString("Award_login") + "  ";
			}
			else if (data["Type"].ToString() == "24")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_24");
			}
			else if (data["Type"].ToString() == "25")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_25");
			}
			else if (data["Type"].ToString() == "26")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_26");
			}
			// Runs for every Type, including ones not listed above. For example, Type "24" ends up
			// as the Award_24 text followed by the Award_type_24 text, while Type "7" shows only
			// the Award_type_7 text.
			m_LabelName.gameObject.SetActive(value: true);
			m_LabelName.text += LanguageSystem.Instance.IDTable.GetUIString("Award_type_" + data["Type"].ToString());
			// Types 31, 41 and 42 assign rather than append, so any text built above is replaced.
			if (data["Type"].ToString() == "31")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_type_31");
			}
			if (data["Type"].ToString() == "41")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_41");
			}
			if (data["Type"].ToString() == "42")
			{
				m_LabelName.gameObject.SetActive(value: true);
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_42");
			}
		}
		// Types 1, 2, 3 and 6 show AwardValue as a plain number next to a sprite icon.
		if (data["AwardType"].ToString() == "1")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = data["AwardValue"].ToString();
			m_uiHeaderSprite.spriteName = "icon_coin_1";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "2")
		{
			// Of the sprite-icon types, only this one stores m_item, so only it opens an info box
			// on click, using language-table strings for the name and description.
			m_item = new JsonData();
			m_item["Name"] = LanguageSystem.Instance.IDTable.GetUIString("晶钻");
			m_item["Description"] = LanguageSystem.Instance.IDTable.GetUIString("Diamonds_Setsumei");
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = data["AwardValue"].ToString();
			m_uiHeaderSprite.spriteName = "icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "3")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = data["AwardValue"].ToString();
			m_uiHeaderSprite.spriteName = "icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "6")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = data["AwardValue"].ToString();
			m_uiHeaderSprite.spriteName = "button_rect_stimina";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "4")
		{
			// With "SkillNew", the skill head replaces the card head. skillId is set before Init
			// on the SmallCardAwardSkillNew component. No card, rune or item is stored here, so
			// OnClick does nothing for this entry.
			if (data.Contains("SkillNew"))
			{
				m_cardHead.gameObject.SetActive(value: false);
				m_skillHead.gameObject.SetActive(value: true);
				m_skillHead.GetComponent<SmallCardAwardSkillNew>().skillId = data["SkillNew"].ToString();
				m_skillHead.GetComponent<SmallCardAwardSkillNew>().Init(data["AwardValue"].ToString(), "");
			}
			else
			{
				CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
				m_cardData = cardForID;
				// A card id that is not found returns early with m_cardData null, leaving the
				// texture and stars hidden and clicks inert.
				if (cardForID == null)
				{
					return;
				}
				// The callback assigns the texture whenever the load finishes. The texture object
				// is activated right after the request, not inside the callback.
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object asset)
				{
					m_uitexCardTex.mainTexture = (asset as Texture);
				});
				m_uitexCardTex.gameObject.SetActive(value: true);
				m_StarNumManager.setStarNum(cardForID.Star);
				m_StarNumManager.gameObject.SetActive(value: true);
			}
		}
		else if (data["AwardType"].ToString() == "5")
		{
			RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
			m_runeData = runeForID;
			if (runeForID == null)
			{
				return;
			}
			ResourceSystem.LoadAsync(Common.GetRuneImgPath(runeForID.RuneId), delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.setStarNum(runeForID.Star);
			m_StarNumManager.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "7")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			// The count comes from "AwardNum", else "Num". If neither key exists, the label keeps
			// whatever text it already had.
			if (data.Contains("AwardNum"))
			{
				m_LabelValue.text = data["AwardNum"].ToString();
			}
			else if (data.Contains("Num"))
			{
				m_LabelValue.text = data["Num"].ToString();
			}
			CardData cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			m_cardData = cardForID2;
			if (cardForID2 == null)
			{
				return;
			}
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID2.CardId), delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.setStarNum(cardForID2.Star);
			m_StarNumManager.gameObject.SetActive(value: true);
			// The chip overlay is what sets this card-based award apart visually from AwardType 4.
			m_texChip.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "9")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = data["AwardValue"].ToString();
			ResourceSystem.LoadAsync("Imgs/powerBattle/stone", delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.gameObject.SetActive(value: false);
		}
		else if (data["AwardType"].ToString() == "10")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			if (data.Contains("AwardNum"))
			{
				m_LabelValue.text = data["AwardNum"].ToString();
			}
			else if (data.Contains("Num"))
			{
				m_LabelValue.text = data["Num"].ToString();
			}
			// LoadPropImg fills the texture. The prop's name and description are copied into
			// m_item so a click opens the prop info box.
			Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.gameObject.SetActive(value: false);
			PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
			m_item = new JsonData();
			m_item["Name"] = propDataForID.Name;
			m_item["Description"] = propDataForID.Description;
		}
		else if (data["AwardType"].ToString() == "11")
		{
			// Fixed-image awards: MakePixelPerfect runs in the callback, after the texture
			// arrives, so the widget is sized to it.
			ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
				m_uitexCardTex.MakePixelPerfect();
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.gameObject.SetActive(value: false);
		}
		else if (data["AwardType"].ToString() == "12")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
				m_uitexCardTex.MakePixelPerfect();
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.gameObject.SetActive(value: false);
			m_LabelValue.text = data["AwardValue"].ToString();
		}
	}

	/// <summary>
	/// Init sets at most one of the three fields, so at most one of these windows opens per click.
	/// </summary>
	public void OnClick()
	{
		if (m_cardData != null)
		{
			CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
		}
		if (m_runeData != null)
		{
			CardRuneDetailsWindow.ShowBaseRune(m_runeData);
		}
		if (m_item != null)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
			{
				box.GetComponent<PropDetailBox>().init(m_item);
			});
		}
	}
}
