/*
 * Sends the cooperative maze's requests over the chat server connection and decodes the server's
 * replies and notifications. Each Request method writes a message header with a request code and
 * then the payload fields in a fixed order. The static handlers that Init registers read the same
 * fields back in the same order and pass the result to the CoopMazeHall or CoopMazeMain window,
 * either by Unity SendMessage or by a direct call. Init must run before any reply can be
 * dispatched. It also hooks login so the client re-enters the party chat channel, and it filters
 * channel chat down to the current room.
 */
using System;
using UnityEngine;
using static Common;

public class CoopMazeMessageParser : ProtocolBase
{
    /// <summary>
    /// One shape serves both full room list entries and partial updates. Each handler fills only
    /// the fields its message carries and leaves the rest at 0 or null. For example,
    /// OnRoomMembersChangeNotify sets only roomId and members. Status is set only by the
    /// status-change, create and join handlers, and never by the room list.
    /// </summary>
    public struct RoomInfo
    {
        public int roomId;
        public string uid;
        public string nick;

        public int legionId;
        public string legionName;

        public short condition;
        public short members;
        public short status;
    }

    /// <summary>
    /// Decoded fields of a room member. The quit and kick notifications fill only uid, and the join
    /// notification leaves status at 0.
    /// </summary>
    public struct MemberInfo
    {
        public string uid;
        public string nick;

        public short sex;
        public int avatar;
        public short level;
        public short proficient;
        public short master;

        public short status;
    }

    /// <summary>
    /// Payload of an in-fight status sync. RequestSyncStatus sends only op, param1 and param2; uid
    /// and nick are filled only on incoming notifications.
    /// </summary>
    public struct SyncData
    {
        public string uid;
        public string nick;

        public short op;
        public int param1;
        public string param2;
    }

    /// <summary>
    /// Init subscribes lambdas to onLoginAck and onServerToChannel. Without this guard, a second
    /// call would subscribe them again and every login or channel message would be handled twice.
    /// </summary>
    private static bool inited = false;
    public static void Init()
    {
        if (inited)
            return;
        inited = true;

        // For every code, the handler must read the fields in exactly the order the server writes
        // them. Each request code shown here has its reply registered at the next number, for
        // example 2000 and 2001. Codes 2004 to 2006, 2013, 2014, 2017 and 2020 arrive without a
        // request.
        ChatServer.Instance.Client.RegisterMsg(2001, OnAckEnterCoopMazeHall);
        ChatServer.Instance.Client.RegisterMsg(2003, OnAckRoomListInHall);
        ChatServer.Instance.Client.RegisterMsg(2004, OnNewRoomNotify);
        ChatServer.Instance.Client.RegisterMsg(2005, OnRoomMembersChangeNotify);
        ChatServer.Instance.Client.RegisterMsg(2006, OnRoomStatusChangeNotify);
        ChatServer.Instance.Client.RegisterMsg(2008, OnAckLeaveCoopMazeHall);

        ChatServer.Instance.Client.RegisterMsg(2010, OnAckCreateRoom);
        ChatServer.Instance.Client.RegisterMsg(2012, OnAckJoinRoom);
        ChatServer.Instance.Client.RegisterMsg(2013, OnMemberListNotify);
        ChatServer.Instance.Client.RegisterMsg(2014, OnMemberJoinNotify);
        ChatServer.Instance.Client.RegisterMsg(2017, OnMemberQuitNotify);
        ChatServer.Instance.Client.RegisterMsg(2016, OnAckQuitRoom);
        ChatServer.Instance.Client.RegisterMsg(2019, OnAckKickMember);
        ChatServer.Instance.Client.RegisterMsg(2020, OnMemberKickedNotify);

        ChatServer.Instance.Client.RegisterMsg(2022, OnMemberPrepairedNotify);

        ChatServer.Instance.Client.RegisterMsg(2024, OnFightStartNotify);
        ChatServer.Instance.Client.RegisterMsg(2026, OnSyncStatusNotify);
        ChatServer.Instance.Client.RegisterMsg(2028, OnFightFinishNotify);
        ChatServer.Instance.Client.RegisterMsg(2030, OnFightQuitNotify);

        // A failed login does nothing. After a successful login, the client rejoins the party
        // channel. If the hall window is on top and the player is not in a room, hall entry is
        // requested again with that window's hallId.
        ChatServer.Instance.onLoginAck += (bool success) =>
        {
            if (success == false)
                return;

            EnterRoomChannel();

            if (UISystem.Instance.TopWindow is CoopMazeHall)
            {
                CoopMazeHall ui = UISystem.Instance.TopWindow as CoopMazeHall;
                if (!ui.inRoom)
                    RequestEnterCoopMazeHall(ui.hallId);
            }
        };

        // One channel name is shared by every room, so the roomId inside the JSON content decides
        // which messages belong here. The lambda returns false for another channel, when no hall
        // window is open, when the player is not in a room, or when the roomId does not match. For
        // example, a currRoomId of 17 and a message carrying roomId 18 give false.
        ChatServer.Instance.onServerToChannel += (ChatProtocol.ServerToChannel ack) =>
        {
            if (ack.dst_name != "_coopParty_")
                return false;

            CoopMazeHall ui = UISystem.Instance.FindWindow<CoopMazeHall>();
            if (ui == null)
                return false;

            if (!ui.inRoom)
                return false;

            // The content is expected to be the JSON object that SpeakInRoom writes, with roomId
            // and text keys. currRoomId is cast to JsonData so that Equals compares two JSON
            // values.
            LitJson.JsonData data =LitJson.JsonMapper.ToObject(ack.content);
            if (!data["roomId"].Equals((LitJson.JsonData)ui.currRoomId))
                return false;

            ChatServer.Chat chat = new ChatServer.Chat();
            chat.type = ChatMessageType.ChatMessageType_Channel;
            chat.srcUID = ack.src_id;
            chat.srcName = ack.src_name;
            chat.dstName = ack.dst_name;
            // The chat entry is marked as the local player's own when the sender id equals the
            // logged-in UID.
            chat.bIsMe = (ack.src_id == UserData.Instance.Info.UID);
            chat.content = data["text"].ToString();
            // The local chat log files these entries under "coopParty", without underscores, which
            // differs from the network channel name.
            chat.channelName = "coopParty";
            chat.time = DateTime.Now;
            ChatServer.Instance.AddChat(chat);
            return true;
        };
    }

    /// <summary>
    /// Writes an EnterChannel object followed by the channel name. It must use the same name that
    /// SpeakInRoom sends to and that the onServerToChannel filter checks.
    /// </summary>
    static void EnterRoomChannel()
    {
        var ack = new ChatProtocol.EnterChannel(0);
        string channelName = "_coopParty_";

        Message message = new Message();
        message.AddObject(ack);
        message.AddString(channelName);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
        message.Close();
    }

    /// <summary>
    /// Does nothing unless the hall window exists and the player is in a room. The text is wrapped
    /// in JSON as {roomId, text} so that receivers in other rooms on the shared channel can discard
    /// it.
    /// </summary>
    public static void SpeakInRoom(string text)
    {
        var ui = UISystem.Instance.FindWindow<CoopMazeHall>();
        if (ui == null)
            return;
        if (!ui.inRoom)
            return;

        ChatProtocol.SendToChannel ack = new ChatProtocol.SendToChannel(0);
        ack.m_n32MessageType = 101;

        Message message = new Message();
        message.AddObject(ack);
        message.AddString("_coopParty_");

        LitJson.JsonData param = new LitJson.JsonData();
        param["roomId"] = ui.currRoomId;
        param["text"] = text;
        message.AddString(param.ToJson());
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
        message.Close();
    }


    //进入多人迷宫大厅
    public static void RequestEnterCoopMazeHall(short hallId)
    {
        // Payload is hallId as a short. The reply arrives as code 2001.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2000);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(hallId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    //进入多人迷宫大厅ack
    static bool OnAckEnterCoopMazeHall(byte[] buffer)
    {
        Message message = new Message(buffer);
        // ReadHead consumes the header, so the reads that follow start at the payload.
        message.ReadHead();

        short hallId = message.ReadShort();
        // The target method is looked up by name. DontRequireReceiver means that if no method has
        // this name, for example after a rename in CoopMazeHall, the message is dropped without an
        // error.
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckEnterCoopMazeHall", hallId, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public static void RequestRoomListInHall(short hallId)
    {
        // Payload is hallId as a short. The list arrives as code 2003.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2002);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(hallId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckRoomListInHall(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        // A short count comes first, then count records. Each record holds roomId (int), uid,
        // nick, legionId (int), legionName, condition (short) and members (short); no status is
        // included. A count of 0 forwards an empty array.
        short count = message.ReadShort();
        var data = new RoomInfo[count];
        for (int i = 0; i < count; ++i)
        {
            data[i].roomId = message.ReadInt();
            data[i].uid = message.ReadString();
            data[i].nick = message.ReadString();
            data[i].legionId = message.ReadInt();
            data[i].legionName = message.ReadString();
            data[i].condition = message.ReadShort();
            data[i].members = message.ReadShort();
        }
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckRoomListInHall", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    static bool OnNewRoomNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        // A new room uses the same record layout as one entry of the room list.
        RoomInfo data = new RoomInfo();
        data.roomId = message.ReadInt();
        data.uid = message.ReadString();
        data.nick = message.ReadString();
        data.legionId = message.ReadInt();
        data.legionName = message.ReadString();
        data.condition = message.ReadShort();
        data.members = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnNewRoomNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    static bool OnRoomMembersChangeNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        // Carries only roomId and the new member count.
        RoomInfo data = new RoomInfo();
        data.roomId = message.ReadInt();
        data.members = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnRoomMembersChangeNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    static bool OnRoomStatusChangeNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        // Carries only roomId and the new status.
        RoomInfo data = new RoomInfo();
        data.roomId = message.ReadInt();
        data.status = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnRoomStatusChangeNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    //退出多人迷宫大厅
    public static void RequestLeaveCoopMazeHall(short hallId)
    {
        // Payload is hallId as a short. The ack is code 2008.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2007);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(hallId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckLeaveCoopMazeHall(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        short status = message.ReadShort();
        return true;
    }

    /// <summary>
    /// Payload order is sex (short), avatar (int), level (short), proficient (short), legionId
    /// (int), legionName (string), condition (short), hallId (short). The user object must hold
    /// proficient, legionId as text that parses to an int, and legionName.
    /// </summary>
    public static void RequestCreateRoom(short hallId, short condition, LitJson.JsonData user)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2009);
        Message message = new Message();
        message.AddObject(head);
        //player
        message.AddObject((short)UserData.Instance.Info.Sex);
        int avatar=0;
        // When the avatar string contains an underscore, only the part before the first underscore
        // is parsed: "12_3" gives 12 and "7" gives 7. Text that is not numeric makes int.Parse
        // throw, and then nothing is sent.
        if(UserData.Instance.Info.Avatar.Contains("_"))
        {
            avatar=int.Parse(UserData.Instance.Info.Avatar.Split("_")[0]);
           
        }
        else
        {
             avatar= int.Parse(UserData.Instance.Info.Avatar);
        }
        message.AddObject(avatar);
        message.AddObject((short)UserData.Instance.Info.Level);
        // JsonData is converted explicitly to int and then narrowed to short. In an unchecked
        // context, values outside the short range wrap.
        message.AddObject((short)(int)user["proficient"]);
        message.AddObject(int.Parse(user["legionId"].ToString()));
        message.AddString(user["legionName"].ToString());
        message.AddObject(condition);
        message.AddObject(hallId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckCreateRoom(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        RoomInfo data = new RoomInfo();
        // The ack puts status (short) before roomId (int), and status is returned in
        // RoomInfo.status.
        data.status = message.ReadShort();
        data.roomId = message.ReadInt();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckCreateRoom", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Uses the same player prefix as RequestCreateRoom but leaves out legionName, then writes
    /// roomId (int) and hallId (short).
    /// </summary>
    public static void RequestJoinRoom(short hallId, int roomId, LitJson.JsonData user)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2011);
        Message message = new Message();
        message.AddObject(head);
        //player
        message.AddObject((short)UserData.Instance.Info.Sex);
        int avatar=0;
        if(UserData.Instance.Info.Avatar.Contains("_"))
        {
            avatar=int.Parse(UserData.Instance.Info.Avatar.Split("_")[0]);
        }
        else
        {
            avatar= int.Parse(UserData.Instance.Info.Avatar);
        }
        message.AddObject(avatar);
        message.AddObject((short)UserData.Instance.Info.Level);
        message.AddObject((short)(int)user["proficient"]);
        message.AddObject(int.Parse(user["legionId"].ToString()));
        message.AddObject(roomId);
        message.AddObject(hallId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckJoinRoom(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        RoomInfo data = new RoomInfo();
        // Same layout as the create ack: status first, then roomId.
        data.status = message.ReadShort();
        data.roomId = message.ReadInt();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckJoinRoom", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    static bool OnMemberListNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        // The header holds count, roomId and maxNum. roomId and maxNum must still be read so the
        // cursor reaches the member records, even though only the array is forwarded.
        short count = message.ReadShort();
        int roomId = message.ReadInt();
        short maxNum = message.ReadShort();

        var data = new MemberInfo[count];
        for (int i = 0; i < count; ++i)
        {
            data[i].uid = message.ReadString();
            data[i].nick = message.ReadString();
            data[i].sex = message.ReadShort();
            data[i].avatar = message.ReadInt();
            data[i].level = message.ReadShort();
            data[i].proficient = message.ReadShort();
            data[i].master = message.ReadShort();
            data[i].status = message.ReadShort();
        }
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnMemberListNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    static bool OnMemberJoinNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        MemberInfo data = new MemberInfo();
        data.uid = message.ReadString();
        data.nick = message.ReadString();
        data.sex = message.ReadShort();
        data.avatar = message.ReadInt();
        data.level = message.ReadShort();
        data.proficient = message.ReadShort();
        // The join notification carries no master or status field, so master is set to 0 and
        // status keeps its default of 0.
        data.master = 0;
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnMemberJoinNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    public static void RequestQuitRoom(int roomId)
    {
        // Payload is roomId as an int. The ack is code 2016, and other members get 2017.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2015);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(roomId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckQuitRoom(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        // A bare short status is forwarded, not a struct.
        short status = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckQuitRoom", status, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool OnMemberQuitNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();

        MemberInfo data = new MemberInfo();
        data.uid = message.ReadString();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnMemberQuitNotify", data, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// uid is written before roomId, which is the reverse of the parameter order. The server reads
    /// them in the written order.
    /// </summary>
    public static void RequestKickMember(int roomId, string uid)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2018);
        Message message = new Message();
        message.AddObject(head);
        message.AddString(uid);
        message.AddObject(roomId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnAckKickMember(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        // The kicker receives this status. The kicked player is reported separately through code
        // 2020.
        short status = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnAckKickMember", status, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool OnMemberKickedNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        MemberInfo data = new MemberInfo();
        data.uid = message.ReadString();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnMemberKickedNotify", data, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public static void RequestPrepairedStatus(short status)
    {
        // Sends only the ready status, with no room or user id. Every member receives the result
        // as code 2022, with uid and status.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2021);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(status);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnMemberPrepairedNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        MemberInfo data = new MemberInfo();
        data.uid = message.ReadString();
        data.status = message.ReadShort();
        UISystem.Instance.FindWindow<CoopMazeHall>().SendMessage("OnMemberPrepairedNotify", data, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public static void RequestStartFight(string info)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2023);
        Message message = new Message();
        message.AddObject(head);
        message.AddString(info);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnFightStartNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        // The payload is mazeInfo (string) followed by roomId (int).
        string mazeInfo = message.ReadString();
        int roomId = message.ReadInt();
        // If a CoopMazeMain window is already open, the notification is logged and ignored, so the
        // window is neither created twice nor joined twice.
        if (UISystem.Instance.FindWindow<CoopMazeMain>() != null)
        {
            Debug.LogWarning("The team master received a fight start notify");
            return true;
        }

        // Join runs in the creation callback, so it is called only once the window instance
        // exists.
        UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeMain", (UIWindow layer) =>
        {
            (layer as CoopMazeMain).Join(roomId, mazeInfo);
        });

        return true;
    }

    /// <summary>
    /// Only op, param1 and param2 are written. The server adds the sender's uid and nick to the
    /// notification it sends out.
    /// </summary>
    public static void RequestSyncStatus(SyncData data)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2025);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(data.op);
        message.AddObject(data.param1);
        message.AddString(data.param2);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnSyncStatusNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        SyncData data = new SyncData();
        data.uid = message.ReadString();
        data.nick = message.ReadString();
        data.op = message.ReadShort();
        data.param1 = message.ReadInt();
        data.param2 = message.ReadString();

        // Op 1 is treated as chat. The chat log receives the raw text, and param2 is then replaced
        // by its sensitive-word-filtered version before the fight window sees it. Moving the
        // filter above the AddChat call would change what the log shows.
        if (data.op == 1)
        {
            ChatServer.Chat chat = new ChatServer.Chat();
            chat.srcUID = data.uid;
            chat.srcName = data.nick;
            chat.type = ChatMessageType.ChatMessageType_Channel;
            chat.bIsMe = (data.uid == UserData.Instance.Info.UID);
            chat.content = data.param2;
            chat.channelName = "coopParty";
            chat.time = DateTime.Now;
            ChatServer.Instance.AddChat(chat);
            data.param2 = LanguageSystem.Instance.Sensitive.Filter(data.param2, true);
        }

        // A sync that arrives while no fight window is open is dropped.
        var ui = UISystem.Instance.FindWindow<CoopMazeMain>();
        if (ui != null)
            ui.OnSyncStatusNotify(data);

        return true;
    }

    public static void RequestFinishFight(string info)
    {
        // info is sent as a single string. Finishing arrives back as code 2028.
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2027);
        Message message = new Message();
        message.AddObject(head);
        message.AddString(info);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnFightFinishNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        string info = message.ReadString();

        // The string is forwarded unchanged to the fight window's OnFightFinishNotify.
        UISystem.Instance.FindWindow<CoopMazeMain>().SendMessage("OnFightFinishNotify", info, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    public static void RequestQuitFight(int roomId)
    {
        ProtocolBase.msgHead head = new ProtocolBase.msgHead(2029);
        Message message = new Message();
        message.AddObject(head);
        message.AddObject(roomId);
        ChatServer.Instance.Client.Send(message.Result(), message.Length());
    }

    static bool OnFightQuitNotify(byte[] buffer)
    {
        Message message = new Message(buffer);
        message.ReadHead();
        string info = message.ReadString();

        var ui = UISystem.Instance.FindWindow<CoopMazeMain>();
        // Unity's implicit bool conversion on an Object is false both when the reference is null
        // and when the object has been destroyed, so a torn-down window is skipped as well.
        if (ui)
            ui.SendMessage("OnFightQuitNotify", info, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
