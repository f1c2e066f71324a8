// Part of the chat stand-in (stubs/GameServer, the game's servers are not rebuilt): the coop maze's halls and rooms on the chat connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIns
{
    /// <summary>
    /// Coop maze (message ids of the client's CoopMazeMessageParser): entering a hall (2000) is acked
    /// with 0 (2001: the client then asks for its rooms, 2002 -> 2003); a room is created (2009 -> 2010,
    /// the creator its master) or joined (2011 -> 2012, then the member list 2013 to the joiner and 2014
    /// to the others); ready (2021) goes to the room as 2022, quitting (2015) is acked (2016) and told to
    /// the others (2017; the master's quit closes the room). A fight start (2023) goes to the other
    /// members as 2024 with the room id; a sync (2025: chat, move, battle, revive) to every member as 2026
    /// with the sender's uid and nick; a finish (2027) and a quit (2029) to the others (2028, 2030).
    /// A room of a held player (no connection) is made by a test's CoopRoom (through the game-server
    /// stand-in's CoopInvite).
    /// </summary>
    public partial class ChatStandIn
    {
        class CoopRoomInfo
        {
            public int Id;
            public short Hall;
            public short Condition;
            public bool Fighting;
            public readonly List<(string Uid, string Nick, short Level, short Status)> Members = new List<(string, string, short, short)>();
        }

        readonly List<CoopRoomInfo> m_listCoopRooms = new List<CoopRoomInfo>();
        int m_n32NextCoopRoom = 300;

        /// <summary>A held player's room in a hall; its id.</summary>
        public int CoopRoom(string uid, string nick, short hall)
        {
            lock (m_listSessions)
            {
                var room = new CoopRoomInfo { Id = ++m_n32NextCoopRoom, Hall = hall };
                room.Members.Add((uid, nick, 10, 0));
                m_listCoopRooms.Add(room);
                return room.Id;
            }
        }

        /// <summary>Handles a coop maze message (ids 2000 to 2029); false for any other message.</summary>
        bool CoopMaze(Session session, ushort type, byte[] body)
        {
            if (type < 2000 || type > 2029)
                return false;
            CoopRoomInfo mine;
            lock (m_listSessions)
                mine = m_listCoopRooms.FirstOrDefault(r => r.Members.Any(m => m.Uid == session.Uid));
            var reply = new MemoryStream();
            switch (type)
            {
                case 2000:
                    Send(session, 2001, BitConverter.GetBytes((short)0));
                    break;
                case 2002:
                {
                    short hall = BitConverter.ToInt16(body, 0);
                    CoopRoomInfo[] rooms;
                    lock (m_listSessions)
                        rooms = m_listCoopRooms.Where(r => r.Hall == hall && !r.Fighting).ToArray();
                    reply.Write(BitConverter.GetBytes((short)rooms.Length));
                    foreach (var r in rooms)
                    {
                        reply.Write(BitConverter.GetBytes(r.Id));
                        reply.Write(Strings(r.Members[0].Uid, r.Members[0].Nick));
                        reply.Write(BitConverter.GetBytes(0));
                        reply.Write(Strings(""));
                        reply.Write(BitConverter.GetBytes(r.Condition));
                        reply.Write(BitConverter.GetBytes((short)r.Members.Count));
                    }
                    Send(session, 2003, reply.ToArray());
                    break;
                }
                case 2007:
                    Send(session, 2008, BitConverter.GetBytes((short)1));
                    break;
                case 2009:
                {
                    // sex, avatar, level, proficient, legion id, legion name, condition, hall
                    int at = 2 + 4;
                    short level = BitConverter.ToInt16(body, at);
                    at += 2 + 2 + 4;
                    ReadString(body, ref at);
                    var room = new CoopRoomInfo { Condition = BitConverter.ToInt16(body, at), Hall = BitConverter.ToInt16(body, at + 2) };
                    room.Members.Add((session.Uid, session.Name, level, 0));
                    lock (m_listSessions)
                    {
                        room.Id = ++m_n32NextCoopRoom;
                        m_listCoopRooms.Add(room);
                    }
                    reply.Write(BitConverter.GetBytes((short)1));
                    reply.Write(BitConverter.GetBytes(room.Id));
                    Send(session, 2010, reply.ToArray());
                    break;
                }
                case 2011:
                {
                    // sex, avatar, level, proficient, legion id, room id, hall
                    short level = BitConverter.ToInt16(body, 6);
                    int id = BitConverter.ToInt32(body, 14);
                    CoopRoomInfo room;
                    lock (m_listSessions)
                        room = m_listCoopRooms.FirstOrDefault(r => r.Id == id && !r.Fighting && r.Members.Count < 3);
                    reply.Write(BitConverter.GetBytes((short)(room == null ? 2 : 1)));
                    reply.Write(BitConverter.GetBytes(id));
                    Send(session, 2012, reply.ToArray());
                    if (room == null)
                        break;
                    var joined = new MemoryStream();
                    joined.Write(Strings(session.Uid, session.Name));
                    joined.Write(BitConverter.GetBytes((short)0));
                    joined.Write(BitConverter.GetBytes(0));
                    joined.Write(BitConverter.GetBytes(level));
                    joined.Write(BitConverter.GetBytes((short)0));
                    foreach (var m in room.Members)
                        SendTo(m.Uid, 2014, joined.ToArray());
                    room.Members.Add((session.Uid, session.Name, level, 0));
                    var list = new MemoryStream();
                    list.Write(BitConverter.GetBytes((short)room.Members.Count));
                    list.Write(BitConverter.GetBytes(room.Id));
                    list.Write(BitConverter.GetBytes((short)3));
                    for (int i = 0; i < room.Members.Count; i++)
                    {
                        var m = room.Members[i];
                        list.Write(Strings(m.Uid, m.Nick));
                        list.Write(BitConverter.GetBytes((short)0));
                        list.Write(BitConverter.GetBytes(0));
                        list.Write(BitConverter.GetBytes(m.Level));
                        list.Write(BitConverter.GetBytes((short)0));
                        list.Write(BitConverter.GetBytes((short)(i == 0 ? 1 : 0)));
                        list.Write(BitConverter.GetBytes(m.Status));
                    }
                    Send(session, 2013, list.ToArray());
                    break;
                }
                case 2015:
                    Send(session, 2016, BitConverter.GetBytes((short)1));
                    if (mine == null)
                        break;
                    lock (m_listSessions)
                    {
                        if (mine.Members[0].Uid == session.Uid)
                            m_listCoopRooms.Remove(mine);
                        else
                            mine.Members.RemoveAll(m => m.Uid == session.Uid);
                    }
                    foreach (var m in mine.Members.Where(m => m.Uid != session.Uid))
                        SendTo(m.Uid, 2017, Strings(session.Uid));
                    break;
                case 2021:
                {
                    short status = BitConverter.ToInt16(body, 0);
                    if (mine == null)
                        break;
                    int i = mine.Members.FindIndex(m => m.Uid == session.Uid);
                    mine.Members[i] = (mine.Members[i].Uid, mine.Members[i].Nick, mine.Members[i].Level, status == 1 ? (short)1 : (short)0);
                    reply.Write(Strings(session.Uid));
                    reply.Write(BitConverter.GetBytes(mine.Members[i].Status));
                    foreach (var m in mine.Members)
                        SendTo(m.Uid, 2022, reply.ToArray());
                    break;
                }
                case 2023:
                    if (mine == null)
                        break;
                    mine.Fighting = true;
                    reply.Write(body);
                    reply.Write(BitConverter.GetBytes(mine.Id));
                    foreach (var m in mine.Members.Where(m => m.Uid != session.Uid))
                        SendTo(m.Uid, 2024, reply.ToArray());
                    break;
                case 2025:
                    if (mine == null)
                        break;
                    reply.Write(Strings(session.Uid, session.Name));
                    reply.Write(body);
                    foreach (var m in mine.Members)
                        SendTo(m.Uid, 2026, reply.ToArray());
                    break;
                case 2027:
                case 2029:
                    if (mine == null)
                        break;
                    foreach (var m in mine.Members.Where(m => m.Uid != session.Uid))
                        SendTo(m.Uid, (ushort)(type + 1), type == 2027 ? body : Strings(session.Uid));
                    break;
            }
            return true;
        }
    }
}
