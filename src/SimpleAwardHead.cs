/*
 * Fills a small reward head from a JSON record keyed by AwardType, AwardValue and, for some types,
 * AwardNum. Init hides every widget, then shows the sprite or texture, stars, count and fragment
 * marker that the type needs. Textures are set when their background loads complete. Any exception
 * while reading the record destroys the head. CreatAwardHead loads the prefab.
 */
using UnityEngine;
using LitJson;

public class SimpleAwardHead : MonoBehaviour
{
    public UITexture m_uitexCardTex;                        //抛出物品图片
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;                //星级管理器
    public UITexture m_fragment;                            //左上角碎片标识
    public UILabel m_labCount;                              //数量

    /// <summary>
    /// The record from the last non-null Init call.
    /// </summary>
    private JsonData Data;
    public void Init(JsonData _data)
    {
        // A null record returns before anything is hidden, so the widgets keep their earlier
        // state.
        if (_data == null)
            return;
        Data = _data;
        m_fragment.gameObject.SetActive(false);
        m_uitexCardTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        m_labCount.gameObject.SetActive(false);
        // Any exception thrown while reading the record in this block is caught below and destroys
        // the head.
        try
        {
            // AwardType is compared as text, so a JSON number 1 and a string "1" both match, while
            // text such as "01" matches no branch and leaves everything hidden.
            if (Data["AwardType"].ToString() == "1")
            {
                SetCountNum(Data["AwardValue"].ToString());
                m_uiHeaderSprite.spriteName = "icon_coin_1";
                m_uiHeaderSprite.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "2")
            {
                SetCountNum(Data["AwardValue"].ToString());
                m_uiHeaderSprite.spriteName = "icon_dimond_2";
                m_uiHeaderSprite.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "3")
            {
                SetCountNum(Data["AwardValue"].ToString());
                m_uiHeaderSprite.spriteName = "icon_piece_1";
                m_uiHeaderSprite.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "6")
            {
                // Type 6 uses its own sprite, with AwardValue as the amount like types 1 to 3.
                SetCountNum(Data["AwardValue"].ToString());
                m_uiHeaderSprite.spriteName = "button_rect_stimina";
                m_uiHeaderSprite.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "4")
            {
                // Card head: the count is always 1 whatever AwardNum says. An unknown card id
                // returns with every widget still hidden and the head not destroyed.
                CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(Data["AwardValue"].ToString());
                if (cardData == null)
                    return;
                SetCountNum("1");
                string cardHeaderPath = Common.GetCardHeadPath(cardData.CardId);
                ResourceSystem.LoadAsync(cardHeaderPath, (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(cardData.Star);
                m_StarNumManager.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "5")
            {
                // Rune and card-fragment heads take their count from AwardNum rather than
                // AwardValue. That key is read only after the lookup succeeds, so an unknown id
                // returns before reaching it.
                RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(Data["AwardValue"].ToString());
                if (runeData == null)
                    return;
                SetCountNum(Data["AwardNum"].ToString());
                string runeImgPath = Common.GetRuneImgPath(runeData.RuneId);
                ResourceSystem.LoadAsync(runeImgPath, (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(runeData.Star);
                m_StarNumManager.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "7")
            {
                // Same as a card head plus the fragment marker, with AwardNum as the count.
                CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(Data["AwardValue"].ToString());
                if (cardData == null)
                    return;
                SetCountNum(Data["AwardNum"].ToString());
                string cardHeaderPath = Common.GetCardHeadPath(cardData.CardId);
                ResourceSystem.LoadAsync(cardHeaderPath, (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(cardData.Star);
                m_StarNumManager.gameObject.SetActive(true);
                m_fragment.gameObject.SetActive(true);
            }
            else if (Data["AwardType"].ToString() == "9") { 
                SetCountNum(Data["AwardValue"].ToString());
                ResourceSystem.LoadAsync("Imgs/powerBattle/stone", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
            }
            else if (Data["AwardType"].ToString() == "10")
            {
                // Prop head: image by prop id, with the count from AwardNum.
                Common.LoadPropImg(Data["AwardValue"].ToString(), m_uitexCardTex);
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(Data["AwardValue"].ToString());
                SetCountNum(Data["AwardNum"].ToString());
            }
            else if (Data["AwardType"].ToString() == "11")
            {
                ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                    // Resizes the texture to its native pixel size once it is loaded; type 12 does
                    // the same, while types 9 and 13 keep the widget's size.
                    m_uitexCardTex.MakePixelPerfect();
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                SetCountNum(Data["AwardValue"].ToString());
            }
            else if (Data["AwardType"].ToString() == "12")
            {
                ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                    m_uitexCardTex.MakePixelPerfect();
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                SetCountNum(Data["AwardValue"].ToString());
            }
            else if (Data["AwardType"].ToString() == "13")
            {
                ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) => {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                SetCountNum(Data["AwardValue"].ToString());
            }
        }
        catch
        {
            // Removes the whole head game object; Unity carries out Destroy after the current
            // update loop, not immediately.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sets and shows the count label; every branch that shows a count goes through here.
    /// </summary>
    private void SetCountNum(string num)
    {
        m_labCount.text = num;
        m_labCount.gameObject.SetActive(true);
    }
    
    public static GameObject CreatAwardHead()
    {
        // Returns what ResourceSystem.Load gives for the prefab path. Unlike
        // CommonReward.CreatReward, nothing is instantiated or parented here.
        GameObject obj = ResourceSystem.Load<GameObject>("GUI/Common/AwardPrefab/SimpleAwardHeadPrefab");
        return obj;
    }
}
