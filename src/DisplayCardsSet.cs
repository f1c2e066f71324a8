/*
 * Lets the player choose which of their cards fill a row of display slots, then uploads the choice
 * to the server. Init builds the slots from server JSON and records the starting selection, then
 * asks for the user's cards; OnGetUserCards fills the CardLoop list, filtered by star and race and
 * ordered by the chosen sort. Equipping from the list fills the first free unlocked slot, and
 * unequipping clears the slot holding that ID. On confirm the slots are encoded as
 * "BoxID_UploadID|" pairs, and the request is sent only when the encoding differs from the
 * recorded one.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplayCardItem : MonoBehaviour
{
	/// <summary>
	/// Only when this is true and the view holds a user card does the details window offer Power
	/// and Unequip; otherwise both buttons are Forget.
	/// </summary>
	public bool m_bShowBtns;
	public GameObject m_objLock;
	public GameObject m_objUnlock;
	public Transform m_tsfCardParent;
	public GameObject m_objBackground;
	CardShowObject m_cardObj;
	string m_strNeedAchievementName;
	bool _isLock = false;
    /// <summary>
    /// Set by the data overload of SetCard before the lock check, so a locked slot still stores
    /// them.
    /// </summary>
    public int AddAtk, AddHp;
	public bool IsLock
	{
		get
		{
			return _isLock;
		}
		protected set
		{
			if (_isLock == value) return;
			// Same assign-and-test as a plain lock; locking also grays the background if one is
			// assigned.
			if (_isLock = value)
			{
				Clear();
			}
			m_objLock.SetActive(value);
			m_objUnlock.SetActive(!value);
			if (m_objBackground) Common.setGrayColor(m_objBackground, value);
		}
	}
	public string BoxID { get; protected set; }
	public string UserCardID { get; protected set; }
	/// <summary>
	/// For an unlocked slot with a BoxID this is its card ID, or "0" when empty; otherwise null,
	/// which leaves the slot out of the upload string. Example: unlocked box "12" holding "345"
	/// gives "345", the same box empty gives "0".
	/// </summary>
	public string UploadID
	{
		get
		{
			if (!IsLock && !string.IsNullOrEmpty(BoxID))
			{
				if (!string.IsNullOrEmpty(UserCardID)) return UserCardID;
				return "0";
			}
			return null;
		}
	}
	void Awake()
	{
		m_cardObj = CardShowObject.Create(CardShowObject.Type.Middle, m_tsfCardParent);
		m_cardObj.gameObject.SetActive(false);
	}
	public void Init(string boxID, bool isLock)
	{
		BoxID = boxID;
		// The lock is set before Clear, and Clear runs for unlocked slots too, so a reused slot
		// drops its old card.
		IsLock = isLock;
		Clear();
	}
	public void SetCard(string userCardID)
	{
		// Locked slots ignore the card, so their UserCardID stays null.
		if (IsLock) return;
		UserCardID = userCardID;
		m_cardObj.Init(UserData.Instance.Cards.GetUserCardInfo(userCardID));
		m_cardObj.gameObject.SetActive(true);
	}
	public void SetCard(CardData card, int level, bool isEvolution, string newSkill, int washTime, int superWashTime, int superHighWashTime, int addAtk, int addHp, int skinId)
	{
		AddAtk = addAtk;
		AddHp = addHp;
		if (IsLock) return;
		UserCardID = null;
		m_cardObj.Init(card, level, isEvolution, newSkill, washTime, superWashTime, superHighWashTime, addAtk, addHp, skinId);
		m_cardObj.gameObject.SetActive(true);
	}
	public void Clear()
	{
		UserCardID = null;
		m_cardObj.InitBack();
		m_cardObj.gameObject.SetActive(false);
	}
	public void SetNeedAchievementName(string achievementName)
	{
		m_strNeedAchievementName = achievementName;
	}
	void OnClickLock()
	{
		if(!string.IsNullOrEmpty(m_strNeedAchievementName))
		{
			GeneralMessageBoxController.Pop("ui_playerInfo_unlockTip", new string[]{m_strNeedAchievementName}, null);
		}
	}
	private async void OnClickCard()
	{
		var card = m_cardObj ? m_cardObj.UserCardInfoForShow : null;
		if (card == null) return;
		var isEnablePower = m_cardObj.UserCard != null && m_bShowBtns;
		var leftButton = isEnablePower ? CardRuneDetailsWindow.ButtonType.Power : CardRuneDetailsWindow.ButtonType.Forget;
		var rightButton = isEnablePower ? CardRuneDetailsWindow.ButtonType.Unequip : CardRuneDetailsWindow.ButtonType.Forget;
		var wnd = await CardRuneDetailsWindow.ShowUserCard(card, leftButton, rightButton);
		// An Unequip result sends OnGUIUnEquipCard up the hierarchy; with RequireReceiver, Unity
		// logs an error if no ancestor handles it.
		wnd.onClosed += (btn) =>
		{
			if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
			{
				this.SendMessageUpwards("OnGUIUnEquipCard", UserCardID, SendMessageOptions.RequireReceiver);
			}
		};
	}
}
public static class DisplayCardItemExt
{
	/// <summary>
	/// Linear scan by ID; passing null returns true whenever any slot is empty.
	/// </summary>
	public static bool Contains(this DisplayCardItem[] cards, string userCardID)
	{
		for(int i = 0, cnt = cards.Length; i< cnt; ++i)
		{
			if (cards[i].UserCardID == userCardID) return true;
		}
		return false;
	}
}
public class DisplayCardsSet : UIWindow
{
	public Transform m_tsfSelectedCardsParent;
	public DisplayCardItem[] m_selectedCards;
	public GameObject m_objCardSeeDetails;
	public CardLoop m_parentCardLoop;
	System.Action m_funcOnCardsChanged;
	string m_strCardsRecord;
	/// <summary>
	/// Races listed when no race filter is chosen; cards of any other race are hidden.
	/// </summary>
	readonly List<string> RacesCanSelect = new List<string>(new string[]{"1","2","3","4","5","6","98"});
	int m_nWidthRecord = 0;
	Common.UICardSortType m_eUICardSortType;
	Common.UIStar m_eCardUIStar = Common.UIStar.None;
	Common.UICardRace m_eUICardRace = Common.UICardRace.None;
    protected override void OnLoad(UISystem.Navigation op)
    {
        // The window stays in loading state until OnGetUserCards reports success or backs out.
        op.startLoading = true;

        m_parentCardLoop.onFinished = OnDragFinished;
        OnGUISeeDetails(false);
    }
	/// <summary>
	/// Slots beyond the data count are locked with a null BoxID. The record uses the same format as
	/// OnGUISelectCards; e.g. entries 7 holding card 345 and 8 empty give "7_345|8_0|".
	/// </summary>
	public void Init(LitJson.JsonData cardsData, System.Action OnCardsChanged)
	{
		int nCardsDataCount = cardsData.Count;
		int nSelectedCardsCount = m_selectedCards.Length;
		for(int i = 0; i < nSelectedCardsCount; ++i)
		{
			if (i >= nCardsDataCount)
			{
				m_selectedCards[i].Init(null, true);
				continue;
			}
			bool isLock = (i >= nCardsDataCount || cardsData[i]["Status"].ToString() == "0");
			m_selectedCards[i].Init(cardsData[i]["Id"].ToString(), isLock);
			m_selectedCards[i].SetNeedAchievementName(cardsData[i]["AchievementName"].ToString());
			if (!isLock)
			{
				if (cardsData[i].Contains("Cards") && cardsData[i]["Cards"].Count > 0)
				{
					// Only the first card of an entry's "Cards" array goes into the slot.
					m_selectedCards[i].SetCard(cardsData[i]["Cards"][0]["UserCardId"].ToString());
				}
				m_strCardsRecord += cardsData[i]["Id"].ToString() + "_" + m_selectedCards[i].UploadID + "|";
			}
		}
		m_funcOnCardsChanged = OnCardsChanged;
		
		UserData.Instance.RequestUserCards();
	}
	void OnGetUserCards(GameServer.Response ret)
	{
		if (!ret.Success)
		{
			// The backward navigation is put off to the next tick.
			GameClient.Instance.NextTick(() => { UISystem.Instance.OnWindowLoadFailedAndBackward(this); });
			return;
		}
		UISystem.Instance.OnLoadOK(gameObject);
		setUserCardsLoop();
	}
	void setUserCardsLoop()
	{
		m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);
		// The sort key is set before the IDs are read.
		setCardSoft();
		string [] cardsId = UserData.Instance.Cards.GetUserCardIDs();
		// Down types walk the ID array first to last, every other type last to first; with three
		// IDs, OrderByAttackDown visits 0,1,2 and OrderByAttackUp visits 2,1,0.
		bool isDown = (m_eUICardSortType == Common.UICardSortType.OrderByAttackDown ||
			m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
			m_eUICardSortType == Common.UICardSortType.OrderByHpDown || 
			m_eUICardSortType == Common.UICardSortType.OrderByLevelDown);
		for(int i = isDown ? 0 : cardsId.Length - 1, target = isDown ? cardsId.Length : -1, step = isDown ? 1 : -1; i != target; i += step)
		{
			UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(cardsId[i]);
			if (card != null && isSelectStar(card.CardId) && isSelectRace(card.CardId))
			{
				// The third argument flags cards already placed in a slot.
				m_parentCardLoop.addCardElement(cardsId[i], card.Level, m_selectedCards.Contains(cardsId[i]), true);
			}
		}
		m_parentCardLoop.Recenter(true);
		// Tells child widgets the current star and race filters so they can show them.
		gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar, SendMessageOptions.RequireReceiver);
		gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace, SendMessageOptions.RequireReceiver);
	}
	void OnGUISelectCards()
	{
		string strCards = "";
		int nSelectedCardsCount = m_selectedCards.Length;
		for(int i = 0; i < nSelectedCardsCount; ++i)
		{
			if (!string.IsNullOrEmpty(m_selectedCards[i].UploadID))
				strCards += m_selectedCards[i].BoxID + "_" + m_selectedCards[i].UploadID + "|";
		}
		// An unchanged selection, order included, just closes the window with no request.
		if (strCards == m_strCardsRecord)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		UISystem.Instance.StartLoading(gameObject);
		WWWForm form = new WWWForm();
		// The trailing '|' is dropped before upload.
		form.AddField("Id_Str", strCards.TrimEnd('|'));
		GameServer.Instance.Request("peruser.php?do=SelectCard", form, NetRSelectCards);
	}
	void NetRSelectCards(GameServer.Response ret)
	{
		// Loading ends before the success check, so on failure the window stays open and the
		// callback is not run.
		UISystem.Instance.OnLoadOK(gameObject);
		if (!ret.Success) return;
		if (m_funcOnCardsChanged != null) m_funcOnCardsChanged();
		UISystem.Instance.Backward(gameObject);
	}
	void ClearCardsRunes()
	{
		m_parentCardLoop.Clear();
		OnGUISeeDetails(false);
	}
	void OnGUICancel()
	{
		UISystem.Instance.Backward(gameObject);
	}
	void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
		{
			SelectGroup select = layer.GetComponent<SelectGroup>();
			select.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
			select.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
			select.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
			select.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
			select.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
			select.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
			select.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
			select.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
			select.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);
			select.setSelectElement((int)m_eUICardSortType);
			select.ShowGroup(OnClickCardSoftElement);
		});
	}
	void OnClickCardSoftElement(int id)
	{
		m_eUICardSortType = (Common.UICardSortType)id;
		ReShowCardsRunes();
	}
	void setCardSoft()
	{
		switch(m_eUICardSortType)
		{
		case Common.UICardSortType.OrderByAttackUp:
		case Common.UICardSortType.OrderByAttackDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
			break;
		case Common.UICardSortType.OrderByHpUp:
		case Common.UICardSortType.OrderByHpDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
			break;
		case Common.UICardSortType.OrderByCostUp:
		case Common.UICardSortType.OrderByCostDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
			break;
		case Common.UICardSortType.OrderByLevelUp:
		case Common.UICardSortType.OrderByLevelDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
			break;
		default:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
			// Any other value, including the initial default, becomes OrderByGetTime.
			m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
			break;
		}
	}
	void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
		{
			SelectGroup select = layer.GetComponent<SelectGroup>();
			select.AddElement("allStartLv", (int)Common.UIStar.All);
			select.AddElement("startLv_1", (int)Common.UIStar.One);
			select.AddElement("startLv_2", (int)Common.UIStar.Two);
			select.AddElement("startLv_3", (int)Common.UIStar.Three);
			select.AddElement("startLv_4", (int)Common.UIStar.Four);
			select.AddElement("startLv_5", (int)Common.UIStar.Five);
			select.setSelectElement((int)m_eCardUIStar);
			select.ShowGroup(OnClickStarElement);
		});
	}
	void OnClickStarElement(int id)
	{
		m_eCardUIStar = (Common.UIStar)id;
		ReShowCardsRunes();
	}
	void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
		{
			SelectGroup select = layer.GetComponent<SelectGroup>();
			select.AddElement("all_races", (int)Common.UICardRace.All);
			select.AddElement("kindom", (int)Common.UICardRace.Kingdom);
			select.AddElement("senlin", (int)Common.UICardRace.Senlin);
			select.AddElement("hell", (int)Common.UICardRace.Hell);
			select.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
			select.AddElement("mozu", (int)Common.UICardRace.Mozu);
			select.AddElement("shenzu", (int)Common.UICardRace.protoss);
			select.setSelectElement((int)m_eUICardRace);
			select.ShowGroup(OnClickCardRaceElement);
		});
	}
	void OnClickCardRaceElement(int id)
	{
		m_eUICardRace = (Common.UICardRace)id;
		ReShowCardsRunes();
	}
	void ReShowCardsRunes()
	{
		ClearCardsRunes();
		setUserCardsLoop();
	}
	bool isSelectStar(string cardID)
	{
		// None means no star filter; otherwise the enum's int value must equal the card's Star.
		if (m_eCardUIStar == Common.UIStar.None) return true;
		CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
		if (null != card && (int)m_eCardUIStar == card.Star) return true;
		return false;
	}
	bool isSelectRace(string cardID)
	{
		CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
		// With no race filter only listed races pass; otherwise Race is parsed as an int, and
		// int.Parse throws if it isn't numeric.
		if (m_eUICardRace ==  Common.UICardRace.None)
			return (null != card && RacesCanSelect.Contains(card.Race));
		else return null != card && int.Parse(card.Race) == (int)m_eUICardRace;
	}
	void OnDragFinished()
	{
		// The details panel opens only when the drag ends on a selected card.
		if (m_parentCardLoop.SelectCardObj != null)
		{
			OnGUISeeDetails(true);
		}
	}
	public void OnGUISeeDetails(bool bShow)
	{
		m_objCardSeeDetails.SetActive(bShow);
	}
	private async void OnGUIClickDefDetails()
	{
		if (!m_parentCardLoop.SelectCardObj) return;
		var element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
		UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(element.cardId);
		if (card == null || card.BaseCard == null)
		{
			DebugLog.LogWarning("cannot find card data...");
			return;
		}
		var wnd = await CardRuneDetailsWindow.ShowUserCard(card, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		wnd.onClosed += (btn) =>
		{
			// Refreshes the element's lock display once the details window closes.
			element.updateLock();
		};
	}
	/// <summary>
	/// Returns true when a slot changed. Equip fills the first slot that is empty and unlocked, so
	/// it returns false when all are full; unequip clears the first slot holding the ID.
	/// </summary>
	public bool OnGUIClickCardEquip(string id, bool isEquip)
	{
		if (isEquip)
		{
			int nSelectedCardsCount = m_selectedCards.Length;
			for(int i = 0; i < nSelectedCardsCount; ++i)
			{
				if (string.IsNullOrEmpty(m_selectedCards[i].UserCardID) && !m_selectedCards[i].IsLock)
				{
					m_selectedCards[i].SetCard(id);
					return true;
				}
			}
		}
		else
		{
			int nSelectedCardsCount = m_selectedCards.Length;
			for(int i = 0; i < nSelectedCardsCount; ++i)
			{
				if (m_selectedCards[i].UserCardID == id)
				{
					m_selectedCards[i].Clear();
					return true;
				}
			}
		}
		return false;
	}
	void OnGUIUnEquipCard(string id)
	{
		// Nothing is sent when no slot held the card; otherwise the card loop is told to mark that
		// element unequipped.
		if(!OnGUIClickCardEquip(id, false)) return;
		CardLoop.EquipStruct deq = new CardLoop.EquipStruct();
		deq.id = id;
		deq.equip = false;
		m_parentCardLoop.SendMessage("OnEquipElement", deq);
		m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
	}
	void OnClickUnequipAll() {
		var nCardsEquipCount = m_selectedCards.Length;
		for (int i = 0; i < nCardsEquipCount; ++i) {
			if (!string.IsNullOrEmpty(m_selectedCards[i].UserCardID)) {
				// Each call clears one slot in place, so indexing the fixed array stays valid
				// during the loop.
				OnGUIUnEquipCard(m_selectedCards[i].UserCardID);
			}
		}
	}
	void Update()
	{
		base.Update();
		// Only records the width when it changes.
		if (Screen.width == m_nWidthRecord) return;
		m_nWidthRecord = Screen.width;
	}
}
