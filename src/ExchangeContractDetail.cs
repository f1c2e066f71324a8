/*
 * Window for exchanging a card's contract. It is opened with an activity ID, the eligible user
 * card IDs and one exchange entry, shows the new contract skill, and lets the player pick a card
 * and submit. The card is chosen in a SelectConstract window that shares m_CardData. When this
 * window refreshes, OnRefresh reads the first chosen ID, shows that card and rebuilds the skill
 * text, whose ExtraCard placeholder depends on the chosen card. OnExchange asks for confirmation,
 * and NetExchangeContract posts the request, then on success refreshes the activity interface and
 * closes this window.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

public class ExchangeContractDetail : UIWindow {

	public Transform m_cardParent;

	public UILabel m_skillName;
	public UILabel m_skillDis;

	public DetailSkillItem m_skillItem;//这个是新增加的

	public UITexture tex_icon;
	public UILabel label_name;
	public SkillDiscrptionHtml html_description;

	/// <summary>
	/// Selection state shared with the picker window; its m_strIDs holds the chosen user card IDs.
	/// </summary>
	private SelectElementData m_CardData = new SelectElementData();

	private string ActivityId;
	private List<string> userCard;
	private JsonData ExchangeData;

	private CardObject cardObject;
	/// <summary>
	/// Empty when no card is chosen; OnExchange and onLinkClicked both check it.
	/// </summary>
	private string m_userCardID;

	private string ExchangeContract{
		get{
			if(ExchangeData == null){
				return "";
			}
			return ExchangeData["ExchangeCondition"].ToString();
		}
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		// Only the first selected ID is used. With nothing selected, any shown card is removed and
		// the stored ID is cleared.
		if (m_CardData.m_strIDs.Count > 0)
		{
			CardSelected(m_CardData.m_strIDs[0]);
		}
		else if (cardObject != null)
		{
			m_userCardID="";
			CardObject.Destroy(cardObject);
		}

		RefreshContractSkill ();
	}

	public void Init(string activityId , List<string> userCards , JsonData _exchangeData){
		ActivityId = activityId;
		userCard = userCards;
		ExchangeData = _exchangeData;
		RefreshContractSkill ();
	}


	private void RefreshContractSkill(){
		SkillData _contractSkillBase =Singleton<SkillDataBase>.Instance.GetSkillData(ExchangeContract);

		//知道id，但是不知道详细信息，真y
		UserCardInfo _getUserCardInfo = UserData.Instance .Cards.GetUserCardInfo (m_userCardID);
		// cardId stays empty when no card is chosen or the ID is not found.
		string cardId = "";
		if(_getUserCardInfo != null)
			cardId = _getUserCardInfo.BaseCard.CardId;

		m_skillItem.gameObject.SetActive (true);

		//赋值
		if(_contractSkillBase != null){
			label_name.text = _contractSkillBase.Name;

			string skill_description = "";
			skill_description += _contractSkillBase.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, 0);
			// DescExtra is appended as a grey size-18 paragraph: left-aligned when the main text
			// is empty, otherwise right-aligned after a dash.
			if (string.IsNullOrEmpty(_contractSkillBase.DescExtra) == false)
			{
				if( string.IsNullOrEmpty(skill_description) )
				{
					skill_description = skill_description + "<p/><p align=\"left\"><font size=\"18\" color=\"#aaaaaa\">" + _contractSkillBase.DescExtra + "</font></p>";
				}
				else
				{
					skill_description = skill_description + "<p/><p align=\"right\"><font size=\"18\" color=\"#aaaaaa\">— — " + _contractSkillBase.DescExtra + "</font></p>";
				}
			}

			// The placeholder becomes a link whose ID is the chosen base card ID minus 10000
			// (10123 gives 123), labelled with that card's name; with no chosen card, it becomes
			// plain text instead.
			if(skill_description.Contains("ExtraCard")){
				if(!string.IsNullOrEmpty(cardId)){
					int setenNum = int.Parse(cardId) - 10000;
					cardId = setenNum.ToString();

					string cardName = Singleton<CardDataBase>.Instance.GetCardForID(cardId).CardName;
					string _disc = "<a href=\"card:"+cardId+"\"><u>"+cardName+"</u></a>";
					skill_description = skill_description.Replace("ExtraCard" , _disc);
				}
				else{
					skill_description = skill_description.Replace("ExtraCard" , "任意卡牌");
				}
			}

			// Rendered through the single-string overload of Init, not the three-argument one.
			Init(skill_description);
			tex_icon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + _contractSkillBase.SkillCategory);
		}
		else{
			// Without skill data, both the name and the body show the localized none string.
			label_name.text = LanguageSystem.Instance.IDTable.GetUIString("none");
			Init (LanguageSystem.Instance.IDTable.GetUIString("none"));
		}
	}

	/// <summary>
	/// 这个才是显示技能的地方
	/// </summary>
	/// <param name="description">Description.</param>
	public void Init(string description)
	{
		// These are static settings on HtEngine, so they apply to every later render, not only to
		// this window.
		HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
		HTMLEngine.HtEngine.DefaultFontSize = 24;
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;

		GetComponentInChildren<NGUIHTML>().html = description;
		GetComponentInChildren<NGUIHTML>().Process();
		// Buttons are collected after Process, so each link button in the rendered markup is
		// pointed at onLinkClicked on this window.
		UIButtonMessage[] buttons = GetComponentInChildren<NGUIHTML>().transform.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].target = gameObject;
			buttons[i].functionName = "onLinkClicked";
		}
	}

	void CardSelected(string id)
	{
		// The old card is removed first; an unknown ID then leaves no card shown while
		// m_userCardID keeps its earlier value.
		CardObject.Destroy(cardObject);
		
		UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(id);
		if (info == null)
			return;

		m_userCardID = id;

		cardObject = CardObject.Create(CardObject.Type.Middle, m_cardParent);
		cardObject.Init(info, 0);
	}

	#region 与UI相关代码
	private bool OnCanSelect(string userID, bool bCheckbox)
	{
		// Any card may be selected once a list exists; OnCanShow is what limits the picker to the
		// cards in userCard.
		if(userCard == null){
			return false;
		}
		return true;
	}
	
	private bool OnCanShow(string userID, bool bCheckbox)
	{
		if(userCard == null){
			return false;
		}
		if(userCard.Contains(userID)){
			return true;
		}

		return false;
	}
	#endregion

	#region UI回调
	private void OnReturn()
	{
		UISystem.Instance.Backward(gameObject);
	}
	/// <summary>
	/// 兑换
	/// </summary>
	private void OnExchange()
	{
		// Without a chosen card, only a prompt is shown.
		if(string.IsNullOrEmpty(m_userCardID)){
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
				AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
				_alphaBox.Init("ExchangeSkillChoseCard" , "dialog_sclose");
			});
			return;
		}

		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab" , (UIMessageBox layer) => {
			AgreeCancelBox _agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
			_agreeCancelBox.Init("Exchange_Consumption_Voucher");
			_agreeCancelBox.SetCallback((int ret) => {
				if (ret == 1) {
					// The new contract ID from ExchangeCondition is sent under the form field
					// ContractCondition.
					NetExchangeContract(m_userCardID , ActivityId , ExchangeContract);
				}
			});	
		});
		
	}


	/// <summary>
	/// 网络请求
	/// </summary>
	/// <param name="usercardid">Usercardid.</param>
	/// <param name="activityid">Activityid.</param>
	/// <param name="contractcondition">Contractcondition.</param>
	private void NetExchangeContract(string usercardid , string activityid , string contractcondition){
		WWWForm form = new WWWForm();
		form.AddField("ActivityId" , activityid);
		form.AddField("UserCardId" , usercardid);
		form.AddField("ContractCondition" , contractcondition);
		
		// The loading state started here is ended first in the response callback, on both success
		// and failure.
		UISystem.Instance.StartLoading(gameObject);
		GameServer.Instance.Request("collectCard.php?do=ExchangeContract" , form , (GameServer.Response ret) => {
			UISystem.Instance.OnLoadOK(gameObject);
			if(!ret.Success){
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
					AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
					_alphaBox.Init("ExchangeContractResult_1" , "dialog_sclose");
				});
				return;
			}
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
				AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
				_alphaBox.Init("ExchangeContractResult_2" , "dialog_sclose");
			});

			// The activity interface is refreshed before this window goes back, so its list
			// reflects the exchange.
			UISystem.Instance.FindWindow<ActiveInterface>().RefalshAwardContentInterface();

			OnReturn();
		});
	}

	/// <summary>
	/// 点击卡牌
	/// </summary>
	private void OnClickCard()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectConstract", (UIWindow layer) => {
			SelectConstract window = layer.GetComponent<SelectConstract>();
			m_CardData.m_IsCanSelectCallback = new SelectElementData.IsCanSure(OnCanSelect);
			m_CardData.m_IsCanShowCallback = new SelectElementData.IsCanSure(OnCanShow);
			// The result callback only logs; the choice is read later from m_CardData in
			// OnRefresh.
			window.Init(m_CardData, false, false, SelectConstract.InterfaceType.eCard, (SelectElementData data) => {
				DebugLog.Log(data.m_strIDs[0]);
			});
		});
	}

	private void onLinkClicked(GameObject sender)
	{
		// Links do nothing until a card is chosen, and they open the chosen user card rather than
		// the linked ID.
		if(string.IsNullOrEmpty(m_userCardID)){
			return;
		}

		CardRuneDetailsWindow.ShowUserCard(m_userCardID, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
	}

	#endregion
}
