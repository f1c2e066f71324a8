/*
 * Wraps every abyss-mode server call as an HTTPS JSON POST and declares the JSON shapes of the
 * request and response bodies exchanged with that server. Init must run first: it fixes the base
 * URL and creates the shared REST client. Every public wrapper builds an optional request object
 * and passes it to Post. Post runs calls one at a time through a static queue, adds the role token
 * header when present, and pops an error box on failure. Each call returns the raw response, and
 * callers deserialize its payload into the nested classes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using ZFramework.Utilities;
public static class AbyssServiceController
{
    /// <summary>
    /// One queued call. Only wait is read in this class: the call ahead of it completes wait, which
    /// lets this call send its request.
    /// </summary>
    private class RequestObj
    {
        public string api;
        public object data;
        public TaskCompletionSource<bool> wait;
    }
    /// <summary>
    /// Shared by every Post call. The head entry is the request in flight, and entries behind it
    /// are parked on their wait task.
    /// </summary>
    static Queue<RequestObj> queue = new Queue<RequestObj>();
    /// <summary>
    /// Each property is bound to the JSON key named in its attribute, so renaming a C# property
    /// does not change the wire format.
    /// </summary>
    public class BattleResult
    {
        [JsonProperty("base_abcrystal")]
        public int base_abcrystal { get; set; }

        [JsonProperty("enhance_abcrystal")]
        public int enhance_abcrystal { get; set; }
        [JsonProperty("layer_complete")]
        public LayerComplete layer_complete { get; set; }
        [JsonProperty("layer_instance")]
        public UserAbyssData.AbyssLayerInstanceData layer_instance { get; set; }

        [JsonProperty("cur_layer")]
        public UserAbyssData.AbyssRecordsData cur_layer { get; set; }

    }
    /// <summary>
    /// records is keyed by string, as JSON object keys always are, even when the server's keys look
    /// numeric.
    /// </summary>
    public class LayerComplete
    {
        /// <summary>
        /// 0-战斗失败 1-战斗胜利 2-通关
        /// </summary>
        [JsonProperty("state")]
        public int state { get; set; }
        /// <summary>
        /// 是否为最高记录
        /// </summary>
        [JsonProperty("new_record")]
        public bool new_record { get; set; }
        /// <summary>
        /// 有新商品
        /// </summary>
        [JsonProperty("new_product")]
        public bool new_product { get; set; } 

        [JsonProperty("first_pass")]
        public bool first_pass { get; set; }

        [JsonProperty("energy_restore")]
        public bool energy_restore { get; set; }

        [JsonProperty("records")]
        public Dictionary<string,UserAbyssData.AbyssRecordsData> records { get; set; }
        [JsonProperty("awards")]
        public UserAbyssData.AbyssCommonAwardData[] awards { get; set; } 
        [JsonProperty("extra_abcrystal")]
        public int extra_abcrystal { get; set; }

        [JsonProperty("loss_abcrystal")]
        public int loss_abcrystal { get; set; }

        [JsonProperty("base_abcrystal")]
        public int base_abcrystal { get; set; }

        [JsonProperty("enhance_abcrystal")]
        public int enhance_abcrystal { get; set; }

        /// <summary>
        /// 通关或者失败后重置
        /// </summary>
        [JsonProperty("fight_num")]
        public int fight_num { get; set; }

        /// <summary>
        /// 奖励次数
        /// </summary>
        [JsonProperty("abcrystal_week_limit")]
        public int abcrystal_week_limit { get; set; }

        [JsonProperty("story")]
        public UserAbyssData.AbyssStoreData story { get; set; }
    }
    public class StartBattleReq
    {
        [JsonProperty("stage")]
        public int stage { get; set; }
    }
    /// <summary>
    /// Unlike most bodies here, these keys are capitalised ("Auto", "BattleId", "PlayCards"), so
    /// they must keep exactly that spelling to match the server.
    /// </summary>
    public class ContinueBattleReq
    {
        [JsonProperty("Auto")]
        public bool Auto { get; set; }
        [JsonProperty("BattleId")]
        public string BattleId { get; set; }
        [JsonProperty("PlayCards")]
        public string[] PlayCards { get; set; }
        /// <summary>
        /// 测试竞技场用，强制胜利
        /// </summary>
        [JsonProperty("test_win")]
        public bool test_win { get; set; }
    }


    public class ChossePlayerBuffReq
    {
        [JsonProperty("index")]
        public int index { get; set; }
    }
    /// <summary>
    /// Several refresh and item counters here also appear in GetDynamicInfoReq and
    /// RefreshPlayerInsBuffResp under the same JSON keys.
    /// </summary>
    public class ChossePlayerBuffResp
    { 
        /// <summary>
        /// 选择完成后的水晶
        /// </summary>
        [JsonProperty("enhance_abcrystal")]
        public int enhance_abcrystal { get; set; }
        [JsonProperty("layer_instance")]
        public UserAbyssData.AbyssLayerInstanceData layer_instance { get; set; }

        [JsonProperty("nob_limits")]
        public int nob_limits { get; set; }

        [JsonProperty("item_limit")]
        public int item_limit { get; set; }

        [JsonProperty("itemid")]
        public int itemid { get; set; }

        [JsonProperty("item_count")]
        public int item_count { get; set; }

        [JsonProperty("next_refresh_cost")]
        public int next_refresh_cost { get; set; }

        [JsonProperty("refresh_item_count")]
        public int refresh_item_count { get; set; }

        [JsonProperty("refresh_stone_count")]
        public int refresh_stone_count { get; set; }

    }
    public class CloseInstanceResp
    {
        /// <summary>
        /// 关闭暂停后，玩家选择通关功能，此处返回完成数据
        /// </summary>
        [JsonProperty("layer_complete")]
        public LayerComplete layer_complete { get; set; }
    }

    /// <summary>
    /// season_challange_end keeps that spelling because it is the JSON key the server sends.
    /// </summary>
    public class AbyssSettleData
    {
        /// <summary>
        /// 竞技场赛季结束
        /// </summary>
        [JsonProperty("season_challange_end")]
        public bool season_challange_end { get; set; }

        /// <summary>
        /// 有未领取的奖励
        /// </summary>
        [JsonProperty("need_settle")]
        public bool need_settle { get; set; }

        /// <summary>
        /// 最终的排名
        /// </summary>
        [JsonProperty("rank")]
        public RankData rank{ get; set; }

        /// <summary>
        /// 排名奖励
        /// </summary>
        [JsonProperty("awards")]
        public AbyssSettleAwardsData awards { get; set; }
    }
    public class AbyssSettleAwardsData
    {
        [JsonProperty("rank_start")]
        public int rank_start{ get; set; }
        [JsonProperty("rank_end")]
        public int rank_end{ get; set; }

        [JsonProperty("awards")]
        public List<UserAbyssData.AbyssCommonAwardData> awards { get; set; }

    } 
    public class AbyssGetAbysseResp
    {
        [JsonProperty("abyss")]
        public UserAbyssData.AbyssData abyss { get; set; }
        [JsonProperty("settle")]
        public AbyssSettleData settle { get; set; }
    } 
    public class EnterLayerReq
    {
        [JsonProperty("level")]
        public int level { get; set; }
    }
    public class EnterLayerResp
    {
        [JsonProperty("instance")]
        public  UserAbyssData.AbyssLayerInstanceData instance { get; set; }

        [JsonProperty("energy")]
        public int energy { get; set; }

        [JsonProperty("next_update_seconds")]
        public int next_update_seconds { get; set; }
    }

    /// <summary>
    /// Holds the energy, purchase and refresh counters under the JSON keys listed below.
    /// </summary>
    public class GetDynamicInfoReq
    {
        [JsonProperty("energy")]
        public int energy { get; set; }

        [JsonProperty("buy_count")]
        public int buy_count { get; set; }

        [JsonProperty("next_energy_cost")]
        public int next_energy_cost { get; set; }

        [JsonProperty("energy_restore")]
        public int energy_restore { get; set; }

        /// <summary>
        /// 已经消费的精力
        /// </summary>
        [JsonProperty("consume_energy")]
        public int consume_energy { get; set; }

        [JsonProperty("next_update_seconds")]
        public int next_update_seconds { get; set; }

        [JsonProperty("energy_limit")]
        public int energy_limit { get; set; }

        [JsonProperty("item_limit")]
        public int item_limit { get; set; }

        [JsonProperty("itemid")]
        public int itemid { get; set; }

        [JsonProperty("item_count")]
        public int item_count { get; set; }

        [JsonProperty("next_refresh_cost")]
        public int next_refresh_cost { get; set; }

        [JsonProperty("refresh_item_count")]
        public int refresh_item_count { get; set; }

        [JsonProperty("refresh_stone_count")]
        public int refresh_stone_count { get; set; }
    }
    public class BuyEnergyResp
    {
        /// <summary>
        /// 获得的奖励
        /// </summary>
        [JsonProperty("items")]
        public List<UserAbyssData.AbyssCommonAwardData> items { get; set; }
        /// <summary>
        /// 消费信息
        /// </summary>
        [JsonProperty("consume")]
        public UserAbyssData.AbyssCommonAwardData consume { get; set; }

        /// <summary>
        /// 下次消费价格
        /// </summary>
        [JsonProperty("next_energy_cost")]
        public int next_energy_cost { get; set; }
    }

    public class RefreshPlayerInsBuffReq
    {
        /// <summary>
        /// 0表示刷新 1表示消费
        /// </summary>
        [JsonProperty("type")]
        public int type { get; set; }
    }

    public class RefreshPlayerInsBuffResp
    {
       [JsonProperty("player_buff_options_with_state")]
       public List<UserAbyssData.playerBuffOptionsWithState> player_buff_options_with_state{ get; set; }

       [JsonProperty("item_limit")]
       public int item_limit { get; set; }

       [JsonProperty("itemid")]
       public int itemid { get; set; }

       [JsonProperty("item_count")]
       public int item_count { get; set; }

       [JsonProperty("next_refresh_cost")]
       public int next_refresh_cost { get; set; }

       [JsonProperty("refresh_item_count")]
       public int refresh_item_count { get; set; }

       [JsonProperty("refresh_stone_count")]
       public int refresh_stone_count { get; set; }

       /// <summary>
       /// 是否可以在本层选择
       /// </summary>
       [JsonProperty("rate")]
       public int rate { get; set; }

       [JsonProperty("special_pool")]
       public bool special_pool { get; set; }

       /// <summary>
       /// 刷新所消耗的物品
       /// </summary>
       [JsonProperty("consume")]
       public UserAbyssData.AbyssCommonAwardData consume { get; set; }
    }
    public class ExperienceResp
    {
        [JsonProperty("modifiers")]
        public List<ExperienceModifiersAndBuff> modifiers { get; set; }
        [JsonProperty("ins_buffs")]
        public List<ExperienceModifiersAndBuff> ins_buffs { get; set; }
 
    } 
    public class ExperienceModifiersAndBuff
    {
        [JsonProperty("id")]
        public int id { get; set; }
        [JsonProperty("exist")]
        public bool exist { get; set; }
    }

    /// <summary>
    /// Json.NET parses rank_time from the JSON value into a DateTime, so a value it cannot read as
    /// a date makes deserialization fail.
    /// </summary>
    public class GetRankResp
    {
        [JsonProperty("groups")]
        public Dictionary<string, RankGroup> groups { get; set; }
        [JsonProperty("rank")]
        public List<RankData> rank { get; set; }
        [JsonProperty("my")]
        public RankData my { get; set; }
        [JsonProperty("rank_time")]
        public DateTime rank_time { get; set; }

    }

    /// <summary>
    /// glory, sex, time and limit are strings while rank and serve_rank are ints, so the JSON must
    /// use those kinds for these keys.
    /// </summary>
    public class RankData
    {
        [JsonProperty("role_id")]
        public int role_id { get; set; }
        [JsonProperty("group_id")]
        public int group_id { get; set; }
        [JsonProperty("realm")]
        public string realm { get; set; }
        [JsonProperty("realm_uid")]
        public string realm_uid { get; set; }
        [JsonProperty("nickname")]
        public string nickname { get; set; }
        [JsonProperty("avatar")]
        public string avatar { get; set; }
        [JsonProperty("level")]
        public int level { get; set; }
        [JsonProperty("number")]
        public int number { get; set; }
        [JsonProperty("glory")]
        public string glory { get; set; }
        [JsonProperty("sex")]
        public string sex { get; set; }
        [JsonProperty("time")]
        public string time { get; set; }

        [JsonProperty("rank")]
        public int rank { get; set; }
        [JsonProperty("serve_name")]
        public string serve_name { get; set; }
        [JsonProperty("limit")]
        public string limit { get; set; }
        [JsonProperty("serve_rank")]
        public int serve_rank { get; set; }
        [JsonProperty("group_name")]
        public string group_name { get; set; }
    }
    public class RankGroup 
    {
        [JsonProperty("name")]
        public string name { get; set; }
  
        [JsonProperty("members")]
        public List<string> members { get; set; }

        [JsonProperty("id")]
        public int id{ get; set; }
    }


    public class GetRankReq
    {
        [JsonProperty("group_id")]
        public int group_id { get; set; }
    }


    public class AbyssRankAwardsData
    {
        [JsonProperty("rank_awards")]
        public List<AbyssRankAwardData> rank_awards { get; set; }

        [JsonProperty("my")]
        public int my { get; set; }
    }
    public class AbyssRankAwardData
    {
        [JsonProperty("rank_start")]
        public int rank_start { get; set; }

        [JsonProperty("rank_end")]
        public int rank_end { get; set; }

        [JsonProperty("awards")]
        public List<UserAbyssData.AbyssCommonAwardData> awards { get; set; }
    }

    /// <summary>
    /// Each list entry wraps one config, and each config holds its own product list and unlock
    /// state.
    /// </summary>
    public class CargoData
    {
        [JsonProperty("list")]
        public List<CargpSingleData> list { get; set; }
    }
    public class CargpSingleData
    {
        [JsonProperty("config")]
        public CargoConfigData config { get; set; }
    }

    public class CargoConfigData
    {
        [JsonProperty("unlock_level")]
        public int unlock_level { get; set; }

        [JsonProperty("unlock_time")]
        public DateTime unlock_time { get; set; }

        /// <summary>
        /// 0表示没解锁    1表示解锁了  2.购买已经满了
        /// </summary>
        [JsonProperty("state")]
        public int state { get; set; }

        [JsonProperty("products")]
        public List<CargoProductsData> products { get; set; }
    }
    public class CargoProductsData
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("unlock_level")]
        public int unlock_level { get; set; }

        [JsonProperty("recall_time")]
        public int recall_time { get; set; }

        [JsonProperty("pricing_unit")]
        public int pricing_unit { get; set; }

        [JsonProperty("price_raw")]
        public int price_raw { get; set; }

        [JsonProperty("price_discount")]
        public int price_discount { get; set; }

        [JsonProperty("quantity")]
        public int quantity { get; set; }

        [JsonProperty("count")]
        public int count { get; set; }

        /// <summary>
        /// 0表示可以购买    1表示购买够了  2.表示次数消耗够了
        /// </summary>
        [JsonProperty("state")]
        public int state { get; set; }
        [JsonProperty("product")]
        public UserAbyssData.AbyssCommonAwardData product { get; set; }
    }
    public class UnlockCargoReq
    {
        [JsonProperty("index")]
        public int index { get; set; }
    }
    /// <summary>
    /// index and id are sent together, and count is the quantity passed to CargoBuy.
    /// </summary>
    public class CargoBuyReq
    {
        [JsonProperty("index")]
        public int index { get; set; }

        [JsonProperty("id")]
        public int id { get; set; }
        [JsonProperty("count")]
        public int count { get; set; }
    }
    public class CargoBuyResp
    {
        [JsonProperty("items")]
        public List<UserAbyssData.AbyssCommonAwardData> items { get; set; }

        /// <summary>
        /// 消费
        /// </summary>
        [JsonProperty("consume")]
        public UserAbyssData.AbyssCommonAwardData consume { get; set; }
    }
    //----------------------------------------------

    public static string ServerHost { get; private set; }

    /// <summary>
    /// Stays null until Init runs, so any call through Post made before Init fails.
    /// </summary>
    static RestServiceClient client { get; set; }
    public static string role_id { get; set; }
    /// <summary>
    /// Call this once before any request. It normalizes the host into a base URL without a trailing
    /// slash, then creates the client.
    /// </summary>
    public static void Init(string host)
    {
        ServerHost = host;
        if (!ServerHost.StartsWith("http://") && !ServerHost.StartsWith("https://"))
        {
            ServerHost = "https://" + ServerHost;
        }
        if (ServerHost.EndsWith("/"))
        {
            ServerHost = ServerHost.TrimEnd('/');
        }
        client = new RestServiceClient();
        // Set on the single client that every queued request shares.
        client.Timeout = 30;

    }


    /// <summary>
    /// Sends one request. It joins the host and path, waits its turn in the queue, posts the JSON,
    /// hands the turn to the next waiter, and reports errors to the user. The response is returned
    /// whether or not it succeeded, so callers must check success themselves.
    /// </summary>
    public static async Task<RestServiceClient.Response> Post(string api, object data)
    {
        var headers = new Dictionary<string, string>();
        // The token header is added only when the role token is non-empty. A call made before
        // login goes out with no token header.
        if (!string.IsNullOrEmpty(UserData.Instance.aacrole_token))
        {
            headers["token"] = UserData.Instance.aacrole_token;
        }
        string url = ServerHost;
        // Keeps exactly one slash between the host and the path. "api/x" and "/api/x" both give
        // host + "/api/x".
        if (!api.StartsWith("/"))
        {
            url += "/";
        }

        url += api;

        RequestObj obj = new RequestObj();
        obj.api = api;
        obj.data = data;
        obj.wait = new TaskCompletionSource<bool>();
        // Enqueue happens before the size check, so the queue count includes this request.
        queue.Enqueue(obj);

        // With only this entry in the queue, it sends at once. Otherwise it parks until whichever
        // call is ahead releases it, so at most one request is in flight at a time.
        if (queue.Count > 1)
        {
            await obj.wait.Task;
        }

        // The previous request has fully returned before this line runs. This keeps the server
        // from seeing two calls in parallel.
        var result = await client.PostJson(url, headers, data);

        // Removes the head, which is this request, since only the head gets past the wait.
        queue.Dequeue();
        if (queue.Count > 0)
        {
            // The next waiter is released on the main thread through Loom, so its continuation
            // resumes there. Peek happens inside the callback, when that action runs.
            Loom.QueueOnMainThread(() =>
            {
                queue.Peek().wait.SetResult(true);
            });
        }


        if (!result.success)
        {
            // The path is compared as an exact string, so only calls made with "/api/getBanner"
            // fail silently. Every other failure shows result.error in a message box.
            if (api != "/api/getBanner")
            {
                GeneralMessageBoxController.Pop("", result.error);
            }

        }
        return result;
    }

    /// <summary>
    /// 获取经验状态
    /// </summary>
    /// <returns></returns>
    public static async Task<RestServiceClient.Response> GetExperience()
    {
        // Sends no body (null data). Callers read the result against ExperienceResp's shape.
        var result = await Post("/api/getExperience", null); 
        return result;
    }

    /// <summary>
    /// 获取排行榜
    /// </summary>
    /// <param name="_id">
    ///  1 天命
    ///  2 苍穹
    ///  3 手游
    /// </param>
    /// <returns></returns>
    public static async Task<RestServiceClient.Response> GetRank(int _id)
    {
        // _id goes straight into group_id with no range check.
        GetRankReq data = new GetRankReq();
        data.group_id = _id;

        var result = await Post("/api/getrank", data);
        return result;
    } 

    /// <summary>
    /// 获取排行榜奖励
    /// </summary>
    public static async Task<RestServiceClient.Response> GetRankAwards()
    {
        // Like the other parameterless calls, this goes through the same queue and posts null as
        // its data.
        var result = await Post("/api/getRankAwards", null); 
        return result;
    }



    public static async Task<RestServiceClient.Response> GetCargo()
    {
        var result = await Post("/api/getCargo", null);
        return result;
    }

    public static async Task<RestServiceClient.Response> UnlockCargo(int _index)
    {
        // _index is sent as given, and the server decides whether it is valid.
        UnlockCargoReq data = new UnlockCargoReq();
        data.index = _index;
        var result = await Post("/api/unlockCargo", data);
        return result;
    }


    public static async Task<RestServiceClient.Response> CargoBuy(int _index, int _id, int _count)
    {
        // The three arguments fill CargoBuyReq field by field in the same order.
        CargoBuyReq data = new CargoBuyReq();
        data.index = _index;
        data.id = _id;
        data.count = _count;

        var result = await Post("/api/buy", data);
        return result;
    }

    ///开始战斗
    public static async Task<RestServiceClient.Response> StartBattle(int _stage)
    {
        // _stage is sent under the JSON key "stage".
        StartBattleReq data = new StartBattleReq();
        data.stage = _stage;

        var result = await Post("/api/startBattle", data);
        return result;
    }
    /// <summary>
    /// 继续战斗
    /// </summary>
    /// <param name="isManual"></param>
    /// <param name="battleId"></param>
    /// <param name="cards"></param>
    /// <returns></returns>
    public static async Task<RestServiceClient.Response> ContinueBattle(bool isManual, string battleId, string[] cards)
    {
        ContinueBattleReq data = new ContinueBattleReq();
        // The flag is inverted: isManual true sends Auto false. test_win is not set here, so it
        // goes out at the bool default.
        data.Auto = !isManual;
        data.BattleId = battleId;
        data.PlayCards = cards;

        var result = await Post("/api/continueBattle", data);
        return result;
    }


    public static async Task<RestServiceClient.Response> ChossePlayerBuff(int _index)
    {
        // _index is sent under "index", the same key that UnlockCargo and CargoBuy use.
        ChossePlayerBuffReq data = new ChossePlayerBuffReq();
        data.index = _index;

        var result = await Post("/api/chossePlayerBuff", data);
        return result;
    } 
    public static async Task<RestServiceClient.Response> CloseInstance()
    {
        // Like the other calls, its response only reaches the caller after every earlier queued
        // request has finished.
        var result = await Post("/api/closeInstance", null);
        return result;
    }
    public static async Task<RestServiceClient.Response> GetAbyss()
    {
        var result = await Post("/api/getAbyss", null);
        return result;
    }

    public static async Task<RestServiceClient.Response> EnterLayer(int _layer)
    {
        // The parameter named _layer is sent under the JSON key "level".
        EnterLayerReq data = new EnterLayerReq();
        data.level = _layer;
        var result = await Post("/api/enterLayer", data);
        return result;
    } 
    public static async Task<RestServiceClient.Response> GetDynamicInfo()
    {
        var result = await Post("/api/getDynamicInfo", null);
        return result;
    }
    public static async Task<RestServiceClient.Response> Settlement()
    {
        var result = await Post("/api/settlement", null);
        return result;
    }
    public static async Task<RestServiceClient.Response> GetBanner()
    {
        // This is the one path for which Post skips the error box, so a failed banner fetch shows
        // nothing to the user.
        var result = await Post("/api/getBanner", null);
        return result;
    }
    public static async Task<RestServiceClient.Response> BuyEnergy()
    {
        // Sends no body. Any error is shown by Post before this method returns.
        var result = await Post("/api/buyEnergy", null);
        return result;
    }

    public static async Task<RestServiceClient.Response> RefreshPlayerInsBuff(int _type)
    {
        RefreshPlayerInsBuffReq data = new RefreshPlayerInsBuffReq();
        // _type is passed through unchanged.
        data.type = _type;

        var result = await Post("/api/refreshPlayerInsBuff", data);
        return result;
    }

    public static async Task<RestServiceClient.Response> ShowTheme()
    {
        // Sends no body, and returns the raw response like the other wrappers.
        var result = await Post("/api/showTheme", null);
        return result;
    }
}
