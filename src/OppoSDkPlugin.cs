using System;
using Newtonsoft.Json;
using UnityEngine;



/// <summary>
/// Oppo SDk 插件
/// </summary>
public class OppoSDkPlugin : MonoBehaviour
{
    private static OppoSDkPlugin _instance = null;

    protected class Response
    {
        public bool success;
        public int code;
        public string msg;
    }

    public static OppoSDkPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(OppoSDkPlugin)) as OppoSDkPlugin;

                if (_instance == null)
                {
                    var obj = new GameObject();
                    _instance = obj.AddComponent<OppoSDkPlugin>();
                    _instance.gameObject.name = "Unity_OPPO_SDK";
                }

                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public bool inited { get; private set; } = false;

    /// <summary>
    /// 初始化SDK
    /// </summary>
    public void Init() 
    {
        if (inited)
        {
            Debug.Log("OppoSDkPlugin 重复调用初始化方法");
            return;
        }
        Debug.Log("OppoSDkPlugin call Init ====");

        oppoSdkApi("Init");
    }

    public void onInitCallback(string value)
    {
        Debug.Log("OppoSDkPlugin onInitCallback: " + value);
        if (value == "success")
        {
            inited = true;
        }
    }


    private Action<string> mSucLoginCallBack;
    private string token;
    private string ssoid; //oppo 账号ID
    
    public void Login(Action<string> suc = null)
    {
        token = null;
        ssoid = null;
        Debug.Log("OppoSDkPlugin sdkDoLoign called ====");
        mSucLoginCallBack = suc;
        callSdkApi("sdkDoLoign");
    }

    public async void onLoginCallback(string value)
    {
        Debug.Log("OppoSDkPlugin onLoginCallback: " + value);
        try { 
            // 解析远程返回的内容
            var resp = JsonConvert.DeserializeObject<Response>(value);
            if (resp == null)
            {
                return;
            }
            if (!resp.success)
            {
                // 防沉迷登录弹窗
                if (resp.code == 100018)
                {
                    await GeneralMessageBoxController.Pop("AntiDulgenrence_OPPO_1", "", (id) => {
                        GameClient.Instance.Logout();
                        UISystem.Instance.OnLoadOK(null);
                    });
                }    
                return;
            }

            string[] result = resp.msg.Split('|');
            token = result[0];
            ssoid = result[1];
            mSucLoginCallBack?.Invoke(ssoid);


        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    
    private Action<string> mSucPaymentCallBack;
    private Action<string> mFailPaymentCallBack;
    private Action<string> mCancelPaymentCallBack;

    /// <summary>
    /// 功能：登录完毕之后有用户数据需要更新时请进行调用，主要用于统计在线等数据
    /// </summary>
    public void sendUserInfoToOppo()
    {
        UserInfo userInfo = UserData.Instance.Info;
        var roleId = userInfo.UID;
        var roleName = userInfo.UserName;
        var roleLevel = userInfo.Level.ToString();

        GameServerItem serverInfo = PluginConnect.Instance.m_currentServer;

        var ServerId = serverInfo.gsId;
        var ServerName = serverInfo.gsName;
        Debug.Log("OppoSDKPlugin sendUserInfoToOppo");
        callSdkApi("sendRoleInfo", roleId, roleName, roleLevel, ServerId, ServerName, "1");
    }

    /// <summary>
    /// 数据上报成功
    /// </summary>
    public void sendRoleInfoSuccess(string value)
    {
        Debug.Log("OppoSDkPlugin sendRoleInfoSuccess===="+value);
    }

    public void payFromOppo(
        string totalAmount,
        string productName,
        string productDesc,
        string payid,
        Action<string> suc = null,
        Action<string> fail = null,
        Action<string> cancel = null)
    {
        mSucPaymentCallBack = suc;
        mFailPaymentCallBack = fail;
        mCancelPaymentCallBack = cancel;
        String notifyUrlStr = GameClient.Instance.m_strPassPortLoginURL + "oppoNotify.do";

        callSdkApi("doPay", totalAmount, productName, productDesc, payid, notifyUrlStr);
    }

    /// <summary>
    /// 支付成功
    /// </summary>
    public void PaySuccess(string value)
    {
        Debug.Log("OppoSDkPlugin PaySuccess===="+value);
        if (mSucPaymentCallBack != null)
        {
            mSucPaymentCallBack.Invoke(value);
        }
    }

    /// <summary>
    /// 支付失败
    /// </summary>
    public void PayFailure(string value)
    {
        Debug.Log("OppoSDkPlugin PayFailure===="+value);
        if (mFailPaymentCallBack != null)
        {
            mFailPaymentCallBack.Invoke(value);
        }
    }

    /// <summary>
    /// 支付取消
    /// </summary>
    /// <param name="value"></param>
    public void PayCancel(string value)
    {
        Debug.Log("OppoSDkPlugin PayCancel===="+value);
        if (mCancelPaymentCallBack != null)
        {
            mCancelPaymentCallBack.Invoke(ssoid);
        }
    }



    /// <summary>
    /// 退出账号 :
    /// 运行环境：其他支持平台      
    /// </summary>
    /// <param name="suc">Suc.</param>
    public void Logout(Action<string> suc = null)
    {
        mSucLogOutCallBack = suc;
        callSdkApi("logout");
    }


    
    public void exitGame(string value)
    {
        Debug.Log("OppoSDkPlugin exitGame====" + value);
        if (mSucLogOutCallBack != null)
        {
            mSucLogOutCallBack.Invoke(value);
        }
    }

    private Action<string> mSucLogOutCallBack;

    private void oppoSdkApi(string apiName, params object[] args)
    {
#if !UNITY_EDITOR && UNITY_ANDROID
		AndroidJavaClass classtype = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = classtype.GetStatic<AndroidJavaObject>("currentActivity");
		obj_Activity.Call ("OppoSdkApi", JsonConvert.SerializeObject(new{method = apiName, arg = args}));
#endif
    }

    private void callSdkApi(string apiName, params object[] args)
    {
#if !UNITY_EDITOR && UNITY_ANDROID
		AndroidJavaClass classtype = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = classtype.GetStatic<AndroidJavaObject>("currentActivity");
		obj_Activity.Call ("callSdkApi", JsonConvert.SerializeObject(new{method = apiName, arg = args}));
#endif
    }
}
