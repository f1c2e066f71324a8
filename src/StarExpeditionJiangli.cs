/*
 * Shows the expedition reward exchange: it requests the award list, spawns one horizontally placed
 * item per entry and shows the point balance; buying posts the item's id and reloads the list on
 * success.
 */
using UnityEngine;
using LitJson;

public class StarExpeditionJiangli : UIWindow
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

	void GetData()
	{
		UserData.Instance.RequestUserInfo ();
		GameServer.Instance.Request("/pve.php?do=GetAwardInfo",new WWWForm(),OnNetGetConfigurationJiangli);
	}

	void OnNetGetConfigurationJiangli(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		// Any status other than 1 navigates back from this window.
		if(int.Parse(res.Body["status"].ToString())!=1)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		Debug.Log(m_shopList);
		// Old items are removed before the new list is built.
		for (int i = 0; i < m_shopList.childCount; ++i)
		{
			Destroy(m_shopList.GetChild(i).gameObject);
		}
		for (int i = 0; i < res.Data.Count; ++i)
		{
			GameObject go = GameObject.Instantiate(m_shopitemPrefab, m_shopList);
			UIDragPanelContents content = go.GetComponent<UIDragPanelContents>();
			content.draggablePanel = m_panel;
			go.transform.localScale = Vector3.one;
			// Items are spaced 180 apart along x, e.g. the third item sits at x 360.
			go.transform.localPosition = new Vector3(i*180, 0, -1);
			go.transform.localRotation = Quaternion.identity;
			IShopItem shopItem = go.GetComponent<IShopItem>();
			shopItem.Init(res.Data[i],gameObject);
		}
		m_diamonds.text = res.Body["Point"].ToString();
	}

	public void ShowTitle(bool isSeason)
	{
		m_title[0].SetActive(!isSeason);
		m_title[1].SetActive(isSeason);
	}

	void onClickBuy(GameObject ob)
	{
		WWWForm form = new WWWForm();
        // The id comes from the IShopItem on or above the clicked object.
        form.AddField("GoodsId", ob.GetComponentInParent<IShopItem>().GetID());
        GameServer.Instance.Request("/pve.php?do=Exchange", form, delegate(GameServer.Response a)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			if (a.Success) {
				GetData();
			}
		});
		UISystem.Instance.StartLoading(gameObject);
	}
	void OnClickClose(GameObject obj)
	{
		UISystem.Instance.Backward(gameObject);
	}

}
