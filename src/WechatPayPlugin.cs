/*
 * Bridges Android WeChat Pay to Unity. Instance creates a persistent GameObject with this
 * component and runs Init once, which hands the current activity and AppID to the Java WeChatPay
 * class. Pay forwards the order fields to Java. PayHandle parses the integer result string and
 * passes it to the callback stored by the last Pay call.
 */
using LitJson;
using System;
using UnityEngine;

//安卓平台微信支付代码
public class WechatPayPlugin : MonoBehaviour
{
    private static bool isInit = false;
    private static WechatPayPlugin _instance;
    private static string AppID = "YOUR_WECHAT_APP_ID";
    private static AndroidJavaClass weChatPay;
    public Action<int> SDKHandle;//支付操作结果回调

    public static WechatPayPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "WechatPayPlugin";
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<WechatPayPlugin>();
                Init();
            }
            return _instance;
        }
    }
    private static void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        weChatPay = new AndroidJavaClass("com.renbemex.cardCHS.WeChatPay");
        // Must run before Pay, which uses weChatPay; going through Instance ensures it has.
        weChatPay.CallStatic("InitWechatSDK", currentActivity, AppID);
    }

    /// <summary>
    /// 调用微信支付功能
    /// </summary>
    /// <param name="orderJson"></param>
    public void Pay(JsonData orderJson, Action<int> sdkHandle)
    {
        SDKHandle = sdkHandle;
        string appid = orderJson["appid"].ToString();
        string partnerid = orderJson["partnerid"].ToString();
        string prepayid = orderJson["prepayid"].ToString();
        string package = orderJson["package"].ToString();
        string sign = orderJson["sign"].ToString();
        string timestamp = orderJson["timestamp"].ToString();
        string noncestr = orderJson["noncestr"].ToString();
        // Java receives noncestr before timestamp, unlike the order in which they are read above.
        weChatPay.CallStatic("Pay", appid, partnerid, prepayid, package, noncestr, timestamp, sign);
    }

    public void PayHandle(string _res)
    {
        // int.Parse throws on a non-numeric result, and only the handler from the latest Pay call
        // receives the value.
        int res = int.Parse(_res);
        SDKHandle?.Invoke(res);
    }
}
