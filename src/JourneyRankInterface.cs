/*
 * Shows the journey ranking for players or legions. Two tab handlers switch between them: each
 * sets m_type, restyles the tab sprites and button sets, and requests up to 150 entries. Every
 * response goes through OnAckGetRank, which rebuilds a pool of ten rows from the returned list,
 * resets the scroll position and records a baseline. Update then recycles those rows while the
 * list is dragged, filling each from the stored array. Rows report selection back through
 * SelectRecord, which remembers the selected entry by uid so that the previous row can be
 * unhighlighted.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class JourneyRankInterface : UIWindow
{
    public  UIGrid m_objGrids;
    public GameObject m_objJourneyRankItem = null;

    /// <summary>
    /// Personal (P) and legion (L) variants of the my-rank and award buttons; the tab handlers
    /// activate one of each pair and hide the other.
    /// </summary>
    public GameObject m_texMyLegionBtnP = null;
    public GameObject m_texAwardBtnP = null;
    public GameObject m_texMyLegionBtnL = null;
    public GameObject m_texAwardBtnL = null;

    private JourneyRankItem m_objSelectRecord = null;

    private class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }

    List<Item> m_objRecords = new List<Item>();
    /// <summary>
    /// 0 for player ranks, 1 for legion ranks; starts at 0, matching the personal request sent in
    /// OnLoad, and is passed to every row so it knows which fields to read.
    /// </summary>
    private int m_type;
    public UISprite m_SprL;
    public UISprite m_SprR;

    UIDraggablePanel m_objDraggablePanel;
    UIPanel m_objPanel;
    JsonData m_JsData = null;

    //手动滑动的时候 复用列表
    //暂存Y 用以计算偏移量
    float m_fOrignalY;
    float m_fLastY;
    /// <summary>
    /// Uid of the selected entry, kept as a string rather than a row because rows are recycled and
    /// may show another entry later.
    /// </summary>
    string m_strSelectUdid=null;
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        op.startLoading = true;
        WWWForm form = new WWWForm();
        // Asks for 150 entries from rank 1; only ten row objects exist, and the rest are shown by
        // recycling.
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");
        GameServer.Instance.Request("Journey.php?do=GetRandList", form, OnAckGetRank);
        m_SprL.spriteName = "button_recthalf_blue_light";
        m_SprR.spriteName = "button_recthalf_blue_dark";
    }

    void OnAckGetRank(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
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
            m_objGrids.gameObject.transform.DetachChildren();
        }
        // A new list invalidates the old selection, so it is cleared before rows are filled.
        m_strSelectUdid = null;

        //初始化
        m_JsData = res.Data["rankList"];
        for (int i = 0; i < 10; i++)
        {
            //生成对象
            GameObject objRecord = Instantiate(m_objJourneyRankItem);
            objRecord.transform.parent = m_objGrids.transform;
            objRecord.transform.localPosition = new Vector3(0, 0, 0);
            objRecord.transform.localScale = Vector3.one;
            objRecord.name =  i.ToString("000");
            if (i < res.Data["rankList"].Count)
            {
                objRecord.GetComponent<JourneyRankItem>().Init(res.Data["rankList"][i],gameObject,m_type);
                if (i == 0)
                {
                    // The first entry of each new list gets the same click handling as a tap on
                    // its row.
                    objRecord.GetComponent<JourneyRankItem>().OnClickRecord();
                }
                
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
        //让拖拽区域归零
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        //设置clip range;
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(gameObject);
    }

    /// <summary>
    /// Searches only the ten pooled rows; an entry whose row has since been recycled to show
    /// another uid is not found, and null is returned.
    /// </summary>
    GameObject findSelectGameObject(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return null;
        }
        for(int i=0;i<m_objRecords.Count;i++)
        {
            if(m_objRecords[i]!=null&&uid == m_objRecords[i].m_pobjGameObject.GetComponent<JourneyRankItem>().GetUid())
            {
                return m_objRecords[i].m_pobjGameObject;
            }
        }
        return null;
    }

    public void SelectRecord(JourneyRankItem obj)
    {
        if (obj == null)
        {
            return;
        }
        JourneyRankItem jrItem = obj.GetComponent<JourneyRankItem>();
        // Selecting the already-selected entry changes nothing.
        if (jrItem.GetUid() == m_strSelectUdid)
        {
            return;
        }
        //取消上一个选中
        if (m_strSelectUdid != jrItem.GetUid()&&m_strSelectUdid!=null)
        {
            // The previous row is unhighlighted only if it is still in the pool with the same uid.
            GameObject previousRecord = findSelectGameObject(m_strSelectUdid);
            if(previousRecord)
            previousRecord.GetComponent<JourneyRankItem>().Cancel();
        }
        m_strSelectUdid = jrItem.GetUid();
    }

    // Update is called once per frame
    void Update()
    {
        //动态设置grid的位置
        if (m_objRecords.Count < 2)
        {
            return;
        }

        int nIndex;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            //向上 向后滚动
            nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            // Two rows are kept above the top of the view: with a cell height of 100 and an offset
            // of 450, nIndex becomes 2, and rows 0 and 1 move to the end as indices 10 and 11.
            nIndex = nIndex - 2;
            while (m_objRecords[0].m_n32Index < nIndex)
            {
                Item objItem = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                objItem.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(objItem);
                objItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -objItem.m_n32Index * m_objGrids.cellHeight, 0);
                // Indices outside the array, such as 150 or above for a list of 150 entries, hide
                // the row.
                if (objItem.m_n32Index >= m_JsData.Count || objItem.m_n32Index < 0)
                {
                    objItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    objItem.m_pobjGameObject.SetActive(true);
                    //刷数据
                    objItem.m_pobjGameObject.GetComponent<JourneyRankItem>().Init(m_JsData[objItem.m_n32Index], gameObject, m_type);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            //向下  向前滚动
            nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            nIndex = nIndex - 2;
            // Adding the pool size of ten gives the last index to keep; scrolling back to an
            // offset of 150 gives 9, so rows 11 and 10 move to the front as 1 and 0.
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
                    objItem.m_pobjGameObject.GetComponent<JourneyRankItem>().Init(m_JsData[objItem.m_n32Index], gameObject, m_type);
                }
            }
        }
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
    /// <summary>
    /// Requests the current tab's my-rank list, sending no StartRank, and the response replaces the
    /// rows through the same handler.
    /// </summary>
    void OnClickMyRank()
    {
        if(m_type ==0)
        {
            WWWForm form = new WWWForm();
            form.AddField("Amount", "150");
            GameServer.Instance.Request("Journey.php?do=GetMyRandList", form, OnAckGetRank);
            UISystem.Instance.StartLoading(gameObject);
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("Amount", "150");
            GameServer.Instance.Request("Journey.php?do=GetMyLegionRankList", form, OnAckGetRank);
            UISystem.Instance.StartLoading(gameObject);
        }
    }
    /// <summary>
    /// Reloads the current tab from rank 1 by rerunning its tab handler.
    /// </summary>
    void OnClickTop()
    {
        if (m_type == 0)
        {
            OnClickPersonal();
        }
        else
        {
            OnClickLegion();
        }
        
    }
    /// <summary>
    /// Personal and legion rewards use different window prefabs but the same
    /// JourneyRankAwardInterface component, which receives m_type to pick its request.
    /// </summary>
    void OnClickAwards()
    {
        if(m_type ==0)
        {
            UISystem.Instance.CreateWindow("GUI/Journey/JourneyRankAwardInterface", (layer) =>
            {
                layer.GetComponent<JourneyRankAwardInterface>().Init(m_type);
            });
        }
        else{
            UISystem.Instance.CreateWindow("GUI/Journey/JourneyLegionAwardInterface", (layer) =>
            {
                layer.GetComponent<JourneyRankAwardInterface>().Init(m_type);
            });
        }
    }
    void OnClickPersonal()
    {
        m_type = 0;
        // Loading starts before the request, so OnAckGetRank's OnLoadOK ends it on either result.
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");
        GameServer.Instance.Request("Journey.php?do=GetRandList", form, OnAckGetRank);
        m_texAwardBtnL.SetActive(false);
        m_texAwardBtnP.SetActive(true);
        m_texMyLegionBtnL.SetActive(false);
        m_texMyLegionBtnP.SetActive(true);
        m_SprL.spriteName = "button_recthalf_blue_light";
        m_SprR.spriteName = "button_recthalf_blue_dark";

    }
    void OnClickLegion()
    {
        m_type = 1;
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");
        GameServer.Instance.Request("Journey.php?do=GetLegionRankList", form, OnAckGetRank);
        m_texAwardBtnL.SetActive(true);
        m_texAwardBtnP.SetActive(false);
        m_texMyLegionBtnL.SetActive(true);
        m_texMyLegionBtnP.SetActive(false);
        // The sprites are swapped relative to the personal tab, so the light button always marks
        // the active tab.
        m_SprL.spriteName = "button_recthalf_blue_dark";
        m_SprR.spriteName = "button_recthalf_blue_light";
    }
    
}
