// Part of the game-server stand-in (not rebuilt): the operations of the cards area that change a player's decks, cards, runes and props.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>The cards area's answer for this operation, or null when it is not one of them.</summary>
        string Cards(Player player, string folder, string op, Dictionary<string, string> form)
        {
            switch (folder + "/" + op)
            {
                case "card/SetCardGroup":
                    return SetCardGroup(player, form);
                case "card/SetDefalutGroup":
                    form.TryGetValue("GroupId", out string groupId);
                    if (Group(player, groupId) == null)
                        return Fail("No such deck");
                    Info(player)["DefaultGroupId"] = groupId;
                    return Ok(new JsonObject());
                case "streng/Card":
                case "streng/Rune":
                    return Strengthen(player, form, op);
                case "prop/ConsumeUserPropByType":
                    return ConsumeProp(player, form);
                case "contractScreen/":
                    return Load("contractScreen/Screen").ToJsonString();
                case "contract/SelectCard":
                    return Ok(new JsonObject { ["Cards"] = new JsonArray(ContractCards(player).Select(c => (JsonNode)new JsonObject { ["UserCardId"] = (string)c["UserCardId"] }).ToArray()) });
                case "contract/Advance":
                    return ContractAdvance(player, form);
                case "evolution/":
                case "evolution/Wash":
                case "evolution/SetSkill":
                    return Evolve(player, form, op);
                case "superwash/Default":
                case "SeniorWash/Default":
                    JsonObject wash = Load(folder + "/" + op);
                    wash["data"]["Coins"] = (string)Info(player)["Coins"];
                    wash["data"]["Cash"] = (string)Info(player)["Cash"];
                    return wash.ToJsonString();
                case "superwash/SelectCard":
                    return Ok(new JsonObject { ["Cards"] = new JsonArray(Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Select(c => (JsonNode)new JsonObject { ["UserCardId"] = (string)c["UserCardId"] }).ToArray()) });
                case "card/SaleCardRunes":
                    return Sell(player, form);
                case "superwash/Wash":
                    return SuperWash(player, form);
                case "awakingCard/GetUserAwakingCard":
                case "awakingCard/UpgradeUserAwakingCard":
                    return Awaken(player, form, op == "UpgradeUserAwakingCard");
                case "strengandwash/CardWash":
                case "strengandwash/CardEnhancement":
                    return CardAwake(player, form, op == "CardEnhancement");
                case "strengandwash/ChangePropById":
                    return ChangeProp(player, form);
                case "force/GetUserCardForce":
                case "force/UpgradeCardForce":
                    return CardForce(player, form, op == "UpgradeCardForce");
            }
            return null;
        }

        JsonObject Group(Player player, string groupId)
        {
            return Own(player, "card/GetCardGroup")["data"]["Groups"].AsArray().OfType<JsonObject>().FirstOrDefault(g => (string)g["GroupId"] == groupId);
        }

        JsonObject UserCard(Player player, string userCardId)
        {
            return Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().OfType<JsonObject>().FirstOrDefault(c => (string)c["UserCardId"] == userCardId);
        }

        /// <summary>The player's held prop of this id (its Cnt), or null when the player has none.</summary>
        JsonNode UserProp(Player player, string propId)
        {
            return Own(player, "prop/GetUserProps")["data"]["Props"].AsArray().FirstOrDefault(p => p["PropId"].ToString() == propId);
        }

        JsonObject BaseCard(string cardId)
        {
            return Load("card/GetAllCard")["data"]["Cards"].AsArray().OfType<JsonObject>().FirstOrDefault(c => (string)c["CardId"] == cardId);
        }

        /// <summary>Saves a deck's cards and runes; a deck whose cost passes the player's LeaderShip is refused.</summary>
        string SetCardGroup(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("GroupId", out string groupId);
            form.TryGetValue("Cards", out string cardIds);
            form.TryGetValue("Runes", out string runeIds);
            JsonObject group = Group(player, groupId);
            if (group == null)
                return Fail("No such deck");
            var cards = new JsonArray();
            int cost = 0;
            foreach (string id in (cardIds ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries))
            {
                JsonObject card = UserCard(player, id);
                if (card == null)
                    return Fail("No such card");
                if ((string)BaseCard((string)card["CardId"])["IsContract"] == "0")
                    cost += int.Parse((string)BaseCard((string)card["CardId"])["Cost"]);
                cards.Add(card.DeepClone());
            }
            if (cost > int.Parse((string)Info(player)["LeaderShip"]))
                return Fail("The deck's cost is over your leadership");
            var runes = new JsonArray();
            foreach (string id in (runeIds ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries))
            {
                JsonObject rune = Own(player, "rune/GetUserRunes")["data"]["Runes"].AsArray().OfType<JsonObject>().FirstOrDefault(r => (string)r["UserRuneId"] == id);
                if (rune == null)
                    return Fail("No such rune");
                runes.Add(rune.DeepClone());
            }
            group["UserCardIds"] = cardIds ?? "";
            group["UserRuneIds"] = runeIds ?? "";
            group["Cards"] = cards;
            group["Runes"] = runes;
            return Ok(new JsonObject { ["GroupId"] = groupId });
        }
    
        /// <summary>
        /// Enhances a card (or rune) with materials of its kind: the materials are used up, their base and
        /// own exp go to it (its level from its ExpArray), and the same number of coins is paid.
        /// </summary>
        string Strengthen(Player player, Dictionary<string, string> form, string kind)
        {
            JsonArray owned = Own(player, kind == "Card" ? "card/GetUserCards" : "rune/GetUserRunes")["data"][kind + "s"].AsArray();
            JsonArray bases = Load(kind == "Card" ? "card/GetAllCard" : "rune/GetAllRune")["data"][kind + "s"].AsArray();
            JsonObject Mine(string id) => owned.OfType<JsonObject>().FirstOrDefault(c => (string)c["User" + kind + "Id"] == id);
            JsonObject Base(JsonObject mine) => bases.OfType<JsonObject>().First(b => (string)b[kind + "Id"] == (string)mine[kind + "Id"]);
            form.TryGetValue("User" + kind + "Id1", out string targetId);
            form.TryGetValue("User" + kind + "Id2", out string materialIds);
            JsonObject target = Mine(targetId);
            string[] ids = (materialIds ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
            if (target == null || ids.Length == 0 || ids.Contains(targetId) || ids.Any(id => Mine(id) == null))
                return Fail("Choose what to strengthen and its materials");
            int gained = ids.Sum(id => int.Parse((string)Base(Mine(id))["BaseExp"]) + int.Parse((string)Mine(id)["Exp"]));
            JsonNode info = Info(player);
            int coins = int.Parse((string)info["Coins"]);
            if (coins < gained)
                return Fail("Not enough coins");
            info["Coins"] = (coins - gained).ToString();
            foreach (string id in ids)
                owned.Remove(Mine(id));
            int exp = int.Parse((string)target["Exp"]) + gained;
            int level = Base(target)["ExpArray"].AsArray().Count(e => (int)e <= exp) - 1;
            target["Exp"] = exp.ToString();
            target["Level"] = level.ToString();
            return Ok(new JsonObject { ["Coins"] = gained, ["Exp"] = exp, [kind + "Level"] = level });
        }

        /// <summary>Uses props the player holds: the count goes down; an Energy Potion (1001) gives 30 energy each, a gift bag its awards.</summary>
        string ConsumeProp(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("PropIdConsume", out string propId);
            form.TryGetValue("PropNumConsume", out string num);
            int count = int.TryParse(num, out int n) ? n : 0;
            JsonNode held = UserProp(player, propId);
            if (held == null || count < 1 || int.Parse((string)held["Cnt"]) < count)
                return Fail("Not enough of this prop");
            held["Cnt"] = (int.Parse((string)held["Cnt"]) - count).ToString();
            JsonNode info = Info(player);
            if (propId == "1001")
                info["Energy"] = (int.Parse((string)info["Energy"]) + 30 * count).ToString();
            var award = new JsonArray();
            if (Load("prop/GetAllProp")["data"]["Props"].AsArray().Any(p => (string)p["PropId"] == propId && (string)p["Type"] == "200"))
            {
                // A gift bag opens into the fixed awards of prop.php?do=GetUserFixedPropInfo; coins (AwardType 1) are paid.
                foreach (JsonNode a in Load("prop/GetUserFixedPropInfo")["data"]["FixedAward"].AsArray())
                {
                    award.Add(a.DeepClone());
                    if ((string)a["AwardType"] == "1")
                        info["Coins"] = (int.Parse((string)info["Coins"]) + int.Parse((string)a["AwardValue"]) * count).ToString();
                }
            }
            return Ok(new JsonObject { ["Award"] = award });
        }

        /// <summary>A test's own call: the logged-in player of this account gets a card of this kind at this level (evolved above level 10; a contract card with its contract condition).</summary>
        public void GiveCard(string userName, string cardId, int level, string contractCondition = "0")
        {
            lock (m_objLock)
            {
                JsonArray cards = Own(m_dictPlayers[m_dictAccounts[userName].Uid], "card/GetUserCards")["data"]["Cards"].AsArray();
                var card = (JsonObject)cards[0].DeepClone();
                card["UserCardId"] = (1001 + cards.Count).ToString();
                card["CardId"] = cardId;
                card["Level"] = level.ToString();
                card["Exp"] = BaseCard(cardId)["ExpArray"][level].ToString();
                card["Evolution"] = level > 10 ? "1" : "0";
                card["ContractCondition"] = contractCondition;
                cards.Add(card);
            }
        }

        IEnumerable<JsonObject> ContractCards(Player player)
        {
            return Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().OfType<JsonObject>().Where(c => (string)BaseCard((string)c["CardId"])["IsContract"] != "0");
        }

        /// <summary>Advances a contract card for the coins of contract/Default: it gets its new skill (SkillNew).</summary>
        string ContractAdvance(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("UserCardId", out string id);
            JsonObject card = ContractCards(player).FirstOrDefault(c => (string)c["UserCardId"] == id);
            if (card == null)
                return Fail("No such contract card");
            if (!Spend(Info(player), "Coins", int.Parse((string)Load("contract/Default")["data"]["evolution"][0]["ConsumeValue"])))
                return Fail("Not enough coins");
            card["SkillNew"] = "104";
            SyncGroups(player, card);
            return Ok(new JsonObject { ["SkillNew"] = "104" });
        }

        /// <summary>
        /// Evolves (evolution.php), washes or sets the skill of a card with a material card of its kind, which is used
        /// up: evolving marks it evolved, a wash counts one more wash; the new skill is the preview's (evolve), the next
        /// one (wash) or the chosen one. Evolve and wash cost the preview's coins, setting a skill the setting's gems.
        /// </summary>
        string Evolve(Player player, Dictionary<string, string> form, string op)
        {
            form.TryGetValue("UserCardId1", out string id);
            form.TryGetValue("UserCardId2", out string materialId);
            JsonObject card = UserCard(player, id);
            JsonObject material = UserCard(player, materialId);
            if (card == null || material == null || id == materialId || (string)material["CardId"] != (string)card["CardId"])
                return Fail("Choose a card and a material card of its kind");
            JsonNode preview = Load("evolution/Preview")["data"];
            bool setSkill = op == "SetSkill";
            if (!Spend(Info(player), setSkill ? "Cash" : "Coins", Number(setSkill ? Load("evolution/GetSetSkillSetting")["data"]["RefreshCash"] : preview["Coins"])))
                return Fail(setSkill ? "Not enough gems" : "Not enough coins");
            Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Remove(material);
            string skill = setSkill ? form.GetValueOrDefault("SkillId", "") : (string)preview["SkillNew"];
            if (op == "Wash")
            {
                skill = (Number(preview["SkillNew"]) + 2).ToString();
                Add(card, "WashTime", 1);
            }
            card["Evolution"] = "1";
            card["SkillNew"] = skill;
            SyncGroups(player, card);
            return Ok(new JsonObject { ["Coins"] = setSkill ? "0" : (string)preview["Coins"], ["SkillNew"] = skill, ["SkillLevel"] = (string)preview["SkillLevel"] });
        }

        /// <summary>The decks hold copies of their cards: a changed card is copied into them again.</summary>
        void SyncGroups(Player player, JsonObject card)
        {
            foreach (JsonObject group in Own(player, "card/GetCardGroup")["data"]["Groups"].AsArray().OfType<JsonObject>())
            {
                JsonArray cards = group["Cards"].AsArray();
                for (int i = 0; i < cards.Count; i++)
                {
                    if ((string)cards[i]["UserCardId"] == (string)card["UserCardId"])
                        cards[i] = card.DeepClone();
                }
            }
        }

        /// <summary>Super-washes a card for the coins of superwash/WashCost: a new skill, one more super wash; coins and gems of the answer.</summary>
        string SuperWash(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("UserCardId", out string id);
            JsonObject card = UserCard(player, id);
            if (card == null)
                return Fail("No such card");
            if (!Spend(Info(player), "Coins", Number(Load("superwash/WashCost")["data"]["Coins"])))
                return Fail("Not enough coins");
            card["SkillNew"] = "115";
            Add(card, "SuperWashTime", 1);
            SyncGroups(player, card);
            return Ok(new JsonObject { ["SkillNew"] = "115", ["Coins"] = (string)Info(player)["Coins"], ["Cash"] = (string)Info(player)["Cash"] });
        }

        /// <summary>Sells cards and runes outside the decks for their Price in coins; nothing chosen is refused.</summary>
        string Sell(Player player, Dictionary<string, string> form)
        {
            string[] cardIds = form.GetValueOrDefault("Cards", "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
            string[] runeIds = form.GetValueOrDefault("Runes", "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
            JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
            JsonArray runes = Own(player, "rune/GetUserRunes")["data"]["Runes"].AsArray();
            JsonObject Rune(string id) => runes.OfType<JsonObject>().FirstOrDefault(r => (string)r["UserRuneId"] == id);
            if (cardIds.Length + runeIds.Length == 0)
                return Fail("Choose the cards or runes to sell");
            if (cardIds.Any(id => UserCard(player, id) == null) || runeIds.Any(id => Rune(id) == null))
                return Fail("No such card or rune");
            int price = cardIds.Sum(id => Number(BaseCard((string)UserCard(player, id)["CardId"])["Price"]))
                + runeIds.Sum(id => Number(Load("rune/GetAllRune")["data"]["Runes"].AsArray().First(r => (string)r["RuneId"] == (string)Rune(id)["RuneId"])["Price"]));
            foreach (string id in cardIds)
                cards.Remove(UserCard(player, id));
            foreach (string id in runeIds)
                runes.Remove(Rune(id));
            Add(Info(player), "Coins", price);
            return Ok(new JsonObject { ["Coins"] = price });
        }

        /// <summary>
        /// Previews or awakens a card of awakingCard/GetAwakingCard with a second one of its kind at the same awakening
        /// level, which is used up: the slot of the config's Order takes the next NewSkill, the level goes up by one, the
        /// config's Coins are paid. The answer holds the old and new skill and level.
        /// </summary>
        string Awaken(Player player, Dictionary<string, string> form, bool upgrade)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault(upgrade ? "awakingUserCardId" : "userCardId", ""));
            JsonNode config = card == null ? null : Load("awakingCard/GetAwakingCard")["data"]["AwakingCardInfos"][(string)card["CardId"]];
            int level = card == null ? 0 : Number(card["AwakingLevel"] ?? "0");
            if (config == null || level >= config["Order"].AsArray().Count)
                return Fail("This card cannot awaken");
            string slot = (string)config["Order"][level];
            string oldSkill = (string)card["NewSkill" + slot];
            if (string.IsNullOrEmpty(oldSkill))
                oldSkill = (string)BaseCard((string)card["CardId"])[slot == "1" ? "Skill" : "LockSkill" + (Number(slot) - 1)];
            string newSkill = (string)config["NewSkill" + (level + 1)];
            if (upgrade)
            {
                JsonObject material = UserCard(player, form.GetValueOrDefault("delUserCardId", ""));
                if (material == null || material == card || (string)material["CardId"] != (string)card["CardId"] || Number(material["AwakingLevel"] ?? "0") != level)
                    return Fail("Choose a material card of its kind and awakening level");
                if (!Spend(Info(player), "Coins", Number(config["Coins"])))
                    return Fail("Not enough coins");
                Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Remove(material);
                card["NewSkill" + slot] = newSkill;
                card["AwakingLevel"] = (level + 1).ToString();
                SyncGroups(player, card);
            }
            return Ok(new JsonObject { ["oldSkill"] = oldSkill, ["newSkill"] = newSkill, ["oldAwakingLevel"] = level.ToString(), ["newAwakingLevel"] = (level + 1).ToString() });
        }

        // The card growth window's awake tab: the chip wash and the stage enhancement.

        /// <summary>
        /// Washes a card (the conf's WashNormalFirst, or WashNormalLast once washed: its chips and coins; the card takes
        /// skill 110) or enhances it to the stage Level (the stage's Props, or LimitProps for Type 2, and its coins; the
        /// card takes the stage's Skill). The answer holds the new skill and the coins and cash spent, as AwakePage takes them.
        /// </summary>
        string CardAwake(Player player, Dictionary<string, string> form, bool enhance)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault("UserCardId", ""));
            if (card == null)
                return Fail("No such card");
            JsonNode conf = Own(player, "strengandwash/GetStrengAndWashConf")["data"];
            bool washed = (string)card["SkillNew"] != "0" && (string)card["SkillNew"] != "";
            JsonNode cost = enhance ? conf["EnhancementSkill"].AsArray().ElementAtOrDefault(Number(form.GetValueOrDefault("Level", "0")) - 1)
                : conf["WashConf"][washed ? "WashNormalLast" : "WashNormalFirst"];
            if (cost == null || (enhance && !washed))
                return Fail("This stage cannot be enhanced");
            JsonNode held = enhance ? conf["UserProp"] : conf["UserCardChip"];
            Dictionary<string, int> needs = enhance ? cost[form.GetValueOrDefault("Type", "") == "2" ? "LimitProps" : "Props"].AsObject().ToDictionary(p => p.Key, p => Number(p.Value))
                : held.AsObject().ToDictionary(p => p.Key, p => Number(cost["Chips"]));
            if (needs.Any(n => held[n.Key] == null || Number(held[n.Key]) < n.Value))
                return Fail(enhance ? "Not enough props" : "Not enough chips");
            if (!Spend(Info(player), "Coins", Number(cost["Coins"])))
                return Fail("Not enough coins");
            foreach (KeyValuePair<string, int> need in needs)
                Add(held, need.Key, -need.Value);
            card["SkillNew"] = enhance ? (string)cost["Skill"] : "110";
            if (!enhance)
                Add(card, "WashTime", 1);
            SyncGroups(player, card);
            return Ok(new JsonObject { ["SkillNew"] = (string)card["SkillNew"], ["WashTime"] = (string)card["WashTime"], ["Coins"] = Number(cost["Coins"]), ["Cash"] = 0 });
        }

        /// <summary>Exchanges Num times Old of the prop PropNeedId for Num times New of PropChangeId, at GetPropChangeInfoById's ratio.</summary>
        string ChangeProp(Player player, Dictionary<string, string> form)
        {
            JsonNode held = Own(player, "strengandwash/GetStrengAndWashConf")["data"]["UserProp"];
            string need = form.GetValueOrDefault("PropNeedId", ""), change = form.GetValueOrDefault("PropChangeId", "");
            JsonNode ratio = Load("strengandwash/GetPropChangeInfoById")["data"][need];
            int num = int.TryParse(form.GetValueOrDefault("Num", ""), out int n) ? n : 0;
            if (ratio == null || num <= 0 || held[change] == null || !Spend(held, need, num * Number(ratio["Old"])))
                return Fail("Not enough props");
            Add(held, change, num * Number(ratio["New"]));
            return Ok(new JsonObject());
        }

        /// <summary>
        /// A card's power levels (force.php): its attack and health levels are where its AddAtk and AddHp stand in the
        /// steps of force/GetForces for its kind; a level up (type 0 attack, 1 health) costs the step's coins and
        /// Enhancement Stones (2001), up to level 10.
        /// </summary>
        string CardForce(Player player, Dictionary<string, string> form, bool upgrade)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault("userCardId", ""));
            JsonNode steps = card == null ? null : Load("force/GetForces")["data"][(string)card["CardId"]];
            if (steps == null)
                return Fail("No such card");
            JsonObject info = Info(player);
            JsonNode stone = UserProp(player, "2001");
            var answer = new JsonObject { ["Coins"] = (string)info["Coins"], ["Cash"] = (string)info["Cash"] };
            foreach (string kind in new[] { "Atk", "Hp" })
            {
                List<int> values = steps[kind].AsArray().Select(v => (int)v).ToList();
                int level = Math.Max(0, values.IndexOf(Number(card["Add" + kind])));
                int next = Math.Min(level + 1, values.Count - 1);
                int coins = level == next ? 0 : (int)steps["Coins"][level], stones = level == next ? 0 : (int)steps["Stones"][level];
                if (upgrade && form.GetValueOrDefault("type", "") == (kind == "Atk" ? "0" : "1"))
                {
                    if (level == next)
                        return Fail("This card's power is at its top level");
                    if (Number(info["Coins"]) < coins || !Spend(stone, "Cnt", stones))
                        return Fail("Not enough coins or Enhancement Stones");
                    Spend(info, "Coins", coins);
                    card["Add" + kind] = values[next].ToString();
                    SyncGroups(player, card);
                    return Ok(new JsonObject { ["Level"] = next, ["Atk"] = Number(card["AddAtk"]), ["HP"] = Number(card["AddHp"]) });
                }
                answer[kind + "Info"] = new JsonObject
                {
                    ["CurLv"] = level, ["NextLv"] = next, ["Cur" + kind] = values[level], ["Next" + kind] = values[next],
                    ["Coins"] = coins, ["Cash"] = 0,
                    ["Props"] = new JsonArray(new JsonObject { ["PropId"] = 2001, ["HaveNum"] = (string)stone["Cnt"], ["NeedNum"] = stones })
                };
            }
            return upgrade ? Fail("No such power type") : Ok(answer);
        }
    }
}
