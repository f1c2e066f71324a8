/*
 * Runs the season arena home window. It loads the home page, lists competitors as selectable rows,
 * shows the player's own row, cooldown, remaining challenges and honour period, and offers
 * fighting, purchases and navigation to related windows. OnAckGetRankCompetitor is the single
 * handler for the home page. OnLoad and OnUpdateInfo both request the home page, and OnUpdateInfo
 * also runs after a battle and from the card-group window's callback. The selected target is kept
 * in m_objSelectRecord through SelectRecord. Each purchase confirms in a message box first, then
 * sends a request whose handler updates the display and deducts currency locally.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RankBattleSeason : UIWindow
{
    public UIGrid m_objGrids;
    public GameObject m_objRankBattleTargetRecord;
	public RankBattleSeasionTarget m_MyRankInfo;
    private RankBattleSeasionTarget m_objSelectRecord;
    
    public TimeCountdown m_labelCDTime;
    /// <summary>
    /// These per-minute cooldown and challenge prices are defaults, used until a response supplies
    /// ClearTimeCash or BuyTimeStone.
    /// </summary>
    private string m_ClearTimeCash = "20";
    private string m_BuyTimeStone = "20";
    public UILabel m_objBattleCnt;
    //显示尊荣时间
    public GameObject m_ObjOPenHonour;
    //隐藏尊荣时间
    public GameObject m_ObjCloseHonour;
    public UILabel m_labelHonourTime;
    /// <summary>
    /// Holds the competitor rows of the latest response; they are destroyed and rebuilt on every
    /// refresh.
    /// </summary>
    private GameObject[] m_objRankRecords;
    private UIDraggablePanel m_objDraggablePanel;
    
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        op.startLoading = true;
        GameServer.Instance.Request("seasonArena.php?do=GetHomePage", null, OnAckGetRankCompetitor);
    }
    private void OnAckGetRankCompetitor(GameServer.Response res)
    {
    	// Loading is closed before the error check, so it ends on failure too; a failed response
    	// navigates back.
    	UISystem.Instance.OnLoadOK(gameObject);
        if(res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        //清理
        if (m_objRankRecords != null)
        {
            for (int i = 0; i < m_objRankRecords.Length; i++)
            {
                GameObject.Destroy(m_objRankRecords[i]);
            }
			m_objGrids.gameObject.transform.DetachChildren();
			m_objRankRecords = null;
        }
        
        bool isHonourOpen = (res.Data["honourStatus"].ToString() == "1");
        //showRankInfo
        m_objRankRecords = new GameObject[res.Data["Competitors"].Count];
        for (int i = 0; i < res.Data["Competitors"].Count; i++)
        {
            m_objRankRecords[i] = GameObject.Instantiate(m_objRankBattleTargetRecord);
            m_objRankRecords[i].transform.parent = m_objGrids.transform;
            m_objRankRecords[i].transform.localPosition = new Vector3(0, 0, 0);
            m_objRankRecords[i].transform.localScale = UnityEngine.Vector3.one;
            m_objRankRecords[i].name = i.ToString("000");
            m_objRankRecords[i].GetComponent<RankBattleSeasionTarget>().Init(res.Data["Competitors"][i],isHonourOpen,0);
            // Clicking the first row goes through Active and SendMessageUpwards to SelectRecord,
            // so each rebuild selects a default target.
            if(i==0)
				m_objRankRecords[i].GetComponent<RankBattleSeasionTarget>().OnClickRecord();
        }
        
        // The own row, cooldown and challenge count update only when UserRank is present and
        // m_MyRankInfo is assigned.
        if (m_MyRankInfo && res.Data["UserRank"] != null)
        {
            m_MyRankInfo.Init(res.Data["UserRank"],isHonourOpen,0);
            //ClearTime
            int clearTime = int.Parse(res.Data["UserRank"]["ClearTime"].ToString());
			RefreshClearTime(clearTime);
			
            string ranktimes = res.Data["UserRank"]["RankTimes"].ToString();
            RefreshCanRankTimes(ranktimes);
      
        }
        
		m_objGrids.Reposition();
		
      //showHonourTime
      	RefreshHonourTime(isHonourOpen,  isHonourOpen ? res.Data["honourTime"]["PointFightOverDate"].ToString():"");
        
        if (res.Data["ClearTimeCash"] != null) 
        {
            m_ClearTimeCash = res.Data["ClearTimeCash"].ToString();
        }
        if (res.Data["BuyTimeStone"] != null)
        {
            m_BuyTimeStone = res.Data["BuyTimeStone"].ToString();
        }
        
        // ListRefresh runs on the next tick and resets the drag panel and grid layout after the
        // new rows exist.
        GameClient.Instance.NextTick(ListRefresh);
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterRankBattleInterface);
    }
   
    
    /// <summary>
    /// 尊荣时间要单独显示出来
    /// </summary>
    void RefreshHonourTime(bool isOn,string timer)
    {
        // An empty timer clears the label; the caller passes "" when honour is closed, so
        // PointFightOverDate is read only while it is open.
        m_ObjOPenHonour.SetActive(isOn);
        m_ObjCloseHonour.SetActive(!isOn);
        if(!string.IsNullOrEmpty(timer))
        {
        	m_labelHonourTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("HonourOverTime"), new string[] { timer });
        }
        else
        {
        	m_labelHonourTime.text = "";
        }
        
    }
    
    void RefreshClearTime(int countdown)
    {
        m_labelCDTime.setTime(countdown);
    }
   
    void RefreshCanRankTimes(string ranktimes)
    {
        m_objBattleCnt.text = ranktimes;
    }
    
    void ListRefresh()
    {
        m_objDraggablePanel.ResetPosition();
        m_objGrids.Reposition();
    }

    public void SelectRecord(RankBattleSeasionTarget obj)
    {
        //是选择的目标
        if (obj == m_objSelectRecord)
            return;
        //取消之前的选中状态
        if (m_objSelectRecord != null)
            m_objSelectRecord.Cancel();
        //改变选中目标    
        m_objSelectRecord = obj;
    }

    /// <summary>
    /// 挑战竞技场
    /// </summary>
    void OnClickFight()
    {
    	//没有选择就返回
        if (m_objSelectRecord == null) return;
        
        //判断cd是否完成
        if (m_labelCDTime.NowTime > 0)
        {
            //冷却中
            GeneralMessageBoxController.Pop("bossLineupCdTip", "", null);
            return;
        }
        
        // Reached only with a selected target and a finished cooldown; the battle receives that
        // row's rank text and later calls OnBattleResult.
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
            layer.GetComponent<BattleGroundBase>().StartRankSeasionBattle(OnBattleResult, m_objSelectRecord.GetRank());
        });
        
    }
    
    void OnBattleResult(bool bWin, JsonData result)
    {
    	// The home page is refreshed after every battle. Stats change only when the result carries
    	// both User and Award: full user info is requested only if the level rose, and NextExp
    	// falls back to 0 when it doesn't parse.
    	OnUpdateInfo();//更新信息
    	if (result != null && result.Contains("User") && result.Contains("Award"))
        {
            if (int.Parse(result["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
            {
                UserData.Instance.RequestUserInfo();
            }
            UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());
            long nextExp = 0;
            long.TryParse(result["User"]["NextExp"].ToString(), out nextExp);
            UserData.Instance.Info.NextExp = nextExp;
            UserData.Instance.Info.Coins += long.Parse(result["Award"]["Coins"].ToString());
        }
    }
    
    void OnClickRank()
    {
    	UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleSeasionList");
    }
    
    void OnUpdateGroupButton()
    {
        Debug.Log("OnUpdateGroupButton");
        // The card-group window gets a callback that refreshes this window through OnUpdateInfo.
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleSeasonCardGroup", 
        delegate(UIWindow layer) {
            layer.GetComponent<RankBattleSeasonCardGroup>().OnRefreshRankSeasionMain =
                () =>
                {
                    OnUpdateInfo();
                };
        });
    }
    /// <summary>
    /// 显示奖励
    /// </summary>
    void OnClickRankAwards()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleAwards", delegate(UIWindow layer) {
            // Always opens the awards for type 1, the ranking board.
            layer.GetComponent<RankBattleAwards>().Init(1);
        });
    }

   
    
    /// <summary>
    /// 购买挑战次数
    /// </summary>
    void OnBuyTime()
    {
        // With no cooldown left there is nothing to buy, so only a notice is shown.
        if (m_labelCDTime.NowTime <= 0)
        {

            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
                layer.GetComponent<AlphaBox>().Init("NotNeedTime", "dialog_sclose");
            });
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
            layer.GetComponent<AgreeCancelRechargeBox>().Init("clearCoolTime", new string[] { GetBuyClearTimePrice().ToString() });
            layer.GetComponent<AgreeCancelRechargeBox>().SetCallback(MessageBoxCallbackBuyTime);
        });
    }

    public int GetBuyClearTimePrice()
    {
        int buyPrice = 0;
        System.DateTime dt = Common.GetTimeDateBySceonds(m_labelCDTime.NowTime);
        // Charges per started minute: a time with Minute 2 and Second 5, at a price of 20, costs
        // (2 + 1) * 20 = 60.
        buyPrice = dt.Minute + (dt.Second > 0 ? 1 : 0);
        return int.Parse(m_ClearTimeCash) * buyPrice;
    }

    void MessageBoxCallbackBuyTime(int ret)
    {
        // 1 means the player accepted; any other value cancels without a request.
        if (ret == 1)
        {
            UISystem.Instance.StartLoading(gameObject);
            GameServer.Instance.Request("seasonArena.php?do=BuyFreeTime", null, OnAckBuyRankBattleTime);
        }
    }

    void OnAckBuyRankBattleTime(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.Success)
        {
    	   // On success the cooldown ends at once and Cash drops by the amount the server returns.
    	   m_labelCDTime.setTime(0);
            UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        }
    }

    /// <summary>
    /// 购买充能
    /// </summary>
    void OnClickAddCnt()
    {
        // The current count is read back from the label text; ten or more refuses the purchase.
        if (int.Parse(m_objBattleCnt.text) >= 10)
        {
          UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
                layer.GetComponent<AlphaBox>().Init("AchieveUpperLimit", "dialog_sclose");
            });
            return;
        }
        

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
            layer.GetComponent<AgreeCancelRechargeBox>().Init("AddSeasonChallengeNum", new string[] { m_BuyTimeStone.ToString() });
            layer.GetComponent<AgreeCancelRechargeBox>().SetCallback(MessageBoxCallbackBuyCnt);
        });

    }

    void MessageBoxCallbackBuyCnt(int ret)
    {
        if (ret == 1)
        {
            UISystem.Instance.StartLoading(gameObject);
            GameServer.Instance.Request("seasonArena.php?do=BuyRankTime", null, OnAckBuyRankTimes);
        }
    }

    void OnAckBuyRankTimes(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            return;
        }
        
        // The new count comes from the server, while stones are deducted locally by the price that
        // was shown.
        m_objBattleCnt.text = res.Data["RankTimes"].ToString();
        UserData.Instance.Info.InoriStone -= int.Parse(m_BuyTimeStone);
    }
    
    public void OnUpdateInfo()
    {
        // Unlike OnLoad, this path starts loading itself, because the window is already open.
        UISystem.Instance.StartLoading(gameObject);        
        GameServer.Instance.Request("seasonArena.php?do=GetHomePage", null, OnAckGetRankCompetitor);
    }
    
    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
    /// <summary>
    /// 介绍
    /// </summary>
    public void OnIntroduce()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole",delegate(UIMessageBox layer) {
            layer.GetComponent<CommonRole>().init(9);
        });
    }
    /// <summary>
    /// 战报
    /// </summary>
    public void OnWarReport()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/BattleRecordsInterface");
    }
}
