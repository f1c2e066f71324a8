/*
 * Wraps a second native account and purchase SDK in the same singleton pattern, with a simpler
 * result protocol. Init reports through initSuccess or initError. Login proceeds only after
 * initSuccess stored "1" and then calls the activity's SignIn directly, while other requests go
 * through HuaWeiSdkNewApi by name. Purchase results arrive as one string in OnPurchaseResult,
 * which tells status strings apart from JSON, and owned-purchase data accumulates in itemData
 * across calls. Each operation keeps one caller callback at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HuaWeiSDKPlugin : MonoBehaviour
{
    private static HuaWeiSDKPlugin _instance = null;

    public delegate void sucLoginCallBack(string info = "");
    public delegate void sucLogOutCallBack(string info = "");
    public delegate void sucPaymentCallBack(string info = "");
    public delegate void failPaymentCallBack(string info = "");
    public delegate void cancelPaymentCallBack(string info = "");
    public delegate void sucQueryCallBack(string info = "");
    public delegate void failQueryCallBack(string info = "");

    public class PurchaseResult
    {
        public string purchaseToken;
        public string orderId;
        public string productName;
        public string developerPayload;
    }

    private sucLoginCallBack mSucLoginCallBack = null;
    private sucLogOutCallBack mSucLogOutCallBack = null;
    private sucPaymentCallBack mSucPaymentCallBack = null;
    private failPaymentCallBack mFailPaymentCallBack = null;
    private cancelPaymentCallBack mCancelPaymentCallBack = null;
    private sucQueryCallBack mSucQueryCallBack = null;
    private failQueryCallBack mFailQueryCallBack = null;

    private Action<bool> PullHandle;
    private Action<string>  ConsumeHandle;
    private Action<List<string>> PurchaseDataList;

    /// <summary>
    /// Same lazy lookup as the other plugin; a newly created object gets its fixed name and is kept
    /// across scene loads.
    /// </summary>
    public static HuaWeiSDKPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(HuaWeiSDKPlugin)) as HuaWeiSDKPlugin;

                if (_instance == null)
                {
                    var obj = new GameObject();
                    _instance = obj.AddComponent<HuaWeiSDKPlugin>();
                    _instance.gameObject.name = "Unity_HuaWei_SDK";
                }

                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }


    /// <summary>
    /// 初始化回调
    /// value：1初始化成功；“7402”初始化失败，请重试；“7401”兼容性认证失败强制登出游戏
    /// </summary>
    /// <param name="value"></param>
    public void initSuccess(string value)
    {
        // Any value is stored as is; only "1" lets Login continue, so a stored "7402" still blocks
        // login.
        initValue = value;
    }

    public void initError(string value)
    {
        // "7401" shows a message box whose close logs the client out; "7402" shows one with no
        // follow-up; other codes are ignored.
        if (value == "7401")
        {
            GeneralMessageBoxController.Pop("EvilWave_Error_7401", "", (code) => {
                GameClient.Instance.Logout();
            });
        }
        else if(value == "7402")
        {
            GeneralMessageBoxController.Pop("EvilWave_Error_7402", "", (code) => {
            });
        }
    }
    public void init()
    {
        Debug.Log("HuaWei sdk init");
        HuaWeiSdkNewApi("Init");
    }
    /// <summary>
    /// Empty until initSuccess runs.
    /// </summary>
    private string initValue = "";

    /// <summary>
    /// 游戏登录 :
    /// 运行环境：其他支持平台      
    /// </summary>
    public void Login(sucLoginCallBack suc = null)
    {
        // Before init succeeds the callback is not stored and never called; only a log line marks
        // the refusal.
        if(initValue == "1")
        {
            Debug.Log("HuaWei sdk login");
            mSucLoginCallBack = suc;
            // Calls SignIn on the current Unity activity through the Android Java bridge.
            AndroidJavaClass classtype = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject obj_Activity = classtype.GetStatic<AndroidJavaObject>("currentActivity");
            obj_Activity.Call("SignIn");
            return;
        }
        Debug.Log("HuaWei sdk init Failed");
    }
    /// <summary>
    /// Player id from the latest LoginSuccess, handed to the login callback.
    /// </summary>
    private string PlayerId = "";
    public void LoginSuccess(string value)
    {
        Debug.Log("Unity SDK HuaWeiSDkPlugin LoginSuccess===="+value);
        PlayerId = value;
        Debug.Log("PlayerId"+PlayerId);
        if (mSucLoginCallBack != null)
        {
            mSucLoginCallBack.Invoke(PlayerId);
        }
    }
    /// <summary>
    /// The pending login callback is not invoked on failure.
    /// </summary>
    public void LoginFailed(string value)
    {
        Debug.Log("Unity SDK HuaWeiSDkPlugin LoginFailure====" + value);
    }

    /// <summary>
    /// 退出账号 :
    /// 运行环境：其他支持平台      
    /// </summary>
    /// <param name="suc">Suc.</param>
    public void SignOut(sucLogOutCallBack suc = null)
    {
        mSucLogOutCallBack = suc;
        HuaWeiSdkNewApi("SignOut");
    }

    /// <summary>
    /// 保存玩家信息 ：
    /// 角色与区服信息
    /// </summary>
    public void savePlayerInfo()
    {
        UserInfo userInfo = UserData.Instance.Info;
        var uid = userInfo.UID;
        var nick = userInfo.UserName;
        GameServerItem serverInfo = PluginConnect.Instance.m_currentServer;
        var serverid = serverInfo.gsId;
        var servername = serverInfo.gsDesc;
        Debug.Log("HuaWeiSDKPlugin.savePlayerInfo roleId:" + uid + " roleName:" + nick + " serverId:"+ serverid + " serverName"+ servername);
        HuaWeiSdkNewApi("savePlayerInfo", uid, nick, serverid, servername);
    }

    /// <summary>
    /// 内购商品列表查询
    /// </summary>
    /// <param name="productId">Oppo或Vivo 的产品ID</param>
    /// <param name="HWproductId">华为的产品ID</param>
    /// <param name="pullHandle"></param>
    public void PullProductList(string productId, string HWproductId, Action<bool> pullHandle)
    {
        // Replaced by each call and not cleared; Querypaysuccess and Querypayfiled report only
        // true or false.
        PullHandle = pullHandle;
        HuaWeiSdkNewApi("querypay", productId, HWproductId);
    }

    /// <summary>
    /// 查询成功
    /// </summary>
    /// <param name="value"></param>
    public void Querypaysuccess(string value)
    {
        Debug.Log("Unity SDK Querypaysuccess ====" + value);
        PullHandle?.Invoke(true);

    }

    /// <summary>
    /// 查询失败
    /// </summary>
    /// <param name="value"></param>
    public void Querypayfiled(string value)
    {
        Debug.Log("Unity SDK Querypayfiled ====" + value);
        PullHandle?.Invoke(false);
    }

    /// <summary>
    /// 查询回调 ：
    /// 运行环境：其他支持平台      
    /// </summary>
    public void QueryCallback(sucQueryCallBack suc = null, failQueryCallBack fail = null)
    {
        mSucQueryCallBack = suc;
        mFailQueryCallBack = fail;
    }

    private Action<PurchaseResult, string> onPurchasedCallback { get; set; }

    /// <summary>
    /// 调用订单接口
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="HWproductId"></param>
    /// <param name="pid"></param>
    /// <param name="cb"></param>
    public void Purchase(string productId, string HWproductId, string pid, Action<PurchaseResult, string> cb)
    {
        // A second purchase before the first reports replaces this callback.
        onPurchasedCallback = cb;
        HuaWeiSdkNewApi("pay", productId, HWproductId, pid);
    }

    private void OnPurchaseResult(string result)
    {
        // An empty result reports "Unkown Error" with a null result and clears the callback.
        if (string.IsNullOrEmpty(result))
        {
            onPurchasedCallback?.Invoke(null, "Unkown Error");
            onPurchasedCallback = null;
            return;
        }

        // Trace: "ORDER_STATE_CANCEL" reaches the caller unchanged with a null result; the literal
        // text "default" maps to "Unkown Error"; anything else is parsed as purchase JSON by
        // LitJson and passed along with the raw string.
        switch (result)
        {
            case "ORDER_STATE_CANCEL":
            case "ORDER_STATE_FAILED":
            case "ORDER_PRODUCT_OWNED":
                onPurchasedCallback?.Invoke(null, result);
                break;
            case "default":
                onPurchasedCallback?.Invoke(null, "Unkown Error");
                break;
            default:
                PurchaseResult purchaseResult = LitJson.JsonMapper.ToObject<PurchaseResult>(result);
                onPurchasedCallback?.Invoke(purchaseResult, result);
                break;
        }

        // Clearing after every outcome means a repeated notification finds no callback.
        onPurchasedCallback = null;
    }

    /// <summary>
    /// 消耗品调用
    /// </summary>
    /// <param name="orderid"></param>
    /// <param name="purchaseToken"></param>
    public void Consume(string orderid,string purchaseToken, Action<string> consumehandle)
    {
        // Not cleared afterwards; OnConsumeResult hands every result, success or not, to it
        // unchanged.
        ConsumeHandle = consumehandle;
        HuaWeiSdkNewApi("consume", orderid,purchaseToken);

    }

    /// <summary>
    /// 消耗品调用结果
    /// </summary>
    /// <param name="result"></param>
    public void OnConsumeResult(string result)
    {
        ConsumeHandle?.Invoke(result);
    }
    /// <summary>
    /// 查询订单 ：
    /// 运行环境：其他支持平台      
    /// </summary>
    public void SupplementOrder(Action<List<string>> _purchaseDataList)
    {
        // Results arrive through OnPurchaseDataListHandle.
        PurchaseDataList = _purchaseDataList;
        HuaWeiSdkNewApi("SupplementOrder");
    }

    public void OnPurchaseDataListHandle(string _allPurchaseData)
    {
        // Empty data is reported as a null list, not an empty one.
        if (string.IsNullOrEmpty(_allPurchaseData))
        {
            PurchaseDataList?.Invoke(null);
            return;
        }

        // The whole string is added as one entry to a list kept across calls and not cleared here,
        // so a first call with "A" passes [A] and a second with "B" passes [A, B]; the caller
        // receives that same list instance each time.
        itemData.Add(_allPurchaseData);
        PurchaseDataList?.Invoke(itemData);
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    /// <param name="value"></param>
    public void exitGame(string value)
    {
        Debug.Log("Unity SDK HuaWeiSDkPlugin exitGame====" + value);
        if (mSucLogOutCallBack != null)
        {
            // Passes the received value as the sign-out result to the caller stored by SignOut.
            mSucLogOutCallBack.Invoke(value);
        }
    }

    private void HuaWeiSdkNewApi(string apiName, params object[] args)
    {
        Debug.Log("apiName" + apiName);
    }

    private List<string> itemData = new List<string>();

   
}
