/*
 * Fills the skill-wash summary panel for one user card: wash count, skill level text, old and new
 * skill names, and whether the preview marker stays visible.
 */
using UnityEngine;
public class EvolutionWashObj : MonoBehaviour {
	public UILabel m_labelWashTime;
	public UILabel m_labelMaxLevel;
	public UILabel m_labelSkilEl;
	public UILabel m_labelSkilE2;
	public GameObject m_LabelPreview;
	public void Init(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime,bool isPreview)
	{
		// The card is looked up in Cards when that collection exists, otherwise in CardGroup. If
		// neither returns it, the method logs and returns before any label is touched.
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		m_labelWashTime.text = washTime.ToString();
		m_labelMaxLevel.text = strSkillLevel;
		// An empty old-skill id, or one the skill database does not know, clears the label.
		// Otherwise the skill's Name is shown.
		if (string.IsNullOrEmpty(strSkillOld) && strSkillOld != "0")
		{
			m_labelSkilEl.text = null;
		}
		else if (Singleton<SkillDataBase>.Instance.GetSkillData(strSkillOld) == null)
		{
			m_labelSkilEl.text = null;
		}
		else
		{
			m_labelSkilEl.text = Singleton<SkillDataBase>.Instance.GetSkillData(strSkillOld).Name;
		}
		// The new-skill label is only written for a non-empty id, so an empty id keeps whatever
		// text it already had.
		if (!string.IsNullOrEmpty(strSkillNew))
		{
			m_labelSkilE2.text = Singleton<SkillDataBase>.Instance.GetSkillData(strSkillNew).Name;
		}
		// Only hidden here, never re-shown.
		if(!isPreview){
			m_LabelPreview.SetActive(false);
		}
	}
}
