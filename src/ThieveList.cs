/*
 * Lists the player's thieves and lets one be picked and fought. Loading or refreshing calls
 * RequestThieves. OnGetThieves then rebuilds the rows from UserData.Instance.Thieves, keeps the
 * current selection ID, and starts the cooldown from the response's Countdown. Rows report clicks
 * through OnClickThieve, which updates m_strSelectThief. OnFight opens the battle window for that
 * ID, and OnBattleResult applies the coin, experience and card awards.
 */
using UnityEngine;
using System;

public class ThieveList : UIWindow {
	public GameObject m_objThieveElement;
	public UIGrid m_Thieveparent;

	public TimeCountdown m_labelCDTime;

	/// <summary>
	/// ID of the highlighted thief. It survives list rebuilds, so a refresh keeps the same row
	/// selected; if that thief is no longer in the list, no row is highlighted.
	/// </summary>
	private string m_strSelectThief;

	protected override void OnLoad(UISystem.Navigation op) 
	{
		op.startLoading = true;
		NetSGetThieves();
	}

	protected override void OnRefresh(UISystem.Navigation op) 
	{
		UISystem.Instance.StartLoading(this.gameObject);
		NetSGetThieves();
	}

	private void OnRefreshList() {
		UISystem.Instance.StartLoading(this.gameObject);
		NetSGetThieves();
	}

	private void NetSGetThieves() {
		UserData.Instance.RequestThieves();
	}

	private void OnGetThieves(GameServer.Response ret) {
		// On a network error or a failed response, the loading indicator is cleared and the window
		// goes back.
		if(ret.NetError || !ret.Success) {
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject);
			return ;
		}
		int i;
		for(i = 0; i < m_Thieveparent.transform.childCount; ++i) {
			Destroy(m_Thieveparent.transform.GetChild(i).gameObject);
		}
		// Destroy only takes effect at the end of the frame, so detaching the children empties the
		// grid at once, before the new rows are added.
		m_Thieveparent.transform.DetachChildren();
		int countdown;
		for(i = 0; i < UserData.Instance.Thieves.Count; ++i) {
			Thief thief = UserData.Instance.Thieves.Get(i);
			GameObject item = Instantiate(m_objThieveElement);
			item.transform.parent = m_Thieveparent.transform;
			item.transform.localPosition = new Vector3(0, 0, -1);
			item.transform.localScale = new Vector3(1, 1, 1);
			item.name = "Thieve_" + i.ToString();
			ThieveElement script = item.GetComponent<ThieveElement>();
			// The first thief is selected by default only when nothing is selected yet.
			if (i == 0 && string.IsNullOrEmpty(m_strSelectThief)) {
				m_strSelectThief = thief.ID;
			}
			script.setThief(thief, thief.ID.Equals(m_strSelectThief));
		}
		m_Thieveparent.repositionNow = true;

		countdown = Int32.Parse(ret.Data["Countdown"].ToString());
		m_labelCDTime.setTime(countdown);

		UISystem.Instance.OnLoadOK(this.gameObject);
	}

	private void OnBuyTime() {
		UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.ThievesTime, m_labelCDTime.NowTime);
	}

	private void OnBuyThievesTime(GameServer.Response ret) {
		if (ret.Success) {
			m_labelCDTime.setTime(0);
		}
	}

	private void OnFight() {
		if (string.IsNullOrEmpty(m_strSelectThief)) {
			return;
		}
		NetSThievesFight();
	}

	private void NetSThievesFight() {
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
			layer.GetComponent<BattleGroundBase>().StartThiefBattle(m_strSelectThief, OnBattleResult);
		});
	}
	
	private void OnBattleResult(bool bWin, LitJson.JsonData result) {
		if (result == null) {
			return ;
		}

		//battle result
		if (result.Contains("Award")) {
			if (result["Award"].Contains("Coins")) {
				// Coins are added to the cached total, while experience values are overwritten
				// with the server's values. A level that differs from the cached one triggers a
				// full user info request.
				UserData.Instance.Info.Coins += Int32.Parse(result["Award"]["Coins"].ToString());
			}
		}
		if (result.Contains("User")) {
			UserData.Instance.Info.Exp = Int64.Parse(result["User"]["Exp"].ToString());
			UserData.Instance.Info.PrevExp = Int64.Parse(result["User"]["PrevExp"].ToString());
			long nextExp = 0;
			Int64.TryParse(result["User"]["NextExp"].ToString(), out nextExp);
			UserData.Instance.Info.NextExp = nextExp;
			if (UserData.Instance.Info.Level != Int32.Parse(result["User"]["Level"].ToString())) {
				UserData.Instance.RequestUserInfo();
			}
		}

		if (bWin) {
			DebugLog.Log("----: " + result.ToJson());
			bool showCards = false;
			if (result.Contains("AwardCards")) {
				// Only card and chip awards whose ID exists in the card database are queued, and
				// the bonus window opens once if at least one was queued.
				for (int i = 0; i < result["AwardCards"].Count; ++i) {
					if (Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString()) != null) {
						showCards = true;
						BonusShow.AddBonus("Card_" + result["AwardCards"][i].ToString());
					}
				}
			}
			if (result.Contains("AwardChips")) {
				for (int i = 0; i < result["AwardChips"].Count; ++i) {
					if (Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString()) != null) {
						showCards = true;
						BonusShow.AddBonus("CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString());
					}
				}
			}
			if (showCards) {
				BonusShow.Show(null);
			}
		}
	}

	private void OnReturn() {
		UISystem.Instance.Backward(this.gameObject);
	}

	private void OnClickThieve(string id) {
		if (id.Equals(m_strSelectThief)) {
			return ;
		}
		if (!string.IsNullOrEmpty(m_strSelectThief)) {
			// The clicked row has already ungrayed itself, so the broadcast only tells the old row
			// to gray.
			transform.BroadcastMessage("OnCancelSelect", m_strSelectThief);
		}
		m_strSelectThief = id;
	}
}
