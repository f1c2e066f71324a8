/*
 * Shows a list of free-battle competitors from the arena server, lets the player select one, and
 * starts a battle against it once the cooldown has run out. Loading and every refresh send the
 * same GetCompetitors request. Its reply rebuilds the rows from the FreeBattleTarget prefab and
 * sets the countdown. Each row calls SelectRecord when clicked, so the window keeps one selected
 * row. After a battle, the result callback restarts an expired cooldown, reloads the list and
 * shows any chip award.
 */
using UnityEngine;

public class FreeBattle : UIWindow {
    public UIGrid m_objGrids;
    public GameObject m_objFreeBattleTargetRecord;
    private FreeBattleTarget m_objSelectRecord;

    public TimeCountdown m_labelCDTime;

    private GameObject[] m_objFreeRecords;
    private UIDraggablePanel m_objDraggablePanel;

    protected override void OnLoad(UISystem.Navigation op) {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();

        // The loading state started here ends in OnAckGetCompetitor, which calls OnLoadOK before
        // checking the reply, so it also ends on errors.
        op.startLoading = true;
        GameServer.Instance.Request("arena.php?do=GetCompetitors", null, OnAckGetCompetitor);
    }

    void OnAckGetCompetitor(GameServer.Response res) {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || res.Success == false) {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (m_objFreeRecords != null) {
            for (int i = 0; i < m_objFreeRecords.Length; i++) {
                Destroy(m_objFreeRecords[i]);
            }
            // Destroy only takes effect at the end of the frame, so the old rows are detached now
            // to keep them out of the Reposition below.
            m_objGrids.gameObject.transform.DetachChildren();
            m_objFreeRecords = null;
        }

        m_objFreeRecords = new GameObject[res.Data["Competitors"].Count];
        for (int i = 0; i < res.Data["Competitors"].Count; i++) {
            m_objFreeRecords[i] = GameObject.Instantiate(m_objFreeBattleTargetRecord);
            m_objFreeRecords[i].transform.parent = m_objGrids.transform;
            m_objFreeRecords[i].transform.localPosition = new Vector3(0, 0, 0);
            m_objFreeRecords[i].transform.localScale = Vector3.one;
            // The index is zero-padded, so row 7 is named 007.
            m_objFreeRecords[i].name = i.ToString("000");
            m_objFreeRecords[i].GetComponent<FreeBattleTarget>().Init(res.Data["Competitors"][i], this);
            // The first row is selected by default, which highlights it and makes it the fight
            // target.
            if (i == 0) {
                m_objFreeRecords[i].GetComponent<FreeBattleTarget>().OnClickRecord();
            }
        }
        m_objGrids.Reposition();
        int CD = int.Parse(res.Data["Countdown"].ToString());
        m_labelCDTime.setTime(CD);

        GameClient.Instance.NextTick(ListRefresh);
    }

    public void SelectRecord(FreeBattleTarget obj) {
        // Selecting the current row again changes nothing; otherwise the previous row loses its
        // highlight before the new one is stored.
        if (obj == m_objSelectRecord) {
            return;
        }
        if (m_objSelectRecord != null) {
            m_objSelectRecord.Cancel();
        }
        m_objSelectRecord = obj;
    }

    void ListRefresh() {
        m_objDraggablePanel.ResetPosition();
        m_objGrids.Reposition();
    }

    void OnClickFight() {
        if (m_objSelectRecord == null) {
            return;
        }
        // A running countdown blocks the fight and shows a message instead.
        if (m_labelCDTime.NowTime > 0) {
            GeneralMessageBoxController.Pop("bossLineupCdTip", "", null);
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (UIWindow layer) => {
            layer.GetComponent<BattleGroundBase>().StartFreeBattle(OnBattleResult, m_objSelectRecord.GetUid(), true);
        });
    }

    void OnBattleResult(bool bWin, LitJson.JsonData result) {
        if (result == null) {
            return;
        }
        // The cooldown restarts at 600 only if it had expired, so a countdown still running is
        // left as it is; the list is then reloaded.
        if (m_labelCDTime.NowTime <= 0) {
            m_labelCDTime.setTime(600);
        }
        OnClickRefresh();
        if (result.Count == 0) {
            return;
        }

        if (result.Contains("Award")) {
            DebugLog.Log(result.ToJson());
            if (result["Award"].Contains("Chip")) {
                BonusShow.AddBonus("Chip_" + result["Award"]["Chip"].ToString());
                BonusShow.Show(null);
            }
        }

    }

    void OnClickRefresh() {
        GameServer.Instance.Request("arena.php?do=GetCompetitors", null, OnAckGetCompetitor);
        UISystem.Instance.StartLoading(gameObject);
    }
    
    void OnFrageMent() {
        
        UISystem.Instance.CreateWindow("GUI/Store/MagicCardFragment");
    }

    void OnClickBack() {
        UISystem.Instance.Backward(gameObject);
    }

    void OnBuyTime() {
        UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.FreeBattle, m_labelCDTime.NowTime);
    }


    private void OnBuyFreeBattleTime(GameServer.Response res)
    {
        if (res.Success)
        {
            m_labelCDTime.setTime(0);

            // On success the countdown is cleared and the cash the server reports is subtracted
            // from the local balance.
            UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        }
    }

    private void OnUpdaterank()
    {
        ListRefresh();
    }
    
}
