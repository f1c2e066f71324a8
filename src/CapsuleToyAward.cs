/*
 * Shows one random-award slot: it keeps the data and key, fills the reward icon and name, shows
 * the received stamp from the Get flag, and picks one of three frames and a scale from Color.
 * SetState later toggles the stamp after a draw.
 */
using System;
using LitJson;
using UnityEngine;

public class CapsuleToyAward : MonoBehaviour
{
	public GameObject m_itemPop;

	public GameObject m_cardPop;

	public GameObject m_skinPop;

	public GameObject m_received;

	public UILabel m_name;

	public CommonReward m_reward;

	private string m_index;

	private JsonData m_data;

	public void Init(JsonData data, string index)
	{
		this.m_data = data;
		this.m_index = index;
		this.m_reward.Init(data, true);
		this.m_received.SetActive(data["Get"].ToString() == "1");
		// These defaults are used for missing keys; a color of "3" falls through to the item
		// frame.
		string awardType = "0";
		string awardValue = "0";
		string awardNum = "0";
		string color = "3";
		if (data.Contains("AwardType"))
		{
			awardType = data["AwardType"].ToString();
		}
		if (data.Contains("AwardValue"))
		{
			awardValue = data["AwardValue"].ToString();
		}
		if (data.Contains("AwardNum"))
		{
			awardNum = data["AwardNum"].ToString();
		}
		if (data.Contains("Color"))
		{
			color = data["Color"].ToString();
		}
		this.m_name.text = Common.GetAwardNameByAwardType(awardType, awardValue, awardNum);
		// Color is matched by substring with "2" tested first, so "12" gives the skin frame at
		// 0.8, "1" gives the card frame at 0.9, and anything else gives the item frame at 0.7;
		// frames are only switched on here.
		if (color.Contains("2"))
		{
			this.m_skinPop.SetActive(true);
			base.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		else if (color.Contains("1"))
		{
			this.m_cardPop.SetActive(true);
			base.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		else
		{
			this.m_itemPop.SetActive(true);
			base.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
	}

	public void SetState(bool state)
	{
		this.m_received.SetActive(state);
	}
}
