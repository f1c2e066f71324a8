/*
 * Presents one battle card on the board. It builds a CardObject view that matches the card's
 * status, slides the card with a TweenPosition, gates clicks through its collider, and attaches
 * effects and buff visuals. Init must run first, because it sets Card, Mover and the buff-effect
 * dictionary; SetStatus then builds the view that most later members use. A move turns operation
 * off until OnSpringArrived runs on the next tick, resets z, turns operation back on and fires the
 * queued callbacks once. A click either asks the owner to simulate entering or leaving the battle
 * area, or opens a detail popup.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
public class FightCard : MonoBehaviour {
	public FighterBase.CardData.Status status { get; protected set; }
	public FighterBase.CardData Card { get; protected set; }
	public FighterBase Owner => Card.Owner;
	public BattleGroundBase battleGround { get; protected set; }
	/// <summary>
	/// Gives the card's position in the owner's waiting list or battle list, chosen by status; any
	/// other status, such as Cemetery, gives -1.
	/// </summary>
	public int Index {
		get {
			if (status == FighterBase.CardData.Status.Waiting) {
				return Owner.GetWaitingCardIndex(Card);
			}

			if (status == FighterBase.CardData.Status.Fighting) {
				return Owner.GetBattleCardIndex(Card);
			}

			return -1;
		}
	}
	public TweenPosition Mover { get; protected set; }
	/// <summary>
	/// Falls back to this object's own transform when there is no TweenPosition, so the collider
	/// checks still have a target.
	/// </summary>
	public Transform Trans => Mover ? Mover.transform : this.transform;
	public Transform locatorCardObject;
	public Animation AnimRoot { get; protected set; }
	private bool backface;
	/// <summary>
	/// The setter copies the value onto the current view if there is one. SetStatus sets it after
	/// creating a new view, so the new view gets it too.
	/// </summary>
	public virtual bool Backface {
		get { return this.backface; }
		protected set {
			this.backface = value;
			if(this.cardObject != null) {
				this.cardObject.backface = value;
			}
		}
	}
	public virtual bool isSimulate { get; set; }
	public CardObject cardObject { get; protected set; }

	/// <summary>
	/// Operability is read from the collider on Trans, so a card without a collider is never
	/// operable. The setter does nothing in that case, and it forces false while the card is face
	/// down, so a hidden card can't be clicked.
	/// </summary>
	public virtual bool CanOperate {
		get {
			if(this.Trans == null) {
				return false;
			}

			if(this.Trans.GetComponent<Collider>() == null) {
				return false;
			}

			return this.Trans.GetComponent<Collider>().enabled;
		}
		protected set {
			if(this.Trans == null) {
				return;
			}

			if(this.Trans.GetComponent<Collider>() == null) {
				return;
			}

			if(this.Backface) {
				value = false;
			}

			this.Trans.GetComponent<Collider>().enabled = value;
		}
	}

	/// <summary>
	/// Mover is assigned before CanOperate is set, because Trans depends on it. A card with a mover
	/// starts locked until its first move arrives. The buff-effect dictionary is created here, so
	/// CreateBuffVFX and RemoveBuffVFX need Init to have run.
	/// </summary>
	public virtual void Init(FighterBase.CardData pobjCard) {
		this.Card = pobjCard;
		this.battleGround = base.GetComponentInParent<BattleGroundBase>();
		this.transform.localEulerAngles = Vector3.zero;
		this.Mover = GetComponent<TweenPosition>();
		if (this.Mover != null) {
			this.Mover.onFinished = this.OnSpringArrived;
			this.CanOperate = false;
		} else {
			this.CanOperate = true;
		}

		this.AnimRoot = base.GetComponentInChildren<Animation>();
		this.m_dictBuffVFXs = new Dictionary<int, Effect>();
	}

	/// <summary>
	/// Destroys the old view and builds a new one: a Small view with stars hidden while Fighting,
	/// and a Head view otherwise. Backface, cached buff effects and the greyed Cemetery look are
	/// decided from Card.m_eStatus, not from the st argument.
	/// </summary>
	public virtual void SetStatus(FighterBase.CardData.Status st) {
		CardObject.Destroy(this.cardObject);
		this.status = st;
		if (status == FighterBase.CardData.Status.Fighting) {
			this.cardObject = CardObject.Create(CardObject.Type.Small,locatorCardObject);
			this.cardObject.showStars = false;
		} else {
			this.cardObject = CardObject.Create(CardObject.Type.Head, locatorCardObject);
		}
		this.cardObject.Init(Card.ProtoData,Card.IsEvolution,Card.Level,false,Card.SkinId);
		this.cardObject.maxHp = Card.HP;
		this.cardObject.hp = Card.currHP;
		this.cardObject.shield = Card.currShield;
		this.cardObject.maxAtk = Card.ATK;
		this.cardObject.atk = Card.currATK;
		this.cardObject.wait = Card.currWait;
		this.cardObject.name = Card.Name;
		this.cardObject.showWait = true;
		this.cardObject.monochrome = false;

		// Backface follows the current status on every change, so a card shown face down while
		// waiting turns face up once it leaves the waiting area.
		Backface = Card.m_eStatus == FighterBase.CardData.Status.Waiting && !Owner.DeckVisible;

		// Each cached entry is turned into text and parsed as an int, so a non-numeric entry
		// throws. If an effect with the same id already exists, the new one replaces it.
		if (Card.m_eStatus == FighterBase.CardData.Status.Fighting &&
		    Card.buffVFXsCache != null) {
			for (int i = 0; i < Card.buffVFXsCache.Count; i++) {
				int fxId = int.Parse(Card.buffVFXsCache[i].ToString());
				CreateBuffVFX(fxId, eff => {});
			}
		}

		if (cardObject.obj_buffs != null) {
			foreach (var kvp in Card.dictBuffs) {
				var buffData = kvp.Value;
				cardObject.obj_buffs.SetBuff(buffData);
			}
		}

		// Only the Head view has a graveyard look: in Cemetery it turns grey and hides the wait
		// counter.
		if(cardObject.type == CardObject.Type.Head) {
			bool monochrome = Card.m_eStatus == FighterBase.CardData.Status.Cemetery;
			this.cardObject.monochrome = monochrome;
			this.cardObject.showWait = !monochrome;
		}
	}
	/// <summary>
	/// Callbacks add up until the next arrival, then all of them fire once and are cleared.
	/// </summary>
	public void SetCallback(Action cb) {
		m_pfunCallback += cb;
	}
	public virtual void SpringMoveTo(Vector3 to) {
		SpringMoveTo(to, null, 1f, true);
	}
	public virtual void SpringMoveTo(Vector3 to, AnimationCurve curve) {
		SpringMoveTo(to, curve, 1f, true);
	}
	public virtual void SpringMoveTo(Vector3 to, AnimationCurve curve, float duration) {
		SpringMoveTo(to, curve, duration, true);
	}
	/// <summary>
	/// Both ends of the tween are pulled back 50 on z, so the card moves in front of the others;
	/// OnSpringArrived puts z back to 0. For example, (100,0,0) to (200,0,0) tweens from
	/// (100,0,-50) to (200,0,-50). A Mover is required.
	/// </summary>
	public virtual void SpringMoveTo(Vector3 to, AnimationCurve curve, float duration, bool playAnim) {
		this.CanOperate = false;
		this.Mover.enabled = true;
		this.Mover.from = this.Mover.transform.localPosition;
		this.Mover.to = to;
		this.Mover.from.z -= 50f;
		this.Mover.to.z -= 50f;
		this.Mover.Reset();

		ResourceSystem.LoadAsync("Sound/sfx_cardslide", delegate (UnityEngine.Object asset) {
			AudioSystem.PlaySoundEffect(asset as AudioClip, base.gameObject);
		});
	}
	/// <summary>
	/// A relative move with no z offset, although arrival still sets z to 0.
	/// </summary>
	public void SpringMove(Vector3 delta) {
		this.CanOperate = false;
		this.Mover.enabled = true;
		this.Mover.from = this.Mover.transform.localPosition;
		this.Mover.to = this.Mover.from + delta;
		this.Mover.Reset();

		ResourceSystem.LoadAsync("Sound/sfx_cardslide", delegate (UnityEngine.Object asset) {
			AudioSystem.PlaySoundEffect(asset as AudioClip, base.gameObject);
		});
	}
	/// <summary>
	/// Runs one tick later. The `!this` check uses Unity's destroyed-object test to skip cards
	/// removed in the meantime. The callback is copied and cleared before it is invoked, so
	/// anything registered during the invoke waits for the next arrival.
	/// </summary>
	void OnSpringArrived(UITweener tween) {
		GameClient.Instance.NextTick(delegate () {
			if(!this) {
				return;
			}

			if(this.Mover) {
				Vector3 lp = this.Mover.transform.localPosition;
				lp.z = 0f;
				this.Mover.transform.localPosition = lp;
			}
			this.CanOperate = true;

			Action cb = this.m_pfunCallback;
			this.m_pfunCallback = null;
			cb?.Invoke();
		});
	}
	void Update() {
		this.UpdateWait();
		this.UpdateRace();
	}
	/// <summary>
	/// Runs each frame, only for waiting face-up cards that have a view. It keeps the wait counter
	/// in sync and shows the active highlight only for the controlling side during manual control.
	/// The guide event is raised on every frame while that condition holds.
	/// </summary>
	protected virtual void UpdateWait() {
		if(this.status != FighterBase.CardData.Status.Waiting) {
			return;
		}
		if(this.cardObject == null) {
			return;
		}

		if(this.Backface) {
			return;
		}

		this.cardObject.wait = this.Card.currWait;

		if (this.Card.IsActive)					//突袭的高亮效果
		{
			if(this.battleGround.InManualControlling && this.Card.Owner.m_bIsControlSide)//这张牌的所有者是否是玩家我方,否则不绘制高亮
			{
				Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.AttackerCardWaitReady, this.battleGround.Wrapper);

				// The effect loads asynchronously; only one load is started until the callback stores it.
				if (this.m_pobjActiveEffect == null && !this.m_bActiveEffectLoading) {
					this.m_bActiveEffectLoading = true;
					this.CreateEffect("fx_card_active", delegate (Effect effect) {
						this.m_bActiveEffectLoading = false;
						this.m_pobjActiveEffect = effect;
					});
				}
			}
		}
		//突袭停止
		if (this.m_pobjActiveEffect != null) {
			if(!this.Card.IsActive) {
				GameObject.Destroy(this.m_pobjActiveEffect.gameObject);
				this.m_pobjActiveEffect = null;
			} else if(!battleGround.IsMyRound){
				m_pobjActiveEffect.gameObject.SetActive(false);
			} else {
				m_pobjActiveEffect.gameObject.SetActive(true);
			}
		}
	}
	protected void UpdateRace() {
		if(this.cardObject != null) {
			this.cardObject.SetRace(Card.Race);
		}
	}

	/// <summary>
	/// Works only when the card can be operated, is not a simulation and already has a simulated
	/// entry. The card stays locked until the owner calls back, and onFinish is deferred one more
	/// tick.
	/// </summary>
	public void SimulateExit(Action onFinish) {
		if(!CanOperate || isSimulate) {
			return;
		}
		if(Card.SimulateCard == null) {
			return;
		}

		CanOperate = false;
		Card.Owner.CardSimulateExit(Card.UUID, () => {
			cardObject.monochrome = false;
			CanOperate = true;
			if (onFinish != null) {
				GameClient.Instance.NextTick(onFinish);
			}
		});
	}
	/// <summary>
	/// Also needs an active card under manual, unmanaged control. The card is greyed as soon as the
	/// request is made, before the owner's callback; SimulateExit's callback removes the grey.
	/// </summary>
	public void SimulateEnter(Action onFinish) {
		if(!CanOperate || isSimulate) {
			return;
		}
		if(Card.SimulateCard != null) {
			return;
		}
		if(!Card.IsActive || !battleGround.InManualControlling || battleGround.Managed) {
			return;
		}

		CanOperate = false;
		Card.Owner.CardSimulateEnter(Card.UUID, () => {
			CanOperate = true;
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.CardManualEnterBattleArea, Card.Owner.battleGround.Wrapper);
			if (onFinish != null) {
				GameClient.Instance.NextTick(onFinish);
			}
		});
		
		cardObject.monochrome = true;
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickWaitingCard);
	}

	/// <summary>
	/// Clicks during a move are ignored, because CanOperate is false then. In the editor,
	/// Ctrl-click toggles the stat overlay instead. Otherwise, a player's active card switches
	/// between entering and leaving the battle area, and every other case opens the popup.
	/// </summary>
	void OnClick() {
		if(!CanOperate) {
			return;
		}
		if (Application.isEditor && Input.GetKey(KeyCode.LeftControl)) {
			ToggleDetailDatas();
			return;
		}
		if (isSimulate) {
			showCardDetailPopup();
			return;
		}
		if (Card.IsActive && battleGround.InManualControlling && !battleGround.Managed && Card.Owner.m_bIsControlSide) {
			if(Card.SimulateCard == null) {
				SimulateEnter(null);
			} else {
				SimulateExit(null);
			}
		} else {
			showCardDetailPopup();
		}
	}

	/// <summary>
	/// Face-down cards show nothing, so a hidden card's details stay hidden.
	/// </summary>
	private async void showCardDetailPopup() {
		if (Backface) {
			return;
		}

		UserCardInfo userCardInfo = new UserCardInfo("0", Card.Prototype, Card.Level, Card.IsEvolution, Card.SkillNew,
			Card.WashTime, Card.SuperWashTime, 0, Card.AddAtk, Card.AddHp, "", Card.SoulFetters, Card.GodGraceCamp, Card.ExtraSkills,
			Card.NewSkill1, Card.NewSkill2, Card.NewSkill3, 0);
		userCardInfo.UserWearSkinId = Card.SkinId;

		CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options {
			btnUp = CardRuneDetailsWindow.ButtonType.Hide,
			btnDown = CardRuneDetailsWindow.ButtonType.Hide,
			seasonSpecific = UISystem.Instance.FindWindow<BattleGroundWindow>().Season,
			spellDescSpecialMode = true
		};
		await CardRuneDetailsWindow.ShowUserCard(userCardInfo, options);
	}

	FightCardDetailDatas detailDataObj;
	/// <summary>
	/// Each call flips the overlay: the first call creates it as a child of this card, and the next
	/// call destroys it.
	/// </summary>
	public void ToggleDetailDatas() {
		if (detailDataObj != null) {
			Destroy(detailDataObj.gameObject);
			detailDataObj = null;
			return;
		}

		var objDetailDatas = UnityEngine.Object.Instantiate(ResourceSystem.Load<GameObject>("GUI/Battle/Prefabs/DetailDatas"), this.transform);
		objDetailDatas.transform.localScale = Vector3.one;
		objDetailDatas.transform.localEulerAngles = Vector3.zero;
		detailDataObj = objDetailDatas.GetComponent<FightCardDetailDatas>();
		detailDataObj.Init(Card);
	}

	public virtual void UnderAttack() {
		if (AnimRoot != null) {
			AnimRoot.Play();
		}
	}
	/// <summary>
	/// The m_bInAttack guard keeps begin and end paired. The card nudges 10 up on the control side
	/// and 10 down otherwise; EndAttack reverses it exactly, so y goes 0, then 10, then 0.
	/// </summary>
	public virtual void BeginAttack() {
		if (m_bInAttack) {
			return;
		}

		m_bInAttack = true;
		cardObject.showHalo = true;


		Vector3 p = this.Mover.transform.localPosition;
		p.y += this.Card.currFighter.m_bIsControlSide ? 10.0f : -10.0f;
		this.Mover.transform.localPosition = p;
	}
	public virtual void EndAttack() {
		if (!m_bInAttack) {
			return;
		}

		m_bInAttack = false;
		cardObject.showHalo = false;

		Vector3 p = this.Mover.transform.localPosition;
		p.y += this.Card.currFighter.m_bIsControlSide ? -10.0f : 10.0f;
		this.Mover.transform.localPosition = p;
	}
	/// <summary>
	/// The parent is chosen when the call is made. Cemetery cards hand the effect to the owner's
	/// tomb, and other statuses report null. In Waiting and Fighting, cb is invoked without a null
	/// check, so it must be given.
	/// </summary>
	public virtual void CreateEffect(string effectName, Effect.OnEffectCreate cb) {
		Transform parent = null;
		switch (this.status) {
			case FighterBase.CardData.Status.Waiting:
			case FighterBase.CardData.Status.Fighting:
				parent = this.AnimRoot ? this.AnimRoot.transform : this.Trans;
				Effect.Create(effectName, delegate (Effect effect) {
					if (effect == null) {
						cb(null);
						return;
					}
					effect.transform.parent = parent;
					effect.transform.localPosition = Vector3.zero;
					cb(effect);
				});
				break;
			case FighterBase.CardData.Status.Cemetery:
				this.Owner.CreateTombEffect(effectName, cb);
				break;
			default:
				cb?.Invoke(null);
				break;
		}
	}
	protected Action m_pfunCallback;
	protected bool m_bInAttack;
	protected Shader m_pobjShaderOrigin;
	protected Effect m_pobjActiveEffect;
	/// <summary>
	/// Set while fx_card_active is loading, so the per-frame update starts only one load.
	/// </summary>
	private bool m_bActiveEffectLoading;
	/// <summary>
	/// Does nothing until a view with a buff bar exists.
	/// </summary>
	public void SetBuff(FighterBase.BuffData data) {
		if (cardObject == null || cardObject.obj_buffs == null) {
			return;
		}
		cardObject.obj_buffs.SetBuff(data);
	}
	public void RemoveBuff(int buffId) {
		if (cardObject == null || cardObject.obj_buffs == null) {
			return;
		}
		cardObject.obj_buffs.RemoveBuff(buffId);
	}
	private Dictionary<int, Effect> m_dictBuffVFXs;
	/// <summary>
	/// Keeps at most one effect per id, named like "fx_buff_12" for 12. When a load finishes, any
	/// earlier effect with that id is destroyed and replaced. cb must not be null.
	/// </summary>
	public void CreateBuffVFX(int vfx, Effect.OnEffectCreate cb) {
		string effectName = $"fx_buff_{vfx}";
		CreateEffect(effectName, effect => {
			if (effect == null) {
				cb(null);
				return;
			}

			if (m_dictBuffVFXs.TryGetValue(vfx, out var fx)) {
				Destroy(fx.gameObject);
				m_dictBuffVFXs.Remove(vfx);
			}
			m_dictBuffVFXs.Add(vfx, effect);
			cb(effect);
		});
	}
	/// <summary>
	/// Does nothing for an id with no effect.
	/// </summary>
	public void RemoveBuffVFX(int vfx) {
		if (m_dictBuffVFXs.TryGetValue(vfx, out var fx)) {
			Destroy(fx.gameObject);
			m_dictBuffVFXs.Remove(vfx);
		}
	}
	public virtual void TweenHP(int target, float duration, Action cb) {
		this.cardObject.TweenHP(target, duration, cb);
	}
	public virtual void SetShield(int target) {
		this.cardObject.shield = target;
	}
	public virtual void TweenATK(int target, float duration, Action cb) {
		this.cardObject.TweenATK(target, duration, cb);
	}
}
/// <summary>
/// Editor overlay that shows a card's raw and derived attack and HP values.
/// </summary>
public class FightCardDetailDatas : MonoBehaviour {
	public FighterBase.CardData cardData { get; private set; }
	public UILabel labelUUID;
	public UILabel labelATK;
	public UILabel labelATKRaw;
	public UILabel labelATKPower;
	public UILabel labelATKPowerMax;
	public UILabel labelHPMax;
	public UILabel labelHPMaxRaw;
	public UILabel labelHPPower;
	public UILabel labelHPPowerMax;

	public void Init(FighterBase.CardData cardData) {
		this.cardData = cardData;
	}
	/// <summary>
	/// Rewrites every label each frame, so the values follow live changes; it relies on Init having
	/// set cardData.
	/// </summary>
	private void Update() {
		labelUUID.text = cardData.UUID;
		labelATK.text = cardData.atk.ToString();
		labelATKRaw.text = cardData.rawATK.ToString();
		labelATKPower.text = cardData.atkPower.ToString();
		labelATKPowerMax.text = cardData.atkPowerMax.ToString();
		labelHPMax.text = cardData.hpMax.ToString();
		labelHPMaxRaw.text = cardData.rawHPMax.ToString();
		labelHPPower.text = cardData.hpPower.ToString();
		labelHPPowerMax.text = cardData.hpPowerMax.ToString();
	}
}
