/*
 * Moves a card between areas. The target area comes from ValueInt, and legacy per-route op codes
 * are first translated into that area code. The area is mapped to a card status, and the card is
 * moved by its current fighter, or by its opponent when "change_side" is set. Moves involving the
 * battlefield first focus the relevant slot, and a card arriving on the battlefield from area 9
 * plays an entry effect before finishing.
 */
using static FighterBase;

public class ActionCardMove : BattleAction
{
	public enum AreaCode
	{
		AreaLibrary = 1,
		AreaHand = 2,
		AreaBattlefield = 3,
		AreaGraveyard = 4,
		AreaExile = 5,
		AreaScratch = 9
	}

	protected override void Work()
	{
		// One OnFinish is expected on every path.
		m_n32FinishCount = 1;
		if (OP != OpCode.OP_CardMove)
		{
			// Legacy actions flagged "deprecated" finish without moving anything.
			if (GetExtraBool("deprecated"))
			{
				OnFinish();
				return;
			}
			switch (OP)
			{
			case OpCode.Op_CardGraveyard2Library:
			case OpCode.Op_CardBattlefield2Library:
			case OpCode.Op_CardHand2Library:
				// Each legacy op writes its destination's AreaCode value into the action data; for
				// example, Op_CardHand2Battle writes 3 (AreaBattlefield), which the code below
				// reads back as the target area. Unlisted ops finish without moving.
				m_pobjActionData["Value"] = 1;
				break;
			case OpCode.Op_CardLibrary2Hand:
			case OpCode.Op_CardGraveyard2Hand:
			case OpCode.Op_CardBattle2Hand:
				m_pobjActionData["Value"] = 2;
				break;
			case OpCode.Op_CardHand2Battle:
			case OpCode.Op_CardGraveyard2Battle:
			case OpCode.Op_CardLibrary2Battle:
			case OpCode.Op_CardOppoGraveyard2Battle:
			case OpCode.Op_CardScratch2Battle:
				m_pobjActionData["Value"] = 3;
				break;
			case OpCode.Op_CardBattle2Graveyard:
				m_pobjActionData["Value"] = 4;
				break;
			case OpCode.Op_CardGraveyard2Exile:
				m_pobjActionData["Value"] = 5;
				break;
			default:
				OnFinish();
				return;
			}
			UnityEngine.Debug.LogWarningFormat("【旧格式】{0} 操作:{1} 推定目标区域:{2}", UUID, OP, (AreaCode)ValueInt);
		}
		TryAddCard();
		FighterBase.CardData card = FindCard(UUID);
		if (card == null)
		{
			UnityEngine.Debug.LogErrorFormat("卡牌{0} 移动失败: 卡牌未找到", UUID);
			OnFinish();
			return;
		}
		AreaCode areaCode = (AreaCode)ValueInt;
		bool changeSide = GetExtraBool("change_side");
		int fromArea = 0;
		if (GetExtra("from") != null)
		{
			fromArea = (int)GetExtra("from");
		}
		// Library, exile and scratch all map to Instock, so those three areas are not
		// distinguished by status.
		FighterBase.CardData.Status tostatus = FighterBase.CardData.Status.Instock;
		switch (areaCode)
		{
		case AreaCode.AreaLibrary:
			tostatus = FighterBase.CardData.Status.Instock;
			break;
		case AreaCode.AreaHand:
			tostatus = FighterBase.CardData.Status.Waiting;
			break;
		case AreaCode.AreaBattlefield:
			tostatus = FighterBase.CardData.Status.Fighting;
			break;
		case AreaCode.AreaGraveyard:
			tostatus = FighterBase.CardData.Status.Cemetery;
			break;
		case AreaCode.AreaExile:
			tostatus = FighterBase.CardData.Status.Instock;
			break;
		case AreaCode.AreaScratch:
			tostatus = FighterBase.CardData.Status.Instock;
			break;
		default:
			UnityEngine.Debug.LogErrorFormat("卡牌{0} 移动失败: 目标区域{1}未知", UUID, Value);
			OnFinish();
			return;
		}
		bool needFocus = false;
		int nFocusIndex = 0;
		bool playEnterVFX = false;
		if (card.m_eStatus == FighterBase.CardData.Status.Fighting)
		{
			needFocus = true;
			nFocusIndex = card.currFighter.GetBattleCardIndex(card);
		}
		FighterBase fighterBase = card.currFighter;
		if (changeSide)
		{
			fighterBase = card.currOpponent;
		}
		// For a battlefield destination, focus goes to the receiving side's NextBattleCardIndex,
		// overriding the card's current slot; 9 equals AreaScratch.
		if (areaCode == AreaCode.AreaBattlefield)
		{
			needFocus = true;
			nFocusIndex = fighterBase.NextBattleCardIndex;
			if (fromArea == 9)
			{
				playEnterVFX = true;
			}
		}
		if (!needFocus)
		{
			fighterBase.MoveCard(card, tostatus, !ResetOff(), OnFinish);
		}
		else
		{
			battleGround.BattleAreaFocusOn(nFocusIndex, delegate
			{
				fighterBase.MoveCard(card, tostatus, !ResetOff(), delegate
				{
					if (!playEnterVFX)
					{
						OnFinish();
					}
					else
					{
						string enterVfx = "fx_skill_1013";
						card.FightCard.CreateEffect(enterVfx, delegate(Effect effect)
						{
							if (effect == null)
							{
								OnFinish();
							}
							else
							{
								effect.SetCallback(OnFinish);
							}
						});
					}
				});
			});
		}
	}

	/// <summary>
	/// Same mapping as the switch in Work, except that an unknown area yields Instock here instead
	/// of aborting the move.
	/// </summary>
	public static FighterBase.CardData.Status AreaCodeToStatus(AreaCode area)
	{
		return area switch
		{
			AreaCode.AreaLibrary => FighterBase.CardData.Status.Instock, 
			AreaCode.AreaHand => FighterBase.CardData.Status.Waiting, 
			AreaCode.AreaBattlefield => FighterBase.CardData.Status.Fighting, 
			AreaCode.AreaGraveyard => FighterBase.CardData.Status.Cemetery, 
			AreaCode.AreaExile => FighterBase.CardData.Status.Instock, 
			AreaCode.AreaScratch => FighterBase.CardData.Status.Instock, 
			_ => FighterBase.CardData.Status.Instock, 
		};
	}
}
