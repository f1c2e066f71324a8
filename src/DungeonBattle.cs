/*
 * Shows the dungeon floor list with the current buff, revive count, and entry points to battle,
 * the anger window and purchases. OnLoad and Result both request GetUserDungeon; OnUserDungeon
 * stores the floor conditions, user record and finished-boss list, and sets up the ListCycle,
 * whose UpdateCallback fills each floor row. The chosen floor in m_n32layer is set by rows through
 * SetLayer and read by OnClickBattle and OnClickHistory. After a battle, OnBattleResult applies
 * rewards and shows bonuses before Result reloads; returning from the anger window reloads through
 * m_bOpenAnger in OnRefresh.
 */
using System;
using UnityEngine;
using LitJson;

public class DungeonBattle : UIWindow {
	public UILabel m_labelCurFloor;
	public ListCycle m_Cycle;
	/// <summary>
	/// DungeonConditions array; UpdateCallback finds a floor's entry by its Layer field.
	/// </summary>
	JsonData m_JsData;
	private JsonData m_JsUser;
	string m_strCash;
	string[] m_strboss;
	/// <summary>
	/// Floor chosen in the list; it is 0 after each reload until a row calls SetLayer.
	/// </summary>
	private int m_n32layer;
	private string m_strBuffTip = "";
	public UITexture m_TexBuff;
	public StringIDLabel m_strlabelCount;
	private int m_n32Resurrect;

	/// <summary>
	/// Used when the response has no MaxLayer.
	/// </summary>
	private int maxLayer = 120;

	/// <summary>
	/// Set when the anger window is created, so the next OnRefresh reloads the dungeon once and
	/// then clears it.
	/// </summary>
	private bool m_bOpenAnger;

	protected override void OnLoad (UISystem.Navigation op)
	{
		op.startLoading = true;
		GameServer.Instance.Request ("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
	}

	protected override void OnRefresh (UISystem.Navigation op)
	{
		if (m_bOpenAnger) {
			Result(true);
			m_bOpenAnger = false;
		}
	}
	
	private void OnUserDungeon(GameServer.Response res) {
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		m_JsData = res.Data["DungeonConditions"];
		m_strCash = res.Data["RCash"].ToString();
		// CurrentLayer is taken as the last floor reached, and the next floor is shown: 5 shows 6
		// and gives the list 6 rows. At the top floor the label is hidden and no floor is added.
		int curLayer = int.Parse(res.Data["UserDungeon"]["CurrentLayer"].ToString());
		m_JsUser = res.Data["UserDungeon"];
		// The comma list, such as "3,6", is compared with 1-based floor numbers as strings.
		m_strboss = res.Data["UserDungeon"]["FinishedBoss"].ToString().Split(new char[]{','});
		if(res.Data.Contains("MaxLayer"))
		{
			maxLayer = int.Parse(res.Data["MaxLayer"].ToJson());
		}
		int remainLayer = maxLayer - 1;
		if(curLayer == maxLayer)
		{
			m_labelCurFloor.transform.parent.gameObject.SetActive(false);
		}else if(curLayer == remainLayer)
		{
			curLayer++;
			m_labelCurFloor.text = curLayer.ToString(); 
		}else{
			curLayer++;
			m_labelCurFloor.text = curLayer.ToString();
		}
		// A BuffId of "0" means no active buff, so the buff icon's parent is hidden.
		if(res.Data["BuffId"].ToString() == "0")
		{
			m_TexBuff.gameObject.transform.parent.gameObject.SetActive(false);
		}else{
			SetBuffShow(int.Parse(res.Data["BuffId"].ToString()), res.Data["Content"].ToString());
		}
		string[] strs = new string[1];
		m_n32Resurrect = int.Parse(res.Data["UserDungeon"]["Resurrection"].ToString());
		// A negative count selects the no-revives text, though the number is still formatted in.
		if (m_n32Resurrect < 0) {
			m_strlabelCount.stringID = "dungeonReviceNoTimes";
		} else {
			m_strlabelCount.stringID = "dungeonReviceTimes$0";
		}
		strs [0] = m_n32Resurrect.ToString ();
		m_strlabelCount.Format(strs);
		m_Cycle.Init (curLayer, UpdateCallback);
		m_Cycle.ScrolBottom ();
		SetLayer (curLayer);
	}

	/// <summary>
	/// index is zero-based, so the floor number is index + 1. A floor with a matching condition
	/// entry gets that data, and other floors get the other Init overload; each gets its boss flag
	/// from the finished list.
	/// </summary>
	private void UpdateCallback(int index, GameObject obj)
	{
		bool isBoss = false;
		for(int i = 0; i < m_strboss.Length; i++)
		{
			if(m_strboss[i] == (index + 1).ToString())
			{
				isBoss = true;
			}
		}
		for(int i = 0 ; i < m_JsData.Count; i++)
		{
			if(int.Parse(m_JsData[i]["Layer"].ToString()) == index + 1)
			{
				obj.GetComponent<Floors>().Init(m_JsData[i], index + 1, isBoss, SetLayer, int.Parse(m_JsUser["CurrentLayer"].ToString()), maxLayer);
				// Rows are reused while scrolling, so the selection mark is applied again whenever
				// the chosen floor's row is filled.
				if(index + 1 == m_n32layer)
				{
					obj.GetComponent<Floors>().Setlayer();
				}
				return;
			}
		}
		obj.GetComponent<Floors>().Init(index + 1, true, SetLayer, int.Parse(m_JsUser["CurrentLayer"].ToString()), maxLayer);
		if (index + 1 == m_n32layer) {
			obj.GetComponent<Floors>().Setlayer();
		}
	}

	private void SetLayer(int layer)
	{
		m_n32layer = layer;
	}

	public void SetBuffShow(int buffid, string tip)
	{
		m_TexBuff.transform.parent.gameObject.SetActive (true);
		m_strBuffTip = tip;
		ResourceSystem.LoadAsync ("Imgs/anger/" + buffid.ToString(), delegate(UnityEngine.Object texture) {
			m_TexBuff.mainTexture = texture as Texture;
			if(m_TexBuff.mainTexture == null)
			{
				DebugLog.Log("header pic " + buffid + " is Null");
			}
		});
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward (gameObject, null);
	}

	private void OnClickAnger()
	{
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/AngerMain", delegate(UIWindow layer) {
			// The anger value is copied into the window's label, which AngerMain later reduces
			// locally on each exchange.
			layer.GetComponent<AngerMain>().m_labelAnger.text = m_JsUser["Anger"].ToString();
			if(m_TexBuff.transform.parent.gameObject.activeSelf)
			{
				if(m_TexBuff.mainTexture == null)
				{
					// A visible icon without a texture passes null, which clears AngerMain's icon;
					// otherwise the loaded texture's name is passed as the buff id.
					layer.GetComponent<AngerMain>().SetBuffShow(null, m_strBuffTip);
				}else{
					layer.GetComponent<AngerMain>().SetBuffShow(m_TexBuff.mainTexture.name, m_strBuffTip);
				}
			}
			m_bOpenAnger = true;
		});
	}

	private void OnClickBuff(){
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", 
		                                    delegate(UIMessageBox layer) {
			AlphaBox box = layer.GetComponent<AlphaBox>();
			box.setInfoText(m_strBuffTip);
			box.setHintsID("dialog_sclose");
		});
	}

	private void OnClickAdd()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
			string[] strs = new string[] { m_strCash, null };
			box.Init("addResurrectionDesc$0", strs);
			box.SetCallback(OnBuy);
		});
	}

	private void OnBuy(int ret)
	{
		if(ret == 1)
		{
			GameServer.Instance.Request("dungeon.php?do=BuyResurrection", null, OnAckBuy);
			UISystem.Instance.StartLoading(gameObject);
		}
	}

	private void OnAckBuy(GameServer.Response res) {
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			return;
		}
		// Response Cash is the amount spent; NextCash becomes the price shown by the next
		// OnClickAdd.
		UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
		string[] strs = new string[1];
		// The revive count is updated locally rather than reloaded.
		m_n32Resurrect += 1;
		if (m_n32Resurrect < 0) {
			m_strlabelCount.stringID = "dungeonReviceNoTimes";
		} else {
			m_strlabelCount.stringID = "dungeonReviceTimes$0";
		}
		strs [0] = m_n32Resurrect.ToString ();
		m_strlabelCount.Format(strs);
		m_strCash = res.Data["NextCash"].ToString();
	}

	private void OnClickShop()
	{
		UISystem.Instance.CreateWindow ("GUI/Store/UIStoreNew", delegate(UIWindow layer) {
			layer.GetComponent<UIStoreNew>().OnClickKapai();
		});
	}

	private void OnClickCardGroup()
	{
		UISystem.Instance.CreateWindow ("GUI/CardGroup/CardGroup");
	}

	private void OnClickBattle()
	{
		UISystem.Instance.CreateWindow ("GUI/Battle/BattleGround", delegate(UIWindow layer) {
			layer.GetComponent<BattleGroundBase>().StartDungeonBattle(m_n32layer.ToString(), OnBattleResult);
		});
	}

	private void OnBattleResult(bool bWin, JsonData result)
	{
		// A null result returns without applying rewards or reloading.
		if (result == null) {
			return;
		}
		if (result.Contains ("Award") && result ["Award"].Contains ("Coins")) {
			UserData.Instance.Info.Coins += int.Parse (result ["Award"] ["Coins"].ToString ());
		}
		// Cash and Ticket are applied only when present, non-empty and nonzero, and each is also
		// queued for BonusShow.
		if (result.Contains ("Award") && result ["Award"].Contains ("Cash") && !String.IsNullOrEmpty (result ["Award"] ["Cash"].ToString ())
		    && int.Parse (result ["Award"] ["Cash"].ToString ()) != 0) {
			UserData.Instance.Info.Cash += int.Parse (result ["Award"] ["Cash"].ToString ());
			BonusShow.AddBonus ("Cash_" + result ["Award"] ["Cash"].ToString ());
		}
		if (result.Contains ("Award") && result ["Award"].Contains ("Ticket") && !String.IsNullOrEmpty (result ["Award"] ["Ticket"].ToString ())
		    && int.Parse (result ["Award"] ["Ticket"].ToString ()) != 0) {
			UserData.Instance.Info.Ticket += int.Parse (result ["Award"] ["Ticket"].ToString ());
			BonusShow.AddBonus ("Ticket_" + result ["Award"] ["Ticket"].ToString ());
		}
		// A higher level fetches the full user info; experience fields are overwritten from the
		// result either way.
		if (int.Parse(result ["User"] ["Level"].ToString ()) > UserData.Instance.Info.Level) {
			UserData.Instance.RequestUserInfo();
		}
		UserData.Instance.Info.Exp = long.Parse(result ["User"] ["Exp"].ToString ());
		UserData.Instance.Info.PrevExp = long.Parse(result ["User"] ["PrevExp"].ToString ());
		long nextExp = 0;
		// An unparsable NextExp leaves nextExp at 0.
		long.TryParse(result ["User"] ["NextExp"].ToString (), out nextExp);
		UserData.Instance.Info.NextExp = nextExp;
		string[] strs = new string[]{"", "", ""};
		if (result.Contains ("AwardCards")) {
			for (int i = 0; i < result["AwardCards"].Count; i++) {
				// Card ids not found in the database are skipped without a bonus entry.
				CardData card = Singleton<CardDataBase>.Instance.GetCardForID (result["AwardCards"] [i].ToString ());
				if (card != null) {
					if (card.Star >= Common.Elite_Star_For_Share) {
						strs [0] = card.Star.ToString ();
						strs [1] = card.CardName;
						strs [2] = UserData.Instance.Info.InviteCode;
					}
					BonusShow.AddBonus ("Card_" + result ["AwardCards"] [i].ToString ());
				}
			}
		}
		if (result.Contains ("AwardChips")) {
			for (int i = 0; i < result["AwardChips"].Count; i++) {
				CardData chip = Singleton<CardDataBase>.Instance.GetCardForID (result["AwardChips"] [i]["ChipId"].ToString ());
				if (chip != null) {
					BonusShow.AddBonus ("CardChip_" + result ["AwardChips"] [i]["ChipId"].ToString () + "_" + result ["AwardChips"] [i]["Num"].ToString ());
				}
			}
		}
		// The reload waits until the queued bonuses have been shown.
		if(BonusShow.GetCount() == 0)
		{
			Result(bWin);
		}else{
			BonusShow.Show(delegate(int res) {
				Result(bWin);
			});
		}
	}

	private void Result(bool flag)
	{
		// Clears the chosen floor, then reloads the dungeon so OnUserDungeon rebuilds the list.
		m_n32layer = 0;
		GameServer.Instance.Request ("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
		UISystem.Instance.StartLoading(gameObject);
	}

	private void OnClickHistory()
	{
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/Records", delegate(UIWindow layer) {
			layer.GetComponent<Records>().Init(m_n32layer.ToString());
		});
		DebugLog.Log ("layer= " + m_n32layer.ToString());
	}
}
