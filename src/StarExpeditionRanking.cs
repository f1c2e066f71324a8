/*
 * A ranking window with two tabs: type 0 uses a point-rank request and type 1 a layer-rank
 * request. Both go to the same endpoint, asking for 150 entries from a start rank. The response
 * handler destroys the old rows, keeps the whole JSON array, builds a pool of ten rows for indexes
 * 0 to 9, and selects the first. Update then recycles the pool as the panel scrolls: rows that
 * leave one edge move to the other end with a new index, position and entry, so ten objects can
 * show the full list. The selection is tracked by uid so that recycled rows get their highlight
 * back. Rows call SelectRecord when they are clicked.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class StarExpeditionRanking : UIWindow
{
    /// <summary>
    /// Pairs a pooled row with the list index it currently shows. Update keeps m_objRecords ordered
    /// by index, with the smallest first.
    /// </summary>
    private class Item
    {
        public int m_n32Index;

        public GameObject m_pobjGameObject;
    }

    public UIGrid m_objGrids;

    public GameObject m_objRankBattleTargetRecord;

    public GameObject _left_liang;

    public GameObject _left_an;

    public GameObject _right_liang;

    public GameObject _right_an;

    /// <summary>
    /// 0 for the point ranking and 1 for the layer ranking. It is appended to "UserInfo" to form
    /// each row's source string.
    /// </summary>
    private int rankType;

    private List<Item> m_objRecords = new List<Item>();

    private RankBattleTarget m_objSelectRecord;

    private UIDraggablePanel m_objDraggablePanel;

    private UIPanel m_objPanel;

    private JsonData m_JsData;

    /// <summary>
    /// Panel y at the moment the rows were built. Scroll distance in Update is measured from this
    /// value.
    /// </summary>
    private float m_fOrignalY;

    /// <summary>
    /// Panel y from the previous frame, used to tell the scroll direction.
    /// </summary>
    private float m_fLastY;

    /// <summary>
    /// Uid of the selected row. Each reload resets it to null until the first row selects itself.
    /// </summary>
    private string m_strSelectUdid;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The draggable panel is expected to be the grid's parent.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        op.startLoading = true;
        LoadBPRanking(0);
        rankType = 0;
        _left_liang.SetActive(value: true);
        _left_an.SetActive(value: false);
        _right_liang.SetActive(value: false);
        _right_an.SetActive(value: true);
    }

    private void LoadBPRanking(int startRank)
    {
        WWWForm form = new WWWForm();
        form.AddField("PointStartRank", startRank);
        form.AddField("Amount", 150);
        // Both loaders call the same URL. They differ only in the start-rank field name and in
        // which callback reads the response.
        GameServer.Instance.Request("pve.php?do=GetPointRank", form, OnGetUserBPRanks);
    }

    private void LoadCSRanking(int startRank)
    {
        WWWForm form = new WWWForm();
        form.AddField("LayerStartRank", startRank);
        form.AddField("Amount", 150);
        GameServer.Instance.Request("pve.php?do=GetPointRank", form, OnGetUserCSRanks);
    }

    private void OnGetUserCSRanks(GameServer.Response res)
    {
        // OnLoadOK runs before the error check, so the loading state is closed on both paths. On a
        // failure the window goes back.
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            UISystem.Instance.Backward(base.gameObject);
            return;
        }
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Object.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
        }
        m_strSelectUdid = null;
        // The whole array is kept because Update reads entries beyond the first ten from it.
        m_JsData = res.Body["UserLayerRank"];
        // Ten rows are always created. Rows past the end of the data are hidden but stay in the
        // pool, so Update can reuse them.
        for (int j = 0; j < 10; j++)
        {
            GameObject row = Object.Instantiate(m_objRankBattleTargetRecord);
            row.transform.parent = m_objGrids.transform;
            row.transform.localPosition = new Vector3(0f, 0f, 0f);
            row.transform.localScale = Vector3.one;
            // Zero-padded names, "000" to "009", so the names sort in index order.
            row.name = j.ToString("000");
            if (j < res.Body["UserLayerRank"].Count)
            {
                row.GetComponent<StarExpeditionRankBattleTarget>().Init(res.Body["UserLayerRank"][j], base.gameObject, "UserInfo" + rankType);
                if (j == 0)
                {
                    // The first row selects itself. It turns on its highlight and calls
                    // SelectRecord, because its source contains "UserInfo".
                    row.GetComponent<StarExpeditionRankBattleTarget>().OnClickRecord();
                }
            }
            else
            {
                row.SetActive(value: false);
            }
            Item item = new Item();
            item.m_n32Index = j;
            item.m_pobjGameObject = row;
            m_objRecords.Add(item);
        }
        m_objGrids.Reposition();
        // Resets the scroll to the top by zeroing the panel position and the clip offset while
        // keeping the clip size. The baseline y is then recorded from that state.
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = new Vector4(0f, 0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(base.gameObject);
        m_objGrids.GetComponent<UIGrid>().repositionNow = true;
    }

    private void OnGetUserBPRanks(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            UISystem.Instance.Backward(base.gameObject);
            return;
        }
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Object.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
        }
        m_strSelectUdid = null;
        m_JsData = res.Body["UserPointRank"];
        for (int j = 0; j < 10; j++)
        {
            GameObject row = Object.Instantiate(m_objRankBattleTargetRecord);
            row.transform.parent = m_objGrids.transform;
            row.transform.localPosition = new Vector3(0f, 0f, 0f);
            row.transform.localScale = Vector3.one;
            row.name = j.ToString("000");
            if (j < res.Body["UserPointRank"].Count)
            {
                row.GetComponent<StarExpeditionRankBattleTarget>().Init(res.Body["UserPointRank"][j], base.gameObject, "UserInfo" + rankType);
                if (j == 0)
                {
                    row.GetComponent<StarExpeditionRankBattleTarget>().OnClickRecord();
                }
            }
            else
            {
                row.SetActive(value: false);
            }
            Item item = new Item();
            item.m_n32Index = j;
            item.m_pobjGameObject = row;
            m_objRecords.Add(item);
        }
        m_objGrids.Reposition();
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = new Vector4(0f, 0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(base.gameObject);
        m_objGrids.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Linear search of the pool by uid. It returns null for an empty uid, or when no pooled row
    /// currently shows that uid because its row was recycled.
    /// </summary>
    private GameObject findSelectGameObject(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return null;
        }
        for (int i = 0; i < m_objRecords.Count; i++)
        {
            if (m_objRecords[i] != null && uid == m_objRecords[i].m_pobjGameObject.GetComponent<StarExpeditionRankBattleTarget>().GetUid())
            {
                return m_objRecords[i].m_pobjGameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The same uid again does nothing. Otherwise the previous row's highlight is cancelled if that
    /// row is still in the pool, and the new uid is recorded. The new row already turned on its own
    /// highlight in OnClickRecord.
    /// </summary>
    public void SelectRecord(StarExpeditionRankBattleTarget obj)
    {
        if (!(obj == null))
        {
            StarExpeditionRankBattleTarget target = obj.GetComponent<StarExpeditionRankBattleTarget>();
            if (!(target.GetUid() == m_strSelectUdid))
            {
                if (m_strSelectUdid != target.GetUid() && m_strSelectUdid != null)
                {
                    GameObject previousRow = findSelectGameObject(m_strSelectUdid);
                    if ((bool)previousRow)
                    {
                        previousRow.GetComponent<StarExpeditionRankBattleTarget>().Cancel();
                    }
                }
                m_strSelectUdid = target.GetUid();
            }
        }
    }

    /// <summary>
    /// Example with cellHeight 100 and pool 0–9: after scrolling up 450, limitIndex is 4 - 2 = 2,
    /// so rows 0 and 1 move to indexes 10 and 11. Scrolling back to 150 gives 1 - 2 + 10 = 9, so
    /// rows 11 and 10 move back to indexes 1 and 0.
    /// </summary>
    private void Update()
    {
        // Also guards the first frames: the pool is empty before the first response arrives, and
        // indexing it would throw.
        if (m_objRecords.Count < 2)
        {
            return;
        }
        int limitIndex;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            limitIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            // Keeps two rows above the visible top as a margin before recycling.
            limitIndex -= 2;
            while (m_objRecords[0].m_n32Index < limitIndex)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
                // An index past the end of the data, such as 150 in a 150-entry list, or a
                // negative index hides the row and skips filling it.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(value: false);
                    continue;
                }
                item.m_pobjGameObject.SetActive(value: true);
                item.m_pobjGameObject.GetComponent<StarExpeditionRankBattleTarget>().Init(m_JsData[item.m_n32Index], base.gameObject, "UserInfo" + rankType);
                StarExpeditionRankBattleTarget target = item.m_pobjGameObject.GetComponent<StarExpeditionRankBattleTarget>();
                // A recycled row gets its highlight from the stored uid, not from its previous
                // state.
                if (target.GetUid() != m_strSelectUdid)
                {
                    target.Cancel();
                }
                else
                {
                    target.Active();
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            limitIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            limitIndex -= 2;
            // Adding the pool size of 10 turns the top bound into the bottom bound.
            limitIndex += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > limitIndex)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(value: false);
                    continue;
                }
                item.m_pobjGameObject.SetActive(value: true);
                item.m_pobjGameObject.GetComponent<StarExpeditionRankBattleTarget>().Init(m_JsData[item.m_n32Index], base.gameObject, "UserInfo" + rankType);
                StarExpeditionRankBattleTarget target = item.m_pobjGameObject.GetComponent<StarExpeditionRankBattleTarget>();
                if (target.GetUid() != m_strSelectUdid)
                {
                    target.Cancel();
                }
                else
                {
                    target.Active();
                }
            }
        }
        // Also runs when y has not changed, so the baseline always follows the panel.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// Switches to the point tab, swaps the highlight graphics, and reloads from start rank 0.
    /// </summary>
    private void button_left_an()
    {
        _left_liang.SetActive(value: true);
        _left_an.SetActive(value: false);
        _right_liang.SetActive(value: false);
        _right_an.SetActive(value: true);
        LoadBPRanking(0);
        rankType = 0;
    }

    /// <summary>
    /// Switches to the layer tab, swaps the highlight graphics, and reloads from start rank 0.
    /// </summary>
    private void button_right_an()
    {
        _left_liang.SetActive(value: false);
        _left_an.SetActive(value: true);
        _right_liang.SetActive(value: true);
        _right_an.SetActive(value: false);
        LoadCSRanking(0);
        rankType = 1;
    }

    private void OnClickBack()
    {
        UISystem.Instance.Backward(base.gameObject);
    }

    /// <summary>
    /// Requests the current tab's list with start rank 1 instead of 0.
    /// </summary>
    private void OnClickMyRank()
    {
        switch (rankType)
        {
            case 0:
                LoadBPRanking(1);
                break;
            case 1:
                LoadCSRanking(1);
                break;
        }
    }

    private void OnClickTop()
    {
        switch (rankType)
        {
            case 0:
                LoadBPRanking(0);
                break;
            case 1:
                LoadCSRanking(0);
                break;
        }
        // Starts the loading indicator. The response handler closes it with OnLoadOK.
        UISystem.Instance.StartLoading(base.gameObject);
    }

    private void OnClickRankAwards()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleStarExpeditionAwards");
    }
}
