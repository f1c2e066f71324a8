// Part of the game-server stand-in (not rebuilt): player info, mail, friends, legion and rank lists of the social jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>The gift code the stand-in knows; it gives 1000 coins.</summary>
        public const string GiftCode = "WELCOME";

        /// <summary>The players of data/friend/Players.json are added on the first social operation.</summary>
        bool m_bOthersAdded;

        /// <summary>
        /// A chat line from a player the stand-in holds (no chat connection of its own): to the world
        /// channel when toUid is null, else privately to that player.
        /// </summary>
        public void Chat(string fromUid, string toUid, string content)
        {
            string name;
            lock (m_objLock)
                name = m_dictPlayers.Values.First(p => p.Uid == fromUid).NickName;
            m_objChat.Say(toUid == null ? 2 : 1, fromUid, name, toUid ?? "chat_world", content);
        }

        /// <summary>The name of a player the stand-in holds, for the chat stand-in's answer from a player who is not connected.</summary>
        string HeldName(string uid)
        {
            lock (m_objLock)
                return m_dictPlayers.Values.FirstOrDefault(p => p.Uid == uid)?.NickName;
        }

        /// <summary>Answers the social jobs' operations that change or depend on a player; null for the others.</summary>
        string HandleSocial(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            if (!m_bOthersAdded)
            {
                m_bOthersAdded = true;
                foreach (JsonNode other in Load("friend/Players")["data"].AsArray())
                    if (!m_dictPlayers.Values.Any(p => p.Uid == other["Uid"].ToString()))
                    {
                        AddPlayer(other["Uid"].ToString(), other["NickName"].ToString());
                        Player held = m_dictPlayers[other["Uid"].ToString()];
                        ToLevel(Info(held), Number(other["Level"]));
                        // A player whom rank lists show has the face they show, and the deck in use that its rows or fights show (Cards).
                        held.Sex = (string)other["Sex"] ?? held.Sex;
                        Info(held)["Avatar"] = (string)other["Avatar"] ?? Info(held)["Avatar"].ToString();
                        if (other["Cards"] != null)
                            HoldDeck(held, other["Cards"].ToString());
                    }
            }
            if (op == "GetLevelRank")
                return LevelRank(player);
            if (op == "GetArenaRank")
                return ArenaRankList(player, form);
            if (folder == "ranks" && op != "Default" && Load("ranks/" + op) is JsonObject ranks)
            {
                ranks["data"]["UserRank"]["NickName"] = player.NickName;
                return ranks.ToJsonString();
            }
            switch (folder + "/" + op)
            {
                case "peruser/GetUserInfo":
                    return PlayerInfoOf(player, form);
                case "user/ChangeNick":
                    return ChangeNick(player, form);
                case "user/TryChangeNick":
                    // A name the sensitive-word list refuses counts as one of the day's tries.
                    JsonNode tries = Own(player, "user/GetChangeNickCash")["data"];
                    Add(tries, "TryChangeByDay", 1);
                    return Ok(new JsonObject { ["MaxTryTimes"] = tries["MaxTryTimes"].ToString(), ["TryChangeByDay"] = tries["TryChangeByDay"].ToString() });
                case "peruser/SelectCard":
                    return SelectDisplayCards(player, form);
                case "user/SetGlory":
                    // The player's info shows the title's name (defaultGlory); the client sends its key.
                    form.TryGetValue("glory", out string glory);
                    JsonNode title = Load("user/GetGlory")["data"].AsArray().FirstOrDefault(g => g["Glory"].ToString() == glory);
                    if (title == null)
                        return Fail("No such title");
                    Info(player)["UserGlory"]["defaultGlory"] = title["GloryName"].ToString();
                    return Ok(new JsonObject());
                case "user/EditAvatar":
                    form.TryGetValue("Avatar", out string avatar);
                    Info(player)["Avatar"] = avatar ?? "0";
                    return Ok(new JsonObject());
                case "activityCode/GetActiveCodeReward":
                    form.TryGetValue("Gscode", out string code);
                    if (code != GiftCode)
                        return Ok(new JsonObject { ["errorcode"] = "20" });
                    AddCoins(player, 1000);
                    return Ok(new JsonObject { ["errorcode"] = "0", ["Coins"] = "1000" });
                case "Sensitive/GetMinGanCi":
                    // A client that already holds the word list (it sends back its md5, as JSON) gets "unchanged", so its chat is not held up.
                    JsonObject words = Load("Sensitive/GetMinGanCi");
                    form.TryGetValue("key_md5", out string md5);
                    if (md5 == words["data"]["WordInfo"]["md5"].ToJsonString())
                        return Ok(new JsonObject { ["Type"] = "1", ["WordInfo"] = "False" });
                    return null;
                case "ticket/SetTicket":
                    // A letter to the game's staff from the mail window: taken when it says something.
                    form.TryGetValue("Content", out string letter);
                    return string.IsNullOrWhiteSpace(letter) ? Fail("Write your message first.") : Ok(new JsonObject());
                case "ticket/ReadTicket":
                case "ticket/DelTicket":
                    return Ticket(player, op == "DelTicket", form);
                case "legion/Create":
                    form.TryGetValue("Name", out string legion);
                    if ((legion ?? "").Trim().Length < 2)
                        return Fail("The legion name is too short.");
                    if (long.Parse(Info(player)["Cash"].ToString()) < long.Parse(Load("legion/GetSetting")["data"]["create_legion_cash"].ToString()))
                        return Fail("Not enough gems to create a legion.");
                    return CreateLegion(player, legion.Trim());
                case "legion/Handle":
                    Player applicant = Other(form, "ApplyUid");
                    var applys = (JsonArray)Own(player, "legion/ApplyList")["data"]["Applys"];
                    if (applicant == null || !Has(applys, applicant.Uid))
                        return Fail("No such application");
                    Remove(applys, applicant.Uid);
                    if (form.TryGetValue("Type", out string handle) && handle == "1")
                        AddMember(player, applicant, "5");
                    return Ok(new JsonObject());
                case "legion/Apply":
                case "legion/Buy":
                case "legion/Shop":
                case "legion/ClearBuyTime":
                case "legion/Donate":
                case "legion/Resources":
                case "legion/Exit":
                case "legion/Slogan":
                case "legion/Emblem":
                case "legion/UpEmblem":
                case "legion/Transfer":
                case "legion/Out":
                case "legion/ApplyDuty":
                case "legion/Resign":
                case "legion/Search":
                    return Legion(player, op, form);
                case "friend/Apply":
                    return ApplyFriend(player, Other(form, "FUid"));
                case "friend/DisposeFriendApply":
                    return DisposeFriendApply(player, Other(form, "ApplyUid"), form.TryGetValue("type", out string type) && type == "agree");
                case "friend/DelFriend":
                    Player friend = Other(form, "FUid");
                    if (friend == null)
                        return Fail("No such player");
                    Remove(Friends(player), friend.Uid);
                    Remove(Friends(friend), player.Uid);
                    return Ok(new JsonObject());
                case "friend/Search":
                    form.TryGetValue("NickName", out string name);
                    return Ok(new JsonObject { ["Friends"] = Rows(m_dictPlayers.Values.Where(p => p != player && p.NickName.Length > 0 && p.NickName.Contains(name ?? "", StringComparison.OrdinalIgnoreCase))) });
                case "friend/GetAddFriends":
                    return Ok(new JsonObject { ["AddFriends"] = Rows(m_dictPlayers.Values.Where(p => p != player && p.NickName.Length > 0 && !Has(Friends(player), p.Uid))) });
                case "friend/Shield":
                    form.TryGetValue("Uids", out string uids);
                    var shielded = (uids ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries);
                    return Ok(new JsonObject { ["Friends"] = Rows(m_dictPlayers.Values.Where(p => shielded.Contains(p.Uid))) });
                case "legionattack/info":
                    return LegionBattleInfo(player);
                case "legionattack/baoming":
                    form.TryGetValue("Id", out string mapId);
                    form.TryGetValue("Coins", out string bid);
                    if (!long.TryParse(bid, out long coins) || coins <= 0 || coins > long.Parse(Info(player)["Coins"].ToString()))
                        return Fail("Not enough coins for this sign-up.");
                    AddCoins(player, -coins);
                    var uinfo = (JsonObject)Own(player, "legionattack/info")["data"]["uinfo"];
                    uinfo["IsBaoming"] = true;
                    uinfo["MapId"] = mapId;
                    Own(player, "legionattack/bmlist")["data"].AsArray().Add(new JsonObject { ["LegionId"] = Own(player, "legion/GetUserLegion")["data"]["LegionId"].ToString(), ["LegionName"] = Own(player, "legion/GetUserLegion")["data"]["LegionName"].ToString() });
                    return Ok(new JsonObject());
                case "legionattack/GetFightRecords":
                    // A nickname keeps the fights that player took part in; an empty one keeps all.
                    form.TryGetValue("NickName", out string fighter);
                    JsonObject records = Load("legionattack/GetFightRecords");
                    var fights = records["data"]["legionFightInfo"].AsArray();
                    foreach (JsonNode fight in fights.Where(f => !string.IsNullOrEmpty(fighter) && f["attackNickName"].ToString() != fighter && f["defendNickName"].ToString() != fighter).ToList())
                        fights.Remove(fight);
                    return records.ToJsonString();
                case "user/GetUserinfo":
                    // Each player has an invite code of its own, which the friend list's invite window shows.
                    if (Info(player)["InviteCode"].ToString() == "")
                        Info(player)["InviteCode"] = "F" + player.Uid;
                    return null;
                case "legionattack/FightBattle":
                    return LegionFightBattle();
                case "arena/FreeFight":
                    // A fight with a player the stand-in holds (a friend's, a rank entry's): the record names that player; the arena's own opponents are the arena's.
                    Player rival = Other(form, "Competitor");
                    if (rival == null || rival == player || Has((JsonArray)Own(player, "arena/GetCompetitors")["data"]["Competitors"], rival.Uid))
                        return null;
                    JsonObject friendFight = FightDefender(FightRecord(Load("arena/FreeFight"), player.Uid, player.NickName, Info(player)["Level"].ToString()), rival.Uid, rival.NickName, Info(rival)["Level"].ToString());
                    PayFight(player, friendFight);
                    return friendFight.ToJsonString();
                case "fenergy/SendFEnergy":
                case "fenergy/GetFEnergy":
                    form.TryGetValue("Fid", out string fid);
                    JsonNode row = Friends(player).FirstOrDefault(r => r["Uid"].ToString() == fid);
                    if (row == null)
                        return Fail("No such friend");
                    row[op == "SendFEnergy" ? "FEnergySend" : "FEnergySurplus"] = 0;
                    if (op == "GetFEnergy")
                        Info(player)["Energy"] = (int.Parse(Info(player)["Energy"].ToString()) + 1).ToString();
                    return Ok(new JsonObject());
            }
            return null;
        }

        /// <summary>The player founds a legion and heads it: the gems are taken, the player's legion and the list's MyLegion/MyInfo are set.</summary>
        string CreateLegion(Player player, string name)
        {
            JsonObject info = Info(player);
            info["Cash"] = (long.Parse(info["Cash"].ToString()) - long.Parse(Load("legion/GetSetting")["data"]["create_legion_cash"].ToString())).ToString();
            var legion = (JsonObject)Own(player, "legion/GetUserLegion")["data"];
            legion["LegionId"] = 2;
            legion["LegionName"] = name;
            legion["Duty"] = 1;
            var list = (JsonObject)Own(player, "legion/GetLegions")["data"];
            var mine = new JsonObject
            {
                ["LegionId"] = "2", ["Name"] = name, ["HeadName"] = player.NickName, ["HeadLevel"] = info["Level"].ToString(), ["LegionLevel"] = "1",
                ["MemberCount"] = "1/20", ["Contribute1"] = "0", ["Resources"] = "0", ["Slogan"] = "", ["Emblem"] = "1", ["EmblemLevel"] = "1",
            };
            ((JsonArray)list["LegionInfos"]).Add(mine.DeepClone());
            list["Count"] = ((JsonArray)list["LegionInfos"]).Count.ToString();
            list["MyLegion"] = mine;
            list["MyInfo"] = new JsonObject { ["Duty"] = "1", ["Honor"] = "0", ["Contribute"] = "0" };
            AddMember(player, player, "1");
            return Ok(new JsonObject());
        }

        /// <summary>
        /// The legion's own operations: an application goes to the head's list (Bob heads Iron Wolves); the shop sells a card for
        /// its honour price (the card's Glory) and then cools down; a donation of gems or coins raises a technology (or the funds)
        /// and gives honour and contribution at GetSetting's scales; the head sets the slogan and badge, hands over or puts out a
        /// member; a member asks for the next duty up or resigns to the lowest; leaving empties the player's legion.
        /// </summary>
        string Legion(Player player, string op, Dictionary<string, string> form)
        {
            JsonNode setting = Load("legion/GetSetting")["data"];
            var list = (JsonObject)Own(player, "legion/GetLegions")["data"];
            var mine = list["MyLegion"] as JsonObject;
            var me = list["MyInfo"] as JsonObject;
            var shop = (JsonObject)Own(player, "legion/Shop")["data"];
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int cooling = (int)Math.Max(0, (shop["BuyUntil"] == null ? 0 : (long)shop["BuyUntil"]) - now);
            form.TryGetValue("Coins", out string coinText);
            int.TryParse(coinText, out int coins);
            if (op == "Search")
            {
                form.TryGetValue("KeyWord", out string key);
                return Ok(new JsonObject { ["LegionInfos"] = new JsonArray(list["LegionInfos"].AsArray().Where(l => l["Name"].ToString().Contains(key ?? "", StringComparison.OrdinalIgnoreCase)).Select(l => l.DeepClone()).ToArray()) });
            }
            if (op == "Apply")
            {
                form.TryGetValue("LegionId", out string legionId);
                JsonNode legion = list["LegionInfos"].AsArray().FirstOrDefault(l => l["LegionId"].ToString() == legionId);
                Player head = legion == null ? null : m_dictPlayers.Values.FirstOrDefault(p => p.NickName == legion["HeadName"].ToString());
                if (head == null || head == player)
                    return Fail("No such legion");
                var applys = (JsonArray)Own(head, "legion/ApplyList")["data"]["Applys"];
                if (Has(applys, player.Uid))
                    return Fail("You have applied to this legion already.");
                JsonObject row = Row(player);
                row["LastLoginDate"] = "2026-01-01 00:00:00";
                applys.Add(row);
                return Ok(new JsonObject());
            }
            if (mine == null || mine.Count == 0)
                return Fail("You are not in a legion.");
            var members = (JsonArray)Own(player, "legion/GetMember")["data"]["Members"];
            var userLegion = (JsonObject)Own(player, "legion/GetUserLegion")["data"];
            string duty = me["Duty"].ToString();
            Player member = Other(form, op == "Transfer" ? "TransferUid" : "OutUid");
            if ((op == "Slogan" || op == "Emblem" || op == "UpEmblem" || op == "Transfer" || op == "Out") && duty != "1")
                return Fail("Only the head of the legion can do that.");
            if ((op == "Transfer" || op == "Out") && (member == null || member == player || !Has(members, member.Uid)))
                return Fail("No such member");
            switch (op)
            {
                case "Shop":
                    var answer = (JsonObject)shop.DeepClone();
                    answer["BuyTime"] = cooling.ToString();
                    answer.Remove("BuyUntil");
                    return Ok(answer);
                case "Buy":
                    form.TryGetValue("CardId", out string cardId);
                    if (!shop["CardIds"].AsArray().Any(c => c.ToString() == cardId))
                        return Fail("No such card in the shop");
                    if (cooling > 0)
                        return Fail("The legion shop is cooling down.");
                    if (!Spend(me, "Honor", Number(BaseCard(cardId)["Glory"])))
                        return Fail("Not enough honour.");
                    AddCard(player, cardId);
                    shop["BuyUntil"] = now + Number(setting["shop_clear_user_cd_add"]) * 60;
                    return Ok(new JsonObject { ["BuyTime"] = (Number(setting["shop_clear_user_cd_add"]) * 60).ToString(), ["Honor"] = me["Honor"].ToString() });
                case "ClearBuyTime":
                    // The client's price: each started block of shop_clear_user_cd_time minutes costs shop_clear_user_cd_cash gems.
                    int minutes = (cooling + 59) / 60, block = Number(setting["shop_clear_user_cd_time"]);
                    int cash = (minutes + block - 1) / block * Number(setting["shop_clear_user_cd_cash"]);
                    if (cooling == 0)
                        return Fail("The legion shop is not cooling down.");
                    if (!Spend(Info(player), "Cash", cash))
                        return Fail("Not enough gems.");
                    shop["BuyUntil"] = now;
                    return Ok(new JsonObject { ["Cash"] = cash.ToString() });
                case "Donate":
                case "Resources":
                    form.TryGetValue("Type", out string type);
                    int gems = type == "1" ? 100 : type == "2" ? 20 : 0;
                    if (gems == 0 && (coins <= 0 || coins > Number(setting["conis_contribute_limit"])))
                        return Fail("That many coins cannot be donated.");
                    if (!Spend(Info(player), gems > 0 ? "Cash" : "Coins", gems > 0 ? gems : coins))
                        return Fail(gems > 0 ? "Not enough gems." : "Not enough coins.");
                    int honour = gems > 0 ? gems * Number(setting["honor_scale_cash"]) : coins / Number(setting["honor_scale_coins"]);
                    int contribute = gems > 0 ? gems * Number(setting["contribute_scale_cash"]) : coins / Number(setting["contribute_scale_coins"]);
                    Add(me, "Honor", honour);
                    Add(me, "Contribute", contribute);
                    Add(mine, "Contribute1", contribute);
                    if (op == "Resources")
                        Add(mine, "Resources", coins);
                    else
                    {
                        form.TryGetValue("TechType", out string techType);
                        JsonNode tech = Own(player, "legion/GetTech")["data"]["Techs"][techType ?? ""];
                        if (tech == null)
                            return Fail("No such technology");
                        // Progress "done/100": each full hundred raises the technology a level.
                        int done = int.Parse(tech["Progress"].ToString().Split('/')[0]) + contribute;
                        Add(tech, "Level", done / 100);
                        tech["Progress"] = done % 100 + "/100";
                    }
                    return Ok(new JsonObject { ["Honor"] = me["Honor"].ToString() });
                case "Slogan":
                    form.TryGetValue("Slogan", out string slogan);
                    mine["Slogan"] = slogan ?? "";
                    break;
                case "Emblem":
                    form.TryGetValue("Emblem", out string emblem);
                    mine["Emblem"] = emblem ?? "1";
                    break;
                case "UpEmblem":
                    JsonNode step = setting["Emblem"][mine["EmblemLevel"].ToString()];
                    if (step == null)
                        return Fail("The badge is at its top level.");
                    if (members.Count < Number(step["Member"]) || Number(mine["Contribute1"]) < Number(step["Contribute"]) || Number(me["Honor"]) < Number(step["Honor"]))
                        return Fail("The legion does not meet the badge's requirements yet.");
                    if (!Spend(Info(player), "Cash", Number(step["Cash"])))
                        return Fail("Not enough gems.");
                    Add(mine, "EmblemLevel", 1);
                    list["LegionInfos"].AsArray().First(l => l["LegionId"].ToString() == mine["LegionId"].ToString())["EmblemLevel"] = mine["EmblemLevel"].ToString();
                    return Ok(new JsonObject { ["Cash"] = step["Cash"].ToString() });
                case "Transfer":
                    members.First(m => m["Uid"].ToString() == member.Uid)["Duty"] = "1";
                    duty = "2";
                    mine["HeadName"] = member.NickName;
                    break;
                case "Out":
                    Remove(members, member.Uid);
                    break;
                case "ApplyDuty":
                    if (int.Parse(duty) <= 2)
                        return Fail("Only the head can hand over the legion.");
                    duty = (int.Parse(duty) - 1).ToString();
                    break;
                case "Resign":
                    duty = "5";
                    break;
                case "Exit":
                    list["MyLegion"] = new JsonObject();
                    list["MyInfo"] = new JsonObject();
                    if (members.Count == 1)
                        list["LegionInfos"].AsArray().Remove(list["LegionInfos"].AsArray().First(l => l["LegionId"].ToString() == mine["LegionId"].ToString()));
                    list["Count"] = list["LegionInfos"].AsArray().Count.ToString();
                    members.Clear();
                    userLegion["LegionId"] = 0;
                    userLegion["LegionName"] = "";
                    userLegion["Duty"] = 0;
                    return Ok(new JsonObject());
            }
            me["Duty"] = duty;
            userLegion["Duty"] = int.Parse(duty);
            if (members.FirstOrDefault(m => m["Uid"].ToString() == player.Uid) is JsonNode self)
                self["Duty"] = duty;
            mine["MemberCount"] = members.Count + "/20";
            JsonNode listed = list["LegionInfos"].AsArray().FirstOrDefault(l => l["LegionId"].ToString() == mine["LegionId"].ToString());
            if (listed != null)
                foreach (string key in new[] { "Slogan", "Emblem", "HeadName", "MemberCount" })
                    listed[key] = mine[key].ToString();
            return Ok(new JsonObject());
        }

        /// <summary>The level rank of every player the stand-in holds, highest level first (the earlier one first on a tie); UserRank is the player's own row.</summary>
        string LevelRank(Player player)
        {
            var rows = new JsonArray();
            JsonNode mine = null;
            foreach (Player p in ByLevel())
            {
                var row = new JsonObject { ["Uid"] = p.Uid, ["NickName"] = p.NickName, ["Rank"] = (rows.Count + 1).ToString(), ["Score"] = Info(p)["Level"].ToString(), ["Avatar"] = Info(p)["Avatar"].ToString(), ["Sex"] = p.Sex };
                if (p == player)
                    mine = row.DeepClone();
                rows.Add(row);
            }
            return Ok(new JsonObject { ["RankList"] = rows, ["UserRank"] = mine });
        }

        /// <summary>The arena tab of the rank lists: the arena's ranks as the rank fights keep them, a player's score its level; UserRank is the player's own row.</summary>
        string ArenaRankList(Player player, Dictionary<string, string> form)
        {
            List<JsonNode> ranks = ArenaRanks(player);
            JsonObject ArenaRow(JsonNode r) => new JsonObject { ["Uid"] = r["Uid"].ToString(), ["NickName"] = r["NickName"].ToString(), ["Rank"] = r["Rank"].ToString(), ["Score"] = r["Level"].ToString(), ["Avatar"] = r["Avatar"].ToString(), ["Sex"] = r["Sex"].ToString() };
            return Ok(new JsonObject { ["RankList"] = new JsonArray(Paged(ranks, form).Select(r => (JsonNode)ArenaRow(r)).ToArray()), ["UserRank"] = ArenaRow(ranks.First(r => r["Uid"].ToString() == player.Uid)) });
        }

        /// <summary>
        /// The arena's ranks as the rank fights keep them, best first: the ranked players of data/arena/GetRank.json, and the player's
        /// rank battle opponents and the player at the ranks their fights left them.
        /// </summary>
        List<JsonNode> ArenaRanks(Player player)
        {
            JsonObject battle = (JsonObject)Own(player, "arena/GetRankCompetitors")["data"];
            var opponents = (JsonArray)battle["Competitors"];
            JsonObject info = Info(player);
            var me = new JsonObject
            {
                ["Uid"] = player.Uid, ["NickName"] = player.NickName, ["Level"] = info["Level"].ToString(), ["Win"] = info["Win"].ToString(), ["Lose"] = info["Lose"].ToString(),
                ["Rank"] = battle["Rank"].ToString(), ["Avatar"] = info["Avatar"].ToString(), ["Sex"] = player.Sex,
            };
            return ((JsonArray)Load("arena/GetRank")["data"]["Competitors"]).Where(r => !Has(opponents, r["Uid"].ToString())).Concat(opponents).Append(me)
                .OrderBy(r => Number(r["Rank"])).Select(r => r.DeepClone()).ToList();
        }

        /// <summary>The rows of a rank list that a request asks for: from rank StartRank on, Amount of them.</summary>
        static IEnumerable<JsonNode> Paged(IEnumerable<JsonNode> rows, Dictionary<string, string> form)
        {
            int first = form.TryGetValue("StartRank", out string start) ? int.Parse(start) : 1;
            int amount = form.TryGetValue("Amount", out string count) ? int.Parse(count) : 50;
            return rows.Where(r => Number(r["Rank"]) >= first).Take(amount);
        }

        /// <summary>A held player's deck in use as the rows that list it show it: cards "CardId&amp;Level" joined by "_", added to its own cards.</summary>
        void HoldDeck(Player held, string list)
        {
            JsonObject group = Group(held, Info(held)["DefaultGroupId"].ToString());
            var deck = new JsonArray();
            foreach (string[] card in list.Split('_').Select(c => c.Split('&')))
            {
                JsonObject row = AddCard(held, card[0]);
                row["Level"] = card[1];
                deck.Add(row.DeepClone());
            }
            group["Cards"] = deck;
            group["UserCardIds"] = string.Join("_", deck.Select(c => c["UserCardId"].ToString()));
        }

        /// <summary>The players the level rank lists, highest level first (the earlier one first on a tie).</summary>
        List<Player> ByLevel()
        {
            return m_dictPlayers.Values.Where(p => p.NickName.Length > 0).OrderByDescending(p => Number(Info(p)["Level"])).ToList();
        }

        /// <summary>A member of the player's legion as its member list shows one (duty 1 heads it).</summary>
        void AddMember(Player player, Player member, string duty)
        {
            JsonObject row = Row(member);
            row["Duty"] = duty;
            row["Contribute"] = "0";
            row["JoinTime"] = "2026-01-01 00:00:00";
            row["LastLoginDate"] = "2026-01-01 00:00:00";
            var members = (JsonArray)Own(player, "legion/GetMember")["data"]["Members"];
            members.Add(row);
            Own(player, "legion/GetLegions")["data"]["MyLegion"]["MemberCount"] = members.Count + "/20";
        }

        /// <summary>Reading a mail marks it read and gives its attachment (coins, gems, energy); deleting removes it.</summary>
        string Ticket(Player player, bool delete, Dictionary<string, string> form)
        {
            form.TryGetValue("TicketPostId", out string id);
            var mails = (JsonArray)Own(player, "ticket/GetTicket")["data"];
            JsonNode mail = mails.FirstOrDefault(m => m["TicketPostId"].ToString() == id);
            if (mail == null)
                return Fail("No such mail");
            if (delete)
            {
                mails.Remove(mail);
                return Ok(new JsonObject());
            }
            if (mail["Status"].ToString() == "0")
            {
                mail["Status"] = "1";
                JsonObject info = Info(player);
                foreach (JsonNode award in JsonNode.Parse(mail["Award"].ToString()).AsArray())
                {
                    string key = award["AwardType"].ToString() switch { "1" => "Coins", "2" => "Cash", "6" => "Energy", _ => null };
                    if (key != null)
                        info[key] = (long.Parse(info[key].ToString()) + long.Parse(award["AwardValue"].ToString())).ToString();
                }
            }
            return Ok(new JsonObject());
        }

        string ApplyFriend(Player player, Player target)
        {
            if (target == null || target == player)
                return Fail("No such player");
            if (Has(Friends(player), target.Uid))
                return Fail("You are friends already");
            JsonArray applys = Applys(target);
            if (!Has(applys, player.Uid))
                applys.Add(Row(player));
            Info(target)["FriendApplyNum"] = applys.Count.ToString();
            return Ok(new JsonObject());
        }

        string DisposeFriendApply(Player player, Player applicant, bool agree)
        {
            if (applicant == null || !Has(Applys(player), applicant.Uid))
                return Fail("No such friend request");
            Remove(Applys(player), applicant.Uid);
            Info(player)["FriendApplyNum"] = Applys(player).Count.ToString();
            if (agree && !Has(Friends(player), applicant.Uid))
            {
                Friends(applicant).Add(Row(player));
                Friends(player).Add(Row(applicant));
            }
            return Ok(new JsonObject());
        }

        Player Other(Dictionary<string, string> form, string key)
        {
            form.TryGetValue(key, out string uid);
            return m_dictPlayers.Values.FirstOrDefault(p => p.Uid == uid);
        }

        JsonArray Friends(Player player)
        {
            return (JsonArray)Own(player, "friend/GetFriends")["data"]["Friends"];
        }

        JsonArray Applys(Player player)
        {
            return (JsonArray)Own(player, "friend/GetFriendApplys")["data"]["FriendApplys"];
        }

        static bool Has(JsonArray rows, string uid)
        {
            return rows.Any(r => r["Uid"].ToString() == uid);
        }

        static void Remove(JsonArray rows, string uid)
        {
            JsonNode row = rows.FirstOrDefault(r => r["Uid"].ToString() == uid);
            if (row != null)
                rows.Remove(row);
        }

        JsonArray Rows(IEnumerable<Player> players)
        {
            var rows = new JsonArray();
            foreach (Player p in players)
                rows.Add(Row(p));
            return rows;
        }

        /// <summary>A player as the friend, apply, search and black lists show one.</summary>
        JsonObject Row(Player p)
        {
            JsonObject info = Info(p);
            return new JsonObject
            {
                ["Uid"] = p.Uid, ["NickName"] = p.NickName, ["Sex"] = p.Sex, ["Avatar"] = info["Avatar"].ToString(),
                ["Level"] = info["Level"].ToString(), ["Rank"] = "0", ["Win"] = "0", ["Lose"] = "0", ["Coins"] = info["Coins"].ToString(),
                ["LastLogin"] = "2026-01-01 00:00:00", ["LegionName"] = "", ["FriendNum"] = Friends(p).Count.ToString(), ["FriendNumMax"] = info["FriendNumMax"].ToString(),
                ["FEnergySurplus"] = 1, ["FEnergySend"] = 1,
            };
        }


        void AddCoins(Player player, long coins)
        {
            JsonObject info = Info(player);
            info["Coins"] = (long.Parse(info["Coins"].ToString()) + coins).ToString();
        }

        /// <summary>The legion battle map, with the player's own legion and duty in its uinfo.</summary>
        string LegionBattleInfo(Player player)
        {
            JsonObject answer = Own(player, "legionattack/info");
            JsonNode legion = Own(player, "legion/GetUserLegion")["data"];
            answer["data"]["uinfo"]["LegionId"] = legion["LegionId"].ToString();
            answer["data"]["uinfo"]["Duty"] = legion["Duty"].ToString();
            return answer.ToJsonString();
        }

        /// <summary>The info of the player named by tuid: the caller's own or another player's that the stand-in holds.</summary>
        string PlayerInfoOf(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("tuid", out string tuid);
            Player target = tuid == null || tuid == player.Uid ? player : m_dictPlayers.Values.FirstOrDefault(p => p.Uid == tuid);
            if (target == null)
                return Fail("No such player");
            JsonObject answer = Own(target, "peruser/GetUserInfo");
            var data = (JsonObject)answer["data"];
            JsonObject info = Info(target);
            data["NickName"] = target.NickName;
            data["Sex"] = target.Sex;
            data["Avatar"] = info["Avatar"].ToString();
            data["UserLevel"] = info["Level"].ToString();
            data["UserGlory"]["defaultGlory"] = info["UserGlory"]["defaultGlory"].ToString();
            data["UserRank"] = (ByLevel().IndexOf(target) + 1).ToString();
            // The arena rank and win rate as the arena's ranks show the player (0 for one they don't list).
            JsonNode arena = ArenaRanks(player).FirstOrDefault(r => r["Uid"].ToString() == target.Uid);
            int games = arena == null ? 0 : Number(arena["Win"]) + Number(arena["Lose"]);
            data["ArenaRank"] = arena?["Rank"].ToString() ?? "0";
            data["ArenaRate"] = games == 0 ? "0" : Number(arena["Win"]) * 100 / games + "%";
            return answer.ToJsonString();
        }

        /// <summary>Fills the player's display boxes from Id_Str ("box_userCardId|...", 0 for an empty box).</summary>
        string SelectDisplayCards(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("Id_Str", out string selected);
            JsonArray boxes = Own(player, "peruser/GetUserInfo")["data"]["Boxs"].AsArray();
            JsonArray cards = Own(player, "card/GetUserCards")["data"]["Cards"].AsArray();
            foreach (string pair in (selected ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('_');
                JsonNode box = boxes.FirstOrDefault(b => b["Id"].ToString() == parts[0] && b["Status"].ToString() != "0");
                if (box == null || parts.Length != 2)
                    return Fail("No such box");
                JsonNode card = cards.FirstOrDefault(c => c["UserCardId"].ToString() == parts[1]);
                box["Cards"] = card == null ? new JsonArray() : new JsonArray(card.DeepClone());
            }
            return Ok(new JsonObject());
        }

        string ChangeNick(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("NickName", out string nick);
            nick = (nick ?? "").Trim();
            if (nick.Length == 0 || m_dictPlayers.Values.Any(p => p != player && string.Equals(p.NickName, nick, StringComparison.OrdinalIgnoreCase)))
                return Load("user/EditNickName_refused").ToJsonString();
            player.NickName = nick;
            JsonObject info = Info(player);
            info["Cash"] = (long.Parse(info["Cash"].ToString()) - long.Parse(Load("user/GetChangeNickCash")["data"]["Cash"].ToString())).ToString();
            return Ok(new JsonObject());
        }

        /// <summary>The legion fight of the records (the stand-in holds one) to replay: its attacker against its defender, won as the record says.</summary>
        string LegionFightBattle()
        {
            JsonNode fight = Load("legionattack/GetFightRecords")["data"]["legionFightInfo"][0];
            Player attacker = m_dictPlayers.Values.First(p => p.NickName == fight["attackNickName"].ToString());
            Player defender = m_dictPlayers.Values.First(p => p.NickName == fight["defendNickName"].ToString());
            JsonObject answer = FightDefender(FightRecord(Load(fight["Win"].ToString() == "1" ? "mapstage/EditUserMapStages" : "mapstage/EditUserMapStages_lost"), attacker.Uid, attacker.NickName, Info(attacker)["Level"].ToString()),
                defender.Uid, defender.NickName, Info(defender)["Level"].ToString());
            answer["data"]["BattleId"] = "legion-1";
            return answer.ToJsonString();
        }
    }
}
