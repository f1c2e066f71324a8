/*
 * Keeps the card table in two forms: the raw JSON array, and CardData objects keyed by card ID.
 * The constructor loads it from the "AllCards" cache file through DataBaseStorage. Refresh later
 * replaces it with the server's copy and rewrites the cache on success. GetCardForID,
 * GetCardForName and GetCards read the dictionary, while GetCardDataForID scans the raw array.
 * Awakening data, season names and harmonious card IDs come from separate requests, each kept in
 * its own field, and their lookups give null, empty or false until those responses arrive.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardDataBase : Singleton<CardDataBase>
{
	/// <summary>
	/// Holds the card objects, keyed by CardId. InitCardDatas uses Add, so a repeated ID in the
	/// JSON array throws. NetRGetAllCard clears this map first so that a refresh does not collide
	/// with cards loaded from the cache.
	/// </summary>
	private Dictionary<string, CardData> m_dictCardInfos = new Dictionary<string, CardData>();

	private bool m_bLoaded;

	/// <summary>
	/// Raw JSON array of card objects. It is null from the moment NetSGetAllCard sends its request
	/// until a successful response arrives, which is why GetCardDataForID checks m_bLoaded before
	/// using it.
	/// </summary>
	private JsonData m_szCardDatas;

	private const string m_cstrCardDatasKey = "AllCards";

	private CardData[] m_CardInfos;

	/// <summary>
	/// Pending Refresh callbacks. If Refresh is called several times before the server answers, the
	/// delegates are combined and every one receives the same single response.
	/// </summary>
	private Action<GameServer.Response> m_pfunOnUpdated;

	private JsonData m_AwakingCardDatas;

	/// <summary>
	/// Maps a season index to its display name. Indices -1 and 0 get fixed localized names, and
	/// server-supplied names fill index 1 upward.
	/// </summary>
	public Dictionary<int, string> m_SeasionCardNames = new Dictionary<int, string>();

	public static readonly List<string> DogFoodIDs = new List<string>
	{
		"8001",
		"8002",
		"8003",
		"8004",
		"8005",
		"8006",
		"8007",
		"8008",
		"8009"
	};

	private bool initHarmoniousCard;

	public List<string> HarmoniousCard = new List<string>();

	public bool IsLoaded => m_bLoaded;

	/// <summary>
	/// Restores the cards from the cache so lookups work before any network refresh. If the cache
	/// is empty or is not an array, IsLoaded stays false, and DatabaseController will then request
	/// the table.
	/// </summary>
	public CardDataBase()
	{
		if (DataBaseStorage.HasKey("AllCards"))
		{
			string cachedJson = DataBaseStorage.GetString("AllCards");
			m_szCardDatas = JsonMapper.ToObject(cachedJson);
			if (m_szCardDatas.IsArray && m_szCardDatas.Count > 0)
			{
				m_bLoaded = true;
				InitCardDatas();
			}
		}
	}

	public JsonData GetAllCards()
	{
		return m_szCardDatas;
	}

	public CardData GetCardForID(string cardID)
	{
		if (cardID == null)
		{
			return null;
		}
		if (m_dictCardInfos.ContainsKey(cardID))
		{
			return m_dictCardInfos[cardID];
		}
		return null;
	}

	/// <summary>
	/// Linear scan in dictionary order that returns the first card whose name matches, or null if
	/// none does.
	/// </summary>
	public CardData GetCardForName(string cardName)
	{
		foreach (CardData card in m_dictCardInfos.Values)
		{
			if (card.CardName.Equals(cardName))
			{
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches the raw JSON instead of the dictionary so that it returns the card's original
	/// JsonData. When no card matches, it logs the ID and returns null.
	/// </summary>
	public JsonData GetCardDataForID(string cardID)
	{
		if (!m_bLoaded)
		{
			return null;
		}
		for (int i = 0; i < m_szCardDatas.Count; i++)
		{
			if (string.Equals((string)m_szCardDatas[i]["CardId"], cardID))
			{
				return m_szCardDatas[i];
			}
		}
		DebugLog.Log("not find card, id: " + cardID);
		return null;
	}

	public void Refresh(Action<GameServer.Response> callback)
	{
		m_pfunOnUpdated = (Action<GameServer.Response>)Delegate.Combine(m_pfunOnUpdated, callback);
		NetSGetAllCard();
	}

	private void NetSGetAllCard()
	{
		// Clearing these first makes IsLoaded report false and GetCardDataForID return null until
		// the response arrives.
		m_bLoaded = false;
		m_szCardDatas = null;
		GameServer.Instance.Request("card.php?do=GetAllCard", null, NetRGetAllCard);
	}

	private void NetRGetAllCard(GameServer.Response ret)
	{
		// On failure the table stays unloaded, but m_dictCardInfos is not cleared, so dictionary
		// lookups keep returning the previous cards. The callbacks below still run and receive the
		// failed response.
		if (ret.Success)
		{
			m_bLoaded = true;
			m_szCardDatas = ret.Data["Cards"];
			m_dictCardInfos.Clear();
			InitCardDatas();
			DebugLog.Log("Cards: " + m_szCardDatas.Count);
			// Only a non-empty array is written, so an empty reply never overwrites a good cache.
			if (m_szCardDatas.IsArray && m_szCardDatas.Count > 0)
			{
				DataBaseStorage.SetString("AllCards", m_szCardDatas.ToJson());
			}
		}
		if (m_pfunOnUpdated != null)
		{
			Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
			// The callback is cleared before it runs, so each Refresh caller is notified exactly
			// once.
			m_pfunOnUpdated = null;
			pfunOnUpdated(ret);
		}
	}

	/// <summary>
	/// Creates one CardData per array element, in order, and adds each to the dictionary. It
	/// expects the dictionary not to contain these IDs already.
	/// </summary>
	private void InitCardDatas()
	{
		m_CardInfos = new CardData[m_szCardDatas.Count];
		for (int i = 0; i < m_CardInfos.Length; i++)
		{
			m_CardInfos[i] = new CardData(m_szCardDatas[i]);
			m_dictCardInfos.Add(m_CardInfos[i].CardId, m_CardInfos[i]);
		}
	}

	/// <summary>
	/// Builds a race bit and a star bit for each card, then keeps the card only if every bit it has
	/// is also set in mask. Cards whose race is outside "1" to "6" are skipped. A star outside 1 to
	/// 5 adds no bit, so such a card passes on its race alone. Example: with mask
	/// Race_2|Star_3|Star_4, a race "2" star 4 card is kept and a race "2" star 5 card is dropped.
	/// The result comes back ordered by CardData.ComparerByStar.
	/// </summary>
	public CardData[] GetCards(CardMask mask)
	{
		SortList<CardData> sortList = new SortList<CardData>(new CardData.ComparerByStar());
		foreach (string key in m_dictCardInfos.Keys)
		{
			CardData cardData = m_dictCardInfos[key];
			CardMask cardMask = 0;
			switch (cardData.Race)
			{
			case "1":
				cardMask |= CardMask.Race_1;
				break;
			case "2":
				cardMask |= CardMask.Race_2;
				break;
			case "3":
				cardMask |= CardMask.Race_3;
				break;
			case "4":
				cardMask |= CardMask.Race_4;
				break;
			case "5":
				cardMask |= CardMask.Race_5;
				break;
			case "6":
				cardMask |= CardMask.Race_6;
				break;
			default:
				continue;
			}
			switch (cardData.Star)
			{
			case 1:
				cardMask |= CardMask.Star_1;
				break;
			case 2:
				cardMask |= CardMask.Star_2;
				break;
			case 3:
				cardMask |= CardMask.Star_3;
				break;
			case 4:
				cardMask |= CardMask.Star_4;
				break;
			case 5:
				cardMask |= CardMask.Star_5;
				break;
			}
			if ((mask & cardMask) == cardMask)
			{
				sortList.Add(cardData);
			}
		}
		CardData[] cards = new CardData[sortList.Count];
		sortList.CopyTo(cards, 0);
		return cards;
	}

	/// <summary>
	/// Sends the request only until the first response arrives. The handler sets initHarmoniousCard
	/// even when the request fails, so later calls do nothing. Calls made before that first
	/// response each send a request.
	/// </summary>
	public void NetSGetAllHarmoniousCard()
	{
		if (!initHarmoniousCard)
		{
			WWWForm form = new WWWForm();
			form.AddField("GameName", GameClient.Instance.m_strGameName);
			GameServer.Instance.Request("resources.php?do=Default", form, NetSGetAllHarmoniousCardRes);
		}
	}

	/// <summary>
	/// Sends two independent requests whose responses may arrive in either order.
	/// </summary>
	public void QueryAwakingCard()
	{
		GameServer.Instance.Request("awakingCard.php?do=GetAwakingCard", null, OnCardAwakening);
		GameServer.Instance.Request("card.php?do=GetSeasonNames", null, GetSeasionNames);
	}

	private void GetSeasionNames(GameServer.Response ret)
	{
		// Testing for key 0 ensures the two fixed entries are added only once. Server names
		// overwrite keys 1 to n on later calls.
		if (!m_SeasionCardNames.ContainsKey(0))
		{
			m_SeasionCardNames.Add(-1, LanguageSystem.Instance.IDTable.GetUIString("TraditionSeason"));
			m_SeasionCardNames.Add(0, LanguageSystem.Instance.IDTable.GetUIString("Seasion"));
		}
		if (ret.Success && ret.Data != null)
		{
			for (int i = 0; i < ret.Data.Count; i++)
			{
				if (!m_SeasionCardNames.ContainsKey(i + 1))
				{
					m_SeasionCardNames.Add(i + 1, ret.Data[i].ToString());
				}
				else
				{
					m_SeasionCardNames[i + 1] = ret.Data[i].ToString();
				}
			}
		}
	}

	private void OnCardAwakening(GameServer.Response ret)
	{
		// A failed request leaves the previously received awakening data in place.
		if (ret.Success && ret.Data["AwakingCardInfos"] != null)
		{
			m_AwakingCardDatas = ret.Data["AwakingCardInfos"];
		}
	}

	/// <summary>
	/// The awakening data is a JSON object keyed by card ID. It is null until QueryAwakingCard gets
	/// a successful response, so this returns null before then.
	/// </summary>
	public JsonData GetAwakingCardDataForID(string cardID)
	{
		if (cardID == null)
		{
			return null;
		}
		if (m_AwakingCardDatas == null)
		{
			return null;
		}
		if (m_AwakingCardDatas.Contains(cardID))
		{
			return m_AwakingCardDatas[cardID];
		}
		return null;
	}

	private void NetSGetAllHarmoniousCardRes(GameServer.Response ret)
	{
		initHarmoniousCard = true;
		if (ret.Success && ret.Data != null && ret.Data.Contains("CardIds"))
		{
			JsonData cardIds = ret.Data["CardIds"];
			// Assigns a new list instead of clearing the old one, so any reference taken earlier
			// keeps the previous IDs.
			HarmoniousCard = new List<string>();
			for (int i = 0; i < cardIds.Count; i++)
			{
				HarmoniousCard.Add(cardIds[i].ToString());
			}
		}
	}

	public bool checkeCardHarmonious(string id)
	{
		bool result = false;
		if (HarmoniousCard.Contains(id))
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Maps a race code to a string ID. Any code not listed returns an empty string.
	/// </summary>
	public static string GetCardRaceStringId(string race)
	{
		switch (race)
		{
		case "1":
			return "kindom";
		case "2":
			return "senlin";
		case "3":
			return "manghuan";
		case "4":
			return "hell";
		case "5":
			return "mozu";
		case "6":
			return "shenzu";
		case "97":
			return "Card_Race97";
		case "98":
		case "99":
			return "items";
		case "100":
			return "boss_Race";
		default:
			return "";
		}
	}
}
