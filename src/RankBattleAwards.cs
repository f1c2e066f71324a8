/*
 * Window that lists rank rewards. Init picks the ranking type, shows the matching title decoration
 * and requests the reward table. OnGetRank stores the returned rankList and hands its count to a
 * ListCycle, which calls Callback to fill each row by index with the stored entry and the same
 * type.
 */
using System;

using UnityEngine;
using Newtonsoft.Json;
using LitJson;

public class RankBattleAwards : UIWindow
{
    public UIGrid m_objGrids;
    public ListCycle m_Cycle;
    
    // labels
    public UILabel m_labelRank;

    //称号的标题装饰
    public GameObject m_objRankTitle;
    public GameObject m_objHonourTitle;


    // 排行奖励，还是修罗排行
    int m_RankAwardType = 0;

    LitJson.JsonData m_JsData;

    /// <summary>
    /// Loading stays shown until OnGetRank runs, so Init must be called for the window to finish
    /// opening.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
    }

    public void Init(int Type = 0)
    {
        m_RankAwardType = Type;
        if (m_RankAwardType == 0)
        {
            m_objRankTitle.SetActive(true);
            m_objHonourTitle.SetActive(false);
           GameServer.Instance.Request("arena.php?do=GetRankAwardInfo", null, OnGetRank);
        }else if (m_RankAwardType == 1 || m_RankAwardType == 2)
        {
            // Type 1 shares the rank title decoration, and type 2 shows the honour decoration.
            m_objRankTitle.SetActive(m_RankAwardType == 1 ? true : false);
            m_objHonourTitle.SetActive(m_RankAwardType == 2 ? true : false);
         WWWForm form = new WWWForm();
            form.AddField("Type", m_RankAwardType);

            GameServer.Instance.Request("seasonArena.php?do=GetRankAward", form, OnGetRank);
        }
    }

    void OnGetRank(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        // A failed or unreachable request closes the window.
        if ((res.Success == false) || (res.NetError == true))
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        m_labelRank.text = res.Data["Rank"].ToString();

        m_JsData = res.Data["rankList"];
        m_Cycle.Init(res.Data["rankList"].Count, Callback);
    }

    /// <summary>
    /// Index refers to the stored rankList, so m_JsData has to be set before the cycle is started.
    /// </summary>
    void Callback(int index, GameObject obj)
    {
        obj.GetComponent<RankBattleAwardTarget>().Init(m_JsData[index], m_RankAwardType);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
