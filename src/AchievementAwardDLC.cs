/*
 * Builds a scrolling list of achievement rows from one JSON object, with a header showing how long
 * the event has left. Init first clears the old rows. It then sets the header from
 * userMapAchieve.NotOver and makes one prefab row per AchieveAward entry. Each row gets its
 * current progress from GetUserMapAchieve, a target parsed from the entry, and the status at the
 * same index of UserAchieveStatus. The grid and panel are repositioned after clearing and again
 * after filling.
 */
using UnityEngine;
using LitJson;

public class AchievementAwardDLC : UIWindow
{
	public GameObject		m_prefabList;
	public UIGrid			m_gridList;
	public UIDraggablePanel	m_drgpanelItems;
	public UILabel			m_DaysRemaining;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.transparent = true;
	}

	public void Init(JsonData data)
	{
		// Each child is detached before Destroy because Destroy only takes effect at the end of
		// the frame; without the detach, childCount would never drop and this loop would not end.
		Transform tra_temp = m_gridList.transform;
		while (tra_temp.childCount > 0)
		{
			Transform tra_child = tra_temp.GetChild(0);
			tra_child.parent = null;
			GameObject.Destroy(tra_child.gameObject);
		}
		m_gridList.Reposition();
		m_drgpanelItems.ResetPosition();
		m_gridList.transform.localPosition = new Vector3(0, 0, 0);

		JsonData data_Achieve = data["AchieveAward"];
		JsonData data_Status = data["UserAchieveStatus"];
		// NotOver feeds the remaining-time label and is also passed to every row as its isOver
		// flag, which is true when it equals "0".
		string notover = data["userMapAchieve"]["NotOver"].ToString();
		SetRemainingTime(notover);
	

		for (int i = 0; i < data_Achieve.Count; i++)
		{
			GameObject go = GameObject.Instantiate(m_prefabList);
			go.transform.parent = m_gridList.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0, 0, 0);

			// For Type "1", Cond2 is the target while Cond1 still picks which star counter is
			// read. For example, Cond1 "2" and Cond2 "10" show Star2/10.
			string cond1 = data_Achieve[i]["Cond1"].ToString();
			if (data_Achieve[i]["Type"].ToString() == "1") {
				cond1 = data_Achieve[i]["Cond2"].ToString();
			}
			int cur_progress = GetUserMapAchieve(data_Achieve[i]["Type"].ToString(), 
				                                data_Achieve[i]["Cond1"].ToString(), 
			                                    data["userMapAchieve"]);
			
			// UserAchieveStatus is read by the same index as AchieveAward, so it must have at
			// least as many entries.
			go.GetComponent<DLCAchievementAwardItem>().SetData(data_Achieve[i], cur_progress, int.Parse(cond1),  data_Status[i].ToString(), notover == "0");
		}
		m_gridList.Reposition();
		m_drgpanelItems.ResetPosition();
	}

	public int GetUserMapAchieve(string type, string cond1, JsonData userMapAchieve)
	{
		string value = "0";
		switch (type) {
			case "1":
		if (cond1 == "1") {
					value = userMapAchieve["Star1"].ToString();
				} else if(cond1 == "2") {
					value = userMapAchieve["Star2"].ToString();
				} else if(cond1 == "3") {
					value = userMapAchieve["Star3"].ToString();
				}
				break;
			case "2":
				value = userMapAchieve["AllStar"].ToString();
				break;
			case "3":
		value = userMapAchieve["PointsByOneMap"].ToString();
				break;
		}

		// An unmatched type or cond1 leaves value at "0", so the result is 0. A non-numeric field
		// makes int.Parse throw.
		return int.Parse(value);
	}

	public void SetRemainingTime(string lefttime)
	{
		string[] result = Common.TimeStampToDHM(int.Parse(lefttime));
		string time_string = "";
		// Only the largest non-zero unit is shown, plus one. For example, entries "2","5","30"
		// give "3" with the DLC_Day text. If all three are below 1, the DLC_END text is shown
		// instead.
		if (int.Parse(result[0]) >= 1) {
			time_string = (int.Parse(result[0]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Day");
		}else if (int.Parse(result[1]) >= 1) {
			time_string = (int.Parse(result[1]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Hour");
		}else if (int.Parse(result[2]) >= 1) {
			time_string = (int.Parse(result[2]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Minutes");
		}

		if (string.IsNullOrEmpty(time_string)) {
			m_DaysRemaining.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_END");
		} else {
			m_DaysRemaining.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("DLC_TimeRemaining"), new string[]{time_string});
		}
	}

	public void OnClickClose()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
