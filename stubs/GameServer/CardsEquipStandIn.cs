// Part of the game-server stand-in (not rebuilt): the strengthen room's hero equipment, rune tower and exchange, fragments and card exchange operations that change a player's values.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>A forge step's price in coins and the forge progress it adds.</summary>
        const int ForgeCoins = 500, ForgeStep = 50;

        /// <summary>The strengthen room's (part B) answer for this operation, or null when it is not one of them.</summary>
        string CardsEquip(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (folder == "meditation")
                return RuneTower(player, op, form);
            if (folder == "cardchip")
                return CardChips(player, op, form);
            if (folder != "equip")
                return null;
            form.TryGetValue("UserCardId", out string userCardId);
            JsonObject equip = userCardId == null ? null : Own(player, "equip/UserEquip")["info"][userCardId] as JsonObject;
            switch (op)
            {
                case "SetEquitGroup":
                    return SetEquipGroup(player, form);
                case "Resonate":
                    // The two resonance tiers of an equipment skill (data/equip/Resonances.json).
                    form.TryGetValue("SkillId", out string skillId);
                    return new JsonObject { ["status"] = 1, ["data"] = Load("equip/Resonances")[skillId ?? ""]?.DeepClone() ?? new JsonArray() }.ToJsonString();
                case "ForgeInfo":
                    if (equip == null)
                        return Fail("No such equipment");
                    JsonObject info = Info(player);
                    return new JsonObject
                    {
                        ["status"] = 1,
                        ["info"] = new JsonObject
                        {
                            ["Consume"] = new JsonObject { ["Coin"] = ForgeCoins, ["Cash"] = 0, ["DragonGlass"] = 0 },
                            ["UserHave"] = new JsonObject { ["Coin"] = info["Coins"].ToString(), ["Cash"] = info["Cash"].ToString(), ["DragonGlass"] = info["DragonGlass"].ToString() },
                            ["ForgeProcess"] = equip["ForgeProcess"].ToString(),
                            ["exp"] = ForgeRange(equip),
                        },
                    }.ToJsonString();
                case "Forge":
                    // Each forge costs coins and adds progress up to the top of the level's range.
                    if (equip == null)
                        return Fail("No such equipment");
                    int top = int.Parse(ForgeRange(equip).Split('_')[1]);
                    if (Number(equip["ForgeProcess"]) >= top)
                        return Fail("Advance this equipment first");
                    if (!Spend(Info(player), "Coins", ForgeCoins))
                        return Fail("Not enough coins");
                    equip["ForgeProcess"] = System.Math.Min(top, Number(equip["ForgeProcess"]) + ForgeStep).ToString();
                    return Ok(new JsonObject());
                case "Terminate":
                    // Smelting: the equipment (not worn) is gone and its Terminate value of dragon glass is paid.
                    form.TryGetValue("UserCardIds", out string ids);
                    JsonObject owned = (JsonObject)Own(player, "equip/UserEquip")["info"];
                    JsonObject worn = (JsonObject)Own(player, "equip/EquipGroupInfo")["info"]["card"];
                    string[] smelted = (ids ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
                    if (smelted.Length == 0 || smelted.Any(id => owned[id] == null || worn[id] != null || owned[id]["Lock"]?.ToString() == "1"))
                        return Fail("This equipment cannot be smelted");
                    int glass = smelted.Sum(id => Number(BaseCard(owned[id]["CardId"].ToString())["Terminate"]));
                    foreach (string id in smelted)
                        owned.Remove(id);
                    Add(Info(player), "DragonGlass", glass);
                    return Ok(new JsonObject { ["num"] = glass });
                case "Syn":
                    // Crafting pays the recipe of equip/EquipSynList (coins and props) for a new piece of equipment.
                    form.TryGetValue("EquipId", out string equipId);
                    JsonNode recipe = Load("equip/EquipSynList")["info"]["data"][equipId ?? ""];
                    if (recipe == null)
                        return Fail("No such equipment");
                    JsonArray props = Own(player, "prop/GetUserProps")["data"]["Props"].AsArray();
                    JsonNode[] needs = recipe["Synthetise"].AsArray().Where(n => n["SynType"].ToString() == "10").ToArray();
                    if (needs.Any(n => (props.FirstOrDefault(p => p["PropId"].ToString() == n["SynValue"].ToString())?["Cnt"] is JsonNode held ? Number(held) : 0) < Number(n["SynNum"])))
                        return Fail("Not enough materials");
                    if (!Spend(Info(player), "Coins", Number(recipe["Synthetise"].AsArray().First(n => n["SynType"].ToString() == "1")["SynValue"])))
                        return Fail("Not enough coins");
                    foreach (JsonNode need in needs)
                        Add(props.First(p => p["PropId"].ToString() == need["SynValue"].ToString()), "Cnt", -Number(need["SynNum"]));
                    JsonObject all = (JsonObject)Own(player, "equip/UserEquip")["info"];
                    string newId = (all.Select(e => int.Parse(e.Key)).DefaultIfEmpty(3000).Max() + 1).ToString();
                    all[newId] = new JsonObject
                    {
                        ["UserCardId"] = newId, ["CardId"] = recipe["CardId"].ToString(), ["EquipId"] = equipId, ["Level"] = "1",
                        ["ForgeProcess"] = recipe["BaseBlood"].ToString(), ["SuppleSkill"] = "0", ["SkillNew"] = "0", ["Lock"] = "0",
                    };
                    return Ok(new JsonObject());
                case "Advace":
                    // At the top of its range the equipment goes up a level.
                    if (equip == null || Number(equip["ForgeProcess"]) < int.Parse(ForgeRange(equip).Split('_')[1]))
                        return Fail("Forge this equipment to the top first");
                    Add(equip, "Level", 1);
                    return Ok(new JsonObject());
            }
            return null;
        }

        /// <summary>The forge range ("min_max") of the equipment's level, from its card's LevelExp.</summary>
        string ForgeRange(JsonObject equip)
        {
            string[] ranges = BaseCard(equip["CardId"].ToString())["LevelExp"].ToString().Split(',');
            return ranges[System.Math.Min(Number(equip["Level"]), ranges.Length) - 1];
        }

        /// <summary>Puts the given equipment (ids joined by '_') on the hero: the group then holds them.</summary>
        string SetEquipGroup(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("Cards", out string cards);
            JsonObject owned = (JsonObject)Own(player, "equip/UserEquip")["info"];
            var group = new JsonObject();
            foreach (string id in (cards ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (owned[id] == null)
                    return Fail("No such equipment");
                group[id] = owned[id].DeepClone();
            }
            Own(player, "equip/EquipGroupInfo")["info"]["card"] = group;
            return Ok(new JsonObject());
        }

        /// <summary>
        /// The rune tower (meditation.php): a muse with an unlocked character costs coins and finds the next of
        /// data/meditation/NpcAwards.json (ten at most); Deal sells the junk for coins and keeps fragments and runes;
        /// Exchange buys a rune (its Fragment count of fragments of its star) or a fragment of the next colour.
        /// </summary>
        string RuneTower(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject info = Info(player);
            JsonObject tower = (JsonObject)Own(player, "meditation/Info")["data"];
            JsonObject chips = (JsonObject)Own(player, "meditation/ExchangeList")["data"];
            JsonObject rules = Load("meditation/NpcAwards");
            JsonArray found = tower["AwardList"].AsArray();
            switch (op)
            {
                case "Info":
                    tower["Coins"] = info["Coins"].ToString();
                    return Ok(tower.DeepClone());
                case "Npc":
                    form.TryGetValue("NpcId", out string npcId);
                    if (!tower["NpcList"].AsArray().Any(n => n.ToString() == npcId))
                        return Fail("This character is still locked");
                    if (found.Count >= 10)
                        return Fail("Sell what you found first");
                    if (!Spend(info, "Coins", Number(rules["Price"])))
                        return Fail("Not enough coins");
                    JsonArray awards = rules["Awards"].AsArray();
                    JsonNode item = awards[found.Count % awards.Count].DeepClone();
                    found.Add(item.DeepClone());
                    tower["Coins"] = info["Coins"].ToString();
                    JsonObject answer = (JsonObject)tower.DeepClone();
                    answer["AwardItem"] = item;
                    return Ok(answer);
                case "Deal":
                    var sells = new JsonArray();
                    var rewards = new JsonArray();
                    foreach (JsonNode award in found)
                    {
                        string type = award["Type"].ToString(), value = award["Value"].ToString();
                        if (type == "3")
                            Add(info, "Coins", Number(rules["WastePrice"]));
                        else if (type == "1")
                            Add(chips, "Fragment_" + value, 1);
                        else
                            NewRune(player, value);
                        (type == "3" ? sells : rewards).Add(new JsonObject { ["Type"] = type, ["Value"] = value, ["Num"] = 1 });
                    }
                    found.Clear();
                    return Ok(new JsonObject { ["Coins"] = info["Coins"].ToString(), ["Sells"] = sells, ["Rewards"] = rewards });
                case "ExchangeList":
                    return Ok(chips.DeepClone());
                case "Exchange":
                    form.TryGetValue("RuneId", out string runeId);
                    JsonNode rune = Load("rune/GetAllRune")["data"]["Runes"].AsArray().FirstOrDefault(r => r["RuneId"].ToString() == runeId);
                    string colour = runeId == "99999" ? "4" : runeId == "99998" ? "3" : rune?["Color"].ToString();
                    int price = runeId == "99999" ? 10 : runeId == "99998" ? 20 : rune == null ? 0 : Number(rune["Fragment"]);
                    if (chips["Fragment_" + colour] == null || price == 0)
                        return Fail("This cannot be exchanged");
                    if (!Spend(chips, "Fragment_" + colour, price))
                        return Fail("Not enough fragments");
                    if (rune == null)
                        Add(chips, "Fragment_" + (Number(colour) + 1), 1);
                    else
                        NewRune(player, runeId);
                    return Ok(new JsonObject());
            }
            return null;
        }

        /// <summary>
        /// Card fragments (cardchip.php): CompositeChip makes a card of its own fragments (at least its SelfFragNeed)
        /// topped up from the general fragments of its star (6001-6003) and pays its coins; DecCards breaks
        /// cards of 4 stars or more into 5 of their own and 2 general fragments, within the day's allowance.
        /// </summary>
        string CardChips(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject answer = Own(player, "cardchip/GetCardChip");
            JsonArray chips = answer["data"]["CardChips"].AsArray();
            JsonNode Chip(string cardId) => CardChip(player, cardId);
            JsonObject dec = Own(player, "cardchip/GetDecInfo");
            switch (op)
            {
                case "GetCardChip":
                    return answer.ToJsonString();
                case "CompositeChip":
                    form.TryGetValue("ChipId", out string chipId);
                    form.TryGetValue("IsSuper", out string isSuper);
                    JsonNode chip = Chip(chipId ?? "");
                    if (chip == null || Number(chip["ChipAmount"]) == 0)
                        return Fail("This card cannot be composed");
                    JsonNode general = Chip("600" + (Number(chip["Star"]) - 2));
                    int own = Number(chip["ChipNum"]), need = Number(chip["ChipAmount"]), least = Number(BaseCard(chipId)["SelfFragNeed"]);
                    int ownUsed = System.Math.Min(need, isSuper == "1" ? least : own);
                    if (own < least || general == null || Number(general["ChipNum"]) < need - ownUsed)
                        return Fail("Not enough fragments");
                    if (!Spend(Info(player), "Coins", Number(chip["Coins"])))
                        return Fail("Not enough coins");
                    Add(chip, "ChipNum", -ownUsed);
                    Add(general, "ChipNum", ownUsed - need);
                    AddCard(player, chipId);
                    return Ok(new JsonObject { ["CardId"] = chipId });
                case "GetDecInfo":
                    return dec.ToJsonString();
                case "DecCards":
                    form.TryGetValue("UserCardIds", out string ids);
                    string[] cards = (ids ?? "").Split('_', System.StringSplitOptions.RemoveEmptyEntries);
                    if (cards.Length == 0 || cards.Length > Number(dec["info"]["DayDec"]) || cards.Any(id => UserCard(player, id) == null || Number(BaseCard(UserCard(player, id)["CardId"].ToString())["Color"]) < 4))
                        return Fail("These cards cannot be decomposed");
                    var got = new JsonObject();
                    foreach (string id in cards)
                    {
                        JsonObject card = UserCard(player, id);
                        string cardId = card["CardId"].ToString(), star = BaseCard(cardId)["Color"].ToString();
                        if (Chip(cardId) == null)
                            chips.Add(new JsonObject { ["CardId"] = cardId, ["ChipNum"] = "0", ["ChipAmount"] = BaseCard(cardId)["SelfFragNeed"].ToString(), ["Coins"] = "1000", ["Star"] = star });
                        Add(Chip(cardId), "ChipNum", 5);
                        Add(Chip("600" + (Number(star) - 2)), "ChipNum", 2);
                        // The chip ids are numbers, as FragResult reads them (ToJson).
                        got[id] = new JsonArray(
                            new JsonObject { ["CardId"] = cardId, ["ChipId"] = Number(cardId), ["ChipNum"] = 5 },
                            new JsonObject { ["CardId"] = cardId, ["ChipId"] = 6000 + Number(star) - 2, ["ChipNum"] = 2 });
                        Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Remove(card);
                    }
                    Add(dec["info"], "decNum", cards.Length);
                    Add(dec["info"], "DayDec", -cards.Length);
                    return new JsonObject { ["status"] = 1, ["info"] = new JsonObject { ["num"] = cards.Length * 10, ["data"] = got } }.ToJsonString();
            }
            return null;
        }

        /// <summary>A test's own call: the logged-in player of this account gets a new rune of this kind at level 0.</summary>
        public void GiveRune(string userName, string runeId)
        {
            lock (m_objLock)
                NewRune(m_dictPlayers[m_dictAccounts[userName].Uid], runeId);
        }

        /// <summary>Gives the player a new rune of this kind at level 0; the rune added.</summary>
        JsonObject NewRune(Player player, string runeId)
        {
            JsonArray runes = Own(player, "rune/GetUserRunes")["data"]["Runes"].AsArray();
            int id = runes.Select(r => Number(r["UserRuneId"])).DefaultIfEmpty(2000).Max() + 1;
            var rune = new JsonObject { ["UserRuneId"] = id.ToString(), ["RuneId"] = runeId, ["Uid"] = "", ["Level"] = "0", ["Exp"] = "0" };
            runes.Add(rune);
            return rune;
        }
    }
}
