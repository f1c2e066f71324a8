/*
 * Shows the anger-buff window: three buff offers from the server, each bought with anger, behind a
 * cooldown timer, plus buying anger, clearing the cooldown and refreshing the offers. OnLoad
 * requests the buffer list, and OnGetBuffer fills the three slots from the response, which it
 * keeps in m_JsData for the exchange and clear handlers to read later. SetT starts a countdown
 * that Update recomputes every frame from real time and formats with ShowTime. A refresh while the
 * cooldown button is visible goes through the clear-cooldown dialog first, and m_bRefresh tells
 * OnAckClear to reload the offers once clearing succeeds.
 */
using System;
using UnityEngine;
using LitJson;

public class AngerMain : UIWindow {
	public StringIDLabel m_labelContent1;
	public StringIDLabel m_labelContent2;
	public StringIDLabel m_labelContent3;
	public UILabel m_labelCount1;
	public UILabel m_labelCount2;
	public UILabel m_labelCount3;
	public UISprite m_spriteBtn1;
	public UISprite m_spriteBtn2;
	public UISprite m_spriteBtn3;
	public UITexture m_texBuff1;
	public UITexture m_texBuff2;
	public UITexture m_texBuff3;
	public UILabel m_labelAnger;
	public GameObject m_objBtnTimeAdd;
	public UITexture m_TexBuff;

	/// <summary>
	/// Real-time stamp taken when the countdown was last started; Update measures elapsed seconds
	/// from it.
	/// </summary>
	private float  m_fSTime;
	private int m_n32Time;
	/// <summary>
	/// Cooldown seconds at the moment of m_fSTime; m_n32Time is the remaining count derived from it
	/// each frame.
	/// </summary>
	private int m_n32Total;
	public UILabel m_labelTime;
	private string m_strBuffTip = "";
	private JsonData m_JsData;
	/// <summary>
	/// Set by OnClickRefresh when the cooldown must be cleared before refreshing; OnAckClear resets
	/// it and then sends the refresh request.
	/// </summary>
	private bool m_bRefresh;

	protected override void OnLoad (UISystem.Navigation op)
	{
		// The loading state stays on until OnGetBuffer calls OnLoadOK.
		op.startLoading = true;
		GameServer.Instance.Request ("dungeon.php?do=Buffer", null, OnGetBuffer);
	}
	
	private void OnGetBuffer(GameServer.Response res) {
		// Loading ends before the result check so a failed request does not leave the window stuck
		// loading; on failure the window navigates back.
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		m_JsData = res.Data;
		// Buffers must hold at least three entries; entries 0, 1 and 2 map to slots 1, 2 and 3.
		m_labelContent1.text = m_JsData["Buffers"][0]["Content"].ToString();
		m_labelCount1.text = m_JsData["Buffers"][0]["Anger"].ToString();
		m_labelContent2.text = m_JsData["Buffers"][1]["Content"].ToString();
		m_labelCount2.text = m_JsData["Buffers"][1]["Anger"].ToString();
		m_labelContent3.text = m_JsData["Buffers"][2]["Content"].ToString();
		m_labelCount3.text = m_JsData["Buffers"][2]["Anger"].ToString();
		// Each slot image loads asynchronously from Imgs/anger/<BuffId>; if no texture comes back,
		// that image object is hidden and the id is logged.
		ResourceSystem.LoadAsync ("Imgs/anger/" + m_JsData["Buffers"][0]["BuffId"].ToString(), delegate(UnityEngine.Object texture) {
			m_texBuff1.mainTexture = texture as Texture;
			if(m_texBuff1.mainTexture == null)
			{
				m_texBuff1.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][0]["BuffId"].ToString() + " is Null");
			}
		});
		ResourceSystem.LoadAsync ("Imgs/anger/" + m_JsData["Buffers"][1]["BuffId"].ToString(), delegate(UnityEngine.Object texture) {
			m_texBuff2.mainTexture = texture as Texture;
			if(m_texBuff2.mainTexture == null)
			{
				m_texBuff2.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][1]["BuffId"].ToString() + " is Null");
			}
		});
		ResourceSystem.LoadAsync ("Imgs/anger/" + m_JsData["Buffers"][2]["BuffId"].ToString(), delegate(UnityEngine.Object texture) {
			m_texBuff3.mainTexture = texture as Texture;
			if(m_texBuff3.mainTexture == null)
			{
				m_texBuff3.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][2]["BuffId"].ToString() + " is Null");
			}
		});
		// BufferCd is the remaining cooldown in seconds; zero or less zeroes the counters and
		// hides the add-time button, and anything positive starts the countdown.
		if (int.Parse (m_JsData ["BufferCd"].ToString ()) <= 0) {
			m_n32Total = 0;
			m_n32Time = 0;
			m_objBtnTimeAdd.SetActive(false);
		}else{
			SetT(int.Parse (m_JsData ["BufferCd"].ToString ()));
		}
		// All three buttons are reset to red, clickable and not gray first, because this handler
		// also runs after a refresh and would otherwise keep a slot disabled from the previous
		// offer.
		m_spriteBtn1.spriteName = "button_rect_red";
		m_spriteBtn2.spriteName = "button_rect_red";
		m_spriteBtn3.spriteName = "button_rect_red";
		m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true;
		m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true;
		m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true;
		Common.setGrayColor(m_spriteBtn1.gameObject, false);
		Common.setGrayColor(m_spriteBtn2.gameObject, false);
		Common.setGrayColor(m_spriteBtn3.gameObject, false);
		// Each DisableBuff id is compared with the three slot ids; a match grays that button and
		// disables the BoxCollider on its parent, and ids that match no slot are ignored.
		for (int i = 0; i < m_JsData ["DisableBuff"].Count; i++) {
			if (m_JsData ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [0] ["BuffId"].ToString ()) {
				Common.setGrayColor(m_spriteBtn1.gameObject, true);
				m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
			} else if (m_JsData ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [1] ["BuffId"].ToString ()) {
				Common.setGrayColor(m_spriteBtn2.gameObject, true);
				m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
			} else if (m_JsData ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [2] ["BuffId"].ToString ()) {
				Common.setGrayColor(m_spriteBtn3.gameObject, true);
				m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
			}
		}
		// With no current-buff texture, or the placeholder texture of that name, the collider on
		// the current-buff icon's parent is disabled.
		if (m_TexBuff.mainTexture == null || m_TexBuff.mainTexture.name == "round_dangqianwujiacheng") {
				m_TexBuff.transform.parent.gameObject.GetComponent<BoxCollider> ().enabled = false;
		}
	}
	
	/// <summary>
	/// Sets remaining and total to t and stamps the real time, so Update counts down from t; a t of
	/// zero or less hides the button and shows 00:00:00.
	/// </summary>
	private void SetT(int t){
		m_n32Time = t;
		m_n32Total = t;
		m_fSTime = Time.realtimeSinceStartup;
		if(t > 0)
		{
			m_objBtnTimeAdd.SetActive(true);
			m_labelTime.text = ShowTime(t);
		}else{
			m_objBtnTimeAdd.SetActive(false);
			m_labelTime.text = "00:00:00";
		}
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS and drops the hours when they are zero. For example, 3725 gives
	/// 1, 2 and 5, so "01:02:05"; 125 gives "02:05"; 40000 gives "11:06:40".
	/// </summary>
	private string ShowTime(int t){
		string str = null;
		string[] strTime = new string[3];
		strTime[0] = (t / (60 * 60)).ToString();
		strTime[1] = (t % (60 * 60) / 60).ToString();
		strTime[2] = (t % (60 * 60) % 60).ToString();
		// When the hours are zero neither branch runs, so str is still null; the later += works
		// because string concatenation treats null as empty.
		if(strTime[0].Length >= 2)
		{
			str = strTime[0].ToString() + ":";
		}else if(strTime[0] != "0" && strTime[0].Length == 1)
		{
			str = "0" + strTime[0].ToString() + ":";
		}
		if(strTime[1].Length == 2)
		{
			str += strTime[1].ToString() + ":";
		}else{
			str += "0" + strTime[1].ToString() + ":";
		}
		if(strTime[2].Length == 2)
		{
			str += strTime[2].ToString();
		}else{
			str += "0" + strTime[2].ToString();
		}
		return str;
	}

	private void Update(){
		// Remaining time is the total minus the real seconds elapsed, truncated: a total of 90
		// with 30.7 s elapsed gives (int)59.3 = 59.
		m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));
		if(m_n32Time > 0)
		{
			m_labelTime.text = ShowTime(m_n32Time);
		}else{
			// Zeroing the total means later frames compute a negative value and stay in this
			// branch, so the display holds at 00:00:00.
			m_n32Total = 0;
			m_n32Time = 0;
			m_objBtnTimeAdd.SetActive(false);
			m_labelTime.text = "00:00:00";
		}
	}

	/// <summary>
	/// DungeonBattle.OnClickAnger passes the current buff's texture name here. A null id clears the
	/// icon and leaves the collider and tip unchanged; otherwise the collider is enabled, the tip
	/// is stored for OnClickBuffShow, and the image loads asynchronously.
	/// </summary>
	public void SetBuffShow(string buffid, string tip)
	{
		if (buffid == null) {
			m_TexBuff.mainTexture = null;
			return;
		}
		m_TexBuff.transform.parent.gameObject.GetComponent<BoxCollider> ().enabled = true;
		m_strBuffTip = tip;
		ResourceSystem.LoadAsync ("Imgs/anger/" + buffid, delegate(UnityEngine.Object texture) {
			m_TexBuff.mainTexture = texture as Texture;
			if(m_TexBuff.mainTexture == null)
			{
				DebugLog.Log("header pic " + buffid + " is Null");
			}
		});
	}

	private void OnClickBuffShow(){
		// Opens a message box showing the tip stored by SetBuffShow.
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", 
		                                    delegate(UIMessageBox layer) {
			AlphaBox box = layer.GetComponent<AlphaBox>();
			box.setInfoText(m_strBuffTip);
			box.setHintsID("dialog_sclose");
		});
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward (gameObject, null);
	}

	private void OnClickAdd()
	{
		// Opens a confirmation dialog whose answer comes back through OnBuy.
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
			box.Init("buyAngerTips");
			box.SetCallback(OnBuy);
		});
	}

	private void OnBuy(int ret)
	{
		// Only a result of 1 sends the purchase; any other value does nothing.
		if(ret == 1)
		{
			GameServer.Instance.Request("dungeon.php?do=BuyAnger", null, OnAckBuy);
			UISystem.Instance.StartLoading(gameObject);
		}
	}

	private void OnAckBuy(GameServer.Response res) {
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			return;
		}
		// The response Cash is subtracted from the local balance as the amount spent, and Anger
		// replaces the displayed anger total.
		UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
		m_labelAnger.text = res.Data["Anger"].ToString();
	}

	private void OnClickExchange1()
	{
		// Each exchange button sends its slot's id, its content (shown as the tip once bought) and
		// its anger cost, all read from m_JsData.
		OnExchange (m_JsData ["Buffers"] [0] ["BuffId"].ToString (), m_JsData ["Buffers"] [0] ["Content"].ToString (), int.Parse (m_JsData ["Buffers"] [0] ["Anger"].ToString ()));
	}

	private void OnClickExchange2()
	{
		OnExchange (m_JsData ["Buffers"] [1] ["BuffId"].ToString (), m_JsData ["Buffers"] [1] ["Content"].ToString (), int.Parse (m_JsData ["Buffers"] [1] ["Anger"].ToString ()));
	}

	private void OnClickExchange3()
	{
		OnExchange (m_JsData ["Buffers"] [2] ["BuffId"].ToString (), m_JsData ["Buffers"] [2] ["Content"].ToString (), int.Parse (m_JsData ["Buffers"] [2] ["Anger"].ToString ()));
	}

	private void OnExchange(string id, string tip, int anger)
	{
		WWWForm form = new WWWForm();
		form.AddField("BuffId",id);
		// On success, every slot listed in the response's DisableBuff becomes black, gray and
		// unclickable, and the bought buff becomes the current-buff icon.
		GameServer.Instance.Request("dungeon.php?do=BuyBuffer", form, delegate(GameServer.Response res) {
			UISystem.Instance.OnLoadOK (gameObject);
			if (res.NetError || !res.Success) {
				return;
			}
			for (int i = 0; i < res.Data["DisableBuff"].Count; i++) {
				if (res.Data ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [0] ["BuffId"].ToString ()) {
					m_spriteBtn1.spriteName = "black";
					m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
					Common.setGrayColor(m_spriteBtn1.gameObject, true);
				} else if (res.Data ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [1] ["BuffId"].ToString ()) {
					m_spriteBtn2.spriteName = "black";
					m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
					Common.setGrayColor(m_spriteBtn2.gameObject, true);
				} else if (res.Data ["DisableBuff"] [i].ToString () == m_JsData ["Buffers"] [2] ["BuffId"].ToString ()) {
					m_spriteBtn3.spriteName = "black";
					m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
					Common.setGrayColor(m_spriteBtn3.gameObject, true);
				}
			}
			SetBuffShow (id, tip);
			// The anger total lives only in the label text, so the cost is taken from the parsed
			// label: a label of 50 and a cost of 20 shows 30.
			m_labelAnger.text = (int.Parse (m_labelAnger.text) - anger).ToString ();
		});
		// Loading starts after the request is queued; the response callback ends it.
		UISystem.Instance.StartLoading(gameObject);
	}

	private void OnClickClear()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
			// The price is the remaining seconds split into CdTime blocks, rounded up, times
			// CdCash. For example, 250 s with a CdTime of 100 and a CdCash of 5 gives 2 + 1 = 3
			// blocks, so 15. The value uses m_n32Time at the moment the dialog opens.
			string[] strs = new string[] { ((m_n32Time / int.Parse(m_JsData["CdTime"].ToString()) + ((m_n32Time % int.Parse (m_JsData["CdTime"].ToString())) == 0 ? 0 : 1)) * int.Parse(m_JsData["CdCash"].ToString())).ToString(), null };
			box.Init("clearBufferCDDesc$0", strs);
			box.SetCallback(OnClear);
		});
	}

	private void OnClear(int ret)
	{
		if(ret == 1)
		{
			GameServer.Instance.Request("dungeon.php?do=ClearBufferCd", null, OnAckClear);
			UISystem.Instance.StartLoading(gameObject);
		}
	}

	private void OnAckClear(GameServer.Response res) {
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			return;
		}
		// Response Cash is the amount spent; SetT(0) then stops the countdown and hides the
		// add-time button.
		UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
		SetT (0);
		// A refresh that was waiting on the cooldown is sent only after clearing succeeds, and
		// OnGetBuffer handles its response.
		if (m_bRefresh) {
			m_bRefresh = false;
			GameServer.Instance.Request ("dungeon.php?do=RefreshBuffer", null, OnGetBuffer);
			UISystem.Instance.StartLoading(gameObject);
		}
	}

	private void OnClickRefresh()
	{
		// A visible add-time button means the cooldown is still running, so the refresh must first
		// go through the paid clear.
		if (m_objBtnTimeAdd.activeSelf) {
			m_bRefresh = true;
			OnClickClear();
		} else {
			GameServer.Instance.Request ("dungeon.php?do=RefreshBuffer", null, OnGetBuffer);
			UISystem.Instance.StartLoading(gameObject);
		}
	}
}
