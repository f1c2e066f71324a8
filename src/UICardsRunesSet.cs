/*
 * Runs the deck-editing window, where the player picks cards and runes from one scrolling loop
 * into two equip panels, filters and sorts the loop, and saves the result. OnLoad prepares the
 * panels, and Init sets the mode and group context before requesting cards or runes. The response
 * handlers wait half a second and then build the loop. Filter and sort choices only rebuild the
 * loop from data already held. While m_bIsFirstIn is true, an item's equipped flag comes from the
 * stored default group or the rank-season ID strings; after the first build it comes from the
 * panels. Saving joins the equipped IDs with underscores and either passes them to the rank-season
 * callback or posts them to the server.
 */
using UnityEngine;
using P31RestKit;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;

public class UICardsRunesSet : UIWindow {

	/// <summary>
	/// Panel that holds the equipped cards; once the first list is built, its FindCard and
	/// GetEquipCards are what decide a card's equipped flag and what gets saved.
	/// </summary>
	public UICardPlaceMain m_UICardPlaceMain;
	/// <summary>
	/// Rune counterpart of m_UICardPlaceMain, read the same way by FindRune and GetEquipRunes.
	/// </summary>
	public UIRunePlaceMain m_UIRunePlaceMain;

	/// <summary>
	/// Its children are destroyed and recreated on every card request, in the same order as
	/// selectResult, so child index i and selectResult[i] both stand for camp id i.
	/// </summary>
	public UIGrid m_parentCampGold;		//阵营的父节点

	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;

	/// <summary>
	/// Shown after a drag ends on a selected element; hiding it through OnGUISeeDetails(false) also
	/// hides the parent of the equip-count label.
	/// </summary>
	public GameObject m_objCardSeeDetails;

	/// <summary>
	/// One scrolling loop is shared by cards and runes, and it is re-initialised with the matching
	/// equip callback on every rebuild.
	/// </summary>
	public CardLoop m_parentCardLoop;


	/// <summary>
	/// Shows "equipped/max" only for cards whose MaxInDeck is 1 or 2.
	/// </summary>
	public	UILabel m_lavelEquipNum;


	/// <summary>
	/// Decides which filters, sort type and equip callbacks apply; RequestUserCards and
	/// RequestUserRunes set it, and the filter handlers ignore choices for the other mode.
	/// </summary>
	private bool m_bIsEditCards = true;				//是否是编辑卡牌界面

	private bool m_bIsCreateNewGroud = false;		//是否新建牌组编辑

	private GameObject m_LastUI;					//上一步跳转回的界面

	/// <summary>
	/// While true, setEquipCardsRunes fills the panels from stored data, and each list item's
	/// equipped flag is read from the group rather than from the panels.
	/// </summary>
	private bool m_bIsFirstIn = true;				//是否第一次进入，若是则读取上次的保存
	/// <summary>
	/// The literal "RankBattleSeasion" switches the window to rank-season mode, which uses the
	/// three ID strings below in place of the stored group.
	/// </summary>
	private string m_strNowGroupId;				//当前编辑的牌组id

	/// <summary>
	/// Set when a list has been built; together with m_bIsEditCards it lets a request for the mode
	/// already shown return without reloading.
	/// </summary>
	private bool m_bLoaded = false;

	/// <summary>
	/// Last screen width seen by Update; starting at 0 makes the first frame always apply the
	/// layout.
	/// </summary>
	private int m_nWidthRecord = 0;

    /// <summary>
    /// Underscore-joined user card IDs passed to Init; in rank-season mode they decide which cards
    /// start out equipped.
    /// </summary>
    private string m_RankBattleSeasionCardIDs = "";
    /// <summary>
    /// Underscore-joined IDs of cards that IsRankSeasionMutexCard hides from both card lists.
    /// </summary>
    private string m_RankBattleSeasionMutexCardIDs = "";
    /// <summary>
    /// Underscore-joined rune IDs equipped on first entry in rank-season mode.
    /// </summary>
    private string m_RankBattleSeasionRuneIDs = "";
    public UIButton m_CempBtn;
    public GameObject m_CampScreening;

    // 种族阵营选中id集合
    private List<SelectCampName> selectResult = new List<SelectCampName>();

    // 阵营筛选id
    private List<string> Sort_type = new List<string>();
    #region  阵营
    // 阵营Obj
    public GameObject m_CampObj;

    #endregion

    #region 软件区域
    // 选择方式
    private SelectGroup.OnClickElement m_OnClickSoftElement;
    #endregion

    #region 阵营区域
    // 全选的贴图
    public UITexture m_tex_SelectAll;
    /// <summary>
    /// Shown in place of m_tex_SelectAll after a select-all, and toggled with it as a pair.
    /// </summary>
    public UITexture m_tex_CancelSelectAll;
    /// <summary>
    /// m_tex_NilCamp and m_tex_ShieldCamp are toggled as a pair by OnClicknilCamp.
    /// </summary>
    public UITexture m_tex_NilCamp;
    public UITexture m_tex_ShieldCamp;
    #endregion

    #region 基础信息

    /// <summary>
    /// Sent to the server as the "Type" field when a normal group is saved.
    /// </summary>
    private int m_GroupType;

    #endregion

    #region 软件计算

    /// <summary>
    /// Besides choosing the data sort in setCardSoft, the Down variants make the loop builders walk
    /// the sorted IDs from index 0 upward instead of from the end.
    /// </summary>
    private Common.UICardSortType m_eUICardSortType;
	private Common.UIRuneSortType m_eUIRuneSortType;

    #endregion

    #region 高级计算

    /// <summary>
    /// All lets every item pass; any other value must equal the template's Star.
    /// </summary>
    private Common.UIStar m_eCardUIStar = Common.UIStar.All;					//筛选星级
	private Common.UIStar m_eRuneUIStar = Common.UIStar.All;

	private Common.UICardRace m_eUICardRace = Common.UICardRace.ALL;			//筛选种族
	private Common.UIRuneProperty m_eUIRuneProperty = Common.UIRuneProperty.ALL;//筛选五行

    #endregion

    #region 赛季
    /// <summary>
    /// Key into CardDataBase.m_SeasionCardNames and also the value looked for in a card's
    /// comma-separated season list; rank-season mode sets it to -1.
    /// </summary>
    private int m_eSelectSeasion = 0;
    public UILabel m_stringSeasionSelectName;
    #endregion

    #region 其他区域

    /// <summary>
    /// Receives the joined card string, the joined rune string and an action that navigates back
    /// out of this window.
    /// </summary>
    private System.Action<string, string, System.Action> m_RankBattleSeasionSaveCallBack;

    public GameObject m_EidtorCardBtn;
    public GameObject m_EidtorRunesdBtn;
    public GameObject m_SeasionSelectBtn;

    #endregion
    /// <summary>
    /// Called by the UI system on load; it flags loading, hooks drag-end handling and initialises
    /// both panels, giving the card panel the player's LeaderShip value.
    /// </summary>
    protected override void OnLoad (UISystem.Navigation op)
	{
		op.startLoading = true;

		// Selecting an element by dragging the loop is how the details panel and equip count
		// appear.
		m_parentCardLoop.onFinished = OnDragFinished;

		m_UICardPlaceMain.Init(UserData.Instance.Info.LeaderShip);

		m_UIRunePlaceMain.Init();
    }
    /// <summary>
    /// Must run before the window is shown for a group; it resets m_bLoaded and m_bIsFirstIn, so
    /// the following request always refetches and refills the panels from stored data.
    /// </summary>
    public  void Init(bool bShowCards, string nowGroupId, int type,string card_ids="", string mutex_card_ids="", string rune_ids="",System.Action<string, string, System.Action> action = null)
	{
		m_bLoaded = false;

		m_bIsEditCards = bShowCards;

		m_GroupType = type;
		m_bIsFirstIn = true;
		m_strNowGroupId = nowGroupId;
        m_RankBattleSeasionSaveCallBack = action;
        m_RankBattleSeasionCardIDs = card_ids;
        m_RankBattleSeasionMutexCardIDs = mutex_card_ids;
        m_RankBattleSeasionRuneIDs = rune_ids;
        // Rank-season mode hides the edit-card, edit-rune and season buttons and fixes the season
        // filter at -1; in other modes the previous season choice is kept.
        if(m_strNowGroupId == "RankBattleSeasion")
        {
            m_EidtorCardBtn.gameObject.SetActive(false);
            m_EidtorRunesdBtn.gameObject.SetActive(false);
            m_SeasionSelectBtn.gameObject.SetActive(false);
            m_eSelectSeasion = -1;
        }

		// Hides any details left over from the last item selected before the list is rebuilt.
		OnGUISeeDetails(false);

		if(bShowCards)
		{
			RequestUserCards();
            m_CempBtn.gameObject.SetActive(true);
        }
		else
		{
			RequestUserRunes();
            m_CempBtn.gameObject.SetActive(false);
        }
        // The label text is looked up by the current season key, so it runs after the rank-season
        // override.
        m_stringSeasionSelectName.text = CardDataBase.Instance.m_SeasionCardNames[m_eSelectSeasion];
    }
	//获取Cards
	private void RequestUserCards()
	{
        // The camp button only makes sense for cards, so it is shown on every card request, even
        // when the early return below is taken.
        m_CempBtn.gameObject.SetActive(true);
        // Skips the reload when cards are already loaded and shown; Init clears m_bLoaded, so the
        // first call after Init always goes on.
        if (m_bLoaded && m_bIsEditCards)
		{
			return;
		}
		UISystem.Instance.StartLoading(this.gameObject);
		// Empties the loop before new elements are added, so switching modes never mixes cards
		// with runes.
		ClearCardsRunes();

       
		// Set before the data arrives so the handlers that run later treat the window as card
		// mode.
		m_bIsEditCards = true;
		// Panels are filled from stored data only on first entry; a later switch back to cards
		// keeps whatever the player changed.
		if(m_bIsFirstIn)
		{
			setEquipCardsRunes();
		}
		// The loop is not filled here; setUserCardsLoop runs later from InvokeOnGetUserCards.
		UserData.Instance.RequestUserCards();
        // The camp list in UserData.Instance.Cemp drives one SelectCampName child per entry below.
        List<GraceFromGodInfo> list_GodInfo = new List<GraceFromGodInfo>();
        list_GodInfo = UserData.Instance.Cemp;
        Debug.LogWarning("gracefromgodInfo"+list_GodInfo);

        //重置
        for (int i = 0; i < m_parentCampGold.transform.childCount; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old children still
            // count in childCount while the new ones are named.
            Destroy(m_parentCampGold.transform.GetChild(i).gameObject);
        }
        // Cleared together with the children so that index i keeps matching camp i in
        // setUserCardsLoop_new.
        selectResult.Clear();
        for (int i=0; i< list_GodInfo.Count;i++)
        {
            Transform trans = Instantiate(m_CampObj, m_parentCampGold.transform).transform;
            // Named from the child count after the new child is attached; with no old children,
            // the first camp becomes "001" and the second "002".
            trans.name = m_parentCampGold.transform.childCount.ToString("000");
            trans.localScale = Vector3.one;
            trans.localPosition = new Vector3(0, 0, -310);
            trans.localRotation = Quaternion.identity;
            // Passes the loop index as the camp id and whether any owned card belongs to that
            // camp.
            trans.GetComponent<SelectCampName>().SelectCampNameInit(list_GodInfo[i], this.gameObject, i.ToString(),IsActiveCamp(i));
            selectResult.Add(trans.GetComponent<SelectCampName>());
        }
    }
    // 获取阵营下是否有 卡牌
    private bool IsActiveCamp(int campid)
    {
        // True only when getCardIDsByCamp returns a non-null, non-empty list.
        List<string> str_cardid = UserData.Instance.Cards.getCardIDsByCamp(campid);
        if(str_cardid  != null && str_cardid.Count > 0)
            return true;
        return false;
    }
    /// <summary>
    /// On a network error or a failed result, the loading overlay is closed and the window
    /// navigates back without building anything.
    /// </summary>
    private void OnGetUserCards(GameServer.Response ret)
	{
		if(ret.NetError || !ret.Success)
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject);
			return;
		}
		// Invoke finds the method by its string name, so renaming InvokeOnGetUserCards stops the
		// list from ever being built, with no compile error.
		Invoke("InvokeOnGetUserCards",0.5f);

	}
	/// <summary>
	/// setUserCardsLoop must run before m_bIsFirstIn is cleared, because the first build reads
	/// equipped flags from the stored group.
	/// </summary>
	void InvokeOnGetUserCards()
	{
		UISystem.Instance.OnLoadOK(this.gameObject);

		m_bLoaded = true;
		setUserCardsLoop();
		if(m_bIsFirstIn)
		{
			// The guide event fires only on the first build after Init.
			GuideSystem.Instance.OnEvent(GuideEvent.EnterSetCard,m_parentCardLoop.m_CardLoopIWrapper);
		}
		m_bIsFirstIn = false;
	}
	/// <summary>
	/// Rune counterpart of RequestUserCards, with the same early return, clearing, first-entry
	/// panel fill and deferred list build.
	/// </summary>
	private void RequestUserRunes()
	{
        m_CempBtn.gameObject.SetActive(false);
        // Returns early only when runes are already loaded and shown.
        if (m_bLoaded && !m_bIsEditCards)
		{
			return;
		} 
		UISystem.Instance.StartLoading(this.gameObject);
		ClearCardsRunes();

		m_bIsEditCards = false;
		if(m_bIsFirstIn)
		{
			setEquipCardsRunes();
		}
		// The rune loop is filled later by InvokeOnGetUserRunes.
		UserData.Instance.RequestUserRunes();
	}
	/// <summary>
	/// Same failure handling as OnGetUserCards: close the loading overlay and go back.
	/// </summary>
	private void OnGetUserRunes(GameServer.Response ret)
	{
		if(ret.NetError || !ret.Success)
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject);
			return;
		}
		// Invoked by name after a 0.5 second delay, like the card path.
		Invoke("InvokeOnGetUserRunes",0.5f);
	}
	/// <summary>
	/// Builds the rune list and then clears m_bIsFirstIn, so later rebuilds read equipped flags
	/// from the rune panel.
	/// </summary>
	void InvokeOnGetUserRunes()
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		
		m_bLoaded = true;
		setUserRunesLoop();
		if(m_bIsFirstIn)
		{
			GuideSystem.Instance.OnEvent(GuideEvent.EnterSetRune,m_parentCardLoop.m_CardLoopIWrapper);
		}
		m_bIsFirstIn = false;
	}

	//将已装备的牌组模块UI同步
	private void setEquipCardsRunes()
	{
        // Card slot limits for the current level and the next one, both taken from the player's
        // level.
        int nCostTemp = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
        int nCostNextTemp = UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);
        m_UICardPlaceMain.setMaxEquipNum(nCostTemp, nCostNextTemp);
        // A new group leaves the panels empty; otherwise the default group's cards are equipped
        // one by one.
        if (!m_bIsCreateNewGroud)
		{
            string[] strCards = null;
            if (m_strNowGroupId == "RankBattleSeasion")
            {
                // In rank-season mode the card IDs come from the default group's lookup applied to
                // the rank ID list, not from the group's own cards.
                strCards = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(m_RankBattleSeasionCardIDs.Split('_'),false);
            }
            else
            {
                strCards = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(false);
            }
           
            for (int i = 0; i < strCards.Length; i++)
			{
				m_UICardPlaceMain.EquipCard(strCards[i]);
			}
		}

        // Rank-season mode fixes the rune slots at 4; otherwise the count comes from the player's
        // level.
        if (m_strNowGroupId == "RankBattleSeasion")
        {
            m_UIRunePlaceMain.setMaxEquipNum(4);
            if (!m_bIsCreateNewGroud)
            {
                // String.Split on an empty string returns one empty entry, so an empty rune string
                // still makes one EquipRune call with "".
                string[] strRune = m_RankBattleSeasionRuneIDs.Split('_');

                for(int i =0; i < strRune.Length;i++)
                {
                    m_UIRunePlaceMain.EquipRune(strRune[i]);
                }
            }    
        }
        else
        {
            int nRuneSlotTemp = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level);
            m_UIRunePlaceMain.setMaxEquipNum(nRuneSlotTemp);
            if (!m_bIsCreateNewGroud)
            {
                // Runes stored in the default group fill the panel in non-rank mode.
                string[] strRune = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();

                for (int i = 0; i < strRune.Length; i++)
                {
                    m_UIRunePlaceMain.EquipRune(strRune[i]);
                }
            }
        }
    }
    // 刷新Card数据
    private void setUserCardsLoop_new()
    {
        // Re-initialising the loop routes clicks to card equip handling.
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);

        // The sort must be applied before the IDs are read so they come back in the chosen order.
        setCardSoft();

        string[] cardIDs = UserData.Instance.Cards.GetUserContractCardIDs(false);

        // Down sorts walk the IDs forward: with 5 IDs, a Down sort visits 0 to 4 and any other
        // sort visits 4 to 0; with no IDs, both bounds meet and the loop does not run.
        bool bUpToDown = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown || m_eUICardSortType == Common.UICardSortType.OrderByCostDown || m_eUICardSortType == Common.UICardSortType.OrderByHpDown || m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;
        int nIndex = bUpToDown ? 0 : cardIDs.Length - 1;
        int nEndIndex = bUpToDown ? cardIDs.Length : -1;
        UserCardGroup userCardGroup = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
        while (nIndex != nEndIndex)
        {
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardIDs[nIndex]);
            if (userCardInfo != null)
            {

                for (int i = 0; i < selectResult.Count; i++)
                {
                    // getSelectCamp returns a single value, so only one i can match and each card
                    // is added at most once, under its own camp, when that camp is selected.
                    if (selectResult[i].Select && getSelectCamp(userCardInfo.UserCardId) == i&&isSelectStar(userCardInfo.CardId, true) && isSelectRace(userCardInfo.CardId)&& IsSelectSeasion(userCardInfo.CardId, userCardInfo.BaseCard.SeasonCard) && !IsRankSeasionMutexCard(userCardInfo.UserCardId))
                    {
                        bool bEuqip = false;
                        // First entry reads the stored group, and a new group starts with nothing
                        // equipped; later builds ask the panel.
                        if (m_bIsFirstIn)
                        {
                            if (m_bIsCreateNewGroud)
                            {
                                bEuqip = false;
                            }
                            else
                            {
                                bEuqip = userCardGroup.GetUserCardInfo(cardIDs[nIndex]) != null;
                            }
                        }
                        else
                        {
                            bEuqip = m_UICardPlaceMain.FindCard(cardIDs[nIndex]);
                        }

                        m_parentCardLoop.addCardElement(cardIDs[nIndex], userCardInfo.Level, bEuqip);
                    }
                }


            }

            if (bUpToDown)
            {
                nIndex++;
            }
            else
            {
                nIndex--;
            }
        }

        // After filling, the loop is recentred and children are told the current star and race
        // filters; a missing receiver is tolerated.
        m_parentCardLoop.Recenter();
        gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar, SendMessageOptions.DontRequireReceiver);
        gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace, SendMessageOptions.DontRequireReceiver);
    }

    // 重新
    private void setUserCardsLoop()
	{
		// Main card-list builder, used on load and after each sort or filter change.
		m_parentCardLoop.Init(OnGUIClickCardEquip,OnGUISeeDetails);

		setCardSoft();

		string[] cardIDs = UserData.Instance.Cards.GetUserContractCardIDs(false);
        bool bUpToDown = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown || m_eUICardSortType == Common.UICardSortType.OrderByCostDown || m_eUICardSortType == Common.UICardSortType.OrderByHpDown || m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;
		int nIndex = bUpToDown?0:cardIDs.Length - 1;
		int nEndIndex = bUpToDown?cardIDs.Length:-1;
		UserCardGroup userCardGroup = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
        
        while(nIndex != nEndIndex)
		{
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardIDs[nIndex]);
            if (userCardInfo != null)
			{

                // A card is listed only when its star, race and season pass and it is not a mutex
                // card for the rank season.
                if (isSelectStar(userCardInfo.CardId, true) && isSelectRace(userCardInfo.CardId) && IsSelectSeasion(userCardInfo.CardId, userCardInfo.BaseCard.SeasonCard) && !IsRankSeasionMutexCard(userCardInfo.UserCardId))
                {
                    bool bEuqip = false;
                    if (m_bIsFirstIn)
                    {
                        // On first entry in rank-season mode a card starts equipped when its ID is
                        // among the IDs the default group returns for the rank card list.
                        if (m_strNowGroupId == "RankBattleSeasion")
                        {
                            foreach (string id in  UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(m_RankBattleSeasionCardIDs.Split('_'), false))
                            {
                                if(id==cardIDs[nIndex])
                                {
                                    bEuqip = true;
                                }
                            }
                        }
                        else if (m_bIsCreateNewGroud)
                        {
                            bEuqip = false;
                        }
                        else
                        {
                            bEuqip = userCardGroup.GetUserCardInfo(cardIDs[nIndex]) != null;
                        }
                    }
                    else
                    {
						// After the first build, the panel is the only source of equipped state,
						// so choices made in the panel survive filter changes.
						bEuqip = m_UICardPlaceMain.FindCard(cardIDs[nIndex]);
                    }
					
					m_parentCardLoop.addCardElement(cardIDs[nIndex],userCardInfo.Level,bEuqip);
				}


			}

			if(bUpToDown)
			{
				nIndex++;
			}
			else
			{
				nIndex--;
			}
		}

		m_parentCardLoop.Recenter();
		gameObject.BroadcastMessage("OnGUIStar",m_eCardUIStar,SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("OnGUICardRace",m_eUICardRace,SendMessageOptions.DontRequireReceiver);



	}

	private void setUserRunesLoop()
	{
		// Re-initialising the loop routes clicks to rune equip handling.
		m_parentCardLoop.Init(OnGUIClickRuneEquip,OnGUISeeDetails);

		setRuneSoft();

		string[] runeIDs = UserData.Instance.Runes.GetUserRuneIDs();
		
		// Level and star Down sorts walk forward from index 0, and the others walk back from the
		// end, as for cards.
		bool bUpToDown =  m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelDown || m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarDown;
		int nIndex = bUpToDown?0:runeIDs.Length - 1;
		int nEndIndex = bUpToDown?runeIDs.Length:-1;
		UserCardGroup userCardGroup = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
		while(nIndex != nEndIndex)
		{
			UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(runeIDs[nIndex]);

                // Runes are filtered by star and by property only; the season and mutex filters
                // apply to cards alone.
                if (isSelectStar(runeInfo.RuneId, false) && isSelectProperty(runeInfo.RuneId))
			{
                    bool bEuqip = false;
                if (m_bIsFirstIn)
                {
                    if (m_strNowGroupId == "RankBattleSeasion")
                    {
                        // In rank-season mode, first-entry equipped runes are those whose ID
                        // appears in the underscore-split rune string.
                        string[] setCardIDs = m_RankBattleSeasionRuneIDs.Split('_');
                        foreach (string id in setCardIDs)
                        {
                            if (id == runeIDs[nIndex])
                            {
                                bEuqip = true;
                            }
                        }
                    }
                    else if (m_bIsCreateNewGroud)
                    {
                        bEuqip = false;
                    }
                    else
                    {
                        bEuqip = userCardGroup.GetUserRuneInfo(runeIDs[nIndex]) != null;
                    }
                }
                else
                {
                    bEuqip = m_UIRunePlaceMain.FindRune(runeIDs[nIndex]);
                }
				
				m_parentCardLoop.addCardElement(runeIDs[nIndex],runeInfo.Level,bEuqip);
			}

			if(bUpToDown)
			{
				nIndex++;
			}
			else
			{
				nIndex--;
			}
		}

		// Recentres with false, where the card builders use the default call, then sends the rune
		// star and property filters to children.
		m_parentCardLoop.Recenter(false);
		gameObject.BroadcastMessage("OnGUIStar",m_eRuneUIStar,SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("OnGUIRuneProperty",m_eUIRuneProperty,SendMessageOptions.DontRequireReceiver);
		
	}

	/// <summary>
	/// Saves the deck from the panels' current contents; any response goes to NetRSetCardGroup, or
	/// in rank-season mode the strings go to the callback.
	/// </summary>
	private void NetSSetCardGroup()
	{
		// When the cost is over the limit, the guide is notified, and the save stops only if the
		// loop reports an active guide.
		if(m_UICardPlaceMain.NowCost > m_UICardPlaceMain.AllCost)
		{
			GuideSystem.Instance.OnEvent(GuideEvent.LackOfCost,m_parentCardLoop.m_CardLoopIWrapper);
			if(m_parentCardLoop.m_bActivateGuide)
			{
				return;
			}
		}

		UISystem.Instance.StartLoading(this.gameObject);

		WWWForm form = new WWWForm();

		// Equipped IDs are joined with "_", skipping empty slots: slots "a", "" and "b" give
		// "a_b".
		string strCards = "";
		string[] equipCards = m_UICardPlaceMain.GetEquipCards();
		if(equipCards != null)
		{
			for(int i = 0;i < equipCards.Length;i++)
			{
				if(!String.IsNullOrEmpty(equipCards[i]))
				{
					if(strCards != "")
					{
						strCards += "_";
					}
					strCards += equipCards[i];
				}
			}
		}
		// IDs returned with the true flag are added after the equipped ones: "a_b" followed by "c"
		// gives "a_b_c".
		string[] Comcards = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(true);

        // In rank-season mode the same lookup is applied to the rank card ID list.
        if (m_strNowGroupId == "RankBattleSeasion")
        {
            Comcards = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(m_RankBattleSeasionCardIDs.Split('_'), true);
        }

        for (int i = 0; i < Comcards.Length; i++)
		{

			if(!String.IsNullOrEmpty(Comcards[i]))
			{
				if(strCards != "")
				{
					strCards += "_";
				}
				strCards += Comcards[i];
			}
		}


		// Runes are joined the same way, skipping empty slots.
		string strRunes = "";
		string[] equipRunes = m_UIRunePlaceMain.GetEquipRunes();
		if(equipRunes != null)
		{
			for(int i = 0;i < equipRunes.Length;i++)
			{
				if(!String.IsNullOrEmpty(equipRunes[i]))
				{
					if(strRunes != "")
					{
						strRunes += "_";
					}
					strRunes += equipRunes[i];
				}
			}
		}

        // Rank-season saves never reach the server; the callback gets the strings plus an action
        // that leaves the window, and the loading overlay is closed at once.
        if (m_strNowGroupId == "RankBattleSeasion")
        {
            if (m_RankBattleSeasionSaveCallBack != null)
            {
                m_RankBattleSeasionSaveCallBack(strCards, strRunes, () =>
                {
                    UISystem.Instance.Backward(this.gameObject);
                });

                UISystem.Instance.OnLoadOK(this.gameObject);
            }

            return;
        }

        form.AddField("Type", m_GroupType);

		form.AddField("Cards",strCards);
		
		// Editing an existing group sends its GroupId, and its Name only when one is stored; a new
		// group sends the temporary name kept in UserCardGroups.
		if(!m_bIsCreateNewGroud)
		{
			form.AddField("GroupId",m_strNowGroupId);

			UserCardGroup userCardGroup = UserData.Instance.CardGroup.GetUserCardGroup(m_strNowGroupId);
			if(userCardGroup != null && !String.IsNullOrEmpty(userCardGroup.Name))
			{
				form.AddField("Name",userCardGroup.Name);
			}
		}
		else
		{
			form.AddField("Name",UserCardGroups.m_strTmpName);
		}
		form.AddField("Runes",strRunes);
		GameServer.Instance.Request("card.php?do=SetCardGroup",form,NetRSetCardGroup);
	}
    //引导8 9 10
    void GuideFinish_SettingCard(bool complete)
    {
        if (!complete)
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("LostPoint", "8");
        GameServer.Instance.Request("user.php?do=EditLostPoint", form, null);

        form.AddField("LostPoint", "9");
        GameServer.Instance.Request("user.php?do=EditLostPoint", form, null);
        form.AddField("LostPoint", "10");
        GameServer.Instance.Request("user.php?do=EditLostPoint", form, null);
    }

    /// <summary>
    /// Always closes the loading overlay; on failure the window stays open for another try.
    /// </summary>
    private void NetRSetCardGroup(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
            // Clearing the new-group flag makes a later save update the group rather than create
            // another one.
            m_bIsCreateNewGroud = false;

 
            if (ret.Body.Contains("data") && ret.Data.Contains("GroupId"))
            {
                // Adopts the returned GroupId as the player's default group when the response
                // carries one.
                UserData.Instance.Info.DefaultGroup = ret.Data["GroupId"].ToString();
            }

            UISystem.Instance.Backward(this.gameObject);
        }
	}

	//至为初始化选择栏信息
    private void ClearCardsRunes()
	{
		// Also hides the details panel, because the selected element is gone.
		m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
	}

	/// <summary>
	/// Leaves without saving; nothing in the panels is written back.
	/// </summary>
	private void OnGUICancel()
	{
		UISystem.Instance.Backward(this.gameObject);
	}

    /// <summary>
    /// Opens a sort chooser whose options depend on the mode, preselects the current sort and
    /// routes the choice to the matching handler.
    /// </summary>
    private void OnGUIClickSoft()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",(layer)=>
            {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            if (m_bIsEditCards)
            {
          
                    selectGroup.AddElement("cardArrange_1",(int)Common.UICardSortType.OrderByGetTime);
                selectGroup.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                selectGroup.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
                selectGroup.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
                selectGroup.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                selectGroup.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
                selectGroup.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
                selectGroup.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
                selectGroup.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);

                selectGroup.setSelectElement((int)m_eUICardSortType);

                selectGroup.ShowGroup(OnClickCardSoftElement);
            }
            else
            {
         
                selectGroup.AddElement("cardArrange_1", (int)Common.UIRuneSortType.OrderByGetTime);
                selectGroup.AddElement("cardArrange_11", (int)Common.UIRuneSortType.OrderByLevelUp);
                selectGroup.AddElement("cardArrange_12", (int)Common.UIRuneSortType.OrderByLevelDown);
                selectGroup.AddElement("cardArrange_4", (int)Common.UIRuneSortType.OrderByStarUp);
                selectGroup.AddElement("cardArrange_5", (int)Common.UIRuneSortType.OrderByStarDown);

                selectGroup.setSelectElement((int)m_eUIRuneSortType);

                selectGroup.ShowGroup(OnClickRuneSoftElement);
            }
        });
    }
        // 牌组界面选中的排序方式
    private void OnClickCardSoftElement(int id)
    {
        // Ignores the choice when the window has switched to runes since the chooser opened.
        if (m_bIsEditCards)
        {
            m_eUICardSortType = (Common.UICardSortType)(id);
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Up and Down pairs map to one data sort, and the loop builders apply the direction; an
    /// unknown value falls back to OrderByGetTime and is stored back.
    /// </summary>
    private void setCardSoft()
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
            m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
            break;
		}
	}

    // 遗物界面选中的排序方式
    private void OnClickRuneSoftElement(int id)
    {
        // Ignores the choice when the window is in card mode.
        if (!m_bIsEditCards)
        {
            m_eUIRuneSortType = (Common.UIRuneSortType)(id);
            ReShowCardsRunes();
        }
    }

    // 选中具体阵营
    private void OnClickComfirm()
    {
        // Hides the camp panel and rebuilds the cards with the camp filter applied.
        m_CampScreening.gameObject.SetActive(false);
        setUserCardsLoop_new();
    }
    /// <summary>
    /// Only swaps which of the two textures is visible; no filter state changes here.
    /// </summary>
    private void OnClicknilCamp()
    {
        if (m_tex_NilCamp.gameObject.activeInHierarchy)
        {
            m_tex_NilCamp.gameObject.SetActive(false);
            m_tex_ShieldCamp.gameObject.SetActive(true);
        }
        else
        {
            m_tex_NilCamp.gameObject.SetActive(true);
            m_tex_ShieldCamp.gameObject.SetActive(false);
        }
    }
    // 全选
    private void OnClickNameSelectAll()
    {
        // The textures are flipped first, and the loop then reads the new state: a hidden
        // m_tex_SelectAll means every camp is selected and its id added to Sort_type, otherwise
        // every camp is unselected and its id removed.
        if (m_tex_SelectAll.gameObject.activeInHierarchy)
        {
            m_tex_SelectAll.gameObject.SetActive(false);
            m_tex_CancelSelectAll.gameObject.SetActive(true);
        }
        else
        {
            m_tex_SelectAll.gameObject.SetActive(true);
            m_tex_CancelSelectAll.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_parentCampGold.transform.childCount; ++i)
        {
            GameObject CampObj = m_parentCampGold.transform.GetChild(i).gameObject;
            if (!m_tex_SelectAll.gameObject.activeInHierarchy)
            {
                CampObj.GetComponent<SelectCampName>().OnSelectCamp();
                // Contains checks keep Sort_type free of duplicate ids.
                if (!Sort_type.Contains(CampObj.GetComponent<SelectCampName>().appdata.Id))
                {
                    Sort_type.Add(CampObj.GetComponent<SelectCampName>().appdata.Id);
                }               
            }
            else
            {
                CampObj.GetComponent<SelectCampName>().UnSelectCamp();
                if (Sort_type.Contains(CampObj.GetComponent<SelectCampName>().appdata.Id))
                {
                    Sort_type.Remove(CampObj.GetComponent<SelectCampName>().appdata.Id);
                }
                    
            }
        }
        UnityEngine.Debug.Log("click OnClickNameSelectAll");
    }
    /// <summary>
    /// mes[0] is the camp id; a mes[1] of "1" adds it to Sort_type, and any other value removes it.
    /// </summary>
    private void SelectCampNameClick(string[] mes)
    {
        if (mes[1] == "1")
        {
            if (!Sort_type.Contains(mes[0]))
            {
                Sort_type.Add(mes[0]);
            }
        }
        else
        {
            if (Sort_type.Contains(mes[0]))
            {
                Sort_type.Remove(mes[0]);
            }
        }
        for (int i = 0; i < Sort_type.Count; ++i)
        {
            UnityEngine.Debug.Log("Click.............第"+i.ToString()+"个阵营id==="+Sort_type[i]);
        }
    }
    /// <summary>
    /// Rune version of setCardSoft; unknown values fall back to OrderByGetTime.
    /// </summary>
    private void setRuneSoft()
	{
		switch(m_eUIRuneSortType)
		{
		case Common.UIRuneSortType.OrderByLevelUp:
		case Common.UIRuneSortType.OrderByLevelDown:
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
    // 筛选星级
    private void OnGUIClickStar()
    {
        // One star list serves both modes, and the preselected entry is the current mode's star
        // filter.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",(layer)=>
            {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            selectGroup.AddElement("allStartLv",(int)Common.UIStar.All);
            selectGroup.AddElement("startLv_1", (int)Common.UIStar.One);
            selectGroup.AddElement("startLv_2", (int)Common.UIStar.Two);
            selectGroup.AddElement("startLv_3", (int)Common.UIStar.Three);
            selectGroup.AddElement("startLv_4", (int)Common.UIStar.Four);
            selectGroup.AddElement("startLv_5", (int)Common.UIStar.Five);



            if (m_bIsEditCards)
            {
                selectGroup.setSelectElement((int)m_eCardUIStar);
            }
            else
            {
                selectGroup.setSelectElement((int)m_eRuneUIStar);
            }
            selectGroup.ShowGroup(OnClickStarElement);
        });
    }
    // 筛选赛季
    private void OnGUIClickSeasion()
    {
        // Each entry of m_SeasionCardNames becomes an option, with the dictionary key as its id,
        // so a choice can be used directly as m_eSelectSeasion.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            foreach (var item in CardDataBase.Instance.m_SeasionCardNames)
            {
                selectGroup.AddElement(item.Value,item.Key,false);
            }          
            
            selectGroup.setSelectElement(m_eSelectSeasion);
            selectGroup.ShowGroup(OnClickSeasionElement);
        });
    }
    private void OnClickSeasionElement(int id)
    {
        // 相同赛季不重复选择
        if (m_eSelectSeasion == id)
        {
            return;
        }
        // The label is updated before the value is stored and the list is rebuilt.
        m_stringSeasionSelectName.text = CardDataBase.Instance.m_SeasionCardNames[id];
        m_eSelectSeasion = id;
        ReShowCardsRunes();
    }
    /// <summary>
    /// The star choice is stored for whichever mode is active, so cards and runes keep separate
    /// star filters.
    /// </summary>
    private void OnClickStarElement(int id)
    {
        if (m_bIsEditCards)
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
    /// Cards get a race chooser and runes a property chooser, each preselecting the current filter.
    /// </summary>
    private void OnGUIClickRaceProperty()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            if(m_bIsEditCards)
            {
                selectGroup.AddElement("all_races",(int)Common.UICardRace.All);
                selectGroup.AddElement("kindom",(int)Common.UICardRace.Kingdom);
                selectGroup.AddElement("senlin",(int)Common.UICardRace.Senlin);
                selectGroup.AddElement("hell",(int)Common.UICardRace.Hell);
                selectGroup.AddElement("manghuan",(int)Common.UICardRace.Manghuan);
                selectGroup.AddElement("mozu",(int)Common.UICardRace.Mozu);
                selectGroup.AddElement("shenzu",(int)Common.UICardRace.protoss);
                selectGroup.setSelectElement((int)m_eUICardRace);
                selectGroup.ShowGroup(OnClickCardRaceElement);
            }
            else
            {
                selectGroup.AddElement("all_qua",(int)Common.UIRuneProperty.All);
                selectGroup.AddElement("g_qua",(int)Common.UIRuneProperty.SoilProperty);
                selectGroup.AddElement("w_qua",(int)Common.UIRuneProperty.WaterProperty);
                selectGroup.AddElement("wi_qua",(int)Common.UIRuneProperty.WindProperty);
                selectGroup.AddElement("f_qua",(int)Common.UIRuneProperty.FireProperty);
                selectGroup.setSelectElement((int)m_eUIRuneProperty);
                selectGroup.ShowGroup(OnClickRunePropertyElement);
            }

        });
    }
    // 选中阵营
    private void OnGUIClickCampScreening()
    {
        // Only shows the camp panel; the filter is applied when OnClickComfirm runs.
        m_CampScreening.gameObject.SetActive(true);
    }
    /// <summary>
    /// Ignored unless in card mode.
    /// </summary>
    private void OnClickCardRaceElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_eUICardRace = (Common.UICardRace) id;
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Ignored unless in rune mode.
    /// </summary>
    private void OnClickRunePropertyElement(int id)
    {
        if (!m_bIsEditCards)
        {
            m_eUIRuneProperty = (Common.UIRuneProperty) id;
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Rebuilds from data already held, without a server request; the new filters take effect
    /// because m_bIsFirstIn is already false.
    /// </summary>
    private void ReShowCardsRunes()
    {
        ClearCardsRunes();
        if (m_bIsEditCards)
        {
            	setUserCardsLoop();
        }
        else
        {
            setUserRunesLoop();
        }
    }

    /// <summary>
    /// All passes without a lookup; a missing template fails; otherwise the filter's integer value
    /// must equal the template's Star.
    /// </summary>
    private bool isSelectStar(string userID, bool isCard)
    {
        if (isCard)
        {
            if (m_eCardUIStar == Common.UIStar.All)
            {
                return true;
            }

            CardData card = CardDataBase.Instance.GetCardForID(userID);
            if (card == null)
            {
                return false;
            }
            if((int)m_eCardUIStar == card.Star)
            {
                return true;
            }

        }
        else
        {
            if (m_eRuneUIStar == Common.UIStar.All)
            {
                return true;
            }
            RuneData rune = RuneDataBase.Instance.GetRuneForID(userID);
            if(rune == null)
            {
                return false;
            }
            if((int)m_eRuneUIStar== rune.Star)
            {
                return true;
            } 
        }

        return false;
    }
    /// <summary>
    /// 判断赛季 0代表全赛季
    /// </summary>
    private bool IsSelectSeasion(string userID, string SeasonCard)
    {
        // The season field is split on commas; with the filter at 3, "1,3" passes and "1,2" does
        // not.
        List<string> SeasonIndex = new List<string>(SeasonCard.Split(','));

        // At -1 only cards whose season field is exactly "0" pass, so "0,2" fails.
        if(m_eSelectSeasion==-1)
        {
            if(SeasonIndex.Count==1 && SeasonIndex[0]=="0")
            {
                return true;
            }
            return false;
        }
        if (SeasonIndex.Contains(m_eSelectSeasion.ToString()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An empty mutex string hides nothing; otherwise the card ID must exactly match one
    /// underscore-separated entry.
    /// </summary>
    private bool IsRankSeasionMutexCard(string card_id)
    {
        if (!string.IsNullOrEmpty(m_RankBattleSeasionMutexCardIDs))
        {
            string[] ids = m_RankBattleSeasionMutexCardIDs.Split('_');
            foreach (string id in ids)
            {
                if (id == card_id)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Gives a card's camp index, which is its GodGraceCamp only when SoulMark is 2 and
    /// GodGraceCamp is positive; every other card counts as camp 0.
    /// </summary>
    private int getSelectCamp(string userID)
    {
        UserCardInfo userCard = null;

        if (UserData.Instance.Cards!=null)
        {
            userCard=UserData.Instance.Cards.GetUserCardInfo(userID);
        }
        if (userCard.SoulMark == 2)
        {
            if (userCard.GodGraceCamp <= 0)
            {
                return 0;
            }
            else
            {
                return userCard.GodGraceCamp;
            }
        }
        else
        {
            return 0;
        }      
    }
    /// <summary>
    /// True when the card's GodGraceCamp is exactly 0.
    /// </summary>
    private bool getSelectNilCamp(string userID)
    {
        UserCardInfo userCard = null;

        if (UserData.Instance.Cards != null)
        {
            userCard = UserData.Instance.Cards.GetUserCardInfo(userID);
        }
        if (userCard.GodGraceCamp!= 0)
        {           
                return false;           
        }
        return true;
    }
    /// <summary>
    /// 判断种族
    /// </summary>
    private bool isSelectRace(string userID)
    {
        // Even with no race filter, a card without a template is excluded.
        CardData card = CardDataBase.Instance.GetCardForID(userID);
        if (m_eUICardRace == Common.UICardRace.ALL)
        {
            return card != null;
        }

        // Race is stored as text and parsed with int.Parse, which throws FormatException on a
        // non-numeric value.
        if (card != null && int.Parse(card.Race) == (int)m_eUICardRace)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 判断五行
    /// </summary>
    private bool isSelectProperty(string userID)
    {
        // With no property filter, runes pass without a template lookup, unlike the race check.
        if (m_eUIRuneProperty == Common.UIRuneProperty.ALL)
        {
            return true;
        }
        RuneData rune = RuneDataBase.Instance.GetRuneForID(userID);


        if (rune != null && int.Parse(rune.Property) == (int)m_eUIRuneProperty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs when the loop stops; details and the equip count appear only when an element is
    /// selected.
    /// </summary>
    private void OnDragFinished()
	{
		if(m_parentCardLoop.SelectCardObj !=null)
		{
			OnGUISeeDetails(true);
			showEquipNum();
		}
	}

	public void OnGUISeeDetails(bool bShow)
	{
		// Showing details leaves the count label as it was; showEquipNum decides whether it
		// appears.
		m_objCardSeeDetails.SetActive(bShow);
		if(bShow == false)
		{
			m_lavelEquipNum.transform.parent.gameObject.SetActive(false);
		}
	}

	private void showEquipNum()
	{
		// A rune element has no UICardElement, so the count is skipped in rune mode.
		UICardElement cardElement = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();

		if(cardElement == null)
			return ;

		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardElement.cardId);
		if(userCardInfo != null)
		{
			CardData cardData = CardDataBase.Instance.GetCardForID(userCardInfo.CardId);

			if(cardData != null)
			{
				// Only cards limited to 1 or 2 copies show a count, such as "1/2" when one copy of
				// a two-copy card is equipped.
				if(cardData.MaxInDeck == 1 || cardData.MaxInDeck == 2)
				{
					m_lavelEquipNum.transform.parent.gameObject.SetActive(true);
					int sameNum = m_UICardPlaceMain.getSameCardNum(cardData.CardId);
					m_lavelEquipNum.text = sameNum.ToString()+"/"+cardData.MaxInDeck.ToString();
				}
			}
		}
	}

	//获得选择状态的id，打开其详细信息
	private async void OnGUIClickDefDetails()
	{
		// Does nothing when no element is selected.
		if(m_parentCardLoop.SelectCardObj == null)
		{
			return ;
		}
		if(m_bIsEditCards)
		{
			UICardElement cardElement = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
			string id = cardElement.cardId;

			// The user card and its template must both exist before the details window opens;
			// otherwise an error is logged and nothing opens.
			UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(cardElement.cardId);
			if(cardInfo == null)
			{
				DebugLog.LogError("用户卡牌"+cardElement.cardId+"未找到");
				return ;
			}
			CardData cardData = CardDataBase.Instance.GetCardForID(cardInfo.CardId);
			if(cardData == null)
			{
				DebugLog.LogError("卡牌模板"+cardInfo.CardId+"未找到");
				return ;
			}

			// The window is shown without action buttons, and on close the element refreshes its
			// lock display.
			var window=await CardRuneDetailsWindow.ShowUserCard(id, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
			window.onClosed += (btn) =>
			{
                cardElement.updateLock();
			};

		}
		else
		{
			// Runes open their details window directly, with no lookup or close handler.
			await CardRuneDetailsWindow.ShowUserRune(m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>().runeId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);

		}
	}

	//点击左右侧栏卡牌的显示与否
	//将child的真假值返回给子类
	public bool OnGUIClickCardEquip(string id, bool isEquip)
	{
		// Returns the panel's result so the loop element can keep or undo its own equipped state.
		bool bTrue = false;
		if(isEquip)
		{
			bTrue = m_UICardPlaceMain.EquipCard(id);
		}
		else
		{
			bTrue = m_UICardPlaceMain.UnEquipCard(id);
		}

		UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
		if(cardInfo != null)
		{
			CardData cardData = CardDataBase.Instance.GetCardForID(cardInfo.CardId);
			if(cardData != null)
			{
				// Updates the count label text for 1- or 2-copy cards after the change, whether or
				// not the label is shown.
				if(cardData.MaxInDeck == 1 || cardData.MaxInDeck == 2)
				{
					int sameNum = m_UICardPlaceMain.getSameCardNum(cardData.CardId);
					m_lavelEquipNum.text = sameNum.ToString()+"/"+cardData.MaxInDeck.ToString();
				}
			}
		}


		return bTrue;
	}
	//如果属于编辑单位界面将相应的子类更换选择状态
	private void OnGUIUnEquipCard(string id)
	{
		// Runs when a card is removed from the panel; the loop element is told only when the
		// removal worked and cards are showing.
		if(OnGUIClickCardEquip(id,false))
		{
			if(m_bIsEditCards)
			{
				CardLoop.EquipStruct tmpEquip = new CardLoop.EquipStruct();
						tmpEquip.id = id;
						tmpEquip.equip = false;
				m_parentCardLoop.SendMessage("OnEquipElement",tmpEquip);
                m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
            }
		}
	}
	private void OnGUIUnEquipRune(string id)
	{
		// Rune counterpart; the loop elements are runes only in rune mode.
		if(OnGUIClickRuneEquip(id,false))
		{
			if(!m_bIsEditCards)
			{
				CardLoop.EquipStruct tmpEquip = new CardLoop.EquipStruct();
						tmpEquip.id = id;
						tmpEquip.equip = false;
				m_parentCardLoop.SendMessage("OnEquipElement",tmpEquip);
				m_parentCardLoop.BroadcastMessage("OnGUIDownRuneEquip",id,SendMessageOptions.DontRequireReceiver);
			}

		}
	}

	/// <summary>
	/// Passes the panel's success result straight back to the caller.
	/// </summary>
	public bool OnGUIClickRuneEquip(string id, bool isEquip)
	{
		if(isEquip)
		{
			return m_UIRunePlaceMain.EquipRune(id);
		}
		else
		{
			return m_UIRunePlaceMain.UnEquipRune(id);
		}
	}


	/// <summary>
	/// Screen to return to; the shown code only stores and returns it.
	/// </summary>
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


	/// <summary>
	/// Write-only; it must be set before the first request, since setEquipCardsRunes and the first
	/// build read it.
	/// </summary>
	public bool IsCreateNewGroud
	{
		set
		{
			m_bIsCreateNewGroud = value;
		}
	}


	/// <summary>
	/// Removes every equipped card and then every equipped rune, skipping empty slots, through the
	/// same handlers a single removal uses.
	/// </summary>
	private void OnClickUnequipAll()
	{
		string[] strs = m_UICardPlaceMain.GetEquipCards();
		if(strs != null)
		{
			foreach(string str in strs)
			{
				if(!String.IsNullOrEmpty(str))
				{
					OnGUIUnEquipCard(str);
				}
			}
		}

		string[] runes = m_UIRunePlaceMain.GetEquipRunes();
		if(runes != null)
		{
			foreach(string rune in runes)
			{
				if(!String.IsNullOrEmpty(rune))
				{
					OnGUIUnEquipRune(rune);
				}
			}
		}
	}

	void Update()
	{
		// The base update runs first, and the layout is then recomputed only when the screen width
		// changes.
		base.Update();
		if(Screen.width != m_nWidthRecord)
		{
			m_nWidthRecord = Screen.width;
			float scaleWithHeight = Screen.height / (float)Screen.width;
			// Height over width above 0.59375 gives a 0.9 scale: 1024 by 768 gives 0.75, so 0.9,
			// while 1920 by 1080 gives 0.5625, so 1.0.
			float fScale = scaleWithHeight > 0.59375f?0.9f:1.0f;
			m_UICardPlaceMain.ChangeLayout(fScale);
			m_UIRunePlaceMain.ChangeLayout(fScale);
		}
	}
}
