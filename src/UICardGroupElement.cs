/*
 * One card slot that is shown as locked, empty or holding a card, optionally with the level that
 * unlocks it. cardId drives isEquiped, and UICardMain reads isLock and isEquiped to pick a slot. A
 * click goes to the parent UICardMain's onClick when one is set; otherwise it opens the card's
 * details window.
 */
using System;
using UnityEngine;

public class UICardGroupElement : MonoBehaviour
{
	public GameObject m_objStaticBG;
	public GameObject m_objCardLock;
	public GameObject m_objCardLock_sprite;
	public StringIDLabel m_labelNextLevel;
	public Transform m_transCardParent;
	CardObject cardObject;
	public string cardId{get; protected set;}
	public int Pos{get; set;}
	public bool isEquiped{get{return !string.IsNullOrEmpty(cardId);}}
	public bool isLock{get; protected set;}

	//!< 锁定卡槽
	public void setLock(bool bLock)
	{
		// Clears cardId so a locked slot never counts as equipped; the card object is hidden but
		// kept for reuse.
		isLock = bLock;
		m_objCardLock.SetActive (true);
		m_labelNextLevel.gameObject.SetActive (false);
		m_objCardLock_sprite.SetActive (isLock);
		cardId = null;
		Common.setGrayColor (m_objStaticBG, bLock);
		if (cardObject)
			cardObject.gameObject.SetActive (false);
	}

	public void SetNextLevel(int level)
	{
		m_labelNextLevel.gameObject.SetActive (true);
		m_labelNextLevel.Format (level.ToString ());
	}

	public void setCardID(string id)
	{
		// Giving a card or null to a locked slot unlocks it first.
		if (isLock)
			setLock (false);
		if (string.IsNullOrEmpty (id)) {
			m_objCardLock.SetActive (true);
			m_labelNextLevel.gameObject.SetActive (false);
			m_objCardLock_sprite.SetActive (false);
			cardId = null;
			if (cardObject)
				cardObject.gameObject.SetActive (false);
			return;
		}

		m_objCardLock.SetActive (false);
		cardId = id;

		// Looks in the group data first, then in the player's cards; if neither knows the ID,
		// cardId stays set but the card object is not updated.
		var userCard = UserData.Instance.CardGroup.GetUserCardInfo (cardId.ToString());
		if (userCard == null)
			userCard = UserData.Instance.Cards.GetUserCardInfo (cardId.ToString());
		if (userCard == null)
			return;
		// The card object is created once and then reused.
		if (!cardObject)
			cardObject = CardObject.Create (CardObject.Type.Small, m_transCardParent);
		cardObject.gameObject.SetActive (true);
		cardObject.Init (userCard, 0);
	}

	public bool m_bShowLockBtn = true;

	async void OnClick()
	{
		var parent = GetComponentInParent<UICardMain>();
		// The parent's handler takes precedence, even for an empty slot with a null cardId.
		if (parent != null && parent.onClick != null)
		{
			parent.onClick(cardId);
		}
		else
		{
			if (string.IsNullOrEmpty(cardId))
				return;
			CardRuneDetailsWindow.ButtonType type = m_bShowLockBtn ? CardRuneDetailsWindow.ButtonType.Lock : CardRuneDetailsWindow.ButtonType.None;
			var wnd = await CardRuneDetailsWindow.ShowUserCard(cardId, CardRuneDetailsWindow.ButtonType.ConfigureDeck, type);
			wnd.onClosed += (btn) =>
			{
				// ConfigureDeck reaches an ancestor's OnGUIShowGroupSet, such as UICardGroup's,
				// which opens the set editor.
				if (btn == CardRuneDetailsWindow.ButtonType.ConfigureDeck)
				{
					SendMessageUpwards("OnGUIShowGroupSet");
				}
			};
		}
	}
}
