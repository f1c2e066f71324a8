/*
 * Fetches the player's rank and the rank award list when the window loads, then fills a recycling
 * list with one award item per entry. A failed or network-errored response closes the window
 * instead.
 */
using System;
using UnityEngine;
using LitJson;

public class EvilRankAwards : UIWindow
{
    public UIGrid m_objGrids;
    public ListCycle m_Cycle;

    public UILabel m_labelRank;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        GameServer.Instance.Request("evilWave.php?do=RankAward", null, OnGetRank);
    }

    private JsonData m_JsData;
    private void OnGetRank(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        m_labelRank.text = res.Data["UserRank"].ToString();
        m_JsData = res.Data["RankAward"];

        m_Cycle.Init(res.Data["RankAward"].Count, Callback);
    }

    /// <summary>
    /// The list calls this for each row index it fills; it relies on m_JsData being set before
    /// m_Cycle.Init.
    /// </summary>
    private void Callback(int index, GameObject obj)
    {
        obj.GetComponent<PalaceRankAwardItem>().Init(m_JsData[index]);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

}
