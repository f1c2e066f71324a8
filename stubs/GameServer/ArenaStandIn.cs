// Part of the game-server stand-in (not rebuilt): the arena area's operations that change a player's values (rank fights and their purchase, cooldowns, tournament sign-up and deck, rank season decks, arena-king skills, deck and extra cards, season point awards), and a test's own settings (level, month card, thieves found, the arena king's schedule).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        readonly Dictionary<string, Dictionary<string, string>> m_dictUserInfo = new Dictionary<string, Dictionary<string, string>>();
        readonly HashSet<string> m_setThiefFinders = new HashSet<string>();
        readonly Dictionary<string, string> m_dictArenaKingSchedules = new Dictionary<string, string>();

        /// <summary>A test's own call: the account of this name plays at this level from its next user info on.</summary>
        public void SetLevel(string userName, int level)
        {
            SetUserInfo(userName, "Level", level.ToString());
        }

        /// <summary>A test's own call: the account of this name holds a paid month card (a card user) until the given day.</summary>
        public void SetMonthCard(string userName, string until)
        {
            SetUserInfo(userName, "OnCard", until);
        }

        /// <summary>A test's own call: the account of this name has found thieves (its thief list answers from arena/GetThieves_found).</summary>
        public void FindThieves(string userName)
        {
            lock (m_objLock)
            {
                m_setThiefFinders.Add(userName);
            }
        }

        /// <summary>A test's own call: the arena king's season of this account is at this schedule ("2": its rules before the start).</summary>
        public void SetArenaKingSchedule(string userName, string schedule)
        {
            lock (m_objLock)
            {
                m_dictArenaKingSchedules[userName] = schedule;
            }
        }

        void SetUserInfo(string userName, string key, string value)
        {
            lock (m_objLock)
            {
                if (!m_dictUserInfo.TryGetValue(userName, out Dictionary<string, string> values))
                    m_dictUserInfo[userName] = values = new Dictionary<string, string>();
                values[key] = value;
            }
        }

        /// <summary>Answers an arena-area operation that changes values; null lets the data files answer.</summary>
        string Arena(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            Account account = m_dictAccounts.Values.FirstOrDefault(a => m_dictPlayers.TryGetValue(a.Uid, out Player p) && p == player);
            if (account == null)
                return null;
            if (folder == "user" && op == "GetUserinfo" && m_dictUserInfo.TryGetValue(account.UserName, out Dictionary<string, string> values))
            {
                foreach (KeyValuePair<string, string> kv in values)
                    Info(player)[kv.Key] = kv.Value;
            }
            if (folder == "arenaking" && op == "EnterGame" && m_dictArenaKingSchedules.TryGetValue(account.UserName, out string schedule))
                Own(player, "arenaking/EnterGame")["data"]["Schedule"] = schedule;
            if (folder == "arena" && op == "GetThieves" && m_setThiefFinders.Contains(account.UserName))
                return Load("arena/GetThieves_found").ToJsonString();
            if (folder == "arena" && (op == "RankFight" || op == "BuyRankTime"))
            {
                JsonObject info = Info(player);
                int times = int.Parse(info["RankTimes"].ToString());
                int cash = int.Parse(info["Cash"].ToString());
                int price = int.Parse(Load("arena/GetRankCompetitors")["data"]["Cash"].ToString());
                if (op == "RankFight" && times <= 0)
                    return Load("arena/RankFight_none").ToJsonString();
                if (op == "BuyRankTime" && cash < price)
                    return Load("arena/BuyRankTime_short").ToJsonString();
                info["RankTimes"] = (op == "RankFight" ? times - 1 : times + 1).ToString();
                if (op == "BuyRankTime")
                    info["Cash"] = (cash - price).ToString();
            }
            if (folder == "arena" && (op == "RankFight" || op == "FreeFight"))
                Own(player, op == "RankFight" ? "arena/GetRankCompetitors" : "arena/GetCompetitors")["data"]["Countdown"] = 600;
            if (folder == "melee" && op == "Apply" && form.TryGetValue("type", out string type))
                Own(player, "melee/GetInfo")["data"][type == "1" ? "coins" : "cash"]["isApply"] = "2";
            if (folder == "seasonmapstage" && op == "ReceivePointAward" && form.TryGetValue("ReceivePoint", out string point))
            {
                JsonObject awards = (JsonObject)Own(player, "seasonmapstage/PointAward")["data"];
                if (!(awards["Receive"] is JsonObject receive))
                    awards["Receive"] = receive = new JsonObject { ["Received"] = new JsonArray() };
                ((JsonArray)receive["Received"]).Add(point);
                awards["NoReceive"] = "False";
            }
            if (folder == "melee" && (op == "ResetCardGroupAll" || op == "SetCardGroup"))
                return TournamentDeck(player, op, form);
            if (folder == "seasonArena" && (op == "EditUserAtkGroup" || op == "EditUserDefGroup" || op == "SetUserGroup"))
                return SeasonDeck(player, op, form);
            if (folder == "arenaking" && (op == "SelectNewSkill" || op == "FreshSkill" || op == "SaveCardGroup" || op == "ExtraCard" || op == "SelectCard"))
                return ArenaKingDeck(player, op, form);
            return null;
        }

        /// <summary>The tournament deck: a new deal of the pool for coins or gems (one of the resets), or the seven cards set with their prize card.</summary>
        string TournamentDeck(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject group = (JsonObject)Own(player, "melee/GetCardGroup")["data"];
            if (op == "SetCardGroup")
            {
                group["OtherCardId"] = form["OtherCardId"];
                group["PrizeCardId"] = form["PrizeCardId"];
                return Ok(new JsonObject());
            }
            if (Number(group["ResetTime"]) <= 0)
                return Fail("No deals left.");
            if (!Spend(Info(player), form["type"] == "1" ? "Coins" : "Cash", Number(group["ResetPrice"])))
                return Fail("Not enough to pay for a new deal.");
            Add(group, "ResetTime", -1);
            string[] cards = group["CardAll"].ToString().Split('_');
            group["CardAll"] = string.Join("_", cards.Skip(3).Concat(cards.Take(3)));
            group["OtherCardId"] = "";
            group["PrizeCardId"] = "";
            return Ok(group.DeepClone());
        }
    
        /// <summary>The rank season's attack and defence decks (cards and runes of team GroupId) and which attack team is the default.</summary>
        string SeasonDeck(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject groups = (JsonObject)Own(player, "seasonArena/GetUserGroupInfo")["data"];
            if (op == "SetUserGroup")
            {
                foreach (string key in new[] { "DefaultAtk", "DefaultDefOrder" })
                    if (form.TryGetValue(key, out string value))
                        groups[key] = value;
                return Ok(new JsonObject());
            }
            groups[form["GroupName"] + form["GroupId"]] = form["Cards"];
            groups[(op == "EditUserAtkGroup" ? "ATKRunes" : "DEFRunes") + form["GroupId"]] = form["Runes"];
            return Ok(new JsonObject());
        }
    
        /// <summary>
        /// The arena king's own cards: a card's new skill (chosen once, the three offered dealt anew for gems), the deck's cards and runes,
        /// and the extra card drawn from three offered.
        /// </summary>
        string ArenaKingDeck(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject skills = (JsonObject)Own(player, "arenaking/GetSkill")["data"];
            JsonObject cards = (JsonObject)Own(player, "arenaking/EnterConfigure")["data"]["CardInfos"];
            JsonObject draft = (JsonObject)Own(player, "arenaking/EnterSelect")["data"];
            JsonObject group = (JsonObject)Own(player, "arenaking/EnterArenaHall")["data"]["Groups"]["1"];
            switch (op)
            {
                case "SelectNewSkill":
                    cards[form["UserCardId"]]["NewSkill"] = form["Skill"];
                    foreach (JsonNode card in (JsonArray)group["Cards"])
                        if (card["UserCardId"].ToString() == form["UserCardId"])
                            card["SkillNew"] = form["Skill"];
                    skills["Refresh"] = "0";
                    return Ok(new JsonObject());
                case "FreshSkill":
                    if (!Spend(Info(player), "Cash", Number(skills["Cash"])))
                        return Fail("Not enough gems.");
                    string[] offered = skills["Skills"].ToString().Split('_');
                    skills["Skills"] = string.Join("_", offered.Select(id => (Number(id) + 1).ToString()));
                    return Ok(skills.DeepClone());
                case "SaveCardGroup":
                    group["UserCardIds"] = form["UserCardIds"];
                    group["UserRuneIds"] = form["RuneIds"];
                    return Ok(new JsonObject());
                case "ExtraCard":
                    if (Number(draft["ExtraCount"]) <= 0)
                        return Fail("No extra cards left.");
                    Add(draft, "ExtraCount", -1);
                    draft["OptionalCardIds"] = "5_6_7";
                    return Ok("5_6_7");
                default:
                    draft["SelectedCardIds"] = draft["SelectedCardIds"] + "_" + form["CardId"];
                    draft["OptionalCardIds"] = 0;
                    cards[(cards.Count + 1).ToString()] = new JsonObject { ["CardId"] = form["CardId"], ["NewSkill"] = "" };
                    return Ok(0);
            }
        }
    }
}
