/*
 * Shows one achievement row: a progress bar, a "current/target" label, reward icons, and one of
 * four status markers chosen by a status string. SetData fills everything from a JSON entry and
 * remembers the achievement and map-stage ids. OnClickReceive sends those ids to the server, and a
 * successful reply switches the row to status "3" and opens a reward box.
 */
using UnityEngine;
using LitJson;

public class DLCAchievementAwardItem : MonoBehaviour {
	public Transform m_Progress_Bg;
	public Transform m_Progress_Silder;
	public UILabel m_AchieveTitle;
	public UILabel m_AchieveProgress;
	public GameObject m_obj_receive;
	public GameObject m_obj_noachieved;
	public GameObject m_obj_complete;
    public GameObject m_obj_end;
	public GameObject m_AwardItem_Prefab;
	public UIGrid m_Grid_List;

	float m_pregress_width;
	string m_AchieveId;
    string m_MapStageId;

	public void SetAwardStatus(string status)
	{
		// Status "1" through "4" each turn on exactly one marker. Any other value hides all four.
		m_obj_noachieved.SetActive(status == "1");
		m_obj_receive.SetActive(status == "2");
		m_obj_complete.SetActive(status == "3");
        m_obj_end.SetActive(status == "4");

        if (status != "2")
        {
            transform.SetSiblingIndex(-1);
        }
        else
        {
            // A row in status "2" is moved to the first sibling position.
            transform.SetSiblingIndex(0);
        }
    }

	public void SetData(JsonData data, int cur_progress, int target_progress, string AchieveStatus, bool isOver)
	{
		// The usable bar width is the background's x scale minus 3. For example, with scale 203,
		// cur 3 and target 5, the slider width is 200 × 0.6 = 120.
		m_pregress_width = m_Progress_Bg.transform.localScale.x - 3;

		float progress = (float)cur_progress / target_progress;
		// Ratios above 1 are clamped to 1. A zero target gives Infinity or NaN, and both fall to
		// the full width here.
		m_Progress_Silder.localScale = new Vector3(m_pregress_width * (progress <= 1 ? progress : 1), m_Progress_Silder.localScale.y, 0);

		SetAwardStatus(AchieveStatus);
		m_AchieveId = data["Id"].ToString();
        m_MapStageId = data["MapStageId"].ToString();

        Transform tra_temp = m_Grid_List.transform;
		// Children are detached before Destroy so childCount drops at once and the loop ends.
		while (tra_temp.childCount > 0)
		{
			Transform tra_child = tra_temp.GetChild(0);
			tra_child.parent = null;
			GameObject.Destroy(tra_child.gameObject);
		}
		m_Grid_List.Reposition();
		m_Grid_List.transform.localPosition = new Vector3(0, 0, 0);


		m_AchieveTitle.text = data["Name"].ToString();
		m_AchieveProgress.text = cur_progress.ToString() + "/" + target_progress.ToString();

		JsonData data_Award = data["AchieveAward"];
		for (int i = 0; i < data_Award.Count; i++)
		{
			GameObject go = GameObject.Instantiate(m_AwardItem_Prefab);
			go.transform.parent = m_Grid_List.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0, 0, -5);

            go.GetComponent<CommonReward>().SetData(data_Award[i], true);
        }
    }

	public void OnClickReceive()
	{
        // Any other DLC type makes the click do nothing.
        if (DreamWarDLC.m_DLC_Type == "1")
        {
            UISystem.Instance.StartLoading(gameObject);

            WWWForm data = new WWWForm();
            data.AddField("AchieveId", m_AchieveId);
            data.AddField("MapId", m_MapStageId);

            GameServer.Instance.Request("seasonmapstagedlc.php?do=ReceiveAchieveAward", data, OnReceiveAchieveAward);
        }
	}

	void OnReceiveAchieveAward(GameServer.Response ret)
	{
        // The loading state ends whatever the result. Only a successful reply changes the status
        // and shows the award box with the reply data.
        UISystem.Instance.OnLoadOK(gameObject);

        if (ret.Success)
        {
            SetAwardStatus("3");

            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", (box) =>
            {
                box.GetComponent<SeasonReceiveAward>().Init(ret.Data);
            });
        }
	}
}
