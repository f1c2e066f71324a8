/*
 * Shows one purchasable award: the reward widget is filled from the award's JSON form, and the
 * label from its type-based name.
 */
using LitJson;
using UnityEngine;

public class buyBattlePassItem : MonoBehaviour
{
	public UILabel m_awardItem_name;

	public CommonReward m_awardItem;

	public void InitItem(Award award)
	{
		m_awardItem.SetData(JsonMapper.ToObject(JsonMapper.ToJson(award)));
		m_awardItem_name.text = Common.GetAwardNameByAwardType(award.AwardType.ToString(), award.AwardValue.ToString(), award.AwardNum.ToString());
	}
}
