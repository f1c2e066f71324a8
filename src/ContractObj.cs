/*
 * Fills a contract result panel for one owned card. It finds the card in the user's card list or,
 * failing that, the card group, then writes the wash count, the level text, and the old and new
 * skill names. The preview label is hidden unless previewing.
 */
using UnityEngine;
using LitJson;
public class ContractObj : MonoBehaviour {
	
	public UILabel m_labelWashTime;
	public UILabel m_labelMaxLevel;
	
	public UILabel m_labelSkilEl;
	public UILabel m_labelSkilE2;

	public GameObject m_LabelPreview;


	public void Init (string id,string strSkillNew,string strSkillLevel,string strSkillOld,int washTime,bool isPreview)
	{
		// CardGroup is consulted only when Cards itself is null, not when Cards lacks this id.
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		else if (UserData.Instance.CardGroup != null)
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		if (userCard == null) {
			DebugLog.LogError("userCard == null");
			return;
		}

		CardData cardID = CardDataBase.Instance.GetCardForID(userCard.CardId);
		// With no old skill the wash count shows as given; otherwise it is incremented, e.g.
		// washTime 2 with an old skill shows 3.
		if (string.IsNullOrEmpty(strSkillOld) && strSkillOld != "0")
			m_labelWashTime.text = washTime.ToString();
		else
			m_labelWashTime.text = (washTime+1).ToString();
	
		m_labelMaxLevel.text = strSkillLevel;
		if (string.IsNullOrEmpty(strSkillOld) && strSkillOld != "0")
			m_labelSkilEl.text ="none";
		else if (SkillDataBase.Instance.GetSkillData(strSkillOld) == null)
			m_labelSkilEl.text ="none";
		else

	 		m_labelSkilEl.text = SkillDataBase.Instance.GetSkillData(strSkillOld).Name;
		if (!string.IsNullOrEmpty(strSkillNew))
			m_labelSkilE2.text =SkillDataBase.Instance.GetSkillData(strSkillNew).Name;
		if (!isPreview) {
			m_LabelPreview.SetActive (false);
		}
	}
}
