/*
 * Shows a purchase confirmation box for one StoreGoods item and reports the player's choice
 * through the inherited callback. Init must run first: it stores the goods, picks the currency
 * icon and price labels, and builds the description from Content and today's purchase count. It
 * also disables the ten-pull button when asked and takes the banner from the user cache, or starts
 * a download. OnAckGetPic finishes that download and fills the cache. Each button handler destroys
 * the box before invoking the callback with 0, 1 or 10.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

public class Store_MsgBox : UIMessageBox {

    public StoreGoods Goods { get; protected set; }

    public GameObject btn_purchaseOneTime;
    public GameObject btn_purchaseTenTimes;

    public UISprite sprite_costOne;
    public UILabel label_costOneTime;
    public UITexture tex_ContractOne;

    public UISprite sprite_CostTenTimes;
    public UILabel label_costTenTimes;
    public UITexture tex_ContractTen;

    public UILabel label_title;
    public UITexture m_pobjBanner;

    public UILabel m_lableTxt;

    /// <summary>
    /// Currencies are checked in the order coins, cash, ticket, contract ticket, so a later
    /// positive price overwrites the icon and one-time price. For example, Coins 100 with Cash 5
    /// shows the diamond icon and 5. A positive ConTicket hides both sprites and shows the contract
    /// textures instead.
    /// </summary>
    public void Init(StoreGoods goodData, bool canPurchaseTenTimesBatch)
    {
        Goods = goodData;
        // Stays empty for languages other than chs and en; its $0 placeholder is filled with
        // Goods.Count further down.
        string addStrAdd = "";
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            addStrAdd = "今天已经购买了$0个";
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            addStrAdd = "Purchased $0";
        }
        label_title.text = goodData.Name;
        if (goodData.Coins > 0)
        {
            sprite_costOne.spriteName = "icon_coin_1";
            sprite_CostTenTimes.spriteName = "icon_coin_1";
            label_costOneTime.text = goodData.Coins.ToString();
        }
        if (goodData.Cash > 0)
        {
            sprite_costOne.spriteName = "icon_dimond_2";
            sprite_CostTenTimes.spriteName = "icon_dimond_2";
            label_costOneTime.text = goodData.Cash.ToString();
        }
        if (goodData.Ticket > 0)
        {
            sprite_costOne.spriteName = "icon_piece_1";
            sprite_CostTenTimes.spriteName = "icon_piece_1";
            label_costOneTime.text = goodData.Ticket.ToString();
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                addStrAdd = "今天已经兑换了$0个";
            }
            else if (GameClient.Instance.m_strLanguage == "en")
            {
                addStrAdd = "Exchanged $0";
            }
        }
        if (goodData.ConTicket > 0)
        {
            sprite_costOne.gameObject.SetActive(false);
            sprite_CostTenTimes.gameObject.SetActive(false);
            tex_ContractOne.gameObject.SetActive(true);
            tex_ContractTen.gameObject.SetActive(true);
            label_costOneTime.text = goodData.ConTicket.ToString();
        }

        m_lableTxt.text = Goods.Content + Common.FillString (addStrAdd ,Goods.Count.ToString());
        label_costTenTimes.text = goodData.TenTimesBatchCost.ToString();
        if (!canPurchaseTenTimesBatch)
        {
            Common.disabledBtn(btn_purchaseTenTimes);
        }

        // Copying the material lets this box swap its banner texture without changing the material
        // that other UITextures may share.
        Material mat = GameObject.Instantiate (m_pobjBanner.material);
        m_pobjBanner.material = mat;

        if (UserData.Instance.m_objStoreBanner.ContainsKey(goodData.Banner)) {
            m_pobjBanner.mainTexture = UserData.Instance.m_objStoreBanner[goodData.Banner];
        }
        else {
            // A bundled placeholder stays visible until the remote banner arrives in OnAckGetPic.
            m_pobjBanner.mainTexture = Resources.Load("UIAtlas/Store/storebanner", typeof(Texture)) as Texture;
            WebRequest.GetUrl(goodData.Banner, OnAckGetPic);
        }
    }

    void OnAckGetPic(UnityWebRequest www) {
        if (!string.IsNullOrEmpty(www.error)) {
            DebugLog.Log(www.error);
            return;
        }
        Texture2D pic = (www.downloadHandler as DownloadHandlerTexture).texture;
        // Responses whose URL does not match this box's banner are ignored. The m_pobjBanner check
        // covers the box having been destroyed before the download finished, though the cache is
        // still filled.
        if (www.url == Goods.Banner && pic != null) {
            UserData.Instance.AddStoreBanner(Goods.Banner, pic);
            if (m_pobjBanner != null) {
                m_pobjBanner.mainTexture = UserData.Instance.m_objStoreBanner[Goods.Banner];
            }
        }
    }

    void OnCancelButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
        {
            m_pfunCallback.Invoke(0);
        }
    }

    void OnSureButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
        {
            m_pfunCallback.Invoke(1);
        }
    }

    void OnSureButton10()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
        {
            m_pfunCallback.Invoke(10);
        }
    }
}
