/*
 * Builds JSON requests for the passport service and handles their replies for every login route,
 * plus account, binding and server-list calls. Each public method fills a JsonData with a
 * "callPara" object and a "serviceName", then hands it to PassportServer.Request with a
 * PassportCallback. Most login callbacks copy the fields of the shared m_DefaultServer into
 * "returnObjs" and then save that object through WritePassPort. Several routes also set the shared
 * PassportServer.UDID_FOR_PP and re-issue themselves through GameClient.Instance.NextTick until
 * the reply carries "returnObjs". Later calls such as GetUsedGameServers, SwitchServer and
 * BindIDCard read the identifiers and login type that those earlier calls left in UserPassportData
 * and PassportServer.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace PP
{
    /// <summary>
    /// Static and stateless apart from m_DefaultServer, which every login success branch reads for
    /// the GS_* fields and every retry reads for its server id. It must therefore be assigned
    /// before any login reply is handled. Callers get results only through the PassportCallback
    /// they pass in, and that callback runs inside the reply handler rather than when the method
    /// returns.
    /// </summary>
    public static class PassportAccount
    {
        //默认服务器
        public static GameServerItem m_DefaultServer;
        /// <summary>
        /// Saves the reply's "returnObjs" object. Login callbacks call it only after writing
        /// pp_login_type and the GS_* fields into that object, so those added fields are part of
        /// what gets saved. When the key is absent or null nothing is written and nothing is
        /// reported.
        /// </summary>
        static void WritePassPort(CallbackData ret)
        {
            // Contains is checked before the indexer so that a reply without the key is skipped
            // instead of being read.
            if (ret.data.Contains("returnObjs"))
            {
                if (ret.data["returnObjs"]!=null)
                {
                    // ToJson turns the JsonData subtree back into a JSON string, and that string
                    // is what UserPassportData.writePassPort receives.
                    UserPassportData.writePassPort(ret.data["returnObjs"].ToJson());
                }
            }
           
        }

        #region OPPO登陆
        /// <summary>
        /// Starts a game session with startGameJson, using the id passed as ssoid as the udid. The
        /// reply handler, its retry rule and its GS_* fill are the same as in most of the other
        /// device-style logins below. This route also stamps PassportServer.UDID_FOR_PP into the
        /// saved object, which the other routes do not do.
        /// </summary>
        public static void LoginByOppoSDK(PassportCallback cb, string serverID, string ssoid)
        {
            Debug.Log("PassportAccount LoginByOppoSDK  UDID_FOR_PP =" + ssoid);
            // Every request in this class uses this shape: a "callPara" object with the call's
            // arguments and a top-level "serviceName" that picks the server operation. The field
            // names are part of the wire format, so renaming any of them changes what the server
            // receives.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = ssoid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            // The lambda runs when PassportServer.Request delivers a reply. All decisions about
            // retrying or finishing are made here and not at the call site.
            PassportServer.Request(param, new PassportCallback((ret)=> {
                if (ret.Success)
                {
                    // A successful reply without "returnObjs" means the session is not ready yet.
                    // Only a reply with the object goes on to be filled and saved.
                    if (ret.data.Contains("returnObjs")&& ret.data["returnObjs"]!=null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        // Server details come from m_DefaultServer and not from the serverID
                        // argument, so the saved object always describes the default server,
                        // whichever id was requested.
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        // GS_NAME was written two lines above, so this line depends on that order.
                        // The JsonData values become strings when concatenated; for example, a
                        // gsName "S1" and a userName "alice" give "S1-alice".
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        // This line records which identifier the session was opened under, so
                        // later calls that send PassportServer.UDID_FOR_PP and this saved object
                        // agree with each other.
                        ret.data["returnObjs"]["UDID_FOR_PP"] = PassportServer.UDID_FOR_PP;
                        // The save happens after all the fields are added and before cb runs, so a
                        // handler that reads UserPassportData already sees this session.
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        // The retry passes m_DefaultServer.gsId rather than the original serverID,
                        // and it returns before cb. As a result cb fires only once, when a later
                        // attempt either fails or brings back "returnObjs". Attempts continue for
                        // as long as the server keeps answering success with no object.
                        GameClient.Instance.NextTick(() => LoginByOppoSDK(cb, m_DefaultServer.gsId, ssoid), 3);
                        return;
                    }
                }
                // This point is reached for failures and for completed successes. cb therefore
                // gets the raw reply on failure and the filled reply on success.
                cb(ret);
            }));
        }
        #endregion

        #region 用户名登陆
        /// <summary>
        /// 用户名密码登陆
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        public static void LoginByUserName(string username, string password, string serverId, PassportCallback cb)
        {
            // Username and password login through checkUserActivedJson. The nested handler turns
            // some reply codes into follow-up calls and passes others straight to cb. Client type,
            // release channel and locale travel with the credentials.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userPassword"] = password;
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "checkUserActivedJson";
            // The extra array lists reply codes for Request. The handler below branches on 90204,
            // 60020 and 90235 from this list.
            PassportServer.Request(param, new PassportCallback(_checkUserActivedJsonCb), new string[] { "90204", "60020", "90234", "90235" });
            //回调
            void _checkUserActivedJsonCb(CallbackData ret)
            {
                // Code 90204 is checked before Success. That reply is handed to
                // ActiveUserWithGameServer with null captcha values, and the same cb goes along so
                // it receives that call's outcome instead of this one.
                if (ret.ReturnCode == "90204")
                {
                    ActiveUserWithGameServer(username, password, serverId, null, null, cb);
                    return;
                }
                if (ret.Success)
                {
                    // Replies 60020 and 90235 go to cb untouched, without the login type being set
                    // or the local type being written.
                    if (ret.data.Contains("returnCode") && ret.ReturnCode == "60020")
                    {
                        cb.Invoke(ret);
                        return;
                    }
                    if (ret.data.Contains("returnCode") && ret.ReturnCode == "90235")
                    {
                        cb.Invoke(ret);
                        return;
                    }

                    // A successful reply whose "returnObjs" is null restarts the whole login at
                    // once with the same arguments. Unlike the device logins there is no NextTick
                    // delay, so the next request is sent from inside this handler.
                    if (ret.data["returnObjs"] == null)
                    {
                        LoginByUserName(username, password, serverId, cb);
                        return;
                    }
                    // On this route only pp_login_type is added to the reply. No GS_* fields are
                    // written and WritePassPort is not called, so whatever handles cb sees the
                    // object as the server sent it plus this one field.
                    ret.data["returnObjs"]["pp_login_type"] = "username";
                    // writeLocalType gets a different number on each route in this class: 0 here,
                    // 1 in LoginByFaceBook, 2 in LoginByAppleID and 3 in LoginByUdid.
                    UserPassportData.writeLocalType(0);
                    //activeGame
                    Action<int> activeGame = null;
                    activeGame = (retryCount) =>
                    {
                        if (retryCount <= 0)
                        {
                            return;
                        }
                        ActiveUserWithMultiGameServer(username, password, serverId, null, null, new PassportCallback((ret2) =>
                        {
                            if (!ret2.Success)
                            {
                                GameClient.Instance.NextTick(() => activeGame(retryCount - 1), 1f);
                            }
                            if (ret2.ReturnCode == "0")
                            {
                                DebugLog.LogWarning("用户 " + username + " 激活服务器 " + serverId + " 成功");
                            }
                            if (ret2.ReturnCode == "90102")
                            {
                                DebugLog.LogWarning("用户 " + username + " 激活服务器 " + serverId + " 失败，已经激活过此服务器");
                            }
                        }));
                    };
                }
                // Reached on failure and after the success handling above; the 90204 and
                // pass-through branches returned earlier.
                cb.Invoke(ret);
            }
        }
        #endregion

        #region 手机登陆
        /// <summary>
        /// Asks checkUserActivedWithUdidJson whether an account exists for a phone-based udid. A
        /// successful reply is tagged as a phone login and handed back; nothing is saved and no
        /// retry happens here.
        /// </summary>
        public static void CheckPhoneActivited(PassportCallback cb, string phone, bool isAutoLogin = false)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            // Normally the device udid and the phone are concatenated; for example, a
            // PassportServer.UDID of "abc" and a phone of "5551234" send "abc5551234". With
            // isAutoLogin the phone argument is sent on its own, so the caller must pass an
            // already combined value.
            if (!isAutoLogin)
            {
                param["callPara"]["udid"] = PassportServer.UDID + phone;
            }
            else
            {
                param["callPara"]["udid"] = phone;
            }
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["serviceName"] = "checkUserActivedWithUdidJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "phone";
                        // The phone number is written into the reply so that code handling cb can
                        // read it next to the account data.
                        ret.data["returnObjs"]["telephone"] = phone;
                    }
                }
                // cb runs for every reply, whether it succeeded or not and whether or not
                // "returnObjs" was present.
                cb.Invoke(ret);
            }));
        }

        #endregion
        #region 游客登陆
        /// <summary>
        /// Guest login through startGuestJson, keyed only by PassportServer.UDID and the game name.
        /// Replies 60020 and 90235 are passed to cb unchanged. A success without "returnObjs"
        /// retries against the default server, and a full success is saved with local type 3.
        /// </summary>
        public static void LoginByUdid(PassportCallback cb, string serverID)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["serviceName"] = "startGuestJson";
            // The code array given to Request here holds the same two codes that the handler
            // passes straight through.
            PassportServer.Request(param,new PassportCallback((ret) =>
                    {
                        if (ret.Success)
                        {
                            if (ret.data.Contains("returnCode") && ret.ReturnCode == "60020")
                            {
                                cb.Invoke(ret);
                                return;
                            }
                            if (ret.data.Contains("returnCode") && ret.ReturnCode == "90235")
                            {
                                cb.Invoke(ret);
                                return;
                            }
                            if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                            {
                                ret.data["returnObjs"]["pp_login_type"] = "device";
                                ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                                ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                                ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                                ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                                ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                                ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                                ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                                ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                                ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                                // WritePassPort runs before writeLocalType, so both the session
                                // object and the local type are in place by the time cb runs.
                                WritePassPort(ret);
                                UserPassportData.writeLocalType(3);
                            }
                            else
                            {
                                DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                                // Same three-second retry pattern as in LoginByOppoSDK; cb is
                                // deferred until an attempt ends without needing a retry.
                                GameClient.Instance.NextTick(() => LoginByUdid(cb, m_DefaultServer.gsId), 3);
                                return;
                            }
                        }
                        cb.Invoke(ret);
                    }), new string[] { "60020", "90235" });
        }
        #endregion

        #region 应用宝登陆
        /// <summary>
        /// startGameJson login in which openId is sent as the udid, and pf and pfKey are forwarded
        /// as extra call parameters. Reply handling matches LoginByOppoSDK, except that UDID_FOR_PP
        /// is not written into the saved object.
        /// </summary>
        public static void LoginByYYB(PassportCallback cb, string openId, string serverId, string pf, string pfKey)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = openId;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverId;
            param["callPara"]["pf"] = pf;
            param["callPara"]["pfKey"] = pfKey;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        // The retry repeats openId, pf and pfKey, so every attempt carries the
                        // same credentials and only the server id switches to the default.
                        GameClient.Instance.NextTick(() => LoginByYYB(cb, openId, m_DefaultServer.gsId, pf, pfKey), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }

        #endregion
        #region 快用登陆

        /// <summary>
        /// Token login through dashiLoginJson that sends usertoken as accessToken along with userid
        /// and channelcode. It also derives PassportServer.UDID_FOR_PP from the "uid" field at the
        /// top level of the reply, not the one inside "returnObjs".
        /// </summary>
        public static void LoginByQuick(PassportCallback cb, string serverID, string usertoken, string userid, string channelcode)
        {
            // The channelcode1 to channelcode4 warnings trace the value through each branch in the
            // log.
            Debug.LogWarning("channelcode1" + channelcode);
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["accessToken"] = usertoken;
            param["callPara"]["uid"] = userid;
            param["callPara"]["channelCode"] =  channelcode;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "dashiLoginJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        if(ret.data.Contains("uid") && ret.data["uid"] != null)
                        {
                            // ToJson wraps string values in quotes and Replace strips them. For
                            // example, channelcode "c1" with uid "42" gives "dashi_c1@42", and a
                            // numeric uid 42 gives the same result. The assignment comes before
                            // WritePassPort, so later calls in the same frame already see the new
                            // value.
                            PassportServer.UDID_FOR_PP = "dashi_" + channelcode +"@"+ ret.data["uid"].ToJson().Replace("\"","");
                            Debug.LogWarning("channelcode2" + channelcode);
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        Debug.LogWarning("channelcode3"+ channelcode);
                        // In the retry branch UDID_FOR_PP is set from "uid" before the next
                        // dashiLoginJson attempt is scheduled, so calls that run between attempts
                        // use this identifier.
                        PassportServer.UDID_FOR_PP = "dashi_" +channelcode+"@"+ ret.data["uid"].ToJson().Replace("\"", "");
                        Debug.LogWarning("channelcode4" + channelcode);
                        // The retry repeats the same token, user id and channel against
                        // m_DefaultServer.gsId.
                        GameClient.Instance.NextTick(() => LoginByQuick(cb, m_DefaultServer.gsId, usertoken, userid, channelcode), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion
        #region 拐卖登陆
        /// <summary>
        /// startGameJson login with userid as the udid. Reply handling, the default-server fill and
        /// the three-second retry are the same as in LoginByOppoSDK, and no local type is written.
        /// </summary>
        public static void LoginByGuaiMao(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        GameClient.Instance.NextTick(() => LoginByGuaiMao(cb, m_DefaultServer.gsId, userid), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion

        #region 当乐登陆
        /// <summary>
        /// Token login through dangleloginJson that sends accessToken and umid. On success it
        /// follows the common fill-and-save path, and the retry keeps both values.
        /// </summary>
        public static void LoginByDownJoy(PassportCallback cb, string serverID, string accessToken, string umid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["accessToken"] = accessToken;
            param["callPara"]["umid"] = umid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "dangleloginJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        // The token sent on a retry is the one captured at the first call. If that
                        // token has been replaced in the meantime, the retries still send the old
                        // one.
                        GameClient.Instance.NextTick(() => LoginByDownJoy(cb, m_DefaultServer.gsId, accessToken, umid), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion

        #region FaceBook登陆
        /// <summary>
        /// startGameJson login with umid as the udid. It is the same as LoginByGuaiMao apart from
        /// the debug log and the local type 1 written after the save.
        /// </summary>
        public static void LoginByFaceBook(PassportCallback cb, string serverID, string umid)
        {
            Debug.Log("PassportAccount LoginByFaceBook");
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = umid;
            param["callPara"]["gameName"] = PassportServer.GameName;

            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                        // Written after WritePassPort, as on the other routes that record a local
                        // type.
                        UserPassportData.writeLocalType(1);
                        
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        GameClient.Instance.NextTick(() => LoginByFaceBook(cb, m_DefaultServer.gsId, umid), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }

        #endregion

        #region AppleID登陆
        //游客登录/第三方登录
        public static void LoginByAppleID(PassportCallback cb, string serverID, string appleID)
        {

            // startGameJson login keyed by appleID. A full success is saved with local type 2.
            // GetUsedGameServers and SwitchServer later send GameClient.Instance.m_strAppleId as
            // the identifier on this platform instead of the stored identifier.
            Debug.Log("LoginByAppleID");
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = appleID;
            param["callPara"]["selGsId"] = serverID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";// 登陆类型
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort; // 聊天服 端口
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp; // 聊天服 IP
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;  // 游戏服名字
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort; // 游戏服端口
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;  // 游戏描述
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp; // 游戏服IP
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType; //服类型
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                        // Type 2 marks this route in the same local-type scheme used by
                        // LoginByUserName, LoginByFaceBook and LoginByUdid.
                        UserPassportData.writeLocalType(2);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        GameClient.Instance.NextTick(() => LoginByAppleID(cb, m_DefaultServer.gsId, appleID), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }

        #endregion
        #region X7登陆
        /// <summary>
        /// First step of a two-step login. xiao7loginJson checks the value passed as userid, which
        /// is sent as accessToken. Any "guid" in the reply becomes UDID_FOR_PP with the prefix
        /// "xiao7_". For example, guid "9" gives "xiao7_9".
        /// </summary>
        public static void LoginByX7(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["accessToken"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "xiao7loginJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        if (ret.data.Contains("guid") && ret.data["guid"] != null)
                        {
                            // When "returnObjs" came back, the guid only updates UDID_FOR_PP; the
                            // session object is saved as filled.
                            PassportServer.UDID_FOR_PP = "xiao7_" + ret.data["guid"].ToJson().Replace("\"", "");
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        // Without "returnObjs", the follow-up is not another xiao7loginJson call.
                        // Instead LoginByX7Start opens the session through startGameJson, using
                        // the derived UDID_FOR_PP as the udid. If the reply has no guid either,
                        // the method returns without calling cb.
                        if (ret.data.Contains("guid") && ret.data["guid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "xiao7_" + ret.data["guid"].ToJson().Replace("\"", "");
                            GameClient.Instance.NextTick(() =>
                            LoginByX7Start(cb, m_DefaultServer.gsId, PassportServer.UDID_FOR_PP), 3);
                        }
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion

        #region Steam登陆
        /// <summary>
        /// Two-step login for Steam builds. steamLoginJson validates the value passed as userid,
        /// sent as accessToken, together with the app id. A "steamid" in the reply becomes
        /// UDID_FOR_PP with the prefix "steam_", and a reply without "returnObjs" goes on to
        /// LoginBySteamStart.
        /// </summary>
        public static void LoginBySteam(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["accessToken"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "steamLoginJson";
            // The app id is read from Steamworks.SteamUtils each time this is called and sent as a
            // decimal string.
            param["callPara"]["appid"] = Steamworks.SteamUtils.GetAppID().ToString();
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        // This route tags the session "username" instead of "device". That matches
                        // GetUsedGameServers, which sends regtype "username" whenever SteamManager
                        // reports the Steam platform.
                        ret.data["returnObjs"]["pp_login_type"] = "username";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        if (ret.data.Contains("steamid") && ret.data["steamid"] != null)
                        {
                            // The quotes are stripped as in the other routes. For example, steamid
                            // 7 gives "steam_7", and GetUsedGameServers later sends that string as
                            // the identifier.
                            PassportServer.UDID_FOR_PP = "steam_" + ret.data["steamid"].ToJson().Replace("\"", "");
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        // When there is no "returnObjs", the steamid-derived id drives
                        // LoginBySteamStart after the delay. With no steamid, cb is not called.
                        if (ret.data.Contains("steamid") && ret.data["steamid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "steam_" + ret.data["steamid"].ToJson().Replace("\"", "");
                            GameClient.Instance.NextTick(() =>
                            LoginBySteamStart(cb, m_DefaultServer.gsId, PassportServer.UDID_FOR_PP), 3);
                        }
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }

        #endregion
        #region 玩我登陆
        /// <summary>
        /// wmloginJson login that sends the device udid plus userId as uid and sessionId as
        /// accessToken. Here UDID_FOR_PP is the bare "uid" from the reply, without any prefix.
        /// </summary>
        public static void LoginByWanMe(PassportCallback cb, string serverID, string userId, string sessionId)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["uid"] = userId;
            param["callPara"]["accessToken"] = sessionId;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "wmloginJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        if (ret.data.Contains("uid") && ret.data["uid"] != null)
                        {
                            // For example, a reply uid of "u7" sets UDID_FOR_PP to "u7".
                            PassportServer.UDID_FOR_PP = ret.data["uid"].ToJson().Replace("\"", "") ?? "";
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        if (ret.data.Contains("uid") && ret.data["uid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = ret.data["uid"].ToJson().Replace("\"", "") ?? "";
                            // The retry calls wmloginJson again. It passes the new UDID_FOR_PP as
                            // the userId and keeps the original sessionId, so from then on the uid
                            // returned by the server replaces the caller's userId.
                            GameClient.Instance.NextTick(() =>
                            LoginByWanMe(cb, m_DefaultServer.gsId, PassportServer.UDID_FOR_PP, sessionId), 3);
                        }
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion
        #region X7 Start登陆
        /// <summary>
        /// Second step after LoginByX7. It opens a session with startGameJson, using the "xiao7_"
        /// id as the udid. On success it fills and saves like the other routes, and until
        /// "returnObjs" arrives it keeps calling itself every three seconds.
        /// </summary>
        public static void LoginByX7Start(PassportCallback cb, string serverID, string ugid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = ugid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        // A guid in this reply overwrites UDID_FOR_PP again, so the latest server
                        // value wins over the one derived in LoginByX7.
                        if (ret.data.Contains("guid") && ret.data["guid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "xiao7_" + ret.data["guid"].ToJson().Replace("\"", "");
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        if (ret.data.Contains("guid") && ret.data["guid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "xiao7_" + ret.data["guid"].ToJson().Replace("\"", "");
                            // Each retry uses the id just rebuilt from the guid, not the ugid
                            // argument. If a reply has no guid, cb is never called.
                            GameClient.Instance.NextTick(() =>
                            LoginByX7Start(cb, m_DefaultServer.gsId, PassportServer.UDID_FOR_PP), 3);
                        }
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion
        #region Steam Start登陆
        /// <summary>
        /// Second step after LoginBySteam. It opens the session with startGameJson, using the
        /// "steam_" id as the udid, and otherwise mirrors LoginByX7Start.
        /// </summary>
        public static void LoginBySteamStart(PassportCallback cb, string serverID, string ugid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = ugid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        // Kept as "username" so the saved login type matches the one from
                        // LoginBySteam.
                        ret.data["returnObjs"]["pp_login_type"] = "username";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        if (ret.data.Contains("steamid") && ret.data["steamid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "steam_" + ret.data["steamid"].ToJson().Replace("\"", "");
                        }
                        WritePassPort(ret);
                    }
                    else
                    {
                        if (ret.data.Contains("steamid") && ret.data["steamid"] != null)
                        {
                            PassportServer.UDID_FOR_PP = "steam_" + ret.data["steamid"].ToJson().Replace("\"", "");
                            // The retry loop ends only when a reply carries "returnObjs" or fails.
                            // A reply with neither "returnObjs" nor steamid leaves cb uncalled.
                            GameClient.Instance.NextTick(() =>
                            LoginBySteamStart(cb, m_DefaultServer.gsId, PassportServer.UDID_FOR_PP), 3);
                        }
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion
        #region 小米登陆
        /// <summary>
        /// startGameJson login with userid as the udid, following the common fill, save and retry
        /// pattern. No local type is written.
        /// </summary>
        public static void LoginByXiaoMi(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        // The retry passes userid unchanged and only switches the server to
                        // m_DefaultServer.gsId.
                        GameClient.Instance.NextTick(() => LoginByXiaoMi(cb, m_DefaultServer.gsId, userid), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion

        #region Ucgame
        //游客登录/第三方登录
        public static void LoginUGame(PassportCallback cb, string serverID, string userid, bool isLogin = true)
        {
            // Login through ucLoginJson that sends userid as "sid". isLogin decides what happens
            // when the reply is successful but has no "returnObjs": either a delayed follow-up
            // through AgainLoginUCGame, or an immediate cb.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["sid"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "ucLoginJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                // On success, "accountId" is turned into UDID_FOR_PP with the prefix "aligame_"
                // before anything else happens. GetUsedGameServers relies on this prefix and sends
                // nothing for this platform when the stored identifier lacks it.
                if(ret.Success)
                {
                    // 保存accountId
                    string accessId = ret.data["accountId"].ToString();
                    // 设置经通行证服务器端处理之后的流程
                    PassportServer.UDID_FOR_PP = "aligame_" + accessId;
                    
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";// 登陆类型
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort; // 聊天服 端口
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp; // 聊天服 IP
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;  // 游戏服名字
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort; // 游戏服端口
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;  // 游戏描述
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp; // 游戏服IP
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType; //服类型
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        //UC SDK登陆后会弹出登陆界面 如果不自己登陆就会报错
                        if (isLogin)
                        {
                            // The follow-up keeps the caller's serverID rather than the default
                            // server's id, and it logs in by udid through startGameJson.
                            GameClient.Instance.NextTick(() => AgainLoginUCGame(cb, serverID, PassportServer.UDID_FOR_PP), 3);
                            return;
                        }

                        // With isLogin false, the reply goes straight to cb with "returnObjs"
                        // still missing, so the caller must handle that case itself.
                        cb.Invoke(ret);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }

        /// <summary>
        /// 再次登陆
        /// </summary>
        /// <param name="cb"></param>
        static void AgainLoginUCGame(PassportCallback cb, string serverID, string udid)
        {
            // Called only from LoginUGame. It repeats startGameJson with the same udid and
            // serverID every three seconds until a reply carries "returnObjs" or fails, then
            // fills, saves and calls cb like the other routes.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = udid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        // Unlike the other retry branches this one logs nothing, and it keeps the
                        // serverID it was given.
                        GameClient.Instance.NextTick(() => AgainLoginUCGame(cb, serverID, udid), 3);
                        return;
                    }
                }
                cb.Invoke(ret);
            }));
        }
        #endregion


        #region 华为登陆
        /// <summary>
        /// startGameJson login with userid as the udid, using the common success and retry path. On
        /// failure it also shows an error for 90439 and 90438 before cb gets the reply.
        /// </summary>
        public static void LoginHuaWei(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            param["serviceName"] = "startGameJson";
            //游客登录
            PassportServer.Request(param, new PassportCallback((ret) =>
            {

                // On failure the else-if chain picks at most one message; any code not listed goes
                // to cb without one.
                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";// 登陆类型
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;//聊天服端口
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;//聊天服IP
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;//游戏服名字
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;//游戏服端口
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;//游戏描述
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;//游戏服IP
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;//服类型
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;//服ID
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        GameClient.Instance.NextTick(() => LoginHuaWei(cb, m_DefaultServer.gsId, userid), 3);
                        return;
                    }
                }
                else if(ret.ReturnCode== "90439")
                {
                    // Reads "returnObjs" on a failed reply. BAN_TIME decides which of the two
                    // texts is shown.
                    if (ret.data["returnObjs"].Contains("BAN_TIME") && ret.data["returnObjs"]["BAN_TIME"] != null)
                    {
                        // BAN_TIME is read as text and parsed as a long before Common.GetTime_New
                        // turns it into a DateTime. A value that is not an integer makes
                        // long.Parse throw inside this handler.
                        DateTime BAN_TIME = Common.GetTime_New(long.Parse(ret.data["returnObjs"]["BAN_TIME"].ToString()));
                        // "{0:F}" gives the full date and time pattern of the current culture.
                        // Replace then removes every space, so the text passed to the message has
                        // no spaces.
                        string time = string.Format("{0:F}", BAN_TIME).Replace(" ","");
                        // The formatted time is the single argument for the passport_9043901 text.
                        PassportServer.ShowPassportError("passport_9043901", new string[]{ time });
                    }
                    else
                    {
                        // Used when the ban reply has no BAN_TIME, so the message is shown without
                        // a time.
                        PassportServer.ShowPassportError("passport_9043902");
                    }
                    
                }
                else if (ret.ReturnCode == "90438")
                {
                    // Code 90438 shows the text under the passport_90404 key, not a key built from
                    // its own number.
                    PassportServer.ShowPassportError("passport_90404");
                }
                // cb runs after any error message has been shown, for both success and failure.
                cb.Invoke(ret);

            }));
        }
        #endregion

        #region 荣耀登陆
        /// <summary>
        /// Login through honorloginJson. It is the same as LoginHuaWei except that the SDK token is
        /// sent as accessToken and code 60004 gets its own message.
        /// </summary>
        public static void LoginByHonor(PassportCallback cb, string serverID, string userid)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = userid;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["selGsId"] = serverID;
            // The token is read from HonorSDKPlugin.Instance.userPlatformInfo when the request is
            // built. A retry calls this method again and reads the token afresh.
            param["callPara"]["accessToken"] = HonorSDKPlugin.Instance.userPlatformInfo["token"];
            param["serviceName"] = "honorloginJson";
            //游客登录
            PassportServer.Request(param, new PassportCallback((ret) =>
            {

                if (ret.Success)
                {
                    if (ret.data.Contains("returnObjs") && ret.data["returnObjs"] != null)
                    {
                        ret.data["returnObjs"]["pp_login_type"] = "device";// 登陆类型
                        ret.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;//聊天服端口
                        ret.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;//聊天服IP
                        ret.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;//游戏服名字
                        ret.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;//游戏服端口
                        ret.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;//游戏描述
                        ret.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;//游戏服IP
                        ret.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;//服类型
                        ret.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;//服ID
                        ret.data["returnObjs"]["GS_USER_NAME"] = ret.data["returnObjs"]["GS_NAME"] + "-" + ret.data["returnObjs"]["userName"];
                        WritePassPort(ret);
                    }
                    else
                    {
                        DebugLog.Log("登陆新UDID, 等待三秒后再次登陆");
                        GameClient.Instance.NextTick(() => LoginByHonor(cb, m_DefaultServer.gsId, userid), 3);
                        return;
                    }
                }
                else if (ret.ReturnCode == "90439")
                {
                    // This ban handling is the same as in LoginHuaWei, including the space-free
                    // time text.
                    if (ret.data["returnObjs"].Contains("BAN_TIME") && ret.data["returnObjs"]["BAN_TIME"] != null)
                    {
                        DateTime BAN_TIME = Common.GetTime_New(long.Parse(ret.data["returnObjs"]["BAN_TIME"].ToString()));
                        string time = string.Format("{0:F}", BAN_TIME).Replace(" ", "");
                        PassportServer.ShowPassportError("passport_9043901", new string[] { time });
                    }
                    else
                    {
                        PassportServer.ShowPassportError("passport_9043902");
                    }

                }
                else if (ret.ReturnCode == "60004")
                {
                    // 60004 is matched only on this route and is shown with a key of the same
                    // number.
                    PassportServer.ShowPassportError("passport_60004");
                }
                else if (ret.ReturnCode == "90438")
                {
                    PassportServer.ShowPassportError("passport_90404");
                }
                // Every reply reaches cb, just as in LoginHuaWei.
                cb.Invoke(ret);

            }));
        }
        #endregion

        #region 360登陆
        /// <summary>
        /// startGameJson login with loginType "qihoo360", sending the device udid, userId and
        /// token. No server id is sent. On success the reply is saved as it stands, without the
        /// GS_* fill or pp_login_type, and there is no retry.
        /// </summary>
        public static void LoginBy360(string userId, string token, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userId"] = userId;
            param["callPara"]["loginType"] = "qihoo360";
            param["callPara"]["accessToken"] = token;
            param["serviceName"] = "startGameJson";
            //游客登录
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    // WritePassPort does nothing if the reply has no "returnObjs", but cb still
                    // runs.
                    WritePassPort(ret);
                }
                cb.Invoke(ret);
            }));
        }

        /// <summary>
        /// 获取360token
        /// </summary>
        /// <param name="authCode"></param>
        /// <param name="cb"></param>
        public static void fetch360Token(string authCode, PassportCallback cb)
        {
            // Sends authCode as authorizationCode to fetch360Token, and the reply goes straight to
            // cb.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["authorizationCode"] = authCode;
            param["serviceName"] = "fetch360Token";
            PassportServer.Request(param, cb);
        }
        #endregion

        #region 在游戏服激活
        /// <summary>
        /// Sends activeGame with the credentials, device data and the optional captcha pair. A
        /// successful reply without "returnObjs" starts polling through checkUserActiveResult, and
        /// cb is handed on so that it receives the poll's final reply.
        /// </summary>
        public static void ActiveUserWithGameServer(string username, string password, string serverID, string challenge, string captcha, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userPassword"] = password;
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["locale"] = PassportServer.Locale;
            // LoginByUserName calls this with null for both captcha fields.
            param["callPara"]["captchaChallenge"] = challenge;
            param["callPara"]["captchaResponse"] = captcha;
            param["serviceName"] = "activeGame";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                if (ret.Success)
                {
                    // A successful reply without the object is not delivered. Instead,
                    // checkUserActiveResult is scheduled three seconds later with the same name
                    // and password.
                    if (!ret.data.Contains("returnObjs") || ret.data["returnObjs"] == null)
                    {
                        GameClient.Instance.NextTick(() => checkUserActiveResult(username, password, cb), 3);
                        return;
                    }
                }
                // Failures and successful replies that have "returnObjs" go to cb at once.
                cb.Invoke(ret);
            }));
        }
        /// <summary>
        /// Sends the same activeGame request as ActiveUserWithGameServer, but cb gets the first
        /// reply directly and there is no polling. Code 90102 is in the array passed to Request.
        /// </summary>
        public static void ActiveUserWithMultiGameServer(string username, string password, string serverID, string challenge, string captcha, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userPassword"] = password;
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["captchaChallenge"] = challenge;
            param["callPara"]["captchaResponse"] = captcha;
            param["serviceName"] = "activeGame";
            // Because no handler wraps cb, the caller has to deal with a reply that has no
            // "returnObjs" itself.
            PassportServer.Request(param, cb, new string[] { "90102" });
        }
        #endregion
        #region 在游戏服激活 成功回调
        /// <summary>
        /// Polls checkUserActiveResult every three seconds. It stops when a reply fails, returns
        /// 60020, or succeeds with "returnObjs"; then cb gets that reply. For example, 90401 first
        /// and then success with the object gives one retry followed by cb.
        /// </summary>
        static void checkUserActiveResult(string username, string password, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["callPara"]["userPassword"] = password;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["serviceName"] = "checkUserActiveResult";
            PassportServer.Request(param, new PassportCallback((ret) =>
            {
                // 90401 is checked first and always re-polls, whether Success is true or false.
                if (ret.ReturnCode == "90401")
                {
                    GameClient.Instance.NextTick(() => checkUserActiveResult(username, password, cb), 3);
                    return;
                }
                // 60020 is excluded before the object check, so that code reaches cb even if
                // "returnObjs" is missing.
                if (ret.ReturnCode != "60020" && ret.Success)
                {
                    if (!ret.data.Contains("returnObjs") || ret.data["returnObjs"] == null)
                    {
                        GameClient.Instance.NextTick(() => checkUserActiveResult(username, password, cb), 3);
                        return;
                    }
                }
                // The poll has no attempt limit, so cb runs only when one of the stop conditions
                // above is met.
                cb.Invoke(ret);
            }), new string[] { "90401", "60020" });
        }
        #endregion

        /// <summary>
        /// 检查游戏帐号是否已被其他设备激活
        /// </summary>
        public static void CheckGameActivatedByUdid(string username, PassportCallback cb)
        {
            // Sends checkGameActivatedByUdid with the username and the device udid. Codes 90204
            // and 90405 are listed for Request, and cb gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["serviceName"] = "checkGameActivatedByUdid";
            PassportServer.Request(param, cb, new string[] { "90204", "90405" });
        }

        #region 绑定抢修
        /// <summary>
        /// 抢修修改密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <param name="cb"></param>
        public static void ChangePwd(string username, string oldPassword, string newPassword, PassportCallback cb)
        {
            // Sends changePwd with the old and new passwords, the username and device data; cb
            // gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userPassword"] = oldPassword;
            param["callPara"]["newPassword"] = newPassword;
            param["callPara"]["userName"] = username;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "changePwd";
            PassportServer.Request(param, cb);
        }


        /// <summary>
        /// 抢修忘记密码
        /// </summary>
        public static void ForgetPwd(string username, PassportCallback cb)
        {
            // Sends forgetPwd for the given username. Only the locale is adjusted before sending.
            JsonData jsonobj = new JsonData();
            jsonobj["callPara"] = new JsonData();
            jsonobj["callPara"]["userName"] = username;
            jsonobj["callPara"]["gameName"] = PassportServer.GameName;
            jsonobj["callPara"]["udid"] = PassportServer.UDID;
            jsonobj["callPara"]["clientType"] = PassportServer.ClientType;
            jsonobj["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            // The value ZH_CN is mapped to CHS for this call only; any other locale is sent
            // unchanged, for example EN stays EN.
            if (PassportServer.Locale == "ZH_CN")
            {
                jsonobj["callPara"]["locale"] = "CHS";
            }
            else
            {
                jsonobj["callPara"]["locale"] = PassportServer.Locale;
            }
            jsonobj["serviceName"] = "forgetPwd";
            PassportServer.Request(jsonobj, cb);
        }

        /// <summary>
        /// 抢修修改用户名和密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public static void ChangeUserNameAndPwd(string username, string password, PassportCallback cb)
        {
            // Sends changeUserNameAndPwd with the new name and new password plus the device
            // fields. No current password is part of this request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["newPassword"] = password;
            param["callPara"]["newUserName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["locale"] = PassportServer.Locale;

            param["serviceName"] = "changeUserNameAndPwd";
            PassportServer.Request(param, cb);
        }




        /// <summary>
        /// 抢修绑定邮箱
        /// </summary>
        /// <param name="username"></param>
        /// <param name="userPassword"></param>
        /// <param name="newEmail"></param>
        public static void BindEmail(string username, string userPassword, string newEmail , PassportCallback cb)
        {
            // Sends bindEmail with the username, password and new address along with the udid and
            // locale. cb gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["newEmail"] = newEmail;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "bindEmail";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 发送验证码 重置密码
        /// </summary>
        public static void ChangePwdPhoneCode(string username, string newPassword, PassportCallback cb)
        {
            // Sends changePwdByPhone with the new password and a fixed gameRoleId. The telephone
            // code goes separately through CheckChangePwdPhoneCode, which uses the same username,
            // udid and locale.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["newPassword"] = newPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["gameRoleId"] = "12345";
            param["serviceName"] = "changePwdByPhone";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// Sends checkChangePwdByPhoneCode with the code the user typed; cb gets the reply
        /// directly.
        /// </summary>
        public static void CheckChangePwdPhoneCode(string username, string telephoneCode, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["telephoneCode"] = telephoneCode;
            param["callPara"]["locale"] = PassportServer.Locale;


            param["serviceName"] = "checkChangePwdByPhoneCode";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 在游戏里绑定邮箱
        /// </summary>
        /// <param name="newEmail"></param>
        public static void BindEmailByPhone(string newEmail, PassportCallback cb)
        {
            // Takes the username and gameRoleId from UserData.Instance.Info, so the in-game user
            // data must already be loaded before this is called.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = UserData.Instance.Info.UserName;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["newEmail"] = newEmail;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
            param["serviceName"] = "bindEmailByPhone";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 游客在游戏内绑定邮箱
        /// </summary>
        /// <param name="newEmail"></param>
        /// <param name="cb"></param>
        public static void GuestBindEmailByPhone(string newEmail, PassportCallback cb)
        {
            // Same as BindEmailByPhone without userName, so the request is tied to the device udid
            // and gameRoleId.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["newEmail"] = newEmail;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
            param["serviceName"] = "guestBindEmailByPhone";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 账号删除
        /// </summary>
        public static void UserDeleteAccount(string inputContent, PassportCallback cb)
        {
            // Sends deleteUser under the stored UserPassportData.UserName, with inputContent as
            // verifyCode.
            JsonData jsonData = new JsonData();
            jsonData["callPara"] = new JsonData();
            jsonData["callPara"]["userName"] = UserPassportData.UserName;
            jsonData["callPara"]["verifyCode"] = inputContent;    //输入密码
            jsonData["callPara"]["gameName"] = PassportServer.GameName;
            jsonData["serviceName"] = "deleteUser";             //H5交互需要
            PassportServer.Request(jsonData, cb);
        }
        /// <summary>
        /// Same deleteUser request as UserDeleteAccount, but the account is named by
        /// PassportServer.UDID_FOR_PP. The login route must therefore have set that value first.
        /// </summary>
        public static void UserDeleteAccountHUAWE(string inputContent, PassportCallback cb)
        {
            JsonData jsonData = new JsonData();
            jsonData["callPara"] = new JsonData();
            jsonData["callPara"]["userName"] = PassportServer.UDID_FOR_PP;
            jsonData["callPara"]["verifyCode"] = inputContent;    //输入密码
            jsonData["callPara"]["gameName"] = PassportServer.GameName;
            jsonData["serviceName"] = "deleteUser";             //H5交互需要
            PassportServer.Request(jsonData, cb);
        }
        #endregion

        #region 抢修运营邮件点击超链跳转

        /// <summary>
        /// 检查邮箱是否已经绑定
        /// </summary>
        /// <param name="username"></param>
        public static void CheckEmailIsExists(string username , PassportCallback cb)
        {
            // Sends checkEmailIsExists for the username. Its handler records the bound-email state
            // before cb runs, and codes 61100, 61102 and 61101 are listed for Request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["userName"] = username;
            param["serviceName"] = "checkEmailIsExists";
            PassportServer.Request(param, new PassportCallback((ret)=>
            {
                if (ret.Success)
                {
                    // Only a successful 61101 changes local state.
                    if (ret.ReturnCode == "61101")
                    {
                       
                        // The flag is only ever set to true here. Other replies leave it at
                        // whatever value it already had, so a false value has to come from
                        // elsewhere.
                        UserPassportData.hasBindEmail = true;
                    }
                }
                // cb always gets the reply, after the flag update.
                cb.Invoke(ret);
            }), new string[] { "61100", "61102","61101" });
        }



        #endregion

        #region 手机验证码登陆

        /// <summary>
        /// check captcha
        /// </summary>
        public static void CheckCaptcha(string captchaChallenge, string captchaResponse, PassportCallback cb)
        {
            // Sends checkCaptcha with the challenge and response pair plus the device udid and
            // locale; cb gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["captchaChallenge"] = captchaChallenge;
            param["callPara"]["captchaResponse"] = captchaResponse;
            param["serviceName"] = "checkCaptcha";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 获取服务器列表
        /// </summary>
        /// <param name="cb"></param>
        public static void GetServerList(PassportCallback cb)
        {
            // Logs the device udid, then requests getLoginGameServers for this game and locale.
            Debug.Log("udid---" + PassportServer.UDID);
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "getLoginGameServers";
            PassportServer.Request(param, cb);
        }
        /// <summary>
        /// 获取已激活服务器
        /// </summary>
        /// <param name="cb"></param>
        public static void GetUsedGameServers(PassportCallback cb)
        {
            // Requests getUsedGameServers. regtype and identifier are picked per platform in a
            // fixed order, so later checks override earlier ones. For the UCGame platform the call
            // may send nothing at all.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            // Steam builds always send regtype "username" with UDID_FOR_PP, the "steam_" id that
            // LoginBySteam or LoginBySteamStart set.
            if (SteamManager.IsSteamPlatform())
            {
                param["callPara"]["regtype"] = "username";
                param["callPara"]["identifier"] = PassportServer.UDID_FOR_PP;
            }
            else
            {
                // On other platforms the values come from the saved login data in
                // UserPassportData.
                param["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
                param["callPara"]["identifier"] = UserPassportData.User_Identifier;
            }
            // This runs after the Steam branch, so on the AppleID platform m_strAppleId replaces
            // whichever identifier was chosen above.
            if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.AppleID)
            {
                param["callPara"]["identifier"] = GameClient.Instance.m_strAppleId;
            }
            if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.UCGame)
            {
                // If the stored identifier is empty or lacks the "aligame_" prefix that LoginUGame
                // gives, the method returns before sending, and cb is not called.
                if (String.IsNullOrEmpty(UserPassportData.User_Identifier) || !UserPassportData.User_Identifier.StartsWith("aligame_"))
                {
                    return;
                }
            }
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "getUsedGameServers";
            // The two platform branches add 90401 to the listed codes; every other platform lists
            // only 90002.
            if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_HUAWEI)
            {
                PassportServer.Request(param, cb, new string[] { "90002", "90401" });
            }
            else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.Honor)
            {
                PassportServer.Request(param, cb, new string[] { "90002", "90401" });
            }
            else
            {
                PassportServer.Request(param, cb, new string[] { "90002" });
            }
        }

        /// <summary>
        /// 上报昵称服务器
        /// </summary>
        /// <param name="NickName"></param>
        public static void UpdataNickNameToPP(string NickName, PassportCallback cb)
        {
            // Sends updateRoleInfo with NickName as roleInfo and the stored login type, identifier
            // and GameServerID.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
            param["callPara"]["identifier"] = UserPassportData.User_Identifier;
            // The server id comes from UserPassportData.GameServerID, not from an argument, so it
            // is whatever server was last stored there.
            param["callPara"]["selGsId"] = UserPassportData.GameServerID;
            param["callPara"]["roleInfo"] = NickName;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "updateRoleInfo";
            PassportServer.Request(param, null);
        }

        /// <summary>
        /// 更新当前角色所在服务
        /// </summary>
        /// <param name="severID"></param>
        /// <param name="cb"></param>
        public static void SwitchServer(string severID, PassportCallback cb)
        {
            // Sends changeGameServer with the stored login type and identifier and the new server
            // id; cb gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
            param["callPara"]["identifier"] = UserPassportData.User_Identifier;
            // Same AppleID override as in GetUsedGameServers, so both calls name the account the
            // same way on that platform.
            if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.AppleID)
            {
                param["callPara"]["identifier"] = GameClient.Instance.m_strAppleId;
            }
            param["callPara"]["selGsId"] = severID;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "changeGameServer";
            PassportServer.Request(param, cb);
        }

        #endregion

        #region 绑定手机

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="cb"></param>
        public static void GetPhoneMessage(string phone, PassportCallback cb)
        {
            // Sends getTelephoneLoginCode for the phone number. Only gameName goes with it, and
            // 90401 is listed for Request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["telephone"] = phone;
            param["serviceName"] = "getTelephoneLoginCode";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }

        /// <summary>
        /// 手机登陆
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="message"></param>
        /// <param name="severID"></param>
        /// <param name="cb"></param>
        public static void PhoneMessageLogin(string phone, string message, string severID, PassportCallback cb)
        {
            // Sends telephoneLogin with the phone, the code in message and the device data. 90234
            // is listed for Request, and cb gets the reply directly.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["telephone"] = phone;
            param["callPara"]["telephoneCode"] = message;
            param["serviceName"] = "telephoneLogin";
            PassportServer.Request(param, cb, new string[] { "90234" });
        }

        /// <summary>
        /// 号码登录
        /// </summary>
        /// <param name="token"></param>
        /// <param name="cb"></param>
        public static void AutoNumberLogin(string token, PassportCallback cb)
        {
            // Sends quickPhoneLogin with the token as phoneToken and the same device fields as
            // PhoneMessageLogin, with the same listed code.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["clientType"] = PassportServer.ClientType;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
            param["callPara"]["phoneToken"] = token;
            param["serviceName"] = "quickPhoneLogin";
            PassportServer.Request(param, cb, new string[] { "90234" });
        }

        /// <summary>
        /// 绑定手机验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="userPassword"></param>
        /// <param name="cb"></param>
        public static void GetPhoneMessageBinding(string phone, string userPassword, PassportCallback cb, string userName = "")
        {
            // Sends bindTelephone. The stored username is used unless userName is given.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            // Only the empty string keeps the stored name. null counts as a given value and
            // replaces it, so the request then carries a null userName.
            if (userName != "")
            {
                param["callPara"]["userName"] = userName;
            }
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephone"] = phone;
            param["serviceName"] = "bindTelephone";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }

        /// <summary>
        /// Chenkback
        /// </summary>
        /// <param name="cb"></param>
        public static void GetIsBindPhone(string username, PassportCallback cb)
        {
            // Sends isBindPhone for the username, with 90401 listed for Request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = username;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "isBindPhone";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }


        /// <summary>
        /// 游戏内绑定邮箱获取验证码
        /// </summary>
        public static void GetEmailPhoneMessageBinding(string telephoneCode, PassportCallback cb)
        {
            // Sends checkBindEmailByPhoneCode with the in-game UserData username and the code.
            // 90401 is listed for Request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserData.Instance.Info.UserName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["telephoneCode"] = telephoneCode;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["serviceName"] = "checkBindEmailByPhoneCode";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }
        /// <summary>
        /// 游戏内绑定邮箱获取验证码、
        ///游客专属
        /// </summary>
        public static void GuestGetEmailPhoneMessageBinding(string phonecode, PassportCallback cb)
        {
            // Sends guestCheckBindEmailByPhoneCode with the code, the device udid and 90401
            // listed. The userName that reaches the server is the UserData one, because that
            // assignment comes last.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            param["callPara"]["userName"] = UserData.Instance.Info.UserName;
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephoneCode"] = phonecode;
            param["serviceName"] = "guestCheckBindEmailByPhoneCode";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }


        /// <summary>
        /// 游客绑定手机验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="userPassword"></param>
        /// <param name="cb"></param>
        public static void GetGuestPhoneMessageBinding(string phone, string userPassword, PassportCallback cb, string userName = "")
        {
            // Sends guestBindTelephone. It uses the same username choice as
            // GetPhoneMessageBinding, where only "" keeps UserPassportData.UserName.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            if (userName != "")
            {
                param["callPara"]["userName"] = userName;
            }
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephone"] = phone;
            param["serviceName"] = "guestBindTelephone";
            PassportServer.Request(param, cb, new string[] { "90401" });
        }

        /// <summary>
        /// 绑定手机
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="message"></param>
        /// <param name="userPassword"></param>
        /// <param name="cb"></param>
        public static void BindingPhone(string phone, string message, string userPassword, PassportCallback cb, string userName = "")
        {
            // Sends checkTelephoneCode with the phone, code and password. Passing a userName also
            // clears udid to "", so the account is then identified by the name alone and not by
            // this device.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            if (userName != "")
            {
                param["callPara"]["udid"] = "";
                param["callPara"]["userName"] = userName;
            }
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephone"] = phone;
            param["callPara"]["telephoneCode"] = message;
            param["serviceName"] = "checkTelephoneCode";
            PassportServer.Request(param, cb);
        }
        /// <summary>
        /// 绑定手机
        /// /游客模式
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="message"></param>
        /// <param name="userPassword"></param>
        /// <param name="cb"></param>
        public static void GuestBindingPhone(string phone, string message, string userPassword, PassportCallback cb, string userName = "")
        {
            // Sends guestCheckTelephoneCode. The userName and udid rules are the same as in
            // BindingPhone, including udid being cleared when a name is given.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            if (userName != "")
            {
                param["callPara"]["udid"] = "";
                param["callPara"]["userName"] = userName;
            }
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephone"] = phone;
            param["callPara"]["telephoneCode"] = message;
            param["serviceName"] = "guestCheckTelephoneCode";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 查询手机号是否额外绑定手机号
        /// </summary>
        /// <param name="username"></param>
        /// <param name="cb"></param>
        public static void checkBindCard(string username, PassportCallback cb)
        {
            // Sends isBindIDCard for the given username plus the device udid. 90424 and 90429 are
            // listed for Request.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = username;
            param["serviceName"] = "isBindIDCard";
            PassportServer.Request(param, cb, new string[] { "90424", "90429" });
        }

        /// <summary>
        /// use only,供游戏内绑定邮箱使用
        /// </summary>
        public static void BindingEmail(string phone, string message, string userPassword, PassportCallback cb, string userName = "")
        {
            // Sends exactly the same checkTelephoneCode request as BindingPhone, with the same
            // userName and udid rules. Only the summary differs.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = UserPassportData.UserName;
            if (userName != "")
            {
                param["callPara"]["udid"] = "";
                param["callPara"]["userName"] = userName;
            }
            param["callPara"]["userPassword"] = userPassword;
            param["callPara"]["locale"] = PassportServer.Locale;
            param["callPara"]["telephone"] = phone;
            param["callPara"]["telephoneCode"] = message;
            param["serviceName"] = "checkTelephoneCode";
            PassportServer.Request(param, cb);
        }

        /// <summary>
        /// 游戏内部绑定实名制
        /// </summary>
        /// <param name="username">很特殊这里需要传进来</param>
        /// <param name="ID"></param>
        /// <param name="IDName"></param>
        public static void BindIDCard(string username, string ID, string IDName, PassportCallback cb)
        {
            // Sends bindIDCard with the ID number and name. It switches to guestBindIDCard when
            // the stored login type is "device", which is the value most login routes above write
            // as pp_login_type.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            // Only null falls back to the stored name; an empty username is sent as it is.
            param["callPara"]["userName"] = username == null ? UserPassportData.UserName : username;
            param["callPara"]["idCard"] = ID;
            param["callPara"]["idCardName"] = IDName;

            param["serviceName"] = "bindIDCard";
            // The "device" check runs after serviceName is first set, so it overrides that
            // default.
            if (UserPassportData.PP_Login_Type == "device")
            {
                Debug.Log("登录方式是游客登录");
                param["serviceName"] = "guestBindIDCard";
            }
            PassportServer.Request(param, cb, new string[] { "90424" });
        }

        /// <summary>
        /// Reports play time through gameTime under the stored username. costTime is sent as its
        /// decimal text, for example 90 becomes "90".
        /// </summary>
        public static void CheckPPGameTime(int costTime, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["gameTime"] = costTime.ToString();
            param["callPara"]["userName"] = UserPassportData.UserName;
            param["serviceName"] = "gameTime";
            PassportServer.Request(param, cb);
        }


        #endregion


        #region 游客模式绑定实名制
        /// <summary>
        /// Guest form of CheckPPGameTime. It sends guestGameTime under the device udid without a
        /// username, and the time is converted the same way.
        /// </summary>
        public static void CheckPPGuestGameTime(int costTime, PassportCallback cb)
        {
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["gameTime"] = costTime.ToString();
            param["serviceName"] = "guestGameTime";
            PassportServer.Request(param, cb);
        }
        /// <summary>
        /// check游客模式是否绑定实名制
        /// </summary>
        /// <param name="username"></param>
        /// <param name="cb"></param>
        public static void checkGuestBindCard(string username, PassportCallback cb)
        {
            // Sends isGuestBindIDCard for the username and device udid. It lists 90234 in addition
            // to the two codes used by checkBindCard.
            JsonData param = new JsonData();
            param["callPara"] = new JsonData();
            param["callPara"]["udid"] = PassportServer.UDID;
            param["callPara"]["gameName"] = PassportServer.GameName;
            param["callPara"]["userName"] = username;
            param["serviceName"] = "isGuestBindIDCard";
            PassportServer.Request(param, cb, new string[] { "90424", "90429","90234" });
        }
        #endregion
    }
}
