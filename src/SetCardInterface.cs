/*
 * Screen where the player picks seven cards and one prize card for a tournament entry and submits
 * them. Owned cards sit in a CardsContainer and are listed in a CardLoop, filtered by star and
 * race and ordered by the chosen sort. Clicks in the loop equip or unequip cards in the
 * SelectCardSet, and m_cardkeys mirrors the equipped user card ids. Init loads the owned list and
 * any earlier selection, and OnClickRank swaps in a preset selection. OnClickSetPrize and SetPrize
 * choose the prize, OnClickJoin sends the six other card ids and the prize card id, and Update
 * keeps the join and prize effects in step.
 */
using UnityEngine;

public class SetCardInterface : UIWindow {
    public SelectCardSet    m_objSelectCards;
    public GameObject       m_objBackground_black;
    public GameObject       m_objCardSeeDetails;
    public CardLoop         m_parentCardLoop;
    public StringIDLabel    m_StrIDSort;
    public StringIDLabel    m_StrSeeDis;
    public GameObject       m_objJoinEffect;
    public GameObject       m_objPrizeEffect;

    private GameObject                      m_LastUI;
    private SelectGroup.OnClickElement      m_OnClickSoftElement;
    /// <summary>
    /// Equipped user card ids. After loop clicks it is the slot-ordered array from
    /// GetEquipUserCards, with nulls for empty slots; FindCard tests membership in it.
    /// </summary>
    private string[]                        m_cardkeys;
    /// <summary>
    /// User card id of the prize card, null while none is chosen; OnClickJoin refuses to submit
    /// without it.
    /// </summary>
    private string                          m_strPrize;
    private Common.UICardSortType           m_eUICardSortType;
    private Common.UIStar                   m_eCardUIStar;
    private Common.UIStar                   m_eRuneUIStar;
    private Common.UICardRace               m_eUICardRace;
    private Common.UIRuneProperty           m_eUIRuneProperty;
    private Common.UIContranctSortType      m_eUIContranctSortType;
    /// <summary>
    /// Card mode; when false, the filters apply to runes, and the sort and race handlers ignore
    /// clicks.
    /// </summary>
    private bool                            m_bIsEditCards = true;
    /// <summary>
    /// Ten preset selections for OnClickRank, each split on '_' into user card ids.
    /// </summary>
    private string[]                        m_strUserCardIdSet = new string[10];
    private CardsContainer                  m_objCardContainer = new CardsContainer();


    void Awake() {
        m_StrIDSort.stringID = "排序";
        m_StrSeeDis.stringID = "查看详情";
    }

    /// <summary>
    /// CardLoop reports drag ends to OnDragFinished. The slot set starts fully locked until Init or
    /// RefreshSelectCards opens seven slots.
    /// </summary>
    protected override void OnLoad( UISystem.Navigation op ) {
        m_parentCardLoop.onFinished = OnDragFinished;

        m_objSelectCards.Init();

        m_strUserCardIdSet[0] = "0_5_6_8_9_11_12";
        m_strUserCardIdSet[1] = "0_1_3_7_9_11_14";
        m_strUserCardIdSet[2] = "2_3_5_9_10_12_14";
        m_strUserCardIdSet[3] = "1_4_7_8_10_12_13";
        m_strUserCardIdSet[4] = "4_5_6_8_10_12_14";
        m_strUserCardIdSet[5] = "1_2_8_9_10_11_14";
        m_strUserCardIdSet[6] = "0_1_5_7_8_13_14";
        m_strUserCardIdSet[7] = "0_3_4_8_9_13_14";
        m_strUserCardIdSet[8] = "1_2_5_7_10_11_12";
        m_strUserCardIdSet[9] = "0_2_4_5_7_8_9";
    }

    /// <summary>
    /// cardIds is an underscore-separated card id list, and every entry is added to the container
    /// with level 10, so a duplicate id adds another copy. When selectCardIds is given, the earlier
    /// selection is equipped in order and its last card becomes the prize.
    /// </summary>
    public void Init( string cardIds, string selectCardIds, string prizeCardid )
    {
        m_bIsEditCards = true;
        OnGUISeeDetails( false );

        string[] cardIdArray = cardIds.Split( new char[] { '_' } );
        for ( int index = 0; index < cardIdArray.Length; ++index ) {
                m_objCardContainer.AddCard( cardIdArray[index], 10 );
        }
        m_objSelectCards.setMaxEquipNum( 7 );

        //装备所选卡
        if( !string.IsNullOrEmpty( selectCardIds ) ) {
            string[] selectCardIdArray = selectCardIds.Split( new char[] { '_' } );
            // Card ids are mapped to user card ids index for index, so selectCardIdArray[index]
            // pairs with m_cardkeys[index].
            m_cardkeys = m_objCardContainer.GetUserCardIDs( selectCardIdArray );
            for( int index = 0; index < m_cardkeys.Length; ++index ) {
                    m_objSelectCards.EquipCard( m_cardkeys[index], selectCardIdArray[index] );
            }
            m_strPrize = m_cardkeys[m_cardkeys.Length - 1];
            // Slots fill from 0 in equip order, so the last key sits at index Length - 1, and that
            // slot's flag marks the prize.
            m_objSelectCards.m_objCards[m_cardkeys.Length - 1].m_objSelectFlag.SetActive( true );
        }

        //载入所有卡
        setUserCardsLoop();
    }

    /// <summary>
    /// Rebuilds the slots from m_cardkeys, then picks a random prize. Random.Range with ints
    /// excludes 7, giving a slot from 0 to 6, so m_cardkeys needs at least seven entries.
    /// </summary>
    void RefreshSelectCards() {
        m_objSelectCards.Init();
        m_objSelectCards.setMaxEquipNum( 7 );

        string[] cardIds = m_objCardContainer.GetCardIdsToArray( m_cardkeys );

        for ( int i = 0; i < m_cardkeys.Length; ++i )
        {
            m_objSelectCards.EquipCard( m_cardkeys[i], cardIds[i] );
        }

        int index = UnityEngine.Random.Range( 0, 7 );
        m_strPrize = m_cardkeys[index];
        m_objSelectCards.HideSelectFlag();
        m_objSelectCards.m_objCards[index].m_objSelectFlag.SetActive( true );

        setUserCardsLoop();
    }

    /// <summary>
    /// m_cardkeys is null before any selection, which makes every card count as unused.
    /// </summary>
    bool FindCard(string userCardId)
    {
        if(m_cardkeys == null)
            return false;
        for(int i = 0; i < m_cardkeys.Length; ++i) {
            if(userCardId == m_cardkeys[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the loop from the container, keeping only cards that pass the star and race filters
    /// and marking those already equipped.
    /// </summary>
    void setUserCardsLoop() {
        m_parentCardLoop.Init( OnGUIClickCardEquip, OnGUISeeDetails, m_objCardContainer );

        string[] userCardIds = m_objCardContainer.GetUserCardIDs();

        // The container sorts by one key with no direction, so the walking order sets the
        // direction. The Down sorts walk forward from index 0; the others walk backward from the
        // end. With three ids and OrderByAttackUp, the walk visits 2, 1, 0.
        bool isIncrement = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown ||
                              m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
                              m_eUICardSortType == Common.UICardSortType.OrderByHpDown ||
                              m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;
        int startPos = isIncrement ? 0 : userCardIds.Length - 1;
        int endPos = isIncrement ? userCardIds.Length : -1;

        while( startPos != endPos ) {
            CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID( m_objCardContainer.GetCardId(userCardIds[startPos]) );
            if( isSelectStar( cardData.CardId, true ) && isSelectRace( cardData.CardId ) )
            {
                bool bUseIt = FindCard(userCardIds[startPos]);
                m_parentCardLoop.addCardElement( userCardIds[startPos], 10, bUseIt, true );
            }

            if( isIncrement ) {
                ++startPos;
            } else {
                --startPos;
            }
        }

        // The loop is recentred once all elements are in; the current star and race filters are
        // then broadcast to child objects with RequireReceiver.
        m_parentCardLoop.Recenter(true);

        //初始化星级选择
        gameObject.BroadcastMessage( "OnGUIStar", m_eCardUIStar, SendMessageOptions.RequireReceiver );

        //初始化种族选择
        gameObject.BroadcastMessage( "OnGUICardRace", m_eUICardRace, SendMessageOptions.RequireReceiver );
    }

    void NetSSetCardGroup()
    {
    }

    /// <summary>
    /// Empties the loop and hides the details button; ReShowCardsRunes calls it before refilling.
    /// </summary>
    void ClearCardsRunes() {
        m_parentCardLoop.Clear();
        OnGUISeeDetails( false );
    }

    void OnGUICancel() {
        UISystem.Instance.Backward( gameObject, null );
    }

    void OnGUIClickSoft() {
        // Each entry carries its sort enum as an int id, and the current sort is preselected.
        UISystem.Instance.CreateMessageBox( "GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
            SelectGroup t_obj = layer.GetComponent<SelectGroup>();
            t_obj.AddElement( "cardArrange_1", (int)Common.UICardSortType.OrderByGetTime );
            t_obj.AddElement( "cardArrange_6", (int)Common.UICardSortType.OrderByAttackDown );
            t_obj.AddElement( "cardArrange_7", (int)Common.UICardSortType.OrderByAttackUp );
            t_obj.AddElement( "cardArrange_8", (int)Common.UICardSortType.OrderByHpDown );
            t_obj.AddElement( "cardArrange_8_5", (int)Common.UICardSortType.OrderByHpUp );
            t_obj.AddElement( "cardArrange_9", (int)Common.UICardSortType.OrderByCostDown );
            t_obj.AddElement( "cardArrange_10", (int)Common.UICardSortType.OrderByCostUp );
            t_obj.AddElement( "cardArrange_2", (int)Common.UICardSortType.OrderByLevelDown );
            t_obj.AddElement( "cardArrange_3", (int)Common.UICardSortType.OrderByLevelUp );
            t_obj.setSelectElement( (int)m_eUICardSortType );
            t_obj.ShowGroup( OnClickCardSoftElement );
        } );
    }

    void OnClickCardSoftElement( int id ) {
        if ( m_bIsEditCards ) {
            m_eUICardSortType = (Common.UICardSortType)id;

            setCardSoft();
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Up and Down of one key set the same container sort; setUserCardsLoop applies the direction.
    /// Any unlisted value falls back to get-time order and also resets the field, so the loop walks
    /// backward for it.
    /// </summary>
    void setCardSoft() {
        switch ( m_eUICardSortType ) {
            case Common.UICardSortType.OrderByAttackUp: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByAttack );
                    break;
                }
            case Common.UICardSortType.OrderByAttackDown: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByAttack );
                    break;
                }
            case Common.UICardSortType.OrderByHpUp: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByHp );
                    break;
                }
            case Common.UICardSortType.OrderByHpDown: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByHp );
                    break;
                }
            case Common.UICardSortType.OrderByCostUp: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByCost );
                    break;
                }
            case Common.UICardSortType.OrderByCostDown: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByCost );
                    break;
                }
            case Common.UICardSortType.OrderByLevelUp: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByLevel );
                    break;
                }
            case Common.UICardSortType.OrderByLevelDown: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByLevel );
                    break;
                }
            default: {
                    m_objCardContainer.SetCardsSortType( CardSortType.OrderByGetTime );
                    m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                    break;
                }
        }
    }

    void OnGUIClickStar() {
        UISystem.Instance.CreateMessageBox( "GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
            SelectGroup t_obj = layer.GetComponent<SelectGroup>();
            // Common.UIStar.Ssr backs the all-stars entry, and isSelectStar lets every card
            // through for it.
            t_obj.AddElement( "allStartLv", (int)Common.UIStar.Ssr );
            t_obj.AddElement( "startLv_1", (int)Common.UIStar.N );
            t_obj.AddElement( "startLv_2", (int)Common.UIStar.R );
            t_obj.AddElement( "startLv_3", (int)Common.UIStar.SR );
            t_obj.AddElement( "startLv_4", (int)Common.UIStar.SSR );
            t_obj.AddElement( "startLv_5", (int)Common.UIStar.UR );
            // Card and rune modes keep separate star choices.
            if ( m_bIsEditCards ) {
                t_obj.setSelectElement( (int)m_eCardUIStar );
            } else {
                t_obj.setSelectElement( (int)m_eRuneUIStar );
            }
            t_obj.ShowGroup( OnClickStarElement );
        } );
    }

    void OnClickStarElement( int id ) {
        if ( m_bIsEditCards ) {
            m_eCardUIStar = (Common.UIStar)id;
        } else {
            m_eRuneUIStar = (Common.UIStar)id;
        }
        ReShowCardsRunes();
    }

    void OnGUIClickRaceProperty() {
        UISystem.Instance.CreateMessageBox( "GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (UIMessageBox layer) => {
            SelectGroup t_obj = layer.GetComponent<SelectGroup>();
            // Card mode lists races and rune mode lists rune properties, each with its own
            // callback and preselected value.
            if ( m_bIsEditCards ) {
                t_obj.AddElement( "all_races", (int)Common.UICardRace.All );
                t_obj.AddElement( "kindom", (int)Common.UICardRace.Kingdom );
                t_obj.AddElement( "senlin", (int)Common.UICardRace.Woods );
                t_obj.AddElement( "hell", (int)Common.UICardRace.Hell );
                t_obj.AddElement( "manghuan", (int)Common.UICardRace.Band );
                t_obj.AddElement( "mozu", (int)Common.UICardRace.Tribe ); 
                t_obj.setSelectElement( (int)m_eUICardRace );
                t_obj.ShowGroup( OnClickCardRaceElement );
            } else {
                t_obj.AddElement( "all_qua", (int)Common.UIRuneProperty.All );
                t_obj.AddElement( "g_qua", (int)Common.UIRuneProperty.Gold );
                t_obj.AddElement( "w_qua", (int)Common.UIRuneProperty.Wood );
                t_obj.AddElement( "wi_qua", (int)Common.UIRuneProperty.Water );
                t_obj.AddElement( "f_qua", (int)Common.UIRuneProperty.Fire ); 
                t_obj.setSelectElement( (int)m_eUIRuneProperty );
                t_obj.ShowGroup( OnClickRunePropertyElement );
            }
        } );
    }

    void OnClickCardRaceElement( int id ) {
        if ( m_bIsEditCards ) {
            m_eUICardRace = (Common.UICardRace)id;
            ReShowCardsRunes();
        }
    }

    void OnClickRunePropertyElement( int id ) {
        if ( !m_bIsEditCards ) {
            m_eUIRuneProperty = (Common.UIRuneProperty)id;
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// In rune mode this only clears, since no rune loop is refilled here.
    /// </summary>
    void ReShowCardsRunes() {
        ClearCardsRunes();
        if ( m_bIsEditCards ) {
            setUserCardsLoop();
        }
    }

    /// <summary>
    /// userID is a card or rune id looked up in its database. An unknown id fails the filter unless
    /// the all value is chosen. The star number is cast to the enum, so enum values must match the
    /// data's star numbers.
    /// </summary>
    bool isSelectStar( string userID, bool isCard ) {
        if ( isCard ) {
            if ( m_eCardUIStar == Common.UIStar.Ssr ) {
                return true;
            }

            CardData t_tempCard = Singleton<CardDataBase>.Instance.GetCardForID( userID );
            if ( t_tempCard == null ) {
                return false;
            }

            if ( m_eCardUIStar == (Common.UIStar)t_tempCard.Star ) {
                return true;
            }

        } else {

            if ( m_eRuneUIStar == Common.UIStar.Ssr ) {
                return true;
            }
            RuneData t_tempRune = Singleton<RuneDataBase>.Instance.GetRuneForID( userID );

            if ( t_tempRune == null ) {
                return false;
            }

            if ( m_eRuneUIStar == (Common.UIStar)t_tempRune.Star ) {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Race is stored as a string and parsed to an int for comparison with the enum; a non-numeric
    /// race throws.
    /// </summary>
    bool isSelectRace( string userID ) {
        if ( m_eUICardRace == Common.UICardRace.All ) {
            return true;
        }

        if ( int.Parse( Singleton<CardDataBase>.Instance.GetCardForID( userID ).Race ) == (int)m_eUICardRace ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same pattern as isSelectRace, applied to rune properties.
    /// </summary>
    bool isSelectProperty( string userID ) {
        if ( m_eUIRuneProperty == Common.UIRuneProperty.All ) {
            return true;
        }

        if ( int.Parse( Singleton<RuneDataBase>.Instance.GetRuneForID( userID ).Property ) == (int)m_eUIRuneProperty ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hooked to CardLoop.onFinished in OnLoad; the details button shows only when the drag ends
    /// with a selected card.
    /// </summary>
    void OnDragFinished() {
        if ( m_parentCardLoop.SelectCardObj != null ) {
            OnGUISeeDetails( true );
        }
    }

    public void OnGUISeeDetails( bool bShow ) {
        m_objCardSeeDetails.SetActive( bShow );
    }

    /// <summary>
    /// The element's cardId holds a user card id, which is mapped to a card id for the details
    /// window; the window opens with no buttons.
    /// </summary>
    void OnGUIClickDefDetails() {
        if ( m_parentCardLoop.SelectCardObj && m_bIsEditCards )
        {
            UICardElement t_card = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();

            UserCardInfo t_userCardTemp = new UserCardInfo(
                "0",
                m_objCardContainer.GetCardId( t_card.cardId ),
                10,
                false
            );

            CardRuneDetailsWindow.ShowUserCard(
                t_userCardTemp,
                CardRuneDetailsWindow.ButtonType.None,
                CardRuneDetailsWindow.ButtonType.None
            );
        }
    }

    public GameObject LastUI {
        get { return m_LastUI; }
        set { m_LastUI = value; }
    }

    /// <summary>
    /// Callback for CardLoop; the return value tells it whether the change took effect. After each
    /// success m_cardkeys is refreshed from the slots, so FindCard matches the new selection.
    /// </summary>
    public bool OnGUIClickCardEquip( string userCardId, bool isEquip ) {
        if ( isEquip ) {
            if ( m_objSelectCards.EquipCard( userCardId, m_objCardContainer.GetCardId( userCardId ) ) ) {
                m_cardkeys = m_objSelectCards.GetEquipUserCards();
                return true;
            } else {
                return false;
            }
        } else {
            if ( m_objSelectCards.UnEquipCard( userCardId ) ) {
                // Removing the prize card clears the prize and its flag, which blocks joining
                // until a new prize is set.
                if ( userCardId == m_strPrize ) {
                    m_objSelectCards.HideSelectFlag();
                    m_strPrize = null;
                }
                m_cardkeys = m_objSelectCards.GetEquipUserCards();
                return true;
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Reached through SendMessageUpwards when a slot's details window returns Unequip; after the
    /// unequip, the loop is told to mark the card as not equipped.
    /// </summary>
    void OnGUIUnEquipCard( string id ) {
        if ( OnGUIClickCardEquip( id, false ) && m_bIsEditCards ) {
            CardLoop.EquipStruct t_equipStruct = new CardLoop.EquipStruct();
            t_equipStruct.id = id;
            t_equipStruct.equip = false;
            m_parentCardLoop.SendMessage( "OnEquipElement", t_equipStruct, SendMessageOptions.RequireReceiver );
            m_parentCardLoop.BroadcastMessage( "OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver );
        }
    }

    /// <summary>
    /// While the dark backdrop of prize-pick mode is up, both effects are hidden. Otherwise, with a
    /// prize chosen, the join effect shows once all seven slots are filled; without a prize, the
    /// prize effect shows at seven instead.
    /// </summary>
    void Update() {
        if(m_objBackground_black.activeSelf) {
            m_objPrizeEffect.SetActive(false);
            m_objJoinEffect.SetActive(false);
        } else {
            if(m_strPrize != null) {
                m_objPrizeEffect.SetActive(false);
                if(m_objSelectCards.ValidCard() == 7) {
                    m_objJoinEffect.SetActive(true);
                } else {
                    m_objJoinEffect.SetActive(false);
                }
            } else {
                if(m_objSelectCards.ValidCard() == 7) {
                    m_objPrizeEffect.SetActive(true);
                } else {
                    m_objPrizeEffect.SetActive(false);
                }
                m_objJoinEffect.SetActive(false);
            }
        }
    }

    void OnClickJoin() {
        if(m_strPrize == null) {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                    layer.GetComponent<AlphaBox>().Init("cardFightChoiceRewardCardTips", "dialog_sclose");
            });
            return;
        }

        // Collects the seven equipped card ids and refuses if any slot is empty. Only the first id
        // equal to the prize's card id is dropped, so a second copy stays in the other list. For
        // ids a, b, c, d, e, f, g with prize c, the form gets OtherCardId "a_b_d_e_f_g" and
        // PrizeCardId c.
        string otherCards = "";
        string[] cardIdArray = m_objSelectCards.GetEquipCardIDs();
        string cardId = m_objCardContainer.GetCardId( m_strPrize );
        bool bFind = false;
        string[] otherCardArray = new string[6];
        int index = 0;
        for(int i = 0; i < cardIdArray.Length; ++i) {
            if(cardIdArray[i] == null) {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                        layer.GetComponent<AlphaBox>().Init("cardFightNoFightCardTips", "dialog_sclose");
                });
                return;
            }

            if(cardId == cardIdArray[i] && !bFind) {
                bFind = true;
                continue;
            }
            otherCardArray[index++] = cardIdArray[i];
        }

        // Joins the six entries with '_' between them and none after the last.
        for(int i = 0; i < otherCardArray.Length - 1; ++i) {
            otherCards += otherCardArray[i] + "_";
        }
        otherCards += otherCardArray[otherCardArray.Length - 1];

        WWWForm _form = new WWWForm();
        _form.AddField("type", Singleton<TournamentLogicData>.Instance.type);
        _form.AddField("OtherCardId", otherCards);
        _form.AddField("PrizeCardId", m_objCardContainer.GetCardId(m_strPrize));
        GameServer.Instance.Request("melee.php?do=SetCardGroup", _form, OnAckSetCards);
        // Loading starts after the request is issued; OnAckSetCards ends it.
        UISystem.Instance.StartLoading( gameObject );
    }

    void OnAckSetCards( GameServer.Response res ) {
        UISystem.Instance.OnLoadOK( gameObject );

        // On any failure the screen stays open.
        if(!res.Success || res.NetError) {
            return;
        }

        // Status 3 only closes the screen. Status 2 is moved to 3, and the player's own card group
        // window then opens with a hint.
        if(Singleton<TournamentLogicData>.Instance.status == 3) {
            UISystem.Instance.Backward(gameObject, null);
        } else if(Singleton<TournamentLogicData>.Instance.status == 2) {
            Singleton<TournamentLogicData>.Instance.status = 3;
            UISystem.Instance.Backward(gameObject, null);
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface", (UIWindow obj) => {
                    obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID,
                                                                            Singleton<TournamentLogicData>.Instance.type,
                                                                            false);
                    obj.GetComponent<TournamentCardGroupInterface>().SetHint();
            });
        }
    }

    /// <summary>
    /// Prize picking needs all seven slots filled; it shows the backdrop and turns every slot into
    /// a prize picker.
    /// </summary>
    void OnClickSetPrize() {
        if(m_objSelectCards.ValidCard() < 7) return;
        m_objBackground_black.SetActive(true);
        m_objSelectCards.EnableSetFlag();
    }

    /// <summary>
    /// Called by the clicked slot, which shows its own flag after this hides the rest; leaving
    /// prize-pick mode also hides the backdrop.
    /// </summary>
    public void SetPrize(string userCardId) {
        m_strPrize = userCardId;
        m_objSelectCards.HideSelectFlag();
        m_objBackground_black.SetActive(false);
        m_objSelectCards.DisableSetFlag();
    }

    /// <summary>
    /// Replaces the selection with one of the ten presets, then rebuilds the slots, prize and loop
    /// from it.
    /// </summary>
    void OnClickRank() {
        int randomSet = UnityEngine.Random.Range( 0, m_strUserCardIdSet.Length );

        m_cardkeys = m_strUserCardIdSet[randomSet].Split( new char[] { '_' } );

        RefreshSelectCards();
    }
}
