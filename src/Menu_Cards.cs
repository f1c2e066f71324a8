/*
 * Card album page. The first Show sets up six race buckets, each with six star lists, and asks the
 * server for the user's owned card IDs. On reply, every catalog card is filed into its race and
 * star bucket and marked owned or not. UpdateCards flattens the buckets that pass the race, star
 * and season filters into m_listCards, which ListCycle reads one row at a time through Callback.
 * Each filter picker opens a select-group box. Picking a new value stores the id, then clears and
 * rebuilds both the list and the cycle.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using LitJson;
using System;

public class Menu_Cards : MonoBehaviour
{
	public AlbumInterface m_albumInterface;

	public GameObject m_objElementPrefab;
	public UIGrid m_objGrids;

	public UISprite m_uiSpriteBackground1;
	public UISprite m_uiSpriteBackground2;
	public UISprite m_uiSpriteBackground3;
	public UISprite m_uiSpriteBackground4;

	public StringIDLabel m_racelabel;
	public StringIDLabel m_starlabel;

	public UILabel m_labelCount;

	public ListCycle m_Cycle;
	/// <summary>
	/// Localisation keys for the race picker. Index 0 means all races; indexes 1..6 match the Race
	/// values and the m_objCards order.
	/// </summary>
	private string[] m_strRecordRaceClass = new string[7];
	/// <summary>
	/// Star picker keys. Index 0 means all stars; 1..5 are single star levels.
	/// </summary>
	private string[] m_strRecordStarClass = new string[6];

	public struct CardItem
	{
		public CardData info;
		public bool show;
	}

	public struct CardShow
	{
		/// <summary>
		/// Six lists, indexed by Star - 1.
		/// </summary>
		public List<CardItem>[] starsList;
	}

	private CardShow m_objForest;
	private CardShow m_objHell;
	private CardShow m_objSavage;
	private CardShow m_objKingdom;
	private CardShow m_objMozu;
	private CardShow m_objShenzu;
	/// <summary>
	/// Bucket i holds race i + 1. The structs are copied in, but each copy carries the same
	/// starsList array, so the lists filled through m_objCards are the very lists of the named
	/// fields.
	/// </summary>
	List<CardShow> m_objCards = new List<CardShow>();
	public UILabel m_stringSeasionSelectName;
	public struct CardShowSimple
	{
		public string id;
		public bool show;
	}
	List<CardShowSimple> m_listCards = new List<CardShowSimple>();
	/// <summary>
	/// Owned card IDs from the last server reply, read only while the buckets are filled.
	/// </summary>
	private JsonData m_JsData;


	/// <summary>
	/// Cards per row, taken from the row prefab's slot count. Every row and index calculation
	/// depends on it.
	/// </summary>
	private int m_nCountInLine;
	private int m_SelectRaceID;
	private int m_SelectStarID;
	/// <summary>
	/// 0 by default. -1 selects cards whose season field is only "0"; any other value selects cards
	/// that list that id.
	/// </summary>
	private int m_SelectSeasionID;

	/// <summary>
	/// Set only after a successful reply, so a failed or pending load is retried on the next
	/// Show(true).
	/// </summary>
	private bool m_bInited = false;

	public void Show(bool show)
	{
		gameObject.SetActive(show);
		m_labelCount.gameObject.SetActive(show);

		if (show && !m_bInited)
		{
			LoadCardsData();
		}
	}

	private void LoadCardsData()
	{
		// The ListCycle prefab must already carry a CardElementSet.
		m_nCountInLine = m_Cycle.m_objPrefab.GetComponent<CardElementSet>().m_objs.Length;
		m_SelectRaceID = 0;
		m_SelectStarID = 0;
		m_SelectSeasionID = 0;
		m_strRecordRaceClass[0] = "all_races";
		m_strRecordRaceClass[1] = "kindom";
		m_strRecordRaceClass[2] = "senlin";
		m_strRecordRaceClass[3] = "manghuan";
		m_strRecordRaceClass[4] = "hell";
		m_strRecordRaceClass[5] = "mozu";
		m_strRecordRaceClass[6] = "shenzu";
		m_strRecordStarClass[0] = "allStartLv";
		m_strRecordStarClass[1] = "startLv_1";
		m_strRecordStarClass[2] = "startLv_2";
		m_strRecordStarClass[3] = "startLv_3";
		m_strRecordStarClass[4] = "startLv_4";
		m_strRecordStarClass[5] = "startLv_5";
		// Each bucket gets its arrays before being added to m_objCards, because the copies share
		// only what is assigned at that point.
		m_objKingdom.starsList = new List<CardItem>[6];
		m_objForest.starsList = new List<CardItem>[6];
		m_objSavage.starsList = new List<CardItem>[6];
		m_objHell.starsList = new List<CardItem>[6];
		m_objMozu.starsList = new List<CardItem>[6];
		m_objShenzu.starsList = new List<CardItem>[6];

		for (int i = 0; i < 6; i++)
		{
			m_objKingdom.starsList[i] = new List<CardItem>();
			m_objForest.starsList[i] = new List<CardItem>();
			m_objSavage.starsList[i] = new List<CardItem>();
			m_objHell.starsList[i] = new List<CardItem>();
			m_objMozu.starsList[i] = new List<CardItem>();
			m_objShenzu.starsList[i] = new List<CardItem>();
		}

		m_objCards.Add(m_objKingdom);
		m_objCards.Add(m_objForest);
		m_objCards.Add(m_objSavage);
		m_objCards.Add(m_objHell);
		m_objCards.Add(m_objMozu);
		m_objCards.Add(m_objShenzu);

		// Loading stays on the album window until OnAckGetUserCardIds reports OK or failure.
		UISystem.Instance.StartLoading(m_albumInterface.gameObject);
		GameServer.Instance.Request("card.php?do=GetUserCardIds", null, OnAckGetUserCardIds);
	}

	void OnAckGetUserCardIds(GameServer.Response res)
	{
		if (!res.Success)
		{
			// On failure m_bInited stays false, and the album window is closed.
			UISystem.Instance.OnWindowLoadFailedAndBackward(m_albumInterface);
			return;
		}
		UISystem.Instance.OnLoadOK(m_albumInterface.gameObject);

		m_bInited = true;

		m_JsData = res.Data["CardIds"];
		CardData[] result = Singleton<CardDataBase>.Instance.GetCards(CardMask.All);

		// Walks the catalog from the last card to the first, so within a bucket cards appear in
		// reverse catalog order. Catalog A then B ends up as B, A.
		for (int i = result.Length - 1; i >= 0; i--)
		{
			// Only races 1..6 have a bucket. Contract cards never enter the album.
			if (int.Parse(result[i].Race) < 1 || int.Parse(result[i].Race) > 6)
				continue;
			if (result[i].isContract)
				continue;
			CardItem card;
			card.info = result[i];
			card.show = false;
			// Linear scan of the owned IDs, compared as strings. A card is owned if any entry
			// equals its CardId.
			for (int idx = 0; idx < m_JsData.Count; ++idx)
			{
				if (m_JsData[idx] == null)
					continue;
				string value = m_JsData[idx].ToString();
				if (value.Equals(result[i].CardId))
				{
					card.show = true;
					break;
				}
			}
			// Star must be 1..6 here because it indexes the six star lists.
			m_objCards[int.Parse(result[i].Race) - 1].starsList[result[i].Star - 1].Add(card);
		}
		UpdateCards();
		// Row count is ceil(cards / per row). For example, 13 cards at 5 per row gives ceil(2.6) =
		// 3 rows.
		m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
	}

	/// <summary>
	/// Fills row "index" with its slice of m_listCards. A row past the end gets 0 cards and is left
	/// untouched.
	/// </summary>
	private void Callback(int index, GameObject obj)
	{
		// With 13 cards and 5 per row: row 2 gets 13 - 10 = 3 cards (positions 10..12), and row 3
		// gets -2, which is clamped to 0.
		int canShowCardNum = Mathf.Clamp(m_listCards.Count - index * m_nCountInLine, 0, m_nCountInLine);
		if (canShowCardNum < 1)
		{
			return;
		}
		CardShowSimple[] tmpCards = new CardShowSimple[canShowCardNum];
		for (int counter = 0; counter < canShowCardNum; ++counter)
		{
			tmpCards[counter] = m_listCards[index * m_nCountInLine + counter];
		}
		obj.GetComponent<CardElementSet>().Init(tmpCards);
	}

	/// <summary>
	/// Appends the season-matching cards of one race/star bucket to m_listCards and returns how many
	/// of them are owned. totalCounter is worked out but not returned.
	/// </summary>
	private int abstractCards(int race, int star)
	{
		int collectCounter = 0;
		int totalCounter = 0;
		for (int idx = 0; idx < m_objCards.Count; ++idx)
		{
			for (int idy = 0; idy < m_objCards[idx].starsList.Length; ++idy)
			{
				totalCounter += m_objCards[idx].starsList[idy].Count;
			}
		}
		// race and star are 1-based and are turned into bucket and list indexes here.
		for (int i = 0; i < m_objCards[race - 1].starsList[star - 1].Count; i++)
		{
			CardItem card = m_objCards[race - 1].starsList[star - 1][i];
			if (IsSelectSeasion(card.info.CardId, card.info.SeasonCard))
			{
				CardShowSimple tmp;
				tmp.id = card.info.CardId;
				tmp.show = card.show;
				if (tmp.show)
				{
					collectCounter += 1;
				}
				m_listCards.Add(tmp);
			}
		}
		return collectCounter;
	}

	private bool IsSelectSeasion(string userID, string SeasonCard)
	{
		// SeasonCard is a comma-separated list of season ids. Matching is done on whole entries,
		// so "2,5" matches season 2 or 5 but not 25.
		List<string> splitSeasonCards = new List<string>(SeasonCard.Split(','));
		if (m_SelectSeasionID == -1)
		{
			if (splitSeasonCards.Count == 1 && splitSeasonCards[0] == "0")
				return true;
			else
				return false;
		}
		if (splitSeasonCards.Contains(m_SelectSeasionID.ToString()))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds m_listCards from the current filters. The label shows owned/listed, and the owned
	/// count goes to the handbook achievement check.
	/// </summary>
	private void UpdateCards()
	{
		// Every caller relies on this clear, so repeated refreshes never stack cards.
		m_listCards.Clear();

		int ownedCount = 0;

		if (m_SelectRaceID != 0)		//种族类型筛选
		{
			if (m_SelectStarID != 0)	//星级筛选
			{
				ownedCount += abstractCards(m_SelectRaceID, m_SelectStarID);
			}
			else
			{
				// With the race fixed, its star lists are appended in order 1..6, so the listed
				// cards are grouped by star.
				for (int i = 0; i < 6; i++)
				{
					ownedCount += abstractCards(m_SelectRaceID, i + 1);
				}
			}
		}
		else
		{
			if (m_SelectStarID != 0)	//星级筛选
			{
				// With the star fixed, the same star list of races 1..6 is appended in race order.
				for (int i = 0; i < 6; i++)
				{
					ownedCount += abstractCards(i + 1, m_SelectStarID);
				}
			}
			else
			{
				for (int j = 0; j < 6; j++)
				{
					// With both filters set to "all", stars 1..6 are walked, so every star
					// bucket is part of both counts.
					for (int i = 0; i < 6; i++)
					{
						ownedCount += abstractCards(j + 1, i + 1);
					}
				}
			}
		}
		// Shown as owned/listed. For example, 4 owned out of 13 filtered cards reads "4/13".
		m_labelCount.text = ownedCount.ToString() + "/" + m_listCards.Count.ToString();
		SteamStatsAndAchievements.Instance.CheckUnLockAchievementForAchievementsHandBook(ownedCount);
	}

	private void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}

	/// <summary>
	/// Rebuilds with the filters already stored. The selected race field is not changed here. The
	/// cycle is cleared first so Init starts from the new row count.
	/// </summary>
	private void OnClickHell()
	{
		m_Cycle.Clear();
		m_listCards.Clear();
		UpdateCards();
		m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
	}

	private void OnClickKingdomOnClickRaceClass()
	{
		m_Cycle.Clear();
		m_listCards.Clear();
		UpdateCards();
		m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
	}

	private void OnClickSavage()
	{
		m_Cycle.Clear();
		m_listCards.Clear();
		UpdateCards();
		m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
	}

	private void OnClickForest()
	{
		m_Cycle.Clear();
		m_listCards.Clear();
		UpdateCards();
		m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
	}

	private void OnClickRaceClass()
	{
		// The picker gets seven entries, ids 0..6, which match m_SelectRaceID. The current race is
		// preselected, and the choice goes to OnClickRecordRaceClass.
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
		{
			SelectGroup mSelectGroup = layer.GetComponent<SelectGroup>();
			for (int i = 0; i < m_strRecordRaceClass.Length; i++)
			{
				mSelectGroup.AddElement(m_strRecordRaceClass[i], i);
			}
			mSelectGroup.setSelectElement(m_SelectRaceID);
			mSelectGroup.ShowGroup(OnClickRecordRaceClass);
		});
	}

    private void OnClickStarClass()
	{
		// Six entries, ids 0..5, with the current star preselected.
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
		{
			SelectGroup mSelectGroup = layer.GetComponent<SelectGroup>();
			for (int i = 0; i < m_strRecordStarClass.Length; i++)
			{
				mSelectGroup.AddElement(m_strRecordStarClass[i], i);
			}
			mSelectGroup.setSelectElement(m_SelectStarID);
			mSelectGroup.ShowGroup(OnClickRecordStarClass);
		});
	}

	private void OnClickSeasionClass()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
		{

			SelectGroup mSelectGroup = layer.GetComponent<SelectGroup>();
			// Season entries come from the card database's id-to-name table, keyed by season id.
			foreach (var info in Singleton<CardDataBase>.Instance.m_SeasionCardNames)
			{
				mSelectGroup.AddElement(info.Value, info.Key, false);
			}

			mSelectGroup.setSelectElement(m_SelectSeasionID);
			mSelectGroup.ShowGroup(OnClickSeasionElement);

		});
	}

	private void OnClickSeasionElement(int id)
	{
		// Picking the current season does nothing.
		if (m_SelectSeasionID == id)
			return;
		m_SelectSeasionID = id;
		// id must be a key of the season name table, or this lookup throws.
		m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[id];
		// Rebuilds using the stored race and star together with the new season.
		selectRace(m_SelectRaceID);
	}

	private void selectRace(int id)
	{
		// The GC call runs for every id. Cases 0..6 all perform the same rebuild from the stored
		// filters; any other id stops after the GC call.
		GameClient.Instance.GC(true);
		switch (id)
		{
			case 6:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 5:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 4:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 3:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 2:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 1:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
			case 0:
				m_Cycle.Clear();
				m_listCards.Clear();
				UpdateCards();
				m_Cycle.Init(Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine), Callback);
				return;
		}
	}

	private void OnClickRecordRaceClass(int id)
	{
		if (id == m_SelectRaceID)
			return;
		// Stored before selectRace because UpdateCards reads the filter from this field, not from
		// the argument.
		m_SelectRaceID = id;

		selectRace(id);

		// The label key mirrors m_strRecordRaceClass. An id outside 0..6 falls back to all races.
		switch (id)
		{
			case 0:
				m_racelabel.stringID = "all_races";
				break;
			case 1:
				m_racelabel.stringID = "kindom";
				break;
			case 2:
				m_racelabel.stringID = "senlin";
				break;
			case 3:
				m_racelabel.stringID = "manghuan";
				break;
			case 4:
				m_racelabel.stringID = "hell";
				break;
			case 5:
				m_racelabel.stringID = "mozu";
				break;
			case 6:
				m_racelabel.stringID = "shenzu";
				break;
			default:
				m_racelabel.stringID = "all_races";
				break;
		}
	}

	private void OnClickRecordStarClass(int id)
	{
		if (id == m_SelectStarID)
			return;
		// Stored first so the rebuild below sees the new star. An id outside 0..5 is stored, but
		// nothing is rebuilt or relabelled.
		m_SelectStarID = id;

		switch (id)
		{
			case 0:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "allStartLv";
				break;
			case 1:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "startLv_1";
				break;
			case 2:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "startLv_2";
				break;
			case 3:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "startLv_3";
				break;
			case 4:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "startLv_4";
				break;
			case 5:
				selectRace(m_SelectRaceID);
				m_starlabel.stringID = "startLv_5";
				break;
		}
	}
}
