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
            if (folder == "dungeon" && op == "Sweep")
            {
                Own(player, "dungeon/GetUserDungeon")["data"]["UserDungeon"]["RaidsStatus"] = "1";
                JsonObject answer = Load("dungeon/Sweep");
                Add(Info(player), "Coins", Number(answer["data"]["Award"]["Coins"]));
                return answer.ToJsonString();
            }
            if (folder == "dungeon" && op == "BuyBuffer" && form.TryGetValue("BuffId", out string buffId))
            {
                JsonNode dungeon = Own(player, "dungeon/GetUserDungeon")["data"];
                JsonNode offers = Own(player, "dungeon/Buffer")["data"];
                JsonNode buff = offers["Buffers"].AsArray().First(b => b["BuffId"].ToString() == buffId);
                Add(dungeon["UserDungeon"], "Anger", -Number(buff["Anger"]));
                dungeon["BuffId"] = buffId;
                dungeon["Content"] = buff["Content"].ToString();
                offers["DisableBuff"].AsArray().Add(buffId);
                return Done(new JsonObject { ["DisableBuff"] = offers["DisableBuff"].DeepClone() });
            }
            if (folder == "pve" && op == "SetUserCardOption" && form.TryGetValue("CardIds", out string cardIds))
            {
                JsonNode expedition = Own(player, "pve/Default");
                expedition["openstatus"] = "1";
                expedition["CardGroupStatus"] = "1";
                Add(expedition, "ticketNum", -1);
                expedition["data"]["FourNum"] = cardIds.Split('_').Length.ToString();
                expedition["data"]["FourAliveNum"] = cardIds.Split('_').Length.ToString();
                return Done(null);
            }
            if (folder == "pve" && op == "Fight")
            {
                Add(Own(player, "pve/Default")["data"], "ThroughMissionNum", 1);
                return null;
            }
            if (folder == "pve" && op == "Exchange" && form.TryGetValue("GoodsId", out string goodsId))
            {
                JsonObject awards = Own(player, "pve/GetAwardInfo");
                JsonNode goods = awards["data"].AsArray().First(g => g["goodsId"].ToString() == goodsId);
                Add(awards, "Point", -Number(goods["point"]));
                Add(goods, "buyTimes", -1);
                if (goods["AwardType"].ToString() == "1")
                    Add(Info(player), "Coins", Number(goods["AwardValue"]));
                return Done(null);
            }
            if (folder == "pve" && op == "BuyOccult" && form.TryGetValue("OccultId", out string occultId))
            {
                JsonNode goods = Own(player, "pve/GetOccult")["data"].AsArray().First(g => g["OccultId"].ToString() == occultId);
                if (!Spend(Info(player), "Cash", Number(goods["price"])))
                    return Fail("Not enough gems.");
                Add(goods, "validNum", -1);
                return Done(null);
            }
            if (folder == "Journey" && op == "ClearCDTime")
            {
                JsonNode boss = Own(player, "Journey/GetUserJourneyInfo")["data"]["userJourneyInfo"];
                int block = Number(boss["clear_cd_time"]["time"]);
                int cash = (Number(boss["CDTime"]) + block - 1) / block * Number(boss["clear_cd_time"]["cash"]);
                if (!Spend(Info(player), "Cash", cash))
                    return Fail("Not enough gems.");
                boss["CDTime"] = "0";
                return Done(new JsonObject { ["Cash"] = cash });
            }
            if (folder == "NewBoss" && op == "ExchangeGian" && form.TryGetValue("GianId", out string gainId))
            {
                JsonNode info = Info(player);
                JsonNode gains = Own(player, "NewBoss/GetGain")["data"];
                JsonNode gain = gains["UserGain"].AsArray().First(g => g["GainId"].ToString() == gainId);
                if (!Spend(info, "Cash", Number(gain["Price"])))
                    return Fail("Not enough gems.");
                gains["Cash"] = info["Cash"].ToString();
                gain["IsBuy"] = "1";
                gains["CurrentGain"] = new JsonObject { ["GainId"] = gainId, ["GainName"] = gain["GainName"].ToString() };
                Own(player, "NewBoss/Default")["data"]["CurrentGain"] = gains["CurrentGain"].DeepClone();
                return Done(new JsonObject { ["CurrentGain"] = gains["CurrentGain"].DeepClone(), ["Cash"] = Number(gain["Price"]) });
            }
            if (folder == "NewBoss" && op == "SetUserCardGroup" && form.TryGetValue("GroupType", out string group))
            {
                JsonArray owned = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
                JsonNode team = Own(player, "NewBoss/Default")["data"]["CardGroup"][group];
                form.TryGetValue("CardIds", out string teamCards);
                form.TryGetValue("RuneIds", out string teamRunes);
                team["Cards"] = new JsonArray((teamCards ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => (JsonNode)new JsonObject { ["UserCardId"] = id, ["CardId"] = owned.First(c => c["UserCardId"].ToString() == id)["CardId"].ToString() }).ToArray());
                team["Runes"] = new JsonArray((teamRunes ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => (JsonNode)new JsonObject { ["UserRuneId"] = id }).ToArray());
                return Done(new JsonObject());
            }
            if (folder == "NewBoss" && op == "Fight")
            {
                Add(Own(player, "NewBoss/Default")["data"], "EvidenceGlory", Number(Load("NewBoss/Fight")["data"][0]["data"]["ExtData"]["Award"]["EvidenceGlory"]));
                return null;
            }
            if (folder == "NewBoss" && op == "BuyGoods" && form.TryGetValue("GoodsId", out string cardId))
            {
                JsonNode store = Own(player, "NewBoss/Store")["data"];
                JsonNode goods = store["StoreCards"].AsArray().First(g => g["CardId"].ToString() == cardId);
                if (!Spend(store, "EvidenceGlory", Number(goods["Price"])))
                    return Fail("Not enough glory evidence.");
                Own(player, "NewBoss/Default")["data"]["EvidenceGlory"] = store["EvidenceGlory"].ToString();
                Add(goods, "RemainTimes", -1);
                return Done(new JsonObject { ["EvidenceGlory"] = Number(goods["Price"]) });
            }
            if (folder == "pve" && op == "SetUserCardGroup")
            {
                JsonObject lineup = Own(player, "pve/GetUserCardGroup");
                form.TryGetValue("CardIds", out string fightCards);
                form.TryGetValue("RuneIds", out string fightRunes);
                foreach (JsonNode card in lineup["data"].AsArray())
                    card["fight"] = (fightCards ?? "").Split('_').Contains(card["UserCardId"].ToString()) ? "1" : "0";
                foreach (JsonNode rune in lineup["runeData"].AsArray())
                    rune["fight"] = (fightRunes ?? "").Split('_').Contains(rune["UserRuneId"].ToString()) ? "1" : "0";
                return Done(null);
            }
            if (folder == "pve" && op == "ReliveCard" && form.TryGetValue("UserCardId", out string fallen))
            {
                JsonObject lineup = Own(player, "pve/GetUserCardGroup");
                if (!Spend(Info(player), "Cash", Number(lineup["reviviExpand"])))
                    return Fail("Not enough gems.");
                lineup["data"].AsArray().First(c => c["UserCardId"].ToString() == fallen)["alive"] = "1";
                return Done(null);
            }
            return null;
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
