/*
 * Daily ranking window for the co-op maze: GetDayRank requests the ranks for an id, and the reply
 * ends the loading state. ListCycle then asks UpdateCallback to fill each visible row from the
 * stored Ranks array.
 */
using UnityEngine;
using LitJson;
using System;

public class CoopMazeRankInterface : UIWindow
{
    public ListCycle m_Cycle;

    JsonData mData;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
    }

    public void GetDayRank(int id)
    {
        WWWForm form = new WWWForm();
        form.AddField("did", id);
        GameServer.Instance.Request("towerdup.php?do=DayRank", form, OnGetDayRank);
    }

    void OnGetDayRank(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // A network error or a failed reply closes the window instead of showing an empty list.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        mData =  res.Data["Ranks"];

        m_Cycle.Init(res.Data["Ranks"].Count, UpdateCallback);
    }

    void UpdateCallback(int index, GameObject obj)
    {
        obj.GetComponent<CoopMazeRankItem>().Init(mData[index]);
    }


    void Backward()
    {
        UISystem.Instance.Backward(gameObject);
    }


}
