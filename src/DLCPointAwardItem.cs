/*
 * One row of the points-reward list. SetData shows the user's points against the threshold, picks
 * one of three states and rebuilds the reward icons. OnClickReceive claims that threshold's reward
 * from the server. Status codes are strings: "0" is claimable, "1" is not yet reached and "2" is
 * already claimed. The claim goes to the season or the DLC endpoint according to the static
 * DreamWarDLC.m_DLC_Type, with DreamWarDLC.m_DLC_Map_Id as the map for DLC claims.
 */
using UnityEngine;
using Spine.Unity;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Spine;
using AnimationState = Spine.AnimationState;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using Spine.Unity.Modules;
using LitJson;

public class DLCPointAwardItem : MonoBehaviour
{
    public UILabel m_Range;
    public GameObject m_obj_receive;
    public GameObject m_obj_noachieved;
    public GameObject m_obj_complete;

    public GameObject m_AwardItem_Prefab;
    public UIGrid m_Grid_List;
    /// <summary>
    /// Threshold for this row, stored by SetData and sent as ReceivePoint when claiming.
    /// </summary>
    int ReceivePoint;
    int UserPoint;

    public void SetAwardStatus(string status)
    {
        //已领取状态
        m_obj_receive.SetActive(status == "0");
        //未达成状态
        m_obj_noachieved.SetActive(status == "1");
        //已完成状态
        m_obj_complete.SetActive(status == "2");

        //可领取状态的放到最上面
        if (status == "0")
        {
            // Claimable rows move to the first sibling slot so they sort to the top of the list.
            transform.SetSiblingIndex(0);
        }
        else
        {
            transform.SetSiblingIndex(-1);
        }
    }

    /// <summary>
    /// 设置积分奖励项
    /// </summary>
    /// <param name="data">奖励数据</param>
    /// <param name="mypoints">用户积分</param>
    /// <param name="needpoints">所需积分</param>
    /// <param name="isreceives">是否已领取</param>
    public void SetData(JsonData data,  int mypoints,int needpoints, bool isreceives)
    {
        ReceivePoint = needpoints;
        UserPoint = mypoints;
        
        // For example, 80 points against 100 shows "80/100" and status "1". 120 against 100 shows
        // status "0" unless the reward is already claimed, which always wins with "2".
        m_Range.text = mypoints.ToString() + "/" + needpoints.ToString();

        //设置领取状态
        if (isreceives)
        {
            SetAwardStatus("2");
        }
        else
        {
            if (mypoints >= needpoints)
            {
                SetAwardStatus("0");
            }
            else
            {
                SetAwardStatus("1");

            }
        }

        Transform m_Trans = m_Grid_List.transform;

        //先清除下面的东西
        while (m_Trans.childCount > 0)
        {
            // Each child is detached before Destroy because Destroy takes effect later in the
            // frame. Without detaching, childCount would not drop and this loop would not end.
            Transform child = m_Trans.GetChild(0);
            child.transform.parent = null;
            Destroy(child.gameObject);
        }

        //实例化
        for (int i = 0; i < data.Count; i++)
        {
            GameObject item = GameObject.Instantiate(m_AwardItem_Prefab);
            // One fresh icon per entry in data, parented under the grid with unit scale and zero
            // position.
            item.transform.parent = m_Grid_List.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 0, 0);
            item.GetComponent<CommonReward>().SetData(data[i], true);
        }
    }

    public void OnClickReceive()
    {
        UISystem.Instance.StartLoading(gameObject);
        if (DreamWarDLC.m_DLC_Type == "2")
        {
            WWWForm form = new WWWForm();
            form.AddField("ReceivePoint", ReceivePoint.ToString());
            GameServer.Instance.Request("seasonmapstage.php?do=ReceivePointAward", form, OnReceivePointAward);
        }
        else if (DreamWarDLC.m_DLC_Type == "1")
        {
            WWWForm form = new WWWForm();
            form.AddField("ReceivePoint", ReceivePoint.ToString());
            // Only the DLC endpoint gets MapId; the season endpoint is sent just the threshold.
            form.AddField("MapId", DreamWarDLC.m_DLC_Map_Id);
            GameServer.Instance.Request("seasonmapstagedlc.php?do=ReceivePointAward", form, OnReceivePointAward);
        }
    }

    void OnReceivePointAward(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            // A successful claim marks the row as claimed locally, then shows the reward popup
            // with the returned data.
            SetAwardStatus("2");
            //显示获得奖励窗口
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate (UIMessageBox box) //创建弹窗
            {
                box.GetComponent<SeasonReceiveAward>().Init(ret.Data);
            });

        }
    }
}
