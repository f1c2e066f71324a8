/*
 * Requests the player's rank and the rank reward list when the window loads, then feeds the
 * entries to a recycling list whose rows carry PalaceRankAwardItem. The list calls
 * responseGetRanks with a row index and the reused row object, and that method fills the row from
 * the entry stored under the same index.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
public class PalaceRankAwards : UIWindow
{
    /// <summary>
    /// Taken from this same GameObject on first load and kept for later loads.
    /// </summary>
    private ListCycle LC;

    public UILabel mLabRank;

    private Dictionary<int, JsonData> DataDic;


    protected override void OnLoad(UISystem.Navigation op)
    {
        if (this.LC == null)
        {
            this.LC = base.GetComponent<ListCycle>();
        }
        // The loading state stays on until the reply arrives, and OnLoadOK runs first in the
        // callback on every path.
        op.startLoading = true;
        GameServer.Instance.Request("palace.php?do=RankAward", null, new Action<GameServer.Response>((GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            // On failure the window goes back and the reply data is not parsed.
            if (res.NetError || !res.Success)
            {
                UISystem.Instance.Backward(base.gameObject, null);
                return;
            }
            // The dictionary is cleared rather than replaced, so repeated loads reuse it. Entries
            // are keyed by array index from 0 to n-1.
            if (this.DataDic == null)
            {
                this.DataDic = new Dictionary<int, JsonData>();
            }
            else
            {
                this.DataDic.Clear();
            }
            if (res.Data.Contains("UserRank"))
            {
                this.mLabRank.text = res.Data["UserRank"].ToString();
            }
            else
            {
                this.mLabRank.text = "0";
            }

            JsonData data = res.Data["RankAward"];
            // If the list is empty or not an array, the ListCycle is left uninitialized.
            if (data.IsArray && data.Count != 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    this.DataDic.Add(i, data[i]);
                }
                this.LC.Init(this.DataDic.Count, new ListCycle.UpdateCallback(this.responseGetRanks));
                return;
            }

        }));
    }

    private void responseGetRanks(int id, GameObject go)
    {
        // Indices at or beyond the loaded count leave the row unchanged.
        if (this.DataDic != null && id < this.DataDic.Count)
            go.GetComponent<PalaceRankAwardItem>().Init(this.DataDic[id]);
    }

    private void OnClickedReturn()
    {
        UISystem.Instance.Backward(base.gameObject, null);
    }
}
