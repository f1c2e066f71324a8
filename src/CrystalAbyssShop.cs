/*
 * Abyss shop window organised into cargo tiers. OnLoad starts a loading overlay and requests the
 * cargo list. CargoReq sets up one tier button per cargo entry, then re-clicks the previously
 * selected tier, or the first. SelectShopGrade rebuilds the product grid in rows of four, placing
 * lock and unlock mask prefabs over runs of products in the same state. lastSelect is the shared
 * state: UpdateCargoShopItem patches its data after a purchase, and UnlockCargoClick sends its
 * index plus one to the server and then reloads.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RO;
using P31RestKit;
using P31RestKit.UI;
using LitJson;

public class CrystalAbyssShop : UIWindow
{
    public UILabel m_endTime;
    public UILabel m_yongxingshi;
    public UILabel m_jingshi;
    public UILabel m_crystal;

    public CrystalAbyssShopSelect[] m_items;
    public GameObject m_shopItem;
    public GameObject m_shopItemFour;
    public UIGrid m_shopItemGrid;
    public UIDraggablePanel m_shopItemPanel;

    public GameObject m_lockPrefab;
    public GameObject m_unlockPrefab;
    public Transform m_lockParent;
    public Transform m_unlockParent;
    private CrystalAbyssShopSelect lastSelect;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The overlay stays up until CargoReq calls OnLoadOK, whether the request succeeds or
        // fails.
        op.startLoading = true;

        this.CargoReq();

        var abyssEndTime = TimeProc.ToRealmTimeZone(UserAbyssData.abyssData.challenge_end_time);
        var abyssEndTimeStr = abyssEndTime.ToString("yyyy/MM/dd HH:mm");
        m_endTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_currentPeriodEndTime"), new string[] { abyssEndTimeStr });
    }

    protected override void OnAtop(UISystem.Navigation previous)
    {
        base.OnAtop(previous);
        // Currency labels refresh each time the window returns to the top, e.g. after the store or
        // an exchange dialog closes.
        m_yongxingshi.text = UserData.Instance.Info.InoriStone.ToString();
        m_crystal.text = UserAbyssData.abyssData.abcrystal.ToString();
    }

    public async void CargoReq()
    {
        var resp = await AbyssServiceController.GetCargo();

        // The overlay is closed before checking the result, and a failed request closes the whole
        // shop.
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!resp.success)
        {
            this.OnClickClose();
            return;
        }

        var data = resp.body.ParseData<AbyssServiceController.CargoData>();


        // Entries beyond the number of tier buttons are ignored, and unused buttons are hidden
        // below.
        for (int i = 0; i < data.list.Count; i++)
        {
            if (i < m_items.Length)
            {
                m_items[i].Init(i, data.list[i]);
            }
        }

        for (int i = data.list.Count; i < m_items.Length; i++)
        {
            m_items[i].gameObject.SetActive(false);
        }

        // lastSelect is cleared before re-clicking so that SelectShopGrade's same-index early
        // return does not skip rebuilding the grid from the fresh data.
        if (lastSelect != null)
        {
            var index = lastSelect.m_index;
            lastSelect = null;
            m_items[index].OnClickSelf();

        }
        else
        {
            // With no earlier selection the first tier is clicked, so m_items must have at least
            // one entry.
            m_items[0].OnClickSelf();
        }

    }

    public void SelectShopGrade(CrystalAbyssShopSelect select)
    {
        // Clicking the tier already selected does nothing.
        if (lastSelect && lastSelect.m_index == select.m_index) return;

        if (lastSelect != null)
        {
            lastSelect.UnActive();
        }
        lastSelect = select;
        select.Active();

        var data = select.m_data;

        // Destroy takes effect only at the end of the frame; DetachChildren empties childCount at
        // once. New rows therefore start at index 0, which GetChild(i / 4) relies on below.
        if (m_lockParent.childCount > 0)
        {
            for (int i = 0; i < m_lockParent.childCount; i++)
            {
                UnityEngine.GameObject.Destroy(m_lockParent.GetChild(i).gameObject);
            }
            m_lockParent.DetachChildren();
        }
        if (m_unlockParent.childCount > 0)
        {
            for (int i = 0; i < m_unlockParent.childCount; i++)
            {
                UnityEngine.GameObject.Destroy(m_unlockParent.GetChild(i).gameObject);
            }
            m_unlockParent.DetachChildren();
        }
        if (m_shopItemGrid.transform.childCount > 0)
        {
            for (int i = 0; i < m_shopItemGrid.transform.childCount; i++)
            {
                UnityEngine.GameObject.Destroy(m_shopItemGrid.transform.GetChild(i).gameObject);
            }
            m_shopItemGrid.transform.DetachChildren();
        }

        for (int i = 0; i < data.config.products.Count; i++)
        {


            GameObject item = null;
            // Each product with i divisible by 4 starts a new row: product i sits in row i / 4,
            // slot i % 4.
            if (i % 4 == 0)
            {
                if (i / 4 < m_shopItemGrid.transform.childCount)
                {
                    item = m_shopItemGrid.transform.GetChild(i / 4).gameObject;
                }
                else
                {
                    item = GameObject.Instantiate(m_shopItemFour);
                }


                item.gameObject.SetActive(true);
                item.transform.parent = m_shopItemGrid.transform;
                item.transform.localPosition = new Vector3(0, 0, 0);
                item.transform.localScale = Vector3.one;
                item.transform.localEulerAngles = Vector3.zero;

                //遮罩

                int firstUnlockIndex = -1;
                int unlockCounter = 0;

                int firstLockIndex = -1;
                int lockCounter = 0;
                int lastLevelLock = -1;

                // Scans the row's four slots, counting unlocked products into one mask and
                // grouping locked products into runs that share an unlock_level. For example,
                // states L(10), L(10), L(20), U give lock masks (slot 0, count 2, level 10) and
                // (2, 1, 20), then an unlock mask (3, 1, -1).
                for (int j = 0; j < 4; j++)
                {
                    if (i + j < data.config.products.Count && data.config.products[i + j].state == (int)RO.AbyssServiceController.CargoProductsState.UNLOCK)
                    {
                        if (firstUnlockIndex == -1)
                        {
                            firstUnlockIndex = j;
                        }
                        unlockCounter++;
                    }

                    if (i + j < data.config.products.Count && data.config.products[i + j].state == (int)RO.AbyssServiceController.CargoProductsState.LOCK)
                    {
                        // A change of unlock level ends the current lock run, and its mask is
                        // emitted before the new run starts.
                        if (lastLevelLock != data.config.products[i + j].unlock_level)
                        {
                            if (firstLockIndex > -1)
                            {
                                GameObject obj = UnityEngine.GameObject.Instantiate(m_lockPrefab);
                                var temp = obj.GetComponent<SetShopItemMaskLock>();
                                temp.Init(item.transform, firstLockIndex, lockCounter, lastLevelLock);
                                obj.gameObject.SetActive(true);
                                firstLockIndex = -1;
                                lockCounter = 0;
                            }

                            lastLevelLock = data.config.products[i + j].unlock_level;

                        }
                        if (firstLockIndex == -1)
                        {
                            firstLockIndex = j;
                        }
                        lockCounter++;
                    }

                    // At the last slot, any open lock run is emitted so a run reaching the row's
                    // end still gets its mask.
                    if (j == 3 && firstLockIndex > -1)
                    {
                        GameObject obj = UnityEngine.GameObject.Instantiate(m_lockPrefab);
                        var temp = obj.GetComponent<SetShopItemMaskLock>();
                        temp.Init(item.transform, firstLockIndex, lockCounter, lastLevelLock);
                        obj.gameObject.SetActive(true);
                        firstLockIndex = -1;
                        lockCounter = 0;
                    }
                }

                if (firstUnlockIndex > -1)
                {
                    GameObject obj = UnityEngine.GameObject.Instantiate(m_unlockPrefab);
                    var temp = obj.GetComponent<SetShopItemMaskLock>();
                    // Unlock masks pass -1 as the level; they cover from the first unlocked slot
                    // for as many unlocked products as the row holds.
                    temp.Init(item.transform, firstUnlockIndex, unlockCounter, -1);
                    obj.gameObject.SetActive(true);
                    firstUnlockIndex = -1;
                    unlockCounter = 0;
                }
            }
            else
            {
                item = m_shopItemGrid.transform.GetChild(i / 4).gameObject;
            }



            // Each row prefab must hold at least four children carrying CrystalAbyssShopItem, one
            // per slot.
            CrystalAbyssShopItem cmp = item.transform.GetChild(i % 4).GetComponent<CrystalAbyssShopItem>();

            cmp.gameObject.SetActive(true);

            cmp.Refresh(data.config.products[i], select.m_index);

            // After the last product, the rest of its row is hidden: with 6 products, i is 5 in
            // slot 1, so slots 2 and 3 are turned off.
            if (i == data.config.products.Count - 1 && (i % 4 + 1) < 4)
            {
                for (int j = i % 4 + 1; j < 4; j++)
                {
                    item.transform.GetChild(j).gameObject.SetActive(false);
                }
            }
        }

        if (data.config.products.Count < m_shopItemGrid.transform.childCount)
        {
            for (int i = data.config.products.Count; i < m_shopItemGrid.transform.childCount; i++)
            {
                m_shopItemGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        m_shopItemGrid.Reposition();
        // Scrolling is reset so a newly selected tier always starts at the top.
        m_shopItemPanel.ResetPosition();
        m_shopItemPanel.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Replaces the product with a matching id in the selected tier's data and writes that data
    /// back to its tier button; with no match nothing changes. lastSelect must already be set.
    /// </summary>
    public void UpdateCargoShopItem(AbyssServiceController.CargoProductsData updateData)
    {
        var id = updateData.id;
        for (int i = 0; i < lastSelect.m_data.config.products.Count; i++)
        {
            if (lastSelect.m_data.config.products[i].id == id)
            {
                lastSelect.m_data.config.products[i] = updateData;
                m_items[lastSelect.m_index].m_data = lastSelect.m_data;
                return;
            }
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer)
        {
            layer.GetComponent<CommonRole>().init(13);
        });
    }


    public void OnUnlockCargoClick()
    {
        UnlockCargoClick();
    }

    private async void UnlockCargoClick()
    {
        // The server numbers cargo tiers from 1, so the 0-based index is shifted. On success
        // CargoReq reloads and re-selects this same tier.
        var resp = await AbyssServiceController.UnlockCargo(lastSelect.m_index + 1);
        UISystem.Instance.OnLoadOK(gameObject);
        if (!resp.success)
        {
            return;
        }
        this.CargoReq();
    }

    public void OnClickBuyYongxingShi()
    {
        // The store opens only for players with an ID card or phone bound; others get the
        // binding-type chooser instead.
        if (UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew",
            delegate (UIWindow layer)
            {
                UIStoreNew ss = layer.GetComponent<UIStoreNew>();
                ss.OnClickJinnzhuan();
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox",
            delegate (UIMessageBox box)
            {
            });
        }
    }

}
