/*
 * Point-exchange shop window. Loading refreshes user info and requests the exchange list. The
 * reply rebuilds the item row, enables each item's button against the rank point and stores the
 * current point. A purchase posts the goods id and, on success, reloads the whole list the same
 * way.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

public class ExplorersPointExchange : UIWindow
{
	public UIDraggablePanel m_panel;
	public GameObject m_shopitemPrefab;
	public Transform m_shopList;
	public UILabel m_diamonds;

	protected override void OnLoad(UISystem.Navigation op)
	{
		GetData();
	}

	private void GetData()
	{
		UserData.Instance.RequestUserInfo ();

		var form = new WWWForm();
		GameServer.Instance.Request("SecretLand.php?do=GetExchange", form, OnNetGetConfigurationJiangli);
	}

	private void OnNetGetConfigurationJiangli(GameServer.Response res)
	{
		// Loading ends before the status check, so it also ends on failure, where the window backs
		// out.
		UISystem.Instance.OnLoadOK (this.gameObject);

		if (int.Parse(res.Body ["status"].ToString ()) == 1) {
			Debug.Log(m_shopList);
			for (int i = 0; i < m_shopList.childCount; i++)
				UnityEngine.Object.Destroy(m_shopList.GetChild(i).gameObject);
			
			for (int i = 0; i < res.Data.Count; i++)
			{
				GameObject ob = UnityEngine.Object.Instantiate(m_shopitemPrefab, m_shopList);
				ob.GetComponent<UIDragPanelContents>().draggablePanel = m_panel;
				ob.transform.localScale = Vector3.one;
				// Items are placed 190 units apart along x; for example, the third item sits at x
				// = 380.
				ob.transform.localPosition = new Vector3(190 * i, 0,-1);
				ob.transform.localRotation = Quaternion.identity;
				ob.GetComponent<IShopItem>().Init(res.Data[i],this.gameObject);
				// The button is enabled when there is no limit or the limit is strictly below
				// RankPoint: limit 100 with rank point 150 enables it, while limit 150 does not.
				ob.GetComponent<ExplorersPointExchangeItem>().SetButton(!((IDictionary)res.Data[i]).Contains("limit") || int.Parse(res.Data[i]["limit"].ToString()) < int.Parse(ExplorersController.Instance.RankPoint));
			}
			m_diamonds.text = res.Body ["point"].ToString ();
			ExplorersController.Instance.ValidPoint = res.Body ["point"].ToString ();
		} else {
			UISystem.Instance.Backward (this.gameObject, null);
		}
	}
	void onClickBuy(GameObject ob)
	{
		UISystem.Instance.StartLoading (this.gameObject);
		var form = new WWWForm ();
		form.AddField ("GoodsId",ob.GetComponentInParent<IShopItem>().GetID());
		GameServer.Instance.Request("/SecretLand.php?do=Exchange",form,delegate(GameServer.Response res) {
			UISystem.Instance.OnLoadOK(gameObject);
			if (res.Success)
			{
				GetData();
			}
		});
	}
	void OnClickClose(GameObject obj)
	{
		UISystem.Instance.Backward (this.gameObject,null);
	}
}
