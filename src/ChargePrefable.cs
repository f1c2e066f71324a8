/*
 * One cumulative-recharge reward row. initConsume hides the mask, caches the CardAwardPrefab
 * children of m_parentTransform, sets the localized caption and the Cash amount, then fills award
 * slots from data["Award"]. m_DeCode instead turns entries keyed by award type into
 * AwardType/AwardValue objects before filling the same slots.
 */
using UnityEngine;
using LitJson;

public class ChargePrefable : MonoBehaviour {


	public Transform m_parentTransform;
	public UILabel m_leftLabel;
	public UILabel m_rightLabel;
	public UISprite m_rightSpeite;
	public GameObject m_objDemon;
	public UILabel m_countLabel;

	public UISprite m_objMask;
	
	private GameObject cardPrefab;

	private string countColor = "[ffe371]";
	private string normalColor = "[65faff]";
	private string unuseColor = "[cdcdcd]";
	private string whiteColor = "[ffffff]";

	public JsonData data;

	private string m_rewardcount;
	private CardAwardPrefab[] m_awardPrefabs;
	
	public void initConsume(JsonData data)
	{
		//设置遮罩层
		m_objMask.gameObject.SetActive(false);
		this.data = data;
		// Six slots, so m_parentTransform is expected to have at most six children.
		m_awardPrefabs = new CardAwardPrefab[6];
		for(int i=0;i<m_parentTransform.childCount;i++)
		{
			m_awardPrefabs[i] = m_parentTransform.GetChild(i).GetComponent<CardAwardPrefab>();
			m_parentTransform.GetChild(i).gameObject.SetActive(false);
		}
		
		cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");

			// "en" gets the English caption and any other language the Chinese one.
			if (GameClient.Instance.m_strLanguage == "en")
			{
				m_leftLabel.text = normalColor + "Cumulative recharge";
			}
			else
			{
				m_leftLabel.text = normalColor + "累计充值";
			}

			m_countLabel.text = normalColor + data["Cash"].ToString();
		
		m_DeCodeQuota(data["Award"]);
	}
	
	public void m_DeCodeQuota(JsonData award_info)
	{
		// Each entry is passed to Init unchanged; entries past the slot count are ignored.
		for(int i=0;i<award_info.Count;i++)
		{
               //AwardType 4为卡牌 5符文 7为碎片 13为修正价值 14开服时间 15累计充值
			if(i<m_awardPrefabs.Length)
			{
				m_awardPrefabs[i].gameObject.SetActive(true);
				m_awardPrefabs[i].Init(award_info[i]);

			}
		}
	}
	
	/// <summary>
	/// Each key of an entry is its award type. Types 4, 5, 7 and 10 read an id from a nested
	/// object, and type 7 also reads Num; other types take the value directly. If an entry has
	/// several keys, each overwrites slot i, so the last key is shown.
	/// </summary>
	public void m_DeCode(JsonData award_info)
	{
		for(int i=0;i<award_info.Count;i++)
		{
			foreach (string key in award_info[i].Keys) 
			{
				Debug.Log("第"+i+"个===="+key);
				JsonData info_new=new JsonData();
				info_new["AwardType"]= key;
				if(key=="4")
				{
					info_new["AwardValue"]=award_info[i][key]["CardId"].ToString();
				}

				else if(key=="5")
				{
					info_new["AwardValue"]=award_info[i][key]["RuneId"].ToString();
				}
				else if(key=="7")
				{
					info_new["AwardValue"]=award_info[i][key]["ChipId"].ToString();
					info_new["AwardNum"]=award_info[i][key]["Num"].ToString();
				}
				else if(key=="10")
				{
					info_new["AwardValue"]=award_info[i][key]["PropId"].ToString();
				}
				else
				{
					info_new["AwardValue"]=award_info[i][key].ToString();
				}
				//AwardType 4为卡牌 5符文 7为碎片 13为修正价值 14开服时间 15累计充值
				if(i<m_awardPrefabs.Length)
				{
					m_awardPrefabs[i].gameObject.SetActive(true);
					m_awardPrefabs[i].Init(info_new);

				}
			}
			
		}
	}
}
