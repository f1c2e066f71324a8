/*
 * Renders one award entry. It first hides every optional visual, then branches on AwardType to set
 * the name, the "x" count, an image and, for cards, chips and runes, a star row. Currency-like
 * types take the count from AwardValue. Cards (4), runes (5), chips (7) and props (10) treat
 * AwardValue as an id and take the count from AwardAmount. Any exception inside the branches
 * destroys the item's GameObject. The prop branch stores the prop record in item, which
 * OnClickItem uses to open the detail box.
 */
using System;
using LitJson;
using UnityEngine;

public class PalaceLevelAwardItem : MonoBehaviour
{
    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;    
    public StarNumManager m_StarNumManager; 
    public UITexture m_texChip;
    public UILabel m_labName;
    public UILabel m_labCount;

    /// <summary>
    /// The prop record of a prop entry (type 10), set by Init; the other entries have none.
    /// </summary>
    public JsonData item;

    public void Init(JsonData data)
    {
        // Every optional visual starts off, so each branch switches on only what it uses.
        m_texChip.gameObject.SetActive(false);
        m_uitexCardTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        try
        {
            // Types 1, 2, 3, 6 and 9 take their name from the localized "Award_" key plus the type
            // code (type 2 reads "Award_2") and their count from AwardValue. A type that matches
            // no branch, such as 8, changes nothing beyond the hiding above.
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
                // A card id not found in CardDataBase returns early, leaving the labels unchanged
                // and every image hidden.
                CardData _cardata = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                if (_cardata == null)
                    return;
                m_labName.text = _cardata.CardName;
                m_labCount.text = "x" + data["AwardAmount"].ToString();
                // The head texture loads asynchronously: the widget is shown at once and gets its
                // image when the load completes.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(_cardata.CardId), (UnityEngine.Object asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                // The star count comes from the card data, not from the award entry.
                m_StarNumManager.setStarNum(_cardata.Star);
                m_StarNumManager.gameObject.SetActive(true);
            }
            else if (data["AwardType"].ToString() == "5")
            {
                // Runes use the rune image path and the rune's own star count, and otherwise work
                // like the card branch.
                RuneData _runedata = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
                if (_runedata == null)
                    return;
                m_labName.text = _runedata.RuneName;
                m_labCount.text = "x" + data["AwardAmount"].ToString();
                ResourceSystem.LoadAsync(Common.GetRuneImgPath(_runedata.RuneId), (UnityEngine.Object asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(_runedata.Star);
                m_StarNumManager.gameObject.SetActive(true);
            }
            else if (data["AwardType"].ToString() == "7")
            {
                // Chips reuse the card lookup and picture, add the localized "chip" word to the
                // name and show the chip overlay.
                CardData _cardata = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                if (_cardata == null)
                    return;
                m_labName.text = _cardata.CardName + " " + LanguageSystem.Instance.IDTable.GetUIString("chip");
                m_labCount.text = "x" + data["AwardAmount"].ToString();
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(_cardata.CardId), (UnityEngine.Object asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(_cardata.Star);
                m_StarNumManager.gameObject.SetActive(true);
                m_texChip.gameObject.SetActive(true);
            }
            else if (data["AwardType"].ToString() == "9")
            {
                // Type 9 uses a fixed stone image instead of a header sprite and hides the star
                // row.
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                ResourceSystem.LoadAsync("Imgs/powerBattle/stone", (UnityEngine.Object asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
            }
            else if(data["AwardType"].ToString() == "10")
            {
                // The texture widget is handed to Common.LoadPropImg along with the prop id.
                Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);

                // A null _propdata makes the Name read below throw, so the catch removes the
                // entry.
                PropData _propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
                // item is assigned only in this branch, which makes prop entries the only
                // clickable ones.
                item = Singleton<PropDataBase>.Instance.GetPropForID(data["AwardValue"].ToString());
                m_labName.text = _propdata.Name;
                m_labCount.text = "x" + data["AwardAmount"].ToString();
            }
            else if (data["AwardType"].ToString() == "11")
            {
                // Types 11 to 17 each load a fixed image by path, use their own localized name key
                // and take the count from AwardValue.
                ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                    // MakePixelPerfect resizes the widget to the loaded texture's own size; only
                    // types 11 and 12 do this, and the others keep the widget's set size.
                    m_uitexCardTex.MakePixelPerfect();
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);

                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_11");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }
            else if (data["AwardType"].ToString() == "12")
            {
                ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                    m_uitexCardTex.MakePixelPerfect();
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }
            else if (data["AwardType"].ToString() == "13")
            {
                ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }
            else if (data["AwardType"].ToString() == "14")
            {
                ResourceSystem.LoadAsync("Imgs/Palace/shengmingdian", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("LifePoint");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            } else if (data["AwardType"].ToString() == "15")
            {
                ResourceSystem.LoadAsync("Imgs/Palace/tongxingdian", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ActivePoint");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }else if (data["AwardType"].ToString() == "16")
            {
                ResourceSystem.LoadAsync("Imgs/Palace/mogongquan", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_Ticket");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }else if (data["AwardType"].ToString() == "17")
            {
                ResourceSystem.LoadAsync("Imgs/Palace/shenglingzhijin", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_HolySprite");
                m_labCount.text = "x" + data["AwardValue"].ToString();
            }
        }
        catch
        {
            // Any failure, such as a missing AwardAmount key read through the LitJson indexer,
            // removes this entry; Unity carries out Destroy at the end of the current frame.
            Destroy(gameObject);
        }
        
    }

    /// <summary>
    /// Opens the detail box with the prop record of a prop entry; other entries open none.
    /// </summary>
    void OnClickItem()
    {
        if (item == null)
            return;
        // The callback receives the created box, and PropDetailBox.init is given the stored prop
        // record rather than the award entry.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", box => {
            box.GetComponent<PropDetailBox>().init(item);
        });
    }
}
