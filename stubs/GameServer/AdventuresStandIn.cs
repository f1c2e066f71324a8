// Part of the game-server stand-in (not rebuilt): the adventures' operations that change a player's values (dungeon, star expedition, journey, devil trials).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        string m_strAdventureLevel;

        /// <summary>A test's own call: from now on every player's user info answers this level (the adventures' level locks).</summary>
        public void SetPlayerLevel(int level)
        {
            lock (m_objLock)
            {
                m_strAdventureLevel = level.ToString();
            }
        }

        /// <summary>Answers an adventure operation that changes the player's values; null lets the data file answer.</summary>
        string Adventures(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            if (folder == "user" && op == "GetUserinfo" && m_strAdventureLevel != null)
                Own(player, "user/GetUserinfo")["data"]["Level"] = m_strAdventureLevel;
            if (folder == "dungeon" && op == "Sweep")
            {
                Own(player, "dungeon/GetUserDungeon")["data"]["UserDungeon"]["RaidsStatus"] = "1";
                JsonObject answer = Load("dungeon/Sweep");
                AddCoins(player, int.Parse(answer["data"]["Award"]["Coins"].ToString()));
                return answer.ToJsonString();
            }
            if (folder == "dungeon" && op == "BuyBuffer" && form.TryGetValue("BuffId", out string buffId))
            {
                JsonNode dungeon = Own(player, "dungeon/GetUserDungeon")["data"];
                JsonNode offers = Own(player, "dungeon/Buffer")["data"];
                JsonNode buff = offers["Buffers"].AsArray().First(b => b["BuffId"].ToString() == buffId);
                dungeon["UserDungeon"]["Anger"] = (int.Parse(dungeon["UserDungeon"]["Anger"].ToString()) - int.Parse(buff["Anger"].ToString())).ToString();
                dungeon["BuffId"] = buffId;
                dungeon["Content"] = buff["Content"].ToString();
                offers["DisableBuff"].AsArray().Add(buffId);
                return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["DisableBuff"] = offers["DisableBuff"].DeepClone() } }.ToJsonString();
            }
            if (folder == "pve" && op == "SetUserCardOption" && form.TryGetValue("CardIds", out string cardIds))
            {
                JsonNode expedition = Own(player, "pve/Default");
                expedition["openstatus"] = "1";
                expedition["CardGroupStatus"] = "1";
                expedition["ticketNum"] = (int.Parse(expedition["ticketNum"].ToString()) - 1).ToString();
                expedition["data"]["FourNum"] = cardIds.Split('_').Length.ToString();
                expedition["data"]["FourAliveNum"] = cardIds.Split('_').Length.ToString();
                return new JsonObject { ["status"] = 1 }.ToJsonString();
            }
            if (folder == "pve" && op == "Exchange" && form.TryGetValue("GoodsId", out string goodsId))
            {
                JsonObject awards = Own(player, "pve/GetAwardInfo");
                JsonNode goods = awards["data"].AsArray().First(g => g["goodsId"].ToString() == goodsId);
                awards["Point"] = (int.Parse(awards["Point"].ToString()) - int.Parse(goods["point"].ToString())).ToString();
                goods["buyTimes"] = (int.Parse(goods["buyTimes"].ToString()) - 1).ToString();
                if (goods["AwardType"].ToString() == "1")
                    AddCoins(player, int.Parse(goods["AwardValue"].ToString()));
                return new JsonObject { ["status"] = 1 }.ToJsonString();
            }
            if (folder == "Journey" && op == "ClearCDTime")
            {
                JsonNode info = Own(player, "user/GetUserinfo")["data"];
                JsonNode boss = Own(player, "Journey/GetUserJourneyInfo")["data"]["userJourneyInfo"];
                int blocks = (int.Parse(boss["CDTime"].ToString()) + int.Parse(boss["clear_cd_time"]["time"].ToString()) - 1) / int.Parse(boss["clear_cd_time"]["time"].ToString());
                int cash = blocks * int.Parse(boss["clear_cd_time"]["cash"].ToString());
                if (int.Parse(info["Cash"].ToString()) < cash)
                    return Fail("Not enough gems.");
                info["Cash"] = (int.Parse(info["Cash"].ToString()) - cash).ToString();
                boss["CDTime"] = "0";
                return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["Cash"] = cash } }.ToJsonString();
            }
            if (folder == "NewBoss" && op == "ExchangeGian" && form.TryGetValue("GianId", out string gainId))
            {
                JsonNode info = Own(player, "user/GetUserinfo")["data"];
                JsonNode gains = Own(player, "NewBoss/GetGain")["data"];
                JsonNode gain = gains["UserGain"].AsArray().First(g => g["GainId"].ToString() == gainId);
                int cash = int.Parse(gain["Price"].ToString());
                if (int.Parse(info["Cash"].ToString()) < cash)
                    return Fail("Not enough gems.");
                info["Cash"] = (int.Parse(info["Cash"].ToString()) - cash).ToString();
                gains["Cash"] = info["Cash"].ToString();
                gain["IsBuy"] = "1";
                var current = new JsonObject { ["GainId"] = gainId, ["GainName"] = gain["GainName"].ToString() };
                gains["CurrentGain"] = current;
                Own(player, "NewBoss/Default")["data"]["CurrentGain"] = current.DeepClone();
                return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["CurrentGain"] = current.DeepClone(), ["Cash"] = cash } }.ToJsonString();
            }
            if (folder == "NewBoss" && op == "BuyGoods" && form.TryGetValue("GoodsId", out string cardId))
            {
                JsonNode trials = Own(player, "NewBoss/Default")["data"];
                JsonNode store = Own(player, "NewBoss/Store")["data"];
                JsonNode goods = store["StoreCards"].AsArray().First(g => g["CardId"].ToString() == cardId);
                int price = int.Parse(goods["Price"].ToString());
                if (int.Parse(store["EvidenceGlory"].ToString()) < price)
                    return Fail("Not enough glory evidence.");
                store["EvidenceGlory"] = (int.Parse(store["EvidenceGlory"].ToString()) - price).ToString();
                trials["EvidenceGlory"] = store["EvidenceGlory"].ToString();
                goods["RemainTimes"] = (int.Parse(goods["RemainTimes"].ToString()) - 1).ToString();
                return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["EvidenceGlory"] = price } }.ToJsonString();
            }
            return null;
        }

        void AddCoins(Player player, int coins)
        {
            JsonNode info = Own(player, "user/GetUserinfo")["data"];
            info["Coins"] = (int.Parse(info["Coins"].ToString()) + coins).ToString();
        }
    }
}
