/*
 * Replays one step of a battle record. GenActionType maps an entry's Opp code to a concrete action
 * type, Init binds the JSON entry, player and index, and Play logs the step. Play then either
 * finishes at once, for deprecated entries or text battles, or runs the subclass's Work. Work must
 * end with OnFinish, which marks the action done, raises guide events for some HP changes and
 * calls the record player's OnActionFinish. The accessors read the UUID, Value, Target and Extra
 * fields and fall back to defaults when keys are missing.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public abstract class BattleAction
{
	/// <summary>
	/// Codes below OP_SpellHitMaxDepre (1000) have no names here; GenActionType sends every code
	/// from 0 to 999 to ActionSpellHit.
	/// </summary>
	public enum OpCode
	{
		Op_CardLibrary2Hand = 1001,
		Op_CardHand2Battle = 1002,
		Op_CardBattle2Graveyard = 1003,
		Op_CardGraveyard2Library = 1004,
		Op_CardGraveyard2Hand = 1005,
		Op_CardGraveyard2Battle = 1006,
		Op_CardBattlefield2Library = 1007,
		Op_CardGraveyard2Exile = 1008,
		Op_CardLibrary2Battle = 1009,
		Op_CardHand2Library = 1010,
		Op_CardBattle2Hand = 1011,
		Op_CardOppoGraveyard2Battle = 1012,
		Op_CardScratch2Battle = 1013,
		Op_Trap = 1101,
		OP_ThunderStorm = 1102,
		Op_FrostNova = 1103,
		Op_Toxic = 1104,
		Op_Fear = 1105,
		Op_Rend = 1106,
		OP_Burning = 1107,
		Op_Confuse = 1108,
		Op_Weaken = 1109,
		Op_Doom = 1110,
		Op_Silence = 1111,
		OP_Stun = 1112,
		OP_Blind = 1113,
		OP_MagicAmp = 1114,
		OP_AimAt = 1115,
		OP_Spring = 1116,
		OP_SpellHitMaxDepre = 1000,
		OP_Attack = 1030,
		OP_SpellCast = 2000,
		OP_SpellHit = 2001,
		OP_CardMove = 1015,
		OP_CardATVary = 1020,
		OP_CardReduceWait = 1021,
		OP_HeroHPVary = 1022,
		OP_TargetChangeWait = 1023,
		OP_ChangeRace = 1024,
		OP_CardHPVary = 1040,
		OP_RuneDisable = 1050,
		OP_TidyCard = 1060,
		OP_BuffPlant = 5001,
		OP_BuffRemove = 5002,
		OP_BuffStackChange = 5003,
		OP_BuffCountdownChange = 5004
	}

	/// <summary>
	/// The raw record entry that every accessor below reads from, so Init must run before any of
	/// them.
	/// </summary>
	protected JsonData m_pobjActionData;

	/// <summary>
	/// Init sets this to 0 and OnFinish decrements it; the action finishes once it reaches 0 or
	/// below.
	/// </summary>
	protected int m_n32FinishCount;

	protected System.Action callback;

	public BattleGroundBase battleGround => recordPlayer.battleGround;

	public BattleRecordPlayer recordPlayer { get; protected set; }

	public int Index { get; protected set; }

	public OpCode OP
	{
		get
		{
			try
			{
				// Any exception while reading or parsing Opp yields Op_CardLibrary2Hand; for
				// example an Opp of "5001" gives OP_BuffPlant.
				return (OpCode)int.Parse(m_pobjActionData["Opp"].ToString());
			}
			catch (System.Exception)
			{
				return OpCode.Op_CardLibrary2Hand;
			}
		}
	}

	public int OPID
	{
		get
		{
			try
			{
				// Same parse as OP but returned as a raw int, so codes without an enum name still
				// come through.
				return int.Parse(m_pobjActionData["Opp"].ToString());
			}
			catch (System.Exception)
			{
				return (int)OpCode.Op_CardLibrary2Hand;
			}
		}
	}

	public string UUID
	{
		get
		{
			if (!m_pobjActionData.Contains("UUID") || m_pobjActionData["UUID"] == null)
			{
				// A missing or null UUID yields the text "null" rather than a null reference, so
				// callers always get a string.
				return "null";
			}
			return m_pobjActionData["UUID"].ToString();
		}
	}

	public string Value
	{
		get
		{
			if (!m_pobjActionData.Contains("Value") || m_pobjActionData["Value"] == null)
			{
				return "";
			}
			return m_pobjActionData["Value"].ToString();
		}
	}

	public int ValueInt
	{
		get
		{
			if (!m_pobjActionData.Contains("Value") || m_pobjActionData["Value"] == null)
			{
				return 0;
			}
			// Doubles are truncated toward zero, so 3.7 gives 3; other values go through
			// int.Parse, so "12" gives 12 and non-numeric text throws.
			if (m_pobjActionData["Value"].IsDouble)
			{
				return (int)(double)m_pobjActionData["Value"];
			}
			if (m_pobjActionData["Value"].IsInt)
			{
				return (int)m_pobjActionData["Value"];
			}
			return int.Parse(m_pobjActionData["Value"].ToString());
		}
	}

	public List<string> Target { get; protected set; }

	public bool Finished { get; protected set; }

	/// <summary>
	/// Picks the side whose round the record player reports.
	/// </summary>
	public FighterBase caster => recordPlayer.IsAttackerRound ? battleGround.Attacker : battleGround.Defender;

	public static System.Type GenActionType(string opp)
	{
		OpCode opCode;
		try
		{
			opCode = (OpCode)int.Parse(opp);
		}
		catch (System.Exception)
		{
			UnityEngine.Debug.LogError("战斗数据错误------无法将opp：" + opp + "转换为整数");
			return typeof(ActionNull);
		}
		// Every code from 0 to 999 is a spell hit; negative codes fall through the switch to the
		// default.
		if (opCode >= 0 && opCode < OpCode.OP_SpellHitMaxDepre)
		{
			return typeof(ActionSpellHit);
		}
		switch (opCode)
		{
		case OpCode.Op_CardLibrary2Hand:
		case OpCode.Op_CardHand2Battle:
		case OpCode.Op_CardBattle2Graveyard:
		case OpCode.Op_CardGraveyard2Library:
		case OpCode.Op_CardGraveyard2Hand:
		case OpCode.Op_CardGraveyard2Battle:
		case OpCode.Op_CardBattlefield2Library:
		case OpCode.Op_CardGraveyard2Exile:
		case OpCode.Op_CardLibrary2Battle:
		case OpCode.Op_CardHand2Library:
		case OpCode.Op_CardBattle2Hand:
		case OpCode.Op_CardOppoGraveyard2Battle:
		case OpCode.Op_CardScratch2Battle:
			return typeof(ActionCardMove);
		case OpCode.Op_Trap:
		case OpCode.OP_ThunderStorm:
		case OpCode.Op_FrostNova:
		case OpCode.Op_Toxic:
		case OpCode.Op_Fear:
		case OpCode.Op_Rend:
		case OpCode.OP_Burning:
		case OpCode.Op_Confuse:
		case OpCode.Op_Weaken:
		case OpCode.Op_Doom:
		case OpCode.Op_Silence:
		case OpCode.OP_Stun:
		case OpCode.OP_Blind:
		case OpCode.OP_MagicAmp:
		case OpCode.OP_AimAt:
		case OpCode.OP_Spring:
			return typeof(ActionCardGainBuff);
		case OpCode.OP_Attack:
			return typeof(ActionSpellHit);
		case OpCode.OP_SpellCast:
			return typeof(ActionSpellCast);
		case OpCode.OP_SpellHit:
			return typeof(ActionSpellHit);
		case OpCode.OP_CardMove:
			return typeof(ActionCardMove);
		case OpCode.OP_CardReduceWait:
		case OpCode.OP_TargetChangeWait:
			return typeof(ActionCardChangeWait);
		case OpCode.OP_ChangeRace:
			return typeof(ActionChangeCardRace);
		case OpCode.OP_TidyCard:
			return typeof(ActionTidy);
		case OpCode.OP_RuneDisable:
			return typeof(ActionRuneDisable);
		case OpCode.OP_HeroHPVary:
			return typeof(ActionHeroHPVary);
		case OpCode.OP_CardHPVary:
			return typeof(ActionCardHPVary);
		case OpCode.OP_CardATVary:
			return typeof(ActionCardATVary);
		case OpCode.OP_BuffPlant:
			return typeof(ActionBuffPlant);
		case OpCode.OP_BuffRemove:
			return typeof(ActionBuffRemove);
		case OpCode.OP_BuffStackChange:
			return typeof(ActionBuffStackChange);
		case OpCode.OP_BuffCountdownChange:
			return typeof(ActionNull);
		// Unlisted codes such as 3000 replay as ActionNull, which only calls OnFinish.
		default:
			return typeof(ActionNull);
		}
	}

	public void Init(JsonData actionData, BattleRecordPlayer player, int index)
	{
		Index = index;
		m_n32FinishCount = 0;
		m_pobjActionData = actionData;
		recordPlayer = player;
		// Target is built only when the key exists; otherwise it stays null.
		if (m_pobjActionData.Contains("Target"))
		{
			ExtractTarget(m_pobjActionData["Target"]);
		}
		Finished = false;
	}

	protected void TryAddCard()
	{
		if (!m_pobjActionData.Contains("Target"))
		{
			return;
		}
		JsonData target = m_pobjActionData["Target"];
		if (target != null && target.IsObject)
		{
			// Cards whose UUID starts with atk_ go to the attacker, and all others go to the
			// defender.
			if (target["UUID"].ToString().StartsWith("atk_"))
			{
				battleGround.Attacker.AddCard(target);
			}
			else
			{
				battleGround.Defender.AddCard(target);
			}
		}
	}

	protected FighterBase.CardData FindCard(string UUID)
	{
		// The attacker is searched first, so a UUID present on both sides resolves to the
		// attacker's card; the result is null when neither side has it.
		FighterBase.CardData cardData = battleGround.Attacker.GetCard(UUID);
		if (cardData == null)
		{
			cardData = battleGround.Defender.GetCard(UUID);
		}
		return cardData;
	}

	protected FighterBase.RuneData FindRune(string UUID)
	{
		FighterBase.RuneData runeData = battleGround.Attacker.GetRune(UUID);
		if (runeData == null)
		{
			runeData = battleGround.Defender.GetRune(UUID);
		}
		return runeData;
	}

	private void ExtractTarget(JsonData data)
	{
		if (data != null)
		{
			// Strings are collected and arrays are walked recursively, so ["a",["b"]] gives a then
			// b; other value kinds are ignored, and Target stays null if no string is found.
			if (data.IsString)
			{
				if (Target == null)
				{
					Target = new List<string>();
				}
				Target.Add((string)data);
			}
			else if (data.IsArray)
			{
				for (int i = 0; i < data.Count; i++)
				{
					ExtractTarget(data[i]);
				}
			}
		}
	}

	/// <summary>
	/// Shared by all actions and increased on each Play, including deprecated ones; ToString prints
	/// it in the log prefix.
	/// </summary>
	public static int Counter { get; set; }

	public void Play()
	{
		Counter++;
		// The log line is built before the branch so that the deprecated warning can include it.
		string logLine = ToString();
		if (GetExtraBool("deprecated"))
		{
			UnityEngine.Debug.LogWarning("废弃操作: " + logLine);
			OnFinish();
		}
		else
		{
			if (!string.IsNullOrEmpty(logLine))
			{
				UnityEngine.Debug.Log(logLine);
			}
			// In text battles Work is skipped and the action finishes right after logging.
			if (GameClient.Instance.TextBattle)
			{
				OnFinish();
			}
			else
			{
				Work();
			}
		}
	}

	/// <summary>
	/// Each implementation must call OnFinish once when done, including on error paths, or
	/// recordPlayer.OnActionFinish is never reached for this action.
	/// </summary>
	protected abstract void Work();

	protected void OnFinish()
	{
		// A repeated call only logs an error, so OnActionFinish runs at most once per Init.
		if (Finished)
		{
			UnityEngine.Debug.LogErrorFormat("Action:  OP---{0}   OnFinish more than 1 times.", OP);
			return;
		}
		// With the count at 0 from Init, the first call takes it to -1 and finishes, then the
		// count is reset to 0.
		m_n32FinishCount--;
		if (m_n32FinishCount <= 0)
		{
			Finished = true;
			m_n32FinishCount = 0;
			// Guide events fire for hero HP changes on def and for card HP changes on def_ or atk_
			// cards; these checks read Target[0], so such entries need a non-empty Target.
			if (OP == OpCode.OP_HeroHPVary && Target[0] == "def")
			{
				Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.DenfenderHPLost, battleGround.Wrapper);
			}
			if (OP == OpCode.OP_CardHPVary && Target[0].StartsWith("def_"))
			{
				Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.DenfenderHPLost, battleGround.Wrapper);
			}
			if (OP == OpCode.OP_CardHPVary && Target[0].StartsWith("atk_"))
			{
				Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.AttackerCardHPLost, battleGround.Wrapper);
			}
			recordPlayer.OnActionFinish();
		}
	}

	protected JsonData Extra
	{
		get
		{
			if (!m_pobjActionData.Contains("Extra"))
			{
				return null;
			}
			return m_pobjActionData["Extra"];
		}
	}

	protected JsonData GetExtra(string key)
	{
		if (!m_pobjActionData.Contains("Extra"))
		{
			return null;
		}
		// Returns null when Extra or the key is missing, so the typed getters below fall back to
		// their defaults.
		if (!m_pobjActionData["Extra"].Contains(key))
		{
			return null;
		}
		return m_pobjActionData["Extra"][key];
	}

	public string GetExtraString(string key)
	{
		JsonData extra = GetExtra(key);
		if (extra == null)
		{
			return null;
		}
		return extra.ToString();
	}

	public bool GetExtraBool(string key)
	{
		JsonData extra = GetExtra(key);
		if (extra == null || !extra.IsBoolean)
		{
			return false;
		}
		return (bool)extra;
	}

	public int GetExtraInt(string key)
	{
		JsonData extra = GetExtra(key);
		// Only JSON ints count; a double such as 2.0 or a string gives 0.
		if (extra == null || !extra.IsInt)
		{
			return 0;
		}
		return (int)extra;
	}

	public bool ResetOff()
	{
		JsonData extra = GetExtra("reset_off");
		// True only for a boolean true; the string "true" or the number 1 gives false.
		return extra != null && extra.IsBoolean && (bool)extra;
	}

	public override string ToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// The prefix has the form [round(index)](counter), for example [3(12)](57).
		stringBuilder.AppendFormat("[{0}({1})]({2}) ", recordPlayer.currRound, Index, Counter);
		if (GetExtra("spell_id") != null)
		{
			int spellId = (int)GetExtra("spell_id");
			int spellEffect = ((GetExtra("spell_effect") != null) ? ((int)GetExtra("spell_effect")) : 0);
			SkillData skillData = ((spellId == 0) ? null : Singleton<SkillDataBase>.Instance.GetSkillData(spellId.ToString()));
			// An effect of 10000 is logged as a normal attack when no skill data is found, and a
			// spell id of 0 never triggers a skill lookup.
			bool isNormalAttack = spellEffect == 10000;
			if (skillData != null)
			{
				stringBuilder.AppendFormat("{0} 技能:{1}[{2}({3})]", UUID, skillData.Name, spellId, spellEffect);
			}
			else if (isNormalAttack)
			{
				stringBuilder.AppendFormat("{0} 普通攻击", UUID);
			}
			else
			{
				stringBuilder.AppendFormat("{0} 技能:未知[{1}({2})]", UUID, spellId, spellEffect);
			}
			if (GetExtraBool("deprecated_spell_log"))
			{
				stringBuilder.Append(" --废弃的技能战报");
				return stringBuilder.ToString();
			}
			bool castFinished = GetExtraBool("finish");
			if (OP == OpCode.OP_SpellCast)
			{
				stringBuilder.AppendFormat(string.Format(" 发动{0} 特效:{1}", castFinished ? "完成" : "开始", GetExtraInt("vfx")));
				JsonData castCounters = GetExtra("cast_counters");
				// Each cast counter is printed next to its limit: MaxSpecCasts for each side and
				// MaxShareCasts for the battle ground.
				if (castCounters != null)
				{
					FighterBase attacker = battleGround.Attacker;
					FighterBase defender = battleGround.Defender;
					stringBuilder.AppendFormat(" atk:[{0}/{1}] def:[{2}/{3}] share:[{4}/{5}]", (int)castCounters["atk"], attacker.MaxSpecCasts, (int)castCounters["def"], defender.MaxSpecCasts, (int)castCounters["share"], battleGround.MaxShareCasts);
				}
			}
			else
			{
				stringBuilder.AppendFormat(" 命中:{0} 特效:{1}", targetToString(), OP);
			}
			return stringBuilder.ToString();
		}
		// Codes 1101 to 1119 choose one of two labels depending on whether ValueInt is 1.
		if (OP >= OpCode.Op_Trap && OP < (OpCode)1120)
		{
			stringBuilder.AppendFormat("{0} {1}Buff {2}", UUID, (ValueInt == 1) ? "获得" : "移除", OP);
			return stringBuilder.ToString();
		}
		if (OP == OpCode.OP_CardMove)
		{
			stringBuilder.AppendFormat("{0} 移动至目标区域 {1}", UUID, (ActionCardMove.AreaCode)ValueInt);
			return stringBuilder.ToString();
		}
		if (OP == OpCode.OP_CardReduceWait)
		{
			stringBuilder.AppendFormat("双方手牌CD减少 {0}", Value);
			return stringBuilder.ToString();
		}
		if (OP == OpCode.OP_TargetChangeWait)
		{
			stringBuilder.AppendFormat("{0} CD{1} {2}", targetToString(), (ValueInt > 0) ? "增加" : "减少", Value);
			return stringBuilder.ToString();
		}
		if (OP == OpCode.OP_TidyCard)
		{
			stringBuilder.AppendFormat("双方整理卡牌");
			return stringBuilder.ToString();
		}
		// Any other entry logs its raw fields, with Extra shown as JSON or left empty.
		string extraJson = (m_pobjActionData.Contains("Extra") ? m_pobjActionData["Extra"].ToJson() : "");
		stringBuilder.AppendFormat("{0} 操作:{1} 目标:{2} 数值:{3} Extra:{4}", UUID, OP, targetToString(), Value, extraJson);
		return stringBuilder.ToString();
	}

	protected string targetToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("[");
		if (Target != null)
		{
			foreach (string item in Target)
			{
				stringBuilder.AppendFormat("{0},", item);
			}
		}
		// Drops the trailing comma; with no targets the last character is [, so nothing is removed
		// and the result is [], while two targets give [a,b].
		if (stringBuilder[stringBuilder.Length - 1] == ',')
		{
			stringBuilder.Remove(stringBuilder.Length - 1, 1);
		}
		stringBuilder.AppendFormat("]");
		return stringBuilder.ToString();
	}
}
