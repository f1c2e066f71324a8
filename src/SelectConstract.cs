/*
 * Runs a Unity selection window that lists the player's contract cards or runes, filters them by
 * star, race or property and sorts them, and narrows contract cards by conditions picked on a side
 * panel. Init fixes the mode, asks UserData for cards or runes and hands SelectList the OnCanShow
 * and OnCanSelect filters. OnGetUserCards and OnGetUserRunes take a server response and end the
 * loading state that OnLoad starts. The private array cards is the current list of IDs.
 * ConstractPick narrows it, and setUserCards or setUserRunes reorders it to the store's sort order
 * before SelectList redraws. Every sort or filter pick goes through ReShowCardsRunes, and most of
 * them also clear the select-all checkbox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectConstract : UIWindow
{
    public SelectList m_SelectList;

    public UICheckbox m_objCheckBox;

    public UICheckbox m_AllSelect;
    public StringIDLabel m_StrIDCheckBox;
    public StringIDLabel m_stringIDLab2;
    public StringIDLabel m_stringIDLab3;
    public StringIDLabel m_stringIDLab4;
    public StringIDLabel m_stringIDLab5;

    public ConstractConditionSet m_constractPanel;


    /// <summary>
    /// The card kinds map to message type 0 in Init and the rune kinds to 1, so the pairing of card
    /// and rune values decides the mode.
    /// </summary>
    public enum InterfaceType : int
    {
        eCard = 0,
        eCardMaterial,
        eRune,
        eRuneMaterial,
    }

    /// <summary>
    /// Set only by OnCheckBox_OnlyEquip. When true in eCard mode, setUserCards asks SelectList for
    /// the group form instead of the full list.
    /// </summary>
    private bool m_bShowEquipCard;
    private bool m_bShowEquipRune;
   


    /// <summary>
    /// Sets the label string IDs and marks the navigation as loading. OnGetUserCards and
    /// OnGetUserRunes later call OnLoadOK to end that loading state.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_stringIDLab2.stringID = "已选择$0张";
        m_stringIDLab3.stringID = "仅显示在编卡牌";
        m_stringIDLab4.stringID = "单击选择/取消";
        op.startLoading = true;
    }

    /// <summary>
    /// Condition buttons picked on the contract panel, without duplicates. It stays null until
    /// OnClickComfirm first runs and is rebuilt on each confirm.
    /// </summary>
    private List<GameObject> m_selectBtn;
    /// <summary>
    /// Chooses between card mode (true) and rune mode (false) for every filter, sort and popup
    /// handler below.
    /// </summary>
    private bool m_bIsEditCards = true;

    /// <summary>
    /// Must run before the data arrives, because the setters and filters read m_SelectElementData
    /// and m_InterfaceType without null checks.
    /// </summary>
    public void Init(SelectElementData sData, bool activeAllSelect, bool activeCheckBox, InterfaceType type, OnSelectInterfaceEnd callback)
    {
        this.m_bEquipAll = false;

        this.m_SelectElementData = sData;
        this.m_InterfaceType = type;
        this.m_OnSelectInterfaceEnd = callback;

        // Both card kinds give 0 and both rune kinds give 1. Child components receive it through
        // OnMsgType, and no error is raised if none of them handles it.
        int msgType = ((type == InterfaceType.eCard) || (type == InterfaceType.eCardMaterial)) ? 0 : 1;
        base.gameObject.BroadcastMessage("OnMsgType", msgType, SendMessageOptions.DontRequireReceiver);
        


        // One item may be picked by default. Only the two material kinds raise this to unlimited
        // below.
        SelectList.EquipMaxNum maxEquipNum = SelectList.EquipMaxNum.eEquipOne;
        if (activeAllSelect)
        {
            m_AllSelect.gameObject.SetActive(true);
   
        }
        else
        {
            m_AllSelect.gameObject.SetActive(false);
        }


        if (activeCheckBox)
        {
            m_objCheckBox.gameObject.SetActive(true);
        }
        else
        {
            m_objCheckBox.gameObject.SetActive(false);
        }

        if (type == InterfaceType.eCardMaterial)
        {
            m_StrIDCheckBox.stringID = "select_showNotStrengCardOnly";
            maxEquipNum = SelectList.EquipMaxNum.eEquipUnlimited;
        }
        else if (type == InterfaceType.eRuneMaterial)
        {
            m_StrIDCheckBox.stringID = "select_showNotStrengRuneOnly";
            maxEquipNum = SelectList.EquipMaxNum.eEquipUnlimited;
        }
        // Mode and data request follow msgType, so eCardMaterial also requests cards and
        // eRuneMaterial also requests runes.
        if (msgType == 0)
        {
            m_bIsEditCards = true;
            UserData.Instance.RequestUserCards();
            m_stringIDLab5.stringID = "卡牌";
        }
        else
        {
            m_bIsEditCards = false;
            UserData.Instance.RequestUserRunes();
            m_stringIDLab5.stringID = "符文";
        }
       
     

        // SelectList calls back into OnCanShow and OnCanSelect for each item it considers.
        m_SelectList.Init(m_bIsEditCards, maxEquipNum, m_SelectElementData, OnCanShow, OnCanSelect, -1, "");
           
    }

   
    /// <summary>
    /// Confirm handler of the contract condition panel. It collects the buttons that are both owned
    /// (m_isHave) and selected (m_isSelect), hides the panel and filters the cards by them.
    /// </summary>
    void OnClickComfirm()//点击了打包界面的确定按钮
    {
        int sum=0;
        //脚本获得按钮
        
        List<GameObject> conditionBtn = m_constractPanel.GetComponent< ConstractConditionSet>().GetAllBtn();
       
        
        // The list is reused across confirms, so old picks are cleared before new ones are added.
        if (m_selectBtn == null)
        {
            m_selectBtn = new List<GameObject>();
        }
        else
        {
            m_selectBtn.Clear();
        }

        // With no button list the panel just closes, and cards keeps its last filter.
        if (conditionBtn == null)
        {
            m_constractPanel.gameObject.SetActive(false);
            return;
        }
        else
        {
            foreach (var btn in conditionBtn)
            {
                ConditionBtnSet conditionBtnSet = btn.GetComponent<ConditionBtnSet>();

                // Owned but unselected buttons are skipped. Buttons that are not owned fall
                // through both branches and are ignored as well.
                if ((conditionBtnSet.m_isHave && !conditionBtnSet.m_isSelect))
                {
                    continue;
                }
                else if (conditionBtnSet.m_isHave)
                {
                    sum++;
                    SelectBtnAdd(btn);
                }
               
            }
        }

       //隐藏界面
        m_constractPanel.gameObject.SetActive(false);
       


        ConstractPick();

        Debug.Log("筛选出契约卡：" + cards.Length.ToString() + "张");
        Debug.Log("点击了确定按钮");
       
    }


    /// <summary>
    /// Starts again from every contract card, so earlier condition filters are not stacked. It
    /// keeps a card when its ContractSkill equals any entry of any picked button's m_constract
    /// array. With no buttons picked, skills is empty and cards ends up empty.
    /// </summary>
    void ConstractPick()//契约卡筛选
    {
        //从数据类中获得全部契约卡
        cards = UserData.Instance.Cards.GetUserContractCardIDs(true);
        List<string> skills = new List<string>();
        List<string> skill = new List<string>();

       
        for (int i = 0; i < m_selectBtn.Count; i++)
        {
            string[] constract = m_selectBtn[i].GetComponent<ConditionBtnSet>().m_constract;
            skills.AddRange(constract);
        }

        for (int i = 0; i < cards.Length; i++)
        {
            for (int j = 0; j < skills.Count; j++)
            {
                if (UserData.Instance.Cards.GetUserCardInfo(cards[i]).ContractSkill.Equals(skills[j]))
                {
                    skill.Add(cards[i]);
                    // Pushes j past the end to stop the inner loop after the first match, so each
                    // card is added at most once even if several skills match. For example, with
                    // skills [s1, s2], a card whose skill is s1 is added at j=0 and the loop
                    // stops.
                    j = skills.Count + 1;
                }
                  
            } 
        }
        cards=new string[skill.Count];
        // Copies the panel's Reorder flag so that setConstractSort can pass it on to the card
        // store.
        reOder = m_constractPanel.Reorder;
        cards = skill.ToArray();
        

        // Sorts the narrowed cards and redraws the list.
        setUserCards();

    }


    /// <summary>
    /// Contains keeps a button from being stored twice within one confirm.
    /// </summary>
    void SelectBtnAdd(GameObject go)
    {
        if (!m_selectBtn.Contains(go))
        {
            m_selectBtn.Add(go);
        }
        
    }

    /// <summary>
    /// Returns the live list and not a copy. It is null before the first confirm.
    /// </summary>
    public List<GameObject> GetPickBtn()
    {
        return m_selectBtn;
    }
  

    /// <summary>
    /// Redraws only when the value actually changes, but it always clears select-all, because the
    /// visible set may now differ.
    /// </summary>
    void OnCheckBox_OnlyEquip(bool ck)
    {
        if (this.m_bShowEquipCard != ck)
        {
            this.m_bShowEquipCard = ck;
            this.m_SelectList.RefreshList();
        }
        
        m_bEquipAll = false;
        this.m_AllSelect.isChecked = false;
    }

    /// <summary>
    /// Mirrors the select-all checkbox. Filter and sort handlers reset it to false together with
    /// the checkbox itself.
    /// </summary>
    bool m_bEquipAll;
    /// <summary>
    /// Acts only on a real change. It selects or clears all IDs in the current cards array and then
    /// redraws the contract list.
    /// </summary>
    void OnCheckBox_All(bool ck)
    {
        if (this.m_bEquipAll != ck)
        {
            this.m_bEquipAll = ck;
            m_SelectList.SelectAll(m_bEquipAll, cards);
            this.m_SelectList.RefreshConstractList(cards, true);
        }
        
    }

    /// <summary>
    /// Ends loading first so that the window is not left waiting. A network error or a failed reply
    /// navigates back out of the window.
    /// </summary>
    void OnGetUserCards(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(base.gameObject, null);
            return;
        }
        
        if (ret.Success)
        {

            // Sorting, redrawing and the guide event are deferred to the next client tick. The
            // rune path below runs them at once.
            GameClient.Instance.NextTick(() =>
            {
                setCardSoft();
                setUserCards();
                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSelectInterface, this.m_SelectList.m_parentGrid.m_CardLoopIWrapper);
            });
        
        }
        

    }

    void OnGetUserRunes(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
       
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(base.gameObject, null);
            return;
        }

        if (ret.Success)
        {
            setRuneSoft();
            setUserRunes();
            Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSelectInterface, this.m_SelectList.m_parentGrid.m_CardLoopIWrapper);
        }
        
    }


    /// <summary>
    /// Chosen contract ordering, by card or by condition. It is set from the contract sort popup
    /// and read by setConstractSort and setUserCards.
    /// </summary>
    Common.UIContranctSortType m_eUIContranctSortType;

    /// <summary>
    /// When no condition filter has run, cards is null and starts as all contract cards. Sort types
    /// are set before the IDs are read again, so strArray comes back in the store's new order.
    /// </summary>
    void setUserCards()
    {
        if (cards == null)
        {
            cards = UserData.Instance.Cards.GetUserContractCardIDs(true);
        }
        setCardSoft();
        setConstractSort();
        string[] strArray = UserData.Instance.Cards.GetUserContractCardIDs(true);
        string[] sArray = new string[cards.Length];
        int num=0;//传入的排序的数组的长度 与传入的要排序的数组相同

        // Rebuilds cards in strArray's order, keeping only IDs that are already in cards. For
        // example, strArray [A, B, C] and cards [C, A] give [A, C].
        for (int i = 0; i < strArray.Length; i++)
        {
            for (int j = 0; j < cards.Length; j++)
            {
                if (strArray[i].Equals(cards[j]))
                {
                    sArray[num] = strArray[i];
                    num++;
                }
                 
            }
        }
        cards = sArray;

        // The group form is used only in eCard mode with the only-equipped checkbox on. Every
        // other case lists all items.
        SelectList.CardRuneForm form = (this.m_bShowEquipCard && (this.m_InterfaceType == InterfaceType.eCard)) ? SelectList.CardRuneForm.eFormGroup : SelectList.CardRuneForm.eFormAll;

        // Descending covers the five Down card sorts, and also contract ordering by condition
        // whatever the card sort is.
        bool bDescending = (((((((m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByAttackDown) ||
                                 (m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByCostDown)) ||
                                (m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByHpDown)) ||
                               (m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByLevelDown))||
                              (m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByIdDown))||
                              (m_eUIContranctSortType == Common.UIContranctSortType.OrderByContranctCondition)));
        this.m_SelectList.RefreshConstractList(form, bDescending, cards, true);
       
        // RequireReceiver makes Unity log an error if no component under this object handles
        // OnGUIContract.
        base.gameObject.BroadcastMessage("OnGUIContract", m_eUIContranctSortType, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// Opens the shared group popup with card sort options and marks the current one. In rune mode
    /// nothing is added and ShowGroup is never called.
    /// </summary>
    void OnGUIClickSoft()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
        {
            SelectGroup btn = layer.GetComponent<SelectGroup>();

            if (this.m_bIsEditCards)
            {
                btn.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
                btn.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                btn.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
                btn.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
                btn.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                btn.AddElement("cardArrange_14", (int)Common.UICardSortType.OrderByIdUp);
                btn.AddElement("cardArrange_15", (int)Common.UICardSortType.OrderByIdDown);


                btn.setSelectElement((int)m_SelectElementData.m_eCardSortType);
                btn.ShowGroup(OnClickCardSoftElement);
            }
        });
    }

    /// <summary>
    /// Ignored in rune mode. In card mode it stores the chosen sort and re-sorts the current list.
    /// </summary>
    void OnClickCardSoftElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_SelectElementData.m_eCardSortType = (Common.UICardSortType)id;
            this.ReShowCardsRunes();
        }
    }


    /// <summary>
    /// Popup with the two contract orderings, by card or by condition. The chosen value goes to
    /// OnClickConstranctElement.
    /// </summary>
    void OnGUIContractSort()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
        {
            SelectGroup btn = layer.GetComponent<SelectGroup>();

            btn.AddElement("contractArrange_1", (int)Common.UIContranctSortType.OrderByContranctCard);
            btn.AddElement("contractArrange_2", (int)Common.UIContranctSortType.OrderByContranctCondition);

            btn.setSelectElement((int)m_eUIContranctSortType);
            btn.ShowGroup(OnClickConstranctElement);
        });
    }

    /// <summary>
    /// Only card mode applies the pick. setConstractSort then turns it into the store's contract
    /// sort type.
    /// </summary>
    void OnClickConstranctElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_eUIContranctSortType = (Common.UIContranctSortType)id;
            this.ReShowCardsRunes();
        }
    }


    /// <summary>
    /// Rune version of setUserCards. It reuses the cards field for rune IDs, rebuilds it in the
    /// order the rune store returns after setRuneSoft, and passes the descending flag only for the
    /// level and star Down sorts.
    /// </summary>
    void setUserRunes()
    {
        if (cards == null)
        {
            cards = UserData.Instance.Runes.GetUserRuneIDs();
        }
        setRuneSoft();
        setConstractSort();
        string[] strArray = UserData.Instance.Runes.GetUserRuneIDs();
        string[] sArray = new string[cards.Length];
        int num = 0;//传入的排序的数组的长度 与传入的要排序的数组相同

        for (int i = 0; i < strArray.Length; i++)
        {
            for (int j = 0; j < cards.Length; j++)
            {
                if (strArray[i].Equals(cards[j]))
                {
                    sArray[num] = strArray[i];
                    num++;
                }

            }
        }
        cards = sArray;
        // The group form is used only in eRune mode while m_bShowEquipRune is true. Nothing shown
        // here sets that flag, so the full form is what these lines produce.
        SelectList.CardRuneForm form = (this.m_bShowEquipRune && (this.m_InterfaceType == InterfaceType.eRune)) ? SelectList.CardRuneForm.eFormGroup : SelectList.CardRuneForm.eFormAll;
        bool bDescending = (this.m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByLevelDown) || (this.m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByStarDown);
        this.m_SelectList.RefreshConstractList(form, bDescending, cards, true);

        //只影响自己及自己子孙
        base.gameObject.BroadcastMessage("OnGUIStar", m_SelectElementData.m_eRuneStar, SendMessageOptions.RequireReceiver);
        base.gameObject.BroadcastMessage("OnGUIRuneProperty", m_SelectElementData.m_eRuneProperty, SendMessageOptions.RequireReceiver);
    }


    /// <summary>
    /// Leaves the window through UISystem. The stored end callback is not invoked here.
    /// </summary>
    void OnGUIClickOk()
    {
        UISystem.Instance.Backward(base.gameObject, null);
    }

    /// <summary>
    /// Sends the UI sort choice to both the card list and the card groups as a sort key with no
    /// direction. Up and Down share a key, and direction comes later from bDescending.
    /// </summary>
    void setCardSoft()
    {
        switch (this.m_SelectElementData.m_eCardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByAttack);
                break;

            case Common.UICardSortType.OrderByHpUp:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByHp);
                break;
            case Common.UICardSortType.OrderByHpDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByHp);
                break;

            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByCost);
                break;

            case Common.UICardSortType.OrderByLevelUp:

                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByLevel);
                break;
            case Common.UICardSortType.OrderByLevelDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByLevel);
                break;
            case Common.UICardSortType.OrderByIdUp:
            case Common.UICardSortType.OrderByIdDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderById);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderById);
                break;

            // Any value not listed, such as OrderByGetTime, falls back to time obtained and writes
            // that value back into the shared selection data.
            default:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByGetTime);
                this.m_SelectElementData.m_eCardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// Works out the contract store's card key and direction from the card sort type, then chooses
    /// card or condition ordering from m_eUIContranctSortType. The reOder value copied from the
    /// panel is passed along unchanged.
    /// </summary>
    void setConstractSort()
    {
        CardSortType constractSort = CardSortType.OrderByGetTime;
        
        // Up cases and the default keep isDes true. Each Down case sets it to false before
        // choosing its key.
        bool isDes = true;////默认降序
        switch (this.m_SelectElementData.m_eCardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
                constractSort = CardSortType.OrderByAttack;
                break;
            case Common.UICardSortType.OrderByAttackDown:
                isDes = false;
                constractSort = CardSortType.OrderByAttack;
                break;
            case Common.UICardSortType.OrderByHpUp:
                constractSort = CardSortType.OrderByHp;
                break;
            case Common.UICardSortType.OrderByHpDown:
                isDes = false;
                constractSort = CardSortType.OrderByHp;
                break;

            case Common.UICardSortType.OrderByCostUp:
                constractSort = CardSortType.OrderByCost;
                break;
            case Common.UICardSortType.OrderByCostDown:
                isDes = false;
                constractSort = CardSortType.OrderByCost;
                break;
            case Common.UICardSortType.OrderByLevelUp:
                constractSort = CardSortType.OrderByLevel;
                break;
            case Common.UICardSortType.OrderByLevelDown:
                isDes = false;
                constractSort = CardSortType.OrderByLevel;
                break;
            case Common.UICardSortType.OrderByIdUp:
                constractSort = CardSortType.OrderById;
                break;
            case Common.UICardSortType.OrderByIdDown:
                isDes = false;
                constractSort = CardSortType.OrderById;
                break;
          

            default:
                constractSort = CardSortType.OrderByGetTime;
                this.m_SelectElementData.m_eCardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
        // Any value other than OrderByContranctCondition orders by card.
        switch (m_eUIContranctSortType)
        {
            case Common.UIContranctSortType.OrderByContranctCard:
                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCards, constractSort, reOder, isDes);
                break;
            case Common.UIContranctSortType.OrderByContranctCondition:

                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCondition, constractSort, reOder, isDes);
                break;
            default:
                UserData.Instance.Cards.SetConstractSortType(ConstractSortType.OrderByCards, constractSort, reOder, isDes);
                break;

        }
        
    }

    /// <summary>
    /// Ignored in card mode. It stores the rune sort, applies it to the stores and redraws.
    /// </summary>
    void OnClickRuneSoftElement(int id)
    {
        if (!this.m_bIsEditCards)
        {
            this.m_SelectElementData.m_eRuneSortType = (Common.UIRuneSortType)id;
            this.setRuneSoft();
            this.ReShowCardsRunes();
        }

       
    }

    /// <summary>
    /// Rune version of setCardSoft. Level and star sorts each share one key across both directions,
    /// and unknown values fall back to time obtained and are written back.
    /// </summary>
    void setRuneSoft()
    {
        Common.UIRuneSortType eRuneSortType = this.m_SelectElementData.m_eRuneSortType;

        switch(eRuneSortType)
        {
            case Common.UIRuneSortType.OrderByLevelUp:
            case Common.UIRuneSortType.OrderByLevelDown:
                UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
                UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByLevel);

                break;

            case Common.UIRuneSortType.OrderByStarUp:
            case Common.UIRuneSortType.OrderByStarDown:
                UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
                UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByStar);

                break;

            default:
                UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
                UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByGetTime);
                this.m_SelectElementData.m_eRuneSortType = Common.UIRuneSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// The same star options appear in both modes. The preselected entry comes from the card star
    /// or the rune star, depending on the mode.
    /// </summary>
    void OnGUIClickStar()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
        {
            SelectGroup btn = layer.GetComponent<SelectGroup>();
            btn.AddElement("allStartLv", (int)Common.UIStar.All);
            btn.AddElement("startLv_1", (int)Common.UIStar.One);
            btn.AddElement("startLv_2", (int)Common.UIStar.Two);
            btn.AddElement("startLv_3", (int)Common.UIStar.Three);
            btn.AddElement("startLv_4", (int)Common.UIStar.Four);
            btn.AddElement("startLv_5", (int)Common.UIStar.Five);

            if (m_bIsEditCards)
            {
                btn.setSelectElement((int)m_SelectElementData.m_eCardStar);
            }
            else
            {
                btn.setSelectElement((int)m_SelectElementData.m_eRuneStar);
            }

            btn.ShowGroup(OnClickStarElement);
        });
    }

    /// <summary>
    /// Writes the star filter for the current mode, redraws and clears select-all, since the set of
    /// visible items changes.
    /// </summary>
    void OnClickStarElement(int id)
    {
        if(m_bIsEditCards)
        {
            m_SelectElementData.m_eCardStar = (Common.UIStar)id;
        }
        else
        {
            m_SelectElementData.m_eRuneStar = (Common.UIStar)id;
        }
        
        this.ReShowCardsRunes();
        m_bEquipAll = false;
        m_AllSelect.isChecked = false;
    }

    /// <summary>
    /// Card mode offers race filters and rune mode offers property filters. Each one routes the
    /// pick to its own handler.
    /// </summary>
    void OnGUIClickRaceProperty()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
        {
            SelectGroup btn = layer.GetComponent<SelectGroup>();
            if (this.m_bIsEditCards)
            {
                btn.AddElement("all_races", (int)Common.UICardRace.All);
                btn.AddElement("kindom", (int)Common.UICardRace.Kingdom);
                btn.AddElement("senlin", (int)Common.UICardRace.Senlin);
                btn.AddElement("hell", (int)Common.UICardRace.Hell);
                btn.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
                btn.AddElement("mozu", (int)Common.UICardRace.Mozu);
                btn.setSelectElement((int)m_SelectElementData.m_eCardRace);
                btn.ShowGroup(OnClickCardRaceElement);
            }
            else
            {
                btn.AddElement("all_qua", (int)Common.UIRuneProperty.All);
                btn.AddElement("g_qua", (int)Common.UIRuneProperty.SoilProperty);
                btn.AddElement("w_qua", (int)Common.UIRuneProperty.WaterProperty);
                btn.AddElement("wi_qua", (int)Common.UIRuneProperty.WindProperty);
                btn.AddElement("f_qua", (int)Common.UIRuneProperty.FireProperty);

                btn.setSelectElement((int)m_SelectElementData.m_eRuneProperty);
                btn.ShowGroup(OnClickRunePropertyElement);
            }
        });
    }

    /// <summary>
    /// Applies only in card mode. Afterwards the list is redrawn and select-all is cleared.
    /// </summary>
    void OnClickCardRaceElement(int id)
    {
        if (m_bIsEditCards)
        {
            m_SelectElementData.m_eCardRace = (Common.UICardRace)id;
            this.ReShowCardsRunes();
            this.m_bEquipAll = false;
            this.m_AllSelect.isChecked = false;
        }
    }


    /// <summary>
    /// Applies only in rune mode and mirrors OnClickCardRaceElement.
    /// </summary>
    void OnClickRunePropertyElement(int id)
    {
        if (!m_bIsEditCards)
        {
            m_SelectElementData.m_eRuneProperty = (Common.UIRuneProperty)id;
            this.ReShowCardsRunes();
            this.m_bEquipAll = false;
            this.m_AllSelect.isChecked = false;
        }
    }

    /// <summary>
    /// Shared redraw used by every sort and filter change. It re-sorts the current cards array and
    /// does not reload it.
    /// </summary>
    void ReShowCardsRunes()
    {
        if (m_bIsEditCards)
        {
            this.setUserCards();
        }
        else
        {
            this.setUserRunes();
        }
    }

    /// <summary>
    /// Filter SelectList calls for each item's user ID. It turns that ID into a catalog ID,
    /// requires both the star test and the race or property test to pass, and only then asks the
    /// optional m_IsCanShowCallback, giving it the live checkbox state.
    /// </summary>
    bool OnCanShow(string userID, bool bCheckbox)
    {
        bool param = true;
        if (m_bIsEditCards)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(userID);
            param &= this.isSelectStar(info.CardId);
            param &= this.isSelectRace(info.CardId);
        }
        else
        {
            UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(userID);
            param &= isSelectStar(info.RuneId);
            param &= isSelectProperty(info.RuneId);
        }

        if (m_SelectElementData.m_IsCanShowCallback != null && param)
        {
            return param & m_SelectElementData.m_IsCanShowCallback(userID, m_objCheckBox.isChecked);
        }

        return param;
    }

    /// <summary>
    /// Selection rule with the same logic as OnCanShow, except that the last step goes to
    /// m_IsCanSelectCallback, so an item can be visible and still not selectable.
    /// </summary>
    bool OnCanSelect(string userID, bool bCheckbox)
    {
        bool param = true;

        if (m_bIsEditCards)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(userID);
            param &= this.isSelectStar(info.CardId);
            param &= this.isSelectRace(info.CardId);
        }
        else
        {
            UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(userID);
            param &= isSelectStar(info.RuneId);
            param &= isSelectProperty(info.RuneId);
        }

        if (m_SelectElementData.m_IsCanSelectCallback != null && param)
        {
            return param & m_SelectElementData.m_IsCanSelectCallback(userID, m_objCheckBox.isChecked);
        }

        return param;
    }

    /// <summary>
    /// The argument is a catalog ID (CardId or RuneId), despite its name. Choosing eAll passes
    /// every item, and an ID missing from the catalog fails. Otherwise the catalog Star value is
    /// cast to UIStar and compared, so the enum's integer values must match the star numbers.
    /// </summary>
    bool isSelectStar(string userID)
    {
        if (m_bIsEditCards)
        {
            if (m_SelectElementData.m_eCardStar == Common.UIStar.eAll)
            {
                return true;
            }

            CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userID);
            if (cardData == null)
            {
                return false;
            }
            if (m_SelectElementData.m_eCardStar == (Common.UIStar)cardData.Star)
            {
                return true;
            }
        }
        else
        {
            if (m_SelectElementData.m_eRuneStar == Common.UIStar.eAll)
            {
                return true;
            }
            RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
            if (runeData == null)
            {
                return false;
            }
            if (m_SelectElementData.m_eRuneStar == (Common.UIStar)runeData.Star)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Race is stored as text and parsed to an int, then compared with the enum's integer value.
    /// Text that is not numeric makes int.Parse throw a FormatException.
    /// </summary>
    bool isSelectRace(string userID)
    {
        if (m_SelectElementData.m_eCardRace == Common.UICardRace.eAll)
        {
            return true;
        }

        CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userID);
        if (cardData == null)
        {
            return false;
        }
        if (int.Parse(cardData.Race) == (int)m_SelectElementData.m_eCardRace)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rune version of isSelectRace. The property text is parsed and compared with the
    /// UIRuneProperty integer value.
    /// </summary>
    bool isSelectProperty(string userID)
    {
        if (m_SelectElementData.m_eRuneProperty == Common.UIRuneProperty.eAll)
        {
            return true;
        }
        RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
        if (int.Parse(runeData.Property) == (int)m_SelectElementData.m_eRuneProperty)
        {
            return true;
        }

        return false;
    }

 

    /// <summary>
    /// Only shows the condition panel. OnClickComfirm hides it again and applies the chosen
    /// conditions.
    /// </summary>
    private void OnGUIConnditionSort()
    {
        m_constractPanel.gameObject.SetActive(true);
    }


    public delegate void OnSelectInterfaceEnd(SelectElementData data);
    /// <summary>
    /// Stored by Init from the caller's callback.
    /// </summary>
    private OnSelectInterfaceEnd m_OnSelectInterfaceEnd;
    private InterfaceType m_InterfaceType;
    /// <summary>
    /// Current ordered list of user IDs shown by SelectList. It holds cards or runes depending on
    /// the mode, and null means it has not been filled yet.
    /// </summary>
    private string[] cards;

    /// <summary>
    /// Reorder flag taken from the contract panel in ConstractPick. It stays false until then.
    /// </summary>
    private bool reOder;
    /// <summary>
    /// 已选择的数据
    /// </summary>
    private SelectElementData m_SelectElementData;






}
