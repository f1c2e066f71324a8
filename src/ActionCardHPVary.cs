/*
 * Applies an HP or shield change to each target card and copies any HP-related extras onto it. For
 * cards in hand or on the battlefield it then plays a focused tween and a floating-number effect
 * whose completion calls OnFinish. m_n32FinishCount counts one pending finish per animated card,
 * and if none animate the action finishes once immediately.
 */
using System;

public class ActionCardHPVary : BattleAction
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
			FighterBase.CardData target = FindCard(targetId);
			if (target == null)
			{
				if (target == null)
				{
					DebugLog.LogError("Error: Card HP vary not found");
				}
				continue;
			}
			int value = 0;
			bool shield = false;
			// A Value such as "shield12" is parsed to 12 and added to currShield; otherwise
			// ValueInt is added to currHP.
			if (Value.StartsWith("shield"))
			{
				value = int.Parse(Value.Replace("shield", ""));
				shield = true;
				target.currShield += value;
			}
			else
			{
				value = ValueInt;
				target.currHP += value;
			}
			bool critical = false;
			if (GetExtra("critical") != null && GetExtra("critical").Equals(true))
			{
				critical = true;
			}
			// These extras overwrite fields after the delta, so an "hp" extra sets currHP outright
			// regardless of the addition above.
			if (GetExtra("hp") != null)
			{
				target.currHP = (int)GetExtra("hp");
			}
			if (GetExtra("hpmax") != null)
			{
				target.hpMax = (int)GetExtra("hpmax");
			}
			if (GetExtra("raw_hpmax") != null)
			{
				target.rawHPMax = (int)GetExtra("raw_hpmax");
			}
			if (GetExtra("hp_power") != null)
			{
				target.hpPower = (int)GetExtra("hp_power");
			}
			if (GetExtra("hp_power_max") != null)
			{
				target.hpPowerMax = (int)GetExtra("hp_power_max");
			}
			// Cards that are neither fighting nor waiting, and zero changes, update data only and
			// add nothing to the count.
			if (target.m_eStatus != FighterBase.CardData.Status.Fighting && target.m_eStatus != FighterBase.CardData.Status.Waiting)
			{
				continue;
			}
			if (value == 0)
			{
				continue;
			}
			int nFocusIndex = target.currFighter.GetBattleCardIndex(target);
			m_n32FinishCount++;
			battleGround.BattleAreaFocusOn(nFocusIndex, delegate
			{
				FightCard fightCard = target.FightCard;
				if (target.m_eStatus == FighterBase.CardData.Status.Waiting)
				{
					fightCard = target.FightCard;
				}
				// The shield display and HP tween run for every animated card, before the number
				// effect.
				fightCard.SetShield(target.currShield);
				fightCard.TweenHP(target.currHP, 0.05f, null);
				// Positive values show a shield or heal number. Non-positive ones show a shield or
				// damage number, and only those two pass the critical flag.
				if (value > 0)
				{
					if (shield)
					{
						fightCard.CreateEffect("fx_floatnumber_shield", delegate(Effect effect)
						{
							effect.SendMessage("SetNumber", value);
							effect.SendMessage("SetColor", UnityEngine.Color.white);
							effect.SetCallback(OnFinish);
						});
					}
					else
					{
						fightCard.CreateEffect("fx_floatnumber_heal", delegate(Effect effect)
						{
							effect.SendMessage("SetNumber", value);
							effect.SetCallback(OnFinish);
						});
					}
				}
				else if (shield)
				{
					fightCard.CreateEffect("fx_floatnumber_shield", delegate(Effect effect)
					{
						effect.SendMessage("SetNumber", value);
						effect.SendMessage("SetColor", UnityEngine.Color.white);
						effect.SendMessage("SetCritical", critical);
						effect.SetCallback(OnFinish);
					});
				}
				else
				{
					fightCard.CreateEffect("fx_floatnumber_damage", delegate(Effect effect)
					{
						effect.SendMessage("SetNumber", value);
						effect.SendMessage("SetCritical", critical);
						effect.SetCallback(OnFinish);
					});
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
