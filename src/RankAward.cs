/*
 * Lists the rank rewards from the Award request, building one RankAwardTarget row per Awards entry
 * through ListCycle. m_labelCurFoor is public so the window that opens this one can write the
 * player's floor into it.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class RankAward : UIWindow  {
	public UIGrid m_objGrids;
	public ListCycle m_Cycle;
	public UILabel m_labelCurFoor;
	private JsonData m_JsData;
	protected override void OnLoad (UISystem.Navigation op) {
		op.startLoading = true;
		GameServer.Instance.Request ("dungeon.php?do=Award", null, OnGetRank);
	}

	private void OnGetRank(GameServer.Response res){
		UISystem.Instance.OnLoadOK (gameObject);
		if (!res.Success || res.NetError) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		m_JsData = res.Data ["Awards"];
		m_Cycle.Init (res.Data ["Awards"].Count, Callback);
	}
	
	private void Callback(int index,GameObject obj){
		obj.GetComponent<RankAwardTarget> ().Init (m_JsData [index]);
	}
	
	private void OnClickBack(){
		UISystem.Instance.Backward (gameObject, null);
	}

}
