using AOT;
using System;
using UnityEngine;
using Steamworks;


//关于Steam平台的工具类
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    #region SteamLogincallback
    protected Callback<MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorizationResponse;
    protected Callback<GetAuthSessionTicketResponse_t> m_GetAuthSessionTicketResponse;
    #endregion
    #region SteamRelease
    private int cbMaxTicket;
    private uint pcbTicket = 0;
    private HAuthTicket token;
    private byte[] pTicket = new byte[1024];
    static private System.Text.StringBuilder token_string;
    static private bool isGetToken = false;
    #endregion
    protected static bool s_EverInitialized = false;

    private string steamID = null;

    private CGameID gameID;

    protected static SteamManager s_instance;
    /// <summary>
    /// Reuses a SteamManager already in the scene before creating one. Either way, the object
    /// survives scene loads.
    /// </summary>
    public static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(SteamManager)) as SteamManager;
                if (s_instance == null)
                {
                    GameObject obj = new GameObject();
                    s_instance = obj.AddComponent<SteamManager>();
                    s_instance.gameObject.name = "Unity_Steam_SDK";
                }
                DontDestroyOnLoad(s_instance.gameObject);
            }
            return s_instance;
        }
    }

    public static bool Initialized
    {
        get
        {
            return Instance.m_bInitialized;
        }
    }
    public string SteamID
    {
        get
        {
            return steamID;
        }
    }
    public CGameID GameID
    {
        get
        {
            return gameID;
        }
    }
    /// <summary>
    /// Stays null until GetAuthSessionTicketResponse reports success.
    /// </summary>
    public static System.Text.StringBuilder Token_string
    {
        get
        {
            if (isGetToken)
            {
                return token_string;
            }
            else
            {
                return null;
            }
        }
    }
    protected bool m_bInitialized = false;

    protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook = null;

    [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
    protected static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void InitOnPlayMode()
    {
        // Clears the statics at play-mode entry, so a session started without a domain reload does
        // not see the previous session's flag or instance.
        s_EverInitialized = false;
        s_instance = null;
    }
    protected virtual void Awake()
    {
        // Only one instance of SteamManager at a time!如果实例已经在场景中存在
        if (s_instance != null && s_instance != this)
        {
            // A second SteamManager removes itself here. OnDestroy then skips Shutdown because
            // s_instance is not this one.
            Destroy(base.gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInitialized)
        {
            // This is almost always an error.
            // The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
            // and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
            // You should never call Steamworks functions in OnDestroy, always prefer OnDisable if possible.
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        // We want our SteamManager Instance to persist across scenes.保证跨场景存活
        DontDestroyOnLoad(gameObject);

        if (!Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        if (!DllCheck.Test())
        {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }
        // Any game name other than the two below keeps this default.
        UInt32 appID = 2159860;
        if (GameClient.Instance.m_strGameName == "CARDNEW-STEAM-CHS")
        {
            appID = 2159860;//PP的appID
        }
        else if (GameClient.Instance.m_strGameName == "CARDNEW-STEAM-EN")
        {
            appID = 2391310;//PP的appID
        }
        //判断是否是steam启动
        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

            // See the Valve documentation for more information: https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
            if (SteamAPI.RestartAppIfNecessary(new AppId_t(appID)))
            {
                Debug.Log("[Steamworks.NET] Shutting down because RestartAppIfNecessary returned true. Steam will restart the application.");

                // m_bInitialized is still false here, so Update never runs callbacks and OnDestroy
                // never calls Shutdown.
                Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurrence of it.

            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
            return;
        }

        // steamID stays null whenever Init fails, so SteamID can be null.
        steamID = SteamUser.GetSteamID().ToString();

        gameID = new CGameID(SteamUtils.GetAppID());

        // The passport device ID is "steam_" followed by the decimal SteamID.
        PP.PassportServer.UDID_FOR_PP = "steam_" + steamID;
        //获取鉴权
        SteamUser.GetAuthSessionTicket(pTicket, pTicket.Length, out pcbTicket);

        // This is reached only after a successful Init. A later Awake on a new instance then
        // throws instead of initialising twice.
        s_EverInitialized = true;

        // This must run after m_bInitialized is true and s_instance is set, because OnInit returns
        // early unless SteamManager.Initialized.
        SteamStatsAndAchievements.Instance.OnInit();
    }
    protected virtual void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
            return;
        // The delegate is kept in a field so it is not garbage collected while native code holds
        // it. It is registered only once.
        if (m_SteamAPIWarningMessageHook == null)
        {
            // Set up our callback to recieve warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
    }
    private void Start()
    {
        if (Initialized)
        {
            // These are registered in Start, after the ticket request in Awake. Callbacks are only
            // dispatched from Update, which runs later, so the ticket response is not lost.
            m_MicroTxnAuthorizationResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(MicroTxnAuthorizationResponse);
            m_GetAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(GetAuthSessionTicketResponse);
        }
    }
    protected virtual void OnDestroy()
    {
        // Only the registered instance shuts down the Steam API.
        if (s_instance != this)
            return;

        s_instance = null;

        if (!m_bInitialized)
            return;

        SteamAPI.Shutdown();
    }
    /// <summary>
    /// unity脚本运行周期SteamAPI_RunCallbacks();
    /// </summary>
    protected virtual void Update()
    {
        if (!m_bInitialized)
            return;

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }

    private void MicroTxnAuthorizationResponse(MicroTxnAuthorizationResponse_t pCallback)
    {
        // 1 means the user approved the purchase in the Steam overlay. Any other value is treated
        // as a cancel.
        if (pCallback.m_bAuthorized == 1)
        {
            Debug.Log("支付成功");
            Debug.Log("steam支付订单号：" + pCallback.m_ulOrderID);
            Debug.Log("SteamAppID：" + pCallback.m_unAppID);

            PP.PassportPay.requestSteamPaySuccessToPassport(pCallback.m_unAppID, pCallback.m_ulOrderID, 0);
        }
        else
        {
            Debug.Log("支付取消");
        }
    }
    private void GetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            token = pCallback.m_hAuthTicket;
            // Trims the 1024-byte buffer to the real ticket length before encoding. Each byte
            // becomes two uppercase hex digits, so a 240-byte ticket gives a 480-character string.
            Array.Resize(ref pTicket, (int)pcbTicket);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var b in pTicket)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            // Token_string returns token_string only after this flag is set.
            isGetToken = true;
            token_string = sb;
        }
        else
        {
            Debug.Log("Steam_EResult错误代码" + pCallback.m_eResult.ToString());
        }

    }

    /// <summary>
    /// 判断是否是Steam游戏环境
    /// </summary>
    /// <returns></returns>
    public static bool IsSteamPlatform()
    {
        // Uses the same two game names that select the app ID in Awake.
        if (GameClient.Instance.m_strGameName == "CARDNEW-STEAM-CHS" || GameClient.Instance.m_strGameName == "CARDNEW-STEAM-EN")
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
