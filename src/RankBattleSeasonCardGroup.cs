/*
 * Shows and edits a player's season arena groups: three attack and three defense teams, each with
 * a card list and a rune list. Groups are cached in two dictionaries under a two-character key:
 * the type digit (0 attack, 1 defense) followed by the team number. The caches are filled from the
 * server on load and updated after each successful edit. Every team or type switch goes through
 * SelectTeam, which redraws the tabs, the default-group checkboxes and the equipped cards and
 * runes from the cache. The edit buttons open an editor window that saves through
 * EditorCardGroupAndRefresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankBattleSeasonCardGroup : UIWindow
{
	/// <summary>
	/// One-based team number from 1 to 3; SelectTeam indexes teams with it minus one.
	/// </summary>
	private int selectedTeamIndex = 1;

	/// <summary>
	/// Card lists keyed by type digit plus team digit, e.g. "12" is defense team 2; each value
	/// holds ids joined with '_'.
	/// </summary>
	private Dictionary<string, string> m_AllCardGroups = new Dictionary<string, string>();

	private Dictionary<string, string> m_AllRuneGroups = new Dictionary<string, string>();

	public UISprite[] teams;

	public UIRunePlaceMain m_UIRunePlaceMain;

	public RankBattleSeasionCardMain m_UICardGroupMain;

	public UICheckbox m_IsOnDefOrder;

	public UICheckbox m_IsOnAtk;

	/// <summary>
	/// Team number of the default attack group, as a string; it is compared against
	/// selectedTeamIndex.ToString().
	/// </summary>
	private string m_DefaultAtk = "1";

	/// <summary>
	/// "1" means the fixed defense order is on, "0" that it is off.
	/// </summary>
	private string m_DefaultDefOrder = "0";

	public Action OnRefreshRankSeasionMain;

	public GameObject m_AttackBtn_Liang;

	public GameObject m_DeffenkBtn_Liang;

	/// <summary>
	/// 0 means attack and 1 means defense; it is the first digit of every cache key.
	/// </summary>
	private int selectedCardType;

	private Dictionary<int, string> m_SelectCardTypeNames = new Dictionary<int, string>();

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		GameServer.Instance.Request("seasonArena.php?do=GetUserGroupInfo", null, OnAckGetUserGroupInfo);
		// This runs at once with empty caches, so the window first shows empty groups. The
		// response handler calls it again once the data arrives.
		SelectTeam(selectedTeamIndex);
	}

	private void OnAckGetUserGroupInfo(GameServer.Response res)
	{
		// Loading ends before the error check, so a failed request still clears the loading state
		// before the window closes.
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.Backward(base.gameObject, null);
			return;
		}
		// Only fields present in the response are cached. A missing field leaves its key absent,
		// which ShowCurrentCardGroup treats as an empty group.
		if (res.Data["ATKUserCardIds1"] != null)
		{
			m_AllCardGroups.Add("01", res.Data["ATKUserCardIds1"].ToString());
		}
		if (res.Data["ATKUserCardIds2"] != null)
		{
			m_AllCardGroups.Add("02", res.Data["ATKUserCardIds2"].ToString());
		}
		if (res.Data["ATKUserCardIds3"] != null)
		{
			m_AllCardGroups.Add("03", res.Data["ATKUserCardIds3"].ToString());
		}
		if (res.Data["DEFUserCardIds1"] != null)
		{
			m_AllCardGroups.Add("11", res.Data["DEFUserCardIds1"].ToString());
		}
		if (res.Data["DEFUserCardIds2"] != null)
		{
			m_AllCardGroups.Add("12", res.Data["DEFUserCardIds2"].ToString());
		}
		if (res.Data["DEFUserCardIds3"] != null)
		{
			m_AllCardGroups.Add("13", res.Data["DEFUserCardIds3"].ToString());
		}
		if (res.Data["DefaultAtk"] != null)
		{
			m_DefaultAtk = res.Data["DefaultAtk"].ToString();
		}
		if (res.Data["DefaultDefOrder"] != null)
		{
			m_DefaultDefOrder = res.Data["DefaultDefOrder"].ToString();
		}
		if (res.Data["ATKRunes1"] != null)
		{
			m_AllRuneGroups.Add("01", res.Data["ATKRunes1"].ToString());
		}
		if (res.Data["ATKRunes2"] != null)
		{
			m_AllRuneGroups.Add("02", res.Data["ATKRunes2"].ToString());
		}
		if (res.Data["ATKRunes3"] != null)
		{
			m_AllRuneGroups.Add("03", res.Data["ATKRunes3"].ToString());
		}
		if (res.Data["DEFRunes1"] != null)
		{
			m_AllRuneGroups.Add("11", res.Data["DEFRunes1"].ToString());
		}
		if (res.Data["DEFRunes2"] != null)
		{
			m_AllRuneGroups.Add("12", res.Data["DEFRunes2"].ToString());
		}
		if (res.Data["DEFRunes3"] != null)
		{
			m_AllRuneGroups.Add("13", res.Data["DEFRunes3"].ToString());
		}
		m_SelectCardTypeNames.Add(0, "Attack");
		m_SelectCardTypeNames.Add(1, "Defense");
		SelectTeam(selectedTeamIndex);
	}

	private void JudgeIsATKAndSetCheck()
	{
		// Only the checkbox for the current type is shown. The attack one is checked when this
		// team is the default attack team, e.g. m_DefaultAtk "2" with team 2.
		bool isAttack = selectedCardType == 0;
		m_IsOnAtk.gameObject.SetActive(isAttack);
		m_IsOnAtk.isChecked = m_DefaultAtk == selectedTeamIndex.ToString();
		m_IsOnDefOrder.gameObject.SetActive(!isAttack);
		m_IsOnDefOrder.isChecked = m_DefaultDefOrder == "1";
	}

	private void SelectTeam(int teamIndex)
	{
		// The previous tab is greyed only when the team changes. Otherwise the current tab is
		// simply highlighted again, so callers can use SelectTeam to redraw the current team.
		if (selectedTeamIndex != teamIndex)
		{
			teams[selectedTeamIndex - 1].color = Color.gray;
			teams[selectedTeamIndex - 1].transform.parent.Find("Active").gameObject.SetActive(false);
			teams[selectedTeamIndex - 1].transform.parent.Find("Deactive").gameObject.SetActive(true);
		}
		selectedTeamIndex = teamIndex;
		teams[selectedTeamIndex - 1].color = Color.white;
		teams[selectedTeamIndex - 1].transform.parent.Find("Active").gameObject.SetActive(true);
		teams[selectedTeamIndex - 1].transform.parent.Find("Deactive").gameObject.SetActive(false);
		JudgeIsATKAndSetCheck();
		ShowCurrentCardGroup();
	}

	private void ShowCurrentCardGroup()
	{
		string cardIds = "";
		string runeIds = "";
		// Builds the cache key, e.g. type 1 and team 3 give "13".
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		if (m_AllCardGroups.ContainsKey(key))
		{
			cardIds = ((!string.IsNullOrEmpty(m_AllCardGroups[key])) ? m_AllCardGroups[key] : "");
		}
		if (m_AllRuneGroups.ContainsKey(key))
		{
			runeIds = ((!string.IsNullOrEmpty(m_AllRuneGroups[key])) ? m_AllRuneGroups[key] : "");
		}
		// An empty list splits into one empty entry, which is passed on as it is. Card ids go
		// through the default card group's GetUserCardIDs before equipping.
		string[] userCardIDs = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(cardIds.Split('_'), false);
		string[] userRuneIDs = runeIds.Split('_');
		// Slots are cleared and their limits set, 10 for cards and 4 for runes, before any item is
		// equipped.
		m_UICardGroupMain.cleanEquipCards();
		m_UICardGroupMain.setMaxEquipNum(10, 0);
		m_UIRunePlaceMain.clean();
		m_UIRunePlaceMain.setMaxEquipNum(4);
		for (int i = 0; i < userCardIDs.Length; i++)
		{
			m_UICardGroupMain.EquipCard(userCardIDs[i]);
		}
		for (int j = 0; j < userRuneIDs.Length; j++)
		{
			m_UIRunePlaceMain.EquipRune(userRuneIDs[j]);
		}
	}

	private void OnBtnTeam1()
	{
		// Clicking the team that is already selected does nothing.
		if (1 != selectedTeamIndex)
		{
			SelectTeam(1);
		}
	}

	private void OnBtnTeam2()
	{
		if (2 != selectedTeamIndex)
		{
			SelectTeam(2);
		}
	}

	private void OnBtnTeam3()
	{
		if (3 != selectedTeamIndex)
		{
			SelectTeam(3);
		}
	}

	/// <summary>
	/// In defense mode, joins the card lists of the other defense teams with '_' in the
	/// dictionary's enumeration order. For example, key "12" with "11"="a_b" and "13"="c" gives
	/// "a_b_c". In attack mode the result is empty. The string goes to the editor window as
	/// Mutex_Card_Ids.
	/// </summary>
	private string SetMutexCardIds(string select_key)
	{
		string mutexCardIds = "";
		if (selectedCardType == 1)
		{
			foreach (KeyValuePair<string, string> allCardGroup in m_AllCardGroups)
			{
				if (allCardGroup.Key != select_key && allCardGroup.Key.Substring(0, 1) == "1")
				{
					if (mutexCardIds == "")
					{
						mutexCardIds += allCardGroup.Value;
					}
					else
					{
						mutexCardIds += "_";
						mutexCardIds += allCardGroup.Value;
					}
				}
			}
		}
		return mutexCardIds;
	}

	private void OnBtnEditRune()
	{
		// The key and the mutex list are taken at click time. The card and rune lists are read
		// from the cache inside the callback, once the window has been created.
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		string card_ids = "";
		string rune_ids = "";
		string Mutex_Card_Ids = SetMutexCardIds(key);
		UISystem.Instance.CreateWindow("GUI/CardGroup/CardsRunesSet", delegate(UIWindow window)
		{
			UICardsRunesSet cardsRunesSet = window.GetComponent<UICardsRunesSet>();
			cardsRunesSet.IsCreateNewGroud = false;
			card_ids = ((!m_AllCardGroups.ContainsKey(key)) ? "" : m_AllCardGroups[key]);
			rune_ids = ((!m_AllRuneGroups.ContainsKey(key)) ? "" : m_AllRuneGroups[key]);
			// The first Init argument is false here and true in OnBtnEditCard; both use the same
			// window and save through EditorCardGroupAndRefresh.
			cardsRunesSet.Init(false, "RankBattleSeasion", selectedCardType, card_ids, Mutex_Card_Ids, rune_ids, EditorCardGroupAndRefresh);
		}, default(Color));
	}

	public void OnIntroduce()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate(UIMessageBox window)
		{
			window.GetComponent<CommonRole>().init(10);
		});
	}

	private void OnEditContract()
	{
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		string card_ids = "";
		string rune_ids = "";
		string Mutex_Card_Ids = SetMutexCardIds(key);
		// Same flow as OnBtnEditCard, but through the contract window.
		UISystem.Instance.CreateWindow("GUI/CardGroup/ContractInterface", delegate(UIWindow window)
		{
			ContractInterface contractInterface = window.GetComponent<ContractInterface>();
			contractInterface.IsCreateNewGroud = false;
			card_ids = ((!m_AllCardGroups.ContainsKey(key)) ? "" : m_AllCardGroups[key]);
			rune_ids = ((!m_AllRuneGroups.ContainsKey(key)) ? "" : m_AllRuneGroups[key]);
			contractInterface.Init(true, "RankBattleSeasion", selectedCardType, card_ids, Mutex_Card_Ids, rune_ids, EditorCardGroupAndRefresh);
		}, default(Color));
	}

	private void OnBtnEditCard()
	{
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		string card_ids = "";
		string rune_ids = "";
		string Mutex_Card_Ids = SetMutexCardIds(key);
		UISystem.Instance.CreateWindow("GUI/CardGroup/CardsRunesSet", delegate(UIWindow window)
		{
			UICardsRunesSet cardsRunesSet = window.GetComponent<UICardsRunesSet>();
			cardsRunesSet.IsCreateNewGroud = false;
			card_ids = ((!m_AllCardGroups.ContainsKey(key)) ? "" : m_AllCardGroups[key]);
			rune_ids = ((!m_AllRuneGroups.ContainsKey(key)) ? "" : m_AllRuneGroups[key]);
			cardsRunesSet.Init(true, "RankBattleSeasion", selectedCardType, card_ids, Mutex_Card_Ids, rune_ids, EditorCardGroupAndRefresh);
		}, default(Color));
	}

	/// <summary>
	/// Saves the current team's lists: GroupId is the team number, and GroupName picks attack or
	/// defense. The endpoint is chosen by selectedCardType. Only on success is the cache updated,
	/// the team redrawn, callback run and the main view notified. A failed save leaves the cache
	/// unchanged and never calls callback.
	/// </summary>
	public void EditorCardGroupAndRefresh(string card_ids, string rune_ids, Action callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("GroupId", selectedTeamIndex.ToString());
		form.AddField("GroupName", (selectedCardType == 0) ? "ATKUserCardIds" : "DEFUserCardIds");
		form.AddField("Cards", card_ids);
		form.AddField("Runes", rune_ids);
		if (selectedCardType == 0)
		{
			GameServer.Instance.Request("seasonArena.php?do=EditUserAtkGroup", form, delegate(GameServer.Response res)
			{
				if (res.Success)
				{
					// The cache key is built from the selection at the moment the response
					// arrives.
					RefreshCardGroup(card_ids);
					RefreshRuneGroup(rune_ids);
					SelectTeam(selectedTeamIndex);
					callback();
					if (OnRefreshRankSeasionMain != null)
					{
						OnRefreshRankSeasionMain();
					}
				}
			});
		}
		else if (selectedCardType == 1)
		{
			GameServer.Instance.Request("seasonArena.php?do=EditUserDefGroup", form, delegate(GameServer.Response res)
			{
				if (res.Success)
				{
					RefreshCardGroup(card_ids);
					RefreshRuneGroup(rune_ids);
					SelectTeam(selectedTeamIndex);
					callback();
					if (OnRefreshRankSeasionMain != null)
					{
						OnRefreshRankSeasionMain();
					}
				}
			});
		}
	}

	/// <summary>
	/// Inserts or replaces the list stored under the current type-and-team key.
	/// </summary>
	public void RefreshCardGroup(string card_ids)
	{
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		if (m_AllCardGroups.ContainsKey(key))
		{
			m_AllCardGroups[key] = card_ids;
		}
		else
		{
			m_AllCardGroups.Add(key, card_ids);
		}
	}

	public void RefreshRuneGroup(string rune_ids)
	{
		string key = selectedCardType.ToString() + selectedTeamIndex.ToString();
		if (m_AllRuneGroups.ContainsKey(key))
		{
			m_AllRuneGroups[key] = rune_ids;
		}
		else
		{
			m_AllRuneGroups.Add(key, rune_ids);
		}
	}

	private void OnClickAttackBtn()
	{
		OnClickSelectTypeCallback(0);
	}

	private void OnClickDenfenBtn()
	{
		OnClickSelectTypeCallback(1);
	}

	/// <summary>
	/// Changing type lights the matching button and always returns to team 1.
	/// </summary>
	private void OnClickSelectTypeCallback(int id)
	{
		if (selectedCardType != id)
		{
			selectedCardType = id;
			m_AttackBtn_Liang.SetActive(selectedCardType == 0);
			m_DeffenkBtn_Liang.SetActive(selectedCardType == 1);
			SelectTeam(1);
		}
	}

	private void SetAsAttackCardGroup()
	{
		Debug.Log("===>SetAsAttackCardGroup");
		// In defense mode, or when this team is already the default, the checkbox is only reset to
		// the stored state, so clicking the checked box cannot uncheck it.
		if (selectedCardType == 1 || m_DefaultAtk == selectedTeamIndex.ToString())
		{
			m_IsOnAtk.isChecked = m_DefaultAtk == selectedTeamIndex.ToString();
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("DefaultAtk", selectedTeamIndex);
		GameServer.Instance.Request("seasonArena.php?do=SetUserGroup", form, delegate(GameServer.Response res)
		{
			if (res.Success)
			{
				m_DefaultAtk = selectedTeamIndex.ToString();
			}
			// This also runs on failure, so a rejected request puts the checkbox back to the
			// stored default.
			m_IsOnAtk.isChecked = m_DefaultAtk == selectedTeamIndex.ToString();
		});
	}

	private void SetAsFixedOrderCardGroup()
	{
		Debug.Log("===>SetAsFixedOrderCardGroup");
		if (selectedCardType == 0)
		{
			return;
		}
		WWWForm form = new WWWForm();
		// Sends the opposite of the stored value, e.g. stored "0" sends "1". The local value flips
		// only when the server accepts.
		form.AddField("DefaultDefOrder", (!(m_DefaultDefOrder == "0")) ? "0" : "1");
		GameServer.Instance.Request("seasonArena.php?do=SetUserGroup", form, delegate(GameServer.Response res)
		{
			if (res.Success)
			{
				if (m_DefaultDefOrder == "0")
				{
					m_DefaultDefOrder = "1";
				}
				else
				{
					m_DefaultDefOrder = "0";
				}
			}
			m_IsOnDefOrder.isChecked = m_DefaultDefOrder == "1";
		});
	}

	private void OnBtnBack()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	private void OnGUIShowGroupSet()
	{
		OnBtnEditCard();
	}

	private void OnGUIUnEquipRune()
	{
		OnBtnEditRune();
	}
}
