/*
 * Plays the reveal animations for a drawn, composed or enchanted card and for an enchanted rune by
 * chaining Effect callbacks, then tells the caller through onFinished when the sequence ends.
 * Every public entry point first calls Init, which looks up the parent CardRuneBornWindow and
 * stops all effects; it then replaces the shown object and starts the first effect, whose trigger
 * or callback starts the next step. The gatcha, prayer and compose paths all end in GathaResult,
 * which plays an emphasis effect chosen by star count. While playing is true, Update reshapes the
 * backface panel clip to follow the deplate effect, and Skip can jump straight to GathaResult.
 */
using System;
using UnityEngine;

public class CardBornEffect : MonoBehaviour
{
	public Effect effect_born;

	public Effect effect_deplate;

	public Effect effect_emphasizeStrong;

	public Effect effect_emphasizeMedium;

	public Effect effect_emphasizeWeak;

	public Effect effect_absorb;

	public Effect effect_echant;

	public Transform locator_card;

	public UIPanel panel_backface;

	public Transform locator_emphasize_cardStrong;

	public Transform locator_emphasize_cardMedium;

	public Transform locator_emphasize_cardWeak;

	private CardObject cardObject;

	private RuneObject runeObject;

	private CardData card;

	private Action onFinished;

	public bool playing { get; protected set; }

	public bool gatchaFinished { get; protected set; }

	private GameObject UrEffect;

	private GameObject Ur2Effect;

	private CardRuneBornWindow parent;

	/// <summary>
	/// effect_down and effect_up bound the deplate effect's local y; panel_down and panel_up are
	/// the clip heights at those two ends, used by CalculateBackfacePanelClip.
	/// </summary>
	private float effect_down = -0.74f;

	private float effect_up = 2.94f;

	private float panel_down = 1270f;

	private float panel_up = 115f;

	/// <summary>
	/// Requires this object's direct parent to carry a CardRuneBornWindow, whose Ur effects and
	/// confirm object the prayer path uses. Each effect is stopped and marked doNotDestory so later
	/// runs can replay it.
	/// </summary>
	private void Init()
	{
		parent = gameObject.transform.parent.GetComponent<CardRuneBornWindow>();
		UrEffect = parent.m_pobjUrEffect;
		Ur2Effect = parent.m_pobjUr2Effect;
		effect_born.name = "fx_cardborn_chuka";
		effect_born.Stop();
		effect_born.doNotDestory = true;
		effect_deplate.name = "fx_cardborn_tuidu";
		effect_deplate.Stop();
		effect_deplate.doNotDestory = true;
		effect_emphasizeWeak.name = "fx_cardborn_qiangdiao";
		effect_emphasizeWeak.Stop();
		effect_emphasizeWeak.doNotDestory = true;
		effect_emphasizeMedium.name = "fx_cardborn_qiangdiao";
		effect_emphasizeMedium.Stop();
		effect_emphasizeMedium.doNotDestory = true;
		effect_emphasizeStrong.name = "fx_cardborn_qiangdiao";
		effect_emphasizeStrong.Stop();
		effect_emphasizeStrong.doNotDestory = true;
		effect_absorb.name = "fx_cardborn_guangqiu";
		effect_absorb.Stop();
		effect_absorb.doNotDestory = true;
		effect_echant.name = "fx_cardborn_qianghua";
		effect_echant.Stop();
		effect_echant.doNotDestory = true;
		panel_backface.gameObject.SetActive(false);
	}

	public void InitGatcha(CardData card, Action onFinished)
	{
		Init();
		CardObject.Destroy(cardObject);
		this.card = card;
		this.onFinished = onFinished;
		playing = true;
		gatchaFinished = false;
		effect_born.Play();
		effect_born.SetTrigger(delegate
		{
			panel_backface.gameObject.SetActive(true);
		});
		effect_born.SetCallback(delegate
		{
			CreateGatchaCard();
			effect_deplate.Play();
			effect_deplate.SetCallback(delegate
			{
				GathaResult();
			});
		});
	}

	/// <summary>
	/// Counts prayer reveals on this component; Init does not reset it, so only the first
	/// PrayInitGatcha on an instance uses UrEffect and every later one uses Ur2Effect, each
	/// receiving the running number.
	/// </summary>
	private int PrayNum = 1;

	public void PrayInitGatcha(CardData card, Action onFinished)
	{
		Init();
		CardObject.Destroy(cardObject);
		this.card = card;
		this.onFinished = onFinished;
		playing = true;
		gatchaFinished = false;
		effect_born.Play();
		effect_born.SetTrigger(delegate
		{
			panel_backface.gameObject.SetActive(true);
			effect_echant.Play();
			// Both delayed steps are queued from the born trigger, the Ur display with 2f and the
			// confirm object with 6f, independent of when the born callback fires.
			GameClient.Instance.NextTick(delegate
			{
				if (PrayNum == 1)
				{
					UrEffect.SetActive(true);
					UrEffect.GetComponent<URDrawShow>().m_labName.text = card.CardName;
					UrEffect.GetComponent<URDrawShow>().Init(PrayNum);
				}
				else
				{
					Ur2Effect.SetActive(true);
					Ur2Effect.GetComponent<URDrawShow>().m_labName.text = card.CardName;
					Ur2Effect.GetComponent<URDrawShow>().Init(PrayNum);
				}
				PrayNum++;
			}, 2f);
			GameClient.Instance.NextTick(delegate
			{
				parent.m_pobjConfirm.SetActive(true);
			}, 6f);
		});
		effect_born.SetCallback(delegate
		{
			CreateGatchaCard();
			// Unlike InitGatcha, deplate starts after a NextTick delay here, but its completion
			// callback is registered immediately, so it is already in place when the effect plays.
			GameClient.Instance.NextTick(delegate
			{
				effect_deplate.Play();
			}, 2f);
			effect_deplate.SetCallback(delegate
			{
				GathaResult();
			});
		});
	}

	/// <summary>
	/// Any previous card object is removed first, so repeated calls leave one card. Contract cards
	/// are initialised with their storeLevel, and other cards with the plain overload.
	/// </summary>
	private void CreateGatchaCard()
	{
		CardObject.Destroy(cardObject);
		cardObject = CardObject.Create(CardObject.Type.Big, locator_card);
		NGUITools.SetLayer(cardObject.gameObject, LayerMask.NameToLayer("Default"));
		if (card.isContract)
		{
			cardObject.Init(card, false, card.storeLevel, false, 0);
		}
		else
		{
			cardObject.Init(card, 0);
		}
	}

	private void GathaResult()
	{
		gatchaFinished = true;
		effect_born.Stop();
		effect_deplate.Stop();
		panel_backface.gameObject.SetActive(false);
		// Star count picks the emphasis: below 4 weak, exactly 4 medium, 5 or more strong; for
		// example, Star 5 passes both checks and ends on strong.
		Effect effect_Emphasize = effect_emphasizeWeak;
		Transform locator_Emphasize = locator_emphasize_cardWeak;
		if (card.Star >= 4)
		{
			effect_Emphasize = effect_emphasizeMedium;
			locator_Emphasize = locator_emphasize_cardMedium;
		}
		if (card.Star >= 5)
		{
			effect_Emphasize = effect_emphasizeStrong;
			locator_Emphasize = locator_emphasize_cardStrong;
		}
		effect_Emphasize.Play();
		// Skip can call this before the born callback has created the card, so the card is made
		// here if it is missing.
		if (cardObject == null)
		{
			CreateGatchaCard();
		}
		// The card rides under the emphasis locator until the effect's trigger moves it back under
		// locator_card.
		cardObject.transform.parent = locator_Emphasize;
		cardObject.GetComponent<UIPanel>().enabled = false;
		cardObject.GetComponent<UIPanel>().enabled = true;
		effect_Emphasize.SetTrigger(delegate
		{
			cardObject.transform.parent = locator_card;
		});
		effect_Emphasize.SetCallback(delegate
		{
			GameClient.Instance.NextTick(delegate
			{
				playing = false;
				// onFinished is taken and cleared before it is invoked, so another completion of
				// GathaResult in the same run does not call it a second time.
				Action action = onFinished;
				onFinished = null;
				if (action != null)
				{
					action();
				}
			});
		});
	}

	public void InitCompose(CardData card, Action onFinished)
	{
		Init();
		playing = true;
		CardObject.Destroy(cardObject);
		this.card = card;
		this.onFinished = onFinished;
		gatchaFinished = false;
		// Compose shows the backface and the card from the start, then runs absorb, deplate and
		// the shared result step.
		panel_backface.gameObject.SetActive(true);
		CreateGatchaCard();
		effect_absorb.Play();
		effect_absorb.SetCallback(delegate
		{
			effect_deplate.Play();
			effect_deplate.SetCallback(delegate
			{
				GathaResult();
			});
		});
	}

	/// <summary>
	/// Maps deplate's local y linearly onto the clip height: progress = (y + 0.74) / 3.68 and w =
	/// 1270 - 1155 * progress. Example: y = 1.1 gives progress 0.5 and w = 692.5, and y at either
	/// bound gives 1270 or 115. Progress is not clamped, so a y outside the bounds extrapolates.
	/// While deplate is inactive the height stays at 1270.
	/// </summary>
	private void CalculateBackfacePanelClip()
	{
		if (effect_deplate.gameObject.activeInHierarchy)
		{
			float progress = (effect_deplate.transform.localPosition.y - effect_down) / (effect_up - effect_down);
			float w = panel_down + (panel_up - panel_down) * progress;
			Vector4 clipRange = panel_backface.clipRange;
			clipRange.w = w;
			panel_backface.clipRange = clipRange;
		}
		else
		{
			Vector4 clipRange2 = panel_backface.clipRange;
			clipRange2.w = panel_down;
			panel_backface.clipRange = clipRange2;
		}
	}

	private void Update()
	{
		if (playing)
		{
			CalculateBackfacePanelClip();
		}
	}

	/// <summary>
	/// Enchant runs absorb then the enchant effect. At the enchant trigger the same card object is
	/// initialised again from userCard, and onFinished runs on the next tick after the enchant
	/// effect ends. gatchaFinished is not changed here.
	/// </summary>
	public void InitEnchant(UserCardInfo userCard, Action onFinished)
	{
		Init();
		playing = true;
		CardObject.Destroy(cardObject);
		cardObject = CardObject.Create(CardObject.Type.Big, locator_card);
		cardObject.Init(userCard, 0);
		NGUITools.SetLayer(cardObject.gameObject, LayerMask.NameToLayer("Default"));
		effect_absorb.Play();
		effect_absorb.SetCallback(delegate
		{
			effect_echant.Play();
			effect_echant.SetTrigger(delegate
			{
				cardObject.Init(userCard, 0);
			});
			effect_echant.SetCallback(delegate
			{
				GameClient.Instance.NextTick(delegate
				{
					playing = false;
					if (onFinished != null)
					{
						onFinished();
					}
				});
			});
		});
	}

	/// <summary>
	/// The rune overload follows the same sequence with a RuneObject placed under locator_card.
	/// </summary>
	public void InitEnchant(UserRuneInfo userRune, Action onFinished)
	{
		Init();
		playing = true;
		RuneObject.Destroy(runeObject);
		runeObject = RuneObject.Create(RuneObject.Type.Big, locator_card);
		runeObject.Init(userRune);
		NGUITools.SetLayer(runeObject.gameObject, LayerMask.NameToLayer("Default"));
		effect_absorb.Play();
		effect_absorb.SetCallback(delegate
		{
			effect_echant.Play();
			effect_echant.SetTrigger(delegate
			{
				runeObject.Init(userRune);
			});
			effect_echant.SetCallback(delegate
			{
				GameClient.Instance.NextTick(delegate
				{
					playing = false;
					if (onFinished != null)
					{
						onFinished();
					}
				});
			});
		});
	}

	/// <summary>
	/// Does nothing once GathaResult has run for the current gatcha, prayer or compose sequence.
	/// </summary>
	public void Skip()
	{
		if (!gatchaFinished)
		{
			GathaResult();
		}
	}
}
