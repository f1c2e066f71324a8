// Part of the game-server stand-in (the game's server is not rebuilt): the crystal abyss's JSON service per player (a layer's run, its fights and blessings, giving up, buying energy, the diary, the shop, the season's settlement), the evil wave's run (team recruitment, the map's blocks, their recruits and fights) and the ruin explorers' fights.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>The season's values of a blessing refresh that chossePlayerBuff and refreshPlayerInsBuff hand back.</summary>
        static readonly string[] AbyssRefreshKeys = { "item_limit", "itemid", "item_count", "next_refresh_cost", "refresh_item_count", "refresh_stone_count" };

        /// <summary>A test's own call: the abyss season has ended, the next getAbyss brings its rank award to settle.</summary>
        public void EndAbyssSeason()
        {
            lock (m_objLock)
                Own(m_objLastPlayer, "abyss/api/getAbyss")["data"]["settle"] = Load("abyss/Settle");
        }

        /// <summary>
        /// {BASE}/abyss/api/Op for the player: the season in the player's own abyss/api/getAbyss (its themes shown once, showTheme), a run
        /// opened from data/abyss/Instance.json, the shop's goods in the player's own abyss/Cargo, energy bought for
        /// next_energy_cost pray stones (energy_delta energy), the diary in the player's own
        /// abyss/api/getExperience; null
        /// for the operations answered from their files.
        /// </summary>
        string AbyssService(Player player, string op, string body)
        {
            if (player == null)
                return null;
            JsonObject season = (JsonObject)Own(player, "abyss/api/getAbyss")["data"];
            JsonObject abyss = (JsonObject)season["abyss"];
            JsonObject request = string.IsNullOrEmpty(body) || body == "null" ? new JsonObject() : JsonNode.Parse(body) as JsonObject ?? new JsonObject();
            JsonObject run = abyss["layer_instance"] as JsonObject;
            switch (op)
            {
                case "getAbyss":
                    return AbyssOk(season.DeepClone());
                case "getDynamicInfo":
                    JsonObject dynamic = new JsonObject();
                    foreach (string key in new[] { "energy", "buy_count", "next_energy_cost", "energy_restore", "consume_energy", "next_update_seconds", "energy_limit", "refresh_item_count", "refresh_stone_count", "next_refresh_cost", "item_limit", "itemid", "item_count" })
                        dynamic[key] = abyss[key].DeepClone();
                    return AbyssOk(dynamic);
                case "enterLayer":
                    if (run != null)
                        return AbyssFail("Finish the open layer first.");
                    if (Number(abyss["energy"]) < Number(abyss["consume_energy"]))
                        return AbyssFail("Not enough energy.");
                    abyss["energy"] = Number(abyss["energy"]) - Number(abyss["consume_energy"]);
                    run = (JsonObject)Load("abyss/Instance")["instance"].DeepClone();
                    run["level"] = Number(request["level"] ?? 0);
                    abyss["layer_instance"] = run;
                    foreach (JsonNode modifier in (JsonArray)run["modifiers_enemy"])
                        AbyssDiscover(player, "modifiers", Number(modifier));
                    return AbyssOk(new JsonObject { ["instance"] = run.DeepClone(), ["energy"] = abyss["energy"].DeepClone(), ["next_update_seconds"] = 0 });
                case "startBattle":
                    return AbyssFight(player, abyss, run, Number(request["stage"] ?? 0));
                case "chossePlayerBuff":
                case "refreshPlayerInsBuff":
                    return AbyssBlessing(player, abyss, run, op, Number(request["index"] ?? request["type"] ?? 0));
                case "closeInstance":
                    if (run == null)
                        return AbyssFail("No layer is open.");
                    abyss["layer_instance"] = null;
                    return AbyssOk(new JsonObject { ["layer_complete"] = AbyssComplete(2, run, 0) });
                case "buyEnergy":
                    int cost = Number(abyss["next_energy_cost"]);
                    if (!Spend(Info(player), "InoriStone", cost))
                        return AbyssFail("Not enough pray stones.");
                    abyss["energy"] = Number(abyss["energy"]) + Number(abyss["energy_delta"]);
                    abyss["buy_count"] = Number(abyss["buy_count"]) + 1;
                    return AbyssOk(new JsonObject
                    {
                        ["items"] = new JsonArray { new JsonObject { ["AwardType"] = 1002, ["AwardValue"] = abyss["energy_delta"].DeepClone(), ["AwardNum"] = 1 } },
                        ["consume"] = new JsonObject { ["AwardType"] = 88, ["AwardValue"] = cost, ["AwardNum"] = 1 }, ["next_energy_cost"] = cost,
                    });
                case "getExperience":
                    return Own(player, "abyss/api/getExperience").ToJsonString();
                case "showTheme":
                    abyss["show_theme"] = true;
                    return AbyssOk(new JsonObject());
                case "getCargo":
                    return AbyssOk(Own(player, "abyss/Cargo")["data"].DeepClone());
                case "buy":
                    return AbyssBuy(player, abyss, Number(request["index"] ?? 0), Number(request["id"] ?? 0), Number(request["count"] ?? 0));
                case "settlement":
                    if (season["settle"] is not JsonObject settle)
                        return AbyssFail("There is no award to receive.");
                    season["settle"] = null;
                    foreach (JsonNode award in (JsonArray)settle["awards"]["awards"])
                        if (Number(award["AwardType"]) == 1)
                            Add(Info(player), "Coins", Number(award["AwardValue"]));
                    return AbyssOk(settle["awards"].DeepClone());
            }
            return null;
        }

        /// <summary>
        /// startBattle: the open layer's first stage not yet passed is fought (the battle record of
        /// mapstage/EditUserMapStages, won). Its crystals add up; a stage with event 2 raises the first
        /// enemy modifier by a level, one with event 1 offers the blessings; the last stage clears the
        /// layer (its record passed, the next layer opened) and pays the crystals.
        /// </summary>
        string AbyssFight(Player player, JsonObject abyss, JsonObject run, int stageId)
        {
            JsonNode stage = run == null ? null : ((JsonArray)run["stages"]).FirstOrDefault(s => Number(s["stage_id"]) == stageId);
            if (stage == null || (bool)stage["passed"])
                return AbyssFail("This stage can't be fought.");
            stage["passed"] = true;
            run["number"] = Number(run["number"]) + 1;
            run["base_abcrystal"] = Number(run["base_abcrystal"]) + Number(stage["base_abcrystal"]);
            List<int> events = ((JsonArray)stage["event"]).Select(Number).ToList();
            if (events.Contains(2))
            {
                run["modifiers_enemy"][0] = Number(run["modifiers_enemy"][0]) + 1;
                AbyssDiscover(player, "modifiers", Number(run["modifiers_enemy"][0]));
            }
            if (events.Contains(1))
                run["player_buff_options_with_state"] = Load("abyss/Instance")["blessings"].DeepClone();
            JsonObject record = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)Info(player)["Level"]);
            JsonObject battle = (JsonObject)FightDefender(record, "abyss", (string)stage["nickname"], stage["enemy_herolevel"].ToString(),
                string.Join("_", ((JsonArray)stage["enemy_cards"]).Select(c => c["CardId"] + "&" + stage["enemy_herolevel"])))["data"].DeepClone();
            battle["BattleId"] = "abyss-" + stageId;
            JsonObject result;
            if (((JsonArray)run["stages"]).All(s => (bool)s["passed"]))
            {
                JsonObject records = (JsonObject)abyss["layer_records"]["records"];
                string level = run["level"].ToString();
                JsonObject cleared = (JsonObject)records[level].DeepClone();
                cleared["state"] = 2;
                cleared["best_record"] = Number(run["number"]);
                records[level] = cleared;
                JsonObject complete = AbyssComplete(1, run, Number(run["base_abcrystal"]));
                complete["records"] = new JsonObject { [level] = cleared.DeepClone() };
                string next = (Number(run["level"]) + 1).ToString();
                if (records[next] is JsonObject locked && Number(locked["state"]) == 0)
                {
                    locked["state"] = 1;
                    complete["records"][next] = locked.DeepClone();
                }
                abyss["abcrystal"] = Number(abyss["abcrystal"]) + Number(run["base_abcrystal"]);
                abyss["abcrystal_week"] = Number(abyss["abcrystal_week"]) + Number(run["base_abcrystal"]);
                abyss["layer_instance"] = null;
                result = new JsonObject { ["layer_complete"] = complete, ["layer_instance"] = null, ["cur_layer"] = cleared.DeepClone() };
            }
            else
                result = new JsonObject { ["layer_complete"] = new JsonObject { ["state"] = 3, ["awards"] = new JsonArray() }, ["layer_instance"] = run.DeepClone() };
            return AbyssOk(new JsonObject { ["battle"] = battle, ["skin_data"] = new JsonObject(), ["deck"] = new JsonObject(), ["result"] = result });
        }

        /// <summary>
        /// chossePlayerBuff takes the offered blessing at index (-1 gives them up); refreshPlayerInsBuff
        /// (type 2, pray stones) offers other blessings for next_refresh_cost stones, each refresh
        /// costing more; a player short of stones is refused.
        /// </summary>
        string AbyssBlessing(Player player, JsonObject abyss, JsonObject run, string op, int value)
        {
            if (run == null || run["player_buff_options_with_state"] is not JsonArray options)
                return AbyssFail("No blessing is offered.");
            if (op == "chossePlayerBuff")
            {
                ((JsonArray)run["ins_buff_player"]).Add(value < 0 ? -1 : Number(options[value]["id"]));
                if (value >= 0)
                    AbyssDiscover(player, "ins_buffs", Number(options[value]["id"]));
                run["player_buff_options_with_state"] = null;
                JsonObject chosen = new JsonObject { ["enhance_abcrystal"] = run["enhance_abcrystal"].DeepClone(), ["layer_instance"] = run.DeepClone(), ["nob_limits"] = abyss["nob_limits"].DeepClone() };
                foreach (string key in AbyssRefreshKeys)
                    chosen[key] = abyss[key].DeepClone();
                return AbyssOk(chosen);
            }
            int cost = Number(abyss["next_refresh_cost"]);
            if (!Spend(Info(player), "InoriStone", cost))
                return AbyssFail("Not enough pray stones.");
            run["player_buff_options_with_state"] = Load("abyss/Instance")["refreshed"].DeepClone();
            abyss["refresh_stone_count"] = Number(abyss["refresh_stone_count"]) + 1;
            abyss["next_refresh_cost"] = cost * 40;
            JsonObject refreshed = new JsonObject
            {
                ["player_buff_options_with_state"] = run["player_buff_options_with_state"].DeepClone(), ["rate"] = 0, ["special_pool"] = false,
                ["consume"] = new JsonObject { ["AwardType"] = 88, ["AwardValue"] = cost, ["AwardNum"] = 1 },
            };
            foreach (string key in AbyssRefreshKeys)
                refreshed[key] = abyss[key].DeepClone();
            return AbyssOk(refreshed);
        }

        /// <summary>buy: count of a shop good for its price in crystals (unit 0) or pray stones (unit 1), within its quantity.</summary>
        string AbyssBuy(Player player, JsonObject abyss, int index, int id, int count)
        {
            JsonArray list = (JsonArray)Own(player, "abyss/Cargo")["data"]["list"];
            JsonNode good = index < 1 || index > list.Count ? null : ((JsonArray)list[index - 1]["config"]["products"]).FirstOrDefault(p => Number(p["id"]) == id);
            if (good == null || count < 1 || (Number(good["quantity"]) != 0 && Number(good["count"]) + count > Number(good["quantity"])))
                return AbyssFail("This good can't be bought.");
            int price = count * Number(good["price_raw"]);
            bool crystals = Number(good["pricing_unit"]) == 0;
            if (crystals ? Number(abyss["abcrystal"]) < price : !Spend(Info(player), "InoriStone", price))
                return AbyssFail("Not enough crystals.");
            if (crystals)
                abyss["abcrystal"] = Number(abyss["abcrystal"]) - price;
            good["count"] = Number(good["count"]) + count;
            JsonObject item = (JsonObject)good["product"].DeepClone();
            item["AwardValue"] = Number(item["AwardValue"]) * count;
            if (Number(item["AwardType"]) == 1002)
                abyss["energy"] = Number(abyss["energy"]) + Number(item["AwardValue"]);
            else if (Number(item["AwardType"]) == 1)
                Add(Info(player), "Coins", Number(item["AwardValue"]));
            return AbyssOk(new JsonObject { ["items"] = new JsonArray { item }, ["consume"] = new JsonObject { ["AwardType"] = crystals ? 1001 : 88, ["AwardValue"] = price, ["AwardNum"] = 1 } });
        }

        /// <summary>The diary, the player's own abyss/api/getExperience: the environmental change (kind "modifiers") met in a run or the blessing ("ins_buffs") taken is discovered.</summary>
        void AbyssDiscover(Player player, string kind, int id)
        {
            JsonNode entry = ((JsonArray)Own(player, "abyss/api/getExperience")["data"][kind]).FirstOrDefault(e => Number(e["id"]) == id);
            if (entry != null)
                entry["exist"] = true;
        }

        /// <summary>A layer's end: state 1 cleared, 2 given up; the crystals of the run as its award.</summary>
        static JsonObject AbyssComplete(int state, JsonObject run, int crystals)
        {
            return new JsonObject
            {
                ["state"] = state, ["new_record"] = false, ["first_pass"] = state == 1, ["fight_num"] = Number(run["number"]),
                ["base_abcrystal"] = Number(run["base_abcrystal"]), ["enhance_abcrystal"] = 0, ["extra_abcrystal"] = 0,
                ["loss_abcrystal"] = state == 1 ? 0 : Number(run["base_abcrystal"]), ["abcrystal_week_limit"] = 500,
                ["awards"] = new JsonArray { new JsonObject { ["AwardType"] = 1001, ["AwardValue"] = crystals, ["AwardNum"] = 1 } },
            };
        }

        static string AbyssOk(JsonNode data)
        {
            return new JsonObject { ["status"] = 0, ["message"] = "", ["data"] = data }.ToJsonString();
        }

        static string AbyssFail(string message)
        {
            return new JsonObject { ["status"] = 1, ["message"] = message }.ToJsonString();
        }

        /// <summary>
        /// evilWave.php for a run: EnterSelect spends a ticket and starts the team recruitment of the
        /// player's own evilWave/EnterSelect, SelectCard takes one of the offered cards a round (the
        /// last round ends the recruitment and opens the map), GetUserCardInfo lists the recruited
        /// cards, RecruitCards takes a block's offered card for its tokens, AddFightCards (for items)
        /// and SelectAddCard bring a support card into a combat block, Fight wins a combat block
        /// of the player's own evilWave/GetMapInfo with the chosen cards (its coins and a trend value
        /// as the award; the team's cards that fought are tired), EnterBlock answers a block of the
        /// player's own evilWave/Blocks; null for the other operations.
        /// </summary>
        string EvilWaveRun(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject game = (JsonObject)Own(player, "evilWave/EnterGame")["data"];
            JsonObject select = (JsonObject)Own(player, "evilWave/EnterSelect")["data"];
            switch (op)
            {
                case "EnterSelect":
                    if ((string)game["UserStatus"] == "1" && !Spend(game, "UserTicket", 1))
                        return Fail("You have no tickets left.");
                    if ((string)game["UserStatus"] == "1")
                        game["UserStatus"] = "2";
                    return Ok(select.DeepClone());
                case "SelectCard":
                    if ((string)select["curRoundEnd"] == "True")
                        return Fail("The recruitment is over.");
                    ((JsonArray)select["SelectedCardIds"]).Add(EvilWaveCard(select, form.GetValueOrDefault("CardId") ?? ""));
                    if (Number(select["curRound"]) < Number(select["allRound"]))
                    {
                        Add(select, "curRound", 1);
                        select["OptionalCardIds"] = "4_5_6";
                    }
                    else
                    {
                        select["curRoundEnd"] = "True";
                        game["UserStatus"] = "3";
                    }
                    return Ok(select.DeepClone());
                case "GetUserCardInfo":
                    return Ok(new JsonObject { ["UserCards"] = select["SelectedCardIds"].DeepClone() });
                case "Fight":
                    form.TryGetValue("UserCards", out string fighters);
                    if (string.IsNullOrEmpty(fighters))
                        return Fail("Choose the cards that fight.");
                    JsonNode fought = ((JsonArray)Own(player, "evilWave/GetMapInfo")["data"]["blocks"]).FirstOrDefault(b => b["x"].ToString() == form.GetValueOrDefault("CoordinateX") && b["y"].ToString() == form.GetValueOrDefault("CoordinateY"));
                    if (fought == null || (string)fought["status"] != "2")
                        return Fail("This block can't be fought.");
                    fought["status"] = "3";
                    // The team's cards that fight are the attacking side.
                    string team = string.Join("_", ((JsonArray)select["SelectedCardIds"]).OfType<JsonObject>().Where(c => fighters.Split('_').Contains((string)c["UserCardId"])).Select(c => (string)c["CardId"]));
                    JsonObject map = (JsonObject)Own(player, "evilWave/GetMapInfo")["data"];
                    // The team's cards that fought are tired (fallen: Status 0) until a select block revives them.
                    foreach (JsonObject tired in ((JsonArray)select["SelectedCardIds"]).OfType<JsonObject>().Where(c => (string)c["Status"] == "1" && fighters.Split('_').Contains((string)c["UserCardId"])))
                    {
                        tired["Status"] = "0";
                        Add(map, "EnableCardCount", -1);
                    }
                    Add(map, "Integral", 50);
                    AddCoins(player, 200);
                    JsonObject battle = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)Info(player)["Level"], team);
                    // The block's enemy ("CardId_Level_Skill" cards) is the defending side.
                    JsonNode enemy = EvilWaveBlock(player, form)?["stepInfo"];
                    string[][] defenders = ((JsonArray)enemy?["DefCards"] ?? new JsonArray()).Select(c => ((string)c).Split('_')).ToArray();
                    FightDefender(battle, "evilwave", (string)enemy?["StepName"] ?? "", defenders.Length > 0 ? defenders[0][1] : "1", string.Join("_", defenders.Select(c => c[0] + "&" + c[1])));
                    battle["data"]["BattleId"] = "evilwave-" + form.GetValueOrDefault("StepId");
                    battle["data"]["ExtData"] = JsonNode.Parse("{\"extraEvIlAcation\": false, \"Awards\": {\"NorMalAward\": [{\"AwardType\": \"1\", \"AwardValue\": \"200\", \"AwardNum\": \"1\"}], \"SpecialAward\": [{\"AwardType\": \"14\", \"AwardValue\": \"1\", \"AwardNum\": \"1\"}]}}");
                    return battle.ToJsonString();
                case "RecruitCards":
                    JsonNode recruit = EvilWaveBlock(player, form);
                    JsonNode offer = recruit?["stepInfo"]?["RecruitInfo"]?[int.Parse(form.GetValueOrDefault("ChooseId") ?? "0")];
                    JsonObject tokens = (JsonObject)Own(player, "evilWave/GetMapInfo")["data"];
                    if (offer == null || (string)offer["Status"] != "1" || !Spend(tokens, "Tokens", Number(offer["Price"])))
                        return Fail("This card can't be recruited.");
                    ((JsonArray)select["SelectedCardIds"]).Add(EvilWaveCard(select, (string)offer["CardId"]));
                    offer["Status"] = "2";
                    return Ok(recruit.DeepClone());
                case "AddFightCards":
                case "SelectAddCard":
                    JsonNode combat = EvilWaveBlock(player, form);
                    JsonObject step = combat?["stepInfo"] as JsonObject;
                    if (step == null || (string)step["AddCards"] != "True")
                        return Fail("No support here.");
                    if (op == "AddFightCards")
                    {
                        if (step["AddCardTimes"] != null || !Spend((JsonObject)Own(player, "evilWave/GetMapInfo")["data"], "PropNum", Number(step["AddCardsPropNum"])))
                            return Fail("No support can be called.");
                        step["AddCardTimes"] = "1";
                        step["SelectAddCard"] = "0";
                        step["ExtraCards"] = new JsonArray { "6_15_", "7_15_" };
                    }
                    else
                    {
                        JsonNode extra = step["ExtraCards"]?[int.Parse(form.GetValueOrDefault("ChooseId") ?? "0")];
                        if (extra == null || (string)step["SelectAddCard"] != "0")
                            return Fail("No support card to choose.");
                        ((JsonArray)step["AtkCards"]).Add((string)extra);
                        step["SelectAddCard"] = "1";
                    }
                    return Ok(combat.DeepClone());
                case "EnterBlock":
                    JsonNode block = EvilWaveBlock(player, form);
                    return block == null ? Fail("Nothing is there.") : Ok(block.DeepClone());
            }
            return null;
        }

        /// <summary>
        /// SecretLand.php?do=Fight: a mission's fight costs 10 energy of the player's own
        /// SecretLand/Default and is won (the battle record of mapstage/EditUserMapStages against the
        /// mission's gate): its points go to the player, two items are the award; the missions cleared reach it.
        /// </summary>
        string ExplorersFight(Player player, Dictionary<string, string> form)
        {
            JsonObject land = (JsonObject)Own(player, "SecretLand/Default")["data"];
            form.TryGetValue("MissionId", out string mission);
            JsonNode gate = land["GateConfig"][mission ?? ""];
            if (gate == null)
                return Fail("No such mission.");
            if (!Spend(land, "Energy", 10))
                return Fail("Not enough energy.");
            Add(land, "ValidPoint", Number(gate["Point"]));
            Add(land, "RankPoint", Number(gate["Point"]));
            land["ThroughNum"] = System.Math.Max(Number(land["ThroughNum"]), int.Parse(mission)).ToString();
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)Info(player)["Level"]);
            answer["data"]["BattleId"] = "explorers-" + mission;
            FightDefender(answer, "explorers", (string)gate["Name"], (string)gate["Level"], string.Join("_", ((JsonArray)gate["Card"]).Select(c => c["CardId"] + "&" + c["Level"])));
            answer["data"]["ExtData"] = new JsonObject { ["Bonus"] = new JsonObject { ["point"] = Number(gate["Point"]), ["award"] = new JsonArray { new JsonObject { ["AwardType"] = 10, ["AwardValue"] = 3001, ["AwardNum"] = 2 } } } };
            return answer.ToJsonString();
        }

        /// <summary>A card the evil wave's team takes: user card ids 800, 801, ... in the order taken.</summary>
        static JsonObject EvilWaveCard(JsonObject select, string cardId)
        {
            return new JsonObject { ["UserCardId"] = "80" + ((JsonArray)select["SelectedCardIds"]).Count, ["CardId"] = cardId, ["SkillNew"] = "", ["WashTime"] = "0", ["Status"] = "1" };
        }

        // ---- Evil wave: a select event's choice (the pointer helper's block) ----

        /// <summary>
        /// evilWave.php?do=BlockActions: a choice of a select block of the player's own evilWave/Blocks
        /// (ChooseId, its "choose" entry; the fifth '_' field is the next step). The block is done in the
        /// player's own evilWave/GetMapInfo; an "award" choice gives 150 coins and a Marsh Lizard (among the player's
        /// cards), shown as the event's award; no step follows, so the client goes back to the map.
        /// </summary>
        string EvilWaveBlockActions(Player player, Dictionary<string, string> form)
        {
            string x = form.GetValueOrDefault("CoordinateX");
            string y = form.GetValueOrDefault("CoordinateY");
            JsonNode choice = EvilWaveChoice(player, form);
            JsonNode block = ((JsonArray)Own(player, "evilWave/GetMapInfo")["data"]["blocks"]).FirstOrDefault(b => b["x"].ToString() == x && b["y"].ToString() == y);
            if (choice == null || block == null || (string)block["status"] != "2")
                return Fail("This choice can't be taken.");
            block["status"] = "3";
            JsonObject answer = new JsonObject();
            if (((string)choice).Split('_')[4] == "award")
            {
                AddCoins(player, 150);
                AddCard(player, "3");
                answer["award"] = new JsonObject { ["NorMalAward"] = new JsonArray { new JsonObject { ["AwardType"] = "1", ["AwardValue"] = "150", ["AwardNum"] = "1" }, new JsonObject { ["AwardType"] = "4", ["AwardValue"] = "3", ["AwardNum"] = "1" } } };
            }
            return Ok(answer);
        }

        // ---- Evil wave: the select event's way on to the next map, all maps passed (the clearance) ----

        /// <summary>
        /// evilWave.php?do=BlockActions for a choice whose next step is "NextMap": the block is done in
        /// the player's own evilWave/GetMapInfo and, as the stand-in has one map, all maps are passed
        /// (AllMapsPassed in the answer's body): 300 coins and a Shield Captain (among the player's cards) are the clearance award. evilWave.php?do=Reset
        /// ends the run (the player's own evilWave/EnterGame back to its start). Other operations: null.
        /// </summary>
        string EvilWaveClearance(Player player, string op, Dictionary<string, string> form)
        {
            if (op == "Reset")
            {
                Own(player, "evilWave/EnterGame")["data"]["UserStatus"] = "1";
                return Ok(new JsonObject());
            }
            string x = form.GetValueOrDefault("CoordinateX");
            string y = form.GetValueOrDefault("CoordinateY");
            JsonNode choice = EvilWaveChoice(player, form);
            if (op != "BlockActions" || choice == null || ((string)choice).Split('_')[4] != "NextMap")
                return null;
            JsonNode block = ((JsonArray)Own(player, "evilWave/GetMapInfo")["data"]["blocks"]).FirstOrDefault(b => b["x"].ToString() == x && b["y"].ToString() == y);
            if (block == null || (string)block["status"] != "2")
                return Fail("This choice can't be taken.");
            block["status"] = "3";
            AddCoins(player, 300);
            AddCard(player, "5");
            JsonObject award = new JsonObject { ["NorMalAward"] = new JsonArray { new JsonObject { ["AwardType"] = "1", ["AwardValue"] = "300", ["AwardNum"] = "1" }, new JsonObject { ["AwardType"] = "4", ["AwardValue"] = "5", ["AwardNum"] = "1" } } };
            return new JsonObject { ["status"] = 1, ["AllMapsPassed"] = "1", ["data"] = new JsonObject { ["award"] = award } }.ToJsonString();
        }

        // ---- Evil wave: the select event's skill meditation (WashCardSkill) ----

        /// <summary>
        /// evilWave.php?do=WashCardSkill for a select block's "meditate" choice: the team card UserCardId
        /// of the player's own evilWave/EnterSelect takes a new skill (Mend I, or Fireball I where it
        /// already has Mend I) in place of its own one; with OldCardSkill (the meditate window's cancel)
        /// the card gets that skill back. A meditation is paid from the player's own evilWave/GetMapInfo
        /// (tokens, and items when paid by item). The answer holds oldSkill and newSkill. Other operations: null.
        /// </summary>
        string EvilWaveWashCardSkill(Player player, string op, Dictionary<string, string> form)
        {
            if (op != "WashCardSkill")
                return null;
            JsonObject card = ((JsonArray)Own(player, "evilWave/EnterSelect")["data"]["SelectedCardIds"]).OfType<JsonObject>()
                .FirstOrDefault(c => (string)c["UserCardId"] == form.GetValueOrDefault("UserCardId"));
            if (card == null)
                return Fail("This card can't meditate.");
            if (form.GetValueOrDefault("OldCardSkill") == null)
            {
                // The step's NeedCoins tokens (and the config's WashSkillNum items when paid by item); the next one costs StepValue's second part more.
                JsonNode step = EvilWaveBlock(player, form)?["stepInfo"];
                JsonObject map = (JsonObject)Own(player, "evilWave/GetMapInfo")["data"];
                int items = form.GetValueOrDefault("StrengByProp") == "1" ? Number(Load("evilWave/GetEvilWaveCfg")["data"]["WashSkillNum"]) : 0;
                if (step == null || Number(map["PropNum"]) < items || !Spend(map, "Tokens", Number(step["NeedCoins"])))
                    return Fail("Not enough tokens or items.");
                Add(map, "PropNum", -items);
                Add(step, "NeedCoins", int.Parse(((string)step["StepValue"]).Split('_')[1]));
            }
            string oldSkill = (string)card["SkillNew"] != "" ? (string)card["SkillNew"] : (string)BaseCard((string)card["CardId"])?["Skill"] ?? "";
            string newSkill = form.GetValueOrDefault("OldCardSkill") ?? (oldSkill == "105" ? "108" : "105");
            card["SkillNew"] = newSkill;
            Add(card, "WashTime", 1);
            return Ok(new JsonObject { ["oldSkill"] = oldSkill, ["newSkill"] = newSkill });
        }

        // ---- Evil wave: the select event's revival of a tired card (ChangeUserCardStatus) ----

        /// <summary>
        /// evilWave.php?do=ChangeUserCardStatus for a select block's "revert" choice: the tired team card
        /// UserCardId of the player's own evilWave/EnterSelect lives again (Status 1, the map's
        /// EnableCardCount up by one) for the step's NeedCoins tokens of the player's own
        /// evilWave/GetMapInfo. The answer's stepInfo is the block, which stays open. Other operations: null.
        /// </summary>
        string EvilWaveRevert(Player player, string op, Dictionary<string, string> form)
        {
            if (op != "ChangeUserCardStatus")
                return null;
            JsonNode section = EvilWaveBlock(player, form);
            JsonNode choice = EvilWaveChoice(player, form);
            JsonObject card = ((JsonArray)Own(player, "evilWave/EnterSelect")["data"]["SelectedCardIds"]).OfType<JsonObject>()
                .FirstOrDefault(c => (string)c["UserCardId"] == form.GetValueOrDefault("UserCardId") && (string)c["Status"] != "1");
            if (choice == null || ((string)choice).Split('_')[4] != "revert" || card == null)
                return Fail("This card can't be revived.");
            JsonObject map = (JsonObject)Own(player, "evilWave/GetMapInfo")["data"];
            if (!Spend(map, "Tokens", Number(section["stepInfo"]["NeedCoins"])))
                return Fail("Not enough tokens.");
            card["Status"] = "1";
            Add(map, "EnableCardCount", 1);
            return Ok(new JsonObject { ["stepInfo"] = section.DeepClone() });
        }

        /// <summary>The block of the player's own evilWave/Blocks at the form's CoordinateX and CoordinateY, or null.</summary>
        JsonNode EvilWaveBlock(Player player, Dictionary<string, string> form)
        {
            return Own(player, "evilWave/Blocks")[form.GetValueOrDefault("CoordinateX") + "_" + form.GetValueOrDefault("CoordinateY")];
        }

        /// <summary>The form's choice (ChooseId) of that block's step, or null.</summary>
        JsonNode EvilWaveChoice(Player player, Dictionary<string, string> form)
        {
            return EvilWaveBlock(player, form)?["stepInfo"]?["choose"]?[form.GetValueOrDefault("ChooseId") ?? ""];
        }
    }
}
