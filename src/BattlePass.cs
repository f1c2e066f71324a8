/*
 * Drives a four-tab battle pass window. OnLoad fills the currency labels, may open the purchase
 * prompt once per season, shows tab 1, starts an asynchronous server-list fetch and sets the four
 * tab red points. It then subscribes to BattlePassController events that refresh the currency and
 * each red point. Tabs are indexed 0 to 3 across m_toggleBg, m_toggleRedPoint and m_page, and
 * currentPage holds the shown index, which SwitchToggle and SwitchPage read as the page to hide.
 * Closing drops every controller listener before refreshing user info and navigating back.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattlePass : UIWindow
{
    public UILabel m_lab_InoriStone;
    public UILabel m_lab_currency;
    public GameObject[] m_toggleBg;
    public GameObject[] m_toggleRedPoint;
    public GameObject[] m_page;
    public fullServiceBonusPage m_fullServiceBonusPage;
    public bonusPage m_bonusPage;
    public taskPage m_taskPage;
    public shopPage m_shopPage;

    /// <summary>
    /// Starts at 1, so the first SwitchPage(1) in OnLoad hides and then reshows the same page, and
    /// OnClickToggle(1) is ignored until another tab is chosen.
    /// </summary>
    int currentPage = 1;

    protected override void OnLoad(UISystem.Navigation op)
    {
        InitCurrency();
        CheckNeedOpenBuyBattlePassWindow();
       SwitchPage(1);
       GetLoginGameServers();
       CheckAllRedPoint();

        BattlePassController.AddListener(eventName.updateCurrency, InitCurrency);
        BattlePassController.AddListener(eventName.checkRedPointForFullServiceBonus, CheckRedPointForFullServiceBonus);
        BattlePassController.AddListener(eventName.checkRedPointForBonus, CheckRedPointForBonus);        
        BattlePassController.AddListener(eventName.checkRedPointForTask, CheckRedPointForTask);        
        BattlePassController.AddListener(eventName.checkRedPointForShop, CheckRedPointForShop);
    }

    public void OnClickClose()
    {
        BattlePassController.RemoveAllListener();
        UserData.Instance.RequestUserInfo();
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", (UIMessageBox layer) =>
        {
            layer.GetComponent<CommonRole>().init(17);
            
        });

    }
    void InitCurrency()
    {
        m_lab_currency.text = UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Bpcoins.ToString();
        m_lab_InoriStone.text = UserData.Instance.Info.InoriStone.ToString();
    }

    /// <summary>
    /// Opens the purchase window once per season for players whose Vip is 0. The stored value is
    /// the UID plus the season StartTime, under the key "StartTime" plus the UID, so UID 42 and
    /// StartTime 1000 store "421000"; a new StartTime no longer matches and the prompt can show
    /// again.
    /// </summary>
    void CheckNeedOpenBuyBattlePassWindow()
    {
        //表示本赛季已经处理过购买通行证的逻辑，不需要再处理
        if (PlayerPrefs.GetString("StartTime" + UserData.Instance.Info.UID) == UserData.Instance.Info.UID + UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.StartTime.ToString())
        {
            return;
        }
        // Players with a non-zero Vip return before the record is written, so the check repeats on
        // every open while Vip stays non-zero.
        if (UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Vip != 0)
        {
            return;
        }
        PlayerPrefs.SetString("StartTime" + UserData.Instance.Info.UID, UserData.Instance.Info.UID + UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.StartTime.ToString());
        UISystem.Instance.CreateWindow("GUI/BattlePass/BuyBattlePass");
    }
    public void OnClickFullServiceBonusBtn()
    {
        OnClickToggle(0);
    }
    public void OnClickBonusBtn()
    {
        OnClickToggle(1);
    }

    public void OnClickTaskBtn()
    {        
        OnClickToggle(2);
    }

    public void OnClickShopBtn()
    {       
        OnClickToggle(3);
    }
    void OnClickToggle(int open)
    {
        if (open == currentPage)
            return;
        SwitchToggle(open);
        SwitchPage(open);
        // Assigned last because SwitchToggle and SwitchPage both use the old currentPage to find
        // the tab and page to deactivate.
        currentPage = open;
    }

    void SwitchToggle(int open)
    {
        m_toggleBg[currentPage].SetActive(false);
        m_toggleBg[open].SetActive(true);
    }

    void SwitchPage(int open)
    {
        switch (open)
        {
			case 0:
				m_fullServiceBonusPage.InitPage();
				break;
			case 1:
                m_bonusPage.InitPage();                
                break;
            case 2:
                m_taskPage.InitPage();                
                break;
            case 3:
                m_shopPage.InitPage();                
                break;
        }
        m_page[currentPage].SetActive(false);
        m_page[open].SetActive(true);
    }

    public void OnClickZhanlingbi()
    {
        OnClickBonusBtn();
    }

    public void OnClickInoriStone()
    {
        // Closes the battle pass and removes its listeners first. It then opens either the store
        // on its Jinnzhuan tab or, when neither ID card nor phone is bound, the binding-type
        // prompt.
        OnClickClose();
        if(UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (UIWindow layer) =>
            {
                layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();

            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", (UIMessageBox box) => { });
        }        
    }

    void CheckAllRedPoint()
    {
        // Indices 0 to 3 pair with the full-service bonus, bonus, task and shop tabs, the same
        // order SwitchPage uses.
        m_toggleRedPoint[0].SetActive(UserBattlePassData.CheckRedPointForFullServiceBonus());
        m_toggleRedPoint[1].SetActive(UserBattlePassData.CheckRedPointForBonus());
        m_toggleRedPoint[2].SetActive(UserBattlePassData.CheckRedPointForTask());
        m_toggleRedPoint[3].SetActive(UserBattlePassData.CheckRedPointForShop());
    }

    void CheckRedPointForFullServiceBonus()
    {
        m_toggleRedPoint[0].SetActive(UserBattlePassData.CheckRedPointForFullServiceBonus());
    }

    void CheckRedPointForBonus()
    {
        m_toggleRedPoint[1].SetActive(UserBattlePassData.CheckRedPointForBonus());
    }

    void CheckRedPointForTask()
    {
        m_toggleRedPoint[2].SetActive(UserBattlePassData.CheckRedPointForTask());
    }

    void CheckRedPointForShop()
    {
        m_toggleRedPoint[3].SetActive(UserBattlePassData.CheckRedPointForShop());
    }

    void GetLoginGameServers()
    {
        LitJson.JsonData m_ServerList = null;
        // The list is replaced before the request, so it stays empty until the callback runs, and
        // stays empty when the response has no GAME_SERVER entry.
        UserBattlePassData.Instance.GameServerItemList = new List<GameServerItem>();
        PP.PassportAccount.GetServerList((PP.CallbackData callback) =>
        {
            if (callback.data["returnObjs"].Contains("GAME_SERVER"))
            {

                string serverData = callback.data["returnObjs"]["GAME_SERVER"].ToString();

                m_ServerList = LitJson.JsonMapper.ToObject(serverData);

                // Each element of the parsed array becomes one GameServerItem, kept in server
                // order.
                for (int i=0;i<m_ServerList.Count;i++)
				{
                    GameServerItem info = new GameServerItem(m_ServerList[i]);
                    UserBattlePassData.Instance.GameServerItemList.Add(info);
                }
            }
        });
    }
}
