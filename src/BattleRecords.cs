/*
 * Lists rank-battle records as a scrollable grid of BattleRecordTarget rows and keeps at most one
 * row selected. OnLoad chooses the record endpoint from the window it was opened from. The
 * response handler builds one row per RankRecord entry, lays the grid out and resets the scroll
 * panel. Rows call SelectRecord when clicked, and the previous row is told to cancel its
 * highlight.
 */
using UnityEngine;
using static UISystem;
using LitJson;

public class BattleRecords : UIWindow {

    private UIDraggablePanel m_objDraagablePanel;
    public GameObject m_objRecordPrefab;
    public UIGrid m_objGrids;
    BattleRecordTarget m_objSelectRecord = null;
    BattleRecordTarget[] m_objRecords;

    protected override void OnLoad(Navigation op)
    {
        // The draggable panel is taken from the grid's parent object, so the prefab must nest the
        // grid directly under it.
        m_objDraagablePanel = m_objGrids.gameObject.transform.parent.gameObject.GetComponent<UIDraggablePanel>();
        op.startLoading = true;
        // Unity's Object.ToString gives the name followed by the type in parentheses, so this
        // matches the previous window by name. If neither name matches, no request is sent and
        // nothing here ends the loading started above.
        if (op.previous.ToString() == "RankBattle (RankBattle)")
        {
            GameServer.Instance.Request(
            "record.php?do=GetRankRecord", null, OnAckGetRecords);
        }
        else if (op.previous.ToString() == "RankBattleSeason (RankBattleSeason)")
        {
            GameServer.Instance.Request(
            "seasonArena.php?do=GetRankRecord", null, OnAckGetRecords);
        }
    }

    void OnAckGetRecords(GameServer.Response res)
    {
        // Loading is closed before the error check so a failed request does not leave it running;
        // on failure the window steps back.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_objRecords = new BattleRecordTarget[res.Data["RankRecord"].Count];
        for (int i = 0; i < res.Data["RankRecord"].Count; i++)
        {
            m_objRecords[i] = Instantiate(m_objRecordPrefab).GetComponent<BattleRecordTarget>();
            m_objRecords[i].gameObject.transform.parent = m_objGrids.transform;
            m_objRecords[i].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_objRecords[i].gameObject.transform.localScale = Vector3.one;
            // Names are zero-padded, e.g. index 7 becomes "007" and 12 becomes "012", so
            // alphabetical order of the rows matches the JSON order.
            m_objRecords[i].gameObject.name = i.ToString("000");
            m_objRecords[i].Init(res.Data["RankRecord"][i], this);
        }
        m_objGrids.Reposition();
        RefreshList();
    }

    public void SelectRecord(BattleRecordTarget obj)
    {
        // Reselecting the current row does nothing; otherwise the previous row's highlight is
        // cleared first. Passing null cancels the current row and leaves nothing selected.
        if (obj == m_objSelectRecord)
            return;
        if (m_objSelectRecord != null)
        {
            m_objSelectRecord.Cancel();
        }
        m_objSelectRecord = obj;
    }

    void RefreshList()
    {
        m_objDraagablePanel.ResetPosition();
        m_objDraagablePanel.ResetPosition();
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
