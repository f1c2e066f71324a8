/*
 * Rank reward window that asks the server for GetRankAwardInfo on load and on either tab button,
 * stores the returned "Award" array, and feeds its length to a cycling list that calls Callback
 * for each row it fills. The types field records which request was last sent: 0 is the plain
 * request and 1 is the one with type=layer. It decides which rank badge every row shows.
 */
using UnityEngine;

public class RankBattleStarExpeditionAwards : UIWindow
{

    public UIGrid m_objGrids;
    public ListCycle m_Cycle; //奖励
    public UILabel m_labelRank;

    LitJson.JsonData m_JsData;
    int types;
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        LoadBPPaimin();
    }

    void LoadBPPaimin()
    {
        GameServer.Instance.Request("pve.php?do=GetRankAwardInfo", null, OnGetRank);
        types = 0;
    }

    void Loadcenshu()
    {
        var form = new WWWForm();
        form.AddField("type", "layer");
        GameServer.Instance.Request("pve.php?do=GetRankAwardInfo", form, OnGetRank);
        types = 1;
    }


    /// <summary>
    /// A failed or network-error reply leaves the window through Backward. Otherwise the rows are
    /// rebuilt for the new Award count and the player's own rank goes into m_labelRank.
    /// </summary>
    private void OnGetRank(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        m_JsData = res.Body["Award"];
        m_Cycle.Init(res.Body["Award"].Count, Callback);
        m_labelRank.text = res.Body["rank"].ToString();
    }

    /// <summary>
    /// The row is filled first, and then exactly one of its two rank textures is shown, depending
    /// on which tab's data was requested.
    /// </summary>
    void Callback(int index, GameObject obj)
    {
        obj.GetComponent<RankBattleStarExpeditionAwardTarget>().Init(m_JsData[index]);
        if (types == 0)
        {
            obj.GetComponent<RankBattleStarExpeditionAwardTarget>().sRank.gameObject.SetActive(false);
            obj.GetComponent<RankBattleStarExpeditionAwardTarget>().jRank.gameObject.SetActive(true);
        }
        else
        {
            obj.GetComponent<RankBattleStarExpeditionAwardTarget>().sRank.gameObject.SetActive(true);
            obj.GetComponent<RankBattleStarExpeditionAwardTarget>().jRank.gameObject.SetActive(false);
        }
    }

    void OnClickBack()
    {
        //关闭现在的界面
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnClickJiFen()
    {
        LoadBPPaimin();
    }

    void OnClickcengshu()
    {
        Loadcenshu();
    }
}
