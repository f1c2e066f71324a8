// Part of the game-server stand-in (not rebuilt): the adventures' operations that change a player's values (dungeon, star expedition, journey, devil trials).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Answers an adventure operation that changes the player's values; null lets the data file answer.</summary>
        string Adventures(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            if (folder == "dungeon")
                return Dungeon(player, op, form);
            if (folder == "pve")
                return Expedition(player, op, form);
            if (folder == "Journey")
                return Journey(player, op, form);
            if (folder == "NewBoss" || folder == "bosstower")
                return Devil(player, folder, op, form);
            return null;
        }

        /// <summary>
        /// The devil trials, new (NewBoss: glory, guardian medals) and old (bosstower: trial coins, trial stones): a fight
        /// or sweep spends a medal (stone) and sends each team with cards against the boss (each card takes 300 of its
        /// HP; at 0 the next floor's boss comes), keeping the coins, exp and glory (trial coins) won; buffs bought for gems
        /// and refreshed (a cooldown, cleared for gems); medals (stones) bought for gems; the teams saved; the shop's
        /// cards paid with glory (trial coins) reach the player's cards; null lets the data file answer.
        /// </summary>
        string Devil(Player player, string folder, string op, Dictionary<string, string> form)
        {
            string coin = folder == "NewBoss" ? "EvidenceGlory" : "TrialCoins";
            string stone = folder == "NewBoss" ? "GuardianMedal" : "TrialStone";
            JsonNode trial = Own(player, folder + "/Default")["data"];
            JsonNode gains = Own(player, folder + "/GetGain")["data"];
            JsonNode store = Own(player, folder + "/Store")["data"];
            JsonObject info = Info(player);
            switch (op)
            {
                case "GetGain":
                {
                    // A refresh offers the next gains of the pool and waits RefreshCd seconds.
                    if (form.TryGetValue("Type", out string type) && type == "Refresh")
                    {
                        JsonArray pool = gains["Pool"].AsArray();
                        int first = pool.IndexOf(pool.First(g => g["GainId"].ToString() == gains["UserGain"][gains["UserGain"].AsArray().Count - 1]["GainId"].ToString())) + 1;
                        gains["UserGain"] = new JsonArray(Enumerable.Range(first, 2).Select(i => pool[i % pool.Count].DeepClone()).ToArray());
                        gains["RefreshTime"] = gains["RefreshCd"].ToString();
                    }
                    gains["Cash"] = info["Cash"].ToString();
                    return Ok(gains.DeepClone());
                }
                case "BuyTime":
                    if (!Spend(info, "Cash", Number(gains["RefreshCost"])))
                        return Fail("Not enough gems.");
                    gains["RefreshTime"] = "0";
                    return Done(new JsonObject { ["Cash"] = Number(gains["RefreshCost"]) });
                case "ExchangeGian":
                {
                    form.TryGetValue("GianId", out string gainId);
                    JsonNode gain = gains["UserGain"].AsArray().First(g => g["GainId"].ToString() == gainId);
                    if (!Spend(info, "Cash", Number(gain["Price"])))
                        return Fail("Not enough gems.");
                    gains["Cash"] = info["Cash"].ToString();
                    gain["IsBuy"] = "1";
                    gains["CurrentGain"] = new JsonObject { ["GainId"] = gainId, ["GainName"] = gain["GainName"].ToString() };
                    trial["CurrentGain"] = gains["CurrentGain"].DeepClone();
                    return Done(new JsonObject { ["CurrentGain"] = gains["CurrentGain"].DeepClone(), ["Cash"] = Number(gain["Price"]) });
                }
                case "BuyTrialStone":
                    if (!Spend(info, "Cash", Number(trial["Price"])))
                        return Fail("Not enough gems.");
                    Add(trial, stone, 1);
                    Add(trial, "Price", 10);
                    return Done(new JsonObject { ["TrialStone"] = trial[stone].ToString(), ["Price"] = trial["Price"].ToString() });
                case "SetUserCardGroup":
                {
                    form.TryGetValue("GroupType", out string group);
                    JsonArray owned = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
                    JsonNode team = trial["CardGroup"][group];
                    form.TryGetValue("CardIds", out string teamCards);
                    form.TryGetValue("RuneIds", out string teamRunes);
                    team["Cards"] = new JsonArray((teamCards ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries)
                        .Select(id => (JsonNode)new JsonObject { ["UserCardId"] = id, ["CardId"] = owned.First(c => c["UserCardId"].ToString() == id)["CardId"].ToString() }).ToArray());
                    team["Runes"] = new JsonArray((teamRunes ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries)
                        .Select(id => (JsonNode)new JsonObject { ["UserRuneId"] = id }).ToArray());
                    return Done(new JsonObject());
                }
                case "Store":
                    store[coin] = trial[coin].ToString();
                    return null;
                case "BuyGoods":
                {
                    form.TryGetValue("GoodsId", out string goodsId);
                    form.TryGetValue("GoodsType", out string goodsType);
                    JsonNode goods = goodsType == "1"
                        ? store["StoreProps"].AsArray().First(g => g["PropId"].ToString() == goodsId)
                        : store["StoreCards"].AsArray().First(g => g["CardId"].ToString() == goodsId);
                    if (Number(goods["RemainTimes"]) <= 0)
                        return Fail("None of these are left.");
                    if (!Spend(trial, coin, Number(goods["Price"])))
                        return Fail(folder == "NewBoss" ? "Not enough glory evidence." : "Not enough trial coins.");
                    store[coin] = trial[coin].ToString();
                    Add(goods, "RemainTimes", -1);
                    if (goodsType != "1" && goods["Type"].ToString() == "0")
                        AddCard(player, goodsId);
                    return Done(new JsonObject { [coin] = Number(goods["Price"]) });
                }
                case "Fight":
                case "Sweep":
                {
                    JsonNode[] teams = trial["CardGroup"].AsObject().Select(g => g.Value).Where(g => g["Cards"].AsArray().Count > 0).ToArray();
                    if (teams.Length == 0)
                        return Fail("Put cards into a team first.");
                    if (!Spend(trial, stone, 1))
                        return Fail(folder == "NewBoss" ? "No guardian medals left." : "No trial stones left.");
                    JsonNode boss = trial["CurrentBoss"];
                    JsonArray battles = new JsonArray();
                    JsonObject total = new JsonObject { ["Coins"] = 0, ["Exp"] = 0, [coin] = 0 };
                    foreach (JsonNode team in teams)
                    {
                        JsonObject battle = (JsonObject)Load(folder + "/Fight")["data"][0].DeepClone();
                        JsonNode record = battle["data"];
                        FightSide(battle, "AttackPlayer", player.Uid, player.NickName, info["Level"].ToString(), TeamCards(player, team["Cards"].AsArray().Select(c => c["UserCardId"].ToString())));
                        FightDefender(battle, folder + "-" + trial["CurrentLayer"], BaseCard(boss["BossCardId"].ToString())["CardName"].ToString(), trial["CurrentLayer"].ToString(), boss["BossCardId"] + "&" + Math.Min(Number(trial["CurrentLayer"]), 10));
                        record["BattleId"] = folder + "-" + trial["CurrentLayer"];
                        Add(boss, "BossCurrentHp", -300 * team["Cards"].AsArray().Count);
                        if (Number(boss["BossCurrentHp"]) <= 0)
                        {
                            Add(trial, "CurrentLayer", 1);
                            boss["BossCurrentHp"] = boss["BossHp"].ToString();
                        }
                        JsonNode award = record["ExtData"]["Award"];
                        foreach (string key in new[] { "Coins", "Exp", coin })
                            total[key] = Number(total[key]) + Number(award[key]);
                        Add(info, "Coins", Number(award["Coins"]));
                        AddExp(info, Number(award["Exp"]));
                        Add(trial, coin, Number(award[coin]));
                        record["ExtData"]["User"] = LevelInfo(info);
                        battles.Add(battle);
                    }
                    if (op == "Fight")
                        return Ok(battles);
                    return Ok(new JsonObject { ["Award"] = total, ["UserLevelInfo"] = battles[battles.Count - 1]["data"]["ExtData"]["User"].DeepClone() });
                }
            }
            return null;
        }

        /// <summary>
        /// The journey: the boss asked (GetUserJourneyInfo, JourneyFight by userJourneyId, from the boss list), its fight
        /// (a win catches it: HP 0, its award open; the points and coins won are kept; a boss caught or fled is refused),
        /// the cooldown cleared for gems, a friend's contribution collected once, and the player's own row in the rank;
        /// null lets the data file answer.
        /// </summary>
        string Journey(Player player, string op, Dictionary<string, string> form)
        {
            JsonNode status = Own(player, "Journey/GetUserJourneysStatus")["data"]["journeyList"];
            JsonNode detail = Own(player, "Journey/GetUserJourneyInfo")["data"]["userJourneyInfo"];
            form.TryGetValue("userJourneyId", out string bossId);
            JsonNode boss = status["journeyList"].AsArray().FirstOrDefault(b => b["UserJourneyId"].ToString() == bossId);
            switch (op)
            {
                case "GetUserJourneyInfo":
                {
                    if (boss == null)
                        return Fail("No such boss.");
                    JsonObject info = (JsonObject)detail.DeepClone();
                    foreach (string key in new[] { "UserJourneyId", "JourneyName", "Grade", "Level", "Status", "FleeTime", "HPCurrent", "HPCount" })
                        info[key] = boss[key].ToString();
                    info["JourneyBigAvatar"] = info["JourneyBigAvatar"].ToString().Replace("701", bossId);
                    return Ok(new JsonObject { ["userJourneyInfo"] = info });
                }
                case "JourneyFight":
                {
                    if (boss == null || boss["Status"].ToString() != "1" || Number(boss["FleeTime"]) <= 0)
                        return Fail("This boss can no longer be fought.");
                    JsonObject answer = Load("Journey/JourneyFight");
                    JsonNode award = answer["data"]["ExtData"]["Award"];
                    FightRecord(answer, player.Uid, player.NickName, Info(player)["Level"].ToString());
                    FightDefender(answer, "journey-" + bossId, boss["JourneyName"].ToString(), boss["Level"].ToString(), boss["JourneyAvatar"] + "&" + Math.Min(Number(boss["Level"]) / 2, 10));
                    answer["data"]["BattleId"] = "journey-" + bossId;
                    boss["HPCurrent"] = "0";
                    boss["Status"] = "2";
                    boss["enableAward"] = "1";
                    boss["LastAttackerName"] = player.NickName;
                    Add(status, "userPoints", Number(award["attackPoint"]));
                    Own(player, "Journey/GetRankRewardList")["data"]["point"] = status["userPoints"].ToString();
                    Add(Info(player), "Coins", Number(award["Coins"]));
                    detail["CDTime"] = detail["max_cd_time"].ToString();
                    return answer.ToJsonString();
                }
                case "GetJourneyPointReward":
                {
                    if (boss == null || boss["enableAward"].ToString() != "1")
                        return Fail("No kill points to collect from this boss.");
                    JsonObject answer = Load("Journey/GetJourneyPointReward");
                    answer["data"]["bossInfo"] = new JsonObject { ["Grade"] = boss["Grade"].ToString(), ["NickName"] = boss["JourneyName"].ToString() };
                    boss["enableAward"] = "0";
                    Add(status, "userPoints", Number(answer["data"]["pointAward"]["totalPoint"]));
                    Own(player, "Journey/GetRankRewardList")["data"]["point"] = status["userPoints"].ToString();
                    return answer.ToJsonString();
                }
                case "ClearCDTime":
                {
                    int block = Number(detail["clear_cd_time"]["time"]);
                    int cash = (Number(detail["CDTime"]) + block - 1) / block * Number(detail["clear_cd_time"]["cash"]);
                    if (!Spend(Info(player), "Cash", cash))
                        return Fail("Not enough gems.");
                    detail["CDTime"] = "0";
                    return Done(new JsonObject { ["Cash"] = cash });
                }
                case "GetContributePoints":
                {
                    form.TryGetValue("friendUid", out string friendUid);
                    JsonNode friend = Own(player, "Journey/GetFriendContributeList")["data"]["friendPointsList"].AsArray().FirstOrDefault(f => f["friendId"].ToString() == friendUid);
                    if (friend == null)
                        return Fail("No contribution from this player.");
                    int point = Number(friend["contributePoint"]);
                    friend["contributePoint"] = "0";
                    Add(status, "userPoints", point);
                    Own(player, "Journey/GetRankRewardList")["data"]["point"] = status["userPoints"].ToString();
                    return Done(new JsonObject { ["point"] = point, ["achievedPointsTarget"] = new JsonArray() });
                }
                case "GetMyRandList":
                {
                    JsonObject info = Info(player);
                    JsonArray ranks = (JsonArray)Load("Journey/GetRandList")["data"]["rankList"];
                    ranks.Add(new JsonObject { ["uid"] = player.Uid, ["nickName"] = player.NickName, ["level"] = info["Level"].ToString(), ["point"] = status["userPoints"].ToString(), ["rank"] = status["userPointRank"].ToString(), ["avatar"] = info["Avatar"].ToString(), ["sex"] = player.Sex });
                    return Ok(new JsonObject { ["rankList"] = ranks.DeepClone() });
                }
            }
            return null;
        }

        /// <summary>
        /// The star expedition: the team made (SetUserCardOption: its cards, all alive, become the lineup, a ticket spent;
        /// with preCard 1, or by setPreCard, also the preset), the lineup's fighters and revivals, a mission's fight
        /// against its enemy (GetEnemy: the mission reached; a win passes it, adds its points and takes its damage from
        /// the team's HP and the damage it deals to the defender's hero from the entry themes' life, EntryHP; GetRecord and
        /// ManualFight play that fight again; the enemy shown with its entry themes), the award exchange (refused below its points
        /// or with no exchanges left; each award paid by its type), the secret store and the reset; null lets the data file answer.
        /// </summary>
        string Expedition(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject expedition = Own(player, "pve/Default");
            JsonObject lineup = Own(player, "pve/GetUserCardGroup");
            // The lineup's runes are the player's own (GetUserRunes), each keeping its fight flag.
            string[] fighting = lineup["runeData"].AsArray().Where(r => r["fight"].ToString() == "1").Select(r => r["UserRuneId"].ToString()).ToArray();
            lineup["runeData"] = new JsonArray(Own(player, "rune/GetUserRunes")["data"]["Runes"].AsArray().Select(r => (JsonNode)new JsonObject { ["UserRuneId"] = r["UserRuneId"].ToString(), ["fight"] = fighting.Contains(r["UserRuneId"].ToString()) ? "1" : "0" }).ToArray());
            JsonObject awards = Own(player, "pve/GetAwardInfo");
            JsonArray missions = Load("pve/GetEnemy")["Missions"].AsArray();
            JsonNode mission = missions[Math.Min(Number(expedition["data"]["ThroughMissionNum"]), missions.Count - 1)];
            form.TryGetValue("CardIds", out string cardIds);
            string[] chosen = (cardIds ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries);
            JsonArray preset = new JsonArray(chosen.Select(id => (JsonNode)new JsonObject { ["UserCardId"] = id }).ToArray());
            switch (op)
            {
                case "SetUserCardOption":
                    expedition["openstatus"] = "1";
                    expedition["CardGroupStatus"] = "1";
                    Add(expedition, "ticketNum", -1);
                    expedition["data"]["FourNum"] = chosen.Length.ToString();
                    expedition["data"]["FourAliveNum"] = chosen.Length.ToString();
                    lineup["data"] = new JsonArray(chosen.Select(id => (JsonNode)new JsonObject { ["UserCardId"] = id, ["fight"] = "0", ["alive"] = "1" }).ToArray());
                    if (form.TryGetValue("preCard", out string keep) && keep == "1")
                        expedition["preCardGroup"] = preset;
                    return Done(null);
                case "setPreCard":
                    expedition["preCardGroup"] = preset;
                    return Done(null);
                case "GetCardGroup":
                    return lineup.ToJsonString();
                case "SetUserCardGroup":
                {
                    form.TryGetValue("RuneIds", out string fightRunes);
                    foreach (JsonNode card in lineup["data"].AsArray())
                        card["fight"] = chosen.Contains(card["UserCardId"].ToString()) ? "1" : "0";
                    foreach (JsonNode rune in lineup["runeData"].AsArray())
                        rune["fight"] = (fightRunes ?? "").Split('_').Contains(rune["UserRuneId"].ToString()) ? "1" : "0";
                    return Done(null);
                }
                case "ReliveCard":
                {
                    form.TryGetValue("UserCardId", out string fallen);
                    if (!Spend(Info(player), "Cash", Number(lineup["reviviExpand"])))
                        return Fail("Not enough gems.");
                    lineup["data"].AsArray().First(c => c["UserCardId"].ToString() == fallen)["alive"] = "1";
                    return Done(null);
                }
                case "GetEnemy":
                {
                    // The mission's enemy with the entry themes its fight's defender carries.
                    JsonObject answer = (JsonObject)mission.DeepClone();
                    answer["status"] = 1;
                    answer["EntryStatus"] = expedition["EntryStatus"].ToString();
                    answer["EntryInfos"] = Load("pve/Fight")["data"]["DefendPlayer"]["hero_spells"].DeepClone();
                    return answer.ToJsonString();
                }
                case "Fight":
                {
                    JsonNode state = expedition["data"];
                    if (Number(state["ThroughMissionNum"]) >= missions.Count)
                        return Fail("Every mission of the expedition is passed.");
                    JsonObject answer = Load("pve/Fight");
                    string[] fighters = lineup["data"].AsArray().Where(c => c["fight"].ToString() == "1").Select(c => c["UserCardId"].ToString()).ToArray();
                    FightSide(answer, "AttackPlayer", player.Uid, player.NickName, Info(player)["Level"].ToString(), TeamCards(player, fighters.Length > 0 ? fighters : lineup["data"].AsArray().Select(c => c["UserCardId"].ToString())));
                    FightDefender(answer, "pve-" + state["ThroughMissionNum"], mission["NickName"].ToString(), mission["Level"].ToString(), string.Join("_", mission["Card"].AsArray().Select(c => c["CardId"] + "&" + c["Level"])));
                    Add(state, "ThroughMissionNum", 1);
                    expedition["MissionNum"] = state["ThroughMissionNum"].ToString();
                    state["SurplusHp"] = Math.Max(0, Number(state["SurplusHp"]) - Number(mission["Damage"])).ToString();
                    Add(expedition, "CurrentPoint", Number(mission["AwardPoint"]));
                    // The entry themes' life loses what the record's hero HP changes (1022) take from the defender's hero.
                    int dealt = Actions(answer).Where(o => HitsHero(o, "def")).Sum(o => -Number(o["Value"]));
                    expedition["EntryHP"] = Math.Max(0, Number(expedition["EntryHP"]) - dealt).ToString();
                    awards["Point"] = expedition["CurrentPoint"].ToString();
                    player.Own["pve/GetRecord"] = (JsonObject)answer.DeepClone();
                    player.Own["pve/ManualFight"] = (JsonObject)answer.DeepClone();
                    return answer.ToJsonString();
                }
                case "Exchange":
                {
                    form.TryGetValue("GoodsId", out string goodsId);
                    JsonNode goods = awards["data"].AsArray().First(g => g["goodsId"].ToString() == goodsId);
                    if (Number(goods["buyTimes"]) <= 0)
                        return Fail("No exchanges of this award are left.");
                    if (!Spend(awards, "Point", Number(goods["point"])))
                        return Fail("Not enough points.");
                    expedition["CurrentPoint"] = awards["Point"].ToString();
                    Add(goods, "buyTimes", -1);
                    PassGive(player, goods);
                    return Done(null);
                }
                case "BuyOccult":
                {
                    form.TryGetValue("OccultId", out string occultId);
                    JsonNode goods = Own(player, "pve/GetOccult")["data"].AsArray().First(g => g["OccultId"].ToString() == occultId);
                    if (!Spend(Info(player), "Cash", Number(goods["price"])))
                        return Fail("Not enough gems.");
                    Add(goods, "validNum", -1);
                    return Done(null);
                }
                case "ResetPve":
                {
                    // The expedition starts over (a new team, the first mission, full HP); tickets, points and the preset stay.
                    JsonObject fresh = Load("pve/Default");
                    foreach (string key in new[] { "ticketNum", "CurrentPoint", "preCardGroup" })
                        fresh[key] = expedition[key].DeepClone();
                    player.Own["pve/Default"] = fresh;
                    player.Own.Remove("pve/GetUserCardGroup");
                    player.Own.Remove("pve/GetRecord");
                    return Done(null);
                }
            }
            return null;
        }

        /// <summary>
        /// The dungeon: a floor's fight (won, as its record plays: the floor reached rises and its coins, exp and rage
        /// are kept), the sweep (its exp, and the level info the sweep box reads), rage buffs bought with rage and
        /// refreshed (a cooldown, cleared for gems), rage and revivals bought for gems, and the records of the floor
        /// asked; null lets the data file answer.
        /// </summary>
        string Dungeon(Player player, string op, Dictionary<string, string> form)
        {
            JsonNode dungeon = Own(player, "dungeon/GetUserDungeon")["data"];
            JsonNode user = dungeon["UserDungeon"];
            JsonNode offers = Own(player, "dungeon/Buffer")["data"];
            JsonObject info = Info(player);
            form.TryGetValue("Layer", out string layer);
            switch (op)
            {
                case "Sweep":
                {
                    user["RaidsStatus"] = "1";
                    JsonObject answer = Load("dungeon/Sweep");
                    Add(info, "Coins", Number(answer["data"]["Award"]["Coins"]));
                    AddExp(info, Number(answer["data"]["Award"]["Exp"]));
                    Add(user, "Anger", Number(answer["data"]["Award"]["Anger"]));
                    answer["data"]["UserLevelInfo"] = LevelInfo(info);
                    return answer.ToJsonString();
                }
                case "BuyBuffer":
                {
                    form.TryGetValue("BuffId", out string buffId);
                    JsonNode buff = offers["Buffers"].AsArray().First(b => b["BuffId"].ToString() == buffId);
                    if (!Spend(user, "Anger", Number(buff["Anger"])))
                        return Fail("Not enough rage.");
                    dungeon["BuffId"] = buffId;
                    dungeon["Content"] = buff["Content"].ToString();
                    offers["DisableBuff"].AsArray().Add(buffId);
                    return Done(new JsonObject { ["DisableBuff"] = offers["DisableBuff"].DeepClone() });
                }
                case "RefreshBuffer":
                {
                    // The next three of the pool are offered, and the next refresh waits CdTime seconds.
                    JsonArray pool = offers["Pool"].AsArray();
                    int first = pool.IndexOf(pool.First(b => b["BuffId"].ToString() == offers["Buffers"][2]["BuffId"].ToString())) + 1;
                    offers["Buffers"] = new JsonArray(Enumerable.Range(first, 3).Select(i => pool[i % pool.Count].DeepClone()).ToArray());
                    offers["BufferCd"] = offers["CdTime"].ToString();
                    offers["DisableBuff"] = new JsonArray();
                    return Ok(offers.DeepClone());
                }
                case "ClearBufferCd":
                {
                    int cash = (Number(offers["BufferCd"]) + Number(offers["CdTime"]) - 1) / Number(offers["CdTime"]) * Number(offers["CdCash"]);
                    if (!Spend(info, "Cash", cash))
                        return Fail("Not enough gems.");
                    offers["BufferCd"] = "0";
                    return Done(new JsonObject { ["Cash"] = cash });
                }
                case "BuyAnger":
                {
                    if (!Spend(info, "Cash", Number(offers["AngerCash"])))
                        return Fail("Not enough gems.");
                    Add(user, "Anger", Number(offers["AngerNum"]));
                    return Done(new JsonObject { ["Cash"] = Number(offers["AngerCash"]), ["Anger"] = user["Anger"].ToString() });
                }
                case "BuyResurrection":
                {
                    int cash = Number(dungeon["RCash"]);
                    if (!Spend(info, "Cash", cash))
                        return Fail("Not enough gems.");
                    Add(user, "Resurrection", 1);
                    Add(dungeon, "RCash", cash);
                    return Done(new JsonObject { ["Cash"] = cash, ["NextCash"] = dungeon["RCash"].ToString() });
                }
                case "GetStrategy":
                {
                    // Each record row of the floor asked names its own record (its place in the records) in its Url.
                    JsonArray records = Load("dungeon/GetStrategy")["data"].AsArray();
                    foreach (JsonNode record in records)
                        record["Url"] = "dungeon.php?do=GetStrategyBattle&id=" + (records.IndexOf(record) + 1);
                    return Ok(new JsonArray(records.Where(r => r["Layer"].ToString() == layer).Select(r => r.DeepClone()).ToArray()));
                }
                case "GetStrategyBattle":
                {
                    // A floor record replays the record its row named: its recorder against the keeper of its floor.
                    JsonArray records = Load("dungeon/GetStrategy")["data"].AsArray();
                    JsonNode recorder = int.TryParse(form.GetValueOrDefault("id"), out int id) && id >= 1 && id <= records.Count ? records[id - 1] : null;
                    if (recorder == null)
                        return Fail("No such record.");
                    JsonObject answer = FightRecord(Load("dungeon/Fight"), "strategy", recorder["NickName"].ToString(), recorder["Level"].ToString());
                    return Keeper(answer, int.Parse(recorder["Layer"].ToString())).ToJsonString();
                }
                case "Fight":
                {
                    // A floor is open up to the one after the floor reached; no floor chosen fights that one.
                    int floor = string.IsNullOrEmpty(layer) || layer == "0" ? Number(user["CurrentLayer"]) + 1 : int.Parse(layer);
                    if (floor > Number(user["CurrentLayer"]) + 1)
                        return Fail("This floor is not open yet.");
                    JsonObject answer = Load("dungeon/Fight");
                    JsonNode award = answer["data"]["ExtData"]["Award"];
                    award["Coins"] = (Number(award["Coins"]) * floor / 4).ToString();
                    award["Exp"] = (Number(award["Exp"]) * floor / 4).ToString();
                    Add(info, "Coins", Number(award["Coins"]));
                    AddExp(info, Number(award["Exp"]));
                    Add(user, "Anger", Number(award["Anger"]));
                    if (floor > Number(user["CurrentLayer"]))
                        user["CurrentLayer"] = floor.ToString();
                    DailyTaskStep(player, "Dungeon");
                    answer["data"]["ExtData"]["User"] = LevelInfo(info);
                    Keeper(FightRecord(answer, player.Uid, player.NickName, info["Level"].ToString()), floor);
                    answer["data"]["BattleId"] = "dungeon-" + floor;
                    // A manual fight's next step (FightManual) plays the rest of this record.
                    player.Own["dungeon/FightManual"] = (JsonObject)answer.DeepClone();
                    return answer.ToJsonString();
                }
            }
            return null;
        }

        /// <summary>The floor's keeper on a dungeon fight's defending side: a Marsh Lizard and, from floor 5, an Ash Imp, a level each 5 floors.</summary>
        JsonObject Keeper(JsonObject battle, int floor)
        {
            return FightDefender(battle, "dungeon-" + floor, "Floor " + floor + " Keeper", (floor / 2).ToString(), "3&" + Math.Min(floor / 5, 10) + (floor >= 5 ? "_4&" + Math.Min(floor / 5, 10) : ""));
        }

        /// <summary>The player's cards of these ids as a fight side's card list ("CardId&amp;Level" joined by "_").</summary>
        string TeamCards(Player player, IEnumerable<string> userCardIds)
        {
            return string.Join("_", userCardIds.Select(id => UserCard(player, id)).Where(c => c != null).Select(c => c["CardId"] + "&" + c["Level"]));
        }

        /// <summary>The player's level and exp as a fight's or sweep's answer gives them back (User, UserLevelInfo).</summary>
        static JsonObject LevelInfo(JsonObject info)
        {
            return new JsonObject { ["Level"] = info["Level"].ToString(), ["Exp"] = info["Exp"].ToString(), ["PrevExp"] = info["PrevExp"].ToString(), ["NextExp"] = info["NextExp"].ToString() };
        }

        static string Done(JsonObject data)
        {
            JsonObject answer = new JsonObject { ["status"] = 1 };
            if (data != null)
                answer["data"] = data;
            return answer.ToJsonString();
        }
    }
}
