// Part of the game-server stand-in (stubs/GameServer): live battles between two players (the chat stand-in relays them; br.php answers the battle record).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>A held player invites the connected player toUid (the last player logged in when null) to a live battle; false when that one is not connected.</summary>
        public bool LiveBattleInvite(string fromUid, string toUid = null)
        {
            lock (m_objLock)
                toUid ??= m_objLastPlayer?.Uid;
            return m_objChat.Invite(fromUid, HeldName(fromUid), toUid);
        }

        /// <summary>The held player accepts or refuses the live-battle invite a client sent it; false when there is none.</summary>
        public bool AnswerLiveBattle(string heldUid, bool accept)
        {
            return m_objChat.AnswerInvite(heldUid, accept);
        }

        /// <summary>The held player says a line in its live battle; false when it is in none.</summary>
        public bool LiveBattleChat(string heldUid, string content)
        {
            return m_objChat.LiveChat(heldUid, content);
        }

        /// <summary>Live-battle messages the clients sent, as (uid, message id, first field; "accept"/"refuse" for a confirm).</summary>
        public IReadOnlyList<(string Uid, ushort Type, string Value)> LiveBattleMessages
        {
            get { return m_objChat.LiveMessages; }
        }

        /// <summary>A live battle's rounds given out so far (one at a time, as each side plays its turn), and how many each side has been sent.</summary>
        class LiveRun
        {
            public int Released = 1;
            public bool Kept;
            public readonly Dictionary<string, int> Served = new Dictionary<string, int>();
        }

        readonly Dictionary<string, LiveRun> m_dictLiveRuns = new Dictionary<string, LiveRun>();

        /// <summary>
        /// br.php, a battle played round by round (the record's rounds, the inviter attacking and moving first): Start (the
        /// invited side, uid1 the inviter, uid2 itself; a new battle once the pair's last has ended) and Info (by battle id) send a side the rounds given out since it was
        /// last sent some, its first time the first round; Start2 is a side's turn played (by hand or by auto control): the next
        /// round is given out; FightInfo (a side joining again) the rounds so far and the current round. Win is the record's
        /// once its last round is out, else 0 (the battle goes on). Null for other operations.
        /// </summary>
        string LiveBattle(string folder, string op, Dictionary<string, string> form, Player player)
        {
            if (folder != "br" || (op != "Start" && op != "Info" && op != "Start2" && op != "FightInfo"))
                return null;
            string battleId;
            if (op == "Start")
                battleId = "live-" + form.GetValueOrDefault("uid1") + "-" + form.GetValueOrDefault("uid2");
            else
                battleId = form.GetValueOrDefault("battleid") ?? "";
            string[] uids = battleId.Split('-');
            if (uids.Length != 3 || uids[0] != "live")
                return Fail("No such battle");
            Player attacker = m_dictPlayers.Values.FirstOrDefault(p => p.Uid == uids[1]);
            Player defender = m_dictPlayers.Values.FirstOrDefault(p => p.Uid == uids[2]);
            if (attacker == null || defender == null)
                return Fail("No such player");
            JsonObject answer = LiveRecord(attacker, defender);
            JsonArray rounds = answer["data"]["Battle"].AsArray();
            if (!m_dictLiveRuns.TryGetValue(battleId, out LiveRun run) || (op == "Start" && run.Kept))
                m_dictLiveRuns[battleId] = run = new LiveRun();
            if (op == "Start2")
            {
                if (run.Released >= rounds.Count || LiveRoundSide(battleId, rounds, run.Released) != player?.Uid)
                    return Fail("It is not your turn.");
                run.Released++;
            }
            if (run.Released == rounds.Count && !run.Kept)
            {
                // The fight records keep the battle once, whole, when its last round is out.
                run.Kept = true;
                m_listFights.Add((DateTimeOffset.UtcNow.ToUnixTimeSeconds(), (JsonObject)answer.DeepClone(), null, 0));
            }
            string uid = player?.Uid ?? "";
            int from = op == "FightInfo" ? 0 : run.Served.GetValueOrDefault(uid);
            run.Served[uid] = run.Released;
            answer["data"]["Battle"] = new JsonArray(rounds.Skip(from).Take(run.Released - from).Select(r => r.DeepClone()).ToArray());
            if (run.Released < rounds.Count)
            {
                // The battle goes on: the turn ends with both sides' cards tidied (OP_TidyCard), as the next turn expects them.
                answer["data"]["Win"] = 0;
                if (answer["data"]["Battle"].AsArray().LastOrDefault() is JsonNode last)
                    last["Opps"].AsArray().Add(new JsonObject { ["Opp"] = 1060 });
            }
            answer["data"]["BattleId"] = battleId;
            answer["data"]["FirstUid"] = attacker.Uid;
            answer["data"]["round"] = run.Released;
            answer["data"]["ExtData"] = new JsonObject();
            return answer.ToJsonString();
        }

        /// <summary>The whole record of a live battle between these sides (the inviter attacks), not kept in the fight records.</summary>
        JsonObject LiveRecord(Player attacker, Player defender)
        {
            int fights = m_listFights.Count;
            JsonObject answer = FightDefender(FightRecord(Load("mapstage/EditUserMapStages"), attacker.Uid, attacker.NickName, Info(attacker)["Level"].ToString()),
                defender.Uid, defender.NickName, Info(defender)["Level"].ToString());
            m_listFights.RemoveRange(fights, m_listFights.Count - fights);
            return answer;
        }

        /// <summary>
        /// The chat stand-in's word that a side surrendered its live battle against opponentUid: the fight records keep the
        /// battle once, its rounds given out so far, lost for the side that surrendered and won for the other.
        /// </summary>
        void LiveSurrender(string uid, string opponentUid)
        {
            lock (m_objLock)
            {
                string battleId = m_dictLiveRuns.Keys.FirstOrDefault(b => LivePair(b, uid, opponentUid) && !m_dictLiveRuns[b].Kept);
                if (battleId == null)
                    return;
                LiveRun run = m_dictLiveRuns[battleId];
                string[] uids = battleId.Split('-');
                Player attacker = PlayerOf(uids[1]);
                Player defender = PlayerOf(uids[2]);
                if (attacker == null || defender == null)
                    return;
                JsonObject answer = LiveRecord(attacker, defender);
                answer["data"]["Battle"] = new JsonArray(answer["data"]["Battle"].AsArray().Take(run.Released).Select(r => r.DeepClone()).ToArray());
                answer["data"]["Win"] = uid == attacker.Uid ? 2 : 1;
                run.Kept = true;
                m_listFights.Add((DateTimeOffset.UtcNow.ToUnixTimeSeconds(), answer, null, 0));
            }
        }

        /// <summary>Whether a live battle id ("live-ATTACKER-DEFENDER") is the battle of these two sides, either one the inviter.</summary>
        static bool LivePair(string battleId, string uid, string otherUid)
        {
            return battleId == "live-" + uid + "-" + otherUid || battleId == "live-" + otherUid + "-" + uid;
        }

        /// <summary>The uid of the side whose round this is (the record's isAttack: the inviter's, else the invited one's).</summary>
        static string LiveRoundSide(string battleId, JsonArray rounds, int round)
        {
            return battleId.Split('-')[rounds[round - 1]["isAttack"].ToString() == "1" ? 1 : 2];
        }

        /// <summary>
        /// The chat stand-in's question when a client's playback is done: when the round given out last is the held player's
        /// (not the battle's last), the held player plays its turn (the next round is given out) and true is answered, so
        /// the client is told the held side has operated.
        /// </summary>
        bool HeldLiveTurn(string clientUid, string heldUid)
        {
            lock (m_objLock)
            {
                foreach (var (battleId, run) in m_dictLiveRuns)
                {
                    if (!LivePair(battleId, clientUid, heldUid) || run.Kept)
                        continue;
                    JsonArray rounds = Load("mapstage/EditUserMapStages")["data"]["Battle"].AsArray();
                    if (run.Released >= rounds.Count || LiveRoundSide(battleId, rounds, run.Released) != heldUid)
                        return false;
                    run.Released++;
                    return true;
                }
            }
            return false;
        }
    }
}
