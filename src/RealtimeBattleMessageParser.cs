/*
 * Runs the realtime two-player battle handshake and the in-battle message exchange over the chat
 * server connection, and drives the loading, countdown, message-box and battle-window UI for it.
 * Init registers the notification handlers and must run before any server message can arrive;
 * Update must run every frame to age received invites and keep the hint flag in sync. The inviter
 * sends a request, the invitee's list receives an Invite, and the invitee answers with
 * ConfirmRealtimeBattle. The confirm and sync notifications then open or rebuild the battle window
 * held in battleGround. Later play, operate, user-control and chat notifications are forwarded to
 * that window, and are dropped while it is null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class RealtimeBattleMessageParser
{
    /// <summary>
    /// Invite received from another player; stays in inviteList until its expire timer runs out.
    /// </summary>
    public class Invite
    {
        public string uid;
        public int avatar;
        public string nick;
        public int sex;
        /// <summary>
        /// Seconds left before the invite lapses; Update subtracts unscaled frame time, so pausing
        /// time scale does not freeze it.
        /// </summary>
        public float expire;
        public bool exist
        {
            get
            {
                // Invite does not override Equals, so this checks for this exact object, not for
                // another entry with the same uid.
                return inviteList.Contains(this);
            }
        }
    }
    /// <summary>
    /// Shared by the invite notification, which appends, and Update, which removes lapsed entries;
    /// ConfirmRealtimeBattle and the confirm notification only zero expire and leave removal to
    /// Update.
    /// </summary>
    public static List<Invite> inviteList = new List<Invite>();
    /// <summary>
    /// Invite the local user accepted and whose confirm notification has not arrived yet.
    /// </summary>
    static Invite pendingConfirmInvite;
    /// <summary>
    /// Battle window created by the confirm or sync notifications; it is cleared whenever that
    /// window is closed through Backward.
    /// </summary>
    static BattleGroundBase battleGround
    {
        get;
        set;
    }
    public static bool isInBattle { get; protected set; }
    /// <summary>
    /// True from a successful invite ack until the countdown lapses or a confirm notification
    /// arrives for the local user as source.
    /// </summary>
    public static bool inviting { get; protected set; }
    static bool hint;
    public static bool showhint
    {
        get { return hint; }
        // The broadcast fires only on a real change, so the per-frame assignment in Update does
        // not spam the UI.
        set 
        { 
            if (hint == value)
                return;
            hint = value;
            UISystem.Instance.BroadcastMessage("SetRealtimeBattleHint", showhint);
        }
    }
    public static void Update()
    {
        // Example: an entry with expire 0.5 and a 0.6 s frame reaches -0.1 and is removed; i--
        // keeps the entry that shifted into index i from being skipped.
        for (int i = 0; i < inviteList.Count; i++)
        {
            Invite pair = inviteList[i];
            pair.expire -= Time.unscaledDeltaTime;
            if (pair.expire <= 0)
            {
                inviteList.RemoveAt(i);
                i--;
            }
        }
        // The hint follows the list: it shows while at least one invite is pending.
        showhint = inviteList.Count > 0;
    }
    /// <summary>
    /// Resets the flags and binds each server message id to its handler; call once, after the chat
    /// client exists.
    /// </summary>
    public static void Init()
    {
        isInBattle = false;
        inviting = false;
        ChatServer.Instance.Client.RegisterMsg(1002, OnRealtimeBattleInviteAck);
        ChatServer.Instance.Client.RegisterMsg(1003, OnRealtimeBattleInviteNotify);
        ChatServer.Instance.Client.RegisterMsg(1005, OnRealtimeBattle_ConfirmNotify);
        ChatServer.Instance.Client.RegisterMsg(1007, OnRealtimeBattle_SyncBattleNotify);
        ChatServer.Instance.Client.RegisterMsg(1009, OnRealtimeBattle_PlayFinishNotify);
        ChatServer.Instance.Client.RegisterMsg(1011, OnRealtimeBattle_OperateFinishNotify);
        ChatServer.Instance.Client.RegisterMsg(1013, OnRealtimeBattle_UserControlNotify);
        ChatServer.Instance.Client.RegisterMsg(1016, OnChatNotify);	//聊天
    }

    /// <summary>
    /// Sends an invite to the target uid with the local player's profile; the loading overlay stays
    /// up until the ack handler dismisses it.
    /// </summary>
    public static void RequestRealtimeBattleInvite(string uid, string nick)
    {
        RealtimeBattleProtocol.RealtimeBattle_Request msg = new RealtimeBattleProtocol.RealtimeBattle_Request();
        msg.uid = UserData.Instance.Info.UID;
        msg.nick = UserData.Instance.Info.NickName;
        msg.sex = (short)UserData.Instance.Info.Sex;
        // Avatar must hold an integer string, or int.Parse throws before anything is sent.
        msg.avatar = int.Parse(UserData.Instance.Info.Avatar);
        msg.targetUid = uid;
        msg.targetNick = nick;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
        UISystem.Instance.StartLoading();
    }

    /// <summary>
    /// Ack for the local player's own invite: status 1 means the invite went out, and any other
    /// value is shown as an error box.
    /// </summary>
    static bool OnRealtimeBattleInviteAck(byte[] buffer)
    {
        UISystem.Instance.OnLoadOK(null);
        var pkg = RealtimeBattleProtocol.RealtimeBattle_Ack.Parse(buffer);
        if (pkg.status != 1)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                string desc = null;
                if (pkg.status == (int)RealtimeBattleInviteAckType.OPPO_OFFLINE)
                {
                    desc = "realtimebattle_invite_offline";
                }
                else if (pkg.status == (int)RealtimeBattleInviteAckType.ALREADY_INVITED)
                {
                    desc = "realtimebattle_invite_alreday_invited";
                }
                // desc stays null for statuses not matched above.
                alphaBox.Init(desc, "dialog_sclose");
            });
            
            return true;
        }
        
        // Starts a countdown of the server-given expiretime; if it runs out before a confirm
        // notification arrives, inviting is reset and an expiry box is shown.
        inviting = true;
        UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", layer =>
               {
                   layer.GetComponent<LoadingBoxCountdown>().Init("realtimebattle_inviting", pkg.expiretime/* seconds */, ()=>
                   {
                       inviting = false;
                       UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", obj =>
                       {
                           obj.GetComponent<AlphaBox>().Init("realtimebattle_invite_expires", "dialog_sclose");
                       }); 
                   });
               });
        return true;
    }

    /// <summary>
    /// Adds an incoming invite with the server's expiry in seconds; a second invite from the same
    /// uid becomes a separate entry with its own timer.
    /// </summary>
    static bool OnRealtimeBattleInviteNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_Notify.Parse(buff);
        Invite invite=new Invite();
        invite.uid = pkg.sourceUid;
        invite.avatar = pkg.sourceAvatar;
        invite.sex = pkg.sourceSex;
        invite.nick = pkg.sourceNick;
        invite.expire = pkg.expiretime;
        inviteList.Add(invite);
        return true;
    }

    /// <summary>
    /// Answers an invite. A refusal zeroes expire so the next Update drops it; an acceptance keeps
    /// it in pendingConfirmInvite and shows loading until the confirm notification.
    /// </summary>
    public static void ConfirmRealtimeBattle(Invite invite, bool confirm)
    {
        RealtimeBattleProtocol.RealtimeBattle_Confirm msg = new RealtimeBattleProtocol.RealtimeBattle_Confirm();
        msg.sourceUid = invite.uid;
        if (confirm)
            msg.opp = (short)RealtimeBattleConfirmNotifyType.ACCETP;
        else
            msg.opp = (short)RealtimeBattleConfirmNotifyType.REFUSE;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
        if (!confirm)
        {
            invite.expire = 0;
            return;
        }

        UISystem.Instance.StartLoading();
        pendingConfirmInvite = invite;
    }

    /// <summary>
    /// Handles the confirm result for both sides: the first branch runs when the local user is the
    /// invitee (target), the second when they are the inviter (source).
    /// </summary>
    static bool OnRealtimeBattle_ConfirmNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_ConfirmNotify.Parse(buff);
        if (pkg.targetUid == UserData.Instance.Info.UID)
        {
            // Returns before OnLoadOK, so the invitee's loading overlay stays up.
            if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.BATTLE_READY)
            {
                // 对战即将开始, 请同步...
                return true;
            }
            
            UISystem.Instance.OnLoadOK(null);
            if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.ACCEPT)
            {
				// Zeroing expire makes Update remove the accepted invite on the next frame.
				if(pendingConfirmInvite!=null){
					pendingConfirmInvite.expire=0;
					pendingConfirmInvite=null;
				}
                UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", layer =>
                       {
                           // Gives the battle 30 seconds to sync; on timeout the invitee asks the
                           // server to end the battle and sees the expiry box.
                           layer.GetComponent<LoadingBoxCountdown>().Init("realtimebattle_syncbattle", 30/* seconds */, ()=>
                           {
                               UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", obj =>
                               {
                                   RequestBattleOver();
                                   obj.GetComponent<AlphaBox>().Init("realtimebattle_invite_expires", "dialog_sclose");
                               });
                           });
                       });
                // The invitee opens the battle window right away, passing the inviter's uid and
                // false.
                UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", layer =>
                {
                    battleGround = layer.GetComponent<BattleGroundBase>();
                    battleGround.StartRealtimeBattle(pkg.sourceUid, false);
                });
            }
            else
            {
                // Any non-accept status drops the pending invite and shows the matching reason.
                pendingConfirmInvite = null;
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                    string desc = null;
                    if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.OPPO_OFFLINE)
                    {
                        desc = "realtimebattle_invite_offline";
                    }
                    else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.NEGOTIATE_B)
                    {
                        desc = "passport_61103";
                    }
                    else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.SOURCE_OCCUPIED)
                    {
                        desc = "realtimebattle_invite_oppo_occupied";
                    }
                    else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.TARGET_OCCUPIED)
                    {
                        desc = "realtimebattle_invite_you_occupied";
                    }
                    alphaBox.Init(desc, "dialog_sclose");

                });
                // Only this status also sends a battle-over request on the invitee side.
                if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.TARGET_OCCUPIED)
                {
                    RequestBattleOver();
                }
            }
            return true;
        }
        // Inviter side: the invite is settled either way, so inviting is cleared.
        if (pkg.sourceUid == UserData.Instance.Info.UID)
        {
            inviting = false;
            UISystem.Instance.OnLoadOK(null);
            if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.ACCEPT)
            {
                // Unlike the invitee path, the inviter opens no window here; it waits for the sync
                // notification, and on timeout closes any battle window already open before ending
                // the battle.
                UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", layer =>
                       {
                           layer.GetComponent<LoadingBoxCountdown>().Init("realtimebattle_syncbattle", 30/* seconds */, ()=>
                           {

                               UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", obj =>
                               {
                                   if (battleGround != null)
                                   {
                                       UISystem.Instance.Backward(battleGround.gameObject);
                                       battleGround = null;
                                   }
                                   RequestBattleOver();
                                   obj.GetComponent<AlphaBox>().Init("realtimebattle_invite_expires", "dialog_sclose");
                               });
                           });

                       });
                return true;
            }
                
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                string desc = null;
                if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.OPPO_REFUSE)
                {
                    desc = "realtimebattle_invite_refused";
                }
                else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.OPPO_OFFLINE)
                {
                    desc = "realtimebattle_invite_offline";
                }
                else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.NEGOTIATE_A)
                {
                    desc = "passport_61103";
                }
                else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.SOURCE_OCCUPIED)
                {
                    desc = "realtimebattle_invite_you_occupied";
                }
                else if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.TARGET_OCCUPIED)
                {
                    desc = "realtimebattle_invite_oppo_occupied";
                }
                alphaBox.Init(desc, "dialog_sclose");
            });
           
            // Only this status also sends a battle-over request on the inviter side.
            if (pkg.status == (int)RealtimeBattleConfirmNotifyStatus.SOURCE_OCCUPIED)
            {
                RequestBattleOver();
            }
        }
        return true;
    }

    /// <summary>
    /// Reports the battle id and which uid moves first; the result arrives through the sync
    /// notification handler.
    /// </summary>
    public static void RequestSyncBattle(string battleId, string offensiveUid)
    {
        RealtimeBattleProtocol.RealtimeBattle_SyncBattleID msg = new RealtimeBattleProtocol.RealtimeBattle_SyncBattleID();
        msg.battleId = battleId;
        msg.offensiveUid = offensiveUid;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }

    /// <summary>
    /// Reacts to the battle-id sync status: create a new battle, rebuild an existing one from the
    /// game server, or dismiss loading and handle the union or offline statuses.
    /// </summary>
    static bool OnRealtimeBattle_SyncBattleNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_SyncBattleNotify.Parse(buff);

        DebugLog.Log("获得通知: 同步战斗Id 状态 " + pkg.status.ToString());
        if (pkg.status == (int)RealtimeBattleSyncBattleIDNotifyStatus.NOT_EXIST)
        {
            // A battle not yet known to the server starts fresh, passing the battle id and true.
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", layer =>
            {
                battleGround = layer.GetComponent<BattleGroundBase>();
                battleGround.StartRealtimeBattle(pkg.battleId, true);
            });
            return true;
        }

        // For an existing or auto battle, fight info is fetched from the game server by battle id
        // and the window is rebuilt from it.
        if (pkg.status == (int)RealtimeBattleSyncBattleIDNotifyStatus.EXIST || pkg.status == (int)RealtimeBattleSyncBattleIDNotifyStatus.AUTO_BATTLE)
        {
            UISystem.Instance.StartLoading();
            WWWForm form = new WWWForm();
            form.AddField("battleid", pkg.battleId);
            GameServer.Instance.Request("br.php?do=FightInfo", form, ret =>
            {
                UISystem.Instance.OnLoadOK(null);
                // On failure only the loading overlay is dismissed; any current battle window
                // stays open.
                if (!ret.Success)
                    return;
                
                // The old window is closed before the new one is created, so only one battle
                // window exists.
                if (battleGround != null)
                {
                    UISystem.Instance.Backward(battleGround.gameObject);
                    battleGround = null;
                }
                UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", layer =>
                {
                    battleGround = layer.GetComponent<BattleGroundBase>();
                    battleGround.RefreshBattle(ret, pkg.status);
                });
            });
            return true;
        }
        
        // Remaining statuses dismiss the loading overlay tied to the battle window, which covers
        // the sync countdown.
        if (battleGround != null)
        {
            UISystem.Instance.OnLoadOK(battleGround.gameObject);
        }
        
        if (pkg.status == (int)RealtimeBattleSyncBattleIDNotifyStatus.UNION)
        {
            return true;
        }
        // The opponent went offline: the window is closed, the user is told, and the battle is
        // ended on the server.
        if (pkg.status == (int)RealtimeBattleSyncBattleIDNotifyStatus.SOURCE_OFFLINE)
        {
            if (battleGround != null)
            {
                UISystem.Instance.Backward(battleGround.gameObject);
                battleGround = null;
            }
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", obj =>
            {
                obj.GetComponent<AlphaBox>().Init("realtimebattle_invite_offline", "dialog_sclose");
            });
            RequestBattleOver();
        }
        return true;
    }

    /// <summary>
    /// Reports that the local player's animation for the given round has finished.
    /// </summary>
    public static void RequestPlayFinish(short round)
    {
        RealtimeBattleProtocol.RealtimeBattle_PlayFinishRequest msg = new RealtimeBattleProtocol.RealtimeBattle_PlayFinishRequest();
        msg.uid = UserData.Instance.Info.UID;
        msg.round = round;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }

    static bool OnRealtimeBattle_PlayFinishNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_PlayFinishNotify.Parse(buff);
        
        // Only the opponent's report sets the flag; the local player's echo is just logged.
        if (pkg.uid != UserData.Instance.Info.UID)
        {
            if (battleGround != null)
            {
                battleGround.IsOppoPlayFinish = true;
            }
            DebugLog.Log("获得通知：用户 " + pkg.uid + " 战斗动画播放完毕");
            return true;
        }
        DebugLog.Log("获得通知：我的战斗动画播放完毕");
        return true;
    }

    public static void RequestOperateFinish()
    {
        RealtimeBattleProtocol.RealtimeBattle_OperateFinishRequest msg = new RealtimeBattleProtocol.RealtimeBattle_OperateFinishRequest();
        msg.uid = UserData.Instance.Info.UID;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }

    /// <summary>
    /// Continues the battle on every operate-finish notification, whichever uid it carries.
    /// </summary>
    static bool OnRealtimeBattle_OperateFinishNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_OperateFinishNotify.Parse(buff);
        DebugLog.Log("获得通知：用户 " + pkg.uid + " 操作完毕");

        if (battleGround != null)
        {
            battleGround.ContinueRealtimeBattle();
        }
            
        return true;
    }

    
    /// <summary>
    /// Asks the server to end the current battle; called on sync timeouts, occupied statuses and
    /// opponent disconnects.
    /// </summary>
    public static void RequestBattleOver()
    {
        RealtimeBattleProtocol.RealtimeBattle_BattleOverRequest msg = new RealtimeBattleProtocol.RealtimeBattle_BattleOverRequest();
        msg.uid = UserData.Instance.Info.UID;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }

    /// <summary>
    /// Status is cast to short before sending, so values outside the short range wrap.
    /// </summary>
    public static void RequestUserControl(int status)
    {
        RealtimeBattleProtocol.RealtimeBattle_UserControlRequest msg = new RealtimeBattleProtocol.RealtimeBattle_UserControlRequest();
        msg.uid = UserData.Instance.Info.UID;
        msg.status = (short)status;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }

    /// <summary>
    /// Forwards the uid and status unchanged to the battle window.
    /// </summary>
    static bool OnRealtimeBattle_UserControlNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_UserControlNotify.Parse(buff);
        if (battleGround != null)
        {
            battleGround.OnUserStatusChanged(pkg.uid, pkg.status);
        }
        return true;
    }

    /// <summary>
    /// Sends raw chat text; filtering happens on the receiving side.
    /// </summary>
    public static void RequestChat(string content)
    {
        RealtimeBattleProtocol.RealtimeBattle_ChatRequest msg = new RealtimeBattleProtocol.RealtimeBattle_ChatRequest();
        msg.uid = UserData.Instance.Info.UID;
        msg.content = content;
        ChatServer.Instance.Client.Send(msg.Data(), msg.Length());
    }
    
    static bool OnChatNotify(byte[] buff)
    {
        var pkg = RealtimeBattleProtocol.RealtimeBattle_ChatNotify.Parse(buff);
        if (battleGround != null)
        {
            // Incoming text passes through the sensitive-word filter before it reaches the battle
            // window; messages that arrive with no window open are discarded unfiltered.
            string filteredContent = LanguageSystem.Instance.Sensitive.Filter(pkg.content, true);
            battleGround.OnChatNotify(pkg.uid, filteredContent);
        }
        return true;
    }
}
