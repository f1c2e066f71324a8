/*
 * Ranking window that requests up to 150 ranking entries and shows them through 10 recycled row
 * objects. Update watches the scroll panel's y position: rows that scroll past one edge are moved
 * to the other end, given the next index and either re-initialised from the stored entries or
 * hidden when the index is out of range. Selection is tracked by uid, so SelectRecord can find and
 * un-highlight the previous row even after rows have been recycled. The My Rank and Top buttons
 * request a new list, and OnAckGetRank rebuilds everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChopShopRankInterface : UIWindow
{

    public UIGrid m_objGrids;
    public GameObject m_objRankItem;
    private ChopShopRankItem m_objSelectRecord = null;

    #region 拖拽列表项
    private UIDraggablePanel m_objDraggablePanel = null;
    UIPanel m_objPanel;

    /// <summary>
    /// Pairs a row object with the entry index it currently shows; m_objRecords is kept in
    /// ascending index order, which Update relies on.
    /// </summary>
    private class Item
    {
        public int m_n32Index;                              // 索引值
        public GameObject m_pobjGameObject;                 // 对应的物件
    }
    private List<Item> m_objRecords = new List<Item>();
    private LitJson.JsonData m_JsData = null;
    /// <summary>
    /// Panel y at the last rebuild; scroll offsets in Update are measured from it.
    /// </summary>
    private float m_fOrignalY;
    private float m_fLastY;

    /// <summary>
    /// Uid of the selected row, reset on each rebuild.
    /// </summary>
    private string m_strSelectUdid = null;
    #endregion

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        op.startLoading = true;
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");
        GameServer.Instance.Request("devoteMazeActivity.php?do=GetRankList", form, OnAckGetRank);
    }

    private void OnAckGetRank(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        #region 拖拽列表项
        // Clears the rows from any previous list before the new one is built.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }
        
        m_strSelectUdid = null;
        m_JsData = res.Data["rankList"];
        
        // Always 10 rows however many entries arrive; rows past the entry count are created hidden
        // so they can be recycled later.
        for (int i = 0; i < 10; i++)
        {
            GameObject objItem = GameObject.Instantiate(m_objRankItem);
            objItem.transform.parent = m_objGrids.transform;
            objItem.transform.localPosition = new Vector3(0, 0, 0);
            objItem.transform.localScale = Vector3.one;
            objItem.name = i.ToString("000");
            if (i < res.Data["rankList"].Count)
            {
                objItem.GetComponent<ChopShopRankItem>().Init(res.Data["rankList"][i], this.gameObject);
                if (i == 0)
                {
                    objItem.GetComponent<ChopShopRankItem>().OnClickRecord();
                }
            }
            else
            {
                objItem.SetActive(false);
            }
            Item objSky = new Item();
            objSky.m_n32Index = i;
            objSky.m_pobjGameObject = objItem;
            m_objRecords.Add(objSky);
        }
        m_objGrids.Reposition();

        // Scroll position and clip offset are reset so the rebuilt list starts at the top; the
        // baseline y is then recorded from there.
        m_objDraggablePanel.transform.localPosition = Vector3.zero;

        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);

        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        #endregion

        UISystem.Instance.OnLoadOK(gameObject);
    }


    #region 拖拽列表项
    /// <summary>
    /// Linear search over the current rows; returns null for an empty uid or when no row shows that
    /// uid any more because it was recycled.
    /// </summary>
    private GameObject findSelectGameObject(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return null;
        }

        for (int i = 0; i < m_objRecords.Count; ++i)
        {
            if (m_objRecords[i] != null)
            {
                string strUid = m_objRecords[i].m_pobjGameObject.GetComponent<ChopShopRankItem>().GetUid();
                if (uid == strUid)
                {
                    return m_objRecords[i].m_pobjGameObject;
                }
            }
        }
        return null;
    }

    public void SelectRecord(ChopShopRankItem obj)
    {
        if (obj == null)
        {
            return;
        }

        ChopShopRankItem Record = obj.GetComponent<ChopShopRankItem>();
        string strUid = Record.GetUid();

        // Selecting the already selected uid does nothing.
        if (strUid == m_strSelectUdid)
        {
            return;
        }

        // Only a previous selection that still has a row gets its highlight cancelled.
        if (m_strSelectUdid != strUid && m_strSelectUdid != null)
        {
            GameObject selectObj = findSelectGameObject(m_strSelectUdid);
            if (selectObj)
            {
                selectObj.GetComponent<ChopShopRankItem>().Cancel();
            }
        }

        m_strSelectUdid = strUid;
    }

    void Update()
    {
        // Recycling needs at least two rows.
        if (m_objRecords.Count < 2) return;
        int n32Temp;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            // For example, with cellHeight 100 and the panel 450 above the baseline, the value is
            // 4, and minus 2 it is 2, so rows showing indexes 0 and 1 move to the end as 10 and
            // 11.
            n32Temp = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            //提前显示一项
            n32Temp -= 2;
            while (m_objRecords[0].m_n32Index < n32Temp)
            {
                Item objItem = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                objItem.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(objItem);
                // A row's y is -index * cellHeight, so moved rows sit in their new slot.
                objItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -objItem.m_n32Index * m_objGrids.cellHeight, 0);
                // Indexes outside the entry list hide the row instead of reading past the JSON
                // array.
                if (objItem.m_n32Index >= m_JsData.Count || objItem.m_n32Index < 0)
                {
                    objItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    objItem.m_pobjGameObject.SetActive(true);
                    objItem.m_pobjGameObject.GetComponent<ChopShopRankItem>().Init(m_JsData[objItem.m_n32Index], this.gameObject);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            n32Temp = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            //提前显示一项
            n32Temp -= 2; //item挪到上方后会有两个格子无效#
            // For example, with rows 2 to 11 and the panel 150 above the baseline: 1 - 2 + 10 = 9,
            // so rows 11 and 10 move to the front as 1 and 0.
            n32Temp += 10; //一共10项
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32Temp)
            {
                Item objItem = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                objItem.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, objItem);
                objItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -objItem.m_n32Index * m_objGrids.cellHeight, 0);
                if (objItem.m_n32Index >= m_JsData.Count || objItem.m_n32Index < 0)
                {
                    objItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    objItem.m_pobjGameObject.SetActive(true);
                    objItem.m_pobjGameObject.GetComponent<ChopShopRankItem>().Init(m_JsData[objItem.m_n32Index], this.gameObject);
                }
            }
        }
        // Updates the baseline each frame, so the next comparison sees only new movement.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }
    #endregion

    private void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Sends no StartRank; the reply goes through OnAckGetRank like the top list.
    /// </summary>
    private void OnClickMyRank()
    {
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        GameServer.Instance.Request("devoteMazeActivity.php?do=GetMyRankList", form, OnAckGetRank);
        UISystem.Instance.StartLoading(this.gameObject);
    }

    private void OnClickTop()
    {
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");
        GameServer.Instance.Request("devoteMazeActivity.php?do=GetRankList", form, OnAckGetRank);
        UISystem.Instance.StartLoading(this.gameObject);
    }

    private void OnClickAward()
    {
        UISystem.Instance.CreateWindow("GUI/ChopShop/ChopShopAward");
    }
}
