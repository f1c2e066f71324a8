/*
 * Shows the Devil Trials ranking list. On load it requests entries starting at rank 0, m_n32Amount
 * of them (10 by default), from the endpoint of the current mode. It then hands the Ranks array to
 * a ListCycle, which calls responseGetRanks to fill each row.
 */
using UnityEngine;
using LitJson;
using System;

public class DevilTrialsRanks : UIWindow 
{
	
	/// <summary>
	/// Number of rank entries requested per call.
	/// </summary>
	public int m_n32Amount = 10;
	public UITexture title;
	public UITexture new_title;

    LitJson.JsonData m_pobjRankAwards;
    LitJson.JsonData m_pobjWinAward;
    LitJson.JsonData m_pobjHonorAwards;

	LitJson.JsonData jdata;
	
	ListCycle lc;
	
	protected override void OnLoad(UISystem.Navigation op) {
		op.startLoading = true;
		NetSGetRanks(0);
	}
	
	/// <summary>
	/// Stores the award data handed in by the window that opens this one.
	/// </summary>
	public void Init(LitJson.JsonData rankAwards, LitJson.JsonData winAward, LitJson.JsonData honorAwards) {
		m_pobjRankAwards = rankAwards;
		m_pobjWinAward = winAward;
		m_pobjHonorAwards = honorAwards;
	}
	
	private void NetSGetRanks(int index){
		WWWForm form = new WWWForm();
		form.AddField("StartRank",index);
		form.AddField("Amount",m_n32Amount);
		if(!MainInterface.Instace.isOldDevil)
		{
			title.gameObject.SetActive(false);
			new_title.gameObject.SetActive(true);
			GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_RANK,form,NetRGetRanks);
		}
		else
		{
			title.gameObject.SetActive(true);
			new_title.gameObject.SetActive(false);
			GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_RANK,form,NetRGetRanks);
		}
	}
	
	/// <summary>
	/// Row callback from ListCycle, where id indexes the cached Ranks array.
	/// </summary>
	private void responseGetRanks(int id, GameObject go) {
		DevilTrialsRankingElement script = go.GetComponent<DevilTrialsRankingElement>();
		DevilTrialsRankUser rankUser = new DevilTrialsRankUser(jdata[id]);
		script.SetRank(rankUser);
	}
	
	void NetRGetRanks(GameServer.Response ret){
		UISystem.Instance.OnLoadOK(gameObject);
		Debug.Log(ret.ToJson());
		// On failure the loading state ends, but the list is not initialized.
		if (ret.Success){
			jdata = ret.Data["Ranks"];
			lc = GetComponent<ListCycle>();
			lc.Init(jdata.Count, responseGetRanks);
		}
	}
	
	void OnAwards() {
		UISystem.Instance.CreateWindow("GUI/DevilTrials/RankDevilTrialsAwards");
	}

	void OnReturn() {
		UISystem.Instance.Backward(gameObject);
	}
}
