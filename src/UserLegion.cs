/*
 * Wraps the player's legion JSON. LegionID and LegionName fall back to 0 and an empty string when
 * their value is null, while StrengExpAdd and Duty are parsed with no fallback.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

public class UserLegion
{
	public JsonData m_pobjData;

	public int LegionID
	{
		get
		{
			if (m_pobjData["LegionId"] == null)
			{
				return 0;
			}
			return int.Parse(m_pobjData["LegionId"].ToString());
		}
	}

	public string LegionName
	{
		get
		{
			if (m_pobjData["LegionName"] == null)
			{
				return "";
			}
			return m_pobjData["LegionName"].ToString();
		}
	}

	public int StrengExpAdd => int.Parse(m_pobjData["StrengExpAdd"].ToString());

	public int Duty => int.Parse(m_pobjData["Duty"].ToString());

	public UserLegion(JsonData data)
	{
		m_pobjData = data;
	}
}
