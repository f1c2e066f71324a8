/*
 * Fills one row of the rank-award list from a JSON entry. The row shows the rank range, a title
 * chosen by ranking type, and an icon, type label, name and count chosen by the award "type". Rows
 * can be filled again with different data, so Init first resets the shared pieces, such as labels,
 * icon rotation, atlas and rune view, before the matching case sets them. The card and rune views
 * are created on first need and then only shown or hidden. Update keeps both colliders sized and
 * centred to the background every frame.
 */
using System;
using UnityEngine;

using LitJson;


public class RankBattleAwardTarget : MonoBehaviour {

    /// <summary>
    /// Resized every frame in Update to cover the background.
    /// </summary>
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    // 背景
    public UISprite m_objBackground;

    // labels
    public UILabel m_labelRankNum;
    public UILabel m_labelRankTitle;
    
    LitJson.JsonData m_JsData;

    //-- 奖励类型 --//
    public Transform m_tranCardParent;

    public UISprite m_sprHeaderPic;

    public UILabel m_labelCoin;

    // 道具奖励
    public UITexture m_texHeaderPic;

    public StringIDLabel m_strlabelType;
    // 奖励详细名字
    public UILabel m_lblAwardDetailName;
    // 奖励详细数量
    public UILabel m_lblAwardCount;

    //卡牌详情特特用
    CardObject m_cardObj;
    RuneObject m_runeObj;
    /// <summary>
    /// The sprite's original atlas, saved on the first Init. Case 88 swaps in another atlas, and
    /// this restores it on the next call.
    /// </summary>
    UIAtlas m_defaultAtlas;

    /// <summary>
    /// Data must hold range.start, range.end and type. Type 1, 2, 3 and 88 read "value" as the
    /// count, 7 and 10 read "num", 12 and 13 read "value", and 4 and 5 always show "x 1". A type
    /// not listed leaves only the reset state. rankType 0, 1 and 2 each pick a title. Any other
    /// value keeps the previous title text.
    /// </summary>
    public void Init(JsonData data,int rankType)
    {
        // 排行范围
        if (data["range"]["start"].ToString() == data["range"]["end"].ToString())
        {
            m_labelRankNum.text = data["range"]["start"].ToString();
        } else {
            m_labelRankNum.text = data["range"]["start"].ToString() + "~" + data["range"]["end"].ToString();
        }

        if(rankType == 0)
        {
            m_labelRankTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_rankBattle_rankAwards");
        }
        else if (rankType == 1)
        {
            m_labelRankTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_rankSeasionBattle_rankAwards");
        }
        else if (rankType == 2)
        {
            m_labelRankTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_honourBattle_rankAwards");
        }

        m_JsData = data;
        m_lblAwardDetailName.text = "";
        // The "x " prefix is shared. Cases 1, 2, 3 and 88 append to it, giving for example "x
        // 500". The other cases overwrite the whole text.
        m_lblAwardCount.text = "x ";
        m_sprHeaderPic.transform.localEulerAngles = Vector3.zero;
        if (m_defaultAtlas == null)
            m_defaultAtlas = m_sprHeaderPic.atlas;
        m_sprHeaderPic.atlas = m_defaultAtlas;
        // The rune view is hidden on every call, so only case 5 turns it back on.
        if (m_runeObj)
            m_runeObj.gameObject.SetActive(false);
        switch(int.Parse(data["type"].ToString()))
        {
        //金币
            case 1:
                {
                    if(m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_coin_1";
                    m_texHeaderPic.gameObject.SetActive(false);

                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_1");
                    break;
                }
        //黑钻
            case 2:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_dimond_2";
                    m_texHeaderPic.gameObject.SetActive(false);

                    m_sprHeaderPic.transform.localEulerAngles = new Vector3(0, 0, 0);

                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
                    break;
                }
        //碎片
            case 3:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_piece_1";
                    m_texHeaderPic.gameObject.SetActive(false);

                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3");
                    break;
                }
        // 卡牌
            case 4:
                {
                    if (data.Contains("Level"))
                    {
                        int level = int.Parse(data["Level"].ToString());
                    }

                    // The card head is created under m_tranCardParent the first time a card-type
                    // award appears, and is reused after that.
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(true);
                    else
                        m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                    m_cardObj.independentPanel = false;

                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeaderPic.gameObject.SetActive(false);

                    CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["value"].ToString());

                    // An unknown card id blanks the name and type text. The card view is still
                    // given the null card.
                    if (card != null)
                    {
                        // An entry with ContractCondition is labelled as a contract card instead
                        // of a plain card award.
                        if (data.Contains("ContractCondition"))
                        {
                            m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("contractCard");
                        }
                        else
                        {
                            m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_4");
                        }
                        m_lblAwardDetailName.text = card.CardName;
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }

                    m_cardObj.Init(card);
                    m_cardObj.showWait = false;

                    m_lblAwardCount.text = "x 1";
                    break;
                }
        // 符文
            case 5:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    // The rune view is created once and reused, then only hidden for other types.
                    if (m_runeObj)
                        m_runeObj.gameObject.SetActive(true);
                    else
                        m_runeObj = RuneObject.Create(RuneObject.Type.Head, m_tranCardParent);
                    RuneObject runeObj = m_runeObj;
                    runeObj.independentPanel = false;

                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeaderPic.gameObject.SetActive(false);

                    RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["value"].ToString());

                    if (rune != null)
                    {
                        m_lblAwardDetailName.text = rune.RuneName;
                        m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_5");
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }

                    runeObj.Init(rune);
                    runeObj.showHalo = false;

                    m_lblAwardCount.text = "x 1";
                    break;
                }
        //卡牌碎片
            case 7:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(true);
                    else
                        m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                    m_cardObj.independentPanel = false;

                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeaderPic.gameObject.SetActive(false);

                    CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["value"].ToString());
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

                    // The second argument true is the only difference from the card case. The
                    // count comes from "num" here.
                    m_cardObj.Init(card, true);
                    m_cardObj.showWait = false;

                    m_lblAwardCount.text = "x " + data["num"].ToString();
                    break;
                }
        // 道具
            case 10:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(false);
                    // 通过resources异步加载图片
                    Common.LoadPropImg(data["value"].ToString(), m_texHeaderPic);
                    m_texHeaderPic.gameObject.SetActive(true);

                    // The type label is the prop's name looked up by id, not a localized award
                    // string.
                    m_strlabelType.text = Singleton<PropDataBase>.Instance.GetPropDataForID(data["value"].ToString()).Name;


                    m_lblAwardCount.text = "x " + data["num"].ToString();
                    break;
                }
        // 祈愿值
            case 12:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(false);

                    // The texture is assigned in the load callback, so the icon stays blank until
                    // the asset arrives.
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as UnityEngine.Texture;
                    });
                    m_texHeaderPic.gameObject.SetActive(true);

                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");

                    m_lblAwardCount.text = "x " + data["value"].ToString();
                    break;
                }
        // 龙晶
            case 13:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_sprHeaderPic.gameObject.SetActive(false);

                    ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as UnityEngine.Texture;
                    });
                    m_texHeaderPic.gameObject.SetActive(true);
                    
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");

                    m_lblAwardCount.text = "x " + data["value"].ToString();
                    break;
                }
            case 88:
                {
                    if (m_cardObj)
                        m_cardObj.gameObject.SetActive(false);

                    m_texHeaderPic.gameObject.SetActive(false);
                    m_sprHeaderPic.gameObject.SetActive(true);

                    // Atlas is swapped here. The reset at the top of Init puts m_defaultAtlas back
                    // when the row is reused.
                    m_sprHeaderPic.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
                    m_sprHeaderPic.spriteName = "xingshi_xiaoicon";
                    m_sprHeaderPic.transform.localEulerAngles = new Vector3(0, 0, 0);

                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_88");

                    break;
                }
        }
    }

    void Update()
    {
        // Example: with a background scale of (200, 40), the collider is 200 by 47, centred at x
        // 100, so it extends right from the row's origin.
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 7, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2.0f, 0, m_objBigCollider.center.z);

        // Shifts the small collider so its left edge sits at the origin, whatever its width.
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2.0f, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }
}
