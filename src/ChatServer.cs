/*
 * Keeps a connection to a chat server and turns its packets into Chat entries, which go into one
 * static list that both connection objects share. Two GameObjects are created on demand: Instance
 * for the local server and CrossServer for the cross-server one. Each registers its packet
 * handlers on Client in Init, and isCrossChat changes which identity, channel names and incoming
 * channel messages it uses. After a successful connect, OnConnect sends a login, and OnLoginAck
 * then joins channels and seeds welcome text. Handlers parse incoming packets into Chat objects or
 * UI broadcasts and append through AddChat, while the Send methods frame outgoing text as a
 * protocol struct followed by strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChatServer : ActiveClient
{
    /// <summary>
    /// One chat line shown to the player. Each construction takes the next value of the static
    /// counter, so counters rise in creation order and GetNewChatIndex can find entries newer than
    /// a counter it was given.
    /// </summary>
    public class Chat
    {
        /// <summary>
        /// Seconds that OnServerToChannel waits before adding the chat; zero adds it at once.
        /// </summary>
        public float delay = 0f;
        public static int s_counter = 0;

        public int counter;

        public Common.ChatMessageType type;
        public string channelName;
        public bool bIsSystem = false;
        public bool bIsCrossServer = false;
        public bool bIsMe = false;

        public bool bBroadCast = true;
        public bool bNeedChannelName = true;

        string m_strSrcUID;
        public string srcName;
        public string dstName;
        string m_strContent;
        public string title
        {
            get;
            protected set;
        }
        public System.DateTime time;

        public Chat()
        {
            counter = ++s_counter;
        }

        public string srcUID
        {
            get
            {
                return m_strSrcUID;
            }
            set
            {
                m_strSrcUID = value;
            }
        }

        public string content
        {
            get
            {
                return m_strContent;
            }
            set
            {
                m_strContent = value;

                // System text skips the sensitive-word filter, so callers must set bIsSystem
                // before assigning content; changing bIsSystem afterwards does not refilter the
                // stored text.
                if (!bIsSystem)
                {
                    m_strContent = LanguageSystem.Instance.Sensitive.Filter(value, true);
                }

                // Scans the stored text for each user link. For "<a href=\"event:user_42\">x</a>"
                // the digits 42 are read as the uid, then the search resumes at the next closing
                // tag. The loop ends when IndexOf returns -1.
                int i = 0;
                string filterStr = "<a href=\"event:user_";
                while (i >= 0 && i < m_strContent.Length)
                {
                    i = m_strContent.IndexOf(filterStr, i);
                    if (i < 0 || i > m_strContent.Length)
                        break;

                    int s = i + filterStr.Length;
                    int e = s;
                    // Only the run of digits right after the prefix counts, so a link with no
                    // digits yields an empty uid.
                    while (e < m_strContent.Length && char.IsNumber(m_strContent[e]))
                    {
                        e++;
                    }

                    string uid = m_strContent.Substring(s, e - s);

                    // 预请求排行榜
                    UserData.Instance.Ranks.GetRankUser(uid);

                    // If no closing tag follows, i becomes -1 and the outer loop stops.
                    i = m_strContent.IndexOf("</a>", i);
                }
            }
        }
    };

    /// <summary>
    /// Set only on the CrossServer object. It switches the login identity, the channel prefixes and
    /// which incoming channel messages are kept.
    /// </summary>
    bool isCrossChat = false;

    /// <summary>
    /// Lazily creates a separate, scene-persistent object for cross-server chat. Init runs before
    /// isCrossChat is set, and Init itself never reads the flag; only later packet handlers and
    /// senders do.
    /// </summary>
    public static ChatServer CrossServer
    {
        get
        {
            if (_crossserver == null)
            {
                GameObject go = new GameObject();
                _crossserver = go.AddComponent<ChatServer>();

                _crossserver.Init();
                _crossserver.isCrossChat = true;
                _crossserver.gameObject.name = "CrossServerChatCenter";
                GameObject.DontDestroyOnLoad(_crossserver.gameObject);
            }

            return _crossserver;
        }
    }

    private static ChatServer _crossserver = null;

    protected static ChatServer instance { get; set; }
    /// <summary>
    /// Lazily creates the local chat object on a new GameObject that survives scene loads. It is a
    /// different object from CrossServer, but both share the static chat list.
    /// </summary>
    public static ChatServer Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject();
                instance = go.AddComponent<ChatServer>();

                instance.Init();
                instance.gameObject.name = typeof(ChatServer).ToString();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public bool isBanned { get; protected set; }
    public string BannedTime { get; protected set; }

    /// <summary>
    /// Static, so Instance and CrossServer append to the same list, and Chats returns that list
    /// from either object.
    /// </summary>
    static List<Chat> m_listChats = new List<Chat>();

    public List<Chat> Chats
    {
        get
        {
            return m_listChats;
        }
    }

    /// <summary>
    /// Drops system chats whose content is null or empty, and chats whose source is blacklisted.
    /// Otherwise it appends the chat, raises Dirty and removes the oldest entries until at most 100
    /// remain. With 100 stored, a new chat pushes out index 0.
    /// </summary>
    public void AddChat(Chat chat)
    {
        if (chat.bIsSystem && string.IsNullOrEmpty(chat.content))
            return;

        if (Singleton<BlackList>.Instance.Contains(chat.srcUID))
            return;

        m_listChats.Add(chat);
        Dirty = true;


        while (m_listChats.Count > 100)
        {
            m_listChats.RemoveAt(0);
        }
    }

    /// <summary>
    /// Empties the list shared by both connections, but clears only this object's Dirty flag.
    /// </summary>
    public void ClearChat()
    {
        m_listChats.Clear();
        Dirty = false;
    }

    /// <summary>
    /// Returns the index of the first chat whose counter is greater than the given one, scanning
    /// back from the newest and relying on counters rising along the list. With counters 5, 6, 7
    /// and counter 6, the scan stops at index 1 and returns 2. If every counter is greater it
    /// returns 0; if none is, it returns Count.
    /// </summary>
    public int GetNewChatIndex(int counter)
    {
        int i = m_listChats.Count - 1;
        for (; i >= 0; i--)
        {
            if (m_listChats[i].counter <= counter)
                break;
        }

        return ++i;
    }

    bool m_bNoticeNewChat = false;
    /// <summary>
    /// Raised on every added chat; lowered by ClearChat or by any caller through the setter.
    /// </summary>
    public bool Dirty
    {
        get
        {
            return m_bNoticeNewChat;
        }
        set
        {
            m_bNoticeNewChat = value;
        }
    }

    /// <summary>
    /// A subscriber may claim a channel message by returning true. With several subscribers, only
    /// the last handler's return value counts, as with any multicast delegate.
    /// </summary>
    public delegate bool Process(ChatProtocol.ServerToChannel msg);
    public event Process onServerToChannel;

    /// <summary>
    /// Raised with false when the server rejects the login, and with true after channels are joined
    /// and welcome text is seeded.
    /// </summary>
    public event Action<bool> onLoginAck;

    /// <summary>
    /// Sets heartbeat timing and binds each packet type number to its handler. Both singleton
    /// getters call this before any StartWork can connect.
    /// </summary>
    public override void Init()
    {
        // 发送心跳包的间隔时间
        heartbeatInterval = 5.0f;
        // 收到服务器返回最大允许秒数
        timeout = 15.0f;

        // 返回码
        Client.RegisterMsg(5, OnReturnCode);
        //	登录ACK
        Client.RegisterMsg(101, OnLoginAck);
        //	心跳ACK
        Client.RegisterMsg(2, OnHeartAck);
        //	进入频道成功通知
        Client.RegisterMsg(108, OnEnterChannelSucess);
        //	进入频道失败通知
        Client.RegisterMsg(109, OnEnterChannelFailure);
        //	点对点倒发
        Client.RegisterMsg(112, OnServerToChannel);
        //	点对点服务器转发
        Client.RegisterMsg(113, OnServerToTarget);

        Client.RegisterMsg(117, OnBan);

        RealtimeBattleMessageParser.Init();
        CoopMazeMessageParser.Init();
    }

    protected void Update()
    {
        // Runs the base connection tick first, then the battle message parser, every frame.
        base.Update();

        RealtimeBattleMessageParser.Update();
    }

    protected override void SendHeartbeat()
    {
        ChatProtocol.Heart data = new ChatProtocol.Heart(0);
        // The size field counts the bytes after itself: the whole struct minus the width of size.
        // For a 12-byte struct with a 4-byte int size field, head.size is 8, while the send below
        // still passes all 12 bytes.
        data.head.size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ChatProtocol.Heart)) - System.Runtime.InteropServices.Marshal.SizeOf(data.head.size.GetType());
        byte[] msg = ChatProtocol.StructToBytes(data);
        Client.Send(msg, System.Runtime.InteropServices.Marshal.SizeOf(typeof(ChatProtocol.Heart)));
    }

    /// <summary>
    /// Connects only when both the passport IP and port are non-empty; a port that is not numeric
    /// makes int.Parse throw.
    /// </summary>
    public void StartWork()
    {
        if ((string.IsNullOrEmpty(UserPassportData.ChatPort)) || string.IsNullOrEmpty(UserPassportData.ChatIP))
            return;

        StartWork(UserPassportData.ChatIP, int.Parse(UserPassportData.ChatPort));
    }

    public void StartWorkCrossChat(string ip, int port)
    {
        ip = ip.Replace("http://", "");
        ip = ip.Replace("/", "");
        StartWork(ip, port);
    }

    /// <summary>
    /// On success, sends the login packet: the struct, a fixed key string, then uid and nickname.
    /// The CrossServer object uses the cross-server identity instead. A failed connect sends
    /// nothing here.
    /// </summary>
    protected override void OnConnect(bool success)
    {
        if (!success)
            return;

        ChatProtocol.LoginReq login = new ChatProtocol.LoginReq(0);

        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(login);
        msg.AddString("serverkey");
        if (!isCrossChat)
        {
            msg.AddString(UserData.Instance.Info.UID);
            msg.AddString(UserData.Instance.Info.NickName);
        }
        else
        {
            msg.AddString(UserData.Instance.CrossServer.myCrossUID);
            msg.AddString(UserData.Instance.CrossServer.myCrossName);
        }

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    public static void CloseCrossServer()
    {
        // Stops the cross connection only if one was created. _crossserver is not cleared, so
        // CrossServer later returns this same object.
        if (_crossserver != null)
            _crossserver.StopWork();
    }

    //	进入军团频道
    private void EnterLegionChannel()
    {
        // With LegionID 0 no channel is joined; otherwise the channel is Legion_ plus the id, the
        // name OnServerToChannel checks against.
        if (UserData.Instance.Legion.LegionID == 0)
            return;

        ChatProtocol.EnterChannel channel = new ChatProtocol.EnterChannel(0);

        string leginChannelName = "Legion_" + UserData.Instance.Legion.LegionID.ToString();
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(channel);
        msg.AddString(leginChannelName);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    /// <summary>
    /// When a faction is set, joins two channels, Faction_ plus the faction and the shared
    /// FactionAll channel, each with its own message.
    /// </summary>
    public void EnterFactionChannel()
    {
        if (string.IsNullOrEmpty(UserData.Instance.MyFaction))
            return;

        ChatProtocol.EnterChannel channel = new ChatProtocol.EnterChannel(0);

        string factionChannelName = "Faction_" + UserData.Instance.MyFaction;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(channel);
        msg.AddString(factionChannelName);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();

        // 所有门派频道
        ChatProtocol.EnterChannel channelAll = new ChatProtocol.EnterChannel(0);

        ProtocolBase.Message msgAll = new ProtocolBase.Message();
        msgAll.AddObject(channelAll);
        msgAll.AddString("FactionAll");

        Client.Send(msgAll.Result(), msgAll.Length());
        msgAll.Close();
    }

    /// <summary>
    /// Cross-server counterpart. It joins TeamServerBattle_ plus the faction and
    /// TeamServerBattle_bothSide, the names SendToFaction and SendToAllFaction use when isCrossChat
    /// is set.
    /// </summary>
    public void EnterCrossFactionChannel()
    {
        if (string.IsNullOrEmpty(UserData.Instance.MyCrossServerFaction))
            return;

        ChatProtocol.EnterChannel channel = new ChatProtocol.EnterChannel(0);

        string factionChannelName = "TeamServerBattle_" + UserData.Instance.MyCrossServerFaction;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(channel);
        msg.AddString(factionChannelName);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();

        // 所有门派频道
        ChatProtocol.EnterChannel channelAll = new ChatProtocol.EnterChannel(0);

        ProtocolBase.Message msgAll = new ProtocolBase.Message();
        msgAll.AddObject(channelAll);
        msgAll.AddString("TeamServerBattle_bothSide");

        Client.Send(msgAll.Result(), msgAll.Length());
        msgAll.Close();
    }

    //	发送给指定用户
    public void SendToTarget(string targetid, string content)
    {
        // While banned, the private message is dropped without notice. The packet is the struct,
        // then the target id, then the text.
        if (isBanned)
            return;

        ChatProtocol.SendToTarget target = new ChatProtocol.SendToTarget(0);
        target.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Chat;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(target);
        msg.AddString(targetid);
        msg.AddString(content);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    //	发送到世界
    public void SendToWorldChannel(string content)
    {
        // World text goes to chat_world; on receipt, OnServerToChannel files any unrecognised
        // channel name as world.
        if (isBanned)
            return;

        ChatProtocol.SendToChannel target = new ChatProtocol.SendToChannel(0);
        target.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;

        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(target);
        msg.AddString("chat_world");
        msg.AddString(content);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    //	发送到军团
    public void SendToLegion(string content)
    {
        if (isBanned)
            return;

        // Needs a legion; the channel name is built the same way as in EnterLegionChannel.
        if (UserData.Instance.Legion.LegionID == 0)
            return;

        ChatProtocol.SendToChannel target = new ChatProtocol.SendToChannel(0);
        target.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(target);
        msg.AddString("Legion_" + UserData.Instance.Legion.LegionID.ToString());
        msg.AddString(content);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    //	发送到门派
    public void SendToFaction(string faction, string content)
    {
        ChatProtocol.SendToChannel target = new ChatProtocol.SendToChannel(0);
        target.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(target);
        // The channel prefix follows isCrossChat, matching the names joined by EnterFactionChannel
        // or EnterCrossFactionChannel.
        if (!isCrossChat)
            msg.AddString("Faction_" + faction);
        else
            msg.AddString("TeamServerBattle_" + faction);

        msg.AddString(content);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    public void SendToAllFaction(string content)
    {
        ChatProtocol.SendToChannel target = new ChatProtocol.SendToChannel(0);
        target.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;
        ProtocolBase.Message msg = new ProtocolBase.Message();
        msg.AddObject(target);

        // Targets the shared channel for all factions, local or cross-server by isCrossChat.
        if (!isCrossChat)
            msg.AddString("FactionAll");
        else
            msg.AddString("TeamServerBattle_bothSide");

        msg.AddString(content);

        Client.Send(msg.Result(), msg.Length());
        msg.Close();
    }

    /// <summary>
    /// Handles messages aimed at this player. The type picks one of three outcomes: notifications
    /// go to OnServerNotification, chat types build a Chat, and event types forward the raw content
    /// to the UI. Only the chat path stores anything, and the method always returns true.
    /// </summary>
    private bool OnServerToTarget(byte[] buffer)
    {
        ChatProtocol.ServerToTarget ack = ChatProtocol.ServerToTarget.Parse(buffer);

        Chat chat = null;
        switch (ack.m_n32MessageType)
        {
            case (int)Common.ChatMessageType.ChatMessageType_Notification:
                OnServerNotification(ack);
                break;
            case (int)Common.ChatMessageType.ChatMessageType_Chat:
                chat = new Chat();
                chat.channelName = "wisper";
                chat.bIsSystem = false;
                break;
            // Types 200 and 201 are matched by number and shown as system text in the legion and
            // sys channels.
            case 200:
                chat = new Chat();
                chat.channelName = "legion";
                chat.bIsSystem = true;
                break;
            case 201:
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                break;

            case (int)Common.ChatMessageType.ChatMessageType_LegionBattlePersonChange:
                UISystem.Instance.BroadcastMessage("OnLegionBattlePersonChange", ack.content);
                break;

            case (int)Common.ChatMessageType.ChatMessageType_FactionUnderAttack:
                UISystem.Instance.BroadcastMessage("OnFactionUnderAttack", ack.content);
                break;

            case (int)Common.ChatMessageType.ChatMessageType_CrossServerBattleUnderAttack:
                UISystem.Instance.BroadcastMessage("OnCrossServerBattleUnderAttack", ack.content);
                break;

            // Unknown types are only logged.
            default:
                Debug.Log("-------(): " + ack.m_n32MessageType);
                break;
        }

        if (chat != null)
        {
            // Every chat built here has broadcast turned off. bIsMe is set by comparing the source
            // with the player's own uid, which is the cross uid on the cross object.
            chat.bBroadCast = false;
            chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
            chat.srcUID = ack.src_id;
            chat.srcName = ack.src_name;
            chat.dstName = ack.dst_name;
            // bIsSystem was set in the switch before this assignment, so the content setter
            // filters only the whisper case.
            chat.content = ack.content;
            chat.time = System.DateTime.Now;

            string mychatuid = UserData.Instance.Info.UID;
            if (isCrossChat)
            {
                chat.bIsCrossServer = true;
                mychatuid = UserData.Instance.CrossServer.myCrossUID;
            }
            if (chat.srcUID == mychatuid)
            {
                chat.bIsMe = true;
            }

            AddChat(chat);
        }

        return true;
    }

    //	点对点倒发
    private bool OnServerToChannel(byte[] buffer)
    {
        // Handles channel traffic. The switch picks a channel bucket or a side effect for each
        // type. Any case that leaves chat null, such as a claimed message, another legion or the
        // coop party channel, adds nothing, and a few cases return early to drop the message.
        ChatProtocol.ServerToChannel ack = ChatProtocol.ServerToChannel.Parse(buffer);

        Chat chat = null;
        switch (ack.m_n32MessageType)
        {
            case (int)Common.ChatMessageType.ChatMessageType_Notification:
                {
                    // On the cross connection, notifications are dropped unless isCrossStandalone
                    // is true, which is its initial value.
                    if (isCrossChat && !isCrossStandalone)
                        return true;

                    chat = new Chat();
                    chat.channelName = "sys";
                    chat.bIsSystem = true;
                }
                break;
            case (int)Common.ChatMessageType.ChatMessageType_Channel:
                {
                    // If a subscriber returns true it has taken the message, and no chat is
                    // stored.
                    if (onServerToChannel != null
                        && onServerToChannel(ack))
                        break;

                    chat = new Chat();
                    // Legion messages are kept only for the player's current legion: with LegionID
                    // 12, Legion_12 becomes a legion chat and Legion_7 is dropped. A non-numeric
                    // suffix makes int.Parse throw.
                    if (ack.dst_name.StartsWith("Legion_"))
                    {
                        string legionid = ack.dst_name.Replace("Legion_", "");
                        if (UserData.Instance.Legion.LegionID != int.Parse(legionid))
                        {
                            chat = null;
                            break;
                        }
                        {
                            chat.channelName = "legion";
                        }
                    }
                    else if (ack.dst_name.StartsWith("Faction_")
                        || (ack.dst_name.StartsWith("TeamServerBattle_") && ack.dst_name != "TeamServerBattle_bothSide"))
                    {
                        string factionid = ack.dst_name.Replace("Faction_", "").Replace("TeamServerBattle_", "");
                        // Both own-faction prefixes are filed under faction.
                        // TeamServerBattle_bothSide is excluded above so that it reaches the
                        // FactionAll test next.
                        chat.channelName = "faction";
                        Debug.Log(string.Format("Server to channel {0} message: {1}", ack.dst_name, ack.content));
                    }
                    else if (ack.dst_name == "FactionAll" || ack.dst_name == "TeamServerBattle_bothSide")
                        chat.channelName = "FactionAll";
                    else if (ack.dst_name == "_coopParty_")
                    {
                        // Coop party traffic is never stored as chat.
                        chat = null;
                        break;
                    }
                    else
                    {
                        // Any other channel is world chat, which the cross connection ignores.
                        if (isCrossChat)
                            return true;

                        chat.channelName = "world";
                    }
                    chat.bIsSystem = false;
                }
                break;
            case (int)Common.ChatMessageType.ChatMessageType_Personal_BossRank:
                // Sets the boss rank flag only; no chat is made.
                UserData.Instance.Info.Boss = true;
                break;
            case (int)Common.ChatMessageType.ChatMessageType_Personal_WorldBossAward:
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                break;
            case (int)Common.ChatMessageType.ChatMessageType_WorldBossHP:
                UISystem.Instance.BroadcastMessage("OnBossHPChange", ack.content);
                break;
            case (int)Common.ChatMessageType.ChatMessageType_WorldBossAward:       // 扩展的发协议
                OnWorldBossAward(ack);
                break;
            case (int)Common.ChatMessageType.ChatMessageType_Notification_Legion:
                chat = new Chat();
                chat.channelName = "legion";
                chat.bIsSystem = false;
                break;
            case (int)Common.ChatMessageType.ChatMessageType_BossRank:
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                // 10 * 60 seconds, so this rank message is added ten minutes after arrival.
                chat.delay = 10 * 60f;
                break;
            case (int)Common.ChatMessageType.ChatMessageType_MakeSignSucess:       // 门派抢旗
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                break;
            case (int)Common.ChatMessageType.ChatMessageType_FactionMapChanged:    // 刷区域旗子
                UISystem.Instance.BroadcastMessage("OnFactionMapChanged", ack.content);
                break;
            case (int)Common.ChatMessageType.ChatMessageType_FactionNotice:    // 刷区域旗子公告
                chat = new Chat();
                chat.channelName = "faction";
                chat.bIsSystem = true;
                // Faction notices both add a system chat and notify the UI.
                UISystem.Instance.BroadcastMessage("OnFactionNotice", ack.content);
                break;
            default:
                break;
        }

        if (chat != null)
        {
            chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
            chat.srcUID = ack.src_id;
            chat.srcName = ack.src_name;
            // When a source id starts with php and its name equals the id, no sender name is
            // shown.
            if (ack.src_id.StartsWith("php") && ack.src_name == ack.src_id)
                chat.srcName = "";
            chat.dstName = ack.dst_name;
            chat.content = ack.content;
            chat.time = System.DateTime.Now;

            string mychatuid = UserData.Instance.Info.UID;
            if (isCrossChat)
            {
                chat.bIsCrossServer = true;
                mychatuid = UserData.Instance.CrossServer.myCrossUID;
            }
            if (chat.srcUID == mychatuid)
                chat.bIsMe = true;

            // Delayed chats are added through NextTick. The counter is renewed at that moment so
            // it exceeds the counters of chats added during the delay, which keeps counters rising
            // for GetNewChatIndex. The content was already filtered when assigned above.
            if (chat.delay > 0.0f)
            {
                GameClient.Instance.NextTick(() => { chat.counter = ++Chat.s_counter; AddChat(chat); }, chat.delay);
            }
            else
            {
                AddChat(chat);
            }


            // Runs at once, even for delayed chats; either of two fixed phrases triggers a refresh
            // of user ranks.
            if (chat.content.Contains("排名战中获得第一名") || chat.content.Contains("Ranked #1 in the Arena today!"))
            {
                UserData.Instance.RequestUserRanks();
            }
        }

        return true;
    }

    /// <summary>
    /// Read only by the notification branch of OnServerToChannel.
    /// </summary>
    public bool isCrossStandalone = true;

    private bool OnBan(byte[] buffer)
    {
        // Reads a length-prefixed UTF-8 string that follows the Ban struct.
        int index = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ChatProtocol.Ban));
        int size = (int)ChatProtocol.BytesToStruct(buffer, index, typeof(int));
        index += sizeof(int);
        string str = System.Text.Encoding.UTF8.GetString(buffer, index, size);

        // A level_N string adds a system chat from the chat_level_not_permitted template filled
        // with N, so level_20 fills in 20. Any other text is stored as BannedTime.
        if (str.StartsWith("level_"))
        {
            int level = int.Parse(str.Replace("level_", ""));

            Chat chat = new Chat();
            chat.channelName = "sys";
            chat.bIsSystem = true;
            chat.content = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("chat_level_not_permitted"),
                level.ToString());

            chat.time = System.DateTime.Now;

            AddChat(chat);

            return true;
        }

        BannedTime = str;

        return true;
    }

    private bool OnReturnCode(byte[] buffer)
    {
        // Acts only when the header type is 5, reading the int that follows the NullMsg header.
        ProtocolBase.NullMsg head = (ProtocolBase.NullMsg)ChatProtocol.BytesToStruct(buffer, typeof(ProtocolBase.NullMsg));
        int dataBufferLength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ProtocolBase.NullMsg));
        if (head.head.type == 5)
        {
            int retcode = (int)ChatProtocol.BytesToStruct(buffer, dataBufferLength, typeof(int));

            switch (retcode)
            {
                // Code 1 stops the connection and logs out once the dialog is dismissed. Code 2 is
                // only logged, code 3 adds a local whisper-channel notice, and other codes are
                // ignored.
                case 1:
                    StopWork();
                    GeneralMessageBoxController.Pop("chat_dup_login", "", ret =>
                    {
                        GameClient.Instance.Logout();
                    });
                    break;
                case 2:
                    DebugLog.Log("player doesn't login, will reconnect Chat Server");
                    break;
                case 3:
                    {
                        Chat chat = new Chat();
                        chat.channelName = "wisper";
                        chat.bIsSystem = false;
                        chat.bBroadCast = false;
                        chat.bNeedChannelName = false;
                        chat.type = Common.ChatMessageType.ChatMessageType_Channel;
                        chat.content = LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_fail");
                        chat.time = System.DateTime.Now;
                        AddChat(chat);
                        break;
                    }
            }
        }

        return true;
    }
    //	0或1,0表示不成功，1表示成功
    private bool OnLoginAck(byte[] buffer)
    {
        // The result int follows the NullMsg header.
        int dataBufferLength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ProtocolBase.NullMsg));
        //login ack
        int result = (int)ChatProtocol.BytesToStruct(buffer, dataBufferLength, typeof(int));
        // Any result other than 1 raises onLoginAck(false) and returns false without joining
        // channels.
        if (result != 1)
        {
            if (onLoginAck != null)
                onLoginAck(false);

            return false;
        }

        Debug.Log(string.Format("登录本地聊天服务器 {0}:{1} 成功", Client.ip, Client.port));


        // Channel joins are sent only after a successful login ack. The local object joins the
        // legion and faction channels; the cross object joins only the cross faction pair.
        if (isCrossChat == false)
        {
            EnterLegionChannel();
            EnterFactionChannel();
        }
        else
            EnterCrossFactionChannel();

        // Welcome and tip lines are seeded only while the shared list is empty, so a reconnect or
        // the second connection does not repeat them.
        if (Chats.Count == 0)
        {
            Chat chat = new Chat();
            chat.bIsSystem = true;
            chat.channelName = "sys";
            chat.bBroadCast = false;
            chat.content = LanguageSystem.Instance.IDTable.GetUIString("chat_welcome");
            AddChat(chat);

            Chat chat1 = new Chat();
            chat1.bIsSystem = true;
            chat1.channelName = "sys";
            chat1.bBroadCast = false;
            chat1.content = LanguageSystem.Instance.IDTable.GetUIString("chat_tips1");
            AddChat(chat1);

            Chat chat2 = new Chat();
            chat2.bIsSystem = true;
            chat2.channelName = "sys";
            chat2.bBroadCast = false;
            chat2.content = LanguageSystem.Instance.IDTable.GetUIString("chat_tips");
            AddChat(chat2);
        }

        if (onLoginAck != null)
            onLoginAck(true);

        // User info is requested after listeners have been told of the login.
        UserData.Instance.RequestUserInfo();

        return true;
    }

    //	心跳ACK
    private bool OnHeartAck(byte[] buffer)
    {
        OnHeartbeatAck();
        return true;
    }

    //	进入频道成功通知
    private bool OnEnterChannelSucess(byte[] buffer)
    {
        // The text length is the whole packet (head.size plus the width of size) minus the struct
        // and the int prefix. With head.size 20, a 4-byte size field and a 12-byte struct, 24 - 12
        // - 4 = 8 bytes are decoded from offset 16.
        ChatProtocol.EnterChannelSucess chatHead = (ChatProtocol.EnterChannelSucess)ChatProtocol.BytesToStruct(
            buffer, typeof(ChatProtocol.EnterChannelSucess));

        int index = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ChatProtocol.EnterChannelSucess));


        int bufferSize = chatHead.head.size
                    + System.Runtime.InteropServices.Marshal.SizeOf(chatHead.head.size.GetType())
                    - index - sizeof(int);
        string content = System.Text.Encoding.UTF8.GetString(buffer, index + sizeof(int), bufferSize);
        Debug.Log(content);

        return true;
    }

    //	进入频道失败通知
    private bool OnEnterChannelFailure(byte[] buffer)
    {
        // Same layout and arithmetic as the success handler; the text is only logged.
        ChatProtocol.EnterChannelFailure chatHead = (ChatProtocol.EnterChannelFailure)ChatProtocol.BytesToStruct(
            buffer, typeof(ChatProtocol.EnterChannelFailure));

        int index = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ChatProtocol.EnterChannelFailure));


        int bufferSize = chatHead.head.size
                    + System.Runtime.InteropServices.Marshal.SizeOf(chatHead.head.size.GetType())
                    - index - sizeof(int);
        string content = System.Text.Encoding.UTF8.GetString(buffer, index + sizeof(int), bufferSize);
        Debug.Log(content);

        return true;
    }

    /// <summary>
    /// Maps a notification keyword to a local update, and unrecognised keywords do nothing. Joining
    /// or leaving a legion refetches the legion, and OnAckUserLegion handles the reply.
    /// </summary>
    private void OnServerNotification(ChatProtocol.ServerToTarget ack)
    {
        string content = ack.content;
        switch (content)
        {
            case "boss":
                UISystem.Instance.BroadcastMessage("OnFightEnd");
                break;
            case "joinlegion":
            case "outlegion":
                GameServer.Instance.Request("legion.php?do=GetUserLegion", null, OnAckUserLegion);
                break;
            case "box":// 剧情箱子
                UserData.Instance.Info.SalaryCount += 1;
                break;
            case "thieve":
                // The thief button is enabled only if the root window carries a UserInfoNotice
                // component.
                if (UISystem.Instance.RootWindow.GetComponent<UserInfoNotice>() != null)
                {
                    UISystem.Instance.RootWindow.GetComponent<UserInfoNotice>().ThieveButtonActive = true;
                }
                break;
            case "friend":
                UserData.Instance.Info.FriendApplyNum += 1;
                break;
            case "pay":
                UserData.Instance.RequestUserInfo();
                break;
        }
    }

    /// <summary>
    /// Ignores network errors and failed replies. Otherwise it replaces the legion data and
    /// broadcasts a leave or join message to the UI, depending on whether LegionID is now 0. It
    /// then pops the matching message box with the legion name as its only argument.
    /// </summary>
    private void OnAckUserLegion(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
            return;

        UserData.Instance.Legion = new UserLegion(res.Data);

        string[] args = new string[1];
        if (UserData.Instance.Legion.LegionID == 0)
        {
            args[0] = UserData.Instance.Legion.LegionName;
            UISystem.Instance.BroadcastMessage("Chat_RejectLegion");
        }
        else
        {
            args[0] = UserData.Instance.Legion.LegionName;
            UISystem.Instance.BroadcastMessage("Chat_EnterLegion");
        }

        string str = "";
        if (UserData.Instance.Legion.LegionID == 0)
            str = "chat_exitlegion";
        else
            str = "chat_joinlegion";
        GeneralMessageBoxController.Pop(str, args, null);
    }

    /// <summary>
    /// Builds a system chat from a JSON payload: the localised header, then a ranked-award section
    /// and a last-award section when present. A parse error is logged, and the chat is still added
    /// with whatever text was built before the error.
    /// </summary>
    private void OnWorldBossAward(ChatProtocol.ServerToChannel ack)
    {
        Chat chat = new Chat();
        chat.bNeedChannelName = false;
        chat.channelName = "sys";
        chat.bIsSystem = true;
        chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
        chat.srcUID = ack.src_id;
        chat.srcName = ack.src_name;
        if (ack.src_id.StartsWith("php") && ack.src_name == ack.src_id)
            chat.srcName = "";
        chat.dstName = ack.dst_name;
        // bIsSystem is already true, so the sensitive-word filter is skipped, but every content
        // assignment still scans user links.
        chat.content = LanguageSystem.Instance.IDTable.GetUIString("bossAwardBegin");

        try
        {
            LitJson.JsonData json = LitJson.JsonMapper.ToObject(ack.content);
            if (json.Contains("RankAwards"))
            {
                chat.content = chat.content + ParseBossAward(json["RankAwards"], "bossAwardLine");
            }
            if (json.Contains("LastAwards"))
            {
                chat.content = chat.content + ParseBossAward(json["LastAwards"], "bossAwardEnd");
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        chat.time = System.DateTime.Now;
        AddChat(chat);
    }

    /// <summary>
    /// Renders each array entry on its own line, starting it with a newline, and returns the
    /// concatenation; an empty array yields an empty string.
    /// </summary>
    private string ParseBossAward(LitJson.JsonData data, string format)
    {
        string contentStr = "";
        for (int i = 0; i < data.Count; i++)
        {
            contentStr = contentStr + "\n";
            int type = int.Parse(data[i]["AwardType"].ToString());
            string value = LanguageSystem.Instance.IDTable.GetUIString("Award_" + type.ToString());
            // Types 1 to 3 append a count, 4 and 5 append a clickable link, and 7 appends a card
            // name and amount; any other type keeps only the localised label. For example, type 2
            // with AwardValue 50 gives the label plus " x50".
            switch (type)
            {
                case 1:        // 银元
                case 2:     // 钻石
                case 3:      // 门票(好友切磋)
                    value = value + " x" + data[i]["AwardValue"].ToString();
                    break;
                case 4:        // 卡牌
                    {
                        string cardId = data[i]["AwardValue"].ToString();
                        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
                        value = value + "<a href=\"event:card_" + card.CardId + "\"><u>[" + card.CardName + "]</u></a>";
                        break;
                    }
                case 5:        //符文
                    {
                        string cardId = data[i]["AwardValue"].ToString();
                        RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(cardId);
                        value = value + "<a href=\"event:card_" + rune.RuneId + "\"><u>[" + rune.RuneName + "]</u></a>";
                        break;
                    }
                case 7://卡牌碎片
                    {
                        string cardId = data[i]["AwardValue"].ToString();
                        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
                        value = value + card.CardName + " x" + data[i]["AwardAmount"].ToString();
                        break;
                    }
            }
            string[] values = new string[3];
            string name = data[i]["NickName"].ToString();
            string uid = data[i]["Uid"].ToString();
            // Uses the same event:user_ link form that the Chat content setter scans, so each
            // listed player triggers a rank lookup when the chat content is set.
            values[0] = "<a href=\"event:user_" + uid + "\"><u>" + name + "</u></a>";
            values[1] = value;
            values[2] = data[i]["Honor"].ToString();
            // The format template is filled with the player link, the award text and the honor
            // value, in that order.
            string bossAward = LanguageSystem.Instance.IDTable.GetUIString(format);
            contentStr += Common.FillString(bossAward, values);
        }

        return contentStr;
    }
}
