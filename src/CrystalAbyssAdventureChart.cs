/*
 * Shows the crystal abyss leaderboard: the end time of the current period, the time the board was
 * taken, the player's own rank and a scrolling list of ranked entries for one server group. OnLoad
 * fills the end time and asks for group 0, and every later choice in the server dropdown calls
 * GetRank again with that item's group id. GetRank shows a loading indicator while it waits,
 * closes the window on failure, and on success fills the dropdown, the player's row, the board
 * time and the list, in that order. LastSelect is the highlighted dropdown item, shared by
 * CreatSeverList and OnSeverSelectItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 水晶深渊冒险榜
/// </summary>
public class CrystalAbyssAdventureChart : UIWindow
{
    public UILabel m_time;
    /// <summary> 结束时间 </summary>
    public UILabel m_endtime;
    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;
    /// <summary> 我的排名 </summary>
    public RankItem m_MyRank;
    /// <summary>
    /// 当前选择
    /// </summary>
    public UILabel m_showSelectLabel;
    public GameObject m_SelectGroup;
    public GameObject m_SelectPrefab;
    public UIDraggablePanel m_SelectDrgpanel;
    public UIGrid m_SelectGrid;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The end time comes from the cached abyss data, not from a request, so it is on screen
        // before the rank reply arrives.
        var local = TimeProc.ToRealmTimeZone(UserAbyssData.abyssData.challenge_end_time);
        var strTime = local.ToString("yyyy/MM/dd HH:mm");
        SetEndTime(strTime);
        // The first request uses group 0. The reply's my.group_id then chooses which dropdown item
        // is highlighted by default.
        GetRank(0);
    }


    #region 字典排序
    private void DictonarySort(Dictionary<string, AbyssServiceController.RankGroup> dic,ref Dictionary<string, AbyssServiceController.RankGroup> refDic)
    {
        // Keys are compared as integers, so "10" sorts after "2". A key that is not an integer
        // makes int.Parse throw. Reassigning dic only changes the local parameter.
        dic = dic.OrderBy(temp => int.Parse(temp.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);

        foreach (var temp in dic)
        {
            // Add throws on a key that is already present, so refDic must start empty.
            // CreatSeverList passes a new dictionary.
            refDic.Add(temp.Key, temp.Value);
        }
    }
    #endregion


    /// 获取排名数据
    private async void GetRank(int groupid)
    {
        // The indicator is cleared as soon as the await returns, whatever the outcome.
        UISystem.Instance.StartLoading(gameObject);
        RestServiceClient.Response resp = await AbyssServiceController.GetRank(groupid);
        UISystem.Instance.OnLoadOK(gameObject);
        if (!resp.success)
        {
            //返回异常
            OnClickClose();
            return;
        }
        var rsp = resp.body.ParseData<AbyssServiceController.GetRankResp>();

        CreatSeverList(rsp.groups, rsp.my.group_id);

        //赋值当前玩家数据
        m_MyRank.ShowRankItem(rsp.my,true);
        var local = TimeProc.ToRealmTimeZone(rsp.rank_time);
        var strTime = local.ToString("yyyy/MM/dd HH:mm");
        SetBillboardTime(strTime);
        RestList(rsp.rank);
    }

    /// <summary>
    /// 服务器选择列表
    /// </summary>
    public void CreatSeverList(Dictionary<string, AbyssServiceController.RankGroup> data,int group_id)
    {

        Dictionary<string, AbyssServiceController.RankGroup> SortDic = new Dictionary<string, AbyssServiceController.RankGroup>();
        this.DictonarySort(data, ref SortDic);
        // Items are built only once, from the first successful reply. Later requests for other
        // groups only reposition the existing items, so the default highlight below runs only for
        // the first reply.
        if (m_SelectGrid.transform.childCount <= 0)
        {
            foreach (var item in SortDic)
            {
                GameObject go = GameObject.Instantiate(m_SelectPrefab);
                go.transform.parent = m_SelectGrid.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.name = item.Value.name;
                SeverSelectItem scripts = go.GetComponent<SeverSelectItem>();
                scripts.Init(item.Value);
                //设置默认选择
                if (item.Value.id == group_id)
                {
                    if (LastSelect != null)
                        LastSelect.UnActive();
                    LastSelect = scripts;
                    scripts.Active();
                    m_showSelectLabel.text = scripts.m_severArea.text;
                }
            }
        }
        m_SelectGrid.Reposition();
    }

    /// <summary>
    /// 用表格实现列表排序显示
    /// </summary>
    /// <param name="data"></param>
    private void RestList(List<AbyssServiceController.RankData> data)
    {
        if (data == null || data.Count == 0)
        {
            // An empty or null list hides every row but keeps it, so a later reply can reuse it.
            for (int i = 0; i < m_gridList.transform.childCount; i++)
            {
                //隐藏
                m_gridList.transform.GetChild(i).gameObject.SetActive(false);
            }
            return;
        }
        var gridTransform = m_gridList.transform;
        // Rows are reused by index. With 3 existing rows and 5 entries, rows 0-2 are refilled and
        // 2 new ones are created. With 2 entries, rows 0-1 are refilled and rows 2-4 are hidden
        // below.
        for (int i = 0; i < data.Count; i++)
        {
            GameObject go = null;
            if (i < gridTransform.childCount)
            {
                go = gridTransform.GetChild(i).gameObject;
            }
            else
            {
                go = GameObject.Instantiate(m_prefabList);
            }
            go.gameObject.SetActive(true);
            // Setting Transform.parent keeps the world position, so the local scale and position
            // are reset after parenting.
            go.transform.parent = m_gridList.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, 0);
            RankItem scripts = go.GetComponent<RankItem>();
            scripts.ShowRankItem(data[i],false);
        }
        if (data.Count < gridTransform.childCount)
        {
            for (int i = data.Count; i < gridTransform.childCount; i++)
            {
                //隐藏
                gridTransform.GetChild(i).gameObject.SetActive(false);
            }
        }
        m_gridList.Reposition();
        // After a refill the scroll panel goes back to its start position.
        m_drgpanelItems.ResetPosition();
        //设置item位置
        m_drgpanelItems.transform.localPosition = Vector3.zero;
    }

    private void SetEndTime(string time)
    {
        m_endtime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_currentPeriodEndTime"), new string[] { time});
    }

    private void SetBillboardTime(string time)
    {
        m_time.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_BillboardTime"), new string[] { time });
    }

    /// <summary>
    /// 打开服务器选择列表
    /// </summary>
    public void OnClickArrow()
    {
        m_SelectGroup.SetActive(!m_SelectGroup.activeSelf);
    }

    /// <summary>
    /// The highlighted server item. It is null until the first default highlight or click.
    /// </summary>
    SeverSelectItem LastSelect;

    /// <summary>
    /// 选定服务器变更
    /// </summary>
    /// <param name="scripts"></param>
    public void OnSeverSelectItem(SeverSelectItem scripts)
    {
        if (LastSelect != null)
        {
            LastSelect.UnActive();
        }
        // The highlight and label change before the request is sent, so they show the new choice
        // even while it loads.
        LastSelect = scripts;
        m_showSelectLabel.text = scripts.m_severArea.text;

        GetRank(scripts.m_group_id);
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
