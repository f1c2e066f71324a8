/*
 * Shows a tournament card group in a scrolling grid and lets the player pay coins or cash to have
 * the server reset it. A caller must run SetCards first, which stores the payment type, remaining
 * reset count, price and card list, then builds the grid. OnClickChangeCards checks the count and
 * opens a confirmation box. Its callback checks the balance and posts the reset request.
 * OnAckChangeCards then deducts the price locally and refreshes the labels, count, price and grid
 * from the reply. Going back reopens SetCardInterface with whatever card list is current.
 */
using UnityEngine;
using System;
using LitJson;
 
public class ChangeCardsInterface : UIWindow
{
    /// <summary>
    /// Payment type: "1" routes through the coin confirmation and deduction, "2" through cash; any
    /// other value makes a click past the count check do nothing.
    /// </summary>
    private string m_strType;
    /// <summary>
    /// Resets left; at zero or below a click only shows a notice. It is replaced from the server's
    /// ResetTime after each successful reset.
    /// </summary>
    private int m_n32ChangeCount;
    /// <summary>
    /// Price of one reset, shown in the confirmation and subtracted from the matching balance on
    /// success; a price of zero or less skips the balance check.
    /// </summary>
    private int m_n32Spend;

    public GameObject       m_StoreCard;
    public UIDraggablePanel m_UIDraggablePanel;
    public UIGrid           m_UIGrid;

    public UILabel          m_labelCoins;
    public UILabel          m_labelCash;
    public UILabel          m_labelTicket;

    /// <summary>
    /// Underscore-separated card list last shown, handed to SetCardInterface on return.
    /// </summary>
    private string          m_strCards;

    /// <summary>
    /// Balances are copied into the labels once here and again after each successful reset; nothing
    /// else in this window refreshes them.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
        m_labelCash.text  = UserData.Instance.Info.Cash.ToString();
        m_labelTicket.text= UserData.Instance.Info.Ticket.ToString();
    }

    public void SetCards(string type, string strCards, int count, int spend)
    {
        m_strType = type;
        m_n32Spend = spend;
        m_n32ChangeCount = count;
        m_strCards = strCards;
        UpdateCardList(strCards);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the old rows are also detached at once
    /// to keep them out of the grid's reposition below. Entries are split on '_' and each on
    /// '&amp;': "12_7&amp;3" gives SetCardID("12", 0, "", "") and SetCardID("7", 15, "3", ""). An
    /// empty string still yields one row with an empty id.
    /// </summary>
    private void UpdateCardList(string strCards)
    {
        for (int i = 0; i < m_UIGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_UIGrid.transform.GetChild(i).gameObject);
        }
        m_UIGrid.transform.DetachChildren();

        string[] strCardList = strCards.Split('_');
        for (int iCard = 0; iCard < strCardList.Length; iCard++)
        {
            GameObject objCard = UnityEngine.Object.Instantiate(m_StoreCard);
            objCard.transform.parent = m_UIGrid.transform;
            objCard.transform.localPosition = Vector3.zero;
            objCard.transform.localScale = Vector3.one;
            var card = objCard.GetComponent<StoreCard>();
            var strinfo = strCardList[iCard].Split('&');
            if (strinfo.Length == 1)
            {
                card.SetCardID(strinfo[0], 0, "", "");
            }
            else
            {
                card.SetCardID(strinfo[0], 15, strinfo[1], "");
            }
        }

        // The scroll panel is reset before the grid is laid out again, so the new list starts at
        // the top.
        m_UIDraggablePanel.ResetPosition();
        m_UIGrid.repositionNow = true;
        m_UIGrid.Reposition();
    }

    private void OnClickChangeCards()
    {
        if (m_n32ChangeCount <= 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            { 
                layer.GetComponent<AlphaBox>().Init("cardFightNoResettimes", "dialog_sclose");
            });
            return;
        }

        // Both branches pass the count and price to Format for the message and differ only in the
        // text key and the confirmation callback.
        if (m_strType == "1")
        {
            string[] paraStrs = {m_n32ChangeCount.ToString(),m_n32Spend.ToString()};
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
            {
                AgreeCancelBox agree = layer.GetComponent<AgreeCancelBox>();
                agree.Init("$0cardFightResetCardGoldTips$1");
                agree.Format(paraStrs);
                agree.SetCallback(OnClickSureCoin);
            });
        }
        else if (m_strType == "2")
        {
            string[] paraStrs = { m_n32ChangeCount.ToString(), m_n32Spend.ToString() };
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
            {
                AgreeCancelBox agree = layer.GetComponent<AgreeCancelBox>();
                agree.Init("$0cardFightResetCardCashTips$1");
                agree.Format(paraStrs);
                agree.SetCallback(OnClickSureCash);
            });
        }
    }

    private void OnClickSureCoin(int ret)
    {
        // Only a callback value of 1 continues; any other value dismisses the box without a
        // request.
        if (ret == 1)
        {
            if ( m_n32Spend > 0 && UserData.Instance.Info.Coins < m_n32Spend)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
                { 
                    layer.GetComponent<AlphaBox>().Init("没有足够的金币", null);
                });
                return;
            }

            // The loading overlay started here is ended by OnLoadOK in OnAckChangeCards.
            UISystem.Instance.StartLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("type","1");
            GameServer.Instance.Request("melee.php?do=ResetCardGroupAll", form, this.OnAckChangeCards);
        }
    }

    private void OnClickSureCash(int ret)
    {
        if (ret == 1)
        {
            // A cash shortfall opens a recharge box instead of the plain notice used for coins.
            if ( m_n32Spend > 0 && UserData.Instance.Info.Cash < m_n32Spend)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", delegate(UIMessageBox layer)
                { 
                    layer.GetComponent<CancelRechargeBox>().Init("没有足够的游戏币");
                });
                return;
            }

            UISystem.Instance.StartLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("type","2");
            GameServer.Instance.Request("melee.php?do=ResetCardGroupAll", form, this.OnAckChangeCards);
        }
    }

    private void OnAckChangeCards(GameServer.Response ret)
    {
        // Loading ends before the result is checked, so it also closes on failure.
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success)
        {
            // The deduction is made on the client, keyed by the same type that chose the request,
            // so the labels below show the new balance without a reload.
            if( m_strType == "1" )
            {
                UserData.Instance.Info.Coins -= m_n32Spend;
            }
            else if ( m_strType == "2" )
            {
                UserData.Instance.Info.Cash -= m_n32Spend;
            }

            m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
            m_labelCash.text  = UserData.Instance.Info.Cash.ToString();
            m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
            // ResetTime must be present and an integer string, or the indexer or int.Parse throws
            // before the grid updates.
            m_n32ChangeCount = int.Parse(ret.Data["ResetTime"].ToString());

            // ResetPrice is optional: when it is missing, null or empty, the earlier price stays.
            if (ret.Data.Contains("ResetPrice") && ret.Data["ResetPrice"] != null && ret.Data["ResetPrice"].ToString() != "")
            {
                m_n32Spend = int.Parse(ret.Data["ResetPrice"].ToString());
            }

            JsonData jsData = ret.Data;
            m_strCards = jsData["CardAll"].ToString();
            UpdateCardList(jsData["CardAll"].ToString());
        }
        else
        {
            // On failure the window closes.
            UISystem.Instance.Backward(this.gameObject);
        }
    }

    /// <summary>
    /// The window closes first, then SetCardInterface opens with the current list and no selected
    /// or prize cards.
    /// </summary>
    private void OnGUIRetrun()
    {
        UISystem.Instance.Backward(this.gameObject);
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/SetCardInterface", delegate(UIWindow obj)
        {
            obj.GetComponent<SetCardInterface>().Init(m_strCards, null, null);
        });
    }
}
