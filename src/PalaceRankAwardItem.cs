/*
 * Fills one row of a ranked reward list from a JSON entry and opens a detail view when the row's
 * icon is clicked. Init reads the rank range and the type, then either shows a sprite or texture
 * icon with a count, or shows a card or rune view. That view is created under the card parent on
 * first use and reused on later calls. Init stores the id, type, card or rune data and card extras
 * in fields that OnClickTex reads later, so Init must run before a click. Update resizes the
 * colliders to the background every frame.
 */
using LitJson;
using System;
using UnityEngine;

public class PalaceRankAwardItem : MonoBehaviour
{
    /// <summary>
    /// Holds the whole entry passed to the last Init, the same object as m_JsData.
    /// </summary>
    private JsonData Data;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public UISprite m_objBackground;
    public UILabel m_labelRankNum;
    private JsonData m_JsData;
    public Transform m_tranCardParent;
    public UISprite m_sprHeaderPic;
    public UITexture m_texHeaderPic;
    public UILabel m_labelCoin;
    public GameObject m_headform;
    public StringIDLabel m_strlabelType;
    public UILabel m_lblAwardDetailName;
    public UILabel m_lblAwardCount;
    private CardObject m_cardObj;
    private RuneObject m_runeObj;
    /// <summary>
    /// Set only by types 4 and 7. Init clears it at the start, so a row reused for another type
    /// opens no card on click.
    /// </summary>
    private string m_strID;
    /// <summary>
    /// True for type 7 and false for type 4. It is passed to the detail window as its fragment
    /// flag.
    /// </summary>
    private bool m_bIsChip;
    private CardData m_cardData;
    private RuneData m_runeData;
    private PropData m_propdata;
    /// <summary>
    /// Card extras used only by type 4. That case resets them first, so values from an entry shown
    /// earlier in this reused row don't carry over.
    /// </summary>
    private int level;
    private int washTime;
    private string cndSkill;
    private string skillNew;
    /// <summary>
    /// The parsed type, which OnClickTex uses to pick a follow-up window.
    /// </summary>
    private int awardtypes;

    public void Init(JsonData data)
    {
        if (data == null)
        {
            return;
        }
        this.m_strID = null;
        this.Data = data;
        // Builds the rank range text. For example, start 1 and end 10 give "1~10".
        this.m_labelRankNum.text = data["range"]["start"].ToString() + "~" + data["range"]["end"].ToString();
        this.m_JsData = data;
        this.m_lblAwardDetailName.text = "";
        // The type is parsed from its text form, so a non-numeric value makes int.Parse throw.
        this.awardtypes = int.Parse(data["type"].ToString());
        // Resets the view before the switch: shows the head form, clears the sprite rotation and
        // hides any rune view, because the row may have shown another type before. Types not
        // listed in the switch change only what is reset here.
        this.m_headform.SetActive(true);
        this.m_sprHeaderPic.transform.localEulerAngles = Vector3.zero;
        if (this.m_runeObj)
            this.m_runeObj.gameObject.SetActive(false);
        
        switch(int.Parse(data["type"].ToString()))
        {
            case 1:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    this.m_sprHeaderPic.gameObject.SetActive(true);
                    this.m_texHeaderPic.gameObject.SetActive(false);
                    // Types 1 to 3 share this shape: a sprite icon, a localized type title and a
                    // count from "value". Type 3 doesn't set the scale, so it keeps the sprite's
                    // current scale.
                    this.m_sprHeaderPic.spriteName = "icon_coin_1";
                    this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_1");
                    this.m_sprHeaderPic.transform.localScale = new Vector3(70f, 70f, 0f);
                    this.m_lblAwardCount.text = "x " + data["value"].ToString();
                }
                break;
            case 2:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    this.m_sprHeaderPic.gameObject.SetActive(true);
                    this.m_texHeaderPic.gameObject.SetActive(false);
                    this.m_sprHeaderPic.spriteName = "icon_dimond_2";
                    this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
                    this.m_sprHeaderPic.transform.localScale = new Vector3(70f, 70f, 0f);
                    this.m_lblAwardCount.text = "x " + data["value"].ToString();
                }
                break;
            case 3:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    this.m_sprHeaderPic.gameObject.SetActive(true);
                    this.m_texHeaderPic.gameObject.SetActive(false);
                    this.m_sprHeaderPic.spriteName = "icon_piece_1";
                    this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3");
                    this.m_lblAwardCount.text = "x " + data["value"].ToString();
                }
                break;
            case 4:
                {
                    // Clears the card extras so that a missing Level or SkillNew key falls back to
                    // 0 or an empty string.
                    level = 0;
                    washTime = 0;
                    skillNew = "";
                    cndSkill="";
                    this.m_strID = data["id"].ToString();
                    if (data.Contains("Level"))
                    {
                        level = int.Parse(data["Level"].ToString());
                    }
                    m_bIsChip = false;
                    // Hides the head form because the card view replaces the sprite icon for this
                    // type.
                    this.m_headform.SetActive(false);
                    if (this.m_cardObj)
                    {
                        this.m_cardObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        // The card view is created once and then reused, the same way as the rune
                        // view below.
                        this.m_cardObj = CardObject.Create(CardObject.Type.Head, this.m_tranCardParent);
                    }
                    this.m_cardObj.independentPanel = false;
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    // Here "value" holds the card id. If the lookup returns null, the labels are
                    // blanked, but the card view is still initialized with null.
                    this.m_cardData = Singleton<CardDataBase>.Instance.GetCardForID(data["value"].ToString());

                    if (m_cardData != null)
                    {
                        // Whether ContractCondition is present decides which field SkillNew goes
                        // into. A contract card fills cndSkill, any other card fills skillNew, and
                        // OnClickTex passes the two in different UserCardInfo slots.
                        if (data.Contains("ContractCondition"))
                        {
                            if (data.Contains("SkillNew")) { cndSkill = data["SkillNew"].ToString(); }
                            this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("contractCard");
                        }
                        else
                        {
                            if (data.Contains("SkillNew")) { skillNew = data["SkillNew"].ToString(); }
                            this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_4");
                        }
                        this.m_lblAwardDetailName.text = this.m_cardData.CardName;
                    }
                    else
                    {
                        this.m_lblAwardDetailName.text = "";      
                        this.m_strlabelType.text = "";
                    }
                    this.m_cardObj.Init(this.m_cardData, 0);
                    this.m_cardObj.showWait = false;
                    // A card reward always shows a count of one. Type 7 below takes its count from
                    // "num" instead.
                    this.m_lblAwardCount.text = "x 1";
                }
                break;
            case 5:
                {
                    this.m_headform.SetActive(false);
                    if (this.m_cardObj)
                    {
                        this.m_cardObj.gameObject.SetActive(false);
                    }
                    // The rune view is created once per row and then reused.
                    if (this.m_runeObj)
                    {
                        this.m_runeObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.m_runeObj = RuneObject.Create(RuneObject.Type.Head, this.m_tranCardParent);
                    }
                    RuneObject runeObject = this.m_runeObj;
                    runeObject.independentPanel = false;
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    // Here "value" is the rune id. The result, null included, is kept in
                    // m_runeData for the click handler.
                    RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(data["value"].ToString());
                    if (runeForID != null)
                    {
                        this.m_lblAwardDetailName.text = runeForID.RuneName;
                        this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_5");
                    }
                    else
                    {
                        this.m_lblAwardDetailName.text = "";
                        this.m_strlabelType.text = "";
                    }
                    runeObject.Init(runeForID);
                    // Turns off the rune view's halo for this list row.
                    runeObject.showHalo = false;
                    this.m_lblAwardCount.text = "x 1";
                    this.m_runeData = runeForID;
                }
                break;
            case 7:
                {
                    // A card piece uses the same card view as type 4, but the extra true argument
                    // to Init sets fragment mode. It also stores the id so the row can be clicked.
                    this.m_strID = data["id"].ToString();
                    this.m_bIsChip = true;
                    this.m_headform.SetActive(false);
                    if (this.m_cardObj)
                    {
                        this.m_cardObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.m_cardObj = CardObject.Create(CardObject.Type.Head, this.m_tranCardParent);
                    }
                    this.m_cardObj.independentPanel = false;
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["value"].ToString());
                    this.m_cardData = card;
                    if (card != null)
                    {
                        this.m_lblAwardDetailName.text = card.CardName;
                        this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("chip");
                    }
                    else
                    {
                        this.m_lblAwardDetailName.text = "";
                        this.m_strlabelType.text = "";
                    }
                    this.m_cardObj.Init(card, true, 0);
                    this.m_cardObj.showWait = false;
                    this.m_lblAwardCount.text = "x " + data["num"].ToString();
                }
                break;
            case 10:
                {
                    if (this.m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    // Loads the prop image into the texture from the prop id in "value". The type
                    // label shows the prop's name rather than a localized type title.
                    Common.LoadPropImg(data["value"].ToString(), this.m_texHeaderPic);
                    this.m_texHeaderPic.gameObject.SetActive(true);
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    this.m_strlabelType.text = Singleton<PropDataBase>.Instance.GetPropDataForID(data["value"].ToString()).Name;
                    this.m_lblAwardCount.text = "x " + data["num"].ToString();    
                    break;
                }
            case 12:
                {
                    // The load is asynchronous, so the texture is assigned in the callback and the
                    // icon can appear after Init has returned.
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    if (this.m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    this.m_texHeaderPic.gameObject.SetActive(true);
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");
                    this.m_lblAwardCount.text = "x " + data["value"].ToString();
                }
                break;
            case 13:
                {
                    // Works the same way as type 12, with a different image and title key.
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    if (this.m_cardObj)
                        m_cardObj.gameObject.SetActive(false);
                    this.m_texHeaderPic.gameObject.SetActive(true);
                    this.m_sprHeaderPic.gameObject.SetActive(false);
                    this.m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");
                    this.m_lblAwardCount.text = "x " + data["value"].ToString();
                }
                break;
        }
    }

    private void Update()
    {
        // Sizes the big collider to the background's scale plus 7 in height and moves its center
        // by half the width, so the box starts at local x 0. For example, a 600×100 background
        // gives a size of 600×107 and a center x of 300.
        this.m_objBigCollider.size = new Vector3(this.m_objBackground.transform.localScale.x, this.m_objBackground.transform.localScale.y + 7f, this.m_objBigCollider.size.z);
        this.m_objBigCollider.center = new Vector3(this.m_objBackground.transform.localScale.x / 2f, 0f, this.m_objBigCollider.center.z);
        // Keeps the small collider's left edge at local x 0 by centering it at half its own width.
        this.m_objSmallCollider.center = new Vector3(this.m_objSmallCollider.size.x / 2f, this.m_objSmallCollider.center.y, this.m_objSmallCollider.center.z);
    }

    /// <summary>
    /// An async void click handler. Its awaits return control to the caller, and the caller never
    /// sees its exceptions.
    /// </summary>
    private async void OnClickTex()
    {
        // Returns at once unless Init stored a card id.
        if (string.IsNullOrEmpty(this.m_strID))
        {
            return;
        }
        (await CardRuneDetailsWindow.ShowBaseCard(this.m_strID, 0, "", "", 0, 0)).isFragment = this.m_bIsChip;
        // After the base card window opens with the stored id and fragment flag, the type saved by
        // Init picks the window that follows.
        switch (this.awardtypes)
        {
            case 4:
            {

                    if (m_cardData == null)
                        return;
                    // A level above 10 sets the evolution flag. For example, level 12 gives true
                    // and level 10 gives false.
                    bool evoStep = level > 10 ? true : false;
                    // At most one of skillNew and cndSkill is non-empty, as chosen by Init's
                    // ContractCondition check.
                    await CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", this.m_cardData.CardId, level,evoStep , skillNew, 0, 0, 0, 0, 0, cndSkill, 0, 0, null, null, null, null, 0), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                    break;

                }
            case 7:
                {
                    await CardRuneDetailsWindow.ShowBaseCard(this.m_cardData, 0, "", "", 0, 0);
                    break;
                }
            case 5:
                {
                    await CardRuneDetailsWindow.ShowBaseRune(m_runeData, null);
                    break;
                }
                case 10:
                {
                        Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                        break;
                }
        }
    }
}
