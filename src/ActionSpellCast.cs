/*
 * Plays spell-cast presentation. Without the "finish" extra, the caster is resolved from UUID as a
 * rune, a hero ("atk"/"def") or a card; a spell-name banner is shown and, when "vfx" is nonzero, a
 * skill effect is awaited before OnFinish. With the extra set, the card's attack pose ends
 * instead. Callback-based effects are wrapped in TaskCompletionSource so these steps run in order.
 */
using System.Threading.Tasks;
using static FighterBase;
using LitJson;

public class ActionSpellCast : BattleAction
{
	protected override async void Work()
	{
		if (!GetExtraBool("finish"))
		{
			await beginCast();
		}
		else
		{
			await finishCast();
		}
		// Cast counters are applied once the begin or finish step returns; for a card cast, that
		// is as soon as the focus request is issued, since beginCast does not wait for the focus
		// delegate.
		JsonData castCounters = GetExtra("cast_counters");
		if (castCounters != null)
		{
			battleGround.SetCastCounter(castCounters);
		}
	}

	private async Task beginCast()
	{
		// Any UUID containing "rune" is treated as a rune, and its activation, not this method,
		// calls OnFinish.
		if (UUID.Contains("rune"))
		{
			FighterBase.RuneData runeData = FindRune(UUID);
			if (runeData == null)
			{
				DebugLog.LogError("Error: Rune " + UUID + " not found");
				OnFinish();
				return;
			}
			await playCastNamingEffectOnFighter(runeData.Owner);
			runeData.FightRune.Active(OnFinish);
			return;
		}
		if (UUID == "atk" || UUID == "def")
		{
			FighterBase tar = ((UUID == "atk") ? battleGround.Attacker : battleGround.Defender);
			await playCastNamingEffectOnFighter(tar);
			await playCastEffectOnFighter(tar);
			OnFinish();
			return;
		}
		FighterBase.CardData card = FindCard(UUID);
		if (card == null)
		{
			DebugLog.LogError("Error: Card " + UUID + " not found");
			OnFinish();
			return;
		}
		FightCard fightcard = null;
		int nFocusIndex = battleGround.BattleAreaFocusIndex;
		// Only a battlefield card changes the focus and gets the attack pose; for other cards
		// fightcard stays null.
		if (card.m_eStatus == FighterBase.CardData.Status.Fighting)
		{
			nFocusIndex = card.currFighter.GetBattleCardIndex(card);
			fightcard = card.FightCard;
		}
		battleGround.BattleAreaFocusOn(nFocusIndex, async delegate
		{
			fightcard?.BeginAttack();
			await playCastNamingEffectOnCard(card);
			await playCastEffectOnCard(card);
			OnFinish();
		});
	}

	private async Task finishCast()
	{
		FindCard(UUID)?.FightCard?.EndAttack();
		OnFinish();
	}

	private async Task playCastNamingEffectOnFighter(FighterBase fighter)
	{
		int spellEffect = GetExtraInt("spell_effect");
		// A negative "spell_effect" suppresses the banner. The name falls back to a placeholder
		// showing the spell_effect number when the skill is unknown or spell_id is "0", and each
		// banner holds the sequence for 0.15 before the next step.
		if (spellEffect >= 0)
		{
			string spellId = GetExtraString("spell_id");
			SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(spellId);
			string skill_name = ((skillData == null || !(spellId != "0")) ? $"未知技能({spellEffect})" : skillData.Name);
			BattleGroundCastEffect battleGroundCastEffect = fighter.transform.Find("CastEffectsHero").GetComponentInChildren<BattleGroundCastEffectManager>().createEffect();
			battleGroundCastEffect.SetSpellName(skill_name);
			battleGroundCastEffect.SetSide(fighter.isMyRound);
			battleGroundCastEffect.Play();
			await ZFramework.Utilities.Loom.WaitForTime(0.15f);
		}
	}

	private async Task playCastEffectOnFighter(FighterBase fighter)
	{
		int vfx;
		if ((vfx = GetExtraInt("vfx")) != 0)
		{
			string vfxName = $"fx_skill_{vfx}";
			// Completes with false at once when no effect is created, otherwise with true when the
			// effect's callback fires, so the await never hangs on a missing effect.
			TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
			fighter.CreateHeroEffect(vfxName, delegate(Effect effect)
			{
				if (effect == null)
				{
					tc.SetResult(result: false);
				}
				else
				{
					effect.SetCallback(delegate
					{
						tc.SetResult(result: true);
					});
				}
			});
			await tc.Task;
		}
	}

	private async Task playCastNamingEffectOnCard(FighterBase.CardData card)
	{
		int spellEffect = GetExtraInt("spell_effect");
		if (spellEffect >= 0)
		{
			string spell_id = GetExtraString("spell_id");
			SkillData skillData = null;
			int spellSlot = GetExtraInt("spell_slot");
			// A nonzero "spell_slot" selects the skill held in that slot, used only if the
			// database knows it; otherwise spell_id from the extras is looked up, and spell_effect
			// 10000 replaces it with a fixed id.
			if (spellSlot != 0)
			{
				string spellInSlot = card.GetSpellInSlot(spellSlot);
				skillData = Singleton<SkillDataBase>.Instance.GetSkillData(spellInSlot);
				if (skillData != null)
				{
					spell_id = spellInSlot;
				}
			}
			else if (spellEffect == 10000)
			{
				spell_id = "99906";
			}
			if (skillData == null)
			{
				skillData = Singleton<SkillDataBase>.Instance.GetSkillData(spell_id);
			}
			string spellName = ((skillData == null || !(spell_id != "0")) ? $"未知技能({spellEffect})" : skillData.Name);
			BattleGroundCastEffect battleGroundCastEffect;
			// The banner anchors to the card itself in hand or on the battlefield, to the
			// fighter's "Cemetery" child for a dead card, and to its "Head" child otherwise.
			if (card.m_eStatus == FighterBase.CardData.Status.Waiting || card.m_eStatus == FighterBase.CardData.Status.Fighting)
			{
				battleGroundCastEffect = card.FightCard.GetComponentInChildren<BattleGroundCastEffectManager>().createEffect();
			}
			else if (card.m_eStatus == FighterBase.CardData.Status.Cemetery)
			{
				battleGroundCastEffect = card.currFighter.transform.Find("Cemetery").GetComponentInChildren<BattleGroundCastEffectManager>().createEffect();
			}
			else
			{
				battleGroundCastEffect = card.currFighter.transform.Find("Head").GetComponentInChildren<BattleGroundCastEffectManager>().createEffect();
			}
			battleGroundCastEffect.SetSpellName(spellName);
			battleGroundCastEffect.SetSide(card.currFighter.isMyRound);
			battleGroundCastEffect.Play();
			await ZFramework.Utilities.Loom.WaitForTime(0.15f);
		}
	}

	private async Task playCastEffectOnCard(FighterBase.CardData card)
	{
		int vfx;
		// A vfx of 1013, for example, loads "fx_skill_1013"; a card without a FightCard skips the
		// effect.
		if ((vfx = GetExtraInt("vfx")) != 0 && !(card.FightCard == null))
		{
			string vfxName = $"fx_skill_{vfx}";
			TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
			card.FightCard.CreateEffect(vfxName, delegate(Effect effect)
			{
				if (effect == null)
				{
					tc.SetResult(result: false);
				}
				else
				{
					effect.SetCallback(delegate
					{
						tc.SetResult(result: true);
					});
				}
			});
			await tc.Task;
		}
	}
}
