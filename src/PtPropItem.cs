/*
 * Fills one row of the PT exchange list from a server entry and handles clicks on it. Init turns
 * the entry's Type into a card, rune or prop view and, while doing so, records the award type, the
 * looked-up table data and the request fields in the private JsonData. OnClickCard later uses
 * those fields to pick which detail popup to open. OnClickExchange passes them, with price,
 * remaining count, PT count, PT id and prayer type, to the exchange message box. Both click
 * handlers depend on Init having run first.
 */
using UnityEngine;
using LitJson;

public class PtPropItem : MonoBehaviour
{
    public UILabel m_labPropName;
    public UILabel m_labTime;
    public UILabel m_labSurplus;
    public UILabel m_labPT;
    public GameObject m_pobjProp;
    public GameObject m_pobjCard_Rune;
    public StarNumManager m_StarNumManager;
    public UITexture m_texChip;
    public UITexture mForm_ContSkill;
    public UITexture mForm_Cont;
    public UITexture mForm_Skillnew;
    public GameObject m_pobjSkill;
    public UILabel m_labSkillNew;
    public UITexture m_texProp;
    public UISprite m_sprProp;
    public UITexture m_texCard;

    /// <summary>
    /// Only the lookup that matches the entry's Type is filled in; the other two stay null.
    /// </summary>
    RuneData m_runeData;
    CardData m_cardData;
    PropData m_propdata;
    private bool isUnlimited;
    string price;
    int surplus;
    int ptNum;
    int ptId;
    int type;
    /// <summary>
    /// Holds 4 for cards, 5 for runes or 10 for props, and OnClickCard switches on it.
    /// </summary>
    int awardtypes;
    private string skillNew;
    private string cndSkill;
    /// <summary>
    /// Award fields handed to the exchange message box: AwardType, AwardValue, and for some card
    /// entries SkillNew or ContractCondition.
    /// </summary>
    JsonData data = new JsonData();

    /// <summary>
    /// time is a count of seconds in text form, ptnum is the player's PT count and _type is the
    /// prayer type, which is passed on unchanged to the exchange box.
    /// </summary>
    public void Init(JsonData _data,string time,int ptnum,int _type)
    {
        type = _type;
        Debug.LogWarning("time" + time);
        ptNum = ptnum;
        // Integer division keeps only whole days, so "200000" gives 2 and anything under 86400
        // seconds shows 0 days.
        int day =int.Parse(time)/86400;
        m_labTime.text = day.ToString() +LanguageSystem.Instance.IDTable.GetUIString("day");
        // Remaining exchanges are MaxTimes minus the times already used; with MaxTimes 5 and
        // InoriPTTimes 2 the label shows 3.
        surplus =int.Parse(_data["MaxTimes"].ToString()) - int.Parse(_data["InoriPTTimes"].ToString());
        m_labSurplus.text = surplus.ToString();
        m_labPT.text = _data["Price"].ToString(); 
        ptId = int.Parse(_data["PTID"].ToString());
        price = _data["Price"].ToString() ;
        
        // Types 1, 3 and 7 are cards, type 2 is a rune and types 4 to 6 are props; any other value
        // leaves the row with only the time, remaining count and price filled in.
        switch (_data["Type"].ToString())
        {
            case "1":
                {
                    m_pobjProp.SetActive(false);
                    m_pobjCard_Rune.SetActive(true);
                    CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(_data["ProductId"].ToString());
                    m_cardData = cardData;
                    // AwardType is written before the null check, so a row whose card is missing
                    // still has AwardType but no AwardValue.
                    data["AwardType"] = "4";
                    awardtypes = 4;
                    // A card missing from the table ends setup here, before it is dereferenced.
                    if (cardData == null) { return; }
                    data["AwardValue"] = cardData.CardId;
                    m_labPropName.text = cardData.CardName;
                    // SkillNew counts only when the key is present and its value is not "0".
                    if (_data.Contains("SkillNew") && _data["SkillNew"].ToString() != "0")
                    {
                        data["SkillNew"] = _data["SkillNew"].ToString();
                        mForm_Skillnew.gameObject.SetActive(true);
                        m_pobjSkill.SetActive(true);
                        m_labSkillNew.text = _data["SkillNew"].ToString();
                        skillNew = _data["SkillNew"].ToString();
                    }
                    else
                    {
                        skillNew = "";
                    }

                    if (cardData == null) { return; }
                    // The card head texture is loaded asynchronously and stays hidden until the
                    // callback assigns it.
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), assets =>
                    {
                        m_texCard.mainTexture = assets as Texture;
                        m_texCard.gameObject.SetActive(true);
                    });
                    m_StarNumManager.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(cardData.Star);
                }
                break;
            case "2":
                {

                    // Runes use the same card and rune frame as cards, with the chip overlay
                    // turned off.
                    m_pobjProp.SetActive(false);
                    m_pobjCard_Rune.SetActive(true);
                    m_texChip.gameObject.SetActive(false);
                    RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(_data["ProductId"].ToString());
                    m_runeData = runeData;
                    data["AwardType"] = "5";
                    awardtypes = 5;
                    if (runeData == null) { return; }
                    data["AwardValue"] = runeData.RuneId;
                    m_labPropName.text = runeData.RuneName;
                    if (runeData == null) { return; }
                    ResourceSystem.LoadAsync(Common.GetRuneImgPath(runeData.RuneId), asset =>
                    {
                        m_texCard.mainTexture = asset as Texture;
                        m_texCard.gameObject.SetActive(true);
                    });
                    m_StarNumManager.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(runeData.Star);
                }
                break;
            case "3":
                {
                    m_pobjProp.SetActive(false);
                    m_pobjCard_Rune.SetActive(true);
                    m_texChip.gameObject.SetActive(false);
                    // Type 3 is a card entry that also shows the contract frame and carries the
                    // entry's Contract value as ContractCondition.
                    mForm_Cont.gameObject.SetActive(true);
                    CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(_data["ProductId"].ToString());
                    m_cardData = cardData;
                    data["AwardType"] = "4";
                    awardtypes = 4;
                    if (cardData == null) { return; }
                    data["AwardValue"] = cardData.CardId;
                    // cndSkill is set only here, so card popups opened from the other card types
                    // get whatever cndSkill already holds, null on a new row.
                    data["ContractCondition"] = _data["Contract"].ToString();
                    cndSkill = _data["Contract"].ToString();
                    m_labPropName.text = cardData.CardName;
                    if (cardData == null) { return; }
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), asset =>
                    {
                        m_texCard.mainTexture = asset as Texture;
                        m_texCard.gameObject.SetActive(true);
                    });
                    // In this type SkillNew only switches the skill frame and is not added to the
                    // award data.
                    if (_data.Contains("SkillNew") && _data["SkillNew"].ToString() != "0")
                    {
                        mForm_ContSkill.gameObject.SetActive(true);
                        skillNew = _data["SkillNew"].ToString();
                    }
                    else
                    {
                        mForm_ContSkill.gameObject.SetActive(false);
                        skillNew = "";
                    }
                    m_StarNumManager.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(cardData.Star);
                }
                break;
            case "4":
                {
                    // Types 4, 5 and 6 go through identical steps: show the prop view, record
                    // award type 10 with the prop's id, and load the prop image by ProductId.
                    m_pobjProp.SetActive(true);
                    m_pobjCard_Rune.SetActive(false);
                    PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(_data["ProductId"].ToString());
                    m_propdata = propData;
                    m_labPropName.text = propData.Name;
                    data["AwardType"] = "10";
                    awardtypes = 10;
                    data["AwardValue"] = propData.PropId;
                    Common.LoadPropImg(_data["ProductId"].ToString(), m_texProp);
                    m_texProp.gameObject.SetActive(true);
                }
                break;
            case "5":
                {
                    m_pobjProp.SetActive(true);
                    m_pobjCard_Rune.SetActive(false);
                    PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(_data["ProductId"].ToString());
                    m_propdata = propData;
                    m_labPropName.text = propData.Name;
                    data["AwardType"] = "10";
                    awardtypes = 10;
                    data["AwardValue"] = propData.PropId;
                    Common.LoadPropImg(_data["ProductId"].ToString(), m_texProp);
                    m_texProp.gameObject.SetActive(true);
                }
                break;
            case "6":
                {
                    m_pobjProp.SetActive(true);
                    m_pobjCard_Rune.SetActive(false);
                    PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(_data["ProductId"].ToString());
                    m_propdata = propData;
                    m_labPropName.text = propData.Name;
                    data["AwardType"] = "10";
                    awardtypes = 10;
                    data["AwardValue"] = propData.PropId;
                    Common.LoadPropImg(_data["ProductId"].ToString(), m_texProp);
                    m_texProp.gameObject.SetActive(true);
                }
                break;
            case "7":
                {
                    // Type 7 is a card entry that shows the chip overlay and records award type 4
                    // like the other card types.
                    m_pobjProp.SetActive(false);
                    m_pobjCard_Rune.SetActive(true);
                    m_texChip.gameObject.SetActive(true);
                    CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(_data["ProductId"].ToString());
                    m_cardData = cardData;
                    data["AwardType"] = "4";
                    awardtypes = 4;
                    if (cardData == null) { return; }
                    data["AwardValue"] = cardData.CardId;
                    m_labPropName.text = cardData.CardName;
                    // skillNew is not set in this case, so for type 7 it stays at its previous
                    // value, null on a new row, and OnClickCard takes the path without a skill.
                    if (_data.Contains("SkillNew") && _data["SkillNew"].ToString() != "0")
                    {
                        mForm_Skillnew.gameObject.SetActive(true);
                        m_pobjSkill.SetActive(true);
                        m_labSkillNew.text = _data["SkillNew"].ToString();
                    }
                    if (cardData == null) { return; }
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), assets =>
                    {
                        m_texCard.mainTexture = assets as Texture;
                        m_texCard.gameObject.SetActive(true);
                    });
                    m_StarNumManager.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(cardData.Star);
                }
                break;
        }
    }

    /// <summary>
    /// Picks the detail popup by the award type that Init recorded; for any other value the click
    /// does nothing.
    /// </summary>
    void OnClickCard()
    {
        switch (awardtypes)
        {
            case 4:
                {
                    if (m_cardData == null) return;
                    // A null or empty skillNew leaves the skill argument of UserCardInfo empty;
                    // otherwise it is passed in the same position, and cndSkill is passed in both
                    // cases.
                    if (string.IsNullOrEmpty(skillNew))
                    {
                        CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, 0, false, "", 0, 0, 0, 0, 0, cndSkill, 0, 0), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                    }
                    else
                    {
                        CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, 0, false, skillNew, 0, 0, 0, 0, 0, cndSkill, 0, 0), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                    }
                }
                break;
            case 7:
                {
                    CardRuneDetailsWindow.ShowBaseCard(m_cardData);
                }
                break;
            case 5:
                {
                    CardRuneDetailsWindow.ShowBaseRune(m_runeData);
                }
                break;
            case 10:
                // Prop details are shown by passing the prop's name and description to
                // EndlessPalaceControl.
                Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// The current label text is passed as the item name, so it is whatever Init set, or the
    /// prefab's text if Init returned early.
    /// </summary>
    void OnClickExchange()
    {
        UISystem.Instance.CreateMessageBox("GUI/Pray/ExchangItems_MsgBox", UILayer.ZOrder.Layer_MessageBox_Medium, layer =>
         {
             layer.GetComponent<ExchangItems_MsgBox>().PtInit(data, false,price,ptNum.ToString(),surplus, m_labPropName.text, ptId, type);
         });

    }


}
