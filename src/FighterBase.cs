/*
 * Holds one side of a battle: the fighter's JSON, its cards and runes keyed by UUID, and lists of
 * cards by zone. Init parses the JSON into CardData and RuneData, sets hero HP, then places saved
 * waiting, field and cemetery cards through MoveCard, which derived classes override to move and
 * animate them. Each card reads its base stats from its JSON on every access and keeps its
 * in-battle values in fields that Reset restores. Buffs are stored per card and mirrored to its
 * FightCard when one is attached. ManagedCardEnter collects pending simulated cards and
 * ClearSimulateBattleCard destroys them.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class FighterBase : MonoBehaviour
{
	/// <summary>
	/// One card of a fighter: JSON-backed base stats plus mutable battle state, buffs and links to
	/// its on-screen FightCard and SimulateCard.
	/// </summary>
	public class CardData
	{
		public enum Status
		{
			Instock,
			Waiting,
			Fighting,
			Cemetery
		}

		/// <summary>
		/// Replaced by SetData, after which every JSON-backed property below reads the new object.
		/// </summary>
		private JsonData m_pobjData;

		/// <summary>
		/// Zone of the card; Init sets it directly before calling MoveCard.
		/// </summary>
		public Status m_eStatus;

		public int currATK;

		public int currHP;

		public int currShield;

		/// <summary>
		/// Kept at zero or above by ChangeWait; IsActive requires it to be exactly zero.
		/// </summary>
		public int currWait;

		/// <summary>
		/// Filled from a field card's "buff" entry in Init and cleared by the MoveCard callback
		/// once that card is placed.
		/// </summary>
		public JsonData buffVFXsCache;

		/// <summary>
		/// This counter and enemycount are never cleared, so each Reset of the flagged card adds
		/// another CD amount to them.
		/// </summary>
		private int selfcount;

		private int enemycount;

		public FightCard FightCard { get; set; }

		public FightCard SimulateCard { get; set; }

		public FighterBase Owner { get; protected set; }

		/// <summary>
		/// Starts as Owner; only ChangeStandFighter moves it to another fighter.
		/// </summary>
		public FighterBase currFighter { get; protected set; }

		/// <summary>
		/// Whichever of Attacker and Defender is not currFighter; if currFighter is neither, this
		/// returns Attacker.
		/// </summary>
		public FighterBase currOpponent
		{
			get
			{
				if (!(currFighter == Owner.battleGround.Attacker))
				{
					return Owner.battleGround.Attacker;
				}
				return Owner.battleGround.Defender;
			}
		}

		/// <summary>
		/// True while the card stands with its Owner, false after ChangeStandFighter has moved it
		/// to another fighter.
		/// </summary>
		public bool betray
		{
			get
			{
				if (currFighter == Owner)
				{
					return true;
				}
				return false;
			}
		}

		public string UUID => m_pobjData["UUID"].ToString();

		public string Prototype => m_pobjData["CardId"].ToString();

		/// <summary>
		/// Looked up in CardDataBase on every access; null when the id is unknown, which the
		/// constructor logs.
		/// </summary>
		public global::CardData ProtoData => Singleton<CardDataBase>.Instance.GetCardForID(Prototype);

		public string Name
		{
			get
			{
				if (ProtoData != null)
				{
					return ProtoData.CardName;
				}
				return "";
			}
		}

		public string Race { get; protected set; }

		public string GUID => m_pobjData["UserCardId"].ToString();

		/// <summary>
		/// The value may arrive as a double or as an integer or text: a double is truncated, so
		/// 12.7 gives 12, anything else is parsed from its text.
		/// </summary>
		public int ATK
		{
			get
			{
				if (!m_pobjData["Attack"].IsDouble)
				{
					return int.Parse(m_pobjData["Attack"].ToString());
				}
				return (int)(double)m_pobjData["Attack"];
			}
		}

		/// <summary>
		/// Optional bonus; 0 when the key is absent.
		/// </summary>
		public int AddAtk
		{
			get
			{
				if (m_pobjData.Contains("AddAtk"))
				{
					if (!m_pobjData["AddAtk"].IsDouble)
					{
						return int.Parse(m_pobjData["AddAtk"].ToString());
					}
					return (int)(double)m_pobjData["AddAtk"];
				}
				return 0;
			}
		}

		public int HP
		{
			get
			{
				if (!m_pobjData["HP"].IsDouble)
				{
					return int.Parse(m_pobjData["HP"].ToString());
				}
				return (int)(double)m_pobjData["HP"];
			}
		}

		public int AddHp
		{
			get
			{
				if (m_pobjData.Contains("AddHp"))
				{
					if (!m_pobjData["AddHp"].IsDouble)
					{
						return int.Parse(m_pobjData["AddHp"].ToString());
					}
					return (int)(double)m_pobjData["AddHp"];
				}
				return 0;
			}
		}

		/// <summary>
		/// Unlike the optional fields below, Wait and Level have no Contains check, so the key must
		/// be present.
		/// </summary>
		public int Wait => int.Parse(m_pobjData["Wait"].ToString());

		public int Level => int.Parse(m_pobjData["Level"].ToString());

		public string SkillNew
		{
			get
			{
				// Optional text fields give "" when the key is absent or its value is null.
				if (m_pobjData.Contains("SkillNew") && m_pobjData["SkillNew"] != null)
				{
					return m_pobjData["SkillNew"].ToString();
				}
				return "";
			}
		}

		public int Evolution
		{
			get
			{
				if (m_pobjData.Contains("Evolution") && m_pobjData["Evolution"] != null)
				{
					return int.Parse(m_pobjData["Evolution"].ToString());
				}
				return 0;
			}
		}

		public int WashTime
		{
			get
			{
				if (m_pobjData.Contains("WashTime") && m_pobjData["WashTime"] != null)
				{
					return int.Parse(m_pobjData["WashTime"].ToString());
				}
				return 0;
			}
		}

		public int SoulFetters
		{
			get
			{
				// The JSON key differs from the property name.
				if (m_pobjData.Contains("isSoulFetters") && m_pobjData["isSoulFetters"] != null)
				{
					return int.Parse(m_pobjData["isSoulFetters"].ToString());
				}
				return 0;
			}
		}

		public int GodGraceCamp
		{
			get
			{
				if (m_pobjData.Contains("GodGraceCamp") && m_pobjData["GodGraceCamp"] != null)
				{
					return int.Parse(m_pobjData["GodGraceCamp"].ToString());
				}
				return 0;
			}
		}

		public int SuperWashTime
		{
			get
			{
				if (m_pobjData.Contains("SuperWashTime") && m_pobjData["SuperWashTime"] != null)
				{
					return int.Parse(m_pobjData["SuperWashTime"].ToString());
				}
				return 0;
			}
		}

		public string ExtraSkills
		{
			get
			{
				if (m_pobjData.Contains("extraSkills") && m_pobjData["extraSkills"] != null)
				{
					return m_pobjData["extraSkills"].ToString();
				}
				return "";
			}
		}

		public string NewSkill1
		{
			get
			{
				if (m_pobjData.Contains("NewSkill1") && m_pobjData["NewSkill1"] != null)
				{
					return m_pobjData["NewSkill1"].ToString();
				}
				return "";
			}
		}

		public string NewSkill2
		{
			get
			{
				if (m_pobjData.Contains("NewSkill2") && m_pobjData["NewSkill2"] != null)
				{
					return m_pobjData["NewSkill2"].ToString();
				}
				return "";
			}
		}

		public string NewSkill3
		{
			get
			{
				if (m_pobjData.Contains("NewSkill3") && m_pobjData["NewSkill3"] != null)
				{
					return m_pobjData["NewSkill3"].ToString();
				}
				return "";
			}
		}

        /// <summary>
        /// Only the value 1 counts; any other number is false.
        /// </summary>
        public bool IsEvolution => Evolution == 1;

		/// <summary>
		/// The raw values are captured once from the JSON in the constructor; Reset copies them
		/// into atk, hpMax, currATK and currHP.
		/// </summary>
		public int atk { get; set; }

		public int rawATK { get; set; }

		public int atkPower { get; set; }

		public int atkPowerMax { get; set; }

		public int hpMax { get; set; }

		public int rawHPMax { get; set; }

		public int SkinId { get; set; }

		public int hpPower { get; set; }

		public int hpPowerMax { get; set; }

		/// <summary>
		/// A card can be played only on the controlled side, from the waiting zone, once its wait
		/// has counted down to zero.
		/// </summary>
		public bool IsActive
		{
			get
			{
				if (Owner.m_bIsControlSide && m_eStatus == Status.Waiting && currWait == 0)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Keyed by buffId, so one buff per id; AddBuff overwrites an existing entry.
		/// </summary>
		public Dictionary<int, BuffData> dictBuffs = new Dictionary<int, BuffData>();

		/// <summary>
		/// Owner must be set before Reset, which reads Owner.battleGround; the raw stats are taken
		/// here, so a later SetData does not change rawATK or rawHPMax.
		/// </summary>
		public CardData(JsonData data, FighterBase parent)
		{
			m_pobjData = data;
			SkinId = ((!data.Contains("SkinId")) ? 
                    0 : 
                    int.Parse(data["SkinId"].ToString()));
			Owner = parent;
			currFighter = Owner;
			rawATK = ATK;
			rawHPMax = HP;
			if (ProtoData == null)
			{
				Debug.LogErrorFormat("卡牌模板ID {0} 未找到", Prototype);
			}
			Reset();
		}

		/// <summary>
		/// Restores attack, max HP, current HP and shield, clears the power values, then chooses
		/// currWait and Race.
		/// </summary>
		public void Reset()
		{
			atk = rawATK;
			atkPower = 0;
			atkPowerMax = 0;
			hpMax = rawHPMax;
			hpPower = 0;
			hpPowerMax = 0;
			currHP = hpMax;
			currShield = 0;
			currATK = atk;
			// Only the card the battleground marks for added wait takes its wait from the
			// battleground's CD values; every other card starts at its base Wait.
			if (Owner.battleGround.SkillAddWaitUdid == UUID)
			{
				Debug.LogWarning("没有执行：" + Owner.battleGround.IsBattleFinished);
				// When isAttack is false, the self counter and self CD are used; otherwise the
				// enemy ones.
				if (!Owner.battleGround.isAttack)
				{
					selfcount += Owner.battleGround.SelfSkillAddWaitCD;
				}
				else
				{
					enemycount += Owner.battleGround.EnemySkillAddWaitCD;
				}
				// After the battle the counter is added to base Wait: Wait 3 with
				// SelfSkillAddWaitCD 2 gives 5 on the first Reset and 7 on the next, since
				// selfcount keeps growing.
				if (Owner.battleGround.IsBattleFinished)
				{
					if (!Owner.battleGround.isAttack)
					{
						currWait = Wait + selfcount;
					}
					else
					{
						currWait = Wait + enemycount;
					}
					Debug.LogWarning("<color=green>AddWait  </color>" + currWait);
				}
				else
				{
					Debug.LogWarning("isAttack" + Owner.battleGround.isAttack);
					// During the battle the battleground's CD value is used as an absolute wait,
					// ignoring the card's base Wait.
					if (!Owner.battleGround.isAttack)
					{
						Debug.LogWarning("SelfAddWaitCD" + Owner.battleGround.SelfAddWaitCD);
						currWait = Owner.battleGround.SelfAddWaitCD;
					}
					else
					{
						Debug.LogWarning("EnemyAddWaitCD" + Owner.battleGround.EnemyAddWaitCD);
						currWait = Owner.battleGround.EnemyAddWaitCD;
					}
				}
			}
			else
			{
				currWait = Wait;
			}
			if (ProtoData != null)
			{
				Race = ProtoData.Race;
			}
			// A Race value in the card's JSON overrides the prototype's race unless it equals JSON
			// 0.
			if (m_pobjData.Contains("Race") && !m_pobjData["Race"].Equals((JsonData)0))
			{
				Race = m_pobjData["Race"].ToString();
			}
		}

		/// <summary>
		/// Sets or adds to currWait, then clamps at zero: currWait 2 with ChangeWait(-5, false)
		/// gives -3, clamped to 0.
		/// </summary>
		public void ChangeWait(int level, bool bAbsolute)
		{
			if (bAbsolute)
			{
				currWait = level;
			}
			else
			{
				currWait += level;
			}
			if (currWait < 0)
			{
				currWait = 0;
			}
		}

		public void ChangeRace(string race)
		{
			Race = race;
		}

		/// <summary>
		/// Changes currOpponent and betray; Owner and the fighter's card lists stay as they are.
		/// </summary>
		public void ChangeStandFighter(FighterBase fighter)
		{
			currFighter = fighter;
		}

		/// <summary>
		/// Swaps the JSON only; it neither calls Reset nor refreshes rawATK and rawHPMax.
		/// </summary>
		public void SetData(JsonData data)
		{
			m_pobjData = data;
		}

		/// <summary>
		/// Scans every buff and returns a new list, empty when no buff has that effect.
		/// </summary>
		public List<BuffData> FindBuffByEffect(int effect)
		{
			List<BuffData> buffs = new List<BuffData>();
			foreach (KeyValuePair<int, BuffData> buffEntry in dictBuffs)
			{
				BuffData buff = buffEntry.Value;
				if (buff.effect == effect)
				{
					buffs.Add(buff);
				}
			}
			return buffs;
		}

		public void AddBuff(BuffData buff)
		{
			dictBuffs[buff.buffId] = buff;
			if (FightCard != null)
			{
				FightCard.SetBuff(buff);
			}
		}

		/// <summary>
		/// Returns null when the buff is absent; otherwise adds the change to the stored object
		/// with no bounds check and returns that same object.
		/// </summary>
		public BuffData ChangeBuffStack(int buffId, int change)
		{
			if (!dictBuffs.TryGetValue(buffId, out BuffData buff))
			{
				return null;
			}
			buff.stack += change;
			if (FightCard != null)
			{
				FightCard.SetBuff(buff);
			}
			return buff;
		}

		/// <summary>
		/// Returns the removed buff, or null when no buff has that id, in which case the FightCard
		/// is left alone.
		/// </summary>
		public BuffData RemoveBuff(int buffId)
		{
			if (!dictBuffs.TryGetValue(buffId, out BuffData buff))
			{
				return null;
			}
			dictBuffs.Remove(buffId);
			if (FightCard != null)
			{
				FightCard.RemoveBuff(buffId);
			}
			return buff;
		}

		/// <summary>
		/// Slots 1 to 3 use the card's NewSkill override when it is non-empty and otherwise fall
		/// back to the prototype's skill; slot 4 is SkillNew; any other slot gives "".
		/// </summary>
		public string GetSpellInSlot(int slot)
		{
			switch (slot)
			{
			case 1:
				if (!string.IsNullOrEmpty(NewSkill1))
				{
					return NewSkill1;
				}
				return ProtoData.Skill;
			case 2:
				if (!string.IsNullOrEmpty(NewSkill2))
				{
					return NewSkill2;
				}
				return ProtoData.LockSkill1;
			case 3:
				if (!string.IsNullOrEmpty(NewSkill3))
				{
					return NewSkill3;
				}
				return ProtoData.LockSkill2;
			case 4:
				return SkillNew;
			default:
				return "";
			}
		}
	}

	/// <summary>
	/// One buff as serialized with Newtonsoft.Json; each property maps to the JSON key named in its
	/// attribute, spelling included.
	/// </summary>
	public class BuffData
	{
		[Newtonsoft.Json.JsonProperty("buffId")]
		public int buffId { get; set; }

		[Newtonsoft.Json.JsonProperty("effect")]
		public int effect { get; set; }

		[Newtonsoft.Json.JsonProperty("stack")]
		public int stack { get; set; }

		[Newtonsoft.Json.JsonProperty("vfx")]
		public int vfx { get; set; }

		[Newtonsoft.Json.JsonProperty("primary")]
		public bool primary { get; set; }

		[Newtonsoft.Json.JsonProperty("duration")]
		public int duration { get; set; }

		[Newtonsoft.Json.JsonProperty("coutdown")]
		public int coutdown { get; set; }
	}

	public class RuneData
	{
		private JsonData m_pobjData;

		public string UUID => m_pobjData["UUID"].ToString();

		public string ProtoType => m_pobjData["RuneId"].ToString();

		public string GUID => m_pobjData["UserRuneId"].ToString();

		public int Level => int.Parse(m_pobjData["Level"].ToString());

		/// <summary>
		/// The remaining count is read from the JSON only in realtime battles that provide it;
		/// otherwise the prototype's SkillTimes is returned.
		/// </summary>
		public int RemainSkillTimes
		{
			get
			{
				if (!Owner.battleGround.IsRealtimeBattle)
				{
					return ProtoData.SkillTimes;
				}
				if (!m_pobjData.Contains("RemainSkillTimes"))
				{
					return ProtoData.SkillTimes;
				}
				return int.Parse(m_pobjData["RemainSkillTimes"].ToString());
			}
		}

		public FightRune FightRune { get; set; }

		public FighterBase Owner { get; protected set; }

		public global::RuneData ProtoData { get; protected set; }

		/// <summary>
		/// Unlike CardData.ProtoData, the prototype is looked up once here and cached.
		/// </summary>
		public RuneData(JsonData data, FighterBase parent)
		{
			m_pobjData = data;
			Owner = parent;
			ProtoData = Singleton<RuneDataBase>.Instance.GetRuneForID(ProtoType);
		}
	}

	public enum Status
	{
		Normal,
		Managed,
		Offline,
		Surrender
	}

	/// <summary>
	/// Decides whether cards can become active and whether Init sets the self or opponent
	/// spell-cast limit.
	/// </summary>
	public bool m_bIsControlSide;

	public ChatBox ChatBox;

	protected Status m_pobjStatus;

	protected JsonData m_pobjData;

	protected Dictionary<string, CardData> m_dictobjCards;

	protected Dictionary<string, RuneData> m_dictobjRunes;

	protected List<CardData> m_listWaitingCards;

	protected List<CardData> m_listBattleCards;

	protected List<CardData> m_listDeadCards;

	/// <summary>
	/// Cards queued by ManagedCardEnter; counted in FieldLength and listed by ManualBattleCards.
	/// </summary>
	protected List<CardData> PendingSimulateCards;

	public BattleGroundBase battleGround { get; protected set; }

	public BuffStatistics objBuffStatistics { get; protected set; }

	/// <summary>
	/// Assigns only when the value changes; derived classes may override it.
	/// </summary>
	public virtual Status status
	{
		get
		{
			return m_pobjStatus;
		}
		set
		{
			if (m_pobjStatus != value)
			{
				m_pobjStatus = value;
			}
		}
	}

	public string UID => m_pobjData["Uid"].ToString();

	public string UUID
	{
		get
		{
			if (!m_pobjData.Contains("UUID"))
			{
				return "";
			}
			return m_pobjData["UUID"].ToString();
		}
	}

	public string Nick => m_pobjData["NickName"].ToString();

	public int HP { get; protected set; }

	/// <summary>
	/// Read from the JSON on each access, while HP holds the current value set in Init.
	/// </summary>
	public int HPMax => int.Parse(m_pobjData["HP"].ToString());

	public string Level => m_pobjData["Level"].ToString();

	public string Avatar => m_pobjData["Avatar"].ToString();

	public string Sex => m_pobjData["Sex"].ToString();

	public string Thievetype
	{
		get
		{
			if (!m_pobjData.Contains("thievetype"))
			{
				return "";
			}
			return m_pobjData["thievetype"].ToString();
		}
	}

	public string ThievesAvatar
	{
		get
		{
			if (!m_pobjData.Contains("thievesAvatar"))
			{
				return "";
			}
			return m_pobjData["thievesAvatar"].ToString();
		}
	}

	public string ThievesSex
	{
		get
		{
			if (!m_pobjData.Contains("thievesSex"))
			{
				return "";
			}
			return m_pobjData["thievesSex"].ToString();
		}
	}

	public JsonData HeroSpells
	{
		get
		{
			if (!m_pobjData.Contains("hero_spells"))
			{
				return null;
			}
			return m_pobjData["hero_spells"];
		}
	}

	public int MaxSpecCasts { get; set; }

	public int CastCounter { get; set; }

    public bool isAttacker => battleGround.Attacker == this;

	/// <summary>
	/// True when this side is the attacker and the record player reports an attacker round, or this
	/// side defends and it does not.
	/// </summary>
	public bool isMyRound => isAttacker == battleGround.RecordPlayer.IsAttackerRound;

	public bool hasActiveWaitingCard
	{
		get
		{
			foreach (CardData waitingCard in m_listWaitingCards)
			{
				if (waitingCard.IsActive)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Null when no card is waiting.
	/// </summary>
	public CardData FirstWaitingCard
	{
		get
		{
			if (m_listWaitingCards.Count == 0)
			{
				return null;
			}
			return m_listWaitingCards[0];
		}
	}

	public CardData LastDeadCard
	{
		get
		{
			if (m_listDeadCards.Count == 0)
			{
				return null;
			}
			return m_listDeadCards[m_listDeadCards.Count - 1];
		}
	}

	/// <summary>
	/// The index a card appended to the field would get, equal to the current count.
	/// </summary>
	public int NextBattleCardIndex => m_listBattleCards.Count;

	public int NextWaitingCardIndex => m_listWaitingCards.Count;

	/// <summary>
	/// Counts field cards plus pending simulated ones, so queued cards already take a place.
	/// </summary>
	public int FieldLength => m_listBattleCards.Count + PendingSimulateCards.Count;

	public bool hasManualBattleCard
	{
		get
		{
			if (PendingSimulateCards != null)
			{
				return PendingSimulateCards.Count > 0;
			}
			return false;
		}
	}

	/// <summary>
	/// Joins the pending UUIDs with a trailing comma, e.g. "a,b,", or gives "" when none are
	/// pending.
	/// </summary>
	public string ManualBattleCards
	{
		get
		{
			string cardUuids = "";
			foreach (CardData pendingCard in PendingSimulateCards)
			{
				cardUuids = cardUuids + pendingCard.UUID + ",";
			}
			return cardUuids;
		}
	}

	public bool DeckVisible = true;

	/// <summary>
	/// The order matters: collections are created first, every card is built before the saved zones
	/// look them up by UUID, and battleGround must come from a parent object.
	/// </summary>
	public virtual void Init(JsonData data)
	{
		m_pobjData = data;
		battleGround = GetComponentInParent<BattleGroundBase>();
		m_listWaitingCards = new List<CardData>();
		m_listBattleCards = new List<CardData>();
		m_listDeadCards = new List<CardData>();
		PendingSimulateCards = new List<CardData>();
		m_dictobjCards = new Dictionary<string, CardData>();
		m_dictobjRunes = new Dictionary<string, RuneData>();
		// Sets the cast limit with a used count of 0 on the self or opponent side, depending on
		// m_bIsControlSide.
		if (data.Contains("max_spec_casts"))
		{
			MaxSpecCasts = (int)data["max_spec_casts"];
			if (m_bIsControlSide)
			{
				battleGround.objSpellCastLimit.SetSelf(0, MaxSpecCasts);
			}
			else
			{
				battleGround.objSpellCastLimit.SetOppo(0, MaxSpecCasts);
			}
		}
		for (int i = 0; i < data["Cards"].Count; i++)
		{
			JsonData cardJson = data["Cards"][i];
			// Entries without a UUID are logged and skipped, so they never enter m_dictobjCards.
			if (cardJson.Contains("UUID") && cardJson["UUID"] != null)
			{
				string uuid = cardJson["UUID"].ToString();
				CardData card = new CardData(cardJson, this);
				m_dictobjCards[uuid] = card;
			}
			else
			{
				Debug.Log("战斗数据错误------战斗数据中存在空卡");
			}
		}
		for (int j = 0; j < data["Runes"].Count; j++)
		{
			JsonData runeJson = data["Runes"][j];
			string runeUuid = runeJson["UUID"].ToString();
			RuneData rune = new RuneData(runeJson, this);
			m_dictobjRunes[runeUuid] = rune;
		}
		// HP starts at HPMax; HeroHP overrides it only in realtime battles, and surplusHP, checked
		// later, wins in PVE and PVERecord battles.
		HP = HPMax;
		if (data.Contains("HeroHP") && battleGround.IsRealtimeBattle)
		{
			HP = int.Parse(data["HeroHP"].ToString());
		}
		if (data.Contains("surplusHP"))
		{
			if (battleGround.battleType == BattleGroundBase.BattleType.PVE)
			{
				HP = int.Parse(data["surplusHP"].ToString());
			}
			else if (battleGround.battleType == BattleGroundBase.BattleType.PVERecord)
			{
				HP = int.Parse(data["surplusHP"].ToString());
			}
		}
		if (data.Contains("PrepareCards"))
		{
			for (int k = 0; k < data["PrepareCards"].Count; k++)
			{
				// Saved waiting cards get status, HP, wait and attack from the entry before
				// MoveCard places them, with resetData false.
				JsonData cardState = data["PrepareCards"][k];
				CardData card = GetCard(cardState["UUID"].ToString());
				card.m_eStatus = CardData.Status.Waiting;
				card.currHP = int.Parse(cardState["HP"].ToString());
				card.currWait = int.Parse(cardState["Wait"].ToString());
				card.currATK = int.Parse(cardState["Attack"].ToString());
				MoveCard(card, CardData.Status.Waiting, false, null);
			}
		}
		if (data.Contains("StageCards"))
		{
			for (int l = 0; l < data["StageCards"].Count; l++)
			{
				JsonData cardState = data["StageCards"][l];
				CardData pobjCard = GetCard(cardState["UUID"].ToString());
				pobjCard.m_eStatus = CardData.Status.Fighting;
				pobjCard.currHP = int.Parse(cardState["HP"].ToString());
				pobjCard.currWait = int.Parse(cardState["Wait"].ToString());
				pobjCard.currATK = int.Parse(cardState["Attack"].ToString());
				// The buff list is kept until this card's move finishes, when the callback clears
				// it.
				pobjCard.buffVFXsCache = cardState["buff"];
				MoveCard(pobjCard, CardData.Status.Fighting, false, delegate
				{
					pobjCard.buffVFXsCache = null;
				});
			}
		}
		if (data.Contains("CemeteryCards"))
		{
			for (int m = 0; m < data["CemeteryCards"].Count; m++)
			{
				JsonData cardState = data["CemeteryCards"][m];
				CardData card = GetCard(cardState["UUID"].ToString());
				card.m_eStatus = CardData.Status.Cemetery;
				card.currHP = int.Parse(cardState["HP"].ToString());
				card.currWait = int.Parse(cardState["Wait"].ToString());
				card.currATK = int.Parse(cardState["Attack"].ToString());
				MoveCard(card, CardData.Status.Cemetery, false, null);
			}
		}
		status = Status.Normal;
		objBuffStatistics = GetComponentInChildren<BuffStatistics>(true);
		// Season buff ids are copied into an int array; an empty array is passed when the key is
		// absent.
		if (data.Contains("season_buffs"))
		{
			int[] seasonBuffs = new int[data["season_buffs"].Count];
			for (int n = 0; n < data["season_buffs"].Count; n++)
			{
				seasonBuffs[n] = (int)data["season_buffs"][n];
			}
			objBuffStatistics.Init(seasonBuffs);
		}
		else
		{
			objBuffStatistics.Init(new int[0]);
		}
	}

	/// <summary>
	/// Returns null for a null, empty or unknown UUID.
	/// </summary>
	public CardData GetCard(string UUID)
	{
		if (string.IsNullOrEmpty(UUID))
		{
			return null;
		}
		if (m_dictobjCards.TryGetValue(UUID, out CardData card))
		{
			return card;
		}
		return null;
	}

	/// <summary>
	/// A known UUID only swaps the card's JSON via SetData, with no Reset; an unknown one creates a
	/// new card.
	/// </summary>
	public void AddCard(JsonData card)
	{
		string uuid = card["UUID"].ToString();
		if (m_dictobjCards.TryGetValue(uuid, out CardData cardData))
		{
			cardData.SetData(card);
			return;
		}
		cardData = new CardData(card, this);
		m_dictobjCards[uuid] = cardData;
	}

	public RuneData GetRune(string UUID)
	{
		if (string.IsNullOrEmpty(UUID))
		{
			return null;
		}
		if (m_dictobjRunes.TryGetValue(UUID, out RuneData rune))
		{
			return rune;
		}
		return null;
	}

	/// <summary>
	/// The three index lookups compare references and give -1 when the card is not in that list.
	/// </summary>
	public int GetBattleCardIndex(CardData pobjCard)
	{
		return m_listBattleCards.FindIndex((CardData pobjOther) => (pobjCard == pobjOther));
	}

	public int GetWaitingCardIndex(CardData pobjCard)
	{
		return m_listWaitingCards.FindIndex((CardData pobjOther) => (pobjCard == pobjOther));
	}

	public int GetDeadCardIndex(CardData pobjCard)
	{
		return m_listDeadCards.FindIndex((CardData pobjOther) => (pobjCard == pobjOther));
	}

	/// <summary>
	/// Relative change for every waiting card, each clamped at zero by ChangeWait.
	/// </summary>
	public void ChangeWaitForAll(int count)
	{
		foreach (CardData waitingCard in m_listWaitingCards)
		{
			if (waitingCard != null)
			{
				waitingCard.ChangeWait(count, false);
			}
		}
	}

	/// <summary>
	/// The base move hooks do nothing; derived fighters supply the movement.
	/// </summary>
	protected virtual void CardMoveToStock(CardData pobjCard, Vector3 from, Action onFinish)
	{
	}

	protected virtual void CardMoveToWaiting(CardData pobjCard, Vector3 from, Action onFinish)
	{
	}

	protected virtual void CardMoveToBattle(CardData pobjCard, Vector3 from, Action onFinish)
	{
	}

	protected virtual void CardMoveToCemetery(CardData pobjCard, Vector3 from, Action onFinish)
	{
	}

	public virtual void CardSimulateEnter(string cardID, Action onFinish)
	{
	}

	public virtual void CardSimulateExit(string cardID, Action onFinish)
	{
	}

	/// <summary>
	/// Destroys each preview object, nulls the card's reference, then empties the queue.
	/// </summary>
	public void ClearSimulateBattleCard()
	{
		if (PendingSimulateCards.Count == 0)
		{
			return;
		}
		foreach (CardData pendingCard in PendingSimulateCards)
		{
			if (pendingCard.SimulateCard != null)
			{
				UnityEngine.Object.Destroy(pendingCard.SimulateCard.gameObject);
			}
			pendingCard.SimulateCard = null;
		}
		PendingSimulateCards.Clear();
	}

	public virtual void TidyRune()
	{
	}

	public virtual void TidyCard(Action cb)
	{
	}

	public virtual void CreateHeroEffect(string effectName, Effect.OnEffectCreate cb)
	{
	}

	public virtual void CreateTombEffect(string effectName, Effect.OnEffectCreate cb)
	{
	}

	public virtual void ChangeHP(int value, bool critical, Action onFinish)
	{
	}

	/// <summary>
	/// After the clear, no card has a SimulateCard, so every active waiting card is queued in list
	/// order, and onFinish runs at once.
	/// </summary>
	public virtual void ManagedCardEnter(Action onFinish)
	{
		ClearSimulateBattleCard();
		for (int i = 0; i < m_listWaitingCards.Count; i++)
		{
			CardData cardData = m_listWaitingCards[i];
			if (cardData.IsActive && cardData.SimulateCard == null)
			{
				PendingSimulateCards.Add(cardData);
			}
		}
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public virtual void MoveCard(CardData pobjCard, CardData.Status target, bool resetData, Action onFinish)
	{
	}

	/// <summary>
	/// The base version has nothing to animate and calls back straight away.
	/// </summary>
	public virtual void CardFlyIn(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	public virtual void PutStockCardOut()
	{
	}

	public virtual void PutCardsBack()
	{
	}

	/// <summary>
	/// Only for effects that BuffStatistics tracks: sums the stacks of matching buffs over all this
	/// fighter's cards in every zone, so stacks 2 and 3 give 5.
	/// </summary>
	public void CalcSeasonBuffStat(int effect)
	{
		if (objBuffStatistics.Has(effect))
		{
			int totalStack = 0;
			foreach (KeyValuePair<string, CardData> cardEntry in m_dictobjCards)
			{
                foreach (BuffData item in cardEntry.Value.FindBuffByEffect(effect))
                {
                    totalStack += item.stack;
                }
			}
			objBuffStatistics.Set(effect, totalStack);
		}
	}
}
