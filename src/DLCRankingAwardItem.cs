/*
 * One rank-range row of a ranking reward list, with a fill method for each of two data shapes. The
 * season shape keeps start and end under a range object, and the row itself is a single reward.
 * The DLC shape keeps start and end at the top level with a RankAward array of rewards. Both
 * methods highlight the row when the player's rank falls inside the range. Reward icons are
 * appended to the grid without removing existing children.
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
using UnityEngine.Networking;

public class DLCRankingAwardItem : MonoBehaviour
{
    public GameObject m_MyRankRange_BG;
    public GameObject m_CommonRangeAward_BG;
    public UILabel m_Range;
    public UIGrid m_Grid;
    public GameObject m_prefab;

    public Transform m_tranCardParent;

    public UISprite m_sprHeaderPic;         //头像Icon
    public UITexture m_texHeaderPic;//头像图片

    public UILabel m_strlabelType; //卡牌名字
    public UILabel m_lblAwardDetailName;//奖励内容名称
    public UILabel m_lblAwardCount;//奖励内容数量


    private CardObject m_cardObj;
    /// <summary>
    /// 赛季地图排名奖励数据
    /// </summary>
    /// <param name="data"></param>
    /// <param name="myRank"></param>
    public void SetSeasonRankingAwwardItemData(JsonData data, int myRank)
    {
        int start = int.Parse(data["range"]["start"].ToString());
        int end = int.Parse(data["range"]["end"].ToString());

        // The range is inclusive: with start 4 and end 10, rank 7 gets the my-rank background and
        // rank 11 the common one. The two conditions are exact opposites, so exactly one
        // background is on.
        m_MyRankRange_BG.SetActive(myRank >= start && myRank <= end);
        m_CommonRangeAward_BG.SetActive(myRank  < start || myRank  > end);

        m_Range.text = start.ToString() + "~" + end.ToString();

        //排名奖励
        GameObject item = GameObject.Instantiate(m_prefab);
        item.transform.parent = m_Grid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = new Vector3(0, 0, 0);
        // The whole row object is passed on as the reward data.
        item.GetComponent<CommonReward>().SetData(data, true);
    }
    /// <summary>
    /// DLC排名奖励数据
    /// </summary>
    /// <param name="data"></param>
    /// <param name="myRank"></param>
    public void SetDLCRankingAwwardItemData(JsonData data, int myRank)
    {
        int start = int.Parse(data["start"].ToString());
        int end = int.Parse(data["end"].ToString());

        m_MyRankRange_BG.SetActive(myRank >= start && myRank <= end);
        m_CommonRangeAward_BG.SetActive(myRank < start || myRank > end);

        m_Range.text = start.ToString() + "~" + end.ToString();

        JsonData d = data["RankAward"];

        // One reward icon per RankAward entry.
        for (int i = 0; i < d.Count; i++)
        {
            GameObject item = GameObject.Instantiate(m_prefab);
            item.transform.parent = m_Grid.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 0, 0);

            item.GetComponent<CommonReward>().SetData(d[i], true);
        }
    }
}
