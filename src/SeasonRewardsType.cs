/*
 * Fills one reward slot from a JSON award entry. Init reads AwardType and switches on it to choose
 * which widgets to show: a sprite or texture with a count, a card or rune head with stars, or a
 * downloaded image. It records the card, rune or prop data that OnClickCard later needs. It also
 * keeps level, skillNew, cndSkill and awardtypes for that click handler, so Init must run before a
 * click. For type numbers not listed in the switch, only the header and star setup is applied.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 历练界面奖励类型
/// </summary>
public class SeasonRewardsType: MonoBehaviour {
    //奖励图标
    public UISprite m_sprImg;
    //图标
    public UITexture m_texImg;
    //道具对象
    public GameObject m_pobjprop;
    //卡牌对象
    public Transform m_tranCardParent;
    //卡牌
    public GameObject m_pobcardObj;
    //数量
    public UILabel mLabNum;
	private CardObject m_cardObj;
	public UITexture m_uiHeaderTex;
	public UISprite m_uiHeaderSprite;
	//星數
	public StarNumManager m_StarNumManager;
	// 碎片框
	public UITexture m_texChip;
	public int awardtypes;
    /// <summary>
    /// 技能图标
    /// </summary>
    public GameObject m_skillObj;

    /// <summary>
    /// 技能图标
    /// </summary>
    public UITexture m_skillIcon;
    /// <summary>
    /// 技能名字
    /// </summary>
	public UILabel m_skillNameLab;
	//新技能背景图
	public UITexture mForm_ContSkill;
	//羁绊解锁背景
	public UITexture mForm_Cont;
	//新技能派发背景
	public UITexture mForm_Skillnew;

	//统一规划之前 添加的 boss进度动画表现使用的tag
	public UITexture m_uiTag;
    public void Init(JsonData data) {
		// When AwardShowType is "1", the slot uses season-rank styling: a gold header frame scaled
		// to 135 and hidden stars. Any other value, or a missing key, shows the star row.
		bool isSeasonRank = ((data.Contains("AwardShowType") && data["AwardShowType"].ToString() == "1") == true);
		if (isSeasonRank) {
			m_uiHeaderSprite.spriteName = "jintouxiangkuang";
			m_uiHeaderSprite.transform.localScale = new Vector3(135, 135, 1);
			m_StarNumManager.gameObject.SetActive(false);
		}else{
			m_StarNumManager.gameObject.SetActive(true);
		}
      string awardtype = data[ "AwardType" ].ToString();
		string awardvalue = data[ "AwardValue" ].ToString();
		// The parsed type is kept in awardtypes because OnClickCard switches on it again to choose
		// which detail window to open.
		awardtypes = int.Parse(awardtype);

		switch (int.Parse(awardtype))
		{
			// Types 1, 2 and 3 show a fixed sprite from the current atlas, with AwardValue used as
			// the count text.
			case 1:
				m_sprImg.gameObject.SetActive(true);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_texImg.gameObject.SetActive(false);
				m_sprImg.spriteName = "icon_coin_1";
				m_pobcardObj.SetActive(false);
				break;
			case 2:
				m_sprImg.gameObject.SetActive(true);
				m_texImg.gameObject.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_sprImg.spriteName = "icon_dimond_2";
				m_pobcardObj.SetActive(false);
				break;
			case 3:
				m_sprImg.gameObject.SetActive(true);
				m_texImg.gameObject.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_sprImg.spriteName = "icon_piece_1";
				m_pobcardObj.SetActive(false);
				break;
			case 4:
				m_pobjprop.SetActive(false);
				m_pobcardObj.SetActive(true);
				// These are reset first so that a slot reused for another card doesn't carry over
				// the skill, level or condition from an earlier Init.
				level = 0;
				washTime = 0;
				skillNew = null;
				cndSkill = null;
				CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(data[ "AwardValue" ].ToString());

				// The card is stored before the null check, so an unknown card id leaves
				// m_cardData null and OnClickCard returns without opening anything.
				m_cardData = cardData;

				if (cardData == null)
				{
					return;
				}
				// The skill display is used only when both SkillNew and Level are present and
				// non-empty; a skill with no level falls through to the condition or plain
				// branches.
				if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "" &&
				    data.Contains("Level") && data["Level"].ToString() != "")
				{
					m_uiHeaderSprite.gameObject.SetActive(isSeasonRank);
					level = int.Parse(data["Level"].ToString());
					skillNew = data["SkillNew"].ToString();
					var skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
						m_skillObj.gameObject.SetActive(true);
						if (skillData != null)
						{
							ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory.ToString(),
								                         (Object assets) => {
								m_skillIcon.mainTexture = assets as Texture;
								m_skillIcon.gameObject.SetActive(true);
							});
							m_skillNameLab.text = skillData.Name;
							m_skillNameLab.gameObject.SetActive(true);
						}
					if (data.Contains("ContractCondition"))
					{
						mForm_ContSkill.gameObject.SetActive(true);
						cndSkill = data["ContractCondition"].ToString();
						// A condition of "0" is replaced by "20000" before it is passed on to
						// UserCardInfo when the card is clicked.
						if (cndSkill.Equals("0"))
						{
							cndSkill = "20000";
						}
					}else{
						mForm_Skillnew.gameObject.SetActive(true);
					}

				}
				else if (data.Contains("ContractCondition"))
				{
					mForm_Cont.gameObject.SetActive(true);
					cndSkill = data["ContractCondition"].ToString();
					if (cndSkill.Equals("0"))
					{
						cndSkill = "20000";
					}
				}
				else
				{
					m_uiHeaderSprite.gameObject.SetActive(true);
					mForm_Skillnew.gameObject.SetActive(false);
				}

				if (data.Contains("WashTime"))
				{
					// An empty WashTime is treated as 0, because int.Parse would throw on an empty
					// string.
					if (string.IsNullOrEmpty(data["WashTime"].ToString()))
					{
						washTime = 0;
					}else{
						washTime = int.Parse(data["WashTime"].ToString());
					}

				}

				//图标
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), (Object asset) => {
					m_uiHeaderTex.mainTexture = asset as Texture;
					m_uiHeaderTex.gameObject.SetActive(true);
				});

				//星級
				m_StarNumManager.setStarNum(cardData.Star);
				if(!isSeasonRank){
					m_StarNumManager.gameObject.SetActive(true);
				}
				string flikerName = "ShanCardHeadEffect";
				// Any earlier flicker effect under this slot is destroyed before a new one is
				// loaded, so calling Init more than once doesn't stack effects.
				if(transform.Find(flikerName)) {
					Object.Destroy(transform.Find(flikerName).gameObject);
				}
				Common.LoadCardSkinHeadFliker(cardData,0,m_pobcardObj.transform,0.85f);
				break;
			case 5:
				{
					m_pobjprop.SetActive(false);
					m_pobcardObj.SetActive(true);
					// This case is the rune form of the card branch: the rune is stored before the
					// null check for OnClickCard, then its image and star count are shown.
					RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(data[ "AwardValue" ].ToString());

					m_runeData = runeData;

					if (runeData == null) {
						return;
					}
					m_uiHeaderSprite.gameObject.SetActive(true);
					//图标
					ResourceSystem.LoadAsync(Common.GetRuneImgPath(runeData.RuneId), (Object asset) => {
						m_uiHeaderTex.mainTexture = asset as Texture;
						m_uiHeaderTex.gameObject.SetActive(true);
					});

					//星級
					m_StarNumManager.setStarNum(runeData.Star);

				}


				break;
			case 7:
				{
					m_pobjprop.SetActive(false);
					m_uiHeaderSprite.gameObject.SetActive(true);
					// The count label is shown only for more than one copy; for example, AwardNum
					// 1 leaves the label as it was, while 3 shows "3".
					if (data.Contains("AwardNum")) {
						int awardNum = int.Parse( data[ "AwardNum" ].ToString( ) );

						if (awardNum > 1) {
							mLabNum.text = awardNum + "";
							mLabNum.gameObject.SetActive( true );
						}
					}
					// This reuses the cardData local declared in case 4, which is legal because
					// switch sections share one scope.
					cardData = Singleton<CardDataBase>.Instance.GetCardForID(data[ "AwardValue" ].ToString());

					m_cardData = cardData;

					if (cardData == null) {
						return;
					}
					//图标
					ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), (Object asset) => {
						m_uiHeaderTex.mainTexture = asset as Texture;
						m_uiHeaderTex.gameObject.SetActive(true);
					});

					//星級
					m_StarNumManager.setStarNum(cardData.Star);
					if (!isSeasonRank) {
						// The chip frame marks the card as a fragment and is left hidden in
						// season-rank styling.
						m_texChip.gameObject.SetActive( true );
					}
				}


				break;
			case 10:
				m_pobcardObj.SetActive(false);
				m_pobjprop.SetActive( true );
				//图标
				Common.LoadPropImg(awardvalue, m_texImg);
				m_texImg.gameObject.SetActive(true);
				m_sprImg.gameObject.SetActive(false);

				if (data.Contains("AwardNum"))
				{
					int awardNum = int.Parse( data[ "AwardNum" ].ToString( ) );

					if (awardNum > 1) {
						mLabNum.text = "" + awardNum;
						mLabNum.gameObject.SetActive( true );
					}
				}

				// The prop data is looked up only so that OnClickCard can show its name and
				// description.
				m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data[ "AwardValue" ].ToString());

				break;
			case 12:
				m_pobcardObj.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				// Types 12 and 13 use AwardValue as the count and load a fixed texture
				// asynchronously, so the icon appears once the load completes.
				ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan" , (Object asset) => {
					m_texImg.mainTexture = asset as Texture;
				});
				if (m_cardObj) {
					m_cardObj.gameObject.SetActive(false);
				}
				m_texImg.gameObject.SetActive(true);
				m_sprImg.gameObject.SetActive(false);
			break;
			case 13:
				m_pobcardObj.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon" , (Object asset) => {
					m_texImg.mainTexture = asset as Texture;
				});
				if (m_cardObj) {
					m_cardObj.gameObject.SetActive(false);
				}
				m_texImg.gameObject.SetActive(true);
				m_sprImg.gameObject.SetActive(false);
				break;
			case 15:
				m_pobcardObj.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_texImg.gameObject.SetActive(false);
				m_sprImg.gameObject.SetActive(true);
				// Types 15 and 16 switch the sprite to a different atlas before they set the
				// sprite name, because the name must exist in the assigned atlas.
				m_sprImg.atlas = Resources.Load("UIAtlas/EvilWave/EvilWave",typeof(UIAtlas)) as UIAtlas;
				m_sprImg.spriteName = "jiaoyidaibi_icon";

				break;
			case 16:
				m_pobcardObj.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_texImg.gameObject.SetActive(false);
				m_sprImg.gameObject.SetActive(true);
				m_sprImg.atlas = Resources.Load("UIAtlas/EvilWave/EvilWave",typeof(UIAtlas)) as UIAtlas;
				m_sprImg.spriteName = "gongxunjifen_icon";
				break;
			case 18:
			m_pobcardObj.SetActive(false);
			mLabNum.gameObject.SetActive(true);
			mLabNum.text = awardvalue;
			m_texImg.gameObject.SetActive(true);
			m_sprImg.gameObject.SetActive(false);
			// AwardValue here is an adventure id; its ImgId picks both the image to download and
			// the key under which the texture is cached.
			string viptaceid = Singleton<EvilWaveDataCenter>.Instance.AdventureInfos.Find(m => m.AventureId == int.Parse(awardvalue)).ImgId;
			string imgid = "EvilWave_Adventure_" + viptaceid;
			WebRequest.GetUrl("http://cdn.example/mkhx/fullimg/EvilWave/Experience/"+viptaceid+".png", res => {
				// The texture is applied and cached only when the request reports no error; on
				// failure the texture is left unchanged.
				if (string.IsNullOrEmpty(res.error)) {
					var texture = ((DownloadHandlerTexture)res.downloadHandler).texture;
					m_texImg.mainTexture = texture;
					UserData.Instance.AddTexture(imgid, texture);
				}
			});

				break;
			case 19:
				m_pobjprop.SetActive(false);
				m_pobcardObj.SetActive(true);
				level = 0;
				washTime = 0;
				skillNew = null;
				cndSkill = null;
				// Type 19 follows the same card flow as type 4 but also shows the tag, hides the
				// header frame in the skill branch and loads no flicker effect.
				m_uiTag.gameObject.SetActive(true);
				CardData cardData2 = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());


				m_cardData = cardData2;

				if (cardData2 == null)
				{
					return;
				}
				if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "" &&
					data.Contains("Level") && data["Level"].ToString() != "")
				{
					m_uiHeaderSprite.gameObject.SetActive(false);
					level = int.Parse(data["Level"].ToString());
					skillNew = data["SkillNew"].ToString();
					var skillData2 = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
					m_skillObj.gameObject.SetActive(true);
					if (skillData2 != null)
					{
						ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillData2.SkillCategory.ToString(),
							(Object assets) => {
								m_skillIcon.mainTexture = assets as Texture;
								m_skillIcon.gameObject.SetActive(true);
							});
						m_skillNameLab.text = skillData2.Name;
						m_skillNameLab.gameObject.SetActive(true);
					}
					if (data.Contains("ContractCondition"))
					{
						mForm_ContSkill.gameObject.SetActive(true);
						cndSkill = data["ContractCondition"].ToString();
						if (cndSkill.Equals("0"))
						{
							cndSkill = "20000";
						}
					}else{
						mForm_Skillnew.gameObject.SetActive(true);
					}

				}
				else if (data.Contains("ContractCondition"))
				{
					mForm_Cont.gameObject.SetActive(true);
					cndSkill = data["ContractCondition"].ToString();
					if (cndSkill.Equals("0"))
					{
						cndSkill = "20000";
					}
				}
				else
				{
					m_uiHeaderSprite.gameObject.SetActive(true);
					mForm_Skillnew.gameObject.SetActive(false);
				}

				if (data.Contains("WashTime"))
				{
					if (string.IsNullOrEmpty(data["WashTime"].ToString()))
					{
						washTime = 0;
					}else{
						washTime = int.Parse(data["WashTime"].ToString());
					}

				}

				//图标
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData2.CardId), (Object asset) => {
					m_uiHeaderTex.mainTexture = asset as Texture;
					m_uiHeaderTex.gameObject.SetActive(true);
				});

		
				//星級
				m_StarNumManager.setStarNum(cardData2.Star);
				if(!isSeasonRank){
					m_StarNumManager.gameObject.SetActive(true);
				}
				break;
			case 88:
				m_sprImg.gameObject.SetActive(true);
				m_texImg.gameObject.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				// Types 88, 2001 and 2002 each assign an atlas, then a sprite name from it, with
				// AwardValue as the count.
				m_sprImg.atlas = Resources.Load("UIAtlas/Pray/Pray",typeof(UIAtlas)) as UIAtlas;
				m_sprImg.spriteName = "xingshi_xiaoicon";
				m_pobcardObj.SetActive(false);
				break;
			case 2001:
				m_sprImg.gameObject.SetActive(true);
				m_texImg.gameObject.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_sprImg.atlas = Resources.Load("UIAtlas/common/ui_common",typeof(UIAtlas)) as UIAtlas;
				m_sprImg.spriteName = "icon_zhanling_exp";
				m_pobcardObj.SetActive(false);
				break;
			case 2002:
				m_sprImg.gameObject.SetActive(true);
				m_texImg.gameObject.SetActive(false);
				mLabNum.gameObject.SetActive(true);
				mLabNum.text = awardvalue;
				m_sprImg.atlas = Resources.Load("UIAtlas/common/ui_common",typeof(UIAtlas)) as UIAtlas;
				m_sprImg.spriteName = "icon_jinzhanlinbi";
				m_pobcardObj.SetActive(false);
				break;
		}
    }


    /// <summary>
    /// Opens a detail view that depends on the type stored by the last Init: user-card details for
    /// 4 and 19, base card for 7, base rune for 5 and prop info for 10. A click on any other type
    /// does nothing.
    /// </summary>
    void OnClickCard() {

		switch (awardtypes)
		{
			case 4:
			if (m_cardData == null) {
				return;
			}
			if (string.IsNullOrEmpty(skillNew))
			{
				// Levels above 10 mark the card as a season award; for example, level 12 gives
				// true and level 10 gives false.
				bool isSeasonAward = (level > 10 ? true : false);

				// With no new skill, an empty skill string is passed and only the level and
				// condition differ from the base card.
				CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isSeasonAward,"", 0, 0, 0, 0, 0,cndSkill), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
			}else{
				bool isSeasonAward = (level > 10 ? true : false);

				CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isSeasonAward,skillNew, 0, 0, 0, 0, 0,cndSkill), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
			}
				break;
			case 7:
				CardRuneDetailsWindow.ShowBaseCard(m_cardData);
				break;
			case 5:
				CardRuneDetailsWindow.ShowBaseRune(m_runeData);
				break;
			case 10:
				Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
				break;
			case 19:
				if (m_cardData == null) {
					return;
				}
				if (string.IsNullOrEmpty(skillNew))
				{
					bool isSeasonAward = (level > 10 ? true : false);

					CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isSeasonAward,"", 0, 0, 0, 0, 0,cndSkill), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
				}else{
					bool isSeasonAward = (level > 10 ? true : false);

					CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isSeasonAward,skillNew, 0, 0, 0, 0, 0,cndSkill), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
				}
				break;
		}

    }

	/// <summary>
	/// These are written by Init and read by OnClickCard; they keep the values from the most recent
	/// Init call.
	/// </summary>
	private string cndSkill;
	private string skillNew;
	private int level;
	private int washTime;
	private RuneData m_runeData;
	private CardData m_cardData;
	private HolyModel m_holyData;
	private PropData m_propdata;
}
