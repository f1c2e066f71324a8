// Stand-in for the game's servers (not rebuilt): HTTP on 127.0.0.1 for the game server, passport and pay centre.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIns
{
    /// <summary>
    /// One request as the stand-in understood it. Op is the game operation (do=Op) or the passport
    /// serviceName; Form holds the form fields (unwrapped from the client's z/b transport form) or
    /// the passport callPara fields; Query holds the query parameters (from the URL or from mzsg).
    /// </summary>
    public sealed record StandInRequest(string Method, string Path, string Op, IReadOnlyDictionary<string, string> Query, IReadOnlyDictionary<string, string> Form, string Body);

    /// <summary>
    /// Game server, passport and pay centre stand-in. Answers come from data/&lt;path&gt;/&lt;Op&gt;.json,
    /// data/passport/&lt;serviceName&gt;.json and data/paycenter/&lt;serviceName&gt;.json; "{BASE}",
    /// "{HOST}" and "{CHAT_PORT}" in a file are replaced by this server's values. Accounts, players
    /// and nicknames are kept in memory. Every purchase or order answers unpaid.
    /// </summary>
    public partial class GameServerStandIn
    {
        class Account
        {
            public string UserName;
            public string Password;
            public string Uid;
            public string Key;
            public readonly Dictionary<string, string> Roles = new Dictionary<string, string>();
        }

        class Player
        {
            public string Uid;
            public string NickName = "";
            public string Sex = "0";
            public string UserName = "";
            public readonly Dictionary<string, JsonObject> Own = new Dictionary<string, JsonObject>();
            /// <summary>What the player has spent so far of each spending currency (CountSpending).</summary>
            public readonly Dictionary<string, int> Spent = new Dictionary<string, int>();
            /// <summary>The type (1 coins, 2 gems) of the tournament the player last acted on.</summary>
            public string MeleeType = "2";
        }

        static readonly string[] RefusedNickWords = { "admin", "gm" };

        readonly object m_objLock = new object();
        readonly List<StandInRequest> m_listRequests = new List<StandInRequest>();
        readonly Dictionary<string, Account> m_dictAccounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Player> m_dictPlayers = new Dictionary<string, Player>();
        readonly Dictionary<string, Player> m_dictSessions = new Dictionary<string, Player>();
        Player m_objLastPlayer;
        int m_n32NextId = 10000;

        HttpListener m_objListener;
        ChatStandIn m_objChat;

        public string BaseUrl { get; private set; }
        public int Port { get; private set; }
        public int ChatPort { get { return m_objChat == null ? 0 : m_objChat.Port; } }
        public string DataRoot { get; set; }

        /// <summary>Copy of every request received so far, oldest first.</summary>
        public IReadOnlyList<StandInRequest> Requests
        {
            get { lock (m_objLock) { return m_listRequests.ToArray(); } }
        }

        /// <summary>Chat lines received from clients, as (uid, channel or target, content).</summary>
        public IReadOnlyList<(string Uid, string Destination, string Content)> ChatMessages
        {
            get { return m_objChat == null ? Array.Empty<(string, string, string)>() : m_objChat.Messages; }
        }

        public GameServerStandIn(string dataRoot = null)
        {
            DataRoot = dataRoot ?? FindDataRoot();
        }

        /// <summary>Starts HTTP on 127.0.0.1 (a free port when 0) and chat on another free port; returns the base URL without a trailing slash.</summary>
        public string Start(int port = 0)
        {
            m_objChat = new ChatStandIn { AwayName = HeldName, HeldLiveTurn = HeldLiveTurn, LiveSurrender = LiveSurrender };
            m_objChat.Start();
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt > 10)
                        throw;
                    continue;
                }
                m_objListener = listener;
                Port = p;
                break;
            }
            BaseUrl = "http://127.0.0.1:" + Port;
            var thread = new Thread(Serve) { IsBackground = true, Name = "GameServerStandIn" };
            thread.Start();
            return BaseUrl;
        }

        /// <summary>Another player, elsewhere, already goes by this nickname.</summary>
        public void AddPlayer(string uid, string nickName)
        {
            lock (m_objLock)
            {
                m_dictPlayers[uid] = new Player { Uid = uid, NickName = nickName };
            }
        }

        public void Stop()
        {
            if (m_objListener != null)
            {
                m_objListener.Close();
                m_objListener = null;
            }
            if (m_objChat != null)
            {
                m_objChat.Stop();
                m_objChat = null;
            }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int p = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return p;
        }

        static string FindDataRoot()
        {
            string dir = AppContext.BaseDirectory;
            if (Directory.Exists(Path.Combine(dir, "data", "passport")))
                return Path.Combine(dir, "data");
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "stubs", "GameServer", "data");
                if (Directory.Exists(candidate))
                    return candidate;
            }
            return Path.Combine(dir, "data");
        }

        void Serve()
        {
            var listener = m_objListener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        /// <summary>The stand-in holds no art: a picture the client downloads (/public/images/...) is this blank 1x1 PNG, as missing art is a blank placeholder.</summary>
        static readonly byte[] BlankPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        void Answer(HttpListenerContext ctx)
        {
            int status = 200;
            string text;
            byte[] picture = null;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string sid = ctx.Request.Cookies["sid"]?.Value;
                string path = "/" + string.Join("/", ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
                if (path.StartsWith("/public/images/", StringComparison.Ordinal))
                    picture = BlankPicture;
                text = Handle(ctx.Request.HttpMethod, path, ctx.Request.Url.Query, body, ref sid);
                if (path.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
                    text = WithServerTime(text);
                if (text == null)
                {
                    status = 404;
                    text = "not found";
                }
                if (sid != null)
                    ctx.Response.AppendHeader("Set-Cookie", "sid=" + sid + "; Path=/");
            }
            catch (Exception e)
            {
                status = 500;
                text = e.ToString();
            }
            try
            {
                byte[] bytes = picture ?? Encoding.UTF8.GetBytes(text);
                ctx.Response.StatusCode = picture != null ? 200 : status;
                ctx.Response.ContentType = picture != null ? "image/png" : status == 200 ? "application/json; charset=utf-8" : "text/plain";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A game operation's successful answer carries the server time ("servertime": year-month-day-hour-minute-second), which the client's clock takes.</summary>
        static string WithServerTime(string text)
        {
            if (text == null || !text.StartsWith("{", StringComparison.Ordinal) || !(JsonNode.Parse(text) is JsonObject answer) || answer["status"]?.ToString() != "1")
                return text;
            answer["servertime"] = DateTime.Now.ToString("yyyy-M-d-H-m-s");
            return answer.ToJsonString();
        }

        /// <summary>Answers one request; null means 404. Public so tests can call it without HTTP. What the request's player spends in it is counted (CountSpending), and the copies in the player's decks are taken again from the player's cards and runes (SyncGroups).</summary>
        public string Handle(string method, string path, string query, string body, ref string sid)
        {
            lock (m_objLock)
            {
                Player player = sid != null && m_dictSessions.TryGetValue(sid, out Player known) ? known : m_objLastPlayer;
                int[] held = Held(player);
                string text = HandleRequest(method, path, query, body, ref sid);
                CountSpending(player, held);
                if (player != null)
                    SyncGroups(player);
                return text;
            }
        }

        string HandleRequest(string method, string path, string query, string body, ref string sid)
        {
            if (path.EndsWith("/httpService.do", StringComparison.OrdinalIgnoreCase))
                return HandlePassport(method, path, body);

            if (path.StartsWith("/bpass/api/", StringComparison.Ordinal))
                return BattlePassApi(method, path, body, sid);
            if (!path.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
                return HandleJsonService(method, path, body);

            var q = ParseUrlEncoded(query);
            var form = ParseUrlEncoded(body);
            if (form.TryGetValue("z", out string z))
            {
                var inner = Unwrap(z);
                form = new Dictionary<string, string>();
                foreach (var kv in inner)
                {
                    if (kv.Key == "mzsg")
                        foreach (var p in ParseUrlEncoded(kv.Value?.ToString()))
                            q[p.Key] = p.Value;
                    else
                        form[kv.Key] = kv.Value == null ? "" : (kv.Value is JsonValue v && v.TryGetValue(out string s) ? s : kv.Value.ToJsonString());
                }
            }
            q.TryGetValue("do", out string op);
            op ??= "";
            string folder = path.Substring(1, path.Length - ".php".Length - 1);
            Record(method, path, op, q, form, body);

            lock (m_objLock)
            {
                Player player = null;
                if (sid != null)
                    m_dictSessions.TryGetValue(sid, out player);
                player ??= m_objLastPlayer;

                if (folder == "login" && op == "PassportLogin")
                    return PassportLogin(form, ref sid);
                if (folder == "user" && op == "EditNickName")
                    return EditNickName(player, form);
                if (folder == "user" && op == "EditEnergy" && player != null)
                    return EditEnergy(player);
                if (LiveBattle(folder, op, form, player) is string live)
                    return live;
                if (folder == "palace" && player != null && (op == "Risk" || op == "Reset" || op == "NoCombat" || op == "Fight" || op == "SaveSelectedUserHoly" || op == "BuyHoly" || op == "buy" || op == "BuyItem" || op == "Skip" || op == "Charge"))
                    return Palace(player, op, form);
                if (folder == "SecretLand" && (op == "Exchange" || op == "GetExchange" || op == "BuyEnergy") && player != null)
                    return ExplorersExchange(player, op, form);
                if (folder == "seasonmapstagedlc" && (op == "ReceivePointAward" || op == "EditUserMapStages" || op == "PointAward") && player != null)
                    return op == "EditUserMapStages" ? DlcStageFight(player, form) : op == "PointAward" ? DlcPointAward(player).ToJsonString() : DlcReceivePointAward(player, form);
                if ((folder == "seasonmapstagedlc" && (op == "GetAchieveAward" || op == "ReceiveAchieveAward" || op == "ReceiveRankAward") || folder.StartsWith("seasonmapstage") && op == "GetMapAwardInfos") && player != null)
                    return DlcAwards(player, folder, op, form);
                if (folder == "SecretLand" && op == "Fight" && player != null)
                    return ExplorersFight(player, form);
                if (folder == "evilWave" && op == "BuyTicket" && player != null)
                    return EvilWaveBuyTicket(player);
                if (folder == "evilWave" && op == "SetNoviceGuide" && player != null)
                    return EvilWaveSetNoviceGuide(player, form);
                if (folder == "evilWave" && (op == "GetStore" || op == "BuyGoods") && player != null)
                    return EvilWaveStore(player, op, form);
                if (folder == "evilWave" && player != null && EvilWaveClearance(player, op, form) is string clearance)
                    return clearance;
                if (folder == "evilWave" && op == "BlockActions" && player != null)
                    return EvilWaveBlockActions(player, form);
                if (folder == "evilWave" && player != null && EvilWaveWashCardSkill(player, op, form) is string meditate)
                    return meditate;
                if (folder == "evilWave" && player != null && EvilWaveRevert(player, op, form) is string revert)
                    return revert;
                if (folder == "evilWave" && player != null && EvilWaveRun(player, op, form) is string evilWave)
                    return evilWave;
                if (player != null && Cards(player, folder, op, form) is string cards)
                    return cards;
                if (player != null && CardsEquip(player, folder, op, form) is string cardsEquip)
                    return cardsEquip;
                if (Tasks(player, folder, op, form) is string tasks)
                    return tasks;
                if (HandleSocial(player, folder, op, form) is string social)
                    return social;
                // A record's Url names what it replays in its query: the battles and adventures read the query with the form.
                Dictionary<string, string> asked = q.Concat(form).GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Last().Value);
                if (Adventures(player, folder, op, asked) is string adventures)
                    return adventures;
                if (Arena(player, folder, op, asked) is string arena)
                    return arena;
                if (Battle(player, folder, op, asked) is string battle)
                    return battle;
                if (Shops(player, folder, op, form) is string shops)
                    return shops;

                JsonObject answer = player != null && player.Own.TryGetValue(folder + "/" + op, out JsonObject own) ? own : Load(folder + "/" + op);
                if (answer == null)
                    return Fail("Unknown operation " + folder + ".php?do=" + op);
                if (folder == "user" && op == "GetUserinfo" && player != null && answer["data"] is JsonObject info)
                {
                    info["Uid"] = player.Uid;
                    info["NickName"] = player.NickName;
                    info["Sex"] = player.Sex;
                    info["UserName"] = player.UserName;
                }
                return answer.ToJsonString();
            }
        }

        /// <summary>
        /// The JSON services (crystal abyss, season pass: {BASE}/abyss/api/Op): answers from
        /// data/&lt;path&gt;.json (status 0 is success); null when there is no such file.
        /// </summary>
        string HandleJsonService(string method, string path, string body)
        {
            Record(method, path, path.Substring(path.LastIndexOf('/') + 1), new Dictionary<string, string>(), new Dictionary<string, string>(), body);
            lock (m_objLock)
            {
                if (path.StartsWith("/abyss/api/", StringComparison.Ordinal) && AbyssService(m_objLastPlayer, path.Substring("/abyss/api/".Length), body) is string abyss)
                    return abyss;
                return Load(path.Substring(1))?.ToJsonString();
            }
        }

        string PassportLogin(Dictionary<string, string> form, ref string sid)
        {
            form.TryGetValue("Password", out string ppUid);
            form.TryGetValue("UserName", out string userName);
            form.TryGetValue("key", out string key);
            Account account = m_dictAccounts.Values.FirstOrDefault(a => a.Uid == ppUid && a.UserName == userName);
            if (account == null || account.Key != key)
                return Load("login/PassportLogin_refused")?.ToJsonString() ?? Fail("Login refused");
            if (!m_dictPlayers.TryGetValue(account.Uid, out Player player))
            {
                player = new Player { Uid = (++m_n32NextId).ToString() };
                m_dictPlayers[account.Uid] = player;
            }
            player.UserName = account.UserName;
            sid = Guid.NewGuid().ToString("N");
            m_dictSessions[sid] = player;
            m_objLastPlayer = player;
            JsonObject answer = Load("login/PassportLogin") ?? new JsonObject { ["status"] = 1, ["data"] = new JsonObject() };
            var data = (JsonObject)answer["data"];
            data["Uid"] = player.Uid;
            data["isSetNick"] = player.NickName.Length == 0 ? 1 : 0;
            return answer.ToJsonString();
        }

        string EditNickName(Player player, Dictionary<string, string> form)
        {
            form.TryGetValue("NickName", out string nick);
            nick = (nick ?? "").Trim();
            bool taken = m_dictPlayers.Values.Any(p => p != player && string.Equals(p.NickName, nick, StringComparison.OrdinalIgnoreCase));
            bool refused = nick.Length == 0 || taken || RefusedNickWords.Any(w => nick.Contains(w, StringComparison.OrdinalIgnoreCase));
            if (player == null || refused)
                return (Load(nick.Length == 0 ? "user/EditNickName_empty" : "user/EditNickName_refused") ?? JsonNode.Parse(Fail("Refused"))).ToJsonString();
            player.NickName = nick;
            if (form.TryGetValue("Sex", out string sex))
                player.Sex = sex;
            return (Load("user/EditNickName") ?? new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }).ToJsonString();
        }

        /// <summary>
        /// Buying energy: 60 energy more for the gems the buy box shows, 20 for the first buy, 40 up to the fifth,
        /// 60 up to the eleventh, then 80, times the user info's discount; refused when the gems are too few. The answer
        /// holds the gems paid (Cash) and the buy count.
        /// </summary>
        string EditEnergy(Player player)
        {
            JsonObject info = Info(player);
            int count = Number(info["EnergyBuyCount"]) + 1;
            int price = (int)Math.Round((double)((count < 2 ? 20 : count < 6 ? 40 : count < 12 ? 60 : 80) * float.Parse(info["discount"].ToString(), System.Globalization.CultureInfo.InvariantCulture)), 0);
            if (!Spend(info, "Cash", price))
                return Fail("Not enough gems.");
            Add(info, "Energy", 60);
            info["EnergyBuyCount"] = count.ToString();
            DailyTaskStep(player, "BuyEnerge");
            return Ok(new JsonObject { ["Cash"] = price.ToString(), ["EnergyBuyCount"] = count.ToString() });
        }

        string HandlePassport(string method, string path, string body)
        {
            JsonObject req = null;
            try
            {
                req = JsonNode.Parse(body) as JsonObject;
            }
            catch (Exception)
            {
            }
            string service = req?["serviceName"]?.ToString() ?? "";
            var para = new Dictionary<string, string>();
            if (req?["callPara"] is JsonObject cp)
                foreach (var kv in cp)
                    para[kv.Key] = kv.Value?.ToString() ?? "";
            Record(method, path, service, new Dictionary<string, string>(), para, body);

            lock (m_objLock)
            {
                switch (service)
                {
                    case "activeGame":
                        return ActiveGame(para);
                    case "checkUserActivedJson":
                        return MarkAbnormal(CheckUserActived(para));
                    case "startGuestJson":
                        return StartGuest(para);
                    case "getTelephoneLoginCode":
                    case "bindTelephone":
                    case "guestBindTelephone":
                        return SendPhoneCode(para);
                    case "telephoneLogin":
                        return TelephoneLogin(para);
                    case "checkTelephoneCode":
                        return BindTelephone(para);
                    case "guestCheckTelephoneCode":
                        return GuestBindTelephone(para);
                    case "forgetPwd":
                        return ForgetPassword(para);
                    case "changePwd":
                        return ChangePassword(para);
                    case "isBindPhone":
                        return BoundPhoneAnswer(para);
                    case "changePwdByPhone":
                        return SendPasswordCode(para);
                    case "checkChangePwdByPhoneCode":
                        return ChangePasswordByPhone(para);
                    case "deleteUser":
                        return DeleteUser(para);
                    case "isBindIDCard":
                    case "isGuestBindIDCard":
                    case "gameTime":
                    case "guestGameTime":
                        return PlayTime(service, para);
                    case "bindIDCard":
                    case "guestBindIDCard":
                        return BindIdCard(para);
                    case "bindEmailByPhone":
                        return SendEmailCode(para);
                    case "checkBindEmailByPhoneCode":
                        return BindEmail(para);
                    case "changeGameServer":
                        if (CurrentAccount(para) == null)
                            return Load("passport/changeGameServer_refused").ToJsonString();
                        return LoginAnswer("passport/changeGameServer", CurrentAccount(para));
                    case "updateRoleInfo":
                        if (CurrentAccount(para) != null && para.TryGetValue("selGsId", out string gsId) && para.TryGetValue("roleInfo", out string role))
                            CurrentAccount(para).Roles[gsId] = role;
                        break;
                    case "getUsedGameServers":
                        if (CurrentAccount(para) != null && CurrentAccount(para).Roles.Count > 0)
                        {
                            var used = new JsonArray();
                            foreach (var kv in CurrentAccount(para).Roles)
                                used.Add(new JsonObject { ["gsId"] = kv.Key, ["roleInfo"] = kv.Value });
                            return new JsonObject { ["returnCode"] = "0", ["returnObjs"] = new JsonObject { ["GAME_SERVER"] = used.ToJsonString() } }.ToJsonString();
                        }
                        break;
                }
                JsonObject answer = Load("passport/" + service) ?? Load("paycenter/" + service);
                if (answer != null)
                    return answer.ToJsonString();
                string lower = service.ToLowerInvariant();
                if (lower.Contains("purchase") || lower.Contains("pay") || lower.Contains("consumption") || lower.Contains("notify") || lower.Contains("order"))
                    return (Load("paycenter/_unpaid") ?? new JsonObject { ["returnCode"] = "90500", ["returnMsg"] = "not paid" }).ToJsonString();
                return new JsonObject { ["returnCode"] = "99999", ["returnMsg"] = "Unknown service " + service }.ToJsonString();
            }
        }

        Account m_objLastAccount;

        /// <summary>The account named by callPara.identifier, else the one that logged in last (guests send no identifier).</summary>
        Account CurrentAccount(Dictionary<string, string> para)
        {
            if (para.TryGetValue("identifier", out string id) && id != null && m_dictAccounts.TryGetValue(id, out Account account))
                return account;
            return m_objLastAccount;
        }

        string ActiveGame(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            para.TryGetValue("userPassword", out string pwd);
            name ??= "";
            if (m_dictAccounts.ContainsKey(name))
                return Load("passport/activeGame_exists").ToJsonString();
            var account = new Account { UserName = name, Password = pwd ?? "", Uid = (++m_n32NextId).ToString() };
            m_dictAccounts[name] = account;
            return LoginAnswer("passport/activeGame", account);
        }

        string CheckUserActived(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            para.TryGetValue("userPassword", out string pwd);
            if (name == null || !m_dictAccounts.TryGetValue(name, out Account account) || account.Password != pwd)
                return Load("passport/checkUserActivedJson_wrong").ToJsonString();
            return LoginAnswer("passport/checkUserActivedJson", account);
        }

        string StartGuest(Dictionary<string, string> para)
        {
            para.TryGetValue("udid", out string udid);
            string name = "guest_" + (udid ?? "").Replace(":", "");
            if (!m_dictAccounts.TryGetValue(name, out Account account))
            {
                account = new Account { UserName = name, Password = null, Uid = (++m_n32NextId).ToString() };
                m_dictAccounts[name] = account;
            }
            if (m_bGuestsMustBindPhones && !m_dictBoundPhones.ContainsKey(name))
                return PassportAnswer("60020", "bind a phone first");
            return LoginAnswer("passport/startGuestJson", account);
        }

        string LoginAnswer(string file, Account account)
        {
            account.Key = Guid.NewGuid().ToString("N");
            m_objLastAccount = account;
            JsonObject answer = Load(file);
            FillAccount((JsonObject)answer["returnObjs"], account);
            return answer.ToJsonString();
        }

        static void FillAccount(JsonObject objs, Account account)
        {
            objs["userName"] = account.UserName;
            objs["U_ID"] = account.Uid;
            objs["key"] = account.Key;
            objs["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        /// <summary>
        /// The player's own copy of a data file, made on first use: an operation that changes the
        /// player's values changes this copy, and later answers of that file's operation come from it.
        /// </summary>
        JsonObject Own(Player player, string name)
        {
            if (!player.Own.TryGetValue(name, out JsonObject answer))
                player.Own[name] = answer = Load(name);
            return answer;
        }

        /// <summary>The player's own user info (the data of user/GetUserinfo).</summary>
        JsonObject Info(Player player)
        {
            return (JsonObject)Own(player, "user/GetUserinfo")["data"];
        }

        static int Number(JsonNode value)
        {
            return int.Parse(value.ToString());
        }

        /// <summary>Adds delta to a number the data keeps as a string.</summary>
        static void Add(JsonNode holder, string key, int delta)
        {
            holder[key] = (Number(holder[key]) + delta).ToString();
        }

        /// <summary>
        /// Adds exp the player earns to the user info: each time the Exp reaches NextExp the player goes up a level,
        /// to the top of the level table at most.
        /// </summary>
        void AddExp(JsonObject info, int exp)
        {
            Add(info, "Exp", exp);
            int top = LevelTable().Count;
            while (Number(info["Level"]) < top && Number(info["Exp"]) >= Number(info["NextExp"]))
                ToLevel(info, Number(info["Level"]) + 1);
        }

        /// <summary>
        /// Puts the user info at this level: PrevExp and NextExp become the level's steps of the level table (the top level's NextExp its own step),
        /// and LeaderShip (the deck's cost limit), HP and FriendNumMax the level's row's; the client shows their changes as the level-up's gains.
        /// </summary>
        void ToLevel(JsonObject info, int level)
        {
            JsonArray table = LevelTable();
            info["Level"] = level.ToString();
            info["PrevExp"] = table[level - 1]["Exp"].ToString();
            info["NextExp"] = table[Math.Min(level, table.Count - 1)]["Exp"].ToString();
            foreach (string gain in new[] { "LeaderShip", "HP", "FriendNumMax" })
                info[gain] = table[level - 1][gain].ToString();
        }

        /// <summary>The level table, level 1 first: each level's starting Exp (which the exp props' box reads too), LeaderShip, HP and FriendNumMax (prop/GetUserExpInfo).</summary>
        JsonArray LevelTable()
        {
            return (JsonArray)Load("prop/GetUserExpInfo")["data"]["LevelInfo"];
        }

        /// <summary>Takes amount from a number the data keeps as a string; false, and nothing taken, when there is not enough.</summary>
        static bool Spend(JsonNode holder, string key, int amount)
        {
            if (Number(holder[key]) < amount)
                return false;
            Add(holder, key, -amount);
            return true;
        }

        JsonObject Load(string name)
        {
            string file = Path.Combine(DataRoot, name + ".json");
            if (!File.Exists(file))
                return null;
            string text = File.ReadAllText(file)
                .Replace("{BASE}", BaseUrl)
                .Replace("{HOST}", "127.0.0.1")
                .Replace("{CHAT_PORT}", ChatPort.ToString());
            return JsonNode.Parse(text) as JsonObject;
        }

        static string Fail(string message)
        {
            return new JsonObject { ["status"] = 0, ["message"] = message }.ToJsonString();
        }

        static string Ok(JsonNode data)
        {
            return new JsonObject { ["status"] = 1, ["data"] = data }.ToJsonString();
        }

        void Record(string method, string path, string op, Dictionary<string, string> query, Dictionary<string, string> form, string body)
        {
            lock (m_objLock)
                m_listRequests.Add(new StandInRequest(method, path, op, query, form, body));
        }

        /// <summary>
        /// The client's transport form: z = 5 random chars, one digit n, n random chars, then
        /// base64 of zlib-compressed JSON (mzsg = the query string, other keys = form fields).
        /// </summary>
        static JsonObject Unwrap(string z)
        {
            int pos = z[5] - '0';
            byte[] packed = Convert.FromBase64String(z.Substring(6 + pos).Replace(' ', '+'));
            using var input = new MemoryStream(packed);
            using Stream inflater = packed.Length > 1 && packed[0] == 0x78
                ? new ZLibStream(input, CompressionMode.Decompress)
                : new DeflateStream(input, CompressionMode.Decompress);
            using var reader = new StreamReader(inflater, Encoding.UTF8);
            return JsonNode.Parse(reader.ReadToEnd()) as JsonObject;
        }

        static Dictionary<string, string> ParseUrlEncoded(string text)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
                return result;
            foreach (string pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                result[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
            }
            return result;
        }
    }
}
