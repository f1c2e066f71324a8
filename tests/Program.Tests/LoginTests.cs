/*
 * Drives the client's login flows end to end by feeding it command scripts of clicks, typed text,
 * waits and "show" dumps, then checking the dumped windows and labels and the requests recorded by
 * the session's server. Fixed scripts for consent, registration, nickname, logout and server entry
 * are spliced together with Script, so each test walks from first start to the branch it cares
 * about. Server-side state is then set before the client reaches a step: a taken name, a phone
 * code, play time, an abnormal ID card, edited reply files or a stopped server. Each session
 * either runs a whole script with Run, or is opened, fed in steps with Send and closed. Form
 * returns the fields of the latest request with a given name, and Ops lists the request names in
 * the order they were sent.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each fact holds its Session in a using block, so the session is disposed even when an
    /// assertion throws part way through.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Each script entry is a verb, a window path and, for type, the text to enter. The waits
        /// on both sides of the agreement click let the consent box appear and then go before the
        /// next step.
        /// </summary>
        internal static readonly string[] Consent = { "wait 3", "click LoginPersonalConcealBox/m_pobjMain/btn_agree", "wait 3" };

        /// <summary>
        /// Opens password login, then its register panel, and registers one account with the same
        /// password typed twice. Later steps rely on this account and on "secret1". The two-session
        /// test renames the account by replacing " alice" with its leading space, so only the typed
        /// account line changes.
        /// </summary>
        internal static readonly string[] Register =
        {
            "click LoginRegister", "wait 2",
            "click LoginMainMessagebox/m_pobjPwdLogin", "click LoginMainMessagebox/m_pobjPwdPanel/btn_register", "wait 1",
            "type AccountManageMessagebox/m_pobjRegisterPanel/m_objAccount alice",
            "type AccountManageMessagebox/m_pobjRegisterPanel/m_objPassword1 secret1",
            "type AccountManageMessagebox/m_pobjRegisterPanel/m_objPassword2 secret1",
            "click AccountManageMessagebox/m_pobjRegisterPanel/btn_register", "wait 3",
        };

        /// <summary>
        /// Accepts whatever nickname SetNickUI proposes. Tests never hard-code that name; they read
        /// it back from the EditNickName form or from a label.
        /// </summary>
        internal static readonly string[] SetNick = { "click SetNickUI/btn_start", "wait 8" };

        /// <summary>
        /// Eleven entries: the avatar opens PlayerInfo, the account switch leads to the exit
        /// confirmation, and the script then returns to LoginRegister and opens the password panel.
        /// Tests slice it by position. Take(2) stops with PlayerInfo open, Skip(2).Take(6) runs
        /// from the switch to the wait after confirming, and Take(8) stops on LoginRegister before
        /// its click. Reordering or adding entries changes what those slices do.
        /// </summary>
        static readonly string[] Logout =
        {
            "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/m_objBtnsIsMe/btn_account_switch", "wait 1",
            "click ChangeAccountBox/btn_exit", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 4",
            "click LoginRegister", "wait 2", "click LoginMainMessagebox/m_pobjPwdLogin",
        };

        /// <summary>
        /// Assumes the password panel is already open, as Logout leaves it. The account is fixed
        /// and only the password varies, so tests can send a wrong one.
        /// </summary>
        static string[] PasswordLogin(string password)
        {
            return new[]
            {
                "type LoginMainMessagebox/m_pobjPwdPanel/m_objAccount alice",
                "type LoginMainMessagebox/m_pobjPwdPanel/m_objPassword " + password,
                "click LoginMainMessagebox/m_pobjPwdPanel/mBtnLogin", "wait 2",
            };
        }

        /// <summary>
        /// Has a side effect as well as a result. It sends the first half of a phone login at once,
        /// because the server only holds a code once the get-code click has reached it. It then
        /// returns the rest, with that code filled in, for the caller to send.
        /// </summary>
        static string[] PhoneLogin(Session session, string phone)
        {
            // The final click dismisses the "code sent" message box. When this call is an argument
            // of Script, this first half is sent during argument evaluation, before the spliced
            // script itself is sent.
            session.Send("click LoginRegister", "wait 2", "click LoginMainMessagebox/m_pobjPhoneLogin",
                "type LoginMainMessagebox/m_pobjPhonePanel/m_objPhone " + phone, "click LoginMainMessagebox/m_pobjPhonePanel/m_pobjGetPhoneMes", "wait 1", "click AlphaBoxPrefab");
            // The code is read here, after the request for it, so it is the one the server just
            // issued for this phone.
            return new[] { "type LoginMainMessagebox/m_pobjPhonePanel/m_objMessage " + session.Server.PhoneCode(phone), "click LoginMainMessagebox/m_pobjPhonePanel/m_pobjLogin", "wait 2" };
        }

        /// <summary>
        /// Ticks the agreement, presses enter, waits and dumps. Take(3) drops the dump, Take(2)
        /// also drops the wait, and Skip(1) leaves out the agreement tick.
        /// </summary>
        static readonly string[] Enter = { "click LoginMainMessagebox/m_pobjCheckList/btn_agree", "click LoginMainMessagebox/m_pobjSever/btn_enter", "wait 8", "show" };

        /// <summary>
        /// Flattens the parts in the order given. With no parts the result is an empty script.
        /// </summary>
        internal static string[] Script(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        [Fact]
        public void RegisterThenPasswordLoginAndTheAccountIsRememberedNextStart()
        {
            // Uses Run without Open, so the whole script runs in one go and returns all of its
            // output.
            using (Session session = new Session())
            {
                // Registers, names the player, logs out and logs in again by password, so the
                // account goes through a real password login before the restart.
                string output = session.Run(Script(Consent, Register, SetNick, Logout, PasswordLogin("secret1"), Enter));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The account name travels in activeGame, while the password travels in
                // checkUserActivedJson.
                Assert.Equal("alice", session.Form("activeGame")["userName"]);
                Assert.Equal("secret1", session.Form("checkUserActivedJson")["userPassword"]);
                // Records how many requests exist now, so only the second run's requests are
                // checked below.
                int sent = session.Ops.Length;

                // The second run has no login steps at all; only waiting is needed to reach the
                // main interface.
                output = session.Run("wait 12", "show");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // Skip(sent) keeps only the requests made after the first run.
                string[] next = session.Ops.Skip(sent).ToArray();
                // The remembered account logs in through PassportLogin, and the password check
                // request is not repeated.
                Assert.Contains("PassportLogin", next);
                Assert.DoesNotContain("checkUserActivedJson", next);
            }
        }

        [Fact]
        public void TakenNameAndWrongPasswordGetTheCodesAnswers()
        {
            using (Session session = new Session())
            {
                // Opens the client for stepwise Send calls, so later sends can be interleaved with
                // changes to server state.
                session.Open();
                // Ends on the open password panel, with the account already registered.
                session.Send(Script(Consent, Register, SetNick, Logout));
                // The register box shows its server choice when the passport lists servers.
                string output = session.Send("click LoginMainMessagebox/m_pobjPwdPanel/btn_register", "wait 1", "show", "click AccountManageMessagebox/btn_close", "wait 1");
                // Carriage returns are stripped so the match holds on any line ending. The
                // trailing newline makes the path match only as a whole line, not as the start of
                // a child path such as ".../m_objServer/...".
                Assert.Contains("AccountManageMessagebox/m_pobjRegisterPanel/m_objServer\n", output.Replace("\r", ""));
                // A passport whose server reply names a recommended server but lists none: the register box still registers, with no server choice.
                string data = session.CopyData();
                // A server reply that names a recommended server but carries no list.
                File.WriteAllText(Path.Combine(data, "passport", "getLoginGameServers.json"), "{\"returnCode\": \"0\", \"returnObjs\": {\"RECOMMENT_SERVER_ID\": \"1\", \"NEED_CAPTCHA\": \"N\"}}");
                // The original root is saved and restored after the registration attempt, so the
                // wrong-password step uses the standard replies.
                string root = session.Server.DataRoot;
                session.Server.DataRoot = data;
                output = session.Send("click LoginMainMessagebox/m_pobjPwdPanel/btn_register", "wait 1",
                    "type AccountManageMessagebox/m_pobjRegisterPanel/m_objAccount alice",
                    "type AccountManageMessagebox/m_pobjRegisterPanel/m_objPassword1 other1",
                    "type AccountManageMessagebox/m_pobjRegisterPanel/m_objPassword2 other1",
                    "click AccountManageMessagebox/m_pobjRegisterPanel/btn_register", "wait 2", "show");
                // Registering the same account name again is refused with this message.
                Assert.Equal("This account name is already registered.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("AccountManageMessagebox/m_pobjRegisterPanel/m_objServer", output);
                // Errors holds the client's logged errors. The missing server list must not
                // surface there as a null dereference.
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));
                session.Server.DataRoot = root;

                // Dismisses the refusal, closes the register box and tries a wrong password.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "click AccountManageMessagebox/btn_close", "wait 2" }, PasswordLogin("wrong1"), new[] { "show" }));
                // A failed password login brings up the forgot-password prompt.
                Assert.Contains("LoginMainMessagebox/m_pobjForgotPassword: [button]", output);
                Assert.Equal("wrong1", session.Form("checkUserActivedJson")["userPassword"]);
                // The password check is the last request sent, so nothing further was sent after
                // the refusal.
                Assert.Equal("checkUserActivedJson", session.Ops.Last());
                // The prompt's cancel puts it away.
                output = session.Send("click LoginMainMessagebox/m_pobjForgotPassword/btn_cancel", "show");
                Assert.DoesNotContain("LoginMainMessagebox/m_pobjForgotPassword", output);
                session.Close();
            }
        }

        [Fact]
        public void TouristLoginOnAPhone()
        {
            // Platform options, config and the server's guest rule are all set before Open, so the
            // client starts with them already in place.
            using (Session session = new Session())
            {
                session.Options.AddRange(new[] { "--platform", "Android" });
                // Replaces the client config before start, with only a game name in it.
                session.Config("{\"GameName\": \"CARDNEW-ANDROID-CHS-GOOGLE\"}");
                // A passport that asks guests to bind a phone first: the login box's bind panel, then the login again.
                session.Server.GuestsMustBindPhones();
                session.Open();
                // The tourist button leads to the bind panel, where a phone is entered and a code
                // requested. The final click dismisses the "code sent" box.
                session.Send(Script(Consent, new[] { "click LoginRegister", "wait 2", "click LoginMainMessagebox/m_btnTouristLogin", "wait 2",
                    "type LoginMainMessagebox/BindPhonePanel/BindPhone_m_objPhone 13800000007", "click LoginMainMessagebox/BindPhonePanel/BindPhone_m_pobjGetPhoneMes", "wait 1", "click AlphaBoxPrefab" }));
                // The code comes from the server after the request above has been handled.
                string output = session.Send("type LoginMainMessagebox/BindPhonePanel/BindPhone_m_objMessage " + session.Server.PhoneCode("13800000007"),
                    "click LoginMainMessagebox/BindPhonePanel/btn_sure", "wait 1", "show");
                Assert.Equal("Bound successfully.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoginMainMessagebox/BindPhonePanel", output);
                // After the bind, tourist login is pressed again. Enter.Take(3) presses enter
                // without a dump, and SetNick finishes the new guest before the final dump.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "click LoginMainMessagebox/m_btnTouristLogin", "wait 2" }, Enter.Take(3).ToArray(), new[] { "wait 1" }, SetNick, new[] { "show" }));
                // The output, Ops and Form are read after Close, so they stay readable once the
                // client is closed.
                session.Close();
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The guest login request was sent.
                Assert.Contains("startGuestJson", session.Ops);
                // The server change request registers the guest as a device account.
                Assert.Equal("device", session.Form("changeGameServer")["regtype"]);
            }
        }

        [Fact]
        public void ChooseAServerFromTheListAndEnterIt()
        {
            // A server with an update record: the server step's announcement button shows it.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "record", "GetUpdateRecords.json"),
                "{\"status\": 1, \"data\": {\"UpdateRecords\": [{\"Content\": \"Version 2: new cards.\"}]}}")))
            {
                // BattleTests.Start's callback edits the copied data before start. The session
                // begins with CommonRole open and the account's password set to "secret1", as
                // these steps assume. After logout and login, the announcement button shows the
                // update record in CommonRole.
                string output = session.Send(Script(new[] { "click CommonRole/btn_close" }, Logout, PasswordLogin("secret1"), new[] { "click LoginMainMessagebox/m_pobjUpdateAnnouncement", "wait 1", "show" }));
                Assert.Equal("Version 2: new cards.", Session.Label(output, "CommonRole/m_labRule"));
                // The check list's user agreement and privacy terms open the agreement view, and its close puts it away.
                output = session.Send("click CommonRole/btn_close", "click LoginMainMessagebox/m_pobjCheckList/btn_agreement", "wait 1", "show");
                // The user-agreement link opens the agreement view with its grid filled; item 009
                // is the marker checked.
                Assert.Contains("LoginMainMessagebox/m_pobjAgreementView_new/m_gridItem/009", output);
                output = session.Send("click LoginMainMessagebox/m_pobjAgreementView_new/m_agreementRulsInfoBtn_close", "show");
                Assert.DoesNotContain("LoginMainMessagebox/m_pobjAgreementView_new", output);
                // The privacy link opens the same agreement view.
                output = session.Send("click LoginMainMessagebox/m_pobjCheckList/btn_privacy", "wait 1", "show");
                Assert.Contains("LoginMainMessagebox/m_pobjAgreementView_new/m_gridItem/009", output);
                // Closes the agreement view and opens the server list, dumps it, picks the second
                // element, confirms and enters.
                output = session.Send(Script(new[] { "click LoginMainMessagebox/m_pobjAgreementView_new/m_agreementRulsInfoBtn_close",
                    "click LoginMainMessagebox/m_pobjSelectSever", "wait 1", "show", "click AccountLogin_ServerList/m_objGrids/ServerElement_1", "click AccountLogin_ServerList/btn_ok", "wait 1" }, Enter));
                session.Close();
                // Elements are numbered from zero: ServerElement_0 is S1 and ServerElement_1 is
                // S2.
                Assert.Equal("S1", Session.Label(output, "AccountLogin_ServerList/m_objGrids/ServerElement_0/m_labelServerName"));
                Assert.Equal("S2", Session.Label(output, "AccountLogin_ServerList/m_objGrids/ServerElement_1/m_labelServerName"));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // Picking element 1, S2, sends selGsId "2", so the id comes from the chosen entry
                // and not from its position.
                Assert.Equal("2", session.Form("changeGameServer")["selGsId"]);
            }
        }

        [Fact]
        public void NewPlayerSetsANicknameAndATakenOneIsRefused()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Registration of a new account ends on SetNickUI, not on the main interface.
                string output = session.Send(Script(Consent, Register, new[] { "show" }));
                Assert.Equal("SetNickUI", Session.TopWindow(output));
                // Reads the proposed nickname from the dump and gives it to another player on the
                // server, so submitting it must fail.
                string taken = Session.Label(output, "SetNickUI/m_objName/label");
                session.Server.AddPlayer("another", taken);

                output = session.Send("click SetNickUI/btn_start", "wait 2", "show");
                // The refused name was still sent in the EditNickName form.
                Assert.Equal(taken, session.Form("EditNickName")["NickName"]);
                Assert.NotNull(Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("SetNickUI", Session.TopWindow(output));

                // m_objRight changes the proposal to a different name, which then succeeds.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "click SetNickUI/m_objRight", "show" }, SetNick, new[] { "show" }));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // Form returns the fields of the latest EditNickName request, so it now holds the
                // accepted name rather than the refused one.
                Assert.NotEqual(taken, session.Form("EditNickName")["NickName"]);
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "MainInterface/m_pobjNameLabel"));
                session.Close();
            }
        }

        [Fact]
        public void MainInterfaceShowsThePlayerAndLogoutReturnsToLogin()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Opens the menu on the main interface after first login, to check its starting
                // values.
                string output = session.Send(Script(Consent, Register, SetNick, new[] { "click MainInterface/m_pobjMenuButton", "wait 1", "show" }));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The menu button's sprite marks its state. It is checked here after one press and
                // again after a second press below.
                Assert.Contains("MainInterface/m_sprBtnMenu: sprite xiala_shou", output);
                Assert.Contains("MainInterface/btn_strengthen: [button]", output);
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "MainInterface/m_pobjNameLabel"));
                Assert.Equal("LV.1", Session.Label(output, "MainInterface/m_pobjLvLabel"));
                // Starting values of a new player: level, coins, gems and energy.
                Assert.Equal("5000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("100", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                Assert.Equal("30/30", Session.Label(output, "MainInterface/label_energy"));
                // The binding rings show no blanks of their settings script's sliders and tick box.
                Assert.DoesNotContain("MainInterface/m_pobjNewBindPhoneRing/", output);
                Assert.DoesNotContain("MainInterface/m_pobjNewBindEmailRing/", output);
                // The main interface asked for the user info.
                Assert.Contains("GetUserinfo", session.Ops);

                // A second press toggles the menu and switches its sprite; the strengthen button
                // then opens its own window.
                output = session.Send("click MainInterface/m_pobjMenuButton", "wait 1", "click MainInterface/btn_strengthen", "wait 1", "show");
                Assert.Contains("MainInterface/m_sprBtnMenu: sprite xiala_kai", output);
                Assert.Equal("StrengthenMainInterface", Session.TopWindow(output));
                output = session.Send("click StrengthenMainInterface/btn_back", "wait 1", "click MainInterface/btn_society", "wait 1", "show");
                Assert.Equal("SocietyMainInterface", Session.TopWindow(output));
                session.Close();

                // After Close, Run starts the client again, and the remembered account reaches the
                // main interface by waiting. Logout.Take(2) opens PlayerInfo for the first dump,
                // and Skip(2).Take(6) logs out for the second dump, stopping before the login box.
                output = session.Run(Script(new[] { "wait 12" }, Logout.Take(2).ToArray(), new[] { "show" }, Logout.Skip(2).Take(6).ToArray(), new[] { "show" }));
                // Label finds the collected count in the first dump, where PlayerInfo is open.
                Assert.Equal("6", Session.Label(output, "PlayerInfo/m_labCollectedCount"));
                // TopWindow reads the last dump in the output, which is taken after logout.
                Assert.Equal("LoginRegister", Session.TopWindow(output));
                Assert.Contains("LoginRegister/label_hint", output);
            }
        }

        [Fact]
        public void TwoStartsAgainstOneServerAreTwoPlayersWhoChatAndSeeTheServerTime()
        {
            // The second session is built from the first and talks to the same server, which the
            // chat and the name clash below depend on.
            using (Session session = new Session())
            using (Session second = new Session(session))
            {
                session.Open();
                second.Open();
                string output = session.Send(Script(Consent, Register, SetNick, new[] { "show" }));
                string alice = Session.Label(output, "MainInterface/m_pobjNameLabel");
                // The second start registers its own account by swapping only the typed account
                // name.
                output = second.Send(Script(Consent, Register.Select(c => c.Replace(" alice", " brian")).ToArray(), SetNick, new[] { "show" }));
                string brian = Session.Label(output, "MainInterface/m_pobjNameLabel");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                Assert.NotEqual(alice, brian);

                // The first player opens chat, picks the first channel button and sends a line.
                session.Send("click MainInterface/m_pobjChatHints", "wait 1", "click ChatUI(Clone)/m_pobjButtons1",
                    "type ChatUI(Clone)/m_pobjInput Hello brian", "click ChatUI(Clone)/btn_send", "wait 1");
                // The second player waits, then opens the same channel. The message shows as "name
                // : text" with the sender's nickname.
                output = second.Send("wait 1", "click MainInterface/m_pobjChatHints", "wait 1", "click ChatUI(Clone)/m_pobjButtons1", "wait 1", "show");
                Assert.Contains(alice + " : Hello brian", Session.Label(output, "ChatUI(Clone)/m_pobjGrid/Message(Clone)/text"));

                // Each start's session is its own player: a name one takes is refused to the other.
                string[] rename = { "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/m_objBtnChangeName", "wait 1", "type PlayerInfo/m_objChangeNamePrefab(Clone)/m_input Zara",
                    "click PlayerInfo/m_objChangeNamePrefab(Clone)/m_AvailableButton", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show" };
                Assert.Equal("Lv.1 Zara", Session.Label(session.Send(rename), "PlayerInfo/m_labPlayerName"));
                // The second player first closes the chat, then gets the server's refusal text for
                // the name the first player already took.
                Assert.Equal("该昵称不可用，请换一个", Session.Label(second.Send(new[] { "click ChatUI(Clone)/btn_close", "wait 1" }.Concat(rename).ToArray()), "AlphaBoxPrefab/info"));

                output = second.Send("click AlphaBoxPrefab", "click PlayerInfo/btn_close", "wait 1", "click MainInterface/m_pobjActivityButton", "wait 2", "show");
                // The activity window shows the server time starting with the current four-digit
                // year and a slash.
                Assert.StartsWith(System.DateTime.Now.ToString("yyyy/"), Session.Label(output, "ActiveInterface/SeverTime"));
                session.Close();
                second.Close();
            }
        }

        [Fact]
        public void PhoneCodeLoginAWrongCodeIsRefused()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Asks for a code without entering it, then dumps while the "code sent" box is
                // still up.
                string output = session.Send(Script(Consent, new[] { "click LoginRegister", "wait 2", "click LoginMainMessagebox/m_pobjPhoneLogin",
                    "type LoginMainMessagebox/m_pobjPhonePanel/m_objPhone 13800000001", "click LoginMainMessagebox/m_pobjPhonePanel/m_pobjGetPhoneMes", "wait 1", "show" }));
                Assert.Equal("The verification code has been sent.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Once a code is requested, the countdown takes the place of the get-code button.
                Assert.Contains("LoginMainMessagebox/m_pobjPhonePanel/m_pobjCountDown", output);
                Assert.DoesNotContain("LoginMainMessagebox/m_pobjPhonePanel/m_pobjGetPhoneMes", output);
                string code = session.Server.PhoneCode("13800000001");

                // A code that is not the issued one is refused by the server.
                output = session.Send("click AlphaBoxPrefab", "type LoginMainMessagebox/m_pobjPhonePanel/m_objMessage 000000x",
                    "click LoginMainMessagebox/m_pobjPhonePanel/m_pobjLogin", "wait 1", "show");
                Assert.Equal("The verification code is wrong.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The typed code is sent as typed, not checked on the client.
                Assert.Equal("000000x", session.Form("telephoneLogin")["telephoneCode"]);

                // With the right code, login goes on through enter and nickname to the main
                // interface.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "type LoginMainMessagebox/m_pobjPhonePanel/m_objMessage " + code,
                    "click LoginMainMessagebox/m_pobjPhonePanel/m_pobjLogin", "wait 2" }, Enter.Take(3).ToArray(), new[] { "wait 1" }, SetNick, new[] { "show" }));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                Assert.Equal(code, session.Form("telephoneLogin")["telephoneCode"]);
                // A phone login makes the phone number the passport user name.
                Assert.Equal("13800000001", session.Form("PassportLogin")["UserName"]);
                session.Close();
            }
        }

        [Fact]
        public void BindAPhoneToTheAccountFromTheMainInterface()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Reaches the main interface with a fresh account before the phone ring is used.
                session.Send(Script(Consent, Register, SetNick));
                // The ring opens the phone binding box. The number is typed into its m_objEmail
                // field and a code requested.
                string output = session.Send("click MainInterface/m_pobjNewBindPhoneRing", "wait 1", "type UserBindingPhoneBoxPrefab/m_objEmail 13800000002",
                    "click UserBindingPhoneBoxPrefab/m_pobjGetPhoneMes", "wait 1", "click AlphaBoxPrefab", "show");
                Assert.Contains("UserBindingPhoneBoxPrefab/m_pobjCountDown", output);
                // The code request already carries the logged-in account name.
                Assert.Equal("alice", session.Form("bindTelephone")["userName"]);

                output = session.Send("type UserBindingPhoneBoxPrefab/m_objPassword " + session.Server.PhoneCode("13800000002"), "click UserBindingPhoneBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Bound successfully.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Only the success box is left; the binding box has closed.
                Assert.Equal("AlphaBoxPrefab", Session.TopMessageBox(output));
                Assert.DoesNotContain("UserBindingPhoneBoxPrefab", output);
                // The server now holds the number against the account.
                Assert.Equal("13800000002", session.Server.BoundPhone("alice"));
                session.Close();
            }
        }

        [Fact]
        public void ForgotPasswordOpensAccountManagementWhereThePasswordIsChanged()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Ends on a failed password login, so the forgot-password button is present.
                session.Send(Script(Consent, Register, SetNick, Logout, PasswordLogin("wrong1")));
                // The forgot button opens account management's find panel, and its e-mail option
                // sends the reset mail.
                string output = session.Send("click LoginMainMessagebox/m_pobjForgotPassword", "wait 1", "click AccountManageMessagebox/m_pobjFindPanel/m_objEmailFing/btn_ok", "wait 1", "show");
                Assert.Equal("A mail to reset your password has been sent.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("alice", session.Form("forgetPwd")["userName"]);

                // Account management's change-password panel, filled with the wrong old password,
                // so the server refuses the first attempt.
                string[] change =
                {
                    "click AlphaBoxPrefab", "click AccountManageMessagebox/m_pobjAlterPassword",
                    "type AccountManageMessagebox/m_pobjAlterPanel/m_objAccount0 alice", "type AccountManageMessagebox/m_pobjAlterPanel/m_objPasswordOld wrong1",
                    "type AccountManageMessagebox/m_pobjAlterPanel/m_objPassword1 secret2", "type AccountManageMessagebox/m_pobjAlterPanel/m_objPassword2 secret2",
                    "click AccountManageMessagebox/m_pobjAlterPanel/btn_ok", "wait 1", "show",
                };
                output = session.Send(change);
                Assert.Equal("The password is wrong.", Session.Label(output, "AlphaBoxPrefab/info"));

                // Only the old password is retyped; the other fields keep what the change script
                // typed.
                output = session.Send("click AlphaBoxPrefab", "type AccountManageMessagebox/m_pobjAlterPanel/m_objPasswordOld secret1", "click AccountManageMessagebox/m_pobjAlterPanel/btn_ok", "wait 1", "show");
                Assert.Equal("The password has been changed.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The new password went to the server in the changePwd form.
                Assert.Equal("secret2", session.Form("changePwd")["newPassword"]);

                // Closing account management returns to login, where the new password works.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "click AccountManageMessagebox/btn_close", "wait 2" }, PasswordLogin("secret2"), Enter));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                session.Close();
            }
        }

        [Fact]
        public void AForgottenPasswordIsSetAgainWithACodeToTheBoundPhone()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Consent);
                // A phone login first creates the account. Switching account then tries a password
                // login with the phone number as account and a wrong password, which brings up the
                // forgot-password button.
                session.Send(Script(PhoneLogin(session, "13800000006"), new[] { "click LoginMainMessagebox/m_pobjSwitchAccount", "wait 2", "click LoginMainMessagebox/m_pobjPwdLogin",
                    "type LoginMainMessagebox/m_pobjPwdPanel/m_objAccount 13800000006", "type LoginMainMessagebox/m_pobjPwdPanel/m_objPassword wrong1", "click LoginMainMessagebox/m_pobjPwdPanel/mBtnLogin", "wait 2" }));
                // The find panel's phone option takes the new password twice, then asks for a
                // code.
                string output = session.Send("click LoginMainMessagebox/m_pobjForgotPassword", "wait 1", "click AccountManageMessagebox/m_pobjFindPanel/m_objEmailFing/btn_phone", "wait 1",
                    "type AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/m_objPasswordfind new111", "type AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/m_objPasswordfind1 new111",
                    "click AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/m_pobjGetPhoneMes", "wait 1", "show");
                // Here the tip shows the full number, while the e-mail binding box in a later test
                // shows a masked one.
                Assert.Equal("The code is sent to 13800000006.", Session.Label(output, "AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/m_pobjPhoneTips"));
                Assert.Equal("The verification code has been sent.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The new password is already sent with the code request, before any code is
                // typed.
                Assert.Equal("new111", session.Form("changePwdByPhone")["newPassword"]);
                // Typing the issued code and confirming completes the change, and control returns
                // to the login box.
                output = session.Send("click AlphaBoxPrefab", "type AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/m_objCodefind " + session.Server.PhoneCode("13800000006"),
                    "click AccountManageMessagebox/m_pobjFindPanel/m_pobjPhoneFind/btn_ok", "wait 2", "show");
                Assert.Equal("The password has been changed.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("LoginMainMessagebox", Session.TopWindow(output));
                output = session.Send("click AlphaBoxPrefab", "click LoginMainMessagebox/m_pobjPwdLogin", "type LoginMainMessagebox/m_pobjPwdPanel/m_objAccount 13800000006",
                    "type LoginMainMessagebox/m_pobjPwdPanel/m_objPassword new111", "click LoginMainMessagebox/m_pobjPwdPanel/mBtnLogin", "wait 2", "show");
                // The login now succeeds, shown by the enter button being present.
                Assert.Contains("LoginMainMessagebox/m_pobjSever/btn_enter: [button]", output);
                Assert.Equal("new111", session.Form("checkUserActivedJson")["userPassword"]);
                session.Close();
            }
        }

        [Fact]
        public void DeleteTheAccountAndItsLoginIsRefused()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Script(Consent, Register, SetNick, Logout, PasswordLogin("secret1")));
                // Pressing delete with the password field empty is refused before any request.
                string output = session.Send("click LoginMainMessagebox/m_pobjDeleteUser", "wait 1", "click DeleteUserAccount/m_OTHER/btn_delete", "wait 1", "show");
                Assert.Equal("Please enter your password to delete the account.", Session.Label(output, "AlphaBoxPrefab/info"));
                // No deleteUser request was sent for the empty field.
                Assert.DoesNotContain("deleteUser", session.Ops);

                // With the password filled, deletion succeeds and the client returns to
                // LoginRegister.
                output = session.Send("click AlphaBoxPrefab", "type DeleteUserAccount/m_OTHER/m_objIDCard secret1", "click DeleteUserAccount/m_OTHER/btn_delete", "wait 3", "show");
                Assert.Equal("The account has been deleted.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("LoginRegister", Session.TopWindow(output));

                // A login with the deleted account's old password is refused like a wrong
                // password.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab", "click LoginRegister", "wait 2", "click LoginMainMessagebox/m_pobjPwdLogin" }, PasswordLogin("secret1"), new[] { "show" }));
                Assert.Contains("LoginMainMessagebox/m_pobjForgotPassword: [button]", output);
                // The password check is the last request, so nothing followed the refusal.
                Assert.Equal("checkUserActivedJson", session.Ops.Last());
                session.Close();
            }
        }

        [Fact]
        public void BindAnIdCardBeforeEnteringThenAnEmail()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Consent);
                // A phone login without an ID card shows the authentication bar. Its bind button
                // opens a panel that is confirmed with empty fields.
                string output = session.Send(Script(PhoneLogin(session, "13800000003"), new[] { "show", "click LoginMainMessagebox/Authentication/btn_bind", "click LoginMainMessagebox/m_objBindIDPanel/btn_sure", "wait 1", "show" }));
                Assert.Contains("LoginMainMessagebox/Authentication/btn_bind: [button]", output);
                Assert.Equal("The name or ID card number is not valid.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The blank binding is still sent, with an empty name, and the server refuses it.
                Assert.Equal("", session.Form("bindIDCard")["idCardName"]);

                output = session.Send("click AlphaBoxPrefab", "type LoginMainMessagebox/m_objBindIDPanel/m_objName ZhangSan", "type LoginMainMessagebox/m_objBindIDPanel/m_objID 110101199001011234",
                    "click LoginMainMessagebox/m_objBindIDPanel/btn_sure", "wait 1", "show");
                Assert.Equal("Bound successfully.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoginMainMessagebox/Authentication", output);
                // The server now holds the card number against the phone account.
                Assert.Equal("110101199001011234", session.Server.IdCard("13800000003"));

                // Enters the game and opens the e-mail ring, whose code request goes to the
                // account's phone.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab" }, Enter.Take(3).ToArray(), new[] { "wait 1" }, SetNick,
                    new[] { "click MainInterface/m_pobjNewBindEmailRing", "wait 1", "type UserBindingEmailBoxPrefab/m_objEmail zhang@example.com", "click UserBindingEmailBoxPrefab/m_pobjGetEmailMes", "wait 1", "show" }));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The tip shows the phone number masked.
                Assert.Equal("The code is sent to 138****0003.", Session.Label(output, "UserBindingEmailBoxPrefab/m_objPhoneTip"));
                Assert.Contains("UserBindingEmailBoxPrefab/m_pobjCountDown", output);

                // The e-mail binding is confirmed with the code issued for the phone, not for the
                // e-mail address.
                output = session.Send("click AlphaBoxPrefab", "type UserBindingEmailBoxPrefab/m_objIdentifyCode " + session.Server.PhoneCode("13800000003"), "click UserBindingEmailBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("The e-mail address has been bound.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("UserBindingEmailBoxPrefab", output);
                session.Close();
            }
        }

        [Fact]
        public void PlayTimeLeftIsWhatTheAntiAddictionRulesShow()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Consent);
                // Play time is set before the phone login, which ends on the used-up message.
                session.Server.SetPlayTime("13800000004", 20);
                string output = session.Send(Script(PhoneLogin(session, "13800000004"), new[] { "show" }));
                Assert.Equal("Your play time for today is used up. Please come back tomorrow.", Session.Label(output, "AlphaBoxPrefab/info"));
                output = session.Send("click AlphaBoxPrefab", "wait 3", "show");
                Assert.Equal("LoginRegister", Session.TopWindow(output));
                // A refused login never sends the server change request.
                Assert.DoesNotContain("changeGameServer", session.Ops);

                // The same phone logs in again with a different play time, this time reaching the
                // main interface with two notices.
                session.Server.SetPlayTime("13800000004", 303);
                output = session.Send(Script(PhoneLogin(session, "13800000004"), Enter.Take(3).ToArray(), new[] { "wait 1" }, SetNick, new[] { "show" }));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The bind check reply's date appears in this warning.
                Assert.Equal("Please complete real-name verification before 2099/12/31 0点.", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                Assert.Equal("You have 5 minutes of play time left today.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The play-time request carries the phone account name.
                Assert.Equal("13800000004", session.Form("gameTime")["userName"]);

                // A bind check whose reply has no lastDate: the warning leaves the date out, and its button still opens what follows.
                string data = session.CopyData();
                string unbound = Path.Combine(data, "passport", "isBindIDCard_unbound.json");
                File.WriteAllText(unbound, File.ReadAllText(unbound).Replace(", \"lastDate\": \"20991231\"", ""));
                session.Server.DataRoot = data;
                session.Server.SetPlayTime("13800000004", 3600);
                // Dismisses both notices and logs out. Logout.Take(8) stops on LoginRegister,
                // where PhoneLogin's own first click starts.
                session.Send(Script(new[] { "click AlphaBoxPrefab", "click AgreeCancelBoxPrefab/btn_cancel", "wait 1" }, Logout.Take(8).ToArray()));
                // Enter.Skip(1).Take(2) presses enter and waits, without the agreement tick.
                output = session.Send(Script(PhoneLogin(session, "13800000004"), Enter.Skip(1).Take(2).ToArray(), new[] { "wait 1", "show" }));
                // Without lastDate, the date is simply left out of the warning text.
                Assert.Equal("Please complete real-name verification before .", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                // The warning's confirm button still leads on, to the level requirement message.
                Assert.Equal("Real-name verification opens at player level 3.", Session.Label(output, "AlphaBoxPrefab/info"));

                session.Close();
            }
        }

        [Fact]
        public void AnAbnormalIdCardMustBeBoundAgainBeforeEntering()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Script(Consent, Register, SetNick, Logout));
                // The ID card is marked abnormal after logout, so the next password login meets
                // it.
                session.Server.SetIdCardAbnormal("alice");
                string output = session.Send(Script(PasswordLogin("secret1"), new[] { "show" }));
                Assert.Equal("Your ID card information is abnormal. Please verify your real name again.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Contains("LoginMainMessagebox/AbnormalIDCard/btn_bind: [button]", output);

                // Trying to enter anyway brings the same message back.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab" }, Enter.Take(2).ToArray(), new[] { "wait 1", "show" }));
                Assert.Equal("Your ID card information is abnormal. Please verify your real name again.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Looks only at requests after the latest password check. If there were none,
                // LastIndexOf gives -1 and Skip(-1) keeps the whole list.
                Assert.DoesNotContain("changeGameServer", session.Ops.Skip(session.Ops.ToList().LastIndexOf("checkUserActivedJson")));

                // The abnormal bar's bind button opens its own panel. After a successful binding
                // the bar is gone.
                output = session.Send("click AlphaBoxPrefab", "click LoginMainMessagebox/AbnormalIDCard/btn_bind", "type LoginMainMessagebox/m_objAbnormalBindIDPanel/m_objAbnormalName ZhangSan",
                    "type LoginMainMessagebox/m_objAbnormalBindIDPanel/m_objAbnormalID 110101199001011234", "click LoginMainMessagebox/m_objAbnormalBindIDPanel/btn_sure", "wait 1", "show");
                Assert.Equal("Bound successfully.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoginMainMessagebox/AbnormalIDCard", output);
                Assert.Equal("ZhangSan", session.Form("bindIDCard")["idCardName"]);

                // Enter.Skip(1) presses enter, waits and dumps, and the game now opens.
                output = session.Send(Script(new[] { "click AlphaBoxPrefab" }, Enter.Skip(1).ToArray()));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                session.Close();
            }
        }

        [Fact]
        public void PhoneLoginWithAnAbnormalIdCardAsksForTheCardInItsBox()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Consent);
                                // For a phone login the abnormal card is asked for in its own box,
                                // not in the login box's bar.
                                session.Server.SetIdCardAbnormal("13800000005");
                string output = session.Send(Script(PhoneLogin(session, "13800000005"), new[] { "show", "click UserBindingIDBoxPrefab/btn_sure", "wait 1", "show" }));
                // The output holds two dumps. Cutting at the last "windows:" keeps only the first,
                // so the check sees the box before its confirm was clicked. Without that marker
                // LastIndexOf would give -1 and Substring would throw.
                Assert.Equal("UserBindingIDBoxPrefab", Session.TopMessageBox(output.Substring(0, output.LastIndexOf("windows:"))));
                Assert.Equal("The name or ID card number is not valid.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The empty binding was sent under the phone account name.
                Assert.Equal("13800000005", session.Form("bindIDCard")["userName"]);

                output = session.Send("click AlphaBoxPrefab", "type UserBindingIDBoxPrefab/m_objName LiSi", "type UserBindingIDBoxPrefab/m_objID 110101199202021234", "click UserBindingIDBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Bound successfully.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("UserBindingIDBoxPrefab", output);
                Assert.Equal("110101199202021234", session.Server.IdCard("13800000005"));
                session.Close();
            }
        }

        [Fact]
        public void IdCardBoxMeetingANetworkErrorSaysSoAndStaysOpen()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Consent);
                session.Server.SetIdCardAbnormal("13800000005");
                string output = session.Send(Script(PhoneLogin(session, "13800000005"), new[] { "show" }));
                // The binding box is up before the server is stopped.
                Assert.Equal("UserBindingIDBoxPrefab", Session.TopMessageBox(output));
                // The binding's reply is a network error: no data, no returnCode.
                session.Server.Stop();
                output = session.Send("type UserBindingIDBoxPrefab/m_objName LiSi", "type UserBindingIDBoxPrefab/m_objID 110101199202021234", "click UserBindingIDBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Network error. Please check the connection and try again.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The box stays open with its fields, so the player can try again.
                Assert.Contains("UserBindingIDBoxPrefab/m_objName", output);
                // No exception of any kind is logged while handling the empty reply.
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                session.Close();
            }
        }
    }
}
