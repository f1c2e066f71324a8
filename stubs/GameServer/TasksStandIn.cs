// Part of the game-server stand-in (not rebuilt): the tasks area's operations that change the player's values (daily tasks, newbie tasks, achievements, activities).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Answers the tasks area's changing operations; null for any other operation.</summary>
        string Tasks(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            switch (folder + "/" + op)
            {
                case "activitydaily/GetPoint":
                    return DailyTaskPoint(player, form);
                case "activitydaily/ExchangeReward":
                    return DailyTaskChest(player, form);
                case "activitydaily/Refresh":
                    return DailyTaskRefresh(player, form);
                case "noviceTasks/GetUserTaskStatus":
                case "noviceTasks/UserTaskByStage":
                    return NewbieTasks(player, op);
                case "noviceTasks/UserTaskReceive":
                    return NewbieTaskAward(player, form);
                case "noviceTasks/UserNewTask":
                    return NewbieNextStage(player, form);
                case "achievement/GetAchievementReward":
                case "achievement/GetAllReward":
                    return AchievementAward(player, form);
                case "lastingLogin/GetActReward":
                    return LastingLoginAward(player, form);
                case "user/EditFresh":
                    return EditFresh(player, form);
                case "user/AwardSalary":
                    return SalaryAward(player);
                case "mapstage/EditUserMapStages":
                case "mapstage/Battle":
                    return GuideBattle(player, op, form);
                case "kanban/":
                    return Load("kanban/Menu").ToJsonString();
                case "kanban/KanBanConf":
                    return PosterGirlMood(player, form);
                case "collectCard/CollectInfo":
                case "collectCard/CollectDetail":
                    return CardCollection(player, op, form);
                case "collectCard/Exchange":
                    return CardCollectionExchange(player, form);
                case "collectCard/FindExchangeContract":
                case "collectCard/ExchangeContract":
                    return ContractExchange(player, op, form);
                case "collectCard/FindExchangeCard":
                case "collectCard/ExchangeSkill":
                    return SkillExchange(player, op, form);
                case "cardExchange/":
                case "cardExchange/Exchange":
                    return CardExchange(player, op, form);
                case "rebate/RangeConsume":
                case "rebate/QuotaConsume":
                    return Rebates(player, op);
            }
            return null;
        }

        readonly HashSet<string> m_setDailyTasksTaken = new HashSet<string>();

        // A finished daily task's points join the player's points and the task leaves the list, taken (no refresh brings it back); an unfinished one is refused.
        string DailyTaskPoint(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("ActivityId", out string id);
            JsonObject data = (JsonObject)Own(player, "activitydaily/Init")["data"];
            JsonArray tasks = (JsonArray)data["UserActivity"];
            JsonNode task = tasks.FirstOrDefault(t => (string)t["ActivityId"] == id);
            if (task == null || (string)task["IsFinish"] == "1")
                return Fail("This task is not finished yet.");
            tasks.Remove(task);
            m_setDailyTasksTaken.Add(player.Uid + "/" + task["Type"]);
            data["UserPoint"]["Now"] = (int.Parse((string)data["UserPoint"]["Now"]) + int.Parse((string)task["Point"])).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["Point"] = (string)task["Point"] } }.ToJsonString();
        }

        // A task is swapped, for its refresh price in gems, for the first task of the pool (Refresh.json) not on the list nor taken; too few gems are refused.
        string DailyTaskRefresh(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("ActivityId", out string id);
            JsonArray tasks = (JsonArray)Own(player, "activitydaily/Init")["data"]["UserActivity"];
            JsonNode task = tasks.FirstOrDefault(t => (string)t["ActivityId"] == id);
            if (task == null)
                return Fail("This task can't be refreshed.");
            JsonNode info = Info(player);
            int price = Value(task["Refresh"]["Cash"]);
            if (Value(info["Cash"]) < price)
                return Fail("Not enough gems.");
            JsonNode fresh = ((JsonArray)Load("activitydaily/Refresh")["data"]["UserActivity"]).FirstOrDefault(t => !tasks.Any(u => (string)u["Type"] == (string)t["Type"]) && !m_setDailyTasksTaken.Contains(player.Uid + "/" + t["Type"]));
            if (fresh == null)
                return Fail("There is no other task today.");
            info["Cash"] = (Value(info["Cash"]) - price).ToString();
            tasks[tasks.IndexOf(task)] = fresh.DeepClone();
            return Ok(fresh.DeepClone());
        }

        // A reached chest's goods (coins, gems) go to the player once.
        string DailyTaskChest(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("Point", out string point);
            JsonObject data = (JsonObject)Own(player, "activitydaily/Init")["data"];
            JsonNode chest = point == null ? null : data["PointInfo"][point];
            if (chest == null || (string)chest["IsGet"] == "1" || int.Parse((string)data["UserPoint"]["Now"]) < int.Parse(point))
                return Fail("This chest can't be opened.");
            chest["IsGet"] = "1";
            Give(player, chest["Goods"].AsArray());
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>
        /// The stand-in's answer to an action of a daily task's Type (Thief: a thief caught, Maze: a maze fight, Dungeon: a floor won, BuyEnerge,
        /// FreeFight: a free battle won, StrengRune: a rune enhanced): that task's Now rises by one, and at its Max it is finished (IsFinish 2).
        /// </summary>
        void DailyTaskStep(Player player, string type)
        {
            JsonNode task = ((JsonArray)Own(player, "activitydaily/Init")["data"]["UserActivity"]).FirstOrDefault(t => (string)t["Type"] == type);
            if (task == null || (string)task["IsFinish"] != "1")
                return;
            Add(task["Process"], "Now", 1);
            if (Value(task["Process"]["Now"]) >= Value(task["Process"]["Max"]))
                task["IsFinish"] = "2";
        }

        // The newbie tasks run for a week and a half hour from now (the time the client counts down to); the achievement task is
        // finished once an achievement's reward has been taken.
        string NewbieTasks(Player player, string op)
        {
            JsonObject answer = Own(player, "noviceTasks/" + op);
            bool achieved = ((JsonArray)Own(player, "achievement/GetUserAchievement")["data"]["Achievement"]).Any(a => (string)a["IsReward"] == "1");
            foreach (JsonNode task in (JsonArray)Own(player, "noviceTasks/UserTaskByStage")["data"]["stageTask"])
            {
                if (achieved && (string)task["TargetAddress"] == "Achievement" && (string)task["TaskStatus"] == "0")
                {
                    task["CurrentNum"] = (string)task["TaskNum"];
                    task["TaskStatus"] = "1";
                    Own(player, "noviceTasks/GetUserTaskStatus")["data"]["HaveUserAward"] = "True";
                }
            }
            answer["data"]["UserTaskTime"] = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7 * 86400 + 1800).ToString();
            return answer.ToJsonString();
        }

        // A finished newbie task (status 1) gives its award once (status 2); the stage award (Type 1) once all are taken.
        string NewbieTaskAward(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("TaskId", out string id);
            form.TryGetValue("Type", out string type);
            JsonObject data = (JsonObject)Own(player, "noviceTasks/UserTaskByStage")["data"];
            JsonArray tasks = (JsonArray)data["stageTask"];
            if (type == "1")
            {
                if (tasks.Any(t => (string)t["TaskStatus"] != "2") || ((JsonArray)data["Received"]["stageReceived"]).Any(s => (string)s == (string)data["stageId"]))
                    return Fail("The stage's tasks are not all done yet.");
                ((JsonArray)data["Received"]["stageReceived"]).Add((string)data["stageId"]);
                Give(player, data["stageAwards"].AsArray());
            }
            else
            {
                JsonNode task = tasks.FirstOrDefault(t => (string)t["TaskId"] == id);
                if (task == null || (string)task["TaskStatus"] != "1")
                    return Fail("This task is not finished yet.");
                task["TaskStatus"] = "2";
                Give(player, task["TaskAward"].AsArray());
            }
            if (!tasks.Any(t => (string)t["TaskStatus"] == "1"))
                Own(player, "noviceTasks/GetUserTaskStatus")["data"]["HaveUserAward"] = "False";
            return Load("noviceTasks/UserTaskReceive").ToJsonString();
        }

        // The next newbie stage (UserNewTask.json) starts once this stage's award is taken; before that it is refused.
        string NewbieNextStage(Player player, Dictionary<string, string> form)
        {
            JsonObject data = (JsonObject)Own(player, "noviceTasks/UserTaskByStage")["data"];
            string stage = (string)data["stageId"];
            JsonNode next = Load("noviceTasks/UserNewTask")["data"]["Stages"][(int.Parse(stage) + 1).ToString()];
            if (!form.TryGetValue("StageId", out string id) || id != stage || next == null || !((JsonArray)data["Received"]["stageReceived"]).Any(s => (string)s == stage))
                return Fail("The next stage is not open yet.");
            data["stageId"] = (int.Parse(stage) + 1).ToString();
            foreach (var kv in next.AsObject())
                data[kv.Key] = kv.Value.DeepClone();
            return Ok(new JsonObject { ["stageId"] = (string)data["stageId"] });
        }

        // A reached achievement's reward (one, or all reached ones) is taken once; none reached and untaken is refused.
        string AchievementAward(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("AchievementId", out string id);
            JsonArray mine = (JsonArray)Own(player, "achievement/GetUserAchievement")["data"]["Achievement"];
            JsonArray all = (JsonArray)Load("achievement/GetAchievement")["data"]["Achievement"];
            var reward = new JsonObject();
            foreach (JsonNode a in mine)
            {
                JsonNode def = all.FirstOrDefault(d => (string)d["AchievementId"] == (string)a["AchievementId"]);
                bool reached = def != null && int.Parse((string)a["Num"]) >= int.Parse((string)def["Amount"]);
                if (!reached || (string)a["IsReward"] == "1" || (id != null && (string)a["AchievementId"] != id))
                    continue;
                a["IsReward"] = "1";
                JsonNode info = Info(player);
                foreach (var kv in a["Reward"].AsObject())
                {
                    reward[kv.Key] = (int.Parse((string)reward[kv.Key] ?? "0") + int.Parse((string)kv.Value)).ToString();
                    info[kv.Key] = (int.Parse((string)info[kv.Key]) + int.Parse((string)kv.Value)).ToString();
                }
            }
            if (reward.Count == 0)
                return Fail("There is no achievement award to take.");
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["reward"] = reward } }.ToJsonString();
        }

        // A lasting-login day that is due (status 1) gives its coins or gems once (status 2); another day is refused.
        string LastingLoginAward(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("Days", out string days);
            JsonArray daysInfo = (JsonArray)Own(player, "lastingLogin/GetActInfo")["data"]["actInfo"];
            JsonNode day = daysInfo.FirstOrDefault(d => (string)d["range"] == days);
            if (day == null || (string)day["status"] != "1")
                return Fail("This day's award is not due.");
            day["status"] = "2";
            Give(player, new JsonArray(new JsonObject { ["AwardType"] = (string)day["type"], ["AwardValue"] = (string)day["value"] }));
            string key = (string)day["type"] == "2" ? "Cash" : "Coins";
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["lastingLoginReward"] = new JsonObject { [key] = (string)day["value"] } } }.ToJsonString();
        }

        // The guide's progress: FreshStep "guide_step" is kept in the player's user info (granting its step's cards, runes and coins, if any).
        string EditFresh(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("FreshStep", out string fresh);
            string[] parts = (fresh ?? "").Split('_');
            if (parts.Length != 2)
                return Fail("Bad guide step.");
            JsonNode info = Info(player);
            if (info["FreshStep"] is not JsonObject)
                info["FreshStep"] = new JsonObject();
            info["FreshStep"][parts[0]] = parts[1];
            var data = new JsonObject { ["FreshStep"] = fresh };
            // A guide's edit point grants the cards of user/EditFresh.json for its step; the answer names their new user card ids.
            var cards = new List<string>();
            JsonNode grant = Load("user/EditFresh")["data"][fresh];
            foreach (JsonNode card in grant?["Cards"]?.AsArray() ?? new JsonArray())
                cards.Add((string)AddCard(player, (string)card)["UserCardId"]);
            if (cards.Count > 0)
                data["Cards"] = string.Join("_", cards);
            // Its runes the same way (the rune guide's, and the rune the meditation guide's staged meditation keeps): the answer names their new user rune ids.
            var runes = new List<string>();
            foreach (JsonNode rune in grant?["Runes"]?.AsArray() ?? new JsonArray())
                runes.Add((string)NewRune(player, (string)rune)["UserRuneId"]);
            if (runes.Count > 0)
                data["Runes"] = string.Join("_", runes);
            // And its coins (the strengthen guide's 1000, which its award box shows; the meditation guide's 6000 and its staged sale's 1200).
            if (grant?["Coins"] is JsonNode coins)
                Add(info, "Coins", Number(coins));
            return Ok(data);
        }

        // The first guide's battle (guide 1 not done, a manual stage fight that is won): the stage's fight is played in the parts of
        // mapstage/GuideBattle.json, each manual turn (mapstage.php?do=Battle) answering the next one with the card the player sent in.
        string GuideBattle(Player player, string op, Dictionary<string, string> form)
        {
            player.Own.TryGetValue("mapstage/GuideBattleFight", out JsonObject fight);
            if (op == "EditUserMapStages")
            {
                JsonNode step = Info(player)["FreshStep"]?["1"];
                form.TryGetValue("isManual", out string manual);
                if ((step != null && int.Parse((string)step) >= 21) || manual != "1")
                    return null;
                fight = JsonNode.Parse(Battle(player, "mapstage", op, form)) as JsonObject;
                if (fight["data"]?["Win"]?.ToString() != "1")
                    return fight.ToJsonString();
                fight["Part"] = 0;
                player.Own["mapstage/GuideBattleFight"] = fight;
            }
            else if (fight == null)
                return null;
            JsonArray parts = (JsonArray)Load("mapstage/GuideBattle")["data"]["Parts"];
            int part = (int)fight["Part"];
            form.TryGetValue("stage", out string chosen);
            if (part == 1)
                fight["Card"] = (chosen ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "atk_1";
            string card = (string)fight["Card"] ?? "";
            var answer = (JsonObject)fight["data"].DeepClone();
            answer["Battle"] = JsonNode.Parse(parts[part].ToJsonString().Replace("{CARD}", card));
            if (part + 1 < parts.Count)
            {
                answer["Win"] = 0;
                fight["Part"] = part + 1;
            }
            else
                player.Own.Remove("mapstage/GuideBattleFight");
            return Ok(answer);
        }

        // The poster girl's mood, as the client reports it once it has risen, is kept in the user info; the answer is her talk again.
        string PosterGirlMood(Player player, Dictionary<string, string> form)
        {
            if (!form.TryGetValue("Mood", out string mood) || !int.TryParse(mood, out _))
                return Fail("Bad mood.");
            Info(player)["moodValue"] = mood;
            return Load("kanban/Interaction").ToJsonString();
        }

        // The waiting awards (coins, gems) all go to the player at once; with none waiting the take is refused.
        string SalaryAward(Player player)
        {
            JsonArray salaries = (JsonArray)Own(player, "user/GetUserSalary")["data"]["SalaryInfos"];
            if (salaries.Count == 0)
                return Fail("There is no award to take.");
            Give(player, salaries);
            var taken = new JsonObject { ["Title"] = "Awards" };
            foreach (JsonNode salary in salaries)
            {
                string key = (string)salary["AwardType"] == "1" ? "Coins" : (string)salary["AwardType"] == "2" ? "Cash" : null;
                if (key != null)
                    taken[key] = (int.Parse((string)taken[key] ?? "0") + int.Parse((string)salary["AwardValue"])).ToString();
            }
            salaries.Clear();
            Info(player)["SalaryCount"] = "0";
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject { ["base"] = taken } }.ToJsonString();
        }

        // Coins (AwardType 1) and gems (AwardType 2) of an award list join the player's user info.
        void Give(Player player, JsonArray goods)
        {
            JsonNode info = Info(player);
            foreach (JsonNode good in goods)
            {
                string key = (string)good["AwardType"] == "1" ? "Coins" : (string)good["AwardType"] == "2" ? "Cash" : null;
                if (key != null)
                    info[key] = (int.Parse((string)info[key]) + int.Parse((string)good["AwardValue"])).ToString();
            }
        }

        /// <summary>How many cards of this card id the player owns.</summary>
        int OwnedCards(Player player, string cardId)
        {
            return Own(player, "card/GetUserCards")["data"]["Cards"].AsArray().Count(c => (string)c["CardId"] == cardId);
        }

        /// <summary>Takes count cards of this card id from the player's cards, the last got first.</summary>
        void SpendCards(Player player, string cardId, int count)
        {
            JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
            foreach (JsonNode card in cards.Where(c => (string)c["CardId"] == cardId).Reverse().Take(count).ToList())
                cards.Remove(card);
        }

        // The card collections (CollectInfo.json): each counts the materials the player owns enough of (HavedCount of
        // TotalCount); CollectDetail lists one collection's materials with the cards owned of each.
        string CardCollection(Player player, string op, Dictionary<string, string> form)
        {
            JsonArray list = (JsonArray)Own(player, "collectCard/CollectInfo")["data"];
            foreach (JsonNode entry in list)
            {
                int haved = entry["Materials"].AsArray().Count(m => OwnedCards(player, (string)m["MaterialCardId"]) >= Value(m["Num"]));
                entry["HavedCount"] = haved.ToString();
                entry["GetCount"] = haved == Value(entry["TotalCount"]) && (string)entry["RemainCount"] != "0" ? "1" : "0";
            }
            if (op == "CollectInfo")
                return Ok(list.DeepClone());
            form.TryGetValue("ActivityId", out string id);
            JsonNode collection = list.FirstOrDefault(e => (string)e["ActivityId"] == id);
            if (collection == null)
                return Fail("There is no such collection.");
            return Ok(new JsonArray(collection["Materials"].AsArray().Select(m => (JsonNode)new JsonObject { ["MaterialCardId"] = (string)m["MaterialCardId"], ["HavedCount"] = OwnedCards(player, (string)m["MaterialCardId"]).ToString(), ["TotalCount"] = (string)m["Num"] }).ToArray()));
        }

        // A collection's exchange spends its material cards and gives its card; too few cards or no exchange left is refused.
        string CardCollectionExchange(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("ActivityId", out string id);
            JsonNode collection = ((JsonArray)Own(player, "collectCard/CollectInfo")["data"]).FirstOrDefault(e => (string)e["ActivityId"] == id);
            if (collection == null || (string)collection["RemainCount"] == "0")
                return Fail("No exchange is left.");
            JsonArray materials = collection["Materials"].AsArray();
            if (materials.Any(m => OwnedCards(player, (string)m["MaterialCardId"]) < Value(m["Num"])))
                return Fail("Not enough cards.");
            foreach (JsonNode material in materials)
                SpendCards(player, (string)material["MaterialCardId"], Value(material["Num"]));
            AddCard(player, (string)collection["CollectCardId"]);
            if ((string)collection["RemainCount"] != "-1")
                collection["RemainCount"] = (Value(collection["RemainCount"]) - 1).ToString();
            collection["ExchangeCount"] = (Value(collection["ExchangeCount"]) + 1).ToString();
            return Ok(new JsonObject());
        }

        // The card exchanges (cardExchange/List.json, asked for with no do): each condition counts the player's cards
        // (CollectNum), status 1 once all are met. Exchange spends the cards and gives the chosen goods (coins, gems or a card).
        string CardExchange(Player player, string op, Dictionary<string, string> form)
        {
            JsonArray list = (JsonArray)Own(player, "cardExchange/List")["data"];
            foreach (JsonNode entry in list)
            {
                foreach (JsonNode condition in entry["Condition"].AsArray())
                {
                    condition["CollectNum"] = OwnedCards(player, (string)condition["CardId"]).ToString();
                    condition["status"] = Value(condition["CollectNum"]) >= Value(condition["Num"]) ? "1" : "0";
                }
                entry["status"] = entry["Condition"].AsArray().All(c => (string)c["status"] == "1") ? "1" : "0";
            }
            if (op == "")
                return Ok(list.DeepClone());
            form.TryGetValue("ActivityId", out string id);
            form.TryGetValue("goodsId", out string goodsId);
            JsonNode exchange = list.FirstOrDefault(e => (string)e["ActivityId"] == id);
            JsonNode goods = exchange?["ExchangeList"].AsArray().FirstOrDefault(g => (string)g["goodsId"] == goodsId);
            if (goods == null || Value(exchange["RemainTimes"]) <= 0)
                return Fail("No exchange is left.");
            if ((string)exchange["status"] != "1")
                return Fail("Not enough cards.");
            foreach (JsonNode condition in exchange["Condition"].AsArray())
                SpendCards(player, (string)condition["CardId"], Value(condition["Num"]));
            PassGive(player, goods);
            exchange["RemainTimes"] = (Value(exchange["RemainTimes"]) - 1).ToString();
            return Ok(new JsonObject());
        }

        // The contract exchanges (FindExchangeContract.json): the player's cards of each condition (cardNum) and, per exchange,
        // the owned cards of its card and old contract (UserCardInfo). ExchangeContract spends the condition's cards and gives
        // the chosen card the new contract; a card that doesn't fit, no exchange left or too few cards are refused.
        string ContractExchange(Player player, string op, Dictionary<string, string> form)
        {
            JsonArray list = (JsonArray)Own(player, "collectCard/FindExchangeContract")["data"];
            JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
            foreach (JsonNode entry in list)
            {
                CountConditionCards(player, entry);
                entry["UserCardInfo"] = new JsonArray(entry["Exchange"].AsArray().Select(e => (JsonNode)new JsonObject
                {
                    ["CardId"] = (string)e["CardId"],
                    ["ContractCondition"] = (string)e["ContractCondition"],
                    ["UserCardId"] = new JsonArray(cards.Where(c => (string)c["CardId"] == (string)e["CardId"] && (string)c["ContractCondition"] == (string)e["ContractCondition"]).Select(c => (JsonNode)new JsonObject { ["0"] = (string)c["UserCardId"] }).ToArray())
                }).ToArray());
            }
            if (op == "FindExchangeContract")
                return Ok(list.DeepClone());
            form.TryGetValue("ActivityId", out string id);
            form.TryGetValue("UserCardId", out string userCardId);
            form.TryGetValue("ContractCondition", out string contract);
            JsonNode activity = list.FirstOrDefault(e => (string)e["ActivityId"] == id);
            JsonNode card = cards.FirstOrDefault(c => (string)c["UserCardId"] == userCardId);
            JsonNode exchange = activity?["Exchange"].AsArray().FirstOrDefault(e => card != null && (string)e["CardId"] == (string)card["CardId"] && (string)e["ContractCondition"] == (string)card["ContractCondition"] && (string)e["ExchangeCondition"] == contract);
            if (exchange == null || (string)activity["times"] == "0")
                return Fail("This card can't take that contract.");
            if (!TakeExchange(player, activity))
                return Fail("Not enough cards.");
            card["ContractCondition"] = contract;
            return Ok(new JsonObject());
        }

        /// <summary>The player's cards of each of an exchange's conditions (its cardNum, by card id).</summary>
        void CountConditionCards(Player player, JsonNode entry)
        {
            JsonObject owned = new JsonObject();
            foreach (JsonNode condition in entry["Condition"].AsArray())
                owned[(string)condition["CardId"]] = OwnedCards(player, (string)condition["CardId"]).ToString();
            entry["cardNum"] = owned;
        }

        /// <summary>Spends the cards of an exchange's conditions and counts one exchange off its times (-1: unlimited); false, and nothing spent, when the player has too few.</summary>
        bool TakeExchange(Player player, JsonNode entry)
        {
            JsonArray conditions = entry["Condition"].AsArray();
            if (conditions.Any(c => OwnedCards(player, (string)c["CardId"]) < Value(c["Num"])))
                return false;
            foreach (JsonNode condition in conditions)
                SpendCards(player, (string)condition["CardId"], Value(condition["Num"]));
            if (Value(entry["times"]) > 0)
                entry["times"] = (Value(entry["times"]) - 1).ToString();
            return true;
        }

        // The skill exchanges (FindExchangeCard.json): the player's cards of each condition (cardNum) and, per exchange, the
        // owned cards of its kinds with their washes and skill (UserCardInfo). ExchangeSkill gives the chosen card one of its
        // kind's skills on offer for the condition's cards; a card of another kind, skill or too few washes, a skill not on
        // offer, no exchange left or too few cards are refused.
        string SkillExchange(Player player, string op, Dictionary<string, string> form)
        {
            JsonArray list = (JsonArray)Own(player, "collectCard/FindExchangeCard")["data"];
            JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
            foreach (JsonNode entry in list)
            {
                CountConditionCards(player, entry);
                string[] kinds = entry["Exchange"].AsObject().Select(e => (string)e.Value[0]["CardId"]).ToArray();
                entry["UserCardInfo"] = new JsonArray(cards.Where(c => kinds.Contains((string)c["CardId"])).Select(c => (JsonNode)new JsonObject
                {
                    ["ActivityId"] = (string)entry["ActivityId"], ["UserCardId"] = (string)c["UserCardId"], ["CardId"] = (string)c["CardId"],
                    ["WashTime"] = (string)c["WashTime"], ["SkillNew"] = (string)c["SkillNew"]
                }).ToArray());
            }
            if (op == "FindExchangeCard")
                return Ok(list.DeepClone());
            form.TryGetValue("ActivityId", out string id);
            form.TryGetValue("UserCardId", out string userCardId);
            form.TryGetValue("SkillNew", out string skill);
            JsonNode activity = list.FirstOrDefault(e => (string)e["ActivityId"] == id);
            JsonObject card = UserCard(player, userCardId);
            JsonArray rows = activity?["Exchange"].AsObject().Select(e => e.Value.AsArray()).FirstOrDefault(r => card != null && (string)r[0]["CardId"] == (string)card["CardId"]);
            if (rows == null || (string)activity["times"] == "0" || !rows.Any(r => (string)r["ExchangeSkill"] == skill)
                || (string)rows[0]["SkillNew"] != "0" && (string)rows[0]["SkillNew"] != (string)card["SkillNew"] || Value(card["WashTime"]) < Value(rows[0]["WashTime"]))
                return Fail("This card can't take that skill.");
            if (!TakeExchange(player, activity))
                return Fail("Not enough cards.");
            card["SkillNew"] = skill;
            return Ok(new JsonObject());
        }

        /// <summary>The currencies whose spending the spending rebates count (the groups of rebate/RangeConsume): gems and pray stones.</summary>
        static readonly string[] SpendingCurrencies = { "Cash", "InoriStone" };

        /// <summary>What the player holds of each spending currency (null: no player yet).</summary>
        int[] Held(Player player)
        {
            return player == null ? null : SpendingCurrencies.Select(c => Value(Info(player)[c])).ToArray();
        }

        /// <summary>
        /// What an operation took of each spending currency (what it leaves less than the player held before) joins the player's
        /// spending count. The spending rebates that the count reaches pay their awards: a range campaign's tier (rebate/RangeConsume,
        /// its Content) once the count reaches the tier's first Num, a quota campaign (rebate/QuotaConsume, gems) once for each of its
        /// Amount spent, while they have times left.
        /// </summary>
        void CountSpending(Player player, int[] held)
        {
            for (int i = 0; held != null && i < SpendingCurrencies.Length; i++)
            {
                string currency = SpendingCurrencies[i];
                int before = player.Spent.GetValueOrDefault(currency);
                int now = before + held[i] - Value(Info(player)[currency]);
                if (now <= before)
                    continue;
                player.Spent[currency] = now;
                foreach (JsonNode campaign in ((JsonObject)Own(player, "rebate/RangeConsume")["data"][currency]).Select(c => c.Value))
                {
                    JsonArray tiers = JsonNode.Parse((string)campaign["Content"]).AsArray();
                    foreach (JsonNode tier in tiers.Where(t => Value(t["times"]) > 0 && before < Value(t["Num"][0]) && now >= Value(t["Num"][0])))
                    {
                        foreach (KeyValuePair<string, JsonNode> reward in tier["Reward"].AsArray().SelectMany(r => r.AsObject()))
                            PassGive(player, new JsonObject { ["AwardType"] = reward.Key, ["AwardValue"] = reward.Value.ToString() });
                        tier["times"] = Value(tier["times"]) - 1;
                    }
                    campaign["Content"] = tiers.ToJsonString();
                }
                foreach (JsonNode quota in currency == "Cash" ? ((JsonObject)Own(player, "rebate/QuotaConsume")["data"]).Select(q => q.Value) : Enumerable.Empty<JsonNode>())
                {
                    int times = Value(quota["times"]), amount = Value(quota["Amount"]);
                    int due = Math.Min(now / amount - before / amount, times < 0 ? int.MaxValue : times);
                    for (int k = 0; k < due; k++)
                        foreach (JsonNode award in JsonNode.Parse((string)quota["Award"]).AsArray())
                            PassGive(player, award);
                    if (times > 0)
                        quota["times"] = (times - due).ToString();
                }
            }
        }

        /// <summary>The spending rebates: each range campaign's pay is the player's spending count of its group's currency.</summary>
        string Rebates(Player player, string op)
        {
            JsonObject answer = Own(player, "rebate/" + op);
            if (op == "RangeConsume")
            {
                foreach (KeyValuePair<string, JsonNode> group in (JsonObject)answer["data"])
                {
                    foreach (KeyValuePair<string, JsonNode> campaign in (JsonObject)group.Value)
                        campaign.Value["pay"] = player.Spent.GetValueOrDefault(group.Key).ToString();
                }
            }
            return answer.ToJsonString();
        }
    }
}
