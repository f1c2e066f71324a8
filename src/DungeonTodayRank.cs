/*
 * Shows today's ranking. OnLoad asks GetRankUsers for 50 entries starting at rank 1, and the Ranks
 * array is fed row by row into TodayRankTarget through ListCycle. The floor set by SetFloor is
 * copied into the award window's label when that window opens.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class DungeonTodayRank : UIWindow  {
	public UIGrid m_objGrids;
	public ListCycle m_Cycle;
	private string m_strCurFloor;
	private JsonData m_JsData;
	protected override void OnLoad (UISystem.Navigation op) {
		op.startLoading = true;
		WWWForm form = new WWWForm ();
		form.AddField ("Amount", 50);
		form.AddField ("StartRank", 1);
		GameServer.Instance.Request ("dungeon.php?do=GetRankUsers", form, OnGetTodayRank);
	}

	private void OnGetTodayRank(GameServer.Response res){
		UISystem.Instance.OnLoadOK (gameObject);
		if (!res.Success || res.NetError) {
			UISystem.Instance.Backward (gameObject,null);
			return;
		}
		m_JsData = res.Data ["Ranks"];
		m_Cycle.Init (res.Data ["Ranks"].Count, Callback);
	}
	
	/// <summary>
	/// ListCycle passes the row index and the row object; the index reads straight from the stored
	/// Ranks array.
	/// </summary>
	private void Callback(int index,GameObject obj){
		obj.GetComponent<TodayRankTarget> ().Init (m_JsData [index]);
	}
	public void SetFloor(string floor){
		m_strCurFloor = floor;
	}
	
	private void OnClickBack(){
		UISystem.Instance.Backward (gameObject, null);
	}
	
	private void OnClickRank(){
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/RankAward",(UIWindow arg) => {
			arg.GetComponent<RankAward>().m_labelCurFoor.text = m_strCurFloor;
		});
	}
	private void OnClickHistory(){
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/HistoryRank");
	}
}
