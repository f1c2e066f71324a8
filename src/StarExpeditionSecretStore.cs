/*
 * A store window that requests the goods list when it loads and replaces its rows with one prefab
 * instance per entry. Each row is an IShopItem that gets this window as its message target in
 * Init. When a row's buy button reports back, onClickBuy sends that row's id in a buy request.
 * After a successful purchase it deducts the row's Price from the cached cash and requests the
 * list again.
 */
using LitJson;
using System;
using UnityEngine;

public class StarExpeditionSecretStore : UIWindow
{
    public UIDraggablePanel m_panel;

    public GameObject m_shopitemPrefab;

    public Transform m_shopList;

    public UILabel m_diamonds;

    public GameObject[] m_title;

    protected override void OnLoad(UISystem.Navigation op)
    {
        GetData();
    }

    private void GetData()
    {
        GameServer.Instance.Request("/pve.php?do=GetOccult", new WWWForm(), OnNetGetConfigurationShop);
    }

    private void OnNetGetConfigurationShop(GameServer.Response res)
    {
        // The loading state is closed before the error check. On a failure the window goes back.
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(base.gameObject);
            return;
        }
        Debug.Log(m_shopList);
        // Object.Destroy takes effect at the end of the frame, so childCount and the indexes stay
        // stable during this loop.
        for (int i = 0; i < m_shopList.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_shopList.GetChild(i).gameObject);
        }
        for (int j = 0; j < res.Data.Count; j++)
        {
            GameObject shopItem = UnityEngine.Object.Instantiate(m_shopitemPrefab, m_shopList);
            // Dragging over a row scrolls the store panel.
            shopItem.GetComponent<UIDragPanelContents>().draggablePanel = m_panel;
            shopItem.transform.localScale = Vector3.one;
            // Rows are laid out 255 units apart horizontally, so the third row sits at x 510.
            shopItem.transform.localPosition = new Vector3(255 * j, 0f, -1f);
            shopItem.transform.localRotation = Quaternion.identity;
            shopItem.GetComponent<IShopItem>().Init(res.Data[j], base.gameObject);
        }
        // Read from cached user data on every reload, so after a purchase it shows the deducted
        // amount.
        m_diamonds.text = UserData.Instance.Info.Cash.ToString();
        UserData.Instance.RequestUserCards();
    }

    private void OnGetUserCards(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            GameClient.Instance.NextTick(delegate
            {
                UISystem.Instance.OnWindowLoadFailedAndBackward(this);
            });
        }
        else
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
        }
    }

    /// <summary>
    /// Needs at least two titles: index 1 is shown for a season and index 0 otherwise.
    /// </summary>
    public void ShowTitle(bool isSeason)
    {
        m_title[0].SetActive(!isSeason);
        m_title[1].SetActive(isSeason);
    }

    private void onClickBuy(GameObject ob)
    {
        WWWForm wWWForm = new WWWForm();
        // The clicked button sits inside a row, so the lookup goes up the hierarchy to find that
        // row's IShopItem.
        wWWForm.AddField("OccultId", ob.GetComponentInParent<IShopItem>().GetID());
        GameServer.Instance.Request("/pve.php?do=BuyOccult", wWWForm, delegate (GameServer.Response a)
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            if (a.Success)
            {
                // Cash is deducted and the list refetched only when the purchase succeeds.
                UserData.Instance.Info.Cash -= ob.GetComponentInParent<IShopItem>().Price;
                GetData();
            }
        });
    }

    private void OnClickBuyGem()
    {
        // If an ID card or phone is bound, this opens the store and calls OnClickJinnzhuan on it.
        // Otherwise it shows the binding-type message box, with an empty callback.
        if (UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate (UIWindow layer)
            {
                layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", delegate (UIMessageBox box)
            {
            });
        }
    }

    private void OnClickClose(GameObject obj)
    {
        Debug.Log(obj.name);
        UISystem.Instance.Backward(base.gameObject);
    }
}
