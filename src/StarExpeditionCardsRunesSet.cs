/*
 * Runs a Unity window where the player picks the cards and runes for a star-expedition lineup and
 * then saves it. The window fetches the player's card group from the server, filters and orders it
 * locally, and lists either cards or runes in a scrolling CardLoop. Equipped items go into the
 * UICardPlaceMain and UIRunePlaceMain slot panels. The tempCards and tempRunes snapshots carry
 * unsaved picks across each reload caused by a sort, filter, season or mode change, so these lines
 * need a server round trip. Dead cards cannot be equipped until a paid revive request succeeds.
 * SetUserCardGroup sends the final slots as underscore-joined id lists.
 */
using UnityEngine;
using static Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using System;
using DG.Tweening;

/// <summary>
/// Each filter or sort change clears the loop and fetches the group again instead of re-sorting
/// what is on screen. Equip state from that fetch is then overridden by the snapshots.
/// </summary>
public class StarExpeditionCardsRunesSet : UIWindow
{
    public UICardPlaceMain      m_UICardPlaceMain;
    public UIRunePlaceMain      m_UIRunePlaceMain;
    public GameObject           m_objCardElement;
	public GameObject 			m_objRuneElement;
	public GameObject 			m_objCardSeeDetails;
	public CardLoop 			m_parentCardLoop;
    /// <summary>
    /// Shows "equipped/limit" for cards whose MaxInDeck is 1 or 2. Its parent object is hidden
    /// whenever the details panel closes.
    /// </summary>
    public UILabel m_lavelEquipNum;
    public GameObject deathOnStarExpedition;
    public GameObject reliveConst;
    public GameObject reliveFree;
    /// <summary>
    /// Revive price taken from the server's reviviExpand field. ReLive subtracts it from the local
    /// Cash after a successful revive.
    /// </summary>
    int in_reliveConst = 0;
    /// <summary>
    /// Alive/dead records for the cards in the current card view. They are rebuilt on each card
    /// load and checked by OnGUIClickCardEquip.
    /// </summary>
    List<card> cards = new List<card>();
    class card
    {
        public string id;
        public bool isalive;
    }
    /// <summary>
    /// Cleared after a successful save; otherwise only written through IsCreateNewGroud.
    /// </summary>
    bool                        m_bIsCreateNewGroud = false;
    GameObject                  m_LastUI = null;
	bool						m_bIsShowCards = true;
	/// <summary>
	/// Group id passed to Init. It is set after the fetch has already started.
	/// </summary>
	string						m_strNowGroupId;
    bool                        m_bLoaded = false;
    /// <summary>
    /// Screen width already laid out. It starts at 0, so the first Update always runs the layout.
    /// </summary>
    int                         m_nWidthRecord = 0;
	
    SelectGroup.OnClickElement  m_OnClickSoftElement;
	
	int							m_GroupType;

    Common.UICardSortType       m_eUICardSortType;
   	/// <summary>
   	/// Rune sort and every star, race and property filter start at their "show all" or get-time
   	/// values.
   	/// </summary>
   	Common.UIRuneSortType	    m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
	Common.UIStar				m_eCardUIStar = Common.UIStar.AllStar;
    Common.UIStar               m_eRuneUIStar = Common.UIStar.AllStar;
	Common.UICardRace			m_eUICardRace = Common.UICardRace.AllRace;
    Common.UIRuneProperty       m_eUIRuneProperty = Common.UIRuneProperty.AllProper;
    /// <summary>
    /// Cards of the last card load, in comparer order; its length equals the server data count.
    /// </summary>
    List<UserCardInfo>          sortlist;
    /// <summary>
    /// Snapshot of the equipped card slots. Null means the next load takes equip state from the
    /// server's "fight" flags. Non-null means the snapshot alone decides which cards count as
    /// equipped.
    /// </summary>
    string[]                    tempCards;
    /// <summary>
    /// Same role as tempCards, for rune slots.
    /// </summary>
    string[]                    tempRunes;
    bool m_bIsFirstIn = true;
    /// <summary>
    /// Wires the loop and both slot panels before any data arrives. It clears both snapshots so a
    /// freshly opened window starts from the server's saved lineup. It also shows the name of the
    /// season stored under key m_eSelectSeasion.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
        this.m_parentCardLoop.onFinished = OnDragFinished;
        // Card slots are sized by the player's leadership value.
        m_UICardPlaceMain.Init(UserData.Instance.Info.LeaderShip);
        m_UICardPlaceMain.onClick = this.OnGUIClickEquipedCard;
        m_UIRunePlaceMain.Init();
        m_UIRunePlaceMain.onClick = this.OnGUIClickEquipedRune;

        tempCards = null;
        tempRunes = null;
        m_stringSeasionSelectName.text = CardDataBase.Instance.m_SeasionCardNames[m_eSelectSeasion];
    }
	
	/// <summary>
	/// Sets the view mode and hides the details panel, then starts the fetch. bShowCards true lists
	/// cards; false lists runes.
	/// </summary>
	public void Init( bool bShowCards ,string nowGroupId,int type)
	{
       
		m_bIsShowCards = bShowCards;
		m_GroupType = type;
		OnGUISeeDetails( false );
		RequestUserCards();
		m_strNowGroupId = nowGroupId;
    }
	
	/// <summary>
	/// Shared reload path for Init, every filter or sort change, and mode switches. It clears the
	/// loop, sets slot counts from the player's level while m_bIsFirstIn is set, and posts
	/// GetUserCardGroup. The spinner started here is stopped in NetRSelectCards.
	/// </summary>
	void RequestUserCards()
	{
		UISystem.Instance.StartLoading( gameObject );
        ClearCardsRunes();

        if (m_bIsFirstIn)
        {
            setEquipCardsRunes();
        }
		WWWForm post = new WWWForm ();
		GameServer.Instance.Request ("pve.php?do=GetUserCardGroup", post, NetRSelectCards);
    }
	
	/// <summary>
	/// On a network or server failure the whole window is closed rather than shown empty. Otherwise
	/// the list for the current mode is built. Both arrays are passed because each builder also
	/// restores equip state for the other kind of item.
	/// </summary>
	void NetRSelectCards(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK( gameObject );
		
		if(ret.NetError || !ret.Success)
    	{
			UISystem.Instance.Backward(this.gameObject,null);
    		return;
    	}
		if( m_bIsShowCards )
		{
			setUserCardsLoop( ret.Body["data"],ret.Body["runeData"] );
		}
		else
		{
			setUserRunesLoop( ret.Body["runeData"],ret.Body["data"] );
		}
        // The revive price label shows the raw field text. The integer is parsed for the later
        // Cash deduction, so a non-numeric value throws here. When the field is absent the label
        // shows "0" but in_reliveConst keeps its previous value.
        if (ret.Body.Contains("reviviExpand") && ret.Body["reviviExpand"].ToJson() != null)
        {
            this.reliveConst.GetComponent<UILabel>().text = ret.Body["reviviExpand"].ToString();
            in_reliveConst = int.Parse(ret.Body["reviviExpand"].ToString());
        }
        else
        {
            this.reliveConst.GetComponent<UILabel>().text = "0";
        }
    }

    [Obsolete("This property is duplicated with Ixratra", true)]
    void InvokeOnGetUserCards()
    {
    }

  

    [Obsolete("This property is duplicated with Ixratra", true)]
    void OnGetUserRunes(GameServer.Response ret)
    {
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(this.gameObject, null);
            return;
        }
        UISystem.Instance.OnLoadOK(gameObject);
        
    }

    [Obsolete("This property is duplicated with Ixratra", true)]
    void InvokeOnGetUserRunes()
    {
        UISystem.Instance.OnLoadOK(gameObject);
    }

    /// <summary>
    /// Slot limits come from the player's level. The card panel is also told the level that opens
    /// the next slot, presumably for display.
    /// </summary>
    void setEquipCardsRunes()
    {
        var cardnum = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
        var nextcardlv = UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);
        m_UICardPlaceMain.setMaxEquipNum(cardnum, nextcardlv);
        var runenum = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level);
        m_UIRunePlaceMain.setMaxEquipNum(runenum);
    }

    /// <summary>
    /// Builds the card list in four steps. Server entries are mapped to UserCardInfo and ordered by
    /// the chosen comparer, then walked from one end. Cards failing the star, race or season filter
    /// are skipped, and the others are added to the loop with their alive flag. Card equip state is
    /// then settled from the snapshot or the server flags, and rune equip state is settled the same
    /// way without adding runes to the loop.
    /// </summary>
    void setUserCardsLoop( JsonData data,JsonData runedata )
    {
        // A new handler is added with += on every card load.
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);
        m_parentCardLoop.OnSelectCardChange += M_parentCardLoop_OnSelectCardChange;

        sortlist = new List<UserCardInfo>();
        for (var i = 0; i < data.Count; i++)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(data[i]["UserCardId"].ToString());
            sortlist.Add(info);
        }
        // Up and Down sorts share one comparer. Only the direction of the walk below tells them
        // apart.
        sortlist = setCardSoft(sortlist);
        cards.Clear();

        // Only the four "Up" sort types walk forward. OrderByGetTime and every "Down" type walk
        // backward.
        bool isLargerSort = (m_eUICardSortType == Common.UICardSortType.OrderByAttackUp || m_eUICardSortType == Common.UICardSortType.OrderByCostUp
            || m_eUICardSortType == Common.UICardSortType.OrderByHpUp || m_eUICardSortType == Common.UICardSortType.OrderByLevelUp);
        if (!data.IsArray)
        {
            return;
        }

        // sortlist is in ascending order: the "Up" sorts walk it from index 0 upward, the others from
        // the end downward, so one comparer-sorted list serves both directions; end is the first
        // index past the walk.
        int increse = (isLargerSort ? 0 : data.Count - 1);
        // Example with 3 entries: an Up sort visits indexes 0, 1, 2 and stops at 3; any other sort
        // visits 2, 1, 0 and stops at -1.
        int end = (isLargerSort ? data.Count : -1);

        //恢复上次的选中状态
        if (tempCards != null)
        {
            // Null slots are skipped. Ids already in a slot are not equipped twice, so running
            // this on every reload is harmless.
            for (int i = 0; i < tempCards.Length; i++)
            {
                if (tempCards[i] != null)
                {
                    if (!m_UICardPlaceMain.FindCard(tempCards[i]))
                    {
                        m_UICardPlaceMain.EquipCard(tempCards[i]);
                    }
                }
            }
        }

        increse = (isLargerSort ? 0 : data.Count - 1);
        while (increse != end)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(sortlist[increse].UserCardId);
            // Filtered-out cards still have to move the index before continue, or the loop would
            // never end.
            if (!isSelectStar(info.CardId, true) || !isSelectRace(info.CardId)|| !IsSelectSeasion(info.BaseCard.SeasonCard))
            {
                if (isLargerSort)
                {
                    increse++;
                }
                else
                {
                    increse--;
                }
                continue;
            }

            // The matching server entry is found by id because sortlist order differs from data
            // order. This costs one scan of data per shown card.
            for (var i = 0; i < data.Count; i++)
            {
                if (data[i]["UserCardId"].ToString() == sortlist[increse].UserCardId)
                {
                    // A missing "fight" field counts as not equipped. Only the exact string "1"
                    // counts as equipped or alive.
                    bool cardIsFight = (data[i].Contains("fight") ? (data[i]["fight"].ToString() == "1" ? true : false) : false);

                    // Once a snapshot exists it overrides the server. A card the player unequipped
                    // stays unequipped after a filter reload even though the server still says
                    // "fight".
                    if (tempCards != null)
                    {
                        if (tempCards.Contains(sortlist[increse].UserCardId))
                        {
                            cardIsFight = true;
                        }
                        else
                        {
                            cardIsFight = false;
                        }
                    }

                    m_parentCardLoop.addCardElement(sortlist[increse].UserCardId, sortlist[increse].Level, cardIsFight, (data[i]["alive"].ToString() == "1" ? true : false));
                    // This record is what later blocks equipping a dead card.
                    cards.Add(new card() { id = sortlist[increse].UserCardId, isalive = (data[i]["alive"].ToString() == "1" ?  true:  false ) });
                    if (cardIsFight && !m_UICardPlaceMain.FindCard(sortlist[increse].UserCardId))
                    {
                        m_UICardPlaceMain.EquipCard(sortlist[increse].UserCardId);
                    }
                    break;
                }
            }
            if (isLargerSort)
            {
                increse++;
            }
            else
            {
                increse--;
            }
        }
        //保存当前选中状态
        if (tempCards == null)
        {
            tempCards = m_UICardPlaceMain.GetEquipCards();
        }
        //恢复上次的选中状态
        if (tempRunes != null)
        {
            for (int i = 0; i < tempRunes.Length; i++)
            {
                if (tempRunes[i] != null)
                {
                    if (!m_UIRunePlaceMain.FindRune(tempRunes[i]))
                    {
                        m_UIRunePlaceMain.EquipRune(tempRunes[i]);
                    }
                }
            }
        }

        // Runes are not shown in card mode, but their slots still have to match the snapshot or
        // the server.
        for ( var i = 0; i < runedata.Count; i ++)
        {
            string runeID = runedata[i]["UserRuneId"].ToString();
            bool runeIsFight = (runedata[i].Contains("fight") ? (runedata[i]["fight"].ToString() == "1" ? true : false) : false);

            if (tempRunes != null)
            {
                if (tempRunes.Contains(runeID))
                {
                    runeIsFight = true;
                }
                else
                {
                    runeIsFight = false;
                }
            }
            if (runeIsFight && !m_UIRunePlaceMain.FindRune(runeID))
            {
                m_UIRunePlaceMain.EquipRune(runeID);
            }
        }
        //保存当前选中状态
        if (tempRunes == null)
        {
            tempRunes = m_UIRunePlaceMain.GetEquipRunes();
        }

        // Children are told the current filter values so their buttons can show them after the
        // rebuild.
        m_parentCardLoop.Recenter( true );
		gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar);
        gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace);
    }

    void M_parentCardLoop_OnSelectCardChange(GameObject obj)
    {
        if (obj != null)
        {
            if (m_bIsShowCards)
            {
                bool isalive =  obj.GetComponent<UICardElement>().isalive;
            }
        }
    }

    /// <summary>
    /// Rune-mode counterpart of setUserCardsLoop. The sort is applied inside UserData, and the ids
    /// come back from GetUserRuneIDs in that order. Runes are always added as alive, and cards are
    /// settled into their slots from cardsdata without being listed.
    /// </summary>
    void setUserRunesLoop(JsonData data,JsonData cardsdata)
	{
        // The loop's equip callback becomes the rune handler, so a tap on an element equips a rune
        // instead of a card.
        m_parentCardLoop.Init(OnGUIClickRuneEquip, OnGUISeeDetails);
        setRuneSoft();
		string[] runeIds = UserData.Instance.Runes.GetUserRuneIDs();
		// Only LevelUp and StarUp walk forward; every other rune sort walks from the last id down.
		bool isLargerSort = ( m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelUp || m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarUp );

        if (tempRunes != null)
        {
            for (int i = 0; i < tempRunes.Length; i++)
            {
                Debug.Log("tempRunes===idx==" + i.ToString() + " runeid===" + tempRunes[i]);
                if (tempRunes[i] != null)
                {
                    if (!m_UIRunePlaceMain.FindRune(tempRunes[i]))
                    {
                        m_UIRunePlaceMain.EquipRune(tempRunes[i]);
                    }
                }
               
            }
        }

        // Runes use the same two-way walk, over the ascending id order that setRuneSoft sets in UserData.
        int increse = ( isLargerSort ? 0 : runeIds.Length - 1 );
		int end = ( isLargerSort ? runeIds.Length : -1 );
       
		while( increse != end )
		{
			UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(runeIds[increse]);
			if( !isSelectStar( info.RuneId, false ) || !isSelectProperty( info.RuneId ) )
			{
				if( isLargerSort )
				{
					increse++;
				}
				else
				{
					increse--;
				}
				continue;
			}
			string runeID = runeIds[increse];
            // The fight flag is read from the server entry at the same position as the local id.
            // The server's runeData must therefore match GetUserRuneIDs in both order and length.
            bool runeIsFight = (data[increse].Contains("fight") ? (data[increse]["fight"].ToString() == "1" ? true : false) : false);
            if (tempRunes != null)
            {
                if (tempRunes.Contains(runeID))
                {
                    runeIsFight = true;
                }
                else
                {
                    runeIsFight = false;
                }
            }
				
				
            // Runes have no death state, so the alive argument is always true.
            m_parentCardLoop.addCardElement(runeID, info.Level, runeIsFight, true);
					if (runeIsFight && !m_UIRunePlaceMain.FindRune(runeID))
					{
						m_UIRunePlaceMain.EquipRune(runeID);
					}

            if (isLargerSort)
			{
				increse++;
			}
			else
			{
				increse--;
			}
		}

        //保存当前选中状态
        if (tempRunes == null)
        {
            tempRunes = m_UIRunePlaceMain.GetEquipRunes ();
        }

        //恢复上次的选中状态
        if (tempCards != null)
        {
            for (int i = 0; i < tempCards.Length; i++)
            {
                if( tempCards[i] != null)
                {
                    if (!m_UICardPlaceMain.FindCard(tempCards[i]))
                    {
                        m_UICardPlaceMain.EquipCard(tempCards[i]);
                    }
                }
            }
        }

        for ( var i = 0; i < cardsdata.Count; i ++)
        {
            string cardID = cardsdata[i]["UserCardId"].ToString();
            bool cardIsFight = (cardsdata[i].Contains("fight") ? (cardsdata[i]["fight"].ToString() == "1" ? true : false) : false);

            if (tempCards != null)
            {
                if (tempCards.Contains(cardID))
                {
                    cardIsFight = true;
                }
                else
                {
                    cardIsFight = false;
                }
            }

            if (cardIsFight && !m_UICardPlaceMain.FindCard(cardID))
            {
                m_UICardPlaceMain.EquipCard(cardID);
            }
        }
        //保存当前选中状态
        if (tempCards == null)
        {
            tempCards = m_UICardPlaceMain.GetEquipCards();
        }

        // Recenter receives false in rune mode and true in card mode.
        m_parentCardLoop.Recenter( false );
        gameObject.BroadcastMessage("OnGUIStar", m_eRuneUIStar);
        gameObject.BroadcastMessage("OnGUIRuneProperty", m_eUIRuneProperty);
    }
	
	/// <summary>
	/// Saves the slots. If the equipped cost is over the limit, a LackOfCost guide event fires. The
	/// save is skipped only while the loop's guide is active; otherwise it goes ahead even when
	/// over cost.
	/// </summary>
	void NetSSetCardGroup()
	{
        if (m_UICardPlaceMain.NowCost > m_UICardPlaceMain.AllCost)
        {
            GuideSystem.Instance.OnEvent(GuideEvent.LackOfCost, m_parentCardLoop.m_CardLoopIWrapper);
            if (m_parentCardLoop.m_bActivateGuide)
            {
                return;
            }
        }
		WWWForm post = new WWWForm ();
		// Ids are joined with '_' and the last separator is trimmed, skipping empty slots.
		// Example: slots ["12", "", "40"] become "12_40_" and are sent as "12_40".
		StringBuilder IdStr = new StringBuilder();
        string[] cards = m_UICardPlaceMain.GetEquipCards();
        if (cards != null)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                if (string.IsNullOrEmpty(cards[i])) continue;
                IdStr.Append(cards[i] + "_");
            }
        }

        StringBuilder IdStr1 = new StringBuilder();

        string[] runes = m_UIRunePlaceMain.GetEquipRunes();
		if( runes != null )
		{
			for( int i = 0 ; i < runes.Length ; i++ )
			{
                if (string.IsNullOrEmpty(runes[i])) continue;
                IdStr1.Append(runes[i] + "_");
			}
		}
		post.AddField("CardIds",IdStr.ToString().TrimEnd('_'));
		post.AddField("RuneIds",IdStr1.ToString().TrimEnd('_'));

        GameServer.Instance.Request ("/pve.php?do=SetUserCardGroup", post, NetRSetCardGroup);
	}
	
    /// <summary>
    /// Only success closes the window and asks the parent to reload its expedition data. On failure
    /// the window stays open with the picks still set.
    /// </summary>
    void NetRSetCardGroup(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK( gameObject );
        if( ret.Success )
        {
            m_bIsCreateNewGroud = false;
            UISystem.Instance.Backward(this.gameObject, null);
			transform.parent.BroadcastMessage("RequestStarExpeditionData");
        }
    }
	

	/// <summary>
	/// Hiding the details panel here keeps it from showing an element the clear just removed.
	/// </summary>
	void ClearCardsRunes()
	{
		m_parentCardLoop.Clear();
		OnGUISeeDetails( false );
	}
	
	/// <summary>
	/// Fills the shared select box with the sort types for the current mode and marks the active
	/// one. The chosen id comes back to the card or rune handler.
	/// </summary>
	void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
		    SelectGroup info = layer.GetComponent<SelectGroup>();
			if( m_bIsShowCards )
			{
				info.AddElement("cardArrange_1",(int)Common.UICardSortType.OrderByGetTime);
				info.AddElement("cardArrange_6",(int)Common.UICardSortType.OrderByAttackUp);
				info.AddElement("cardArrange_7",(int)Common.UICardSortType.OrderByAttackDown);
				info.AddElement("cardArrange_8",(int)Common.UICardSortType.OrderByHpUp);
                info.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                info.AddElement("cardArrange_9",(int)Common.UICardSortType.OrderByCostUp);
				info.AddElement("cardArrange_10",(int)Common.UICardSortType.OrderByCostDown);
                info.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
				info.AddElement("cardArrange_3",(int)Common.UICardSortType.OrderByLevelDown);

                info.setSelectElement( (int)m_eUICardSortType);
				info.ShowGroup( OnClickCardSoftElement );
				return;
			}
			else
			{
				info.AddElement("cardArrange_1",(int)Common.UIRuneSortType.OrderByGetTime);
				info.AddElement("cardArrange_11",(int)Common.UIRuneSortType.OrderByLevelUp);
				info.AddElement("cardArrange_12",(int)Common.UIRuneSortType.OrderByLevelDown);
				info.AddElement("cardArrange_4",(int)Common.UIRuneSortType.OrderByStarUp);
				info.AddElement("cardArrange_5",(int)Common.UIRuneSortType.OrderByStarDown);

				info.setSelectElement((int)m_eUIRuneSortType);
				info.ShowGroup( OnClickRuneSoftElement );
				return;
			}
		});
	}
	
	/// <summary>
	/// The mode check discards a pick if the view was switched while the box was open.
	/// </summary>
	void OnClickCardSoftElement(int id)
	{
		if( m_bIsShowCards )
		{
			m_eUICardSortType = (Common.UICardSortType)id;
			ReShowCardsRunes();
		}
	}
	
	/// <summary>
	/// Copies the list into a SortList built with the chosen comparer, then back into the same list
	/// object in that order. Up and Down variants share a comparer. Any other type, OrderByGetTime
	/// included, falls to default: the list is ordered by the attack comparer and the sort type is
	/// reset to OrderByGetTime.
	/// </summary>
	List<UserCardInfo> setCardSoft( List<UserCardInfo> sortlist)
	{
        SortList<UserCardInfo> sortUserCardInfos;
        switch ( m_eUICardSortType )
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                sortUserCardInfos = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                for (int i =0; i < sortlist.Count; i++)
                {
                    sortUserCardInfos.Add(sortlist[i]);
                }
                sortlist.Clear();
                for (int i = 0; i < sortUserCardInfos.Count; i++)
                {
                    sortlist.Add(sortUserCardInfos[i]);
                }
                return sortlist;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                sortUserCardInfos = new SortList<UserCardInfo>(new UserCardInfo.ComparerByHp());
                for (int i = 0; i < sortlist.Count; i++)
                {
                    sortUserCardInfos.Add(sortlist[i]);
                }
                sortlist.Clear();
                for (int i = 0; i < sortUserCardInfos.Count; i++)
                {
                    sortlist.Add(sortUserCardInfos[i]);
                }
                return sortlist;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                sortUserCardInfos = new SortList<UserCardInfo>(new UserCardInfo.ComparerByCost());
                for (int i = 0; i < sortlist.Count; i++)
                {
                    sortUserCardInfos.Add(sortlist[i]);
                }
                sortlist.Clear();
                for (int i = 0; i < sortUserCardInfos.Count; i++)
                {
                    sortlist.Add(sortUserCardInfos[i]);
                }
                return sortlist;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                sortUserCardInfos = new SortList<UserCardInfo>(new UserCardInfo.ComparerByLevel());
                for (int i = 0; i < sortlist.Count; i++)
                {
                    sortUserCardInfos.Add(sortlist[i]);
                }
                sortlist.Clear();
                for (int i = 0; i < sortUserCardInfos.Count; i++)
                {
                    sortlist.Add(sortUserCardInfos[i]);
                }
                return sortlist;
            default:
                sortUserCardInfos = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                for (int i = 0; i < sortlist.Count; i++)
                {
                    sortUserCardInfos.Add(sortlist[i]);
                }
                sortlist.Clear();
                for (int i = 0; i < sortUserCardInfos.Count; i++)
                {
                    sortlist.Add(sortUserCardInfos[i]);
                }
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                return sortlist;
        }
    }
	/// <summary>
	/// The chosen rune sort is applied only in rune mode and always triggers a full reload.
	/// </summary>
	void OnClickRuneSoftElement( int id )
	{
		if( !m_bIsShowCards )
		{
			m_eUIRuneSortType = (Common.UIRuneSortType)id;
			ReShowCardsRunes();
		}
	}
	
	/// <summary>
	/// Maps the window's rune sort onto the shared UserData rune sort, which decides the order
	/// GetUserRuneIDs returns. Ascending and descending map to the same type; direction is handled
	/// by the walk in setUserRunesLoop. Unlisted values reset the window's choice to
	/// OrderByGetTime.
	/// </summary>
	void setRuneSoft()
	{
		switch( m_eUIRuneSortType )
		{
		case Common.UIRuneSortType.OrderByLevel:
		case Common.UIRuneSortType.OrderByLevelDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
			break;
		case Common.UIRuneSortType.OrderByStar:
		case Common.UIRuneSortType.OrderByStarDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
			break;
		default:
			m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
			break;
		}
	}
	
	/// <summary>
	/// One star list serves both modes, but the highlighted entry comes from the active mode's own
	/// filter, so card and rune star filters stay separate.
	/// </summary>
	void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
		    SelectGroup info = layer.GetComponent<SelectGroup>();
			info.AddElement("allStartLv",(int)Common.UIStar.All);
			info.AddElement("startLv_1",(int)Common.UIStar.One);
			info.AddElement("startLv_2",(int)Common.UIStar.Two);
			info.AddElement("startLv_3",(int)Common.UIStar.Three);
			info.AddElement("startLv_4",(int)Common.UIStar.Four);
			info.AddElement("startLv_5",(int)Common.UIStar.Five);
			if( m_bIsShowCards )
			{
				info.setSelectElement( (int)m_eCardUIStar );
			}
			else
			{
				info.setSelectElement( (int)m_eRuneUIStar );
			}
			info.ShowGroup( OnClickStarElement );
		});
	}
	
	/// <summary>
	/// The id is stored only in the filter of the current mode.
	/// </summary>
	void OnClickStarElement( int id )
	{
		if( m_bIsShowCards )
		{
			m_eCardUIStar = (Common.UIStar)id;
		}
		else
		{
            m_eRuneUIStar = (Common.UIStar)id;
        }
		ReShowCardsRunes();
	}

	/// <summary>
	/// The same button filters cards by race and runes by property, depending on the mode.
	/// </summary>
	void OnGUIClickRaceProperty()
	{
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
        {
            SelectGroup info = layer.GetComponent<SelectGroup>();
            if (m_bIsShowCards)
            {
                info.AddElement("all_races", (int)Common.UICardRace.All);
                info.AddElement("kindom", (int)Common.UICardRace.Kingdom);
                info.AddElement("senlin", (int)Common.UICardRace.Senlin);
                info.AddElement("hell", (int)Common.UICardRace.Hell);
                info.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
                info.AddElement("mozu",(int)Common.UICardRace.Mozu);

                info.setSelectElement((int)m_eUICardRace);
                info.ShowGroup(OnClickCardRaceElement);
                return;
            }
            else
            {
                info.AddElement("all_qua", (int)Common.UIRuneProperty.All);
                info.AddElement("g_qua", (int)Common.UIRuneProperty.SoilProperty);
                info.AddElement("w_qua", (int)Common.UIRuneProperty.WaterProperty);
                info.AddElement("wi_qua", (int)Common.UIRuneProperty.WindProperty);
                info.AddElement("f_qua", (int)Common.UIRuneProperty.FireProperty);

                info.setSelectElement((int)m_eUIRuneProperty);
                info.ShowGroup(OnClickRunePropertyElement);
                return;
            }
		});
	}
	
	void OnClickCardRaceElement( int id )
	{
		if( m_bIsShowCards )
		{
            m_eUICardRace = (Common.UICardRace)id;
            ReShowCardsRunes();
        }
	}

	void OnClickRunePropertyElement( int id )
	{
		if( !m_bIsShowCards )
		{
            m_eUIRuneProperty = (Common.UIRuneProperty)id;
            ReShowCardsRunes();
        }
    }

	/// <summary>
	/// Every filter or sort change comes here. It costs a server round trip, and the snapshots keep
	/// unsaved slot choices through it.
	/// </summary>
	void ReShowCardsRunes()
	{
		ClearCardsRunes();
        RequestUserCards();
    }
	
	/// <summary>
	/// The "all" value passes without a lookup. Otherwise a missing template fails, and the
	/// template's star number is compared against the filter's enum value.
	/// </summary>
	bool isSelectStar( string userID, bool isCard )
	{
		if( isCard )
		{
			if( m_eCardUIStar == Common.UIStar.AllStar )
			{
				return true;
			}
			CardData cardData = CardDataBase.Instance.GetCardForID(userID);
			if( cardData == null)
			{
				return false;
			}
			if( m_eCardUIStar == (Common.UIStar)cardData.Star )
			{
				return true;
			}
		}
		else
		{
            if (m_eRuneUIStar == Common.UIStar.AllStar)
            {
				return true;
			}
			RuneData runeData = RuneDataBase.Instance.GetRuneForID(userID);
			if( runeData == null)
			{
				return false;
			}
            if (m_eRuneUIStar == (Common.UIStar)runeData.Star )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlike the star and property filters, "all races" still requires the card template to exist.
	/// Race is stored as text and parsed, so a non-numeric value throws.
	/// </summary>
	bool isSelectRace( string userID )
	{
		CardData cardData = CardDataBase.Instance.GetCardForID(userID);
		if( m_eUICardRace == Common.UICardRace.AllRace)
		{
			return cardData != null;
		}
			
		if( cardData != null && (int.Parse(cardData.Race) == (int)m_eUICardRace ) )
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// "All properties" passes without a lookup. Otherwise the template's Property text is parsed
    /// and compared with the filter's enum value.
    /// </summary>
    bool isSelectProperty(string userID)
    {
        if( m_eUIRuneProperty == Common.UIRuneProperty.AllProper)
        {
            return true;
        }
        RuneData runeData = RuneDataBase.Instance.GetRuneForID(userID);
        if( runeData != null && int.Parse(runeData.Property)  == (int)m_eUIRuneProperty)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Runs when scrolling stops. It opens the details panel and refreshes the equip count and
    /// death state for the element that ends up selected.
    /// </summary>
    void OnDragFinished()
    {

        if (m_parentCardLoop.SelectCardObj != null)
        {
            OnGUISeeDetails(true);
            showEquipNum();
        }
    }
    /// <summary>
    /// Hiding also hides the equip-count label, whose parent is shown again only by showEquipNum.
    /// </summary>
    public void OnGUISeeDetails(bool bShow)
	{
		m_objCardSeeDetails.SetActive( bShow );
        deathOnStarExpedition.SetActive(bShow);
        if (!bShow)
        {
            m_lavelEquipNum.transform.parent.gameObject.SetActive(false);
        }
	}
    /// <summary>
    /// For a card, "n/max" is shown only when the template's MaxInDeck is 1 or 2. Example: one copy
    /// of a max-2 card equipped shows "1/2". A dead card shows the death marker and the revive
    /// price. A rune element hides the death marker.
    /// </summary>
    void showEquipNum()
    {
        UICardElement cardelement = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
        if (cardelement != null)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(cardelement.cardId);
            if (info != null)
            {
                var carddata = CardDataBase.Instance.GetCardForID(info.CardId);
                if (carddata != null)
                {
                    if (carddata.MaxInDeck == 1 || carddata.MaxInDeck == 2)
                    {
                        m_lavelEquipNum.transform.parent.gameObject.SetActive(true);
                        int sameCardCount = m_UICardPlaceMain.getSameCardNum(carddata.CardId);
                        m_lavelEquipNum.text = sameCardCount.ToString() + "/" + carddata.MaxInDeck.ToString();
                    }
                }
            }
            if (!cardelement.isalive)
            {
                deathOnStarExpedition.SetActive(true);
                reliveConst.SetActive(true);
            }
            else
            {
                deathOnStarExpedition.SetActive(false);
            }
            
        }
        else
        {
            if (m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>())
            {
                deathOnStarExpedition.SetActive(false);
            }   
        }
        
    }
    /// <summary>
    /// Callback the loop calls to equip or unequip a card; it returns the slot panel's result. The
    /// last record in cards with a matching id decides death. A dead card is refused, while an id
    /// with no record is allowed. Both snapshots are refreshed so the choice survives the next
    /// reload.
    /// </summary>
    public bool OnGUIClickCardEquip( string id , bool isEquip )
	{
        card found = cards.FindLast((card a) => { return a.id == id; });
        if(found != null && !found.isalive)
        {
            return false;
        }
		bool result = false;
		if( isEquip )
		{
			result = m_UICardPlaceMain.EquipCard(id);
		}
		else
		{
			result = m_UICardPlaceMain.UnEquipCard(id);
		}
        // The count label is updated even when EquipCard or UnEquipCard returned false.
        UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(id);
        if (info != null)
        {
            var carddata = CardDataBase.Instance.GetCardForID(info.CardId);
            if (carddata != null)
            {
                if (carddata.MaxInDeck == 1 || carddata.MaxInDeck == 2)
                {
                    int sameCardCount = m_UICardPlaceMain.getSameCardNum(carddata.CardId);
                    m_lavelEquipNum.text = sameCardCount.ToString() + "/" + carddata.MaxInDeck.ToString();
                }
            }
        }
        tempCards = m_UICardPlaceMain.GetEquipCards();
        tempRunes = m_UIRunePlaceMain.GetEquipRunes();
        return result;
	}
    /// <summary>
    /// Path used when a card leaves its slot from outside the loop, such as the details window or
    /// "unequip all". In card mode the loop is told, by message, to show the element as unequipped.
    /// </summary>
    void OnGUIUnEquipCard(string id)
    {
        if (OnGUIClickCardEquip(id, false))
        {
            if (m_bIsShowCards)
            {
                CardLoop.EquipStruct ES = new CardLoop.EquipStruct();
                ES.id = id;
                ES.equip = false;
                // SendMessage needs OnEquipElement on the loop object itself, while the broadcast
                // to children is optional.
                m_parentCardLoop.SendMessage("OnEquipElement",ES);
                m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
        tempCards = m_UICardPlaceMain.GetEquipCards();
        tempRunes = m_UIRunePlaceMain.GetEquipRunes();
    }

    void OnGUIUnEquipRune(string id)
    {
        if (OnGUIClickRuneEquip(id, false))
        {
            if (!m_bIsShowCards)
            {
                CardLoop.EquipStruct ES = new CardLoop.EquipStruct();
                ES.id = id;
                ES.equip = false;
                m_parentCardLoop.SendMessage("OnEquipElement", ES);
                m_parentCardLoop.BroadcastMessage("OnGUIDownRuneEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
        tempCards = m_UICardPlaceMain.GetEquipCards();
        tempRunes = m_UIRunePlaceMain.GetEquipRunes();
    }

    /// <summary>
    /// Runes skip the alive check that cards have; otherwise it matches the card callback,
    /// including the snapshot refresh.
    /// </summary>
    public bool OnGUIClickRuneEquip( string id , bool isEquip )
	{
		if( isEquip )
		{
            bool result = m_UIRunePlaceMain.EquipRune(id);
            tempCards = m_UICardPlaceMain.GetEquipCards();
            tempRunes = m_UIRunePlaceMain.GetEquipRunes();
            return result;
        }
		else
		{
            bool result =  m_UIRunePlaceMain.UnEquipRune(id);
            tempCards = m_UICardPlaceMain.GetEquipCards();
            tempRunes = m_UIRunePlaceMain.GetEquipRunes();
            return result;
        }
    }

    public GameObject LastUI
    {
        get { return this.m_LastUI; }
        set { m_LastUI = value; }
    }

    /// <summary>
    /// Write-only; the flag is read only by this class.
    /// </summary>
    public bool IsCreateNewGroud
    {
        set { this.m_bIsCreateNewGroud = value; }
    }
    /// <summary>
    /// Opens the details window for a card in a slot, with an Unequip button and the current
    /// expedition season. Closing with Unequip removes the card through OnGUIUnEquipCard, which
    /// also updates the loop.
    /// </summary>
    async void OnGUIClickEquipedCard(string cardId)
    {
        var opt = new CardRuneDetailsWindow.Options()
        {
            btnUp = CardRuneDetailsWindow.ButtonType.Unequip,
            seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season,
            spellDescSpecialMode = true
        };

      (await CardRuneDetailsWindow.ShowUserCard(cardId, opt)).onClosed += (CardRuneDetailsWindow.ButtonType btn) =>
        {
            if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
            {
                OnGUIUnEquipCard(cardId);
               
            }
        };
    }
    /// <summary>
    /// Rune version of OnGUIClickEquipedCard, for a rune sitting in a slot.
    /// </summary>
    async void OnGUIClickEquipedRune(string runeId)
    {
        var opt = new CardRuneDetailsWindow.Options()
        {
            btnUp = CardRuneDetailsWindow.ButtonType.Unequip,
            seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season,
            spellDescSpecialMode = true
        };

        (await CardRuneDetailsWindow.ShowUserRune(runeId, opt)).onClosed += (CardRuneDetailsWindow.ButtonType btn) =>
        {
            if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
            {
                OnGUIUnEquipRune(runeId);
            }
        };
    }

    /// <summary>
    /// Shows details for the element selected in the loop, without an unequip button. It stops and
    /// logs if the user item or its template is missing. For cards, closing refreshes the element's
    /// lock display.
    /// </summary>
    async void OnGUIClickDefDetails()
	{
		if( !m_parentCardLoop.SelectCardObj ) return;
		if( m_bIsShowCards )
		{
			UICardElement cardElement = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(cardElement.cardId);
            if (cardInfo == null)
            {
                DebugLog.LogError("用户卡牌" + cardElement.cardId + "未找到");
                return;
            }
            if (CardDataBase.Instance.GetCardForID(cardInfo.CardId) == null)
            {
                DebugLog.LogError("卡牌模板" + cardInfo.CardId + "未找到");
                return;
            }
            var opt = new CardRuneDetailsWindow.Options()
            {
                seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season,
                spellDescSpecialMode = true
            };

            (await CardRuneDetailsWindow.ShowUserCard(cardElement.cardId, opt)).onClosed += (CardRuneDetailsWindow.ButtonType btn) =>
            {
                cardElement.updateLock();
            };
		}
		else
		{
			UIRuneElement runeElement = m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>();
            UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(runeElement.runeId);
            if (runeInfo == null)
            {
                DebugLog.LogError("用户符文" + runeElement.runeId + "未找到");
                return;
            }
            if (RuneDataBase.Instance.GetRuneForID(runeInfo.RuneId) == null)
            {
                DebugLog.LogError("符文模板" + runeInfo.RuneId + "未找到");
                return;
            }
            var opt = new CardRuneDetailsWindow.Options()
            {
                seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season,
                spellDescSpecialMode = true
            };

            await CardRuneDetailsWindow.ShowUserRune(runeInfo, opt);
      }
    }
    
    /// <summary>
    /// Revive works only in card mode with a card selected. The server decides success in ReLive.
    /// </summary>
    void OnButtonRelive()
    {
        if (m_parentCardLoop.SelectCardObj && m_bIsShowCards)
        {
            string userCardID = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>().cardId;
            WWWForm post = new WWWForm();
            post.AddField("UserCardId", userCardID);
            GameServer.Instance.Request("pve.php?do=ReliveCard", post, ReLive);
        }
    }
    
    /// <summary>
    /// 回调：成功复活卡片
    /// </summary>
    void ReLive(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        // Status "1" means the revive took. The element and its record in cards are both marked
        // alive so it can be equipped. OnDragFinished then redraws the panel without the death
        // marker.
        if (ret.Body["status"].ToString() == "1")
        {
            var element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            element.isalive = true;
            cards.FindLast((card a) => { return a.id == element.cardId; }).isalive = true;
            OnDragFinished();
            // The cost taken off is the one stored before RefFUHUO reads the next one, so it is the
            // price of the revive just done.
            UserData.Instance.Info.Cash -= in_reliveConst;
        }

        transform.parent.BroadcastMessage("RequestStarExpeditionData");
        // The lineup is fetched again to get the next revive cost; the cost of a done revive is
        // taken off Cash locally above, not read back from the server.
        GameServer.Instance.Request("pve.php?do=GetUserCardGroup", null, RefFUHUO);
    }

    /// <summary>
    /// Refreshes the revive price after a revive. It differs from the check in NetRSelectCards only
    /// in testing ToString() instead of ToJson(). A missing field shows "0" and keeps the previous
    /// in_reliveConst.
    /// </summary>
    void RefFUHUO(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        if (ret.Body.Contains("reviviExpand") && ret.Body["reviviExpand"].ToString() != null)
        {
            this.reliveConst.GetComponent<UILabel>().text = ret.Body["reviviExpand"].ToString();
            in_reliveConst = int.Parse(ret.Body["reviviExpand"].ToString());
        }
        else
        {
            this.reliveConst.GetComponent<UILabel>().text = "0";
        }
    }
    /// <summary>
    /// Each id goes through the normal unequip path, so the loop visuals and snapshots update one
    /// by one. The loop visuals change only for the kind matching the current mode. The arrays are
    /// read before the loops start, so removals do not disturb the iteration.
    /// </summary>
    void OnClickUnequipAll()
    {
        string[] cards = m_UICardPlaceMain.GetEquipCards();
        foreach (string element in cards)
        {
            if (!string.IsNullOrEmpty(element))
            {
                OnGUIUnEquipCard(element);
            }
        }
        string[] runes = m_UIRunePlaceMain.GetEquipRunes();
        foreach (string element in runes)
        {
            if (!string.IsNullOrEmpty(element))
            {
                OnGUIUnEquipRune(element);
            }
        }
    }
    /// <summary>
    /// Both snapshots are taken before the mode flips, so the slots keep unsaved picks across the
    /// reload.
    /// </summary>
    void OnRequestUserRunes()
    {
        m_bIsShowCards = false;
        tempCards = m_UICardPlaceMain.GetEquipCards();
        tempRunes = m_UIRunePlaceMain.GetEquipRunes();
        this.RequestUserCards();
    }
    void OnRequestUserCards()
    {
        m_bIsShowCards = true;
        tempCards = m_UICardPlaceMain.GetEquipCards();
        tempRunes = m_UIRunePlaceMain.GetEquipRunes();
        this.RequestUserCards();
    }
    /// <summary>
    /// 取消编辑 
    /// </summary>
    void OnGUICancel()
    {
       UISystem.Instance.Backward(this.gameObject, null);
    }
    /// <summary>
    /// Layout is redone only when the width changes. A height/width ratio above 0.59375 shrinks the
    /// slot panels to 0.9. Example: 1280x800 gives 0.625 and a scale of 0.9, while 1920x1080 gives
    /// 0.5625 and a scale of 1.
    /// </summary>
    void Update()
    {
        base.Update();
        if (Screen.width == m_nWidthRecord) return;
        m_nWidthRecord = Screen.width;

        float scaleScreen = Screen.height / (float)Screen.width;
        scaleScreen = scaleScreen > 0.59375f ? 0.9f : 1f;

        m_UICardPlaceMain.ChangeLayout(scaleScreen);
        m_UIRunePlaceMain.ChangeLayout(scaleScreen);
    }

    /// <summary>
    /// Key into m_SeasionCardNames, starting at 0. The value -1 gets special handling in
    /// IsSelectSeasion.
    /// </summary>
    int m_eSelectSeasion;
    public UILabel m_stringSeasionSelectName;
    /// <summary>
    /// Lists every season name under its key and marks the current one.
    /// </summary>
    public void OnGUIClickSeasion()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
        {
            SelectGroup info = layer.GetComponent<SelectGroup>();
            foreach (var seasonName in CardDataBase.Instance.m_SeasionCardNames)
            {
                info.AddElement(seasonName.Value, seasonName.Key, false);
            }
            info.setSelectElement(m_eSelectSeasion);
            info.ShowGroup(OnClickSeasionElement);
           
        });
    }
    /// <summary>
    /// Choosing the season already set does nothing, which avoids a needless server reload.
    /// </summary>
    void OnClickSeasionElement(int id)
    {
        if (m_eSelectSeasion == id)
        {
            return;
        }
        m_stringSeasionSelectName.text = CardDataBase.Instance.m_SeasionCardNames[id];
        m_eSelectSeasion = id;
        ReShowCardsRunes();
    }
    //检查卡牌所属赛季 屏蔽非本赛季英雄
    bool IsSelectSeasion(string SeasonCard)
    {
        // SeasonCard is a comma list of season keys. With season -1 selected, only a card whose
        // list is exactly "0" passes. Otherwise the selected key must appear in the list.
        // Examples: "2,3" with season 3 passes; "0,2" with season -1 fails.
        List<string> seasons = new List<string>(SeasonCard.Split(','));
        if (m_eSelectSeasion == -1)
        {
            if (seasons.Count == 1 && seasons[0] == "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        if (seasons.Contains(m_eSelectSeasion.ToString()))
        {
            return true;
        }
        return false;
    }
}
