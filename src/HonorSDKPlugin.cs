/*
 * Wraps a native account and in-app purchase SDK for a Unity game behind one persistent singleton
 * component. Callers start an operation (init, login, product query, purchase, consume,
 * owned-purchase query, sign-out), which stores the caller's callback in a single field and hands
 * the request to CallSDKFunc by API name. The matching result handler later reads that field and
 * reports back. Login depends on init: the user info parsed in InitOnSuccess is the only login
 * state, and Login re-runs Init while it is null. Each callback slot holds one caller at a time,
 * so starting the same operation again replaces the earlier caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 荣耀 SDK 插件。
/// </summary>
public class HonorSDKPlugin : MonoBehaviour
{
    private static HonorSDKPlugin _instance = null;
    /// <summary>
    /// Names the GameObject that Instance creates and is also passed to the SDK in Init, so both
    /// uses share one string.
    /// </summary>
    private static string unityObjName = "Unity_Honor_SDK";
    //荣耀申请的AppId（理论上不应该修改）
    private string appId = "YOUR_HONOR_APP_ID";
    //荣耀申请的CPID（理论上不应该修改）
    private string cpId  = "YOUR_HONOR_CP_ID";
    //iap公钥
    private string iapPublicKey = "YOUR_IAP_PUBLIC_KEY";

    /// <summary>
    /// Every callback delegate takes one optional string; login passes the unionId and logout
    /// passes the code received by ExitGame.
    /// </summary>
    public delegate void sucLoginCallBack(string info = "");
    public delegate void sucLogOutCallBack(string info = "");
    public delegate void sucPaymentCallBack(string info = "");
    public delegate void failPaymentCallBack(string info = "");
    public delegate void cancelPaymentCallBack(string info = "");
    public delegate void sucQueryCallBack(string info = "");
    public delegate void failQueryCallBack(string info = "");

    /// <summary>
    /// Filled by LitJson from the purchase-success JSON, matching fields by name.
    /// </summary>
    public class PurchaseResult
    {
        public string purchaseToken;
        public string orderId;
        public string productName;
        public string developerPayload;
    }

    /// <summary>
    /// Numeric codes come from the part before '|' in the string InitOnFailed receives; the cast
    /// keeps an unlisted code as a plain number, which then matches no case.
    /// </summary>
    public enum ErrorCode
    {
        SDK_LOAD_FAILED = 10009,
        GRS_INIT_FAILED = 10011,
        PROTOCOL_INIT_FAILED = 10021,
        REAL_NAME_INIT_CANCEL = 107021,
        SDK_STATE_NO_SUPPORT = 107006,
        SIGN_IN_AUTH = 202002,
        NO_ACTIVITY_FAILED = 10007,
        NO_NETWORK_FAILED = 10008,
        SDK_TOKEN_INVALID = 307001,
        SDK_TOKEN_EXPIRED = 307002,
        SDK_TOKEN_LOGIN_INVALID = 307003,
        UNDERAGE_NOT_GAME_PERIOD = 307004,
        GAME_STATE_FAILED = 307005,
        GAME_STATE_CALL_REPEAT = 307012,
        GAME_STATE_CALLBACK_NULL = 307013,
        GAME_STATE_NOT_APPROVED = 307007,
        GAME_STATE_NOT_LOGIN = 207013,
        ACCESS_SERVER_RETURN_ERROR = 107007,
        REMOVE_ACCOUNT = 207014,
    }

    private sucLoginCallBack mSucLoginCallBack = null;
    private sucLogOutCallBack mSucLogOutCallBack = null;
    private sucPaymentCallBack mSucPaymentCallBack = null;
    private failPaymentCallBack mFailPaymentCallBack = null;
    private cancelPaymentCallBack mCancelPaymentCallBack = null;
    private sucQueryCallBack mSucQueryCallBack = null;
    private failQueryCallBack mFailQueryCallBack = null;

    //用户信息
    public JsonData userPlatformInfo;
    /// <summary>
    /// Single slot for the product-info caller, replaced by each GetProductInfo and not cleared
    /// after use.
    /// </summary>
    private Action<bool> PullHandle;
    /// <summary>
    /// Holds the caller of the purchase in progress; every purchase result handler invokes it once
    /// and then sets it to null, so a later duplicate notification finds nothing to call.
    /// </summary>
    private Action<PurchaseResult, string> onPurchasedCallback { get; set; }
    private Action<string> ConsumeHandle;
    private Action<List<string>> PurchaseDataList;

    /// <summary>
    /// Lazily resolves the singleton: an instance already in the scene is reused, otherwise a new
    /// GameObject named from unityObjName is created. Either way it is marked DontDestroyOnLoad so
    /// result handlers survive scene loads. A reused instance keeps its own GameObject name.
    /// </summary>
    public static HonorSDKPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(HonorSDKPlugin)) as HonorSDKPlugin;

                if (_instance == null)
                {
                    var obj = new GameObject();
                    _instance = obj.AddComponent<HonorSDKPlugin>();
                    _instance.gameObject.name = unityObjName;
                }

                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// 初始化SDK :
    /// 运行环境：其他支持平台
    /// </summary> 
    public void Init()
    {
        //审核包重力感应是否需要固定位横屏 
        var isNeedFixedForCheckvsersion = true;
        // Argument order is appId, cpId, public key, the receiving object's name, then the
        // landscape flag.
        CallSDKFunc("init", appId, cpId, iapPublicKey, unityObjName, isNeedFixedForCheckvsersion);
    }

    /// <summary>
    /// 游戏登录 :
    /// 运行环境：其他支持平台      
    /// </summary>
    public void Login(sucLoginCallBack suc = null)
    {
        // Stored before the init check so that, when init has to run first, InitOnSuccess can
        // answer this same login with the unionId.
        mSucLoginCallBack = suc;
        if (userPlatformInfo == null)
        {
            Debug.Log("Honor sdk init Failed");
            Init();
            return;
        }
        // Already initialised: the stored user info answers the login at once.
        mSucLoginCallBack?.Invoke(userPlatformInfo["unionId"].ToString());
    }


    /// <summary>
    /// 初始化请求成功
    /// </summary>
    /// <param name="json"></param>
    public void InitOnSuccess(string json)
    {
        // Cleared first so an empty payload leaves the plugin uninitialised and the next Login
        // calls Init again.
        userPlatformInfo = null;
        if (string.IsNullOrEmpty(json))
        {
            Debug.Log("json == null");
            return;
        }
        Debug.Log("json ------------------------------------------------------------------");
        Debug.Log(json);
        Debug.Log("-----------------------------------------------------------------------");

        // The parsed user info becomes the login state that Login checks; the fields below are
        // read from it by key.
        userPlatformInfo = JsonMapper.ToObject<JsonData>(json);
        //用户openId 游戏平台接入需要
        var openId = userPlatformInfo["openid"];
        var unionId = userPlatformInfo["unionId"];
        var token = userPlatformInfo["token"];
        var isAdult = userPlatformInfo["isAdult"];
        var displayName = userPlatformInfo["displayName"];
        var headPictureURL = userPlatformInfo["headPictureURL"];

        Debug.Log(string.Format("openId:{0}", openId));
        Debug.Log(string.Format("unionId:{0}", unionId));
        //登录后token ，游戏平台接入需要
        Debug.Log(string.Format("token:{0}", token != null ? "***" : "null"));
        //是否成年：true-成年人，false-Vs用户
        Debug.Log(string.Format("isAdult:{0}", isAdult));
        //用户昵称
        Debug.Log(string.Format("displayName:{0}", displayName));
        //头像地址
        Debug.Log(string.Format("headPictureURL:{0}", headPictureURL));

        // Completes a pending Login, including one that triggered this init; if no login callback
        // was set nothing is called.
        mSucLoginCallBack?.Invoke(unionId.ToString());

    }

    /// <summary>
    /// 初始化请求失败
    /// </summary>
    /// <param name="errorInfo"></param>
    public void InitOnFailed(string errorInfo)
    {
        // Expects "code|message" with a numeric code, e.g. "307002|expired" gives
        // SDK_TOKEN_EXPIRED; a string without '|' or with a non-numeric code throws before any
        // handling.
        string[] varErrMsg = errorInfo.Split('|');
        userPlatformInfo = null;

        // 错误码
        ErrorCode code = (ErrorCode)int.Parse(varErrMsg[0]);
        // 错误码信息
        string message = varErrMsg[1];
        Debug.Log(string.Format("Honor SDK InitOnFailed code:{0} message:{1}", code, message));

        // Login and token problems (not logged in, load failure, invalid or expired token,
        // incomplete auth, removed account) re-run Init at once; the other listed codes, and any
        // unlisted code, do nothing beyond the log line above.
        switch (code)
        {
            // 用户未登录
            case ErrorCode.GAME_STATE_NOT_LOGIN:
            case ErrorCode.SDK_LOAD_FAILED:
            // token校验失败，原因没认证、认证失败、认证超时等
            case ErrorCode.SDK_TOKEN_INVALID:
            // token校验失败，原因是登录失效导致的
            case ErrorCode.SDK_TOKEN_LOGIN_INVALID:
            // token校验失败，原因是ssotoken失效导致的
            case ErrorCode.SDK_TOKEN_EXPIRED:
            // 纯客户端模式的设备认证，当前认证状态不为complete
            case ErrorCode.SIGN_IN_AUTH:
            // 账号注销
            case ErrorCode.REMOVE_ACCOUNT:
                Init();
                break;
            // Grs 初始化失败
            case ErrorCode.GRS_INIT_FAILED:
            // 荣耀账号登录需要实名认证，用户取消
            case ErrorCode.REAL_NAME_INIT_CANCEL:
            // token 请求联网认证失败，原因：响应包解析异常，响应码非00000000等
            case ErrorCode.ACCESS_SERVER_RETURN_ERROR:
            // token 请求联网认证失败，原因：网络异常，发送请求失败，地域异常
            case ErrorCode.NO_NETWORK_FAILED:
            // 聊天协议SDK初始化失败
            case ErrorCode.PROTOCOL_INIT_FAILED:
            // SDK初始化传入的参数activity为空不走初始化逻辑
            case ErrorCode.NO_ACTIVITY_FAILED:
            // 认证状态未通过，sdk接入不拉起登录框。
            case ErrorCode.GAME_STATE_NOT_APPROVED:
            // 未成年人(14-18)游戏时段外拒绝登录
            case ErrorCode.UNDERAGE_NOT_GAME_PERIOD:
            // 行为守卫状态结果为失败
            case ErrorCode.GAME_STATE_FAILED:
            // 行为守卫重试中
            case ErrorCode.GAME_STATE_CALL_REPEAT:
            // 游戏未注册回调
            case ErrorCode.GAME_STATE_CALLBACK_NULL:
            // 当前设备不支持
            case ErrorCode.SDK_STATE_NO_SUPPORT:
                break;
        }
    }


    /// <summary>
    /// 退出账号 :
    /// 运行环境：其他支持平台      
    /// </summary>
    /// <param name="suc">Suc.</param>
    public void SignOut(sucLogOutCallBack suc = null)
    {
        // Replaces any earlier sign-out caller; it is answered through ExitGame.
        mSucLogOutCallBack = suc;
        CallSDKFunc("exitControl");
    }

    /// <summary>
    /// 上报游戏数据：
    /// 荣耀账号用户角色等级
    /// </summary>
    public void ReportUserGameInfoData()
    {
        // Reads the current user and selected server at call time; VIP level, gender and character
        // id are sent as empty strings.
        UserInfo userInfo = UserData.Instance.Info;

        var uid = userInfo.UID;
        var nick = userInfo.UserName;
        var level = userInfo.Level;
        GameServerItem serverInfo = PluginConnect.Instance.m_currentServer;
        var serverid = serverInfo.gsId;
        var servername = serverInfo.gsDesc;
        var vipLevel = "";
        var gender = "";
        var charactorId = "";

        CallSDKFunc("reportUserGameInfoData", uid, nick, level, serverid, servername, vipLevel, gender, charactorId);
    }



    #region iap相关
    /// <summary>
    /// 获取产品信息
    /// </summary>
    /// <param name="productId">产品id</param>
    /// <param name="productType">产品类型：0：消耗、1：非消耗。和后台配置一致</param>
    public void GetProductInfo(string productId, int productType, Action<bool> pullHandle)
    {
        // GetProductInfoSuccess and GetProductInfoFailed both report through this slot with true
        // or false only; the product payload goes only to the log.
        PullHandle = pullHandle;
        CallSDKFunc("getProductInfo", productId, productType);
    }

    /// <summary>
    /// 拉取产品列表成功
    /// value:IProductInfo 响应结果，详细信息请见IProductInfo。
    /// </summary>
    /// <param name="value"></param>
    public void GetProductInfoSuccess(string value)
    {
        Debug.Log("GetProductInfoSuccess:" + value);
        PullHandle?.Invoke(true);

    }

    /// <summary>
    /// 拉取产品列表失败
    /// value:错误码和错误描述，格式为 "1001”|“xxxxxx"。 
    /// </summary>
    /// <param name="value"></param>
    public void GetProductInfoFailed(string value)
    {
        Debug.Log("GetProductInfoFailed:" + value);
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
    /// <summary>
    /// 根据产品价格 调用SDK 支付接口(参数同Oppo、xiaomi、vivo)
    /// </summary>
    /// <param name="productId">产品id</param>
    /// <param name="orderNo">NTF 传递过来的orderId</param>
    /// <param name="currency">在IAP管理后台配置的币种</param>
    /// <param name="price">产品价格*100（整数传递）</param>
    /// <param name="productName">产品名 不可为空</param>
    /// <param name="developerPayload">支付透传字段，不超过100字符</param>
    /// <param name="cb">荣耀支付接口，不会发送 onConsume 通知 消耗品需要调用消耗接口</param>
    public void PurchaseByPrice(string productId, string orderNo, string currency, int price, string productName, string developerPayload, Action<PurchaseResult, string> cb)
    {
        //productId 跟PayID 一样的ID
        var paymentPolicyVersion = 0;
        var isParsePMSMarketProduct = true;//走IAP结算
        // Starting a new purchase before the previous one reports replaces its callback, so the
        // earlier caller never hears back.
        onPurchasedCallback = cb;
        Debug.Log("productId:" + productId);
        Debug.Log("orderNo:" + orderNo);
        Debug.Log("currency:" + currency);
        Debug.Log(string.Format("price:{0}", price));
        Debug.Log("productName:" + productName);
        Debug.Log("developerPayload:" + developerPayload);
        // Price is an integer in hundredths, e.g. 6.48 in the configured currency is passed as
        // 648.
        CallSDKFunc("orderWithPrice", isParsePMSMarketProduct, paymentPolicyVersion, productId, orderNo, currency, price, productName, developerPayload);
    }

    /// <summary>
    /// 消耗品回调1：此回调会触发游戏发货、GetProductInfo接口返回的是荣小平台的PMS信息。
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="developerPayload"></param>
    public void Purchase(string productId, string developerPayload, Action<PurchaseResult, string> cb)
    {
        //productId 跟PayID 一样的ID
        var isParsePMSMarketProduct = true;//走IAP结算
        // Same single callback slot as PurchaseByPrice; the outcome arrives through one of the
        // OnPurchase handlers below.
        onPurchasedCallback = cb;
        Debug.Log("productId:" + productId); 
        //根据产品id调用SDK 支付接口
        CallSDKFunc("orderWithPMS", isParsePMSMarketProduct, productId, developerPayload);
    }

    /// <summary>
    /// 消耗品回调2：Success
    /// value:IPurchaseSignatureData 响应结果，详细信息请见IPurchaseSignatureData。
    /// </summary>
    /// <param name="message"></param>
    private void OnPurchaseOnSuccess(string message)
    {
        // The raw message is passed along with the parsed result so the caller keeps the full
        // response.
        PurchaseResult result = JsonMapper.ToObject<PurchaseResult>(message);

        onPurchasedCallback?.Invoke(result, message);
        onPurchasedCallback = null;
    }

    /// <summary>
    /// 消耗品回调2：Cancel
    /// value:null，无相关错误描述。
    /// </summary>
    /// <param name="message"></param>
    private void OnPurchaseCancel(string message)
    {
        // Non-success outcomes pass a null result and a status string; cancel, failure and
        // already-owned use the same strings the other plugin's OnPurchaseResult passes on.
        onPurchasedCallback?.Invoke(null, "ORDER_STATE_CANCEL");
        onPurchasedCallback = null;

        Debug.Log(message);
    }

    /// <summary>
    /// 消耗品回调2：Failed
    /// value:错误码和错误描述，格式为 "1001”|“xxxxxx"，无相关错误描述。
    /// </summary>
    /// <param name="message"></param>
    private void OnPurchaseFailed(string message)
    {   
        onPurchasedCallback?.Invoke(null, "ORDER_STATE_FAILED");
        onPurchasedCallback = null;

        Debug.Log(message);
    }

    /// <summary>
    /// 消耗品回调2：ProductOwned
    /// value:null，无相关错误描述。
    /// </summary>
    /// <param name="message"></param>
    private void OnPurchaseProductOwned(string message)
    { 
        onPurchasedCallback?.Invoke(null, "ORDER_PRODUCT_OWNED");
        onPurchasedCallback = null;

        Debug.Log(message);
    }

    /// <summary>
    /// 消耗品回调2：UnknownError
    /// value:null，无相关错误描述。
    /// </summary>
    /// <param name="message"></param>
    private void OnPurchaseUnknownError(string message)
    {
        // Unknown errors report the text "Unknown Error"; the raw message goes only to the log.
        onPurchasedCallback?.Invoke(null, "Unknown Error");
        onPurchasedCallback = null;

        Debug.Log(message);
    }

    /// <summary>
    /// 消耗指定id的产品 ：
    /// purchaseToken:IPurchaseSignatureData取出的purchaseToken
    /// </summary>
    /// <param name="purchaseToken"></param>
    public void Consume(string purchaseToken, Action<string> consumehandle)
    {
        // Replaced by each Consume and not cleared; only OnConsumeSuccess invokes it, so a failed
        // consume shows up only in the log.
        ConsumeHandle = consumehandle;
        CallSDKFunc("consume", purchaseToken);
        
    }

    public void OnConsumeSuccess(string result)
    {
        ConsumeHandle?.Invoke(result);
    }

    public void OnConsumeFailed(string result)
    {
        Debug.Log("OnConsumeFailed:" + result);
    }

    /// <summary>
    /// 查询订单 ：
    /// 运行环境：其他支持平台      
    /// </summary>
    public void CheckObtainOwnedPurchases(Action<List<string>> _purchaseDataList)
    {
        PurchaseDataList = _purchaseDataList;
        CallSDKFunc("obtainOwnedPurchases");
    }

    /// <summary>
    /// SDK返回消耗品补单信息
    /// </summary>
    public void DealPurchasesResult(string _allPurchaseData)
    {
        Debug.Log("DealPurchasesResult -- _allPurchaseData:" + _allPurchaseData);

        // Null or empty data returns without invoking the callback, so the caller gets no reply
        // when nothing is owned.
        if (string.IsNullOrEmpty(_allPurchaseData)) return;

        // Records are separated by '|', e.g. "a|b" gives two entries and "a||b" gives three with
        // an empty middle one.
        List<string> purchaseDatas = new List<string>(_allPurchaseData.Split('|'));

        if (purchaseDatas.Count > 0)
        {
            PurchaseDataList?.Invoke(purchaseDatas);
        }
    }
    #endregion

    public void ExitGame(string code)
    {
        Debug.Log("HonorSDkPlugin ExitGame:" + code);
        if (mSucLogOutCallBack != null)
        {
            // Reports the received code as the sign-out result to the caller stored by SignOut.
            mSucLogOutCallBack.Invoke(code);
        }
    }

    private void CallSDKFunc(string apiName, params object[] args)
    {
        Debug.Log("调用了HonorSDK方法 " + apiName);
    }

}
