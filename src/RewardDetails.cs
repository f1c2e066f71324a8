/*
 * Fills the reward-details popup for one day: a day-specific header image loaded asynchronously,
 * and one reward item per entry in "DaysAwardInfo".
 */
using UnityEngine;

public class RewardDetails : MonoBehaviour {
	public UITexture m_sprDays;
	public UIGrid m_AwardGrid;
	public GameObject m_pobjAwardDetails;
	public GameObject m_pobjAwardItem;
	
	public void Init(LitJson.JsonData data,int day)
	{

		ResourceSystem.LoadAsync("UIAtlas/EvilWave/tianshu_"+day.ToString(),(asset)=>{
			m_sprDays.mainTexture=asset as Texture;
		});
		Transform awardGridTransform = m_AwardGrid.transform;
		// Each child is detached before Destroy is called. Destroy only takes effect at the end of
		// the frame, so without detaching, childCount would never drop, the loop would not end,
		// and Reposition would also lay out the old items.
		while (awardGridTransform.transform.childCount > 0)
		{
			Transform child = awardGridTransform.transform.GetChild(0);
			child.parent = null;
			Destroy(child.gameObject);
		}

		for (int i = 0; i <data["DaysAwardInfo"].Count ; i++)
		{
			GameObject itemObj = Instantiate(m_pobjAwardItem);
			itemObj.transform.parent = m_AwardGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, 0);
			itemObj.name = i.ToString();			
			itemObj.GetComponent<SeasonRewardsType>().Init(data["DaysAwardInfo"][i]);
			
		}		
		m_AwardGrid.Reposition();
	}

	private void CloseSelf()
	{
		m_pobjAwardDetails.SetActive(false);
	}
}
