/*
 * Runs the arena-king deck editing window. Init asks the server for the configure data.
 * EnterSelect stores the returned cards, sets up the card and rune placement panels and fills the
 * scrolling CardLoop. The flag m_bIsEditCards decides whether the loop lists cards or runes, and a
 * sort, star, race or property choice rewrites its filter field and calls ReShowCardsRunes to
 * clear and rebuild the loop. Equip and unequip clicks go through the placement panels, and
 * NetSSetCardGroup joins their equipped ids with underscores, posts them and closes the window
 * once the save succeeds.
 */
using System;
using UnityEngine;
using Spine;
using DG.Tweening;

public class UIArenakingConfigureCard : UIWindow
{
    /// <summary>
    /// Switches the window to card mode. It returns at once when m_bLoaded is set and cards are
    /// already shown, so a repeated tab click does not rebuild the list. While m_bIsFirstIn is
    /// still true, the placement slots are reloaded from the saved group before the rebuild.
    /// </summary>
    void OnGUIGetUserCards()
    {
        if (m_bLoaded && m_bIsEditCards)
            return;

        // This clear runs while the flag still holds the old mode. ReShowCardsRunes clears again
        // after the flip, so the set-skill button ends up matching the new mode.
        ClearCardsRunes();
        m_bIsEditCards = true;
        if (m_bIsFirstIn)
            setEquipCardsRunes();
        ReShowCardsRunes();
    }

    /// <summary>
    /// The rune-mode counterpart of OnGUIGetUserCards, with the same guard and first-entry reload.
    /// </summary>
    void OnGUIGetUserRunes()
    {
        if (m_bLoaded && !m_bIsEditCards)
            return;

        ClearCardsRunes();
        m_bIsEditCards = false;
        if (m_bIsFirstIn)
            setEquipCardsRunes();
        ReShowCardsRunes();
    }

    /// <summary>
    /// Wired to m_parentCardLoop.onFinished in EnterSelect. It opens the details panel only when a
    /// drag leaves an element selected.
    /// </summary>
    private void OnDragFinished()
    {
        if (m_parentCardLoop.SelectCardObj != null)
        {
            OnGUISeeDetails(true);
        }
    }

    /// <summary>
    /// Rebuilds the loop with the player's arena cards that pass the star and race filters. Each
    /// element is flagged as equipped or not, and the current filters are then pushed back to the
    /// filter buttons.
    /// </summary>
    void setUserCardsLoop()
    {
        // Equip clicks on loop elements go to OnGUIClickCardEquip, and selection changes go to
        // OnGUISeeDetails.
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);

        // The up and down UI choices map to one key on the card collection. Direction is never
        // passed to the collection; it comes from the order the ids are walked below.
        setCardSoft();

        string[] cardIds = UserData.Instance.ArenaKingCards.GetUserCardIDs();

        // A "Down" choice walks the ids from the first index upward; every other choice walks from
        // the last index down. With four ids, OrderByHpDown visits 0,1,2,3 and OrderByHpUp visits
        // 3,2,1,0.
        bool isBackWards = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown || m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByHpDown || m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;

        // With an empty array, both directions start at their stop value (0 and 0, or -1 and -1),
        // so the loop body never runs.
        int i = isBackWards ? 0 : cardIds.Length - 1;
        int stop = isBackWards ? cardIds.Length : -1;

        // Stays null when the player has no card-group collection, so the membership check below
        // then marks nothing as equipped.
        UserCardGroup defaultGroup = UserData.Instance.ArenaKingCardGroup == null ? null : UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);

        for (; i != stop; )
        {
            UserCardInfo userInfo = UserData.Instance.ArenaKingCards.GetUserCardInfo(cardIds[i]);
            if (userInfo != null && isSelectStar(userInfo.CardId, true) && isSelectRace(userInfo.CardId))
            {
                bool isAdd = false;
                // On first entry the panels are not yet the source of truth. A new group marks
                // every card as equipped only when there is no group id and this is not the hall,
                // which is the case where EnterSelect calls EquipAllCard. An existing group uses
                // membership in the default group. Later rebuilds ask the card placement panel.
                if (m_bIsFirstIn)
                {
                    if (m_bIsCreateNewGroud)
                    {
                        isAdd = string.IsNullOrEmpty(m_strNowGroupId) && !m_bIsHall ? true : false;
                    }
                    else
                        isAdd = defaultGroup != null && defaultGroup.GetUserCardInfo(cardIds[i]) != null;
                }
                else
                {
                    isAdd = m_UICardPlaceMain.FindCard(cardIds[i]);
                }
                m_parentCardLoop.addCardElement(cardIds[i], userInfo.Level, isAdd);
            }

            if (isBackWards) i++;
            else i--;
        }

        m_parentCardLoop.Recenter(true);

        // BroadcastMessage reaches every component on this object and its children, so any filter
        // button listening for these names shows the current choice.
        base.gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar);
        base.gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace);
    }

    /// <summary>
    /// Same walk as setUserCardsLoop, filtered by rune star and property. A new group marks no rune
    /// as equipped on first entry, because EnterSelect equips only cards.
    /// </summary>
    void setUserRunesLoop()
    {
        m_parentCardLoop.Init(OnGUIClickRuneEquip, OnGUISeeDetails);
        setRuneSoft();

        string[] runeIds = UserData.Instance.ArenaKingRunes.GetUserRuneIDs();

        // Only the level-down and star-down choices walk forward from index 0. Get-time and the up
        // choices walk from the end.
        bool isBackWards = m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelDown || m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarDown;

        int i = isBackWards ? 0 : runeIds.Length - 1;
        int stop = isBackWards ? runeIds.Length : -1;

        UserCardGroup defaultGroup = UserData.Instance.ArenaKingCardGroup == null ? null : UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);

        for (; i != stop; )
        {
            UserRuneInfo userInfo = UserData.Instance.ArenaKingRunes.GetUserRuneInfo(runeIds[i]);
            if (isSelectStar(userInfo.RuneId, false) && isSelectProperty(userInfo.RuneId))
            {
                bool isAdd = false;
                if (m_bIsFirstIn)
                {
                    if (m_bIsCreateNewGroud)
                    {
                        isAdd = false;
                    }
                    else
                    {
                        isAdd = defaultGroup != null && defaultGroup.GetUserRuneInfo(runeIds[i]) != null;
                    }
                }
                else
                {
                    isAdd = m_UIRunePlaceMain.FindRune(runeIds[i]);
                }
                m_parentCardLoop.addCardElement(runeIds[i], userInfo.Level, isAdd);
            }
            if (isBackWards) i++;
            else i--;
        }

        // Card mode passes true and rune mode passes false to Recenter.
        m_parentCardLoop.Recenter(false);

        base.gameObject.BroadcastMessage("OnGUIStar", m_eRuneUIStar);
        base.gameObject.BroadcastMessage("OnGUIRuneProperty", m_eUIRuneProperty);
    }

    /// <summary>
    /// Saves the deck. A loading overlay is started first, and NetRSetCardGroup removes it when the
    /// server answers.
    /// </summary>
    void NetSSetCardGroup()
    {
        UISystem.Instance.StartLoading(base.gameObject);
        WWWForm form = new WWWForm();

        string strEquipCards = "";
        string[] strCards = m_UICardPlaceMain.GetEquipCards();
        if (strCards != null)
        {
            // Empty slots are skipped, and an underscore goes only between kept ids. For example,
            // slots "12", "" and "7" give "12_7", and all-empty slots give an empty string.
            for (int i = 0; i < strCards.Length; i++)
            {
                if (!string.IsNullOrEmpty(strCards[i]))
                {
                    if (strEquipCards != "")
                        strEquipCards += "_";
                    strEquipCards += strCards[i];
                }
            }
        }

        string strEquipRunes = "";
        string[] strRunes = m_UIRunePlaceMain.GetEquipRunes();
        if (strRunes != null)
        {
            for (int i = 0; i < strRunes.Length; i++)
            {
                if (!string.IsNullOrEmpty(strRunes[i]))
                {
                    if (strEquipRunes != "")
                        strEquipRunes += "_";
                    // Rune slots hold user rune ids, and each is mapped through the player's rune
                    // collection to its RuneId before joining. Cards are sent as stored in their
                    // slots.
                    UserRuneInfo info = UserData.Instance.ArenaKingRunes.GetUserRuneInfo(strRunes[i]);
                    strEquipRunes += info.RuneId;
                }
            }
        }

        form.AddField("UserCardIds", strEquipCards);
        // GroupId is left out when creating a new group and present when overwriting an existing
        // one.
        if (!m_bIsCreateNewGroud)
            form.AddField("GroupId", m_strNowGroupId);
        form.AddField("RuneIds", strEquipRunes);

        GameServer.Instance.Request("arenaking.php?do=SaveCardGroup", form, NetRSetCardGroup);
    }

    /// <summary>
    /// True when Init got an empty group id, unless the IsCreateNewGroud setter changes it
    /// afterwards. It decides whether the saved group is loaded into the slots and whether GroupId
    /// is sent on save.
    /// </summary>
    bool m_bIsCreateNewGroud;
    GameObject m_LastUI;
    /// <summary>
    /// The group id passed to Init. When it is empty outside the hall, all cards are equipped and a
    /// tip box is shown on entry.
    /// </summary>
    string m_strNowGroupId;

    /// <summary>
    /// The overlay is removed whether or not the save worked. Only a successful save marks the
    /// enter-game window for a schedule update (only for a new group) and goes back. On failure the
    /// window stays open with its edits.
    /// </summary>
    void NetRSetCardGroup(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (ret.Success)
        {
            UIArenakingEnterGame.m_bUpdateSchedule = m_bIsCreateNewGroud;

            UISystem.Instance.Backward(base.gameObject);
        }
    }

    /// <summary>
    /// Empties the loop and hides the details panel together, so no panel outlives the element it
    /// described.
    /// </summary>
    void ClearCardsRunes()
    {
        m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
    }

    void OnGUICancel()
    {
        UISystem.Instance.Backward(base.gameObject);
    }

    /// <summary>
    /// Builds a sort menu in the shared selection box. Card mode offers nine card orders and rune
    /// mode five rune orders, with the current choice preselected. Enum values travel through the
    /// box as ints and are cast back in the click handlers.
    /// </summary>
    void OnGUIClickSoft()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            var com = layer.GetComponent<SelectGroup>();

            if (m_bIsEditCards)
            {
                com.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
                com.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                com.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
                com.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
                com.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                com.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
                com.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
                com.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
                com.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);

                com.setSelectElement((int)m_eUICardSortType);
                com.ShowGroup(OnClickCardSoftElement);
            }
            else
            {
                com.AddElement("cardArrange_1", (int)Common.UIRuneSortType.OrderByGetTime);
                com.AddElement("cardArrange_11", (int)Common.UIRuneSortType.OrderByLevelUp);
                com.AddElement("cardArrange_12", (int)Common.UIRuneSortType.OrderByLevelDown);
                com.AddElement("cardArrange_4", (int)Common.UIRuneSortType.OrderByStarUp);
                com.AddElement("cardArrange_5", (int)Common.UIRuneSortType.OrderByStarDown);

                com.setSelectElement((int)m_eUIRuneSortType);
                com.ShowGroup(OnClickRuneSoftElement);
            }
        });
    }

    /// <summary>
    /// A card sort choice is ignored if the window has meanwhile switched to runes, so the rune
    /// list is never rebuilt with a card order.
    /// </summary>
    void OnClickCardSoftElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_eUICardSortType = (Common.UICardSortType)id;

            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Collapses each up/down pair into one collection key; for example, OrderByCostDown and
    /// OrderByCostUp both set OrderByCost. Any other value, including OrderByGetTime itself, falls
    /// to default and resets the field to OrderByGetTime.
    /// </summary>
    void setCardSoft()
    {
        switch (m_eUICardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                UserData.Instance.ArenaKingCards.SetCardsSortType(CardSortType.OrderByAttack);
                break;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                UserData.Instance.ArenaKingCards.SetCardsSortType(CardSortType.OrderByHp);
                break;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                UserData.Instance.ArenaKingCards.SetCardsSortType(CardSortType.OrderByCost);
                break;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                UserData.Instance.ArenaKingCards.SetCardsSortType(CardSortType.OrderByLevel);
                break;

            default:
                UserData.Instance.ArenaKingCards.SetCardsSortType(CardSortType.OrderByGetTime);
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// Applies a rune sort choice only while in rune mode.
    /// </summary>
    void OnClickRuneSoftElement(int id)
    {
        if (!m_bIsEditCards)
        {
            m_eUIRuneSortType = (Common.UIRuneSortType)id;

            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Rune version of setCardSoft: level and star pairs collapse to one key, and anything else
    /// becomes OrderByGetTime.
    /// </summary>
    void setRuneSoft()
    {
        switch (m_eUIRuneSortType)
        {
            case Common.UIRuneSortType.OrderByLevelUp:
            case Common.UIRuneSortType.OrderByLevelDown:
                UserData.Instance.ArenaKingRunes.SetRunesSortType(RuneSortType.OrderByLevel);
                break;
            case Common.UIRuneSortType.OrderByStarUp:
            case Common.UIRuneSortType.OrderByStarDown:
                UserData.Instance.ArenaKingRunes.SetRunesSortType(RuneSortType.OrderByStar);
                break;
            default:
                UserData.Instance.ArenaKingRunes.SetRunesSortType(RuneSortType.OrderByGetTime);
                m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// One star menu serves both modes. Only the preselected value differs, taken from the card or
    /// rune star filter.
    /// </summary>
    void OnGUIClickStar()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            var com = layer.GetComponent<SelectGroup>();

            com.AddElement("allStartLv", (int)Common.UIStar.All);
            com.AddElement("startLv_1", (int)Common.UIStar.Star1);
            com.AddElement("startLv_2", (int)Common.UIStar.Star2);
            com.AddElement("startLv_3", (int)Common.UIStar.Star3);
            com.AddElement("startLv_4", (int)Common.UIStar.Star4);
            com.AddElement("startLv_5", (int)Common.UIStar.Star5);
            if (m_bIsEditCards)
            {
                com.setSelectElement((int)m_eCardUIStar);
            }
            else
            {
                com.setSelectElement((int)m_eRuneUIStar);
            }

            com.ShowGroup(OnClickStarElement);
        });
    }

    /// <summary>
    /// Writes only the star filter of the current mode, so each mode keeps its own star choice
    /// across tab switches.
    /// </summary>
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

        ReShowCardsRunes();
    }

    /// <summary>
    /// The second filter button shows races in card mode and rune properties in rune mode.
    /// </summary>
    void OnGUIClickRaceProperty()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            var com = layer.GetComponent<SelectGroup>();
            if (m_bIsEditCards)
            {
                com.AddElement("all_races", (int)Common.UICardRace.All);
                com.AddElement("kindom", (int)Common.UICardRace.Kindom);
                com.AddElement("senlin", (int)Common.UICardRace.Senlin);
                com.AddElement("hell", (int)Common.UICardRace.Hell);
                com.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
                com.AddElement("mozu", (int)Common.UICardRace.Mozu);

                com.setSelectElement((int)m_eUICardRace);
                com.ShowGroup(OnClickCardRaceElement);
            }
            else
            {
                com.AddElement("all_qua", (int)Common.UIRuneProperty.All);
                com.AddElement("g_qua", (int)Common.UIRuneProperty.Gree);
                com.AddElement("w_qua", (int)Common.UIRuneProperty.Azure);
                com.AddElement("wi_qua", (int)Common.UIRuneProperty.Wind);
                com.AddElement("f_qua", (int)Common.UIRuneProperty.Fire);

                com.setSelectElement((int)m_eUIRuneProperty);
                com.ShowGroup(OnClickRunePropertyElement);
            }
        });
    }

    void OnClickCardRaceElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_eUICardRace = (Common.UICardRace)id;

            ReShowCardsRunes();
        }
    }

    void OnClickRunePropertyElement(int id)
    {
        if (!m_bIsEditCards)
        {
            m_eUIRuneProperty = (Common.UIRuneProperty)id;

            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// The single rebuild path used after every filter, sort or tab change: clear, then refill the
    /// loop for the current mode.
    /// </summary>
    void ReShowCardsRunes()
    {
        ClearCardsRunes();

        if (m_bIsEditCards)
            setUserCardsLoop();
        else
            setUserRunesLoop();
    }

    /// <summary>
    /// "All" passes without a lookup, and an id with no template fails. Otherwise the item passes
    /// only when the star enum's integer value equals the template's Star field.
    /// </summary>
    bool isSelectStar(string userID, bool isCard)
    {
        if (isCard)
        {
            if (m_eCardUIStar == Common.UIStar.All)
                return true;
            CardData cardData = CardDataBase.Instance.GetCardForID(userID);
            if (cardData == null)
                return false;
            if ((int)m_eCardUIStar == cardData.Star)
                return true;
        }
        else
        {
            if (m_eRuneUIStar == Common.UIStar.All)
                return true;
            RuneData runeData = RuneDataBase.Instance.GetRuneForID(userID);
            if (runeData == null)
                return false;
            if ((int)m_eRuneUIStar == runeData.Star)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The template is fetched before the "All" test because "All" still drops cards whose Race is
    /// "98". Under "All" a card with no template passes. Under a specific race it fails.
    /// </summary>
    bool isSelectRace(string userID)
    {
        CardData cardData = CardDataBase.Instance.GetCardForID(userID);
        if (m_eUICardRace == Common.UICardRace.All)
        {
            if (cardData != null)
            {
                if (cardData.Race == "98")
                    return false;
            }
            return true;
        }
        
        // Race is stored as a string and parsed here. int.Parse throws if the string is not an
        // integer.
        if (cardData != null && int.Parse(cardData.Race) == (int)m_eUICardRace)
            return true;
        return false;
    }

    /// <summary>
    /// "All" passes without a lookup. Otherwise the rune's Property string is parsed and compared
    /// with the enum's integer value, and a missing template fails.
    /// </summary>
    bool isSelectProperty(string userID)
    {
        if (m_eUIRuneProperty == Common.UIRuneProperty.All)
            return true;
        RuneData runeData = RuneDataBase.Instance.GetRuneForID(userID);
        if (runeData != null)
        {
            if (int.Parse(runeData.Property) == (int)m_eUIRuneProperty)
                return true;
        }
        return false;
    }







    /// <summary>
    /// Placement panel holding the equipped card slots. Its GetEquipCards result is what gets
    /// saved.
    /// </summary>
    public UICardPlaceMain m_UICardPlaceMain;
    public UIRunePlaceMain m_UIRunePlaceMain;
    public GameObject m_objCardElement;
    public GameObject m_objRuneElement;
    public GameObject m_objCardSeeDetails;
    public GameObject m_objCardSetSkill;
    /// <summary>
    /// The scrolling list of owned cards or runes. Its SelectCardObj is the element the details,
    /// set-skill and effect code act on.
    /// </summary>
    public CardLoop m_parentCardLoop;
    public StringIDLabel m_StrIDSort;
    public StringIDLabel m_StrSeeDis;
    /// <summary>
    /// Shows "owned-in-deck/MaxInDeck" for limited cards. Its parent is hidden whenever the details
    /// panel closes.
    /// </summary>
    public UILabel m_lavelEquipNum;
    /// <summary>
    /// Cleared in Init and checked by the two tab handlers to skip a rebuild of the mode already
    /// shown.
    /// </summary>
    bool m_bLoaded;
    SelectGroup.OnClickElement m_OnClickSoftElement;
    int m_GroupType;
    /// <summary>
    /// True lists cards and false lists runes. Nearly every handler branches on it.
    /// </summary>
    bool m_bIsEditCards = true;
    /// <summary>
    /// True from Init until EnterSelect has filled the loop once. While true, the equipped flags
    /// come from the saved group or the new-group rule instead of the placement panels.
    /// </summary>
    bool m_bIsFirstIn = true;
    bool m_bIsHall;

    /// <summary>
    /// Cards and runes keep separate sort and star fields, so switching tabs restores each mode's
    /// own filters.
    /// </summary>
    Common.UICardSortType m_eUICardSortType;
    Common.UIRuneSortType m_eUIRuneSortType;
    Common.UIStar m_eCardUIStar, m_eRuneUIStar;
    Common.UICardRace m_eUICardRace;
    Common.UIRuneProperty m_eUIRuneProperty;

    /// <summary>
    /// The highlight on the set-skill button. Any existing one is destroyed before a new one is
    /// made.
    /// </summary>
    Effect m_objEffect;

    /// <summary>
    /// startLoading keeps the window in its loading state. EnterSelect later calls OnLoadOK, or
    /// OnWindowLoadFailedAndBackward on failure.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_StrIDSort.stringID = "排序";
        m_StrSeeDis.stringID = "查看详情";
        op.startLoading = true;
    }

    /// <summary>
    /// Handles the EnterConfigure reply. On failure the window closes. Otherwise the card list and
    /// panels are set up only when the reply carries CardInfos.
    /// </summary>
    void EnterSelect(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            UISystem.Instance.OnWindowLoadFailedAndBackward(this);
            return;
        }
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (ret.Data.Contains("CardInfos"))
        {
            UserData.Instance.setArenakingCards(ret.Data["CardInfos"]);

            m_parentCardLoop.onFinished = OnDragFinished;

            // The reply's Cost value is parsed and handed to the card panel; a missing or
            // non-integer value would throw here.
            m_UICardPlaceMain.Init(int.Parse(ret.Data["Cost"].ToString()));
            m_UICardPlaceMain.onClick = onGUIClickPlacementCard;
            m_UIRunePlaceMain.Init();
            m_UIRunePlaceMain.onClick = onGUIClickPlacementRune;

            // Slot limits must be set before EquipAllCard below, because equipping happens against
            // those limits.
            setEquipCardsRunes();
            if (string.IsNullOrEmpty(m_strNowGroupId) && !m_bIsHall)
            {
                // Resets the arena group data to an empty id with no contents before equipping
                // every card for a fresh group.
                UserData.Instance.setArenakingCardGroup("", null);

                EquipAllCard();
            }

            if (m_bIsEditCards)
                setUserCardsLoop();
            else
                setUserRunesLoop();

            // Cleared only after the first fill, so that fill still used the first-entry equipped
            // rules.
            m_bIsFirstIn = false;
        }

        // Shown even when the reply had no CardInfos, using the same new-group-outside-hall test.
        if(string.IsNullOrEmpty(m_strNowGroupId) && !m_bIsHall)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("pvpDeployskillTips", "dialog_sclose");
            });
        }
    }

    /// <summary>
    /// Public entry point. It records the mode and group, decides whether this is a new group and
    /// starts the request. Because it overwrites m_bIsCreateNewGroud, a value set through
    /// IsCreateNewGroud before Init is lost.
    /// </summary>
    public void Init(bool isCard, string nowGroupId, bool isHall = false)
    {
        m_bIsHall = isHall;
        m_bLoaded = false;
        m_bIsEditCards = isCard;
        m_strNowGroupId = nowGroupId;
        m_GroupType = 0;

        // Hides any leftover details panel before the server answers.
        OnGUISeeDetails(false);

        m_bIsFirstIn = true;
        if (string.IsNullOrEmpty(m_strNowGroupId))
        {
            m_bIsCreateNewGroud = true;
        }
        else
        {
            m_bIsCreateNewGroud = false;
        }

        GameServer.Instance.Request("arenaking.php?do=EnterConfigure", null, EnterSelect);
    }

    /// <summary>
    /// Equips the ids "1" through "10" in order. EquipCard's result is ignored, so a refused id is
    /// skipped silently.
    /// </summary>
    public void EquipAllCard()
    {
        for (int i = 0; i < 10; i++)
        {
            m_UICardPlaceMain.EquipCard((i + 1).ToString());
        }
    }

    /// <summary>
    /// Sets card slots to 10 (with 100 as the panel's second argument) and rune slots to 4. For an
    /// existing group it equips the saved contents of the user's default group. For a new group the
    /// slots stay empty.
    /// </summary>
    void setEquipCardsRunes()
    {
        int openNum = 10;
        int prayCd = 100;
        m_UICardPlaceMain.setMaxEquipNum(openNum, prayCd);

        if (!m_bIsCreateNewGroud)
        {
            string[] saveCards = UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs();
            for (int i = 0; i < saveCards.Length; i++)
            {
                m_UICardPlaceMain.EquipCard(saveCards[i]);
            }
        }

        openNum = 4;
        m_UIRunePlaceMain.setMaxEquipNum(openNum);
        if (!m_bIsCreateNewGroud)
        {
            string[] saveRunes = UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
            for (int i = 0; i < saveRunes.Length; i++)
            {
                m_UIRunePlaceMain.EquipRune(saveRunes[i]);
            }
        }
    }

    /// <summary>
    /// Write-only. Init overwrites it, so it only matters when set after Init.
    /// </summary>
    public bool IsCreateNewGroud
    {
        set
        {
            m_bIsCreateNewGroud = value;
        }
    }

    /// <summary>
    /// Shows or hides the details panel, always removing the old highlight first. In card mode,
    /// showing it with a selected card whose SkillNew is empty or "0" adds a highlight to the
    /// set-skill button. Rune mode hides that button.
    /// </summary>
    public void OnGUISeeDetails(bool bShow)
    {
        m_objCardSeeDetails.SetActive(bShow);

        if (m_objEffect != null)
            UnityEngine.Object.Destroy(m_objEffect.gameObject);
        if (m_bIsEditCards)
        {
            m_objCardSetSkill.SetActive(true);

            if (bShow && m_parentCardLoop.SelectCardObj)
            {
                UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
                string id = element.cardId;
                var card = UserData.Instance.ArenaKingCards.GetUserCardInfo(id);
                if (card != null && (string.IsNullOrEmpty(card.SkillNew) || card.SkillNew == "0"))
                {
                    // The effect arrives through a callback, so m_objEffect is assigned only once
                    // it has been created.
                    Effect.Create("fx_rectBtn_active", (effect) =>
                    {
                        m_objEffect = effect;
                        m_objEffect.transform.parent = m_objCardSetSkill.transform;
                        // Scale is applied one tick later, while the local position is reset
                        // immediately after parenting.
                        GameClient.Instance.NextTick(() =>
                        {
                            m_objEffect.transform.localScale = Vector3.one;
                        });
                        m_objEffect.transform.localPosition = new Vector3(0, 0, 0);
                    });
                }
            }
        }
        else
        {
            m_objCardSetSkill.SetActive(false);
        }

        if (!bShow)
        {
            m_lavelEquipNum.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when an equipped card in the placement panel is clicked. It awaits the details window
    /// with a configure-skill button and the current arena season. If the window closes through
    /// that button, the skill editor opens for the same id.
    /// </summary>
    async void onGUIClickPlacementCard(string cardId)
    {
        CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options()
        {
            btnUp = CardRuneDetailsWindow.ButtonType.ConfigureSkill,
            btnDown = CardRuneDetailsWindow.ButtonType.Hide,
            seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
            spellDescSpecialMode = true
        };
        CardRuneDetailsWindow win = await CardRuneDetailsWindow.ShowUserCard(cardId, options);
        win.onClosed += (btn) =>
        {
            if (btn == CardRuneDetailsWindow.ButtonType.ConfigureSkill)
            {
                OnGUIEditSkill(cardId);
            }
        };
    }

    /// <summary>
    /// Rune details get the season and spell-description mode but no custom buttons, and nothing is
    /// awaited.
    /// </summary>
    void onGUIClickPlacementRune(string runeId)
    {
        CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options()
        {
            seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
            spellDescSpecialMode = true
        };
        CardRuneDetailsWindow.ShowUserRune(runeId, options);
    }

    /// <summary>
    /// Opens details for the loop's selected element. It returns early, logging an error, when the
    /// player item or its template cannot be found.
    /// </summary>
    async void OnGUIClickDefDetails()
    {
        if (!m_parentCardLoop.SelectCardObj)
            return;

        if (m_bIsEditCards)
        {
            UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            var userInfo = UserData.Instance.ArenaKingCards.GetUserCardInfo(element.cardId);
            if (userInfo == null)
            {
                DebugLog.LogError("用户卡牌" + element.cardId + "未找到");
                return;
            }
            CardData cardInfo = CardDataBase.Instance.GetCardForID(userInfo.CardId);
            if (cardInfo == null)
            {
                DebugLog.LogError("卡牌模板" + userInfo.CardId + "未找到");
                return;
            }
            var options = new CardRuneDetailsWindow.Options()
            {
                btnUp = CardRuneDetailsWindow.ButtonType.ConfigureSkill,
                btnDown = CardRuneDetailsWindow.ButtonType.Hide,
                seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
                spellDescSpecialMode = true
            };
            CardRuneDetailsWindow win = await CardRuneDetailsWindow.ShowUserCard(element.cardId, options);
            win.onClosed += (btn) =>
            {
                if (btn == CardRuneDetailsWindow.ButtonType.ConfigureSkill)
                {
                    // The lambda captures element, so the skill editor receives the id of the card
                    // that was selected when the window opened.
                    OnGUIEditSkill(element.cardId);
                }
            };
        }
        else
        {
            UIRuneElement element = m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>();
            var userInfo = UserData.Instance.ArenaKingRunes.GetUserRuneInfo(element.runeId);
            if (userInfo == null)
            {
                DebugLog.LogError("用户符文" + element.runeId + "未找到");
                return;
            }
            RuneData runeInfo = RuneDataBase.Instance.GetRuneForID(userInfo.RuneId);
            if (runeInfo == null)
            {
                DebugLog.LogError("符文模板" + userInfo.RuneId + "未找到");
                return;
            }
            var options = new CardRuneDetailsWindow.Options()
            {
                seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
                spellDescSpecialMode = true
            };
            await CardRuneDetailsWindow.ShowUserRune(element.runeId, options);
        }
    }

    /// <summary>
    /// Passes the player card's UserCardId to the skill editor. In rune mode it only logs, since
    /// runes have no skills here.
    /// </summary>
    void OnGUIClickSetSkill()
    {
        if (m_parentCardLoop.SelectCardObj)
        {
            if (m_bIsEditCards)
            {
                UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
                string id = element.cardId;
                var card = UserData.Instance.ArenaKingCards.GetUserCardInfo(id);
                if (card != null)
                {
                    OnGUIEditSkill(card.UserCardId);
                }
                else
                {
                    DebugLog.LogWarning("not find usercard...");
                }
            }
            else
            {
                DebugLog.LogWarning("no Rune...");
            }
        }
    }

    /// <summary>
    /// Callback for loop equip clicks and for OnGUIUnEquipCard. It returns the panel's result. For
    /// cards limited to one or two per deck it then updates the count label, even when the panel
    /// refused; two equipped copies of a MaxInDeck 2 card show "2/2".
    /// </summary>
    public bool OnGUIClickCardEquip(string id, bool isEquip)
    {
        bool bOk = false;
        if (isEquip)
        {
            bOk = m_UICardPlaceMain.EquipCard(id);
        }
        else
        {
            bOk = m_UICardPlaceMain.UnEquipCard(id);
        }

        var userInfo = UserData.Instance.ArenaKingCards.GetUserCardInfo(id);
        if (userInfo != null)
        {
            CardData cardData = CardDataBase.Instance.GetCardForID(userInfo.CardId);
            if (cardData != null)
            {
                if (cardData.MaxInDeck == 1 || cardData.MaxInDeck == 2)
                {
                    int sameCardCount = m_UICardPlaceMain.getSameCardNum(cardData.CardId);
                    m_lavelEquipNum.text = sameCardCount.ToString() + "/" + cardData.MaxInDeck.ToString();
                }
            }
        }
        
        return bOk;
    }

    /// <summary>
    /// Unequips through the panel. Only on success, and only in card mode, it tells the loop to
    /// clear that element's equipped mark and lets any child listening for OnGUIDownCardEquip
    /// react.
    /// </summary>
    void OnGUIUnEquipCard(string id)
    {
        if (OnGUIClickCardEquip(id, false))
        {
            if (m_bIsEditCards)
            {
                CardLoop.EquipStruct sendStruct = new CardLoop.EquipStruct();
                sendStruct.id = id;
                sendStruct.equip = false;
                m_parentCardLoop.SendMessage("OnEquipElement", sendStruct);
                m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Rune counterpart of OnGUIUnEquipCard, acting on the loop only in rune mode.
    /// </summary>
    void OnGUIUnEquipRune(string id)
    {
        if (OnGUIClickRuneEquip(id, false))
        {
            if (!m_bIsEditCards)
            {
                CardLoop.EquipStruct sendStruct = new CardLoop.EquipStruct();
                sendStruct.id = id;
                sendStruct.equip = false;
                m_parentCardLoop.SendMessage("OnEquipElement", sendStruct);
                m_parentCardLoop.BroadcastMessage("OnGUIDownRuneEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Opens the skill window and passes it the given id.
    /// </summary>
    void OnGUIEditSkill(string id)
    {
        DebugLog.Log("------");
        UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingSetSkill", (layer) =>
        {
            layer.GetComponent<ArenakingSetSkill>().Init(id);
        });
    }

    /// <summary>
    /// Callback for rune equip clicks. It returns whether the rune panel accepted the change.
    /// </summary>
    public bool OnGUIClickRuneEquip(string id, bool isEquip)
    {
        bool bOk = false;
        if (isEquip)
        {
            bOk = m_UIRunePlaceMain.EquipRune(id);
        }
        else
        {
            bOk = m_UIRunePlaceMain.UnEquipRune(id);
        }
        return bOk;
    }

    /// <summary>
    /// Reads the equipped ids from both panels, skips empty slots, and unequips each through the
    /// same path as a single unequip.
    /// </summary>
    void OnClickUnequipAll()
    {
        string[] cardIds = m_UICardPlaceMain.GetEquipCards();
        foreach (string cardId in cardIds)
        {
            if (string.IsNullOrEmpty(cardId))
                continue;
            OnGUIUnEquipCard(cardId);
        }

        string[] runeIds = m_UIRunePlaceMain.GetEquipRunes();
        foreach (string runeId in runeIds)
        {
            if (string.IsNullOrEmpty(runeId))
                continue;
            OnGUIUnEquipRune(runeId);
        }
    }

    /// <summary>
    /// Rebuilds the set-skill highlight for the selected card without touching the details panel or
    /// buttons. It uses the same empty-or-"0" SkillNew test as OnGUISeeDetails.
    /// </summary>
    public void UpdateEffect()
    {
        if (m_objEffect != null)
            UnityEngine.Object.Destroy(m_objEffect.gameObject);
        if (m_bIsEditCards && m_parentCardLoop.SelectCardObj)
        {
            UICardElement card = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            string id = card.cardId;
            var element = UserData.Instance.ArenaKingCards.GetUserCardInfo(id);
            if (element != null)
            {
                if (string.IsNullOrEmpty(element.SkillNew) || element.SkillNew == "0")
                {
                    Effect.Create("fx_rectBtn_active", (effect) =>
                    {
                        m_objEffect = effect;
                        m_objEffect.transform.parent = m_objCardSetSkill.transform;
                        GameClient.Instance.NextTick(() =>
                        {
                            m_objEffect.transform.localScale = Vector3.one;
                        });
                        m_objEffect.transform.localPosition = new Vector3(0, 0, 0);
                    });
                }
            }
        }
    }
}
