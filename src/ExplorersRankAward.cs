/*
 * Rank-award window. On load it marks loading and requests the rank award list. A successful reply
 * hands each row's JSON to a ListCycle row through Callback and shows the current rank, while a
 * failed or network-error reply backs out of the window.
 */
using UnityEngine;
using System;
using LitJson;

public class ExplorersRankAward : UIWindow
{
	public ListCycle m_Cycle;
	public UILabel m_labelRank;
	JsonData m_JsData;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		NetGetAward ();
	}

	private void NetGetAward()
	{
		GameServer.Instance.Request ("SecretLand.php?do=RankAward", null, OnGetRank);
	}

	private void OnGetRank(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (!res.Success || res.NetError)
		{
			UISystem.Instance.Backward (this.gameObject, null);
			return;
		}
		m_JsData = res.Data;
		m_Cycle.Init (res.Data.Count, Callback);
		m_labelRank.text = ExplorersController.Instance.CurrentRank;
	}

	private void Callback(int index, GameObject obj)
	{
		obj.GetComponent<ExplorersRankAwardItem> ().Init (m_JsData[index]);
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward (this.gameObject, null);
	}
}
