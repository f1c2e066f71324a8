/*
 * Changes the stack count of buff ValueInt on the card named by UUID by the "change" extra, inside
 * a battle-area focus callback, then has both fighters recompute season buff stats from the
 * returned buff's effect. Every early exit and failure path still calls OnFinish once.
 */
using static FighterBase;

public class ActionBuffStackChange : BattleAction
{
	protected override void Work()
	{
		FighterBase.CardData card = FindCard(UUID);
		if (card == null)
		{
			DebugLog.LogError("Error: Card " + UUID + " not found");
			OnFinish();
			return;
		}
		int buffId = ValueInt;
		if (buffId <= 0)
		{
			DebugLog.LogError("Error: Buff ID " + ValueInt + " not valid");
			OnFinish();
			return;
		}
		// The delta is signed; zero is rejected before any focus change happens.
		int change = GetExtraInt("change");
		if (change == 0)
		{
			DebugLog.LogError("Error: Buff ID " + buffId + " stack change 0");
			OnFinish();
			return;
		}
		int nFocusIndex = battleGround.BattleAreaFocusIndex;
		if (card.m_eStatus == FighterBase.CardData.Status.Fighting)
		{
			nFocusIndex = card.currFighter.GetBattleCardIndex(card);
		}
		battleGround.BattleAreaFocusOn(nFocusIndex, delegate
		{
			FighterBase.BuffData buffData = card.ChangeBuffStack(buffId, change);
			if (buffData == null)
			{
				UnityEngine.Debug.LogErrorFormat("BuffID 不存在: {0} 操作:{1} 目标:{2} 数值:{3} Extra:{4}", UUID, OP, targetToString(), Value, Extra?.ToJson());
				OnFinish();
			}
			else
			{
				battleGround.Attacker.CalcSeasonBuffStat(buffData.effect);
				battleGround.Defender.CalcSeasonBuffStat(buffData.effect);
				OnFinish();
			}
		});
	}
}
