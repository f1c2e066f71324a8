/*
 * Drives the exchange-store window: it loads shelf data, lists the currencies used as prices, and
 * shows the shelves priced in the chosen currency with state, cost and sort choices applied.
 * UpdateDisplay requests the store, wraps the reply in ExchangeStoreData, and rebuilds one
 * dropdown button per cost key. It then selects one, which runs OnClickCurrencyItem and then
 * UpdateItems. UpdateItems takes the filtered, sorted list from getItemList, keeps the shelves
 * under the selected currency and feeds them, three per row, to the ListCycle. The filter and sort
 * dialogs change state, cost or curSortType and call UpdateItems again.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using static UISystem;

public class UIExchangeStore : UIWindow
{
    // 道具分页.
    [Tooltip("招财猫 金元宝 锦鲤 中国结 咏星石（额外添加）")]
    public UILabel[] mLabCoins;
    /// <summary>
    /// Only entries 1 to 3 of mLabCoins are shown and hidden by the cost toggle; the other entries
    /// are left as they are.
    /// </summary>
    public UILabel mLabSort;
    public ExchangeStoreItemBox StoreItemBox;

    public GameObject mCostShowBG;
    public GameObject mCostShowArrow;

    public bool mIsShowCoins;
    public enum SortType
    {
        upOrder = 0,
        upReverse = 1,
        downOrder = 2,
        downReverse = 3
    }
    /// <summary>
    /// Flags per store state, passed as stateCondition to getItemList and to the filter dialog; all
    /// start on.
    /// </summary>
    List<bool> state = new List<bool>(4) { true, true, true, true };
    /// <summary>
    /// Cost flags passed as costCondition to each shelf's CostCondition check; all six start on.
    /// </summary>
    List<bool> cost = new List<bool>(6) { true, true, true, true, true, true };
    bool m_firstEnter = true; //是否第一次进入.
    public ListCycle cycle;
    /// <summary>
    /// Sort type passed to getItemList; it is changed only through the sort dialog.
    /// </summary>
    SortType curSortType = SortType.upOrder;
    /// <summary>
    /// Rebuilt on every UpdateDisplay reply and null until the first reply arrives.
    /// </summary>
    ExchangeStoreData StoreData;

    /// <summary>
    /// 兑换界面.
    /// </summary>
    public GameObject m_currencyItemPrefab; //选择stores列表中的道具.
    public GameObject m_grid; //货币列表.
    public Transform m_arrow; //下拉三角.
    public UITexture m_propIcon; //道具Icon.
    public UILabel m_propNum; //道具数量.
    public UILabel m_propName; //道具名
    public GameObject m_currencyItemList; //下拉列表的背景.
    public bool isFromCapsuleToy; //邮币卡从抽卡界面中兑换所需货币跳转过来.

    /// <summary>
    /// 存储兑换item.
    /// </summary>
    List<ExchangeStoreCurrencyItem> m_exchangeStoreCurrencyItem;
    /// <summary>
    /// 当前兑换item索引,界面加载默认显示0.
    /// </summary>
    int m_curCurrencyItemIndex = 0;

    /// <summary>
    /// m_curCurrencyItemIndex is kept across refreshes, so after each UpdateDisplay the button at
    /// the same position is selected again.
    /// </summary>
    protected override void OnLoad(Navigation op)
    {
        op.startLoading = true;

        #region sort VS filter VS hotlist
        StoreItemBox.gameObject.SetActive(false);
        // Any press on the shelf list closes the currency dropdown.
        cycle.GetComponent<UIDraggablePanel>().onFirstPress = () =>
        {
            m_currencyItemList.SetActive(false);
        };
        // Only the request is sent here; the store data exists once its reply arrives.
        UpdateDisplay();
        mIsShowCoins = false;
        mCostShowBG.gameObject.SetActive(mIsShowCoins);
        // The loop starts at 1, so entry 0 stays visible in both states.
        for (int i = 1; i < 4; i++)
        {
            mLabCoins[i].transform.parent.gameObject.SetActive(mIsShowCoins);
        }
        #endregion
    }

    //显示消耗货币
    public void ShowCostCoins()
    {
        mIsShowCoins = !mIsShowCoins;
        mCostShowBG.gameObject.SetActive(mIsShowCoins);
        for (int i = 1; i < 4; i++)
        {
            mLabCoins[i].transform.parent.gameObject.SetActive(mIsShowCoins);
        }
        // Negating the y scale flips the arrow on every call, so it follows the open or closed
        // state.
        mCostShowArrow.transform.localScale = new Vector3(mCostShowArrow.transform.localScale.x, -mCostShowArrow.transform.localScale.y, 1);
    }

    /// <summary>
    /// 刷新界面.
    /// 货币数值更新.
    /// </summary>
    public void UpdateDisplay()
    {
        UISystem.Instance.StartLoading(gameObject);

        GameServer.Instance.Request("exchangeStores.php?do=GetStores", null, res =>
        {
            UISystem.Instance.OnLoadOK(gameObject);

            // On failure the window is closed and nothing is rebuilt.
            if (!res.Success)
            {
                UISystem.Instance.Backward(gameObject, null);
                return;
            }

            StoreData = new ExchangeStoreData(res.Data);  //全部数据.
            #region 货币种类
            m_exchangeStoreCurrencyItem = new List<ExchangeStoreCurrencyItem>(); //货币种类.
            // Old buttons are removed so that the dropdown holds one button per cost key of the
            // new data.
            foreach (Transform obj in m_grid.transform)
            {
                Destroy(obj.gameObject);
            }
            int i = 0;
            foreach (var key in StoreData.GoodsCategory)
            {
                GameObject currencyItem = GameObject.Instantiate(m_currencyItemPrefab);
                currencyItem.SetActive(true);
                currencyItem.transform.parent = m_grid.transform;
                currencyItem.transform.localPosition = Vector3.zero;
                currencyItem.transform.localScale = Vector3.one;
                currencyItem.transform.localEulerAngles = Vector3.zero;
                // The button's name is its position in m_exchangeStoreCurrencyItem;
                // OnClickCurrencyItem parses it back, so the two must stay in step.
                currencyItem.transform.name = i.ToString();
                ExchangeStoreCurrencyItem settingButton = currencyItem.GetComponent<ExchangeStoreCurrencyItem>();
                m_exchangeStoreCurrencyItem.Add(settingButton); //存储Item.
                // Each button gets its cost key and held amount through propNum, which gives 0 for
                // a missing key.
                settingButton.Init(key.Key, StoreData.propNum(key.Key)); //初始化数值.
                i++;
            }
            m_grid.GetComponent<UIGrid>().repositionNow = true;
            #endregion

        #region 刷新Item
        // With no cost keys, nothing is selected, the icon is made transparent and the shelf list
        // is not refreshed.
        if (m_exchangeStoreCurrencyItem.Count > 0)
            {
                m_propIcon.alpha = 1.0f;
                //下拉框跳过进来,需要选中对应了下拉框.
                if (isFromCapsuleToy && m_firstEnter)
                {
                    // Clearing m_firstEnter makes later refreshes keep the current index instead
                    // of jumping back to "529".
                    m_firstEnter = false;
                    GameObject starPowerObject = null; //明星值对应Object.
                    for (int ii = 0; ii < m_exchangeStoreCurrencyItem.Count; ii++)
                    {
                        if (m_exchangeStoreCurrencyItem[ii].m_propId == "529")
                        {
                            starPowerObject = m_exchangeStoreCurrencyItem[ii].gameObject;
                        }
                    }
                    // Without a "529" button the selection falls back to the current index.
                    if (starPowerObject != null)
                    {
                        OnClickCurrencyItem(starPowerObject);
                    }
                    else
                    {
                        OnClickCurrencyItem(m_exchangeStoreCurrencyItem[m_curCurrencyItemIndex].gameObject);
                    }
                }
                else
                {
                    OnClickCurrencyItem(m_exchangeStoreCurrencyItem[m_curCurrencyItemIndex].gameObject);
                }

            }
            else
            {
                m_propIcon.alpha = 0.0f;
            }
        #endregion

        //设置内存中的心石数量.
        UserData.Instance.Info.InoriStone = StoreData.propNum("88");

        });
    }
    /// <summary>
    /// 刷新Item显示结果
    /// </summary>
    void UpdateItems()
    {
        //按照筛选排序后的货架数据
        List<ExchangeStoreItemData> itemList = StoreData.getItemList(curSortType, state, cost).FindAll(StoreData.GoodsCategory[m_exchangeStoreCurrencyItem[m_curCurrencyItemIndex].m_propId].Contains);
        // The list is cut to shelves in the selected currency's GoodsCategory list. Off shelves
        // never enter those lists, so they never appear here even when their state flag is on.
        // Rows is the count divided by three, rounded up: 7 items give 7 / 3 + 1 = 3 rows.
        int Rows = itemList.Count % 3 == 0 ? itemList.Count / 3 : itemList.Count / 3 + 1;//货品集合Row数量

        // The callback fills row i and expects three ExchangeStoreItem children per row, matching
        // the factor of three in Rows.
        cycle.Init(Rows, 8, (i, obj) =>
        {
            ExchangeStoreItem[] items = obj.transform.GetComponentsInChildren<ExchangeStoreItem>(true);
            for (int j = 0; j < items.Length; j++)
            {
                // Slots past the end are hidden: with 7 items, row 2 shows index 6 and hides 7 and
                // 8.
                int index = i * 3 + j;
                if (index >= itemList.Count)
                {
                    items[j].gameObject.SetActive(false);
                    continue;
                }
                items[j].gameObject.SetActive(true);
                items[j].Refresh(itemList[index], OnItemClicked);
            }
        });
    }

    /// <summary>
    /// 选择道具.
    /// </summary>
    public void OnClickCurrencyFilter()
    {
        m_currencyItemList.SetActive(!m_currencyItemList.activeSelf);
        if (m_currencyItemList.activeSelf)
        {
            //需要设置为针对y轴的180度旋转沿FORWARD轴.
            m_arrow.rotation = new Quaternion(0, 0, 180, 0);
        }
        else
        {
            m_arrow.rotation = new Quaternion(0, 0, 0, 0);
        }
    }

    public void OnClickCurrencyItem(GameObject obj)
    {
        // obj.name is the index set in UpdateDisplay. The old button must be unchecked before
        // m_curCurrencyItemIndex is overwritten, or it would stay checked.
        ExchangeStoreCurrencyItem tempCurrencyItem = m_exchangeStoreCurrencyItem[int.Parse(obj.name)];
        m_exchangeStoreCurrencyItem[m_curCurrencyItemIndex].SetCheckBg(false); //设置最后选择的item checkBg false.
        m_curCurrencyItemIndex = int.Parse(obj.name); //与Item名字对应.
        tempCurrencyItem.SetCheckBg(true); //设置最后选择的item checkBg true.
        string propId = tempCurrencyItem.m_propId;
        // Prop "88" uses image "00" and a UI string instead of a PropDataBase lookup.
        if (propId == "88")
        {
            Common.LoadPropImg("00", m_propIcon); //加载心石道具.
            m_propName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_88");
        }
        else
        {
            Common.LoadPropImg(propId, m_propIcon); //道具Icon.
            PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(propId);
            // When no PropData is found, the name label keeps its previous text.
            if (propData != null)
            {
                m_propName.text = propData.Name;
            }
        }
        // The amount comes from the store reply's props, not from UserData.
        m_propNum.text = "X" + StoreData.propNum(propId).ToString(); //货币数量.
        m_currencyItemList.SetActive(false);
        // Refreshing the shelves last keeps them matched to the newly selected currency.
        UpdateItems();
    }
    #region Click
    public void OnClickedClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    public void OnClickedScreen()
    {
        UISystem.Instance.CreateMessageBox("GUI/ExchangeStore/Keyword", box =>
        {
            // The dialog receives the current lists; a null result in either one leaves the
            // filters unchanged.
            box.GetComponent<ExchangeStoreKeySotreBox>().Init(state, cost, (res1, res2) =>
            {
                if (res1 == null || res2 == null)
                {
                    return;
                }
                // The lists are replaced, not edited, so later getItemList calls and dialogs use
                // the lists the dialog returned.
                state = res1;
                cost = res2;
                UpdateItems();
            });
        });
    }

    public void OnClicekdSort()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
        {
            var select = layer.GetComponent<SelectGroup>();
            select.AddElement("ExchangeStore_upOrder", (int)SortType.upOrder);
            select.AddElement("ExchangeStore_upReverse", (int)SortType.upReverse);
            select.AddElement("ExchangeStore_downOrder", (int)SortType.downOrder);
            select.AddElement("ExchangeStore_downReverse", (int)SortType.downReverse);
            // Element values are the SortType numbers, so the chosen index casts straight back to
            // SortType.
            select.setSelectElement((int)curSortType);
            select.ShowGroup(index =>
            {
                // Picking the current order does nothing. Otherwise the label is set from the
                // string key of the same name and the shelves are rebuilt.
                if ((int)curSortType == index) return;
                curSortType = (SortType)index;
                if (index == (int)SortType.upOrder)
                {
                    mLabSort.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_upOrder");
                }
                else if (index == (int)SortType.upReverse)
                {
                    mLabSort.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_upReverse");
                }
                else if (index == (int)SortType.downOrder)
                {
                    mLabSort.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_downOrder");
                }
                else if (index == (int)SortType.downReverse)
                {
                    mLabSort.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_downReverse");
                }
                UpdateItems();
            });
        });
    }

    public void OnItemClicked(ExchangeStoreItemData _itemData)
    {
        StoreItemBox.gameObject.SetActive(true);
        // Exchange is off when nothing remains, when the shelf is coming or off, or when any cost
        // exceeds the held amount. For example, a cost of 50 for a prop held 30 times gives false.
        bool CanExchange = true;
        if (_itemData.RemainNum == 0)
            CanExchange = false;
        if (_itemData.Status == (int)ExchangeStore.State.coming || _itemData.Status == (int)ExchangeStore.State.off)
            CanExchange = false;
        foreach (var key in _itemData.Conditions)
        {
            // Once exchange is off, the remaining costs are not checked.
            if (!CanExchange) break;
            if (StoreData.propNum(key.Key) < key.Value)
            {
                CanExchange = false;
            }
        }
        StoreItemBox.Init(_itemData, CanExchange);
    }

    public void OnClickBuyGem()
    {
        // Without an ID card or phone binding only the binding choice box opens; either binding
        // opens the store window through OnClickJinnzhuan.
        if (!UserPassportData.isIDCardBound && !UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", box =>
            {
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
            {
                layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
            });
        }
    }

    public void OnClickBuyToken()
    {

        // Same binding check as OnClickBuyGem, with the store opened through OnClickHeishi
        // instead.
        if (!UserPassportData.isIDCardBound && !UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", box =>
            {
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
            {
                layer.GetComponent<UIStoreNew>().OnClickHeishi();
            });
        }
    }
    #endregion
}
