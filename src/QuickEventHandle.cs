/*
 * Connects the Quick SDK to the game: it registers itself as the SDK listener and keeps one static
 * role record and one static order record. It refreshes the role record from UserData and
 * PluginConnect's current server before the createRole, enterGame, updateRole and pay calls.
 * Login, Exit and Pay store caller callbacks in fields; the matching listener overrides invoke
 * them when the SDK reports back, and a newer call replaces an older callback. After a login
 * success and after entering the game, it requests real-name registration and an anti-addiction
 * query.
 */
using UnityEngine;
using quicksdk;
using LitJson;
using System;

public class QuickEventHandle : quicksdk.QuickSDKListener
{
    /// <summary>
    /// One record shared by every role method; each method overwrites only some fields, and the
    /// others keep earlier values.
    /// </summary>
    private static quicksdk.GameRoleInfo m_Role = new GameRoleInfo();

    /// <summary>
    /// Written by SetOrderInfo and read by Pay.
    /// </summary>
    private static quicksdk.OrderInfo m_Order = new OrderInfo();

    /// <summary>
    /// Assigned in Awake and null before that; PluginConnect reaches this object through it.
    /// </summary>
    public static QuickEventHandle Instace;

    /// <summary>
    /// Not cleared after use, so later login successes reach the same callback until Login replaces
    /// it.
    /// </summary>
    private Action<string> loginCallback;
    private Action exitCallback;

    /// <summary>
    /// Set by Pay and invoked with no null check by the pay result overrides, so Pay must run
    /// before any pay result arrives.
    /// </summary>
    private Action PaySuccess;
    private Action PayFailed;
    private Action PayCancle;
    private void showLog(string title, string message)
    {
        UnityEngine.Debug.Log("title: " + title + ", message: " + message);
    }
    private void Awake()
    {
         Instace=this;
    }
    /// <summary>
    /// Registers the listener before filling the initial role record. The current server may be
    /// unset at this point, which sends SetRoleInfo into its catch path.
    /// </summary>
    public void Start () {
		UnityEngine.Debug.Log("Quick Start!!");

        QuickSDKImp.getInstance().setListener(this);

        SetRoleInfo();
    }

    public void Login(Action<string> callback)
    {
        Debug.Log("Callback" + callback);
        UnityEngine.Debug.Log("game login");
        quicksdk.QuickSDKImp.getInstance().login();
        loginCallback = callback;
    }

    /// <summary>
    /// Logs the game out right after asking the SDK to log out, without waiting for
    /// onLogoutSuccess.
    /// </summary>
    public void Logout()
    {
        quicksdk.QuickSDKImp.getInstance().logout();
        GameClient.Instance.Logout();
    }

    public void Exit(Action callback)
    {
        Debug.Log("callback" + callback);
        QuickSDKImp.getInstance().exit();
        exitCallback = callback;
    }

    /// <summary>
    /// A null user or server throws partway through the try block. Fields assigned before the throw
    /// keep their new values, the catch writes fixed literals, and serverID keeps its previous
    /// value. This method uses UserName and leaves gameRoleID unset, unlike the other refresh
    /// methods.
    /// </summary>
    public static void SetRoleInfo()
    {
        UserInfo m_User = UserData.Instance.Info;
        GameServerItem m_Server = PluginConnect.Instance.m_currentServer;
        try
        {
            UnityEngine.Debug.Log("try!!!");
            m_Role.gameRoleLevel = m_User.Level.ToString();
            m_Role.gameRoleName = m_User.UserName;
            m_Role.partyName = "";
            m_Role.serverID = m_Server.gsId;
            m_Role.serverName = m_Server.gsName;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("catch!!!");
            m_Role.gameRoleLevel = "1";
            m_Role.gameRoleName = "钱多多";
            m_Role.partyName = "同济会";
            m_Role.serverName = "火星服务器";
        }
        UnityEngine.Debug.Log("rolename" + m_Role.gameRoleName + "|||||rolelevel" + m_Role.gameRoleLevel + "serverid" + m_Role.serverID + "Legionsid" + m_Role.partyName);
        // Fixed on every call; the other role methods never write these fields, so these values
        // stay for later reports.
        m_Role.gameRoleBalance = "0";
        m_Role.vipLevel = "1";
        m_Role.roleCreateTime = "roleCreateTime";
        m_Role.gameRoleGender = "男";
        m_Role.gameRolePower = "38";
        m_Role.partyId = "1100";
        m_Role.professionId = "11";
        m_Role.profession = "法师";
        m_Role.partyRoleId = "1";
        m_Role.partyRoleName = "帮主";
        m_Role.friendlist = "无";
    }


    public static GameRoleInfo GetRoleInfo
    {
        get
        {
            return m_Role;
        }
    }

    /// <summary>
    /// Every argument has a default. price is always 0.1f whatever amount is, and quantifier and
    /// goodsDesc are cleared on each call.
    /// </summary>
    public static void SetOrderInfo
        (string goodsId = "1"
        , string goodsName = "钻石"
        , double amount = 1
        , int count = 1
        , string cpOrderID = "cpidXXXXX"
        , string extrasParams = "extparma"
        )
    {
        m_Order.goodsID = goodsId;
        m_Order.goodsName = goodsName;
        m_Order.amount = amount;
        m_Order.count = count;
        m_Order.cpOrderID = cpOrderID;
        m_Order.extrasParams = extrasParams;
        m_Order.price = 0.1f;
        m_Order.quantifier = "";
        m_Order.goodsDesc = "";
    }

    public static quicksdk.OrderInfo GetOrderInfo
    {
        get
        {
            return m_Order;
        }
    }
    /// <summary>
    /// Refreshes identity fields from NickName, UID and the current server, with the same fallback
    /// as SetRoleInfo, then reports the record as a new role.
    /// </summary>
    public void onCreatRole()
    {
        UnityEngine.Debug.Log("onCreatRole");
        UserInfo m_User = UserData.Instance.Info;
        GameServerItem m_Server = PluginConnect.Instance.m_currentServer;
        try
        {
            UnityEngine.Debug.Log("try!!!");
            m_Role.gameRoleID = m_User.UID;
            m_Role.gameRoleName = m_User.NickName;
            m_Role.gameRoleLevel = m_User.Level.ToString();
            m_Role.partyName = "" ;
            m_Role.serverID = m_Server.gsId;
            m_Role.serverName = m_Server.gsName;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("catch!!!");
            m_Role.gameRoleLevel = "1";
            m_Role.gameRoleName = "钱多多";
            m_Role.partyName = "同济会";
            m_Role.serverName = "火星服务器";
        }
        UnityEngine.Debug.Log("rolename" + m_Role.gameRoleName + "|||||rolelevel" + m_Role.gameRoleLevel + "serverid" + m_Role.serverID + "Legionsid" + m_Role.partyName);
        quicksdk.QuickSDKImp.getInstance().createRole(GetRoleInfo);
    }

    /// <summary>
    /// Same refresh as onCreatRole, but reports entry into the game and then requests the real-name
    /// and anti-addiction checks.
    /// </summary>
    public void onEnterGame()
    {
        UnityEngine.Debug.Log("onEnterGame");
        UserInfo m_User = UserData.Instance.Info;
        GameServerItem m_Server = PluginConnect.Instance.m_currentServer;
        try
        {
            UnityEngine.Debug.Log("try!!!");
            m_Role.gameRoleID = m_User.UID;
            m_Role.gameRoleName = m_User.NickName;
            m_Role.gameRoleLevel = m_User.Level.ToString();
            m_Role.partyName = "";
            m_Role.serverID = m_Server.gsId;
            m_Role.serverName = m_Server.gsName;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("catch!!!");
            m_Role.gameRoleLevel = "1";
            m_Role.gameRoleName = "钱多多";
            m_Role.partyName = "同济会";
            m_Role.serverName = "火星服务器";
        }
        UnityEngine.Debug.Log("rolename" + m_Role.gameRoleName + "|||||rolelevel" + m_Role.gameRoleLevel + "serverid" + m_Role.serverID + "Legionsid" + m_Role.partyName);
        quicksdk.QuickSDKImp.getInstance().enterGame(GetRoleInfo);

        PreventionOfAddiction();
    }

    /// <summary>
    /// Issues two separate SDK function calls in order: real-name registration, then the
    /// anti-addiction query.
    /// </summary>
    public void PreventionOfAddiction()
    {
        UnityEngine.Debug.Log("PreventionOfAddiction");
        quicksdk.QuickSDKImp.getInstance().callFunction(FuncType.QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER);
        quicksdk.QuickSDKImp.getInstance().callFunction(FuncType.QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY);
    }


    /// <summary>
    /// Logs the message twice, once through showLog and once directly.
    /// </summary>
    public override void onSucceed(string infos)
    {
        showLog("onSucceed", infos);
        UnityEngine.Debug.Log("onSucceed" + infos);
    }

    public override void onFailed(string message)
    {
        showLog("onFailed", "msg: " + message);
        UnityEngine.Debug.Log("onFailed" + message);
    }

    /// <summary>
    /// Same refresh as onEnterGame, then sends the record through updateRole.
    /// </summary>
    public void onUpdateRoleInfo()
    {
        UserInfo m_User = UserData.Instance.Info;
        GameServerItem m_Server = PluginConnect.Instance.m_currentServer;
        try
        {
            UnityEngine.Debug.Log("try!!!");
            m_Role.gameRoleID = m_User.UID;
            m_Role.gameRoleName = m_User.NickName;
            m_Role.gameRoleLevel = m_User.Level.ToString();
            m_Role.partyName = "";
            m_Role.serverID = m_Server.gsId;
            m_Role.serverName = m_Server.gsName;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("catch!!!");
            m_Role.gameRoleLevel = "1";
            m_Role.gameRoleName = "钱多多";
            m_Role.partyName = "同济会";
            m_Role.serverName = "火星服务器";
        }
        UnityEngine.Debug.Log("rolename" + m_Role.gameRoleName + "|||||rolelevel" + m_Role.gameRoleLevel + "serverid" + m_Role.serverID + "Legionsid" + m_Role.partyName);
        quicksdk.QuickSDKImp.getInstance().updateRole(GetRoleInfo);
    }



    /// <summary>
    /// Uses whatever order SetOrderInfo last stored and the current role record. Callbacks from an
    /// earlier Pay are replaced.
    /// </summary>
    public void Pay(Action paySuccess, Action payFailed, Action payCancle)
    {
        PaySuccess = paySuccess;
        PayFailed = payFailed;
        PayCancle = payCancle;
        quicksdk.QuickSDKImp.getInstance().pay(GetOrderInfo, GetRoleInfo);
    }

    public override void onInitSuccess()
    {
        showLog("InitSuccess", "Init Success Return");
    }

    public override void onInitFailed(ErrorMsg errMsg)
    {
        showLog("InitFailed", errMsg.errMsg);
    }

    public override void onLoginFailed(ErrorMsg errMsg)
    {
        showLog("-------------LoginFailed---------------", errMsg.errMsg);
    }

    /// <summary>
    /// Only logs; the game logout has already happened in Logout.
    /// </summary>
    public override void onLogoutSuccess()
    {//退出登录成功
        UnityEngine.Debug.Log("log off----success");
        
        UnityEngine.Debug.Log("begin login----success");

    }

    public override void onPaySuccess(PayResult payResult)
    {
        Debug.Log("onPaySuccess" + payResult);
        PaySuccess();
    }

    public override void onPayCancel(PayResult payResult)
    {
        Debug.Log("onPayCancel" + payResult);
        PayCancle();
    }

    public override void onPayFailed(PayResult payResult)
    {
        Debug.Log("onPayFailed" + payResult);
        PayFailed();
    }

    /// <summary>
    /// exitGame is called whether or not a callback is set; the Exit callback runs only if one was
    /// stored.
    /// </summary>
    public override void onExitSuccess()
    {
        QuickSDKImp.getInstance().exitGame();
        if (exitCallback != null)
        {
            showLog("onExitSuccess", "************************Quick SDK ExitSuccess*******************************");
            exitCallback();
        }
    }

    /// <summary>
    /// Without a stored callback, nothing happens, including the anti-addiction calls. Otherwise
    /// the callback receives a JSON object with uid, userToken and channel, which PluginConnect's
    /// Login wrapper stores in PluginInfo.
    /// </summary>
    public override void onLoginSuccess(quicksdk.UserInfo userInfo)
    {
        if (loginCallback != null)
        {
            JsonData data = new JsonData();
            data["uid"] = userInfo.uid;
            data["userToken"] = userInfo.token;
            data["channel"] = QuickSDKImp.getInstance().channelType();
            Debug.Log("登录成功回调数据" + data.ToJson());
            showLog("onLoginSuccess", "uid: " + userInfo.uid + " ,username: " + userInfo.userName + " ,userToken: " + userInfo.token + ", msg: " + userInfo.errMsg);
            loginCallback(data.ToJson());
            PreventionOfAddiction();
        }
    }

    /// <summary>
    /// Logs the game out instead of passing the new user on; loginCallback is not invoked here.
    /// </summary>
    public override void onSwitchAccountSuccess(quicksdk.UserInfo userInfo)
    { //切换账号成功
        showLog("onSwitchAccountSuccess", "************************Quick SDK SwitchAccountSuccess 再次调用登录接口成功!!!*******************************");
        UnityEngine.Debug.Log("login sdk");
        GameClient.Instance.Logout();
        UnityEngine.Debug.Log("begin login1----success");
    }
}
