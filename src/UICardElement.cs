/*
 * Shows one card in a scrolling list and lets the player toggle it as selected for equipping. A
 * setCard overload creates a child CardObject on first use and fills it from the player's card
 * record or from static card data. That same CardObject then carries the check mark, lock badge,
 * awakening texture and grey look. setCard must run before isalive, updateLock, a click or the
 * Up/Down messages, since they all use that object. A click asks m_OnGUIClickCardEquip whether the
 * toggle is allowed, flips bChecked only on true, and reports to ancestors through
 * SendMessageUpwards.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


public class UICardElement : MonoBehaviour
{
	public string cardId { get; protected set; }
    /// <summary>
    /// Setting false greys the card through monochrome; cardObject must already exist, so set this
    /// only after setCard.
    /// </summary>
    public  bool isalive
    {
        get
        {
            return _isalive;
        }
        set
        {
            _isalive = value;
            cardObject.monochrome = !value;
        }
    }

    private bool _isalive;

    /// <summary>
    /// Keeps the showLock argument of the last user-card setCard so updateLock can apply the same
    /// rule later.
    /// </summary>
    private bool m_bShowLock;

    private CardObject cardObject;

    public bool bChecked { get; protected set; }
	/// <summary>
	/// Receives the card id and the requested state (true to equip, false to unequip); OnClick
	/// flips the check only when this returns true.
	/// </summary>
	public delegate bool OnGUIClickCardEquip(string id, bool isEquip);

		public OnGUIClickCardEquip 			m_OnGUIClickCardEquip;

		public delegate void	OnGUISeeDetails(bool bShow);

		public OnGUISeeDetails      		m_OnGUISeeDetails = null;


		/// <summary>
		/// Copied by setCard from a CardLoop on the direct parent; left as it was if the parent has
		/// none.
		/// </summary>
		public CardLoop.CardLoopIWrapper   	m_CardLoopIWrapper;



	/// <summary>
	/// Forwards to the fuller overload with bEvolution false.
	/// </summary>
	public void setCard(string userCardId, int level, bool isSelect = false, bool showLock = false, string AwekenLevel = "")
	{
		this.setCard (userCardId, level, isSelect, showLock, false, AwekenLevel);
	}

	public void setCard(string userCardId, int level, bool isSelect, bool showLock, bool bEvolution, string AwekenLevel = "")
	{	
		UserCardInfo usercardInfo = null;

		// Cards is tried first and CardGroup only when Cards is null; a missing record is only
		// logged, and the CardObject then keeps whatever it showed before.
		if( UserData.Instance.Cards != null )
		{
			usercardInfo = UserData.Instance.Cards.GetUserCardInfo(userCardId);
		}
		else if( UserData.Instance.CardGroup != null )
		{
			usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userCardId);
		}

		if (usercardInfo == null)
		{
			DebugLog.LogError ("usercardInfo == null---: " + userCardId);
		}

		cardId = userCardId;

		// The CardObject is built once per element and reused on later calls; its UIPanel is
		// removed so the card's widgets belong to the enclosing NGUI panel.
		if (!this.cardObject) {
			this.cardObject = CardObject.Create (CardObject.Type.Middle, this.transform);
			UnityEngine.Object.Destroy (this.cardObject.GetComponent<UIPanel> ());
		}
        if (usercardInfo != null && usercardInfo.BaseCard != null)
        {
            cardObject.Init(usercardInfo, 0);
        }

        bChecked = isSelect;
		this.cardObject.check = bChecked;
        
	    // Both empty and "0" mean no awakening; otherwise the texture under Imgs/CardAwakening is
	    // loaded asynchronously and assigned on arrival, while its holder is shown at once.
	    if (AwekenLevel != "" && AwekenLevel != "0") {
			ResourceSystem.LoadAsync ("Imgs/CardAwakening/" + AwekenLevel, 
					asset => {
						this.cardObject.tex_awakeLevel.mainTexture = asset as Texture;
					});
            this.cardObject.tex_awakeLevel.gameObject.SetActive (true);
	    }

		m_bShowLock = showLock;

		// The badge shows only when the caller asked for it and the record is locked; e.g.
		// showLock true with an unlocked card gives locked false.
		if( showLock && usercardInfo != null && usercardInfo.Lock )
		{
			this.cardObject.locked = true;
		}
		else
		{
			this.cardObject.locked = false;
		}

		// 初始化所属的父节点指针及代理指针
		CardLoop cardLoop = this.transform.parent.GetComponent<CardLoop>();
		if(cardLoop != null)
		{
			m_CardLoopIWrapper = cardLoop.m_CardLoopIWrapper;
		}
	}

	/// <summary>
	/// Fills the element from static CardData, so no user lookup, lock badge or awakening texture
	/// is applied.
	/// </summary>
	public void setCard(string userCardId, int level, bool isSelect, CardData cardData)
	{
		cardId = userCardId;
		
		bChecked = isSelect;
		
		if (!this.cardObject) {
			this.cardObject = CardObject.Create (CardObject.Type.Middle, this.transform);
			UnityEngine.Object.Destroy (this.cardObject.GetComponent<UIPanel> ());
		}
		
        cardObject.Init(cardData, 0);

		this.cardObject.check = bChecked;

		// 初始化所属的父节点指针及代理指针
		CardLoop cardLoop = this.transform.parent.GetComponent<CardLoop>();
		if(cardLoop != null)
		{
			m_CardLoopIWrapper = cardLoop.m_CardLoopIWrapper;
		}
	}

    /// <summary>
    /// Re-reads the lock flag for the current cardId with the stored m_bShowLock; with no record it
    /// returns and leaves the badge unchanged.
    /// </summary>
    public void updateLock()
    {
        UserCardInfo usercardInfo = null;

        if (UserData.Instance.Cards != null)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId);
        }
        else if (UserData.Instance.CardGroup != null)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId);
        }

        if (usercardInfo == null)
        {
            return;
        }

        if (m_bShowLock && usercardInfo.Lock)
        {
            this.cardObject.locked = true;
        }
        else
        {
            this.cardObject.locked = false;
        }
    }

	/// <summary>
	/// Empties the trigger map without resetting the scale.
	/// </summary>
	public void		CleanTrigger()
	{
		m_dictTrigger.Clear ();
	}


	// 数据为空则台出触发
	public void 	SetCardTrigger(Transform cardtrigger, bool chgPos, int id)
	{
		// A null transform removes the entry for id, and removing id 0 also resets the scale to
		// m_vecBaseScale; a non-null one adds or replaces, so a repeated id keeps only the latest
		// transform.
		if (cardtrigger == null) 
		{
			if (m_dictTrigger.ContainsKey (id)) 
			{
				if( id == 0 )
				{
					transform.localScale = m_vecBaseScale;
				}
				m_dictTrigger.Remove (id);
			}
		} 
		else 
		{
			m_dictTrigger [id] = cardtrigger;
		}
	}

	/// <summary>
	/// Closes any details view first, then asks the callback for the opposite state; e.g. an
	/// unchecked card asks (id, true) and becomes checked only on true. OnClickCard is sent every
	/// time, and Unity reports an error if no ancestor handles it.
	/// </summary>
	void OnClick()
	{
        if (m_OnGUISeeDetails != null)
        {
            m_OnGUISeeDetails(false);
        }

		if (m_OnGUIClickCardEquip != null && m_OnGUIClickCardEquip(cardId, !bChecked)) 
        {
			bChecked = !bChecked;
            this.cardObject.check = bChecked;

			CardLoop.EquipStruct es = new CardLoop.EquipStruct();
			es.id = cardId;
			es.equip = bChecked;
			SendMessageUpwards("OnEquipElement", es, SendMessageOptions.DontRequireReceiver);
		}
		
		SendMessageUpwards ("OnClickCard", transform, SendMessageOptions.RequireReceiver);
	}

		void OnPress(bool pressed)
		{
		}

		/// <summary>
		/// Dragging also closes the details view.
		/// </summary>
		void OnDrag(Vector2 delta)
		{
			if(m_OnGUISeeDetails != null)
			{
				m_OnGUISeeDetails(false);
			}
		}



	/// <summary>
	/// Marks this element checked only when the id matches; other ids are ignored.
	/// </summary>
	void OnGUIUpCardEquip(string id)
	{
		if (id.Equals (cardId)) 
		{
			bChecked = true;
            this.cardObject.check = bChecked;
        }
	}
	
	void OnGUIDownCardEquip(string id)
	{
		if (id.Equals (cardId)) 
		{
			bChecked = false;
            this.cardObject.check = bChecked;
        }
	}



	/// <summary>
	/// Trigger transforms keyed by id; only key 0 changes scale when removed.
	/// </summary>
	Dictionary<int, Transform> m_dictTrigger = new Dictionary<int, Transform>();

	/// <summary>
	/// Scale restored when trigger 0 is removed.
	/// </summary>
	protected Vector3		m_vecBaseScale = new Vector3(0.5f, 0.5f, 1f);
}
