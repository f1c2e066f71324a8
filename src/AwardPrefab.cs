/*
 * Fills one award row from a JSON award record. It builds a caption from the optional Type field,
 * then picks the value text, icon and star display from AwardType. Init is the only entry point:
 * it writes the caption into m_LabelName first, then hides the four icon widgets and switches on
 * only those the matched AwardType branch needs. Card, rune and fixed-path images come through
 * ResourceSystem.LoadAsync, so the label text is set at once while the texture is assigned later
 * in a callback. Each field is compared by its ToString text against string literals.
 */
using UnityEngine;
using LitJson;

public class AwardPrefab : MonoBehaviour
{
    /// <summary>
    /// Shows the card head, rune image or other loaded texture, and is also the target of
    /// Common.LoadPropImg in the prop branches.
    /// </summary>
    public UITexture m_uitexCardTex;
    /// <summary>
    /// Sprite icon used only by AwardTypes 1, 2, 3 and 6, each of which sets its own spriteName.
    /// </summary>
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;
    /// <summary>
    /// Chip overlay, switched on only for AwardType 7, above the card head.
    /// </summary>
    public UITexture m_texChip;
    public UILabel m_LabelName;
    /// <summary>
    /// Value line, built from AwardType with AwardValue and, for some types, AwardAmount.
    /// </summary>
    public UILabel m_LabelValue;
    /// <summary>
    /// Expects data to hold AwardType, and AwardValue for every listed branch; Type is optional,
    /// and Time is read only when Type is 1, 2, 3 or 6. An AwardType outside the listed values
    /// leaves all icons hidden and m_LabelValue unchanged.
    /// </summary>
    public void Init(JsonData data)
    {
        if (m_LabelName == null)
        {
            m_LabelName = new UILabel();
        }
        if (m_LabelValue == null)
        {
            m_LabelValue = new UILabel();
        }
        // Cleared first so that a record without Type leaves an empty caption rather than the
        // previous row's text.
        m_LabelName.text = "";
        if (data.Contains("Type"))
        {
            if (data["Type"].ToString() == "1" || data["Type"].ToString() == "2" || data["Type"].ToString() == "3" || data["Type"].ToString() == "6")
            {
                // Time is parsed by Common.GetTime; the caption becomes month/day, the login
                // string and two spaces, e.g. a March 5 time starts the caption with "3/5".
                System.DateTime timeWhenLogin = Common.GetTime(data["Time"].ToString());
                m_LabelName.text = timeWhenLogin.Month + "/" + timeWhenLogin.Day + LanguageSystem.Instance.IDTable.GetUIString("Award_login") + "  ";
            }
            else if (data["Type"].ToString() == "24")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_24");
            }
            else if (data["Type"].ToString() == "25")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_25");
            }
            else if (data["Type"].ToString() == "26")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_26");
            }

            // Appended for every Type, including those handled above, so Type 1 reads date, login
            // text, then the Award_type_1 string; the checks below replace the whole caption for
            // their types instead of appending to it.
            m_LabelName.text += LanguageSystem.Instance.IDTable.GetUIString("Award_type_" + data["Type"].ToString());
            if (data["Type"].ToString() == "31")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_type_31");
            }
            if (data["Type"].ToString() == "32")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_32");
            }
            if (data["Type"].ToString() == "41")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_41");
            }
            if (data["Type"].ToString() == "42")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_42");
            }
            if (data["Type"].ToString() == "43")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_43");
            }
            if (data["Type"].ToString() == "44")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_44");
            }
            if (data["Type"].ToString() == "45")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_45");
            }
            if (data["Type"].ToString() == "46")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_46");
            }
            if (data["Type"].ToString() == "48")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_48");
            }
            if (data["Type"].ToString() == "49")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_49");
            }
            if (data["Type"].ToString() == "53")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_53");
            }
            if (data["Type"].ToString() == "54")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_54");
            }
            if (data["Type"].ToString() == "9100")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_9100");
            }
            // Types 55 and 76 share one caption key.
            if (data["Type"].ToString() == "55" || data["Type"].ToString() == "76")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("AdRewards_RewardFromAd");
            }
            if (data["Type"].ToString() == "56")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_56");
            }
            if (data["Type"].ToString() == "58")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_58");
            }
            if (data["Type"].ToString() == "59")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Award_type_59");
            }
            if (data["Type"].ToString() == "60")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Award_type_60");
            }
            if (data["Type"].ToString() == "61")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_61");
            }
            if (data["Type"].ToString() == "62")
            {
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_62");
            }
        }
        
        // Reset before the branch so a row reused for a new record keeps no icons from its
        // previous award; each branch below re-enables only what it shows.
        m_uitexCardTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        m_texChip.gameObject.SetActive(false);

        // Unlike Type, AwardType and AwardValue are read with no Contains check. For 1, 2, 3 and 6
        // AwardValue is a count: AwardType 1 with AwardValue 500 reads 500 followed by the Award_1
        // string, beside the coin sprite.
        if (data["AwardType"].ToString() == "1")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_uiHeaderSprite.spriteName = "icon_coin_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "2")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_uiHeaderSprite.spriteName = "icon_dimond_2";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "3")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_uiHeaderSprite.spriteName = "icon_piece_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "6")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_uiHeaderSprite.spriteName = "button_rect_stimina";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "4")
        {
            // Here AwardValue is a card id, not a count; an unknown id returns with the icons
            // still hidden and the value label untouched.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (null == card)
            {
                return;
            }
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + card.CardName;
            // The label and stars are set right away; the texture is assigned whenever the load
            // callback fires.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "5")
        {
            // Same flow as the card branch, with AwardValue taken as a rune id and the rune image
            // path used.
            RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
            if (null == rune)
            {
                return;
            }
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + rune.RuneName;

            ResourceSystem.LoadAsync(Common.GetRuneImgPath(rune.RuneId), delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(rune.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "7")
        {
            // Card fragment: AwardValue is the card id and AwardAmount the count, e.g. AwardAmount
            // 3 gives the card name, the chip string and " X 3"; the chip overlay is then shown
            // over the card head.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (null == card)
            {
                return;
            }
            m_LabelValue.text = card.CardName + " " + LanguageSystem.Instance.IDTable.GetUIString("chip") + " X " + data["AwardAmount"].ToString();
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
            m_texChip.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "9")
        {
            // AwardValue is a count here, shown beside a fixed stone image instead of a sprite.
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            ResourceSystem.LoadAsync("Imgs/powerBattle/stone", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (data["AwardType"].ToString() == "10")
        {
            // The prop image is requested and its widget shown before the lookup, so an unknown
            // prop id still gets the image.
            Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            // As in the card and rune branches, an unknown prop id returns and leaves the value
            // label holding its earlier text.
            PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
            if (null == prop)
            {
                return;
            }
            // AwardValue is the prop id and AwardAmount the count, e.g. amount 2 gives the prop
            // name followed by " X 2".
            m_LabelValue.text = prop.Name + " X " + data["AwardAmount"].ToString();
        }
        else if (data["AwardType"].ToString() == "11") // 试炼战令
        {
            // MakePixelPerfect in the callback resizes the widget to the loaded texture; branches
            // 11 and 12 do this, while 13 keeps the widget's current size.
            ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            // For 11, 12, 13 and 88 AwardValue is the count placed after " X ".
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_11") + " X " + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "12") // 奇缘券
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12") + " X " + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "13") // 紫龙晶
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13") + " X " + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "88")
        {
            // AwardType 88 always uses the prop image for id "00", whatever AwardValue holds.
            Common.LoadPropImg("00", m_uitexCardTex);

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_88") + " X " + data["AwardValue"].ToString();
        }
    }
}
