/*
 * Shows one row of a contract-exchange list and lets the player open card details or the exchange
 * window. The row shows the card head (or the mAnyIma texture when CardId is "0"), the star count,
 * the old and new contract names and an optional new skill. The owner must call SetUserCardInfo
 * and SetActivityId before Init, because Init matches this exchange entry against the user card
 * data to collect the player's eligible user card IDs. That list, together with the reward flag,
 * decides whether the button is greyed and whether OnClickedExchange opens ExchangeContractDetail.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Collections;
using System;

public class ContractExchangePrefab : MonoBehaviour {

	public UIButtonMessage m_btn;
	public UITexture mHeadIma;
	public UITexture mAnyIma;//任意契约
	public StarNumManager mStarNum;
	public GameObject mFourSkill;
	public UILabel mSkillName;
	public UITexture mSkillIcon;
	public UILabel mContractOld;
	public UILabel mContractNew;

	private JsonData userCardInfo;
	private JsonData exchangeData;
	private string ActivityId;
	private bool canReward;
	/// <summary>
	/// Rebuilt by GetUserCardPointCardID on each Init; while it is empty, the row cannot open the
	/// exchange window.
	/// </summary>
	private List<string> userCardIDList = new List<string> ();

	/// <summary>
	/// Each of these properties reads exchangeData afresh on every access and returns an empty
	/// string (or 0 for Level) until Init has stored data.
	/// </summary>
	private string cardID //卡牌ID
	{
		get{
			if(exchangeData == null){
				return "";
			}
			return exchangeData["CardId"].ToString();
		}
	}

	private string ContractCondition //旧契约ID
	{
		get{
			if(exchangeData == null){
				return "";
			}
			return exchangeData["ContractCondition"].ToString();
		}
	}

	private string ExchangeCondition //新契约ID
	{
		get{
			if(exchangeData == null){
				return "";
			}
			return exchangeData["ExchangeCondition"].ToString();
		}
	}

	private int Level //星级
	{
		get{
			if(exchangeData == null){
				return 0;
			}
			// int.Parse throws if Level is not a plain integer string.
			return int.Parse(exchangeData["Level"].ToString());
		}
	}

	private string SkillNew //技能
	{
		get{
			if(exchangeData == null){
				return "";
			}
			return exchangeData["SkillNew"].ToString();
		}
	}

	public void SetUserCardInfo(JsonData _info){
		userCardInfo = _info;
	}

	public void SetActivityId(string _id){
		ActivityId = _id;
	}

	public void Init(JsonData _exchangeData , bool _canReward){
		// A null argument returns at once and leaves the previous row contents in place.
		if(_exchangeData == null)
			return;

		exchangeData = _exchangeData;
		canReward = _canReward;

		// Must run before SetBtnState, which reads the list this builds.
		GetUserCardPointCardID ();
		SkillData _oldContractData = Singleton<SkillDataBase>.Instance.GetSkillData(ContractCondition);
		SkillData _newContractData = Singleton<SkillDataBase> .Instance .GetSkillData(ExchangeCondition);
		mContractOld.text = _oldContractData.Name;
		mContractNew.text = _newContractData.Name;
		SetHeadIcon ();
		SetSkillIcon ();
		SetStatNum ();
		SetBtnState ();
	}

	private void GetUserCardPointCardID(){
		userCardIDList.Clear ();
		if(cardID == ""){
			return;
		}

		if(userCardInfo == null || userCardInfo.Count == 0){
			return;
		}

		// Only the first entry whose CardId and ContractCondition both match is used. Its
		// UserCardId is an array of objects, and every value of every object is taken while the
		// keys are ignored: [{"a":"101"},{"b":"102"}] yields 101 and 102.
		for(int i =0;i<userCardInfo.Count;i++){
			string _cardID = userCardInfo[i]["CardId"].ToString();
			string _contrack = userCardInfo[i]["ContractCondition"].ToString();

			if(_cardID == this.cardID && _contrack == this.ContractCondition){
				JsonData _userIDArr = userCardInfo[i]["UserCardId"];

				for(int j = 0;j<_userIDArr.Count;j++){
					IDictionary _userIDDic = _userIDArr[j];
					foreach(string _userCardID in _userIDDic.Keys){
						string _key = _userCardID;
						string _userCard = _userIDDic[_key].ToString();
						userCardIDList.Add(_userCard);
					}
				}
				return;
			}
		}
	}

	private void SetHeadIcon(){
		if(cardID == "0"){
			mHeadIma.gameObject .SetActive (false);
			mAnyIma.gameObject.SetActive(true);
			return;
		}

		mAnyIma.gameObject.SetActive (false);
		// The head image is turned on only inside the load callback, once the texture has arrived.
		ResourceSystem.LoadAsync (Common.GetCardHeadPath(cardID),(UnityEngine.Object texture)=>{
			mHeadIma.mainTexture = texture as Texture;
			mHeadIma.gameObject.SetActive(true);
		});
	}

	private void SetSkillIcon(){
		// A SkillNew of "0", or a skill with no data, hides the whole skill group.
		if(SkillNew == "0"){
			mFourSkill.gameObject.SetActive(false);
			return;
		}

		SkillData _skillData = Singleton<SkillDataBase>.Instance .GetSkillData (SkillNew);
		if (_skillData == null) {
			mFourSkill.gameObject.SetActive (false);
			return;
		}
		mSkillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + _skillData.SkillCategory);
		mSkillName.text = _skillData.Name;

		mFourSkill.gameObject.SetActive(true);
	}

	private void SetStatNum()
	{
		if(cardID== "0"){
			mStarNum.gameObject.SetActive(false);	
			return;
		}

		mStarNum.gameObject.SetActive(true);
		mStarNum.setStarNum(Singleton<CardDataBase> .Instance.GetCardForID(cardID).Star);
	}

	private void SetBtnState(){
		// The button is enabled only when the set allows rewards and at least one matching user
		// card exists; otherwise it is greyed.
		bool _enableReward = canReward ? (userCardIDList.Count == 0 ? false : true) : false;
		Common.setGrayColor (m_btn.gameObject, !_enableReward);
	}

	/// <summary>
	/// Raises the clicked head event.
	/// </summary>
	public void OnClickedHead(){
		if(cardID == "0"){
			return;
		}

		CardRuneDetailsWindow.ShowBaseCard (cardID,Level,SkillNew,ContractCondition,0,0);
	}

	/// <summary>
	/// 兑换契约
	/// </summary>
	public void OnClickedExchange(){
		// The button is only greyed, not disabled, so the same two conditions are checked again
		// here.
		if(canReward == false){
			return;
		}
		if(userCardIDList.Count == 0){
			return;
		}

		UISystem.Instance .CreateWindow ("GUI/Activity/NewActive/ExchangeContractDetail" , (UIWindow layer) => {
			ExchangeContractDetail _detail = layer.GetComponent<ExchangeContractDetail>();
			// The window receives this row's list object itself, along with the raw exchange
			// entry.
			_detail.Init( ActivityId , userCardIDList , exchangeData);
		} );

	}
}
