/*
 * Keeps the client's copy of the crystal abyss season data in static properties and defines the
 * classes that server JSON is mapped onto through Newtonsoft.Json property attributes.
 * ResetAbyssData stores the whole AbyssData and, when it is non-null, passes its own
 * layer_instance to RestAbyssLayerInstanceData, so the nested field and the abyssLayerInstanceData
 * property refer to the same object. AbyssAdditonRate and isOpenTianxuan each turn the player's
 * default card group into a list of base card ids and compare it against the lists in
 * abyssData.destiny_card_config. Both need ResetAbyssData to have been called with data whose
 * destiny_card_config is set. The refresh count and the deepest arrive level are separate values,
 * each changed only through its own setter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


/// <summary>
/// Static holder: every property has a private setter, so values change only through the Reset and
/// Set methods below.
/// </summary>
public static class UserAbyssData
{
    //水晶回廊信息
    public static UserAbyssData.AbyssData abyssData { get; private set; }
    //目前本层收到的车牌数据
    public static UserAbyssData.AbyssLayerInstanceData abyssLayerInstanceData { get; private set; }
    /// <summary>
    /// 赋值水晶回廊信息
    /// </summary>
    /// <param name="_abyssData"></param>
    public static void ResetAbyssData(UserAbyssData.AbyssData _abyssData)
    {
        // The value is stored even when it is null; in that case abyssLayerInstanceData is left as
        // it was, because the branch below is skipped.
        abyssData = _abyssData;
        // The guard is required because RestAbyssLayerInstanceData writes into
        // abyssData.layer_instance and would throw a NullReferenceException on null.
        if (abyssData != null)
        {
            // This passes the object's own layer_instance, so the write-back inside is a no-op and
            // only the mirror property is updated.
            RestAbyssLayerInstanceData(abyssData.layer_instance);
        }

    }
    /// <summary>
    /// Keeps abyssData.layer_instance and abyssLayerInstanceData pointing at the same object.
    /// abyssData must already be non-null, because the first statement dereferences it.
    /// </summary>
    public static void RestAbyssLayerInstanceData(UserAbyssData.AbyssLayerInstanceData _abyssLayerInstanceData)
    {
        // Writing the nested field as well as the mirror means later readers of
        // abyssData.layer_instance see the new layer instead of the one from the last full reset.
        abyssData.layer_instance = _abyssLayerInstanceData;
        abyssLayerInstanceData = _abyssLayerInstanceData;
    }

    /// <summary>
    /// 记录刷新数量
    /// </summary>
    public static int refreshBuffPropIdCnt { get; private set; }

    /// <summary>
    /// 记录刷新数量
    /// </summary>
    public static void SetRefreshBuffPropIdCnt(int cnt)
    {
        // No range check is applied, so any int, negative ones included, is stored as given.
        refreshBuffPropIdCnt = cnt;
    }
    
    //水晶回廊本赛季的重置到第几层
    public static int deepestArriveLevel { get; private set; }
    //设置变量
    public static void ResetDeepestArriveLevel(int level)
    {
        // Stored as given, with no comparison against the current value, so a lower level replaces
        // a higher one.
        deepestArriveLevel = level;
    }


    /// <summary>
    /// 通过id获得buffname
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetBuffNameById(int id)
    {
        // Only ids 31, 32 and 33 are mapped, each to its own UI string key looked up in the
        // language table; any other id returns an empty string.
        string talentName = "";
        switch (id)
        {
            case 31:
                talentName = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_BuffName1");
                break;
            case 32:
                talentName = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_BuffName2");
                break;
            case 33:
                talentName = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_BuffName3");
                break;
            default:
                talentName = "";
                break;
        }

        return talentName;
    }

    /// <summary>
    /// 计算水晶回廊轮回卡额外加成概率
    /// </summary>
    /// <returns></returns>
    public static int AbyssAdditonRate()
    {
        // UserCardIds is split on underscores into user card ids, for example "a_b_c" gives three
        // entries. An empty string still gives one empty entry, which the null checks below skip
        // when it resolves to no card.
        String[] itemIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).UserCardIds.Split('_');
        // Duplicates are kept when the deck holds several copies of a base card, but the lookups
        // below only test for presence.
        List<string> cardIdsList = new List<string>();
        foreach (var item in itemIds)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(item);
            if (info != null && info.BaseCard != null)
            {
                // What is compared is the base card's CardId, not the user card id from the group
                // string.
                cardIdsList.Add(info.BaseCard.CardId);
            }
        }

        int resourceCardsInDeck = 0;
        // This counts configured resource card ids that appear in the deck, not copies. Three
        // copies of one listed card add 1, while an id listed twice in resource_cards adds 2.
        for (int i = 0; i < abyssData.destiny_card_config.resource_cards.Count; ++i)
        {
            // resource_cards holds ints that are converted to text here, so CardId must equal the
            // decimal string exactly: 105 matches "105" but not "0105".
            if (cardIdsList.Contains(abyssData.destiny_card_config.resource_cards[i].ToString()))
            {
                ++resourceCardsInDeck;
            }
        }

        // The result is the number of matches times resource_rate, for example 2 matching cards
        // with resource_rate 5 returns 10. No matches, or an empty list, returns 0.
        return resourceCardsInDeck * abyssData.destiny_card_config.resource_rate;
    }

    /// <summary>
    /// Builds the deck's base card id list the same way AbyssAdditonRate does, then checks it
    /// against enhance_cards instead of resource_cards.
    /// </summary>
    public static bool isOpenTianxuan()
    {
        String[] itemIds = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).UserCardIds.Split('_');
        List<string> cardIdsList = new List<string>();
        foreach (var item in itemIds)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(item);
            if (info != null && info.BaseCard != null)
            {
                cardIdsList.Add(info.BaseCard.CardId);
            }
        }

        // Uses the same string comparison of int ids as the resource card check.
        for (int i = 0; i < abyssData.destiny_card_config.enhance_cards.Count; ++i)
        {
            if (cardIdsList.Contains(abyssData.destiny_card_config.enhance_cards[i].ToString()))
            {
                // Returns as soon as any one enhance card is found; an empty enhance_cards list,
                // or a deck with none of them, gives false.
                return true;
            }
        }

        return false;
    }

    //水晶回廊信息
    public class AbyssData
    {
        //运营规则信息
        [JsonProperty("destiny_card_config")]
        public DestinyCardConfigData destiny_card_config { get; set; }
        //赛季id
        [JsonProperty("season_id")]
        public string season_id { get; set; }
        //获取玩家商店信息
        [JsonProperty("story")]
        public AbyssStoreData story { get; set; }
        //获得的当前本赛季的经验
        [JsonProperty("abcrystal")]
        public int abcrystal { get; set; }
        //获得的本周的经验
        [JsonProperty("abcrystal_week")]
        public int abcrystal_week { get; set; }
        //本赛季周经验上限
        [JsonProperty("abcrystal_week_limit")]
        public int abcrystal_week_limit { get; set; }
        //当前玩家体力
        [JsonProperty("energy")]
        public int energy { get; set; }
        //体力上限
        [JsonProperty("energy_limit")]
        public int energy_limit { get; set; }
        //回复体力的花费
        [JsonProperty("next_energy_cost")]
        public int next_energy_cost { get; set; }
        //获取玩家当前最新的体力
        [JsonProperty("energy_delta")]
        public int energy_delta { get; set; }
        //购买了多少次体力，
        [JsonProperty("buy_count")]
        public int buy_count { get; set; }
        //宝箱领取数量限制
        [JsonProperty("nob_limits")]
        public int nob_limits { get; set; }
        //本赛季结束时间
        [JsonProperty("challenge_end_time")]
        public DateTime challenge_end_time { get; set; }
        //开始时间
        [JsonProperty("challenge_start_time")]
        public DateTime challenge_start_time { get; set; }
        //过关信息
        [JsonProperty("layer_records")]
        public AbyssLayerRecordsData layer_records { get; set; }
        //当前层信息
        [JsonProperty("layer_instance")]
        public AbyssLayerInstanceData layer_instance { get; set; }
        //roleId
        [JsonProperty("role_id")]
        public string role_id { get; set; }
        //大区
        [JsonProperty("realm")]
        public string realm { get; set; }
        //大区id
        [JsonProperty("realmuid")]
        public string realmuid { get; set; }
        //一次恢复多少体力
        [JsonProperty("energy_restore")]
        public int energy_restore { get; set; }
        //一次挑战消费
        [JsonProperty("consume_energy")]
        public int consume_energy { get; set; }
        //距离下一次刷新
        [JsonProperty("next_update_seconds")]
        public int next_update_seconds { get; set; }
        //限制值
        [JsonProperty("item_limit")]
        public int item_limit { get; set; }
        //蛛晶的ID
        [JsonProperty("itemid")]
        public int itemid { get; set; }
        //蛛晶数量
        [JsonProperty("item_count")]
        public int item_count { get; set; }
        //刷新的花费
        [JsonProperty("next_refresh_cost")]
        public int next_refresh_cost { get; set; }
        //刷新的花费消耗道具数量
        [JsonProperty("refresh_item_count")]
        public int refresh_item_count { get; set; }
        //刷新的花费消耗了多少次数的寸
        [JsonProperty("refresh_stone_count")]
        public int refresh_stone_count { get; set; }
        
        //皮肤信息
        [JsonProperty("theme_ids")]
        public List<int> theme_ids { get; set; }
        
        // 玩家是否播放过关界面
        [JsonProperty("show_theme")]
        public bool show_theme { get; set; }
    }

    /// <summary>
    /// Wraps the per-layer pass records, keyed by the property names of the JSON "records" object
    /// as strings.
    /// </summary>
    public class AbyssLayerRecordsData
    {
        [JsonProperty("records")] 
        public Dictionary<string, AbyssRecordsData> records { get; set; }
    }
    //跳转界面信息
    public class AbyssRecordsData
    {
        //展示命
        [JsonProperty("name")]
        public string name { get; set; }
        //展示当前关卡数
        [JsonProperty("level")]
        public int level { get; set; }
        //该层状态值
        [JsonProperty("state")]
        public int state { get; set; }
        //获得的最佳纪录
        [JsonProperty("best_record")]
        public int best_record { get; set; }
        //首次通过时间
        [JsonProperty("time_firstpass")]
        public string time_firstpass { get; set; }
        //最速通过时间
        [JsonProperty("time_bestpass")]
        public string time_bestpass { get; set; }
        //少获的水晶纪录
        [JsonProperty("low_abcrystal")]
        public int low_abcrystal { get; set; }
    }
    //当前层的数据星系
    public class AbyssLayerInstanceData
    {
        //到几层
        [JsonProperty("level")]
        public int level { get; set; }
        //获取当前层奖励道具的名称
        [JsonProperty("number")]
        public int number { get; set; }
        //基础的水晶数量
        [JsonProperty("base_abcrystal")]
        public int base_abcrystal { get; set; }
        //再通过一层已获取的水晶数量
        [JsonProperty("enhance_abcrystal")]
        public int enhance_abcrystal { get; set; }
        //敌人修饰词
        [JsonProperty("modifiers_enemy")]
        public List<int> modifiers_enemy { get; set; }

        /// <summary>
        /// 玩家BuffId(废弃)
        /// </summary>
        [JsonProperty("ins_buff_player")] 
        public List<int> ins_buff_player { get; set; }

        /// <summary>
        /// 当前层页面数量
        /// </summary>
        [JsonProperty("stages")]
        public List<AbyssLayerInstanceStagesData> stages { get; set; }
        /// <summary>
        /// 当前层页面数量, 带状态
        /// </summary>
        [JsonProperty("player_buff_options_with_state")]
        public List<playerBuffOptionsWithState> player_buff_options_with_state { get; set; }
        //敌人修饰词
        [JsonProperty("ins_buff_enemy")] 
        public List<int> ins_buff_enemy { get; set; }
        // 当前玩家调用的倍率
        [JsonProperty("rate")] 
        public int rate { get; set; } = 0;

        /// <summary>
        /// 当前实例对应的BuffPool是否为特殊Pool
        /// </summary>
        [JsonProperty("special_pool")] 
        public bool special_pool { get; set; } = false;
    }

    /// <summary>
    /// One buff option offered on the current layer, together with a state flag from the server.
    /// </summary>
    public class playerBuffOptionsWithState
    {
        [JsonProperty("id")] 
        public int id { get; set; }
        /// <summary>
        /// The JSON key "state" is mapped to the property New, so the server's boolean arrives
        /// under that name.
        /// </summary>
        [JsonProperty("state")] 
        public bool New { get; set; } 
    }

    //运营规则信息
    public class DestinyCardConfigData
    {
        //增益本源，这里增益的是本源还是增益的本次命途。
        [JsonProperty("enhance_spell")]
        public int enhance_spell { get; set; }
        //增益卡牌
        [JsonProperty("enhance_cards")]
        public List<int> enhance_cards { get; set; }
        //额外本源水晶加成
        [JsonProperty("resource_rate")]
        public int resource_rate { get; set; }
        //命途资源卡
        [JsonProperty("resource_cards")]
        public List<int> resource_cards { get; set; }
    }

    //当前层的页面数量
    public class AbyssLayerInstanceStagesData
    {
        //页面ID
        [JsonProperty("stage_id")]
        public int stage_id { get; set; }
        //是否是首领页面
        [JsonProperty("is_boss")]
        public bool is_boss { get; set; }
        //该页面是否已通过
        [JsonProperty("passed")]
        public bool passed { get; set; }
        //敌人昵称
        [JsonProperty("nickname")]
        public string nickname { get; set; }
        //敌人英雄等级
        [JsonProperty("enemy_herolevel")]
        public int enemy_herolevel { get; set; }
        //敌人英雄生命
        [JsonProperty("enemy_herohp")]
        public int enemy_herohp { get; set; }
        //出现的事件
        [JsonProperty("event")]
        public List<int> Event { get; set; }
        //敌人卡牌
        [JsonProperty("enemy_cards")]
        public List<AbyssCardsData> enemy_cards { get; set; }
        //敌人符文
        [JsonProperty("enemy_runes")]
        public List<AbyssRunesData> enemy_runes { get; set; }
        //敌人契约
        [JsonProperty("enemy_contracts")]
        public List<AbyssContractsData> enemy_contracts { get; set; }
        //敌人技能
        [JsonProperty("enemy_equipspells")]
        public List<String> enemy_equipspells { get; set; }
        //基础的水晶数量
        [JsonProperty("base_abcrystal")]
        public int base_abcrystal { get; set; }
    }
    /// <summary>
    /// Deserialized from the "story" key of AbyssData, not from a key named store.
    /// </summary>
    public class AbyssStoreData
    {
        //商店探险id
        [JsonProperty("id")]
        public int id { get; set; }
        //商店主标题
        [JsonProperty("desc_main")]
        public string desc_main { get; set; }
        //商店副标题
        [JsonProperty("desc_sub")]
        public string desc_sub { get; set; }
        //下一次解锁层
        [JsonProperty("unlock_layer")]
        public int unlock_layer { get; set; }
    }

    //敌人单个卡牌数据
    public class AbyssCardsData
    {
        //卡牌id
        [JsonProperty("CardId")]
        public int CardId { get; set; }
        //攻击力
        [JsonProperty("Attack")]
        public int Attack { get; set; }
        //生命
        [JsonProperty("HP")]
        public int HP { get; set; }
        //附带的技能
        [JsonProperty("SkillNew")]
        public string SkillNew { get; set; }

    }
    //敌人单个符文
    public class AbyssRunesData
    {
        //符文的ID
        [JsonProperty("RuneId")]
        public int RuneId { get; set; }
        //等级
        [JsonProperty("Level")]
        public int Level { get; set; }

    }
    //敌人单个契约
    public class AbyssContractsData
    {
        //契约的卡牌id
        [JsonProperty("CardId")]
        public int CardId { get; set; }
        //攻击力
        [JsonProperty("Attack")]
        public int Attack { get; set; }
        //生命
        [JsonProperty("HP")]
        public int HP { get; set; }
        //附带的技能
        [JsonProperty("SkillNew")]
        public string SkillNew { get; set; }
        //契约条件，规则表中给出
        [JsonProperty("ContractCondition")]
        public int ContractCondition { get; set; }

    }
    //天数获得奖励
    public class AbyssCommonAwardData
    {
        //奖励的类型
        [JsonProperty("AwardType")]
        public int AwardType { get; set; }
        //奖励的值
        [JsonProperty("AwardValue")]
        public int AwardValue { get; set; }
        //奖励数量
        [JsonProperty("AwardNum")]
        public int AwardNum { get; set; }
        //等级
        [JsonProperty("Level")]
        public int Level { get; set; }
        //附带的技能
        [JsonProperty("SkillNew")]
        public string SkillNew { get; set; }
        //契约的奖励事件
        [JsonProperty("ContractCondition")]
        public string ContractCondition { get; set; }
    }

    //获取排行榜信息
    public class GetBannerResp
    {
        //排行榜banner地址
        [JsonProperty("banner_address")]
        public string banner_address { get; set; }

        //排行榜主奖励
        [JsonProperty("main_award")]
        public int main_award { get; set; }

        //排行榜门槛
        [JsonProperty("rank_section")]
        public string rank_section { get; set; }

        //排行榜列表
        [JsonProperty("awards")]
        public List<AbyssCommonAwardData> awards { get; set; }

    }

}
