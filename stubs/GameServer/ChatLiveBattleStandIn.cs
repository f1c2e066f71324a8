// Part of the chat stand-in (stubs/GameServer, the game's servers are not rebuilt): the live-battle server on the chat connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServerStandIns
{
    /// <summary>
    /// Live battles (message ids of the client's RealtimeBattleProtocol): an invite (1001) to a connected
    /// player goes on as 1003 and is acked (1002) with InviteSeconds; an invite to a held player (no
    /// connection) is acked and waits for a test's AnswerInvite. A held player's Invite reaches the client
    /// as 1003. An accepting confirm (1004) brings both sides the confirm notify (1005); the invited client
    /// then starts the battle (br.php?do=Start) and syncs its id (1006): the other side gets 1007 NOT_EXIST
    /// with that id (it fetches the same record with br.php?do=Info), the syncing side 1007 UNION. Play
    /// finish, user control and chat go to both sides (1009, 1013, 1016), an operate finish to the opponent
    /// (1011); a held opponent answers each play finish with its own, and with its operate finish when its
    /// turn is next (it plays it); a user control of status 5 (surrender) is told to the server (LiveSurrender).
    /// Battle ids are "live-ATTACKER-DEFENDER".
    /// </summary>
    public partial class ChatStandIn
    {
        /// <summary>The server's answer whether the held opponent (second) of a client (first) plays its turn now (its round given out).</summary>
        public Func<string, string, bool> HeldLiveTurn;

        /// <summary>The server's word that a client (first) surrendered its live battle against its opponent (second).</summary>
        public Action<string, string> LiveSurrender;

        /// <summary>How long an invite stays open, in seconds (the ack's and the notify's expire time).</summary>
        public int InviteSeconds = 10;

        /// <summary>Open invites of a client to a held player, as (inviter uid, held uid, the time it expires).</summary>
        readonly List<(string Source, string Target, DateTime Until)> m_listLiveInvites = new List<(string, string, DateTime)>();
        /// <summary>Each side's opponent in a live battle.</summary>
        readonly Dictionary<string, string> m_dictLiveOpponents = new Dictionary<string, string>();
        readonly List<(string Uid, ushort Type, string Value)> m_listLiveMessages = new List<(string, ushort, string)>();

        /// <summary>The live-battle messages received, as (uid, message id, its first field or the answer).</summary>
        public IReadOnlyList<(string Uid, ushort Type, string Value)> LiveMessages
        {
            get { lock (m_listSessions) { return m_listLiveMessages.ToArray(); } }
        }

        /// <summary>A held player invites a connected one; false when that one is not connected.</summary>
        public bool Invite(string fromUid, string fromNick, string toUid)
        {
            var body = new MemoryStream();
            body.Write(Strings(fromUid, fromNick));
            body.Write(BitConverter.GetBytes((short)0));
            body.Write(BitConverter.GetBytes(0));
            body.Write(BitConverter.GetBytes(InviteSeconds));
            return SendTo(toUid, 1003, body.ToArray());
        }

        /// <summary>The held player answers the open invite of a client: accepts (the battle starts) or refuses.</summary>
        public bool AnswerInvite(string heldUid, bool accept)
        {
            (string Source, string Target, DateTime Until) invite;
            lock (m_listSessions)
            {
                invite = m_listLiveInvites.LastOrDefault(i => i.Target == heldUid && i.Until > DateTime.UtcNow);
                if (invite.Source == null)
                    return false;
                m_listLiveInvites.Remove(invite);
            }
            SendTo(invite.Source, 1005, ConfirmNotify(invite.Source, heldUid, (short)(accept ? 1 : 2)));
            if (accept)
            {
                // The held side starts the battle (the inviter attacks) and syncs it: the inviter fetches it.
                Pair(invite.Source, heldUid);
                SendTo(invite.Source, 1007, SyncNotify(0, "live-" + invite.Source + "-" + heldUid));
            }
            return true;
        }

        /// <summary>A held player says a line in its live battle (1016 to its opponent); false when it is in none.</summary>
        public bool LiveChat(string heldUid, string content)
        {
            string opponent;
            lock (m_listSessions)
                m_dictLiveOpponents.TryGetValue(heldUid, out opponent);
            return opponent != null && SendTo(opponent, 1016, Strings(heldUid, content));
        }

        /// <summary>Handles a live-battle message (ids 1001 to 1015); false for any other message.</summary>
        bool LiveBattle(Session session, ushort type, byte[] body)
        {
            if (type < 1001 || type > 1015)
                return false;
            int at = 0;
            string first = ReadString(body, ref at);
            lock (m_listSessions)
                m_listLiveMessages.Add((session.Uid, type, first));
            string opponent;
            lock (m_listSessions)
                m_dictLiveOpponents.TryGetValue(session.Uid, out opponent);
            switch (type)
            {
                case 1001:
                {
                    ReadString(body, ref at);
                    at += 6;
                    string target = ReadString(body, ref at) ?? "";
                    var ack = new MemoryStream();
                    bool held = AwayName != null && AwayName(target) != null && !Connected(target);
                    bool open;
                    lock (m_listSessions)
                        open = m_listLiveInvites.Any(i => i.Source == session.Uid && i.Target == target && i.Until > DateTime.UtcNow);
                    if (open)
                    {
                        ack.Write(BitConverter.GetBytes((short)3));
                    }
                    else if (held || Invite(session.Uid, session.Name, target))
                    {
                        if (held)
                            lock (m_listSessions)
                                m_listLiveInvites.Add((session.Uid, target, DateTime.UtcNow.AddSeconds(InviteSeconds)));
                        ack.Write(BitConverter.GetBytes((short)1));
                    }
                    else
                    {
                        ack.Write(BitConverter.GetBytes((short)2));
                    }
                    ack.Write(BitConverter.GetBytes(InviteSeconds));
                    Send(session, 1002, ack.ToArray());
                    break;
                }
                case 1004:
                {
                    bool accept = at + 2 <= body.Length && BitConverter.ToInt16(body, at) == 1;
                    lock (m_listSessions)
                        m_listLiveMessages[m_listLiveMessages.Count - 1] = (session.Uid, type, accept ? "accept" : "refuse");
                    if (accept)
                    {
                        byte[] notify = ConfirmNotify(first, session.Uid, 1);
                        Send(session, 1005, notify);
                        SendTo(first, 1005, notify);
                        Pair(first, session.Uid);
                    }
                    else
                    {
                        SendTo(first, 1005, ConfirmNotify(first, session.Uid, 2));
                    }
                    break;
                }
                case 1006:
                    Send(session, 1007, SyncNotify(3, first));
                    if (opponent != null)
                        SendTo(opponent, 1007, SyncNotify(0, first));
                    break;
                case 1008:
                case 1010:
                case 1012:
                case 1015:
                {
                    var notify = new MemoryStream();
                    notify.Write(body);
                    // A user control of status 5: the side surrendered (its battle is kept, lost).
                    if (type == 1012 && opponent != null && at + 2 <= body.Length && BitConverter.ToInt16(body, at) == 5)
                        LiveSurrender?.Invoke(session.Uid, opponent);
                    // An operate finish goes to the opponent only: the side that played its turn has its round already.
                    if (type != 1010)
                        Send(session, (ushort)(type + 1), notify.ToArray());
                    if (opponent != null && !SendTo(opponent, (ushort)(type + 1), notify.ToArray()) && type == 1008)
                    {
                        Send(session, (ushort)(type + 1), Strings(opponent));
                        // The held opponent plays its own turn when its round is next: it has operated.
                        if (HeldLiveTurn != null && HeldLiveTurn(session.Uid, opponent))
                            Send(session, 1011, Strings(opponent));
                    }
                    break;
                }
                case 1014:
                    lock (m_listSessions)
                        m_dictLiveOpponents.Remove(session.Uid);
                    break;
            }
            return true;
        }

        void Pair(string a, string b)
        {
            lock (m_listSessions)
            {
                m_dictLiveOpponents[a] = b;
                m_dictLiveOpponents[b] = a;
            }
        }

        static byte[] ConfirmNotify(string source, string target, short status)
        {
            var m = new MemoryStream();
            m.Write(Strings(source, target));
            m.Write(BitConverter.GetBytes(status));
            return m.ToArray();
        }

        static byte[] SyncNotify(short status, string battleId)
        {
            var m = new MemoryStream();
            m.Write(BitConverter.GetBytes(status));
            m.Write(Strings(battleId));
            return m.ToArray();
        }

        bool Connected(string uid)
        {
            lock (m_listSessions)
                return m_listSessions.Any(s => s.Uid == uid);
        }

        /// <summary>Sends a message to the connected player with this uid; false when there is none.</summary>
        bool SendTo(string uid, ushort type, byte[] body)
        {
            Session[] receivers;
            lock (m_listSessions)
                receivers = m_listSessions.Where(s => s.Uid == uid).ToArray();
            foreach (var r in receivers)
                Send(r, type, body);
            return receivers.Length > 0;
        }
    }
}
