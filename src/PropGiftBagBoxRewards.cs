/*
 * Renders one gift-box reward entry from a JSON award record and lets the player inspect or pick
 * it. Init reads AwardType and AwardValue and stores the type in awardtypes. For each type it
 * switches the sprite, texture, card, skin and label widgets and caches the card, rune, prop or
 * skin data it looked up. OnClickCard later switches on that same awardtypes and opens a details
 * view from the cached data, so Init must run first. The selection toggle flips the select icon,
 * reports through the callback given to Init, and resets the selection visuals of sibling entries
 * under the same parent whose names differ from this entry's number.
 */
using UnityEngine;
using System;

public class PropGiftBagBoxRewards : MonoBehaviour
{
    public UISprite m_sprImg;
    public UITexture m_texImg;
    public GameObject m_pobjprop;


    public Transform m_tranCardParent;

    public GameObject m_pobcardObj;

    public UILabel mLabNum;
    CardObject m_cardObj;
    //运气卡
    public UITexture m_uiHeaderTex;
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;
    public UITexture m_texChip;

    //契约之卡
    public GameObject m_skillObj;
    public UITexture m_skillIcon;
    public UILabel m_skillNameLab;
    public UITexture mForm_ContSkill;
    public UITexture mForm_Cont;
    public UITexture mForm_Skillnew;

    //奖励重铸
    public UITexture m_texFiexd;
    public UITexture m_texRandom;

    public UISprite m_spr_Bg;

    public GameObject m_pobjSelectBtn;
    public UISprite m_pobjSelectBtnBG;
    public UILabel m_labTitle;
    public UISprite m_spr_SelectIcon;
    public UIGrid UIGrid;

    /// <summary>
    /// Selection has no field of its own: it is read from and written to the active flag of
    /// m_spr_SelectIcon, so anything that toggles that icon also changes this value.
    /// </summary>
    public bool SelectReward
    {
        get
        {
            return m_spr_SelectIcon.gameObject.activeSelf;
        }
        set
        {
            m_spr_SelectIcon.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// The AwardType parsed by Init; OnClickCard switches on it, so it decides which cached data
    /// field is read later.
    /// </summary>
    public int awardtypes;

    /// <summary>
    /// Details for card rewards, filled only for AwardType 4 and reset at the start of that case;
    /// OnClickCard passes level, skillNew and cndSkill into the UserCardInfo it shows.
    /// </summary>
    private string cndSkill;
    private string skillNew;
    private int level;
    private int washTime;

    private RuneData m_runeData;
    private CardData m_cardData;
    private HolyModel m_holyData;
    private PropData m_propdata;

    /// <summary>
    /// The number passed to Init. It is reported through callback on selection and compared with
    /// sibling object names in BtnShowState, so each sibling must be named by its own number.
    /// </summary>
    private int selectNum;
    private int propId;
    private RewardSlect callback;
    public delegate void RewardSlect(int id);

    public GameObject m_skin;
    public UITexture m_skinIcon;
    public UITexture m_skin_rarity;
    private SkinData skinData;

    #region Init
    /// <summary>
    /// Sets up the entry for one award record. data must hold AwardType and AwardValue, and
    /// AwardType must parse as an integer or int.Parse throws. A null _callback leaves any earlier
    /// callback in place. A type of "3" or an openType of 2 hides the background and the select
    /// button, which leaves the entry view-only.
    /// </summary>
    public void Init(LitJson.JsonData data, string type, int number, int propid, RewardSlect _callback, int openType)
    {
        propId = propid;
        selectNum = number;
        if (_callback != null)
        {
            callback = _callback;
        }
        if (type == "3" || openType == 2)
        {
            m_spr_Bg.gameObject.SetActive(false);
            m_pobjSelectBtn.gameObject.SetActive(false);
        }
        else
        {
            m_spr_Bg.gameObject.SetActive(true);
            m_pobjSelectBtn.gameObject.SetActive(true);
        }

        string idStr = data["AwardType"].ToString();
        string Value = data["AwardValue"].ToString();
        awardtypes = int.Parse(idStr);

        // The skin widget is hidden up front, and only case 89 turns it back on.
        m_skin.SetActive(false);
        switch (int.Parse(idStr))
        {
            // Types 1, 2 and 3 share one layout: an atlas sprite plus the raw AwardValue string as
            // the count. Only the sprite name differs between them.
            case 1:
                m_sprImg.gameObject.SetActive(true);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                m_texImg.gameObject.SetActive(false);
                m_sprImg.spriteName = "icon_coin_1";
                m_pobcardObj.SetActive(false);
                return;
            case 2:

                m_sprImg.gameObject.SetActive(true);
                m_texImg.gameObject.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                m_sprImg.spriteName = "icon_dimond_2";
                m_pobcardObj.SetActive(false);
                return;
            case 3:

                m_sprImg.gameObject.SetActive(true);
                m_texImg.gameObject.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                m_sprImg.spriteName = "icon_piece_1";
                m_pobcardObj.SetActive(false);
                return;
            case 4:
                m_pobjprop.SetActive(false);
                m_pobcardObj.SetActive(true);
                // These are cleared before parsing so that a reused entry does not keep the
                // previous card's skill, level or contract values.
                level = 0;
                washTime = 0;
                skillNew = null;
                cndSkill = null;
                CardData card = CardDataBase.Instance.GetCardForID(data["AwardValue"].ToString());
                m_cardData = card;
                // With no matching card the method stops with m_cardData null, and OnClickCard
                // then does nothing for type 4.
                if (card == null)
                {
                    return;
                }
                // A card counts as carrying a new skill only when SkillNew and Level are both
                // present and non-empty; otherwise level stays 0 and skillNew stays null.
                if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "" && data.Contains("Level") && data["Level"].ToString() != "")
                {
                    //运气卡
                    m_uiHeaderSprite.gameObject.SetActive(false);
                    level = int.Parse(data["Level"].ToString());
                    skillNew = data["SkillNew"].ToString();
                    SkillData skillData = SkillDataBase.Instance.GetSkillData(skillNew);
                    m_skillObj.gameObject.SetActive(true);
                    if (skillData != null)
                    {
                        // The skill icon path is built from the skill's SkillCategory and loaded
                        // asynchronously, so the icon appears once the load completes while the
                        // name label is set at once.
                        ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory, (UnityEngine.Object assets) =>
                        {
                            m_skillIcon.mainTexture = assets as Texture;
                            m_skillIcon.gameObject.SetActive(true);
                        });
                        m_skillNameLab.text = skillData.Name;
                        m_skillNameLab.gameObject.SetActive(true);

                    }
                    if (data.Contains("ContractCondition"))
                    {
                        //运气卡习得契约
                        mForm_ContSkill.gameObject.SetActive(true);
                        cndSkill = data["ContractCondition"].ToString();
                        // A ContractCondition of "0" is stored as "20000"; the branch without a
                        // new skill makes the same substitution.
                        if (cndSkill.Equals("0"))
                        {
                            cndSkill = "20000";
                        }
                    }
                    else
                    {
                        //运气卡
                        mForm_Skillnew.gameObject.SetActive(true);
                    }
                }
                else
                {

                    if (data.Contains("ContractCondition"))
                    {
                        //无习得无技能契约
                        mForm_Cont.gameObject.SetActive(true);
                        cndSkill = data["ContractCondition"].ToString();
                        if (cndSkill.Equals("0"))
                        {
                            cndSkill = "20000";
                        }

                    }
                    else
                    {
                        //无习得无技能无契约
                        m_uiHeaderSprite.gameObject.SetActive(true);
                        mForm_Skillnew.gameObject.SetActive(false);
                    }
                }
                // WashTime stays 0 when the key is missing or empty; a non-numeric value makes
                // int.Parse throw.
                if (data.Contains("WashTime"))
                {
                    if (string.IsNullOrEmpty(data["WashTime"].ToString()))
                    {
                        washTime = 0;
                    }
                    else
                    {
                        washTime = int.Parse(data["WashTime"].ToString());
                    }
                }
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), (UnityEngine.Object asset) =>
                {
                    m_uiHeaderTex.mainTexture = asset as Texture;
                    m_uiHeaderTex.gameObject.SetActive(true);
                });
                // The star count is set right away, while the head texture requested above arrives
                // asynchronously.
                m_StarNumManager.setStarNum(card.Star);
                m_StarNumManager.gameObject.SetActive(true);
                // Any direct child of this entry named ShanCardHeadEffect is destroyed before the
                // head effect is loaded under the card object; Unity's Destroy takes effect at the
                // end of the frame.
                string fliker = "ShanCardHeadEffect";
                if ((bool)transform.Find(fliker))
                {
                    UnityEngine.Object.Destroy(transform.Find(fliker).gameObject);
                }
                Common.LoadCardSkinHeadFliker(card, 0, m_pobcardObj.transform, 0.85f);
                break;
            case 5:
                {
                    m_pobjprop.SetActive(false);
                    m_pobcardObj.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    // m_uiHeaderSprite is enabled both before and after the lookup, so it stays
                    // visible even when the rune is missing and the method returns.
                    RuneData runeData = RuneDataBase.Instance.GetRuneForID(data["AwardValue"].ToString());
                    m_runeData = runeData;
                    if (runeData == null)
                    {
                        return;
                    }
                    m_uiHeaderSprite.gameObject.SetActive(true);

                    ResourceSystem.LoadAsync(Common.GetRuneImgPath(runeData.RuneId), (UnityEngine.Object asset) =>
                    {
                        m_uiHeaderTex.mainTexture = asset as Texture;
                        m_uiHeaderTex.gameObject.SetActive(true);
                    });
                    m_StarNumManager.setStarNum(runeData.Star);
                    break;
                }
            // Type 7 shows a card head with the chip overlay. The count label is shown only when
            // AwardNum is above 1: AwardNum 3 shows "3", while AwardNum 1 leaves the label
            // untouched.
            case 7:
                {
                    m_pobjprop.SetActive(false);
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    CardData _card;
                    if (data.Contains("AwardNum"))
                    {
                        int awardNum = int.Parse(data["AwardNum"].ToString());
                        if (awardNum > 1)
                        {
                            mLabNum.text = awardNum.ToString();
                            mLabNum.gameObject.SetActive(true);
                        }
                    }
                    _card = CardDataBase.Instance.GetCardForID(data["AwardValue"].ToString());
                    m_cardData = _card;
                    if (_card == null)
                    {
                        return;
                    }

                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(_card.CardId), (UnityEngine.Object assets) =>
                    {
                        m_uiHeaderTex.mainTexture = assets as Texture;
                        m_uiHeaderTex.gameObject.SetActive(true);
                    });

                    m_StarNumManager.setStarNum(_card.Star);
                    m_texChip.gameObject.SetActive(true);
                    break;
                }
            // Prop rewards load their image from AwardValue and cache the PropData that
            // OnClickCard reads for the name and description popup.
            case 10://道具
                m_pobcardObj.SetActive(false);
                m_pobjprop.SetActive(true);
                Common.LoadPropImg(Value, m_texImg);
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                if (data.Contains("AwardNum"))
                {
                    int awardNum = int.Parse(data["AwardNum"].ToString());
                    if (awardNum > 1)
                    {
                        mLabNum.text = awardNum.ToString();
                        mLabNum.gameObject.SetActive(true);
                    }
                }
                m_propdata = PropDataBase.Instance.GetPropDataForID(data["AwardValue"].ToString());
                break;
            // Types 12 and 13 differ only in the fixed texture they load; the count comes straight
            // from AwardValue.
            case 12:
                m_pobcardObj.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) =>
                {
                    m_texImg.mainTexture = asset as Texture;
                });
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                break;
            case 13:
                m_pobcardObj.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) =>
                {
                    m_texImg.mainTexture = asset as Texture;
                });
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                break;

            case 88:
                m_sprImg.gameObject.SetActive(true);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = Value;
                m_texImg.gameObject.SetActive(false);
                // The atlas is loaded synchronously and assigned before spriteName, so the sprite
                // name is resolved against that atlas.
                m_sprImg.atlas = UnityEngine.Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "xingshi_xiaoicon";
                m_pobcardObj.SetActive(false);
                return;

            case 89:
                m_pobcardObj.SetActive(false);
                m_pobjprop.SetActive(false);
                m_skin.SetActive(true);
                // The skin icon and the skin id both come from AwardValue and AwardNum. With
                // AwardValue "123" and AwardNum "2", the icon path is the card head path for "123"
                // plus "-2", while the skin lookup id is "1232" with no separator.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()) + "-" + data["AwardNum"].ToString(), (UnityEngine.Object asset) =>
                {
                    m_skinIcon.mainTexture = asset as Texture;
                });
                skinData = SkinDataBase.Instance.GetSkinForID(data["AwardValue"].ToString() + data["AwardNum"].ToString());
                // A skin id that is not in SkinDataBase hides the rarity label.
                SetSkinRaity(skinData != null ? skinData.SkinRaity : 0);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Shows the rarity label only for values above 0; zero or a negative value hides it. The
    /// texture folder depends on the client language: "chs" uses the chs folder and anything else
    /// uses en. For example, rarity 3 with a non-chs language loads
    /// Localization/en/textures/text/text_skin_rarity_3.
    /// </summary>
    public void SetSkinRaity(int raity)
    {
        if (raity > 0)
        {
            m_skin_rarity.gameObject.SetActive(true);
            string imgpath = "";
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                imgpath = "Localization/chs/textures/text/text_skin_rarity_" + raity;
            }
            else
            {
                imgpath = "Localization/en/textures/text/text_skin_rarity_" + raity;
            }
            ResourceSystem.LoadAsync(imgpath, (UnityEngine.Object asset) =>
            {
                m_skin_rarity.mainTexture = asset as Texture;
            });
        }
        else
        {
            m_skin_rarity.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Opens a details view for the reward set up by Init, using the data Init cached. Types other
    /// than 4, 5, 7, 10 and 89 do nothing.
    /// </summary>
    void OnClickCard()
    {
        switch (awardtypes)
        {
            case 4:
                if (m_cardData == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(skillNew))
                {
                    // A level above 10 marks the card as awakened in the details view: level 11
                    // sets awaken, level 10 does not. The two branches differ only in passing an
                    // empty skill string or skillNew.
                    bool awaken = false;
                    if (level > 10)
                    {
                        awaken = true;
                    }
                    CardRuneDetailsWindow.ShowUserCard(
                        new UserCardInfo(""
                        , m_cardData.CardId, level, awaken, ""
                        , 0, 0, 0, 0, 0, cndSkill, 0, 0)
                        , CardRuneDetailsWindow.ButtonType.None
                        , CardRuneDetailsWindow.ButtonType.None);
                }
                else
                {
                    bool awaken = false;
                    if (level > 10)
                    {
                        awaken = true;
                    }
                    CardRuneDetailsWindow.ShowUserCard(
                        new UserCardInfo(""
                        , m_cardData.CardId, level, awaken, skillNew
                        , 0, 0, 0, 0, 0, cndSkill, 0, 0)
                        , CardRuneDetailsWindow.ButtonType.None
                        , CardRuneDetailsWindow.ButtonType.None);
                }
                break;
            case 7:
                CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
                break;

            case 5:
                CardRuneDetailsWindow.ShowBaseRune(m_runeData);
                break;

            case 10:
                // m_propdata comes from the type 10 lookup in Init.
                EndlessPalaceControl.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                break;
            case 89:
                if (skinData != null)
                {
                    CardRuneDetailsWindow.ShowSkinCard(skinData);
                }
                break;
            default:
                break;
        }
    }

    void OnClickSecectRewards()
    {
        // Flips this entry's selection, then refreshes this entry and its siblings.
        SelectReward = !SelectReward;
        BtnShowState();
    }


    void BtnShowState()
    {
        // Every call first reports selectNum. When the entry has just been deselected the callback
        // is called again with -1, so a listener that keeps the last value ends up with no choice.
        if (callback != null)
        {
            callback(selectNum);
        }
        if (SelectReward)
        {
            m_spr_SelectIcon.gameObject.SetActive(true);
            m_pobjSelectBtnBG.spriteName = "yixuanze_xiaoanniu";
            m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("ui_awardContent_exchangeCard_YiXuanZe");
        }
        else
        {
            if (callback != null)
            {
                callback(-1);
            }
            m_spr_SelectIcon.gameObject.SetActive(false);
            m_pobjSelectBtnBG.spriteName = "xuanze_xiaoanniu";
            m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_SELECT");
        }
        // Resetting the other siblings here makes the selection exclusive among them. Each sibling
        // whose name differs from selectNum must have children named Sprite, btn_Receive/bg and
        // btn_Receive/Label, because Find returns null otherwise and the chained access throws.
        foreach (Transform item in base.gameObject.transform.parent)
        {
            if (item.name != selectNum.ToString())
            {
                item.Find("Sprite").gameObject.SetActive(false);
                item.Find("btn_Receive/bg").gameObject.GetComponent<UISprite>().spriteName = "xuanze_xiaoanniu";
                item.Find("btn_Receive/Label").gameObject.GetComponent<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("HD_SELECT");
            }
        }
    }
    #endregion
}
