/*
 * Card selection window that shows the player's cards in a filterable, sortable loop next to a
 * loop of chosen card ids, capped at maxCardsCount. Equipping or unequipping from either side
 * updates selectCardID, then rebuilds the chosen loop and the count labels. Changing the sort,
 * star or race choice clears and rebuilds the main loop. OnCardSave sends the chosen ids joined by
 * underscores to the server and, on success, runs the callback given to Init before closing. The
 * Obsolete attribute with true makes any reference to the class a compile error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Obsolete("This class is duplicated with StarExpeditionCreaTeam", true)]
public class StarExpeditionCardsRunes : UIWindow
{
    public Transform m_tsfSelectedCardsParent;
    /// <summary>
    /// 已选卡牌的加载器
    /// </summary>
    public CardLoop m_selectedCardsLoop;

    public GameObject m_objCardSeeDetails;

    /// <summary>
    /// 父级卡牌加载器
    /// </summary>
    public CardLoop m_parentCardLoop;

    /// <summary>
    /// 携带上限数量标签
    /// </summary>
    public UILabel m_MaxCardsCount;

    /// <summary>
    /// 已携带卡牌数量标签
    /// </summary>
    public UILabel m_CardsCount;

    /// <summary>
    /// 已选卡牌id队列
    /// </summary>
    [HideInInspector]
    public List<string> selectCardID = new List<string>();


    /// <summary>
    /// 最大携带卡牌数量
    /// </summary>
    [HideInInspector]
    public int maxCardsCount;

    /// <summary>
    /// The callback stored by Init, run only after a save succeeds.
    /// </summary>
    System.Action m_funcOnCardsChanged;

    private string m_strCardsRecord;
    /// <summary>
    /// The last screen width Update saw. It starts at 0, so the first Update applies the scale.
    /// </summary>
    private int m_nWidthRecord;

    private Common.UICardSortType m_eUICardSortType;
    private Common.UIStar m_eCardUIStar;
    private Common.UICardRace m_eUICardRace;
    /// <summary>
    /// Race codes allowed when the race filter is All; cards of any other race are hidden then.
    /// </summary>
    private readonly List<string> RacesCanSelect = new List<string>(new string[] { "1", "2", "3", "4", "5", "98" });

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_parentCardLoop.onFinished = OnDragFinished;
        OnGUISeeDetails(false);
        maxCardsCount = 40; //根据策划效果，设置为40
        ShowCount();
    }

    /// <summary>
    /// 初始化已选卡牌
    /// </summary>
    public void Init(System.Action OnCardsChanged)
    {
        m_funcOnCardsChanged = OnCardsChanged;
        UserData.Instance.RequestUserCards();
    }

    private void OnGetUserCards(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            // On failure the window is closed on the next tick instead of from inside this reply.
            GameClient.Instance.NextTick(() => UISystem.Instance.OnWindowLoadFailedAndBackward(this));
            return;
        }
        UISystem.Instance.OnLoadOK(gameObject);
        setUserCardsLoop();
        UpSelectedCardsLoopData();
    }
    #region /*****主界面子界面加载器*****/


    /// <summary>
    /// 根据不同的加载类型生成不同的子界面
    /// </summary>
    private void setUserCardsLoop()
    {
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);
        // The sort type is set on the card store before the ids are read from it.
        setCardSoft();
        string[] users = UserData.Instance.Cards.GetUserCardIDs();
        // Descending sort types walk the ids from first to last, and every other type, including
        // the ascending ones and OrderByGetTime, walks from last to first. With 3 ids, descending
        // visits 0, 1, 2 and the others visit 2, 1, 0.
        bool positive = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByHpDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;

        int index = positive ? 0 : users.Length - 1;
        int same = positive ? users.Length : -1;
        int step = positive ? 1 : -1;

        while (index != same)
        {
            UserCardInfo tempCardInfo = UserData.Instance.Cards.GetUserCardInfo(users[index]);

            if (tempCardInfo != null && isSelectStar(tempCardInfo.CardId) && isSelectRace(tempCardInfo.CardId))
            {
                // The selected flag comes from selectCardID at build time, so the loop must be
                // rebuilt for it to change.
                m_parentCardLoop.addCardElement(users[index], tempCardInfo.Level, selectCardID.Contains(users[index]), true);
            }
            index += step;
        }
        m_parentCardLoop.Recenter(true);

        // RequireReceiver makes Unity log an error if no component under this object handles the
        // message.
        base.gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar, SendMessageOptions.RequireReceiver);
        base.gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// 清除卡牌装备表
    /// </summary>
    private void ClearCardsRunes()
    {
        m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
    }
    #endregion

    #region /*****按钮点击事件******/

    #region /*****分类选择点击事件*****/
    private void OnClickCardSoftElement(int id)
    {
        m_eUICardSortType = (Common.UICardSortType)id;
        ReShowCardsRunes();
    }

    /// <summary>
    /// 设置卡牌的排序方式
    /// </summary>
    private void setCardSoft()
    {
        // Up and down variants map to the same store sort, and the direction comes from the walk
        // in setUserCardsLoop. Any value not listed falls back to OrderByGetTime and rewrites the
        // field to it.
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
            default:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }
    #endregion
    /// <summary>
    /// 选择星级点击事件
    /// </summary>
    private void OnClickStarElement(int id)
    {
        m_eCardUIStar = (Common.UIStar)id;
        ReShowCardsRunes();
    }

    private void OnClickCardRaceElement(int id)
    {
        m_eUICardRace = (Common.UICardRace)id;
        ReShowCardsRunes();
    }
    /// <summary>
    /// 重新加载卡牌列表
    /// </summary>
    private void ReShowCardsRunes()
    {
        // Clearing also hides the details panel before the loop is rebuilt with the current
        // filters.
        ClearCardsRunes();
        setUserCardsLoop();
    }

    //检测该Id是否符合星级设置
    private bool isSelectStar(string cardID)
    {
        // A star filter of 0 passes every card, even one missing from the card database.
        if (m_eCardUIStar == 0)
        {
            return true;
        }
        else
        {
            var cardData = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
            return cardData != null && (int)m_eCardUIStar == cardData.Star;
        }
    }

    bool isSelectRace(string cardID)
    {
        // Unlike the star filter, a card missing from the database never passes. With a specific
        // race chosen, cardData.Race must parse as an int, or int.Parse throws.
        var cardData = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
        if (m_eUICardRace == 0)
        {
            return cardData != null && RacesCanSelect.Contains(cardData.Race);
        }
        else
        {
            return cardData != null && int.Parse(cardData.Race) == (int)m_eUICardRace;
        }
    }

    /// <summary>
    /// 滑动卡牌结束事件
    /// </summary>
    void OnDragFinished()
    {
        if (m_parentCardLoop.SelectCardObj != null)
        {
            // The details panel shows only when a drag ends with a card selected.
            OnGUISeeDetails(true);
        }
    }

    /// <summary>
    /// 点击查看当前卡牌详情
    /// </summary>
    /// <param name="bShow"></param>
    public void OnGUISeeDetails(bool bShow)
    {
        m_objCardSeeDetails.SetActive(bShow);
    }

    /// <summary>
    /// 展示卡牌详情
    /// </summary>
    private async void OnGUIClickDefDetails()
    {
        if (!m_parentCardLoop.SelectCardObj)
        {
            return;
        }
        // When the details window closes, the element refreshes its lock display.
        UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(element.cardId);
        if (userCardInfo == null || userCardInfo.BaseCard == null)
        {
            DebugLog.LogWarning("cannot find card data...");
            return;
        }

        (await CardRuneDetailsWindow.ShowUserCard(userCardInfo, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None))
            .onClosed += btn =>
            {
                element.updateLock();
            };
    }
    /// <summary>
    /// 一级界面点击装备状态更改
    /// </summary>
    /// <param name="id">资源id</param>
    /// <param name="isEquip">是装备还是卸下</param>
    public bool OnGUIClickCardEquip(string id, bool isEquip)
    {
        // Equip succeeds only for an id not yet chosen while under the cap, so with 40 chosen and
        // a cap of 40 it returns false and nothing changes. Unequip returns true even for an
        // absent id: Find then gives null, and Remove(null) removes nothing unless the list holds
        // a null.
        if (isEquip && !selectCardID.Contains(id) && selectCardID.Count < maxCardsCount)
        {
            selectCardID.Add(id);
            UpSelectedCardsLoopData();
            ShowCount();
            return true;
        }
        else if (!isEquip)
        {
            selectCardID.Remove(selectCardID.Find(x => x == id));
            UpSelectedCardsLoopData();
            ShowCount();
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 向已选卡牌加载器中添加数据
    /// </summary>
    public void UpSelectedCardsLoopData()
    {
        // Re-inits the chosen loop and re-adds every chosen id in selection order on each change,
        // reading each card's Level through GetUserCardInfo.
        m_selectedCardsLoop.Init(OnSelectedGUIClickCardEquip, OnSelectedGUISeeDetails);
        for (int i = 0; i < selectCardID.Count; i++)
        {
            m_selectedCardsLoop.addCardElement(
                selectCardID[i],
                UserData.Instance.Cards.GetUserCardInfo(selectCardID[i]).Level,
                false, true);
        }
        m_selectedCardsLoop.Recenter(true);
    }
    /// <summary>
    /// 备选栏详细
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isEquip"></param>
    public bool OnSelectedGUIClickCardEquip(string id, bool isEquip)
    {
        // Looks the id up in Cards first, then in CardGroup. The details window opens with
        // Unequip, and with ConfigureSkill for arena-king cards. It returns false on every path,
        // so the click itself never changes equip state here.
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }
        UserCardInfo userCardInfo = null;
        if (UserData.Instance.Cards != null)
        {
            userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id.ToString());
        }
        if (userCardInfo == null && UserData.Instance.CardGroup != null)
        {
            userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(id.ToString());
        }
        if (userCardInfo == null)
        {
            return false;
        }
        CardRuneDetailsWindow.ButtonType buttonType = CardRuneDetailsWindow.ButtonType.None;
        if (userCardInfo.IsArenaking)
        {
            buttonType = CardRuneDetailsWindow.ButtonType.ConfigureSkill;
        }
        CardRuneDetailsWindow.ShowUserCard(id, CardRuneDetailsWindow.ButtonType.Unequip, buttonType).ContinueWith(task =>
        {
            task.Result.onClosed += (btn) =>
            {
                if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
                {
                    // SendMessageUpwards includes this game object, so this class's own
                    // OnGUIUnEquipCard receives the unequip.
                    SendMessageUpwards("OnGUIUnEquipCard", id, SendMessageOptions.RequireReceiver);
                    return;
                }
                if (userCardInfo.IsArenaking && btn == CardRuneDetailsWindow.ButtonType.ConfigureSkill)
                {
                    SendMessageUpwards("OnGUIEditSkill", id, SendMessageOptions.RequireReceiver);
                    return;
                }
            };
        });
        return false;
    }

    /// <summary>
    /// 备选栏查看点击事件
    /// </summary>
    /// <param name="bShow"></param>
    public void OnSelectedGUISeeDetails(bool bShow)
    {
    }

    /// <summary>
    /// 卸下当前卡牌
    /// </summary>
    /// <param name="id">当前卡牌ID</param>
    private void OnGUIUnEquipCard(string id)
    {
        // The id is removed from the chosen list first. The main loop is then told to mark that
        // card unequipped, through SendMessage to the loop and a broadcast to its children.
        if (!OnGUIClickCardEquip(id, false))
        {
            return;
        }
        CardLoop.EquipStruct equip = new CardLoop.EquipStruct();
        equip.id = id;
        equip.equip = false;
        m_parentCardLoop.SendMessage("OnEquipElement", equip, SendMessageOptions.RequireReceiver);
        m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// 点击出战之后显示数量
    /// </summary>
    void ShowCount()
    {
        m_MaxCardsCount.text = maxCardsCount.ToString();
        m_CardsCount.text = selectCardID.Count.ToString();
    }
    #endregion
    /// <summary>
    /// 屏幕宽度变化时调整已选卡牌的缩放
    /// </summary>
    void Update()
    {
        base.Update();
        // The scale is recomputed only when the width changes. An aspect ratio of height over
        // width above 0.59375 shrinks the chosen cards to 0.9, so 1024x768 (0.75) gives 0.9 and
        // 1920x1080 (0.5625) keeps 1.
        if (Screen.width == m_nWidthRecord)
        {
            return;
        }
        m_nWidthRecord = Screen.width;
        float rat = Screen.height / (float)Screen.width;
        rat = rat > 0.59375f ? 0.9f : 1f;
        m_tsfSelectedCardsParent.localScale = new Vector3(rat, rat, 1);
    }
    /// <summary>
    /// 选取卡牌Card保存
    /// </summary>
    void OnCardSave()
    {
        // Each id gets a trailing underscore, and TrimEnd strips it from the end, so ids a and b
        // become "a_b". With no ids the window closes without a request.
        StringBuilder strRune = new StringBuilder();
        for (int i = 0; i < selectCardID.Count; i++)
        {
            strRune.Append(selectCardID[i].ToString() + "_");
        }
        WWWForm form;
        if (strRune.ToString() == string.Empty)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        // The loading state started here is ended by OnLoadOK in NetRSelectCards.
        UISystem.Instance.StartLoading(gameObject);
        form = new WWWForm();
        form.AddField("", strRune.ToString().TrimEnd(new char[] { '_' }));
        GameServer.Instance.Request("/pve.php?do=SetUserCardOption", form, NetRSelectCards);
    }
    /// <summary>
    /// 网络返回选择卡牌
    /// </summary>
    void NetRSelectCards(GameServer.Response ret)
    {
        //卡组加载进度条
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure the window stays open and the change callback is not run.
        if (!ret.Success)
        {
            return;
        }

        if(m_funcOnCardsChanged != null)
        {
            m_funcOnCardsChanged.Invoke();
        }

        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// 按钮点击事件-软件分类
    /// </summary>
    void OnGUIClickSoft()
    {
        // Offers every sort type, preselects the current one, and sends the choice to
        // OnClickCardSoftElement, which re-sorts and rebuilds.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",
            (layer) =>
            {
                SelectGroup msgData = layer.GetComponent<SelectGroup>();
                msgData.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
                msgData.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                msgData.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByHpUp);
                msgData.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByCostUp);
                msgData.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByLevelUp);
                msgData.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByAttackDown);
                msgData.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByHpDown);
                msgData.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByCostDown);
                msgData.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);
                msgData.setSelectElement((int)m_eUICardSortType);
                msgData.ShowGroup(OnClickCardSoftElement);
            });
    }
    /// <summary>
    /// 按钮点击事件-英雄等级
    /// </summary>
    void OnGUIClickStar()
    {
        // Star filter choices, where All is the 0 value that isSelectStar treats as no filter; the
        // choice goes to OnClickStarElement.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",
            (layer) =>
            {
                SelectGroup msgData = layer.GetComponent<SelectGroup>();
                msgData.AddElement("allStartLv", (int)Common.UIStar.All);
                msgData.AddElement("startLv_1", (int)Common.UIStar.One);
                msgData.AddElement("startLv_2", (int)Common.UIStar.Two);
                msgData.AddElement("startLv_3", (int)Common.UIStar.Three);
                msgData.AddElement("startLv_4", (int)Common.UIStar.Four);
                msgData.AddElement("startLv_5", (int)Common.UIStar.Five);
                msgData.setSelectElement((int)m_eCardUIStar);
                msgData.ShowGroup(OnClickStarElement);
            });
    }

    private void OnGUIClickRaceProperty()
    {
        // Race filter choices; the choice goes to OnClickCardRaceElement, which rebuilds the main
        // loop with the new race.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",
            (layer) =>
            {
                SelectGroup msgData = layer.GetComponent<SelectGroup>();
                msgData.AddElement("all_races", (int)Common.UICardRace.All);
                msgData.AddElement("kindom", (int)Common.UICardRace.Kingdom);
                msgData.AddElement("senlin", (int)Common.UICardRace.Senlin);
                msgData.AddElement("hell", (int)Common.UICardRace.Hell);
                msgData.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
                msgData.AddElement("mozu", (int)Common.UICardRace.Mozu);
                msgData.setSelectElement((int)m_eUICardRace);
                msgData.ShowGroup(OnClickCardRaceElement);
            });
    }
    void OnClickUnequipAll()
    {
        // An empty selection returns early. Otherwise the main loop is rebuilt after clearing so
        // every card's selected flag drops.
        if (selectCardID.Count == 0)
        {
            return;
        }
        selectCardID.Clear();
        UpSelectedCardsLoopData();
        ShowCount();
        setUserCardsLoop();
    }

    /// <summary>
    /// 点击取消备战按钮
    /// </summary>
    void OnGUICancel()
    {
        // Closes without saving, so the selection made here is not sent to the server.
        UISystem.Instance.Backward(gameObject, null);
    }
}
