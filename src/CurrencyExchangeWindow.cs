/*
 * Shows the player's cash and gem balances with the current exchange offer from the server, and
 * lets the player confirm one cash-for-gem exchange. OnLoad starts the entry animation and
 * requests the user's currency info. OnCurrencyExchange fills the labels and caches the times,
 * cash and gem amounts that OnClickExchange posts back. After a successful exchange,
 * OnExchangeResult requests the info again, so the labels refresh through the same callback.
 * Separately, EnterAnimation schedules the two talk bubbles and then Talk, which types a localized
 * tip into m_labTip one character at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CurrencyExchangeWindow : UIWindow 
{
	public UILabel m_labUserCashNum;
	public UILabel m_labUserGemNum;
	public UILabel m_labExchangeNum;
	public UILabel m_labExchangeCashNum;
	public UILabel m_labExchangeGemNum;
	public UILabel m_labTip;
	
	/// <summary>
	/// Optional wait, in seconds, after the tip has been typed out; it is reset to zero once that
	/// wait ends.
	/// </summary>
	private float m_fCurSeRiFuTime = 0.0f;
	public bool IsTalking { get; protected set; }
	string tips;
	
	public TweenAlpha m_talkLeft_Alpha;
	public TweenScale m_talkLeft_Scale;
	
	public TweenAlpha m_talkRight_Alpha;
	public TweenScale m_talkRight_Scale;
	
	/// <summary>
	/// Offer values cached from the last GetUserCurInfo response. OnClickExchange sends exactly
	/// these back, so they must be filled before the confirm button can post a meaningful exchange.
	/// </summary>
	int exchangeNum = 0;
	int exchangeCashNum = 0;
	int exchangeGemNum = 0;
	
	protected override 
	void OnLoad(UISystem.Navigation op) 
	{
		// Keeps the loading state up until OnCurrencyExchange calls OnLoadOK, which happens on
		// success and on failure alike.
		op.startLoading = true;
		tips = LanguageSystem.Instance.IDTable.GetUIString("CurrencyExchange_Tips");		
		EnterAnimation();		
		GameServer.Instance.Request ("InoriExchange.php?do=GetUserCurInfo", null, OnCurrencyExchange);
	}
	
	private void OnCurrencyExchange(GameServer.Response res)
	{		
		// Loading is cleared before the success check so that a failed response still dismisses it
		// before the window navigates back.
		UISystem.Instance.OnLoadOK(gameObject);
		if (!res.Success) {
			UISystem.Instance.Backward(gameObject);
			return;
		}		
		m_labUserCashNum.text = res.Data ["UserInfo"] ["Cash"].ToString();
		m_labUserGemNum.text = res.Data ["UserInfo"] ["InoriStone"].ToString();
		// int.Parse throws if the server sends a value that is not an integer; these parsed values
		// are what the exchange request sends.
		exchangeNum = int.Parse(res.Data["ChangeInfo"]["CurTimes"].ToString());
		exchangeCashNum = int.Parse(res.Data["ChangeInfo"]["CashNum"].ToString());
		exchangeGemNum = int.Parse(res.Data["ChangeInfo"]["InoriStoneNum"].ToString());
		// The count is wrapped in NGUI colour tags ([ffdd8c] … [-]) and substituted into the
		// localized template.
		m_labExchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CurrencyExchange_ExchangeNum"), new string[] { "[ffdd8c]" + res.Data["ChangeInfo"]["CurTimes"].ToString() + "[-]" });
		m_labExchangeCashNum.text = res.Data ["ChangeInfo"] ["CashNum"].ToString();
		m_labExchangeGemNum.text = res.Data ["ChangeInfo"] ["InoriStoneNum"].ToString();
	}
	
	public void OnClickClose()
	{		
		UISystem.Instance.Backward(gameObject);
	}
	
	public void OnClickRule()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate(UIMessageBox layer) {
			layer.GetComponent<CommonRole>().init(7);
		});
	}
	
	public void OnClickDiamondShop()
	{
		UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate(UIWindow layer) {
			layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
		});
	}
	
	public void OnClickExchange()
	{
		UISystem.Instance.CreateMessageBox("GUI/Pray/CurrencyExchange/CurrencyExchangeConfirmBoxPrefab", delegate(UIMessageBox lay) {
			string content = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CurrencyExchange_MsgBox_tips"), new string[] { exchangeCashNum.ToString(), exchangeGemNum.ToString() });
			PropConsumeBox box = lay.GetComponent<PropConsumeBox>();
			// Only for the "en" language setting are the two icons moved to fixed positions; other
			// languages keep the prefab layout.
			if(GameClient.Instance.m_strLanguage == "en")
			{
				box.m_texPropIcon.transform.localPosition = new Vector3(-100, transform.localPosition.y, -3);
				box.m_texCashIcon.transform.localPosition = new Vector3(78, 40, -3);
			}
			// Only a callback result of 2 sends the exchange request; any other result does
			// nothing here.
			box.Init(content, "00", true, "", "", delegate (int ret) {
				if(ret == 2) 
				{
					WWWForm form = new WWWForm();
					form.AddField ("Times", exchangeNum);
					form.AddField ("CashNum", exchangeCashNum);
					form.AddField ("InoriStoneNum", exchangeGemNum);
					GameServer.Instance.Request ("InoriExchange.php?do=ExchangeStone", form, OnExchangeResult);
				}
			});
		});
	}
	
	private void OnExchangeResult(GameServer.Response obj)
	{
		if (!obj.Success) {
			return;
		}
		// On success, balances are refreshed through OnCurrencyExchange before the notice box
		// opens. On failure, nothing refreshes and no box is shown.
		GameServer.Instance.Request ("InoriExchange.php?do=GetUserCurInfo", null, OnCurrencyExchange);
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox box) {
			box.GetComponent<AlphaBox>().Init("Pray_havesended", "dialog_sclose");            
		});
	}
	
	public void OnClickGemShop()
	{
		UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate(UIWindow layer) {
			layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
		});
	}
	
	public void Talk()
	{
		Vector3 tempPos = m_labTip.transform.localPosition;
		// The label moves lower (-218 instead of -205) when its current text is longer than 22
		// characters. This runs before typing starts, so it measures whatever text the label
		// already holds.
		tempPos.y = m_labTip.text.Length > 22 ? -218 : -205;
		m_labTip.transform.localPosition = tempPos;
		
	    // An empty tips string starts no coroutine, and the label is left as it is.
	    if (tips.Length > 0)
	    {
	        StartCoroutine(YourWifeTalk());
	    }
	}
	
	IEnumerator YourWifeTalk() 
	{		
		// Appends one character every 0.1 s, so a 30-character tip takes about 3 s. Text is added
		// to what m_labTip already shows, not replaced.
		for (int i = 0; i < tips.Length; ++i) {
			m_labTip.text += tips[i];
			yield return new WaitForSeconds(0.1f);
		}
		StartCoroutine(YourWifeTalkOver());
	}
	
	IEnumerator YourWifeTalkOver()
	{		
		IsTalking = false;
		if (m_fCurSeRiFuTime > 0f) {
			yield return new WaitForSeconds(m_fCurSeRiFuTime);
		}
		m_fCurSeRiFuTime = 0.0f;
	}
	
	public void EnterAnimation()
	{
		// Both bubbles start invisible and at zero scale, so enabling their tweens later plays
		// them in from that state. The left bubble starts at 0.5 s, the right at 0.55 s, and Talk
		// runs at 1.1 s.
		Vector3 talkToZeroVector = new Vector3(0,0,0);
		m_talkLeft_Alpha.alpha = 0;
		m_talkLeft_Scale.scale = talkToZeroVector;
		
		m_talkRight_Alpha.alpha = 0;
		m_talkRight_Scale.scale = talkToZeroVector;
		
		//延时的动画
		GameClient.Instance.NextTick(()=>{
			m_talkLeft_Scale.enabled = true;
			m_talkLeft_Alpha.enabled = true;
		}, 0.5f);
		
		GameClient.Instance.NextTick(()=>{
			m_talkRight_Scale.enabled = true;
			m_talkRight_Alpha.enabled = true;
		}, 0.55f);
		
		
		GameClient.Instance.NextTick(Talk, 1.1f);
	}
}
