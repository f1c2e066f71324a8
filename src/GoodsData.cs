/*
 * Wraps one goods JSON entry and copies its fields into string properties, choosing key names by
 * source: master-server entries, gift entries or regular products. Derived properties classify the
 * goods as a month card and pick the shop tab from the raw JSON's clazz value.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

/*
 * 商品数据
 */

public class GoodsData
{

    public JsonData data { get; protected set; }

    /// <summary>
    /// The constructor does not fill payID. Callers set it, and ExUIMenuGroups files goods under
    /// it.
    /// </summary>
    public string payID { get; set; }

    public string productName { get; set; }

    public string productPoint { get; protected set; }

    public string productDefaultCurrency { get; protected set; }

    public string productDefaultPrice { get; protected set; }

    public string productId { get; protected set; }

    public string giftId { get; protected set; }

    public string giftType { get; protected set; }

    public string productType { get; protected set; }

    /// <summary>
    /// Position in the displayed list, assigned by the menu code rather than the constructor.
    /// </summary>
    public int index;

    public bool isGift { get; set; }

    public bool isFromMasterServer { get; set; }

    // 是否是月卡
    public bool isMonthCard
    {
        get
        {
            // productType is only filled for non-master-server goods. productId must be set, since
            // Contains is called on it.
            return productType == "110" || productId.Contains("cashpackage") || productId.Contains("month.30");
        }
    }

    // 打开商城后进入的标签页(返利/直购/礼包/月卡)
    public int tabShop
    {
        get
        {
            // Tab 1 is the default. Clazz "2" gives 0, "1" gives 3 and "zl" gives 4; any other
            // value or a missing key stays at 1.
            int tab = 1;
            // ios和android /header服务器获取的数据
            if (data.Contains("clazz"))
            {
                if (data["clazz"].ToString() == "2")
                {
                    tab = 0;
                }else if(data["clazz"].ToString() == "1")
                {
                    tab = 3;
                }else if(data["clazz"].ToString() == "zl")
                {
                    tab = 4;
                }
            }
            return tab;
        }
    }

    public GoodsData(JsonData data, bool fromMasterServer = false, bool _isGift = false)
    {
        this.data = data;
        isGift = _isGift;
        isFromMasterServer = fromMasterServer;
        // Master-server entries read capitalised keys and leave giftId, giftType and productType
        // null.
        if (fromMasterServer)
        {
            productDefaultPrice = data["Memory"].ToString();
            productPoint = data["Cash"].ToString();
            productId = data["ProductId"].ToString();
            productDefaultCurrency = data["Currency"].ToString();
            productName = data["Description"].ToString();
        }
        else
        {
            // Gift entries use gift-prefixed keys and also set productType from giftType.
            if (isGift)
            {
                productDefaultPrice = data["giftDefaultPrice"].ToString();
                productPoint = data["giftPoint"].ToString();
                productId = data["productId"].ToString();
                giftId = data["giftId"].ToString();
                giftType = data["giftType"].ToString();
                productDefaultCurrency = data["giftDefaultCurrency"].ToString();
                productName = data["giftName"].ToString();
                productType = data["giftType"].ToString();
            }
            else
            {
                productDefaultPrice = data["productDefaultPrice"].ToString();
                productPoint = data["productPoint"].ToString();
                productId = data["productId"].ToString();
                productDefaultCurrency = data["productDefaultCurrency"].ToString();
                productName = data["productName"].ToString();
                productType = data["productType"].ToString();
            }
        }
    }
}
