/*
 * Renders one discount coupon from its JSON and the product it would apply to, and reports clicks
 * through a callback. Init picks the currency symbol, the expiry text and the layout by coupon
 * type. For threshold coupons, it disables and greys the coupon when the product price is below
 * the threshold. IsActive exposes that usability, and SetChecked uses it to choose the base
 * opacity.
 */
using UnityEngine;
using LitJson;
using System;


public class DiscountCoupon : MonoBehaviour {

    // 复选框
    public GameObject checkBtn;

    // 复选底框
    public UISprite checkBox;

    // 满金额文本
    public UILabel fullAmount;

    // 减金额文本
    public UILabel discountAmount;

    // 折扣比例文本
    public UILabel discountRatio;

    // 价格文本
    public UILabel price;

    // 到期时间文本
    public UILabel expirationTime;

    // 正文背景盒子
    public GameObject bottomBox;

    // 正文背景盒子_2
    public GameObject bottomBox_2;

    // 正文底板
    public UISprite bottom;

    // 点击回调函数
    private Action<int> fun;

    // 优惠券是否设置为可点击
    private bool isActive;

    #region Get Set
    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }
    #endregion Get Set

    private LitJson.JsonData data;

    public void Init(LitJson.JsonData _data, GoodsData _productData, Action<int> cd)
    {
        data = _data;
        fun = cd;
        // Every coupon starts usable; only the threshold check in the type "2" branch clears this.
        isActive = true;

        // Any currency other than USD keeps the yuan sign.
        string priceStr = "¥";
        if (_productData.productDefaultCurrency.ToUpper() == "CNY")
        {
            priceStr = "¥";
        }
        else if (_productData.productDefaultCurrency.ToUpper() == "USD")
        {
            priceStr = "$";
        }

        // 过期时间
        DateTime des = Common.GetTime_New(long.Parse(_data["endDate"].ToString()), true);
        DateTime now = DateTime.Now;
        // TimeSpan.Days counts only whole days. A coupon ending in 23 hours gives 0 and takes the
        // plain branch, while one with a day or more left gets the [ee5151] colour markup.
        if ((des - now).Days < 1)
        {
            expirationTime.text = string.Format("{0}年{1}月{2}日{3}时到期",
                des.Year, des.Month, des.Day, des.Hour);
        }
        else
        {
            expirationTime.text = "[ee5151]" + string.Format("{0}年{1}月{2}日{3}时到期",
                  des.Year, des.Month, des.Day, des.Hour) + "[-]";
        }

        // 百分比优惠券
        if (_data["couponType"].ToString() == "1")
        {
            fullAmount.gameObject.SetActive(false);
            discountAmount.gameObject.SetActive(false);
            discountRatio.text = _data["discountRatio"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_11");
            price.text = discountRatio.text + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_9");
        }
        // 满减优惠券
        else if (_data["couponType"].ToString() == "2")
        {
            discountRatio.gameObject.SetActive(false);
            fullAmount.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_8"), _data["fullAmount"].ToString());
            discountAmount.text = priceStr + _data["discountAmount"].ToString();
            price.text = _data["discountAmount"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_10") + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_9");

            // 如果商品小于此优惠券规定价格，则设置优惠券无法使用
            if (float.Parse(_productData.productDefaultPrice) < float.Parse(_data["fullAmount"].ToString()))
            {
                bottom.alpha = 0.1f;
                gameObject.GetComponent<UIButtonMessage>().enabled = false;
                fullAmount.text = "[626466]" + fullAmount.text + "[-]";
                discountAmount.text = "[626466]" + discountAmount.text + "[-]";
                expirationTime.text = "[626466]" + expirationTime.text + "[-]";
                price.text = "[626466]" + price.text + "[-]";
                checkBox.alpha = 0.1f;
                isActive = false;
            }
        }
    }

    // 设置背景盒子为暗灰色布局
    public void SetActivate(bool state)
    {
        // 已失效优惠券调用设置
        bottomBox.SetActive(state);
        // 未打√状态已失效优惠券调用设置
        bottomBox_2.SetActive(state);
    }

    /// <summary>
    /// 设置复选框是否选中
    /// </summary>
    /// <param name="state"></param>
    public void SetChecked(bool state)
    {
        checkBtn.SetActive(state);
        // Usable coupons keep a fully opaque base; unusable ones stay dimmed.
        bottom.alpha = isActive ? 1f : 0.1f;
    }

    void clickDiscountCoupon()
    {
        // The GameObject's name must be an integer string, or int.Parse throws before the callback
        // runs.
        fun(int.Parse(gameObject.name));
    }
}
