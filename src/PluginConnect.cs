/*
 * Routes account events (SDK start-up, login, entering the game, role creation, level-up, logout
 * and quit) to whichever channel SDK GameClient.hasPlatform reports, through one persistent
 * singleton component. Each method tests platforms in turn and calls that platform's plugin. Login
 * results are stored in PluginInfo before being passed to the caller's callback. Shared state
 * links the calls: SDKinit and logincb let a UCGame Login made before init finishes resume from
 * the init callback; hasLogin limits EnterGame's reports to one per Login; isCreateRole makes
 * EnterGame report creation first; m_currentServer supplies server id and name.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class PluginConnect : MonoBehaviour
{
    /// <summary>
    /// Cache behind Instance. Unity objects compare equal to null once destroyed, so a destroyed
    /// instance is looked up or created again.
    /// </summary>
    private static PluginConnect _instance;
    /// <summary>
    /// Set only by the UCGame init success callback; until then a UCGame Login stops after saving
    /// its callback.
    /// </summary>
    public bool SDKinit=false;
    public GameServerItem _m_currentServer;
    /// <summary>
    /// Callback saved by a UCGame Login so the init success callback can start login if Login
    /// arrived first.
    /// </summary>
    private Action<string> logincb;
    public static PluginConnect Instance
    {
        get
        {
            if (_instance == null)
            {
                // Reuses a component already in the scene before creating one, so a manually
                // placed instance wins over a generated one.
                _instance = FindObjectOfType(typeof(PluginConnect)) as PluginConnect;
                if (_instance == null)
                {
                    GameObject go = new GameObject();
                    _instance = go.AddComponent<PluginConnect>();
                }
                // Naming and DontDestroyOnLoad run for found and created instances alike, keeping
                // the object across scene loads.
                _instance.gameObject.name = "PluginConnect";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The platform tests form one else-if chain, so only the first matching platform is
    /// initialised. The Steam branch only logs when both Steam checks pass.
    /// </summary>
    public void initSDK()
    {
        if (isNativeTest)
            return;
       
        ADTraceServiceController.Init("https://ad.game.example");//adtrace的初始化要放在初始化方法的最前面
        //初始化
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            
            // Arguments map in order to UCGameSdk.initSDK's debugMode, gameId, enablePayHistory,
            // enableUserChange and orientation.
            UCGameSdk.Instance.initSDK(false, 506478, true, true, 1, new UCGameSdk.sucInitCallBack((string info) =>
            {                
                SDKinit = true;
                // Example: Login ran first, stored logincb and returned because SDKinit was false;
                // init now succeeds and starts the login that Login skipped.
                if (logincb != null)
                {
                    UCGameSdk.Instance.login(new UCGameSdk.sucLoginCallBack((string data) =>
                    {
                        PluginInfo = data;
                        logincb(data);
                    }));
                }
            }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
        {
            FacebookSDK.Instance.Init();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            Debug.Log("PluginConnect OppoSDkPlugin call init");
            OppoSDkPlugin.Instance.Init();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            Debug.Log("PluginConnect QuickSDkPlugin call init");
            quicksdk.QuickSDKImp.getInstance().init();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("PluginConnect HuaWeuSDkPlugin call init");
            HuaWeiSDKPlugin.Instance.init();
        }else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Honor))
        {
            Debug.Log("PluginConnect HonorSDkPlugin call init");
            HonorSDKPlugin.Instance.Init();
        }
        else if (SteamManager.IsSteamPlatform()&&SteamManager.Initialized)
        {
            Debug.Log("PluginConnect SteamSDKPlugin call init");
        }
    }
    /// <summary>
    /// Constant false, so every isNativeTest guard in this class falls through to the SDK code.
    /// </summary>
    public bool isNativeTest
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Setting saves the gsId through UserSettings at once, so the value must be non-null; writing
    /// the public _m_currentServer field directly skips that save.
    /// </summary>
    public GameServerItem m_currentServer
    {
        set { this._m_currentServer = value; UserSettings.cachedAccounts.SaveGSID(_m_currentServer.gsId); }
        get { return this._m_currentServer; }
    }
    /// <summary>
    /// Cleared by Login and set by EnterGame, so entry reporting happens once per login.
    /// </summary>
    public bool hasLogin
    {
        get;
        private set;
    } = false;
    /// <summary>
    /// Set outside this class; EnterGame reads it and resets it to false.
    /// </summary>
    public bool isCreateRole
    {
        get;
        set;
    } = false;
    /// <summary>
    /// Payload from the last successful SDK login; Login resets it to "" first.
    /// </summary>
    public string PluginInfo
    {
        get;
        private set;
    } = "";

    /// <summary>
    /// Resets PluginInfo and hasLogin, then forwards to the platform's login with a wrapper that
    /// stores the payload before calling callback. The ANDROID_OPPOSDK test starts a new if chain,
    /// so it is evaluated even after the UCGame or Facebook branch has run.
    /// </summary>
    public void Login(Action<string> callback)
    {
        if (isNativeTest)
        {
            callback("native");
            return;
        }
        PluginInfo = "";
        hasLogin = false;
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            // Stored before the SDKinit check so initSDK's success callback can start the login
            // later.
            logincb = callback;
            if (!SDKinit)
                return;
            UCGameSdk.Instance.login(new UCGameSdk.sucLoginCallBack((string info) =>
            {                
                PluginInfo = info;
                callback(info);
            }));
            
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
        {          
            FacebookSDK.Instance.loginFacebook(new Action<string>((string info) =>
            {
                PluginInfo = info;
                callback(info);
            }));
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            OppoSDkPlugin.Instance.Login(new Action<string>((string info) =>
           {
               PluginInfo = info;
               callback(info);
           }));

        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("huawei login sdk");
            HuaWeiSDKPlugin.Instance.Login(new HuaWeiSDKPlugin.sucLoginCallBack((string info) =>
           {
               PluginInfo = info;
               callback(info);
           }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Honor)) {
            Debug.Log("honor login sdk");
            HonorSDKPlugin.Instance.Login(new HonorSDKPlugin.sucLoginCallBack((string info) =>
            {
                PluginInfo = info;
                Debug.Log("honor PluginInfo:" + PluginInfo);
                callback(info);

            }));
         }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            Debug.Log("login sdk");
            QuickEventHandle.Instace.Login(new Action<string>((string info) =>
            {
                PluginInfo = info;
                callback(info);
            }));
        }
    }
    public void EnterGame()
    {
        if (isNativeTest)
            return;
        // hasLogin is cleared again by Login, so this reporting runs once per login.
        if (hasLogin)
            return;
        hasLogin = true;
        // A newly created role is reported through createRole first. The platforms other than the
        // Quick ones then get an entry report as well.
        if (isCreateRole)
        {
            isCreateRole = false;
            createRole();
            if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
            {
                return;        //QuickSDK在创角的时候会上报角色信息     
            }
        }
        // The UCGame branch below reads m_currentServer, so a server must be selected before
        // EnterGame.
        UserInfo m_UserInfo = UserData.Instance.Info;
        // Independent ifs, not an else chain, so every platform that hasPlatform accepts gets its
        // report.
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            // LoginTimes fills submitRoleData's last parameter, roleCTime.
            UCGameSdk.Instance.submitRoleData(m_currentServer.gsId, m_currentServer.gsName, m_UserInfo.UID, m_UserInfo.UserName, m_UserInfo.Level, m_UserInfo.LoginTimes);
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            OppoSDkPlugin.Instance.sendUserInfoToOppo();
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            Debug.Log("SDK  gameRoleInfo ");
            QuickEventHandle.Instace.onEnterGame();
        }
        //华为玩家信息上报
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("SDK  gameRoleInfo ");
            HuaWeiSDKPlugin.Instance.savePlayerInfo();//savePlayerInfo
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Honor))
        {
            Debug.Log("Honor  ReportUserGameInfoData");
            HonorSDKPlugin.Instance.ReportUserGameInfoData();
        }
    }

    /// <summary>
    /// Sends the same reports as EnterGame, except that the Quick platforms get onCreatRole instead
    /// of onEnterGame. It does not change hasLogin or isCreateRole, so direct calls add a report
    /// each time.
    /// </summary>
    public void createRole()
    {
        if (isNativeTest)
            return;
        UserInfo m_UserInfo = UserData.Instance.Info;
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            UCGameSdk.Instance.submitRoleData(m_currentServer.gsId, m_currentServer.gsName, m_UserInfo.UID, m_UserInfo.UserName, m_UserInfo.Level, m_UserInfo.LoginTimes);
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            OppoSDkPlugin.Instance.sendUserInfoToOppo();
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            Debug.Log("QUICK  CreatInfo 1");
            QuickEventHandle.Instace.onCreatRole();
        }
        //华为玩家信息上报
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("SDK  CreatInfo ");
            HuaWeiSDKPlugin.Instance.savePlayerInfo();//savePlayerInfo
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Honor))
        {
            Debug.Log("Honor  ReportUserGameInfoData");
            HonorSDKPlugin.Instance.ReportUserGameInfoData();
        }

    }

    /// <summary>
    /// Re-reports the role only for UCGame and Oppo; the Huawei branch only logs, and the Quick and
    /// Honor platforms get nothing.
    /// </summary>
    public void LevelUp()
    {
        if (isNativeTest)
            return;
        UserInfo m_UserInfo = UserData.Instance.Info;
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            UCGameSdk.Instance.submitRoleData(m_currentServer.gsId, m_currentServer.gsName, m_UserInfo.UID, m_UserInfo.UserName, m_UserInfo.Level, m_UserInfo.LoginTimes);
        }
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            OppoSDkPlugin.Instance.sendUserInfoToOppo();
        }
        //华为玩家上传角色信息
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("SDK  UpRoleInfo ");
        }
    }

    /// <summary>
    /// Empty body; calling it has no effect.
    /// </summary>
    public void exitGameMes()
    {
        //在退出游戏时会调此法，开发商可考虑在此法中加入些退出提示信息。
    }

    /// <summary>
    /// For UCGame, GameClient.Logout waits for the SDK's logout success callback. For the Quick
    /// platforms, QuickEventHandle.Logout logs the game out immediately. Other platforms do
    /// nothing.
    /// </summary>
    public void LoginOut()
    { //调用退出登录功能
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            UCGameSdk.Instance.logout(new UCGameSdk.sucLogoutCallBack((string info) =>
            {
                GameClient.Instance.Logout();
            }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            QuickEventHandle.Instace.Logout();
        }
    }

    /// <summary>
    /// The first matching branch runs. The UCGame and Oppo branches quit the application from their
    /// SDK callbacks after clearing the saved server id. The Facebook, Huawei, Honor and AppleID
    /// branches log out of the game instead. The Huawei and Honor branches leave the saved id in
    /// place.
    /// </summary>
    public void QuitGame()
    {
        if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.UCGame))
        {
            UCGameSdk.Instance.exitSDK(new UCGameSdk.sucExitGameCallBack((string info) =>
            {//弹出退出框退出游戏 
                Debug.Log("PluginConnect UC QuiteGame");
                UserSettings.cachedAccounts.SaveGSID("");
                Application.Quit();
            }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
        {
            FacebookSDK.Instance.LogOut();
            UserSettings.cachedAccounts.SaveGSID("");
            GameClient.Instance.Logout();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_OPPOSDK))
        {
            Debug.Log("PluginConnect OPPO QuiteGame");
            OppoSDkPlugin.Instance.Logout(new Action<string>((string info) =>
           {
               UserSettings.cachedAccounts.SaveGSID("");
               Application.Quit();
           }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK_Mi))
        {
            Debug.Log("PluginConnect Quick QuiteGame");
            // The callback is stored by QuickEventHandle.Exit and runs from onExitSuccess, after
            // the SDK has already been told to exit the game.
            QuickEventHandle.Instace.Exit(new Action(() =>
             {
                 UserSettings.cachedAccounts.SaveGSID("");
                 Debug.Log("SDKExit");
             }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_HUAWEI))
        {
            Debug.Log("PluginConnect HuaWei  QuiteGame");
            GameClient.Instance.Logout();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Honor))
        {
            Debug.Log("PluginConnect Honor  QuiteGame");
            HonorSDKPlugin.Instance.SignOut(new HonorSDKPlugin.sucLogOutCallBack((string info) =>
            {
                GameClient.Instance.Logout();
            }));
        }
        else if (GameClient.Instance.hasPlatform(GameClient.AuthPlatform.AppleID))
        {
            UserSettings.cachedAccounts.SaveGSID("");
            GameClient.Instance.Logout();
        }
    }

    /// <summary>
    /// Empty body; account switches are handled by the SDK listeners instead.
    /// </summary>
    public void switchAccount(string info)
    {
    }
}
