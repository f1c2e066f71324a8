/*
 * Defines LitJson target classes for Google purchase data and a static bridge to GooglePaySDK.
 * Init passes the billing key from GameClient and three static handlers to the SDK. Pay stores a
 * single callback and forwards the product id to the SDK. onPurchaseSuccess parses the result into
 * a purchase list and hands it to that callback once; when no Pay is pending, it raises
 * onAwaitingConfirmationHandle for each purchase. Failure gives the pending callback null, and
 * consume results are only logged.
 */
using UnityEngine;
using Spine;
using System;

public class GooglePayPurchaseListInfo
{
    /// <summary>
    /// LitJson fills this array by field name from the success JSON string.
    /// </summary>
    public GooglePayPurchaseInfo[] Purchase;
};
//mark:获取到的订单信息
public class GooglePayPurchaseInfo
{
    public string itemType;
    public string jsonPurchaseInfo;
    public string signature;
    public string token;
    public string userid;
};
//mark:里面购买信息
public class GooglePayJsonPurchaseInfo
{   
    //返回的订单号
    public string orderId;
    public string packageName;
    //购买的商品ID
    public string productId;
    public string developerPayload;
};
public class GooglePayPlugin : MonoBehaviour
{
    public static void Init()
    {
        string publicKey = GameClient.Instance.m_googleBillingKey;
        //谷歌SDK初始化
        GooglePaySDK.Instance.init(publicKey, onPurchaseSuccess, onPurchaseFail, onConsumeCallback);
    }

    private static Action<GooglePayPurchaseListInfo> callback{
        get;
        set;
    }

    public static void Pay(string pid, string ext, Action<GooglePayPurchaseListInfo> cb)
    {
        callback = cb;
        GooglePaySDK.Instance.pay(pid, ext);
    }

    public static event Action<GooglePayPurchaseInfo> onAwaitingConfirmationHandle;
    public static void onPurchaseSuccess(string result)
    {
        Debug.Log("谷歌支付未结单的订单数据："+result);
        // An empty result returns before any callback runs, so a pending Pay callback stays set.
        if (string.IsNullOrEmpty(result))
        {
            Debug.LogWarning("订单数据为空！！无法进行游戏服务器的订单验证！！");
            return;
        }

        GooglePayPurchaseListInfo orderList = LitJson.JsonMapper.ToObject<GooglePayPurchaseListInfo>(result);
        Debug.Log("orderList："+orderList);

        if(callback != null)
        {
            // The callback is copied and cleared before it runs, so a Pay started inside it keeps
            // its new callback.
            var myAction = callback;
            callback = null;
            myAction(orderList);
        }
        else
        {
            // With no Pay waiting, each purchase in the list is logged and passed to subscribers
            // on its own.
            foreach(GooglePayPurchaseInfo item in orderList.Purchase)
            {
                Debug.Log ("未结单的订单："+item.jsonPurchaseInfo);
                onAwaitingConfirmationHandle?.Invoke (item);
            }
        }
    }

    public static void onPurchaseFail(string result)
    {
        Debug.LogWarning("交易失败————————————————：" + result);
        if(callback != null)
        {
            // Same copy-and-clear order as the success path; failure always reports null.
            var myAction = callback;
            callback = null;
            myAction(null);
        }
    }

    public static void onConsumeCallback(string result)
    {
        Debug.LogWarning("消耗订单————————————————：" + result);
    }
}
