/*
 * Rank-reward window: OnLoad requests the reward list and stores each entry by index, and
 * ListCycle then fills its recycled rows through responseGetRanks, which hands each row its
 * JsonData.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class SeasonRankAwards : UIWindow 
{
    ListCycle LC;
    public UILabel mLabRank;
    Dictionary<int, JsonData> DataDic;

    protected override void OnLoad(UISystem.Navigation op)
    {
        if (LC == null)
        {
            LC = gameObject.GetComponent<ListCycle>();
        }
        op.startLoading = true;
        GameServer.Instance.Request("seasonmapstage.php?do=RankAward", null, (GameServer.Response res) =>
        {
            // The loading state ends as the first step of the callback, before any error check, so
            // it also ends on failure.
            UISystem.Instance.OnLoadOK(gameObject);

            // After Backward the method returns without parsing res.Data.
            if (res.NetError || !res.Success)
            {
                UISystem.Instance.Backward(gameObject);
                return;
            }

            if (DataDic == null)
            {
                DataDic = new Dictionary<int, JsonData>();
            }
            else
            {
                // DataDic is reused across loads and cleared so that earlier rewards do not
                // remain.
                DataDic.Clear();
            }
            if (res.Data.Contains("UserRank"))
            {
                mLabRank.text = res.Data["UserRank"].ToString();
            }
            else
            {
                mLabRank.text = "0";
            }
            JsonData jd = res.Data["RankAward"];
                            
            // With an empty or non-array RankAward, ListCycle is not initialised and keeps its
            // earlier contents.
            if (jd.IsArray && jd.Count > 0)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    DataDic.Add(i, jd[i]);
                }
                LC.Init(DataDic.Count, responseGetRanks);
            }
        });
    }

    void responseGetRanks(int id, GameObject go)
    {
        // Ids at or past the stored count are ignored.
        if (DataDic != null && id < DataDic.Count)
        {
            go.GetComponent<PalaceRankAwardItem>().Init(DataDic[id]);
        }
    }

    private void OnClickedReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
