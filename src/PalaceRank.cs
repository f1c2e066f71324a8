/*
 * Shows the palace ranking in a recycled list. GetRank posts a StartRank value of 0 from OnLoad
 * and OnClickedTop, or 1 from OnClickedMyRank, stores each entry of the response's Ranks array in
 * DataDic by index, and hands the count to the ListCycle, which calls responseGetRanks to fill
 * each visible row. ItemClicked keeps one row highlighted.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;


public class PalaceRank : UIWindow
{
    private ListCycle LC;
    private Dictionary<int, JsonData> DataDic;
    private PalaceRankItem selItem;
    protected override void OnLoad(UISystem.Navigation op)
    {
        // The ListCycle is fetched on the first load and reused on later loads.
        if (LC == null)
        {
            LC = GetComponent<ListCycle>();
        }

        GetRank(0);
    }

    private void GetRank(int type)
    {
        WWWForm form = new WWWForm();
        form.AddField("StartRank", type);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("palace.php?do=Rank", form, (res) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            // DataDic is emptied on every response, so a new request replaces the old rows rather
            // than appending.
            if (DataDic == null)
            {
                DataDic = new Dictionary<int, JsonData>();
            }
            else
            {
                DataDic.Clear();
            }

            // A Status of 0 redraws the list with zero rows.
            if (res.Status == 0)
            {
                LC.Init(DataDic.Count, responseGetRanks);
                return;
            }

            // An empty or non-array Ranks shows an empty list.
            selItem = null;
            JsonData data = res.Data["Ranks"];
            if (data.IsArray && data.Count != 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    DataDic.Add(i, data[i]);
                }
            }
            LC.Init(DataDic.Count, responseGetRanks);
        });
    }

    /// <summary>
    /// Row ids past the loaded data are left untouched.
    /// </summary>
    private void responseGetRanks(int id, GameObject go)
    {
        if (id >= DataDic.Count)
            return;

        go.GetComponent<PalaceRankItem>().Init(DataDic[id], ItemClicked);
    }

    /// <summary>
    /// One row is highlighted at a time: status 1 for the new row and 0 for the previous one;
    /// clicking the highlighted row again does nothing.
    /// </summary>
    private void ItemClicked(PalaceRankItem item)
    {
        if (item == selItem)
            return;

        if (selItem == null)
        {
            selItem = item;
            selItem.SetStatus(1);
            return;
        }

        selItem.SetStatus(0);
        item.SetStatus(1);
        selItem = item;
    }

    public void OnClickedTop()
    {
        GetRank(0);
    }

    public void OnClickedMyRank()
    {
        GetRank(1);
    }

    public void OnClickedRankAward()
    {
        UISystem.Instance.CreateWindow("GUI/EndlessPalace/PalaceRankAwards");
    }

    public void OnClickedReturn()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
