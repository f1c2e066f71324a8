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
                case "streng/CardPreview":
                case "streng/RunePreview":
                    return Strengthen(player, form, op.Replace("Preview", ""), op.EndsWith("Preview"));
                case "prop/ConsumeUserPropByType":
                    return ConsumeProp(player, form);
                case "prop/GetUserFixedPropInfo":
                    // A gift bag's own contents (data/prop/GiftBags.json).
                    JsonNode bag = Load("prop/GiftBags")[form.GetValueOrDefault("PropId", "")];
                    return bag == null ? Fail("This prop is not a gift bag") : Ok(bag.DeepClone());
                case "contractScreen/":
                    return Load("contractScreen/Screen").ToJsonString();
                case "contract/SelectCard":
                    // The contract cards to advance (type 1: no advanced skill yet), to rebuild (type 2: with one) or to dismiss (type 2, group 1: outside the decks).
                    bool advanced(JsonObject c) => !new[] { "0", "", null }.Contains((string)c["SkillNew"]);
                    bool wanted(JsonObject c) => form.GetValueOrDefault("group", "") == "1" ? !InDeck(player, (string)c["UserCardId"]) : form.GetValueOrDefault("type", "1") == "2" ? advanced(c) : !advanced(c);
                    return Ok(new JsonObject { ["Cards"] = new JsonArray(ContractCards(player).Where(wanted).Select(c => (JsonNode)new JsonObject { ["UserCardId"] = (string)c["UserCardId"] }).ToArray()) });
                case "contract/GetTermConCer":
                case "contract/Terminate":
                    return ContractTerminate(player, form, op == "Terminate");
                case "contract/Exchange":
                    return ContractExchange(player, form);
                case "contract/Advance":
                case "contract/Wash":
                    return ContractAdvance(player, form, op == "Wash");
                case "evolution/":
                case "evolution/Wash":
                case "evolution/SetSkill":
                    return Evolve(player, form, op);
                case "evolution/Preview":
                case "evolution/GetSKills":
                case "evolution/RefreshSkills":
                    return EvolvePreview(player, form, op);
                case "superwash/Default":
                case "SeniorWash/Default":
                    JsonObject wash = Load(folder + "/" + op);
                    wash["data"]["Coins"] = (string)Info(player)["Coins"];
                    wash["data"]["Cash"] = (string)Info(player)["Cash"];
                    return wash.ToJsonString();
                case "superwash/WashCost":
                case "SeniorWash/WashCost":
                    // The price and the card's own count of (high) super washes.
                    JsonObject washCost = Load(folder + "/" + op);
                    string washes = folder == "superwash" ? "SuperWashTime" : "SeniorWashTimes";
                    washCost["data"][washes] = (string)UserCard(player, form.GetValueOrDefault("UserCardId", ""))?[washes] ?? "0";
                    return washCost.ToJsonString();
                case "superwash/SelectCard":
                case "SeniorWash/SelectCard":
                    return Ok(new JsonObject { ["Cards"] = new JsonArray(Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Select(c => (JsonNode)new JsonObject { ["UserCardId"] = (string)c["UserCardId"] }).ToArray()) });
                case "card/LockCard":
                    // A card (or a piece of equipment) locked or unlocked.
                    string lockId = form.GetValueOrDefault("UserCardId", "");
                    JsonNode locked = (JsonNode)UserCard(player, lockId) ?? Own(player, "equip/UserEquip")["info"][lockId];
                    if (locked == null)
                        return Fail("No such card");
                    locked["Lock"] = form.GetValueOrDefault("Lock", "0") == "1" ? "1" : "0";
                    return Ok(new JsonObject());
                case "card/SaleCardRunes":
                    return Sell(player, form);
                case "superwash/Wash":
                case "SeniorWash/Wash":
                    return SuperWash(player, form, folder);
                case "awakingCard/GetUserAwakingCard":
                case "awakingCard/UpgradeUserAwakingCard":
                    return Awaken(player, form, op == "UpgradeUserAwakingCard");
                case "strengandwash/CardWash":
                case "strengandwash/CardEnhancement":
                    return CardAwake(player, form, op == "CardEnhancement");
                case "SoulFetters/GetSoulFettersCfg":
                    return Ok(new JsonObject { ["Coins"] = (string)Info(player)["Coins"], ["Cash"] = (string)Info(player)["Cash"] });
                case "GodGrace/GetGodGraceCfg":
                    return Ok(new JsonObject());
                case "SoulFetters/GetUserCardSoulFetters":
                case "SoulFetters/UpgradeCardSoulFetters":
                case "GodGrace/GetUserCardGodGrace":
                case "GodGrace/UpgradeCardGodGrace":
                    return SoulRelease(player, form, folder, op.StartsWith("Upgrade"));
                case "strengandwash/GetStrengAndWashConf":
                    // The conf with the player's chips of the asked card's kind (its fragments of cardchip.php).
                    JsonObject washConf = (JsonObject)Own(player, "strengandwash/GetStrengAndWashConf").DeepClone();
                    string chipKind = form.GetValueOrDefault("CardId", "");
                    washConf["data"]["UserCardChip"] = new JsonObject { [chipKind] = (string)CardChip(player, chipKind)?["ChipNum"] ?? "0" };
                    return washConf.ToJsonString();
                case "strengandwash/StrengCard":
                    return StrengCard(player, form);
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

        /// <summary>The player's fragments (chips) of this card kind (cardchip/GetCardChip: its ChipNum), or null when the player has none.</summary>
        JsonNode CardChip(Player player, string cardId)
        {
            return Own(player, "cardchip/GetCardChip")["data"]["CardChips"].AsArray().FirstOrDefault(c => c["CardId"].ToString() == cardId);
        }

        JsonObject BaseCard(string cardId)
        {
            return Load("card/GetAllCard")["data"]["Cards"].AsArray().OfType<JsonObject>().FirstOrDefault(c => (string)c["CardId"] == cardId);
        }

        /// <summary>
        /// Saves a deck's cards and runes; a deck whose cost passes the player's LeaderShip is refused. With no GroupId
        /// it is a new deck (its Name and Type, 1 the defence deck) under the next free id, which the answer names.
        /// </summary>
        string SetCardGroup(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("GroupId", out string groupId);
            form.TryGetValue("Cards", out string cardIds);
            form.TryGetValue("Runes", out string runeIds);
            JsonArray groups = Own(player, "card/GetCardGroup")["data"]["Groups"].AsArray();
            JsonObject group = string.IsNullOrEmpty(groupId) ? new JsonObject
            {
                ["GroupId"] = groupId = (groups.Select(g => Number(g["GroupId"])).DefaultIfEmpty(0).Max() + 1).ToString(),
                ["Name"] = form.GetValueOrDefault("Name", ""), ["Type"] = form.GetValueOrDefault("Type", "0") == "1" ? "1" : "0",
            } : Group(player, groupId);
            if (group == null)
                return Fail("No such deck");
            var cards = new JsonArray();
            int cost = 0;
            foreach (string id in (cardIds ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries))
            {
                JsonObject card = UserCard(player, id);
                if (card == null)
                    return Fail("No such card");
                // An evolved card counts its EvoCost, as the client counts it (UserCardInfo.Evolution, CardData.EvoCost).
                if ((string)BaseCard((string)card["CardId"])["IsContract"] == "0")
                    cost += int.Parse((string)BaseCard((string)card["CardId"])[(string)card["Evolution"] is null or "0" ? "Cost" : "EvoCost"]);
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
            if (group.Parent == null)
                groups.Add(group);
            group["UserCardIds"] = cardIds ?? "";
            group["UserRuneIds"] = runeIds ?? "";
            group["Cards"] = cards;
            group["Runes"] = runes;
            return Ok(new JsonObject { ["GroupId"] = groupId });
        }
    
        /// <summary>A card material's exp is multiplied by its star's entry (the client's CardData.m_zn32CardBaseExp).</summary>
        static readonly int[] s_zn32CardStarExp = { 1, 2, 3, 4, 5 };

        /// <summary>The coins of an exp, in tenths, by the target's star (the client's CardData.m_zn32CardBaseChg and RuneData.m_zn32RuneBaseChg, the same).</summary>
        static readonly int[] s_zn32StarChg = { 10, 12, 20, 30, 40 };

        /// <summary>
        /// Enhances a card (or rune) with materials of its kind, by the rule of the client's price (CardRuneMsg calculateCardPrice,
        /// calculateRunePrice): each material gives its base and own exp raised by the legion's StrengExpAdd percent, a card's then
        /// times its star's entry; the coins are that exp times the target star's rate, in tenths, rounded down to tens. The
        /// materials are used up and the exp goes to it (its level from its ExpArray). A preview answers the same and changes nothing.
        /// </summary>
        string Strengthen(Player player, Dictionary<string, string> form, string kind, bool preview)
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
            int legion = Number(Own(player, "legion/GetUserLegion")["data"]["StrengExpAdd"]);
            int Gain(JsonObject mine) => kind == "Card"
                ? (int)((Number(Base(mine)["BaseExp"]) + Number(mine["Exp"])) * (1.0f + legion / 100.0f)) * s_zn32CardStarExp[Number(Base(mine)["Color"]) - 1]
                : (int)((Number(mine["Exp"]) + Number(Base(mine)["BaseExp"])) * (1.0f + legion * 0.01f));
            int gained = ids.Sum(id => Gain(Mine(id)));
            int price = gained * s_zn32StarChg[Number(Base(target)["Color"]) - 1] / 10 * 10;
            JsonNode info = Info(player);
            int coins = int.Parse((string)info["Coins"]);
            if (coins < price)
                return Fail("Not enough coins");
            int exp = int.Parse((string)target["Exp"]) + gained;
            int level = Base(target)["ExpArray"].AsArray().Count(e => (int)e <= exp) - 1;
            if (preview)
                return Ok(new JsonObject { ["Coins"] = price, ["Exp"] = exp, [kind + "Level"] = level });
            info["Coins"] = (coins - price).ToString();
            foreach (string id in ids)
                owned.Remove(Mine(id));
            target["Exp"] = exp.ToString();
            target["Level"] = level.ToString();
            if (kind == "Rune")
                DailyTaskStep(player, "StrengRune");
            return Ok(new JsonObject { ["Coins"] = price, ["Exp"] = exp, [kind + "Level"] = level });
        }

        /// <summary>Uses props the player holds: the count goes down; an Energy Potion (1001) gives 30 energy each, an Experience Potion (100000) 5000 exp, a gift bag its awards (a choose-one bag the chosen one).</summary>
        string ConsumeProp(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("PropIdConsume", out string propId);
            form.TryGetValue("PropNumConsume", out string num);
            int count = int.TryParse(num, out int n) ? n : 0;
            JsonNode held = UserProp(player, propId);
            if (held == null || count < 1 || int.Parse((string)held["Cnt"]) < count)
                return Fail("Not enough of this prop");
            // A gift bag opens into its own fixed awards (data/prop/GiftBags.json); a choose-one bag (any Type but 3, the client's
            // fixed-and-random bag) into the one of them chosen, PropFixedIndexConsume.
            JsonNode bag = Load("prop/GiftBags")[propId];
            var award = (JsonArray)(bag?["FixedAward"]?.DeepClone() ?? new JsonArray());
            if (bag != null && (string)bag["Type"] != "3")
            {
                if (!int.TryParse(form.GetValueOrDefault("PropFixedIndexConsume", ""), out int chosen) || chosen < 0 || chosen >= award.Count)
                    return Fail("Choose an award");
                award = new JsonArray(award[chosen].DeepClone());
            }
            held["Cnt"] = (int.Parse((string)held["Cnt"]) - count).ToString();
            JsonNode info = Info(player);
            if (propId == "1001")
                info["Energy"] = (int.Parse((string)info["Energy"]) + 30 * count).ToString();
            // An Experience Potion (100000) gives 5000 exp each: its Price 5 times 1000, as the client's box counts it.
            if (propId == "100000")
                AddExp((JsonObject)info, 5000 * count);
            // Each bag's awards given: coins, gems, a card.
            for (int i = 0; i < count; i++)
                foreach (JsonNode good in award)
                    PassGive(player, good);
            return Ok(new JsonObject { ["Award"] = award });
        }

        /// <summary>A test's own call: the logged-in player of this account gets a card of this kind at this level (evolved above level 10; a contract card with its contract condition).</summary>
        public void GiveCard(string userName, string cardId, int level, string contractCondition = "0")
        {
            lock (m_objLock)
            {
                Player player = m_dictPlayers[m_dictAccounts[userName].Uid];
                JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
                var card = (JsonObject)cards[0].DeepClone();
                card["UserCardId"] = (cards.Max(c => Number(c["UserCardId"])) + 1).ToString();
                card["CardId"] = cardId;
                card["Level"] = level.ToString();
                card["Exp"] = BaseCard(cardId)["ExpArray"][level].ToString();
                card["Evolution"] = level > 10 ? "1" : "0";
                card["ContractCondition"] = contractCondition;
                card["isSoulFetters"] = "0";
                cards.Add(card);
                Collected(player, cardId);
            }
        }

        bool InDeck(Player player, string userCardId)
        {
            return Own(player, "card/GetCardGroup")["data"]["Groups"].AsArray().Any(g => ((string)g["UserCardIds"] ?? "").Split('_').Contains(userCardId));
        }

        IEnumerable<JsonObject> ContractCards(Player player)
        {
            return Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().OfType<JsonObject>().Where(c => (string)BaseCard((string)c["CardId"])["IsContract"] != "0");
        }

        /// <summary>
        /// Dismisses contract cards outside the decks (GetTermConCer only counts): each gives ten contract certificates
        /// (ConCertificate) a star and is gone.
        /// </summary>
        string ContractTerminate(Player player, Dictionary<string, string> form, bool terminate)
        {
            string[] ids = form.GetValueOrDefault("UserCardIds", "").Split('_', StringSplitOptions.RemoveEmptyEntries);
            JsonObject[] cards = ids.Select(id => ContractCards(player).FirstOrDefault(c => (string)c["UserCardId"] == id)).ToArray();
            if (cards.Length == 0 || cards.Any(c => c == null) || ids.Any(id => InDeck(player, id)))
                return Fail("Choose contract cards outside your decks");
            int num = cards.Sum(c => 10 * Number(BaseCard((string)c["CardId"])["Color"]));
            if (terminate)
            {
                foreach (JsonObject card in cards)
                    Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Remove(card);
                Add(Info(player), "ConCertificate", num);
            }
            return Ok(new JsonObject { ["num"] = num });
        }

        /// <summary>Buys a good of the contract shop (contract/ExGoods) for its ExchangeSpend of contract certificates: coins, gems, a prop or a contract card.</summary>
        string ContractExchange(Player player, Dictionary<string, string> form)
        {
            JsonNode good = Load("contract/ExGoods")["data"]["info"].AsArray().FirstOrDefault(g => g["goodsId"].ToString() == form.GetValueOrDefault("GoodsId", ""));
            if (good == null)
                return Fail("No such good");
            if (!Spend(Info(player), "ConCertificate", Number(good["ExchangeSpend"])))
                return Fail("Not enough contract certificates");
            string type = good["ExchangeType"].ToString(), value = good["ExchangeValue"].ToString();
            if (type == "1" || type == "2")
                Give(player, new JsonArray(new JsonObject { ["AwardType"] = type, ["AwardValue"] = value }));
            else if (type == "10")
                AddProp(player, value, Number(good["ExchangeNum"]));
            else
            {
                AddCard(player, value);
                JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
                cards[cards.Count - 1]["ContractCondition"] = good["ContractCondition"]?.ToString() ?? "0";
            }
            return Ok(new JsonObject());
        }

        /// <summary>Advances a contract card for the coins of contract/Default, or rebuilds (washes) it for the coins and gems of contract/WashMaterial: it gets its new skill (SkillNew).</summary>
        string ContractAdvance(Player player, Dictionary<string, string> form, bool wash)
        {
            form.TryGetValue("UserCardId", out string id);
            JsonObject card = ContractCards(player).FirstOrDefault(c => (string)c["UserCardId"] == id);
            if (card == null)
                return Fail("No such contract card");
            JsonNode cost = Load("contract/WashMaterial")["data"];
            int coins = wash ? Number(cost["Coins"]) : int.Parse((string)Load("contract/Default")["data"]["evolution"][0]["ConsumeValue"]);
            if (Number(Info(player)["Coins"]) < coins || !Spend(Info(player), "Cash", wash ? Number(cost["Cash"]) : 0))
                return Fail("Not enough coins or gems");
            Spend(Info(player), "Coins", coins);
            card["SkillNew"] = NewSkill(card, 0);
            if (wash)
                Add(card, "WashTime", 1);
            return Ok(new JsonObject { ["SkillNew"] = (string)card["SkillNew"] });
        }

        /// <summary>
        /// The skill a card gets at a change (evolve, wash, super wash, contract advance): of the card skills of
        /// card/GetAllSkill (ids below 300) that its kind doesn't hold (Skill, LockSkill1, LockSkill2) and it doesn't hold
        /// now, the one its kind's id and its washes and super washes so far (and step more) count to.
        /// </summary>
        string NewSkill(JsonObject card, int step)
        {
            JsonObject kind = BaseCard((string)card["CardId"]);
            string[] held = { (string)kind["Skill"], (string)kind["LockSkill1"], (string)kind["LockSkill2"], (string)card["SkillNew"] };
            List<string> skills = Load("card/GetAllSkill")["data"]["Skills"].AsArray().Select(k => (string)k["SkillId"]).Where(id => Number(id) < 300 && !held.Contains(id)).ToList();
            return skills[(Number(card["CardId"]) + Number(card["WashTime"]) + Number(card["SuperWashTime"]) + step) % skills.Count];
        }

        /// <summary>The three skills offered to choose from (evolution.php GetSKills; RefreshSkills offers the next three, kept in the card's SkillOffer).</summary>
        string[] OfferedSkills(JsonObject card)
        {
            int offer = Number(card["SkillOffer"] ?? "0");
            return Enumerable.Range(1 + 3 * offer, 3).Select(step => NewSkill(card, step)).ToArray();
        }

        /// <summary>Evolution's preview (the coins and the skill that an evolve or wash of this card gives) and the set-skill offers.</summary>
        string EvolvePreview(Player player, Dictionary<string, string> form, string op)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault(op == "Preview" ? "UserCardId1" : "UserCardId", ""));
            if (card == null)
                return Fail("No such card");
            if (op == "RefreshSkills")
                card["SkillOffer"] = (Number(card["SkillOffer"] ?? "0") + 1).ToString();
            if (op != "Preview")
                return Ok(new JsonObject { ["SkillNews"] = new JsonArray(OfferedSkills(card).Select(id => (JsonNode)id).ToArray()) });
            JsonObject preview = (JsonObject)Load("evolution/Preview")["data"].DeepClone();
            preview["SkillNew"] = NewSkill(card, 0);
            return Ok(preview);
        }

        /// <summary>
        /// Evolves (evolution.php), washes or sets the skill of a card with a material card of its kind, which is used
        /// up: evolving marks it evolved, a wash counts one more wash; the new skill is the preview's (NewSkill) or one of
        /// the offered ones. Evolve and wash cost the preview's coins, setting a skill the setting's gems.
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
            if (setSkill && !OfferedSkills(card).Contains(form.GetValueOrDefault("SkillId", "")))
                return Fail("Choose one of the offered skills");
            if (!Spend(Info(player), setSkill ? "Cash" : "Coins", Number(setSkill ? Load("evolution/GetSetSkillSetting")["data"]["RefreshCash"] : preview["Coins"])))
                return Fail(setSkill ? "Not enough gems" : "Not enough coins");
            Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Remove(material);
            string skill = setSkill ? form.GetValueOrDefault("SkillId", "") : NewSkill(card, 0);
            if (op == "Wash")
                Add(card, "WashTime", 1);
            card["Evolution"] = "1";
            card["SkillNew"] = skill;
            return Ok(new JsonObject { ["Coins"] = setSkill ? "0" : (string)preview["Coins"], ["SkillNew"] = skill, ["SkillLevel"] = (string)preview["SkillLevel"] });
        }

        /// <summary>
        /// The decks hold copies of their cards and runes: after every operation each copy is taken again from the player's own
        /// card or rune of its id, so the deck window and a fight show them as they are now (enhanced, evolved, washed, ...).
        /// </summary>
        void SyncGroups(Player player)
        {
            foreach (JsonObject group in Own(player, "card/GetCardGroup")["data"]["Groups"].AsArray().OfType<JsonObject>())
            {
                foreach (string kind in new[] { "Card", "Rune" })
                {
                    JsonArray copies = group[kind + "s"].AsArray();
                    JsonArray owned = Own(player, kind == "Card" ? "card/GetUserCards" : "rune/GetUserRunes")["data"][kind + "s"].AsArray();
                    for (int i = 0; i < copies.Count; i++)
                    {
                        JsonNode mine = owned.FirstOrDefault(o => (string)o["User" + kind + "Id"] == (string)copies[i]["User" + kind + "Id"]);
                        if (mine != null)
                            copies[i] = mine.DeepClone();
                    }
                }
            }
        }

        /// <summary>Super-washes (superwash, or SeniorWash: high) a card for the coins and gems of its WashCost: a new skill, one more (high) super wash; coins and gems of the answer.</summary>
        string SuperWash(Player player, Dictionary<string, string> form, string kind)
        {
            form.TryGetValue("UserCardId", out string id);
            JsonObject card = UserCard(player, id);
            if (card == null)
                return Fail("No such card");
            JsonNode cost = Load(kind + "/WashCost")["data"];
            if (Number(Info(player)["Coins"]) < Number(cost["Coins"]) || !Spend(Info(player), "Cash", Number(cost["Cash"])))
                return Fail("Not enough coins or gems");
            Spend(Info(player), "Coins", Number(cost["Coins"]));
            card["SkillNew"] = NewSkill(card, 0);
            Add(card, kind == "SeniorWash" ? "SeniorWashTimes" : "SuperWashTime", 1);
            return Ok(new JsonObject { ["SkillNew"] = (string)card["SkillNew"], ["Coins"] = (string)Info(player)["Coins"], ["Cash"] = (string)Info(player)["Cash"] });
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
            }
            return Ok(new JsonObject { ["oldSkill"] = oldSkill, ["newSkill"] = newSkill, ["oldAwakingLevel"] = level.ToString(), ["newAwakingLevel"] = (level + 1).ToString() });
        }

        // The card growth window's awake tab: the chip wash and the stage enhancement.

        /// <summary>
        /// Washes a card (the conf's WashNormalFirst, or WashNormalLast once washed: its chips of the card's kind and coins; the card takes
        /// its NewSkill) or enhances it to the stage Level (the stage's Props, or LimitProps for Type 2, and its coins; the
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
            JsonNode held = enhance ? conf["UserProp"] : CardChip(player, (string)card["CardId"]);
            Dictionary<string, int> needs = enhance ? cost[form.GetValueOrDefault("Type", "") == "2" ? "LimitProps" : "Props"].AsObject().ToDictionary(p => p.Key, p => Number(p.Value))
                : new Dictionary<string, int> { ["ChipNum"] = Number(cost["Chips"]) };
            if (held == null || needs.Any(n => held[n.Key] == null || Number(held[n.Key]) < n.Value))
                return Fail(enhance ? "Not enough props" : "Not enough chips");
            if (!Spend(Info(player), "Coins", Number(cost["Coins"])))
                return Fail("Not enough coins");
            foreach (KeyValuePair<string, int> need in needs)
                Add(held, need.Key, -need.Value);
            card["SkillNew"] = enhance ? (string)cost["Skill"] : NewSkill(card, 0);
            if (!enhance)
                Add(card, "WashTime", 1);
            return Ok(new JsonObject { ["SkillNew"] = (string)card["SkillNew"], ["WashTime"] = (string)card["WashTime"], ["Coins"] = Number(cost["Coins"]), ["Cash"] = 0 });
        }

        /// <summary>The growth window's strengthen page: a card goes up AddLevel levels (to the top of its ExpArray at most) for the coins of the conf's StrengConf, one entry a level reached.</summary>
        string StrengCard(Player player, Dictionary<string, string> form)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault("UserCardId", ""));
            int add = int.TryParse(form.GetValueOrDefault("AddLevel", ""), out int n) ? n : 0;
            JsonArray exp = card == null ? null : BaseCard((string)card["CardId"])["ExpArray"].AsArray();
            int level = card == null ? 0 : Number(card["Level"]);
            JsonArray conf = Own(player, "strengandwash/GetStrengAndWashConf")["data"]["StrengConf"].AsArray();
            if (card == null || add < 1 || level + add >= exp.Count || level + add > conf.Count)
                return Fail("This card cannot go up so many levels");
            if (!Spend(Info(player), "Coins", Enumerable.Range(level, add).Sum(i => (int)conf[i])))
                return Fail("Not enough coins");
            card["Level"] = (level + add).ToString();
            card["Exp"] = exp[level + add].ToString();
            return Ok(new JsonObject { ["CardLevel"] = level + add, ["UserCardId"] = (string)card["UserCardId"] });
        }

        /// <summary>
        /// A card's soul release (data/SoulFetters/Release.json: its coins, gems and Enhancement Stones, 2001): the soul
        /// binding of a card of soul mark 1 (isSoulFetters) needs a held card of each other kind of its race (RelationCards,
        /// "kind_held") and gives mark 2 and a tenth more attack and health (AddAtk, AddHp of the answer), kept on the card; a card of mark 2
        /// then takes a god-grace camp (GodGrace/GodGraceCamps, camp 0 being none) other than its own.
        /// </summary>
        string SoulRelease(Player player, Dictionary<string, string> form, string kind, bool upgrade)
        {
            JsonObject card = UserCard(player, form.GetValueOrDefault("userCardId", ""));
            if (card == null)
                return Fail("No such card");
            JsonObject baseCard = BaseCard((string)card["CardId"]);
            JsonNode cost = Load("SoulFetters/Release")[kind];
            JsonNode stone = UserProp(player, "2001");
            var info = new JsonObject
            {
                ["Coins"] = Number(cost["Coins"]), ["Cash"] = Number(cost["Cash"]),
                ["Props"] = new JsonArray(new JsonObject { ["PropId"] = 2001, ["HaveNum"] = stone == null ? "0" : (string)stone["Cnt"], ["NeedNum"] = Number(cost["Stones"]) }),
            };
            int level = Number(card["Level"]), mark = Number(card["isSoulFetters"] ?? "0");
            int attack = (int)baseCard["AttackArray"][level] + Number(card["AddAtk"] ?? "0"), hp = (int)baseCard["HpArray"][level] + Number(card["AddHp"] ?? "0");
            string[] related = Load("card/GetAllCard")["data"]["Cards"].AsArray().Where(c => (string)c["Race"] == (string)baseCard["Race"] && (string)c["CardId"] != (string)baseCard["CardId"] && (string)c["IsContract"] == "0")
                .Select(c => (string)c["CardId"] + "_" + (Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Any(u => (string)u["CardId"] == (string)c["CardId"]) ? "1" : "0")).ToArray();
            if (kind == "SoulFetters")
            {
                info["AddAtk"] = attack / 10;
                info["AddHp"] = hp / 10;
                info["RelationCards"] = new JsonArray(related.Select(r => (JsonNode)r).ToArray());
            }
            else
                info["Camps"] = new JsonArray(Load("GodGrace/GodGraceCamps")["data"].AsArray().Select(c => (string)c["CampId"]).Where(c => c != "0").Select(c => (JsonNode)c).ToArray());
            if (!upgrade)
                return Ok(kind == "SoulFetters" ? new JsonObject { ["Attack"] = attack, ["HP"] = hp, ["AtkHpInfo"] = info } : new JsonObject { ["cardGraceInfo"] = info });
            string camp = form.GetValueOrDefault("Camp", "");
            if (kind == "SoulFetters" ? mark != 1 || related.Any(r => r.EndsWith("_0")) : mark != 2 || !info["Camps"].AsArray().Any(c => (string)c == camp) || camp == (string)card["GodGraceCamp"])
                return Fail(kind == "SoulFetters" ? "Hold a card of each related kind to bind this card's soul" : "Choose another camp for this card");
            if (Number(Info(player)["Coins"]) < Number(cost["Coins"]) || Number(Info(player)["Cash"]) < Number(cost["Cash"]) || stone == null || !Spend(stone, "Cnt", Number(cost["Stones"])))
                return Fail("Not enough coins, gems or Enhancement Stones");
            Spend(Info(player), "Coins", Number(cost["Coins"]));
            Spend(Info(player), "Cash", Number(cost["Cash"]));
            if (kind == "SoulFetters")
            {
                // The bound tenth stays on the card's bonus (AddAtk, AddHp), as the box shows it; SoulAtk and SoulHp keep it apart from the power levels.
                card["isSoulFetters"] = "2";
                card["SoulAtk"] = (attack / 10).ToString();
                card["SoulHp"] = (hp / 10).ToString();
                card["AddAtk"] = (Number(card["AddAtk"] ?? "0") + attack / 10).ToString();
                card["AddHp"] = (Number(card["AddHp"] ?? "0") + hp / 10).ToString();
            }
            else
                card["GodGraceCamp"] = camp;
            return Ok(new JsonObject());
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
        /// A card's power levels (force.php): its attack and health levels are where its AddAtk and AddHp (less a soul binding's SoulAtk, SoulHp) stand in the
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
                int soul = Number(card["Soul" + kind] ?? "0");
                int level = Math.Max(0, values.IndexOf(Number(card["Add" + kind]) - soul));
                int next = Math.Min(level + 1, values.Count - 1);
                int coins = level == next ? 0 : (int)steps["Coins"][level], stones = level == next ? 0 : (int)steps["Stones"][level];
                if (upgrade && form.GetValueOrDefault("type", "") == (kind == "Atk" ? "0" : "1"))
                {
                    if (level == next)
                        return Fail("This card's power is at its top level");
                    if (Number(info["Coins"]) < coins || !Spend(stone, "Cnt", stones))
                        return Fail("Not enough coins or Enhancement Stones");
                    Spend(info, "Coins", coins);
                    card["Add" + kind] = (values[next] + soul).ToString();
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
