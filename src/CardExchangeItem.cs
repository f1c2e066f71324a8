/*
 * Renders one selectable goods entry in a card exchange list from a JSON record. Init sets the
 * selection look, a count badge, and an icon layout chosen by "AwardType", including skill frames
 * for contract cards and a rarity tag for skins. It stores a card, rune, item or skin for
 * OnHeadClicked, plus goodsId and the owning CardExchangeSet for OnHuanChengTaClicked. Init must
 * run before either click handler, since both read what it stored.
 */
using LitJson;
using System;
using UnityEngine;

public class CardExchangeItem : MonoBehaviour
{
	/// <summary>
	/// Parsed from "goodsId" in Init and handed back to the owning exchange set when this entry is
	/// chosen.
	/// </summary>
	internal int m_goodsId;

	public GameObject yiXuanZhong;

	public GameObject huanChengTa;

	private CardExchangeSet CardExchange;

	public UITexture m_uitexCardTex;

	public UISprite m_uiHeaderSprite;

	public StarNumManager m_StarNumManager;

	public UITexture m_texChip;

	public UILabel m_LabelValue;

	public GameObject m_uiFrameTexture;

	private RuneData m_runeData;

	private CardData m_cardData;

	private JsonData m_item;

	public GameObject m_Fram1;

	public GameObject m_Fram2;

	public GameObject m_skillName;

	public UITexture m_skillIcon;

	public UILabel m_skillNameLab;

	public GameObject m_huanchengtaMask1;

	public GameObject m_huanchengtaMask2;

	/// <summary>
	/// Contract condition passed to the details window, with a value of "0" replaced by "20000".
	/// </summary>
	private string cndSkill;

	/// <summary>
	/// Taken from "SkillNew" only when Level is 15. It is set to "" on the contract path that has
	/// no SkillNew/Level pair.
	/// </summary>
	private string skillNew;

	private int level;

	private int washTime;

	private SkinData skinData;

	public UITexture m_skin_rarity;

	public GameObject m_sign;

	public GameObject m_countBottom;

	/// <summary>
	/// "goodsId" and the count field are run through int.Parse, so non-numeric text throws
	/// FormatException. The select flag is applied first through UpdataState.
	/// </summary>
	public void Init(JsonData data, CardExchangeSet exchangeSet, bool select = false)
	{
		UpdataState(select);
		CardExchange = exchangeSet;
		m_goodsId = int.Parse(data["goodsId"].ToString());
		int awardCount = 0;
		// AwardTypes 4, 7 and 5 take their count from "AwardNum"; all others use "AwardValue". For
		// example, type "4" with AwardNum "2" gives x2, and type "1" with AwardValue "500" gives
		// x500.
		if (data["AwardType"].ToString() == "4" || data["AwardType"].ToString() == "7" || data["AwardType"].ToString() == "5")
		{
			awardCount = int.Parse(data["AwardNum"].ToString());
		}
		else
		{
			awardCount = int.Parse(data["AwardValue"].ToString());
		}
		// The count badge hides for a count of 0 or 1; e.g. awardCount 3 shows "x3".
		if (awardCount > 1)
		{
			m_LabelValue.transform.parent.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + awardCount;
		}
		else
		{
			m_LabelValue.transform.parent.gameObject.SetActive(value: false);
		}
		// This reset covers visuals and the four click targets only. cndSkill, skillNew, level and
		// washTime keep earlier values unless a branch below assigns them, and m_Fram1, m_Fram2
		// and m_skillName are set only by the card, rune, chip and prop branches.
		m_huanchengtaMask1.SetActive(value: true);
		m_huanchengtaMask2.SetActive(value: false);
		m_uitexCardTex.gameObject.SetActive(value: false);
		m_uiHeaderSprite.gameObject.SetActive(value: false);
		m_StarNumManager.gameObject.SetActive(value: false);
		m_texChip.gameObject.SetActive(value: false);
		m_uiFrameTexture.gameObject.SetActive(value: true);
		m_skin_rarity.gameObject.SetActive(value: false);
		m_sign.SetActive(value: false);
		m_runeData = null;
		m_cardData = null;
		skinData = null;
		m_item = null;
		if (data["AwardType"].ToString() == "1")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + data["AwardValue"];
			m_uiHeaderSprite.spriteName = "icon_coin_1";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "2")
		{
			m_item = new JsonData();
			m_item["Name"] = LanguageSystem.Instance.IDTable.GetUIString("晶钻");
			m_item["Description"] = LanguageSystem.Instance.IDTable.GetUIString("Diamonds_Setsumei");
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + data["AwardValue"];
			m_uiHeaderSprite.spriteName = "icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "3")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + data["AwardValue"];
			m_uiHeaderSprite.spriteName = "icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "6")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + data["AwardValue"];
			m_uiHeaderSprite.spriteName = "button_rect_stimina";
			m_uiHeaderSprite.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "4")
		{
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			m_cardData = cardForID;
			if (cardForID == null)
			{
				return;
			}
			// The presence of "ContractCondition" is what picks the contract path. It also sets up
			// the level, skill and wash data that OnHeadClicked passes on for cards whose
			// isContract flag is set.
			if (data.Contains("ContractCondition"))
			{
				cndSkill = data["ContractCondition"].ToString();
				if (cndSkill.Equals("0"))
				{
					cndSkill = "20000";
				}
				if (data.Contains("WashTime"))
				{
					// An empty WashTime string counts as 0; any other value must parse as an
					// integer.
					washTime = data["WashTime"].ToString().Equals(string.Empty) ? 0 : int.Parse(data["WashTime"].ToString());
				}
				if (data.Contains("SkillNew") && data.Contains("Level"))
				{
					level = int.Parse(data["Level"].ToString());
					// Below level 15, skillNew is not assigned here, so the skill lookup uses
					// whatever value it already holds.
					if (level == 15)
					{
						skillNew = data["SkillNew"].ToString();
					}
					SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
					m_Fram1.gameObject.SetActive(value: false);
					m_Fram2.gameObject.SetActive(value: true);
					m_skillName.gameObject.SetActive(value: true);
					// Unlike the head image, the skill icon loads synchronously. The path ends in
					// the skill category, so category 3 gives "icon_skill_3".
					m_skillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory);
					m_skillNameLab.text = skillData.Name;
					// The second mask is shown only together with the skill frame, and the first
					// mask otherwise.
					m_huanchengtaMask1.SetActive(value: false);
					m_huanchengtaMask2.SetActive(value: true);
				}
				else
				{
					skillNew = "";
					// "Level" is read without a Contains check on this path, so a contract record
					// without SkillNew must still carry it.
					level = int.Parse(data["Level"].ToString());
					m_Fram1.gameObject.SetActive(value: true);
					m_Fram2.gameObject.SetActive(value: false);
					m_skillName.gameObject.SetActive(value: false);
				}
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object asset)
				{
					m_uitexCardTex.mainTexture = (asset as Texture);
				});
				m_uitexCardTex.gameObject.SetActive(value: true);
				m_StarNumManager.setStarNum(cardForID.Star);
				m_StarNumManager.gameObject.SetActive(value: true);
				// A contract card returns here so the non-contract WashTime and skill steps below
				// never run for it; its WashTime is read above.
				return;
			}
			// Non-contract card path. It repeats the WashTime and skill-frame handling but does
			// not touch cndSkill.
			if (data.Contains("WashTime"))
			{
				if (data["WashTime"].ToString().Equals(string.Empty))
				{
					washTime = 0;
				}
				else
				{
					washTime = int.Parse(data["WashTime"].ToString());
				}
			}
			if (data.Contains("SkillNew") && data.Contains("Level"))
			{
				level = int.Parse(data["Level"].ToString());
				if (level == 15)
				{
					skillNew = data["SkillNew"].ToString();
				}
				SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
				m_Fram1.gameObject.SetActive(value: false);
				m_Fram2.gameObject.SetActive(value: true);
				m_skillName.gameObject.SetActive(value: true);
				m_skillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory);
				m_skillNameLab.text = skillData.Name;
				m_huanchengtaMask1.SetActive(value: false);
				m_huanchengtaMask2.SetActive(value: true);
			}
			else
			{
				m_Fram1.gameObject.SetActive(value: true);
				m_Fram2.gameObject.SetActive(value: false);
				m_skillName.gameObject.SetActive(value: false);
			}
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.setStarNum(cardForID.Star);
			m_StarNumManager.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "5")
		{
			RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
			m_runeData = runeForID;
			if (runeForID == null)
			{
				return;
			}
			// Rune and other non-card branches hide the skill frame and skill name set by an
			// earlier card entry.
			m_Fram2.SetActive(value: false);
			m_skillName.SetActive(value: false);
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
			if (data.Contains("AwardNum"))
			{
				m_LabelValue.text = "x" + data["AwardNum"];
			}
			else if (data.Contains("Num"))
			{
				m_LabelValue.text = "x" + data["Num"];
			}
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			m_cardData = cardForID;
			if (cardForID == null)
			{
				return;
			}
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.setStarNum(cardForID.Star);
			m_StarNumManager.gameObject.SetActive(value: true);
			m_Fram2.SetActive(value: false);
			m_skillName.SetActive(value: false);
			m_texChip.gameObject.SetActive(value: true);
		}
		else if (data["AwardType"].ToString() == "9")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			m_LabelValue.text = "x" + data["AwardValue"];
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
				m_LabelValue.text = "x" + data["AwardNum"];
			}
			else if (data.Contains("Num"))
			{
				m_LabelValue.text = "x" + data["Num"];
			}
			Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
			m_uitexCardTex.gameObject.SetActive(value: true);
			m_StarNumManager.gameObject.SetActive(value: false);
			PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
			m_Fram2.gameObject.SetActive(value: false);
			m_skillName.SetActive(value: false);
			m_item = new JsonData();
			m_item["Name"] = propDataForID.Name;
			m_item["Description"] = propDataForID.Description;
		}
		else if (data["AwardType"].ToString() == "11")
		{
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
			m_LabelValue.text = "x" + data["AwardValue"];
		}
		else if (data["AwardType"].ToString() == "13")
		{
			m_LabelValue.gameObject.SetActive(value: true);
			ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
				m_uitexCardTex.MakePixelPerfect();
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			// Scale is set right after activation; the MakePixelPerfect call in the callback runs
			// later, once the texture has loaded.
			m_uitexCardTex.transform.localScale = new Vector3(100f, 100f, 0f);
			m_StarNumManager.gameObject.SetActive(value: false);
			m_LabelValue.text = "x" + data["AwardValue"];
		}
		else if (data["AwardType"].ToString() == "89")
		{
			// For skins, "AwardNum" holds the skin index and "AwardValue" the card id. The head
			// path gets "-" plus the index, so index "2" loads the card head path followed by
			// "-2".
			string skinIndex = data["AwardNum"].ToString();
			string cardId = data["AwardValue"].ToString();
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
			if (cardForID == null)
			{
				return;
			}
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId) + "-" + skinIndex, delegate (UnityEngine.Object asset)
			{
				m_uitexCardTex.mainTexture = (asset as Texture);
			});
			m_uitexCardTex.gameObject.SetActive(value: true);
			// CardId + skinIndex is string concatenation, e.g. id "101" and index "2" give skin id
			// "1012".
			skinData = Singleton<SkinDataBase>.Instance.GetSkinForID(cardForID.CardId + skinIndex);
			// A skin id that is not found leaves skinData null, and the rarity texture is then hidden.
			SetSkinRaity(skinData != null ? skinData.SkinRaity : 0);
			m_StarNumManager.gameObject.SetActive(value: false);
			// Skin entries hide the count bottom and show the sign marker instead.
			m_countBottom.gameObject.SetActive(value: false);
			m_sign.SetActive(value: true);
		}
	}

	/// <summary>
	/// Any rarity above 0 shows a language-specific rarity image, and 0 or below hides it. Only
	/// "chs" picks the chs folder; every other language uses en. For example, rarity 3 under "chs"
	/// loads "Localization/chs/textures/text/text_skin_rarity_3". The image object is activated
	/// before the load finishes.
	/// </summary>
	public void SetSkinRaity(int raity)
	{
		if (raity > 0)
		{
			m_skin_rarity.gameObject.SetActive(value: true);
			string url = "";
			if (GameClient.Instance.m_strLanguage == "chs")
			{
				url = "Localization/chs/textures/text/text_skin_rarity_" + raity;
			}
			else
			{
				url = "Localization/en/textures/text/text_skin_rarity_" + raity;
			}
			ResourceSystem.LoadAsync(url, delegate (UnityEngine.Object asset)
			{
				m_skin_rarity.mainTexture = (asset as Texture);
			});
		}
		else
		{
			m_skin_rarity.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Exactly one of the two markers is visible: yiXuanZhong when selected, huanChengTa otherwise.
	/// </summary>
	public void UpdataState(bool select)
	{
		if (select)
		{
			yiXuanZhong.SetActive(value: true);
			huanChengTa.SetActive(value: false);
		}
		else
		{
			yiXuanZhong.SetActive(value: false);
			huanChengTa.SetActive(value: true);
		}
	}

	/// <summary>
	/// The else-if chain means only the first stored value counts, in this order: card, rune, item,
	/// skin. Contract cards pass level, cndSkill and washTime; the two contract calls differ only
	/// in the skill string. Non-contract cards open with zeros and empty strings.
	/// </summary>
	public void OnHeadClicked()
	{
		if (m_cardData != null)
		{
			if (m_cardData.isContract)
			{
				if (skillNew != "")
				{
					CardRuneDetailsWindow.ShowBaseCard(m_cardData, level, skillNew, cndSkill, washTime, 0);
				}
				else
				{
					CardRuneDetailsWindow.ShowBaseCard(m_cardData, level, "", cndSkill, washTime, 0);
				}
			}
			else
			{
				CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
			}
		}
		else if (m_runeData != null)
		{
			CardRuneDetailsWindow.ShowBaseRune(m_runeData);
		}
		else if (m_item != null)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
			{
				box.GetComponent<PropDetailBox>().init(m_item);
			});
		}
		else if (skinData != null)
		{
			CardRuneDetailsWindow.ShowSkinCard(skinData);
		}
	}

	/// <summary>
	/// Hands this entry's goodsId to the CardExchangeSet given to Init, which is null until Init
	/// runs.
	/// </summary>
	public void OnHuanChengTaClicked()
	{
		CardExchange.OnChangeGoods(m_goodsId);
	}
}
