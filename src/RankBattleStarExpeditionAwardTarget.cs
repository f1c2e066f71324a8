/*
 * Fills one row of a rank reward list from a JSON entry. Init writes the rank, resets shared
 * display state, then switches on AwardType to show a matching icon (a fixed sprite, a loaded
 * texture, a card head or a rune head), a type label and an "x N" count. The card and rune display
 * objects are created on first need under m_tranCardParent and kept in fields, so a reused row
 * reuses them and other award types hide them again. Update refits both colliders to the
 * background's scale every frame.
 */
using UnityEngine;

public class RankBattleStarExpeditionAwardTarget : MonoBehaviour
{
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public UISprite m_objBackground;
    public UILabel m_labelRankNum;
    LitJson.JsonData m_JsData;
    public Transform m_tranCardParent;

    public UISprite m_sprHeaderPic;
    public UITexture m_texHeaderPic;

    public UILabel m_labelCoin;

    /// <summary>
    /// 类型
    /// </summary>
    public UILabel m_strlabelType;
    public UILabel m_lblAwardDetailName;

    //奖励数量
    public UILabel m_lblAwardCount;

    public UITexture sRank;
    public UITexture jRank;
    //卡牌物件
    CardObject m_cardObj;
    //符文物件
    RuneObject m_runeObj;

    /// <summary>
    /// Expects "Rank" and "AwardType" keys, and AwardType must parse as an int or int.Parse throws.
    /// The count label starts as "x " and one case appends AwardValue or AwardNum, so AwardValue
    /// 500 gives "x 500". An AwardType not listed below only gets these resets and leaves the icons
    /// as the previous entry set them.
    /// </summary>
    public void Init(LitJson.JsonData data)
    {
        m_labelRankNum.text = data["Rank"].ToString();
        m_JsData = data;
        m_lblAwardDetailName.text = "";
        m_lblAwardCount.text = "x ";
        // The sprite's rotation is reset because the row may have been used for another entry
        // before.
        m_sprHeaderPic.transform.localEulerAngles = Vector3.zero;
        // The rune head is hidden for every type up front, and only case 5 turns it back on.
        if (m_runeObj)
        {
            m_runeObj.gameObject.SetActive(false);
        }
        int award = int.Parse(data["AwardType"].ToString());
        switch (award)
        {
            // Types 1 to 3 show a fixed sprite and take the amount from AwardValue, not from
            // AwardNum.
            case 1:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_coin_1";
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardValue"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_1");
                    // Types 1 and 2 set the sprite to 70x70, while type 3 leaves the scale as it
                    // was left by the row's previous use.
                    m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                }
                break;
            case 2:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_dimond_2";
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardValue"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
                    m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                }
                break;
            case 3:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_piece_1";
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardValue"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3");
                }
                break;
            // Card reward: AwardValue is a card id and AwardNum is the count. The card head is
            // shown whether or not the lookup succeeds, and a missing card blanks both labels and
            // passes null to Init.
            case 4:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                    }
                    // Cleared right after the card head is created or re-shown, so it is false for
                    // every card row.
                    m_cardObj.independentPanel = false;
                    m_sprHeaderPic.gameObject.SetActive(false);
                    var card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                    if (card != null)
                    {
                        m_lblAwardDetailName.text = card.CardName;
                        m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_4");

                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_cardObj.Init(card, 0);
                    m_cardObj.showWait = false;
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardNum"].ToString();
                }
                break;
            // Rune reward, on the same pattern as type 4: AwardValue is a rune id and AwardNum is
            // the count. The card head is hidden so only the rune head shows.
            case 5:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_texHeaderPic.gameObject.SetActive(false);
                    // The rune object is created once under m_tranCardParent and reused by later
                    // rune rewards in this row; other rewards hide it.
                    if (m_runeObj == null)
                    {
                        m_runeObj = RuneObject.Create(RuneObject.Type.Head, m_tranCardParent);
                    }
                    m_runeObj.gameObject.SetActive(true);
                    // The local alias refers to the same stored rune head, so the settings below
                    // persist on the field.
                    var runeObject = m_runeObj;
                    runeObject.independentPanel = false;
                    m_sprHeaderPic.gameObject.SetActive(false);
                    var rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
                    if (rune != null)
                    {
                        m_lblAwardDetailName.text = rune.RuneName;
                        // Rune rewards reuse the "Award_4" text that card rewards also show.
                        m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_4");
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }
                    runeObject.Init(rune);
                    runeObject.showHalo = false;
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardNum"].ToString();
                }
                break;
            // The texture loads asynchronously, and the callback assigns it whenever it arrives,
            // so the texture object is switched on before its image may be present. The amount
            // comes from AwardValue.
            case 11:
                {
                    ResourceSystem.LoadAsync("Imgs/props/ICON12", (Object asset) =>
                        {
                            m_texHeaderPic.mainTexture = asset as Texture;

                        });
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardValue"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_warehouse_Type_6");
                }
                break;

            // Card fragment: the same card lookup as type 4, but labelled with "chip" and set up
            // through the three-argument Init with true.
            case 7:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                    }
                    m_cardObj.independentPanel = false;
                    m_sprHeaderPic.gameObject.SetActive(false);
                    var card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                    if (card != null)
                    {
                        m_lblAwardDetailName.text = card.CardName;
                        m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("chip");
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }
                    m_cardObj.Init(card, true, 0);
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_cardObj.showWait = false;
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardNum"].ToString();
                }
                break;

            // Prop reward: AwardValue is a prop id used both to load its image into the texture
            // and to fetch the prop's name. That name, not a localized award label, goes into the
            // type label.
            case 10:
                {
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    Common.LoadPropImg(data["AwardValue"].ToString(), m_texHeaderPic);
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = m_lblAwardCount.text + data["AwardNum"].ToString();
                    m_strlabelType.text = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString()).Name;
                }
                break;


        }

    }

    /// <summary>
    /// The big collider takes the background's scale as its size, plus 7 in height, and is centred
    /// at half the width so it extends rightward from the pivot. A 400x80 background gives size
    /// 400x87 and centre x 200. The small collider is shifted the same way so its left edge sits at
    /// its origin.
    /// </summary>
    void Update()
    {
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 7, m_objBigCollider.size.z);


        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 0, m_objBigCollider.center.z);
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }
}
