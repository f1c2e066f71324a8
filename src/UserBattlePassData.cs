/*
 * Holds battle-pass state in a lazily created singleton and derives red-point flags from it. The
 * classes below, mapped with Newtonsoft.Json attributes, form the BattlePassAllInfo tree. The
 * static CheckRedPoint methods walk its quests, store entries, level rewards and server-wide
 * reward stages, returning true at the first pending item. Those checks read the private instance
 * field directly, so Instance must have been accessed and BattlePassAllInfo, recNormal and
 * recAdvanced assigned before any of them runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class UserBattlePassData
{
    static UserBattlePassData instance;
    public static UserBattlePassData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserBattlePassData();
            }

            return instance;
        }
    }

    public BattlePassAllInfo BattlePassAllInfo;

    public List<GoodsData> BattlePassGiftList;

    public ParticipateServerData[] ParticipateServer;

    public List<GameServerItem> GameServerItemList;

    /// <summary>
    /// Indexed by battle-pass level, and CheckRedPointForBonus never reads index 0. Each array must
    /// be longer than Roleinfo.Level or that check throws.
    /// </summary>
    public bool[] recNormal;
    public bool[] recAdvanced;

    //红点逻辑：任务完成待领取、商店有赠礼、有奖励待领取、有全服奖励待领取
    public static bool CheckRedPoint()
    {
        // Short-circuits in this order, so a later group is only inspected when all earlier ones
        // are clear. A null array met on the way throws.
        if (CheckRedPointForTask()) { return true; }
        if (CheckRedPointForShop()) { return true; }
        if (CheckRedPointForBonus()) { return true; }
        if (CheckRedPointForFullServiceBonus()) { return true; }
        return false;
    }

    public static bool CheckRedPointForTask()
    {
        // Weekly, daily, season and VIP quests each count when finished but not yet rewarded.
        if (CheckRedPointForWeeklyTask()) { return true; }
        if (CheckRedPointForDailyTask()) { return true; }
        if (CheckRedPointForSeaonlyTask()) { return true; }
        if (CheckRedPointForVipCheckTask()) { return true; }
        return false;
    }
    public static bool CheckRedPointForWeeklyTask()
    {
        for (int i = 0; i < instance.BattlePassAllInfo.Quests.Weekly.Length; i++)
        {
            if (instance.BattlePassAllInfo.Quests.Weekly[i].Finished && !instance.BattlePassAllInfo.Quests.Weekly[i].Rewared)
            {
                return true;
            }
        }
        return false;
    }
    public static bool CheckRedPointForDailyTask()
    {
        for (int i = 0; i < instance.BattlePassAllInfo.Quests.Daily.Length; i++)
        {
            if (instance.BattlePassAllInfo.Quests.Daily[i].Finished && !instance.BattlePassAllInfo.Quests.Daily[i].Rewared)
            {
                return true;
            }
        }
        return false;
    }
    public static bool CheckRedPointForSeaonlyTask()
    {
        for (int i = 0; i < instance.BattlePassAllInfo.Quests.Seaonly.Length; i++)
        {
            if (instance.BattlePassAllInfo.Quests.Seaonly[i].Finished && !instance.BattlePassAllInfo.Quests.Seaonly[i].Rewared)
            {
                return true;
            }
        }
        return false;
    }
    public static bool CheckRedPointForVipCheckTask()
    {
        for (int i = 0; i < instance.BattlePassAllInfo.Quests.VipCheck.Length; i++)
        {
            if (instance.BattlePassAllInfo.Quests.VipCheck[i].Finished && !instance.BattlePassAllInfo.Quests.VipCheck[i].Rewared)
            {
                return true;
            }
        }
        return false;
    }
    public static bool CheckRedPointForShop()
    {
        // A single store entry with Newquantity set is enough to light the point.
        for (int i = 0; i < instance.BattlePassAllInfo.Stores.Length; i++)
        {
            if (instance.BattlePassAllInfo.Stores[i].Newquantity)
            {
                return true;
            }
        }
        return false;
    }

    public static bool CheckRedPointForBonus()
    {
        // A positive RecNum counts as pending rewards on its own, before the per-level flags are
        // read.
        if (instance.BattlePassAllInfo.LevelAward.MaxInfo.RecNum > 0)
        {
            return true;
        }
        // Example: at Level 3 the loop reads recNormal[1] through recNormal[3], and any false
        // entry means a normal reward is unclaimed.
        for (int i = 1; i <= instance.BattlePassAllInfo.Roleinfo.Level; i++)
        {
            if (!instance.recNormal[i])
            {
                return true;
            }
        }

        // Advanced rewards only count when Vip is non-zero.
        if (instance.BattlePassAllInfo.Roleinfo.Vip == 0)
        {
            return false;
        }

        for (int i = 1; i <= instance.BattlePassAllInfo.Roleinfo.Level; i++)
        {
            if (!instance.recAdvanced[i])
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckRedPointForFullServiceBonus()
    {
        // Holds the received stage indexes reported by the server.
        HashSet<long> hasReceived = new HashSet<long>();
        // Below level 20 the server-wide rewards never show a point.
        if (instance.BattlePassAllInfo.Roleinfo.Level < 20)
        {
            return false;
        }

        if (instance.BattlePassAllInfo.GlobalAward.AwardReceived != null)
        {
            for (int i = 0; i < instance.BattlePassAllInfo.GlobalAward.AwardReceived.Length; i++)
            {
                hasReceived.Add(instance.BattlePassAllInfo.GlobalAward.AwardReceived[i]);
            }
        }

        // Stages are walked in order, and the walk stops at the first stage whose UpgCum exceeds
        // VipPurchased, so the array must be sorted by UpgCum. Example: VipPurchased 150, UpgCum
        // 50, 100, 200 and AwardReceived [0]. Stage 0 is claimed, stage 1 is reached and
        // unclaimed, so the result is true.
        for (int i = 0; i < instance.BattlePassAllInfo.GlobalAward.AwardStages.Length; i++)
        {
            if (instance.BattlePassAllInfo.GlobalAward.VipPurchased < instance.BattlePassAllInfo.GlobalAward.AwardStages[i].UpgCum)
            {
                break;
            }
            
            // A null received list means every reached stage is unclaimed.
            if (instance.BattlePassAllInfo.GlobalAward.AwardReceived == null)
            {
                return true;
            }
            if (!hasReceived.Contains(i))
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Root of the battle-pass reply; each property maps the snake_case key named in its attribute.
/// </summary>
public class BattlePassAllInfo
{
    [JsonProperty("roleinfo")]
    public Roleinfo Roleinfo { get; set; }

    [JsonProperty("confinfo")]
    public Confinfo Confinfo { get; set; }

    [JsonProperty("quests")]
    public Quests Quests { get; set; }

    [JsonProperty("stores")]
    public Product[] Stores { get; set; }

    [JsonProperty("level_award")]
    public LevelAward LevelAward { get; set; }

    [JsonProperty("global_award")]
    public GlobalAward GlobalAward{ get; set; }

    [JsonProperty("up_award")]
    public UpAward UpAward{ get; set; }
}

public class Confinfo
{
    [JsonProperty("level_exp")]
    public long LevelExp { get; set; }

    [JsonProperty("level_consume")]
    public long LevelConsume { get; set; }

    [JsonProperty("exp_limit")]
    public long ExpLimit { get; set; }

    /// <summary>
    /// Parsed as a DateTimeOffset, while left_time stays text.
    /// </summary>
    [JsonProperty("start_time")]
    public System.DateTimeOffset StartTime { get; set; }

    [JsonProperty("left_time")]
    public string LeftTime { get; set; }

    [JsonProperty("img_url")]
    public string ImgUrl { get; set; }
}

public class GlobalAward
{
    [JsonProperty("vip_purchased")]
    public long VipPurchased { get; set; }

    [JsonProperty("bpass_level_limit")]
    public long BpassLevelLimit { get; set; }

    [JsonProperty("award_received")]
    public long[] AwardReceived { get; set; }

    [JsonProperty("award_stages")]
    public AwardStage[] AwardStages { get; set; }
}

public class AwardStage
{
    /// <summary>
    /// Threshold compared with GlobalAward.VipPurchased to decide whether a stage has been reached.
    /// </summary>
    [JsonProperty("upg_cum")]
    public long UpgCum { get; set; }

    [JsonProperty("awards")]
    public Award[] Awards { get; set; }
}

public class Award
{
    [JsonProperty("AwardType")]
    public long AwardType { get; set; }

    [JsonProperty("AwardValue")]
    public long AwardValue { get; set; }

    /// <summary>
    /// With NullValueHandling.Ignore, a null value is skipped and the property stays null, so
    /// readers must check HasValue.
    /// </summary>
    [JsonProperty("AwardNum", NullValueHandling = NullValueHandling.Ignore)]
    public long? AwardNum { get; set; }

    [JsonProperty("Level", NullValueHandling = NullValueHandling.Ignore)]
    public long? Level { get; set; }

    [JsonProperty("SkillNew", NullValueHandling = NullValueHandling.Ignore)]
    public long? SkillNew { get; set; }

    [JsonProperty("ContractCondition", NullValueHandling = NullValueHandling.Ignore)]
    public long? ContractCondition { get; set; }
}

public class LevelAward
{
    [JsonProperty("awardscfg")]
    public Awardscfg[] Awardscfg { get; set; }

    /// <summary>
    /// These int lists are separate from UserBattlePassData.recNormal and recAdvanced, which are
    /// what the red-point check reads.
    /// </summary>
    [JsonProperty("rec_normal")]
    public List<int> RecNormal { get; set; }

    [JsonProperty("rec_advanced")]
    public List<int> RecAdvanced { get; set; }

    [JsonProperty("max_info")]
    public MaxInfo MaxInfo { get; set; }
}

public class Awardscfg
{
    [JsonProperty("level")]
    public long Level { get; set; }

    [JsonProperty("vip0awards")]
    public Award[] Vip0Awards { get; set; }

    [JsonProperty("vip1awards")]
    public Award[] Vip1Awards { get; set; }

    [JsonProperty("vip2awards")]
    public Award[] Vip2Awards { get; set; }
}


/// <summary>
/// Same shape as Award, without ContractCondition.
/// </summary>
public class VipAward
{
    [JsonProperty("AwardType")]
    public long AwardType { get; set; }

    [JsonProperty("AwardValue")]
    public long AwardValue { get; set; }

    [JsonProperty("AwardNum", NullValueHandling = NullValueHandling.Ignore)]
    public long? AwardNum { get; set; }

    [JsonProperty("Level", NullValueHandling = NullValueHandling.Ignore)]
    public long? Level { get; set; }

    [JsonProperty("SkillNew", NullValueHandling = NullValueHandling.Ignore)]
    public long? SkillNew { get; set; }
}

/// <summary>
/// All four quest groups share the Daily type, whose Finished and Rewared flags drive
/// CheckRedPointForTask.
/// </summary>
public class Quests
{
    [JsonProperty("daily")]
    public Daily[] Daily { get; set; }

    [JsonProperty("weekly")]
    public Daily[] Weekly { get; set; }

    [JsonProperty("seaonly")]
    public Daily[] Seaonly { get; set; }

    [JsonProperty("vip_check")]
    public Daily[] VipCheck { get; set; }
}
