/*
 * Shows one shop entry built from a JSON goods record: the remaining-purchase text, the point
 * price, and an award icon with its count. Init keeps the goods id so GetID can return it later.
 * It also points the buy button's messages at the window passed in. StarExpeditionSecretStore
 * creates these rows, passes itself as that window, and reads the id back when a buy click reaches
 * it. The award type decides how the icon is drawn: a fixed sprite for types 1 to 3, an
 * asynchronously loaded card head for 4 and 7, or a prop image for 10.
 */
using LitJson;
using UnityEngine;

public class StarExpeditionJiangliItem : MonoBehaviour, IShopItem
{
    public UISprite m_sprHeaderPic;

    public UITexture m_texHeaderPic;

    public UILabel m_lblAwardCount;

    public UITexture m_texHeadCover;

    public StringIDLabel const_xn;

    public GameObject const_bg;

    public UILabel const_je;

    public UIButtonMessage buy;

    /// <summary>
    /// Goods id taken from "goodsId". The store window sends it as OccultId in its buy request.
    /// </summary>
    private string occultId;

    /// <summary>
    /// Holds "x" followed by the award amount. It is assigned only when the entry has the key that
    /// its award type reads; otherwise it keeps its earlier value, which is null on a fresh row,
    /// and the label shows that value.
    /// </summary>
    private string strCount;

    public int Price { get; private set; }

    public string GetID()
    {
        return occultId;
    }

    public void Init(JsonData data, GameObject ob)
    {
        // The buy button's click message goes to this GameObject. When the store window passes
        // itself, its onClickBuy receives the clicked object.
        buy.target = ob;
        occultId = data["goodsId"].ToString();
        // Sets the default string first. "max" hides the counter and its background, "0" switches
        // to a different string ID, and any other value is formatted into the default string (for
        // example "3").
        const_xn.stringID = "StarExpeditionRemainder3";
        if (data["buyTimes"].ToString() == "max")
        {
            const_xn.gameObject.SetActive(value: false);
            const_bg.SetActive(value: false);
        }
        else if (data["buyTimes"].ToString() == "0")
        {
            const_xn.stringID = "StarExpeditionRemainder2";
        }
        else
        {
            const_xn.Format(data["buyTimes"].ToString());
        }
        const_je.text = data["point"].ToString();
        // int.Parse throws on a non-integer AwardType. Types not handled here, such as 5, leave
        // the icons untouched and strCount unchanged.
        switch (int.Parse(data["AwardType"].ToString()))
        {
            case 1:
                m_sprHeaderPic.gameObject.SetActive(value: true);
                m_sprHeaderPic.spriteName = "icon_coin_1";
                m_texHeaderPic.gameObject.SetActive(value: false);
                if (data.Contains("AwardValue"))
                {
                    strCount = "x";
                    strCount += data["AwardValue"].ToString();
                }
                break;
            case 2:
                m_sprHeaderPic.gameObject.SetActive(value: true);
                m_sprHeaderPic.spriteName = "icon_dimond_2";
                m_texHeaderPic.gameObject.SetActive(value: false);
                if (data.Contains("AwardValue"))
                {
                    strCount = "x";
                    strCount += data["AwardValue"].ToString();
                }
                break;
            case 3:
                m_sprHeaderPic.gameObject.SetActive(value: true);
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_texHeaderPic.gameObject.SetActive(value: false);
                if (data.Contains("AwardValue"))
                {
                    strCount = "x";
                    strCount += data["AwardValue"].ToString();
                }
                break;
            case 4:
                // AwardValue is used as a card id to build the head path. The texture is set in
                // the callback, so it can appear after Init has returned. The count for types 4
                // and 7 comes from AwardNum, not AwardValue.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), delegate (Object asset)
                {
                    m_texHeaderPic.mainTexture = asset as Texture;
                });
                m_sprHeaderPic.gameObject.SetActive(value: false);
                Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                if (data.Contains("AwardNum"))
                {
                    strCount = "x";
                    strCount += data["AwardNum"].ToString();
                }
                m_texHeaderPic.gameObject.SetActive(value: true);
                break;
            case 7:
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), delegate (Object asset)
                {
                    m_texHeaderPic.mainTexture = asset as Texture;
                });
                m_sprHeaderPic.gameObject.SetActive(value: false);
                // Type 7 differs from type 4 only in turning on the head cover overlay.
                m_texHeadCover.gameObject.SetActive(value: true);
                Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                if (data.Contains("AwardNum"))
                {
                    strCount = "x";
                    strCount += data["AwardNum"].ToString();
                }
                m_texHeaderPic.gameObject.SetActive(value: true);
                break;
            case 10:
                // The prop is looked up by AwardValue and its image is loaded into the texture.
                // This case does not change the texture's active state, so it stays as the prefab
                // or an earlier Init left it.
                Common.LoadPropImg(Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString()).PropId, m_texHeaderPic);
                m_sprHeaderPic.gameObject.SetActive(value: false);
                m_texHeadCover.gameObject.SetActive(value: false);
                if (data.Contains("AwardNum"))
                {
                    strCount = "x";
                    strCount += data["AwardNum"].ToString();
                }
                break;
        }
        m_lblAwardCount.text = strCount;
    }
}
