/*
 * Holds award records for a box and draws one record as an item with a name label and a separate
 * count label. BoxData pairs a title with a list of JSON records. BoxItem.Init reads AwardType and
 * fills the widgets in the same branch layout as AwardPrefab, prefixing counts with "x". Unlike
 * AwardPrefab, Init never hides widgets, so it only turns on what its branch needs and relies on
 * the prefab's starting state for the rest. A click forwards the separately assigned item record
 * to a prop detail window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Plain container for a title and the award records listed under it; both start empty, not null.
/// </summary>
public class BoxData
{
    public string title = "";
    public List<JsonData> m_pobjData = new List<JsonData>();
}
public class BoxItem : MonoBehaviour {

    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;
    public UITexture m_texChip;
    public UILabel m_labName;
    public UILabel m_labCount;
    /// <summary>
    /// Record handed to the detail window on click; Init does not set it, so the owner must assign
    /// it.
    /// </summary>
    public JsonData item;
    /// <summary>
    /// Reads AwardType and AwardValue, plus AwardAmount for types 4, 5, 7 and 10; an AwardType
    /// outside the listed values leaves both labels as they were.
    /// </summary>
    public void Init(JsonData data)
    {
        
        // Currency-like types take the name from the Award_ key and the count from AwardValue,
        // e.g. AwardValue 200 gives "x200".
        if (data["AwardType"].ToString() == "1")
        {
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_labCount.text = "x" + data["AwardValue"].ToString();
            m_uiHeaderSprite.spriteName = "icon_coin_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "2")
        {
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_labCount.text = "x" + data["AwardValue"].ToString();
            m_uiHeaderSprite.spriteName = "icon_dimond_2";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "3")
        {
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_labCount.text = "x" + data["AwardValue"].ToString();
            m_uiHeaderSprite.spriteName = "icon_piece_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "6")
        {
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_labCount.text = "x" + data["AwardValue"].ToString();
            m_uiHeaderSprite.spriteName = "button_rect_stimina";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "4")
        {
            // AwardValue is the card id and AwardAmount the count; an unknown id returns before
            // any label or widget changes.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (null == card)
            {
                return;
            }
            m_labName.text = card.CardName;
            m_labCount.text = "x" + data["AwardAmount"].ToString();
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "5")
        {
            // Rune version of the card branch, using the rune image path.
            RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
            if (null == rune)
            {
                return;
            }
            m_labName.text = rune.RuneName;
            m_labCount.text = "x" + data["AwardAmount"].ToString();

            ResourceSystem.LoadAsync(Common.GetRuneImgPath(rune.RuneId), delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(rune.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "7")
        {
            // Card fragment: the chip string is joined to the card name, and the chip overlay is
            // turned on.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (null == card)
            {
                return;
            }
            m_labName.text = card.CardName + " " + LanguageSystem.Instance.IDTable.GetUIString("chip");
            m_labCount.text = "x" + data["AwardAmount"].ToString();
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
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
            m_labCount.text = "x" + data["AwardValue"].ToString();
            ResourceSystem.LoadAsync("Imgs/powerBattle/stone", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (data["AwardType"].ToString() == "10")
        {
            // AwardValue serves as the prop id for both the image and the lookup; AwardAmount is
            // the count.
            Common.LoadPropImg(data["AwardValue"].ToString(),m_uitexCardTex);

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
            m_labName.text = prop.Name;
            m_labCount.text = "x" + data["AwardAmount"].ToString();
        }
        else if (data["AwardType"].ToString() == "11") // 试炼战令
        {
            // The loaded image is resized to its native size in the callback, as in branch 12.
            ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_11");
            m_labCount.text = "x" + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "12") // 奇缘券
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");
            m_labCount.text = "x" + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "13") // 紫龙晶
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", delegate (UnityEngine.Object asset) {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");
            m_labCount.text = "x" + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "88")
        {
            // Uses the prop image for id "00" regardless of AwardValue, which here is only the
            // count.
            Common.LoadPropImg("00", m_uitexCardTex);

            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_88");
            m_labCount.text = "x" + data["AwardValue"].ToString();
        }

    }

    /// <summary>
    /// Opens the prop detail box prefab and, once it is created, passes item to its PropDetailBox.
    /// </summary>
    void OnClickItem()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box) {
            box.GetComponent<PropDetailBox>().init(item);
        });
    }
}
