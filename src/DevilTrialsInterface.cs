/*
 * Drives the main Devil Trials screen in one of two modes, chosen by
 * MainInterface.Instace.isOldDevil, and each mode has its own request endpoints and currency
 * widgets. Loading, refresh, sweep and the end of a fight chain all request the default trials
 * data again. OnGetDevilTrialsData renders that data into labels, the boss HP bar and icons, and
 * caches the card and rune ids of each team group. A fight request returns a list of battles that
 * OnDoingBattle plays one at a time, and OnBattleResult schedules the next battle on the following
 * tick. Every request that starts a loading indicator ends it with OnLoadOK in its callback.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class DevilTrialsInterface : UIWindow {
	public StringIDLabel txt_layerId;
	public UILabel txt_stoneNum;
	public UILabel txt_medalNum;
	public StringIDLabel txt_limitRace;
	public UILabel txt_overTime;
	public UILabel txt_slzzNum;
	public UILabel txt_devilName;
	public UILabel txt_powerValue;
	public UILabel tex_ryzzNum;
	
	public UIButton btn_exchange;
	
	public UIButton btn_rank;
	public UIButton btn_buff;
	public UIButton btn_return;
	public UIButton btn_rule;
	public UIButton btn_shop;
	public UIButton btn_root;
	public UIButton btn_lineUp;
	public UIButton btn_fight;
	public UIButton btn_battle;
	public UIButton btn_old_battle;
	
	public UITexture img_devilIcon;
	public UITexture img_teamIcon1;
	public UITexture img_teamIcon2;
	public UITexture img_teamIcon3;

	public UITexture img_moshenshilian;
	public UITexture img_moshensinue;

	public StringIDLabel[] m_strlabTeamNames;
	
	public UISprite img_hp;
	public UISprite img_hpBar;
	
	public GameObject ruleInfo;
	public StringIDLabel m_strRuleInfo;

	public GameObject m_obj_stone;
	public GameObject m_obj_medal;
	public GameObject m_obj_yellow;
	public GameObject m_obj_purple;

	/// <summary>
	/// Holds the last default-data response. setCurrentBuff writes into it, and
	/// DevilTrialsMaterialItem adjusts its currency fields after an exchange.
	/// </summary>
	public JsonData data;
	
	/// <summary>
	/// For each team group, the UserCardId and UserRuneId lists are built in OnGetDevilTrialsData
	/// and handed to the configure window together with groupId. They stay null until the first
	/// successful load.
	/// </summary>
	List<string>[] peakCards;
	List<string>[] peakRunes;
	string[] groupId;
	
	/// <summary>
	/// Current purchase price as text. It is shown in the buy prompt, subtracted from Cash after a
	/// purchase, then replaced by the next price the server sends.
	/// </summary>
	public string price;

	/// <summary>
	/// Battle list from the last fight request, and the index of the next battle to play. Both are
	/// reset once every entry has been played.
	/// </summary>
	JsonData fightData = null;
	int round = 0;

	/// <summary>
	/// When set, the next OnRefresh fetches the trials data again. It is cleared on load and after
	/// each refetch.
	/// </summary>
	public bool Changed { get; set; }
	
	/// <summary>
	/// Toggles the mode-specific widgets before requesting data. op.startLoading keeps the loading
	/// state up until OnGetDevilTrialsData calls OnLoadOK.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op) {
		if(!MainInterface.Instace.isOldDevil)
		{
			m_strRuleInfo.stringID = "ui_devilTrials_devilTrialsWordExplainNew";
			m_obj_stone.gameObject.SetActive(false);
			m_obj_purple.gameObject.SetActive(false);

			m_obj_medal.gameObject.SetActive(true);
			m_obj_yellow.gameObject.SetActive(true);

			btn_root.gameObject.SetActive(false);
			btn_battle.gameObject.SetActive(true);
			btn_old_battle.gameObject.SetActive(false);
			img_moshenshilian.gameObject.SetActive(false);
			img_moshensinue.gameObject.SetActive(true);

			GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
		}
		else
		{
			m_strRuleInfo.stringID = "ui_devilTrials_devilTrialsWordExplain";
			btn_root.gameObject.SetActive(true);
			m_obj_stone.gameObject.SetActive(true);
			m_obj_purple.gameObject.SetActive(true);
			
			m_obj_medal.gameObject.SetActive(false);
			m_obj_yellow.gameObject.SetActive(false);
			btn_battle.gameObject.SetActive(false);
			img_moshenshilian.gameObject.SetActive(true);
			img_moshensinue.gameObject.SetActive(false);

			GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
		}
		op.startLoading = true;
		Changed = false;
		// Team name labels get 1-based numbers, so the first label is formatted with "1".
		for (int i = 0, count = m_strlabTeamNames.Length; i < count; ++i) {
			m_strlabTeamNames[i].Format(new string[]{(i+1).ToString()});
		}

	}
	
	protected override void OnRefresh(UISystem.Navigation op)
	{
		// Refetches only when flagged, so returning to this window otherwise keeps the data
		// already shown.
		if (Changed) {
			UISystem.Instance.StartLoading(gameObject);
			if(!MainInterface.Instace.isOldDevil)
			{
				GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
			}
			else
			{
				GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
			}
			Changed = false;
		}
	}
	void onQuickBattleClick(){
		UISystem.Instance.StartLoading(gameObject);
		// The sweep endpoint depends on the mode. OnGetQuickBattle shows the result window and
		// then refreshes the screen.
		if(!MainInterface.Instace.isOldDevil)
		{
			GameServer.Instance.Request("NewBoss.php?do=Sweep", null, OnGetQuickBattle);
		}
		else
		{
			GameServer.Instance.Request("bosstower.php?do=Sweep", null, OnGetQuickBattle);
		}
	}
	
	void OnGetQuickBattle( GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		// A failed sweep response closes this window.
		if (res.Success==false) {
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// The sweep result prefab is parented under this window with unit scale at local z -100,
		// then initialized with the raw response data.
		GameObject resultobj = GameObject.Instantiate(ResourceSystem.Load("GUI/Arena/Dungeon/ShowSweepResult") as GameObject);
		resultobj.transform.parent = gameObject.transform;
		resultobj.transform.localScale = Vector3.one;
		resultobj.transform.localPosition = new Vector3(0, 0, -100);
		ShowSweepResult result = resultobj.GetComponent<ShowSweepResult>();
		result.Init(res.Data);
		// Requests the trials data again after the sweep result is shown.
		RefalshInterface();
	}
	
	public void RefalshInterface() {
		UISystem.Instance.StartLoading(gameObject);
		if(!MainInterface.Instace.isOldDevil)
		{
			GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
		}
		else
		{
			GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
		}

	}
	
	void OnGetDevilTrialsData( GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		// A failed response navigates back out of this window, just as a failed sweep does.
		if (res.Success == false) {
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// Hides the rule panel in case it was open when the refresh arrived.
		ruleInfo.SetActive(false);
		data = res.Data;
		// New mode reads Price, GuardianMedal and EvidenceGlory, while old mode reads TrialStone
		// and TrialCoins, so each response must carry the fields of its own mode.
		if(!MainInterface.Instace.isOldDevil)
		{
			price = data["Price"].ToString();
			txt_medalNum.text = data["GuardianMedal"].ToString();
			tex_ryzzNum.text = data["EvidenceGlory"].ToString();
		}
		else
		{
			txt_stoneNum.text = data["TrialStone"].ToString();
			txt_slzzNum.text = data["TrialCoins"].ToString();
		}

		txt_layerId.Format(new string[]{data["CurrentLayer"].ToString()});
		// Sets first text for the power label. It is overwritten with current/max HP when the boss
		// card is found.
		txt_powerValue.text = data["CurrentLayer"].ToString();
		
		// Race must be 1 to 5 because it is shifted to a 0-based index into these five UI string
		// keys. For example, Race 3 selects the third key.
		string[] racestr = new string[]{"王国","森林","荒蛮","地狱","魔族"};
		int racenum = int.Parse(data["Race"].ToString()) - 1;

		txt_limitRace.Format(new string[]{LanguageSystem.Instance.IDTable.GetUIString(racestr[racenum])});
		
		string bossid = data["CurrentBoss"]["BossCardId"].ToString();
		CardData bossdata = Singleton<CardDataBase>.Instance.GetCardForID(bossid);
		if (bossdata != null) {
			txt_devilName.text = bossdata.CardName;
			float bosscrhp = float.Parse(data["CurrentBoss"]["BossCurrentHp"].ToString());
			float bossallhp = float.Parse(data["CurrentBoss"]["BossHp"].ToString());
			txt_powerValue.text = bosscrhp.ToString()+"/"+bossallhp.ToString();
			
			// Scales the HP fill to the bar width minus 5, times the HP fraction. With a bar
			// x-scale of 305 and 500 of 1000 HP, the fill x-scale becomes 150.
			img_hp.transform.localScale = new Vector3((img_hpBar.transform.localScale.x-5) * bosscrhp / bossallhp
			                                          , img_hp.transform.localScale.y, img_hp.transform.localScale.z);
			// The icon stays hidden until its texture has loaded.
			img_devilIcon.gameObject.SetActive(false);
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(bossdata.CardId,"0"),(Object texture) => {
				img_devilIcon.mainTexture = texture as Texture;
				img_devilIcon.gameObject.SetActive(true);
			});
		}
		else {
			Debug.LogError("Could not find Boss.");
		}
		// Each team slot is hidden first and shown only once the head image of its group's first
		// card loads. Slots whose group has no cards, or that lie beyond the group count, stay
		// hidden.
		UITexture[] uits = new UITexture[]{img_teamIcon1,img_teamIcon2,img_teamIcon3};
		for(int i = 0, count = uits.Length; i < count; ++i) {
			uits[i].gameObject.SetActive(false);
			if(i < data["CardGroup"].Count) {
				JsonData card = data["CardGroup"][i];
				if(card["Cards"].Count > 0) {
					string path = Common.GetCardHeadPath(card["Cards"][0]["CardId"].ToString(),"0");
					// A copy is needed for each iteration because all the lambdas share the
					// for-loop variable. Without it, every callback would see i == 3, and the
					// bounds check would skip them all.
					int index = i;
					ResourceSystem.LoadAsync(path, (Object texture) => {
						if(index < uits.Length) {
							uits[index].mainTexture = texture as Texture;
							uits[index].gameObject.SetActive(true);
						}
					});
				}
			}
		}
		groupId = new string[data["CardGroup"].Count];
		peakCards = new List<string>[data["CardGroup"].Count];
		peakRunes = new List<string>[data["CardGroup"].Count];
		// This loop reads groups by the string keys "1", "2" and so on, while the icon loop above
		// indexes them by position. The response must therefore key its groups in that order.
		for(int i = 0, count = data["CardGroup"].Count; i < count; ++i) {
			string gid = (i+1).ToString();
			groupId[i] = gid;
			peakCards[i] = new List<string>();
			int cardcount = data["CardGroup"][gid]["Cards"].Count;
			for(int j = 0; j < cardcount; ++j) {
				peakCards[i].Add(data["CardGroup"][gid]["Cards"][j]["UserCardId"].ToString());
			}
			
			peakRunes[i] = new List<string>();
			cardcount = data["CardGroup"][gid]["Runes"].Count;
			for(int j = 0; j < cardcount; ++j) {
				peakRunes[i].Add(data["CardGroup"][gid]["Runes"][j]["UserRuneId"].ToString());
			}
		}
		// The expiry text is the localized overTime label, a colon, and then the raw OverDate
		// value.
		txt_overTime.text = LanguageSystem.Instance.IDTable.GetUIString("overTime") + ":"+data["OverDate"].ToString();
		// Applies the buff from this response. setCurrentBuff also stores it back into data.
		setCurrentBuff(data["CurrentGain"]);
	}
	/// <summary>
	/// Shows the base card of the current boss, so data must already be loaded.
	/// </summary>
	public void openDevilDetailInfo() {
		CardRuneDetailsWindow.ShowBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(data["CurrentBoss"]["BossCardId"].ToString()),0,"","",0,0);
	}
	/// <summary>
	/// Replaces CurrentGain in the cached data with the given gain. The no-buff marker is shown by
	/// default and is swapped for the icon only when the gain and its GainId are both present.
	/// </summary>
	public void setCurrentBuff(JsonData d) {
		data["CurrentGain"] = d;
		UITexture currentBuffIcon = btn_buff.transform.Find("bg").GetComponent<UITexture>();
		GameObject nobuffobj = btn_buff.transform.Find("nobuff").gameObject;
		nobuffobj.SetActive(true);
		currentBuffIcon.gameObject.SetActive(false);
		if (data["CurrentGain"] != null && data["CurrentGain"]["GainId"] != null) {
			nobuffobj.SetActive(false);
			currentBuffIcon.gameObject.SetActive(true);
			ResourceSystem.LoadAsync("Imgs/anger/"+data["CurrentGain"]["GainId"]?.ToString(),(Object texture) => {
				currentBuffIcon.mainTexture = texture as Texture;
			});
		}
	}
	/// <summary>
	/// Label setter that DevilTrialsMaterialItem calls after an exchange to show the reduced
	/// balance.
	/// </summary>
	public void setTrialCoins(JsonData d) {
		txt_slzzNum.text = d.ToString();
	}
	/// <summary>
	/// Label setter that DevilTrialsMaterialItem calls in new mode to show the reduced
	/// EvidenceGlory.
	/// </summary>
	public void setTrialProp(JsonData d) {
		tex_ryzzNum.text = d.ToString();
	}
	/// <summary>
	/// Opens the team configuration with the id lists cached from the last load and a reference
	/// back to this window.
	/// </summary>
	void OnUpdateGroupButton() {
		Debug.Log("OnUpdateGroupButton");
		UISystem.Instance.CreateWindow("GUI/DevilTrials/DevilTrialsConfigure",delegate (UIWindow layer) {
			layer.GetComponent<DevilTrialsConfigure>().Init(peakCards,peakRunes,groupId,this);
		});
	}
	void OnFightButton() {
		UISystem.Instance.StartLoading(gameObject);
		if(!MainInterface.Instace.isOldDevil)
		{
			GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_FIGHT, null, startFight);
		}
		else
		{
			GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_FIGHT, null, startFight);
		}
	}
	
	void startFight(GameServer.Response res) {
		UISystem.Instance.OnLoadOK(gameObject);
		if (res.Success == false) {
			// A failed fight request leaves the previous fight state untouched and starts nothing.
			return;
		}
		// Stores the battle list and starts playback from the first entry.
		round = 0;
		fightData = res.Data;
		OnDoingBattle();
	}
	
	void OnDoingBattle() {
		// fightData is null when no fight is in progress, for example after the chain has
		// finished.
		if (fightData == null) {
			return;
		}
		
		// After the last battle the trials data is fetched again and the fight state is reset. For
		// a list of three battles, this happens on the fourth call.
		if (round >= fightData.Count) {
			UISystem.Instance.StartLoading(gameObject);
			if(!MainInterface.Instace.isOldDevil)
			{
				GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
			}
			else
			{
				GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsData);
			}
			round = 0;
			fightData = null;
			return;
		}
		
		// Each entry is wrapped in a Response and handed to the battle ground, which reports back
		// through OnBattleResult.
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround",delegate(UIWindow layer) {
			BattleGroundBase battleGround = layer.GetComponent<BattleGroundBase>();
			GameServer.Response retTemp = new GameServer.Response();
			retTemp.Init(fightData[round]);
			battleGround.StartDevilTrialsBattle(retTemp, OnBattleResult);
		});
		// Advances the index so that the next OnDoingBattle call moves on to the following entry.
		round++;
	}

	void OnBattleResult(bool bWin, JsonData result) {
		// A null result ends the sequence here without scheduling another battle.
		if(result == null) {
			return;
		}
		
		// User and coin data are updated only when the result carries both User and Award.
		if ( result.Contains("User")&& result.Contains("Award") ) {
			int newLevel = int.Parse(result["User"]["Level"].ToString());
			// A higher level triggers a full user info request. The exp values below are updated
			// locally in either case.
			if(newLevel > UserData.Instance.Info.Level) { // 等级提升了
				UserData.Instance.RequestUserInfo();
			}
			UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
			UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());
			long nextExp = 0;
			// NextExp falls back to 0 when its value does not parse.
			long.TryParse(result["User"]["NextExp"].ToString(),out nextExp);
			UserData.Instance.Info.NextExp = nextExp;
			
			UserData.Instance.Info.Coins += long.Parse(result["Award"]["Coins"].ToString());
		}
		// The next battle starts on the following tick rather than from inside this callback.
		GameClient.Instance.NextTick(OnDoingBattle);
	}
	void OnClickBuyProp() {
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer){
			AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
			box.Init ("Explorers_BuyRyzz",new string[]{price});
			box.SetCallback(delegate(int result) {
				// Only the agree result, 1, sends the purchase request.
				if(result == 1) {
					UISystem.Instance.StartLoading(gameObject);
					GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_BUY_TRIALSTONE, null, Onbuyenergy);
				}
			});
		});
	}
	void Onbuyenergy( GameServer.Response res) {
		UISystem.Instance.OnLoadOK(gameObject);
		if (res.Success == false) {
			return;
		}
		// The medal label shows the TrialStone value from the response.
		txt_medalNum.text = res.Data["TrialStone"].ToString();
		// The old price is subtracted before it is replaced. With price "20" and 100 Cash, Cash
		// becomes 80 and price takes the next value from the response.
		UserData.Instance.Info.Cash = UserData.Instance.Info.Cash - int.Parse(price);
		price = res.Data["Price"].ToString();
	}
	
	void OnExchangeButton() {
		UISystem.Instance.CreateWindow("GUI/DevilTrials/DevilTrialsShopInterface");
	}
	
	void OnRankButton() {
		UISystem.Instance.CreateWindow("GUI/DevilTrials/DevilTrialsRanks");
	}
	
	void OnBuffButton() {
		UISystem.Instance.CreateWindow("GUI/DevilTrials/BuffStatusInterface");
	}
	
	void OnShopButton() {
		UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate(UIWindow layer) {
			layer.GetComponent<UIStoreNew>().OnClickKapai();
		});
	}
	
	void OnRuleButton() {
		// The rule panel is an overlay toggled in place, and every successful data load hides it
		// again.
		ruleInfo.SetActive(true);
	}
	
	void OnRuleInfoConfirmButton() {
		ruleInfo.SetActive(false);
	}
	
	void OnBackButton() {
		UISystem.Instance.Backward(gameObject);
	}
}
