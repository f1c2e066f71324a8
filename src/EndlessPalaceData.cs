/*
 * Holds the client-side state of the endless palace mode as one shared instance. This state covers
 * resource counters, the current layer's stages, and lookup tables of holy items, holy keywords
 * and level keywords. The Init methods fill it from server JSON, and the UI classes read it
 * through the Get...Data lookups, which return null for unknown ids. SetCurHolyList builds a
 * keyword list without repeats from the chosen holy items. It should run after InitHolyData has
 * filled allHolyDic, because items not yet in the table are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using P31RestKit;
using UnityEngine;

public class EndlessPalaceData : Singleton<EndlessPalaceData>
{
	public bool InChallenge;

	public string ActivityTime;

	public string Describe;

	public string LayerNow;

	public int HolySpirit_Max;

	public int HolySpirit_Now;

	public int Ticket_Max;

	public int Ticket_Now;

	public int Ticket_BuyNum;

	public int Ticket_Price;

	public int Ticket_BuyType;

	public int LifePoint_Max;

	public int LifePoint_Now;

	public int LifePoint_BuyNum;

	public int LifePoint_Price;

	public int LifePoint_BuyType;

	public int ActionPower_Max;

	public int ActionPower_Now;

	public int ActionPower_BuyNum;

	public int ActionPower_Price;

	public int ActionPower_BuyType;

	/// <summary>
	/// Three stage slots for the current layer; a slot stays null when its stage entry is empty or
	/// absent.
	/// </summary>
	public PalaceLevelData[] PalaceLevelDatas;

	public JsonData LevelAwardData;

	public int TakeHolyNumMax;

	public int EquipHolyNumMax;

	public Dictionary<string, HolyModel> allHolyDic = new Dictionary<string, HolyModel>();

	public Dictionary<string, KeyWordLevel> allKwLevelDic = new Dictionary<string, KeyWordLevel>();

	public Dictionary<string, KeyWordHoly> allKwHolyDic = new Dictionary<string, KeyWordHoly>();

	public List<string> selHolyList = new List<string>();

	public List<string> curHolyList = new List<string>();

	public List<string> curHolyKwList = new List<string>();

	public Dictionary<string, Dictionary<string, int>> curKeywordDic = new Dictionary<string, Dictionary<string, int>>();

	/// <summary>
	/// Level keyword ids read from "SenceKeyId"; InitHomeData keeps them unique.
	/// </summary>
	public List<string> canActiveLvKwIDs = new List<string>();

	/// <summary>
	/// Maps a holy type name to the keyword ids listed in its "value" string.
	/// </summary>
	public Dictionary<string, string[]> HolyTypeDic = new Dictionary<string, string[]>();

	/// <summary>
	/// Each block is applied only when its key exists, so absent keys leave the previous values in
	/// place. The nested "Max", "Now", "BuyNum", "Price" and "buyType" fields go through int.Parse,
	/// which throws on non-numeric text; that exception is not caught here and ends the method
	/// early.
	/// </summary>
	public void InitHomeData(JsonData _data)
	{
		if (_data == null)
		{
			return;
		}
		UnityEngine.Debug.Log(_data.ToJson());
		if (_data.Contains("InitPower") && _data["InitPower"] != null)
		{
			JsonData initPower = _data["InitPower"];
			if (initPower.Contains("desc"))
			{
				Describe = initPower["desc"].ToString();
			}
			if (initPower.Contains("HolySpirit") && initPower["HolySpirit"] != null)
			{
				HolySpirit_Max = int.Parse(initPower["HolySpirit"]["Max"].ToString());
				HolySpirit_Now = int.Parse(initPower["HolySpirit"]["Now"].ToString());
			}
			if (initPower.Contains("Ticket") && initPower["Ticket"] != null)
			{
				Ticket_Max = int.Parse(initPower["Ticket"]["Max"].ToString());
				Ticket_Now = int.Parse(initPower["Ticket"]["Now"].ToString());
				Ticket_BuyNum = int.Parse(initPower["Ticket"]["BuyNum"].ToString());
				Ticket_Price = int.Parse(initPower["Ticket"]["Price"].ToString());
				Ticket_BuyType = int.Parse(initPower["Ticket"]["buyType"].ToString());
			}
			if (initPower.Contains("LifePiont") && initPower["LifePiont"] != null)
			{
				LifePoint_Max = int.Parse(initPower["LifePiont"]["Max"].ToString());
				LifePoint_Now = int.Parse(initPower["LifePiont"]["Now"].ToString());
				LifePoint_BuyNum = int.Parse(initPower["LifePiont"]["BuyNum"].ToString());
				LifePoint_Price = int.Parse(initPower["LifePiont"]["Price"].ToString());
				LifePoint_BuyType = int.Parse(initPower["LifePiont"]["buyType"].ToString());
			}
			if (initPower.Contains("ActionPower") && initPower["ActionPower"] != null)
			{
				ActionPower_Max = int.Parse(initPower["ActionPower"]["Max"].ToString());
				ActionPower_Now = int.Parse(initPower["ActionPower"]["Now"].ToString());
				ActionPower_BuyNum = int.Parse(initPower["ActionPower"]["BuyNum"].ToString());
				ActionPower_Price = int.Parse(initPower["ActionPower"]["Price"].ToString());
				ActionPower_BuyType = int.Parse(initPower["ActionPower"]["buyType"].ToString());
			}
		}
		if (_data.Contains("activityTime"))
		{
			ActivityTime = _data["activityTime"].ToString();
		}
		if (_data.Contains("TakeHolyMax"))
		{
			TakeHolyNumMax = int.Parse(_data["TakeHolyMax"].ToString());
		}
		if (_data.Contains("EquipHolyMax"))
		{
			EquipHolyNumMax = int.Parse(_data["EquipHolyMax"].ToString());
		}
		if (_data.Contains("Holy") && _data["Holy"] != null)
		{
			// The list is cleared whenever "Holy" is present, so a value that is empty or not an
			// array empties the selection instead of keeping the old one.
			selHolyList.Clear();
			if (_data["Holy"].IsArray && _data["Holy"].Count != 0)
			{
				for (int i = 0; i < _data["Holy"].Count; i++)
				{
					string holyId = _data["Holy"][i].ToString();
					selHolyList.Add(holyId);
				}
			}
		}
		if (_data.Contains("SenceKeyId") && _data["SenceKeyId"] != null)
		{
			canActiveLvKwIDs.Clear();
			if (_data["SenceKeyId"].IsArray && _data["SenceKeyId"].Count != 0)
			{
				for (int j = 0; j < _data["SenceKeyId"].Count; j++)
				{
					string keywordId = _data["SenceKeyId"][j].ToString();
					// Duplicates are dropped, so ["a","b","a"] yields ["a","b"].
					if (!canActiveLvKwIDs.Contains(keywordId))
					{
						canActiveLvKwIDs.Add(keywordId);
					}
				}
			}
		}
		// Any missing key or bad value inside "CurrentLayer" lands in the catch, which marks the
		// player as not in a challenge and leaves three empty slots. A "currentSence" array longer
		// than three also ends up here, because index 3 is out of range.
		try
		{
			InChallenge = true;
			PalaceLevelDatas = new PalaceLevelData[3];
			JsonData currentLayer = _data["CurrentLayer"];
			LayerNow = currentLayer["layerId"].ToString();
			for (int k = 0; k < currentLayer["currentSence"].Count; k++)
			{
				JsonData stageData = currentLayer["currentSence"][k];
				if (stageData != null && stageData.Count != 0)
				{
					PalaceLevelData palaceLevelData = new PalaceLevelData(stageData);
					PalaceLevelDatas[k] = palaceLevelData;
				}
			}
		}
		catch
		{
			InChallenge = false;
			PalaceLevelDatas = new PalaceLevelData[3];
		}
	}

	/// <summary>
	/// For example, Ticket_Now 2 and Ticket_Max 5 give "2/5"; the holy spirit display shows only
	/// the current value.
	/// </summary>
	public string GetTicketDisplay()
	{
		return Ticket_Now + "/" + Ticket_Max;
	}

	public string GetHolySpiritDisplay()
	{
		return HolySpirit_Now.ToString();
	}

	public string GetLifePointDisplay()
	{
		return LifePoint_Now + "/" + LifePoint_Max;
	}

	public string GetActionPowerDisplay()
	{
		return ActionPower_Now + "/" + ActionPower_Max;
	}

	/// <summary>
	/// Rebuilds allHolyDic from the object under "data", keyed by each property name.
	/// Dictionary.Add throws if an id repeats.
	/// </summary>
	public void InitHolyData(JsonData _data)
	{
		if (_data == null)
		{
			return;
		}
		allHolyDic.Clear();
		IDictionary records = _data["data"];
		if (records == null || records.Count == 0)
		{
			return;
		}
		foreach (object key in records.Keys)
		{
			string id = key.ToString();
			HolyModel value = new HolyModel((JsonData)records[key]);
			allHolyDic.Add(id, value);
		}
	}

	public void InitKwLevelData(JsonData _data)
	{
		if (_data == null)
		{
			return;
		}
		allKwLevelDic.Clear();
		IDictionary records = _data["data"];
		foreach (object key in records.Keys)
		{
			string id = key.ToString();
			KeyWordLevel value = new KeyWordLevel((JsonData)records[key]);
			allKwLevelDic.Add(id, value);
		}
	}

	public void InitKwHolyData(JsonData _data)
	{
		if (_data == null)
		{
			return;
		}
		allKwHolyDic.Clear();
		IDictionary records = _data["data"];
		foreach (object key in records.Keys)
		{
			string id = key.ToString();
			KeyWordHoly value = new KeyWordHoly((JsonData)records[key]);
			allKwHolyDic.Add(id, value);
		}
	}

	/// <summary>
	/// Each entry's "value" is split on underscores, so "k1_k2" becomes ["k1","k2"]. The table is
	/// cleared first and then left empty for a payload that is not an array or is empty.
	/// </summary>
	public void InitKwHolyTypeData(JsonData _data)
	{
		if (_data == null)
		{
			return;
		}
		HolyTypeDic.Clear();
		if (!_data.IsArray || _data.Count == 0)
		{
			return;
		}
		for (int i = 0; i < _data.Count; i++)
		{
			JsonData holyType = _data[i];
			string typeName = holyType["TypeName"].ToString();
			string[] keywords = holyType["value"].ToString().Split('_');
			HolyTypeDic.Add(typeName, keywords);
		}
	}

	/// <summary>
	/// Stores the caller's list itself rather than a copy. It then collects the keywords of the
	/// known holy items in order, without repeats; ids missing from allHolyDic add nothing.
	/// </summary>
	public void SetCurHolyList(List<string> _ids)
	{
		curHolyList = _ids;
		curHolyKwList.Clear();
		for (int i = 0; i < curHolyList.Count; i++)
		{
			HolyModel holyModelData = GetHolyModelData(curHolyList[i]);
			if (holyModelData == null)
			{
				continue;
			}
			for (int j = 0; holyModelData.KeyWords != null && j < holyModelData.KeyWords.Count; j++)
			{
				string keyword = holyModelData.KeyWords[j];
				if (!curHolyKwList.Contains(keyword))
				{
					curHolyKwList.Add(keyword);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when the keyword id is unknown.
	/// </summary>
	public void DoHolyKw(string id, List<string> holyId)
	{
		if (allKwHolyDic.ContainsKey(id))
		{
			allKwHolyDic[id].SetHolyID(holyId);
		}
	}

	public KeyWordHoly GetKeyWordHolyData(string _id)
	{
		if (!allKwHolyDic.ContainsKey(_id))
		{
			return null;
		}
		return allKwHolyDic[_id];
	}

	public HolyModel GetHolyModelData(string _id)
	{
		if (!allHolyDic.ContainsKey(_id))
		{
			return null;
		}
		return allHolyDic[_id];
	}

	public KeyWordLevel GetKeyWordLevelData(string _id)
	{
		if (!allKwLevelDic.ContainsKey(_id))
		{
			return null;
		}
		return allKwLevelDic[_id];
	}

	/// <summary>
	/// Unknown ids are ignored.
	/// </summary>
	public void SetHolyStatus(string id, int status)
	{
		HolyModel holyModelData = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(id);
		if (holyModelData != null)
		{
			holyModelData.Status = status;
		}
	}

	/// <summary>
	/// The parameter defaults to null, so calling this with no argument clears the stored award
	/// data.
	/// </summary>
	public void SetLevelAwardData(JsonData _data = null)
	{
		LevelAwardData = _data;
	}
}
