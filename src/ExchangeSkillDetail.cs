/*
 * Window for exchanging a card's skill. Init fills one ArenakingSkillElement per offered skill and
 * records which base card ID and which user card IDs qualify. The player picks a card through a
 * SelectBase window that shares data, and OnRefresh shows the first chosen card; OnSelect records
 * which skill slot is chosen. OnExchange needs both choices, asks for confirmation and calls
 * NetExchangeSkill. On success, that method stores a new ExchangeSkillData in UserActivity and
 * broadcasts ReflashBtn from this window's parent downward.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using System;

public class ExchangeSkillDetail : UIWindow {
	
	public Transform m_tranContent;	//添加一个容器
	public Transform m_tranParent;
	public ArenakingSkillElement[] m_skillEle;

	/// <summary>
	/// Selection state shared with the SelectBase window; its first ID is the card sent with the
	/// exchange.
	/// </summary>
	private SelectElementData data = new SelectElementData();
	private string m_strCash = "0";
	/// <summary>
	/// Nothing in this class assigns it, so it has to be set from outside before OnExchange sends
	/// the request.
	/// </summary>
	public string m_activityid;
	
	private JsonData currentData;
	
	private CardObject cardObject;
	private string m_strID;
	/// <summary>
	/// -1 means no skill is chosen; otherwise this is the index into m_skillEle.
	/// </summary>
	private int m_selectIndex = -1;
	private List<string> userCard;
	private string cardId;

	private UserActivity.ExchangeSkillData temp_data;

	protected override void OnLoad(UISystem.Navigation op)
	{
	}
	
	protected override void OnRefresh(UISystem.Navigation op)
	{

		if (data.m_strIDs.Count > 0)
		{
			CardSelected(data.m_strIDs[0]);
		}
		else
		if (cardObject != null)
		{
			CardObject.Destroy(cardObject);
		}
	}
	/// <summary>
	/// 显示技能
	/// </summary>
	public void Init(string cardid,string[] skillnews, List<string> usercard , JsonData data=null)
	{
		// A null data argument keeps the previously stored entry.
		if(data != null)
		{
			currentData=data;
		}

		// Clears the list from the previous call before replacing it, so a different list the caller
		// passed earlier is emptied too.
		if ((userCard != null) && !object.ReferenceEquals(userCard, usercard)) {
			userCard.Clear ();
		}

		userCard = usercard;

		cardId = cardid;
		
		// skillnews must not be longer than m_skillEle; an empty array closes the window instead.
		if (skillnews.Length > 0) {
			//更新技能之前重置技能按钮
			ResetSkillBtn (skillnews.Length);

			for(int i=0;i<skillnews.Length ; i++){
				m_skillEle[i].gameObject.SetActive(true);
				m_skillEle[i].Init(skillnews[i] , i);
				m_skillEle[i].showBtn(true);
			}
		} else {
			UISystem.Instance.Backward(gameObject);
		}
	}

	/// <summary>
	/// Hides the slots from index onward: with 2 skills and 4 slots, slots 2 and 3 are hidden,
	/// while the loop in Init shows 0 and 1.
	/// </summary>
	private void ResetSkillBtn(int index){
		for(int j=index; j < m_skillEle.Length; j++)
		{
			if(m_skillEle[j].gameObject.activeInHierarchy)
			{
				m_skillEle[j].gameObject.SetActive(false);
			}
		}
	}

	void CardSelected(string id)
	{
		CardObject.Destroy(cardObject);
		
		UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(id);
		if (info == null)
			return;

		m_strID = id;

		cardObject = CardObject.Create(CardObject.Type.Middle, m_tranParent);
		cardObject.Init(info, 0);
	}
	
	private void OnGUICancel()
	{
		UISystem.Instance.Backward(gameObject);
	}

	private void OnClickCard()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", (UIWindow layer) => {
			data.m_IsCanSelectCallback = new SelectElementData.IsCanSure(OnCanSelect);
			data.m_IsCanShowCallback = new SelectElementData.IsCanSure(OnCanShow);
			layer.GetComponent<SelectBase>().Init(data, false, false, SelectBase.InterfaceType.eCard, null);
		});
	}

	private bool OnCanSelect(string userID, bool bCheckbox)
	{
		if(userCard == null){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// A card is listed only if its user card ID is in userCard and its CardId equals the cardId
	/// given to Init.
	/// </summary>
	private bool OnCanShow(string userID, bool bCheckbox)
	{
		if(userCard == null){
			return false;
		}
		for(int i =0;i<userCard.Count;i++){
			if(userID.Equals(userCard[i]) && UserData.Instance.Cards.GetUserCardInfo(userID).CardId.Equals(cardId)){
				return true;
			}
		}

		return false;
	}

	private void OnSelect(int index)
	{
		// Choosing the slot that is already selected changes nothing; otherwise every element is
		// told the new index.
		if(m_selectIndex == -1 || m_selectIndex != index)
		{
			m_selectIndex = index;

			for(int i = 0 ; i < m_skillEle.Length ; i++)
			{
				m_skillEle[i].SetSelect(m_selectIndex);
			}
		}
	}

	#region 技能兑换
	/// <summary>
	/// 兑换技能
	/// </summary>
	private void OnExchange()
	{
		if(data.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
				AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
				_alphaBox.Init("ExchangeSkillChoseCard" , "dialog_sclose");
			});
			return;
		}

		// This check also catches -1, the no-skill state.
		if(m_selectIndex < 0 || m_selectIndex >= m_skillEle.Length)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
				AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
				_alphaBox.Init("ExchangeSkillChoseSkill" , "dialog_sclose");
			});
			return;
		}

		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab" , (UIMessageBox layer) => {
			AgreeCancelBox _box = layer.GetComponent<AgreeCancelBox>();
			_box.Init("Exchange_Consumption_Voucher");
			_box.SetCallback((int ret) => {
				if (ret == 1) {
					// The user card ID comes from the shared selection data and the skill ID from
					// the chosen slot.
					NetExchangeSkill(m_activityid, data.m_strIDs[0].ToString() , m_skillEle[m_selectIndex].ID);
				}
			});	
		});
	}

	/// <summary>
	/// 请求兑换技能
	/// </summary>
	/// <param name="activityId">Activity identifier.</param>
	/// <param name="userCardId">User card identifier.</param>
	/// <param name="SkillNew">Skill new.</param>
	public void NetExchangeSkill(string activityId , string userCardId , string SkillNew){
		Debug.Log("ExchangeSkill-----"+userCardId+"__________________");

		//Form表单
		WWWForm form = new WWWForm ();
		form.AddField ("ActivityId", activityId);
		form.AddField ("UserCardId", userCardId);
		form.AddField ("SkillNew", SkillNew);
		
		UISystem.Instance.StartLoading (gameObject);
		GameServer.Instance.Request("collectCard.php?do=ExchangeSkill" , form , (GameServer.Response ret) =>{

			UISystem.Instance.OnLoadOK (gameObject);

			if(!ret.Success){
				UISystem.Instance .CreateMessageBox ("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
					AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
					_alphaBox.Init("ExchangeSkillResult_1" , "dialog_sclose");
				});
				return;
			}

			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab" , (UIMessageBox layer) => {
				AlphaBox _alphaBox = layer.GetComponent<AlphaBox>();
				_alphaBox.Init("ExchangeSkillResult_2" , "dialog_sclose");
			});

			// The stored entry uses currentData from the last Init call that passed data.
			temp_data = new UserActivity.ExchangeSkillData(activityId , AwardContent.ActivityType.SkillExchange , currentData);
			UserActivity.Instance.m_exchangeSkillData = temp_data;

			// BroadcastMessage reaches every GameObject under this window's parent, not only this
			// window.
			gameObject.transform.parent.BroadcastMessage("ReflashBtn");
		});
	}
	#endregion
}
