/*
 * Shows the ranked-battle screen: it fetches the competitor list from the server, builds one
 * record per competitor in a grid, and tracks the cooldown label, the player's rank and the count
 * of battles left. Picking a record goes through SelectRecord, which keeps one selection at a
 * time. OnClickFight opens the battle scene, and OnBattleResult uses its outcome to start the
 * cooldown, update user stats and, after a win, fetch the list again. The purchase callbacks
 * subtract the server-reported Cash from the local user data and either reset the cooldown or add
 * one battle.
 */
using System;

using UnityEngine;
using Newtonsoft.Json;
using LitJson;

public class RankBattle : UIWindow
{
    public UIGrid m_objGrids;
    public GameObject m_objRankBattleTargetRecord;

    /// <summary>
    /// The currently selected competitor. SelectRecord is the only method that sets it, and
    /// OnClickFight reads it.
    /// </summary>
    RankBattleTarget m_objSelectRecord;

    // countdown label
    public TimeCountdown m_labelCDTime;

    // label
    public UILabel m_objMyRank;
    public UILabel m_objBattleCnt;

    // uses
    string m_strCash;

    /// <summary>
    /// Records made by the last OnAckGetRankCompetitor. They are destroyed before each rebuild.
    /// </summary>
    GameObject[] m_objRankRecords;

    UIDraggablePanel m_objDraggablePanel;

    /// <summary>
    /// The draggable panel is looked up on the grid's parent, so the grid must sit directly under
    /// it.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();

        op.startLoading = true;
        GameServer.Instance.Request("arena.php?do=GetRankCompetitors", null, OnAckGetRankCompetitor);
    }


    /// <summary>
    /// Every competitor fetch ends here, whether it came from OnLoad, a win or OnUpdaterank. It
    /// clears the loading state first, so the spinner is removed even when the request fails.
    /// </summary>
    private void OnAckGetRankCompetitor(GameServer.Response res)
    {
        // 结束读取标志
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError == true || res.Success == false)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        // clear records
        if (m_objRankRecords != null)
        {
            for (var i = 0; i < m_objRankRecords.Length; ++i)
            {
                Destroy(m_objRankRecords[i]);
            }

            // Destroy only takes effect at the end of the frame. Detaching the children now keeps
            // the old records out of the Reposition call further down.
            m_objGrids.gameObject.transform.DetachChildren();

            m_objRankRecords = null;
        }

        m_objRankRecords = new UnityEngine.GameObject[res.Data["Competitors"].Count];
        for (var i = 0; i < res.Data["Competitors"].Count; ++i)
        {
            m_objRankRecords[i] = Instantiate(m_objRankBattleTargetRecord);

            m_objRankRecords[i].transform.parent = m_objGrids.transform;
            m_objRankRecords[i].transform.localPosition = new Vector3(0, 0, 0);
            m_objRankRecords[i].transform.localScale = Vector3.one;
            // Names are zero-padded to the index, so index 7 becomes "007" and the names sort as
            // strings in list order.
            m_objRankRecords[i].name = i.ToString("000");

            m_objRankRecords[i].GetComponent<RankBattleTarget>().Init(res.Data["Competitors"][i], gameObject, "RankBattle");

            // select the first
            if (i == 0)
                m_objRankRecords[i].GetComponent<RankBattleTarget>().OnClickRecord();
        }

        m_objGrids.Reposition();

        // Countdown is parsed as an integer number of seconds. A non-numeric value throws here,
        // after the records have already been built.
        int tmpTime = int.Parse(res.Data["Countdown"].ToString());
        m_labelCDTime.setTime(tmpTime);

        m_strCash = res.Data["Cash"].ToString();

        m_objMyRank.text = res.Data["Rank"].ToString();
        m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();

        // Waits one tick so the panel scroll resets and the grid lays out again after the new
        // children are in place.
        GameClient.Instance.NextTick(ListRefresh);

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterRankBattleInterface);
    }


    void ListRefresh()
    {
        m_objDraggablePanel.ResetPosition();
        m_objGrids.Reposition();
    }

    /// <summary>
    /// Choosing the record that is already selected does nothing. Otherwise the previous record is
    /// cancelled before the new one is stored.
    /// </summary>
    public void SelectRecord(RankBattleTarget obj)
    {
        if (obj == m_objSelectRecord)
            return;

        // cancel last one
        if (m_objSelectRecord != null)
            m_objSelectRecord.Cancel();

        m_objSelectRecord = obj;
    }

    void OnClickFight()
    {
        if (m_objSelectRecord == null)
            return;

        // A fight is blocked while the cooldown is still running. The player is shown a tip
        // instead.
        if (m_labelCDTime.NowTime > 0)
        {
            GeneralMessageBoxController.Pop("bossLineupCdTip", "", null);
            return;
        }

        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
            layer.GetComponent<BattleGroundBase>().StartRankBattle(OnBattleResult, m_objSelectRecord.GetRank());
        }, default(UnityEngine.Color));
    }

    void OnAckRankBattle(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if ((res.NetError == true) || (res.Success == false))
        {
            return;
        }
    }

    /// <summary>
    /// Handles the result that the battle scene passes back. A null result is ignored completely,
    /// so there is no cooldown, no stat change and no refresh.
    /// </summary>
    void OnBattleResult(bool bWin, JsonData result)
    {
        if (result == null)
            return;


        // The cooldown restarts at 600 only if it had already expired. RankTimes is lowered by one
        // only while it is above zero, so it never goes negative.
        if (m_labelCDTime.NowTime <= 0)
        {
            m_labelCDTime.setTime(600);
            if (UserData.Instance.Info.RankTimes > 0)
            {
                UserData.Instance.Info.RankTimes -= 1;
                m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();
            }
        }

        if (result.Contains("User") && result.Contains("Award"))
        {
            // The full user info is requested again only when the level went up. Exp values are
            // copied straight from the result.
            if (int.Parse(result["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
            {
                UserData.Instance.RequestUserInfo();
            }

            UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());

            long tmp_NextExp = 0;
            // TryParse leaves NextExp at 0 if the value isn't numeric.
            long.TryParse(result["User"]["NextExp"].ToString(), out tmp_NextExp);
            UserData.Instance.Info.NextExp = tmp_NextExp;

            // Coins are added to the local total, not replaced.
            UserData.Instance.Info.Coins += long.Parse(result["Award"]["Coins"].ToString());
        }

        if (bWin == true)
        {
            // StartLoading is paired with the OnLoadOK at the start of OnAckGetRankCompetitor.
            UISystem.Instance.StartLoading(gameObject);
            GameServer.Instance.Request("arena.php?do=GetRankCompetitors", null, OnAckGetRankCompetitor);
        }
    }



    void OnClickRank()
    {
        // 打开排行榜
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankInterface");
    }

    // rank record
    void OnClickRecord()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/BattleRecordsInterface");
    }

    // jump
    void OnBuyTime()
    {
        UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.RankBattle, m_labelCDTime.NowTime);
    }

    void OnBuyRankBattleTime(GameServer.Response res)
    {
        if (res.Success == true)
        {
            m_labelCDTime.setTime(0);
            // The server's Cash value is subtracted as the amount spent.
            UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        }
    }

    // 增加次数
    void OnClickAddCnt()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer)
        {
            // set callback
            layer.GetComponent<AgreeCancelRechargeBox>().Init("addChallengeNum", new string[] { m_strCash });
            layer.GetComponent<AgreeCancelRechargeBox>().SetCallback(MessageBoxCallback);
        });
    }

    /// <summary>
    /// A return value of 1 confirms the purchase. Any other value closes the box without a request.
    /// </summary>
    void MessageBoxCallback(int ret)
    {
        if (ret == 1)
        {
            UISystem.Instance.StartLoading(gameObject);
            GameServer.Instance.Request("arena.php?do=BuyRankTime", null, OnAckBuyRankTimes);
        }
    }

    void OnAckBuyRankTimes(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if ((res.NetError == true) || (res.Success == false))
        {
            return;
        }

        // One battle is added only after the server reports success, and the label is updated from
        // the new count.
        UserData.Instance.Info.RankTimes += 1;
        m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();
        UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
    }

    void OnClickBack()
    {
        UISystem.Instance.BroadcastMessage("testtest");
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnUpdaterank()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("arena.php?do=GetRankCompetitors", null, OnAckGetRankCompetitor);
    }
}
