/// <summary>
/// Applies an attack change to each target card: it adds ValueInt to current attack, copies any
/// attack-related extras onto the card, and animates the new value. m_n32FinishCount counts one
/// pending OnFinish per animation started, and the action finishes once immediately when nothing
/// animates.
/// </summary>
public class ActionCardATVary : BattleAction
{
	protected override void Work()
	{
		if (Target == null || Target.Count == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
			return;
		}
		m_n32FinishCount = 0;
		foreach (string targetId in Target)
		{
			FighterBase.CardData card = FindCard(targetId);
			if (card == null)
			{
				DebugLog.LogError("Error: Card AT vary card not found");
				continue;
			}
			// ValueInt is a delta on currATK, while the extras below overwrite their own fields
			// outright.
			card.currATK += ValueInt;
			if (GetExtra("atk") != null)
			{
				card.atk = (int)GetExtra("atk");
			}
			if (GetExtra("raw_atk") != null)
			{
				card.rawATK = (int)GetExtra("raw_atk");
			}
			if (GetExtra("atk_power") != null)
			{
				card.atkPower = (int)GetExtra("atk_power");
			}
			if (GetExtra("atk_power_max") != null)
			{
				card.atkPowerMax = (int)GetExtra("atk_power_max");
			}
			// Off-field cards without a FightCard are updated silently and add nothing to the
			// count.
			if (card.m_eStatus != FighterBase.CardData.Status.Fighting)
			{
				if (card.FightCard != null)
				{
					m_n32FinishCount++;
					card.FightCard.TweenATK(card.currATK, 0.05f, OnFinish);
				}
			}
			else
			{
				int nFocusIndex = card.currFighter.GetBattleCardIndex(card);
				m_n32FinishCount++;
				battleGround.BattleAreaFocusOn(nFocusIndex, delegate
				{
					card.FightCard.TweenATK(card.currATK, 0.05f, OnFinish);
					card.FightCard.CreateEffect("fx_floatnumber_ATup", delegate(Effect effect)
					{
						effect.SendMessage("SetNumber", ValueInt);
					});
				});
			}
		}
		if (m_n32FinishCount == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
		}
	}
}
