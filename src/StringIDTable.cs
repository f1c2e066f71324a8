/*
 * Looks up localized UI text by string ID in a JSON object loaded asynchronously from a
 * per-language resource. Until the load callback has run, GetUIString returns null for every ID,
 * as it does for IDs missing from the table.
 */
using System;
using UnityEngine;

using LitJson;
using System.Linq;

using Action = System.Action;

/// <summary>
/// 存放界面ID索引表的类，通过界面ID获取对应的界面文字内容
/// 
/// </summary>
public class StringIDTable
{
	public string GetUIString(string stringId)
	{
		if (m_objLanguageTable == null || !m_objLanguageTable.Contains(stringId))
		{
			return null;
		}
		return m_objLanguageTable[stringId].ToString();
	}

	/// <summary>
	/// 读取新版本多语言，通过GameClient.Instance.m_strLanguage
	/// </summary>
	public void LoadStrings()
	{
		// Example: language en gives the path Localization/en/language_en.
		string strLanguage = GameClient.Instance.m_strLanguage + "/language_" + GameClient.Instance.m_strLanguage;
		ResourceSystem.LoadAsync("Localization/" +strLanguage , (asset) =>
		{
			TextAsset textasset = asset as TextAsset;
			m_objLanguageTable = JsonMapper.ToObject(textasset.text);
			Resources.UnloadAsset(textasset);
		});
	}

	public class StringLib
	{
		public StringLib(string[] strings)
		{
			m_szstrStrings = strings;
		}

		public string[] m_szstrStrings;
	}

	protected LitJson.JsonData m_objLanguageTable;
}
