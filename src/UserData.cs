/*
 * Holds the signed-in player's session data in one long-lived Unity component and keeps it in step
 * with the game server. Each Request method sends a server call and names an OnAck handler. On
 * success the handler rebuilds the matching model object, then broadcasts a named message through
 * UISystem so open windows can refresh. Cards, CardGroup and Runes switch between the normal sets
 * and arena-king sets depending on useArenaKingCardGroups. Now extrapolates the last server time
 * with the real-time clock. The nested UserMapStageManager counts stage responses before
 * announcing that stages are loaded.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UserData : MonoBehaviour
{
    #region volley数据备份
    /// <summary>
    /// String ids stored in PlayerPrefs as a JSON array under the pID key; SavePomptIDArray writes
    /// them and ReadPomptIDArray loads them back.
    /// </summary>
    private List<string> _PomptIdList = new List<string>();

    public List<string> GetPomptIdList
    {
        get { return _PomptIdList; }
        // Assigning replaces the list reference, so SavePomptIDArray saves whichever list was
        // assigned last.
        set { _PomptIdList = value; }
    }

    /// <summary>
    /// Set by RequestBuyTime and read later by the Calculate*Cash methods when the player confirms,
    /// so a confirmation prices the value from the most recent RequestBuyTime call.
    /// </summary>
    private int m_n32CoolTime;
    private const string pID = "PomptIDArr";

    //保存PomptId
    public void SavePomptIDArray()
    {
        // Serialises the whole list, e.g. ["a","b"]. There is no PlayerPrefs.Save here, so the
        // value reaches disk only on a later Save (as in OnAckUserinfo) or when Unity saves prefs
        // on quit.
        string pomptId = JsonMapper.ToJson(_PomptIdList);
        PlayerPrefs.SetString(pID, pomptId);
    }

    //获取PomptId
    public bool ReadPomptIDArray()
    {
        // A missing key returns false and leaves the list untouched. A key holding an empty string
        // clears the list and still returns false.
        if (PlayerPrefs.HasKey(pID))
        {
            _PomptIdList.Clear();
            string pomptId = PlayerPrefs.GetString(pID);
            if (string.IsNullOrEmpty(pomptId))
            {
                return false;
            }
            // Swaps in a newly deserialised list, so a reference taken earlier from GetPomptIdList
            // still points at the old, now cleared list.
            _PomptIdList = JsonMapper.ToObject<List<string>>(pomptId);
            return true;
        }

        return false;
    }
    public string HarmoniousProp;
    public const string isHarmoniousProp = "HarmoniousProp";
    public bool isFirstUser; //新号
    public const string isFirstKey = "FirstAcitve";
    //读取道具
    public bool isHaveHarmoniousProp()
    {
        // GetString returns an empty string for a missing key, so an unset key gives false. Only
        // the exact value "1" counts as true, and HarmoniousProp is refreshed only in that case.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(isHarmoniousProp)))
        {
            return false;
        }
        else
        {
            if (PlayerPrefs.GetString(isHarmoniousProp) == "1")
            {
                HarmoniousProp = PlayerPrefs.GetString(isHarmoniousProp);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public bool isRequestSuccess;
    public string ActiveNum;
    public const string active = "Active";
    public string ExploreNum;
    public const string explore = "Explore";
    /// <summary>
    /// True only when both the Active and Explore prefs hold "1". Because &amp;&amp;
    /// short-circuits, isExploreNum (and so ExploreNum) runs only when isActiveNum succeeds.
    /// </summary>
    public bool isHarmoniousUser
    {
        get
        {
            if (isActiveNum() && isExploreNum())
                return true;

            return false;
        }
    }
    public bool isActiveNum()
    {
        // Same rule as isHaveHarmoniousProp: only "1" is true. ActiveNum is assigned only on true
        // and otherwise keeps its earlier value.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(active)))
        {
            return false;
        }
        else
        {
            if (PlayerPrefs.GetString(active) == "1")
            {
                ActiveNum = PlayerPrefs.GetString(active);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public bool isExploreNum()
    {
        // Mirrors isActiveNum for the Explore key; ExploreNum is updated only when the stored
        // value is "1".
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(explore)))
        {
            return false;
        }
        else
        {
            if (PlayerPrefs.GetString(explore) == "1")
            {
                ExploreNum = PlayerPrefs.GetString(explore);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Persisted as a JSON array under the StageIDArr key, with the same save and read rules as the
    /// pompt id list.
    /// </summary>
    private List<string> _BattleGuideList = new List<string>();

    public List<string> BattleGuideList
    {
        get { return _BattleGuideList; }
        set { _BattleGuideList = value; }
    }
    private const string stageID = "StageIDArr";

    //保存StageId
    public void SaveStageIDArray()
    {
        string stageId = JsonMapper.ToJson(_BattleGuideList);
        PlayerPrefs.SetString(stageID, stageId);
    }

    //获取StageId
    public bool ReadStageIDArray()
    {
        // Same outcomes as ReadPomptIDArray: a missing key gives false with no change, an empty
        // value clears and gives false, and otherwise the list reference is replaced.
        if (PlayerPrefs.HasKey(stageID))
        {
            _BattleGuideList.Clear();
            string stageId = PlayerPrefs.GetString(stageID);
            if (string.IsNullOrEmpty(stageId))
            {
                return false;
            }
            _BattleGuideList = JsonMapper.ToObject<List<string>>(stageId);
            return true;
        }

        return false;
    }
    #endregion
    /// <summary>
    /// Real-time reading taken when Now was last assigned; the Now getter adds the time elapsed
    /// since this reading.
    /// </summary>
    private float m_fRealTime;
    /// <summary>
    /// Textures keyed by file name; AddTexture keeps the first texture stored for a name.
    /// </summary>
    public Dictionary<string, Texture2D> m_objTextureData = new Dictionary<string, Texture2D>();

    public void AddTexture(string filename, Texture2D tex)
    {
        // The ContainsKey check makes duplicates a no-op, since Dictionary.Add would throw on an
        // existing key.
        if (!m_objTextureData.ContainsKey(filename))
            m_objTextureData.Add(filename, tex);
    }

    public Dictionary<string, Texture2D> m_objStoreBanner = new Dictionary<string, Texture2D>();

    public void AddStoreBanner(string filename, Texture2D tex)
    {
        if (!m_objStoreBanner.ContainsKey(filename))
            m_objStoreBanner.Add(filename, tex);
    }

    /// <summary>
    /// Stays at MinValue until Now is first assigned, so Now then returns MinValue plus the seconds
    /// since startup.
    /// </summary>
    private DateTime m_dtServerTime = DateTime.MinValue;
    public DateTime Now
    {
        // realtimeSinceStartup is in seconds and a tick is 100 ns, so the factor 10,000,000
        // converts seconds to ticks. Example: 2.5 s since the last set adds 25,000,000 ticks.
        // Resolution is limited by float precision.
        get { return m_dtServerTime + new TimeSpan((long)((Time.realtimeSinceStartup - m_fRealTime) * 10 * 1000 * 1000)); }
        set
        {
            // When the device language is Thai, 543 years are subtracted from the incoming value
            // before it is stored. 543 is the fixed offset between Buddhist Era and Gregorian year
            // numbers.
            if (Application.systemLanguage == SystemLanguage.Thai)
            {
                DateTime dataValue1 = new DateTime();
                dataValue1 = value;
                m_dtServerTime = dataValue1.AddYears(-543);
            }
            else
            {
                m_dtServerTime = value;
            }
            // Resets the baseline so that the elapsed term in the getter starts from zero at the
            // moment of assignment.
            m_fRealTime = Time.realtimeSinceStartup;
        }
    }
    public int Epoch
    {
        get
        {
            // Converts Now to UTC, subtracts a fixed tick offset and divides by 10,000,000 ticks
            // per second, giving whole seconds as an int. ToUniversalTime treats an
            // Unspecified-kind value as local time.
            DateTime dataValue1 = Now;
            dataValue1 = dataValue1.ToUniversalTime();
            return (int)((dataValue1.Ticks - 621355968000000000) / 10000000);
        }
    }

    public bool hasNewSignAward { get; set; }
    public string MyFaction { get; set; }
    public string MyCrossServerFaction { get; set; }

    /// <summary>
    /// Replaced by a new UserInfo on each successful user-info response and set to null by Clear.
    /// </summary>
    private UserInfo m_pobjUserInfo;

    public UserInfo Info { get { return m_pobjUserInfo; } }
    public string aacrole_token { get; set; }

    private bool isBandID = false;

    public bool IsBandID
    {
        get { return isBandID; }
        set { isBandID = value; }
    }

    private CrossServerInfo m_pobjCrossServerInfo;

    public CrossServerInfo CrossServer
    {
        get { return m_pobjCrossServerInfo; }
        set { m_pobjCrossServerInfo = value; }
    }

    /// <summary>
    /// Created in Awake, and only for the surviving singleton instance.
    /// </summary>
    public UserRanks Ranks { get; protected set; }

    private UserStages m_pobjUserStage;
    private UserStages m_pobjUserHardStage;
    private ThievesInfo m_pobjThievesInfo;
    private UserLegion m_pobjUserLegion;
    private UserPeakOfTheWar m_pobjUserPeakOfTheWar;

    private LegionList m_objLegions;

    private UserCardGroups m_pobjCardGroups;
    private UserCardGroups m_pobjArenakingCardGroups;

    private UserCards m_pobjCards;
    private UserCards m_pobjArenakingCards;

    private UserEquips m_pobjEquips;
    private List<AppellationInfo> m_appellation = new List<AppellationInfo>();
    private List<GraceFromGodInfo> m_cemp = new List<GraceFromGodInfo>();

    private UserRunes m_pobjRunes;
    private UserRunes m_pobjArenakingRunes;

    private SensitiveTable m_pobjSensitive;

    public UserStages Stages
    {
        get { return m_pobjUserStage; }
    }

    public UserStages HardStages
    {
        get { return m_pobjUserHardStage; }
    }

    public ThievesInfo Thieves
    {
        get { return m_pobjThievesInfo; }
    }

    public UserLegion Legion
    {
        get { return m_pobjUserLegion; }
        set
        {
            if (value == null)
            {
                m_pobjUserLegion = null;
                return;
            }
            m_pobjUserLegion = value;
        }
    }

    public UserPeakOfTheWar PeakOfTheWarData
    {
        get { return m_pobjUserPeakOfTheWar; }
        set
        {
            if (value == null)
            {
                m_pobjUserPeakOfTheWar = null;
                return;
            }
            m_pobjUserPeakOfTheWar = value;
        } }

    public LegionList Legions { get { return m_objLegions; } }

    /// <summary>
    /// When true, CardGroup, Cards and Runes return the arena-king sets built by
    /// setArenakingCardGroup, setArenakingCards and setArenakingRunes, instead of the player's own
    /// sets.
    /// </summary>
    public bool useArenaKingCardGroups { get; set; }

    public UserCardGroups CardGroup
    {
        get
        {
            if (!useArenaKingCardGroups)
                return m_pobjCardGroups;
            return ArenaKingCardGroup;
        }
    }
    public UserCardGroups ArenaKingCardGroup
    {
        get
        {
            return m_pobjArenakingCardGroups;
        }
    }

    public UserCards Cards
    {
        get
        {
            if (!useArenaKingCardGroups)
                return m_pobjCards;

            return ArenaKingCards;
        }
    }

    public UserCards ArenaKingCards
    {
        get
        {
            return m_pobjArenakingCards;
        }
    }

    public UserEquips Equips
    {
        get { return m_pobjEquips; }
        set { m_pobjEquips = value; }
    }

    public List<AppellationInfo> Appellation
    {
        get { return m_appellation; }
    }

    public List<GraceFromGodInfo> Cemp
    {
        get { return m_cemp; }
    }

    public UserRunes Runes
    {
        get
        {
            if (!useArenaKingCardGroups)
                return m_pobjRunes;
            return ArenaKingRunes;
        }
    }

    public UserRunes ArenaKingRunes
    {
        get
        {
            return m_pobjArenakingRunes;
        }
    }

    public SensitiveTable Sensitive
    {
        get { return m_pobjSensitive; }
        set { m_pobjSensitive = value; }
    }

    public Dictionary<string, string> m_objBattleGround = new Dictionary<string, string>();

    public void AddBattleGround(string groundkey, string id)
    {
        if (!m_objBattleGround.ContainsKey(groundkey))
            m_objBattleGround.Add(groundkey, id);
    }

    private UserFriends m_pobjFriends;
    public UserFriends Friends { get { return m_pobjFriends; } }

    private UserCardAlbum m_JsonDataCardAlbum;

    public UserCardAlbum CardAlbum
    {
        get { return m_JsonDataCardAlbum; }
    }

    private UserRuneAlbum m_JsonDataRuneAlbum;

    public UserRuneAlbum RuneAlbum
    {
        get { return m_JsonDataRuneAlbum; }
    }

    public void UpdateCard(string id, int level, int exp)
    {
        // Pushes the change into both the card groups and the card list so the two copies agree.
        // Only the normal sets are touched, never the arena-king ones. The null checks allow calls
        // before either has loaded.
        if (m_pobjCardGroups != null)
            m_pobjCardGroups.UpdateCard(id, level, exp);

        if (m_pobjCards != null)
            m_pobjCards.UpdateCard(id, level, exp);
    }

    public void UpdateCard(string id,string skillid)
    {
        if (m_pobjCardGroups != null)
            m_pobjCardGroups.UpdateCard(id, skillid);
         
        if (m_pobjCards != null)
            m_pobjCards.UpdateCard(id, skillid);
    }

    public void UpdateRune(string id, int level, int exp)
    {
        // Rune changes go to the card groups as well as the rune list, which keeps both copies in
        // step.
        if (m_pobjCardGroups != null)
            m_pobjCardGroups.UpdateRune(id, level, exp);

        if (m_pobjRunes != null)
            m_pobjRunes.UpdateRune(id, level, exp);
    }

    /// <summary>
    /// Seeded from the player level on the first user-info response after Clear, while they are
    /// still 0.
    /// </summary>
    public int m_n32TagLevel_Card;
    public int m_n32TagLevel_Rune;

    /// <summary>
    /// Stops StartRequestUserInfo from scheduling the repeating requests twice; Clear resets it.
    /// </summary>
    private bool m_bInRepeating = false;

    private static UserData _instance;
    public bool InBattle { get; set; }

    void Awake()
    {
        // The Instance getter adopts the first UserData it finds, so any other copy that wakes
        // later destroys its own GameObject and returns before creating Ranks.
        if (this != Instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Ranks = new UserRanks();
    }

    public static UserData Instance
    {
        get
        {
            if (_instance == null)
            {
                // Lazily finds an existing component or creates a new GameObject for one. It then
                // renames the object and marks it DontDestroyOnLoad so it survives scene changes.
                _instance = FindObjectOfType(typeof(UserData)) as UserData;

                if (_instance == null)
                {
                    var dataObj = new GameObject();
                    _instance = dataObj.AddComponent<UserData>();
                }
                _instance.gameObject.name = "UserData";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }    

    public void StartRequestUserInfo()
    {
        if (m_bInRepeating)
            return;

        m_bInRepeating = true;
        // Both methods first run after 300 seconds and then repeat every 300 seconds. They are
        // invoked by name strings, so renaming RequestUserInfo or RequestUserRanks silently stops
        // the refresh.
        InvokeRepeating("RequestUserInfo", 5 * 60, 5 * 60);
        InvokeRepeating("RequestUserRanks", 5 * 60, 5 * 60);
    }

    public event Action m_envGetUserInfo;

    void Update()
    {
        // Polls the Dirty flag once per frame and calls Broadcast on the current user info when it
        // is set.
        if (Instance.Info != null && Instance.Info.Dirty)
            Instance.Info.Broadcast();
    }

    public void RequestUserInfo()
    {
        WWWForm form = new WWWForm();
        form.AddField("hallOpen", "true");
        // OnAckUserinfo handles the reply.
        GameServer.Instance.Request("user.php?do=GetUserinfo", form, OnAckUserinfo);
    }

    public void RequestUserActivity()
    {
        UserActivity.Instance.isCreate = false;
        UserActivity.Instance.init();
    }

    public void RequestUserRanks()
    {
        // The callback forwards the raw response to the UI whether or not the request succeeded.
        Ranks.Request(delegate (GameServer.Response ret)
        {
            UISystem.Instance.BroadcastMessage("OnGetUserRanks", ret);
        });
    }

    public void RequestUserStage()
    {
        // Together these send three requests (one common, two hard), and each reply calls
        // UserMapStageManager.Active. OnStageLoaded fires on the third reply, so both calls are
        // needed for a full load.
        RequestUserCommonStage();
        RequestUserHardStage();
    }

    public void RequestUserCommonStage()
    {
        // Resets the response counter. RequestUserHardStage does not reset it, so calling that
        // method alone continues from the previous count.
        UserMapStageManager.Reset();
        GameServer.Instance.Request("mapstage.php?do=GetUserMapStages", null, delegate (GameServer.Response ret)
        {
            if (ret.Success)
            {
                m_pobjUserStage = new UserStages(ret.Data);
            }
            UserMapStageManager.Active(ret.Success, ret);
        });
    }

    public void RequestUserHardStage()
    {
        GameServer.Instance.Request("mapstagehard.php?do=GetMapHardState", null, delegate (GameServer.Response ret)
        {
            if (ret.Success)
            {
                // Rebuilds the per-map hard-mode table that IsMapNightmare reads.
                UserData.UserMapStageManager.CreateStatus(ret.Data);
            }
            UserMapStageManager.Active(ret.Success, ret);
            // Nested inside the first callback, so the hard stage list is requested only after the
            // map state reply has been processed.
            GameServer.Instance.Request("mapstagehard.php?do=GetUserMapStages", null, delegate (GameServer.Response ret1)
            {
                if (ret1.Success)
                    m_pobjUserHardStage = new UserStages(ret1.Data);
                UserMapStageManager.Active(ret1.Success, ret);
            });
        });
    }

    public void updateMapHardState(Action cb = null)
    {
        // Refreshes only the map status table; it does not touch the stage counter. The optional
        // callback runs whether or not the request succeeded.
        GameServer.Instance.Request("mapstagehard.php?do=GetMapHardState", null, delegate (GameServer.Response ret)
        {
            if (ret.Success)
            {
                UserData.UserMapStageManager.CreateStatus(ret.Data);
            }
            if (cb != null)
                cb();
        });
    }

    public void RequestThieves()
    {
        GameServer.Instance.Request("arena.php?do=GetThieves", null, OnAckThieves);
    }

    public void RequestLegion()
    {
        GameServer.Instance.Request("legion.php?do=GetUserLegion", null, OnAckUserLegion);
    }


    public void RequestUserCardGroup()
    {
        GameServer.Instance.Request("card.php?do=GetCardGroup", null, OnAckUserCardGroup);
    }

    public void RequestUserCards()
    {
        GameServer.Instance.Request("card.php?do=GetUserCards", null, OnAckUserCards);
    }

    public void RequestUserEquip()
    {
        GameServer.Instance.Request("equip.php?do=UserEquip", null, OnAckUserEquip);
    }

    public void RequestUserRunes()
    {
        GameServer.Instance.Request("rune.php?do=GetUserRunes", null, OnAckUserRunes);
    }

    public void RequestFriendList()
    {
        GameServer.Instance.Request("friend.php?do=GetFriends", null, OnAckUserFriends);
    }

    public void RequestUserCardAlbum()
    {
        GameServer.Instance.Request("card.php?do=GetUserCardIds", null, OnAckUserCardAlbum);
    }

    public void RequestUserRuneAlbum()
    {
        GameServer.Instance.Request("rune.php?do=GetUserRuneIds", null, OnAckUserRuneAlbum);
    }

    public void RequestAppellation()
    {
        GameServer.Instance.Request("user.php?do=GetGlory", null, OnAckAppellation);
    }

    public void RequestSensitive()
    {
        WWWForm form = new WWWForm();
        Debug.LogWarning("WordDataMD5" + PlayerPrefs.GetString("WordDataMD5"));
        // Sends back the MD5 saved by OnSensitive, or an empty string before the first successful
        // response.
        form.AddField("key_md5", PlayerPrefs.GetString("WordDataMD5"));
        GameServer.Instance.Request("Sensitive.php?do=GetMinGanCi", form, OnSensitive);
    }

    private string update = "";

    public void RequestCamp()
    {
        GameServer.Instance.Request("GodGrace.php?do=GodGraceCamps", null, OnAckCamp);
    }

    public void BattleGroundInfo()
    {
        WWWForm mForm = new WWWForm();
        GameServer.Instance.Request("FightScenes.php?do=Default", mForm, OnBattleBGData);
    }

    public void BattleGuideInfo()
    {
        WWWForm mForm = new WWWForm();
        GameServer.Instance.Request("mapstage.php?do=GetMapFightInfos", mForm, OnBattleGuideData);
    }

    public void RequestLegionList()
    {
        WWWForm form = new WWWForm();
        // Start is the zero-based offset of the current page. Example: page 3 with 10 per page
        // sends Start 20 and Amount 10.
        form.AddField("Start", ((Singleton<LegionsOp>.Instance.m_n32CurListPage - 1) * Singleton<LegionsOp>.Instance.m_n32GetAmount).ToString());
        form.AddField("Amount", Singleton<LegionsOp>.Instance.m_n32GetAmount.ToString());
        GameServer.Instance.Request("legion.php?do=GetLegions", form, OnAckLegionList);
    }

    public void RequestBuyTime(ECoolTimeType type, int time)
    {
        // Stored for the later confirm handler, which recomputes the price from this value at the
        // moment the player agrees.
        m_n32CoolTime = time;
        var paramList = new string[1];
        System.Action<Int32> input = null;
        // For a type outside the four cases, input and paramList[0] stay null.
        switch (type)
        {
            case ECoolTimeType.ThievesTime:
                input = OnConfirmBuyThievesTime;
                paramList[0] = CalculateThievesCash();
                break;
            case ECoolTimeType.BossTime:
                input = OnConfirmBuyBossTime;
                paramList[0] = CalculateBossCash();
                break;
            case ECoolTimeType.FreeBattle:
                input = OnConfirmBuyFreeBattleTime;
                paramList[0] = CalculateFreeBattleCash();
                break;
            case ECoolTimeType.RankBattle:
                input = OnConfirmBuyRankBattleTime;
                paramList[0] = CalculateRankBattleCash();
                break;
        }
        // Console mode uses the generic agree/cancel box with the callback chosen above. Otherwise
        // the recharge box prefab is created, and the callback is set again inside its creation
        // callback.
        if (GameClient.Instance.ConsoleMode)
        {
            GeneralMessageBoxController.Pop("clearCoolTime", paramList, GeneralMessageBoxController.Style.AgreeCancel, input);
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate (UIMessageBox layer)
        {
            var br = layer.GetComponent<AgreeCancelRechargeBox>();
            switch (type)
            {
                case ECoolTimeType.ThievesTime:
                    br.SetCallback(OnConfirmBuyThievesTime);
                    break;
                case ECoolTimeType.BossTime:
                    br.SetCallback(OnConfirmBuyBossTime);
                    break;
                case ECoolTimeType.FreeBattle:
                    br.SetCallback(OnConfirmBuyFreeBattleTime);
                    break;
                case ECoolTimeType.RankBattle:
                    br.SetCallback(OnConfirmBuyRankBattleTime);
                    break;
            }
            // paramList[0] carries the computed price that fills the clearCoolTime message.
            br.Init("clearCoolTime", paramList);
        });
    }

    void OnAckLegionList(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // The legion list is replaced only on success, but the broadcast below goes out either
            // way.
            m_objLegions = new LegionList(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetLegionList", ret);
    }

    void OnBattleBGData(GameServer.Response res)
    {
    }
    public LitJson.JsonData BattleGUideDate;
    void OnBattleGuideData(GameServer.Response res)
    {
        if (res.Success)
        {
            // Keeps only the Infos node of the reply, and only on success.
            BattleGUideDate = res.Data["Infos"];
        }
    }

    void OnAckUserinfo(GameServer.Response ret)
    {
        // While InBattle is true, the whole response is dropped: no data update, broadcast or
        // callbacks.
        if (InBattle)
            return;

        if (ret.Success)
        {
            if (ret.verifyTime)
                Instance.Now = ret.ServerTime;
            // The previous info is kept so a level change and the sign-award check can compare old
            // and new values.
            UserInfo oldInfo = m_pobjUserInfo;
            m_pobjUserInfo = new UserInfo(ret.Data);
            Debug.Log("您的UID========================================================" + ret.Data["Uid"]);

            if (oldInfo != null && oldInfo.Level != Info.Level)
            {
                string upgradeData = "Lvup_" + (Info.LeaderShip - oldInfo.LeaderShip) + "_" + (Info.HP - oldInfo.HP);
                if (Info.FriendCountMax > oldInfo.FriendCountMax)
                {
                    upgradeData = upgradeData + "_" + (Info.FriendCountMax - oldInfo.FriendCountMax);
                }

                NoticeUI.Create("恭喜您升到了$0级", new string[] { Info.Level.ToString() });
                // If a bonus display is on screen, the level-up guide event waits until it
                // finishes; otherwise it fires at once. Each deferred level-up adds another
                // handler to onShowFinished.
                if (BonusShow.isShowing)
                {
                    BonusShow.onShowFinished += () =>
                    {
                        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.UserLevelUP);
                    };
                }
                else
                {
                    Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.UserLevelUP);
                }
                PluginConnect.Instance.LevelUp();
                SteamStatsAndAchievements.Instance.CheckUnLockAchievementForAchievementsLevel(Info.Level);
            }

            // oldInfo is null on the first load after Clear.
            hasNewSignAward = UserSignAwardDataController.CheckSignAward(oldInfo);

            // Keys are prefixed with the UID so each account keeps its own values; the stored
            // timestamp is the device's local time.
            PlayerPrefs.SetString(m_pobjUserInfo.UID + "_LastGetUserInfo", System.DateTime.Now.ToString());
            PlayerPrefs.SetString(m_pobjUserInfo.UID + "LoginTimes", Info.LoginTimes.ToString());
            PlayerPrefs.Save();

            if (m_n32TagLevel_Card == 0)
            {
                m_n32TagLevel_Card = Info.Level;
                m_n32TagLevel_Rune = Info.Level;
            }

            // Copies the server's default group into the loaded card groups. OnAckUserCardGroup
            // does the reverse copy, so the result is the same whichever response arrives first.
            if (Instance.CardGroup != null)
            {
                Instance.CardGroup.DefaultGroup = Instance.Info.DefaultGroup;
            }

            if (ret.Data.Contains("gscode"))
            {
                // bool.Parse accepts only "True" or "False" (case-insensitive) and throws on
                // anything else.
                PlayerInfo.isShowGSCode = bool.Parse(ret.Data["gscode"].ToString());
            }
        }
        // Sent even when the request failed, so listeners must check the response themselves.
        UISystem.Instance.BroadcastMessage("OnGetUserInfo", ret);

        if (Info != null)
        {
            // Info may still be from an earlier successful response if this one failed.
            Info.ConsectiveDay(Instance.Now);
        }

        if (m_envGetUserInfo != null)
            m_envGetUserInfo();

        // The card group window is refreshed directly, in addition to the broadcast.
        if (UISystem.Instance.FindWindow<UICardGroup>())
        {
            UISystem.Instance.FindWindow<UICardGroup>().m_UICardUserInfo.updateUserInfo();
        }
    }

    /// <summary>
    /// only for battle to update.
    /// </summary>
    /// <param name="ret">Ret.</param>
    public void UpdateThieves(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjThievesInfo = new ThievesInfo(ret.Data);
        }
    }

    void OnAckThieves(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjThievesInfo = new ThievesInfo(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetThieves", ret);
    }

    void OnUpDateMapHardState(GameServer.Response ret)
    {
        if (ret.Success)
        {
            UserData.UserMapStageManager.CreateStatus(ret.Data);
        }
    }


    void OnAckUserLegion(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjUserLegion = new UserLegion(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserLegion", ret);
    }
    public int ContractOpenNum
    {
        // ConCardLimit maps "1".."n" to unlock levels, read in key order. The result is the last
        // position whose level the player has reached. Example: {1:10, 2:20, 3:30} at level 25
        // gives 2; below level 10 it gives 0.
        get
        {
            int index = 0;
            int CurLevel = Instance.Info.Level;
            for (int i = 1; i <= ConCardLimit.Count; i++)
            {
                int unlockLevel = int.Parse(ConCardLimit[i.ToString()].ToString());
                if (CurLevel < unlockLevel)
                {
                    break;
                }
                else
                {
                    index = i;
                }
            }
            return index;
        }
    }

    public int ContractOpenNextLevel
    {
        // Returns the next unlock level above the player. With {1:10, 2:20, 3:30}: level 5 gives
        // 10, level 25 gives 30, and level 20 (exactly entry 2) gives entry 3's 30. At or past the
        // last level the loop ends without a match and 1 is returned.
        get
        {
            int index = 1;
            int CurLevel = Instance.Info.Level;
            for (int i = 1; i <= ConCardLimit.Count; i++)
            {
                int unlockLevel = int.Parse(ConCardLimit[i.ToString()].ToString());
                if (unlockLevel == CurLevel && i < ConCardLimit.Count)
                {
                    index = int.Parse(ConCardLimit[(i + 1).ToString()].ToString());
                    break;
                }
                else if (unlockLevel > CurLevel)
                {
                    index = unlockLevel;
                    break;
                }
            }
            return index;
        }
    }

    /// <summary>
    /// Replaced only by a card group response whose ConCardLimit has entries, so earlier limits
    /// stay in place otherwise.
    /// </summary>
    JsonData ConCardLimit = new JsonData();

    void OnAckUserCardGroup(GameServer.Response ret)
    {
        if (ret.Success)
        {
            JsonData mData = ret.Data;
            if (mData.Contains("ConCardLimit"))
            {
                if (mData["ConCardLimit"].Count > 0)
                {
                    ConCardLimit = mData["ConCardLimit"];
                }
            }
            m_pobjCardGroups = new UserCardGroups(ret.Data);

            // Needs Info from OnAckUserinfo; if that has not arrived yet, OnAckUserinfo performs
            // the same copy later.
            if (Instance.Info != null)
            {
                Instance.CardGroup.DefaultGroup = Instance.Info.DefaultGroup;
            }
        }

        UISystem.Instance.BroadcastMessage("OnGetUserCardGroup", ret);
    }

    void OnAckUserCards(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjCards = new UserCards(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserCards", ret);
    }

    void OnAckUserEquip(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Reads from Body["info"] rather than Data. Unlike the other handlers, it broadcasts
            // only on success.
            m_pobjEquips = new UserEquips(ret.Body["info"]);
            UISystem.Instance.BroadcastMessage("OnGetUserEquips", ret);
        }
    }

    void OnAckAppellation(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // The list is cleared and rebuilt only on success; a failed request keeps the previous
            // entries.
            m_appellation.Clear();
            for (int i = 0; i < ret.Data.Count; ++i)
                m_appellation.Add(new AppellationInfo(ret.Data[i]));
        }
    }

    void OnAckCamp(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Rebuilt from the response array on success; a failed request keeps the previous
            // entries, which FindForID searches.
            m_cemp.Clear();
            for (int i = 0; i < ret.Data.Count; ++i)
                m_cemp.Add(new GraceFromGodInfo(ret.Data[i]));
        }
    }

    public GraceFromGodInfo FindForID(string cempid)
    {
        // Returns null when no entry has the given id.
        return m_cemp.Find(gracefromGodinfo => gracefromGodinfo.Id == cempid);
    }
    void OnAckUserRunes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjRunes = new UserRunes(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserRunes", ret);
    }

    void OnAckUserFriends(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjFriends = new UserFriends(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserFriends", ret);
        UISystem.Instance.BroadcastMessage("OnRequestFriendList", ret);
    }

    void OnAckUserCardAlbum(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_JsonDataCardAlbum = new UserCardAlbum(ret.Data["CardIds"]);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserCardAlbum", ret);
    }

    void OnAckUserRuneAlbum(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_JsonDataRuneAlbum = new UserRuneAlbum(ret.Data["RuneIds"]);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserRuneAlbum", ret);
    }

    string CalculateThievesCash()
    {
        // Rounds the cool time up to whole blocks of 600 and charges 5 per block. Example: 1300
        // gives 2 full blocks plus a remainder, so 3 blocks cost 15.
        return ((m_n32CoolTime / 600 + (m_n32CoolTime % 600 > 0 ? 1 : 0)) * 5).ToString();
    }

    void OnConfirmBuyThievesTime(int ret)
    {
        // Only the value 1 (agree) sends the purchase; any other value does nothing. The price is
        // recomputed from the current m_n32CoolTime.
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("Cash", CalculateThievesCash());
            GameServer.Instance.Request("arena.php?do=BuyThievesTime", form, OnAckBuyThievesTime);
        }
    }
    public void OnSensitive(GameServer.Response ret)
    {
        if (ret.Success)
        {
            Debug.LogWarning("Success - "+ret.Data.ToString());
            // The first response, when no WordDataType key exists yet, stores type, MD5 and words
            // unconditionally and leaves isRequestSuccess unchanged. Later responses update the
            // stored words only when Type is "2" and WordInfo is not "False". Type "2" with
            // "False" leaves the flag as it was, and any other type sets it false.
            if (PlayerPrefs.HasKey("WordDataType"))
            {
                Debug.LogWarning("have");
                if (ret.Data["Type"].ToString() == "2")
                {
                    if (ret.Data["WordInfo"].ToString() != "False")
                    {
                        // ToJson stores the value as JSON text, so a string MD5 is saved with its
                        // quotes, and RequestSensitive sends it back in that form.
                        PlayerPrefs.SetString("WordDataMD5", ret.Data["WordInfo"]["md5"].ToJson());
                        PlayerPrefs.SetString("WordData", ret.Data["WordInfo"]["words"].ToJson());
                        Debug.LogWarning("WordDataMD5" + PlayerPrefs.GetString("WordDataMD5"));
                        isRequestSuccess = true;
                    }
                }
                else
                {
                    isRequestSuccess = false;
                }
            }
            else
            {
                Debug.LogWarning("nothing");
                PlayerPrefs.SetString("WordDataType", ret.Data["Type"].ToJson());
                PlayerPrefs.SetString("WordDataMD5", ret.Data["WordInfo"]["md5"].ToJson());
                PlayerPrefs.SetString("WordData", ret.Data["WordInfo"]["words"].ToJson());
                Debug.LogWarning("words"+ ret.Data["WordInfo"]["words"].ToJson());
            }

            LanguageSystem.Instance.Sensitive.init(isRequestSuccess);
        }
    }
    void OnAckBuyThievesTime(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Deducts the amount the server reports, not the locally calculated price, from the
            // cached cash.
            Instance.Info.Cash -= int.Parse(ret.Data["Cash"].ToString());
        }

        UISystem.Instance.BroadcastMessage("OnBuyThievesTime", ret);
    }

    string CalculateBossCash()
    {
        // Rounds up to whole blocks of 60 and charges 10 per block. Example: 125 gives 2 blocks
        // plus a remainder, so 3 blocks cost 30.
        return ((m_n32CoolTime / 60 + (m_n32CoolTime % 60 > 0 ? 1 : 0)) * 10).ToString();
    }

    void OnConfirmBuyBossTime(int ret)
    {
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("Cash", CalculateBossCash());
            GameServer.Instance.Request("boss.php?do=BuyTime", form, OnAckBuyBossTime);
        }
    }

    void OnAckBuyBossTime(GameServer.Response ret)
    {
        if (ret.Success)
        {
            Instance.Info.Cash -= int.Parse(ret.Data["Cash"].ToString());
        }

        UISystem.Instance.BroadcastMessage("OnBuyBossTime", ret);
    }

    string CalculateFreeBattleCash()
    {
        // Same 60-unit rounding as the boss price at 5 per block. Example: 125 gives 3 blocks,
        // costing 15.
        return ((m_n32CoolTime / 60 + (m_n32CoolTime % 60 > 0 ? 1 : 0)) * 5).ToString();
    }

    void OnConfirmBuyFreeBattleTime(int ret)
    {
        if (ret == 1)
        {
            // Unlike the thieves and boss purchases, no Cash field is sent, and the reply does not
            // adjust the cached cash.
            GameServer.Instance.Request("arena.php?do=BuyFreeTime", null, OnAckBuyFreeBattleTime);
        }
    }

    void OnAckBuyFreeBattleTime(GameServer.Response res)
    {
        UISystem.Instance.BroadcastMessage("OnBuyFreeBattleTime", res);
    }

    string CalculateRankBattleCash()
    {
        // The * 1 binds to the remainder term, so the result is simply the cool time rounded up to
        // blocks of 60. Example: 125 gives 2 + 1 = 3.
        return (m_n32CoolTime / 60 + (m_n32CoolTime % 60 > 0 ? 1 : 0) * 1).ToString();
    }

    void OnConfirmBuyRankBattleTime(int ret)
    {
        if (ret == 1)
        {
            // Sends no Cash field; OnAckBuyRankBattleTime only broadcasts the reply.
            GameServer.Instance.Request("arena.php?do=BuyTime", null, OnAckBuyRankBattleTime);
        }
    }
    void OnAckBuyRankBattleTime(GameServer.Response res)
    {
        UISystem.Instance.BroadcastMessage("OnBuyRankBattleTime", res);
    }

    public void Clear()
    {
        // Stops the five-minute refresh started by StartRequestUserInfo, so it can be started
        // again for the next login.
        CancelInvoke("RequestUserInfo");
        CancelInvoke("RequestUserRanks");

        m_bInRepeating = false;
        // Only the fields reset here are cleared. Others, such as HardStages, Equips, the albums
        // and the arena-king sets, keep their values until a later response overwrites them.
        m_pobjUserInfo = null;
        m_pobjUserStage = null;
        m_pobjThievesInfo = null;
        m_pobjUserLegion = null;
        m_pobjUserPeakOfTheWar = null;
        m_objLegions = null;
        m_pobjCardGroups = null;
        m_pobjCards = null;
        m_pobjRunes = null;
        m_pobjFriends = null;

        InBattle = false;
        isBandID = false;

        m_n32TagLevel_Card = 0;
        m_n32TagLevel_Rune = 0;

        // Resets legion list paging to page 1 with 10 entries per page, which RequestLegionList
        // uses for its offset.
        Singleton<LegionsOp>.Instance.m_n32CurListPage = 1;
        Singleton<LegionsOp>.Instance.m_n32GetAmount = 10;

        MyFaction = "";
    }

    /// <summary>
    /// set the card group data for arena king
    /// </summary>
    /// <param name="defGroup"></param>
    /// <param name="cardData">Card data.</param>
    public void setArenakingCardGroup(string defGroup, JsonData cardData)
    {
        m_pobjArenakingCardGroups = new UserCardGroups(defGroup, cardData);
    }

    /// <summary>
    /// set the card data for arena king
    /// </summary>
    /// <param name="cardData">Card data.</param>
    public void setArenakingCards(JsonData cardData)
    {
        // cardData must be keyed "1".."Count". Each card gets its position as the user-card id,
        // and all other constructor arguments except the card id and NewSkill are fixed.
        m_pobjArenakingCards = new UserCards();
        for (int i = 0; i < cardData.Count; i++)
        {
            JsonData cardJson = cardData[(i + 1).ToString()];
            string skillString = "";
            if (cardJson.Contains("NewSkill"))
            {
                skillString = cardJson["NewSkill"].ToString();
            }
            UserCardInfo UserCardInfo = new UserCardInfo((i + 1).ToString(), cardJson["CardId"].ToString(), 15, true, skillString, 0, 0, 0, 0, 0, null, 0, 0, null, null, null, null,0);
            m_pobjArenakingCards.addCardInfo(UserCardInfo);
        }

    }

    /// <summary>
    /// set the rune data for arena king
    /// </summary>
    /// <param name="ids">String format:"183_32_2_53".</param>
    public void setArenakingRunes(string ids)
    {
        // A new empty set is created even for null or empty input, so the previous arena-king
        // runes are always discarded.
        m_pobjArenakingRunes = new UserRunes();
        if (string.IsNullOrEmpty(ids))
            return;

        // Example: "183_32" yields two runes, with each id used for both of the first two
        // constructor arguments.
        string[] runeIdarray = ids.Split('_');
        for (int i = 0; i < runeIdarray.Length; i++)
        {
            UserRuneInfo UserCardInfo = new UserRuneInfo(runeIdarray[i], runeIdarray[i], 4);
            m_pobjArenakingRunes.addRuneInfo(UserCardInfo);

        }
    }

    public enum ECoolTimeType
    {
        ThievesTime,
        BossTime,
        FreeBattle,
        RankBattle,
    }

    public static class UserMapStageManager
    {
        /// <summary>
        /// Per-map values parsed from the GetMapHardState reply.
        /// </summary>
        public struct Status
        {
            public int UpgradeCost;
            public bool HardMode;
            public bool CanUpgrade;
            public Status(bool mode, int cost, bool pass)
            {
                HardMode = mode;
                UpgradeCost = cost;
                CanUpgrade = pass;
            }
        }

        /// <summary>
        /// Stays null until CreateStatus runs. IsMapNightmare tolerates null, but UpgradeMapCost
        /// and MapCanUpgrade read it directly, so they need CreateStatus to have run first.
        /// </summary>
        static Dictionary<string, Status> m_pobjUserMapStatus;

        public static void CreateStatus(LitJson.JsonData statusData)
        {
            // Each call replaces the whole table. A repeated MapStageId in one response would make
            // Dictionary.Add throw.
            m_pobjUserMapStatus = new Dictionary<string, Status>();
            if (statusData == null)
                return;
            var maxCount = statusData.Count;
            for (var i = 0; i < maxCount; i++)
            {
                // Status "1" means hard mode, Pass "1" means the map can be upgraded, and Coin
                // must parse as an int.
                m_pobjUserMapStatus.Add(statusData[i]["MapStageId"].ToString(), new Status(statusData[i]["Status"].ToString() == "1", int.Parse(statusData[i]["Coin"].ToString()), statusData[i]["Pass"].ToString() == "1"));
            }
        }

        public static UserStage GetStage(string stageID)
        {
            // Looks up the stage's map, then reads from the hard or the normal stage set depending
            // on that map's mode. An unknown stage id returns null.
            var stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
            if (null == stageData)
                return null;
            if (IsMapNightmare(stageData.MapID))
            {
                return UserData.Instance.HardStages.GetStage(stageID);
            }

            return UserData.Instance.Stages.GetStage(stageID);
        }

        public static UserMap GetMap(string mapID)
        {
            if (IsMapNightmare(mapID))
            {
                return UserData.Instance.HardStages.GetMap(mapID);
            }
            return UserData.Instance.Stages.GetMap(mapID);
        }

        public static bool IsStageActive(string stageID)
        {
            var stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
            if (null == stageData)
                return false;
            if (IsMapNightmare(stageData.MapID))
            {
                return UserData.Instance.HardStages.IsHardStageActive(stageID);
            }
            return UserData.Instance.Stages.IsStageActive(stageID);
        }

        public static bool IsMapNightmare(string mapID)
        {
            // Before CreateStatus every map counts as normal. Afterwards, maps missing from the
            // table fall back to the player info's own hard-map check.
            if (null == m_pobjUserMapStatus) return false;
            if (m_pobjUserMapStatus.ContainsKey(mapID))
                return m_pobjUserMapStatus[mapID].HardMode;
            else
                return UserData.Instance.Info.IsHardMap(mapID);
        }

        public static bool IsStageNightmare(string stageID)
        {
            var stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
            if (null == stageData)
                return false;
            return IsMapNightmare(stageData.MapID);
        }

        public static int UpgradeMapCost(string mapID)
        {
            if (m_pobjUserMapStatus.ContainsKey(mapID))
            {
                return m_pobjUserMapStatus[mapID].UpgradeCost;
            }
            else
            {
                DebugLog.LogError("Connot Find Status of Map2: " + mapID);
                // Unknown maps get a negative sentinel instead of an exception, so callers must
                // check the result before using it as a cost.
                return -10086;
            }
        }

        public static bool MapCanUpgrade(string mapID)
        {
            if (m_pobjUserMapStatus.ContainsKey(mapID))
            {
                return m_pobjUserMapStatus[mapID].CanUpgrade;
            }
            else
            {
                DebugLog.LogError("Connot Find Status of Map3: " + mapID);
                return false;
            }
        }

        public static bool Prepared()
        {
            // True only after the status table and both stage sets have loaded, i.e. after all
            // three stage responses succeeded at least once.
            return null != m_pobjUserMapStatus && null != UserData.Instance.Stages && null != UserData.Instance.HardStages;
        }

        static int m_nGetRequestCounter = 0;
        static bool m_bSuccess = true;

        public static void Active(bool success, GameServer.Response ret)
        {
            // Any failure latches m_bSuccess to false until Reset.
            if (!success)
                m_bSuccess = false;
			
            // Fires on the third call and on every later one until Reset. Example: common ok, hard
            // state failed, hard stages ok gives OnStageLoaded(false) on the third call.
            if (++m_nGetRequestCounter > 2)
            {
                UISystem.Instance.BroadcastMessage("OnStageLoaded", m_bSuccess);
                UISystem.Instance.BroadcastMessage("OnRequestUserStage", ret);
            }
        }

        public static void Reset()
        {
            // Called at the start of RequestUserCommonStage so each full stage load counts from
            // zero again.
            m_nGetRequestCounter = 0;
            m_bSuccess = true;
        }
    }
}
