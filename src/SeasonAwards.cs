/*
 * Requests the season point-reward table and builds one SeasonReawardsItem per reward threshold,
 * listing unclaimed rewards before claimed ones. The callback first updates MainInterface's
 * NoReceive flag and the parent CompettionSeason's tip sprite. Then, on success, it clears the
 * grid and tmpList, marks each threshold as received or not, reorders, and instantiates rows in
 * the final order.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class SeasonAwards : MonoBehaviour
{
    public GameObject m_pobjSeasonAwardsItem;
    private List<AWardInfo> tmpList = new List<AWardInfo>();
    public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;
    /// <summary>
    /// PointAward and Receives keep the last response's reward map and received list.
    /// </summary>
    public JsonData PointAward;
    public JsonData Receives;
    public string ReceiveKey;

    private int activeID;
    private int curID;
    public void init()
    {
        GameServer.Instance.Request("seasonmapstage.php?do=PointAward",null,OnSeasonAwards);
    }

    void OnSeasonAwards(GameServer.Response ret)
    {
        //当有可领取的铜钱是在按钮上显示标识
        MainInterface.Instace.NoReceive = ret.Data["NoReceive"].ToString();
        // The flag and tip are set before Success is checked, so Data must hold NoReceive even on
        // failure; the tip shows only for the exact string 'True'.
        if(MainInterface.Instace.NoReceive == "True")
        {
            GetComponentInParent<CompettionSeason>().m_sprSeasonReawardTip.gameObject.SetActive(true);
        }
        else
        {
            GetComponentInParent<CompettionSeason>().m_sprSeasonReawardTip.gameObject.SetActive(false);
        }
        if (ret.Success)
        {
            //清楚包里全部内容
            Transform content = m_gridItem.transform;
            while (content.transform.childCount > 0)
            {
                Transform child = content.transform.GetChild(0);
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
            //清空已有缓存
            if (tmpList != null)
            {
                tmpList.Clear();
                activeID = curID = -1;
            }            
            //请求的值
            PointAward = ret.Data["PointAward"];
            string userPoint = ret.Data["UserPoints"].ToString();
            JsonData jd_pa = PointAward;
            List<DictionaryEntry> CpaList = new List<DictionaryEntry>();
            // Keys of the PointAward object are the point thresholds; each key is paired by
            // position with the i-th value of the same object.
            foreach (DictionaryEntry data in (IDictionary)jd_pa)
            {
                CpaList.Add(data);
            }

            for (int i = 0; i < CpaList.Count; i++)
            {
                DictionaryEntry data = CpaList[i];
                AWardInfo aw;
                aw.jData = ret.Data["PointAward"][i];
                aw.point = data.Key.ToString();
                aw.jReceiveData = null;
                aw.isReceives = false;
                //不为空，又领取活动    False代表下次领取是从最小的开始
                if (ret.Data["Receive"].ToString() != "False")
                {
                    // A threshold counts as received when its key equals any element of Received
                    // as a string; every item also receives the whole Received list.
                    Receives = ret.Data["Receive"]["Received"];
                    aw.jReceiveData = Receives;
                    for (int j = 0; j < Receives.Count; j++)
                    {
                        if (data.Key.ToString() == Receives[j].ToString())
                        {
                            aw.isReceives = true;
                            break;
                        }
                    }
                }
                tmpList.Add(aw);
                // Unreceived items are swapped toward the front with the same cursor scheme.
                // Trace: 100 received, 200 and 300 not: the order becomes 200,100 and then
                // 200,300,100. The else branch needs no curID > activeID check, since activeID
                // never passes curID.
                if(!aw.isReceives)
                {
                    if (activeID == curID)
                    {
                        activeID = tmpList.Count - 1;
                    }
                    else
                    {
                        activeID++;
                        var temp = tmpList[activeID];
                        tmpList[activeID] = tmpList[tmpList.Count - 1];
                        tmpList[tmpList.Count - 1] = temp;
                    }                    
                }
                curID = tmpList.Count - 1;
            }

            for (int i = 0; i < tmpList.Count; i++)
            {
                GameObject tempcESA = GameObject.Instantiate(m_pobjSeasonAwardsItem);
                tempcESA.transform.parent = m_gridItem.transform;
                tempcESA.transform.localScale = Vector3.one;
                tempcESA.transform.localPosition = new Vector3(0, 0, 0);
                tempcESA.name = i.ToString();
                // The index passed is the row's position after reordering, not its position in
                // PointAward.
                tempcESA.GetComponent<SeasonReawardsItem>().Init(tmpList[i].jData,tmpList[i].point,userPoint, tmpList[i].jReceiveData,tmpList[i].isReceives,i);
            }

            m_gridItem.Reposition();
        }
    }
}
