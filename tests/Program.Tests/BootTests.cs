/*
 * Drives the program from its first start through the consent box and the version check. Each
 * Session command (show, wait N, click on a widget path) adds to a text dump of windows, message
 * boxes and labels, and the asserts search that dump. Run starts the program and plays a whole
 * batch in one call. Open, Send and Close instead keep a single run going across batches. The
 * session's Server collects the operations it receives in Ops.
 */
using Xunit;

namespace Program.Tests
{
    public class BootTests
    {
        [Fact]
        public void LogoThenLoginWindowWithConsentBoxFirst()
        {
            using (Session session = new Session())
            {
                string output = session.Run("show", "wait 3", "show");
                // The output holds two dumps, and IndexOf finds the first. So this checks that the
                // logo scene was the first window listed, before the three-second wait put the
                // login window on top.
                Assert.StartsWith("windows: LogoScene", output.Substring(output.IndexOf("windows:")));
                Assert.Equal("LoginRegister", Session.TopWindow(output));
                Assert.Equal("LoginPersonalConcealBox", Session.TopMessageBox(output));
            }
        }

        [Fact]
        public void DecliningConsentQuitsAndAsksAgainNextStart()
        {
            using (Session session = new Session())
            {
                // Refusing quits the program, so the dump lists no windows at all. The next Run
                // starts it again, and the box returning shows that the refusal was not stored.
                string output = session.Run("wait 3", "click LoginPersonalConcealBox/m_pobjMain/btn_refuse", "wait 1", "show");
                Assert.DoesNotContain("windows:", output);
                output = session.Run("wait 3", "show");
                Assert.Equal("LoginPersonalConcealBox", Session.TopMessageBox(output));
            }
        }

        [Fact]
        public void AcceptedConsentChecksVersionAndShowsTapHintAndIsRemembered()
        {
            using (Session session = new Session())
            {
                string output = session.Run("wait 3", "click LoginPersonalConcealBox/m_pobjMain/btn_agree", "wait 3", "show");
                Assert.Contains("GetVersion", session.Ops);
                Assert.Contains("LoginRegister/label_hint", output);
                Assert.Contains("label \"ver: 1.2.0", output);
                Assert.Null(Session.TopMessageBox(output));
                output = session.Run("wait 4", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Contains("LoginRegister/label_hint", output);
            }
        }

        [Fact]
        public void FailedVersionCheckShowsTheCodesMessageAndTappingItRetries()
        {
            using (Session session = new Session())
            {
                // The port is saved and the server stopped before Open, so the version check sent
                // after agreeing fails. Restarting on the same port later lets the retry reach the
                // server again.
                int port = session.Server.Port;
                session.Server.Stop();
                session.Open();
                string output = session.Send("wait 3", "click LoginPersonalConcealBox/m_pobjMain/btn_agree", "wait 4", "show");
                Assert.StartsWith("检查更新失败", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("LoginRegister/label_hint", output);

                session.Server.Start(port);
                // Tapping the failure box sends the version check again. The six-second wait gives
                // it time to succeed, close the box and show the tap hint.
                output = session.Send("click AlphaBoxPrefab", "wait 6", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Contains("LoginRegister/label_hint", output);
                Assert.Contains("GetVersion", session.Ops);
                session.Close();
            }
        }
}
}
