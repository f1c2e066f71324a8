/*
 * Shows the reward table for either personal or legion journey ranks, chosen by the type flag
 * given to Init. Init sends one server request, and OnAckGetList fills a fixed pool of ten row
 * objects from the returned list and records the panel's vertical position as a baseline. Update
 * then recycles those ten rows as the panel is dragged. It moves the row that scrolls out on one
 * side to the other side and refills it from the stored JSON array, so the list can be longer than
 * the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
public class JourneyRankAwardInterface : UIWindow
{
    public  UIGrid m_objGrids;
    public UILabel m_labelPoints;
    public GameObject m_objJourneyRankAwardItem;
    UIDraggablePanel m_objDraggablePanel;
    UIPanel m_objPanel;
    JsonData m_JsData = null;

    //手动滑动的时候 复用列表
    //暂存Y 用以计算偏移量
    float m_fOrignalY;
    float m_fLastY;
    int m_type;

    private class Item
    {
        /// <summary>
        /// Logical row index in the full list, which sets both the row's y position (index times
        /// cell height, downward) and which array entry it shows.
        /// </summary>
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }

    List<Item> m_objRecords = new List<Item>();
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        op.startLoading = true;
    }


    /// <summary>
    /// Type 0 requests the personal rank rewards; any other value requests the legion rewards, and
    /// OnAckGetList later reads the matching key.
    /// </summary>
    public void Init(int t)
    {
        m_type = t;
        if (t==0)
        GameServer.Instance.Request("Journey.php?do=GetRankRewardList", null, OnAckGetList);
        else
        GameServer.Instance.Request("Journey.php?do=GetLegionRankRewardList", null, OnAckGetList);

    }

    void OnAckGetList(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            // The loading state is cleared before going back, so a failed request closes the
            // window rather than leaving it waiting.
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        //清理
        if (m_objRecords.Count!=0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            // Destroy only takes effect at the end of the frame, so detaching keeps the old rows
            // out of the grid before Reposition runs below.
            m_objGrids.gameObject.transform.DetachChildren();
        }
        m_labelPoints.text = res.Data["point"].ToString();
        //初始化
        string StrKey;  
        if (m_type == 0)
        {
            m_JsData = res.Data["rankRewardList"];
            StrKey = "rankRewardList";
        }
        else
        {
            m_JsData = res.Data["legionRewardList"];
            StrKey = "legionRewardList";
        }
        // Always ten rows regardless of list length; with three rewards, rows 003 to 009 are
        // created hidden but remain in the pool for recycling.
        for (int i = 0; i < 10; i++)
        {
            //生成对象
            GameObject objRecord = Instantiate(m_objJourneyRankAwardItem);
            objRecord.transform.parent = m_objGrids.transform;
            objRecord.transform.localPosition = new Vector3(0, 0, 0);
            objRecord.transform.localScale = Vector3.one;
            objRecord.name = i.ToString("000");
            if (i < res.Data[StrKey].Count)
            {
                objRecord.GetComponent<JourneyRankAwardItem>().Init(res.Data[StrKey][i]);
            }
            else
            {
                objRecord.SetActive(false);
            }
            Item objItem = new Item();
            objItem.m_n32Index = i;
            objItem.m_pobjGameObject = objRecord;
            m_objRecords.Add(objItem);
        }
        m_objGrids.Reposition();
        //设置clip range;
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        // Baseline for Update's offsets: scroll distance is measured from this position, so index
        // 0 sits at offset 0.
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        //动态设置grid的位置
        if (m_objRecords.Count < 2)
        {
            return;
        }
        // The recycling loops remove a row and then read the first or last remaining one, so the
        // guard above needs at least two rows.
        int nIndex;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            //向上 向后滚动
            nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            // Keeps two rows above the visible top: with cell height 100 and an offset of 450,
            // nIndex is 4 - 2 = 2, so rows 0 and 1 move to the end as indices 10 and 11 and the
            // pool covers 2 to 11.
            nIndex = nIndex - 2;
            while (m_objRecords[0].m_n32Index < nIndex)
            {
                Item objItem = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                objItem.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(objItem);
                objItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -objItem.m_n32Index * m_objGrids.cellHeight, 0);
                if (objItem.m_n32Index >= m_JsData.Count || objItem.m_n32Index < 0)
                {
                    objItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    objItem.m_pobjGameObject.SetActive(true);
                    //刷数据
                    objItem.m_pobjGameObject.GetComponent<JourneyRankAwardItem>().Init(m_JsData[objItem.m_n32Index]);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            //向下  向前滚动
            nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            nIndex = nIndex - 2;
            // Adding the pool size gives the highest index to keep: scrolling back to an offset of
            // 150 gives 1 - 2 + 10 = 9, so rows 11 and 10 move to the front as indices 1 and 0.
            nIndex = nIndex + 10; //最后一个偏移
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > nIndex)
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
                    //填数据
                    objItem.m_pobjGameObject.GetComponent<JourneyRankAwardItem>().Init(m_JsData[objItem.m_n32Index]);
                }
            }
        }
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
