/*
 * Fetches the season camp-gain table from the server and turns it into one CampResonance row per
 * group in a grid. CampInit stores the player's camp counts first, and the response callback reads
 * them through GetCarNumber to decide which entry of each group those counts satisfy. The callback
 * rebuilds everything on each response: it destroys the old rows, refills dicgroup and activelist,
 * moves satisfied groups to the front of activelist, then instantiates rows in that order. init
 * requests the same data but keeps whatever camp_list already holds, which starts empty, so
 * GetCarNumber then returns -1 for every camp.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CooperationPower : UIMessageBox
{
    public GameObject m_pobjCampResonance;
    public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;
    public List<CooperactPower> powers;

    /// <summary>
    /// Pairs of camp id (key) and owned count (value); both are read through ToString, and the
    /// value must parse as an int.
    /// </summary>
    private List<DictionaryEntry> camp_list = new List<DictionaryEntry>();
    /// <summary>
    /// Entries keyed by their Group string, kept in response order within each group; each list is
    /// also handed whole to its CampResonance row.
    /// </summary>
    private Dictionary<string, List<CooperactPower>> dicgroup = new Dictionary<string, List<CooperactPower>>();
    /// <summary>
    /// One value-type entry per group holding its key and the chosen entry index, or -1 when no
    /// entry of the group is satisfied.
    /// </summary>
    private List<AcitveInfo> activelist = new List<AcitveInfo>();
    /// <summary>
    /// Reordering cursors used only while activelist is built: activeID is the last index of the
    /// leading run of satisfied groups, curID the last index filled; both are reset to -1 per
    /// response.
    /// </summary>
    private int activeID;
    private int curID;
    public void init()
    {
        GameServer.Instance.Request("seasonmapstage.php?do=GetCampGain", null, OnCooperationPower);
    }

    public void CampInit(List<DictionaryEntry> camplist)
    {
        // Must be assigned before the request, because the callback evaluates every requirement
        // against these counts.
        camp_list = camplist;
        GameServer.Instance.Request("seasonmapstage.php?do=GetCampGain", null, OnCooperationPower);
    }
    void OnCooperationPower(GameServer.Response ret)
    {
        // A null payload is tested before Success: the box closes itself and an AlphaBox with the
        // 'over' message key is shown instead.
        if(ret.Data == null)
        {
            Confirm();
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", new Action<UIMessageBox>(delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("SeasonCooperationPowerOver", "dialog_sclose");
            }));
                return;
        }
        if (ret.Success)
        {
            //清楚包里全部内容
            Transform content = m_gridItem.transform;
            // Detaching before Destroy makes childCount drop at once; Destroy is deferred to the
            // end of the frame, so without the detach this loop would never end.
            while (content.transform.childCount > 0)
            {
                Transform child = content.transform.GetChild(0);
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
            //清空已有缓存
            if (dicgroup != null)
            {
                dicgroup.Clear();
            }
            if (activelist != null)
            {
                activelist.Clear();
                activeID = curID = -1;
            }
            //请求的值
            for (int i = 0; i < ret.Data.Count; i++)
            {
                string cName = ret.Data[i]["Name"].ToString();
                string cGroup = ret.Data[i]["Group"].ToString();
                string cContext = ret.Data[i]["Context"].ToString();
                string cCamp = ret.Data[i]["NeedCamp"].ToString();
                string cPriority = ret.Data[i]["Priority"].ToString();
                string cGroupnum = ret.Data[i]["GroupNum"].ToString();
                CooperactPower cp = new CooperactPower();
                cp.cName = cName;
                cp.cGroup = cGroup;
                cp.cContext = cContext;
                cp.cCamp = cCamp;
                cp.cPriority = cPriority;
                cp.cGroupnum = cGroupnum;
                //数据筛选存贮
                if (dicgroup.ContainsKey(cGroup))
                {
                    List<CooperactPower> g = dicgroup[cGroup];
                    g.Add(cp);
                }
                else
                {
                    List<CooperactPower> g = new List<CooperactPower>();
                    g.Add(cp);
                    dicgroup.Add(cGroup, g);
                }
            }

            //判断每个组里那个可以生成
            foreach (KeyValuePair<string, List<CooperactPower>> kv in dicgroup)
            {
                int maxCountId = -1;
                int maxCount = 0;
                string[] campArr1;
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    // Requirement strings are 'camp_count' pairs, joined by '&' when several camps
                    // are needed; a part without '_' or with a non-integer count throws.
                    if (kv.Value[i].cCamp.Contains("&"))
                    {
                        Debug.LogWarning("cCamp" + kv.Value[i].cCamp);
                        string[] campnum = kv.Value[i].cCamp.Split('&');
                        bool mack = true;
                        for (int s = 0; s < campnum.Length; s++)
                        {
                            campArr1 = campnum[s].Split('_');
                            Debug.LogWarning("campnum[i]" + campnum[s]);
                            Debug.LogWarning("campArr[i]" + campArr1[0]);
                            int num = int.Parse(campArr1[1].ToString());
                            Debug.LogWarning("num" + num.ToString());
                            // Every part must hold; when several such entries exist, the last one
                            // in the group wins, and maxCount is not updated.
                            mack = mack & (GetCarNumber(campArr1[0].ToString()) >= num);
                        }
                        if (mack)
                        {
                            maxCountId = i;
                        }
                    }
                    else
                    {
                        campArr1 = kv.Value[i].cCamp.Split('_');
                        int num = int.Parse(campArr1[1]);
                        // A single requirement picks the satisfied entry with the highest count;
                        // maxCount starts at 0, so a count of 0 never wins. E.g. entries needing 3
                        // and 5 with 6 owned pick the 5 entry; with 4 owned, the 3 entry.
                        if (GetCarNumber(campArr1[0]) >= num && num > maxCount)
                        {
                            maxCountId = i;
                            maxCount = num;
                        }
                    }

                }
                AcitveInfo info;
                info.activeKey = kv.Key;
                info.activeID = maxCountId;
                activelist.Add(info);
                if (maxCountId >= 0)
                {
                    // Swaps satisfied groups forward. Trace: A unsatisfied, B and C satisfied: A
                    // lands at 0; B is appended at 1, activeID becomes 0 and swaps with A giving
                    // B,A; C is appended at 2, activeID becomes 1 and swaps giving B,C,A.
                    if (activeID == curID)
                    {
                        activeID = activelist.Count - 1;
                    }
                    else if (curID > activeID)
                    {
                        activeID++;
                        var temp = activelist[activeID];
                        activelist[activeID] = activelist[activelist.Count - 1];
                        activelist[activelist.Count - 1] = temp;
                    }
                }
                curID = activelist.Count - 1;
            }

            for (int i = 0; i < activelist.Count; i++)
            {
                AcitveInfo info = activelist[i];
                // A group with no satisfied entry shows its first entry, while -1 is still passed
                // on as the active index.
                CooperactPower cp = dicgroup[info.activeKey][(info.activeID >= 0) ? info.activeID : 0];
                GameObject tempcCoper = GameObject.Instantiate(m_pobjCampResonance);
                tempcCoper.transform.parent = m_gridItem.transform;
                tempcCoper.transform.localScale = Vector3.one;
                tempcCoper.transform.localPosition = new Vector3(0, 0, 0);
                tempcCoper.name = cp.cGroup.ToString();

                tempcCoper.GetComponent<CampResonance>().Init(cp.cName, cp.cContext, cp.cPriority, cp.cGroupnum, cp.cCamp, dicgroup[info.activeKey], camp_list, info.activeID);
            }

            m_gridItem.Reposition();

        }
    }
    /// <summary>
    /// Linear search of camp_list by key string; returns the parsed count, or -1 when the camp is
    /// absent, which fails any requirement of zero or more.
    /// </summary>
    private int GetCarNumber(string id)
    {
        for (int i = 0; i < camp_list.Count; i++)
        {
            if (id == camp_list[i].Key.ToString())
            {
                return int.Parse(camp_list[i].Value.ToString());
            }
        }
        return -1;
    }
    public void CloseSelf()
    {
        Confirm();
    }

    void OnCardGrowth()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardGrowth", delegate (UIWindow layer)
        {
            layer.GetComponent<CardGrowth>().OnClickSoulReleasei();
        });
    }

    void OnRole()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer)
        {
            layer.GetComponent<CommonRole>().init(2);
        });
    }
}

/// <summary>
/// Holder for one camp-gain row, every field kept as the server's string; the requirement format in
/// cCamp is parsed by CooperationPower.
/// </summary>
public class CooperactPower
{
    public string cName;
    public string cGroup;
    public string cContext;
    public string cCamp;
    public string cPriority;
    public string cGroupnum;
}
