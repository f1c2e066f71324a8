// Part of the game-server stand-in (stubs/GameServer): stage fights (energy, stage progress, a battle record to play), stage sweeps, stage strategies, the mazes (floors, their fights, the mystic tower and its time), the coop maze's run in a tower and the fight records with their battles to replay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Answers the battle operations that change or read a player's values; null for any other operation.</summary>
        string Battle(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            if (folder == "record" && op == "GetFightRecord")
                return FightRecords(player);
            if (folder == "record" && op == "GetFightBattle")
                return FightBattle(player, form.GetValueOrDefault("BattleId", ""));
            if ((folder == "record" || folder == "seasonArena") && op == "GetRankRecord")
                return ArenaRecords(player, folder == "record" ? "rank" : "season");
            if (folder == "arenaking" && op == "BattleLog")
                return ArenaRecords(player, "arenaking");
            if (folder == "maze")
                return Maze(player, op, form);
            if (folder == "towerdup")
                return CoopMaze(player, op, form);
            if (folder != "mapstage" && folder != "mapstagehard")
                return null;
            form.TryGetValue("MapStageDetailId", out string stageId);
            switch (op)
            {
                case "EditUserMapStages":
                    return folder == "mapstage" ? StageFight(player, stageId) : null;
                case "Explore":
                    return folder == "mapstage" ? StageSweep(player, stageId) : null;
                case "GetStrategy":
                    return Strategies(folder, stageId, form.GetValueOrDefault("Star", "0"));
                case "GetStrategyBattle":
                    return StrategyBattle(folder, stageId, form.GetValueOrDefault("Star", "0"), form.GetValueOrDefault("id", "1"));
                case "GetMapAwardInfos":
                    return StageAwards(folder, stageId, form.GetValueOrDefault("Level", "1"));
                case "ClearMonster":
                    return folder == "mapstage" ? ClearMonster(player) : null;
                case "SetMapHardState":
                    return SetMapHardState(player, form.GetValueOrDefault("MapStageId", ""));
            }
            return null;
        }

        /// <summary>A stage level of the map data of folder (mapstage or mapstagehard): its star-th level (from 0), the last one past the end.</summary>
        JsonNode StageLevel(string folder, string stageId, string star, out JsonObject stage)
        {
            stage = ((JsonArray)Load(folder + "/GetMapStageALL")["data"]).SelectMany(m => (JsonArray)m["MapStageDetails"]).OfType<JsonObject>().FirstOrDefault(s => (string)s["MapStageDetailId"] == stageId);
            JsonArray levels = (JsonArray)stage?["Levels"];
            return levels == null || levels.Count == 0 ? null : levels[Math.Clamp(int.TryParse(star, out int n) ? n : 0, 0, levels.Count - 1)];
        }

        /// <summary>A stage's strategies: the players of GetStrategy.json who beat the stage at this star, each replaying it (GetStrategyBattle).</summary>
        string Strategies(string folder, string stageId, string star)
        {
            if (StageLevel(folder, stageId, star, out _) == null)
                return Fail("No such stage");
            JsonObject answer = Load("mapstage/GetStrategy");
            JsonArray strategies = (JsonArray)answer["data"];
            foreach (JsonNode strategy in strategies)
                strategy["Url"] = folder + ".php?do=GetStrategyBattle&MapStageDetailId=" + stageId + "&Star=" + star + "&id=" + (strategies.IndexOf(strategy) + 1);
            return answer.ToJsonString();
        }

        /// <summary>A strategy's battle: the player of the row its Url names (id, from 1) against the stage asked, at the star's level.</summary>
        string StrategyBattle(string folder, string stageId, string star, string id)
        {
            JsonNode level = StageLevel(folder, stageId, star, out JsonObject stage);
            JsonArray strategies = (JsonArray)Load("mapstage/GetStrategy")["data"];
            JsonNode strategy = int.TryParse(id, out int n) && n >= 1 && n <= strategies.Count ? strategies[n - 1] : null;
            if (level == null || strategy == null)
                return Fail("No such stage");
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), "strategy", (string)strategy["NickName"], (string)strategy["Level"]);
            return FightDefender(answer, "stage", (string)stage["FightName"], (string)level["HeroLevel"], (string)level["CardList"]).ToJsonString();
        }

        /// <summary>The awards of a stage's level (1 to 3) as the reward preview lists them: its win bonus and first-win bonus (coins 1, gems 2, props 10).</summary>
        string StageAwards(string folder, string stageId, string level)
        {
            JsonNode data = StageLevel(folder, stageId, ((int.TryParse(level, out int n) ? n : 1) - 1).ToString(), out _);
            if (data == null)
                return Fail("No such stage");
            var awards = new JsonArray();
            foreach (string[] b in Bonuses((string)data["BonusWin"] + "," + (string)data["FirstBonusWin"]).Select(b => b.Split('_', '&')))
            {
                if (b[0] == "Coins" || b[0] == "Cash")
                    awards.Add(new JsonObject { ["AwardType"] = b[0] == "Coins" ? "1" : "2", ["AwardValue"] = b[1] });
                else if (b[0] == "Prop")
                    awards.Add(new JsonObject { ["AwardType"] = "10", ["AwardValue"] = b[1], ["AwardNum"] = b[2] });
            }
            return Ok(new JsonObject { ["Award"] = awards });
        }

        /// <summary>Clears the monsters that came back to the player's stages (CounterAttackTime): each pays its level's sweep bonus.</summary>
        string ClearMonster(Player player)
        {
            var bonus = new JsonArray();
            foreach (JsonNode mine in (JsonArray)Own(player, "mapstage/GetUserMapStages")["data"])
            {
                if ((string)mine["CounterAttackTime"] == "0")
                    continue;
                mine["CounterAttackTime"] = "0";
                foreach (string b in Bonuses((string)StageLevel("mapstage", (string)mine["MapStageDetailId"], "0", out _)?["BonusExplore"]))
                    bonus.Add(b);
            }
            Pay(player, bonus);
            int Sum(string kind) => bonus.Select(b => ((string)b).Split('_')).Where(b => b[0] == kind).Sum(b => int.Parse(b[1]));
            return Ok(new JsonObject { ["Coins"] = Sum("Coins"), ["Exp"] = Sum("Exp") });
        }

        /// <summary>Opens a map's nightmare for its Coin (GetMapHardState); too few coins are refused.</summary>
        string SetMapHardState(Player player, string mapId)
        {
            JsonNode state = ((JsonArray)Own(player, "mapstagehard/GetMapHardState")["data"]).FirstOrDefault(m => (string)m["MapStageId"] == mapId);
            if (state == null || (string)state["Status"] == "1")
                return Fail("This map's nightmare cannot be opened.");
            if (!Spend(Info(player), "Coins", Number(state["Coin"])))
                return Fail("Not enough coins.");
            state["Status"] = "1";
            return Ok(new JsonObject { ["Coin"] = (string)state["Coin"] });
        }

        /// <summary>
        /// A stage fight costs the level's energy (an error of type 4, the code's buy-energy path, when too little is left).
        /// The player wins when the stage's hero is at most one level above the player's: a win raises the stage's stars
        /// (a new stage entry opens the next stage) and pays the level's BonusWin, plus FirstBonusWin for a new star;
        /// a loss pays BonusLose and brings the fail tips.
        /// </summary>
        string StageFight(Player player, string stageId)
        {
            JsonObject stage = StageData(stageId, out string mapId);
            if (stage == null)
                return Fail("No such stage");
            JsonObject info = Info(player);
            JsonArray stages = (JsonArray)Own(player, "mapstage/GetUserMapStages")["data"];
            JsonNode mine = stages.FirstOrDefault(s => (string)s["MapStageDetailId"] == stageId);
            int star = mine == null ? 0 : int.Parse((string)mine["FinishedStage"]);
            JsonArray levels = (JsonArray)stage["Levels"];
            JsonNode level = levels[Math.Min(star, levels.Count - 1)];
            if (!Spend(info, "Energy", int.Parse((string)level["EnergyExpend"])))
                return new JsonObject { ["status"] = 0, ["type"] = 4, ["message"] = "Not enough energy." }.ToJsonString();

            bool win = int.Parse((string)level["HeroLevel"]) <= int.Parse((string)info["Level"]) + 1;
            var bonus = new JsonArray();
            var first = new JsonArray();
            int starUp = 0;
            if (win && star < levels.Count)
            {
                starUp = 1;
                if (mine == null)
                    stages.Add(new JsonObject { ["MapStageDetailId"] = stageId, ["MapStageId"] = mapId, ["FinishedStage"] = "1", ["CounterAttackTime"] = "0" });
                else
                    mine["FinishedStage"] = (star + 1).ToString();
                foreach (string b in Bonuses((string)level["FirstBonusWin"]))
                    first.Add(b);
            }
            foreach (string b in Bonuses((string)level[win ? "BonusWin" : "BonusLose"]))
                bonus.Add(b);
            // The sides as they enter the fight: the player's level and HP before its exp is paid.
            JsonObject answer = FightRecord(Load(win ? "mapstage/EditUserMapStages" : "mapstage/EditUserMapStages_lost"), player.Uid, player.NickName, (string)info["Level"]);
            Pay(player, bonus);
            Pay(player, first);

            FightDefender(answer, "stage", (string)stage["FightName"], (string)level["HeroLevel"], (string)level["CardList"]);
            answer["data"]["ExtData"] = new JsonObject
            {
                ["StarUp"] = starUp, ["Bonus"] = bonus, ["FirstBonusWin"] = first,
                ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["UserLevel"] = (string)info["Level"],
                // The forest, the scene the battle window shows anyway: only a named scene makes it look up the stage's fight tip (GetMapFightInfos).
                ["FightScenes"] = "A",
            };
            if (!win)
            {
                // The fail tips banner: shown once per tip id, its "try" button jumps to the deck window (Jump 5).
                JsonObject ext = (JsonObject)answer["data"]["ExtData"];
                ext["PomptId"] = "1";
                ext["Jump"] = "5";
                ext["Banner"] = "1";
                ext["Msg"] = "Strengthen your cards or change your deck, then try again.";
            }
            return answer.ToJsonString();
        }

        /// <summary>A sweep of a stage with at least one star costs the level's EnergyExplore and pays its BonusExplore.</summary>
        string StageSweep(Player player, string stageId)
        {
            JsonObject stage = StageData(stageId, out _);
            JsonArray stages = (JsonArray)Own(player, "mapstage/GetUserMapStages")["data"];
            JsonNode mine = stages.FirstOrDefault(s => (string)s["MapStageDetailId"] == stageId);
            if (stage == null || mine == null)
                return Fail("Clear the stage first");
            JsonObject info = Info(player);
            JsonArray levels = (JsonArray)stage["Levels"];
            JsonNode level = levels[Math.Min(int.Parse((string)mine["FinishedStage"]), levels.Count) - 1];
            if (!Spend(info, "Energy", int.Parse((string)level["EnergyExplore"])))
                return new JsonObject { ["status"] = 0, ["type"] = 4, ["message"] = "Not enough energy." }.ToJsonString();
            var bonus = new JsonArray();
            foreach (string b in Bonuses((string)level["BonusExplore"]))
                bonus.Add(b);
            Pay(info, bonus);
            return new JsonObject
            {
                ["status"] = 1,
                ["data"] = ThiefMet(player, new JsonObject { ["Bonus"] = bonus, ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["UserLevel"] = (string)info["Level"] }),
            }.ToJsonString();
        }

        /// <summary>
        /// The fights of a player against another player (FightDefender with a player's uid, all digits), in the order fought: when,
        /// the record to replay, and for an arena fight its kind (free, rank, season, arenaking) and the rank or points it changed (KeepFight).
        /// </summary>
        readonly List<(long Time, JsonObject Battle, string Kind, int Change)> m_listFights = new List<(long Time, JsonObject Battle, string Kind, int Change)>();

        /// <summary>Marks the fight of this battle record as an arena fight of this kind that changed the rank or points by change; its opponent has the head of its row (rival).</summary>
        void KeepFight(JsonObject battle, string kind, int change, JsonNode rival)
        {
            battle["data"]["DefendPlayer"]["Avatar"] = rival["Avatar"].ToString();
            battle["data"]["DefendPlayer"]["Sex"] = rival["Sex"].ToString();
            int i = m_listFights.FindLastIndex(f => f.Battle == battle);
            if (i >= 0)
                m_listFights[i] = (m_listFights[i].Time, battle, kind, change);
        }

        /// <summary>The player's fights (of this kind; any when null), in the order fought: the id GetFightBattle replays, when, the other side, won, the change.</summary>
        List<(int Id, long Time, JsonNode Other, bool Won, int Change)> FightsOf(Player player, string kind = null)
        {
            var mine = new List<(int Id, long Time, JsonNode Other, bool Won, int Change)>();
            for (int i = 0; i < m_listFights.Count; i++)
            {
                JsonNode data = m_listFights[i].Battle["data"];
                bool attacker = (string)data["AttackPlayer"]["Uid"] == player.Uid;
                if ((attacker || (string)data["DefendPlayer"]["Uid"] == player.Uid) && (kind == null || m_listFights[i].Kind == kind))
                    mine.Add((i + 1, m_listFights[i].Time, data[attacker ? "DefendPlayer" : "AttackPlayer"], (Number(data["Win"]) == 1) == attacker, m_listFights[i].Change));
            }
            return mine;
        }

        /// <summary>
        /// The records of the player's arena fights of a kind, the latest first: the rank and season records (RankRecord: when, the
        /// opponent, won, the rank change) and the arena king's war log (its points change); each row's Url replays its fight.
        /// </summary>
        string ArenaRecords(Player player, string kind)
        {
            var rows = new JsonArray();
            foreach (var fight in Enumerable.Reverse(FightsOf(player, kind)))
            {
                var row = new JsonObject
                {
                    ["NickName"] = (string)fight.Other["NickName"], ["Avatar"] = (string)fight.Other["Avatar"], ["Sex"] = (string)fight.Other["Sex"],
                    ["Url"] = "record.php?do=GetFightBattle&BattleId=" + fight.Id,
                };
                if (kind == "arenaking")
                {
                    row["BattleId"] = fight.Id.ToString();
                    row["Time"] = DateTimeOffset.FromUnixTimeSeconds(fight.Time).ToLocalTime().ToString("MM-dd HH:mm");
                    row["Score"] = fight.Change.ToString();
                    row["Challenger"] = "1";
                    row["IsWin"] = fight.Won ? "1" : "2";
                }
                else
                {
                    row["Time"] = fight.Time.ToString();
                    row["Level"] = (string)fight.Other["Level"];
                    row["Rank"] = fight.Change.ToString();
                    row["IsWin"] = fight.Won ? "1" : "0";
                }
                rows.Add(row);
            }
            return Ok(kind == "arenaking" ? rows : new JsonObject { ["RankRecord"] = rows });
        }

        /// <summary>
        /// The fight records: the player's own line first (nick, level, avatar, fights and wins), then the player's fights
        /// against other players, the latest first, each with the opponent's fights and wins against the player, its type from its
        /// kind (1 a free battle, 2 a rank or season battle, 4 an arena king's fight, 3 any other: a friend's or a live battle) and its replay.
        /// </summary>
        string FightRecords(Player player)
        {
            JsonObject answer = Load("record/GetFightRecord");
            JsonObject info = Info(player);
            JsonArray rows = (JsonArray)answer["data"]["FightRecords"];
            JsonNode me = rows[0];
            rows.Clear();
            var mine = FightsOf(player);
            me["Uid"] = player.Uid;
            me["NickName"] = player.NickName;
            me["Level"] = (string)info["Level"];
            me["Avatar"] = (string)info["Avatar"];
            me["Sex"] = player.Sex;
            me["Total"] = mine.Count.ToString();
            me["Win"] = mine.Count(f => f.Won).ToString();
            rows.Add(me);
            foreach (var fight in Enumerable.Reverse(mine))
            {
                var against = mine.Where(f => (string)f.Other["Uid"] == (string)fight.Other["Uid"]).ToList();
                rows.Add(new JsonObject
                {
                    ["Uid"] = (string)fight.Other["Uid"], ["Time"] = fight.Time.ToString(), ["NickName"] = (string)fight.Other["NickName"], ["Level"] = (string)fight.Other["Level"],
                    ["Avatar"] = (string)fight.Other["Avatar"], ["Sex"] = (string)fight.Other["Sex"], ["Total"] = against.Count.ToString(), ["Win"] = against.Count(f => f.Won).ToString(),
                    ["IsWin"] = fight.Won ? "1" : "0", ["Type"] = m_listFights[fight.Id - 1].Kind switch { "free" => "1", "rank" or "season" => "2", "arenaking" => "4", _ => "3" }, ["Url"] = "record.php?do=GetFightBattle&BattleId=" + fight.Id,
                });
            }
            return answer.ToJsonString();
        }

        /// <summary>The fight of the records asked (BattleId) to replay, as it was fought.</summary>
        string FightBattle(Player player, string battleId)
        {
            if (!int.TryParse(battleId, out int id) || id < 1 || id > m_listFights.Count)
                return Fail("No such battle");
            JsonObject answer = (JsonObject)m_listFights[id - 1].Battle.DeepClone();
            answer["data"]["BattleId"] = "record-" + id;
            return answer.ToJsonString();
        }

        /// <summary>
        /// A battle record file with the attacking side as the request names it: uid, nick and level, and when the uid is a
        /// player's, that player's deck in use (DefaultGroupId) in the card and rune slots (atk_1.., atk_rune_1..); cards, as
        /// FightDefender takes them, name a team that fights in place of the deck.
        /// </summary>
        JsonObject FightRecord(JsonObject battle, string uid, string nick, string level, string cards = null)
        {
            FightSide(battle, "AttackPlayer", uid, nick, level, cards);
            return battle;
        }

        /// <summary>
        /// The record's defending side: uid, nick and level, and its cards, "CardId&amp;Level" joined by "_" (a card without
        /// "&amp;Level" is at level 0; def_1..), or, when cards is null and the uid is a player's, that player's deck in use.
        /// </summary>
        JsonObject FightDefender(JsonObject battle, string uid, string nick, string level, string cards = null)
        {
            FightSide(battle, "DefendPlayer", uid, nick, level, cards);
            return battle;
        }

        /// <summary>The player of this uid (a logged-in or held player), or null.</summary>
        Player PlayerOf(string uid)
        {
            return m_dictPlayers.Values.FirstOrDefault(p => p.Uid == uid);
        }

        /// <summary>
        /// Fills one side of a record. The rounds stay the file's script: what they say of a card or rune slot the sides
        /// don't hold is dropped.
        /// </summary>
        void FightSide(JsonObject battle, string side, string uid, string nick, string level, string cardList)
        {
            JsonObject fighter = (JsonObject)battle["data"][side];
            string prefix = side == "AttackPlayer" ? "atk_" : "def_";
            fighter["Uid"] = uid;
            fighter["NickName"] = nick;
            fighter["Level"] = level;
            // The record's actions in order, read once: a cast's card moves before it (1015) tell which cards are on the field.
            List<JsonNode> actions = Actions(battle);
            // A player's hero has that player's HP (the level's row, kept in the user info); another player's (a player's uid, all
            // digits, or a strategy's recorder) its level's row. A hero the file's hits bring to 0 is still brought to 0 by its last
            // hit (OP_HeroHPVary), so the hero shows the fight's result.
            bool isPlayer = uid != null && uid.All(char.IsDigit);
            string hp = PlayerOf(uid) is Player hero ? (string)Info(hero)["HP"]
                : isPlayer || uid == "strategy" ? LevelTable()[Number(level) - 1]["HP"].ToString() : null;
            JsonNode[] hits = actions.Where(o => HitsHero(o, prefix.TrimEnd('_'))).ToArray();
            if (hp != null)
            {
                int was = Number(fighter["HP"]);
                fighter["HP"] = hp;
                if (hits.Length > 0 && was + hits.Sum(o => Number(o["Value"])) <= 0)
                    hits[^1]["Value"] = Number(hits[^1]["Value"]) + was - Number(fighter["HP"]);
            }
            if (side == "DefendPlayer" && isPlayer && PlayerOf((string)battle["data"]["AttackPlayer"]["Uid"]) != null)
                m_listFights.Add((DateTimeOffset.UtcNow.ToUnixTimeSeconds(), battle, null, 0));
            var cards = new List<(string CardId, string UserCardId, int Level, int AddAtk, int AddHp, string Evolution, string SkillNew, string ContractCondition)>();
            var runes = new List<(string RuneId, string UserRuneId, string Level)>();
            // The hero's equipment rides in the side's cards (CardId above 20000, slots atk_equip_1.., which no round names):
            // a card list's pieces ("20002&2", level 2), a player's the equipment worn (EquipGroupInfo) as held (UserEquip), its forge progress as AddHp.
            var equips = new List<JsonObject>();
            if (cardList != null)
            {
                foreach (string[] card in cardList.Split('_', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('&')))
                {
                    if (Number(card[0]) > 20000)
                        equips.Add(new JsonObject { ["CardId"] = card[0], ["UserCardId"] = "0", ["Level"] = card.Length > 1 ? card[1] : "1", ["ForgeProcess"] = "0", ["SuppleSkill"] = "0", ["SkillNew"] = "0" });
                    else
                        cards.Add((card[0], "0", card.Length > 1 ? int.Parse(card[1]) : 0, 0, 0, "0", "0", "0"));
                }
            }
            else if (PlayerOf(uid) is Player player)
            {
                JsonObject info = Info(player);
                fighter["Avatar"] = (string)info["Avatar"];
                fighter["Sex"] = player.Sex;
                JsonObject group = Group(player, (string)info["DefaultGroupId"]);
                foreach (JsonNode card in (JsonArray)group?["Cards"] ?? new JsonArray())
                    cards.Add(((string)card["CardId"], (string)card["UserCardId"], Number(card["Level"]), Number(card["AddAtk"] ?? "0"), Number(card["AddHp"] ?? "0"), (string)card["Evolution"],
                        (string)card["SkillNew"] ?? "0", (string)card["ContractCondition"] ?? "0"));
                foreach (JsonNode rune in (JsonArray)group?["Runes"] ?? new JsonArray())
                    runes.Add(((string)rune["RuneId"], (string)rune["UserRuneId"], (string)rune["Level"]));
                foreach (var worn in (JsonObject)Own(player, "equip/EquipGroupInfo")["info"]["card"])
                    equips.Add((JsonObject)Own(player, "equip/UserEquip")["info"][worn.Key].DeepClone());
            }
            else
                return;
            // The pieces' forge progress (their AddHp) adds to the hero's HP: the side's HP holds it and addHP tells it (the
            // equipment panel shows the HP less addHP, then "+addHP"); a hero the hits bring to 0 is still brought to 0.
            int addHp = equips.Sum(e => Number(e["ForgeProcess"]));
            if (hits.Length > 0 && Number(fighter["HP"]) + hits.Sum(o => Number(o["Value"])) <= 0)
                hits[^1]["Value"] = Number(hits[^1]["Value"]) - addHp;
            fighter["HP"] = (Number(fighter["HP"]) + addHp).ToString();
            fighter["addHP"] = addHp.ToString();
            var slots = new JsonArray();
            foreach (var card in cards)
            {
                JsonObject basis = BaseCard(card.CardId);
                int at = Math.Min(card.Level, basis["AttackArray"].AsArray().Count - 1);
                slots.Add(new JsonObject
                {
                    ["UUID"] = prefix + (slots.Count + 1), ["CardId"] = card.CardId, ["UserCardId"] = card.UserCardId, ["Level"] = card.Level.ToString(),
                    ["Attack"] = (Number(basis["AttackArray"][at]) + card.AddAtk).ToString(), ["HP"] = (Number(basis["HpArray"][at]) + card.AddHp).ToString(),
                    ["Wait"] = (string)basis["Wait"], ["Evolution"] = card.Evolution, ["SkillNew"] = card.SkillNew, ["ContractCondition"] = card.ContractCondition,
                });
            }
            for (int i = 0; i < equips.Count; i++)
            {
                JsonObject equip = equips[i];
                slots.Add(new JsonObject
                {
                    ["UUID"] = prefix + "equip_" + (i + 1), ["CardId"] = (string)equip["CardId"], ["UserCardId"] = (string)equip["UserCardId"], ["Level"] = (string)equip["Level"],
                    ["Attack"] = "0", ["HP"] = "0", ["Wait"] = (string)BaseCard((string)equip["CardId"])["Wait"], ["Evolution"] = "0", ["SkillNew"] = (string)equip["SkillNew"],
                    ["SuppleSkill"] = (string)equip["SuppleSkill"], ["AddHp"] = (string)equip["ForgeProcess"], ["ContractCondition"] = "0",
                });
            }
            fighter["Cards"] = slots;
            fighter["Runes"] = new JsonArray(runes.Select((r, i) => (JsonNode)new JsonObject { ["UUID"] = prefix + "rune_" + (i + 1), ["RuneId"] = r.RuneId, ["UserRuneId"] = r.UserRuneId, ["Level"] = r.Level }).ToArray());
            // A rune slot's cast is the skill of the rune held there at its level (LockSkill1 at level 0). A skill that raises
            // the HP (AffectType 21, a shield) or the attack (23) of the side's cards on the field gives each card there its
            // AffectValue (OP_CardHPVary "shieldN", OP_CardATVary) right after the cast.
            JsonArray runeBases = Load("rune/GetAllRune")["data"]["Runes"].AsArray();
            JsonArray skills = Load("card/GetAllSkill")["data"]["Skills"].AsArray();
            for (int i = 0; i < runes.Count; i++)
            {
                JsonNode basis = runeBases.First(r => (string)r["RuneId"] == runes[i].RuneId);
                foreach (JsonNode opp in actions.Where(o => (string)o["UUID"] == prefix + "rune_" + (i + 1) && o["Extra"]?["spell_id"] != null))
                {
                    opp["Extra"]["spell_id"] = Number(basis["LockSkill" + (Number(runes[i].Level) + 1)]);
                    JsonNode skill = skills.First(k => Number(k["SkillId"]) == Number(opp["Extra"]["spell_id"]));
                    var field = new Dictionary<string, int>();
                    foreach (JsonNode move in actions.TakeWhile(o => o != opp).Where(o => Number(o["Opp"]) == 1015))
                        field[(string)move["UUID"]] = Number(move["Value"]);
                    JsonNode[] targets = field.Where(f => f.Value == 3 && slots.Any(s => (string)s["UUID"] == f.Key)).Select(f => (JsonNode)f.Key).ToArray();
                    int affect = Number(skill["AffectType"]), value = Number(skill["AffectValue"]);
                    if ((affect == 21 || affect == 23) && targets.Length > 0)
                        ((JsonArray)opp.Parent).Insert(((JsonArray)opp.Parent).IndexOf(opp) + 1, new JsonObject
                        {
                            ["Opp"] = affect == 21 ? 1040 : 1020, ["UUID"] = (string)opp["UUID"], ["Target"] = new JsonArray(targets), ["Value"] = affect == 21 ? "shield" + value : value,
                        });
                }
            }
            var held = new HashSet<string> { "atk", "def" };
            foreach (string name in new[] { "AttackPlayer", "DefendPlayer" })
            {
                foreach (JsonNode slot in ((JsonArray)battle["data"][name]["Cards"]).Concat((JsonArray)battle["data"][name]["Runes"]))
                    held.Add((string)slot["UUID"]);
            }
            foreach (JsonNode round in (JsonArray)battle["data"]["Battle"])
            {
                JsonArray opps = (JsonArray)round["Opps"];
                foreach (JsonNode opp in opps.Where(o => (o["UUID"] != null && !held.Contains((string)o["UUID"])) || ((JsonArray)o["Target"] ?? new JsonArray()).Any(t => !held.Contains((string)t))).ToList())
                    opps.Remove(opp);
            }
        }

        JsonObject StageData(string stageId, out string mapId)
        {
            mapId = null;
            foreach (JsonNode map in (JsonArray)Load("mapstage/GetMapStageALL")["data"])
            {
                JsonNode stage = ((JsonArray)map["MapStageDetails"]).FirstOrDefault(s => (string)s["MapStageDetailId"] == stageId);
                if (stage != null)
                {
                    mapId = (string)map["MapStageId"];
                    return (JsonObject)stage;
                }
            }
            return null;
        }

        // "Coins_100,Exp_10,Cash_10,Prop_2001&2" as a list; coins, exp (by AddExp, which raises the level) and gems go to the player's values, props to the player's props.
        static IEnumerable<string> Bonuses(string list)
        {
            return (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        }

        void Pay(JsonObject info, JsonArray bonus)
        {
            foreach (JsonNode b in bonus)
            {
                string[] parts = ((string)b).Split('_');
                if (parts[0] == "Exp")
                    AddExp(info, int.Parse(parts[1]));
                else if (parts[0] == "Coins" || parts[0] == "Cash")
                    info[parts[0]] = (int.Parse(info[parts[0]].ToString()) + int.Parse(parts[1])).ToString();
            }
        }

        /// <summary>A battle record's actions, the rounds' in order.</summary>
        static List<JsonNode> Actions(JsonNode battle)
        {
            return ((JsonArray)battle["data"]["Battle"]).SelectMany(r => (JsonArray)r["Opps"]).ToList();
        }

        /// <summary>Whether an action is a hero HP change (OP_HeroHPVary, 1022) of this side's hero ("atk" or "def").</summary>
        static bool HitsHero(JsonNode action, string hero)
        {
            return Number(action["Opp"]) == 1022 && ((JsonArray)action["Target"] ?? new JsonArray()).Any(t => (string)t == hero);
        }

        /// <summary>
        /// A magic fragment won (chip/GetUserChip): of the kind its source gives (1 free battles, 2 mystic maze, 3 map stages), the one of
        /// that kind the player holds fewest of; its number, as the award names it.
        /// </summary>
        string WinChip(Player player, string type)
        {
            KeyValuePair<string, JsonNode> chip = ((JsonObject)Own(player, "chip/GetUserChip")["data"]).Where(c => (string)c.Value["type"] == type).MinBy(c => Number(c.Value["num"]));
            Add(chip.Value, "num", 1);
            return chip.Key;
        }

        void Pay(Player player, JsonArray bonus)
        {
            Pay(Info(player), bonus);
            foreach (string[] prop in bonus.Select(b => ((string)b).Split('_', '&')).Where(b => b[0] == "Prop"))
                AddProp(player, prop[1], int.Parse(prop[2]));
        }

        /// <summary>
        /// The maze operations: a map's maze (Show: its name, the floor reached, cleared or not; Info: a floor of the
        /// map's MazeCount floors, what was fought there gone), the mystic maze (ShowMysticMaze: the sub-mazes cleared,
        /// the open tower's time left), the mystic tower (map 100: MysticMazeInfo, its floors) and buying tower time
        /// (BuyTime); null for the operations answered from the data files.
        /// </summary>
        string Maze(Player player, string op, Dictionary<string, string> form)
        {
            form.TryGetValue("MapStageId", out string mapId);
            form.TryGetValue("Layer", out string layer);
            switch (op)
            {
                case "Show":
                    JsonObject show = Load("maze/Show");
                    JsonObject state = MazeState(player, mapId);
                    show["data"]["Name"] = (string)MazeStage(mapId)?["Name"];
                    show["data"]["Layer"] = Number(state["Layer"]);
                    show["data"]["Clear"] = Number(state["Clear"]);
                    show["data"]["ClearStatus"] = (string)state["ClearStatus"] ?? (string)show["data"]["ClearStatus"];
                    return show.ToJsonString();
                case "BuyClear":
                    if (!Spend(Info(player), "Cash", Number(Load("maze/Show")["data"]["ClearCash"])))
                        return Fail("Not enough gems.");
                    MazeState(player, mapId)["ClearStatus"] = "1";
                    return Ok(new JsonObject());
                case "ManualBattle":
                    // The rest of the player's last maze fight: no more rounds, its result.
                    if (!player.Own.TryGetValue("maze/_fight", out JsonObject last))
                        return Fail("No maze fight");
                    JsonObject rest = (JsonObject)last.DeepClone();
                    rest["data"]["Battle"] = new JsonArray();
                    return rest.ToJsonString();
                case "Info":
                    return MazeFloor(player, mapId, layer);
                case "MysticMazeInfo":
                    return MazeFloor(player, "100", layer);
                case "Battle":
                    form.TryGetValue("ItemIndex", out string index);
                    return MazeFight(player, mapId, Number(layer), Number(index));
                case "BuyTime":
                    return MazeBuyTime(player);
                case "ShowMysticMaze":
                {
                    JsonObject answer = (JsonObject)Own(player, "maze/ShowMysticMaze").DeepClone();
                    if (TowerOpenFor(player) is long open)
                        answer["data"]["expire"] = Math.Max(0, Number(answer["data"]["expire"]) - open).ToString();
                    return answer.ToJsonString();
                }
            }
            return null;
        }

        /// <summary>The player's maze of a map (100: the mystic tower): the floor reached, cleared, and the items won per floor.</summary>
        JsonObject MazeState(Player player, string mapId)
        {
            if (!player.Own.TryGetValue("maze/_state", out JsonObject mazes))
                player.Own["maze/_state"] = mazes = new JsonObject();
            if (!(mazes[mapId] is JsonObject state))
                mazes[mapId] = state = new JsonObject { ["Layer"] = "1", ["Clear"] = "0", ["Won"] = new JsonObject() };
            return state;
        }

        /// <summary>A floor: the map's (or the tower's) floor file, its items won gone; the stairs' guard won finishes it.</summary>
        string MazeFloor(Player player, string mapId, string layer)
        {
            JsonObject answer = Load(mapId == "100" ? "maze/MysticMazeInfo" : "maze/Info");
            JsonObject data = (JsonObject)answer["data"];
            if (mapId != "100")
                data["TotalLayer"] = (string)MapData(mapId)?["MazeCount"] ?? "1";
            JsonArray items = (JsonArray)data["Map"]["Items"];
            // Each maze's floors lay their items out in their own places: the file's floor turned by the map and the floor.
            int turn = ((mapId == "100" ? 0 : (Number(mapId ?? "2") - 2) * 5) + (Number(layer ?? "1") - 1) * 11) % 32;
            JsonNode[] laid = items.Select(i => i.DeepClone()).ToArray();
            for (int i = 0; i < laid.Length; i++)
                items[(i + turn + 32) % 32] = laid[i];
            foreach (JsonNode index in (JsonArray)MazeState(player, mapId)["Won"][layer] ?? new JsonArray())
            {
                int item = Number(items[Number(index)]);
                if (item == 5)
                    data["Map"]["IsFinish"] = true;
                else
                {
                    Add(data, item == 2 ? "RemainBoxNum" : "RemainMonsterNum", -1);
                    items[Number(index)] = 1;
                }
            }
            return answer.ToJsonString();
        }

        /// <summary>
        /// A maze fight (a chest, a monster or the stairs' guard): won, 2 energy, 50 coins and 5 exp. The stairs' guard
        /// opens the next floor; on the top floor it clears the maze (100 coins more), and a map's cleared maze is
        /// cleared in the mystic maze too.
        /// </summary>
        string MazeFight(Player player, string mapId, int layer, int index)
        {
            JsonObject info = Info(player);
            if (!Spend(info, "Energy", 2))
                return new JsonObject { ["status"] = 0, ["type"] = 4, ["message"] = "Not enough energy." }.ToJsonString();
            var bonus = new JsonArray { "Coins_50", "Exp_5" };
            JsonObject floor = (JsonObject)JsonNode.Parse(MazeFloor(player, mapId, layer.ToString()))["data"];
            JsonObject state = MazeState(player, mapId);
            JsonObject won = (JsonObject)state["Won"];
            if (!(won[layer.ToString()] is JsonArray list))
                won[layer.ToString()] = list = new JsonArray();
            if (index >= 0 && index < 32 && !list.Any(i => Number(i) == index))
                list.Add(index);
            bool clear = false;
            if (index >= 0 && index < 32 && Number(floor["Map"]["Items"][index]) == 5)
            {
                clear = layer >= Number(floor["TotalLayer"]);
                state["Layer"] = Math.Max(Number(state["Layer"]), Math.Min(layer + 1, Number(floor["TotalLayer"]))).ToString();
                if (clear)
                {
                    state["Clear"] = "1";
                    bonus.Add("Coins_100");
                }
                JsonObject mystic = (JsonObject)Own(player, "maze/ShowMysticMaze")["data"];
                if (mapId == "100")
                    mystic["layer"] = state["Layer"].ToString();
                else if (clear && (string)mystic["subMazeInfo"][mapId] == "0")
                {
                    mystic["subMazeInfo"][mapId] = "1";
                    // The last sub-maze cleared opens the tower for an hour from now.
                    if (TowerOpenFor(player) != null)
                    {
                        mystic["expire"] = "3600";
                        MazeState(player, "100")["Opened"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                    }
                }
            }
            DailyTaskStep(player, "Maze");
            Pay(info, bonus);
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)info["Level"]);
            answer["data"]["BattleId"] = "maze-1";
            // The guard fights with the cards of the map's lord (its stage of Type 2) at the level of this floor.
            JsonArray lord = (JsonArray)((JsonArray)MapData(mapId)?["MapStageDetails"])?.LastOrDefault(s => (string)s["Type"] == "2")?["Levels"];
            JsonNode guard = lord?[Math.Min(layer, lord.Count) - 1];
            string name = mapId == "100" ? "Tower Guard" : (string)MazeStage(mapId)?["FightName"];
            FightDefender(answer, "maze", string.IsNullOrEmpty(name) ? (string)MazeStage(mapId)?["Name"] + " Guard" : name, (string)guard?["HeroLevel"] ?? (layer + 1).ToString(), (string)guard?["CardList"]);
            answer["data"]["ExtData"] = new JsonObject
            {
                ["User"] = new JsonObject { ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["Level"] = (string)info["Level"] },
                ["Award"] = new JsonObject { ["Coins"] = 50, ["Exp"] = 5, ["CardId"] = 0 },
                ["Clear"] = new JsonObject { ["IsClear"] = clear ? 1 : 0, ["Coins"] = clear ? 100 : 0, ["CardId"] = 0 },
            };
            player.Own["maze/_fight"] = (JsonObject)answer.DeepClone();
            return answer.ToJsonString();
        }

        /// <summary>
        /// How long the player's tower has been open, in seconds, or null while a sub-maze is uncleared. It opens when the
        /// last sub-maze is cleared, or counts from the first look at a tower the data opened; the mystic maze's expire
        /// keeps the seconds the tower was given from its opening.
        /// </summary>
        long? TowerOpenFor(Player player)
        {
            JsonObject mystic = (JsonObject)Own(player, "maze/ShowMysticMaze")["data"];
            if (mystic["subMazeInfo"].AsObject().Any(m => (string)m.Value != "1"))
                return null;
            JsonObject tower = MazeState(player, "100");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            tower["Opened"] ??= now.ToString();
            return now - long.Parse((string)tower["Opened"]);
        }

        /// <summary>
        /// Buying tower time: the price in gems (cash), addTime seconds more (expire; counted from now once the time has
        /// run out), one purchase fewer (restTime), the time left; the next purchase costs 30 gems more. Refused while the
        /// tower is closed.
        /// </summary>
        string MazeBuyTime(Player player)
        {
            JsonObject mystic = (JsonObject)Own(player, "maze/ShowMysticMaze")["data"];
            if (!(TowerOpenFor(player) is long open))
                return Fail("The tower is not open.");
            if (Number(mystic["restTime"]) <= 0)
                return Fail("No more time can be bought today.");
            if (!Spend(Info(player), "Cash", Number(mystic["cash"])))
                return Fail("Not enough gems.");
            mystic["expire"] = (Math.Max(Number(mystic["expire"]), open) + Number(mystic["addTime"])).ToString();
            Add(mystic, "restTime", -1);
            Add(mystic, "cash", 30);
            return Ok(new JsonObject { ["restTime"] = (string)mystic["restTime"], ["cash"] = (string)mystic["cash"], ["addTime"] = (string)mystic["addTime"], ["expire"] = (Number(mystic["expire"]) - open).ToString() });
        }

        JsonNode MapData(string mapId)
        {
            return ((JsonArray)Load("mapstage/GetMapStageALL")["data"]).FirstOrDefault(m => (string)m["MapStageId"] == mapId);
        }

        /// <summary>The map's maze stage (its stage of Type 3).</summary>
        JsonNode MazeStage(string mapId)
        {
            return ((JsonArray)MapData(mapId)?["MapStageDetails"])?.FirstOrDefault(s => (string)s["Type"] == "3");
        }

        /// <summary>
        /// A held player (Bob 20001, ...) opens a coop maze room in the Twin Tower (hall 1) and invites the world to it
        /// in chat, as the client's own invite reads (a link "teammaze_" with the tower and the room); its room id.
        /// </summary>
        public int CoopInvite(string fromUid)
        {
            string nick = HeldName(fromUid);
            int room = m_objChat.CoopRoom(fromUid, nick, 1);
            string team = "{@tower@:{@id@:1,@name@:@Twin Tower@},@team@:{@Id@:" + room + ",@Uid@:@" + fromUid + "@,@JoinCnd@:0}}";
            Chat(fromUid, null, "<a href=\"event:user_" + fromUid + nick + "\"><u>" + nick + "</u></a> invites you to climb the Twin Tower: <a href=\"event:teammaze_" + team + "\"><u>Join</u></a>");
            return room;
        }

        /// <summary>
        /// The coop maze's run in a tower (towerdup.php): InTower places the team at the entrance (site 9), Move takes a
        /// hero to the next site, Battle fights the monster at a site (the tower lord, a hero 11 levels above a new
        /// player, kills the hero at the first try; once revived the hero beats it and the tower is cleared: IsFinish 1),
        /// Revive brings the hero back (type 1 at the entrance, free; type 2 on the spot for GetReviveCash's 20 gems).
        /// Null for the operations answered from the data files (Show, GetTeamId, Award, DayRank, Quit, ...).
        /// </summary>
        string CoopMaze(Player player, string op, Dictionary<string, string> form)
        {
            if (!player.Own.TryGetValue("towerdup/_run", out JsonObject run))
                player.Own["towerdup/_run"] = run = new JsonObject { ["Site"] = "9", ["Died"] = "0", ["Uids"] = player.Uid };
            JsonObject answer;
            switch (op)
            {
                case "InTower":
                    answer = Load("towerdup/InTower");
                    if (form.TryGetValue("uids", out string uids))
                        run = player.Own["towerdup/_run"] = new JsonObject { ["Site"] = "9", ["Died"] = "0", ["Uids"] = uids, ["Start"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ["Won"] = "0" };
                    var heroes = new JsonArray();
                    foreach (string uid in ((string)run["Uids"]).Split('_'))
                        heroes.Add(new JsonObject { ["Uid"] = uid, ["NickName"] = uid == player.Uid ? player.NickName : HeldName(uid), ["Level"] = uid == player.Uid ? (string)Info(player)["Level"] : "10", ["AvatarLv"] = 0, ["IsDie"] = false });
                    answer["data"]["UserData"] = heroes;
                    answer["data"]["Stance"] = CoopStance(Number(run["Site"]), (string)run["Uids"]);
                    return answer.ToJsonString();
                case "Move":
                    run["Site"] = form["nseat"];
                    return Ok(new JsonObject { ["Stance"] = CoopStance(Number(run["Site"]), player.Uid), ["IsEvent"] = false });
                case "Battle":
                {
                    int site = Number(form["siteid"]);
                    bool boss = Number(Load("towerdup/InTower")["data"]["Grids"][site]) == 8;
                    bool win = !boss || run["Died"].ToString() == "1";
                    if (!win)
                        run["Died"] = "1";
                    else
                        run["Won"] = (Number(run["Won"] ?? "0") + 1).ToString();
                    answer = FightRecord(Load(win ? "mapstage/EditUserMapStages" : "mapstage/EditUserMapStages_lost"), player.Uid, player.NickName, (string)Info(player)["Level"]);
                    JsonNode monster = Load("towerdup/InTower")["data"]["Monster"][site.ToString()];
                    FightDefender(answer, "tower", (string)monster?["NpcName"] ?? "Tower Imp", (string)monster?["HeroLevel"] ?? "3", (string)monster?["CardList"]);
                    answer["data"]["ExtData"] = new JsonObject
                    {
                        ["Uid"] = player.Uid, ["IsDie"] = !win, ["NpcSite"] = site, ["NpcCd"] = 1, ["IsFinish"] = win && boss ? 1 : 0,
                        ["Event"] = new JsonObject(), ["Grids"] = new JsonObject { [site.ToString()] = win ? 9 : (boss ? 8 : 5) },
                    };
                    return answer.ToJsonString();
                }
                case "Revive":
                {
                    bool now = form.TryGetValue("type", out string type) && type == "2";
                    if (now && !Spend(Info(player), "Cash", Number(Load("towerdup/GetReviveCash")["data"]["Cash"])))
                        return Fail("Not enough gems.");
                    if (!now)
                        run["Site"] = "9";
                    return Ok(new JsonObject { ["Uid"] = player.Uid, ["Sta"] = 100, ["NewSite"] = Number(run["Site"]), ["Stance"] = CoopStance(Number(run["Site"]), player.Uid) });
                }
                case "Award":
                {
                    // The run's result: its time since entering, 300 points a monster beaten, 100 fewer for a death;
                    // one climb of the tower fewer left today.
                    JsonNode tower = ((JsonArray)Own(player, "towerdup/Show")["data"]["towers"]).FirstOrDefault(t => t["id"].ToString() == form.GetValueOrDefault("did", "1"));
                    if (tower == null || Number(tower["remnum"]) <= 0)
                        return Fail("No climbs of this tower are left today.");
                    tower["remnum"] = Number(tower["remnum"]) - 1;
                    answer = Load("towerdup/Award");
                    answer["data"]["UseTime"] = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - long.Parse((string)run["Start"] ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
                    answer["data"]["Score"] = Math.Max(0, 300 * Number(run["Won"] ?? "0") - 100 * Number(run["Died"]));
                    return answer.ToJsonString();
                }
            }
            return null;
        }

        /// <summary>The tower's 50 sites, the heroes (uids joined by "_") standing at one.</summary>
        static JsonArray CoopStance(int site, string uids)
        {
            var stance = new JsonArray();
            for (int i = 0; i < 50; i++)
                stance.Add(i == site ? JsonValue.Create(uids) : JsonValue.Create(0));
            return stance;
        }
    }
}
