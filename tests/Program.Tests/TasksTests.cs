using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    public class TasksTests
    {
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        const string Task = "Dailytasks/mTaskParent/taskItemPre(Clone)";

        /// <summary>The label of the first object at this path in the last `show` (rows of a list share their path; a click takes the first).</summary>
        static string First(string output, string path)
        {
            Match m = Regex.Match(output.Substring(output.LastIndexOf("windows: ")), "^" + Regex.Escape(path) + ": label \"(.*?)\"", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void DailyTaskAwardChestNewbieTaskAndAchievement()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_task", "wait 1", "show");
                Assert.Equal("Dailytasks", Session.TopWindow(output));
                Assert.Equal("Defeat a thief", First(output, Task + "/mLabDes"));
                Assert.Contains(Task + "/mBtns1: [button]", output);

                output = session.Send("click " + Task + "/mBtns1", "wait 1", "show");
                Assert.Equal("1", session.Form("GetPoint")["ActivityId"]);
                Assert.Equal("20", session.Form("ExchangeReward")["Point"]);
                Assert.Equal("Chest reward received.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Maze", First(output, Task + "/mLabTitle"));
                // Unfinished tasks offer the way there, not the award.
                Assert.DoesNotContain(Task + "/mBtns1", output);

                output = session.Send("click AlphaBoxPrefab", "click Dailytasks/mProcessGiftParent/processGiftPre(Clone)", "wait 1", "show");
                Assert.Equal("1000", First(output, "DailytaskAward/mItemParent/SimpleAwardHeadPrefab(Clone)/m_labCount"));

                output = session.Send("click DailytaskAward/btn_confirm", "click " + Task + "/mReset", "wait 1", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 1", "show");
                Assert.Equal("Not enough diamonds.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Refresh", session.Ops);

                output = session.Send("click AlphaBoxPrefab", "click Dailytasks/btn_return", "wait 1", "click MainInterface/m_objOpenUpWasteland", "wait 1", "show");
                Assert.Equal("NewbieTask", Session.TopWindow(output));
                Assert.Equal("Daily tasks", Session.Label(output, "NewbieTask/m_gridItem/0/mLabTitle"));
                output = session.Send("click NewbieTask/m_gridItem/0/mBtns1", "wait 1", "show");
                Assert.Equal("x2000", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));
                Assert.Equal("1", Session.Label(output, "NewbieTask/mLabProcessNow"));

                output = session.Send("click SeasonReceiveAward/m_Cancel", "click NewbieTask/m_gridItem/0/mBtns0", "wait 1", "show");
                Assert.Equal("Menu_Achievement", Session.TopWindow(output));
                Assert.Equal("1/2", Session.Label(output, "Menu_Achievement/m_labelCnt"));
                Assert.Equal("6/10", Session.Label(output, "Menu_Achievement/m_objListGrids/102/m_objAmount"));

                output = session.Send("click Menu_Achievement/m_objListGrids/0000101/m_objBtn", "wait 1", "show");
                Assert.Equal("500", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Brief(Clone)/m_pobjLabelDiscp"));
                Assert.Contains("Menu_Achievement/m_objListGrids/0000101/m_objRecieced", output);
                output = session.Send("click Menu_Achievement/m_claimReward", "wait 1", "show");
                Assert.Equal("There is no achievement award to take.", Session.Label(output, "AlphaBoxPrefab/info"));
                session.Close();
            }
        }
    }
}
