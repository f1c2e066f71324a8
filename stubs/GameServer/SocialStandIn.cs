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
                        AddPlayer(other["Uid"].ToString(), other["NickName"].ToString());
            }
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
                        AddMember(player, applicant, "4");
                    return Ok(new JsonObject());
                case "legion/Apply":
                    return Ok(new JsonObject());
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
            JsonObject answer = FightRecord(Load(fight["Win"].ToString() == "1" ? "mapstage/EditUserMapStages" : "mapstage/EditUserMapStages_lost"), attacker.Uid, attacker.NickName, Info(attacker)["Level"].ToString());
            answer["data"]["DefendPlayer"]["Uid"] = defender.Uid;
            answer["data"]["DefendPlayer"]["NickName"] = defender.NickName;
            answer["data"]["DefendPlayer"]["Level"] = Info(defender)["Level"].ToString();
            answer["data"]["BattleId"] = "legion-1";
            return answer.ToJsonString();
        }
    }
}
