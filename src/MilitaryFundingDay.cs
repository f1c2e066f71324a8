/*
 * Shows one day cell in the award calendar. The cell shows its day number, whether its reward is
 * received, available today or not yet due, and it can open that day's reward details.
 */
using UnityEngine;

public class MilitaryFundingDay : MonoBehaviour 
{
	public UILabel m_labDays;
	public GameObject m_objAvailable;
	public UISprite m_sprReceived;
	public UISprite m_AwardIcon;
	LitJson.JsonData RewardJson;

	int clickDay;
	public void Init(bool isToday, string color,bool isReceived,int day,LitJson.JsonData data){
		Debug.Log("day"+day);
		clickDay=day;
		RewardJson=data;
		// Received days get the opened chest sprite. Every other day gets the closed sprite with
		// both markers hidden, unless the today branch below turns on the available marker.
		if(isReceived)
		{
			m_AwardIcon.spriteName="baoxiang_2";
			m_objAvailable.SetActive(false);
			m_sprReceived.gameObject.SetActive(true);
		}
		else
		{
			m_AwardIcon.spriteName="baoxiang_1";
			m_objAvailable.SetActive(false);
			m_sprReceived.gameObject.SetActive(false);
		}
		if (isToday) {
			m_objAvailable.SetActive(true);
			m_sprReceived.gameObject.SetActive(false);
		}
		// The colour key picks an NGUI colour prefix for the day number. Any key outside "1" to
		// "10" leaves the label unchanged.
		switch (color)
        {
		case "1":  m_labDays.text = "[3ad1cc]" + day.ToString(); break;
		case "2":  m_labDays.text = "[3ad19a]" + day.ToString(); break;
		case "3":  m_labDays.text = "[6dc94c]" + day.ToString(); break;
		case "4":  m_labDays.text = "[c7e550]" + day.ToString(); break;
		case "5":  m_labDays.text = "[f2f179]" + day.ToString(); break;
		case "6":  m_labDays.text = "[efb859]" + day.ToString(); break;
		case "7":  m_labDays.text = "[da8a3c]" + day.ToString(); break;
		case "8":  m_labDays.text = "[da5d2c]" + day.ToString(); break;
		case "9":  m_labDays.text = "[da402c]" + day.ToString(); break;
		case "10": m_labDays.text = "[a61f1f]" + day.ToString(); break;
        }
    }
	
	/// <summary>
	/// Uses the RewardDetails component found on a parent object: it shows that panel, then fills
	/// it with this day's award data and day number.
	/// </summary>
	void OnClickRewardDetails()
	{
		gameObject.GetComponentInParent<RewardDetails>().m_pobjAwardDetails.SetActive(true);
		transform.GetComponentInParent<RewardDetails>().Init(RewardJson,clickDay);
	
	}
}
