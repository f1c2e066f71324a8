/*
 * Runs a Unity window where the player picks contract cards, or runes, for the current card group.
 * Init stores the mode and the ranked-season data, then asks UserData for the player's cards or
 * runes. After a successful reply and a 0.5 second delay, the window fills the shared CardLoop
 * with the entries that pass the star, race, season, property and mutex filters, in the order
 * chosen by the sort settings. Clicking an entry equips it into the first free unlocked slot of
 * m_UContractElements, or takes it back out. Saving joins the group's card ids and the slot ids
 * with underscores, then either hands the string to the ranked-season callback or posts it to the
 * server. m_bIsFirstIn decides whether equip flags come from the stored group or from the slots.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static Common;

/// <summary>
/// Keeps the contract slot array and the filter and sort state; every rebuild of the loop reads
/// this state again rather than caching it.
/// </summary>
public class ContractSet : UIWindow
{
    //显示卡牌契约的loop滚动条函数
    //显示符文契约的loop滚动条函数
    public GameObject m_objCardElement;
    public GameObject m_objRuneElement;
    /// <summary>
    /// Details button; OnGUISeeDetails toggles it, and OnDragFinished shows it when the drag ends
    /// with an element selected.
    /// </summary>
    public GameObject m_objCardSeeDetails;
    /// <summary>
    /// One scroll list serves both modes; each rebuild calls Init on it again to rebind the equip
    /// and details callbacks for cards or runes.
    /// </summary>
    public CardLoop m_parentCardLoop;
    /// <summary>
    /// Its parent object is hidden whenever the details button is hidden.
    /// </summary>
    public UILabel m_lavelEquipNum;

    public GameObject m_interfaceCondition;     //契约筛选界面
    /// <summary>
    /// Stays null until the first confirm and is refilled on each confirm, so GetPickBtn can return
    /// null before that.
    /// </summary>
    List<GameObject> m_selectBtn;               //选中的Condition按键

    /// <summary>
    /// True for card mode and false for rune mode; the sort and filter callbacks check it, so a
    /// choice made for the other mode is ignored.
    /// </summary>
    bool m_bIsEditCards = true;
    /// <summary>
    /// When true, the stored group is not used for the starting slots or equip flags, and saving
    /// sends UserCardGroups.m_strTmpName instead of a GroupId; a successful save clears it.
    /// </summary>
    bool m_bIsCreateNewGroud;
    /// <summary>
    /// While true, equip flags come from the saved group; it becomes false after the first
    /// successful load, and from then on the slots decide them.
    /// </summary>
    bool m_bIsFirstIn = true;
    GameObject m_LastUI;

    /// <summary>
    /// The value "RankBattleSeasion" switches on ranked-season mode: the season picker is hidden
    /// and saving goes through m_RankBattleSeasionSaveCallBack.
    /// </summary>
    string m_strNowGroupId;
    /// <summary>
    /// Set only after a successful delayed load; with m_bIsEditCards it lets a repeated request for
    /// the same mode return early.
    /// </summary>
    bool m_bLoaded;
    /// <summary>
    /// Last screen width seen by Update, so the resize branch runs only when the width changes.
    /// </summary>
    int m_nWidthRecord;
    /// <summary>
    /// Passed to SetConstractSort on each card rebuild, and overwritten from the condition panel's
    /// Reorder when a filter is confirmed.
    /// </summary>
    bool reOder = true;                             //是否反向

    /// <summary>
    /// Null means every contract card is shown; otherwise it holds the filtered subset, which each
    /// rebuild re-sorts but does not widen.
    /// </summary>
    string[] cards;
    SelectGroup.OnClickElement m_OnClickSoftElement;
    int m_GroupType;
    Common.UICardSortType m_eUICardSortType;            //卡牌排序
    Common.UIRuneSortType m_eUIRuneSortType;            //符文排序
    Common.UIStar m_eCardUIStar;                        //卡牌星级
    Common.UIStar m_eRuneUIStar;                        //符文星级
    Common.UICardRace m_eUICardRace;                    //卡牌双族排序方式
    Common.UIRuneProperty m_eUIRuneProperty;            //符文属性
    Common.UIContranctSortType m_eUIContranctSortType;  //契约排序

    //契约牌组
    public ContractElement[] m_UContractElements;
    /// <summary>
    /// -1 lets through only cards whose SeasonCard is exactly "0"; any other value is a key of
    /// m_SeasionCardNames that a card's season list must contain.
    /// </summary>
    int m_eSelectSeasion;
    public UILabel m_stringSeasionSelectName;
    /// <summary>
    /// Underscore-joined user card ids of the ranked-season group; they are split with '_' when
    /// slots are filled, equip flags are set, and the group is saved.
    /// </summary>
    string m_RankBattleSeasionCardIDs = "";
    /// <summary>
    /// Underscore-joined ids that are left out of the card loop; null or empty means nothing is
    /// left out.
    /// </summary>
    string m_RankBattleSeasionMutexCardIDs = "";
    /// <summary>
    /// Gets the joined card string on save and a continuation that closes the window; used only in
    /// ranked-season mode.
    /// </summary>
    Action<string, Action> m_RankBattleSeasionSaveCallBack;

    /// <summary>
    /// Asks the navigation to show loading and hooks the end of a drag, so selecting an element by
    /// scrolling shows the details button.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_parentCardLoop.onFinished = this.OnDragFinished;
    }

    /// <summary>
    /// Must run before the window is used: it clears m_bLoaded so the request guard cannot skip,
    /// and it stores the mode and ranked-season data before anything reads them.
    /// </summary>
    public void Init(bool bShowCards, string nowGroupId, int type, string card_ids = "", string mutex_card_ids = "", Action<string, Action> action = null)
    {
        m_bLoaded = false;
        m_bIsEditCards = bShowCards;
        m_GroupType = type;

        m_RankBattleSeasionCardIDs = card_ids;
        m_RankBattleSeasionMutexCardIDs = mutex_card_ids;
        m_RankBattleSeasionSaveCallBack = action;


        m_strNowGroupId = nowGroupId;
        // Ranked-season mode hides the season picker and sets -1, so IsSelectSeasion keeps only
        // cards whose season list is "0".
        if(m_strNowGroupId == "RankBattleSeasion")
        {
            m_stringSeasionSelectName.transform.parent.gameObject.SetActive(false);
            m_eSelectSeasion = -1;
        }
        else
        {
            m_stringSeasionSelectName.transform.parent.gameObject.SetActive(true);
            // In normal mode the label shows the name of the season kept from the last pick.
            m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[m_eSelectSeasion];
        }
        // Hides the details button and the equip-count panel until a new selection is made.
        OnGUISeeDetails(false);
        // Set before the request starts so the first result still runs the first-entry guide event
        // and slot setup.
        m_bIsFirstIn = true;
        if (bShowCards)
        {
            RequestUserCards();
        }
        else
        {
            RequestUserRunes();
        }
    }
    /// <summary>
    /// Returns early if cards are already loaded in card mode. Otherwise it clears the loop,
    /// switches to card mode, fills the slots from the group on first entry only, and then starts
    /// the data request.
    /// </summary>
    private void RequestUserCards()
    {
        if (m_bLoaded && m_bIsEditCards)
            return;
        UISystem.Instance.StartLoading(this.gameObject);

        ClearCardsRunes();
        m_bIsEditCards = true;
        // Runs only on first entry, so a reload does not overwrite slots the player has already
        // edited.
        if (m_bIsFirstIn)
        {
            setEquipCardsRunes();
        }
        UserData.Instance.RequestUserCards();
    }

    /// <summary>
    /// Get塔罗牌
    /// </summary>
    /// <returns></returns>
    public List<GameObject> GetPickBtn()
    {
        // May be null if no filter has been confirmed yet.
        return m_selectBtn;
    }

    /// <summary>
    /// 确认筛选契约卡
    /// </summary>
    void OnClickComfirm()
    {
        int Checked_Num = 0; //被选中条件数
        List<GameObject> conditionBtn = m_interfaceCondition.GetComponent<ConstractConditionSet>().GetAllBtn();
        if (m_selectBtn == null)
        {
            m_selectBtn = new List<GameObject>();
        }
        else
        {
            m_selectBtn.Clear();
        }
        if (conditionBtn == null)
        {
            m_interfaceCondition.SetActive(false);
            return;
        }
        foreach (GameObject o in conditionBtn)
        {
            ConditionBtnSet temp = o.GetComponent<ConditionBtnSet>();
            if (temp.m_isHave && temp.m_isSelect)
            {
                Checked_Num++;
                SelectBtnAdd(o);
            }
        }
        m_interfaceCondition.SetActive(false);            //关闭契约条件查询界面
        ConstractPick();                                 //筛选契约卡
        // The count is read after ConstractPick has replaced cards with the filtered set.
        UnityEngine.Debug.Log("筛选出契约卡：" + cards.Length + "张");
        UnityEngine.Debug.Log("点击了确定按钮");
    }

    /// <summary>
    /// 契约筛选
    /// </summary>
    /// <returns></returns>
    void ConstractPick()
    {
        cards = UserData.Instance.Cards.GetUserContractCardIDs(true);
        List<string> m_conSkill = new List<string>();      //装所有条件契约技能ID数组
        List<string> m_keySkill = new List<string>();      //装所有筛选出来的卡牌的信息ID数组
        for (int i = 0; i < m_selectBtn.Count; i++)
        {
            string[] temp = m_selectBtn[i].GetComponent<ConditionBtnSet>().m_constract;
            m_conSkill.AddRange(temp);
        }
        for (int i = 0; i < cards.Length; i++)
        {
            for (int j = 0; j < m_conSkill.Count; j++)
            {
                if (UserData.Instance.Cards.GetUserCardInfo(cards[i]).ContractSkill.Equals(m_conSkill[j]))
                {
                    m_keySkill.Add(cards[i]);
                    // Pushing j past the end stops the inner loop, so a card is added once even if
                    // its skill appears in several buttons.
                    j = m_conSkill.Count + 1;
                }
            }
        }
        cards = new string[m_keySkill.Count];
        // Read before the rebuild because setConstractSort passes reOder on to UserData.
        reOder = m_interfaceCondition.GetComponent<ConstractConditionSet>().Reorder;
        cards = m_keySkill.ToArray();
        setUserCardsLoop();
    }

    /// <summary>
    /// 增加筛选出来的按钮
    /// </summary>
    /// <param name="go">Go.</param>
    void SelectBtnAdd(GameObject go)
    {
        if (!m_selectBtn.Contains(go))
        {
            m_selectBtn.Add(go);
        }
    }

    /// <summary>
    /// On a network or server failure it closes loading and goes back. On success it waits 0.5 s
    /// through Invoke, which looks the method up by its name string, so renaming
    /// InvokeOnGetUserCards breaks that call without a compile error.
    /// </summary>
    private void OnGetUserCards(GameServer.Response ret)
    {
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }
        Invoke("InvokeOnGetUserCards", 0.5f);//延迟0.5秒调用，摄像机顶到另一个，提升视觉效果
    }
    /// <summary>
    /// Marks the data loaded and builds the loop while m_bIsFirstIn is still true, so equip flags
    /// come from the group; then it fires the first-entry guide event and clears the flag.
    /// </summary>
    private void InvokeOnGetUserCards()
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        m_bLoaded = true;
        setUserCardsLoop();
        if (m_bIsFirstIn)
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSetCard, m_parentCardLoop.m_CardLoopIWrapper);
        }
        m_bIsFirstIn = false;
    }

    /// <summary>
    /// Rune counterpart of RequestUserCards: it returns early if runes are already loaded and
    /// otherwise clears the loop and switches to rune mode.
    /// </summary>
    private void RequestUserRunes()
    {
        if (m_bLoaded && !m_bIsEditCards)
            return;
        UISystem.Instance.StartLoading(this.gameObject);

        ClearCardsRunes();
        m_bIsEditCards = false;
        if (m_bIsFirstIn)
        {
            setEquipCardsRunes();
        }
        UserData.Instance.RequestUserRunes();
    }
    /// <summary>
    /// Same failure handling as the card reply; on success it delays the rune load by 0.5 s through
    /// a name-based Invoke.
    /// </summary>
    private void OnGetUserRunes(GameServer.Response ret)
    {
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }
        Invoke("InvokeOnGetUserRunes", 0.5f);//延迟0.5秒调用，摄像机顶到另一个，提升视觉效果
    }
    /// <summary>
    /// Builds the rune loop before clearing m_bIsFirstIn, so equip flags are still read from the
    /// saved group.
    /// </summary>
    private void InvokeOnGetUserRunes()
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        m_bLoaded = true;
        setUserRunesLoop();
        if (m_bIsFirstIn)
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSetRune, m_parentCardLoop.m_CardLoopIWrapper);
        }
        m_bIsFirstIn = false;
    }

    //设置当前牌组的卡牌符文栏
    private void setEquipCardsRunes()
    {
        int card_num = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
        int card_next_level = UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);
        if (!m_bIsCreateNewGroud)
        {
            string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(false);
            for (int i = 0; i < cardIds.Length; i++)
            {
            }
            setContractCards();
        }
        int rune_num = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level);
        if (!m_bIsCreateNewGroud)
        {
            string[] runeIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
            for (int i = 0; i < runeIds.Length; i++)
            {
            }
        }
    }



    /// <summary>
    /// 设置当前的卡牌列表
    /// </summary>
    private void setUserCardsLoop()
    {
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);//给每一个卡牌设置查看详情的回调，来显示查看详情的按钮
        setCardSoft();//设置卡牌排序方式

        setConstractSort();   //设置契约排序条件和方式
        // No filter has been confirmed yet, so every contract card is shown in the order just set.
        if (cards == null)
        {

            cards = UserData.Instance.Cards.GetUserContractCardIDs(true);
        }
        else
        {
            // Keeps the filtered subset but takes its order from the freshly sorted list. Example:
            // cards = [C, A] and newCards = [A, B, C] give [A, C].
            string[] newCards = UserData.Instance.Cards.GetUserContractCardIDs(true);//先获取排序好的数组，然后排序卡牌ID和我这个客户端卡牌IDs，确定排序
            {
                string[] key = new string[cards.Length];  //对比后的总数与排序前总数一样
                int j = 0;
                for (int i = 0; i < newCards.Length; i++)
                {
                    for (int m = 0; m < cards.Length; m++)
                    {
                        if (newCards[i].Equals(cards[m]))
                        {
                            key[j] = newCards[i];
                            j++;
                        }
                    }
                }
                cards = key;//排序完成
            }

        };//获得用户卡牌数据
        // Down sorts walk forward; any other card sort walks forward only when the contract sort
        // is OrderByContranctCondition. Example: OrderByAttackUp with OrderByContranctCard walks
        // from the last index down to 0.
        bool isRow;//向前还是向后遍历
        switch (m_eUICardSortType) //排序方式由这个判断
        {
            case Common.UICardSortType.OrderByAttackDown:
            case Common.UICardSortType.OrderByCostDown:
            case Common.UICardSortType.OrderByHpDown:
            case Common.UICardSortType.OrderByLevelDown:
            case Common.UICardSortType.OrderByIdDown:
                isRow = true;
                break;
            default:
                isRow = m_eUIContranctSortType == Common.UIContranctSortType.OrderByContranctCondition;
                break;
        }
        // For an empty array both directions start at the end bound (0 and 0, or -1 and -1), so
        // the loop body never runs.
        int start = isRow ? 0 : cards.Length - 1;
        int end = isRow ? cards.Length : -1;
        UserCardGroup group = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
        while (start != end)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(cards[start]);
            // Star and race are checked on the template id (info.CardId), while the mutex list is
            // checked on the user card id.
            if ((info != null) && (isSelectStar(info.CardId, true)) && isSelectRace(info.CardId)
                  && !IsRankSeasionMutexCard(info.UserCardId)
                  && IsSelectSeasion(info.CardId, info.BaseCard.SeasonCard))
            {
                bool isEquip = false;
                // The first build reads equip state from the saved or ranked-season group; later
                // builds read it from the slots, so edits that have not been saved still show.
                if (this.m_bIsFirstIn)
                {
                    // A card is equipped in ranked-season mode if the default group returns its id
                    // for the split ranked-season id list.
                    if (m_strNowGroupId == "RankBattleSeasion")
                    {
                        string[] card_ids = m_RankBattleSeasionCardIDs.Split('_');
                        foreach (var id in UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(card_ids, true))
                        {
                            if (id == cards[start])
                            {
                                isEquip = true;
                            }
                        }
                    }
                    else if (this.m_bIsCreateNewGroud)
                    {
                        isEquip = false;
                    }
                    else
                    {
                        isEquip = group.GetUserCardInfo(cards[start]) == null ? false : true;
                    }
                }
                else
                {
                    isEquip = isSelectCard(cards[start]);
                }
                m_parentCardLoop.addCardElement(cards[start], info.Level, isEquip, true);
            }
            if (isRow)
            {
                start++;
            }
            else
            {
                start--;
            }
        }
        m_parentCardLoop.Recenter(true);//调用居中方法显示
        // Broadcast to this object and its children so a receiver can show the current contract
        // sort.
        this.gameObject.BroadcastMessage("OnGUIContract", m_eUIContranctSortType);//居中成功之后，在界面属性条件里面注册当前的契约条件属性
    }

    /// <summary>
    /// Same walk as the card loop, using the rune sort and filters. After the first build, runes
    /// are always added unequipped because no rune slots are tracked.
    /// </summary>
    private void setUserRunesLoop()
    {
        m_parentCardLoop.Init(OnGUIClickRuneEquip, OnGUISeeDetails);

        setRuneSoft();
        string[] runes = UserData.Instance.Runes.GetUserRuneIDs();
        bool isRow;
        // Only the two Down rune sorts walk forward; the others walk from the end.
        switch (m_eUIRuneSortType)
        {
            case Common.UIRuneSortType.OrderByLevelDown:
            case Common.UIRuneSortType.OrderByStarDown:
                isRow = true;
                break;
            default:
                isRow = false;
                break;
        }
        int start = isRow ? 0 : runes.Length - 1;
        int end = isRow ? runes.Length : -1;
        UserCardGroup group = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
        while (start != end)
        {
            UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(runes[start]);
            if ((isSelectStar(info.RuneId, false)) && (isSelectProperty(info.RuneId)))
            {
                bool isEquip = false;
                if (this.m_bIsFirstIn)
                {
                    if (this.m_bIsCreateNewGroud)
                    {
                        isEquip = false;
                    }
                    else
                    {
                        isEquip = group.GetUserRuneInfo(runes[start]) == null ? false : true;
                    }
                }
                else
                {
                    isEquip = false;
                }
                m_parentCardLoop.addCardElement(runes[start], info.Level, isEquip, true);
            }
            if (isRow)
            {
                start++;
            }
            else
            {
                start--;
            }
        }
        m_parentCardLoop.Recenter(false);
        this.gameObject.BroadcastMessage("OnGUIStar", m_eRuneUIStar);
        this.gameObject.BroadcastMessage("OnGUIRuneProperty", m_eUIRuneProperty);

        
    }


    /// <summary>
    /// Builds the save string from the group's card ids first and then the non-empty slot ids.
    /// Example: group ids ["11","","12"] and slots ["21",""] give "11_12_21". In ranked-season mode
    /// it calls the callback and closes loading; the window goes back only if the callback runs its
    /// continuation.
    /// </summary>
    private void NetSSetCardGroup()
    {
        UISystem.Instance.StartLoading(this.gameObject);

        //获取当前卡组里卡牌ID和符文ID
        string[] card_ids = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(false);
        string[] id2;
        if (m_strNowGroupId == "RankBattleSeasion")
        {
            // In ranked-season mode the group ids come from the ranked-season list instead of the
            // whole default group.
            card_ids = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(m_RankBattleSeasionCardIDs.Split('_'), false);
        }
        string tempstring1 = "";
        for (int i = 0; i < card_ids.Length; i++)
        {
            // Empty entries are skipped, and '_' is added only after the first id, so no
            // separators are doubled or left at either end.
            if (string.IsNullOrEmpty(card_ids[i]))
                continue;
            if (tempstring1 != "")
                tempstring1 += "_";
            tempstring1 += card_ids[i].ToString();
        }

        WWWForm form = new WWWForm();

        //让契约卡位变成卡组
        for (int i = 0; i < m_UContractElements.Length; i++)
        {
            if (string.IsNullOrEmpty(m_UContractElements[i].cardId))
                continue;
            if (tempstring1 != "")
                tempstring1 += "_";
            tempstring1 += m_UContractElements[i].cardId;
        }



        if (m_strNowGroupId == "RankBattleSeasion")
        {
            if (m_RankBattleSeasionSaveCallBack != null)
            {
                m_RankBattleSeasionSaveCallBack.Invoke(tempstring1, () =>
                {
                    UISystem.Instance.Backward(gameObject);
                });
            }

            UISystem.Instance.OnLoadOK(this.gameObject);
            return;
        }

        string tempstring2 = "";
        // The rune ids of the current default group are sent unchanged; a null list gives an empty
        // Runes field.
        id2 = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
        if (id2 != null)
        {
            for (int i = 0; i < id2.Length; i++)
            {
                if (string.IsNullOrEmpty(id2[i]))
                    continue;
                if (tempstring2 != "")
                    tempstring2 += "_";
                tempstring2 += id2[i].ToString();
            }
        }
        form.AddField("Type", m_GroupType);
        form.AddField("Cards", tempstring1);
        // An existing group is updated by GroupId, with its name sent only if it has one; a new
        // group sends just the temporary name, and the server returns the new id.
        if (!m_bIsCreateNewGroud)
        {
            form.AddField("GroupId", m_strNowGroupId);
            UserCardGroup ucg = UserData.Instance.CardGroup.GetUserCardGroup(m_strNowGroupId);
            if ((ucg != null) && (!string.IsNullOrEmpty(ucg.Name)))
            {
                form.AddField("Name", ucg.Name);
            }
        }
        else
        {
            form.AddField("Name", UserCardGroups.m_strTmpName);
        }
        form.AddField("Runes", tempstring2);
        GameServer.Instance.Request("card.php?do=SetCardGroup", form, NetRSetCardGroup);
    }

    /// <summary>
    /// Runs only when the guide step finished; it sends three EditLostPoint requests with the
    /// values 8, 9 and 10 and no reply handler.
    /// </summary>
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
    /// On success it clears the new-group flag, makes any returned GroupId the default group, and
    /// reloads the group list; OnGetUserCardGroup then closes the window. On failure only the
    /// loading screen closes.
    /// </summary>
    private void NetRSetCardGroup(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success)
        {
            m_bIsCreateNewGroud = false;
            if (ret.Body.Contains("data") && ret.Data.Contains("GroupId"))
            {
                UserData.Instance.Info.DefaultGroup = ret.Data["GroupId"].ToString();
            }
            UserData.Instance.RequestUserCardGroup();
        }
    }
    private void OnGetUserCardGroup(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        UISystem.Instance.Backward(this.gameObject);
    }

    /// <summary>
    /// 清除卡牌
    /// </summary>
    private void ClearCardsRunes()
    {
        m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
    }

    private void OnGUICancel()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    /// <summary>
    /// 卡牌排序方式按钮的回调
    /// </summary>
    private void OnGUIClickSoft()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
        {
            SelectGroup sg = layer.GetComponent<SelectGroup>();
            if (this.m_bIsEditCards)
            {
                sg.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
                sg.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                sg.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
                sg.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
                sg.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                sg.AddElement("cardArrange_14", (int)Common.UICardSortType.OrderByIdUp);
                sg.AddElement("cardArrange_15", (int)Common.UICardSortType.OrderByIdDown);
                sg.setSelectElement((int)m_eUICardSortType);
                sg.ShowGroup(OnClickCardSoftElement);
            }
        });
    }
    /// <summary>
    /// A card-sort choice is ignored unless the window is in card mode; otherwise the loop is
    /// rebuilt with the new sort.
    /// </summary>
    private void OnClickCardSoftElement(int id)
    {
        if (this.m_bIsEditCards)
        {
            m_eUICardSortType = (Common.UICardSortType)id;
            ReShowCardsRunes();
        }
    }
    /// <summary>
    /// 契约排序方式按钮的回调
    /// </summary>
    private void OnGUIContractSort()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
        {
            SelectGroup sg = layer.GetComponent<SelectGroup>();
            sg.AddElement("contractArrange_1", (int)Common.UIContranctSortType.OrderByContranctCard);
            sg.AddElement("contractArrange_2", (int)Common.UIContranctSortType.OrderByContranctCondition);
            sg.setSelectElement((int)m_eUIContranctSortType);
            sg.ShowGroup(OnClickConstranctElement);
        });

    }
    private void OnClickConstranctElement(int id)
    {
        if (this.m_bIsEditCards)
        {
            m_eUIContranctSortType = (Common.UIContranctSortType)id;
            ReShowCardsRunes();
        }
    }


    /// <summary>
    /// 契约筛选方式按钮的回调
    /// </summary>
    private void OnGUIConnditionSort()
    {

        m_interfaceCondition.SetActive(true);  //打开契约条件查询界面
    }



    /// <summary>
    /// The Up and Down variants set the same UserData sort key; the walk direction in
    /// setUserCardsLoop decides the order. Any other value falls back to time obtained and is
    /// stored that way.
    /// </summary>
    private void setCardSoft()
    {
        switch (m_eUICardSortType)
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
            case Common.UICardSortType.OrderByIdUp:
            case Common.UICardSortType.OrderByIdDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderById);
                break;
            default:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// Maps the card sort to a key and to isUp (false for every Down variant), then sets the
    /// contract grouping together with reOder. An unknown contract sort falls back to OrderByCards.
    /// </summary>
    private void setConstractSort()
    {
        //设置排序条件
        CardSortType temp1 = CardSortType.OrderByGetTime;
        //是否向上增长
        bool isUp = true;
        switch (m_eUICardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
                temp1 = CardSortType.OrderByAttack;    //设置攻击力条件
                break;
            case Common.UICardSortType.OrderByAttackDown:
                isUp = false;
                temp1 = CardSortType.OrderByAttack;    //设置攻击力条件
                break;
            case Common.UICardSortType.OrderByHpUp:
                temp1 = CardSortType.OrderByHp;  //卡牌HP条件
                break;
            case Common.UICardSortType.OrderByHpDown:
                isUp = false;
                temp1 = CardSortType.OrderByHp;  //卡牌HP条件
                break;
            case Common.UICardSortType.OrderByCostUp:
                temp1 = CardSortType.OrderByCost;  //卡牌Cost条件
                break;
            case Common.UICardSortType.OrderByCostDown:
                isUp = false;
                temp1 = CardSortType.OrderByCost; //卡牌Cost条件
                break;
            case Common.UICardSortType.OrderByLevelUp:
                temp1 = CardSortType.OrderByLevel; //卡牌等级条件
                break;
            case Common.UICardSortType.OrderByLevelDown:
                isUp = false;
                temp1 = CardSortType.OrderByLevel;  //卡牌等级条件
                break;
            case Common.UICardSortType.OrderByIdUp:
                temp1 = CardSortType.OrderById;  //卡牌Id条件
                break;
            case Common.UICardSortType.OrderByIdDown:
                isUp = false;
                temp1 = CardSortType.OrderById;  //卡牌Id条件
                break;
            default:
                temp1 = CardSortType.OrderByGetTime; //获得时间条件
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
        //带入排序方法，先设置排序条件，方式。
        switch (m_eUIContranctSortType)//判断契约排序条件
        {
            case Common.UIContranctSortType.OrderByContranctCard:  //通过契约技能数目
                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCards, temp1, reOder, isUp);   //通过契约技能数目还有卡牌信息给数组排序，然后依次给契约点排列
                break;
            case Common.UIContranctSortType.OrderByContranctCondition:  //通过契约技能条件
                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCondition, temp1, reOder, isUp);  //同同上面
                break;
            default:
                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCards, temp1, reOder, isUp);    //通过契约技能数目还有卡牌信息给数组排序，然后依次给契约点排列
                break;
        }
    }

    /// <summary>
    /// Rune-sort choices apply only in rune mode and rebuild the loop.
    /// </summary>
    private void OnClickRuneSoftElement(int id)
    {
        if (!this.m_bIsEditCards)
        {
            m_eUIRuneSortType = (Common.UIRuneSortType)id;
            ReShowCardsRunes();
        }
    }

    /// <summary>
    /// Like setCardSoft: both directions share one key, and an unknown value resets to time
    /// obtained.
    /// </summary>
    private void setRuneSoft()
    {
        switch (m_eUIRuneSortType)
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

    /// <summary>
    /// Stores the race filter without rebuilding, so it takes effect on the next rebuild.
    /// </summary>
    private void OnClickCardRaceElement(int id)
    {
        if (this.m_bIsEditCards)
        {
            m_eUICardRace = (Common.UICardRace)id;
        }
    }

    /// <summary>
    /// Property filter for runes; it rebuilds only in rune mode.
    /// </summary>
    private void OnClickRunePropertyElement(int id)
    {
        if (!this.m_bIsEditCards)
        {
            m_eUIRuneProperty = (Common.UIRuneProperty)id;
            ReShowCardsRunes();
        }
    }
    /// <summary>
    /// Rebuilds the list for the current mode from the stored sort and filter state.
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
    /// Exact match against the underscore-split list. Example: "5_9" matches "9" but not "19"; null
    /// or empty matches nothing.
    /// </summary>
    private bool IsRankSeasionMutexCard(string card_id)
    {
        if (m_RankBattleSeasionMutexCardIDs != null && m_RankBattleSeasionMutexCardIDs != "")
        {
            string[] mutexs = m_RankBattleSeasionMutexCardIDs.Split('_');
            foreach(var m in mutexs)
            {
                if(m == card_id)
                {
                    return true;
                }
            }
        }
        return false;
    }



    /// <summary>
    /// star_all passes without a lookup. Otherwise the filter's enum value must equal the
    /// template's Star, and a missing template fails.
    /// </summary>
    private bool isSelectStar(string userID, bool isCard)
    {
        if (isCard)
        {
            if (m_eCardUIStar == Common.UIStar.star_all)
            {
                return true;
            }
            CardData cd = Singleton<CardDataBase>.Instance.GetCardForID(userID);
            if (cd == null)
                return false;
            if ((int)m_eCardUIStar == cd.Star)
            {
                return true;
            }
        }
        else
        {
            if (m_eRuneUIStar == Common.UIStar.star_all)
            {
                return true;
            }
            RuneData rd = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
            if (rd == null)
                return false;
            if ((int)m_eRuneUIStar == rd.Star)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Even race_all needs the card template to exist. Otherwise cd.Race is parsed with int.Parse
    /// and compared to the enum value, so a non-numeric Race throws.
    /// </summary>
    private bool isSelectRace(string userID)
    {
        CardData cd = Singleton<CardDataBase>.Instance.GetCardForID(userID);
        if (m_eUICardRace == Common.UICardRace.race_all)
        {
            if (cd != null)
                return true;
            else
                return false;
        }
        if ((cd != null) && (int.Parse(cd.Race) == (int)m_eUICardRace))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lists every season name under its key, marks the current season, and sends the pick to
    /// OnClickSeasionElement.
    /// </summary>
    private void OnGUIClickSeasion()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
        {
            SelectGroup sg = layer.GetComponent<SelectGroup>();
            foreach (var s in Singleton<CardDataBase>.Instance.m_SeasionCardNames)
            {
                sg.AddElement(s.Value, s.Key, false);
            }
            sg.setSelectElement(m_eSelectSeasion);
            sg.ShowGroup(OnClickSeasionElement);
        });
    }
    /// <summary>
    /// Picking the season already selected does nothing; any other pick updates the label and
    /// rebuilds the loop.
    /// </summary>
    private void OnClickSeasionElement(int id)
    {
        if (m_eSelectSeasion == id)
            return;
        m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[id];
        m_eSelectSeasion = id;
        ReShowCardsRunes();
    }

    //是否是当前选择赛季的卡牌
    private bool IsSelectSeasion(string userID, string SeasonCard)
    {
        List<string> seasonCards = new List<string>(SeasonCard.Split(','));
        if (m_eSelectSeasion == -1)
        {
            if (seasonCards.Count == 1 && seasonCards[0] == "0")
            {
                return true;
            }
            return false;
        }
        if (seasonCards.Contains(m_eSelectSeasion.ToString()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// property_all passes without a lookup; otherwise the template's Property must parse to the
    /// filter's enum value.
    /// </summary>
    private bool isSelectProperty(string userID)
    {
        if (m_eUIRuneProperty == Common.UIRuneProperty.property_all)
        {
            return true;
        }
        RuneData cd = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
        if ((cd != null) && (int.Parse(cd.Property) == (int)m_eUIRuneProperty))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Wired in OnLoad; a drag that ends with no element selected leaves the details UI as it was.
    /// </summary>
    private void OnDragFinished()
    {
        if (m_parentCardLoop.SelectCardObj != null)
        {
            OnGUISeeDetails(true);
            showEquipNum();
        }
    }

    /// <summary>
    /// 设置点击查看详情可不可见的接口
    /// </summary>
    /// <param name="bShow"></param>
    public void OnGUISeeDetails(bool bShow)
    {
        m_objCardSeeDetails.SetActive(bShow);
        if (!bShow)
        {
            m_lavelEquipNum.transform.parent.gameObject.SetActive(false);
        }
    }
    private void showEquipNum()
    {
    }

    /// <summary>
    /// 加载查看详情的卡片
    /// </summary>
    private async void OnGUIClickDefDetails()
    {
        if (m_parentCardLoop.SelectCardObj == null)
            return;

        if (m_bIsEditCards)
        {
            var info = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            string cardId = info.cardId;
            UserCardInfo uci = UserData.Instance.Cards.GetUserCardInfo(info.cardId);
            if (uci == null)
            {
                DebugLog.LogError("用户卡牌" + info.cardId + "未找到");
                return;
            }
            if (Singleton<CardDataBase>.Instance.GetCardForID(uci.CardId) == null)
            {
                DebugLog.LogError("卡牌模板" + uci.CardId + "未找到");
                return;
            }
            var wnd = await CardRuneDetailsWindow.ShowUserCard(cardId);
            wnd.onClosed += (btn) =>
            {
                info.updateLock();
            };
        }
        else
        {
            var info = m_parentCardLoop.SelectCardObj.GetComponent<UIRuneElement>();
            UserRuneInfo rune = UserData.Instance.Runes.GetUserRuneInfo(info.runeId);
            if (rune == null)
            {
                DebugLog.LogError("用户符文" + info.runeId + "未找到");
                return;
            }
            if (Singleton<RuneDataBase>.Instance.GetRuneForID(rune.RuneId) == null)
            {
                DebugLog.LogError("符文模板" + rune.RuneId + "未找到");
                return;
            }
            await CardRuneDetailsWindow.ShowUserRune(info.runeId);
        }
    }

    /// <summary>
    /// Equip puts the id in the first empty slot among the first openNum slots. Unequip calls
    /// setLock(false, false) on the first unlocked slot holding the id. It returns false if nothing
    /// changed. Example: openNum 3 and slots ["7","",""] put "9" in slot 1, while full slots return
    /// false.
    /// </summary>
    public bool OnGUIClickCardEquip(string id, bool isEquip)
    {
        bool result = false;
        if (isEquip)
        {

            for (int i = 0; i < m_UContractElements.Length; i++)  //把卡牌的UserCardID依次装进牌组里面
            {
                if (i < openNum)
                {
                    if (string.IsNullOrEmpty(m_UContractElements[i].cardId))   //只装到牌组里面没有卡牌的位置
                    {
                        m_UContractElements[i].setCardID(id, false, false);
                        result = true;
                        break;
                    }
                }

            }
        }
        else
        {
            for (int i = 0; i < m_UContractElements.Length; i++)  //将装入牌组里面的卡牌ID依次去掉
            {
                if (i < openNum)
                {
                    if (!string.IsNullOrEmpty(m_UContractElements[i].cardId) && m_UContractElements[i].cardId == id)
                    {
                        m_UContractElements[i].setLock(false, false);
                        result = true;
                        break;
                    }
                }

            }
        }
        return result;
    }

    /// <summary>
    /// Only if a slot was freed, and only in card mode, it tells the loop to mark the id unequipped
    /// and broadcasts OnGUIDownCardEquip; that broadcast does not require a receiver.
    /// </summary>
    private void OnGUIUnEquipCard(string id)
    {
        if (OnGUIClickCardEquip(id, false))
        {
            if (m_bIsEditCards)
            {
                CardLoop.EquipStruct e = new CardLoop.EquipStruct();
                e.id = id;
                e.equip = false;
                m_parentCardLoop.SendMessage("OnEquipElement", e);//拿来卸下上屏幕上面装备的卡牌

                m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    /// <summary>
    /// Rune counterpart; it depends on OnGUIClickRuneEquip reporting a freed slot.
    /// </summary>
    private void OnGUIUnEquipRune(string id)
    {
        if (OnGUIClickRuneEquip(id, false))
        {
            if (!m_bIsEditCards)
            {
                CardLoop.EquipStruct e = new CardLoop.EquipStruct();
                e.id = id;
                e.equip = false;
                m_parentCardLoop.SendMessage("OnEquipElement", e);

                m_parentCardLoop.BroadcastMessage("OnGUIDownRuneEquip", id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Always returns false, so this window never places runes in a slot.
    /// </summary>
    public bool OnGUIClickRuneEquip(string id, bool isEquip)
    {
        return false;
    }



    #region  getset AND  UImessage

    public GameObject LastUI
    {
        get { return m_LastUI; }
        set { m_LastUI = value; }
    }

    /// <summary>
    /// Write-only; set it before Init so the first build and slot fill treat the group as new.
    /// </summary>
    public bool IsCreateNewGroud
    {
        set { this.m_bIsCreateNewGroud = value; }
    }
    #endregion

    /// <summary>
    /// 卸载所有卡牌
    /// </summary>
    void OnClickUnequipAll()
    {
        for (int i=0;i< m_UContractElements.Length;i++)
        {
            if (!string.IsNullOrEmpty(m_UContractElements[i].cardId))
            {
                OnGUIUnEquipCard(m_UContractElements[i].cardId);
            }
        }
    }

    #region 牌组契约位置控制


    /// <summary>
    /// 设置牌组开启的条数
    /// </summary>
    public int openNum;

    /// <summary>
    /// Runs the base window update first, then records the screen width whenever it changes.
    /// </summary>
    void Update()
    {
        base.Update();
        if (Screen.width != m_nWidthRecord)
        {
            m_nWidthRecord = Screen.width;
            float height = (Screen.height / (float)Screen.width);
        }
    }

    //设置当前牌组的契约卡
    private void setContractCards()
    {
        openNum = UserData.Instance.ContractOpenNum;
        string[] cardIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(true);   //获取用户的Card信息，并且依次把ID装进数组
        if (m_strNowGroupId == "RankBattleSeasion")
        {
            cardIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs(m_RankBattleSeasionCardIDs.Split('_'), true);
        }
        for (int i = 0; i < m_UContractElements.Length; i++)  //把卡牌的UserCardID依次装进牌组里面
        {
            if (i < openNum)
            {
                m_UContractElements[i].setLock(false, false);
                if (i < cardIds.Length)
                {
                    m_UContractElements[i].setCardID(cardIds[i], false, false);
                }
            }
            else
            {
                m_UContractElements[i].setLock(true, false);
            }

        }
    }

    /// <summary>
    /// Scans every slot, locked ones included, and stops at the first match.
    /// </summary>
    private bool isSelectCard(string usercardId)
    {
        bool result = false;
        for (int i = 0; i < m_UContractElements.Length; i++)  //查找牌组里面是否已装入该卡牌
        {
            if (!string.IsNullOrEmpty(m_UContractElements[i].cardId) && m_UContractElements[i].cardId == usercardId)
            {
                result = true;
                break;
            }
        }
        return result;


    }

    #endregion
}
