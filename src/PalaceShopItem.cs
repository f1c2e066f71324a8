/*
 * Drives one row of a shop list. Init reads a JSON row with Price, Paytype, AwardType and
 * AwardValue, sets the price and payment icon, hides every optional visual, and then hands off to
 * one award-specific Init method that turns back on only the parts it needs. Those methods keep
 * their lookups (card, rune, holy item or prop data, plus skill and level values) in fields, so
 * OnClickedSelf can open a detail view later without re-reading the row. OnClickedBuy checks the
 * purchase limit and the matching balance before passing this item to the handler given to Init.
 * UpdateLimitDisplay can be called again on its own to refresh the remaining count.
 */
using LitJson;
using System;
using UnityEngine;

public class PalaceShopItem : MonoBehaviour
{
    private const string Coin = "icon_coin_1";
    private const string Dimond = "icon_dimond_2";
    private string yellowColor = "DFBC2D";
    private string whiteColoe = "BDBABD";
    public UISprite mPayIcon1;
    public UISprite mPayIcon2;
    public UILabel mLabPrice;
    public UILabel mLabName;
    public UILabel mLabNum;
    public UILabel mLabLimit;
    public UILabel mLabLimitNum;
    public UISprite mSprCoseBottom;
    public UITexture m_uiHeaderTex;
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;
    public UITexture m_texChip;
    public GameObject m_skillObj;
    public UITexture m_skillIcon;
    public UILabel m_skillNameLab;
    public GameObject mForm_Normal;
    public GameObject mForm_Cont;
    public UISprite mForm_Skillnew;
    /// <summary>
    /// Row given to Init. The award methods read further keys from it, and GetData exposes it to
    /// the buy handler.
    /// </summary>
    private JsonData Data;
    /// <summary>
    /// Contract condition text for a card with a new skill, which OnClickedSelf passes into
    /// UserCardInfo.
    /// </summary>
    private string cndSkill;
    private string skillNew;
    /// <summary>
    /// Card level from the row's Level key. OnClickedSelf treats any value above 10 as transformed.
    /// </summary>
    private int level;
    private int washTime;
    /// <summary>
    /// These fields are set by the award methods from the row's AwardValue, and OnClickedSelf reads
    /// them to choose which detail view to open.
    /// </summary>
    private RuneData m_runeData;
    private CardData m_cardData;
    private HolyModel m_holyData;
    private PropData m_propdata;
    private int AwardValue;
    private int AwardType;
    private int PayType;
    private int Price;
    /// <summary>
    /// Remaining purchases. A value of 0 blocks OnClickedBuy and greys the row, and -1 shows a
    /// localized text instead of a number.
    /// </summary>
    private int LimitNum;
    /// <summary>
    /// OnClickedBuy calls this with the item once the balance check passes.
    /// </summary>
    private Action<PalaceShopItem> BuyHandle;

    public JsonData GetData()
    {
        return Data;
    }

    public string GetName()
    {
        return mLabName.text;
    }

    public int GetPayType()
    {
        return PayType;
    }

    /// <summary>
    /// Null data returns before anything changes, so the item keeps whatever it showed before. The
    /// four numeric fields go through int.Parse, so a non-numeric value throws here, after Data,
    /// BuyHandle and the limit display have already been set.
    /// </summary>
    public void Init(JsonData data, int limitNum, Action<PalaceShopItem> buyHandle)
    {
        if (data == null)
        {
            return;
        }
        Data = data;
        BuyHandle = buyHandle;
        UpdateLimitDisplay(limitNum);
        Price = int.Parse(data["Price"].ToString());
        PayType = int.Parse(data["Paytype"].ToString());
        AwardType = int.Parse(data["AwardType"].ToString());
        AwardValue = int.Parse(data["AwardValue"].ToString());
        mLabPrice.text = Price.ToString();
        // Codes 1 and 2 share the single icon mPayIcon2 and only swap its sprite. Code 3 shows
        // mPayIcon1 instead, and any other code leaves both icons as they were.
        switch (PayType)
        {
            case 1:
                mPayIcon1.gameObject.SetActive(false);
                mPayIcon2.gameObject.SetActive(true);
                mPayIcon2.spriteName = "icon_coin_1";
                break;
            case 2:
                mPayIcon1.gameObject.SetActive(false);
                mPayIcon2.gameObject.SetActive(true);
                mPayIcon2.spriteName = "icon_dimond_2";
                break;
            case 3:
                mPayIcon1.gameObject.SetActive(true);
                mPayIcon2.gameObject.SetActive(false);
                break;
        }
        // Hiding these parts first lets a reused item drop the previous award's visuals, and each
        // award method then enables only what it uses.
        mForm_Normal.gameObject.SetActive(false);
        mForm_Skillnew.gameObject.SetActive(false);
        mForm_Cont.gameObject.SetActive(false);
        m_uiHeaderTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        mLabNum.gameObject.SetActive(false);
        m_skillObj.gameObject.SetActive(false);
        m_StarNumManager.setStarNum(0);
        // Codes with no case here get no award visuals at all, only the price and the payment
        // icon.
        switch (AwardType)
        {
            case 1:
                InitCoin();
                break;
            case 2:
                InitDimond();
                break;
            case 3:
                InitTicket();
                break;
            case 4:
                InitCard();
                break;
            case 5:
                InitRune();
                break;
            case 7:
                InitFrag();
                break;
            case 10:
                InitProp();
                break;
            case 12:
                InitTicket_Cont();
                break;
            case 13:
                InitLongJing();
                break;
        }
    }

    /// <summary>
    /// Stores the limit that OnClickedBuy checks and restyles the row. A value of 0 turns both
    /// labels grey and swaps in the grey button sprite, while still printing "0". Any other value
    /// uses yellow and the yellow sprite, and -1 shows the localized StarExpeditionRemainder4 text
    /// in place of a number.
    /// </summary>
    public void UpdateLimitDisplay(int limitNum)
    {
        LimitNum = limitNum;
        if (LimitNum == 0)
        {
            mLabLimitNum.color = Color.gray;
            mLabLimit.color = Color.gray;
            mSprCoseBottom.spriteName = "huise_xiaoanniu";
            mLabLimitNum.text = LimitNum.ToString();
        }
        else
        {
            if (limitNum == -1)
            {
                mLabLimitNum.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder4");
            }
            else
            {
                mLabLimitNum.text = LimitNum.ToString();
            }
            mLabLimitNum.color = Color.yellow;
            mLabLimit.color = Color.yellow;
            mSprCoseBottom.spriteName = "huangse_xiaoanniu";
        }
    }

    /// <summary>
    /// InitDimond and InitTicket below follow the same steps: the count comes from AwardValue, a
    /// header sprite is taken from the atlas, and the name is a localized string; only the sprite
    /// and name key differ.
    /// </summary>
    private void InitCoin()
    {
        mLabNum.gameObject.SetActive(true);
        mForm_Normal.gameObject.SetActive(true);
        m_uiHeaderSprite.gameObject.SetActive(true);
        mLabNum.text = Data["AwardValue"].ToString();
        m_uiHeaderSprite.spriteName = "icon_coin_1";
        mLabName.text = LanguageSystem.Instance.IDTable.GetUIString("dungeonAward1");
    }

    private void InitDimond()
    {
        mLabNum.gameObject.SetActive(true);
        mForm_Normal.gameObject.SetActive(true);
        m_uiHeaderSprite.gameObject.SetActive(true);
        mLabNum.text = Data["AwardValue"].ToString();
        m_uiHeaderSprite.spriteName = "icon_dimond_2";
        mLabName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
    }

    private void InitTicket()
    {
        mLabNum.gameObject.SetActive(true);
        mForm_Normal.gameObject.SetActive(true);
        m_uiHeaderSprite.gameObject.SetActive(true);
        mLabNum.text = Data["AwardValue"].ToString();
        m_uiHeaderSprite.spriteName = "icon_piece_1";
        mLabName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3");
    }

    /// <summary>
    /// Clearing these fields first stops OnClickedSelf from using skill or level values left by an
    /// earlier Init of a reused item. If the card id is unknown, the method stops with m_cardData
    /// null, none of the forms are shown, and OnClickedSelf then ignores clicks.
    /// </summary>
    private void InitCard()
    {
        level = 0;
        washTime = 0;
        skillNew = null;
        cndSkill = null;
        CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(Data["AwardValue"].ToString());
        m_cardData = cardForID;
        if (cardForID == null)
        {
            return;
        }
        // The new-skill layout needs both keys. If either is missing, the card uses mForm_Normal
        // and keeps level 0 and a null skillNew, so OnClickedSelf shows the base card.
        if (Data.Contains("SkillNew") && Data.Contains("Level"))
        {
            level = int.Parse(Data["Level"].ToString());
            skillNew = Data["SkillNew"].ToString();
            SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
            m_skillObj.gameObject.SetActive(true);
            // The icon path ends in the skill's category, and the icon appears only once the
            // asynchronous load calls back; the name label is filled straight away.
            ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory, delegate (UnityEngine.Object assets)
            {
                m_skillIcon.mainTexture = (assets as Texture);
                m_skillIcon.gameObject.SetActive(true);
            });
            m_skillNameLab.text = skillData.Name;
            m_skillNameLab.gameObject.SetActive(true);
            // With ContractCondition present, the contract frame is shown and the condition stored
            // for OnClickedSelf, with a value of "0" stored as "20000" instead. Without it, the
            // frame sprite is picked from the card's Race.
            if (Data.Contains("ContractCondition"))
            {
                mForm_Cont.gameObject.SetActive(true);
                cndSkill = Data["ContractCondition"].ToString();
                if (cndSkill.Equals("0"))
                {
                    cndSkill = "20000";
                }
            }
            else
            {
                int race = int.Parse(cardForID.Race);
                string spriteName = "";
                // Race values 1 to 5 each have their own frame sprite, and any other number falls
                // back to the default one. Race text that is not numeric makes int.Parse throw.
                switch (race)
                {
                    case 1:
                        spriteName = "wangguo_kuang";
                        break;
                    case 2:
                        spriteName = "senglin_kuang";
                        break;
                    case 3:
                        spriteName = "manhuang_kuang";
                        break;
                    case 4:
                        spriteName = "diyu_kuang";
                        break;
                    case 5:
                        spriteName = "mozu_kuang";
                        break;
                    default:
                        spriteName = "sucai_kuang";
                        break;
                }
                mForm_Skillnew.spriteName = spriteName;
                mForm_Skillnew.gameObject.SetActive(true);
            }
        }
        else
        {
            mForm_Normal.gameObject.SetActive(true);
        }
        // An empty WashTime counts as 0, while a non-numeric one throws.
        if (Data.Contains("WashTime"))
        {
            string washTimeText = Data["WashTime"].ToString();
            if (string.IsNullOrEmpty(washTimeText))
            {
                washTime = 0;
            }
            else
            {
                washTime = int.Parse(washTimeText);
            }
        }
        // The head texture is shown only when the load finishes, so the row can appear for a
        // moment without it.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object asset)
        {
            m_uiHeaderTex.mainTexture = (asset as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        mLabName.text = cardForID.CardName;
        m_StarNumManager.setStarNum(cardForID.Star);
        m_StarNumManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike InitCard, this shows the normal form before the lookup, so an unknown rune id still
    /// leaves a visible but empty frame, with m_runeData null.
    /// </summary>
    private void InitRune()
    {
        mForm_Normal.gameObject.SetActive(true);
        RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(Data["AwardValue"].ToString());
        m_runeData = runeForID;
        if (runeForID == null)
        {
            return;
        }
        mForm_Normal.gameObject.SetActive(true);
        ResourceSystem.LoadAsync(Common.GetRuneImgPath(runeForID.RuneId), delegate (UnityEngine.Object asset)
        {
            m_uiHeaderTex.mainTexture = (asset as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        mLabName.text = runeForID.RuneName;
        m_StarNumManager.setStarNum(runeForID.Star);
    }

    /// <summary>
    /// The count label appears only when AwardNum is above 1. With 1, or with no AwardNum key, it
    /// stays hidden from the reset in Init. After the card lookup, the chip texture is shown over
    /// the head.
    /// </summary>
    private void InitFrag()
    {
        mForm_Normal.gameObject.SetActive(true);
        if (Data.Contains("AwardNum"))
        {
            int awardNum = int.Parse(Data["AwardNum"].ToString());
            if (awardNum > 1)
            {
                mLabNum.text = awardNum.ToString();
                mLabNum.gameObject.SetActive(true);
            }
        }
        CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(Data["AwardValue"].ToString());
        m_cardData = cardForID;
        if (cardForID == null)
        {
            return;
        }
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardForID.CardId), delegate (UnityEngine.Object assets)
        {
            m_uiHeaderTex.mainTexture = (assets as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        mLabName.text = cardForID.CardName;
        m_StarNumManager.setStarNum(cardForID.Star);
        m_texChip.gameObject.SetActive(true);
    }

    private void InitProp()
    {
        mForm_Normal.gameObject.SetActive(true);
        if (Data.Contains("AwardNum"))
        {
            int awardNum = int.Parse(Data["AwardNum"].ToString());
            if (awardNum > 1)
            {
                mLabNum.text = awardNum.ToString();
                mLabNum.gameObject.SetActive(true);
            }
        }
        m_uiHeaderTex.gameObject.SetActive(true);
        // Parsing AwardValue and printing it again drops leading zeros, so "007" loads
        // Imgs/props/ICON7. The header object is enabled before the load, so it keeps whatever
        // texture it already holds until the callback replaces it.
        ResourceSystem.LoadAsync("Imgs/props/ICON" + int.Parse(Data["AwardValue"].ToString()).ToString(), delegate (UnityEngine.Object asset)
        {
            m_uiHeaderTex.mainTexture = (asset as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        // A Holy key on the row switches the name lookup to holy item data. Which of the two
        // fields gets set decides the view OnClickedSelf opens.
        if (Data.Contains("Holy"))
        {
            m_holyData = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(Data["AwardValue"].ToString());
            mLabName.text = m_holyData.Name;
        }
        else
        {
            m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(Data["AwardValue"].ToString());
            mLabName.text = m_propdata.Name;
        }
    }

    /// <summary>
    /// The texture path is fixed, and AwardValue serves only as the count.
    /// </summary>
    private void InitTicket_Cont()
    {
        mForm_Normal.gameObject.SetActive(true);
        mLabNum.gameObject.SetActive(true);
        ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate (UnityEngine.Object asset)
        {
            m_uiHeaderTex.mainTexture = (asset as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        mLabNum.text = Data["AwardValue"].ToString();
        mLabName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");
    }

    /// <summary>
    /// Uses the same layout as InitTicket_Cont, with its own texture path and name key.
    /// </summary>
    private void InitLongJing()
    {
        mForm_Normal.gameObject.SetActive(true);
        mLabNum.text = Data["AwardValue"].ToString();
        mLabNum.gameObject.SetActive(true);
        mLabName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");
        ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", delegate (UnityEngine.Object asset)
        {
            m_uiHeaderTex.mainTexture = (asset as Texture);
            m_uiHeaderTex.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Opens a detail view for the award. Award types other than 4, 5, 7 and 10 ignore the click.
    /// </summary>
    private void OnClickedSelf()
    {
        switch (AwardType)
        {
            case 4:
                {
                    if (m_cardData == null)
                    {
                        return;
                    }
                    // Without a new skill, the plain card view opens with default values.
                    if (string.IsNullOrEmpty(skillNew))
                    {
                        CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
                        return;
                    }
                    // A level above 10 counts as transformed: level 12 gives true and level 10
                    // gives false. Only the card id, level, new skill and contract condition come
                    // from the row; the other UserCardInfo arguments are zero, empty or null.
                    bool isTransform = level > 10;
                    UserCardInfo userCardInfo = new UserCardInfo("", m_cardData.CardId, level, isTransform, skillNew, 0, 0, 0, 0, 0, cndSkill, 0, 0, null, null, null, null, 0);
                    CardRuneDetailsWindow.ShowUserCard(userCardInfo, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                    break;
                }
            case 5:
                CardRuneDetailsWindow.ShowBaseRune(m_runeData, null);
                break;
            case 7:
                CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
                break;
            // Holy data wins when both fields are set, and with neither set nothing opens.
            case 10:
                if (m_holyData != null)
                {
                    Singleton<EndlessPalaceControl>.Instance.ShowHolyInfo(m_holyData);
                }
                else if (m_propdata != null)
                {
                    Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                }
                break;
        }
    }

    /// <summary>
    /// Only a limit of exactly 0 refuses the purchase; -1 and positive limits go on to the balance
    /// check. PayType 1 compares coins, 2 compares Cash, and 3 compares the current holy spirit
    /// value, while any other PayType skips the check. Nothing is deducted here; BuyHandle receives
    /// this item, and GetData, GetPayType and GetName give it the row, currency and name.
    /// </summary>
    private void OnClickedBuy()
    {
        if (LimitNum == 0)
        {
            return;
        }
        if (PayType == 1)
        {
            if (UserData.Instance.Info.Coins < Price)
            {
                Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("没有足够的金币"));
                return;
            }
        }
        else if (PayType == 2)
        {
            if (UserData.Instance.Info.Cash < Price)
            {
                Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("DiamondsNotEnough"));
                return;
            }
        }
        else if (PayType == 3 && Singleton<EndlessPalaceData>.Instance.HolySpirit_Now < Price)
        {
            Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_NotEnough_HolySprite"));
            return;
        }
        if (BuyHandle != null)
        {
            BuyHandle(this);
        }
    }
}
