using UnityEngine;

/// <summary>
/// Evil wave store: lists the goods bought with the map's points (its Integral) and refreshes the
/// whole list after each purchase.
/// </summary>
public class EvilWaveStore : UIWindow
{
    public GameObject m_shopitemPrefab;
    public Transform m_shopList;
    public UILabel m_labIntegral;

    protected override void OnLoad(UISystem.Navigation op)
    {
        GetData();
    }

    private void GetData()
    {
        // The user info is asked again, as the goods bought may be gold or gems.
        UserData.Instance.RequestUserInfo();
        GameServer.Instance.Request("evilWave.php?do=GetStore", null, OnGetStore);
    }

    /// <summary>
    /// The answer carries the map's points, which the goods read when they decide whether they can
    /// be bought.
    /// </summary>
    private void OnGetStore(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral = int.Parse(res.Body["Integral"].ToString());
        m_labIntegral.text = res.Body["Integral"].ToString();
        for (int i = 0; i < m_shopList.childCount; i++)
            Object.Destroy(m_shopList.GetChild(i).gameObject);
        for (int i = 0; i < res.Data.Count; i++)
        {
            GameObject ob = Object.Instantiate(m_shopitemPrefab, m_shopList);
            ob.transform.localScale = Vector3.one;
            ob.transform.localPosition = new Vector3(190 * i, 0, -1);
            ob.GetComponent<IShopItem>().Init(res.Data[i], gameObject);
        }
    }

    private void onClickBuy(GameObject ob)
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", ob.GetComponentInParent<IShopItem>().GetID());
        GameServer.Instance.Request("evilWave.php?do=BuyGoods", form, res =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (res.Success)
                GetData();
        });
    }

    private void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
