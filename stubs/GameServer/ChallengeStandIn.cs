// Part of the game-server stand-in (the game's server is not rebuilt): the endless palace's run, fights and shops, the ruin explorers' exchange, the DLC points awards and stage fights and the evil wave's tickets and guide, per player.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>
        /// palace.php: Risk spends a ticket and opens the first floor of data/palace/Risk.json in the
        /// player's own palace/Default; Reset ends the run; NoCombat pays a room's coins and holy power.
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
                    JsonObject risk = Load("palace/Risk");
                    home["CurrentLayer"] = risk["data"]["CurrentLayer"].DeepClone();
                    return risk.ToJsonString();
                case "Reset":
                    home.Remove("CurrentLayer");
                    return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
                case "NoCombat":
                    JsonObject answer = Load("palace/NoCombat");
                    AddCoins(player, int.Parse(answer["data"]["Awards"]["Coins"].ToString()));
                    Add(home["InitPower"]["HolySpirit"], "Now", Number(answer["data"]["Awards"]["HolyPower"]));
                    return answer.ToJsonString();
                default:
                    return PalaceRoomOrShop(player, home, op, form);
            }
        }

        /// <summary>
        /// SecretLand.php: the goods of the player's own SecretLand/GetExchange cost the points that the
        /// missions' fights add (ValidPoint of the player's own SecretLand/Default), which GetExchange
        /// answers as its point; a good with no exchanges left, or too few points, is refused; a prop
        /// good goes to the player's props. BuyEnergy fills the energy to 200 for the day's price in gems,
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
            if (goods["AwardType"].ToString() == "10")
                AddProp(player, goods["AwardValue"].ToString(), Number(goods["AwardNum"]));
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>
        /// seasonmapstagedlc.php?do=ReceivePointAward: a points award of the player's own
        /// seasonmapstagedlc/PointAward is taken once, when the player's points reach it; its coins
        /// go to the player.
        /// </summary>
        string DlcReceivePointAward(Player player, Dictionary<string, string> form)
        {
            JsonObject data = (JsonObject)Own(player, "seasonmapstagedlc/PointAward")["data"];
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
                if (item["AwardType"].ToString() == "1")
                    AddCoins(player, int.Parse(item["AwardValue"].ToString()));
            return new JsonObject { ["status"] = 1, ["data"] = award }.ToJsonString();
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

        /// <summary>evilWave.php?do=SetNoviceGuide: the player's own evilWave/EnterGame keeps the guide's state (1: seen).</summary>
        string EvilWaveSetNoviceGuide(Player player, Dictionary<string, string> form)
        {
            Own(player, "evilWave/EnterGame")["data"]["NoviceGuide"] = form.GetValueOrDefault("NoviceGuide", "1");
            return Ok(new JsonObject());
        }
    
        /// <summary>
        /// palace.php: Fight wins a fight room of the floor (the shared battle record, its action points
        /// spent, 300 coins and 20 holy power, the room gone from the floor); SaveSelectedUserHoly keeps the
        /// chosen holy items; BuyHoly buys a relic temple's holy item for holy power; buy pays a palace shop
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
                    answer["data"]["DefendPlayer"]["NickName"] = rooms[index]["Name"].ToString();
                    answer["data"]["ExtData"] = new JsonObject { ["Awards"] = new JsonObject { ["Coins"] = "300", ["HolyPower"] = "20" } };
                    rooms[index] = new JsonObject();
                    AddCoins(player, 300);
                    Add(power["HolySpirit"], "Now", 20);
                    return answer.ToJsonString();
                case "SaveSelectedUserHoly":
                    form.TryGetValue("HolyId", out string chosen);
                    home["Holy"] = new JsonArray((chosen ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries).Select(h => (JsonNode)h).ToArray());
                    return Ok(new JsonObject());
                case "BuyHoly":
                    form.TryGetValue("PropId", out string holy);
                    JsonNode offer = Load("palace/NoCombat")["data"]["HolyStore"]["Holy"][holy ?? ""];
                    if (offer == null || !Spend(power["HolySpirit"], "Now", Number(offer["Price"])))
                        return Fail("Not enough holy power");
                    Own(player, "palace/GetHoly")["data"][holy] = new JsonObject { ["status"] = "1" };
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
            answer["data"]["DefendPlayer"]["NickName"] = stage["FightName"].ToString();
            answer["data"]["ExtData"] = new JsonObject
            {
                ["StarUp"] = star < levels.Count ? 1 : 0, ["Bonus"] = bonus, ["FirstBonusWin"] = first,
                ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["UserLevel"] = (string)info["Level"],
            };
            return answer.ToJsonString();
        }
    }
}
