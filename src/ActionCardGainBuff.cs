/// <summary>
/// Adds or removes the buff visual keyed by OPID on target cards that are on the battlefield; with
/// no targets, the acting card (UUID) is the sole target. ValueInt 1 creates the visual and any
/// other value removes it, and each processed card contributes one delayed OnFinish.
/// </summary>
public class ActionCardGainBuff : BattleAction
{
	protected override void Work()
	{
		if (Target == null || Target.Count == 0)
		{
			Target = new System.Collections.Generic.List<string>();
			Target.Add(UUID);
		}
		m_n32FinishCount = 0;
		foreach (string targetId in Target)
		{
			FighterBase.CardData pobjTargetCard = FindCard(targetId);
			// Missing or off-field cards are skipped and not counted.
			if (pobjTargetCard == null || pobjTargetCard.m_eStatus != FighterBase.CardData.Status.Fighting)
			{
				if (pobjTargetCard == null)
				{
					DebugLog.LogError("Error: Add debuff to card not found");
				}
				else
				{
					DebugLog.LogWarning("Error: Add debuff to card not in fighting but in" + pobjTargetCard.m_eStatus);
				}
				continue;
			}
			int nFocusIndex = pobjTargetCard.currFighter.GetBattleCardIndex(pobjTargetCard);
			m_n32FinishCount++;
			battleGround.BattleAreaFocusOn(nFocusIndex, delegate
			{
				if (ValueInt == 1)
				{
					pobjTargetCard.FightCard.CreateBuffVFX(OPID, delegate(Effect effect)
					{
					});
					GameClient.Instance.NextTick(OnFinish, 0.02f);
				}
				else
				{
					pobjTargetCard.FightCard.RemoveBuffVFX(OPID);
					GameClient.Instance.NextTick(OnFinish, 0.01f);
				}
			});
		}
		if (m_n32FinishCount == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
		}
	}
}
