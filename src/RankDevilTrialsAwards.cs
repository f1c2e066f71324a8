/*
 * Opens the Devil Trials rank reward window. It requests the reward list from the new or old
 * endpoint according to isOldDevil. On a failed or network-error reply the window closes.
 * Otherwise it shows the user's rank and hands the RankAward count to the ListCycle, whose
 * Callback fills each row from the stored entry at that index.
 */
using UnityEngine;
using LitJson;

public class RankDevilTrialsAwards : UIWindow
{
    public UIGrid			m_objGrids;			//奖励Grids
    public ListCycle		m_Cycle;
    public UILabel			m_labelRank;
    JsonData m_JsData;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        if (!MainInterface.Instace.isOldDevil)
            GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_RANK_AWARD, null, OnGetRank);
        else
            GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_RANK_AWARD, null, OnGetRank);
    }

    void OnGetRank(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        m_labelRank.text = res.Data["UserRank"].ToString();

        m_JsData = res.Data["RankAward"];
        // m_JsData must be stored before Init, because the callback reads it by index for each
        // row.
        m_Cycle.Init(res.Data["RankAward"].Count, Callback);
    }

    void Callback(int index, GameObject obj)
    {
        obj.GetComponent<RankDevilTrialsAwardTarget>().Init(m_JsData[index]);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }


}
