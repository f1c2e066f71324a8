/*
 * Lists arena rewards. On load it requests the reward table, and on success it builds one row per
 * entry under the grid: first the rank brackets from RankReward, then each war zone's rewards from
 * WarZoneReward. Rows get three-digit names from a shared counter, e.g. "000", and Reposition lays
 * them out. On failure the window goes back.
 */
using System;
using LitJson;
using UnityEngine;

public class ArenakingRankAwards : UIWindow
{
	public DynamisObj m_DynamisObj;

	public GameObject m_objAwardElement;

	public UIGrid m_Rankparent;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		m_DynamisObj.m_CreateObjCallback = AddObjCallBack;
		NetSGetRankAwards();
	}

	private void NetSGetRankAwards()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		WWWForm form = new WWWForm();
		form.AddField("Amount", 10);
		GameServer.Instance.Request("arenaking.php?do=WarZoneReward", form, NetRWarZoneReward);
	}

	private void NetRGetRankAwards(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
	}

	private void NetRWarZoneReward(GameServer.Response ret)
	{
		if (ret.Success)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			m_Rankparent.transform.DetachChildren();
			m_Rankparent.gameObject.transform.DetachChildren();
			int rowNumber = 0;
			if (ret.Data.Contains("RankReward") && ret.Data["RankReward"].IsArray)
			{
				for (int i = 0; i < ret.Data["RankReward"].Count; i++)
				{
					GameObject rankRow = UnityEngine.Object.Instantiate(m_objAwardElement);
					rankRow.name = rowNumber.ToString("000");
					rowNumber++;
					rankRow.transform.parent = m_Rankparent.transform;
					rankRow.transform.localScale = Vector3.one;
					rankRow.transform.localPosition = new Vector3(0f, 0f, 0f);
					ArenakingRankAwardsItem rankItem = rankRow.GetComponent<ArenakingRankAwardsItem>();
					// The bracket reads "min~max", e.g. 1 and 10 give "1~10". The item shows a
					// zone badge only for empty bracket text, so zone 6 passed here draws no
					// badge.
					string numTxt = ret.Data["RankReward"][i]["min"].ToString() + "~" + ret.Data["RankReward"][i]["max"].ToString();
					rankItem.Init(6, numTxt, ret.Data["RankReward"][i]["award"]);
				}
			}
			if (ret.Data.Contains("WarZoneReward") && ret.Data["WarZoneReward"].IsArray)
			{
				// WarZoneReward holds zones 1 to Count, zone n at array index n-1, and is walked from
				// the highest down.
				for (int zone = ret.Data["WarZoneReward"].Count; zone > 0; zone--)
				{
					// Each zone entry is an array of rewards, one row each, passed with empty
					// bracket text so the zone badge shows.
					for (int j = 0; j < ret.Data["WarZoneReward"][zone - 1].Count; j++)
					{
						GameObject zoneRow = UnityEngine.Object.Instantiate(m_objAwardElement);
						zoneRow.name = rowNumber.ToString("000");
						rowNumber++;
						zoneRow.transform.parent = m_Rankparent.transform;
						zoneRow.transform.localScale = Vector3.one;
						zoneRow.transform.localPosition = new Vector3(0f, 0f, 0f);
						ArenakingRankAwardsItem zoneItem = zoneRow.GetComponent<ArenakingRankAwardsItem>();
						// If a zone row brings the counter to 17, it jumps to 18, so the next row
						// is named "018".
						if (rowNumber == 17)
						{
							rowNumber = 18;
						}
						zoneItem.Init(zone, "", ret.Data["WarZoneReward"][zone - 1][j]);
					}
				}
			}
			m_Rankparent.Reposition();
		}
		else
		{
			UISystem.Instance.OnWindowLoadFailedAndBackward(this);
		}
	}

	private void AddObjCallBack(GameObject obj, JsonData data)
	{
		obj.GetComponent<ArenakingRankAwardsItem>();
	}

	private void OnReturn()
	{
		UISystem.Instance.Backward(base.gameObject);
	}
}
