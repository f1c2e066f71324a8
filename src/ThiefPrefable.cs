/*
 * Displays one thief reward tier row, with a left label showing the tier threshold and up to four
 * CardAwardPrefab slots for the tier's items. initConsume must run first because it fills
 * m_awardPrefabs, which both decoders index. m_DeCodeQuota passes each item entry to a slot
 * unchanged. m_DeCode first rebuilds entries that are keyed by award type into objects with
 * AwardType and AwardValue fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ThiefPrefable : MonoBehaviour {

	public Transform m_parentTransform;
	public UILabel m_leftLabel;
	public UISprite m_rightSpeite;
	public UISprite m_objMask;

	private GameObject cardPrefab;
	public LitJson.JsonData data;

	string countColor = "[ffe371]";
	string normalColor = "[65faff]";
	string unuseColor="[cdcdcd]";
	string whiteColor = "[ffffff]";

	private string m_rewardcount;

	private CardAwardPrefab[] m_awardPrefabs;

	public void initConsume(LitJson.JsonData data)
	{
		m_objMask.gameObject.SetActive (false);
		this.data = data;


		// Slots come from the children of m_parentTransform in order and all start hidden;
		// decoding later shows only the slots it fills.
		m_awardPrefabs = new CardAwardPrefab[4];
		for (int i = 0; i < m_parentTransform.childCount; i++) {
			m_awardPrefabs[i] = m_parentTransform.GetChild(i).GetComponent<CardAwardPrefab>();
			m_parentTransform.GetChild(i).gameObject.SetActive(false);
		}

		cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");

		// Type 1 is the elite tier as built by ThiefContent, and any other value uses the normal
		// label; NeedNum is appended as its JSON text.
		if (int.Parse (data ["Type"].ToJson ()) == 1) {
			m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString ("BeatThief_elite") + this.data ["NeedNum"].ToJson ();

		} else {

			m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString ("BeatThief_normal") + this.data ["NeedNum"].ToJson ();

		}
		m_DeCodeQuota(data["items"]);

	}

	public void m_DeCodeQuota(LitJson.JsonData award_info) {
		// Items beyond the slot count are dropped, and each slot that is shown receives its award
		// entry as is.
		for(int i=0;i<award_info.Count;i++){
			if(i<m_awardPrefabs.Length){
				m_awardPrefabs[i].gameObject.SetActive(true);
				
				LitJson.JsonData itemdata = new LitJson.JsonData();
				if(award_info[i]["AwardType"].ToString() == "4"){
					itemdata["AwardValue"] = "1";// 服务器生成固定
				}else if(award_info[i]["AwardType"].ToString() == "1"){
					itemdata["AwardValue"] = "4";// 服务器生成固定
				}else if(award_info[i]["AwardType"].ToString() == "5"){ // 服务器生成固定
					itemdata["AwardValue"] = "2";
				}
				itemdata["AwardValue"] = award_info[i]["AwardValue"];

				m_awardPrefabs[i].Init(award_info[i]);
			}
		}

	}
	/// <summary>
	/// Each entry is an object whose keys are award types; the id comes from that type's own field,
	/// type 7 also carries a count, and any other type uses the value's text.
	/// </summary>
	public void m_DeCode(LitJson.JsonData award_info) {
		for (int i = 0; i < award_info.Count; i++) {
			foreach(string ktype in ((IDictionary)award_info[i]).Keys){
				Debug.Log("第"+i+"个===="+ktype);
				LitJson.JsonData itemdata = new LitJson.JsonData();
				itemdata["AwardType"] = ktype;
				if(ktype == "4"){
					itemdata["AwardValue"] = award_info[i][ktype]["CardId"].ToString();
				}else if(ktype == "5"){
					itemdata["AwardValue"] = award_info[i][ktype]["RuneId"].ToString();
				}else if(ktype == "7"){
					itemdata["AwardValue"] = award_info[i][ktype]["ChipId"].ToString();
					itemdata["AwardNum"] = award_info[i][ktype]["Num"].ToString();
				}else if(ktype == "10"){
					itemdata["AwardValue"] = award_info[i][ktype]["PropId"].ToString();
				}else{
					itemdata["AwardValue"] = award_info[i][ktype].ToString();
				}

				// An entry with several keys initializes the same slot once per key, so the slot
				// ends up showing the last key.
				if(i<m_awardPrefabs.Length){
					m_awardPrefabs[i].gameObject.SetActive(true);
					m_awardPrefabs[i].Init(itemdata);
				}
			}
		}
	}
}
