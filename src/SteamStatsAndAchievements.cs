/*
 * Tracks Steam achievements and stats for map stars, handbook progress and player level.
 * SteamManager.Awake calls OnInit once SteamAPI.Init succeeds. OnInit registers Steam callbacks,
 * requests the player's current stats and fills four static dictionaries keyed by enum member
 * names. When Steam answers, OnUserStatsReceived copies the stored achieved flags and stat values
 * into those entries. Game code calls the three Check methods: each pushes new progress into a
 * Stat and unlocks the achievements whose thresholds are met, and both kinds of write are uploaded
 * through StoreStats. Steam delivers these callbacks only while SteamManager.Update runs
 * SteamAPI.RunCallbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steam统计和成就系统
/// </summary>
class SteamStatsAndAchievements : MonoBehaviour
{
    #region 成就
    /// <summary>
    /// 成就的基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Achievement_t<T> where T : struct
    {
        /// <summary>
        /// The API name sent to Steam is the enum member's name, so enum members must match the
        /// achievement names configured for the app.
        /// </summary>
        public T m_eAchievementID;
        public bool m_bAchieved;
        /// <summary>
        /// Threshold parsed from the digits after the last underscore of the enum name; progress at
        /// or above it unlocks the achievement.
        /// </summary>
        public int m_judge;
        /// <summary>
        /// For map achievements this is the StatEnum member at the same index; handbook and level
        /// achievements each share a single stat.
        /// </summary>
        public StatEnum m_statID;

        /// <summary>
        /// Sets the local flag, then SetAchievement records the change and StoreStats uploads it;
        /// calling again on an achieved entry repeats both calls.
        /// </summary>
        public void UnlockAchievement()
        {
            m_bAchieved = true;
            SteamUserStats.SetAchievement(m_eAchievementID.ToString());
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// 关卡进度成就
    /// </summary>
    public class Achievement_MAP : Achievement_t<AchievementEnum_Map>
    {
        /// <summary>
        /// 解锁条件
        /// </summary>
        /// <param name="achievementID">成就枚举</param>
        public Achievement_MAP(AchievementEnum_Map achievementID)
        {
            m_eAchievementID = achievementID;
            m_bAchieved = false;
            // The cast relies on AchievementEnum_Map and StatEnum declaring map entries in the
            // same order: member 0, ACHIEVEMENT_MAP_1_1_6, becomes STAT_MAP_1_1, and member 5,
            // ACHIEVEMENT_MAP_3_3_8, becomes STAT_MAP_3_3.
            m_statID = (StatEnum)achievementID;
            var str = achievementID.ToString();
            // Example: in "ACHIEVEMENT_MAP_3_3_8" the text after the last underscore is "8", so
            // the threshold is 8; a name without a trailing number would make int.Parse throw.
            m_judge = int.Parse(str.Remove(0, str.LastIndexOf("_") + 1));
        }
    }
    /// <summary>
    /// 图鉴进度成就
    /// </summary>
    public class Achievement_HANDBOOK : Achievement_t<AchievementEnum_HandBook>
    {
        /// <summary>
        /// 解锁条件
        /// </summary>
        /// <param name="achievementID">成就枚举</param>
        public Achievement_HANDBOOK(AchievementEnum_HandBook achievementID)
        {
            m_eAchievementID = achievementID;
            m_bAchieved = false;
            m_statID = StatEnum.STAT_HANDBOOK;
            var str = achievementID.ToString();
            // "ACHIEVEMENT_HANDBOOK_1200" gives a threshold of 1200.
            m_judge = int.Parse(str.Remove(0, str.LastIndexOf("_") + 1));
        }
    }
    /// <summary>
    /// 等级成就
    /// </summary>
    public class Achievement_LEVEL : Achievement_t<AchievementEnum_Level>
    {
        /// <summary>
        /// 解锁条件
        /// </summary>
        /// <param name="achievementID">成就枚举</param>
        public Achievement_LEVEL(AchievementEnum_Level achievementID)
        {
            m_eAchievementID = achievementID;
            m_bAchieved = false;
            m_statID = StatEnum.STAT_LEVEL;
            var str = achievementID.ToString();
            // "ACHIEVEMENT_LEVEL_185" gives a threshold of 185.
            m_judge = int.Parse(str.Remove(0, str.LastIndexOf("_") + 1));
        }
    }
    #endregion
    #region 统计
    /// <summary>
    /// Local mirror of one integer Steam stat, named after its StatEnum member.
    /// </summary>
    public class Stat
    {
        public StatEnum m_statID;
        public int m_value_int;
        public Stat(StatEnum statID)
        {
            m_statID = statID;
        }
        public void UpdateStatValue(int num)
        {
            // An unchanged value skips the SetStat and StoreStats calls; because m_value_int
            // starts at 0, setting 0 before Steam's values load is also skipped.
            if (m_value_int == num)
            {
                return;
            }
            m_value_int = num;
            // SetStat changes the value, StoreStats sends it, and the outcome arrives later in
            // OnUserStatsStored.
            SteamUserStats.SetStat(m_statID.ToString(), m_value_int);
            SteamUserStats.StoreStats();
        }
    }
    #endregion
    #region 成就枚举
    /// <summary>
    /// Names encode map, star count and threshold; the order must match the first 50 StatEnum
    /// members for the cast in Achievement_MAP.
    /// </summary>
    public enum AchievementEnum_Map
    {
        ACHIEVEMENT_MAP_1_1_6,
        ACHIEVEMENT_MAP_1_3_6,
        ACHIEVEMENT_MAP_2_1_6,
        ACHIEVEMENT_MAP_2_3_6,
        ACHIEVEMENT_MAP_3_1_8,
        ACHIEVEMENT_MAP_3_3_8,
        ACHIEVEMENT_MAP_4_1_8,
        ACHIEVEMENT_MAP_4_3_8,
        ACHIEVEMENT_MAP_5_1_9,
        ACHIEVEMENT_MAP_5_3_9,
        ACHIEVEMENT_MAP_6_1_9,
        ACHIEVEMENT_MAP_6_3_9,
        ACHIEVEMENT_MAP_7_1_10,
        ACHIEVEMENT_MAP_7_3_10,
        ACHIEVEMENT_MAP_8_1_11,
        ACHIEVEMENT_MAP_8_3_11,
        ACHIEVEMENT_MAP_9_1_11,
        ACHIEVEMENT_MAP_9_3_11,
        ACHIEVEMENT_MAP_10_1_11,
        ACHIEVEMENT_MAP_10_3_11,
        ACHIEVEMENT_MAP_11_1_12,
        ACHIEVEMENT_MAP_11_3_12,
        ACHIEVEMENT_MAP_12_1_12,
        ACHIEVEMENT_MAP_12_3_12,
        ACHIEVEMENT_MAP_13_1_12,
        ACHIEVEMENT_MAP_13_3_12,
        ACHIEVEMENT_MAP_14_1_12,
        ACHIEVEMENT_MAP_14_3_12,
        ACHIEVEMENT_MAP_15_1_12,
        ACHIEVEMENT_MAP_15_3_12,
        ACHIEVEMENT_MAP_16_1_12,
        ACHIEVEMENT_MAP_16_3_12,
        ACHIEVEMENT_MAP_17_1_12,
        ACHIEVEMENT_MAP_17_3_12,
        ACHIEVEMENT_MAP_18_1_13,
        ACHIEVEMENT_MAP_18_3_13,
        ACHIEVEMENT_MAP_19_1_12,
        ACHIEVEMENT_MAP_19_3_12,
        ACHIEVEMENT_MAP_20_1_12,
        ACHIEVEMENT_MAP_20_3_12,
        ACHIEVEMENT_MAP_21_1_12,
        ACHIEVEMENT_MAP_21_3_12,
        ACHIEVEMENT_MAP_22_1_12,
        ACHIEVEMENT_MAP_22_3_12,
        ACHIEVEMENT_MAP_23_1_12,
        ACHIEVEMENT_MAP_23_3_12,
        ACHIEVEMENT_MAP_24_1_12,
        ACHIEVEMENT_MAP_24_3_12,
        ACHIEVEMENT_MAP_25_1_13,
        ACHIEVEMENT_MAP_25_3_13,
    }


    /// <summary>
    /// Declared in ascending threshold order, which the early return in
    /// CheckUnLockAchievementForAchievementsHandBook depends on.
    /// </summary>
    public enum AchievementEnum_HandBook
    {
        ACHIEVEMENT_HANDBOOK_100,
        ACHIEVEMENT_HANDBOOK_300,
        ACHIEVEMENT_HANDBOOK_500,
        ACHIEVEMENT_HANDBOOK_800,
        ACHIEVEMENT_HANDBOOK_1200,
        ACHIEVEMENT_HANDBOOK_1500,
        ACHIEVEMENT_HANDBOOK_1600,
        ACHIEVEMENT_HANDBOOK_1700,
        ACHIEVEMENT_HANDBOOK_1800,
        ACHIEVEMENT_HANDBOOK_1900,
        ACHIEVEMENT_HANDBOOK_1950,
        ACHIEVEMENT_HANDBOOK_2000
    }

    /// <summary>
    /// Also ascending; CheckUnLockAchievementForAchievementsLevel stops at the first threshold
    /// above the level.
    /// </summary>
    public enum AchievementEnum_Level
    {
        ACHIEVEMENT_LEVEL_10,
        ACHIEVEMENT_LEVEL_30,
        ACHIEVEMENT_LEVEL_50,
        ACHIEVEMENT_LEVEL_80,
        ACHIEVEMENT_LEVEL_100,
        ACHIEVEMENT_LEVEL_120,
        ACHIEVEMENT_LEVEL_130,
        ACHIEVEMENT_LEVEL_140,
        ACHIEVEMENT_LEVEL_150,
        ACHIEVEMENT_LEVEL_160,
        ACHIEVEMENT_LEVEL_170,
        ACHIEVEMENT_LEVEL_180,
        ACHIEVEMENT_LEVEL_185,
        ACHIEVEMENT_LEVEL_190,
        ACHIEVEMENT_LEVEL_195,
        ACHIEVEMENT_LEVEL_200,
    }
    #endregion
    #region 统计枚举
    /// <summary>
    /// Map stats come in pairs per map, for one-star and three-star results, followed by one
    /// handbook stat and one level stat.
    /// </summary>
    public enum StatEnum
    {
        STAT_MAP_1_1,
        STAT_MAP_1_3,
        STAT_MAP_2_1,
        STAT_MAP_2_3,
        STAT_MAP_3_1,
        STAT_MAP_3_3,
        STAT_MAP_4_1,
        STAT_MAP_4_3,
        STAT_MAP_5_1,
        STAT_MAP_5_3,
        STAT_MAP_6_1,
        STAT_MAP_6_3,
        STAT_MAP_7_1,
        STAT_MAP_7_3,
        STAT_MAP_8_1,
        STAT_MAP_8_3,
        STAT_MAP_9_1,
        STAT_MAP_9_3,
        STAT_MAP_10_1,
        STAT_MAP_10_3,
        STAT_MAP_11_1,
        STAT_MAP_11_3,
        STAT_MAP_12_1,
        STAT_MAP_12_3,
        STAT_MAP_13_1,
        STAT_MAP_13_3,
        STAT_MAP_14_1,
        STAT_MAP_14_3,
        STAT_MAP_15_1,
        STAT_MAP_15_3,
        STAT_MAP_16_1,
        STAT_MAP_16_3,
        STAT_MAP_17_1,
        STAT_MAP_17_3,
        STAT_MAP_18_1,
        STAT_MAP_18_3,
        STAT_MAP_19_1,
        STAT_MAP_19_3,
        STAT_MAP_20_1,
        STAT_MAP_20_3,
        STAT_MAP_21_1,
        STAT_MAP_21_3,
        STAT_MAP_22_1,
        STAT_MAP_22_3,
        STAT_MAP_23_1,
        STAT_MAP_23_3,
        STAT_MAP_24_1,
        STAT_MAP_24_3,
        STAT_MAP_25_1,
        STAT_MAP_25_3,
        STAT_HANDBOOK,
        STAT_LEVEL
    }
    #endregion

    /// <summary>
    /// Static, keyed by the enum member's ToString, and filled once in OnInit.
    /// </summary>
    private static Dictionary<string, Achievement_MAP> dictAchievements_Map = new Dictionary<string, Achievement_MAP>();

    private static Dictionary<string, Achievement_HANDBOOK> dictAchievements_HandBook = new Dictionary<string, Achievement_HANDBOOK>();
    private static Dictionary<string, Achievement_LEVEL> dictAchievements_Level = new Dictionary<string, Achievement_LEVEL>();
    private static Dictionary<string, Stat> dicStat = new Dictionary<string, Stat>();

    private static SteamStatsAndAchievements instance;
    /// <summary>
    /// Created lazily on first access; SteamManager.Awake reaches it to call OnInit.
    /// </summary>
    public static SteamStatsAndAchievements Instance
    {
        get
        {
            if (ReferenceEquals(instance, null))
            {
                instance = new SteamStatsAndAchievements();
            }
            return instance;
        }
    }

    /// <summary>
    /// True only means the request was sent; the stats themselves arrive later.
    /// </summary>
    private static bool m_bRequestedStats;
    /// <summary>
    /// Set true once a successful UserStatsReceived_t for this game has loaded the values.
    /// </summary>
    private static bool m_bStatsValid;
    private static int m_AchievementNum;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    /// <summary>
    /// 在SteamManager的Awake()中初始化
    /// </summary>
    public void OnInit()
    {
        if (!SteamManager.Initialized)
            return;

        // Held in fields so the registrations last as long as this object.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        // This call is asynchronous: values arrive later in OnUserStatsReceived, so the entries
        // created below keep their defaults (not achieved, value 0) until then.
        m_bRequestedStats = SteamUserStats.RequestCurrentStats();
        Debug.Log("==========成就和统计初始化开始==========");
        SteamUserStats.StoreStats();
        //初始化统计
        foreach (StatEnum item in Enum.GetValues(typeof(StatEnum)))
        {
            // Dictionary.Add throws on a key that is already present, and the dictionaries are
            // static, so OnInit must run only once per session.
            dicStat.Add(item.ToString(), new Stat(item));
        }
        //初始化成就_MAP
        foreach (AchievementEnum_Map item in Enum.GetValues(typeof(AchievementEnum_Map)))
        {
            // Constructing each entry parses its threshold from its name.
            dictAchievements_Map.Add(item.ToString(), new Achievement_MAP(item));
        }
        //初始化成就_HANDBOOK
        foreach (AchievementEnum_HandBook item in Enum.GetValues(typeof(AchievementEnum_HandBook)))
        {
            dictAchievements_HandBook.Add(item.ToString(), new Achievement_HANDBOOK(item));
        }
        //初始化成就_LEVEL
        foreach (AchievementEnum_Level item in Enum.GetValues(typeof(AchievementEnum_Level)))
        {
            dictAchievements_Level.Add(item.ToString(), new Achievement_LEVEL(item));
        }
        Debug.Log("==========成就和统计初始化完成==========");
    }
    /// <summary>
    /// 检查并解锁对应图鉴进度的成就
    /// </summary>
    /// <param name="param">图鉴进度</param>
    public void CheckUnLockAchievementForAchievementsHandBook(int param)
    {
        // Does nothing outside the two Steam game builds or before SteamAPI.Init has succeeded.
        if (!SteamManager.IsSteamPlatform() || !SteamManager.Initialized)
        {
            return;
        }
        // Updates the shared handbook stat before the thresholds are checked.
        dicStat[StatEnum.STAT_HANDBOOK.ToString()].UpdateStatValue(param);
        foreach (var item in dictAchievements_HandBook)
        {
            // Example with param 850: the 100, 300, 500 and 800 entries unlock if not yet
            // achieved, then 1200 exceeds 850 and the method returns. Entries already achieved
            // below the threshold are passed over and the loop continues.
            if (!item.Value.m_bAchieved && item.Value.m_judge <= param)
            {
                item.Value.UnlockAchievement();
            }
            else if (item.Value.m_judge > param)
            {
                // The early exit assumes entries are visited in the enum's ascending threshold
                // order.
                return;
            }
        }
    }
    /// <summary>
    /// 检查并解锁对应地图进度的成就
    /// </summary>
    /// <param name="param">对应地图的UserStage(包括MapID和Star)</param>
    public void CheckUnLockAchievementForAchievementsMap(UserStage userStage)
    {
        // Two-star results are ignored because only one-star and three-star stats exist; the null
        // check below drops any other star value.
        if (!SteamManager.IsSteamPlatform() || !SteamManager.Initialized ||userStage.Star == 2)
        {
            return;
        }
        Stat stage;
        // Example: MapID 3 with Star 3 builds "STAT_MAP_3_3"; a map without stats leaves stage
        // null.
        dicStat.TryGetValue(String.Format("STAT_MAP_{0}_{1}", userStage.MapID, userStage.Star), out stage);
        if (stage == null)
        {
            return;
        }
        var userMap = UserData.Instance.Stages.GetMap(userStage.MapID);
        // The StatEnum index is cast back: STAT_MAP_3_3 is member 5, which is
        // ACHIEVEMENT_MAP_3_3_8, with threshold 8.
        Achievement_MAP achievement = dictAchievements_Map[((AchievementEnum_Map)stage.m_statID).ToString()];
        if (userStage.Star == 1)
        {
            // The stat is set to the map's PassStageOfOneStarNum, or to PassStageOfThreeStarNum
            // for three stars.
            stage.UpdateStatValue(userMap.PassStageOfOneStarNum);
        }
        else if (userStage.Star == 3)
        {
            stage.UpdateStatValue(userMap.PassStageOfThreeStarNum);
        }
        // Compares the stored value, so a value loaded from Steam still counts when the update was
        // skipped as unchanged.
        if (stage.m_value_int >= achievement.m_judge)
        {
            achievement.UnlockAchievement();
        }
    }
    /// <summary>
    /// 检查并解锁对应等级的成就
    /// </summary>
    /// <param name="param">等级</param>
    public void CheckUnLockAchievementForAchievementsLevel(int param)
    {
        if (!SteamManager.IsSteamPlatform() || !SteamManager.Initialized)
        {
            return;
        }
        // Same scheme as the handbook check. Example at level 95: 10, 30, 50 and 80 unlock, then
        // 100 exceeds 95 and the method returns.
        dicStat[StatEnum.STAT_LEVEL.ToString()].UpdateStatValue(param);
        foreach (var item in dictAchievements_Level)
        {
            if (!item.Value.m_bAchieved && item.Value.m_judge <= param)
            {
                item.Value.UnlockAchievement();
            }
            else if (item.Value.m_judge > param)
            {
                return;
            }
        }
    }
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.IsSteamPlatform() || !SteamManager.Initialized)
        {
            return;
        }
        // Ignores callbacks for other app IDs; GameID comes from SteamUtils.GetAppID in
        // SteamManager.Awake.
        if ((ulong)SteamManager.Instance.GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                UnityEngine.Debug.Log("从Steam上获得数据和成就");
                m_bStatsValid = true;

                //加载成就
                foreach (var achievement in dictAchievements_Map)
                {
                    // The out argument writes Steam's flag straight into the entry's m_bAchieved,
                    // replacing the local value.
                    if (!SteamUserStats.GetAchievement(achievement.Value.m_eAchievementID.ToString(), out achievement.Value.m_bAchieved))
                    {
                        UnityEngine.Debug.Log(achievement.Value.m_eAchievementID.ToString() + "成就加载失败");
                    }
                }
                foreach (var achievement in dictAchievements_HandBook)
                {
                    if (!SteamUserStats.GetAchievement(achievement.Value.m_eAchievementID.ToString(), out achievement.Value.m_bAchieved))
                    {
                        UnityEngine.Debug.Log(achievement.Value.m_eAchievementID.ToString() + "成就加载失败");
                    }
                }
                foreach (var achievement in dictAchievements_Level)
                {
                    if (!SteamUserStats.GetAchievement(achievement.Value.m_eAchievementID.ToString(), out achievement.Value.m_bAchieved))
                    {
                        UnityEngine.Debug.Log(achievement.Value.m_eAchievementID.ToString() + "成就加载失败");
                    }
                }
                //加载统计
                foreach (var stat in dicStat)
                {
                    // Loaded values become the baseline that UpdateStatValue compares against.
                    if (!SteamUserStats.GetStat(stat.Value.m_statID.ToString(), out stat.Value.m_value_int))
                    {
                        UnityEngine.Debug.Log(stat.Value.m_statID.ToString() + "统计数据加载失败");
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log("RequestStats失败, " + pCallback.m_eResult.ToString());
            }
        }
    }
    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // Only store results for this app are handled.
        if ((ulong)SteamManager.Instance.GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                UnityEngine.Debug.Log("储存进度成功");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                UnityEngine.Debug.Log("储存进度参数不正确");

                // InvalidParam means Steam rejected some stat changes; a synthesized OK response
                // carrying this game's ID reloads all local values through the same path as a real
                // reply.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)SteamManager.Instance.GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                UnityEngine.Debug.Log("储存进度失败" + pCallback.m_eResult.ToString());
            }
        }
    }
    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        if ((ulong)SteamManager.Instance.GameID == pCallback.m_nGameID)
        {
            // An m_nMaxProgress of 0 marks a full unlock; otherwise the callback reports progress
            // toward one.
            if (0 == pCallback.m_nMaxProgress)
            {
                UnityEngine.Debug.Log("成就" + pCallback.m_rgchAchievementName + "解锁!");
            }
            else
            {
                UnityEngine.Debug.Log("成就" + pCallback.m_rgchAchievementName + "进度 (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
