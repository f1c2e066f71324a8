/*
 * Shows friend contribution records in a scroll view that reuses a fixed pool of ten rows, and
 * collects points from every friend in one action. The list reply is kept in m_JsData. Update
 * watches the clipped panel's vertical position, moves pooled rows from one end of m_objRecords to
 * the other and rebinds them to the matching record. OnClickGetAll sends one claim request per
 * friend, one at a time through BatchAquire, and adds up the returned points and targets. It then
 * shows them as bonuses and calls Refresh, which reloads the list and rebuilds the pool.
 */
using UnityEngine;
using UI;
using static UISystem;

public class FriendContribution : UIWindow
{
    public GameObject m_objFriendPanel;
    public UIGrid m_objGrids;
    public GameObject m_objLabelFriendCnt;
    public UIButton m_pobjButtonGetAll;
    private UIGrid m_ObjUIGrid;
    /// <summary>
    /// Panel y recorded after the rows are built; Update measures row offsets from it.
    /// </summary>
    float m_fOrignalY = 0;
    /// <summary>
    /// Panel y seen on the previous frame, used to tell the scroll direction.
    /// </summary>
    float m_fLastY = 0;
    /// <summary>
    /// Running total of points returned during one collect-all run.
    /// </summary>
    int nCachedPoint = 0;
    /// <summary>
    /// Achieved targets from the same run, each followed by '_'.
    /// </summary>
    string nCachedClasses = "";

    /// <summary>
    /// m_n32Index is the data row a pooled object currently shows; it may be negative or past the
    /// end of the data, and then the object is hidden.
    /// </summary>
    class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }

    LitJson.JsonData m_JsData;
    UIPanel m_objPanel;
    UIDraggablePanel m_objDraggablePanel;
    /// <summary>
    /// Pooled rows kept in ascending, consecutive m_n32Index order; Update relies on this when it
    /// reads the first and last entries.
    /// </summary>
    System.Collections.Generic.List<Item> m_objRecords = new System.Collections.Generic.List<Item>();

    protected override void OnLoad(Navigation op)
    {
        op.startLoading = true;
        m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();
        GameServer.Instance.Request("Journey.php?do=GetFriendContributeList", null, OnAckGetFriendsContribute);
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
    }

    void OnAckGetFriendsContribute(GameServer.Response res)
    {
        // The loader is cleared before the result is checked, so both failure branches leave the
        // window with the loader already closed.
        UISystem.Instance.OnLoadOK(gameObject);
        
        if (res.NetError)
        {
            UISystem.Instance.Backward(gameObject,null);
            return;
        }
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        // On a Refresh the previous pool is destroyed. Unity destroys objects only at the end of
        // the frame, so detaching takes the old rows out of the grid at once and Reposition lays
        // out only the new ones.
        if (m_objRecords.Count!=0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
                GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
            m_objRecords.Clear();
            this.m_objGrids.gameObject.transform.DetachChildren();
        }

        m_objLabelFriendCnt.GetComponent<UILabel>().text = res.Data["friendNum"].ToString();
        int listCnt = res.Data["friendPointsList"].Count;//先赋值一下,对比要插入长度
        m_JsData = res.Data["friendPointsList"];

        // Ten rows are created whatever the list length, and rows past the data start hidden, so
        // the pool is full for scrolling. Each name is the zero-padded index.
        for (int i = 0; i < 10; i++)
        {
            GameObject obj = GameObject.Instantiate(m_objFriendPanel);
            obj.transform.parent = m_objGrids.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0f, 0, -1);
            obj.name = i.ToString("00000");
            if (i < listCnt)//列表长度等于预设长度
            {
                obj.GetComponent<FriendItem>().Init(res.Data["friendPointsList"][i],gameObject);
            }
            else
            {
                obj.SetActive(false);
            }
            Item j = new Item();
            j.m_n32Index = i;
            j.m_pobjGameObject = obj;
            m_objRecords.Add(j);
        }

        m_ObjUIGrid.Reposition();
        // The scroll view is reset to the top and the clip offset zeroed; its y then becomes the
        // origin used by Update.
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void Update()
    {
        // Needs at least two pooled rows, because each move removes one row and then reads the row
        // at the other end.
        if (m_objRecords.Count < 2)
            return;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            // Rows scrolled past, less a margin of two. With cellHeight 100 and the panel 550
            // above the origin, 5 - 2 = 3, so rows 0, 1 and 2 move to the end as 10, 11 and 12.
            int StartIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            StartIndex -=2;
            while (m_objRecords[0].m_n32Index < StartIndex)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);
                // Rows sit at -index * cellHeight, so the moved object lands just below the
                // current last one.
                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);

                // Indexes outside the data, past its end or below zero, are hidden instead of
                // bound.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index<0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else 
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<FriendItem>().Init(m_JsData[item.m_n32Index], gameObject);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            int StartIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            // The highest allowed index is the same start less two plus ten, the pool size. A
            // panel 150 above the origin gives 1 - 2 + 10 = 9, so with rows 3 to 12, rows 12, 11
            // and 10 move to the front as 2, 1 and 0.
            StartIndex -=2;
            StartIndex += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > StartIndex)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);

                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index<0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else 
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<FriendItem>().Init(m_JsData[item.m_n32Index], gameObject);
                }
            }
        }
        // Saved on every frame, including frames where neither branch ran.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    public void Refresh()
    {
        UISystem.Instance.StartLoading(gameObject);
        // Same request as OnLoad; its handler destroys the current pool before rebuilding.
        GameServer.Instance.Request("Journey.php?do=GetFriendContributeList", null, OnAckGetFriendsContribute);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnClickGetAll() 
    {
        //点击后出黏贴式窗口
        nCachedPoint = 0;
        nCachedClasses = "";

        System.Collections.Generic.List<string> pendings = new System.Collections.Generic.List<string>();

        // Ids are taken from the whole list in m_JsData, not only from the rows on screen.
        for (int i = 0; i < m_JsData.Count; i++)
            pendings.Add(m_JsData[i]["friendId"].ToString());

        // With no friends, no loader is opened and nothing is sent.
        if (pendings.Count == 0)
            return;

        UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingProgressPrefab", (loading) =>
        {
            LoadingProgress loadingBox = loading.GetComponent<LoadingProgress>();
            loadingBox.Init("", pendings.Count);
            BatchAquire(pendings, loadingBox);
        });
    }

    void BatchAquire(System.Collections.Generic.List<string> pendings, LoadingProgress loadingBox)
    {
        // Each call sends one request for the first pending id and removes that id. The reply
        // callback calls this again, so requests run one after another in list order.
        if (pendings == null || pendings.Count == 0)
            return;

        WWWForm form = new WWWForm();
        form.AddField("friendUid", pendings[0]);
        pendings.RemoveAt(0);

        GameServer.Instance.Request("Journey.php?do=GetContributePoints", form, (ret) =>
        {
            // Progress is the total less the ids still pending: with 5 friends, 4 remain after the
            // first reply and the bar shows 1.
            loadingBox.Value = loadingBox.Total - pendings.Count;

            if (ret.Success)
            {
                nCachedPoint += int.Parse(ret.Data["point"].ToString());
                if (ret.Data.Contains("achievedPointsTarget"))
                {
                    for (int i = 0; i < ret.Data["achievedPointsTarget"].Count; i++)
                        nCachedClasses = nCachedClasses + ret.Data["achievedPointsTarget"][i].ToString()+"_";
                }
            }

            // A failed reply ends the run early: the remaining ids are not sent, and the points
            // gathered so far are still shown.
            if (ret.Success == false || pendings.Count == 0)
            {
                UISystem.Instance.OnLoadOK(gameObject);
                //已领取历练点显示为实际领取历练点值
                BonusShow.AddBonus("JourneyPoint_" + nCachedPoint.ToString());
                if (!string.IsNullOrEmpty(nCachedClasses))
                {
                    // Empty entries left by the trailing '_' are dropped, so "2_5_" gives "2" and
                    // "5".
                    string[] victims = nCachedClasses.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < victims.Length; i++)
                        BonusShow.AddBonus("JourneyPointLevel_" + victims[i]);
                }

                // Refresh is passed as the callback of BonusShow.Show; the int it receives is not
                // used.
                BonusShow.Show((int callback) =>
                    {
                        Refresh();//如果拉取成功则刷新
                    });
            }
            else
            {
                BatchAquire(pendings, loadingBox);
            }
        });
    }
}
