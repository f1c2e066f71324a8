/*
 * Read-only view over a card's JSON object that exposes equipment fields as strings. Each property
 * reads the JSON again on every access.
 */
using LitJson;
using System;
using UnityEngine;

public class EquipData
{
	private JsonData m_pobjData;

	public string CardId => m_pobjData["CardId"].ToString();

	public string EquipId => m_pobjData["CardId"].ToString();

	public string Name => m_pobjData["Name"].ToString();

	public string Skill => m_pobjData["Skill"].ToString();

	/// <summary>
	/// Card ID minus 20000; for example, "20015" gives "15". A non-numeric CardId makes int.Parse
	/// throw.
	/// </summary>
	public string ImageId => (int.Parse(CardId) - 20000).ToString() ?? "";

	public string CanDecompose => m_pobjData["CanDecompose"].ToString();

	public string Terminate => m_pobjData["Terminate"].ToString();

	public string EquipType => m_pobjData["EquipType"].ToString();

	public string Info => m_pobjData["Info"].ToString();

	public string SuppleSkillRadio => m_pobjData["SuppleSkillRadio"].ToString();

	public string SkillNewRadio => m_pobjData["SkillNewRadio"].ToString();

	public string[] LevelExp => m_pobjData["LevelExp"].ToString().Split(',');

	/// <summary>
	/// Takes the part after the first underscore of the third LevelExp entry. Example:
	/// "1_0,2_50,3_120" gives "120". It needs at least three entries, and the third must contain an
	/// underscore.
	/// </summary>
	public string maxExp => LevelExp[2].Split('_')[1];

	public EquipData(JsonData data)
	{
		m_pobjData = data;
	}
}
