/*
 * Fills one shop slot from a JSON goods record and opens a detail view when the slot is clicked.
 * Init has to run first. It stores the record that Price and GoodType parse on every read, and
 * sets the remaining-purchases label. It enables the buy collider only when the price fits the
 * current map's Integral, then picks the icon, star row, overlays and count text by AwardType.
 * OnClickItem later switches on the same type and uses the card, rune or prop data that Init
 * looked up.
 */
using System;
using LitJson;
using UnityEngine;
using DG.Tweening;
using UObject = UnityEngine.Object;

public class EvilWaveStoreItem : MonoBehaviour, IShopItem
{
	public UISprite m_sprHeaderPic;  //头图
	public UITexture m_texHeaderPic;
	public UILabel m_lblAwardCount;//数量
	public UITexture m_texHeadCover;
	public GameObject m_objLimitPoint;
	public UILabel m_labelLimitPoint;
	public BoxCollider m_btnCollider;
	public StringIDLabel const_xn;
	public GameObject const_bg;
	public UILabel const_je;
	public UIButtonMessage buy;
	public StarNumManager starts;
	public JsonData item;
	private string occultId;
	private string strCount;
	private bool isMAx = false;
	private CardData cardData;
	public UITexture mForm_ContSkill;
	public UITexture mForm_Cont;
	public UITexture mForm_Skillnew;
	public UISprite mForm_frame;
	public UILabel m_Lab_SkillNew;
	private string SkillNew;
	private int Level = 0;
	private string cndSkill;
	/// <summary>
	/// Returns the goodsId captured by Init, or null before Init.
	/// </summary>
	public string GetID()
	{
		return occultId;
	}
	/// <summary>
	/// Parsed from "point" on every access, so Init must have run and the key must hold an integer.
	/// </summary>
	public int Price
	{
		get
		{
			return int.Parse(m_goodData["point"].ToString());
		}
	}

	public int GoodType
	{
		get
		{
			return int.Parse(m_goodData["AwardType"].ToString());
		}
	}

	/// <summary>
	/// Set from AwardValue for types 1, 2, 3, 12 and 13, and from AwardNum for types 4, 5, 7 and
	/// 10. It keeps its previous value when that key is absent.
	/// </summary>
	public int GoodCount
	{
		get;
		private set;
	}

	private JsonData m_goodData;
	private RuneData m_runeData;
	private CardData m_cardData;
	private HolyModel m_holyData;
	private PropData m_propdata;

	public void Init(JsonData data, GameObject ob)
	{
		m_goodData = data;
		// The buy button's message is sent to the object passed in as ob.
		this.buy.target = ob;
		occultId = data["goodsId"].ToString();
		// Default string ID. The limited branch either replaces it or fills its placeholder with
		// the remaining count.
		const_xn.stringID = "StarExpeditionRemainder3";
		// buyTimes 0 skips the purchase-count check. The count label and its background are
		// hidden, and only price against Integral decides whether the collider is enabled.
		if (int.Parse(data["buyTimes"].ToString()) == 0)
		{
			this.const_xn.gameObject.SetActive(false);
			this.const_bg.gameObject.SetActive(false);
			bool enabled = int.Parse(data["point"].ToString()) <= Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral;
			this.m_btnCollider.enabled = enabled;
			isMAx = true;
		}
		else
		{
			// Example: buyTimes 3 and HaveBuyTimes 1 give num 2, so the label shows 2 and the
			// collider is on if point ≤ Integral. With HaveBuyTimes 3, num is 0, the label
			// switches to StarExpeditionRemainder2, and the collider is off whatever the price.
			int num = int.Parse(data["buyTimes"].ToString()) - int.Parse(data["HaveBuyTimes"].ToString());
			bool enabled = num > 0 && int.Parse(data["point"].ToString()) <= Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral;
			this.m_btnCollider.enabled = enabled;
			if (num <= 0)
			{
				const_xn.stringID = "StarExpeditionRemainder2";
			}
			else
				const_xn.Format(new string[] { num.ToString() });
		}
		if (data.Contains("point"))
		{
			const_je.text = data ["point"].ToString();
		}


		// Any AwardType not listed here, such as 6, 8, 9 or 11, leaves the icons and count text as
		// an earlier Init left them.
		switch (GoodType)
		{
			case 1: //金币
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_coin_1";
				m_texHeaderPic.gameObject.SetActive(false);
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardValue"].ToString());
					strCount += GoodCount.ToString();
				}
				break;
			case 2: //宝石
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_dimond_2";
				m_texHeaderPic.gameObject.SetActive(false);
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardValue"].ToString());
					strCount += GoodCount.ToString();
				}
				break;
			case 3: //碎片
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_piece_1";
				m_texHeaderPic.gameObject.SetActive(false);
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardValue"].ToString());
					strCount += GoodCount.ToString();
				}
				break;
			case 4: //卡牌
				// The texture is assigned in the load callback rather than here, so until that
				// callback runs the slot keeps whatever texture it held before.
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), 
					(UObject asset) =>
					{
						m_texHeaderPic.mainTexture = asset as Texture;
					});
				m_sprHeaderPic.gameObject.SetActive(false);
                // An empty SkillNew is treated as absent. The stored SkillNew later decides which
                // skill OnClickItem passes to the card view.
                if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "")
                {
                    SkillNew = data["SkillNew"].ToString();
                    var skillDataNew = Singleton<SkillDataBase>.Instance.GetSkillData(SkillNew);
                    m_Lab_SkillNew.text = skillDataNew.Name;
                    m_Lab_SkillNew.gameObject.SetActive(true);
                }
                else
                {
                    m_Lab_SkillNew.gameObject.SetActive(false);
                }
                
				if (data.Contains("Level"))
				{
					Level = int.Parse(data["Level"].ToString());
				}
				// Both card fields receive the same lookup result. OnClickItem reads m_cardData
				// and returns early when the lookup found nothing.
				CardData m_cardData = Singleton<CardDataBase>.Instance.GetCardForID (data["AwardValue"].ToString());
				this.m_cardData = m_cardData;
				cardData = m_cardData;
				if (m_cardData != null)
				{
					starts.gameObject.SetActive(true);
					starts.setStarNum(cardData.Star);
				}
				
				if (data.Contains("AwardNum"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardNum"].ToString());
					strCount += GoodCount.ToString();
				}
				if (data.Contains("ContractCondition"))
				{
					mForm_frame.gameObject.SetActive(false);
					cndSkill = data ["ContractCondition"].ToString ();
					// A ContractCondition of "0" is stored as "20000". cndSkill goes into
					// UserCardInfo on click and stays null when the key is missing.
					if (cndSkill.Equals ("0")) {
						cndSkill = "20000";
					}
					// Level "15" shows the ContSkill overlay; any other level shows the plain
					// contract overlay.
					if(data.Contains("Level")&&data ["Level"].ToString () == "15") {
						mForm_ContSkill.gameObject.SetActive (true);
					} else {
						mForm_Cont.gameObject.SetActive (true);
					}
				}
				else
				{
					mForm_Cont.gameObject.SetActive (false);
					mForm_ContSkill.gameObject.SetActive (false);
				}
				m_texHeaderPic.gameObject.SetActive(true);
				string CardFilkerEffectname = "ShanCardHeadEffect";
				if (this.transform.Find (CardFilkerEffectname))
				{
					GameObject.Destroy(this.transform.Find(CardFilkerEffectname).gameObject);
				}
				Common.LoadCardSkinHeadFliker(m_cardData, 0, m_texHeaderPic.transform, 0.85f);
				break;
			case 5: //符文
				ResourceSystem.LoadAsync(Common.GetRuneImgPath(data["AwardValue"].ToString()),
					(UObject asset) =>
					{
						m_texHeaderPic.mainTexture = asset as Texture;
					});
				m_sprHeaderPic.gameObject.SetActive(false);
				RuneData m_rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
				this.m_runeData = m_rune;
				if (m_rune != null)
				{
					starts.gameObject.SetActive(true);
					starts.setStarNum(m_rune.Star);
				}
				if (data.Contains("AwardNum"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardNum"].ToString());
					strCount += GoodCount.ToString();
				}
				m_texHeaderPic.gameObject.SetActive(true);
				break;
			case 7: //自动作战卡牌
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()),
					(UObject asset) =>
					{
						m_texHeaderPic.mainTexture = asset as Texture;
					});
				this.m_sprHeaderPic.gameObject.SetActive(false);
				this.m_texHeadCover.gameObject.SetActive(true);
				CardData m = Singleton<CardDataBase>.Instance.GetCardForID (data["AwardValue"].ToString());
				this.m_cardData = m;
				this.cardData = m;
				if (m != null)
				{
					starts.gameObject.SetActive(true);
					starts.setStarNum(this.cardData.Star);
				}

				if (data.Contains("AwardNum"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardNum"].ToString());
					strCount += GoodCount.ToString();
				}
				m_texHeaderPic.gameObject.SetActive(true);
				break;
			case 10://道具
				m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID (data["AwardValue"].ToString());
				// item keeps the raw prop record in a public field. m_propdata supplies the image
				// ID here and the name and description on click.
				item = Singleton<PropDataBase>.Instance.GetPropForID (data ["AwardValue"].ToString());
				Common.LoadPropImg (m_propdata.PropId , m_texHeaderPic);
				m_sprHeaderPic.gameObject.SetActive(false);
				this.m_texHeadCover.gameObject.SetActive(false);
				if (data.Contains("AwardNum"))
				{
					strCount = "x";
					GoodCount = int.Parse(data["AwardNum"].ToString());
					strCount += GoodCount.ToString();
				}
				break;
			case 12://月卡显示
                    // This type uses a fixed texture path instead of an ID lookup.
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan",
                        (UObject asset) =>
                        {
                            m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    if (data.Contains("AwardValue"))
                    {
					strCount = "x";
					GoodCount = int.Parse(data["AwardValue"].ToString());
					strCount += GoodCount.ToString();
                    }
				break;
			case 13://英雄令
				ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon",
					(UObject asset) =>
					{
						m_texHeaderPic.mainTexture = asset as Texture;
					});
				m_sprHeaderPic.gameObject.SetActive(false);
				m_texHeadCover.gameObject.SetActive(false);
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					GoodCount = int.Parse (data ["AwardValue"].ToString ());
					strCount += GoodCount.ToString ();
				}
				break;
		}
		// strCount is only assigned when the count key exists. Otherwise the label gets the value
		// left by an earlier Init, or null on the first one.
		m_lblAwardCount.text = strCount;

	}

	/// <summary>
	/// Types 1, 2, 3, 6, 8, 9, 11, 12 and 13 do nothing on click. Types 4, 5, 7 and 10 open a
	/// detail view from the data Init cached.
	/// </summary>
	void OnClickItem()
	{
		switch (GoodType)
		{
			case 1: //金币
				break;
			case 2: //宝石
				break;
			case 3: //碎片 
				break;
			case 4: //卡牌
				if (m_cardData == null)
				{
					return;
				}
                if (String.IsNullOrEmpty(SkillNew))
                {
                    // awaked is true only above level 10: Level 15 counts, Level 10 does not.
                    // Level is 0 when the record had no Level key. The two branches differ only in
                    // passing "" or SkillNew as the skill.
                    bool awaked = Level > 10;
                    CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, Level, awaked,"",0,0,0,0,0,cndSkill), CardRuneDetailsWindow.ButtonType.None,
                        CardRuneDetailsWindow.ButtonType.None);
                }
                else
                {
                    bool awaked = Level > 10;
                    CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, Level, awaked,SkillNew, 0, 0, 0, 0, 0, cndSkill), CardRuneDetailsWindow.ButtonType.None,
                        CardRuneDetailsWindow.ButtonType.None);
                }
				break;
			case 5: //符文
				CardRuneDetailsWindow.ShowBaseRune(this.m_runeData);
				break;
			case 6: //时装
				break;
			case 7: //自动战斗卡牌
				CardRuneDetailsWindow.ShowBaseCard(m_cardData,0,"","",0,0);
				break;
			case 8:
				break;
			case 9: //阵营
				break;
			case 10: //道具
				Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name,m_propdata.Description);
				break;
			case 11: //经验道具
				break;
			case 12://月卡
				break;
			case 13://英雄令
				break;
		}
	}
}
