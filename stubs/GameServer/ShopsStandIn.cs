// Part of the game-server stand-in (not rebuilt): the pray, store, battle pass and chop shop operations that change a player's values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        readonly Random m_objDrawRandom = new Random();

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
                    return PrayReceive(player, form);
                case "InoriExchange/GetUserCurInfo":
                    return CurrencyInfo(player);
                case "InoriExchange/ExchangeStone":
                    return CurrencyExchange(player);
                case "InoriExchange/StoneExchangeCash":
                    return StoneExchange(player, form);
                case "Inori/SetUserRarityAvailable":
                    return PraySetting(player, form);
                case "InoriStore/PointExchange":
                    return PointExchange(player, form);
                case "Inori/PTExchange":
                    return PtExchange(player, form);
                case "shop/Buy":
                    return StoreBuy(player, form);
                case "shop/GetWelfare":
                    return Own(player, "shop/GetWelfare").ToJsonString();
                case "shop/RecieveAward":
                    return WelfareReceive(player, form);
                case "Inori/GetReceivePurchaseRecord":
                    return player.Own.TryGetValue("Inori/_drawn", out JsonObject drawn) ? Ok(drawn["data"].DeepClone()) : Fail("Nothing to receive.");
                case "devoteMazeActivity/GetActStatus":
                    return ChopShopGoods(player).ToJsonString();
                case "devoteMazeActivity/GetReward":
                    return ChopShopExchange(player);
                case "devoteMazeActivity/GetRankList":
                case "devoteMazeActivity/GetMyRankList":
                    return ChopShopRankList(player, op, form);
                case "exchangeStores/GetStores":
                    return ExchangeStoreInfo(player);
                case "exchangeStores/ExchangeStoreByProp":
                    return ExchangeStoreBuy(player, form);
                case "gachapon/Default":
                    return CapsuleInfo(player);
                case "gachapon/SelectFinalAward":
                    return CapsuleChoose(player, form);
                case "gachapon/RandUserAward":
                    return CapsuleTurn(player);
                case "gachapon/Reset":
                    return CapsuleReset(player);
            }
            return null;
        }

        /// <summary>A test's own call: the logged-in player of this account gets count magic tickets (the store's ticket packs).</summary>
        public void GiveTickets(string userName, int count)
        {
            lock (m_objLock)
            {
                JsonObject info = Info(m_dictPlayers[m_dictAccounts[userName].Uid]);
                info["Ticket"] = (Value(info["Ticket"]) + count).ToString();
            }
        }

        static int Value(JsonNode node)
        {
            return node == null ? 0 : int.Parse(node.ToString());
        }

        /// <summary>The pools, with the stones and tickets that the player's own user info holds.</summary>
        string PrayInfo(Player player)
        {
            JsonObject answer = Own(player, "Inori/GetInoriInfo");
            answer["data"]["InoriStone"] = Info(player)["InoriStone"].ToString();
            answer["data"]["Ticket"] = Info(player)["Ticket"].ToString();
            answer["data"]["Points"] = Own(player, "InoriStore/GetStores")["data"]["Points"].ToString();
            answer["data"]["AwardInfoType"] = player.Own.ContainsKey("Inori/_drawn") ? "2" : "1";
            return answer.ToJsonString();
        }

        /// <summary>One draw (TenTimesBatch 0) or ten (1) of the pool that Type names: tickets first, else stones; the results wait to be received.</summary>
        string PrayDraw(Player player, Dictionary<string, string> form)
        {
            bool ten = form.TryGetValue("TenTimesBatch", out string batch) && batch == "1";
            int count = ten ? 10 : 1;
            form.TryGetValue("Type", out string type);
            if (!(Load("Inori/BuyPackage_pool")["data"][type ?? ""] is JsonArray pool))
                return Fail("This pool is not open.");
            JsonObject info = Info(player);
            int cost = Value(Own(player, "Inori/GetInoriInfo")["data"]["Cost"]) * count;
            if (Value(info["Ticket"]) >= count)
                info["Ticket"] = (Value(info["Ticket"]) - count).ToString();
            else if (Value(info["InoriStone"]) >= cost)
                info["InoriStone"] = (Value(info["InoriStone"]) - cost).ToString();
            else
                return Fail("Not enough pray stones.");

            JsonArray drawn = new JsonArray(Enumerable.Range(0, count).Select(i => PrayPick(pool).DeepClone()).ToArray());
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

        /// <summary>One result of the pool at its rarity's rate of GetInoriDetails' RateInfo, shared by the pool's results of that rarity.</summary>
        JsonNode PrayPick(JsonArray pool)
        {
            JsonNode rates = Load("Inori/GetInoriDetails")["data"]["RateInfo"];
            double[] weights = pool.Select(n => double.Parse(rates[n["RairtyId"].ToString()].ToString().TrimEnd('%')) / pool.Count(m => m["RairtyId"].ToString() == n["RairtyId"].ToString())).ToArray();
            double roll = m_objDrawRandom.NextDouble() * weights.Sum();
            int i = 0;
            while (i < pool.Count - 1 && (roll -= weights[i]) >= 0)
                i++;
            return pool[i];
        }

        /// <summary>
        /// The last draw's results as awards. A result (numbered from 1) is broken down when the saved setting
        /// (GetUserRarityAvailable: rarity to kinds) names its rarity and kind and the player did not keep it
        /// (unDecompose), or when the player marked it (Decompose); its points (1000, 200, 50, 20, 5 by rarity,
        /// as the client counts them) go to the pray points. Cards, runes and props kept join the player's own.
        /// </summary>
        string PrayReceive(Player player, Dictionary<string, string> form)
        {
            JsonArray awards = new JsonArray();
            int points = 0;
            if (player.Own.Remove("Inori/_drawn", out JsonObject drawn))
            {
                JsonNode setting = Own(player, "Inori/GetUserRarityAvailable")["data"]["userRarityAvailable"];
                string[] marked = form.TryGetValue("Decompose", out string d) ? d.Split('_') : new string[0];
                string[] kept = form.TryGetValue("unDecompose", out string u) ? u.Split('_') : new string[0];
                JsonArray items = (JsonArray)drawn["data"];
                for (int i = 0; i < items.Count; i++)
                {
                    JsonNode item = items[i];
                    string type = item["Type"].ToString();
                    string id = item["ProductId"].ToString();
                    string rarity = item["RairtyId"].ToString();
                    bool byDefault = setting[rarity] is JsonArray kinds && kinds.Any(k => k.ToString() == type);
                    if (marked.Contains((i + 1).ToString()) || (byDefault && !kept.Contains((i + 1).ToString())))
                        points += new[] { 0, 1000, 200, 50, 20, 5 }[int.Parse(rarity)];
                    else if (type == "1")
                    {
                        awards.Add(new JsonObject { ["AwardType"] = "4", ["AwardValue"] = id });
                        AddCard(player, id);
                    }
                    else if (type == "2")
                    {
                        awards.Add(new JsonObject { ["AwardType"] = "5", ["AwardValue"] = id });
                        NewRune(player, id);
                    }
                    else
                    {
                        awards.Add(new JsonObject { ["AwardType"] = "10", ["AwardValue"] = id, ["AwardNum"] = item["Num"].ToString() });
                        AddProp(player, id, Value(item["Num"]));
                    }
                }
            }
            if (points > 0)
            {
                Add(Own(player, "InoriStore/GetStores")["data"], "Points", points);
                awards.Add(new JsonObject { ["AwardType"] = "10", ["AwardValue"] = "9001", ["AwardNum"] = points.ToString() });
            }
            return new JsonObject { ["status"] = 1, ["data"] = awards }.ToJsonString();
        }
    
        /// <summary>The player's gems and stones, and today's gem-to-stone offer.</summary>
        string CurrencyInfo(Player player)
        {
            JsonObject answer = Own(player, "InoriExchange/GetUserCurInfo");
            answer["data"]["UserInfo"]["Cash"] = Info(player)["Cash"].ToString();
            answer["data"]["UserInfo"]["InoriStone"] = Info(player)["InoriStone"].ToString();
            return answer.ToJsonString();
        }

        /// <summary>One exchange of the offer: its gems for its stones, while exchanges are left today.</summary>
        string CurrencyExchange(Player player)
        {
            JsonNode offer = Own(player, "InoriExchange/GetUserCurInfo")["data"]["ChangeInfo"];
            JsonObject info = Info(player);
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
            JsonObject info = Info(player);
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
            answer["data"]["InoriStone"] = Info(player)["InoriStone"].ToString();
            answer["data"]["PropInfo"]["Num"] = ExchangeHeld(player, CapsuleCoin).ToString();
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

        /// <summary>The capsule coin: the prop that the machine's prizes give and the exchange store takes (CapsuleToy, UIExchangeStore).</summary>
        const string CapsuleCoin = "529";

        /// <summary>
        /// One turn for UserNextStoneConsume stones and UserNextPropConsume capsule coins: a prize not yet got, at
        /// random, then the grand prize; the prize is given.
        /// </summary>
        string CapsuleTurn(Player player)
        {
            JsonNode data = Own(player, "gachapon/Default")["data"];
            JsonObject info = Info(player);
            int cost = Value(data["UserNextStoneConsume"]), coins = Value(data["UserNextPropConsume"]);
            if (data["UserCurRoundInfo"]["selectFinalAward"] == null)
                return Fail("Choose a grand prize.");
            if (Value(info["InoriStone"]) < cost)
                return Fail("Not enough pray stones.");
            if (ExchangeHeld(player, CapsuleCoin) < coins)
                return Fail("Not enough capsule coins.");
            info["InoriStone"] = (Value(info["InoriStone"]) - cost).ToString();
            AddProp(player, CapsuleCoin, -coins);
            var left = ((JsonObject)data["AcTivityInfo"]["RandomAward"]).Where(a => a.Value["Get"].ToString() != "1").ToList();
            KeyValuePair<string, JsonNode> next = left.Count == 0 ? default : left[m_objDrawRandom.Next(left.Count)];
            string awardId = next.Key ?? "Final";
            JsonNode prize = next.Value ?? data["UserCurRoundInfo"]["FinalAwardInfo"];
            if (next.Key != null)
                next.Value["Get"] = "1";
            else
            {
                data["UserCurRoundInfo"]["GetFinalAward"] = "1";
                if (data["UserCurRoundInfo"]["selectFinalAward"].ToString() != "3")
                    data["AcTivityInfo"]["FinalAward"][data["UserCurRoundInfo"]["selectFinalAward"].ToString()]["Get"] = "1";
            }
            PassGive(player, prize);
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["AwardId"] = awardId, ["CurRoundOver"] = next.Key == null ? "1" : "0", ["UserNextPropConsume"] = coins.ToString(), ["UserNextStoneConsume"] = cost.ToString() } }.ToJsonString();
        }

        /// <summary>A new round: every prize back, no grand prize chosen; ResetConsume stones unless the grand prize was got.</summary>
        string CapsuleReset(Player player)
        {
            JsonNode data = Own(player, "gachapon/Default")["data"];
            int cost = data["UserCurRoundInfo"]["GetFinalAward"] == null ? Value(data["ResetConsume"]) : 0;
            if (!Spend(Info(player), "InoriStone", cost))
                return Fail("Not enough pray stones.");
            foreach (var award in (JsonObject)data["AcTivityInfo"]["RandomAward"])
                award.Value["Get"] = "0";
            data["UserCurRoundInfo"] = new JsonObject();
            return Ok(new JsonObject());
        }
    
        /// <summary>A new card of this id among the player's cards; the card added.</summary>
        JsonObject AddCard(Player player, string cardId)
        {
            JsonArray cards = (JsonArray)Own(player, "card/GetUserCards")["data"]["Cards"];
            JsonObject card = (JsonObject)cards[0].DeepClone();
            card["UserCardId"] = (++m_n32NextId).ToString();
            card["CardId"] = cardId;
            card["Level"] = "0";
            card["Exp"] = "0";
            card["Evolution"] = "0";
            card["isSoulFetters"] = "0";
            cards.Add(card);
            Collected(player, cardId);
            return card;
        }

        /// <summary>The album's list (card/GetUserCardIds): each kind of card the player has owned, kept when the card is gone.</summary>
        void Collected(Player player, string cardId)
        {
            JsonArray ids = Own(player, "card/GetUserCardIds")["data"]["CardIds"].AsArray();
            if (!ids.Any(id => (string)id == cardId))
                ids.Add(cardId);
        }

        /// <summary>Adds count props of this id to the player's props.</summary>
        void AddProp(Player player, string propId, int count)
        {
            JsonNode prop = UserProp(player, propId);
            if (prop == null)
                ((JsonArray)Own(player, "prop/GetUserProps")["data"]["Props"]).Add(new JsonObject { ["PropId"] = propId, ["Cnt"] = count.ToString() });
            else
                prop["Cnt"] = (Value(prop["Cnt"]) + count).ToString();
        }

        /// <summary>Saves which rarities and kinds a draw's results are broken down by default.</summary>
        string PraySetting(Player player, Dictionary<string, string> form)
        {
            JsonNode data = Own(player, "Inori/GetUserRarityAvailable")["data"];
            form.TryGetValue("UserRarity", out string rarity);
            form.TryGetValue("EmptyRarity", out string empty);
            data["userRarityAvailable"] = JsonNode.Parse(string.IsNullOrEmpty(rarity) ? "{}" : rarity);
            data["userEmptyRarity"] = empty ?? "0";
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>Pray points for Amount of a pray shop good (StoreId), within its stock (Times 0: no limit).</summary>
        string PointExchange(Player player, Dictionary<string, string> form)
        {
            JsonNode data = Own(player, "InoriStore/GetStores")["data"];
            JsonNode good = ((JsonArray)data["InoriInfo"]).FirstOrDefault(g => form.TryGetValue("StoreId", out string id) && g["Id"].ToString() == id);
            int amount = form.TryGetValue("Amount", out string a) && int.TryParse(a, out int n) ? n : 0;
            if (good == null || amount <= 0)
                return Fail("Choose how many to exchange.");
            if (Value(good["Times"]) > 0 && Value(good["InoriTimes"]) + amount > Value(good["Times"]))
                return Fail("Sold out.");
            if (Value(data["Points"]) < Value(good["Points"]) * amount)
                return Fail("Not enough pray points.");
            data["Points"] = (Value(data["Points"]) - Value(good["Points"]) * amount).ToString();
            good["InoriTimes"] = (Value(good["InoriTimes"]) + amount).ToString();
            if (Value(good["Times"]) > 0 && Value(good["InoriTimes"]) >= Value(good["Times"]))
                good["InoriTimesStatus"] = "1";
            JsonNode award = good["AwardList"][0];
            AddProp(player, award["AwardValue"].ToString(), Value(award["AwardNum"]) * amount);
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>A pool's PT for Amount of a PT good (StoreId); cards join the player's cards.</summary>
        string PtExchange(Player player, Dictionary<string, string> form)
        {
            JsonNode pt = Own(player, "Inori/GetInoriInfo")["data"]["PT"];
            JsonNode good = ((JsonArray)Own(player, "Inori/GetPTStores")["data"]).FirstOrDefault(g => form.TryGetValue("StoreId", out string id) && g["PTID"].ToString() == id);
            form.TryGetValue("Type", out string type);
            int amount = form.TryGetValue("Amount", out string a) && int.TryParse(a, out int n) ? n : 0;
            if (good == null || amount <= 0 || type == null || pt[type] == null)
                return Fail("Choose how many to exchange.");
            if (Value(good["InoriPTTimes"]) + amount > Value(good["MaxTimes"]))
                return Fail("Sold out.");
            if (Value(pt[type]) < Value(good["Price"]) * amount)
                return Fail("Not enough PT.");
            pt[type] = (Value(pt[type]) - Value(good["Price"]) * amount).ToString();
            good["InoriPTTimes"] = (Value(good["InoriPTTimes"]) + amount).ToString();
            for (int i = 0; i < amount; i++)
            {
                if (good["Type"].ToString() == "1")
                    AddCard(player, good["ProductId"].ToString());
                else
                    AddProp(player, good["ProductId"].ToString(), 1);
            }
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }
    
        /// <summary>
        /// A card pack of shop/GetGoods (GoodsId; TenTimesBatch 1: ten cards for TenTimesBatchCost),
        /// paid in the currency its price names; the cards join the player's cards and the player's own
        /// goods count the cards bought of the pack in its Count. Each card is drawn
        /// at random from the pack's Content cards: data/shop/Buy_cards.json.
        /// </summary>
        string StoreBuy(Player player, Dictionary<string, string> form)
        {
            JsonNode good = ((JsonArray)Own(player, "shop/GetGoods")["data"]).FirstOrDefault(g => form.TryGetValue("GoodsId", out string id) && g["GoodsId"].ToString() == id);
            if (good == null)
                return Fail("These goods are gone.");
            bool ten = form.TryGetValue("TenTimesBatch", out string batch) && batch == "1";
            JsonObject info = Info(player);
            foreach ((string price, string field) in new[] { ("Coins", "Coins"), ("Cash", "Cash"), ("Ticket", "Ticket"), ("ConTicket", "ContractTicket") })
            {
                if (Value(good[price]) <= 0)
                    continue;
                int cost = ten ? Value(good["TenTimesBatchCost"]) : Value(good[price]);
                if (Value(info[field]) < cost)
                    return Fail("Not enough " + price + ".");
                info[field] = (Value(info[field]) - cost).ToString();
            }
            JsonArray cards = (JsonArray)Load("shop/Buy_cards")["data"][good["GoodsId"].ToString()];
            List<string> ids = Enumerable.Range(0, ten ? 10 : 1).Select(i => cards[m_objDrawRandom.Next(cards.Count)].ToString()).ToList();
            good["Count"] = (Value(good["Count"]) + ids.Count).ToString();
            foreach (string id in ids)
                AddCard(player, id);
            JsonObject answer = new JsonObject { ["status"] = 1, ["data"] = string.Join("_", ids) };
            if (Load("shop/Buy_cards")["chips"][good["GoodsId"].ToString()] is JsonArray chips)
                answer["chips"] = string.Join("_", chips.Select(c => c.ToString()));
            return answer.ToJsonString();
        }

        /// <summary>
        /// A recharge welfare's awards (GetWelfare's PayWelfare by id), once it is reached (Get 1: recharged; purchases
        /// answer unpaid, so never here).
        /// </summary>
        string WelfareReceive(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("id", out string id);
            if (form.TryGetValue("type", out string type) && type == "2")
                return LevelWelfareReceive(player, id);
            JsonNode welfare = ((JsonArray)Own(player, "shop/GetWelfare")["data"]["PayWelfare"]).FirstOrDefault(w => w["Id"].ToString() == id);
            if (welfare == null || welfare["Get"].ToString() != "1")
                return Fail("Recharge to reach this award before taking it.");
            welfare["Get"] = "2";
            return WelfareAwards(player, welfare["Award"]);
        }

        /// <summary>
        /// A level tier's awards (the player's GetActInfo's LevelWelfare by id, type 2 of RecieveAward), once the player's level
        /// reaches the tier and only once: the tier keeps "Get", which the level page reads as taken.
        /// </summary>
        string LevelWelfareReceive(Player player, string id)
        {
            JsonNode tier = ((JsonArray)Own(player, "collectCard/GetActInfo")["data"]["Welfare"]["LevelWelfare"]).FirstOrDefault(t => t["Id"].ToString() == id);
            if (tier == null || Value(Info(player)["Level"]) < Value(tier["Level"]))
                return Fail("Reach this level before taking its award.");
            if (tier["Get"] != null)
                return Fail("This award was taken.");
            tier["Get"] = "1";
            return WelfareAwards(player, tier["Award"]);
        }

        /// <summary>Pays a welfare's awards, their AwardTypes as the activity pages read them (1 card, 2 rune, 3 ticket, 4 coins, 5 gems), and answers them.</summary>
        string WelfareAwards(Player player, JsonNode awards)
        {
            foreach (JsonNode award in (JsonArray)awards)
                PassGive(player, new JsonObject { ["AwardType"] = new[] { 0, 4, 5, 3, 1, 2 }[Value(award["AwardType"])], ["AwardValue"] = award["AwardValue"].ToString() });
            return Ok(new JsonObject { ["Award"] = awards.DeepClone() });
        }
    
        /// <summary>
        /// The season-pass service (REST, {status 0, message, data}) that BattlePassController
        /// posts to at the "bpass" address of aacrole.php?do=getUrl: /bpass/api/&lt;name&gt;.
        /// </summary>
        string BattlePassApi(string method, string path, string body, string sid)
        {
            string name = path.Substring("/bpass/api/".Length);
            JsonObject req = null;
            try
            {
                req = string.IsNullOrEmpty(body) ? null : JsonNode.Parse(body) as JsonObject;
            }
            catch (Exception)
            {
            }
            var fields = new Dictionary<string, string>();
            if (req != null)
                foreach (var kv in req)
                    fields[kv.Key] = kv.Value?.ToString() ?? "";
            Record(method, path, name, new Dictionary<string, string>(), fields, body);
            lock (m_objLock)
            {
                Player player = null;
                if (sid != null)
                    m_dictSessions.TryGetValue(sid, out player);
                player ??= m_objLastPlayer;
                if (player == null)
                    return PassFail("Not logged in.");
                JsonObject all = (JsonObject)Own(player, "bpass/api/getAllInfo")["data"];
                switch (name)
                {
                    case "receiveLevelAward":
                        return PassLevelAwards(player, all, Value(req?["level"]), Value(req?["type"]));
                    case "receiveAllLevelAward":
                        return PassLevelAwards(player, all, 0, 0);
                    case "buyLevel":
                        return PassBuyLevel(player, all, Value(req?["count"]));
                    case "exchangeGoods":
                        return PassExchange(player, all, Value(req?["product_id"]), Value(req?["count"]));
                    case "receiveQuestAward":
                        return PassQuestAward(all, Value(req?["quest_id"]));
                    case "receiveGlobalAward":
                        return PassGlobalAward(player, all, Value(req?["stage"]));
                }
                JsonObject answer = name == "getAllInfo" ? Own(player, "bpass/api/getAllInfo") : Load("bpass/api/" + name);
                return answer == null ? PassFail("Unknown service " + name) : answer.ToJsonString();
            }
        }

        static string PassFail(string message)
        {
            return new JsonObject { ["status"] = 1, ["message"] = message }.ToJsonString();
        }

        static string PassAnswer(JsonObject data)
        {
            return new JsonObject { ["status"] = 0, ["message"] = "", ["data"] = data }.ToJsonString();
        }

        /// <summary>Gives one award (AwardType 1 gold, 2 gems, 3 tickets, 4 card, 5 rune, 10 prop, 88 pray stones) to the player.</summary>
        void PassGive(Player player, JsonNode award)
        {
            JsonObject info = Info(player);
            int value = Value(award["AwardValue"]);
            switch (Value(award["AwardType"]))
            {
                case 1:
                    info["Coins"] = (Value(info["Coins"]) + value).ToString();
                    break;
                case 2:
                    info["Cash"] = (Value(info["Cash"]) + value).ToString();
                    break;
                case 3:
                    info["Ticket"] = (Value(info["Ticket"]) + value).ToString();
                    break;
                case 4:
                    AddCard(player, value.ToString());
                    break;
                case 5:
                    NewRune(player, value.ToString());
                    break;
                case 88:
                    info["InoriStone"] = (Value(info["InoriStone"]) + value).ToString();
                    break;
                case 10:
                    AddProp(player, value.ToString(), award["AwardNum"] == null ? 1 : Value(award["AwardNum"]));
                    break;
            }
        }

        /// <summary>One level's award of a track (type 0 normal, 1 premium), or with level 0 every reached award not yet received.</summary>
        string PassLevelAwards(Player player, JsonObject all, int level, int type)
        {
            JsonNode role = all["roleinfo"];
            JsonNode levels = all["level_award"];
            if (level > Value(role["level"]))
                return PassFail("This level is not reached yet.");
            if (type == 1 && Value(role["vip"]) == 0)
                return PassFail("Unlock the premium pass first.");
            JsonArray awards = new JsonArray();
            foreach (JsonNode cfg in (JsonArray)levels["awardscfg"])
            {
                int at = Value(cfg["level"]);
                if (at > Value(role["level"]) || (level != 0 && at != level))
                    continue;
                foreach (int track in level != 0 ? new[] { type } : Value(role["vip"]) == 0 ? new[] { 0 } : new[] { 0, 1 })
                {
                    JsonArray received = (JsonArray)levels[track == 0 ? "rec_normal" : "rec_advanced"];
                    if (received.Any(r => Value(r) == at))
                    {
                        if (level != 0)
                            return PassFail("This award is already received.");
                        continue;
                    }
                    received.Add(at);
                    foreach (JsonNode award in (JsonArray)cfg[track == 0 ? "vip0awards" : "vip1awards"])
                    {
                        PassGive(player, award);
                        awards.Add(award.DeepClone());
                    }
                }
            }
            PassMaxInfo(all);
            return PassAnswer(new JsonObject { ["roleinfo"] = role.DeepClone(), ["level_award"] = levels.DeepClone(), ["awards"] = awards });
        }

        /// <summary>level_award.max_info with rec_num recounted: the levels reached whose free award is not received.</summary>
        JsonNode PassMaxInfo(JsonObject all)
        {
            JsonNode levels = all["level_award"], max = levels["max_info"];
            max["rec_num"] = ((JsonArray)levels["awardscfg"]).Count(c => Value(c["level"]) <= Value(all["roleinfo"]["level"]) && !((JsonArray)levels["rec_normal"]).Any(r => Value(r) == Value(c["level"])));
            return max.DeepClone();
        }

        /// <summary>A finished task's pass exp (award type 2001), once; a full level_exp makes a level.</summary>
        string PassQuestAward(JsonObject all, int questId)
        {
            JsonNode quest = ((JsonObject)all["quests"]).SelectMany(kv => (JsonArray)kv.Value).FirstOrDefault(q => Value(q["quest_id"]) == questId);
            if (quest == null || !(bool)quest["finished"])
                return PassFail("This task is not finished yet.");
            if ((bool)quest["rewared"])
                return PassFail("This award is already received.");
            quest["rewared"] = true;
            JsonNode role = all["roleinfo"];
            int exp = Value(quest["exp"]), levelExp = Value(all["confinfo"]["level_exp"]);
            role["exp_cum"] = Value(role["exp_cum"]) + exp;
            role["level"] = Value(role["level"]) + (Value(role["exp"]) + exp) / levelExp;
            role["exp"] = (Value(role["exp"]) + exp) % levelExp;
            JsonArray awards = new JsonArray { new JsonObject { ["AwardType"] = 2001, ["AwardValue"] = exp } };
            return PassAnswer(new JsonObject { ["roleinfo"] = role.DeepClone(), ["max_info"] = PassMaxInfo(all), ["awards"] = awards });
        }

        /// <summary>A server-wide stage's awards, once, when the pass's buyers (vip_purchased) reach its upg_cum and the player's level bpass_level_limit; the stage joins award_received.</summary>
        string PassGlobalAward(Player player, JsonObject all, int stage)
        {
            JsonNode global = all["global_award"];
            JsonArray stages = (JsonArray)global["award_stages"];
            if (stage < 0 || stage >= stages.Count || Value(global["vip_purchased"]) < Value(stages[stage]["upg_cum"]) || Value(all["roleinfo"]["level"]) < Value(global["bpass_level_limit"]))
                return PassFail("This stage is not reached yet.");
            JsonArray received = (JsonArray)global["award_received"];
            if (received.Any(r => Value(r) == stage))
                return PassFail("This award is already received.");
            received.Add(stage);
            foreach (JsonNode award in (JsonArray)stages[stage]["awards"])
                PassGive(player, award);
            return PassAnswer(new JsonObject { ["global_award"] = global.DeepClone() });
        }

        /// <summary>count levels for confinfo.level_consume pray stones each.</summary>
        string PassBuyLevel(Player player, JsonObject all, int count)
        {
            JsonObject info = Info(player);
            int cost = Value(all["confinfo"]["level_consume"]) * count;
            if (count <= 0)
                return PassFail("Choose how many levels to buy.");
            if (Value(info["InoriStone"]) < cost)
                return PassFail("Not enough pray stones.");
            info["InoriStone"] = (Value(info["InoriStone"]) - cost).ToString();
            all["roleinfo"]["level"] = Value(all["roleinfo"]["level"]) + count;
            return PassAnswer(new JsonObject { ["level_add"] = count, ["stone_consume"] = cost, ["max_info"] = PassMaxInfo(all) });
        }

        /// <summary>count of a pass-shop product for its discount price in pass coins, within its quantity.</summary>
        string PassExchange(Player player, JsonObject all, int productId, int count)
        {
            JsonNode product = ((JsonArray)all["stores"]).FirstOrDefault(p => Value(p["product_id"]) == productId);
            if (product == null || count <= 0)
                return PassFail("Choose what to exchange.");
            if (Value(product["progress"]) + count > Value(product["quantity"]))
                return PassFail("Sold out.");
            int cost = Value(product["price_discount"]) * count;
            if (Value(all["roleinfo"]["bpcoins"]) < cost)
                return PassFail("Not enough pass coins.");
            all["roleinfo"]["bpcoins"] = Value(all["roleinfo"]["bpcoins"]) - cost;
            product["progress"] = Value(product["progress"]) + count;
            product["finished"] = Value(product["progress"]) >= Value(product["quantity"]);
            JsonArray awards = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                PassGive(player, product["award"]);
                awards.Add(product["award"].DeepClone());
            }
            return PassAnswer(new JsonObject { ["roleinfo"] = all["roleinfo"].DeepClone(), ["store"] = all["stores"].DeepClone(), ["awards"] = awards });
        }
    
        /// <summary>The chop shop's state, its goods counted as the player holds them (num, and num times the good's point).</summary>
        JsonObject ChopShopGoods(Player player)
        {
            JsonObject answer = Own(player, "devoteMazeActivity/GetActStatus");
            foreach (JsonNode good in (JsonArray)answer["data"]["actStatus"]["goods"])
            {
                good["num"] = ExchangeHeld(player, good["PropId"].ToString()).ToString();
                good["totalPoint"] = (Value(good["num"]) * Value(good["point"])).ToString();
            }
            return answer;
        }

        /// <summary>
        /// The chop shop takes all the goods it lists for their points; every reward step the new
        /// total reaches (status 3, not reached) is given (status 1, got) and named in actStatus.reward.
        /// </summary>
        string ChopShopExchange(Player player)
        {
            JsonNode status = ChopShopGoods(player)["data"]["actStatus"];
            JsonArray goods = (JsonArray)status["goods"];
            int gained = goods.Sum(g => Value(g["totalPoint"]));
            if (gained == 0)
                return Fail("You have nothing the shop takes.");
            foreach (JsonNode good in goods)
            {
                AddProp(player, good["PropId"].ToString(), -Value(good["num"]));
                good["num"] = "0";
                good["totalPoint"] = "0";
            }
            int total = Value(status["recordPoint"]) + gained;
            status["recordPoint"] = total.ToString();
            JsonObject info = Info(player);
            JsonObject reward = new JsonObject();
            foreach (JsonNode step in (JsonArray)status["exchangeStatus"])
            {
                if (step["status"].ToString() != "3" || Value(step["actPoint"]) > total)
                    continue;
                step["status"] = "1";
                JsonNode give = step["reward"];
                if (give["coins"] != null)
                {
                    info["Coins"] = (Value(info["Coins"]) + Value(give["coins"])).ToString();
                    reward["Coins"] = (Value(reward["Coins"]) + Value(give["coins"])).ToString();
                }
                if (give["cash"] != null)
                {
                    info["Cash"] = (Value(info["Cash"]) + Value(give["cash"])).ToString();
                    reward["Cash"] = (Value(reward["Cash"]) + Value(give["cash"])).ToString();
                }
                if (give["card"] != null)
                {
                    reward["card"] ??= new JsonArray();
                    foreach (JsonNode card in (JsonArray)give["card"])
                    {
                        AddCard(player, card.ToString());
                        ((JsonArray)reward["card"]).Add(new JsonObject { ["CardId"] = card.ToString() });
                    }
                }
            }
            JsonObject answer = (JsonObject)status.DeepClone();
            answer["reward"] = reward;
            answer["dialog"]["reward"] = "Thank you! Here is what your points earned.";
            answer["dialog"]["finsh"] = "Come back with more goods.";
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["actStatus"] = answer } }.ToJsonString();
        }
    
        /// <summary>
        /// The chop shop's ranks, most points first: the held players of data/devoteMazeActivity/GetRankList.json at their points, and
        /// every player whose points the shop keeps. GetRankList answers from StartRank on, GetMyRankList the rows around the player's own, Amount of them.
        /// </summary>
        string ChopShopRankList(Player player, string op, Dictionary<string, string> form)
        {
            Own(player, "devoteMazeActivity/GetActStatus");
            Dictionary<string, int> points = ((JsonArray)Load("devoteMazeActivity/GetRankList")["data"]["rankList"]).ToDictionary(r => r["uid"].ToString(), r => Value(r["point"]));
            foreach (Player p in m_dictPlayers.Values)
                if (p.Own.TryGetValue("devoteMazeActivity/GetActStatus", out JsonObject shop))
                    points[p.Uid] = Value(shop["data"]["actStatus"]["recordPoint"]);
            List<JsonNode> ranks = points.OrderByDescending(kv => kv.Value).Select((kv, i) => (JsonNode)new JsonObject { ["Uid"] = kv.Key, ["Rank"] = (i + 1).ToString(), ["Point"] = kv.Value.ToString() }).ToList();
            if (op == "GetMyRankList")
            {
                int amount = int.Parse(form.GetValueOrDefault("Amount", "50"));
                int mine = Value(ranks.First(r => r["Uid"].ToString() == player.Uid)["Rank"]);
                form = new Dictionary<string, string> { ["StartRank"] = Math.Max(1, mine - amount / 2).ToString(), ["Amount"] = amount.ToString() };
            }
            JsonObject ChopShopRow(JsonNode r)
            {
                Player p = PlayerOf(r["Uid"].ToString());
                return new JsonObject
                {
                    ["uid"] = p.Uid, ["NickName"] = p.NickName, ["nickName"] = p.NickName, ["level"] = Info(p)["Level"].ToString(), ["rank"] = r["Rank"].ToString(),
                    ["point"] = r["Point"].ToString(), ["avatar"] = Info(p)["Avatar"].ToString(), ["sex"] = p.Sex,
                };
            }
            return Ok(new JsonObject { ["rankList"] = new JsonArray(Paged(ranks, form).Select(r => (JsonNode)ChopShopRow(r)).ToArray()) });
        }

        /// <summary>How many of an exchange-store currency the player holds: 88 pray stones, else props.</summary>
        int ExchangeHeld(Player player, string propId)
        {
            if (propId == "88")
                return Value(Info(player)["InoriStone"]);
            JsonNode prop = UserProp(player, propId);
            return prop == null ? 0 : Value(prop["Cnt"]);
        }

        /// <summary>The exchange store's shelves, with the player's own counts of its currencies.</summary>
        string ExchangeStoreInfo(Player player)
        {
            JsonObject answer = Own(player, "exchangeStores/GetStores");
            foreach (var kv in (JsonObject)answer["data"]["props"])
                kv.Value["Cnt"] = ExchangeHeld(player, kv.Key).ToString();
            return answer.ToJsonString();
        }

        /// <summary>One exchange of a shelf (StoreId) for its ConditionList, within its Times (0: no limit); the awards are given.</summary>
        string ExchangeStoreBuy(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("StoreId", out string id);
            JsonNode store = Own(player, "exchangeStores/GetStores")["data"]["stores"]["on"][id ?? ""];
            if (store == null)
                return Fail("This shelf is not open.");
            if (Value(store["Times"]) > 0 && Value(store["ExchangeTimes"]) >= Value(store["Times"]))
                return Fail("Sold out.");
            var conditions = ((JsonObject)store["ConditionList"]).ToList();
            if (conditions.Any(c => ExchangeHeld(player, c.Key) < Value(c.Value)))
                return Fail("Not enough to exchange.");
            foreach (var c in conditions)
            {
                if (c.Key == "88")
                    Info(player)["InoriStone"] = (Value(Info(player)["InoriStone"]) - Value(c.Value)).ToString();
                else
                    AddProp(player, c.Key, -Value(c.Value));
            }
            store["ExchangeTimes"] = (Value(store["ExchangeTimes"]) + 1).ToString();
            JsonArray awards = new JsonArray();
            foreach (JsonNode award in (JsonArray)store["AwardList"])
            {
                PassGive(player, award);
                awards.Add(award.DeepClone());
            }
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["Awards"] = awards } }.ToJsonString();
        }
    }
}

