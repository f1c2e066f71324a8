/*
 * Displays one cargo-shop product: its reward, price, remaining purchases, sold-out state and an
 * optional countdown. Refresh fills every widget from the product data and must run first, because
 * OnClickSelf hands the stored data and Cargo_Index to the exchange message box. OnClickSelf also
 * passes RefreshShopCountAndState to the box as a callback. That callback adds the bought amount
 * to the stored count, re-evaluates the sold-out state, and forwards the updated data to ancestors
 * through SendMessageUpwards("UpdateCargoShopItem").
 */
using UnityEngine;
using LitJson;
using DG.Tweening;

public class CrystalAbyssShopItem : MonoBehaviour {

    /// <summary>
    /// Indexed by the product's pricing_unit; Refresh only activates the matching entry and never
    /// deactivates the others.
    /// </summary>
    public GameObject[] m_costType;

    public UILabel mLabCost;

    public UILabel mLabUpLimit;

    /// <summary>
    /// Entry 0 is shown while on sale, and its "bg" child turns red for timed items. Entry 1 is
    /// shown when sold out, and entry 2 marks a discount that is still purchasable.
    /// </summary>
    public GameObject[] m_shopStatus;

    public Transform mRewardParent;

    public CommonReward award;

    public GameObject m_mask;

    private int m_CostPrice;

    /// <summary>
    /// Stays -1 until Refresh supplies the cargo index that is passed on to the exchange box.
    /// </summary>
    private int Cargo_Index = -1;

    private AbyssServiceController.CargoProductsData m_ProductsData;

    private bool isSaleOut = false;

    public UILabel m_remainder;

    private bool isUnLock = true;

    public void Refresh(AbyssServiceController.CargoProductsData _data, int cargoIndex)
    {
        m_ProductsData = _data;
        Cargo_Index = cargoIndex;
        if (_data.recall_time > 0)
        {
            m_shopStatus[0].transform.Find("bg").GetComponent<UISprite>().color = new Color(209/255.0f, 54/255.0f, 43/255.0f);
            m_remainder.text = SetReamainderTime(_data.recall_time);
        }
        else if(_data.recall_time == 0)
        {
            // A recall_time of exactly zero sets the stored count and quantity to 1. The stored
            // data then satisfies quantity <= count, so RefreshShopCountAndState treats it as sold
            // out.
            m_ProductsData.count = m_ProductsData.quantity = 1;
        }

        m_remainder.transform.parent.gameObject.SetActive(_data.recall_time > 0);

        JsonData rewards = HttpUtility.Process(JsonMapper.ToJson(_data.product));

        award.SetData(rewards, true);

        // A quantity of 0 means unlimited. Otherwise the label shows quantity - count; for
        // example, quantity 5 and count 2 show "3".
        if(_data.quantity != 0)
        {
            mLabUpLimit.text = Common.FillString(
                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Available"),
                                (_data.quantity - _data.count).ToString());
        }
        else
        {
            mLabUpLimit.text = Common.FillString(
                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Available"),
                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NotLimit"));
        }
            

        // Only limited items can sell out, and a count above the quantity also counts as sold out.
        isSaleOut = _data.quantity != 0 && _data.quantity <= _data.count;

        m_shopStatus[0].SetActive(!isSaleOut);
        m_shopStatus[1].SetActive(isSaleOut);
        m_mask.SetActive(isSaleOut);

        // A discount price of 0 means no discount; for example, raw 100 with discount 80 shows 80.
        m_CostPrice = _data.price_discount == 0 ? _data.price_raw : _data.price_discount;
        mLabCost.text = m_CostPrice.ToString();

        m_shopStatus[2].SetActive(_data.price_discount != 0 && !isSaleOut);

        m_costType[_data.pricing_unit].SetActive(true);

        isUnLock = !(_data.state == 1 || _data.state == 2);
       
    }

    /// <summary>
    /// Returns only the largest non-zero unit. For example, 90000 gives "1days", 3700 gives "1hrs"
    /// and 150 gives "2mins". Any leftover under a minute shows as "1mins", and zero or negative
    /// input gives an empty string.
    /// </summary>
    private string SetReamainderTime(int timer)
    {
        string ReamainderTime = "";
        int day = timer / 86400;//一天86400（60*60*24）秒钟。
        int hour = (timer % 86400) / 3600;// 1小时是3600秒
        int minute = (timer % 86400 % 3600) / 60;
        int second = (timer % 86400 % 3600 % 60);
        if (day > 0)
        {
            ReamainderTime = day.ToString() + "days";
        }
        else if (hour > 0)
        {
            ReamainderTime = hour.ToString() + "hrs";
        }
        else if (minute > 0)
        {
            ReamainderTime = minute.ToString() + "mins";
        }
        else if (second > 0)
        {
            ReamainderTime = 1.ToString() + "mins";
        }
        return ReamainderTime;
    }

    private void RefreshShopCountAndState(int buyCount)
    {
        // The stored count is updated before the sold-out test, so the test already includes this
        // purchase.
        m_ProductsData.count += buyCount;
        isSaleOut = m_ProductsData.quantity != 0 && m_ProductsData.quantity <= m_ProductsData.count;

        m_shopStatus[0].SetActive(!isSaleOut);
        m_shopStatus[1].SetActive(isSaleOut);
        m_shopStatus[2].SetActive(m_ProductsData.price_discount != 0 && !isSaleOut);
        m_mask.SetActive(isSaleOut);
        // Unlimited items keep the "not limited" text set by Refresh.
        if (m_ProductsData.quantity != 0)
        {
            mLabUpLimit.text = Common.FillString(
                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Available"),
                                (m_ProductsData.quantity - m_ProductsData.count).ToString());
        }

        // A timed item that has just sold out hides its countdown.
        if (m_ProductsData.recall_time > 0 && isSaleOut)
        {
            m_remainder.transform.parent.gameObject.SetActive(false);
        }

        SendMessageUpwards("UpdateCargoShopItem", m_ProductsData);
    }

    public void OnClickSelf()
    {   
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssShopExchang_MsgBox", delegate(UIWindow box)
        {
            box.GetComponent<CrystalAbyssShopExchang_MsgBox>().Init(m_ProductsData, Cargo_Index, isSaleOut, RefreshShopCountAndState);
        });
    }
}
