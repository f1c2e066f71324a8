/*
 * Plays hit effects on each target of an attack or spell hit: heroes, battlefield cards (with
 * focus and an under-attack reaction), dead cards via the tomb effect, and cards in hand. Each
 * target that starts an effect adds one pending OnFinish, called when the effect ends or at once
 * if it fails to load.
 */
using static FighterBase;

public class ActionSpellHit : BattleAction
{
	protected override async void Work()
	{
		m_n32FinishCount = 1;
		if (GetExtraBool("deprecated_spell_log"))
		{
			OnFinish();
			return;
		}
		// Nothing plays without targets or with an OPID of 0.
		if (Target == null || Target.Count == 0 || OPID == 0)
		{
			OnFinish();
			return;
		}
		string vfx = "";
		// Attacks, and spell_effect 10000, use the attacker's race: "3" or "4" gives the claw
		// effect, and anything else the weapon effect. Spell hits name the effect from the "vfx"
		// extra, and any other op from OPID; for example, OPID 1013 gives "fx_skill_1013".
		if (GetExtraInt("spell_effect") == 10000 || OP == OpCode.OP_Attack)
		{
			FighterBase.CardData cardData = FindCard(UUID);
			if (cardData == null)
			{
				DebugLog.LogError("Error: Card " + UUID + " not found");
				OnFinish();
				return;
			}
			if (cardData.Race == "3" || cardData.Race == "4")
			{
				vfx = "fx_attack_claw";
			}
			else
			{
				vfx = "fx_attack_weapon";
			}
		}
		else if (OP == OpCode.OP_SpellHit)
		{
			vfx = "fx_skill_" + GetExtra("vfx")?.ToString();
		}
		else
		{
			vfx = "fx_skill_" + OPID;
		}
		m_n32FinishCount = 0;
		foreach (string targetId in Target)
		{
			FighterBase.CardData pobjTargetCard;
			if (targetId == "atk" || targetId == "def")
			{
				FighterBase tar = ((targetId == "atk") ? battleGround.Attacker : battleGround.Defender);
				m_n32FinishCount++;
				tar.CreateHeroEffect(vfx, delegate(Effect effect)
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
				continue;
			}
			pobjTargetCard = FindCard(targetId);
			if (pobjTargetCard == null)
			{
				DebugLog.LogError("Error: Card " + targetId.ToString() + " be attacked not found");
			}
			else if (pobjTargetCard.m_eStatus == FighterBase.CardData.Status.Fighting)
			{
				int nFocusIndex = pobjTargetCard.currFighter.GetBattleCardIndex(pobjTargetCard);
				m_n32FinishCount++;
				battleGround.BattleAreaFocusOn(nFocusIndex, delegate
				{
					pobjTargetCard.FightCard.CreateEffect(vfx, delegate(Effect effect)
					{
						if (effect == null)
						{
							OnFinish();
						}
						else
						{
							effect.SetCallback(OnFinish);
							// The trigger, not the callback, drives the card's UnderAttack
							// reaction, while the callback finishes the action.
							effect.SetTrigger(delegate
							{
								pobjTargetCard.FightCard.UnderAttack();
							});
						}
					});
				});
			}
			else if (pobjTargetCard.m_eStatus == FighterBase.CardData.Status.Cemetery)
			{
				m_n32FinishCount++;
				pobjTargetCard.currFighter.CreateTombEffect(vfx, delegate(Effect effect)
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
			else if (pobjTargetCard.m_eStatus == FighterBase.CardData.Status.Waiting)
			{
				m_n32FinishCount++;
				pobjTargetCard.FightCard.CreateEffect(vfx, delegate(Effect effect)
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
		}
		// Missing cards and targets in other statuses, such as Instock, add nothing; with none
		// counted, the action finishes once.
		if (m_n32FinishCount == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
		}
	}
}
