/*
 * Builds the battle pass shop grid once from the cached Stores list. After that it re-initialises
 * the same tiles in place, both when the page reopens and when refreshShopProduct fires.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class shopPage : MonoBehaviour
{
    public shopItem m_shopItem;
    public GameObject m_grid;
    private bool firstEntry = true;
    private Product[] stores;
    private List<shopItem> productList;
    
    public void Awake()
    {
        // Subscribed in Awake, so each later refreshShopProduct event refills the tiles.
        BattlePassController.AddListener(eventName.refreshShopProduct,RefreshData);
    }

    public void InitPage()
    {
        if (firstEntry)
        {
            InitProductList();
        }
        else
        {
            RefreshData();
        }
    }

    private void InitProductList()
    {
        stores = UserBattlePassData.Instance.BattlePassAllInfo.Stores;
        productList = new List<shopItem>();
        for (int i = 0; i < stores.Length; i++)
        {
            GameObject go = Instantiate(m_shopItem).gameObject;
            shopItem item = go.GetComponent<shopItem>();
            item.InitItem(stores[i]);
            
            go.transform.parent = m_grid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.name = "Product_" + i.ToString();
            productList.Add(item);
        }

        firstEntry = false;
    }

    private void RefreshData()
    {
        stores = UserBattlePassData.Instance.BattlePassAllInfo.Stores;
        // The tile count is fixed by the first build. Stores is matched by index and needs at
        // least as many entries as there are tiles.
        for (int i = 0; i < productList.Count; i++)
        {
            productList[i].InitItem(stores[i]);
        }
    }
}
