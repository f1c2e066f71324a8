/// <summary>
/// Messages of the live (head-to-head) battle, carried on the chat connection in ProtocolBase's
/// frames: int size, ushort message id, then the fields in the order listed here; strings are an
/// int byte count and UTF-8, numbers little-endian. The client sends 1001 invite, 1004 confirm,
/// 1006 sync battle id, 1008 play finished, 1010 operate finished, 1012 user control, 1014 battle
/// over and 1015 chat; the server answers with 1002 invite ack and the notifies 1003, 1005, 1007,
/// 1009, 1011, 1013 and 1016 (the ids RealtimeBattleMessageParser registers).
/// </summary>
public class RealtimeBattleProtocol
{
    /// <summary>
    /// A message the client sends. Data builds the frame; Length is the byte count of the frame
    /// Data built last (Data's buffer is longer than the frame).
    /// </summary>
    public abstract class Request
    {
        private byte[] m_data;
        private int m_n32Length;

        protected abstract ushort Id { get; }

        protected abstract void Write(ProtocolBase.Message msg);

        public byte[] Data()
        {
            ProtocolBase.Message msg = new ProtocolBase.Message();
            msg.AddObject(new ProtocolBase.msgHead(Id));
            Write(msg);
            m_data = msg.Result();
            m_n32Length = msg.Length();
            msg.Close();
            return m_data;
        }

        public int Length()
        {
            if (m_data == null)
            {
                Data();
            }
            return m_n32Length;
        }
    }

    /// <summary>
    /// Opens a received frame for reading its fields after the head.
    /// </summary>
    static ProtocolBase.Message Open(byte[] buffer)
    {
        ProtocolBase.Message msg = new ProtocolBase.Message(buffer);
        msg.ReadHead();
        return msg;
    }

    public class RealtimeBattle_Request : Request
    {
        public string uid;
        public string nick;
        public short sex;
        public int avatar;
        public string targetUid;
        public string targetNick;

        protected override ushort Id => 1001;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
            msg.AddString(nick);
            msg.AddObject(sex);
            msg.AddObject(avatar);
            msg.AddString(targetUid);
            msg.AddString(targetNick);
        }
    }

    /// <summary>
    /// The server's answer to an invite: status and, when it went out, how many seconds the
    /// invite stays open.
    /// </summary>
    public class RealtimeBattle_Ack
    {
        public short status;
        public int expiretime;

        public static RealtimeBattle_Ack Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_Ack pkg = new RealtimeBattle_Ack();
            pkg.status = msg.ReadShort();
            pkg.expiretime = msg.ReadInt();
            return pkg;
        }
    }

    /// <summary>
    /// An invite from another player.
    /// </summary>
    public class RealtimeBattle_Notify
    {
        public string sourceUid;
        public string sourceNick;
        public short sourceSex;
        public int sourceAvatar;
        public int expiretime;

        public static RealtimeBattle_Notify Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_Notify pkg = new RealtimeBattle_Notify();
            pkg.sourceUid = msg.ReadString();
            pkg.sourceNick = msg.ReadString();
            pkg.sourceSex = msg.ReadShort();
            pkg.sourceAvatar = msg.ReadInt();
            pkg.expiretime = msg.ReadInt();
            return pkg;
        }
    }

    /// <summary>
    /// The invited player's answer; opp is a RealtimeBattleConfirmNotifyType.
    /// </summary>
    public class RealtimeBattle_Confirm : Request
    {
        public string sourceUid;
        public short opp;

        protected override ushort Id => 1004;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(sourceUid);
            msg.AddObject(opp);
        }
    }

    /// <summary>
    /// Outcome of an invite, sent to both players; status is a RealtimeBattleConfirmNotifyStatus.
    /// </summary>
    public class RealtimeBattle_ConfirmNotify
    {
        public string sourceUid;
        public string targetUid;
        public short status;

        public static RealtimeBattle_ConfirmNotify Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_ConfirmNotify pkg = new RealtimeBattle_ConfirmNotify();
            pkg.sourceUid = msg.ReadString();
            pkg.targetUid = msg.ReadString();
            pkg.status = msg.ReadShort();
            return pkg;
        }
    }

    public class RealtimeBattle_SyncBattleID : Request
    {
        public string battleId;
        public string offensiveUid;

        protected override ushort Id => 1006;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(battleId);
            msg.AddString(offensiveUid);
        }
    }

    /// <summary>
    /// State of the battle; status is a RealtimeBattleSyncBattleIDNotifyStatus.
    /// </summary>
    public class RealtimeBattle_SyncBattleNotify
    {
        public short status;
        public string battleId;

        public static RealtimeBattle_SyncBattleNotify Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_SyncBattleNotify pkg = new RealtimeBattle_SyncBattleNotify();
            pkg.status = msg.ReadShort();
            pkg.battleId = msg.ReadString();
            return pkg;
        }
    }

    public class RealtimeBattle_PlayFinishRequest : Request
    {
        public string uid;
        public short round;

        protected override ushort Id => 1008;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
            msg.AddObject(round);
        }
    }

    public class RealtimeBattle_PlayFinishNotify
    {
        public string uid;

        public static RealtimeBattle_PlayFinishNotify Parse(byte[] buffer)
        {
            RealtimeBattle_PlayFinishNotify pkg = new RealtimeBattle_PlayFinishNotify();
            pkg.uid = Open(buffer).ReadString();
            return pkg;
        }
    }

    public class RealtimeBattle_OperateFinishRequest : Request
    {
        public string uid;

        protected override ushort Id => 1010;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
        }
    }

    public class RealtimeBattle_OperateFinishNotify
    {
        public string uid;

        public static RealtimeBattle_OperateFinishNotify Parse(byte[] buffer)
        {
            RealtimeBattle_OperateFinishNotify pkg = new RealtimeBattle_OperateFinishNotify();
            pkg.uid = Open(buffer).ReadString();
            return pkg;
        }
    }

    /// <summary>
    /// status: 1 on-line, 2 off-line, 3 managed, 4 not managed, 5 surrender, 6 playback finished.
    /// </summary>
    public class RealtimeBattle_UserControlRequest : Request
    {
        public string uid;
        public short status;

        protected override ushort Id => 1012;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
            msg.AddObject(status);
        }
    }

    public class RealtimeBattle_UserControlNotify
    {
        public string uid;
        public short status;

        public static RealtimeBattle_UserControlNotify Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_UserControlNotify pkg = new RealtimeBattle_UserControlNotify();
            pkg.uid = msg.ReadString();
            pkg.status = msg.ReadShort();
            return pkg;
        }
    }

    public class RealtimeBattle_BattleOverRequest : Request
    {
        public string uid;

        protected override ushort Id => 1014;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
        }
    }

    public class RealtimeBattle_ChatRequest : Request
    {
        public string uid;
        public string content;

        protected override ushort Id => 1015;

        protected override void Write(ProtocolBase.Message msg)
        {
            msg.AddString(uid);
            msg.AddString(content);
        }
    }

    public class RealtimeBattle_ChatNotify
    {
        public string uid;
        public string content;

        public static RealtimeBattle_ChatNotify Parse(byte[] buffer)
        {
            ProtocolBase.Message msg = Open(buffer);
            RealtimeBattle_ChatNotify pkg = new RealtimeBattle_ChatNotify();
            pkg.uid = msg.ReadString();
            pkg.content = msg.ReadString();
            return pkg;
        }
    }
}
