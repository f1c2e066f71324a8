using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Static client of the season-pass service, and the event hub of the season-pass screens. Every
/// call returns the raw response; on success it first brings UserBattlePassData up to date with
/// what the reply holds, and callers show errors themselves (OpenMessageBox).
/// </summary>
public static class BattlePassController
{
    public static string ServerHost { get; private set; }

    static RestServiceClient client { get; set; }

    static Dictionary<eventName, Action> m_dictListeners = new Dictionary<eventName, Action>();

    /// <summary>
    /// host comes from the game server's service list; "https://" is added when it has no scheme.
    /// </summary>
    public static void Init(string host)
    {
        ServerHost = host;
        if (!ServerHost.StartsWith("http://") && !ServerHost.StartsWith("https://"))
        {
            ServerHost = "https://" + ServerHost;
        }
        ServerHost = ServerHost.TrimEnd('/');
        client = new RestServiceClient();
        client.Timeout = 30;
    }

    static async Task<RestServiceClient.Response> Post(string api, object data)
    {
        var headers = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(UserData.Instance.aacrole_token))
        {
            headers["token"] = UserData.Instance.aacrole_token;
        }
        return await client.PostJson(ServerHost + api, headers, data);
    }

    #region events
    /// <summary>
    /// Several screens may listen to one event; they are called in the order they were added.
    /// </summary>
    public static void AddListener(eventName name, Action listener)
    {
        Action current;
        m_dictListeners.TryGetValue(name, out current);
        m_dictListeners[name] = current + listener;
    }

    /// <summary>
    /// Drops every listener of the event.
    /// </summary>
    public static void RemoveListener(eventName name)
    {
        m_dictListeners.Remove(name);
    }

    public static void RemoveAllListener()
    {
        m_dictListeners.Clear();
    }

    public static void Trigger(eventName name)
    {
        Action listener;
        if (m_dictListeners.TryGetValue(name, out listener) && listener != null)
        {
            listener();
        }
    }
    #endregion

    public static void OpenMessageBox(string text)
    {
        GeneralMessageBoxController.Pop("", text, null);
    }

    /// <summary>
    /// Loads the whole season-pass state into UserBattlePassData.
    /// </summary>
    public static async Task<RestServiceClient.Response> GetAllBattlePassInfo()
    {
        var resp = await Post("/api/getAllInfo", null);
        if (resp.success)
        {
            UserBattlePassData.Instance.BattlePassAllInfo = resp.body.ParseData<BattlePassAllInfo>();
            SetReceivedLevels();
        }
        return resp;
    }

    /// <summary>
    /// Loads the servers that take part in the server-wide bonus into UserBattlePassData.
    /// </summary>
    public static async Task<RestServiceClient.Response> GetParticipateServerGroup()
    {
        var resp = await Post("/api/getParticipateServerGroup", null);
        if (resp.success)
        {
            UserBattlePassData.Instance.ParticipateServer = resp.body.ParseData<ParticipateServerData[]>();
        }
        return resp;
    }

    /// <summary>
    /// type: 0 the normal track, 1 the premium one.
    /// </summary>
    public static async Task<RestServiceClient.Response> ReceiveLevelAward(int level, int type)
    {
        var data = new Dictionary<string, int>();
        data["level"] = level;
        data["type"] = type;
        var resp = await Post("/api/receiveLevelAward", data);
        OnLevelAwardReceived(resp);
        return resp;
    }

    public static async Task<RestServiceClient.Response> ReceiveAllLevelAward()
    {
        var resp = await Post("/api/receiveAllLevelAward", null);
        OnLevelAwardReceived(resp);
        return resp;
    }

    /// <summary>
    /// stage is the index of the server-wide bonus stage.
    /// </summary>
    public static async Task<RestServiceClient.Response> ReceiveFullServiceBonus(int stage)
    {
        var data = new Dictionary<string, int>();
        data["stage"] = stage;
        var resp = await Post("/api/receiveGlobalAward", data);
        if (resp.success)
        {
            UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward = resp.body.ParseData<ReceiveFullServiceBonusData>().GlobalAward;
        }
        return resp;
    }

    public static async Task<RestServiceClient.Response> ReceiveTaskBonus(int questId, bool seasonly)
    {
        var data = new Dictionary<string, object>();
        data["quest_id"] = questId;
        data["seasonly"] = seasonly;
        return await Post("/api/receiveQuestAward", data);
    }

    /// <summary>
    /// Buys levels with star stones; the new level, the stones spent and the award counts are
    /// applied, and the bonus pages are told.
    /// </summary>
    public static async Task<RestServiceClient.Response> BuyBattlePassLevel(int count)
    {
        var data = new Dictionary<string, int>();
        data["count"] = count;
        var resp = await Post("/api/buyLevel", data);
        if (resp.success)
        {
            BuyBattlePassLevelData bought = resp.body.ParseData<BuyBattlePassLevelData>();
            BattlePassAllInfo info = UserBattlePassData.Instance.BattlePassAllInfo;
            info.Roleinfo.Level += bought.levelAdd;
            info.LevelAward.MaxInfo = bought.MaxInfo;
            UserData.Instance.Info.InoriStone -= bought.stoneConsume;
            SetReceivedLevels();
            Trigger(eventName.updateCurrency);
            Trigger(eventName.updateBonusLevel);
            Trigger(eventName.updateBattlePassBonusPage);
            Trigger(eventName.checkRedPointForBonus);
        }
        return resp;
    }

    public static async Task<RestServiceClient.Response> ExchangeGoods(int productId, int count)
    {
        var data = new Dictionary<string, int>();
        data["product_id"] = productId;
        data["count"] = count;
        return await Post("/api/exchangeGoods", data);
    }

    static void OnLevelAwardReceived(RestServiceClient.Response resp)
    {
        if (!resp.success)
        {
            return;
        }
        ReceiveLevelawardData received = resp.body.ParseData<ReceiveLevelawardData>();
        BattlePassAllInfo info = UserBattlePassData.Instance.BattlePassAllInfo;
        info.Roleinfo = received.Roleinfo;
        info.LevelAward = received.LevelAward;
        SetReceivedLevels();
        Trigger(eventName.updateCurrency);
        Trigger(eventName.updateBattlePassBonusPage);
        Trigger(eventName.checkRedPointForBonus);
    }

    /// <summary>
    /// Turns the received level lists into the per-level flags, indexed by level number (index 0
    /// unused) and long enough for the player's level and every configured level.
    /// </summary>
    static void SetReceivedLevels()
    {
        BattlePassAllInfo info = UserBattlePassData.Instance.BattlePassAllInfo;
        long maxLevel = info.Roleinfo.Level;
        if (info.LevelAward.Awardscfg != null)
        {
            foreach (Awardscfg cfg in info.LevelAward.Awardscfg)
            {
                maxLevel = Math.Max(maxLevel, cfg.Level);
            }
        }
        UserBattlePassData.Instance.recNormal = ReceivedFlags(info.LevelAward.RecNormal, maxLevel);
        UserBattlePassData.Instance.recAdvanced = ReceivedFlags(info.LevelAward.RecAdvanced, maxLevel);
    }

    static bool[] ReceivedFlags(List<int> levels, long maxLevel)
    {
        bool[] flags = new bool[maxLevel + 1];
        if (levels != null)
        {
            foreach (int level in levels)
            {
                if (level >= 0 && level <= maxLevel)
                {
                    flags[level] = true;
                }
            }
        }
        return flags;
    }
}
