/*
 * Holds sensitive words grouped by their first character, loaded from a JSON array stored in
 * PlayerPrefs. It can mask those words in a string or report the first one found. init fills
 * dictSensWords, which Filter and GetSensitiveString both read, so nothing is found before it
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敏感词表，按首字符索引敏感词，用于过滤或检测文本中的敏感词
/// </summary>
public class SensitiveTable
{
	/// <summary>
	/// 将文本中的敏感词替换为*，可跳过HTML标记中的内容
	/// </summary>
	public string Filter(string str, bool skipHtmlMark = true)
	{
		if (string.IsNullOrEmpty(str))
		{
			return "";
		}
		bool inHtmlMark = false;
		List<string> words = null;
		for (int i = 0; i < str.Length; i++)
		{
			if (inHtmlMark)
			{
				if (str[i] == '>')
				{
					inHtmlMark = false;
				}
			}
			else if (str[i] == '<' && skipHtmlMark)
			{
				inHtmlMark = true;
			}
			else
			{
				// At each position outside a tag, the longest word in this character's list that
				// starts here becomes the same number of asterisks. If none matches, longest stays
				// empty and the string is rebuilt unchanged. Example: with words ab and abc, xabcx
				// becomes x***x.
				string rest = str.Substring(i);
				if (dictSensWords.TryGetValue(str[i], out words) && words.Count != 0)
				{
					string longest = "";
					foreach (string word in words)
					{
						if (rest.StartsWith(word) && word.Length > longest.Length)
						{
							longest = word;
						}
					}
					str = str.Substring(0, i) + new string('*', longest.Length) + str.Substring(i + longest.Length);
				}
			}
		}
		return str;
	}

	/// <summary>
	/// 从本地存储的词库数据中载入敏感词
	/// </summary>
	public void init(bool update)
	{
		// Without update, loaded words are appended to the old ones, so loading twice duplicates
		// entries.
		if (update)
		{
			dictSensWords.Clear();
		}
		string wordData = PlayerPrefs.GetString("WordData");
		if (string.IsNullOrEmpty(wordData))
		{
			return;
		}
		LitJson.JsonData data = LitJson.JsonMapper.ToObject<LitJson.JsonData>(wordData);
		if (data == null)
		{
			return;
		}
		for (int i = 0; i < data.Count; i++)
		{
			string word = data[i].ToString();
			if (!string.IsNullOrEmpty(word))
			{
				List<string> words;
				if (!dictSensWords.TryGetValue(word[0], out words))
				{
					words = new List<string>();
					dictSensWords[word[0]] = words;
				}
				words.Add(word);
			}
		}
	}

	/// <summary>
	/// 返回文本中找到的第一个敏感词，没有则返回空字符串
	/// </summary>
	public string GetSensitiveString(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return "";
		}
		for (int i = 0; i < str.Length; i++)
		{
			List<string> words = null;
			if (dictSensWords.TryGetValue(str[i], out words))
			{
				string rest = str.Substring(i);
				// Returns the first matching word in list order, not the longest.
				foreach (string word in words)
				{
					if (rest.StartsWith(word))
					{
						return word;
					}
				}
			}
		}
		return "";
	}

	protected Dictionary<char, List<string>> dictSensWords = new Dictionary<char, List<string>>();
}
