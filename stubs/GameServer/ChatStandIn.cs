// Stand-in for the game's servers (not rebuilt): the TCP chat server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIns
{
    /// <summary>
    /// Frames as the client's TcpClient reads them: int32 size (counts what follows it), uint16
    /// type, body; strings are int32 length + UTF-8 (little-endian). It answers 2 to a heartbeat
    /// (empty body), 101 + int 1 to a login (body holding "serverkey", uid, nick), 108 + name to
    /// entering a channel (body = one string), and sends a chat (body = int type, destination,
    /// content) back as 112 (channel) or 113 (target): int type, src uid, src name, destination,
    /// content. Chat messages are told apart by their body, so the client's type numbers don't matter (live-battle messages go by their ids: ChatLiveBattleStandIn.cs).
    /// </summary>
    public partial class ChatStandIn
    {
        class Session
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public string Uid = "";
            public string Name = "";
            public readonly object WriteLock = new object();
        }

        TcpListener m_objListener;
        readonly List<Session> m_listSessions = new List<Session>();
        readonly List<(string Uid, string Destination, string Content)> m_listMessages = new List<(string, string, string)>();

        public int Port { get; private set; }

        public IReadOnlyList<(string Uid, string Destination, string Content)> Messages
        {
            get { lock (m_listSessions) { return m_listMessages.ToArray(); } }
        }

        public void Start(int port = 0)
        {
            m_objListener = new TcpListener(IPAddress.Loopback, port);
            m_objListener.Start();
            Port = ((IPEndPoint)m_objListener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "ChatStandIn" }.Start();
        }

        public void Stop()
        {
            m_objListener?.Stop();
            m_objListener = null;
            lock (m_listSessions)
            {
                foreach (var s in m_listSessions)
                    s.Client.Close();
                m_listSessions.Clear();
            }
        }

        void Accept()
        {
            var listener = m_objListener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var session = new Session { Client = client, Stream = client.GetStream() };
                lock (m_listSessions)
                    m_listSessions.Add(session);
                new Thread(() => Read(session)) { IsBackground = true }.Start();
            }
        }

        void Read(Session session)
        {
            var reader = new BinaryReader(session.Stream);
            try
            {
                while (true)
                {
                    int size = reader.ReadInt32();
                    if (size < 2 || size > 65536)
                        break;
                    ushort type = reader.ReadUInt16();
                    byte[] body = reader.ReadBytes(size - 2);
                    Process(session, type, body);
                }
            }
            catch (Exception)
            {
            }
            lock (m_listSessions)
                m_listSessions.Remove(session);
            session.Client.Close();
        }

        void Process(Session session, ushort type, byte[] body)
        {
            if (body.Length == 0)
            {
                Send(session, 2, new byte[0]);
                return;
            }
            if (LiveBattle(session, type, body))
                return;
            if (CoopMaze(session, type, body))
                return;
            byte[] key = Encoding.UTF8.GetBytes("serverkey");
            for (int i = 0; i + 4 + key.Length <= body.Length; i++)
            {
                if (BitConverter.ToInt32(body, i) == key.Length && body.AsSpan(i + 4, key.Length).SequenceEqual(key))
                {
                    int p = i + 4 + key.Length;
                    session.Uid = ReadString(body, ref p) ?? "";
                    session.Name = ReadString(body, ref p) ?? "";
                    Send(session, 101, BitConverter.GetBytes(1));
                    return;
                }
            }
            int at = 4;
            string destination = ReadString(body, ref at);
            string content = destination == null ? null : ReadString(body, ref at);
            if (content == null || at != body.Length)
            {
                at = 0;
                string channel = ReadString(body, ref at);
                if (channel != null && at == body.Length)
                    Send(session, 108, Strings(channel));
                return;
            }
            int messageType = BitConverter.ToInt32(body, 0);
            lock (m_listSessions)
                m_listMessages.Add((session.Uid, destination, content));
            bool delivered = Relay(session, messageType, session.Uid, session.Name, destination, content);
            string away = delivered || AwayName == null ? null : AwayName(destination);
            if (away != null)
                Relay(null, messageType, destination, away, session.Uid, AwayLine);
        }

        /// <summary>The line a held player who is not connected answers to a private line.</summary>
        public const string AwayLine = "I am not in the game now.";

        /// <summary>Name of a player the server holds who has no chat connection (null for an unknown uid): such a player answers a private line with AwayLine.</summary>
        public Func<string, string> AwayName;

        /// <summary>
        /// A line from a player without a connection of its own (a second player a test drives): type 2 to a
        /// channel (destination "chat_world"), type 1 to a player (destination = that player's uid).
        /// </summary>
        public void Say(int messageType, string uid, string name, string destination, string content)
        {
            Relay(null, messageType, uid, name, destination, content);
        }

        /// <summary>Sends a line to its channel (112, everyone) or target (113, the target and the sender); true when the target is connected.</summary>
        bool Relay(Session sender, int messageType, string uid, string name, string destination, string content)
        {
            var reply = new MemoryStream();
            reply.Write(BitConverter.GetBytes(messageType));
            reply.Write(Strings(uid, name, destination, content));
            bool toTarget = destination.Length > 0 && char.IsDigit(destination[0]) && !destination.Contains('_');
            bool delivered = false;
            Session[] receivers;
            lock (m_listSessions)
                receivers = m_listSessions.ToArray();
            foreach (var r in receivers)
            {
                if (!toTarget || r == sender || r.Uid == destination)
                    Send(r, (ushort)(toTarget ? 113 : 112), reply.ToArray());
                delivered |= r != sender && r.Uid == destination;
            }
            return delivered;
        }

        static string ReadString(byte[] body, ref int at)
        {
            if (at + 4 > body.Length)
                return null;
            int n = BitConverter.ToInt32(body, at);
            if (n < 0 || at + 4 + n > body.Length)
                return null;
            string s = Encoding.UTF8.GetString(body, at + 4, n);
            at += 4 + n;
            return s;
        }

        static byte[] Strings(params string[] values)
        {
            var m = new MemoryStream();
            foreach (string v in values)
            {
                byte[] b = Encoding.UTF8.GetBytes(v ?? "");
                m.Write(BitConverter.GetBytes(b.Length));
                m.Write(b);
            }
            return m.ToArray();
        }

        static void Send(Session session, ushort type, byte[] body)
        {
            var m = new MemoryStream();
            m.Write(BitConverter.GetBytes(body.Length + 2));
            m.Write(BitConverter.GetBytes(type));
            m.Write(body);
            try
            {
                lock (session.WriteLock)
                    session.Stream.Write(m.ToArray());
            }
            catch (Exception)
            {
            }
        }
    }
}
