/*
 * Edits one saved card-and-rune group for the configure screen that opens it. Init copies every
 * group's card and rune id lists from that screen into working lists, then loads either the card
 * or the rune tab. On first entry the saved items of the current group are equipped into the place
 * panels. After 0.5 s the scrolling CardLoop is filled with the player's items, filtered by the
 * sort, star, race or property choices held in fields. Saving rebuilds the current group from the
 * panels and posts it to the server; on success it hands all groups back to the configure screen
 * and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class DevilSetCardRune : UIWindow {

	/// <summary>
	/// CardLoop calls this through the delegate set in setUserCardsLoop. It returns whether the
	/// place panel accepted the equip or unequip, and OnGUIUnEquipCard acts on that result.
	/// </summary>
	public bool OnGUIClickCardEquip(string id, bool isEquip)
	{
		bool bSucceed = false;

		// Sentinel that stays -500 unless the card's MaxInDeck is 1 or 2, so the limit test and
		// the count label below only take effect for such cards.
		int sameCardNum = -500;
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
		CardData cardInfo = null;
		if (userCardInfo != null)
		{
			cardInfo = Singleton<CardDataBase>.Instance.GetCardForID (userCardInfo.CardId);
			if (cardInfo != null)
			{
				if(cardInfo.MaxInDeck==1 || cardInfo.MaxInDeck == 2)
				{
					sameCardNum = m_UICardPlaceMain.getSameCardNum(cardInfo.CardId);
				}
			}	
		}

		if (isEquip) 
		{
			// Example: MaxInDeck 2 with two copies already placed gives 2 >= 2, so a box formatted
			// with the limit 2 is shown and nothing is equipped.
			if(cardInfo.MaxInDeck>0 && sameCardNum>=cardInfo.MaxInDeck)
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",(UIMessageBox layer)=>{
					AlphaBox box = layer.GetComponent<AlphaBox>();
					box.Init("ui_peakArena_equipLimit","dialog_sclose");
					box.setFormatInfo (new string[]{ cardInfo.MaxInDeck.ToString () });
				});
				return false;
			}

			bSucceed = m_UICardPlaceMain.EquipCard (id);
		}
		else {
			bSucceed = m_UICardPlaceMain.UnEquipCard (id);
		}

		// Writes the count as placed/limit, for example 1/2, only for the limited cards found
		// above.
		if (sameCardNum > -1 && cardInfo!=null) {
			m_lavelEquipNum.text = sameCardNum.ToString() + "/" + cardInfo.MaxInDeck.ToString();
		}

		return bSucceed;
	}

	/// <summary>
	/// Unequips a card from the place panel. Only while the card tab is shown does it tell CardLoop
	/// to mark the element unequipped and broadcast OnGUIDownCardEquip to its children.
	/// </summary>
	void OnGUIUnEquipCard(string id)
	{
		if (OnGUIClickCardEquip (id, false) && m_bIsEditCards) 
		{
			CardLoop.EquipStruct data = new CardLoop.EquipStruct();
			data.id = id;
			data.equip = false;

			m_parentCardLoop.SendMessage ("OnEquipElement", data);

			m_parentCardLoop.BroadcastMessage ("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Rune counterpart of OnGUIUnEquipCard; the CardLoop messages are sent only while the rune tab
	/// is shown, when the loop holds rune elements.
	/// </summary>
	void OnGUIUnEquipRune(string id)
	{
		if (OnGUIClickRuneEquip (id, false) && !m_bIsEditCards) {
			CardLoop.EquipStruct data = new CardLoop.EquipStruct();
			data.id = id;
			data.equip = false;

			m_parentCardLoop.SendMessage ("OnEquipElement", data);

			m_parentCardLoop.BroadcastMessage ("OnGUIDownRuneEquip", id, SendMessageOptions.DontRequireReceiver);
		}
	}

	public GameObject LastUI
	{
		get
		{
			return m_LastUI; 
		}
		set
		{
			this.m_LastUI = value;
		}
	}

	public UICardPlaceMain m_UICardPlaceMain;
	public UIRunePlaceMain m_UIRunePlaceMain;
	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;
	public GameObject m_objCardSeeDetails;
	public CardLoop m_parentCardLoop;
	public UILabel m_lavelEquipNum;
	
	/// <summary>
	/// True while the card tab is shown and false for the rune tab; most handlers branch on it to
	/// pick card or rune state.
	/// </summary>
	private bool m_bIsEditCards = true;
	private bool m_bIsCreateNewGroud{ get { return false; }}
	/// <summary>
	/// Gates the first-load work: seeding the place panels from the saved group, taking equip marks
	/// from it, and the guide event. The delayed Invoke callbacks clear it.
	/// </summary>
	private bool m_bIsFirstIn = true;

	private GameObject m_LastUI;
	private int m_NowGroupId;
	/// <summary>
	/// Init sets this false and the delayed list fill sets it true. Together with m_bIsEditCards it
	/// lets a repeat click on the tab already shown return without reloading.
	/// </summary>
	private bool m_bLoaded = false;

	private string[] m_groupID;

	/// <summary>
	/// Working copies of every group's card ids, indexed by group. A save rewrites only the entry
	/// at m_NowGroupId, and on success all entries are handed back through Refresh.
	/// </summary>
	public List<string>[] m_peakCard{ get;private set;}
	public List<string>[] m_peakRune{ get;private set;}
	
	private DevilTrialsConfigure m_Interface;
	
	/// <summary>
	/// Unequips every non-empty slot of both place panels through the single-item handlers, so the
	/// CardLoop messages follow whichever tab is shown.
	/// </summary>
	void OnClickUnequipAll()
	{
		string[] cards = m_UICardPlaceMain.GetEquipCards();
		foreach(string c in cards)
		{
			if(string.IsNullOrEmpty(c))
				continue;

			OnGUIUnEquipCard(c);
		}

		string[] runes = m_UIRunePlaceMain.GetEquipRunes();
		foreach(string r in runes)
		{
			if(string.IsNullOrEmpty(r))
				continue;

			OnGUIUnEquipRune(r);
		}
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
		// OnDragFinished runs when a CardLoop drag ends, so the detail panel and count label
		// update for the element it stops on.
		m_parentCardLoop.onFinished = OnDragFinished;
		m_UICardPlaceMain.Init(UserData.Instance.Info.LeaderShip);
		m_UIRunePlaceMain.Init ();
	}

	/// <summary>
	/// Last Screen.width seen; it starts at 0, so the first Update lays out unless the width is 0.
	/// </summary>
	int m_nWidthRecord = 0;
	
	void Update()
	{
		base.Update ();

		// Layout is recomputed only when the width changes. Example: 1280x720 gives 0.5625, which
		// is not above 0.59375, so scale is 1; 1024x768 gives 0.75, so both panels get 0.9.
		if (Screen.width == m_nWidthRecord) {
			return;
		}
		m_nWidthRecord = Screen.width;

		float verRes = Screen.height / (float)Screen.width;
		float scale = verRes > 0.59375f ? 0.9f : 1f;
		
		m_UICardPlaceMain.ChangeLayout(scale);
		m_UIRunePlaceMain.ChangeLayout(scale);
	}

	/// <summary>
	/// Race id whose cards are listed; cards of race 5 are listed alongside it in setUserCardsLoop.
	/// </summary>
	int show_race;

	/// <summary>
	/// Entry point from the configure screen. Each group list is copied item by item into a new
	/// list, so edits here do not change the screen's lists directly. With no lists from the
	/// screen, three empty groups are made; a peakCards of length 4 gives four copied lists.
	/// </summary>
	public void Init(bool bShowCards, int nowGroupId,DevilTrialsConfigure script,int race)
	{
		show_race = race;
		m_bLoaded = false;
		m_bIsEditCards = bShowCards;
		m_Interface = script;
		OnGUISeeDetails (false);
		m_NowGroupId = nowGroupId;
		if (script.peakCards != null) {
			m_peakCard = new List<string>[script.peakCards.Length];
		}
		else {
			m_peakCard = new List<string>[3];
		}

		for (int i = 0; i < m_peakCard.Length; i++) {
			m_peakCard [i] = new List<string> ();
			if (script.peakCards != null) {
				for (int j = 0; j < script.peakCards[i].Count; j++) {
					m_peakCard [i].Add (script.peakCards[i][j]);
				}
			}
		}

		if (script.peakRunes != null) {
			m_peakRune = new List<string>[script.peakRunes.Length];
		} else {
			m_peakRune = new List<string>[3];
		}

		for (int i = 0; i < m_peakRune.Length; i++) {
			m_peakRune [i] = new List<string> ();
			if (script.peakRunes != null) {
				for (int j = 0; j < script.peakRunes[i].Count; j++) {
					m_peakRune [i].Add (script.peakRunes[i][j]);
				}
			}
		}

		m_groupID = script.m_groupId;

		// m_bLoaded was cleared above, so the loader's early-return guard does not stop this load.
		if (bShowCards) {
			OnGUIGetUserCards();
		}
		else {
			OnGUIGetUserRunes();
		}

		// Set after the loader has scheduled its Invoke 0.5 s ahead, so that callback still sees
		// true and does the first-load work.
		m_bIsFirstIn = true;
	}

	/// <summary>
	/// Switches to the card tab: it clears the loop and the details, seeds the place panels on
	/// first entry, and fills the list after a 0.5 s Invoke. A repeat click while cards are already
	/// loaded returns at once.
	/// </summary>
	void OnGUIGetUserCards()
	{
		if (m_bLoaded && m_bIsEditCards) {
			return;
		}

		ClearCardsRunes ();
		m_bIsEditCards = true;
		
		if(m_bIsFirstIn)
		{
			setEquipCardsRunes();
		}
		
		Invoke("InvokeOnGetUserCards",0.5f);
	}
	
	/// <summary>
	/// Invoked by name from OnGUIGetUserCards, so the string there must match this method's name.
	/// </summary>
	void InvokeOnGetUserCards()
	{
		m_bLoaded = true;
		setUserCardsLoop();

		if (m_bIsFirstIn) {
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSetCard,m_parentCardLoop.m_CardLoopIWrapper);
		}

		m_bIsFirstIn = false;
	}

	/// <summary>
	/// Rune counterpart of OnGUIGetUserCards; InvokeOnGetUserRunes is run by name after 0.5 s.
	/// </summary>
	void OnGUIGetUserRunes()
	{
		if (m_bLoaded && !m_bIsEditCards) {
			return;
		}

		ClearCardsRunes ();
		m_bIsEditCards = false;
		
		if(m_bIsFirstIn)
		{
			setEquipCardsRunes();
		}

		Invoke("InvokeOnGetUserRunes",0.5f);
	}
	
	void InvokeOnGetUserRunes()
	{
		m_bLoaded = true;
		setUserRunesLoop();

		if (m_bIsFirstIn) {
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSetRune, m_parentCardLoop.m_CardLoopIWrapper);
		}

		m_bIsFirstIn = false;
	}

	/// <summary>
	/// Slot counts come from the player level. The i&gt;slotCount test allows index slotCount, so up to slotCount+1
	/// saved items are sent to EquipCard/EquipRune; any limit beyond that rests with the place
	/// panels.
	/// </summary>
	void setEquipCardsRunes()
	{
		int slotCount = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
		int upLv = UserInfo.CardNextSlotLevel (UserData.Instance.Info.Level);
		m_UICardPlaceMain.setMaxEquipNum (slotCount, upLv);
		
		if (!m_bIsCreateNewGroud) {
			for (int i = 0; i < m_peakCard [m_NowGroupId].Count; i++)
			{
				if(i>slotCount)
				{
					break;
				}
				m_UICardPlaceMain.EquipCard(m_peakCard[m_NowGroupId][i]);
			}
		}

		slotCount = UserInfo.RuneSlotThatLevel (UserData.Instance.Info.Level);
		m_UIRunePlaceMain.setMaxEquipNum (slotCount);
		
		if (!m_bIsCreateNewGroud) {
			for (int i = 0; i < m_peakRune [m_NowGroupId].Count; i++)
			{
				if(i>slotCount)
				{
					break;
				}
				m_UIRunePlaceMain.EquipRune(m_peakRune[m_NowGroupId][i]);
			}
		}
	}

	/// <summary>
	/// Refills CardLoop with the player's cards. UserData sorts by the key set in setCardSoft; the
	/// "Down" choices walk the array from index 0 and the rest walk it from the end. Example: 4 ids
	/// with OrderByCostDown give i = 0, 1, 2, 3, while OrderByCostUp gives 3, 2, 1, 0.
	/// </summary>
	void setUserCardsLoop()
	{
		m_parentCardLoop.Init (new CardLoop.OnGUIClickEquip(OnGUIClickCardEquip),
		                       new CardLoop.OnGUISeeDetails(OnGUISeeDetails));

		setCardSoft ();

		string[] cards = UserData.Instance.Cards.GetUserCardIDs ();
		bool isAccending = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown
						|| m_eUICardSortType == Common.UICardSortType.OrderByCostDown
						|| m_eUICardSortType == Common.UICardSortType.OrderByHpDown
						|| m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;
		int beginIndex = isAccending ? 0 : cards.Length-1;
		int stopIndex = isAccending ? cards.Length : -1;
		for (int i = beginIndex; i != stopIndex;) 
		{

			UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(cards[i]);
			if (info != null) {
				if (info.BaseCard != null) {

					// A card is listed if its race is show_race or 5, it is not saved in another
					// group, and it passes the star and race filters.
					if (int.Parse (info.BaseCard.Race) == show_race || int.Parse (info.BaseCard.Race) == 5) {
						if (!IsInCardGroup (cards [i]) 
							&& isSelectStar (info.CardId, true) 
							&& isSelectRace (info.CardId))
						{
							bool isEquip = false;
							// On first load the equip mark comes from the saved group; later
							// reloads ask the place panel, which holds the edits made since.
							if (m_bIsFirstIn) {
								if(m_bIsCreateNewGroud)
								{
									isEquip = false;
								}
								else
								{
									isEquip = m_peakCard [m_NowGroupId].Contains (cards [i]);
								}
							}
							else
							{
								isEquip = m_UICardPlaceMain.FindCard(cards[i]);
							}
							m_parentCardLoop.addCardElement (cards [i], info.Level,isEquip, true);
						}
					}
				}
			}


			if(isAccending)
			{
				i++;
			}
			else
			{
				i--;
			}
			
		}

		m_parentCardLoop.Recenter (true);
		// Pushes the current filter values to child widgets; with RequireReceiver, Unity logs an
		// error if no child has the handler.
		gameObject.BroadcastMessage ("OnGUIStar", m_eCardUIStar, SendMessageOptions.RequireReceiver);
		gameObject.BroadcastMessage ("OnGUICardRace", m_eUICardRace, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// Rune version of setUserCardsLoop. It follows the same ordering rule, with the Level and Star
	/// "Down" choices walking from index 0, and runes are filtered only by star and property.
	/// </summary>
	void setUserRunesLoop()
	{
		m_parentCardLoop.Init (new CardLoop.OnGUIClickEquip(OnGUIClickRuneEquip),
		                       new CardLoop.OnGUISeeDetails(OnGUISeeDetails));

		setRuneSoft ();
		
		string[] cards = UserData.Instance.Runes.GetUserRuneIDs ();
		
		bool isAccending = m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelDown
						|| m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarDown;
		int beginIndex = isAccending ? 0 : cards.Length-1;
		int stopIndex = isAccending ? cards.Length : -1;
		for (int i = beginIndex; i != stopIndex;) 
		{

			UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(cards[i]);
			if (isSelectStar (info.RuneId, false)
				&& isSelectProperty (info.RuneId))
			{
				bool isEquip = false;
				if (m_bIsFirstIn) {
					if(m_bIsCreateNewGroud)
					{
						isEquip = false;
					}
					else
					{
						// Unlike the card list, runes saved in other groups are not left out; only
						// membership in the current group sets the mark.
						isEquip = IsInRuneGroup(cards[i]);
					}
				}
				else
				{
					isEquip = m_UIRunePlaceMain.FindRune(cards[i]);
				}
				m_parentCardLoop.addCardElement (cards [i], info.Level,isEquip, true);
			}
				
			if(isAccending)
			{
				i++;
			}
			else
			{
				i--;
			}
		}
		
		m_parentCardLoop.Recenter (false);
		gameObject.BroadcastMessage ("OnGUIStar", m_eRuneUIStar, SendMessageOptions.RequireReceiver);
		gameObject.BroadcastMessage ("OnGUIRuneProperty", m_eUIRuneProperty, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// True if the card id is saved in any group other than the current one; such cards are left
	/// out of the card list.
	/// </summary>
	bool IsInCardGroup(string id)
	{
		for (int i = 0; i < m_peakCard.Length; i++) {
			if(i!=m_NowGroupId)
			{
				if(m_peakCard[i].Contains(id))
				{
					return true;
				}
			}
		}
		return false;
	}

	bool IsInRuneGroup(string id)
	{
			if(m_peakRune[m_NowGroupId].Contains(id))
			{
				return true;
			}
		return false;
	}

	/// <summary>
	/// Saves the current group. If placed cost exceeds the allowed total, the guide is told, and
	/// the save stops only when a guide is active. Ids are joined with underscores, so cards a, b
	/// and c give "a_b_c".
	/// </summary>
	void NetSSetCardGroup()
	{
		if (m_UICardPlaceMain.NowCost > m_UICardPlaceMain.AllCost) {
			Singleton<GuideSystem>.Instance.OnEvent (GuideEvent.LackOfCost,m_parentCardLoop.m_CardLoopIWrapper);

			if(m_parentCardLoop.m_bActivateGuide)
			{
				return;
			}
		}

		UISystem.Instance.StartLoading (gameObject);
		
		WWWForm fm = new WWWForm ();
		string strCardIds = "";

		// The working list is cleared and refilled from the panel's non-empty slots, so empty
		// slots are dropped.
		m_peakCard[m_NowGroupId].Clear ();
		string[] cards = m_UICardPlaceMain.GetEquipCards ();

		if (cards != null) {
			for (int i = 0; i < cards.Length; i++) {
				if (!string.IsNullOrEmpty (cards [i])) {
					if (strCardIds != "") {
						strCardIds += "_";
					}
					strCardIds += cards [i];
					m_peakCard [m_NowGroupId].Add (cards [i]);
				}
			}
		} else {
			UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
				layer.GetComponent<AlphaBox> ().Init ("ui_peakArena_pleaseConfigureCards", "dialog_sclose");
			});
			return;
		}


		string strRuneIds = "";
		
		m_peakRune[m_NowGroupId].Clear ();
		string[] rines = m_UIRunePlaceMain.GetEquipRunes ();
		
		if (rines != null) {
			for (int i = 0; i < rines.Length; i++) {
				if (!string.IsNullOrEmpty (rines [i])) {
					if (strRuneIds != "") {
						strRuneIds += "_";
					}
					strRuneIds += rines [i];
					m_peakRune [m_NowGroupId].Add (rines [i]);
				}
			}
		}

		// GroupType sends the configure screen's m_groupId entry for this index, not the index
		// itself.
		fm.AddField ("GroupType", m_groupID [m_NowGroupId]);
		fm.AddField ("CardIds", strCardIds);
		fm.AddField ("RuneIds", strRuneIds);


		// isOldDevil picks which server script receives the same form; both reply to
		// NetRSetCardGroup.
		if (!MainInterface.Instace.isOldDevil) {
			GameServer.Instance.Request ("NewBoss.php?do=SetUserCardGroup", fm, NetRSetCardGroup);
		} else {
			GameServer.Instance.Request ("bosstower.php?do=SetUserCardGroup", fm, NetRSetCardGroup);
		}
	}
	
	/// <summary>
	/// Ends the loading indicator started in NetSSetCardGroup. On success all working groups go
	/// back to the configure screen and the window closes; on failure it stays open.
	/// </summary>
	private void NetRSetCardGroup(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK (gameObject);

		if (ret.Success) {

			m_Interface.Refresh(m_peakCard,m_peakRune,m_groupID);
			
			UISystem.Instance.Backward (gameObject, null);
		}
	}

	/// <summary>
	/// Empties CardLoop and hides the detail panel and count label; runs before every list refill.
	/// </summary>
	void ClearCardsRunes()
	{
		m_parentCardLoop.Clear ();
		OnGUISeeDetails (false);
	}

	void OnGUICancel()
	{
		UISystem.Instance.Backward (gameObject, null);
	}

	void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
			SelectGroup group = layer.GetComponent<SelectGroup>();
			
			if (m_bIsEditCards)
			{
				group.AddElement("cardArrange_1",(int)Common.UICardSortType.OrderByGetTime);
				group.AddElement("cardArrange_6",(int)Common.UICardSortType.OrderByAttackUp);
				group.AddElement("cardArrange_7",(int)Common.UICardSortType.OrderByAttackDown);
				group.AddElement("cardArrange_8",(int)Common.UICardSortType.OrderByHpUp);
				group.AddElement("cardArrange_8_5",(int)Common.UICardSortType.OrderByHpDown);
				group.AddElement("cardArrange_9",(int)Common.UICardSortType.OrderByCostUp);
				group.AddElement("cardArrange_10",(int)Common.UICardSortType.OrderByCostDown);
				group.AddElement("cardArrange_2",(int)Common.UICardSortType.OrderByLevelUp);

				group.AddElement("cardArrange_3",(int)Common.UICardSortType.OrderByLevelDown);

				group.setSelectElement((int)m_eUICardSortType);
				group.ShowGroup(OnClickCardSoftElement);
			}
			else
			{
				group.AddElement("cardArrange_1",(int)Common.UIRuneSortType.OrderByGetTime);
				group.AddElement("cardArrange_11",(int)Common.UIRuneSortType.OrderByLevelDown);
				group.AddElement("cardArrange_12",(int)Common.UIRuneSortType.OrderByLevelUp);
				group.AddElement("cardArrange_4",(int)Common.UIRuneSortType.OrderByStarDown);
				group.AddElement("cardArrange_5",(int)Common.UIRuneSortType.OrderByStarUp);

				group.setSelectElement((int)m_eUIRuneSortType);
				group.ShowGroup(OnClickRuneSoftElement);
			}
		});
	}

	void OnClickCardSoftElement(int id)
	{
		if (m_bIsEditCards) 
		{
			m_eUICardSortType = (Common.UICardSortType)id;
			ReShowCardsRunes ();
		}
	}

	/// <summary>
	/// Maps the UI choice onto the data sort key. Both directions of a pair share one key, since
	/// direction comes from the loop order in setUserCardsLoop. Any other value falls back to
	/// get-time, and the field is reset to match.
	/// </summary>
	void setCardSoft()
	{
		switch (m_eUICardSortType) {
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
			m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
			break;
		}
	}

	void OnClickRuneSoftElement(int id)
	{
		if (!m_bIsEditCards) 
		{
			m_eUIRuneSortType = (Common.UIRuneSortType)id;
			ReShowCardsRunes ();
		}
	}

	/// <summary>
	/// Same mapping for runes: Level and Star pairs share a key, and any other value resets to
	/// get-time.
	/// </summary>
	void setRuneSoft()
	{
		switch (m_eUIRuneSortType) {
		case Common.UIRuneSortType.OrderByLevelDown:
		case Common.UIRuneSortType.OrderByLevelUp:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
			break;
		case Common.UIRuneSortType.OrderByStarUp:
		case Common.UIRuneSortType.OrderByStarDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
			break;
		default:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
			m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
			break;
		}
	}

	/// <summary>
	/// One star picker serves both tabs; the preselected value and the field written by
	/// OnClickStarElement follow m_bIsEditCards.
	/// </summary>
	void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
			SelectGroup group = layer.GetComponent<SelectGroup>();
			
			group.AddElement("allStartLv",(int)Common.UIStar.StarAll);
			group.AddElement("startLv_1",(int)Common.UIStar.Star1);
			group.AddElement("startLv_2",(int)Common.UIStar.Star2);
			group.AddElement("startLv_3",(int)Common.UIStar.Star3);
			group.AddElement("startLv_4",(int)Common.UIStar.Star4);
			group.AddElement("startLv_5",(int)Common.UIStar.Star5);
			
			if (m_bIsEditCards)
			{
				group.setSelectElement((int)m_eCardUIStar);
			}
			else
			{
				group.setSelectElement((int)m_eRuneUIStar);
			}
			group.ShowGroup(OnClickStarElement);
		});
	}

	void OnClickStarElement(int id)
	{
		if (m_bIsEditCards) 
		{
			m_eCardUIStar = (Common.UIStar)id;
		}
		else
		{
			m_eRuneUIStar = (Common.UIStar)id;
		}
		ReShowCardsRunes ();
	}

	/// <summary>
	/// Offers race choices on the card tab and rune property choices on the rune tab, each with its
	/// own callback.
	/// </summary>
	void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
			SelectGroup group = layer.GetComponent<SelectGroup>();
			
			if (m_bIsEditCards)
			{
				group.AddElement("all_races",(int)Common.UICardRace.RaceAll);
				group.AddElement("kindom",(int)Common.UICardRace.RaceA);
				group.AddElement("senlin",(int)Common.UICardRace.RaceB);
				group.AddElement("hell",(int)Common.UICardRace.RaceD);
				group.AddElement("manghuan",(int)Common.UICardRace.RaceC);
				group.AddElement("mozu",(int)Common.UICardRace.RaceE);
				
				group.setSelectElement((int)m_eUICardRace);
				group.ShowGroup(OnClickCardRaceElement);
			}
			else
			{
				group.AddElement("all_qua",(int)Common.UIRuneProperty.RuneAll);
				group.AddElement("g_qua",(int)Common.UIRuneProperty.RuneGold);
				group.AddElement("w_qua",(int)Common.UIRuneProperty.RuneWood);
				group.AddElement("wi_qua",(int)Common.UIRuneProperty.RuneWater);
				group.AddElement("f_qua",(int)Common.UIRuneProperty.RuneFire);
				
				group.setSelectElement((int)m_eUIRuneProperty);
				group.ShowGroup(OnClickRunePropertyElement);
			}
		});
	}

	void OnClickCardRaceElement(int id)
	{
		if (m_bIsEditCards) 
		{
			m_eUICardRace = (Common.UICardRace)id;
			ReShowCardsRunes ();
		}
	}

	void OnClickRunePropertyElement(int id)
	{
		if (!m_bIsEditCards) 
		{
			m_eUIRuneProperty = (Common.UIRuneProperty)id;
			ReShowCardsRunes ();
		}
	}

	/// <summary>
	/// Rebuilds the list for the current tab after a sort or filter change. The place panels are
	/// not touched, so equipped items stay.
	/// </summary>
	void ReShowCardsRunes()
	{
		ClearCardsRunes ();
		
		if (m_bIsEditCards) {
			setUserCardsLoop ();
		} else {
			setUserRunesLoop ();
		}
	}

	/// <summary>
	/// Callers pass template ids (CardId or RuneId), not user item ids. StarAll passes everything;
	/// otherwise the template's Star, cast to Common.UIStar, must equal the choice, and a missing
	/// template fails.
	/// </summary>
	bool isSelectStar(string userID, bool isCard)
	{
		if (isCard) {
			if (m_eCardUIStar == Common.UIStar.StarAll)
				return true;

			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (userID);
			if (card == null)
				return false;
			if (m_eCardUIStar == (Common.UIStar)card.Star)
				return true;
		} else {
			if (m_eRuneUIStar == Common.UIStar.StarAll)
				return true;

			RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID (userID);
			if (rune == null)
				return false;
			if (m_eRuneUIStar == (Common.UIStar)rune.Star)
				return true;
		}

		return false;
	}

	/// <summary>
	/// With RaceAll every card passes except templates whose Race is "98". With a specific race,
	/// the numeric Race must equal the enum value, and a missing template fails.
	/// </summary>
	bool isSelectRace(string userID)
	{
		CardData card = Singleton<CardDataBase>.Instance.GetCardForID (userID);
		if (m_eUICardRace == Common.UICardRace.RaceAll)
		{
			if(card != null && card.Race == "98")
			{
				return false;
			}
			return true;
		}
		if (card != null && int.Parse(card.Race) == (int)m_eUICardRace)
			return true;
		return false;
	}

	/// <summary>
	/// RuneAll passes every rune. Otherwise the rune's numeric Property must equal the chosen enum
	/// value, and a missing template fails.
	/// </summary>
	bool isSelectProperty(string userID)
	{
		if (m_eUIRuneProperty == Common.UIRuneProperty.RuneAll)
			return true;

		RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
		if (rune != null && int.Parse (rune.Property) == (int)m_eUIRuneProperty)
			return true;
		return false;
	}

	/// <summary>
	/// With an element selected, shows the detail panel and, for limited cards, the count label.
	/// </summary>
	void OnDragFinished()
	{
		if (m_parentCardLoop.SelectCardObj != null) 
		{
			OnGUISeeDetails (true);

			showEquipNum ();
		}
	}

	/// <summary>
	/// Hiding also hides the count label's parent, but showing does not, so showEquipNum decides
	/// when the label appears.
	/// </summary>
	public void OnGUISeeDetails(bool bShow)
	{
		m_objCardSeeDetails.SetActive (bShow);

		if (!bShow) {
			m_lavelEquipNum.transform.parent.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Only cards whose MaxInDeck is 1 or 2 show placed/limit, for example 1/2. It returns early
	/// when the selected element has no UICardElement.
	/// </summary>
	void showEquipNum()
	{
		UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement> ();
		if (element == null) 
		{
			return;
		}
		
		UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo (element.cardId);
		if (info != null) 
		{
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
			if (card != null)
			{
				if(card.MaxInDeck==1 || card.MaxInDeck == 2)
				{
					m_lavelEquipNum.transform.parent.gameObject.SetActive (true);

					int sameNum = m_UICardPlaceMain.getSameCardNum(card.CardId);

					m_lavelEquipNum.text = sameNum.ToString() + "/" + card.MaxInDeck.ToString();

				}
			}	
		}
	}

	/// <summary>
	/// Opens the details window for the selected element after checking that both the user item and
	/// its template exist, logging and returning otherwise. For cards, closing the window refreshes
	/// the element's lock display.
	/// </summary>
	async void OnGUIClickDefDetails()
	{
		if (!m_parentCardLoop.SelectCardObj) {
			return;
		}

		if (m_bIsEditCards) 
		{
			UICardElement cardElement = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
			string cardId = cardElement.cardId;

			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardElement.cardId);
			if(userCardInfo != null)
			{
				CardData card = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
				if(card == null)
				{
					DebugLog.LogError("卡牌模板"+userCardInfo.CardId+"未找到");
					return;
				}
			}
			else
			{
				DebugLog.LogError("用户卡牌"+cardElement.cardId+"未找到");
				return;
			}

			var seeDetails = await CardRuneDetailsWindow.ShowUserCard(cardId,CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
			seeDetails.onClosed +=(CardRuneDetailsWindow.ButtonType btn)=>{
				
				cardElement.updateLock();
			};
		}
			
		else
		{
			// 符文
			UIRuneElement runeElement = m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>();
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(runeElement.runeId);
			if(userRuneInfo == null)
			{
				DebugLog.LogError("用户符文"+runeElement.runeId+"未找到");
				return;
			}

			if(Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId) == null)
			{
				DebugLog.LogError("符文模板"+userRuneInfo.RuneId+"未找到");
				return;
			}

			await CardRuneDetailsWindow.ShowUserRune(runeElement.runeId,CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
		}
	}

	private SelectGroup.OnClickElement m_OnClickSoftElement;

	/// <summary>
	/// Sort and filter choices kept separately for cards and runes, so each tab keeps its own
	/// selection across tab switches.
	/// </summary>
	private Common.UICardSortType m_eUICardSortType;
	private Common.UIRuneSortType m_eUIRuneSortType;
	private Common.UIStar m_eCardUIStar;
	private Common.UIStar m_eRuneUIStar;
	private Common.UICardRace m_eUICardRace;
	private Common.UIRuneProperty m_eUIRuneProperty;

	/// <summary>
	/// Rune equip callback registered with CardLoop in setUserRunesLoop. It returns the place
	/// panel's result with no extra limit checks.
	/// </summary>
	public bool OnGUIClickRuneEquip(string id, bool isEquip)
	{
		if (isEquip) {
			return m_UIRunePlaceMain.EquipRune (id);
		}
		else {
			return m_UIRunePlaceMain.UnEquipRune (id);
		}
	}
}
