/*
 * Drives the window that shows the cards from a store purchase and lets the player buy the same
 * goods again, either singly or as a ten-pull batch. SetCards is the entry point: it records the
 * goods, works out the cost in each currency and fills the grid with card and fragment cells.
 * OnGUIContinueBuy checks balances and opens Store_MsgBox, whose choice runs NetContinueBuy.
 * NetRBuy then deducts the cost locally, replaces the stored card and fragment strings and opens
 * the reveal window. OnGatchaOver rebuilds the grid from those new strings.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UIStoreContinueBuy : UIWindow {

    string m_strGoodsID;
    

    public GameObject m_StoreCard;
    public UIDraggablePanel m_UIDraggablePanel;
    public UIGrid m_UIGrid;
    
    string m_strSelectID;
    
    string m_strCardIDs;
    string m_strContractBasicSkill;
    string m_strFragIDs;
    

    //阻挡确定按钮的背景
    public GameObject pobj_lockBG;

    #region GUI 成员
    
    /// <summary>
    /// Amount to deduct in each currency for the current purchase mode; zero means that currency is
    /// not charged. SetCards and NetRBuy recompute these values from gData.
    /// </summary>
    int m_n32CutCoins;
    int m_n32CutCash;
    int m_n32CutTicket;
    int m_n32CutContract;
    
    public UILabel m_labelCoins;
    public UILabel m_labelCash;
    public UILabel m_labelTicket;
    public UILabel m_labelContract;
    
    public GameObject m_10Buy;

    /// <summary>
    /// Selects the ten-pull price and adds the TenTimesBatch form field. It is set by SetCards and
    /// again by the Store_MsgBox callback before each repeat purchase.
    /// </summary>
    public bool isTenTimesBatch { get; protected set; } // 10连抽机制

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();
        m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
        m_labelContract.text = UserData.Instance.Info.ContractTicket.ToString();
        // Cells created by the DynamisObj are filled through AddObjCallBack, using the id/type
        // objects that DynamisAddCards supplies.
        m_DynamisStoreCard.m_CreateObjCallback = AddObjCallBack;
    }
    
    /// <summary>
    /// In batch mode, every currency the goods charge is replaced by TenTimesBatchCost, while
    /// currencies at zero stay zero. For example, Cash 10 with TenTimesBatchCost 90 deducts 90
    /// cash. Card strings are ids separated by underscores, and each id may carry an &amp; suffix.
    /// </summary>
    public void SetCards(string strCards ,string strFrags, StoreGoods goodData ,bool tenTimesBatch=false,string strContractBasicSkill ="")
    {
        gData = goodData;
        this.isTenTimesBatch = tenTimesBatch;
        m_strGoodsID = goodData.GoodsId;
        m_n32CutCoins = goodData.Coins;
        m_n32CutCash = goodData.Cash;
        m_n32CutTicket = goodData.Ticket;
        m_n32CutContract = goodData.ConTicket;
        if (isTenTimesBatch) {
            if (m_n32CutCoins > 0) {
                m_n32CutCoins = goodData.TenTimesBatchCost;
            }
            if (m_n32CutCash > 0) {
                m_n32CutCash = goodData.TenTimesBatchCost;
            }
            if (m_n32CutTicket > 0) {
                m_n32CutTicket = goodData.TenTimesBatchCost;
            }
            if (m_n32CutContract > 0) {
                m_n32CutContract = goodData.TenTimesBatchCost;
            }
        }

        m_strCardIDs = strCards;
        m_strFragIDs = strFrags;

        m_strContractBasicSkill = strContractBasicSkill;

        m_10Buy.SetActive(false);
        UpdateCardList(strCards, strFrags, m_strContractBasicSkill);
    }
    
    void UpdateCardList(string strCards, string strFrags, string strContractBasicSkill = "")
    {
        // Destroy takes effect only at the end of the frame, so DetachChildren follows to remove
        // the old cells from the grid at once; without it, Reposition would still lay them out.
        for (int i = 0; i < m_UIGrid.transform.childCount; i++)
        {
            GameObject.Destroy(m_UIGrid.transform.GetChild(i).gameObject);
        }
        m_UIGrid.transform.DetachChildren();
        // Holds the skill text for each card position. It has room for 100 positions, and entries
        // stay null when no contract skill string is given.
        string[] basicSkillSplit = new string[100];
        //契约卡的卡牌基础技能
        if (!string.IsNullOrEmpty(strContractBasicSkill)) {
            // The skill string mirrors the card string: positions are separated by underscores,
            // and each entry keeps only the part after &. For example, 'a&s1_b&s2' gives s1 at
            // index 0 and s2 at index 1.
            string[] fullBasicSkill = strContractBasicSkill.Split(new char[] { '_' });
            for (int i = 0; i < fullBasicSkill.Length; ++i)
            {
                string[] mbasicSkillSplit = fullBasicSkill[i].Split(new char[] { '&' });
                basicSkillSplit[i] = mbasicSkillSplit[1];
            }
        }
        string[] ids = strCards.Split(new char[] { '_' });
        for (int i = 0; i < ids.Length; ++i)
        {
            GameObject p = GameObject.Instantiate(m_StoreCard);
            
            p.transform.parent = m_UIGrid.transform;
            p.transform.localPosition = Vector3.zero;
            p.transform.localScale = Vector3.one;
            
            StoreCard s = p.GetComponent<StoreCard>();
            // An id without & is shown at level 0 with an empty extra value. An id with & is shown
            // at level 15 with the text after & as its extra value, so 'c7&x' becomes
            // SetCardID(c7, 15, x, skill).
            string[] realId = ids[i].Split(new char[] { '&' });
            if (realId.Length == 1)
            {
                if (!string.IsNullOrEmpty(strContractBasicSkill)) {
                    s.SetCardID(ids[i], 0, "", basicSkillSplit[i]);
                }
                else {
                    s.SetCardID(ids[i], 0, "");
                }
            }
            else
            {
                s.SetCardID(realId[0], 15, realId[1], basicSkillSplit[i]);
            }
        }
        // Fragments are placed after the cards in the grid, and the two-argument SetCardID with
        // true marks them as fragments.
        if (!string.IsNullOrEmpty(strFrags))
        {
            string[] frags = strFrags.Split(new char[] { '_' });
            for (int i = 0; i < frags.Length; ++i)
            {
                GameObject p = GameObject.Instantiate(m_StoreCard);
                
                p.transform.parent = m_UIGrid.transform;
                p.transform.localPosition = Vector3.zero;
                p.transform.localScale = Vector3.one;
                
                StoreCard s = p.GetComponent<StoreCard>();
                s.SetCardID(frags[i], true);
            }
        }
        // Resetting the scroll position and repositioning only after every cell is parented lays
        // the new cells out from the start of the panel.
        m_UIDraggablePanel.ResetPosition();
        m_UIGrid.repositionNow = true;
        m_UIGrid.Reposition();
    }
    
    /// <summary>
    /// Refuses the purchase with a message box for the first currency the balance cannot cover,
    /// checked in the order coins, cash, ticket, contract ticket. Only when all four pass does it
    /// show loading and send the buy request.
    /// </summary>
    void NetSBuy()
    {
        if (m_n32CutCoins > 0 && UserData.Instance.Info.Coins < m_n32CutCoins)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                layer.GetComponent<AlphaBox>().Init("没有足够的金币");
            });
            return;
        }
        if (m_n32CutCash > 0 && UserData.Instance.Info.Cash < m_n32CutCash)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", (UIMessageBox layer) => {
                layer.GetComponent<CancelRechargeBox>().Init("没有足够的游戏币");
            });
            return;
        }
        if(m_n32CutTicket > 0 && UserData.Instance.Info.Ticket < m_n32CutTicket)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                layer.GetComponent<AlphaBox>().Init("你还没有魔幻劵", "dialog_sclose");
            });
            return;
        }
        if (m_n32CutContract > 0 && UserData.Instance.Info.ContractTicket < m_n32CutContract)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("没有足够的契约券", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", m_strGoodsID);
        form.AddField("Chip", "1");
        if (isTenTimesBatch) {
            form.AddField("TenTimesBatch", 1);
        }

        GameServer.Instance.Request("shop.php?do=Buy", form, NetRBuy);

    }

    /// <summary>
    /// Loading is ended before the success check, so it does not stay up after a failed request. On
    /// failure the window navigates back and changes nothing.
    /// </summary>
    void NetRBuy(GameServer.Response ret)
    {
		UISystem.Instance.OnLoadOK(gameObject);
		if(!ret.Success)
        {
            OnGUIRetrun();
            return;
        }
        // Costs are recomputed from gData with the same rule as SetCards, because the Store_MsgBox
        // callback may have changed isTenTimesBatch since then.
        m_n32CutCoins = gData.Coins;
        m_n32CutCash = gData.Cash;
        m_n32CutTicket = gData.Ticket;
        m_n32CutContract = gData.ConTicket;
        if (isTenTimesBatch) {
            if (m_n32CutCoins > 0) {
                m_n32CutCoins = gData.TenTimesBatchCost;
            }
            if (m_n32CutCash > 0) {
                m_n32CutCash = gData.TenTimesBatchCost;
            }
            if (m_n32CutTicket > 0) {
                m_n32CutTicket = gData.TenTimesBatchCost;
            }
            if (m_n32CutContract > 0) {
                m_n32CutContract = gData.TenTimesBatchCost;
            }
        }
        DebugLog.Log(ret.Body.ToJson());
        // Balances are reduced locally by the computed costs; the response body is only logged,
        // not read for new balances.
        UserData.Instance.Info.Coins -= m_n32CutCoins;
        UserData.Instance.Info.Cash -= m_n32CutCash;
        UserData.Instance.Info.Ticket -= m_n32CutTicket;
        UserData.Instance.Info.ContractTicket -= m_n32CutContract;
        
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();
        m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
        m_labelContract.text = UserData.Instance.Info.ContractTicket.ToString();
        
        // The reply replaces the strings that OnGatchaOver later redraws. A key missing from the
        // body leaves the skill or fragment string null, which UpdateCardList treats as none.
        m_strCardIDs = (string)ret.Data;
        m_strContractBasicSkill = null;
        if(ret.Body.Contains("ConCondition"))
        {
            m_strContractBasicSkill =  ret.Body["ConCondition"].ToString();
        }
        m_strFragIDs = null;
        if(ret.Body.Contains("chips"))
        {
            m_strFragIDs = ret.Body["chips"].ToString();
        }
        UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", (UIWindow layer) =>
        {
            CardRuneBornWindow p = layer as CardRuneBornWindow;
            // Plain ids for contract cards get storeLevel 10, and ids with & get storeLevel 15.
            // Other plain ids keep whatever level the card database returns.
            string[] vecItemId = m_strCardIDs.Split(new char[] { '_' });
            List<CardData> cardDataList = new List<CardData>();
            foreach (string sitemId in vecItemId)
            {
                string[] realId = sitemId.Split(new char[] { '&' });
                CardData card;
                if (realId.Length == 1)
                {
                    card = Singleton<CardDataBase>.Instance.GetCardForID(sitemId);
                    if (card.isContract)
                        card.storeLevel = 10;
                    cardDataList.Add(card);
                }
                else
                {
                    card = Singleton<CardDataBase>.Instance.GetCardForID(realId[0]);
                    card.storeLevel = 15;
                    cardDataList.Add(card);
                }
            }
            p.InitGatcha(cardDataList);
        });
    }
    
    void OnGatchaOver()
    {
        UpdateCardList(m_strCardIDs, m_strFragIDs, m_strContractBasicSkill);
    }

    StoreGoods gData;

    /// <summary>
    /// A single purchase needs the base price plus Add times Count; for example, Coins 100, Add 20
    /// and Count 3 need 160 coins. Ten-pull stays allowed only when TenTimesBatchCost is positive
    /// and each charged currency among coins, cash and ticket covers it.
    /// </summary>
    void OnGUIContinueBuy()
    {
        bool canPurchaseTenTimesBatch = true;
        // 无10连抽指定钻石
        if (gData.TenTimesBatchCost <= 0) {
            canPurchaseTenTimesBatch = false;
        }
        if (gData.Coins > 0)
        {
            if (UserData.Instance.Info.Coins < gData.Coins + gData.Add * gData.Count)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("没有足够的金币");
                    });
                return;
            }
            if (UserData.Instance.Info.Coins < gData.TenTimesBatchCost) {
                canPurchaseTenTimesBatch = false;
            }
        }
        if (gData.Cash > 0)
        {
            if (UserData.Instance.Info.Cash < gData.Cash + gData.Add * gData.Count)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", (UIMessageBox layer) =>
                    {
                        layer.GetComponent<CancelRechargeBox>().Init("没有足够的游戏币");
                    });
                return;
            }
            if (UserData.Instance.Info.Cash < gData.TenTimesBatchCost) {
                canPurchaseTenTimesBatch = false;
            }
        }
        if (gData.Ticket > 0)
        {
            if (UserData.Instance.Info.Ticket < gData.Ticket + gData.Add * gData.Count)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("你还没有魔幻劵", "dialog_sclose");
                    });
                return;
            }
            if (UserData.Instance.Info.Ticket < gData.TenTimesBatchCost) {
                canPurchaseTenTimesBatch = false;
            }
        }
        // 调用自定义弹框
        UISystem.Instance.CreateMessageBox ("GUI/Store/Store_MsgBox", (UIMessageBox layer) => {
            Store_MsgBox style = layer.GetComponent<Store_MsgBox>(); //自定义弹框
            style.Init(gData, canPurchaseTenTimesBatch); //传入数据
            // Result 1 means a single purchase and 10 a ten-pull; the cancel result 0 matches
            // neither and buys nothing.
            style.SetCallback((int ret) => {
                if(ret == 1) {
                    isTenTimesBatch = false;
                    NetContinueBuy();
                }
                else if (ret == 10) { // 10连抽
                    isTenTimesBatch = true;
                    NetContinueBuy();
                }
            });
        });
    }
    
    /// <summary>
    /// Shows the blocking background and hides it again after 3 seconds, or earlier if OnRefresh
    /// runs first.
    /// </summary>
    void showLockBG() {
        pobj_lockBG.gameObject.SetActive(true);
        GameClient.Instance.NextTick (() => {
            //这行要判断下。不然切换界面就报错
            if(UISystem.Instance.TopWindow.name=="UIStoreContinueBuy")
              pobj_lockBG.gameObject.SetActive(false);
        },3f);
    }
    
    protected override void OnRefresh(UISystem.Navigation op)
    {
        pobj_lockBG.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Unlike NetSBuy, this sends the request without rechecking balances, relying on
    /// OnGUIContinueBuy's checks, and it raises the lock background first.
    /// </summary>
    void NetContinueBuy()
    {
        showLockBG();
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", m_strGoodsID);
        form.AddField("Chip", "1");
        if (isTenTimesBatch) {
            form.AddField("TenTimesBatch", 1);
        }

        GameServer.Instance.Request("shop.php?do=Buy", form, NetRBuy);
    }
    
    void OnGUIRetrun()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Orders card ids with CardData.ComparerByStar through a SortList. A string with no separator
    /// is returned as split. Otherwise each id is looked up whole and replaced by the sorted card's
    /// CardId.
    /// </summary>
    string[] SortCards(string strCard)
    {
        string[] cardIds = strCard.Split(new char[] { '_' });
        if (cardIds.Length <= 1)
        {
            return cardIds;
        }
        
        SortList<CardData> cards = new SortList<CardData>(new CardData.ComparerByStar());
        for (int i = 0; i < cardIds.Length; ++i)
        {
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardIds[i]);
            cards.Add(card);
        }
        
        CardData[] sortedCards = cards.ToArray();
        for (int i = 0; i < cardIds.Length; ++i)
        {
            cardIds[i] = sortedCards[i].CardId;
        }
        
        return cardIds;
    }
    #endregion
    
    
    public DynamisObj m_DynamisStoreCard;

    /// <summary>
    /// Builds a JSON array of id/type objects, cards first with any &amp; suffix stripped and then
    /// fragments. It hands the array to the DynamisObj, whose creation callback AddObjCallBack
    /// fills each cell.
    /// </summary>
    void DynamisAddCards()
    {
        for (int i = 0; i < m_UIGrid.transform.childCount; i++)
        {
            GameObject.Destroy(m_UIGrid.transform.GetChild(i).gameObject);
        }
        m_UIGrid.transform.DetachChildren();
        
        JsonData ids = JsonMapper.ToObject("[]");
        
        string[] cardIdSplit = m_strCardIDs.Split(new char[] { '_' });
        for (int i = 0; i < cardIdSplit.Length; ++i)
        {
            JsonData p = new JsonData ();
            string[] realId = cardIdSplit[i].Split(new char[] { '&' });
            if (realId.Length == 1){
                p["id"] = cardIdSplit[i];
            }
            else {
                p["id"] = realId[0];
            }
            p["type"]= "card";
            ids.Add(p);
        }
        
        if (!string.IsNullOrEmpty(m_strFragIDs))
        {
            string[] frags = m_strFragIDs.Split(new char[] { '_' });
            for (int i = 0; i < frags.Length; ++i)
            {
                JsonData p = new JsonData();
                p["id"] = frags[i];
                p["type"] = "frag";
                ids.Add(p);
            }
        }
        
        m_DynamisStoreCard.Init(ids);
        
    }
    
    /// <summary>
    /// Marks a cell as a fragment only when its type is frag; the level and extra value carried by
    /// &amp; suffixes are not passed on here.
    /// </summary>
    private void AddObjCallBack(GameObject obj,JsonData data){
        StoreCard s = obj.GetComponent<StoreCard>();
        bool isChip = false;
        if (data["type"].ToString()=="frag") {
            isChip =true;
        }
        s.SetCardID(data["id"].ToString(),isChip);
    }
}
