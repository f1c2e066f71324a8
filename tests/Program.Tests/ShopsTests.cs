using System.Linq;
using Xunit;

namespace Program.Tests
{
    public class ShopsTests
    {
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        [Fact]
        public void PrayOnceTakesStonesAndGivesTheCardTenTimesWantsMoreStones()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_pray", "wait 2", "show" }));
                Assert.Equal("Pray", Session.TopWindow(output));
                Assert.Equal("300", Session.Label(output, "Pray/m_labNewCurrency"));

                output = session.Send("click Pray/btn_once", "wait 1", "show", "click PropConsumeBoxPrefab/m_checkBtn", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.Equal("Use 150 for this pray?", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                Assert.Equal("PrayDrawCard", Session.TopWindow(output));
                Assert.Equal("0", session.Form("BuyPackage")["TenTimesBatch"]);
                Assert.Contains("PrayDrawCard/m_grid/2/m_StarNumManager", output);

                output = session.Send("click PrayDrawCard/m_pobjBtn0/bg", "wait 1", "click PrayResult_Tips_MsgBox/btn_right", "wait 2", "show");
                Assert.Equal("SeasonReceiveAward", Session.TopMessageBox(output));
                Assert.Equal("Shield Captain", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"));

                output = session.Send("click SeasonReceiveAward/btn_ok", "wait 1", "click Pray/btn_history", "wait 1", "show");
                Assert.Equal("150", Session.Label(output, "Pray/m_labNewCurrency"));
                Assert.Equal("Shield Captain*1", Session.Label(output, "PrayHistory/m_grid/0/m_labInformation1"));

                output = session.Send("click PrayHistory/btn_close", "click Pray/btn_ten", "wait 1", "show");
                Assert.Equal("Not enough items. Go to the store to buy some!", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                Assert.Single(session.Ops.Where(op => op == "BuyPackage"));
                session.Close();
            }
        }
    }
}
