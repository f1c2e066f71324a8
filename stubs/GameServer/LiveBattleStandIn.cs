// Part of the game-server stand-in (stubs/GameServer): live battles between two players (the chat stand-in relays them; br.php answers the battle record).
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

        /// <summary>
        /// br.php: Start (the invited side, uid1 the inviter, uid2 itself), Info and FightInfo (by battle id, a side
        /// joining or rejoining it) and Start2 (a manual turn, by battle id) answer the same battle record, the
        /// inviter attacking and moving first; null for other operations.
        /// </summary>
        string LiveBattle(string folder, string op, Dictionary<string, string> form)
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
            JsonObject answer = FightDefender(FightRecord(Load("mapstage/EditUserMapStages"), attacker.Uid, attacker.NickName, Info(attacker)["Level"].ToString()),
                defender.Uid, defender.NickName, Info(defender)["Level"].ToString());
            answer["data"]["BattleId"] = battleId;
            answer["data"]["FirstUid"] = attacker.Uid;
            answer["data"]["ExtData"] = new JsonObject();
            return answer.ToJsonString();
        }
    }
}
