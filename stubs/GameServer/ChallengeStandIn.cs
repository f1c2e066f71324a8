// Part of the game-server stand-in (the game's server is not rebuilt): the endless palace's run, fights and shops, the ruin explorers' exchange, the DLC points awards and stage fights and the evil wave's tickets and guide, per player.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>
        /// palace.php: Risk spends a ticket and opens the first floor of data/palace/Layers.json in the
        /// player's own palace/Default; Reset ends the run; NoCombat takes the named room of the floor
        /// for its action points and pays its coins and holy power (up to its Max); Skip passes a room that is not a
        /// boss's, with no award; a floor whose rooms are all taken leads to the next (PalaceRoomTaken);
        /// BuyItem buys tickets (9001), life (9002) or action points (9003) for their price in gems,
        /// up to the most held.
        /// </summary>
        string Palace(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject home = (JsonObject)Own(player, "palace/Default")["data"];
            JsonObject ticket = (JsonObject)home["InitPower"]["Ticket"];
            switch (op)
            {
                case "Risk":
                    if (!Spend(ticket, "Now", 1))
                        return Fail("No palace ticket left");
                    home["CurrentLayer"] = Load("palace/Layers")["data"][0].DeepClone();
                    return Ok(new JsonObject { ["CurrentLayer"] = home["CurrentLayer"].DeepClone() });
                case "Reset":
                    home.Remove("CurrentLayer");
                    return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
                case "NoCombat":
                case "Skip":
                    form.TryGetValue(op == "Skip" ? "senceId" : "SenceId", out string id);
                    JsonArray rooms = (JsonArray)home["CurrentLayer"]?["currentSence"];
                    int index = rooms == null ? -1 : rooms.ToList().FindIndex(r => r?["Id"]?.ToString() == id);
                    if (index < 0 || op == "Skip" && rooms[index]["IsBoss"]?.ToString() == "1")
                        return Fail("This room can't be entered");
                    if (op == "NoCombat" && !Spend(home["InitPower"]["ActionPower"], "Now", Number(rooms[index]["ActionPower"])))
                        return Fail("Not enough action points");
                    PalaceRoomTaken(home, rooms, index);
                    if (op == "Skip")
                        return Ok(new JsonObject());
                    JsonObject answer = Load("palace/NoCombat");
                    AddCoins(player, int.Parse(answer["data"]["Awards"]["Coins"].ToString()));
                    AddHolyPower(home, Number(answer["data"]["Awards"]["HolyPower"]));
                    return answer.ToJsonString();
                case "BuyItem":
                    form.TryGetValue("buyType", out string type);
                    JsonNode item = home["InitPower"][type == "9001" ? "Ticket" : type == "9002" ? "LifePiont" : type == "9003" ? "ActionPower" : ""];
                    if (item == null || Number(item["Now"]) >= Number(item["Max"]))
                        return Fail("You already hold as many as you can");
                    if (!Spend(Info(player), "Cash", Number(item["Price"])))
                        return Fail("Not enough gems");
                    item["Now"] = System.Math.Min(Number(item["Now"]) + Number(item["BuyNum"]), Number(item["Max"])).ToString();
                    return Ok(new JsonObject());
                default:
                    return PalaceRoomOrShop(player, home, op, form);
            }
        }

        /// <summary>Holy power a room pays joins the player's, up to the palace's Max (the rest is lost).</summary>
        static void AddHolyPower(JsonObject home, int amount)
        {
            JsonNode holy = home["InitPower"]["HolySpirit"];
            holy["Now"] = System.Math.Min(Number(holy["Now"]) + amount, Number(holy["Max"])).ToString();
        }

        /// <summary>
        /// A room of the run's floor is taken (left empty, as the client reads a room gone); once the floor's
        /// rooms are all taken the run goes on to the next floor of data/palace/Layers.json; past the last
        /// floor of the data the palace goes on with the last floor's rooms under the next floor's number.
        /// </summary>
        void PalaceRoomTaken(JsonObject home, JsonArray rooms, int index)
        {
            rooms[index] = new JsonObject();
            if (rooms.Any(r => r is JsonObject room && room.Count > 0))
                return;
            int next = Number(home["CurrentLayer"]["layerId"]) + 1;
            JsonArray floors = (JsonArray)Load("palace/Layers")["data"];
            JsonNode floor = (floors.FirstOrDefault(l => Number(l["layerId"]) == next) ?? floors[floors.Count - 1]).DeepClone();
            floor["layerId"] = next.ToString();
            home["CurrentLayer"] = floor;
        }

        /// <summary>
        /// SecretLand.php: the goods of the player's own SecretLand/GetExchange cost the points that the
        /// missions' fights add (ValidPoint of the player's own SecretLand/Default), which GetExchange
        /// answers as its point; a good with no exchanges left, or too few points, is refused; a prop
        /// good goes to the player. BuyEnergy fills the energy to 200 for the day's price in gems,
        /// while purchases are left.
        /// </summary>
        string ExplorersExchange(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject land = (JsonObject)Own(player, "SecretLand/Default")["data"];
            if (op == "BuyEnergy")
            {
                if (Number(land["EnergyTimes"]) <= 0)
                    return Fail("No energy purchases are left today.");
                if (!Spend(Info(player), "Cash", Number(land["Price"])))
                    return Fail("Not enough gems.");
                land["Energy"] = "200";
                Add(land, "EnergyTimes", -1);
                return Ok(new JsonObject { ["Energy"] = "200", ["EnergyTimes"] = land["EnergyTimes"].ToString(), ["Price"] = land["Price"].ToString() });
            }
            JsonObject shop = Own(player, "SecretLand/GetExchange");
            shop["point"] = land["ValidPoint"].ToString();
            if (op == "GetExchange")
                return shop.ToJsonString();
            form.TryGetValue("GoodsId", out string id);
            JsonNode goods = ((JsonArray)shop["data"]).FirstOrDefault(g => g["goodsId"].ToString() == id);
            if (goods == null || goods["times"].ToString() == "0" || !Spend(land, "ValidPoint", Number(goods["point"])))
                return Fail("This exchange is not possible");
            Add(goods, "times", -1);
            PassGive(player, goods);
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>
        /// seasonmapstagedlc.php?do=PointAward: the player's own seasonmapstagedlc/PointAward, its UserPoints
        /// the points that the stage fights add (the point of the player's own GetUserMapStages).
        /// </summary>
        JsonObject DlcPointAward(Player player)
        {
            JsonObject award = Own(player, "seasonmapstagedlc/PointAward");
            award["data"]["UserPoints"] = Own(player, "seasonmapstagedlc/GetUserMapStages")["point"].ToString();
            return award;
        }

        /// <summary>
        /// seasonmapstagedlc.php?do=ReceivePointAward: a points award of DlcPointAward is taken once,
        /// when the player's points reach it; its award goes to the player.
        /// </summary>
        string DlcReceivePointAward(Player player, Dictionary<string, string> form)
        {
            JsonObject data = (JsonObject)DlcPointAward(player)["data"];
            form.TryGetValue("ReceivePoint", out string point);
            if (data["Receive"] is not JsonArray)
                data["Receive"] = new JsonArray();
            JsonArray received = (JsonArray)data["Receive"];
            if (point == null || data["PointAward"][point] == null || received.Any(n => n.ToString() == point)
                || int.Parse(data["UserPoints"].ToString()) < int.Parse(point))
                return Fail("This award can't be taken");
            received.Add(point);
            JsonArray award = (JsonArray)data["PointAward"][point].DeepClone();
            foreach (JsonNode item in award)
                PassGive(player, item);
            return new JsonObject { ["status"] = 1, ["data"] = award }.ToJsonString();
        }

        /// <summary>
        /// seasonmapstagedlc.php: GetAchieveAward counts the player's stars of GetUserMapStages (stages with 1, 2,
        /// 3 stars, all stars) and points into userMapAchieve and each achievement's status (1 not reached, 2 to
        /// take, 3 taken); ReceiveAchieveAward gives a reached achievement's award once; ReceiveRankAward gives
        /// the rank tier's award once the chapter's ranking allows it (ReceiveStatus 1); GetMapAwardInfos
        /// (also seasonmapstage.php) lists the coins a stage's level pays (BonusWin, FirstBonusWin).
        /// </summary>
        string DlcAwards(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (op == "GetMapAwardInfos")
            {
                form.TryGetValue("MapStageDetailId", out string id);
                form.TryGetValue("Level", out string level);
                JsonNode stage = ((JsonArray)Load(folder + "/GetMapStageALL")["data"]).SelectMany(m => (JsonArray)m["MapStageDetails"]).FirstOrDefault(d => d["MapStageDetailId"].ToString() == id);
                JsonNode levelData = stage == null ? null : ((JsonArray)stage["Levels"]).FirstOrDefault(l => l["Level"].ToString() == level);
                if (levelData == null)
                    return Fail("No such stage");
                var coins = Bonuses(levelData["BonusWin"] + "," + levelData["FirstBonusWin"]).Where(b => b.StartsWith("Coins_"));
                return Ok(new JsonObject { ["Award"] = new JsonArray(coins.Select(b => (JsonNode)new JsonObject { ["AwardType"] = "1", ["AwardValue"] = b.Substring(6) }).ToArray()) });
            }
            if (op == "ReceiveRankAward")
            {
                JsonObject rank = (JsonObject)Own(player, "seasonmapstagedlc/RankAward")["data"];
                JsonNode tier = ((JsonArray)rank["RankAward"]).FirstOrDefault(t => Number(t["start"]) <= Number(rank["UserRank"]) && Number(rank["UserRank"]) <= Number(t["end"]));
                if (rank["ReceiveStatus"].ToString() != "1" || tier == null)
                    return Fail("There is no rank award to take.");
                rank["ReceiveStatus"] = "2";
                foreach (JsonNode item in (JsonArray)tier["RankAward"])
                    PassGive(player, item);
                return Ok(tier["RankAward"].DeepClone());
            }
            JsonObject achieve = (JsonObject)Own(player, "seasonmapstagedlc/GetAchieveAward")["data"];
            JsonObject mine = Own(player, "seasonmapstagedlc/GetUserMapStages");
            int[] stars = ((JsonObject)mine["data"]).Select(s => Number(s.Value["FinishedStage"])).ToArray();
            JsonNode counts = achieve["userMapAchieve"];
            for (int n = 1; n <= 3; n++)
                counts["Star" + n] = stars.Count(s => s >= n).ToString();
            counts["AllStar"] = stars.Sum().ToString();
            counts["PointsByOneMap"] = mine["point"].ToString();
            JsonArray list = (JsonArray)achieve["AchieveAward"], status = (JsonArray)achieve["UserAchieveStatus"];
            for (int i = 0; i < list.Count; i++)
            {
                string type = list[i]["Type"].ToString();
                string count = type == "1" ? "Star" + list[i]["Cond1"] : type == "2" ? "AllStar" : "PointsByOneMap";
                int target = Number(list[i][type == "1" ? "Cond2" : "Cond1"]);
                if (status[i].ToString() != "3")
                    status[i] = Number(counts[count]) >= target ? "2" : "1";
            }
            if (op == "GetAchieveAward")
                return Own(player, "seasonmapstagedlc/GetAchieveAward").ToJsonString();
            form.TryGetValue("AchieveId", out string achieveId);
            int index = list.ToList().FindIndex(a => a["Id"].ToString() == achieveId);
            if (index < 0 || status[index].ToString() != "2")
                return Fail("This achievement's award can't be taken.");
            status[index] = "3";
            foreach (JsonNode item in (JsonArray)list[index]["AchieveAward"])
                PassGive(player, item);
            return Ok(list[index]["AchieveAward"].DeepClone());
        }

        /// <summary>
        /// evilWave.php?do=BuyTicket: one ticket of the player's own evilWave/EnterGame for its price in
        /// gems; a player without the gems is refused.
        /// </summary>
        string EvilWaveBuyTicket(Player player)
        {
            JsonObject game = (JsonObject)Own(player, "evilWave/EnterGame")["data"];
            JsonObject ticket = (JsonObject)game["TicketInfo"];
            if (!Spend(Info(player), "Cash", int.Parse(ticket["Cash"].ToString())))
                return Fail("Not enough gems");
            game["UserTicket"] = (int.Parse(game["UserTicket"].ToString()) + 1).ToString();
            ticket["buyCounts"] = (int.Parse(ticket["buyCounts"].ToString()) + 1).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = ticket.DeepClone() }.ToJsonString();
        }

        /// <summary>
        /// evilWave.php: GetStore lists the goods of the player's own evilWave/GetStore with the map's points
        /// (Integral of the player's own GetMapInfo); BuyGoods sells one for its points (buyTimes 0: no limit),
        /// its award to the player; a good with no buys left, or too few points, is refused.
        /// </summary>
        string EvilWaveStore(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject store = Own(player, "evilWave/GetStore");
            JsonObject map = (JsonObject)Own(player, "evilWave/GetMapInfo")["data"];
            if (op == "GetStore")
            {
                store["Integral"] = map["Integral"].ToString();
                return store.ToJsonString();
            }
            JsonNode goods = ((JsonArray)store["data"]).FirstOrDefault(g => g["goodsId"].ToString() == form.GetValueOrDefault("GoodsId"));
            if (goods == null || Number(goods["buyTimes"]) > 0 && Number(goods["HaveBuyTimes"]) >= Number(goods["buyTimes"]))
                return Fail("No buys of this good are left.");
            if (!Spend(map, "Integral", Number(goods["point"])))
                return Fail("Not enough points.");
            Add(goods, "HaveBuyTimes", 1);
            PassGive(player, goods);
            return Ok(new JsonObject());
        }

        /// <summary>evilWave.php?do=SetNoviceGuide: the player's own evilWave/EnterGame keeps the guide's state (1: seen).</summary>
        string EvilWaveSetNoviceGuide(Player player, Dictionary<string, string> form)
        {
            Own(player, "evilWave/EnterGame")["data"]["NoviceGuide"] = form.GetValueOrDefault("NoviceGuide", "1");
            return Ok(new JsonObject());
        }
    
        /// <summary>
        /// palace.php: Fight wins a fight room of the floor (the shared battle record, its action points
        /// spent, 300 coins and 20 holy power up to its Max, the room gone from the floor); SaveSelectedUserHoly keeps the
        /// chosen holy items; BuyHoly buys a relic temple's holy items (Charge a forge's) for holy power; buy pays a palace shop
        /// good with coins or holy power.
        /// </summary>
        string PalaceRoomOrShop(Player player, JsonObject home, string op, Dictionary<string, string> form)
        {
            JsonNode power = home["InitPower"];
            switch (op)
            {
                case "Fight":
                    form.TryGetValue("SceneId", out string id);
                    JsonArray rooms = (JsonArray)home["CurrentLayer"]?["currentSence"];
                    int index = rooms == null ? -1 : rooms.ToList().FindIndex(r => r?["Id"]?.ToString() == id);
                    if (index < 0 || !Spend(power["ActionPower"], "Now", Number(rooms[index]["ActionPower"])))
                        return Fail("Not enough action points");
                    JsonObject info = Info(player);
                    JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)info["Level"]);
                    answer["data"]["BattleId"] = "palace-1";
                    JsonNode npc = rooms[index]["Npc"];
                    FightDefender(answer, "palace", rooms[index]["Name"].ToString(), (string)npc?["Difficulty"] ?? "1",
                        npc == null ? null : string.Join("_", npc["Cards"].ToString().Split(',').Select(c => c.Split('_')).Select(c => c[0] + "&" + c[1])));
                    answer["data"]["ExtData"] = new JsonObject { ["Awards"] = new JsonObject { ["Coins"] = "300", ["HolyPower"] = "20" } };
                    PalaceRoomTaken(home, rooms, index);
                    AddCoins(player, 300);
                    AddHolyPower(home, 20);
                    return answer.ToJsonString();
                case "SaveSelectedUserHoly":
                    form.TryGetValue("HolyId", out string chosen);
                    home["Holy"] = new JsonArray((chosen ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries).Select(h => (JsonNode)h).ToArray());
                    return Ok(new JsonObject());
                case "BuyHoly":
                case "Charge":
                    bool buy = op == "BuyHoly";
                    form.TryGetValue(buy ? "PropId" : "HolyId", out string holy);
                    string[] holies = (holy ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
                    JsonNode offers = (Load("palace/NoCombat")["data"][buy ? "HolyStore" : "HolyCharge"] as JsonObject)?["Holy"];
                    if (holies.Length == 0 || holies.Any(h => offers?[h] == null)
                        || !Spend(power["HolySpirit"], "Now", holies.Sum(h => Number(offers[h][buy ? "Price" : "ChargePrice"]))))
                        return Fail("Not enough holy power");
                    foreach (string h in holies)
                        Own(player, "palace/GetHoly")["data"][h] = new JsonObject { ["status"] = "1" };
                    return Ok(new JsonObject());
                case "buy":
                    form.TryGetValue("AwardValue", out string value);
                    JsonNode goods = ((JsonArray)Own(player, "palace/Store")["data"]["StoreProps"]).FirstOrDefault(g => g["AwardValue"].ToString() == value);
                    if (goods == null || Number(goods["HaveBuyTimes"]) >= Number(goods["BuyTimes"])
                        || !Spend(goods["Paytype"].ToString() == "3" ? power["HolySpirit"] : Info(player), goods["Paytype"].ToString() == "3" ? "Now" : "Coins", Number(goods["Price"])))
                        return Fail("This good can't be bought");
                    Add(goods, "HaveBuyTimes", 1);
                    return Ok(new JsonObject());
            }
            return null;
        }
    
        /// <summary>
        /// seasonmapstagedlc.php?do=EditUserMapStages: a DLC stage of seasonmapstagedlc/GetMapStageALL costs its level's
        /// energy and is won (the shared battle record): a star more in the player's own GetUserMapStages (the next stage
        /// opens), 40 points, the level's BonusWin and, for a new star, its FirstBonusWin.
        /// </summary>
        string DlcStageFight(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("MapStageDetailId", out string id);
            JsonNode stage = ((JsonArray)Load("seasonmapstagedlc/GetMapStageALL")["data"][0]["MapStageDetails"]).FirstOrDefault(s => s["MapStageDetailId"].ToString() == id);
            if (stage == null)
                return Fail("No such stage");
            JsonObject mine = Own(player, "seasonmapstagedlc/GetUserMapStages");
            JsonObject done = (JsonObject)mine["data"];
            int star = done[id] == null ? 0 : Number(done[id]["FinishedStage"]);
            JsonArray levels = (JsonArray)stage["Levels"];
            JsonNode level = levels[System.Math.Min(star, levels.Count - 1)];
            JsonObject info = Info(player);
            if (!Spend(info, "Energy", Number(level["EnergyExpend"])))
                return new JsonObject { ["status"] = 0, ["type"] = 4, ["message"] = "Not enough energy." }.ToJsonString();
            var bonus = new JsonArray(Bonuses(level["BonusWin"].ToString()).Select(b => (JsonNode)b).ToArray());
            var first = new JsonArray();
            if (star < levels.Count)
            {
                done[id] = new JsonObject { ["MapStageDetailId"] = id, ["MapStageId"] = stage["MapStageId"].ToString(), ["FinishedStage"] = (star + 1).ToString(), ["CounterAttackTime"] = "0" };
                foreach (string b in Bonuses(level["FirstBonusWin"].ToString()))
                    first.Add(b);
            }
            Add(mine, "point", 40);
            Pay(info, bonus);
            Pay(info, first);
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)info["Level"]);
            FightDefender(answer, "stage", stage["FightName"].ToString(), (string)level["HeroLevel"], (string)level["CardList"]);
            answer["data"]["ExtData"] = new JsonObject
            {
                ["StarUp"] = star < levels.Count ? 1 : 0, ["Bonus"] = bonus, ["FirstBonusWin"] = first,
                ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["UserLevel"] = (string)info["Level"],
            };
            return answer.ToJsonString();
        }
    }
}
