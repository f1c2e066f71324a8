/*
 * Exchange shop window: on load and refresh it requests the store list, rebuilds the grid from
 * scratch and places goods not yet marked as received before received ones. Each row gets its
 * record, the shared points value, the first award and the sold-out flag through
 * PrayShopItem.Init. The shop button opens the store window and calls its OnClickJinnzhuan.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PrayShop : UIWindow
{
    public UIGrid m_grid;
    public GameObject itemPrefeb;
    public UILabel m_labPoint;
    public UILabel m_labNewCurrency;
    private List<GoodsInfo> GoodsList = new List<GoodsInfo>();
    private int goodsID;
    private int curID;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_labNewCurrency.text = Singleton<PrayData>.Instance.InoriStone.ToString();
        GameServer.Instance.Request("InoriStore.php?do=GetStores", null, OnPrayShop);
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        GameServer.Instance.Request("InoriStore.php?do=GetStores", null, OnPrayShop);
    }

    // 获取兑换道具列表
    private void OnPrayShop(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_labPoint.text = res.Data["Points"].ToString();
        // Each child is detached before Destroy so childCount drops at once; Destroy only takes
        // effect later in the frame, so the loop would not end otherwise.
        while (m_grid.transform.childCount > 0)
        {
            Transform go = m_grid.transform.GetChild(0);
            go.parent = null;
            GameObject.Destroy(go.gameObject);
        }
        if (GoodsList != null)
        {
            GoodsList.Clear();
            // Both start at -1: goodsID marks the last entry of the front block of unreceived
            // goods, curID the last list index.
            goodsID = curID = -1;
        }
        GoodsInfo tempGoods = default(GoodsInfo);
        for (int i = 0; i < res.Data["InoriInfo"].Count; i++)
        {
            tempGoods.GoodsData = res.Data["InoriInfo"][i];
            tempGoods.point = res.Data["Points"].ToString();
            // Only the first award of each record is passed to the row.
            tempGoods.ReceiveData = tempGoods.GoodsData["AwardList"][0];
            tempGoods.isReceives = tempGoods.GoodsData["InoriTimesStatus"].ToString() == "1" ? true : false;
            GoodsList.Add(tempGoods);
            // Partition pass: while every entry so far is unreceived the new entry stays put;
            // otherwise it swaps with the first received entry. Example with statuses R, U, U:
            // after the second record the list is U, R, after the third U, U, R.
            if (!tempGoods.isReceives)
            {
                if (goodsID == curID)
                {
                    goodsID = GoodsList.Count - 1;
                }
                else
                {
                    goodsID += 1;
                    GoodsInfo _goodsInfo = GoodsList[goodsID];
                    GoodsList[goodsID] = GoodsList[GoodsList.Count - 1];
                    GoodsList[GoodsList.Count - 1] = _goodsInfo;
                }
            }
            curID = GoodsList.Count - 1;
        }

        for (int i = 0; i < GoodsList.Count; i++)
        {
            GameObject iobj = GameObject.Instantiate(itemPrefeb);
            iobj.transform.parent = m_grid.transform;
            iobj.transform.localScale = Vector3.one;
            iobj.transform.localPosition = new Vector3(0f, 0f, 0f);
            iobj.name = i.ToString();
            iobj.GetComponent<PrayShopItem>().Init(GoodsList[i].GoodsData, GoodsList[i].point,GoodsList[i].ReceiveData, GoodsList[i].isReceives);
        }
        m_grid.Reposition();
    }
    // 点击商店
    public void OnClickShop()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate (UIWindow layer)
        {
            layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
        });
    }
    // 点击关闭
    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
