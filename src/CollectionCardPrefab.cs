/*
 * One skill-reshuffle exchange entry. Init shows the required card in m_needCard and one
 * SmallCardAward per exchangeable skill in m_exchange, taking the requirement from data[0]. It
 * scans m_userCardInfo, which must be set before Init, for this activity, tracks the highest
 * WashTime of the required card, and collects every UserCardId. The button is enabled only if a
 * matching card has the required skill and enough washes, and OnClickExchange passes the card id,
 * skill list, user card ids and allData to ExchangeSkillDetail.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class CollectionCardPrefab : MonoBehaviour {

	public UILabel m_label;
	public GameObject m_needCard;//重修
	public GameObject[] m_exchange;	//可以兑现的
	public JsonData m_userCardInfo;
	public UIButtonMessage m_btn;
	[HideInInspector]	public string	m_activityId;

	/// <summary>
	/// UserCardId of every user card in this activity, gathered during Init and handed to
	/// ExchangeSkillDetail.
	/// </summary>
	List<string> m_userCardid = new List<string>();
	string[] skillNew;
	string cardId;

	JsonData m_data;
	/// <summary>
	/// When isCanReward is false the button stays disabled, and the label is written only when
	/// m_userCardInfo is empty.
	/// </summary>
	public void Init(JsonData data, bool isCanReward, JsonData allData = null)
	{
		int maxCount = 0;
		int needCount = 0;
		m_data = allData;
		Clear ();
		skillNew = null;
		// One skill id per option, filled by the loop at the end.
		skillNew = new string[data.Count];
		m_needCard.SetActive(true);
		m_needCard.GetComponent<SmallCardAward>().skillId = data[0]["SkillNew"].ToString();
		if(data[0].Contains("Level")){
			m_needCard.GetComponent<SmallCardAward>().m_level=int.Parse(data[0]["Level"].ToString());
		}
		cardId = data[0]["CardId"].ToString();
		// The needed wash count from data[0] is the denominator shown in the label.
		needCount = int.Parse(data[0]["WashTime"].ToString());
		if(data[0].Contains("ContractCondition"))
		{
			m_needCard.GetComponent<SmallCardAward>().Init(cardId, data[0]["ContractCondition"].ToString(), needCount);
		}
		else 
		{
			m_needCard.GetComponent<SmallCardAward>().Init(cardId, "", 0);
		}
		setExchangeBtnEnable (false);
		bool isWash = false;
		bool isMatch = false;
		if (m_userCardInfo.Count > 0)
		{
			for(int i=0; i<m_userCardInfo.Count; i++)
			{
				if (m_userCardInfo[i]["ActivityId"].ToString().Equals (m_activityId))
				{
					int washTime = int.Parse(m_userCardInfo[i]["WashTime"].ToString());
					// maxCount is the largest count among the user's cards of the needed card id.
					if(cardId == m_userCardInfo[i]["CardId"].ToString() && (!isWash || maxCount < washTime)){
						// isWash lets the first match set maxCount even when its count is 0; later
						// matches only raise it, so counts 2, 5, 3 give 5.
						maxCount = washTime;
						isWash = true;
					}
					string uId = m_userCardInfo[i]["UserCardId"].ToString();
					m_userCardid.Add(uId);
					if (isCanReward)
					{
						if (data[0]["CardId"].ToString() == m_userCardInfo[i]["CardId"].ToString()) {
							// A SkillNew of "0" accepts any skill; otherwise the user card's
							// SkillNew must be equal, and its WashTime must reach the target, e.g.
							// 4 washes against a need of 3 enables the button.
							isMatch = true;
							if (data[0]["SkillNew"].ToString() == "0" || data[0]["SkillNew"].ToString() == m_userCardInfo[i]["SkillNew"].ToString()) {
								if (washTime >= int.Parse (data [0] ["WashTime"].ToString()))
								{
									setExchangeBtnEnable (true);
								}
							}
							// The label is rewritten on each match with the running maxCount, so
							// after the scan it shows the overall maximum. Non-matching records
							// write 0 only before the first match.
							if(GameClient.Instance.m_strLanguage == "chs"){
								// Only "chs" gets Chinese text, with ids below 10000 using the
								// first wording; all other languages get the English text.
								if(int.Parse(cardId) < 10000){
									m_label.text = "卡牌洗练[7ef068]" + maxCount.ToString() + "[ffffff] / " + needCount.ToString() + "次";
								}else{
									m_label.text = "技能重修[7ef068]" + maxCount.ToString() + "[ffffff] / " + needCount.ToString() + "次";
								}
							}else{
								m_label.text = "Shuffle Skill[7ef068]" + maxCount.ToString() + "[ffffff] / " + needCount.ToString();
							}
						}
						else if (!isMatch) {
							if(GameClient.Instance.m_strLanguage == "chs"){
								if(int.Parse(cardId) < 10000){
									m_label.text = "卡牌洗练[7ef068] 0 [ffffff] / " + needCount.ToString() + "次";
								}else{
									m_label.text = "技能重修[7ef068] 0 [ffffff] / " + needCount.ToString() + "次";
								}
							}else{
								m_label.text = "Shuffle Skill[7ef068] 0 [ffffff] / " + needCount.ToString();
							}
						}
					}
				}
			}
		}
		else {
			setExchangeBtnEnable(false);
			if(GameClient.Instance.m_strLanguage == "chs"){
				if(int.Parse(cardId) < 10000){
					m_label.text = "卡牌洗练[7ef068] 0 [ffffff] / " + needCount.ToString() + "次";
				}else{
					m_label.text = "技能重修[7ef068] 0 [ffffff] / " + needCount.ToString() + "次";
				}
			}else{
				m_label.text = "Shuffle Skill[7ef068] 0 [ffffff] / " + needCount.ToString();
			}
		}
		// m_exchange needs at least data.Count entries. A ContractCondition of "0" is passed as no
		// condition for card ids below 10000 and as "20001" with needCount otherwise.
		for (int j=0; j<data.Count; j++) {
			m_exchange[j].SetActive(true);
			m_exchange[j].GetComponent<SmallCardAward>().skillId=data[j]["ExchangeSkill"].ToString();
			skillNew[j]=data[j]["ExchangeSkill"].ToString();
			if(data[j].Contains("ContractCondition")){
				if(data[j]["ContractCondition"].ToString().Equals("0")){
					// 助战角色重修特殊处理
					if(int.Parse(data[j]["CardId"].ToString()) < 10000) {
						m_exchange[j].GetComponent<SmallCardAward>().Init(cardId, "", 0); 
					} else {
						m_exchange[j].GetComponent<SmallCardAward>().Init(cardId, "20001", needCount); 
					}

				}else{
					m_exchange[j].GetComponent<SmallCardAward>().Init(cardId, data[j]["ContractCondition"].ToString(), needCount);
				}
			}else{
				m_exchange[j].GetComponent<SmallCardAward>().Init(cardId, "", 0); 
			}

		}
	}

	//原先的属性全部清空
	private void Clear()
	{
		// Hides the need card and every active exchange slot before they are filled again.
		m_needCard.SetActive (false);
		for (int xx = 0; xx < m_exchange.Length; xx++) {
			if(m_exchange[xx].activeInHierarchy){
				m_exchange[xx].SetActive (false);
			}
		}
	}

	//兑换技能
	private void OnClickExchange()
	{
		// Opens the detail window with the values stored by the last Init.
		UISystem.Instance.CreateWindow ("GUI/Activity/NewActive/ExchangeSkillDetail", (UIWindow layer) => {
						layer.GetComponent<ExchangeSkillDetail>().m_activityid=m_activityId;
                        layer.GetComponent<ExchangeSkillDetail>().Init(cardId,skillNew,m_userCardid, m_data);
                }, default(Color));
	}

	private void setExchangeBtnEnable(bool enabled)
	{
		// Does nothing when m_btn is unset; otherwise it sets the button's enabled state and greys
		// it when disabled.
		if (m_btn) {
			m_btn.gameObject.gameObject.GetComponent<UIButton>().isEnabled = enabled;
			Common.setGrayColor(m_btn.gameObject, !enabled);
		}
	}
}
