// Part of the game-server stand-in (not rebuilt): the arena area's operations that change a player's values (rank fights and their purchase, cooldowns, tournament sign-up and deck, rank season decks, arena-king skills, deck and extra cards, season point awards), and a test's own settings (level, month card, thieves found, the arena king's schedule).
using System;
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

        /// <summary>A test's own call: the account of this name plays at this level from its next user info on, at the start of the level's exp steps, with the level's LeaderShip, HP and FriendNumMax.</summary>
        public void SetLevel(string userName, int level)
        {
            var steps = new JsonObject();
            ToLevel(steps, level);
            steps["Exp"] = steps["PrevExp"].ToString();
            foreach (KeyValuePair<string, JsonNode> kv in steps)
                SetUserInfo(userName, kv.Key, kv.Value.ToString());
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
                // Once: the player's own info keeps them, and a level reached by play later stays.
                m_dictUserInfo.Remove(account.UserName);
            }
            if (folder == "arenaking" && op == "EnterGame" && m_dictArenaKingSchedules.TryGetValue(account.UserName, out string schedule))
                Own(player, "arenaking/EnterGame")["data"]["Schedule"] = schedule;
            if (folder == "arena" && op == "GetThieves" && m_setThiefFinders.Remove(account.UserName))
                Own(player, "arena/GetThieves")["data"]["Thieves"] = Load("arena/GetThieves_found")["data"]["Thieves"].DeepClone();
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
            if (ArenaFight(player, folder, op, form) is string fight)
                return fight;
            if (ArenaTimes(player, folder, op, form) is string counts)
                return counts;
            if (folder == "melee" && op == "Apply" && form.TryGetValue("type", out string type))
            {
                // The entry fee is taken as the client takes it, the coins' or the gems'; too few are refused.
                JsonNode tournament = Tournament(player, type);
                if (!Spend(Info(player), type == "1" ? "Coins" : "Cash", Number(tournament["EntryFee"])))
                    return Fail(type == "1" ? "Not enough coins." : "Not enough gems.");
                tournament["isApply"] = "2";
            }
            if (folder == "seasonmapstage" && op == "ReceivePointAward" && form.TryGetValue("ReceivePoint", out string point))
            {
                JsonObject awards = (JsonObject)Own(player, "seasonmapstage/PointAward")["data"];
                if (!(awards["Receive"] is JsonObject receive))
                    awards["Receive"] = receive = new JsonObject { ["Received"] = new JsonArray() };
                JsonArray received = (JsonArray)receive["Received"];
                if (awards["PointAward"][point] == null || received.Any(r => r.ToString() == point) || Number(awards["UserPoints"]) < int.Parse(point))
                    return Fail("This award can't be taken.");
                received.Add(point);
                awards["NoReceive"] = "False";
                foreach (JsonNode item in (JsonArray)awards["PointAward"][point])
                    PassGive(player, item);
            }
            if (folder == "melee" && (form.GetValueOrDefault("type") == "1" || form.GetValueOrDefault("type") == "2"))
                player.MeleeType = form["type"];
            if (folder == "melee" && (op == "ResetCardGroupAll" || op == "SetCardGroup"))
                return TournamentDeck(player, op, form);
            if (folder == "melee" && (op == "GetRecord" || op == "GetBattle"))
                return TournamentRecord(player, op, form);
            if (folder == "melee" && op == "GetCardGroup")
                return TournamentCards(player, form.GetValueOrDefault("Uid"), form.GetValueOrDefault("type"));
            if (folder == "seasonArena" && (op == "EditUserAtkGroup" || op == "EditUserDefGroup" || op == "SetUserGroup"))
                return SeasonDeck(player, op, form);
            if (folder == "arenaking" && (op == "SelectNewSkill" || op == "FreshSkill" || op == "SaveCardGroup" || op == "ExtraCard" || op == "SelectCard"))
                return ArenaKingDeck(player, op, form);
            return null;
        }

        /// <summary>The tournament deck: a new deal of the pool for coins or gems (one of the resets), or the seven cards set with their prize card.</summary>
        string TournamentDeck(Player player, string op, Dictionary<string, string> form)
        {
            JsonObject group = MeleeGroup(player, form["type"]);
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
    
        /// <summary>A game of a tournament: its day, winner and loser, and the two players' groups and bonuses after it.</summary>
        class MeleeGame
        {
            public int Day;
            public Player Win, Lose;
            public int WinGroup, LoseGroup, WinBonus, LoseBonus;
        }

        /// <summary>The player's own tournament of this type (1 coins, else gems) in melee/GetInfo: its fee and sign-up state.</summary>
        JsonNode Tournament(Player player, string type)
        {
            return Own(player, "melee/GetInfo")["data"][type == "1" ? "coins" : "cash"];
        }

        /// <summary>
        /// The tournament of this type (1 coins, 2 gems) as it was played: the player and every player the stand-in holds, seeded by uid,
        /// all in the winners' group (1). Each round pairs in seed order the players of a group of more than two, the higher level
        /// winning (on a tie the earlier seed, in the final the winners' one), a loser going down a group (2 losers', 3 knocked out); a won game pays the entry fee.
        /// Day 1 is the first two rounds, day 2 the rounds to the final four (two in each group: four, winners first); day 3 pairs the
        /// two of each group, then the losers' two, then the last of the two groups meet, the winner the champion (the last one).
        /// </summary>
        List<MeleeGame> MeleeGames(Player player, string type, out List<Player> four)
        {
            List<Player> seeds = m_dictPlayers.Values.Where(p => p.NickName.Length > 0).OrderBy(p => p.Uid.Length).ThenBy(p => p.Uid, StringComparer.Ordinal).ToList();
            int fee = Number(Tournament(player, type)["EntryFee"]);
            Dictionary<Player, int> group = seeds.ToDictionary(p => p, p => 1), bonus = seeds.ToDictionary(p => p, p => 0);
            var games = new List<MeleeGame>();
            four = null;
            for (int round = 1; ; round++)
            {
                List<Player>[] groups = { seeds.Where(p => group[p] == 1).ToList(), seeds.Where(p => group[p] == 2).ToList() };
                bool final = groups[0].Count <= 2 && groups[1].Count <= 2;
                if (final && four == null)
                    four = groups[0].Concat(groups[1]).ToList();
                if (groups[0].Count + groups[1].Count <= 1)
                    return games;
                var pairs = new List<Player[]>();
                if (final && groups[0].Count == 1 && groups[1].Count == 1)
                    pairs.Add(new[] { groups[0][0], groups[1][0] });
                foreach (List<Player> players in groups.Where(g => g.Count > (final ? 1 : 2)))
                    for (int i = 0; i + 1 < players.Count; i += 2)
                        pairs.Add(new[] { players[i], players[i + 1] });
                foreach (Player[] pair in pairs)
                {
                    bool first = Number(Info(pair[0])["Level"]) >= Number(Info(pair[1])["Level"]);
                    var game = new MeleeGame { Day = final ? 3 : round <= 2 ? 1 : 2, Win = first ? pair[0] : pair[1], Lose = first ? pair[1] : pair[0] };
                    bonus[game.Win] += fee;
                    // The final's loser is out and its winner the champion, whichever group it came from.
                    if (group[game.Lose] != group[game.Win])
                    {
                        group[game.Lose] = 3;
                        group[game.Win] = 1;
                    }
                    else
                        group[game.Lose]++;
                    game.WinGroup = group[game.Win];
                    game.LoseGroup = group[game.Lose];
                    game.WinBonus = bonus[game.Win];
                    game.LoseBonus = bonus[game.Lose];
                    games.Add(game);
                }
            }
        }

        /// <summary>
        /// The player's record of the tournament asked (type), an ended one's (else none): each day the player's own games (me) and each
        /// friend's (friend), a game's replay its Video; day 1 the player's name, head and games won and lost, day 2 the final four,
        /// day 3 the champion, the final four's games (last4) and the player's own bonus and group. GetBattle replays the game asked (id).
        /// </summary>
        string TournamentRecord(Player player, string op, Dictionary<string, string> form)
        {
            string type = form.GetValueOrDefault("type") == "1" ? "1" : "2";
            if (Tournament(player, type)["isApply"].ToString() != "3")
                return op == "GetRecord" ? Ok(new JsonObject()) : Fail("This tournament has not ended.");
            List<MeleeGame> games = MeleeGames(player, type, out List<Player> four);
            if (op == "GetBattle")
            {
                MeleeGame game = int.TryParse(form.GetValueOrDefault("id"), out int id) && id >= 1 && id <= games.Count ? games[id - 1] : null;
                if (game == null)
                    return Fail("No such game.");
                // The loser first: a replay is no fight of the winner's own.
                string Deck(Player p) => string.Join("_", MeleeCards(p, type).Select(c => c + "&10"));
                JsonObject battle = FightDefender(Load("mapstage/EditUserMapStages"), game.Lose.Uid, game.Lose.NickName, Info(game.Lose)["Level"].ToString(), Deck(game.Lose));
                FightRecord(battle, game.Win.Uid, game.Win.NickName, Info(game.Win)["Level"].ToString(), Deck(game.Win));
                battle["data"]["BattleId"] = "melee-" + id;
                return battle.ToJsonString();
            }
            JsonObject Head(Player p) => new JsonObject { ["Uid"] = p.Uid, ["NickName"] = p.NickName, ["Avatar"] = Info(p)["Avatar"].ToString(), ["Sex"] = p.Sex };
            JsonArray Entries(Player p, int day, bool head) => new JsonArray(games.Where(g => g.Day == day && (g.Win == p || g.Lose == p)).Select(g =>
            {
                JsonObject entry = head ? Head(p) : new JsonObject();
                entry["Group"] = (g.Win == p ? g.WinGroup : g.LoseGroup).ToString();
                entry["Bonus"] = (g.Win == p ? g.WinBonus : g.LoseBonus).ToString();
                JsonObject win = Head(g.Win), lose = Head(g.Lose);
                win["Group"] = g.WinGroup.ToString();
                lose["Group"] = g.LoseGroup.ToString();
                entry["Record"] = new JsonObject { ["win"] = win, ["lose"] = lose };
                entry["Video"] = "melee.php?do=GetBattle&type=" + type + "&id=" + (games.IndexOf(g) + 1);
                return (JsonNode)entry;
            }).ToArray());
            List<Player> friends = Friends(player).Select(f => PlayerOf(f["Uid"].ToString())).Where(f => f != null).ToList();
            MeleeGame last = games.Last();
            var me = new JsonObject
            {
                ["NickName"] = player.NickName, ["Avatar"] = Info(player)["Avatar"].ToString(), ["Sex"] = player.Sex,
                ["WinNum"] = games.Count(g => g.Win == player).ToString(), ["LoseNum"] = games.Count(g => g.Lose == player).ToString(),
            };
            JsonObject champion = Head(last.Win);
            champion["Bonus"] = last.WinBonus.ToString();
            MeleeGame mine = games.Last(g => g.Win == player || g.Lose == player);
            var extData = new JsonObject[]
            {
                me,
                new JsonObject { ["WinList"] = new JsonArray(four.Take(2).Select(p => (JsonNode)Head(p)).ToArray()), ["LoseList"] = new JsonArray(four.Skip(2).Select(p => (JsonNode)Head(p)).ToArray()) },
                new JsonObject
                {
                    ["Champion"] = champion, ["Bonus"] = (mine.Win == player ? mine.WinBonus : mine.LoseBonus).ToString(),
                    ["Group"] = (mine.Win == player ? mine.WinGroup : mine.LoseGroup).ToString(),
                },
            };
            var record = new JsonObject();
            for (int day = 1; day <= 3; day++)
            {
                JsonObject page = new JsonObject { ["ExtData"] = extData[day - 1] };
                if (Entries(player, day, false) is JsonArray own && own.Count > 0)
                    page["me"] = own;
                JsonArray played = new JsonArray(friends.Select(f => Entries(f, day, true)).Where(e => e.Count > 0).ToArray());
                if (played.Count > 0)
                    page["friend"] = played;
                record[day.ToString()] = page;
            }
            record["3"]["last4"] = new JsonArray(four.Select(p => (JsonNode)Entries(p, 3, true)).ToArray());
            return Ok(record);
        }

        /// <summary>
        /// A player's tournament deck as GetCardGroup answers it for the uid asked (the player's own where none is), with that player's name,
        /// head and level; another player's cards, and the player's own in the ended tournament of the type asked, are the deck each played with
        /// (MeleeCards: the prize card and the six others, as the client sets one).
        /// </summary>
        string TournamentCards(Player player, string uid, string type)
        {
            Player owner = string.IsNullOrEmpty(uid) ? player : PlayerOf(uid);
            if (owner == null)
                return Fail("No such player.");
            // The deck window asks once with no type when it comes back on top before it is told one: the tournament the player last acted on.
            if (string.IsNullOrEmpty(type))
                type = player.MeleeType;
            JsonObject group = (JsonObject)MeleeGroup(owner, type).DeepClone();
            group["NickName"] = owner.NickName;
            group["Avatar"] = Info(owner)["Avatar"].ToString();
            group["Sex"] = owner.Sex;
            group["Level"] = Info(owner)["Level"].ToString();
            if (owner != player || Tournament(player, type)["isApply"].ToString() == "3")
            {
                string[] cards = MeleeCards(owner, type).ToArray();
                group["PrizeCardId"] = cards.FirstOrDefault() ?? "";
                group["OtherCardId"] = string.Join("_", cards.Skip(1));
            }
            return Ok(group);
        }

        /// <summary>
        /// A player's tournament cards (CardIds, the prize card first; a replay plays them at level 10, as the deck window shows them): the seven
        /// of its deck of the tournament of this type, else the first seven of its deal (CardAll), as SetCardInterface sets a deck: seven cards, one the prize.
        /// </summary>
        IEnumerable<string> MeleeCards(Player p, string type)
        {
            JsonNode group = MeleeGroup(p, type);
            return group["PrizeCardId"].ToString() != "" ? new[] { group["PrizeCardId"].ToString() }.Concat(group["OtherCardId"].ToString().Split('_', StringSplitOptions.RemoveEmptyEntries))
                : group["CardAll"].ToString().Split('_').Take(7).ToList();
        }

        /// <summary>
        /// A player's deck of the tournament of this type (1 coins, else gems): each tournament has its own copy of melee/GetCardGroup, its deal,
        /// its deals left and the cards set, so a deck set for one leaves the other's, and an ended one keeps the deck it was played with.
        /// </summary>
        JsonObject MeleeGroup(Player p, string type)
        {
            string name = "melee/_CardGroup" + (type == "1" ? "1" : "2");
            if (!p.Own.TryGetValue(name, out JsonObject group))
                p.Own[name] = group = Load("melee/GetCardGroup");
            return (JsonObject)group["data"];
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

        readonly Dictionary<string, DateTime> m_dictCooldowns = new Dictionary<string, DateTime>();

        /// <summary>Seconds left of the player's cooldown of this kind; a start (in seconds, 0 to clear it) sets it anew first.</summary>
        int Cooldown(Player player, string kind, int? start = null)
        {
            string key = player.Uid + "/" + kind;
            if (start != null)
                m_dictCooldowns[key] = DateTime.UtcNow.AddSeconds(start.Value);
            return m_dictCooldowns.TryGetValue(key, out DateTime end) ? Math.Max(0, (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds)) : 0;
        }

        /// <summary>Clears a cooldown for gems: price for each started unit (in seconds) of what is left, as the client counts it; the answer's Cash is what was spent.</summary>
        string BuyCooldown(Player player, string kind, int unit, int price)
        {
            int cash = (Cooldown(player, kind) + unit - 1) / unit * price;
            if (!Spend(Info(player), "Cash", cash))
                return Fail("Not enough gems.");
            Cooldown(player, kind, 0);
            return Ok(new JsonObject { ["Cash"] = cash.ToString() });
        }

        /// <summary>
        /// The lists and counts that a cooldown, a purchase or a fight count changes: the rank, free, season, thief and boss cooldowns shown
        /// as their lists are read, and their purchases; the season's fights bought with pray stones; the arena king's fights bought, deck
        /// chosen or reset, and the player's own rank; the boss's level raised; the rank users (the rank list's top).
        /// </summary>
        string ArenaTimes(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (folder != "arena" && folder != "seasonArena" && folder != "arenaking" && folder != "boss")
                return null;
            JsonObject home = (JsonObject)Own(player, "seasonArena/GetHomePage")["data"];
            JsonObject king = (JsonObject)Own(player, "arenaking/GetOpponent")["data"]["UserFightInfo"];
            JsonObject boss = (JsonObject)Own(player, "boss/GetBoss")["data"];
            JsonObject info = Info(player);
            switch (folder + "/" + op)
            {
                case "arena/GetRankCompetitors":
                    Own(player, "arena/GetRankCompetitors")["data"]["Countdown"] = Cooldown(player, "rank");
                    return null;
                case "arena/GetCompetitors":
                    Own(player, "arena/GetCompetitors")["data"]["Countdown"] = Cooldown(player, "free");
                    return null;
                case "arena/GetThieves":
                    Own(player, "arena/GetThieves")["data"]["Countdown"] = Cooldown(player, "thief").ToString();
                    return null;
                case "seasonArena/GetHomePage":
                    home["UserRank"]["ClearTime"] = Cooldown(player, "season").ToString();
                    return null;
                case "boss/GetBoss":
                    boss["CanFightTime"] = Cooldown(player, "boss").ToString();
                    boss["Cash"] = info["Cash"].ToString();
                    boss["Coins"] = info["Coins"].ToString();
                    return null;
                case "arenaking/EnterArenaHall":
                    Own(player, "arenaking/EnterArenaHall")["data"]["UserFightInfo"] = king.DeepClone();
                    return null;
                case "arena/BuyTime":
                    return BuyCooldown(player, "rank", 60, 1);
                case "arena/BuyFreeTime":
                    return BuyCooldown(player, "free", 60, 5);
                case "arena/BuyThievesTime":
                    return BuyCooldown(player, "thief", 600, 5);
                case "boss/BuyTime":
                    return BuyCooldown(player, "boss", 60, 10);
                case "seasonArena/BuyFreeTime":
                    return BuyCooldown(player, "season", 60, Number(home["ClearTimeCash"]));
                case "seasonArena/BuyRankTime":
                    if (!Spend(info, "InoriStone", Number(home["BuyTimeStone"])))
                        return Fail("Not enough pray stones.");
                    Add(home["UserRank"], "RankTimes", 1);
                    return Ok(new JsonObject { ["RankTimes"] = home["UserRank"]["RankTimes"].ToString() });
                case "arena/GetRank":
                case "arena/GetRankUsers":
                    // The arena's ranks, the player's own among them, as the rank fights keep them.
                    return Ok(new JsonObject { ["Competitors"] = new JsonArray(Paged(ArenaRanks(player), form).ToArray()) });
                case "arenaking/BuyBattles":
                    if (!Spend(info, "Cash", Number(king["BuyBattlesCash"])))
                        return Fail("Not enough gems.");
                    Add(king, "FightCount", 1);
                    Add(king, "BuyBattlesCash", 100);
                    return Ok(new JsonObject { ["NextCash"] = king["BuyBattlesCash"].ToString() });
                case "arenaking/SwitchGroup":
                    JsonObject hall = (JsonObject)Own(player, "arenaking/EnterArenaHall")["data"];
                    if (hall["Groups"][form["GroupId"]] == null)
                        return Fail("No such deck.");
                    hall["DefaultGroupId"] = form["GroupId"];
                    return Ok(new JsonObject());
                case "arenaking/ResetCard":
                    if (!Spend(info, "Cash", Number(king["ResetCash"])))
                        return Fail("Not enough gems.");
                    Own(player, "arenaking/EnterGame")["data"]["Schedule"] = "2";
                    Own(player, "arenaking/EnterSelect")["data"]["SelectedCardIds"] = "";
                    return Ok(new JsonObject());
                case "arenaking/GetMyRank":
                    return Ok(new JsonObject { ["Ranks"] = new JsonArray(KingRow(player)) });
                case "arenaking/WarZoneRank":
                case "arenaking/MyWarZoneRank":
                    // A zone's ranks (the player's own zone where none is named): the zone's players of the data, the opponents and the player
                    // at the ranks their fights left them, from StartRank on, Amount of them.
                    string zone = form.TryGetValue("ZoneId", out string zoneId) ? zoneId : king["WarZone"].ToString();
                    IEnumerable<JsonNode> zoneRows = ((JsonArray)Load("arenaking/WarZoneRank")["data"]["Ranks"])
                        .Concat(((JsonObject)Own(player, "arenaking/GetOpponent")["data"]["Opponents"]).Select(o => o.Value)).Append(KingRow(player));
                    int first = form.TryGetValue("StartRank", out string startRank) ? int.Parse(startRank) : 1;
                    int amount = form.TryGetValue("Amount", out string count) ? int.Parse(count) : 10;
                    return Ok(new JsonObject { ["Ranks"] = new JsonArray(zoneRows.Where(r => r["WarZone"].ToString() == zone && Number(r["Rank"]) >= first)
                        .OrderBy(r => Number(r["Rank"])).Take(amount).Select(r => r.DeepClone()).ToArray()) });
                case "boss/GetRanks":
                    JsonObject ranks = (JsonObject)Load("boss/GetRanks")["data"].DeepClone();
                    JsonArray users = (JsonArray)ranks["RankUsers"];
                    users.Add(new JsonObject
                    {
                        ["Uid"] = player.Uid, ["NickName"] = player.NickName, ["Level"] = info["Level"].ToString(), ["Rank"] = ranks["Rank"].ToString(),
                        ["Sex"] = player.Sex, ["Avatar"] = info["Avatar"].ToString(), ["Honor"] = boss["MyHonor"].ToString(),
                    });
                    int start = form.TryGetValue("StartRank", out string from) ? int.Parse(from) : 1;
                    ranks["RankUsers"] = new JsonArray(users.Where(u => Number(u["Rank"]) >= start).Select(u => u.DeepClone()).ToArray());
                    return Ok(ranks);
                case "boss/BreakLevel":
                    return Ok(BossBreak(boss));
                case "boss/Upgrade":
                    JsonObject breach = BossBreak(boss);
                    if (Number(info["Coins"]) < Number(breach["Coins"]) || !Spend(info, "Cash", Number(breach["Cash"])))
                        return Fail("Not enough coins or gems.");
                    Add(info, "Coins", -Number(breach["Coins"]));
                    boss["LevelInfo"] = breach["After"].DeepClone();
                    return Ok(new JsonObject());
            }
            return null;
        }

        /// <summary>The player's own arena-king rank row: rank, zone, points and win rate as the fights left them.</summary>
        JsonObject KingRow(Player player)
        {
            JsonObject king = (JsonObject)Own(player, "arenaking/GetOpponent")["data"]["UserFightInfo"];
            JsonObject me = new JsonObject
            {
                ["Opponent"] = "", ["OUid"] = player.Uid, ["NickName"] = player.NickName, ["Avatar"] = Info(player)["Avatar"].ToString(), ["Sex"] = player.Sex, ["Flag"] = "0",
                ["WinRate"] = (Number(king["Win"]) * 100 / (Number(king["Win"]) + Number(king["Lose"]))).ToString(),
            };
            foreach (string key in new[] { "Rank", "WarZone", "Score", "NextWarZone" })
                me[key] = king[key].ToString();
            return me;
        }

        /// <summary>The boss breach's next step: its level, damage and attack bonuses one step up, for 1000 coins and 10 gems a level.</summary>
        static JsonObject BossBreak(JsonObject boss)
        {
            JsonNode before = boss["LevelInfo"];
            int level = Number(before["Level"]);
            return new JsonObject
            {
                ["Before"] = before.DeepClone(),
                ["After"] = new JsonObject { ["Level"] = (level + 1).ToString(), ["HpMax"] = (Number(before["HpMax"]) + 5).ToString(), ["AtkAdd"] = (Number(before["AtkAdd"]) + 5).ToString() },
                ["Coins"] = (level * 1000).ToString(),
                ["Cash"] = (level * 10).ToString(),
            };
        }

        readonly HashSet<string> m_setBossJoined = new HashSet<string>();
        readonly Dictionary<string, int> m_dictSweeps = new Dictionary<string, int>();

        /// <summary>
        /// The fights of the arena area against the opponent the request names (the rank list's CompetitorRank, the free list's Competitor,
        /// the arena king's Opponent, the revenge list's Opponent, the thief's UserThievesId, the boss the player joined), and what each
        /// changes: the rank taken from a better-ranked opponent, season points and fights, arena-king points, rank and fights, the thief's
        /// HP and last attacker, the boss's HP and the player's honour, the cooldowns and the coins won.
        /// </summary>
        string ArenaFight(Player player, string folder, string op, Dictionary<string, string> form)
        {
            JsonObject answer;
            JsonNode rival;
            switch (folder + "/" + op)
            {
                case "arena/RankFight":
                    JsonObject rank = (JsonObject)Own(player, "arena/GetRankCompetitors")["data"];
                    rival = ((JsonArray)rank["Competitors"]).FirstOrDefault(c => c["Rank"].ToString() == form["CompetitorRank"]);
                    if (rival == null)
                        return Fail("No such opponent.");
                    Cooldown(player, "rank", 600);
                    answer = Rival(player, "arena/RankFight", rival["Uid"], rival["NickName"], rival["Level"]);
                    KeepFight(answer, "rank", Overtake(rank, rival), rival);
                    Own(player, "arena/GetRankAwardInfo")["data"]["Rank"] = rank["Rank"].ToString();
                    Add(rival, "Lose", 1);
                    // The player's own fights counted as the rival's are: the fight (arena/RankFight) is won.
                    Add(Info(player), "Win", 1);
                    break;
                case "arena/FreeFight":
                    // The free list's opponent, else another player the stand-in holds (a friend's or a player's info fight).
                    rival = ((JsonArray)Own(player, "arena/GetCompetitors")["data"]["Competitors"]).FirstOrDefault(c => c["Uid"].ToString() == form["Competitor"]);
                    Player held = m_dictPlayers.Values.FirstOrDefault(p => p.Uid == form["Competitor"]);
                    if (rival == null && held == null)
                        return Fail("No such opponent.");
                    if (rival != null && Cooldown(player, "free") > 0)
                        return Fail("The free battle is cooling down.");
                    if (rival != null)
                        Cooldown(player, "free", 600);
                    answer = rival != null ? Rival(player, "arena/FreeFight", rival["Uid"], rival["NickName"], rival["Level"], rival["DEFCardIds"].ToString())
                        : FightDefender(FightRecord(Load("arena/FreeFight"), player.Uid, player.NickName, Info(player)["Level"].ToString()), held.Uid, held.NickName, Info(held)["Level"].ToString());
                    if (rival != null)
                        KeepFight(answer, "free", 0, rival);
                    // A won fight against a row that carries a chip (sent without NoChip) wins it: a magic fragment of the free battles' kind.
                    if (rival != null && (bool)rival["Chip"] && !form.ContainsKey("NoChip") && Number(answer["data"]["Win"]) == 1)
                    {
                        answer["data"]["ExtData"]["Award"]["Chip"] = WinChip(player, "1");
                        rival["Chip"] = false;
                    }
                    if (Number(answer["data"]["Win"]) == 1)
                        DailyTaskStep(player, "FreeFight");
                    player.Own["arena/FreeFightManual"] = (JsonObject)answer.DeepClone();
                    break;
                case "seasonArena/RankFight":
                    JsonObject home = (JsonObject)Own(player, "seasonArena/GetHomePage")["data"];
                    rival = ((JsonArray)home["Competitors"]).FirstOrDefault(c => c["Rank"].ToString() == form["CompetitorRank"]);
                    if (rival == null)
                        return Fail("No such opponent.");
                    if (Number(home["UserRank"]["RankTimes"]) <= 0)
                        return Fail("No season fights left today.");
                    Add(home["UserRank"], "RankTimes", -1);
                    Add(home["UserRank"], "RankPoints", 20);
                    Add(rival, "RankPoints", -20);
                    Cooldown(player, "season", 600);
                    answer = Rival(player, "seasonArena/RankFight", rival["Uid"], rival["NickName"], rival["Level"], rival["DEFCardIds"].ToString());
                    KeepFight(answer, "season", Overtake((JsonObject)home["UserRank"], rival), rival);
                    break;
                case "arenaking/Fight":
                case "arenaking/FightRevenge":
                    JsonObject king = (JsonObject)Own(player, "arenaking/GetOpponent")["data"]["UserFightInfo"];
                    IEnumerable<JsonNode> rivals = op == "Fight" ? ((JsonObject)Own(player, "arenaking/GetOpponent")["data"]["Opponents"]).Select(o => o.Value)
                        : (JsonArray)Own(player, "arenaking/RevengeList")["data"];
                    rival = rivals.FirstOrDefault(o => o["Opponent"].ToString() == form["Opponent"]);
                    if (rival == null)
                        return Fail("No such opponent.");
                    if (Number(king["FightCount"]) <= 0)
                        return Fail("No fights left. Buy more with gems.");
                    answer = Rival(player, "arenaking/" + op, rival["OUid"] ?? rival["Opponent"], rival["NickName"], rival["Level"]);
                    Add(king, "FightCount", -1);
                    Add(king, "Win", 1);
                    Add(king, "Score", Number(answer["data"]["ExtData"]["Award"]["attackPoint"]));
                    KeepFight(answer, "arenaking", Number(answer["data"]["ExtData"]["Award"]["attackPoint"]), rival);
                    if (op == "FightRevenge")
                        rival["IsWin"] = "1";
                    else
                        Overtake(king, rival);
                    break;
                case "boss/Fight":
                    if (Cooldown(player, "boss") > 0)
                        return new JsonObject { ["status"] = 0, ["type"] = 7, ["message"] = "The boss fight is cooling down." }.ToJsonString();
                    m_setBossJoined.Add(player.Uid);
                    return Ok(new JsonObject { ["CanFightTime"] = Cooldown(player, "boss", 60).ToString() });
                case "boss/GetStatus":
                    return Ok(new JsonObject { ["Status"] = m_setBossJoined.Contains(player.Uid) ? "2" : "0" });
                case "boss/GetFightData":
                    if (!m_setBossJoined.Remove(player.Uid))
                        return Fail("Join the boss fight first.");
                    JsonObject boss = (JsonObject)Own(player, "boss/GetBoss")["data"];
                    answer = Rival(player, "boss/GetFightData", "boss", null, null);
                    JsonNode award = answer["data"]["ExtData"]["Award"];
                    boss["Boss"]["BossCurrentHp"] = Math.Max(0, Number(boss["Boss"]["BossCurrentHp"]) - Number(award["Honor"]) * 100).ToString();
                    Add(boss, "MyHonor", Number(award["Honor"]));
                    break;
                case "arena/ThievesFight":
                case "arena/GetThievesInfo":
                case "arena/AwardThieves":
                    JsonNode thief = ((JsonArray)Own(player, "arena/GetThieves")["data"]["Thieves"]).FirstOrDefault(t => t["UserThievesId"].ToString() == form["UserThievesId"]);
                    if (thief == null)
                        return Fail("This thief is gone.");
                    if (op == "AwardThieves" && Number(thief["HPCurrent"]) > 0)
                        return Fail("The thief is not caught yet.");
                    if (op != "ThievesFight")
                        return Ok(new JsonObject { ["ThievesInfo"] = thief.DeepClone(), ["Countdown"] = Cooldown(player, "thief").ToString() });
                    if (Number(thief["HPCurrent"]) <= 0)
                        return Fail("This thief is caught already.");
                    if (Cooldown(player, "thief") > 0)
                        return Fail("The thief hunt is cooling down.");
                    Cooldown(player, "thief", 600);
                    // A thief left with HP wins: the fight plays the lost battle, with the thief fight's awards.
                    thief["HPCurrent"] = Math.Max(0, Number(thief["HPCurrent"]) - 2000).ToString();
                    bool caught = Number(thief["HPCurrent"]) == 0;
                    answer = Rival(player, caught ? "arena/ThievesFight" : "mapstage/EditUserMapStages_lost", thief["UserThievesId"],
                        thief["Type"].ToString() == "1" ? "Mystic thief" : "Elite thief", thief["ThievesId"]);
                    answer["data"]["ExtData"] = Load("arena/ThievesFight")["data"]["ExtData"].DeepClone();
                    foreach (string who in new[] { "LastAttacker", "MaxAttack" })
                    {
                        thief[who + "Uid"] = player.Uid;
                        thief[who + "Name"] = player.NickName;
                    }
                    if (caught)
                    {
                        thief["Status"] = "2";
                        DailyTaskStep(player, "Thief");
                        // The thief hunt activity counts the thieves beaten: elite ones (Type 2) on its elite side, the others on its normal side.
                        bool elite = thief["Type"].ToString() == "2";
                        string count = elite ? "Elite_fightNum" : "Normal_fightNum";
                        JsonNode hunt = Own(player, "thieve/ActThive")["info"]["Award"]?[elite ? "elite" : "normal"];
                        if (hunt != null)
                            hunt[count] = Number(hunt[count]) + 1;
                    }
                    break;
                default:
                    return null;
            }
            PayFight(player, answer);
            return answer.ToJsonString();
        }

        /// <summary>A fight's award paid to the player: its coins, its exp (AddExp); the answer's User is the player's level and exp after it.</summary>
        void PayFight(Player player, JsonNode answer)
        {
            if (answer["data"]["ExtData"]["Award"]["Coins"] is JsonNode coins)
                Add(Info(player), "Coins", Number(coins));
            if (answer["data"]["ExtData"]["Award"]["Exp"] is JsonNode exp)
                AddExp(Info(player), Number(exp));
            if (answer["data"]["ExtData"]["User"] != null)
                answer["data"]["ExtData"]["User"] = LevelInfo(Info(player));
        }

        /// <summary>A won fight against a better-ranked opponent: the two ranks change places. The ranks the player went up.</summary>
        static int Overtake(JsonObject mine, JsonNode rival)
        {
            string rank = mine["Rank"].ToString();
            if (Number(rival["Rank"]) >= Number(rank))
                return 0;
            mine["Rank"] = rival["Rank"].ToString();
            rival["Rank"] = rank;
            return Number(rank) - Number(mine["Rank"]);
        }

        /// <summary>
        /// A fight's battle record: the player's deck in use against the named opponent (the file's own opponent where none is named),
        /// with the opponent's cards ("CardId&amp;Level" joined by "_"), else the file's.
        /// </summary>
        JsonObject Rival(Player player, string file, JsonNode uid, JsonNode name, JsonNode level, string cards = null)
        {
            JsonObject answer = FightRecord(Load(file), player.Uid, player.NickName, Info(player)["Level"].ToString());
            JsonNode defender = answer["data"]["DefendPlayer"];
            // A player the stand-in holds fights with its own deck in use.
            if (PlayerOf(uid.ToString()) == null)
                cards ??= string.Join("_", ((JsonArray)defender["Cards"]).Select(c => c["CardId"] + "&" + c["Level"]));
            return FightDefender(answer, uid.ToString(), (name ?? defender["NickName"]).ToString(), (level ?? defender["Level"]).ToString(), cards);
        }

        /// <summary>
        /// A stage sweep's answer: every second sweep of a player meets a thief (a new one of the thief data's kinds in turn, at full HP,
        /// found by the player), who joins the player's thief list and opens the thief's window.
        /// </summary>
        JsonObject ThiefMet(Player player, JsonObject data)
        {
            m_dictSweeps[player.Uid] = m_dictSweeps.TryGetValue(player.Uid, out int sweeps) ? sweeps + 1 : 1;
            if (m_dictSweeps[player.Uid] % 2 != 0)
                return data;
            JsonArray kinds = (JsonArray)Load("arena/GetThieves_found")["data"]["Thieves"];
            JsonNode thief = kinds[m_dictSweeps[player.Uid] / 2 % kinds.Count].DeepClone();
            thief["UserThievesId"] = (60000 + m_n32NextId++).ToString();
            thief["Uid"] = player.Uid;
            thief["NickName"] = player.NickName;
            thief["HPCurrent"] = thief["HPCount"].ToString();
            ((JsonArray)Own(player, "arena/GetThieves")["data"]["Thieves"]).Add(thief);
            data["ThievesInfo"] = thief.DeepClone();
            data["Countdown"] = Cooldown(player, "thief").ToString();
            return data;
        }
    }
}
