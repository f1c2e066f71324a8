// Part of the game-server stand-in (not rebuilt): the pray, store, battle pass and chop shop operations that change a player's values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Answers the shops' operations that change the player's values; null for any other.</summary>
        string Shops(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            switch (folder + "/" + op)
            {
                case "Inori/GetInoriInfo":
                    return PrayInfo(player);
                case "Inori/BuyPackage":
                    return PrayDraw(player, form);
                case "Inori/ReceivePurchaseAward":
                    return PrayReceive(player);
                case "InoriExchange/GetUserCurInfo":
                    return CurrencyInfo(player);
                case "InoriExchange/ExchangeStone":
                    return CurrencyExchange(player);
                case "InoriExchange/StoneExchangeCash":
                    return StoneExchange(player, form);
                case "gachapon/Default":
                    return CapsuleInfo(player);
                case "gachapon/SelectFinalAward":
                    return CapsuleChoose(player, form);
                case "gachapon/RandUserAward":
                    return CapsuleTurn(player);
            }
            return null;
        }

        JsonObject UserInfo(Player player)
        {
            return (JsonObject)Own(player, "user/GetUserinfo")["data"];
        }

        static int Value(JsonNode node)
        {
            return node == null ? 0 : int.Parse(node.ToString());
        }

        /// <summary>The pools, with the stones and tickets that the player's own user info holds.</summary>
        string PrayInfo(Player player)
        {
            JsonObject answer = Own(player, "Inori/GetInoriInfo");
            answer["data"]["InoriStone"] = UserInfo(player)["InoriStone"].ToString();
            answer["data"]["Ticket"] = UserInfo(player)["Ticket"].ToString();
            return answer.ToJsonString();
        }

        /// <summary>One draw (TenTimesBatch 0) or ten (1): tickets first, else stones; the results wait to be received.</summary>
        string PrayDraw(Player player, Dictionary<string, string> form)
        {
            bool ten = form.TryGetValue("TenTimesBatch", out string batch) && batch == "1";
            int count = ten ? 10 : 1;
            JsonObject info = UserInfo(player);
            int cost = Value(Own(player, "Inori/GetInoriInfo")["data"]["Cost"]) * count;
            if (Value(info["Ticket"]) >= count)
                info["Ticket"] = (Value(info["Ticket"]) - count).ToString();
            else if (Value(info["InoriStone"]) >= cost)
                info["InoriStone"] = (Value(info["InoriStone"]) - cost).ToString();
            else
                return Fail("Not enough pray stones.");

            JsonArray pool = (JsonArray)Load("Inori/BuyPackage_pool")["data"];
            JsonArray drawn = new JsonArray(pool.Take(count).Select(n => n.DeepClone()).ToArray());
            JsonArray history = (JsonArray)Own(player, "Inori/GetHistory")["data"];
            foreach (JsonNode item in drawn)
            {
                JsonObject entry = (JsonObject)item.DeepClone();
                entry["InoriTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
                entry["ActivityName"] = "Pray";
                history.Insert(0, entry);
            }
            player.Own["Inori/_drawn"] = new JsonObject { ["data"] = drawn.DeepClone() };
            return new JsonObject { ["status"] = 1, ["data"] = drawn, ["isTenTimesBatch"] = ten }.ToJsonString();
        }

        /// <summary>The last draw's results as awards: cards join the player's cards, props and runes are listed.</summary>
        string PrayReceive(Player player)
        {
            JsonArray awards = new JsonArray();
            if (player.Own.Remove("Inori/_drawn", out JsonObject drawn))
            {
                JsonArray cards = (JsonArray)Own(player, "card/GetUserCards")["data"]["Cards"];
                foreach (JsonNode item in (JsonArray)drawn["data"])
                {
                    string type = item["Type"].ToString();
                    string id = item["ProductId"].ToString();
                    if (type == "1")
                    {
                        awards.Add(new JsonObject { ["AwardType"] = "4", ["AwardValue"] = id });
                        JsonObject card = (JsonObject)cards[0].DeepClone();
                        card["UserCardId"] = (++m_n32NextId).ToString();
                        card["CardId"] = id;
                        card["Level"] = "0";
                        card["Exp"] = "0";
                        cards.Add(card);
                    }
                    else if (type == "2")
                        awards.Add(new JsonObject { ["AwardType"] = "5", ["AwardValue"] = id });
                    else
                        awards.Add(new JsonObject { ["AwardType"] = "10", ["AwardValue"] = id, ["AwardNum"] = item["Num"].ToString() });
                }
            }
            return new JsonObject { ["status"] = 1, ["data"] = awards }.ToJsonString();
        }
    
        /// <summary>The player's gems and stones, and today's gem-to-stone offer.</summary>
        string CurrencyInfo(Player player)
        {
            JsonObject answer = Own(player, "InoriExchange/GetUserCurInfo");
            answer["data"]["UserInfo"]["Cash"] = UserInfo(player)["Cash"].ToString();
            answer["data"]["UserInfo"]["InoriStone"] = UserInfo(player)["InoriStone"].ToString();
            return answer.ToJsonString();
        }

        /// <summary>One exchange of the offer: its gems for its stones, while exchanges are left today.</summary>
        string CurrencyExchange(Player player)
        {
            JsonNode offer = Own(player, "InoriExchange/GetUserCurInfo")["data"]["ChangeInfo"];
            JsonObject info = UserInfo(player);
            if (Value(offer["CurTimes"]) <= 0)
                return Fail("No exchanges left today.");
            if (Value(info["Cash"]) < Value(offer["CashNum"]))
                return Fail("Not enough gems.");
            info["Cash"] = (Value(info["Cash"]) - Value(offer["CashNum"])).ToString();
            info["InoriStone"] = (Value(info["InoriStone"]) + Value(offer["InoriStoneNum"])).ToString();
            offer["CurTimes"] = (Value(offer["CurTimes"]) - 1).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>Stones back to gems at the rate of GetChangeInfoByStone (InoriStoneNum stones).</summary>
        string StoneExchange(Player player, Dictionary<string, string> form)
        {
            JsonNode rate = Load("InoriExchange/GetChangeInfoByStone")["data"];
            JsonObject info = UserInfo(player);
            int stones = form.TryGetValue("InoriStoneNum", out string num) && int.TryParse(num, out int n) ? n : 0;
            if (stones <= 0 || Value(info["InoriStone"]) < stones)
                return Fail("Not enough pray stones.");
            info["InoriStone"] = (Value(info["InoriStone"]) - stones).ToString();
            info["Cash"] = (Value(info["Cash"]) + stones / Value(rate["InoriStoneChangeNum"]) * Value(rate["StoneChangeToCashNum"])).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }
    
        /// <summary>The capsule machine, with the stones that the player's own user info holds.</summary>
        string CapsuleInfo(Player player)
        {
            JsonObject answer = Own(player, "gachapon/Default");
            answer["data"]["InoriStone"] = UserInfo(player)["InoriStone"].ToString();
            return answer.ToJsonString();
        }

        /// <summary>Chooses the round's grand prize (FinalId, 1-based).</summary>
        string CapsuleChoose(Player player, Dictionary<string, string> form)
        {
            JsonNode data = Own(player, "gachapon/Default")["data"];
            form.TryGetValue("FinalId", out string id);
            JsonNode final = data["AcTivityInfo"]["FinalAward"][id ?? ""];
            if (final == null)
                return Fail("Choose a grand prize.");
            data["UserCurRoundInfo"] = new JsonObject { ["curRound"] = "1", ["selectFinalAward"] = id, ["FinalAwardInfo"] = final.DeepClone() };
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["AwardId"] = id } }.ToJsonString();
        }

        /// <summary>One turn for UserNextStoneConsume stones: the first prize not yet got, then the grand prize.</summary>
        string CapsuleTurn(Player player)
        {
            JsonNode data = Own(player, "gachapon/Default")["data"];
            JsonObject info = UserInfo(player);
            int cost = Value(data["UserNextStoneConsume"]);
            if (Value(info["InoriStone"]) < cost)
                return Fail("Not enough pray stones.");
            info["InoriStone"] = (Value(info["InoriStone"]) - cost).ToString();
            KeyValuePair<string, JsonNode> next = ((JsonObject)data["AcTivityInfo"]["RandomAward"]).FirstOrDefault(a => a.Value["Get"].ToString() != "1");
            string awardId = next.Key ?? "Final";
            if (next.Key != null)
                next.Value["Get"] = "1";
            else
                data["UserCurRoundInfo"]["GetFinalAward"] = "1";
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["AwardId"] = awardId, ["CurRoundOver"] = next.Key == null ? "1" : "0", ["UserNextPropConsume"] = data["UserNextPropConsume"].ToString(), ["UserNextStoneConsume"] = cost.ToString() } }.ToJsonString();
        }
    }
}
