/*
 * Wraps the player's profile JSON and exposes its fields as typed properties, parsing numbers from
 * each value's text on every read. Setters write back into the same JsonData, and most of them
 * raise a dirty flag that Broadcast turns into a single OnUpdateUserInfo UI message. The
 * constructor also raises tutorial progress, records a local consecutive-login streak in
 * PlayerPrefs and copies the hard map ids into a list. Static helpers map a player level to
 * unlocked card slots, rune slots and deck counts, using fixed tables.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserInfo
{
	public Guid PlayerSessionId;

	/// <summary>
	/// This is a public field, so writes made directly to it bypass the setters and never raise the
	/// dirty flag.
	/// </summary>
	public JsonData m_pobjData;

	/// <summary>
	/// Setters set this flag, and only Broadcast clears it. The EnergyBuyTime, RankTimes,
	/// WeChatTodayShareCount and DefaultGroup setters never set it.
	/// </summary>
	private bool m_bDirty;

	public static bool NewbieTaskShow;

	public string UID => m_pobjData["Uid"].ToString();

	public string UserName => m_pobjData["UserName"].ToString();

	public string AppellationName => m_pobjData["UserGlory"]["defaultGlory"].ToString();

	public string AppellationColor => m_pobjData["UserGlory"]["Color"].ToString();

	/// <summary>
	/// A missing FirstChargeExpire reads as the string "0" instead of throwing. GuideLeftTime uses
	/// the same fallback, and Password falls back to an empty string.
	/// </summary>
	public string TimeLimit
	{
		get
		{
			if (!m_pobjData.Contains("FirstChargeExpire"))
			{
				return "0";
			}
			return m_pobjData["FirstChargeExpire"].ToString();
		}
	}

	public string GuideLeftTime
	{
		get
		{
			if (!m_pobjData.Contains("GuideLeftTime"))
			{
				return "0";
			}
			return m_pobjData["GuideLeftTime"].ToString();
		}
	}

	public string NickName
	{
		get
		{
			return m_pobjData["NickName"].ToString();
		}
		set
		{
			// Most setters in this class compare with the current value first, so assigning an
			// unchanged value neither writes nor marks the data dirty.
			if (!(NickName == value))
			{
				m_pobjData["NickName"] = value;
				m_bDirty = true;
			}
		}
	}

	public string Avatar
	{
		get
		{
			return m_pobjData["Avatar"].ToString();
		}
		set
		{
			if (!(Avatar == value))
			{
				m_pobjData["Avatar"] = value;
				m_bDirty = true;
			}
		}
	}

	public string Password
	{
		get
		{
			if (!m_pobjData.Contains("Password"))
			{
				return "";
			}
			return m_pobjData["Password"].ToString();
		}
	}

	/// <summary>
	/// Numeric getters like this one parse the field's text with int.Parse or long.Parse. A value
	/// that is not integer text throws FormatException rather than defaulting.
	/// </summary>
	public int Win => int.Parse(m_pobjData["Win"].ToString());

	public int Lose => int.Parse(m_pobjData["Lose"].ToString());

	public int Level
	{
		get
		{
			return int.Parse(m_pobjData["Level"].ToString());
		}
		set
		{
			if (Level != value)
			{
				m_pobjData["Level"] = value;
				m_bDirty = true;
			}
		}
	}

	public long Exp
	{
		get
		{
			return long.Parse(m_pobjData["Exp"].ToString());
		}
		set
		{
			if (Exp != value)
			{
				m_pobjData["Exp"] = value;
				m_bDirty = true;
			}
		}
	}

	public long PrevExp
	{
		get
		{
			return long.Parse(m_pobjData["PrevExp"].ToString());
		}
		set
		{
			if (PrevExp != value)
			{
				m_pobjData["PrevExp"] = value;
				m_bDirty = true;
			}
		}
	}

	public long NextExp
	{
		get
		{
			long result = 0L;
			// Unlike the other numeric getters, a NextExp that does not parse as a long, such as
			// an empty string, reads as 0.
			if (!long.TryParse(m_pobjData["NextExp"].ToString(), out result))
			{
				return 0L;
			}
			return result;
		}
		set
		{
			if (NextExp != value)
			{
				m_pobjData["NextExp"] = value;
				m_bDirty = true;
			}
		}
	}

	public long Coins
	{
		get
		{
			return long.Parse(m_pobjData["Coins"].ToString());
		}
		set
		{
			if (Coins != value)
			{
				m_pobjData["Coins"] = value;
				m_bDirty = true;
			}
		}
	}

	public long Cash
	{
		get
		{
			return long.Parse(m_pobjData["Cash"].ToString());
		}
		set
		{
			if (Cash != value)
			{
				m_pobjData["Cash"] = value;
				m_bDirty = true;
			}
		}
	}

	public long InoriStone
	{
		get
		{
			return long.Parse(m_pobjData["InoriStone"].ToString());
		}
		set
		{
			if (InoriStone != value)
			{
				m_pobjData["InoriStone"] = value;
				m_bDirty = true;
			}
		}
	}

	public bool LevelUPAwardStatus => (bool)m_pobjData["LevelUPAwardStatus"];

	public int Ticket
	{
		get
		{
			return int.Parse(m_pobjData["Ticket"].ToString());
		}
		set
		{
			if (Ticket != value)
			{
				m_pobjData["Ticket"] = value;
				m_bDirty = true;
			}
		}
	}

	public long DragonGlass
	{
		get
		{
			return long.Parse(m_pobjData["DragonGlass"].ToString());
		}
		set
		{
			if (DragonGlass != value)
			{
				m_pobjData["DragonGlass"] = value;
				m_bDirty = true;
			}
		}
	}

	public int ContractTicket
	{
		get
		{
			return int.Parse(m_pobjData["ContractTicket"].ToString());
		}
		set
		{
			// ContractTicket, ConCertificate and the three mood values write and mark dirty
			// without comparing first, so even an unchanged assignment triggers the next
			// Broadcast.
			m_pobjData["ContractTicket"] = value;
			m_bDirty = true;
		}
	}

	public int ConCertificate
	{
		get
		{
			return int.Parse(m_pobjData["ConCertificate"].ToString());
		}
		set
		{
			m_pobjData["ConCertificate"] = value;
			m_bDirty = true;
		}
	}

	public int MoodValue
	{
		get
		{
			return int.Parse(m_pobjData["moodValue"].ToString());
		}
		set
		{
			m_pobjData["moodValue"] = value;
			m_bDirty = true;
		}
	}

	public int MoodValueMax
	{
		get
		{
			return int.Parse(m_pobjData["moodValueMax"].ToString());
		}
		set
		{
			m_pobjData["moodValueMax"] = value;
			m_bDirty = true;
		}
	}

	public int MoodValueMin
	{
		get
		{
			return int.Parse(m_pobjData["moodValueMin"].ToString());
		}
		set
		{
			m_pobjData["moodValueMin"] = value;
			m_bDirty = true;
		}
	}

	public string InitKanBanType => m_pobjData["initKanBanType"].ToString();

	public int Rank => int.Parse(m_pobjData["Rank"].ToString());

	public int TowerdupStatus => int.Parse(m_pobjData["TowerdupStatus"].ToString());

	public int SecretLandStatus => int.Parse(m_pobjData["SecretLandStatus"].ToString());

	public int PveStatus => int.Parse(m_pobjData["PveStatus"].ToString());

	public int BossStatus => int.Parse(m_pobjData["BossStatus"].ToString());

	public float Discount => float.Parse(m_pobjData["discount"].ToString());

	public string EnergyBuyTime
	{
		get
		{
			return m_pobjData["EnergyBuyTime"].ToString();
		}
		set
		{
			if (!(EnergyBuyTime == value))
			{
				m_pobjData["EnergyBuyTime"] = value;
			}
		}
	}

	public JsonData FreshStep => m_pobjData["FreshStep"];

	public JsonData DevoteActStatus => m_pobjData["DevoteActStatus"];

	/// <summary>
	/// Returns 0 when FreshStep is empty or has no entry for guideID. Otherwise it parses the
	/// stored text, because SetFreshStep stores steps as strings.
	/// </summary>
	public int GetFreshStep(string guideID)
	{
		if (m_pobjData["FreshStep"].Count == 0)
		{
			return 0;
		}
		if (!m_pobjData["FreshStep"].Contains(guideID))
		{
			return 0;
		}
		return int.Parse(m_pobjData["FreshStep"][guideID].ToString());
	}

	/// <summary>
	/// An empty FreshStep is first replaced by an empty JSON object, so string keys can be added
	/// even if it held an empty array. Steps only move forward: with guide "3" at 10,
	/// SetFreshStep("3", 8) keeps 10, while SetFreshStep("3", 12) stores "12".
	/// </summary>
	public void SetFreshStep(string guideID, int step)
	{
		if (m_pobjData["FreshStep"].Count == 0)
		{
			m_pobjData["FreshStep"] = JsonMapper.ToObject("{}");
		}
		if (GetFreshStep(guideID) >= step)
		{
			return;
		}
		m_pobjData["FreshStep"][guideID] = step.ToString();
	}

	public int Energy
	{
		get
		{
			return int.Parse(m_pobjData["Energy"].ToString());
		}
		// The change check uses the value before clamping. Setting -5 while Energy is 3 stores 0,
		// and so does setting -5 while Energy is already 0; both mark the data dirty.
		set
		{
			if (Energy != value)
			{
				if (value < 0)
				{
					value = 0;
				}
				m_pobjData["Energy"] = value;
				m_bDirty = true;
			}
		}
	}

	public int EnergyMax => int.Parse(m_pobjData["EnergyMax"].ToString());

	public int EnergyLastTime => int.Parse(m_pobjData["EnergyLastTime"].ToString());

	public int EnergyBuyCount
	{
		get
		{
			return int.Parse(m_pobjData["EnergyBuyCount"].ToString());
		}
		set
		{
			if (EnergyBuyCount != value)
			{
				m_pobjData["EnergyBuyCount"] = value;
				m_bDirty = true;
			}
		}
	}

	public int LeaderShip => int.Parse(m_pobjData["LeaderShip"].ToString());

	public int FriendApplyNum
	{
		get
		{
			return int.Parse(m_pobjData["FriendApplyNum"].ToString());
		}
		set
		{
			if (FriendApplyNum != value)
			{
				m_pobjData["FriendApplyNum"] = value;
				m_bDirty = true;
			}
		}
	}

	public int FriendCountMax => int.Parse(m_pobjData["FriendNumMax"].ToString());

	public int RankTimes
	{
		get
		{
			return int.Parse(m_pobjData["RankTimes"].ToString());
		}
		set
		{
			if (RankTimes != value)
			{
				m_pobjData["RankTimes"] = value;
			}
		}
	}

	public int HP
	{
		get
		{
			// A missing or null HP reads as 0 instead of throwing.
			if (m_pobjData.Contains("HP") && m_pobjData["HP"] != null)
			{
				return int.Parse(m_pobjData["HP"].ToString());
			}
			return 0;
		}
		set
		{
			if (HP != value)
			{
				m_pobjData["HP"] = value;
				m_bDirty = true;
			}
		}
	}

	public int Sex => int.Parse(m_pobjData["Sex"].ToString());

	/// <summary>
	/// A Sex value other than 0 or 1 makes both isMale and isFemale false.
	/// </summary>
	public bool isMale => Sex == 0;

	public bool isFemale => Sex == 1;

	public int LoginTimes => int.Parse(m_pobjData["LoginContinueTimesXX"].ToString());

	public int SalaryCount
	{
		get
		{
			return int.Parse(m_pobjData["SalaryCount"].ToString());
		}
		set
		{
			if (SalaryCount != value)
			{
				m_pobjData["SalaryCount"] = value;
				m_bDirty = true;
			}
		}
	}

	public int SalaryCountLimit => int.Parse(m_pobjData["SalaryCountLimit"].ToString());

	public string InviteCode
	{
		get
		{
			// Outside passport mode, or in console mode, the raw code is returned. With passport
			// on, every language except "ru" and "thai" gets a prefix from Common.GenerateGSKey
			// for the current game server id.
			if (!GameClient.Instance.isPassport || GameClient.Instance.ConsoleMode)
			{
				return m_pobjData["InviteCode"].ToString();
			}
			if (GameClient.Instance.m_strLanguage != "ru" && GameClient.Instance.m_strLanguage != "thai")
			{
				return Common.GenerateGSKey(UserPassportData.GameServerID) + m_pobjData["InviteCode"].ToString();
			}
			return m_pobjData["InviteCode"].ToString();
		}
	}

	public string invite => m_pobjData["invite"].ToString();

	public int NewEmail
	{
		get
		{
			return int.Parse(m_pobjData["NewEmail"].ToString());
		}
		set
		{
			if (NewEmail != value)
			{
				m_pobjData["NewEmail"] = value;
				m_bDirty = true;
			}
		}
	}

	public int InviteNum => int.Parse(m_pobjData["InviteNum"].ToString());

	public bool Boss
	{
		get
		{
			// Only 1 reads as true, and any other number reads as false. The setter stores 1 or 0
			// and always marks the data dirty.
			return int.Parse(m_pobjData["Boss"].ToString()) == 1;
		}
		set
		{
			if (value)
			{
				m_pobjData["Boss"] = 1;
			}
			else
			{
				m_pobjData["Boss"] = 0;
			}
			m_bDirty = true;
		}
	}

	public string DefaultGroup
	{
		get
		{
			// While the user's CardGroup exists and IsArenaking is set, the default group is read
			// from and written to CardGroup instead of DefaultGroupId.
			if (UserData.Instance.CardGroup != null && UserData.Instance.CardGroup.IsArenaking)
			{
				return UserData.Instance.CardGroup.DefaultGroup;
			}
			return m_pobjData["DefaultGroupId"].ToString();
		}
		set
		{
			if (UserData.Instance.CardGroup != null && UserData.Instance.CardGroup.IsArenaking)
			{
				UserData.Instance.CardGroup.DefaultGroup = value;
			}
			else
			{
				m_pobjData["DefaultGroupId"] = value;
			}
		}
	}

	/// <summary>
	/// Each actStatus flag below returns false when actStatus is missing, null, not an object or
	/// lacks its key. This one, Faction and PeakArena cast the value with (bool), which expects a
	/// JSON boolean; the others compare the text with "1" or parse an integer.
	/// </summary>
	public bool HallOpen
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("hall"))
			{
				return false;
			}
			return (bool)m_pobjData["actStatus"]["hall"];
		}
	}

	public bool Faction
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("forceBattle"))
			{
				return false;
			}
			return (bool)m_pobjData["actStatus"]["forceBattle"];
		}
	}

	public bool CollectCard
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("collectAction"))
			{
				return false;
			}
			if (!(m_pobjData["actStatus"]["collectAction"].ToString() == "1"))
			{
				return false;
			}
			return true;
		}
	}

	public bool PeakWar
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("peakwar"))
			{
				return false;
			}
			if (!(m_pobjData["actStatus"]["peakwar"].ToString() == "1"))
			{
				return false;
			}
			return true;
		}
	}

	public bool PeakArena
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("PeakArenaOpen"))
			{
				return false;
			}
			return (bool)m_pobjData["actStatus"]["PeakArenaOpen"];
		}
	}

	public bool Compete
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("PVP"))
			{
				return false;
			}
			return int.Parse(m_pobjData["actStatus"]["PVP"].ToString()) == 1;
		}
	}

	public bool CardEnhancement
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("CardEnhancement"))
			{
				return false;
			}
			return int.Parse(m_pobjData["actStatus"]["CardEnhancement"].ToString()) == 1;
		}
	}

	public bool GachaponStatus
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("GachaponStatus"))
			{
				return false;
			}
			return int.Parse(m_pobjData["actStatus"]["GachaponStatus"].ToString()) == 1;
		}
	}

	public bool LastingLogin
	{
		get
		{
			if (!m_pobjData.Contains("actStatus") || m_pobjData["actStatus"] == null)
			{
				return false;
			}
			if (!m_pobjData["actStatus"].IsObject || !m_pobjData["actStatus"].Contains("lastingLogin"))
			{
				return false;
			}
			// Any nonzero integer counts as on here, while the other integer flags need exactly 1.
			return int.Parse(m_pobjData["actStatus"]["lastingLogin"].ToString()) != 0;
		}
	}

	public bool DecoStatus => false;

	public int CompeteCoutdown
	{
		get
		{
			if (!m_pobjData.Contains("PVPRemainTime"))
			{
				return 0;
			}
			return int.Parse(m_pobjData["PVPRemainTime"].ToString());
		}
	}

	public bool isCardUser
	{
		get
		{
			if (GameClient.Instance.FakeVIP)
			{
				return true;
			}
			// The FakeVIP client flag makes this true outright. Otherwise the card is active while
			// its expiry is later than UserData.Instance.Now, so a missing or zeroed expiry
			// (MinValue) never counts as active.
			return CardExpire > UserData.Instance.Now;
		}
	}

	public bool WeChatShareIsOpen => false;

	public int WeChatTodayShareCount
	{
		get
		{
			if (!m_pobjData.Contains("WeChatShareTimes") || m_pobjData["WeChatShareTimes"] == null)
			{
				// When the share count is missing or null, the getter returns 10086 rather than 0.
				return 10086;
			}
			return int.Parse(m_pobjData["WeChatShareTimes"].ToString());
		}
		set
		{
			m_pobjData["WeChatShareTimes"] = value;
		}
	}

	public JsonData WeChatShareAwards => m_pobjData["WeChatShareAward"];

	public List<string> HardMaps
	{
		get;
		protected set;
	}

	public bool IsHardMap(string mapID)
	{
		// Does a linear search of the list filled by the constructor, which is never null after
		// construction.
		return HardMaps.Contains(mapID);
	}

	public DateTime CardExpire
	{
		get
		{
			if (!m_pobjData.Contains("OnCard"))
			{
				return DateTime.MinValue;
			}
			string text = m_pobjData["OnCard"].ToString();
			// A year of 0000 is not a valid DateTime, so such text is treated as no card. Any
			// other text goes to DateTime.Parse and throws if it is malformed.
			if (text.StartsWith("0000"))
			{
				return DateTime.MinValue;
			}
			return DateTime.Parse(text);
		}
	}

	public UserInfo(JsonData data)
	{
		m_pobjData = data;
		// When NewFreshStep is an array of at least seven entries, guides "1" to "10" are raised
		// to fixed steps. Since SetFreshStep only moves forward, steps that are already further
		// along are kept. This must follow the assignment above because SetFreshStep reads
		// m_pobjData.
		if (m_pobjData.Contains("NewFreshStep") && m_pobjData["NewFreshStep"].IsArray && m_pobjData["NewFreshStep"].Count >= 7)
		{
			SetFreshStep("1", 21);
			SetFreshStep("2", 17);
			SetFreshStep("3", 17);
			SetFreshStep("4", 13);
			SetFreshStep("5", 17);
			SetFreshStep("6", 5);
			SetFreshStep("7", 7);
			SetFreshStep("8", 8);
			SetFreshStep("9", 9);
			SetFreshStep("10", 9);
		}
		PlayerSessionId = Guid.NewGuid();
		// Needs UserPassportData.Uid to be set, because the PlayerPrefs streak key is built from
		// it.
		ConsectiveDay(UserData.Instance.Now);
		HardMaps = new List<string>();
		// HardMaps is created before this check, so when mapStageHardIds is absent the list is
		// empty rather than null.
		if (data.Contains("mapStageHardIds"))
		{
			int count = data["mapStageHardIds"].Count;
			for (int i = 0; i < count; i++)
			{
				HardMaps.Add(data["mapStageHardIds"][i].ToString());
			}
		}
	}

	/// <summary>
	/// Sends at most one UI message for a batch of changes, so callers can make several assignments
	/// and then call this once.
	/// </summary>
	public void Broadcast()
	{
		if (Dirty)
		{
			UISystem.Instance.BroadcastMessage("OnUpdateUserInfo");
			m_bDirty = false;
		}
	}

	public void ConsectiveDay(DateTime nowTime)
	{
		// The dates are compared against the local clock. The stored record has the form
		// year_month_day_streak with no zero padding, and a record that does not split into
		// exactly four parts leaves the date at zeros and the streak at 0.
		DateTime now = DateTime.Now;
		int[] lastDate = new int[3];
		int streak = 0;
		string key = "LastLoginTime" + UserPassportData.Uid;
		if (PlayerPrefs.HasKey(key))
		{
			string[] parts = PlayerPrefs.GetString(key).Split('_');
			if (parts.Length == 4)
			{
				// A part that is not integer text throws FormatException here.
				lastDate[0] = int.Parse(parts[0]);
				lastDate[1] = int.Parse(parts[1]);
				lastDate[2] = int.Parse(parts[2]);
				streak = int.Parse(parts[3]);
			}
		}
		DateTime yesterday = now.AddDays(-1.0);
		// A second call on the same day rewrites the same value. A gap of more than a day resets
		// the count to zero.
		if (now.Year != lastDate[0] || now.Month != lastDate[1] || now.Day != lastDate[2])
		{
			if (yesterday.Year == lastDate[0] && yesterday.Month == lastDate[1] && yesterday.Day == lastDate[2])
			{
				// For example, a record for yesterday with streak 3 is rewritten with today's date
				// and streak 4.
				streak++;
			}
			else
			{
				streak = 0;
			}
		}
		string value = now.Year + "_" + now.Month + "_" + now.Day + "_" + streak;
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public bool Dirty => m_bDirty;

	public static int CardSlotThatLevel(int level)
	{
		// Length counts every cell and Rank is 2, so with two columns per row this gives the row
		// count, which is 10 for the slot table.
		int rowCount = m_zn32LevelCardSlotNum.Length / m_zn32LevelCardSlotNum.Rank;
		int result = 0;
		// Rows are sorted by level, and the last row whose level is at most the given level
		// supplies the count. Level 12 passes the rows up to level 10 and returns 6, while a level
		// below 1 returns 0.
		for (int i = 0; i < rowCount; i++)
		{
			if (level < m_zn32LevelCardSlotNum[i, 0])
			{
				break;
			}
			result = m_zn32LevelCardSlotNum[i, 1];
		}
		return result;
	}

	public static int CardNextSlotLevel(int level)
	{
		int rowCount = m_zn32LevelCardSlotNum.Length / m_zn32LevelCardSlotNum.Rank;
		int result = int.MaxValue;
		// At or above the last threshold (40) there is no further unlock, so int.MaxValue is
		// returned. Otherwise rows are scanned backward from the second-to-last: level 12 first
		// meets the row at level 10 and returns the next row's level, 20. A level below every
		// threshold also returns int.MaxValue.
		if (level >= m_zn32LevelCardSlotNum[rowCount - 1, 0])
		{
			return result;
		}
		for (int row = rowCount - 2; row >= 0; row--)
		{
			if (level >= m_zn32LevelCardSlotNum[row, 0])
			{
				result = m_zn32LevelCardSlotNum[row + 1, 0];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// index is 1-based, so LevelOfCardUnlock(4) returns 3. An index of 0 or one above the row
	/// count throws IndexOutOfRangeException.
	/// </summary>
	public static int LevelOfCardUnlock(int index)
	{
		return m_zn32LevelCardSlotNum[index - 1, 0];
	}

	public static int RuneSlotThatLevel(int level)
	{
		int rowCount = m_zn32LevelruneSlotNum.Length / m_zn32LevelruneSlotNum.Rank;
		int result = 0;
		for (int i = 0; i < rowCount; i++)
		{
			if (level < m_zn32LevelruneSlotNum[i, 0])
			{
				break;
			}
			result = m_zn32LevelruneSlotNum[i, 1];
		}
		return result;
	}

	public static int RuneNextSlotLevel(int level)
	{
		int rowCount = m_zn32LevelruneSlotNum.Length / m_zn32LevelruneSlotNum.Rank;
		// Starts at the first threshold, 6, which is also what gets returned for level 40 or
		// higher and for levels below 6. Level 25 meets the row at level 20 and returns 30.
		int result = m_zn32LevelruneSlotNum[0, 0];
		if (level >= m_zn32LevelruneSlotNum[rowCount - 1, 0])
		{
			return result;
		}
		for (int row = rowCount - 2; row >= 0; row--)
		{
			if (level >= m_zn32LevelruneSlotNum[row, 0])
			{
				result = m_zn32LevelruneSlotNum[row + 1, 0];
				break;
			}
		}
		return result;
	}

	public static int LevelOfRuneUnlock(int index)
	{
		return m_zn32LevelruneSlotNum[index - 1, 0];
	}

	public static int CardGroupNumThatLevel(int level)
	{
		int rowCount = m_zn32LevelCardGroupNum.Length / m_zn32LevelCardGroupNum.Rank;
		int deckCount = 0;
		for (int i = 0; i < rowCount; i++)
		{
			if (level < m_zn32LevelCardGroupNum[i, 0])
			{
				break;
			}
			deckCount = m_zn32LevelCardGroupNum[i, 1];
		}
		// The caps apply after the table lookup: level 110 gives 15, which is cut to 12 for "en"
		// and then to 10 in console mode.
		if (GameClient.Instance.m_strLanguage == "en" && deckCount > 12)
		{
			deckCount = 12;
		}
		if (GameClient.Instance.ConsoleMode && deckCount > 10)
		{
			deckCount = 10;
		}
		return deckCount;
	}

	public static int LevelOfDeckUnlock(int index)
	{
		return m_zn32LevelCardGroupNum[index - 1, 0];
	}

	/// <summary>
	/// Resolves to 15, the level in the second row of the deck table.
	/// </summary>
	public static int LevelOfDefenseUnlock => LevelOfDeckUnlock(2);

	public static List<JsonData> DiscountCouponList => discountCouponList;

	/// <summary>
	/// Rows are {minimum level, count} sorted by level. Rows may share a level, and the later row
	/// wins, so level 1 already yields 3 slots.
	/// </summary>
	private static readonly int[,] m_zn32LevelCardSlotNum = new int[,]
	{
		{ 1, 1 },
		{ 1, 2 },
		{ 1, 3 },
		{ 3, 4 },
		{ 5, 5 },
		{ 10, 6 },
		{ 20, 7 },
		{ 30, 8 },
		{ 35, 9 },
		{ 40, 10 }
	};

	private static readonly int[,] m_zn32LevelruneSlotNum = new int[,]
	{
		{ 6, 1 },
		{ 20, 2 },
		{ 30, 3 },
		{ 40, 4 }
	};

	/// <summary>
	/// The last two rows share level 120, so level 120 yields 20 decks before any language or
	/// console cap.
	/// </summary>
	private static readonly int[,] m_zn32LevelCardGroupNum = new int[,]
	{
		{ 1, 1 },
		{ 15, 2 },
		{ 25, 3 },
		{ 35, 4 },
		{ 45, 5 },
		{ 55, 6 },
		{ 65, 7 },
		{ 75, 8 },
		{ 85, 9 },
		{ 95, 10 },
		{ 100, 11 },
		{ 102, 12 },
		{ 105, 13 },
		{ 108, 14 },
		{ 110, 15 },
		{ 112, 16 },
		{ 115, 17 },
		{ 118, 18 },
		{ 120, 19 },
		{ 120, 20 }
	};

	/// <summary>
	/// Shared by every instance and never replaced, so DiscountCouponList returns this same list
	/// each time.
	/// </summary>
	private static List<JsonData> discountCouponList = new List<JsonData>();
}
