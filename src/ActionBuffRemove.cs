/*
 * Removes the buff whose ID is ValueInt from the card named by UUID, then has both attacker and
 * defender recompute season buff stats from the removed buff's effect. A missing card, a
 * non-positive ID or an unknown buff logs an error and still calls OnFinish.
 */
using static FighterBase;

public class ActionBuffRemove : BattleAction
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
		int nFocusIndex = battleGround.BattleAreaFocusIndex;
		// A battlefield card gets focus on its own slot; any other status keeps the current focus
		// index.
		if (card.m_eStatus == FighterBase.CardData.Status.Fighting)
		{
			nFocusIndex = card.currFighter.GetBattleCardIndex(card);
		}
		battleGround.BattleAreaFocusOn(nFocusIndex, delegate
		{
			FighterBase.BuffData buffData = card.RemoveBuff(buffId);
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
