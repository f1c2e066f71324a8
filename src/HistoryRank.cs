/*
 * Loads the previous ranking with GetOldRank and lets ListCycle build one HistoryRankTarget row
 * per entry of Ranks, each bound by index to the stored array. A failed request closes the window.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class HistoryRank : UIWindow  {
	public UIGrid m_objGrids;
	public ListCycle m_Cycle;
	private JsonData m_JsData;
	protected override void OnLoad (UISystem.Navigation op) {
		op.startLoading = true;
		GameServer.Instance.Request ("dungeon.php?do=GetOldRank", null, OnGetRank);
	}

	private void OnGetRank(GameServer.Response res){
		UISystem.Instance.OnLoadOK (gameObject);
		if (!res.Success || res.NetError) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		m_JsData = res.Data ["Ranks"];
		m_Cycle.Init (res.Data["Ranks"].Count, Callback);
	}
	private void Callback(int index,GameObject obj){
		obj.GetComponent<HistoryRankTarget> ().Init (m_JsData [index]);
	}
	private void OnClickBack(){
		UISystem.Instance.Backward (gameObject, null);
	}
}
