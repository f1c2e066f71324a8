/*
 * One reward row for an inclusive rank range [start, end]. A special background is shown when
 * myRank falls inside the range, and the common background otherwise. SetRankingAwwardItemData
 * reads the range from JSON and creates one reward object from the whole JSON node.
 * SetRankAwardData uses typed data and creates one reward object per award entry. Both append to
 * m_Grid without clearing it.
 */
using UnityEngine;

public class RankingAwardItem : MonoBehaviour {
    //自己排名所在区间的奖励组件背景
    public GameObject m_MyRankRange_BG;
    //普通排名区间的，每个排名奖励组件
    public GameObject m_CommonRangeAward_BG;
    //排名区间
    public UILabel m_Range;
    //奖励容器
    public UIGrid m_Grid;
    //奖励显示
    public GameObject m_prefab;

    /// <summary>
    /// 设置排位奖励数据
    /// </summary>
    public void SetRankingAwwardItemData(LitJson.JsonData data, int myRank)
    {
        // Expects data["range"]["start"] and ["end"] to parse as integers.
        int rankStart = int.Parse(data["range"]["start"].ToString());
        int rankEnd = int.Parse(data["range"]["end"].ToString());

        //能找到我的排名
        m_MyRankRange_BG.SetActive((myRank >= rankStart && myRank <= rankEnd));
        // Exactly one background is active. For example, with range 4~10, myRank 7 shows the
        // own-range background and myRank 11 shows the common one.
        m_CommonRangeAward_BG.SetActive((myRank < rankStart || myRank > rankEnd));

        m_Range.text = rankStart.ToString() + "~" + rankEnd.ToString();

        GameObject obj = GameObject.Instantiate(m_prefab);
        obj.transform.parent = m_Grid.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0, 0, 0);
        // The whole node, including its range, is passed to the reward component with flag true.
        obj.GetComponent<CommonReward>().SetData(data, true);
    }

    public void SetRankAwardData(AbyssServiceController.AbyssRankAwardData data, int myRank)
    {
        int rankStart = data.rank_start;
        int rankEnd = data.rank_end;

        //能找到我的排名
        m_MyRankRange_BG.SetActive((myRank >= rankStart && myRank <= rankEnd));
        m_CommonRangeAward_BG.SetActive((myRank < rankStart || myRank > rankEnd));

        m_Range.text = rankStart.ToString() + "~" + rankEnd.ToString();

        // Serialising and re-parsing the awards turns them into indexable JsonData, one element
        // per reward.
        LitJson.JsonData awardsCombined = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(data.awards));
        
        for (int i = 0; i < awardsCombined.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(m_prefab);
            obj.transform.parent = m_Grid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);

            obj.GetComponent<CommonReward>().SetData(awardsCombined[i], false);
        }
    }
}
