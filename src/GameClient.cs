/*
 * Keeps one persistent client object that holds the game's settings (names, locale, service
 * addresses, keys, login and upgrade options), lets a config file override them at startup, and
 * starts the client's subsystems. Awake trims the inspector values and applies the optional JSON
 * config. Start then initializes audio, language, UI and passport services and sets InitFinished.
 * After that, Update drives the UI each frame and flushes pending store orders on a timer. Patch
 * versions meet in three places: CheckVersion stores the server's number, HasNewVersion compares
 * it with the value saved in PlayerPrefs, and OnUpgradeFinish saves it, while m_bUpdating decides
 * whether an update box may appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Newtonsoft.Json;
using LitJson;
using ZFramework;
using ZFramework.Log;
using ZFramework.Utilities;
using DG.Tweening;
using sdkwrapper;

public class GameClient : MonoBehaviour
{
    /// <summary>
    /// Backing field for the singleton; it is set on first access to Instance, not in Awake.
    /// </summary>
    private static GameClient _instance;

    public static GameClient Instance
    {
        get
        {
            // Lazy lookup: reuse any GameClient already in the scene, otherwise create a new
            // object to host one. DontDestroyOnLoad is skipped outside play mode, so in edit mode
            // the object is only found or created and renamed.
            if (_instance == null)
            {
                _instance = (GameClient)FindObjectOfType(typeof(GameClient));

                if (_instance == null)
                {
                    GameObject clientObj = new GameObject();
                    _instance = clientObj.AddComponent<GameClient>();
                }

                _instance.gameObject.name = "GameClient";
                if (Application.isPlaying)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }


    #region auth platform
    public enum AuthPlatform
    {
        None = 0,
        ANDROID_OPPOSDK,
        ANDROID_QUICK,
        ANDROID_QUICK_Mi,
        ANDROID_HUAWEI,
        UCGame,
        Facebook,
        Steam,
        AppleID,
        Honor,
        /// <summary>
        /// Because NATIVE shares value 0 with None, the default m_eAuthPlatforms already means
        /// native login, and hasPlatform(NATIVE) and hasPlatform(None) give the same answer.
        /// </summary>
        NATIVE = None,            // the game's own login (password or passport)
        SignalGameIDFail = -1,    // a state no login sets
    }
    /// <summary>
    /// Holds a single platform, not a set of flags. hasPlatform tests equality, so each check
    /// matches exactly one member (for example ANDROID_QUICK is 2 and ANDROID_QUICK_Mi is 3).
    /// </summary>
    public AuthPlatform m_eAuthPlatforms = AuthPlatform.None;
    public bool isPassport
    {
        // Passport is both the only LoginEntry member and the default, so this is true unless a
        // cast stores some other value.
        get { return m_eLoginEntry == LoginEntry.Passport; }
    }
    public enum LoginEntry
    {
        Passport,
    }

    public enum IAPEntry
    {
        None,
        Google
    }
    public LoginEntry m_eLoginEntry  = LoginEntry.Passport;
    public IAPEntry m_eIapEntry = IAPEntry.None;

    public bool IsGoogleBilling
    {
        get { return m_eIapEntry == IAPEntry.Google; }
    }
    public string m_googleBillingKey = "";

    public bool isChsOverseas
    {
        // Exact, case-sensitive match against two game names; any other m_strGameName, including
        // the default, gives false.
        get { return m_strGameName == "CARDNEW-ANDROID-CHS-GOOGLE" || "CARDNEW-IPHONE-CHS-INTL" == m_strGameName; }
    }
    public string m_strPassPortLoginURL = "http://pp.passport.example/pp/";
    public bool hasPlatform(AuthPlatform platform)
    {
        return m_eAuthPlatforms == platform;
    }
    public string m_strPlatAppKey = "";
    public string m_strPlatAppSecret = "";
    public string m_strPlatRedirectUrl = "";

    #endregion

    public string m_strVersionCheckURL = "http://t0.game.example/nbapi.php?do=GetVersion";
    public string m_strUpdateLogURL = "http://t0.game.example/nbapi.php?do=GetUpdateLog";
    public string m_serviceNameOfGameServer = "";
    public string m_productNameOfPaycenter = "";
    public string m_strMasterLoginURL = "http://t0.game.example/";
    public string XboxDelegateAuthURL = "https://t0.login.xbox.game.example/";

    public string GameServerIP = "";
    public int GameServerPort;

    public string m_strSppLoginURL = "";


    /// <summary>
    /// Builds the shared query string from origin, locale, version and build time. Only the build
    /// time is URL-escaped, so an &amp; or = in the other three values would split off extra
    /// parameters.
    /// </summary>
    public string Param
    {
        get
        {
            string result = "phpp=" + m_strOrigin + "&phpl=" + m_strLocale + "&pvc=" + m_strGameVersion + "&pvb=" + WWW.EscapeURL(m_strBuildTime);

            // The extra rc parameter is added only for passport login and only for these two game
            // names; every other name gets the base string.
            if (isPassport)
            {
                if (m_strGameName == "SMYS-WP8-CHS")
                {
                    result += "&rc=COOLXAP";
                }
                else if (m_strGameName == "MHZT-WP8-CHS")
                {
                    result += "&rc=OpenXlive";
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Thin wrapper over the private host field declared further down.
    /// </summary>
    public string m_strHost
    {
        get { return host; }
        set { host = value; }
    }

    public string m_strGameName = "CARD-WP8-CHS";
    public string m_strClientType = "wp8";
    public string m_strReleaseChannel = "wp8";
    public string m_strPleasureGroundURL = "http://lucky.wp.game.example/";

    public string m_strAppleId = "";

    public string m_strOrigin = "WP8";
    public string m_strLocale = "ZH_CN";
    public string m_strLanguage = "chs";

    public string m_strGameVersion = "1.2.0";
    public string m_strBuildTime = "2013-07-31 20:30:00";

    public string m_strSupportEmail = "support@game.example";

    // EncryptedKey
    public string m_strEncryptedKey = "1234567890";

    // cache SNS platform && platform key, url
    public enum SNSPlat
    {
        None = 0,
        SinaWeibo,
        Facebook,
        SameAsUserPlat
    }
    public SNSPlat m_eSNSPlatform = SNSPlat.SinaWeibo;

    // SNS Platform: Sina weibo
    public string m_strSNSAppKey = "YOUR_SNS_APP_KEY";
    public string m_strSNSAppSecret = "YOUR_SNS_APP_SECRET";
    public string m_strSNSRedirectUrl = "http://s1.game.example/weibo.php";

    public int   m_n32MapStageNum = 10;
    public float m_fGCInterval    = 30.0f;

    private string host = "";

    public string UserInfo_UID = "";

    #region Console
    /// <summary>
    /// Serialized so it can be ticked in the inspector. ConsoleMode also reports true on XboxOne
    /// whatever the flag says, so the setter cannot switch it off there.
    /// </summary>
    [SerializeField]
    protected bool bConsole = false;
    public bool ConsoleMode
    {
        get { return bConsole || Application.platform == RuntimePlatform.XboxOne; }
        set { bConsole = value; }
    }
    #endregion

    #region UDID
    public string UDID
    {
        get
        {
            return "00:00:00:00:00:00";
        }
    }

    public string m_strTestUDID = "00:37:6D:FC:FD:19";
    public bool m_bUseFakeUDID = false;
    #endregion

    #region Upgard

    /// <summary>
    /// The three helper properties below each test one value, so exactly one of them is true at any
    /// time.
    /// </summary>
    public enum UpgradeType
    {
        StaticUpgrading,
        DynamicUpgrading,
        DoNotUpgrading,
    }

    public UpgradeType m_eUpgradeType = UpgradeType.DynamicUpgrading;
    public bool DynamicUpgrading
    {
        get { return m_eUpgradeType == UpgradeType.DynamicUpgrading; }
    }
    public bool StaticUpgrading
    {
        get { return m_eUpgradeType == UpgradeType.StaticUpgrading; }
    }
    public bool DoNotUpgrading
    {
        get { return m_eUpgradeType == UpgradeType.DoNotUpgrading; }
    }

    public bool m_bEditorUsePatch = false;
    public bool m_bEditorLoadLocalPackages = true;
    public bool m_bForceUpdate = false;
    public bool EditorNotUsePatch
    {
        get
        {
            // Always false in a player build; in the editor it is true unless m_bEditorUsePatch is
            // ticked.
            return (Application.isEditor && !m_bEditorUsePatch);
        }
    }
    public bool EditorForceUpdate
    {
        get
        {
            return (Application.isEditor && m_bForceUpdate);
        }
        // The getter only reports true in the editor, but the setter writes the flag on any
        // platform.
        set
        {
            m_bForceUpdate = value;
        }
    }

    public bool m_bFakeVIP = false;
    public bool FakeVIP
    {
        // Like TextBattle below, this debug switch only has an effect in the editor.
        get { return Application.isEditor && m_bFakeVIP; }
    }
    public bool textBattle = false;

    public bool TextBattle
    {
        get
        {
            return Application.isEditor && textBattle;
        }
    }

    protected float m_fLastGCTime = 0;
    /// <summary>
    /// Starts true, so CheckVersion cannot show the update box until OnUpgradeFinish clears it;
    /// Logout sets it back to true.
    /// </summary>
    protected bool m_bUpdating = true;

    /// <summary>
    /// The server's patch version; Start seeds it from CachedHttpVersion and CheckVersion
    /// overwrites it.
    /// </summary>
    public int HttpVersion
    {
        get;
        protected set;
    }
    public int CachedHttpVersion
    {
        get 
        {
            // Returns -1 when nothing has been saved yet, so a first run compares the server's
            // version against -1.
            if (!PlayerPrefs.HasKey("PatchVersion"))
                return -1;

            return PlayerPrefs.GetInt("PatchVersion");
        }
        set
        {
            PlayerPrefs.SetInt("PatchVersion", value);    
            // Saved at once so the stored version survives a crash before Unity's normal
            // PlayerPrefs flush.
            PlayerPrefs.Save();
        }
    }

    public bool HasNewVersion
    {
        // Any difference counts, including a server version lower than the cached one. With no
        // cache, a server version of 5 against -1 gives true.
        get { return !(HttpVersion == CachedHttpVersion); }
    }

    #endregion

    protected System.Action<GameServer.Response> m_pfunLoginCallback = null;

	void Awake()
	{
        // The first Instance access binds the singleton, so any other copy removes itself before
        // touching any settings.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        m_strMasterLoginURL = m_strMasterLoginURL.Trim();

        m_strOrigin = m_strOrigin.Trim();
        m_strLocale = m_strLocale.Trim();
        m_strLanguage = m_strLanguage.Trim();
        m_strTestUDID = m_strTestUDID.Trim();
        XboxDelegateAuthURL = XboxDelegateAuthURL.Trim();

        // Editor runs start in debug mode; a boolean __Internal_Debug__ in the config can still
        // override it below.
        if (Application.isEditor)
        {
            debug = true;
        }

		Common.Elite_Star_For_Share=5;
        // Read information from json file
        JsonData jdLoadTxt = null;
        string filepath = Application.dataPath + "/config.cfg";

        // With no config file, Awake returns here, which also skips the SameAsUserPlat copy and
        // the wake-up log below.
        if (!System.IO.File.Exists(filepath))
        {
            return;
        }

        var jsonFile = System.IO.File.Open(
            filepath, 
            System.IO.FileMode.Open);

        if (jsonFile == null)
            return;

        if (jsonFile.Length > 0)
        {
            byte[] byTxtData = new byte[jsonFile.Length];
            int readNum = jsonFile.Read(byTxtData, 0, byTxtData.Length);
            // The whole file is decoded as ASCII, so any byte above 127 turns into '?' before
            // LitJson parses it.
            string jsonContent = Encoding.ASCII.GetString(byTxtData);
            jdLoadTxt = JsonMapper.ToObject(jsonContent);
        }

        // Every key is optional; only keys present in the file replace the inspector values.
        if (jdLoadTxt!=null)
        {
            if (jdLoadTxt.Contains("Passport"))
                m_strPassPortLoginURL = jdLoadTxt["Passport"].ToString();
            if (jdLoadTxt.Contains("GameName"))
                m_strGameName = jdLoadTxt["GameName"].ToString();
            if (jdLoadTxt.Contains("Origin"))
                m_strOrigin = jdLoadTxt["Origin"].ToString();
            if (jdLoadTxt.Contains("Locale"))
                m_strLocale = jdLoadTxt["Locale"].ToString();
            if (jdLoadTxt.Contains("Language"))
                m_strLanguage = jdLoadTxt["Language"].ToString();

            if (jdLoadTxt.Contains("PlatKey"))
                m_strPlatAppKey = jdLoadTxt["PlatKey"].ToString();
            if (jdLoadTxt.Contains("PlatSecret"))
                m_strPlatAppSecret = jdLoadTxt["PlatSecret"].ToString();
            if (jdLoadTxt.Contains("PlatRedirect"))
                m_strPlatRedirectUrl = jdLoadTxt["PlatRedirect"].ToString();

            if (jdLoadTxt.Contains("SNSKey"))
                m_strSNSAppKey = jdLoadTxt["SNSKey"].ToString();
            if (jdLoadTxt.Contains("SNSSecret"))
                m_strSNSAppSecret = jdLoadTxt["SNSSecret"].ToString();
            if (jdLoadTxt.Contains("SNSRedirect"))
                m_strSNSRedirectUrl = jdLoadTxt["SNSRedirect"].ToString();

            if (jdLoadTxt.Contains("MapCount"))
                m_n32MapStageNum = int.Parse(jdLoadTxt["MapCount"].ToString());
            if (jdLoadTxt.Contains("PlayGroundUrl"))
                m_strPleasureGroundURL = jdLoadTxt["PlayGroundUrl"].ToString();
            // Only a real JSON boolean is applied; a quoted "true" is ignored and debug keeps its
            // earlier value.
            if (jdLoadTxt.Contains("__Internal_Debug__") && jdLoadTxt["__Internal_Debug__"].IsBoolean)
                debug = (bool)jdLoadTxt["__Internal_Debug__"];            
            if (jdLoadTxt.Contains("EncryptedKey"))
                m_strEncryptedKey = jdLoadTxt["EncryptedKey"].ToString();
        }

        // Runs after the config is read, so SNS settings copied from the platform use the config's
        // Plat values when the file has them.
        if (m_eSNSPlatform == SNSPlat.SameAsUserPlat)
        {
            m_strSNSAppKey = m_strPlatAppKey;
            m_strSNSAppSecret = m_strPlatAppSecret;
            m_strSNSRedirectUrl = m_strPlatRedirectUrl;
        }
        
        Debug.Log("======================================================================\n======================== GameClient has awaken " +
                  "=========================\n" +
                  "======================================================================\n");
			
	}

    void Start()
    {
        ZeroLogger.Init();
        Debug.Log("isPlaying");
        // ZeroLogger is set up even in edit mode; everything below runs only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        Application.targetFrameRate = 60;
        // Load loom
        Loom.Current.Init();

        // Init system
        AudioSystem.Instance.Init();
        LanguageSystem.Instance.Init();
        
        UserSettings.Init();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
        HTMLEngine.HtEngine.LogLevel = HTMLEngine.HtLogLevel.Error;
        HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());

        UserPassportData.Init();
        
        // UIRoot must be prior to window system.
        UISystem.Instance.Init();
        // Seeding from the cache makes HasNewVersion false until CheckVersion supplies the
        // server's number.
        HttpVersion = CachedHttpVersion;

        UISystem.Instance.topWindowLoadNavigation();

        // The SDK and passport server are only set up for English builds, or once the
        // PersonalConceal key exists in PlayerPrefs.
        if (m_strLanguage == "en" || PlayerPrefs.HasKey("PersonalConceal"))
        {
            PluginConnect.Instance.initSDK();
            PP.PassportServer.Init(m_strPassPortLoginURL, UDID, m_strClientType, m_strReleaseChannel, m_strGameName, m_strLocale);
        }

        // Update forwards OnUpdate to the UI only after this flag is set, which keeps the UI from
        // ticking before it is initialized.
        InitFinished = true;
        InitFinished = true;
    }

    void OnApplicationPause(bool bPaused)
    {
        // Nothing is done when pausing; the labels are refreshed on resume.
        if (bPaused)
            return;

        foreach (UILabel label in NGUITools.FindActive<UILabel>())
        {
            if (label.font == null)
                continue;

            UIFont font = label.font;

            // Follows the replacement chain to the font that actually renders, since only that
            // font knows whether it is dynamic.
            while (font.replacement != null)
                font = font.replacement;

            // Only labels with dynamic fonts are marked for rebuild on resume; bitmap-font labels
            // are left alone.
            if (font.isDynamic)
                label.MarkAsChanged();
        }
    }

    public bool InitFinished = false;

    public void OnUpgradeFinish()
    {
        m_bUpdating = false;
        // Saving the current server version makes HasNewVersion false until the server reports a
        // different number.
        CachedHttpVersion = HttpVersion;
    }

    public void GC(bool bReleaseAssetBundles = false)
    {
        m_fLastGCTime = Time.realtimeSinceStartup;
        // The managed heap is collected before UnloadUnusedAssets, so assets held only by freshly
        // freed objects can be unloaded in the same call.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (bReleaseAssetBundles)
        {
            ResourceSystem.Release();
        }
    }

    void Update()
    {
        // The back-quote key opens the GM tool only while debug is on.
        if (debug && Input.GetKeyDown(KeyCode.BackQuote))
        {
            GMTool.Toggle();
        }

        if (InitFinished)
        {
            UISystem.Instance.OnUpdate();
        }



        // Send order to server
        _intervalTime -= Time.deltaTime;
        // The countdown uses scaled frame time and restarts at the full interval without carrying
        // over any overshoot. For example, at 60 fps the flush happens about every 600 frames.
        if (_intervalTime <= 0)
        {
            _intervalTime = IntervalTime;
            Singleton<StoreController>.Instance.UpdatePendingOrderQueue();
        }
    }

    float _intervalTime = 10f;
    float IntervalTime = 10f;

    protected static IEnumerator DelayCall(System.Action cb, float delay)
    {
        // A zero delay still waits one frame, since yield null resumes on the next frame; other
        // delays use scaled time.
        if (delay == 0)
            yield return null;
        else
            yield return new WaitForSeconds(delay);

        cb();
    }

    protected static IEnumerator DelayCall(System.Action<int> cb, int ret, float delay)
    {
        if (delay == 0)
            yield return null;
        else
            yield return new WaitForSeconds(delay);

        cb(ret);
    }

    public System.Action NextTick(System.Action func)
    {
        return NextTick(func, 0);
    }

    /// <summary>
    /// Runs func later through a coroutine on this persistent object. A null func is ignored, and
    /// func is returned so the caller can keep a reference.
    /// </summary>
    public System.Action NextTick(System.Action func, float delay)
    {
        if (func != null)
            StartCoroutine(DelayCall(func, delay));
        return func;
    }

    public bool debug { get; protected set; }

    /// <summary>
    /// Undoes the session: tells the SDK, blocks update prompts by setting m_bUpdating, clears
    /// user, chat and guide state, and opens the login window.
    /// </summary>
    public void Logout()
    {
        PluginConnect.Instance.exitGameMes();

        m_bUpdating = true;
        if (isPassport)
        {
            UserPassportData.deletePassPort();
        }

        UserAntindulgence.Instance.Clear();
        UserData.Instance.Clear();
        ChatServer.Instance.StopWork();
        ChatServer.Instance.ClearChat();
        ChatUI.Clear();
        Singleton<GuideSystem>.Instance.Clear();
        UserSettings.cachedAccounts.Reload();

        Debug.Log("+++++ Log out and clear all status!!!");

        UISystem.Instance.CloseAllMessagebox(UILayer.ZOrder.Layer_MessageBox_Low);
        UISystem.Instance.CreateRootWindow("GUI/LoginRegister/LoginRegister", default(Color));
        
        // Runs last, after the session data and windows are released, and also releases asset
        // bundles.
        GC(true);
    }

    #region 版本控制
    public void CheckVersion(int version)
    {
        Instance.HttpVersion = version;

        // An editor force-update resets the cache to -1, so any non-negative server version counts
        // as new. For example, version 7 against -1 shows the prompt.
        if (Instance.EditorForceUpdate)
        {
            // For editor auto update case.
            Instance.EditorForceUpdate = false;
            Instance.CachedHttpVersion = -1;
            Instance.m_bForceUpdate = false;
        }

        // Check whether version is aviliable
        if (!Instance.m_bUpdating && Instance.HasNewVersion)
        {
            Instance.m_bUpdating = true;
            UserData.Instance.InBattle = false;
            
            UISystem.Instance.CreateMessageBox
                ("GUI/LoginRegister/UpdateMessagebox", 
                (UIMessageBox layer) => {  (layer as UpdateMessagebox).Init(false); });
        }
    }
    #endregion
}
