/*
 * Drives the window where the player fills card slots, rune slots and contract-card slots for a
 * card group, switching between a card mode and a rune mode. Init records the mode, the group and
 * the optional ranked-season data, then requests the player's cards or runes. A successful
 * response waits half a second, ends the loading state and walks the sorted collection through the
 * star, race or property filters. Slot contents come from the default group, or from
 * underscore-separated ID strings when the group id is the ranked-season marker. The sort and
 * filter pickers share one selection box, and each choice reruns the walk for the current mode;
 * opening the contract editor sets lockInterface until OnRefresh clears it.
 */
using UnityEngine;
using System;

public class ContractInterface : UIWindow 
{
	public UICardPlaceMain m_UICardPlaceMain ;
	public UIRunePlaceMain m_UIRunePlaceMain ;
	
	public GameObject m_objCardElement ;
	public GameObject m_objRuneElement ;

	/// <summary>
	/// When true, setEquipCardsRunes and the first walk leave out the default group's cards and
	/// runes, so a new group starts empty; NetRSetCardGroup clears it after a successful save.
	/// </summary>
	private bool m_bIsCreateNewGroud ;
	private GameObject m_LastUI ;
	/// <summary>
	/// Either a group id or the marker "RankBattleSeasion". The marker hides the group switch
	/// button and makes the slots come from the season ID strings instead of the default group.
	/// </summary>
	private string m_strNowGroupId ;

	public GameObject LastUI
	{ 
		get
		{
			return m_LastUI;
		}
		set
		{
			m_LastUI = value;
		}
	}

	public bool IsCreateNewGroud
	{ 
		set
		{
			m_bIsCreateNewGroud = value ;
		}
	}

	/// <summary>
	/// Set once a card or rune response has been handled. Together with m_bIsEditCards it lets a
	/// repeated request for the mode already shown return at once; Init clears it.
	/// </summary>
	private bool m_bLoaded = false;
	/// <summary>
	/// Screen width seen at the last layout; starting at 0 forces a layout on the first Update.
	/// </summary>
	private int m_nWidthRecord;
	private SelectGroup.OnClickElement m_OnClickSoftElement ;

	private int m_GroupType;// 契约卡配置类型 0->普通配置 1->城防配置

	private Common.UICardSortType m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
	private Common.UIRuneSortType m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
	private Common.UIStar m_eCardUIStar = Common.UIStar.UIStar_All;
	private Common.UIStar m_eRuneUIStar = Common.UIStar.UIStar_All;
	private Common.UICardRace m_eUICardRace = Common.UICardRace.UICardRace_All;
	private Common.UIRuneProperty m_eUIRuneProperty = Common.UIRuneProperty.UIRuneProperty_All;

	public ContractElement[] m_UContractElements ;

	/// <summary>
	/// True while cards are shown and false for runes; the sort and filter handlers check it so a
	/// choice only applies to the mode it was made in.
	/// </summary>
	private bool m_bIsEditCards = true;
	/// <summary>
	/// True until the first successful response is handled. While it is set, the request equips the
	/// group contents and the walk does not call FindCard or FindRune.
	/// </summary>
	private bool m_bIsFirstIn = true;
	/// <summary>
	/// Save action for ranked-season contract cards, called with the card IDs, the rune IDs and a
	/// completion action.
	/// </summary>
	private Action<string ,string, Action> m_RankBattleSeasionSaveCallBack;
	/// <summary>
	/// Underscore-separated ID lists for the ranked season; they stay empty unless Init received
	/// them.
	/// </summary>
	private string m_RankBattleSeasionCardIDs = "";
	private string m_RankBattleSeasionMutexCardIDs = "";
	private string m_RankBattleSeasionRuneIDs = "";

	public GameObject m_BtnSwitchCardGroup;//切换卡组按钮
	/// <summary>
	/// Set while the contract editor is open; OnGetUserCards ignores responses during that time and
	/// OnRefresh clears it.
	/// </summary>
	public bool lockInterface = false;


	/// <summary>
	/// Prepares both placement panels when the window loads and tells the navigation to show
	/// loading; the card panel is sized by the player's leadership value.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		m_UICardPlaceMain.Init( UserData.Instance.Info.LeaderShip );
		m_UIRunePlaceMain.Init();

	}

	/// <summary>
	/// Must run before any request: it resets m_bLoaded so the request below is not skipped, and
	/// stores the mode, group type, season data and callback that later steps read. m_bIsFirstIn is
	/// set true only after the request starts, so the equip step inside the request sees its
	/// earlier value while the delayed walk sees true.
	/// </summary>
	public void Init( bool bShowCards ,string nowGroupId,int type,string card_ids="",string mutex_card_ids = "",string rune_ids = "",Action<string,string,System.Action> action = null)
	{
		m_bLoaded = false ;
		m_bIsEditCards = bShowCards;
		m_GroupType=type;
		m_RankBattleSeasionSaveCallBack = action;
		m_RankBattleSeasionCardIDs = card_ids;
		m_RankBattleSeasionRuneIDs = rune_ids;
		m_RankBattleSeasionMutexCardIDs = mutex_card_ids;
		m_strNowGroupId = nowGroupId;

		if(m_strNowGroupId == "RankBattleSeasion"){
			m_BtnSwitchCardGroup.gameObject.SetActive (false);
		}else{
			m_BtnSwitchCardGroup.gameObject.SetActive (true);
		}

		if( m_bIsEditCards )
			RequestUserCards();
		else
			RequestUserRunes();
		m_bIsFirstIn = true;
	}
		
	void RequestUserCards()
	{
		// Returns early only when cards are already loaded; a switch from runes still reloads.
		if( m_bLoaded && m_bIsEditCards)
		{
			return ;
		}
		UISystem.Instance.StartLoading( this.gameObject );

		ClearCardsRunes();
		
		m_bIsEditCards = true ;
		// Slot setup runs only before the first response, so later mode switches keep the slots as
		// they are.
		if( m_bIsFirstIn )
			setEquipCardsRunes();

		UserData.Instance.RequestUserCards ();
		
	}
	/// <summary>
	/// On a network error or failure, loading ends and the window navigates back. On success the
	/// walk is deferred by 0.5 seconds through Invoke, which finds InvokeOnGetUserCards by its name
	/// string, so renaming that method breaks the call.
	/// </summary>
	void OnGetUserCards(GameServer.Response ret)
	{
		// Responses that arrive while the contract editor is open are dropped, so they do not
		// rebuild this window behind it.
		if(lockInterface)
			return;
		
		if (ret.NetError || !ret.Success){
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject,null);
			return;
		}

		this.Invoke("InvokeOnGetUserCards", 0.5f);
	}
	
	/// <summary>
	/// Ends loading, marks the data loaded and runs the walk while m_bIsFirstIn is still true. The
	/// flag is cleared only afterwards, so the first walk skips FindCard.
	/// </summary>
	void InvokeOnGetUserCards()
	{
		UISystem.Instance.OnLoadOK( this.gameObject );
		m_bLoaded = true ;
		setUserCardsLoop();
		
		if(m_bIsFirstIn){
			m_bIsFirstIn = false;
		}
	}
	
	/// <summary>
	/// Mirror of RequestUserCards for runes: it returns early only if runes are already loaded,
	/// switches the mode flag and requests rune data.
	/// </summary>
	void RequestUserRunes()
	{
		if( m_bLoaded && !m_bIsEditCards)
		{
			return ;
		}
		UISystem.Instance.StartLoading( this.gameObject );

		ClearCardsRunes();
		
		m_bIsEditCards = false ;
		if( m_bIsFirstIn )
			setEquipCardsRunes();

		UserData.Instance.RequestUserRunes ();
	}
	/// <summary>
	/// Same failure handling as OnGetUserCards, but without the lockInterface check; success defers
	/// InvokeOnGetUserRunes by 0.5 seconds.
	/// </summary>
	void OnGetUserRunes(GameServer.Response ret)
	{
		if (ret.NetError || !ret.Success){
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject,null);
			return;
		}
		this.Invoke("InvokeOnGetUserRunes", 0.5f);
	}
	
	void InvokeOnGetUserRunes()
	{
		UISystem.Instance.OnLoadOK( this.gameObject );
		m_bLoaded = true ;
		setUserRunesLoop();

		if(m_bIsFirstIn){
			m_bIsFirstIn = false;
		}
	}

	/// <summary>
	/// Fills the card slots, the rune slots and the contract slots for the current group. The card
	/// slot limit and the level that opens the next card slot both come from the player's level.
	/// </summary>
	void setEquipCardsRunes()
	{
		int maxEquipNum = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);

		int nextCardSlotLevel=UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);

		m_UICardPlaceMain.setMaxEquipNum(maxEquipNum,nextCardSlotLevel);
		// In ranked-season mode the rune slots are fixed at 4 and both slot sets come from the
		// season ID strings. The method then returns before the level-based rune setup and
		// setContractCards.
		if(m_strNowGroupId == "RankBattleSeasion"){// 竞技场设置卡牌符文
			// 符文
			m_UIRunePlaceMain.setMaxEquipNum(4);
			// 卡牌
			string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup( UserData.Instance.Info.DefaultGroup).GetUserCardIDs (m_RankBattleSeasionCardIDs.Split ('_'),false);

			for(int i=0;i<cardIds.Length;i++){
				m_UICardPlaceMain.EquipCard(cardIds[i]);
			}
				
			// Splitting on '_' turns "12_34" into two IDs; an empty string yields one empty
			// element, which is still passed to EquipRune.
			string[] m_RankBattleSeasionRuneArr = m_RankBattleSeasionRuneIDs.Split ('_');
			for(int i=0;i<m_RankBattleSeasionRuneArr.Length;i++){
				m_UIRunePlaceMain.EquipRune(m_RankBattleSeasionRuneArr[i]);
			}

			SetRankSeasionContractCards();
			return;
		}
		else
		{
			// A new group starts with no cards equipped.
			if(!m_bIsCreateNewGroud){
				string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup( UserData.Instance.Info.DefaultGroup).GetUserCardIDs (false);

				for(int i=0;i<cardIds.Length;i++){
					m_UICardPlaceMain.EquipCard(cardIds[i]);
				}
			}
		}
		
		// The rune slot count also follows the player's level.
		maxEquipNum = UserInfo.RuneSlotThatLevel( UserData.Instance.Info.Level );
		m_UIRunePlaceMain.setMaxEquipNum(maxEquipNum);
		if(!m_bIsCreateNewGroud){
			string[] runeIds = UserData.Instance.CardGroup.GetUserCardGroup( UserData.Instance.Info.DefaultGroup).GetUserRuneIDs ();
			
			for(int i=0;i<runeIds.Length;i++){
				m_UIRunePlaceMain.EquipRune(runeIds[i]);
			}
		}
		setContractCards();
	}

	/// <summary>
	/// Fills the contract slots from the season card IDs. Slots below ContractOpenNum are unlocked
	/// and take IDs in order; the rest are locked, and only the first locked one shows the level
	/// that opens the next slot. With 5 slots, 3 open and 2 IDs, slots 0-1 get cards, slot 2 stays
	/// empty and unlocked, slot 3 shows the next level and slot 4 is only locked.
	/// </summary>
	private void SetRankSeasionContractCards(){
		int maxContractNum = UserData.Instance.ContractOpenNum;
		string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup( UserData.Instance.Info.DefaultGroup).GetUserCardIDs (m_RankBattleSeasionCardIDs.Split ('_'),true);

		bool bSetNextLevel=false;
		for (int i=0; i<m_UContractElements.Length; ++i)
		{
			if (i < maxContractNum) {
				m_UContractElements [i].setLock(false);
				if( i < cardIds.Length )
					m_UContractElements[i].setCardID(cardIds[i]);
			}else{
				m_UContractElements [i].setLock(true);
				if (!bSetNextLevel) {
					m_UContractElements [i].SetNextLevel(UserData.Instance.ContractOpenNextLevel);
					bSetNextLevel=true;
				}
			}
		}
	}
	
	/// <summary>
	/// Handed to ContractSet as its save action. It passes the new card IDs with the stored season
	/// rune IDs to the season save callback. On completion it runs the caller's action, keeps the
	/// new IDs and rebuilds the slots through OnRefresh, which also clears lockInterface.
	/// </summary>
	private void SetRankSeasionContractCardsCallback(string card_ids,System.Action call){
		m_RankBattleSeasionSaveCallBack(card_ids,m_RankBattleSeasionRuneIDs,()=>{
			if(call != null)
				call();
			m_RankBattleSeasionCardIDs = card_ids;
			OnRefresh(null);
		});
	}

	/// <summary>
	/// Same slot rules as SetRankSeasionContractCards, but the IDs come from the default group,
	/// asked with true where setEquipCardsRunes asks with false.
	/// </summary>
	void setContractCards()
	{
		int maxContractNum = UserData.Instance.ContractOpenNum;
		string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup( UserData.Instance.Info.DefaultGroup).GetUserCardIDs (true);

		bool bSetNextLevel=false;
		for (int i=0; i<m_UContractElements.Length; ++i)
		{
			if (i < maxContractNum) {
				m_UContractElements [i].setLock(false);
				if( i < cardIds.Length )
					m_UContractElements[i].setCardID(cardIds[i]);
			}else{
				m_UContractElements [i].setLock(true);
				if (!bSetNextLevel) {
					m_UContractElements [i].SetNextLevel(UserData.Instance.ContractOpenNextLevel);
					bSetNextLevel=true;
				}
			}
		}
	}
	
	/// <summary>
	/// Applies the chosen sort to the card store, then walks its IDs and passes those that match
	/// the star and race filters on to the card panel.
	/// </summary>
	void setUserCardsLoop()
	{
		setCardSoft();
		string[] ids = UserData.Instance.Cards.GetUserCardIDs();

		// For 'Down' sorts the IDs are walked from first to last, and for every other sort from
		// last to first. With 3 IDs that is 0,1,2 or 2,1,0; an empty array makes start equal end
		// in both cases, so the loop does not run.
		bool desc = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown
			|| m_eUICardSortType == Common.UICardSortType.OrderByCostDown
			|| m_eUICardSortType == Common.UICardSortType.OrderByHpDown
			|| m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;

		int start  = desc?0:(ids.Length-1);
		int end  = desc?ids.Length:-1;
		UserCardGroup cardGroup= UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
		for(int i=start;i!=end;)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo( ids[i] );
			// Unknown card IDs and those filtered out by star or race are skipped; only walks
			// after the first one call FindCard.
			if (userCardInfo != null && isSelectStar (userCardInfo.CardId, true) && isSelectRace (userCardInfo.CardId)) {
				if( m_bIsFirstIn ){
					if(!m_bIsCreateNewGroud){
						cardGroup.GetUserCardInfo(ids[i]);
					}
				}else{
					m_UICardPlaceMain.FindCard (ids [i]);
				}
			}
			if(desc){
				i++;
			}else{
				i--;
			}

		}
	}
	
	/// <summary>
	/// Rune counterpart of setUserCardsLoop. It uses the rune star and property filters, and only
	/// the level and star 'Down' sorts give a forward walk.
	/// </summary>
	void setUserRunesLoop()
	{
		setRuneSoft ();
		string[] ids = UserData.Instance.Runes.GetUserRuneIDs ();

		bool desc = m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelDown
			|| m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarDown;
		
		int start  = desc?0:(ids.Length-1);
		int end  = desc?ids.Length:-1;

		 UserCardGroup cardGroup= UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
		for(int i=start;i!=end;)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo( ids[i] );

			if(isSelectStar(userRuneInfo.RuneId,false) && isSelectProperty(userRuneInfo.RuneId))
			{
				if( m_bIsFirstIn ){
					if(!m_bIsCreateNewGroud){
						cardGroup.GetUserRuneInfo(ids[i]);
					}
				}else{
					m_UIRunePlaceMain.FindRune(ids[i] );
				}
			}
			
			if(desc){
				i++;
			}else{
				i--;
			}
		}

		// Pushes the current rune filters to every child component; RequireReceiver makes Unity
		// log an error if no component handles the message.
		gameObject.BroadcastMessage("OnGUIStar",m_eRuneUIStar,SendMessageOptions.RequireReceiver );
		gameObject.BroadcastMessage("OnGUIRuneProperty",m_eUIRuneProperty,SendMessageOptions.RequireReceiver );
	}
	
	/// <summary>
	/// Opens the contract editor and sets lockInterface first, so card responses that arrive
	/// meanwhile are ignored. In ranked-season mode the editor gets the season IDs and
	/// SetRankSeasionContractCardsCallback as its save action; otherwise it gets only the group id
	/// and type.
	/// </summary>
	void SetContract()
	{
		lockInterface = true;

		UISystem.Instance.CreateWindow("GUI/CardGroup/ContractSet", delegate(UIWindow layer) {
			ContractSet window = layer.GetComponent<ContractSet>();

			if(m_strNowGroupId == "RankBattleSeasion"){
				window.IsCreateNewGroud = false;

				window.Init (true,m_strNowGroupId,m_GroupType,m_RankBattleSeasionCardIDs, m_RankBattleSeasionMutexCardIDs,SetRankSeasionContractCardsCallback);
			}
			else{
				window.IsCreateNewGroud = false;
				
				window.Init (true,m_strNowGroupId,m_GroupType);
			}
		});
	}
	
	/// <summary>
	/// Runs when this window is shown again; it clears lockInterface and rebuilds the slots from
	/// the current group or season data.
	/// </summary>
	protected override void OnRefresh(UISystem.Navigation op)
	{
		lockInterface = false;

		ClearCardsRunes();
		setEquipCardsRunes();
	}

	/// <summary>
	/// Only a completed guide step reports anything; the three requests go out with no response
	/// handler.
	/// </summary>
	void GuideFinish_SettingCard( bool complete ){
		if (!complete) {
			return;
		}
		WWWForm form = new WWWForm();

		form.AddField("LostPoint","8");
		GameServer.Instance.Request ("user.php?do=EditLostPoint", form, null);

		form.AddField("LostPoint","9");
		GameServer.Instance.Request ("user.php?do=EditLostPoint", form, null);

		form.AddField("LostPoint","10");
		GameServer.Instance.Request ("user.php?do=EditLostPoint", form, null);
	}

    /// <summary>
    /// On success, the new-group flag is cleared and the window navigates back. If the response
    /// holds both the data key and GroupId, that id becomes the default group first. On failure it
    /// only ends loading and stays open.
    /// </summary>
    void NetRSetCardGroup(GameServer.Response ret )
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
		if ( ret.Success )
		{
			m_bIsCreateNewGroud = false ;
			if(ret.Body.Contains("data")){
				if(ret.Data.Contains("GroupId")){
					UserData.Instance.Info.DefaultGroup = ret.Data["GroupId"].ToString();
				}
			}
			UISystem.Instance.Backward(gameObject,null);
		}

		return;
    }
	
	void ClearCardsRunes()
	{
	}

	void OnGUICancel()
	{
		UISystem.Instance.Backward(gameObject,null);
	}
			
	/// <summary>
	/// Offers the sort choices for the current mode with the current one preselected; the picked
	/// value goes to the card or rune handler.
	/// </summary>
	void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",delegate(UIMessageBox layer) {
			SelectGroup window = layer.GetComponent<SelectGroup>();
			if( m_bIsEditCards)
			{
				window.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
				window.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
				window.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
				window.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
				window.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
				window.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
				window.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
				window.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
				window.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);
				
				window.setSelectElement((int)m_eUICardSortType);
				window.ShowGroup(new SelectGroup.OnClickElement(OnClickCardSoftElement));
			}else{
				window.AddElement("cardArrange_1", (int)Common.UIRuneSortType.OrderByGetTime);
				window.AddElement("cardArrange_11", (int)Common.UIRuneSortType.OrderByLevelUp);
				window.AddElement("cardArrange_12", (int)Common.UIRuneSortType.OrderByLevelDown);
				window.AddElement("cardArrange_4", (int)Common.UIRuneSortType.OrderByStarUp);
				window.AddElement("cardArrange_5", (int)Common.UIRuneSortType.OrderByStarDown);
				
				window.setSelectElement((int)m_eUIRuneSortType);
				window.ShowGroup(new SelectGroup.OnClickElement(OnClickRuneSoftElement));
			}
		});
	}

	/// <summary>
	/// Ignored unless cards are shown, so a pick made for another mode cannot change the card sort.
	/// </summary>
	void OnClickCardSoftElement(int id)
	{
		if(m_bIsEditCards)
		{
            m_eUICardSortType = (Common.UICardSortType)id;
			ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Maps each Up/Down pair onto one store sort key and leaves the direction to the walk in
	/// setUserCardsLoop. OrderByHpDown, for example, sets OrderByHp, and the walk then runs
	/// forward. Any other value falls back to get-time order and resets the field to match.
	/// </summary>
	void setCardSoft(){
		switch (m_eUICardSortType) {
		case Common.UICardSortType.OrderByAttackUp:
		case Common.UICardSortType.OrderByAttackDown:
			UserData.Instance.Cards.SetCardsSortType( CardSortType.OrderByAttack );
			break;
		case Common.UICardSortType.OrderByHpUp:
		case Common.UICardSortType.OrderByHpDown:
			UserData.Instance.Cards.SetCardsSortType( CardSortType.OrderByHp );
			break;
		case Common.UICardSortType.OrderByCostUp:
		case Common.UICardSortType.OrderByCostDown:
			UserData.Instance.Cards.SetCardsSortType( CardSortType.OrderByCost );
			break;
		case Common.UICardSortType.OrderByLevelUp:
		case Common.UICardSortType.OrderByLevelDown:
			UserData.Instance.Cards.SetCardsSortType( CardSortType.OrderByLevel );
			break;

		default:
			UserData.Instance.Cards.SetCardsSortType( CardSortType.OrderByGetTime );
			m_eUICardSortType=Common.UICardSortType.OrderByGetTime;
			break;
		}
	}
	
	/// <summary>
	/// Rune counterpart of OnClickCardSoftElement, ignored while cards are shown.
	/// </summary>
	void OnClickRuneSoftElement(int id)
	{
		if(!m_bIsEditCards)
		{
            m_eUIRuneSortType = (Common.UIRuneSortType)id;
			ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Same mapping for runes: only level and star have sort keys, and anything else falls back to
	/// get-time order.
	/// </summary>
	void setRuneSoft(){
		switch (m_eUIRuneSortType) {
		case Common.UIRuneSortType.OrderByLevelUp:
		case Common.UIRuneSortType.OrderByLevelDown:
			UserData.Instance.Runes.SetRunesSortType( RuneSortType.OrderByLevel );
			break;
		case Common.UIRuneSortType.OrderByStarUp:
		case Common.UIRuneSortType.OrderByStarDown:
			UserData.Instance.Runes.SetRunesSortType( RuneSortType.OrderByStar );
			break;
		default:
			UserData.Instance.Runes.SetRunesSortType( RuneSortType.OrderByGetTime );
			m_eUIRuneSortType=Common.UIRuneSortType.OrderByGetTime;
			break;
		}

	}
	
	/// <summary>
	/// The star choices are the same for both modes; only the preselected value and the field the
	/// result goes to depend on the mode.
	/// </summary>
	void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",delegate(UIMessageBox layer) {
			SelectGroup window = layer.GetComponent<SelectGroup>();
			window.AddElement("allStartLv", (int)Common.UIStar.UIStar_All);
			window.AddElement("startLv_1", (int)Common.UIStar.UIStar_1);
			window.AddElement("startLv_2", (int)Common.UIStar.UIStar_2);
			window.AddElement("startLv_3", (int)Common.UIStar.UIStar_3);
			window.AddElement("startLv_4", (int)Common.UIStar.UIStar_4);
			window.AddElement("startLv_5", (int)Common.UIStar.UIStar_5);

			if(m_bIsEditCards){
				window.setSelectElement((int)m_eCardUIStar);
			}else{
				window.setSelectElement((int)m_eRuneUIStar);
			}
			window.ShowGroup(new SelectGroup.OnClickElement(OnClickStarElement));
		});
	}

	/// <summary>
	/// Unlike the sort and race handlers, this applies to whichever mode is shown when the pick
	/// returns.
	/// </summary>
	void OnClickStarElement(int id)
	{
		if(m_bIsEditCards){
			m_eCardUIStar=(Common.UIStar)id;
		}else{
			m_eRuneUIStar=(Common.UIStar)id;
		}
		ReShowCardsRunes();
	}
	
	/// <summary>
	/// Cards are filtered by race and runes by element property, and each list starts with an 'all'
	/// entry.
	/// </summary>
	void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",delegate(UIMessageBox layer) {
			SelectGroup window = layer.GetComponent<SelectGroup>();
			if(m_bIsEditCards){
				window.AddElement("all_races", (int)Common.UICardRace.UICardRace_All);
				window.AddElement("kindom", (int)Common.UICardRace.UICardRace_Kindom);
				window.AddElement("senlin", (int)Common.UICardRace.UICardRace_Senlin);
				window.AddElement("hell", (int)Common.UICardRace.UICardRace_Hell);
				window.AddElement("manghuan", (int)Common.UICardRace.UICardRace_Manghuan);
				window.AddElement("mozu", (int)Common.UICardRace.UICardRace_Mozu);
				
				window.setSelectElement((int)m_eUICardRace);
				window.ShowGroup(new SelectGroup.OnClickElement(OnClickCardRaceElement));
			}else{
				window.AddElement("all_qua", (int)Common.UIRuneProperty.UIRuneProperty_All);
				window.AddElement("g_qua", (int)Common.UIRuneProperty.UIRuneProperty_Ground);
				window.AddElement("w_qua", (int)Common.UIRuneProperty.UIRuneProperty_Water);
				window.AddElement("wi_qua", (int)Common.UIRuneProperty.UIRuneProperty_Wind);
				window.AddElement("f_qua", (int)Common.UIRuneProperty.UIRuneProperty_Fire);
				
				window.setSelectElement((int)m_eUIRuneProperty);
				window.ShowGroup(new SelectGroup.OnClickElement(OnClickRunePropertyElement));
			}
		});
	}
	
	void OnClickCardRaceElement(int id)
	{
		if(m_bIsEditCards)
		{
            m_eUICardRace = (Common.UICardRace)id;
			ReShowCardsRunes();
		}
	}

	void OnClickRunePropertyElement(int id)
	{
		if(!m_bIsEditCards)
		{
            m_eUIRuneProperty = (Common.UIRuneProperty)id;
			ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Reruns only the walk for the shown mode and leaves the slots alone.
	/// </summary>
	void ReShowCardsRunes()
	{
		ClearCardsRunes();
		
		if(m_bIsEditCards)
			setUserCardsLoop();
		else
			setUserRunesLoop();
	}

	/// <summary>
	/// Star filter for either kind of ID. The 'all' value passes without a lookup, an ID without a
	/// definition fails, and otherwise the definition's star must equal the filter's numeric value.
	/// </summary>
	bool isSelectStar(string userID,bool isCard)
	{
		if( isCard ){
			if(m_eCardUIStar==Common.UIStar.UIStar_All){
				return true;
			}
			
			CardData data = Singleton<CardDataBase>.Instance.GetCardForID( userID );
			if(data==null){
				return false;
			}
			if( (int)m_eCardUIStar == data.Star ){
				return true;
			}
		}else{
			if(m_eRuneUIStar==Common.UIStar.UIStar_All){
				return true;
			}
			RuneData data =Singleton<RuneDataBase>.Instance.GetRuneForID( userID );
			if(data==null){
				return false;
			}
			if( (int)m_eRuneUIStar == data.Star ){
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Unlike the star and property filters, the 'all' race still requires a card definition, so
	/// unknown IDs never pass. Race is stored as text and parsed with int.Parse, which throws on
	/// non-numeric text.
	/// </summary>
	bool isSelectRace(string userID)
	{
		CardData data = Singleton<CardDataBase>.Instance.GetCardForID( userID );
		if(m_eUICardRace == Common.UICardRace.UICardRace_All){
			return data!=null;
		}else if (data!=null && int.Parse(data.Race) == (int)m_eUICardRace)
		{
			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// The 'all' property passes without a lookup. Otherwise the rune definition's Property text is
	/// parsed and compared with the filter's numeric value.
	/// </summary>
	bool isSelectProperty(string userID)
	{
		if(m_eUIRuneProperty == Common.UIRuneProperty.UIRuneProperty_All){
			return true;
		}
		
		RuneData data = Singleton<RuneDataBase>.Instance.GetRuneForID( userID );
		if( data != null && int.Parse(data.Property) == (int)m_eUIRuneProperty)
		{
			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Equips or unequips a rune on the rune panel and returns that panel's result.
	/// </summary>
	public bool OnGUIClickRuneEquip(string id,bool isEquip)
	{
		if (isEquip) {
			return m_UIRunePlaceMain.EquipRune(id);
		} else {
			return m_UIRunePlaceMain.UnEquipRune(id);
		}
	}

	/// <summary>
	/// Lays out the panels only when the screen width changes, and the height-to-width ratio picks
	/// the scale. 1280x720 gives 0.5625, so the scale is 1; 1024x768 gives 0.75, so it is 0.9.
	/// </summary>
	void Update()
	{
		base.Update ();
		if(Screen.width == m_nWidthRecord){
			return;
		}
		m_nWidthRecord = Screen.width;
		
		float rate = Screen.height / (float)Screen.width;
		rate = rate > 0.59375f?0.9f:1;
		m_UICardPlaceMain.ChangeLayout(rate);
		m_UIRunePlaceMain.ChangeLayout (rate);
  	}

	/// <summary>
	/// Builds the group picker. At level 11 and above a highlighted defense entry comes first, with
	/// -1 as its id when no defense group exists; then every group follows by name, with its id
	/// parsed as an int. The default group is preselected, so group IDs must be numeric.
	/// </summary>
	public void OnGUIShowCardGroupChg()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",delegate(UIMessageBox layer) {
			SelectGroup window = layer.GetComponent<SelectGroup>();
			window.ShowChangeName(true);
			if(UserData.Instance.Info.Level >= 11){
				int id = string.IsNullOrEmpty(UserData.Instance.CardGroup.defenseGroupId)?-1:int.Parse(UserData.Instance.CardGroup.defenseGroupId);
				window.AddElement( UserCardGroups.defenseGroupNameId, id, true ,new Color(255 / 255f, 170 / 255f, 45 / 255f, 255 / 255f));
			}
				
			string[] ids = UserData.Instance.CardGroup.GetUserCardGroupIDs();
			for(int i=0;i<ids.Length;++i)
			{
				var group = UserData.Instance.CardGroup.GetUserCardGroup( ids[i] );
				window.AddElement( group.Name, int.Parse( ids[i] ),false );
			}
			
			int groupCount = UserInfo.CardGroupNumThatLevel(UserData.Instance.Info.Level);
			
			
			window.setSelectElement( int.Parse ( UserData.Instance.Info.DefaultGroup ));
			window.ShowGroup(new SelectGroup.OnClickElement(OnClickCardGroupChg));
		});
	}
	
	/// <summary>
	/// Id -1 or the defense group id makes this a defense configuration (type 1); any other id
	/// makes it a normal one.
	/// </summary>
	void OnClickCardGroupChg(int id)
	{
		if(id == -1 ||(!string.IsNullOrEmpty(UserData.Instance.CardGroup.defenseGroupId) && id == int.Parse(UserData.Instance.CardGroup.defenseGroupId))){
			m_GroupType=1;
		}
		else
		{
		m_GroupType=0;
		}

		// A group known locally becomes the default on the server, and only a successful reply
		// switches the window to it and rebuilds the slots. For an unknown defense group, a notice
		// says the chosen group has no cards and cards must be set up before contract cards. An
		// unknown normal group does nothing.
		if(UserData.Instance.CardGroup.GetUserCardGroup(id.ToString())!=null)
		{
			UISystem.Instance.StartLoading( this.gameObject );
			WWWForm form = new WWWForm();
			form.AddField("GroupId", id);
			GameServer.Instance.Request ("card.php?do=SetDefalutGroup", form, delegate(GameServer.Response ret) {
				UISystem.Instance.OnLoadOK( this.gameObject );
				if (ret.Success)
				{
					m_strNowGroupId = id.ToString();
					UserData.Instance.Info.DefaultGroup = id.ToString ();
					ClearCardsRunes();
					setEquipCardsRunes();
				}
				return;
			});
		}else{
			if(m_GroupType == 1){
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
					AlphaBox msgbox = layer.GetComponent<AlphaBox>();
					msgbox.Init("", "dialog_sclose");
					msgbox.setInfoText("您选的卡组中没有配置卡牌，请先去配置卡牌后在配置契约卡");
					msgbox.SetCallback((int ret)=>{
					});
				});
			}
		}
	}

	
	
	
	
}
