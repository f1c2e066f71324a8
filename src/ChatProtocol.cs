using System;
using System.Runtime.InteropServices;

/// <summary>
/// Messages of the chat server, in ProtocolBase's frames (int size, ushort message id, body).
/// The client sends 1 heartbeat, 100 login (then the strings server key, uid and nick), 107 enter
/// channel (channel name), 110 send to channel and 111 send to target (a message type, then the
/// channel or target uid and the content). The server sends 2 heartbeat answer, 5 return code
/// (int), 101 login answer (int, 1 is success), 108 and 109 enter channel success and failure
/// (a text), 112 server to channel and 113 server to target, and 117 ban (a text). Strings are an
/// int byte count and UTF-8, numbers little-endian.
/// </summary>
public class ChatProtocol : ProtocolBase
{
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Heart
    {
        public msgHead head;

        public Heart(int unused)
        {
            head = new msgHead(1);
        }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LoginReq
    {
        public msgHead head;

        public LoginReq(int unused)
        {
            head = new msgHead(100);
        }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannel
    {
        public msgHead head;

        public EnterChannel(int unused)
        {
            head = new msgHead(107);
        }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannelSucess
    {
        public msgHead head;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannelFailure
    {
        public msgHead head;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ban
    {
        public msgHead head;
    }

    /// <summary>
    /// Followed by the channel name and the content.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendToChannel
    {
        public msgHead head;
        public int m_n32MessageType;

        public SendToChannel(int messageType)
        {
            head = new msgHead(110);
            m_n32MessageType = messageType;
        }
    }

    /// <summary>
    /// Followed by the target uid and the content.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendToTarget
    {
        public msgHead head;
        public int m_n32MessageType;

        public SendToTarget(int messageType)
        {
            head = new msgHead(111);
            m_n32MessageType = messageType;
        }
    }

    /// <summary>
    /// A line the server passes on: the message type, then sender uid, sender name, destination
    /// (channel or uid) and content.
    /// </summary>
    public class ServerToChannel
    {
        public int m_n32MessageType;
        public string src_id;
        public string src_name;
        public string dst_name;
        public string content;

        public static ServerToChannel Parse(byte[] buffer)
        {
            ServerToChannel pkg = new ServerToChannel();
            Read(buffer, out pkg.m_n32MessageType, out pkg.src_id, out pkg.src_name, out pkg.dst_name, out pkg.content);
            return pkg;
        }
    }

    /// <summary>
    /// The same layout as ServerToChannel, sent to one player.
    /// </summary>
    public class ServerToTarget
    {
        public int m_n32MessageType;
        public string src_id;
        public string src_name;
        public string dst_name;
        public string content;

        public static ServerToTarget Parse(byte[] buffer)
        {
            ServerToTarget pkg = new ServerToTarget();
            Read(buffer, out pkg.m_n32MessageType, out pkg.src_id, out pkg.src_name, out pkg.dst_name, out pkg.content);
            return pkg;
        }
    }

    static void Read(byte[] buffer, out int type, out string srcId, out string srcName, out string dstName, out string content)
    {
        Message msg = new Message(buffer);
        msg.ReadHead();
        type = msg.ReadInt();
        srcId = msg.ReadString() ?? "";
        srcName = msg.ReadString() ?? "";
        dstName = msg.ReadString() ?? "";
        content = msg.ReadString() ?? "";
    }
}
