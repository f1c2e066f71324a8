/*
 * Drives the client through scripted clicks, typing and waits against a test server to check live
 * battles with the held player Bob (uid 20001). It covers the player inviting Bob, Bob inviting
 * the player, refusal, expiry, surrender, auto control and chat. Each test opens a Session and
 * logs in with the shared Login script. It then alternates Send calls, which act in the client,
 * with Server calls, which act for Bob, and reads the results from the show dumps, the forms and
 * ops the client sent, and the server's LiveBattleMessages. Steps build on each other, since
 * battles and fight records carry over within one session.
 */
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>Live battle (J20b) over the chat connection: the stand-in's held player Bob (20001) is the other side.</summary>
    public class LiveBattleTests
    {
        /// <summary>
        /// LoginTests.Script joins these into one flat script: consent, register the account, then
        /// accept the offered nickname. This leaves the client on the main interface, where every
        /// test here starts its battle steps.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// Goes from the main interface through the ranking list to a player's info page and
        /// presses its live-battle button. The final show lets the caller read the waiting box
        /// straight from the returned output. Later steps rely on PlayerInfo staying open so they
        /// can press the same button again.
        /// </summary>
        static readonly string[] InviteBob =
        {
            "click MainInterface/btn_worship", "wait 2", "click RankMain/m_gridList/6/m_objList", "wait 2",
            "click PlayerInfo/m_objBtnsIsOthers/btn_realtime_battle", "wait 1", "show",
        };

        /// <summary>
        /// Info label of the countdown box shown while an invite is unanswered. Whether it appears
        /// in a dump tells whether the client is still waiting.
        /// </summary>
        const string Waiting = "LoadingBoxCountdownPrefab(Clone)/m_pobjInfo";

        [Fact]
        public void BobAcceptsAnInviteAndTheBattlePlaysToItsResult()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string output = session.Send(InviteBob);
                // At this point the invite has only been sent. The client shows the waiting text,
                // and the server must already have logged a type 1001 message.
                Assert.Equal("Waiting for the other player to answer your invite...", Session.Label(output, Waiting));
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1001);

                // Answers yes on Bob's behalf. The assert requires the server to report that the
                // answer was delivered, and the next wait gives the client time to react.
                Assert.True(session.Server.AnswerLiveBattle("20001", true));
                output = session.Send("wait 2", "show");
                // After the two-second wait the battle window is on top and the opponent panel
                // names Bob at level 12. The countdown box must also be gone, so accepting closes
                // the waiting state.
                Assert.Equal("BattleGround", Session.TopWindow(output));
                Assert.Equal("Lv.12 Bob", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                Assert.DoesNotContain("LoadingBoxCountdownPrefab(Clone)", output);
                // The Info request carries the battle id that later asserts compare against.
                // Start2 must reuse this same id.
                Assert.StartsWith("live-", session.Form("Info")["battleid"]);

                // The player's line in the battle.
                session.Send("click BattleGround/m_pobjButtonChat", "wait 1", "type BattleGround/m_pobjChatInput/input Have fun", "click BattleGround/m_pobjChatInput/btn_send");
                output = session.Send("wait 1", "show");
                // The typed line is checked on both ends: the server logs a type 1015 message, and
                // the player's own chat box shows the text.
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1015);
                Assert.Equal("Have fun", Session.Label(output, "BattleGround/Myself/ChatBox/m_pobjText"));

                // The battle goes round by round: the first round shown, the player's turn is played by hand with the finish
                // button (br.php?do=Start2 gives out Bob's round), Bob plays his own and the player's next round comes (br.php?do=Info).
                output = session.Send("wait 3", "show");
                // During the player's hand-played turn only the finish button is expected. The
                // un-manage button, the speed button and any status mark must all be absent from
                // the dump.
                Assert.Contains("BattleGround/PVPControlPanel/m_pobjFinishButton/bg_huihejieshu", output);
                Assert.DoesNotContain("m_pobjUnManagedButton", output);
                Assert.DoesNotContain("m_pobjSpeedButton", output);
                Assert.DoesNotContain("m_pobjStatus", output);
                output = session.Send("click BattleGround/PVPControlPanel/m_pobjFinishButton", "wait 4", "show");
                // Worked count: one Info request opened the battle, and the finish click brings a
                // second one for the player's next round, so exactly 2 are expected. Start2, which
                // hands over Bob's round, must carry the same battle id as Info.
                Assert.Equal(session.Form("Info")["battleid"], session.Form("Start2")["battleid"]);
                Assert.Equal(2, session.Ops.Count(o => o == "Info"));
                Assert.Equal("BattleGround", Session.TopWindow(output));

                // Auto control (the server's user-control notify) and Bob's line in the battle; the un-manage button takes it back.
                Assert.True(session.Server.LiveBattleChat("20001", "Good luck"));
                output = session.Send("click BattleGround/PVPControlPanel/m_pobjManagedButton", "wait 1", "show");
                // Managing swaps the buttons: the managed button disappears and the un-manage
                // button appears. The player's side shows the managed mark but not the surrender
                // mark.
                Assert.DoesNotContain("m_pobjManagedButton", output);
                Assert.Contains("BattleGround/PVPControlPanel/m_pobjUnManagedButton: [button]", output);
                Assert.Contains("BattleGround/Myself/m_pobjStatusManaged", output);
                Assert.DoesNotContain("m_pobjStatusSurrender", output);
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1012);
                Assert.Equal("Good luck", Session.Label(output, "BattleGround/Opponent/ChatBox/m_pobjText"));
                output = session.Send("click BattleGround/PVPControlPanel/m_pobjUnManagedButton", "wait 1", "show");
                Assert.DoesNotContain("m_pobjUnManagedButton", output);
                Assert.Contains("BattleGround/PVPControlPanel/m_pobjManagedButton: [button]", output);
                // Worked count: one type 1012 message for taking auto control and one for giving
                // it back, so 2 in all.
                Assert.Equal(2, session.Server.LiveBattleMessages.Count(m => m.Type == 1012));

                // Seven more seconds let the remaining rounds play out. The battle's end is
                // checked by the result box on top and a type 1014 message on the server.
                output = session.Send("wait 7", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1014);

                // The fight records keep the battle once, won (the inviter attacks).
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "click PlayerInfo/btn_close", "wait 1", "click RankMain/btn_close", "wait 1",
                    "click MainInterface/btn_fight_records", "wait 2", "show");
                // Exactly one row for Bob and no second row, so the battle is recorded once. The
                // rate is 100% because that one fight was won.
                Assert.Equal("Bob", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_labelName"));
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000001", output);
                Assert.Equal("100%", Session.Label(output, "Menu_FightRecords/m_objRate"));
                session.Close();
            }
        }

        [Fact]
        public void BobsInviteShowsTheHintIsRefusedThenAcceptedAndTheBattlePlays()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Bob's invite arrives over the connection and raises the hint on the main
                // interface. Clicking the hint opens the agree/cancel box, whose text names Bob.
                Assert.True(session.Server.LiveBattleInvite("20001"));
                string output = session.Send("wait 1", "click MainInterface/m_pobjRealtimeBattleHints", "wait 1", "show");
                Assert.Equal("Bob invites you to a live battle.", Session.Label(output, "AgreeCancelBoxPrefab/info"));

                output = session.Send("click AgreeCancelBoxPrefab/btn_cancel", "wait 1", "show");
                Assert.DoesNotContain("MainInterface/m_pobjRealtimeBattleHints", output);
                // Cancelling removes the hint and sends a type 1004 message whose value is refuse.
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1004 && m.Value == "refuse");

                Assert.True(session.Server.LiveBattleInvite("20001"));
                // After the refusal, a fresh invite from Bob is accepted with the sure button and
                // leads straight into the battle window.
                output = session.Send("wait 1", "click MainInterface/m_pobjRealtimeBattleHints", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("BattleGround", Session.TopWindow(output));
                // When Bob is the inviter, the Start form carries his uid in uid1, and the server
                // logs a type 1006 message.
                Assert.Equal("20001", session.Form("Start")["uid1"]);
                Assert.Contains(session.Server.LiveBattleMessages, m => m.Type == 1006);
                Assert.DoesNotContain("LoadingBoxCountdownPrefab(Clone)", output);

                // Bob's round first, then the player's turns under auto control.
                output = session.Send("click BattleGround/PVPControlPanel/m_pobjManagedButton", "wait 10", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal(2, session.Ops.Count(o => o == "Start2"));

                // The fight records keep the battle once, lost.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "click MainInterface/btn_fight_records", "wait 2", "show");
                // Worked numbers: one fight recorded, and 0% because that fight was lost.
                Assert.Equal("1", Session.Label(output, "Menu_FightRecords/m_objCnt"));
                Assert.Equal("0%", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_labelRate"));

                // Bob's next invite accepted: a new battle, from its first round; the player surrenders: the player's side shows its surrender mark alone.
                session.Send("click Menu_FightRecords/btn_back", "wait 1");
                Assert.True(session.Server.LiveBattleInvite("20001"));
                output = session.Send("wait 1", "click MainInterface/m_pobjRealtimeBattleHints", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                // No message box is on top right after accepting, so the new battle does not open
                // on the previous battle's result.
                Assert.Null(Session.TopMessageBox(output));
                // Surrender asks for confirmation. After it the result box appears at once, and
                // only the player's side carries the surrender mark, with no managed mark.
                output = session.Send(
                    "click BattleGround/PVPControlPanel/m_pobjSurrenderButton", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("BattleGround/Myself/m_pobjStatusSurrender", output);
                Assert.DoesNotContain("m_pobjStatusManaged", output);

                // The surrendered battle is kept once, lost: two rows of Casual fights against Bob, none won; its replay ends lost.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "click MainInterface/btn_fight_records", "wait 2", "show");
                // Both fights count (2) at a 0% rate. The first row is Casual with count 2, and no
                // row 000002 may exist.
                Assert.Equal("2", Session.Label(output, "Menu_FightRecords/m_objCnt"));
                Assert.Equal("0%", Session.Label(output, "Menu_FightRecords/m_objRate"));
                Assert.Equal("Casual", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_objRecordType"));
                Assert.Equal("2", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_labelCnt"));
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000002", output);
                // The row's replay button plays the battle again, which must end on a result box
                // showing the lose mark.
                output = session.Send("click Menu_FightRecords/m_objGrids/000000/btn_play", "wait 8", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("BattleResultBoxPrefab/m_pobjLoseMark", output);
                session.Close();
            }
        }

        [Fact]
        public void ASurrenderInBobsBattleAfterTheOneThePlayerStartedIsKeptAndBobsNextBeginsAtRoundOne()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Both scripts are reused several times. surrender confirms and then dismisses the
                // result box; acceptBob clicks the hint and agrees.
                string[] surrender = { "click BattleGround/PVPControlPanel/m_pobjSurrenderButton", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click BattleResultBoxPrefab/btn_sure", "wait 2" };
                string[] acceptBob = { "wait 1", "click MainInterface/m_pobjRealtimeBattleHints", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2" };
                session.Send(InviteBob);
                Assert.True(session.Server.AnswerLiveBattle("20001", true));
                session.Send("wait 2");
                session.Send(surrender);
                // Closing PlayerInfo and RankMain returns to the main interface, where Bob's hint
                // is clicked next.
                session.Send("click PlayerInfo/btn_close", "wait 1", "click RankMain/btn_close", "wait 1");

                // Bob's invite after the player's battle against him: the player's surrender in it is kept too.
                Assert.True(session.Server.LiveBattleInvite("20001"));
                session.Send(acceptBob);
                session.Send(surrender);
                string output = session.Send("click MainInterface/btn_fight_records", "wait 2", "show");
                // Two records: the surrendered battle the player started and the surrendered
                // battle Bob started.
                Assert.Equal("2", Session.Label(output, "Menu_FightRecords/m_objCnt"));

                // Bob's next invite is a new battle, from its first round.
                session.Send("click Menu_FightRecords/btn_back", "wait 1");
                Assert.True(session.Server.LiveBattleInvite("20001"));
                // Append returns a new sequence, so acceptBob keeps its five steps for any later
                // use. The added show lets the round label be read right after accepting.
                output = session.Send(acceptBob.Append("show").ToArray());
                // Round 1 shows the new battle starts over rather than continuing the surrendered
                // one. Three seconds later the player's hand-played turn shows the finish button.
                Assert.Equal("1", Session.Label(output, "BattleGround/RoundIndicator/m_pobjLabelRound"));
                output = session.Send("wait 3", "show");
                Assert.Contains("BattleGround/PVPControlPanel/m_pobjFinishButton/bg_huihejieshu", output);
                session.Close();
            }
        }

        [Fact]
        public void AnInviteBobRefusesShowsTheRefusalAndOneNobodyAnswersExpires()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                session.Send(InviteBob);
                // Bob refuses, and an alert with the refusal text replaces the waiting countdown.
                Assert.True(session.Server.AnswerLiveBattle("20001", false));
                string output = session.Send("wait 1", "show");
                Assert.Equal("The other player refused your invite.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoadingBoxCountdownPrefab(Clone)", output);

                // Dismissing the alert leaves PlayerInfo open, so the live-battle button is
                // pressed again. With nobody answering, the eleven-second wait reaches the expiry
                // alert and the countdown is gone.
                output = session.Send("click AlphaBoxPrefab", "click PlayerInfo/m_objBtnsIsOthers/btn_realtime_battle", "wait 11", "show");
                Assert.Equal("The invite has expired.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoadingBoxCountdownPrefab(Clone)", output);
                // Worked count: one type 1001 message per invite sent so far, so 2.
                Assert.Equal(2, session.Server.LiveBattleMessages.Count(m => m.Type == 1001));

                // The expired invite is closed: Bob can be invited again.
                output = session.Send("click AlphaBoxPrefab", "click PlayerInfo/m_objBtnsIsOthers/btn_realtime_battle", "wait 1", "show");
                Assert.Contains("LoadingBoxCountdownPrefab(Clone)", output);
                Assert.True(session.Server.AnswerLiveBattle("20001", false));
                session.Close();
            }
        }
    }
}
