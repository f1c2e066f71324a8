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
    }
}
