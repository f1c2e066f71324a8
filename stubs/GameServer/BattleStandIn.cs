// Part of the game-server stand-in (stubs/GameServer): stage fights (energy, stage progress, a battle record to play), stage sweeps, stage strategies, maze fights and the fight records with their battles to replay.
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
                return FightBattle(player);
            if (folder == "maze" && op == "Battle")
                return MazeFight(player);
            if (folder != "mapstage")
                return null;
            form.TryGetValue("MapStageDetailId", out string stageId);
            switch (op)
            {
                case "EditUserMapStages":
                    return StageFight(player, stageId);
                case "Explore":
                    return StageSweep(player, stageId);
                case "GetStrategyBattle":
                    return FightRecord(Load("mapstage/EditUserMapStages"), "strategy", "Rowan", "5").ToJsonString();
            }
            return null;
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
            Pay(info, bonus);

            JsonObject answer = FightRecord(Load(win ? "mapstage/EditUserMapStages" : "mapstage/EditUserMapStages_lost"), player.Uid, player.NickName, (string)info["Level"]);
            JsonObject defender = (JsonObject)answer["data"]["DefendPlayer"];
            defender["NickName"] = (string)stage["FightName"];
            defender["Level"] = (string)level["HeroLevel"];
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

        /// <summary>A maze fight (a monster, a chest or the stairs' guard): won, 2 energy, 50 coins and 5 exp.</summary>
        string MazeFight(Player player)
        {
            JsonObject info = Info(player);
            if (!Spend(info, "Energy", 2))
                return new JsonObject { ["status"] = 0, ["type"] = 4, ["message"] = "Not enough energy." }.ToJsonString();
            var bonus = new JsonArray { "Coins_50", "Exp_5" };
            Pay(info, bonus);
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)info["Level"]);
            answer["data"]["BattleId"] = "maze-1";
            answer["data"]["ExtData"] = new JsonObject
            {
                ["User"] = new JsonObject { ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["Level"] = (string)info["Level"] },
                ["Award"] = new JsonObject { ["Coins"] = 50, ["Exp"] = 5, ["CardId"] = 0 },
                ["Clear"] = new JsonObject { ["IsClear"] = 0, ["Coins"] = 0, ["CardId"] = 0 },
            };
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
                ["data"] = new JsonObject { ["Bonus"] = bonus, ["Exp"] = (string)info["Exp"], ["PrevExp"] = (string)info["PrevExp"], ["NextExp"] = (string)info["NextExp"], ["UserLevel"] = (string)info["Level"] },
            }.ToJsonString();
        }

        /// <summary>The fight records: the player's own line first (nick, level, avatar), then the past battles to replay.</summary>
        string FightRecords(Player player)
        {
            JsonObject answer = Load("record/GetFightRecord");
            JsonObject info = Info(player);
            JsonNode me = answer["data"]["FightRecords"][0];
            me["Uid"] = player.Uid;
            me["NickName"] = player.NickName;
            me["Level"] = (string)info["Level"];
            me["Avatar"] = (string)info["Avatar"];
            me["Sex"] = player.Sex;
            return answer.ToJsonString();
        }

        /// <summary>The past battle of the fight records: the player against the listed opponent.</summary>
        string FightBattle(Player player)
        {
            JsonObject answer = FightRecord(Load("mapstage/EditUserMapStages"), player.Uid, player.NickName, (string)Info(player)["Level"]);
            JsonNode opponent = Load("record/GetFightRecord")["data"]["FightRecords"][1];
            JsonObject defender = (JsonObject)answer["data"]["DefendPlayer"];
            defender["Uid"] = (string)opponent["Uid"];
            defender["NickName"] = (string)opponent["NickName"];
            defender["Level"] = (string)opponent["Level"];
            answer["data"]["BattleId"] = "record-1";
            return answer.ToJsonString();
        }

        /// <summary>A battle record file with the attacking player's uid, nick and level filled in.</summary>
        static JsonObject FightRecord(JsonObject battle, string uid, string nick, string level)
        {
            JsonObject attacker = (JsonObject)battle["data"]["AttackPlayer"];
            attacker["Uid"] = uid;
            attacker["NickName"] = nick;
            attacker["Level"] = level;
            return battle;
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

        // "Coins_100,Exp_10" as a list; coins and exp go to the player's values.
        static IEnumerable<string> Bonuses(string list)
        {
            return (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        }

        static void Pay(JsonObject info, JsonArray bonus)
        {
            foreach (JsonNode b in bonus)
            {
                string[] parts = ((string)b).Split('_');
                if (parts[0] == "Coins" || parts[0] == "Exp")
                    info[parts[0]] = (int.Parse(info[parts[0]].ToString()) + int.Parse(parts[1])).ToString();
            }
        }
    }
}
