/*
 * End-to-end tests drive a running client through a Session. Each test opens a session, logs in
 * with the shared Login script and sends batches of script commands (click, tap, type, wait,
 * show). The assertions check the text Send returns, the request forms and op names the Server
 * records, logged errors and files under the session folder. Sends within one session build on
 * each other: each step assumes the window state the previous Send left, so reordering or dropping
 * a step changes what later assertions see. Some tests first rewrite the server's user info or map
 * stages so the client starts at a chosen level or guide progress.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    public class TasksTests
    {
        /// <summary>
        /// Script joins the consent, register and nickname steps into one command array. The tests
        /// here share this array, so they extend it with Concat or pass it into Script rather than
        /// changing it. Each Send(Login) logs a freshly opened session in before any window is
        /// touched.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// Path of a cloned daily-task row. Every row of the list has this same path, so an
        /// unsuffixed click or a First lookup lands on the first row. The suffixed forms in the
        /// clicks below, such as "#1" and "#2", reach the other rows that share it.
        /// </summary>
        const string Task = "Dailytasks/mTaskParent/taskItemPre(Clone)";

        /// <summary>The label of the first object at this path in the last `show` (rows of a list share their path; a click takes the first).</summary>
        static string First(string output, string path)
        {
            // LastIndexOf cuts the output at the last dump, so rows listed by an earlier show in
            // the same Send are never matched; output with no "windows: " gives -1, and Substring
            // then throws. Regex.Escape keeps the dots and the "(Clone)" brackets literal, and
            // Multiline lets ^ anchor at each line. The lazy group stops at the first quote, so a
            // line ending in mLabDes: label "Defeat a thief" yields Defeat a thief.
            Match m = Regex.Match(output.Substring(output.LastIndexOf("windows: ")), "^" + Regex.Escape(path) + ": label \"(.*?)\"", RegexOptions.Multiline);
            // Returns null rather than throwing when no row matches, so an Assert.Equal on the
            // result reports the missing path as a null actual value.
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// One session runs the daily-task flow in order: award a finished task, take the points
        /// chest, see one refresh refused and another accepted, then finish and award the task that
        /// refresh brought. It then follows a GO button and moves on to the newbie task stages and
        /// the achievement page. A second session checks which task a later refresh brings.
        /// </summary>
        [Fact]
        public void DailyTaskAwardChestNewbieTaskAndAchievement()
        {
            using (Session session = new Session())
            {
                // Open comes before any Send. The using block disposes the session even when an
                // assertion throws, and Close at the end runs only when every assertion before it
                // passed.
                session.Open();
                session.Send(Login);
                // The wait after the click lets the task window list its rows before show. The
                // window must be the top one before any row path below can be clicked.
                string output = session.Send("click MainInterface/btn_task", "wait 1", "show");
                Assert.Equal("Dailytasks", Session.TopWindow(output));
                Assert.Equal("Defeat a thief", First(output, Task + "/mLabDes"));
                // The row and chest templates stay hidden beside their copies.
                Assert.DoesNotContain("Dailytasks/taskItemPre", output);
                Assert.DoesNotContain("Dailytasks/processGiftPre", output);
                // The award button mBtns1 is listed as a button on the first row, the finished
                // thief task; it is what the next click presses.
                Assert.Contains(Task + "/mBtns1: [button]", output);

                // The thief row is awarded and leaves the list, so the first row becomes the Maze
                // task, which First reads from the same shared path.
                output = session.Send("click " + Task + "/mBtns1", "wait 1", "show");
                // Form reads the fields of the recorded request for an op. GetPoint carries
                // ActivityId 1 for the awarded row, and the ExchangeReward sent with it names
                // Point 20, the chest the message box reports.
                Assert.Equal("1", session.Form("GetPoint")["ActivityId"]);
                Assert.Equal("20", session.Form("ExchangeReward")["Point"]);
                Assert.Equal("Chest reward received.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Maze", First(output, Task + "/mLabTitle"));
                // Unfinished tasks offer the way there, not the award.
                Assert.DoesNotContain(Task + "/mBtns1", output);

                // The chest message box is dismissed first, since it sits over the task window.
                // The chest row is then clicked, and the award window's first item clone shows
                // 1000, read with First because the item clones share a path.
                output = session.Send("click AlphaBoxPrefab", "click Dailytasks/mProcessGiftParent/processGiftPre(Clone)", "wait 1", "show");
                Assert.Equal("1000", First(output, "DailytaskAward/mItemParent/SimpleAwardHeadPrefab(Clone)/m_labCount"));

                // The first row's refresh is confirmed with the left button of the two-option box
                // but refused for diamonds. Ops holding no Refresh afterwards shows that the
                // refusal happens before any request is sent.
                output = session.Send("click DailytaskAward/btn_confirm", "click " + Task + "/mReset", "wait 1", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 1", "show");
                Assert.Equal("Not enough diamonds.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Refresh", session.Ops);
                // The dungeon task's refresh (10 of the 100 gems) swaps it for a new task.
                output = session.Send("click AlphaBoxPrefab", "click " + Task + "#1/mReset", "wait 1", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 2", "show");
                // The refresh of row #1 is recorded with ActivityId 3. The new task's line is
                // searched in the raw output rather than through First, since it is not the first
                // row.
                Assert.Equal("3", session.Form("Refresh")["ActivityId"]);
                Assert.Contains(Task + "/mLabDes: label \"Buy energy once\"", output);
                Assert.DoesNotContain("Clear a dungeon floor", output);
                // Energy bought from the task's GO finishes it (1/1): its points are taken and it leaves the list.
                output = session.Send("click " + Task + "#1/mBtns0", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 3", "show");
                // EditEnergy in Ops shows the purchase went through the recharge box's sure
                // button. The three-second wait lets the task's progress update, after which the
                // first row reads 1 and offers its award button.
                Assert.Contains("EditEnergy", session.Ops);
                Assert.Equal("1", Session.Label(output, Task + "/mLabProcessNow"));
                Assert.Contains(Task + "/mBtns1: [button]", output);
                // Awarding row #1 sends a second GetPoint. Form now gives ActivityId 4, not the 1
                // of the earlier award, and the bought-energy task is gone from the list.
                output = session.Send("click " + Task + "#1/mBtns1", "wait 2", "show");
                Assert.Equal("4", session.Form("GetPoint")["ActivityId"]);
                Assert.DoesNotContain("Buy energy once", output);

                // mBtns0 on the first, unfinished row is its way-there button; for this task it
                // opens OutCityUI after the two-second wait.
                output = session.Send("click " + Task + "/mBtns0", "wait 2", "show");
                Assert.Equal("OutCityUI", Session.TopWindow(output));

                // Both windows are closed in turn back to MainInterface, whose wasteland button
                // opens NewbieTask. Its first grid row is the daily-tasks newbie task.
                output = session.Send("click OutCityUI/btn_ret", "wait 1", "click Dailytasks/btn_return", "wait 1", "click MainInterface/m_objOpenUpWasteland", "wait 1", "show");
                Assert.Equal("NewbieTask", Session.TopWindow(output));
                Assert.Equal("Daily tasks", Session.Label(output, "NewbieTask/m_gridItem/0/mLabTitle"));
                // The row's award button opens a SeasonReceiveAward box listing x2000, and the
                // progress label moves to 1.
                output = session.Send("click NewbieTask/m_gridItem/0/mBtns1", "wait 1", "show");
                Assert.Equal("x2000", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));
                Assert.Equal("1", Session.Label(output, "NewbieTask/mLabProcessNow"));

                // After the box is cancelled, the row's mBtns0 opens Menu_Achievement. It counts 1
                // of 2, row 102 stands at 6 of 10, and the achievement row template is not listed.
                output = session.Send("click SeasonReceiveAward/m_Cancel", "click NewbieTask/m_gridItem/0/mBtns0", "wait 1", "show");
                Assert.Equal("Menu_Achievement", Session.TopWindow(output));
                Assert.Equal("1/2", Session.Label(output, "Menu_Achievement/m_labelCnt"));
                Assert.Equal("6/10", Session.Label(output, "Menu_Achievement/m_objListGrids/102/m_objAmount"));
                Assert.DoesNotContain("Menu_Achievement/m_objAchievementPrefab", output);

                // Row 0000101 is claimed: the bonus box shows 500 and the row now lists its
                // received marker. The claim-all button pressed afterwards finds no award left and
                // answers with a message box.
                output = session.Send("click Menu_Achievement/m_objListGrids/0000101/m_objBtn", "wait 1", "show");
                Assert.Equal("500", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Brief(Clone)/m_pobjLabelDiscp"));
                Assert.Contains("Menu_Achievement/m_objListGrids/0000101/m_objRecieced", output);
                output = session.Send("click Menu_Achievement/m_claimReward", "wait 1", "show");
                Assert.Equal("There is no achievement award to take.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The achievement task is done now: its award, the stage's award, then the next stage (its conditions met).
                output = session.Send("click AlphaBoxPrefab", "click Menu_Achievement/btn_back", "wait 1", "click NewbieTask/m_gridItem/0/mBtns1", "wait 1", "click SeasonReceiveAward/m_Cancel",
                    "click NewbieTask/mBtnbgs1", "wait 1", "click SeasonReceiveAward/m_Cancel", "click NewbieTask/m_pobjUnlock/m_btnStartStage", "wait 2", "show");
                // UserNewTask is recorded with StageId 1 when the start-stage button is pressed,
                // and the stage label then reads Stage 2.
                Assert.Equal("1", session.Form("UserNewTask")["StageId"]);
                Assert.Equal("Stage 2", Session.Label(output, "NewbieTask/m_labStage"));
                session.Close();
            }
            // Another player takes the points of a task that a refresh brought (Buy energy once), then refreshes the thief's task: a task not taken comes.
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The whole second run goes in one Send, so only its final state is listed. The
                // intermediate steps are checked through the recorded forms: the refresh of row
                // #2, the energy bought from its new task, its award, the message box dismissed,
                // and the refresh of the first row.
                string output = session.Send("click MainInterface/btn_task", "wait 1", "click " + Task + "#2/mReset", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 2", "click " + Task + "#2/mBtns0",
                    "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 3", "click " + Task + "#2/mBtns1", "wait 2", "click AlphaBoxPrefab", "click " + Task + "/mReset", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 2", "show");
                // GetPoint 4 confirms that the task the refresh brought was awarded, and Refresh 1
                // that the thief row was the last one refreshed. The row that replaces it is
                // asserted by its description, and the awarded task must not reappear.
                Assert.Equal("4", session.Form("GetPoint")["ActivityId"]);
                Assert.Equal("1", session.Form("Refresh")["ActivityId"]);
                Assert.Equal("Win a free battle", First(output, Task + "/mLabDes"));
                Assert.DoesNotContain("Buy energy once", output);
                session.Close();
            }
        }

        /// <summary>
        /// Walks the activity windows in one session: notice banners, the consumption,
        /// recharge-rebate and exchange tabs, the thief hunt page, sign-in, lasting login,
        /// experience state, the award hint and the activity panel. Gems spent on a task refresh
        /// and pray stones spent on a prayer feed the campaign figures read later, so the order of
        /// the steps matters.
        /// </summary>
        [Fact]
        public void ActivitiesSignInLastingLoginAndExpState()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // 10 gems spent first, on the dungeon task's refresh: the spending campaigns count them.
                session.Send("click MainInterface/btn_task", "wait 1", "click " + Task + "#2/mReset", "wait 1", "click TwoOPTCloseableBoxPrefab/m_btnLeft", "wait 2", "click Dailytasks/btn_return", "wait 1");
                // The two-second wait covers the ActivityInfo request that fills the window;
                // announcement row 0001 is listed only once that data is in.
                string output = session.Send("click MainInterface/m_pobjActivityButton", "wait 2", "show");
                Assert.Equal("ActiveInterface", Session.TopWindow(output));
                Assert.Contains("ActiveInterface/Announcement/m_activity/m_objUIGrid/0001", output);
                Assert.Contains("ActivityInfo", session.Ops);
                // The notice banners: each one's picture comes from the server stand-in (a blank one); a click hands the banner's Url to the browser.
                Assert.Contains(session.Server.Requests, r => r.Path == "/public/images/activity/double_drops.png");
                session.Send("click ActiveInterface/Announcement/m_activity/m_objUIGrid/0001/m_objUITexture", "wait 1");
                // The log line is matched with EndsWith, so any prefix the log adds is ignored.
                // The expected link is built from the Server's BaseUrl, so the check follows
                // whatever address the server is reached at.
                Assert.Contains(session.Errors, line => line.EndsWith("Application.OpenURL: " + session.Server.BaseUrl + "/public/news/double_drops.html"));
                // The consumption tab: the spending campaigns of rebate.php (range, then quota), the first one's current tier shown.
                // The gem campaign counts the 10 gems (of 200); the quota of every 100 gems is not reached.
                string spending = "ActiveInterface/ConsumptiveCourtesy/";
                output = session.Send("click ActiveInterface/Button_ConsumptiveCourtesy", "wait 2", "show");
                Assert.Equal("Every 100 gems", Session.Label(output, spending + "m_list/00002/m_nameLabel"));
                // When the tab opens, the campaign it shows still reads 0; the gem campaign, row
                // 00001, must be selected before its 10 of 200 appear.
                Assert.Equal("0", Session.Label(output, spending + "ConsumeContent/ProgressBar/m_nowHave"));
                Assert.Equal("2000", Session.Label(output, spending + "ConsumeContent/m_grid/ConsumePrefable(Clone)/m_parentTransform/award0/m_LabelValue"));
                // The templates of the tabs' rows stay hidden beside their copies.
                Assert.DoesNotContain(spending + "ConsumeContent/ConsumePrefable", output);
                Assert.DoesNotContain(spending + "m_bigBtnPrefab", output);
                // Selecting row 00001 switches the progress bar to the gem campaign: 10 spent
                // against 200 needed.
                output = session.Send("click " + spending + "m_list/00001/m_btn", "wait 1", "show");
                Assert.Equal("10", Session.Label(output, spending + "ConsumeContent/ProgressBar/m_nowHave"));
                Assert.Equal("200", Session.Label(output, spending + "ConsumeContent/ProgressBar/m_Totalneed"));
                output = session.Send("click " + spending + "m_list/00002/m_btn", "wait 1", "show");
                // Row 00002 swaps the content to the quota view, whose first clone reads
                // Available: 3.
                Assert.Equal("Available: 3", Session.Label(output, spending + "QuotaContent/m_grid/ConsumePrefable(Clone)/m_rightLabel"));
                // The recharge-rebate tab: a single-recharge gift's rows; no recharge is made, so nothing is sent or taken.
                string rebate = "ActiveInterface/RechargeAndRebate/";
                output = session.Send("click ActiveInterface/Button_RechargeRebate", "wait 1", "show");
                Assert.Equal("Single recharge gift", Session.Label(output, rebate + "m_list/00000/m_nameLabel"));
                // The count label keeps its colour tag [65faff] in the dump, so the expected text
                // carries it too.
                Assert.Equal("[65faff]300", Session.Label(output, rebate + "m_parent/m_singlePen/m_grid/PenPrefab(Clone)/m_countLabel"));
                // The exchange tab: a card collection spends the player's cards 4 and 7 for the card; a card exchange short of cards is refused
                // (the first click into the card exchanges selects their first row, as the code does).
                string exchange = "ActiveInterface/CenterContent/";
                // The cards are given on the Server before the exchange tab is opened, so the
                // tab's material counts already include them.
                session.Server.GiveCard("alice", "10011", 0, "501");
                session.Server.GiveCard("alice", "8", 0);
                // The collection's prize card shows its details.
                output = session.Send("click ActiveInterface/Button_ExchangeReward", "wait 2", "click " + exchange + "m_itemCrad", "wait 2", "show");
                Assert.Equal("Sky Paladin", Session.Label(output, "CardRuneDetailsWindowPrefab/obj_cardruneObjectParent/CardBig(Clone)/label_name"));
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + exchange + "RewardContent/btn_exchange", "wait 2", "show");
                Assert.Equal("Sky Paladin", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                // After the collection exchange, the first material's count drops to 0, and the
                // tab's three row templates stay unlisted.
                Assert.Equal("0", Session.Label(output, exchange + "m_materialGrid/000001/m_nowHave"));
                Assert.DoesNotContain(exchange + "BigBtnTitle", output);
                Assert.DoesNotContain(exchange + "RewardBtnPrefab", output);
                Assert.DoesNotContain(exchange + "ActiveItemPrefab", output);
                // Grid rows 000#3 and 001#1 pick the card exchange and its entry. With too few
                // cards, the receive button answers with a message box and no exchange.
                output = session.Send("click BonusShowBox", "wait 1", "click " + exchange + "m_grid/000#3", "wait 1", "click " + exchange + "m_grid/001#1", "wait 1", "click " + exchange + "CardExchangeReward/m_receiveButton", "wait 1", "show");
                Assert.Equal("Collect the cards to exchange.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The contract exchange: the row's head shows its card; the Oath Seraph of contract 501 chosen in the picker takes contract 502 for one card 8.
                output = session.Send("click AlphaBoxPrefab", "click " + exchange + "m_grid/000#2", "wait 1", "click " + exchange + "ContractExchange/m_grid/m_exchangeCardPrefab(Clone)/mHeadIma", "wait 2", "show");
                Assert.Equal("Oath Seraph", Session.Label(output, "CardRuneDetailsWindowPrefab/obj_cardruneObjectParent/CardBig(Clone)/label_name"));
                // The picker takes the first element of the contract list. ExchangeContract then
                // carries 502 as ContractCondition, and the material count falls to 0.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + exchange + "ContractExchange/m_grid/m_exchangeCardPrefab(Clone)/m_btn", "wait 2",
                    "click ExchangeContractDetail/btn_card", "wait 2", "click SelectConstract/list/loopPanel/m_parentGrid/CardElement_0", "click SelectConstract/btn_ok", "wait 2",
                    "click ExchangeContractDetail/btn_exchange", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("502", session.Form("ExchangeContract")["ContractCondition"]);
                Assert.Equal("0", Session.Label(output, exchange + "ContractExchange/m_materilGrid/0/m_nowHave"));
                // The skill exchange: the player's Iron Knight takes Thorns for one card 3; the same exchange again, with no card 3 left, is refused.
                output = session.Send("click AlphaBoxPrefab", "click " + exchange + "m_grid/000#1", "wait 1", "click " + exchange + "SkillReward/m_grid/m_exchangeCardPrefab(Clone)/m_btn", "wait 2",
                    "click ExchangeSkillDetail/btn_card", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2",
                    "click ExchangeSkillDetail/m_skillEle0", "click ExchangeSkillDetail/btn_exchange", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("Skill exchanged.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Form records SkillNew as 111 for the first exchange, and the counter label
                // reports one more exchange allowed. The second try below is refused.
                Assert.Equal("111", session.Form("ExchangeSkill")["SkillNew"]);
                Assert.Equal("You can exchange 1 more times.", Session.Label(output, exchange + "SkillReward/m_rewardCount"));
                output = session.Send("click AlphaBoxPrefab", "click ExchangeSkillDetail/btn_exchange", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("The skill exchange failed.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Two message boxes are listed here, so both are dismissed, the #1 instance first,
                // before the skill window's back button is pressed.
                session.Send("click AlphaBoxPrefab#1", "click AlphaBoxPrefab", "click ExchangeSkillDetail/btn_back", "wait 1");
                // The thief hunt tab (thieve.php ActThive): the normal thieves' next award, then the elite side's.
                output = session.Send("click " + exchange + "m_grid/BigBtnTitle(Clone)#4/m_btn", "wait 1", "show");
                Assert.Equal("0/1", Session.Label(output, exchange + "ThiefReward/m_BarLab"));
                Assert.Equal("2000", Session.Label(output, exchange + "ThiefReward/m_grid/ConsumePrefable(Clone)/m_parentTransform/award0/m_LabelValue"));
                output = session.Send("click " + exchange + "ThiefReward/Elite_texture", "wait 1", "show");
                Assert.Equal("[65faff]Elite thieves beaten: 1", Session.Label(output, exchange + "ThiefReward/m_grid/ConsumePrefable(Clone)/m_leftLabel"));
                Assert.Equal("50", Session.Label(output, exchange + "ThiefReward/m_grid/ConsumePrefable(Clone)/m_parentTransform/award0/m_LabelValue"));
                // The tier picture switches to every tier: the elite side's 1 and 3.
                output = session.Send("click " + exchange + "ThiefReward/texture", "wait 1", "show");
                Assert.Equal("[65faff]Elite thieves beaten: 3", Session.Label(output, exchange + "ThiefReward/m_grid/ConsumePrefable(Clone)/m_leftLabel"));
                // 150 pray stones spent on a draw (after the exchanges: the draw may give any card): the pray stone campaign's first tier
                // (from 100, 2000 coins) is paid, the second (from 300) is current.
                output = session.Send("click ActiveInterface/btn_close", "wait 1", "click MainInterface/btn_pray", "wait 2", "click Pray/btn_once", "click PropConsumeBoxPrefab/m_checkBtn", "click PropConsumeBoxPrefab/btn_right", "wait 2",
                    "click PrayDrawCard/m_pobjBtn0/bg", "click PrayResult_Tips_MsgBox/btn_right", "wait 2", "click SeasonReceiveAward/m_Cancel", "click Pray/btn_close", "wait 1",
                    "click MainInterface/m_pobjActivityButton", "wait 2", "click ActiveInterface/Button_ConsumptiveCourtesy", "wait 2", "show");
                // The spending campaign shown on opening now reads 150 against 300, meaning its
                // 100 tier was passed and paid; the coin total checked later counts those 2000.
                Assert.Equal("150", Session.Label(output, spending + "ConsumeContent/ProgressBar/m_nowHave"));
                Assert.Equal("300", Session.Label(output, spending + "ConsumeContent/ProgressBar/m_Totalneed"));
                // The update log tab: the entries of GetActInfo's UpdateLog, numbered under their date.
                output = session.Send("click ActiveInterface/Button_Announcement", "wait 1", "click ActiveInterface/Announcement/m_tabBtns2", "wait 1", "show");
                // The update log is one label whose text holds literal backslash-n sequences and
                // colour tags, hence the doubled backslashes in the expected string. Contains
                // allows text around the checked part.
                Assert.Contains("2026-12-01 \\n[ffffff]\\n1、 The endless palace opens its floors with holy items and rank awards\\n2、 Spending rebates",
                    Session.Label(output, "ActiveInterface/Announcement/m_update/m_containsLabel"));

                output = session.Send("click ActiveInterface/Announcement/m_tabBtns1", "wait 1", "show");
                // The sign-in tab opens with the sign award box on top. Day 002 shows the diamond
                // sprite and day 003 the pray stones, while the announcement list and both
                // templates are unlisted.
                Assert.Equal("UserSignAwardBoxPrefab", Session.TopMessageBox(output));
                Assert.DoesNotContain("UserSignAwardBoxPrefab/m_objCommonAwardPrefab", output);
                Assert.Contains("ActiveInterface/Announcement/m_signAward/m_objGrid/002/m_objSpriteHeader: sprite icon_dimond_2", output);
                Assert.Equal("Pray stones x150", Session.Label(output, "ActiveInterface/Announcement/m_signAward/m_objGrid/003/m_strAward"));
                Assert.DoesNotContain("ActiveInterface/Announcement/m_activity", output);
                Assert.DoesNotContain("ActiveInterface/Announcement/m_signAward/m_objAwardInfoPrefab", output);
                // The fourth day's card: its details.
                output = session.Send("click UserSignAwardBoxPrefab", "click ActiveInterface/Announcement/m_signAward/m_objGrid/004/m_tranCardRuneParent", "wait 2", "show");
                Assert.Equal("Storm Hawk", Session.Label(output, "CardRuneDetailsWindowPrefab/obj_cardruneObjectParent/CardBig(Clone)/label_name"));
                // The tab's big card, the last day's, shows its details too.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click ActiveInterface/Announcement/m_signAward/m_cardAward", "wait 2", "show");
                // The big card and the fourth day's card both open the detail window on Storm
                // Hawk; the window is cancelled between the two clicks.
                Assert.Equal("Storm Hawk", Session.Label(output, "CardRuneDetailsWindowPrefab/obj_cardruneObjectParent/CardBig(Clone)/label_name"));

                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click ActiveInterface/btn_close", "wait 1", "click MainInterface/m_objNewLastingLogin", "wait 2", "show");
                Assert.Equal("LastingLoginWindow", Session.TopWindow(output));
                // Row 001 of the grid shows 20 gems, read with its colour markup as the label
                // holds it.
                Assert.Equal("20 x [FFD26E]Gems[-]", Session.Label(output, "LastingLoginWindow/m_DynamisObj/m_objGrids/001/m_labelRes"));
                // A day not yet due offers no award button.
                Assert.Contains("LastingLoginWindow/m_DynamisObj/m_objGrids/001/m_objweilinqu", output);
                Assert.DoesNotContain("LastingLoginWindow/m_DynamisObj/m_objTarget", output);
                Assert.DoesNotContain("LastingLoginWindow/m_DynamisObj/m_objGrids/001/m_objlinqu", output);

                // Claiming grid row 000 sends GetActReward with Days 1: the grid counts from 000
                // while the request counts days from 1. The bonus box shows 1000 and the row lists
                // the claimed marker.
                output = session.Send("click LastingLoginWindow/m_DynamisObj/m_objGrids/000/m_objlinqu", "wait 2", "show");
                Assert.Equal("1", session.Form("GetActReward")["Days"]);
                Assert.Equal("1000", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Brief(Clone)/m_pobjLabelDiscp"));
                Assert.Contains("LastingLoginWindow/m_DynamisObj/m_objGrids/000/m_objyilinqu", output);

                // The bonus box is dismissed before leaving the window; the experience state
                // details then name double experience first.
                output = session.Send("click BonusShowBox", "wait 2", "click LastingLoginWindow/btn_back", "wait 1", "click MainInterface/btn_exp_state", "wait 1", "show");
                Assert.DoesNotContain("BonusShowBox", output);
                Assert.Equal("Double experience", Session.Label(output, "ExpStatesDetails/m_labName0"));
                output = session.Send("click ExpStatesDetails/btn_close", "click MainInterface/m_objAward", "wait 2", "show");
                // The award hint reads 2 of 200, and its item template is not listed. Receiving
                // shows x500 in item 001, and confirming returns to MainInterface.
                Assert.Equal("2/200", Session.Label(output, "AwardInterface/m_labelCount"));
                Assert.DoesNotContain("AwardInterface/m_Cycle/m_objPrefab", output);
                output = session.Send("click AwardInterface/btn_receive", "wait 1", "show");
                Assert.Equal("x500", Session.Label(output, "AwardInterface/m_gridItem/001/m_labCount"));
                Assert.DoesNotContain("AwardInterface/m_prefabItem", output);
                output = session.Send("click AwardInterface/m_objBoxView/btn_sure", "wait 1", "show");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // 5000, the pray stone campaign's 2000, the lasting login's 1000 and the hint's 500.
                Assert.Equal("8500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // Line ends are normalised first, so the trailing \n marks the end of the path.
                // The award button's own line must be gone, while a child line would continue with
                // a slash and not match.
                Assert.DoesNotContain("MainInterface/m_objAward\n", output.Replace("\r", ""));

                output = session.Send("click MainInterface/btn_news", "wait 2", "show");
                // The news button also opens ActiveInterface, the same window as the activity
                // button.
                Assert.Equal("ActiveInterface", Session.TopWindow(output));

                // The activity panel shows the open activities' buttons (the user info's), each opening its window.
                output = session.Send("click ActiveInterface/btn_close", "wait 1", "click MainInterface/btn_open_activity", "wait 1", "show").Replace("\r", "");
                // Only button 17 is listed and button 18 is absent; the trailing \n requires that
                // line to end right after [button].
                Assert.Contains("MainInterface/activityPanel/activityBtns17: [button]\n", output);
                Assert.DoesNotContain("MainInterface/activityPanel/activityBtns18", output);
                output = session.Send("click MainInterface/activityPanel/activityBtns17", "wait 3", "show");
                // Button 17 opens ExchangeStore, and the three-second wait gives that window time
                // to load before show.
                Assert.Equal("ExchangeStore", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>
        /// Reads the recharge continuity tab, then checks the level page. Its first tier is refused
        /// at level 1, paid once after a stage win raises the player to level 2, and then followed
        /// by the next tier. The all-tiers list is toggled on and off at the end.
        /// </summary>
        [Fact]
        public void RechargeContinuityTabShowsItsRewardsAndTheLevelPageGivesAReachedTierOnce()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The continuity tab: the 3 days' rewards (a level-10 Storm Hawk, 100 gems), today's 5000 coins, no day recharged.
                string rebate = "ActiveInterface/RechargeAndRebate/";
                string days = rebate + "m_parent/m_continuity/";
                // Row 000 of the rebate list is the continuity campaign. It needs 3, its upper
                // grid shows a card with three stars and 100 gems, and its lower grid shows 5000
                // coins.
                string output = session.Send("click MainInterface/m_pobjActivityButton", "wait 2", "click ActiveInterface/Button_RechargeRebate", "wait 1", "click " + rebate + "m_list/000/m_btn", "wait 1", "show");
                Assert.Equal("Three days of recharge", Session.Label(output, rebate + "m_list/000/m_nameLabel"));
                Assert.Equal("3", Session.Label(output, days + "m_topBarProcess/m_Totalneed"));
                Assert.Contains(days + "m_upGrid/CardElement(Clone)/m_StarNumManager/m_objStars3", output);
                Assert.Equal("100", Session.Label(output, days + "m_upGrid/CardElementSkillNew(Clone)/m_LabelValue"));
                Assert.Equal("5000", Session.Label(output, days + "m_downGrid/CardElementSkillNew(Clone)/m_LabelValue"));

                // The level page: its first tier, level 2, is not reached by the new player, so its button takes nothing.
                string level = "ActiveInterface/CenterContent/LevelReward/";
                // page opens the activity window, the exchange tab and then the level page at row
                // #5. It is kept as an array so both visits below can reuse it.
                string[] page = { "click MainInterface/m_pobjActivityButton", "wait 2", "click ActiveInterface/Button_ExchangeReward", "wait 2", "click ActiveInterface/CenterContent/m_grid/BigBtnTitle(Clone)#5/m_btn", "wait 1" };
                // Skip(2) drops the activity-button click and its wait, because the activity
                // window is still open from the continuity tab. The tier button is then pressed
                // while the player is below the tier.
                output = session.Send(page.Skip(2).Concat(new[] { "click " + level + "m_btn", "wait 1", "show" }).ToArray());
                Assert.Equal("2级奖励", Session.Label(output, level + "m_singleReward/m_levelLabel"));
                Assert.Equal("2000", Session.Label(output, level + "m_singleReward/m_grid/items0/m_LabelValue"));
                // No RecieveAward in Ops means the unreached tier is refused without any request.
                Assert.DoesNotContain("RecieveAward", session.Ops);
                // The first stage's win raises the player to level 2: the tier's 2000 coins and Shield Captain are paid once, the next tier (5) is current.
                session.Send("click ActiveInterface/btn_close", "wait 1", "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2", "click MapUI/Map_1/m_pobjContent/1", "wait 2",
                    "click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 3", "click StageUI/btn_close", "wait 1", "click MapUI/btn_back", "wait 1", "click MapSelectorUI/btn_return", "wait 1");
                // The map trip ends on MainInterface, so the whole page script is needed this
                // time, activity button included.
                output = session.Send(page.Concat(new[] { "click " + level + "m_btn", "wait 2", "show" }).ToArray());
                // RecieveAward is recorded with type 2 and id 1 for the first level tier. The
                // bonus box names the tier's card.
                Assert.Equal("2", session.Form("RecieveAward")["type"]);
                Assert.Equal("1", session.Form("RecieveAward")["id"]);
                Assert.Equal("Shield Captain", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                // Two bonus boxes are dismissed in turn before the tier button is pressed again.
                // The page now shows the level-5 tier, and the coin label reads 7100.
                output = session.Send("click BonusShowBox", "wait 1", "click BonusShowBox", "wait 1", "click " + level + "m_btn", "wait 1", "show");
                Assert.Equal("5级奖励", Session.Label(output, level + "m_singleReward/m_levelLabel"));
                Assert.Equal("7100", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // Single over all recorded ops proves that the second press sent no second
                // RecieveAward.
                Assert.Single(session.Ops, op => op == "RecieveAward");
                // All tiers, then the current one again.
                output = session.Send("click " + level + "btn_all", "wait 1", "show");
                Assert.Equal("10级奖励", Session.Label(output, level + "m_grid/levelprefab(Clone)/m_levelLabel"));
                output = session.Send("click " + level + "btn_all", "wait 1", "show");
                // The second press hides the rows again. The check is limited to the last dump, so
                // text printed before it in this Send cannot match.
                Assert.DoesNotContain(level + "m_grid/levelprefab(Clone)", output.Substring(output.LastIndexOf("windows: ")));
                Assert.Equal("5级奖励", Session.Label(output, level + "m_singleReward/m_levelLabel"));
                session.Close();
            }
        }

        /// <summary>
        /// Changes settings on the system, city and cover-card tabs and checks PlayerPrefs.json on
        /// disk. It then opens help and clears the cache twice: once cancelled, leaving the
        /// settings window, and once confirmed, which ends on the login window.
        /// </summary>
        [Fact]
        public void SettingsKeepTheMusicVolumeShowHelpAndClearingTheCacheLogsOut()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string panel = "NewMenuSet/m_btnSystemStting/m_pobjPanel/";
                // type sets the music slider to 0.3, and the dump lists the slider with that
                // value.
                string output = session.Send("click MainInterface/btn_settings", "wait 1", "type " + panel + "m_yinyueSlider 0.3", "show");
                Assert.Equal("NewMenuSet", Session.TopWindow(output));
                Assert.Contains(panel + "m_yinyueSlider: slider 0.3", output);
                // Switching to the city tab lists its panel and drops the system one. The
                // normalised \n endings make each check hit the panel's own line, not its
                // children's.
                output = session.Send("click NewMenuSet/m_btnCityStting", "wait 1", "show").Replace("\r", "");
                Assert.Contains("NewMenuSet/m_btnCityStting/m_pobjPanel\n", output);
                Assert.DoesNotContain("NewMenuSet/m_btnSystemStting/m_pobjPanel\n", output);
                // The city tab lists kanban.php's cities: a locked one shows its unlock item, New Year is kept for the main interface.
                string city = "NewMenuSet/m_btnCityStting/m_pobjPanel/";
                // The third city row (#2) is locked and shows its unlock texture, while the first
                // row keeps the New Year label.
                output = session.Send("click " + city + "m_objUIGrid/m_cityBtnPrefab(Clone)#2", "wait 1", "show");
                Assert.Contains(city + "m_FailedLabel_zh/Texture", output);
                Assert.Contains(city + "m_objUIGrid/m_cityBtnPrefab(Clone)/m_pobjLabel: label \"New Year\"", output);
                // Row #1 is chosen and saved, and the message box that follows is dismissed so
                // that the next tab can be reached.
                session.Send("click " + city + "m_objUIGrid/m_cityBtnPrefab(Clone)#1", "click " + city + "btn_save", "wait 1", "click AlphaBoxPrefab");
                // The cover-card tab (listed last to first): Sela is locked by her ticket, Mira is chosen and saved.
                string block = "NewMenuSet/m_btnBlockStting/m_pobjPanel/";
                output = session.Send("click NewMenuSet/m_btnBlockStting", "wait 2", "click " + block + "m_objUIGrid/m_objBlockPrefab(Clone)", "wait 1", "show");
                Assert.Equal("Cover Card Ticket", Session.Label(output, block + "m_objPropId"));
                Assert.Contains(block + "m_btnUnlock: [button]", output);
                // Row #2 is chosen and saved. Its talk line and kanban object 9 on the main
                // interface show the choice took effect.
                output = session.Send("click " + block + "m_objUIGrid/m_objBlockPrefab(Clone)#2", "wait 1", "click " + block + "m_btnSave", "wait 1", "click AlphaBoxPrefab", "show");
                Assert.Equal("Mira keeps watch over the gate.", Session.Label(output, block + "m_objTalkLabel"));
                Assert.Contains("MainInterface/m_objKanban9", output);
                session.Send("click NewMenuSet/m_btnSystemStting", "wait 1");
                session.Send("click " + panel + "m_pobjAutoBattleOn", "wait 1");
                // The file is read only after the auto battle click, so all four settings are
                // expected in it together.
                string prefs = File.ReadAllText(Path.Combine(session.Folder, "persistent", "PlayerPrefs.json"));
                Assert.Contains("\"BGMVolume\":0.3", prefs);
                // Matches takes a regex. These patterns hold no special characters and leave out
                // whatever key prefix comes before the underscore, so any prefix matches.
                Assert.Matches("_AutoBattle\":1", prefs);
                Assert.Matches("NewMenu_KanbanKey\":\"4\"", prefs);
                Assert.Matches("_KanBanID\":\"9\"", prefs);

                // Help row 0001 opens the Energy entry, while row 0000 is still listed as Cards.
                output = session.Send("click NewMenuSet/btn_help", "wait 1", "click Menu_Help/m_objListGrids/0001/m_objButton", "wait 1", "show");
                Assert.Equal("Energy", Session.Label(output, "Menu_Help/m_objTitle"));
                Assert.Equal("Cards", Session.Label(output, "Menu_Help/m_objListGrids/0000/m_objRecordName"));

                output = session.Send("click Menu_Help/btn_back", "wait 1", "click NewMenuSet/btn_clear_cache", "wait 1", "click AgreeCancelBoxPrefab/btn_cancel", "wait 1", "show");
                Assert.Equal("NewMenuSet", Session.TopWindow(output));
                // The longer wait after the confirmed clear lets the logout finish, so
                // LoginRegister is the top window at show.
                output = session.Send("click NewMenuSet/btn_clear_cache", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 4", "show");
                Assert.Equal("LoginRegister", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>A session for a player who has seen no guide yet: the data's user info without guide steps.</summary>
        static Session NewPlayer()
        {
            // The user info is edited in the folder CopyData returns, and that folder becomes the
            // Server's DataRoot before Open.
            Session session = new Session();
            string data = session.CopyData();
            string info = Path.Combine(data, "user", "GetUserinfo.json");
            // The pattern replaces the whole FreshStep object with an empty one. [^}]* requires
            // the object to hold no nested braces, and if nothing matches, the file is written
            // back unchanged. Later tests rely on the exact result "FreshStep": {} to insert their
            // own steps.
            File.WriteAllText(info, Regex.Replace(File.ReadAllText(info), "\"FreshStep\": \\{[^}]*\\}", "\"FreshStep\": {}"));
            // DataRoot is set before Open so that the opened session is served from the edited
            // folder. The caller still sends Login itself, and may edit the data again before
            // doing so.
            session.Server.DataRoot = data;
            session.Open();
            return session;
        }

        /// <summary>
        /// A new player's guide opens with two talk lines after login, then points at the map with
        /// a skip button; skipping reports the first two guides as ended.
        /// </summary>
        [Fact]
        public void NewPlayersGuideTalksPointsAtTheMapAndSkippingEndsIt()
        {
            using (Session session = NewPlayer())
            {
                // Concat appends show in a new sequence, leaving the shared Login array as it is.
                string output = session.Send(Login.Concat(new[] { "show" }).ToArray());
                Assert.Equal("Welcome, commander. The forest beyond the city needs us.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "show");
                Assert.Equal("Let us open the map and set out.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "show");
                Assert.Contains("Map_Dialog/Skip/Buy_Btn: [button]", output);
                Assert.DoesNotContain("White_Dialog", output);

                output = session.Send("click Map_Dialog/Skip/Buy_Btn", "wait 1", "show");
                Assert.DoesNotContain("Map_Dialog", output);
                // Sorting makes the check independent of the order the two EditFresh requests were
                // sent in. It still requires exactly these two steps and no others.
                Assert.Equal(new[] { "1_21", "2_17" }, session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]).OrderBy(s => s).ToArray());
                session.Close();
            }
        }

        /// <summary>
        /// A new player follows the guide's pointers through the first guide battle, then the deck
        /// guide: the granted card is put in, the deck saved, and the next stage entered.
        /// </summary>
        [Fact]
        public void ANewPlayerFollowingTheGuidesPointerPlaysTheGuideBattleToTheGuidesEnd()
        {
            using (Session session = NewPlayer())
            {
                session.Send(Login);
                // Both talk lines are clicked away before the map button; the selector then lists
                // its guide pointer dialog.
                string output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click MainInterface/btn_map", "wait 2", "show");
                Assert.Contains("Map_SelectorUI_Dialog", output);
                output = session.Send("tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2", "show");
                Assert.Equal("Who walks into my forest? Turn back, or my pack will hunt you down!", Session.Label(output, "White_Dialog/m_objContent"));
                // Five more talk lines are dismissed, then stage 1 and its battle start, and the
                // battle's guide dialogs are clicked in turn. Each wait lets the next dialog
                // appear before its click.
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click White_Dialog", "wait 1",
                    "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 3", "click Battle_Mid_Dialog", "wait 3", "click Battle_Card_Dialog", "wait 4", "show");
                // The guide battle's first part ends on the player's turn: both cards wait, ready.
                Assert.Equal("This card is ready.", Session.Label(output, "Battle_Card_Dialog/m_objContent"));
                output = session.Send("click Battle_Card_Dialog", "wait 1", "click BattleGround/Myself/m_pobjWaitingList/atk_2", "wait 3", "show");
                Assert.Equal("Now tap the battle button to begin the round.", Session.Label(output, "Battle_Card2_Dialog/m_strlabelContent"));
                output = session.Send("click BattleGround/PVEControlPanel/m_pobjManualButton", "wait 3", "click Battle_Card3_Dialog", "wait 3", "click Battle_Card3_Dialog", "wait 3", "click Battle_Card3_Dialog", "wait 4", "show");
                // The waiting card atk_2 was chosen before the manual button started the round.
                // Battle's stage field lists it followed by a comma, and the opponent is left at
                // 40.
                Assert.Equal("atk_2,", session.Form("Battle")["stage"]);
                Assert.Equal("40", Session.Label(output, "BattleGround/Opponent/m_pobjLabelHP"));
                // The last card dialog and a second manual round end the battle; the result box is
                // on top and EditFresh step 1_21 has been sent.
                output = session.Send("click Battle_Card5_Dialog", "wait 2", "click BattleGround/PVEControlPanel/m_pobjManualButton", "wait 8", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("1_21", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));

                // The second guide (the deck): Medis's nine lines on the map, her card (EditFresh 2_10 grants it), the deck window.
                output = session.Send(new[] { "click BattleResultBoxPrefab/btn_sure", "wait 3", "click BonusShowBox", "wait 2" }
                    .Concat(Enumerable.Repeat(new[] { "click White_Dialog", "wait 1" }, 9).SelectMany(c => c)).Concat(new[] { "wait 1", "show" }).ToArray());
                Assert.Equal("You got a new card!", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelTitle"));
                Assert.Equal("Marsh Lizard", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                string cards = "CardsRunesSet/loopPanel/m_parentCardLoop/";
                output = session.Send("click BonusShowBox", "wait 1", "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click " + cards + "CardElement_4", "wait 1", "show");
                // With card element 4 selected in the deck's card list, the guide's cancel dialog
                // is listed.
                Assert.Contains("Cards_Runes_Cancel_Dialog", output);
                // The old Marsh Lizard is out; the granted one, which the pointer centres, goes in, and the deck is saved.
                output = session.Send("click " + cards + "CardElement_0", "wait 1", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/2", "wait 2", "show");
                // Cards is an underscore-joined list. The saved deck holds three ids: 1001 and
                // 1002 are in, and 1003 is out.
                string[] deck = session.Form("SetCardGroup")["Cards"].Split('_');
                Assert.Equal(3, deck.Length);
                Assert.Contains("1001", deck);
                Assert.Contains("1002", deck);
                Assert.DoesNotContain("1003", deck);
                Assert.Contains("Battle_Dialog", output);
                // The Battle_Dialog pointer on the stage window goes away once the battle opens,
                // and EditFresh 2_17 has been sent.
                output = session.Send("click StageUI/m_pobjButtonBattle", "wait 2", "show");
                Assert.Equal("BattleGround", Session.TopWindow(output));
                Assert.DoesNotContain("Battle_Dialog", output);
                Assert.Contains("2_17", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));
                session.Close();
            }
        }

        /// <summary>
        /// A level-21 player with guides 3 to 6 unseen runs the rune, strengthening, meditation and
        /// fragment guides in order. After a second start, the player keeps the meditation guide's
        /// coins and rune.
        /// </summary>
        [Fact]
        public void APlayerAtLevel21FollowsTheRuneStrengthenMeditationAndFragmentGuidesToTheirEnds()
        {
            using (Session session = NewPlayer())
            {
                // Guides 3-6 not done, the others done, the player at level 21: guide 4 (level 6) runs first, then 3 (level 7), then 5 (level 21); 6 follows 5.
                string info = Path.Combine(session.Server.DataRoot, "user", "GetUserinfo.json");
                // Both Replace calls need the exact text: the level fields as the user info writes
                // them, and the empty FreshStep object NewPlayer produced. The file is rewritten
                // after Open but before Login is sent, setting level 21 with matching experience
                // bounds and marking guides 1, 2 and 7 to 10 done.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"Level\": \"1\", \"Exp\": \"0\", \"PrevExp\": \"0\", \"NextExp\": \"10\"", "\"Level\": \"21\", \"Exp\": \"2100\", \"PrevExp\": \"2100\", \"NextExp\": \"2310\"")
                    .Replace("\"FreshStep\": {}", "\"FreshStep\": {\"1\": \"21\", \"2\": \"17\", \"7\": \"7\", \"8\": \"8\", \"9\": \"9\", \"10\": \"9\"}"));
                // talk is one click-and-wait pair; Repeat(talk, n).SelectMany gives n pairs, so 2n
                // commands.
                string[] talk = { "click White_Dialog", "wait 0.5" };
                string output = session.Send(Login.Concat(new[] { "show" }).ToArray());
                Assert.Equal("Medis, my cards hit hard, but the enemy always seems to hold out longer.", Session.Label(output, "White_Dialog/m_objContent"));
                // The runes: the fourth line's edit point (EditFresh 4_5) grants the rune, the pointer centres it in the deck's rune list.
                output = session.Send(Enumerable.Repeat(talk, 4).SelectMany(c => c).Concat(new[] { "wait 1", "show" }).ToArray());
                Assert.Equal("Flame Ward", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                output = session.Send("click BonusShowBox", "wait 2", "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_runes", "wait 2", "show");
                Assert.Contains("Cards_Runes_Cancel_Dialog", output);
                // The rune at element 0 is put in and saved; the deck's first rune slot then names
                // it, and the guide's next line appears.
                output = session.Send("click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "click CardsRunesSet/btn_save", "wait 2", "show");
                Assert.Equal("Flame Ward", Session.Label(output, "CardGroup/m_UIRuneMain/m_UIRuneGroupElements0/m_transParent/RuneHead(Clone)/label_name"));
                Assert.Equal("Well done. The rune is in your deck now and fights beside your cards.", Session.Label(output, "White_Dialog/m_objContent"));
                // Two more lines lead to the rune slot, whose click opens the detail window with
                // the guide's explanation over it.
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click CardGroup/m_UIRuneMain/m_UIRuneGroupElements0", "wait 2", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.StartsWith("A rune's skill goes off", Session.Label(output, "White_Dialog/m_objContent"));

                // Strengthening: back on the main interface; the edit point (3_6) grants Sky Paladin, who gains a level in the card growth window.
                output = session.Send("click White_Dialog", "wait 3", "show");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                Assert.Equal("The enemies out there keep getting tougher, and my cards can barely keep up.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send(Enumerable.Repeat(talk, 4).SelectMany(c => c).Concat(new[] { "wait 1", "show" }).ToArray());
                // Contains finds the Sky Paladin box anywhere in the dump, while Label reads
                // Training Golem, so two bonus boxes are listed at once. The next Send clicks
                // three boxes away before entering the inner city.
                Assert.Contains("BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp: label \"Sky Paladin\"", output);
                Assert.Equal("Training Golem", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                output = session.Send("click BonusShowBox", "wait 3", "click BonusShowBox", "wait 3", "click BonusShowBox", "wait 2", "click MainInterface/btn_inside_city", "wait 2",
                    "click InnerCity/btn_parent/Btn_CardRuneUI", "wait 2", "show");
                Assert.Contains("Strength_SelectCardTarget", output);
                // The guide's select-card pointer is listed, and the card at slot 4 of the first
                // grid row is Sky Paladin.
                Assert.Equal("Sky Paladin", Session.Label(output, "UISelectCardWindow/panel/grid/000/cardObj4/m_cardObj/label_name"));
                output = session.Send("click UISelectCardWindow/panel/grid/000/cardObj4", "wait 2", "click UICardGrowthWindow/m_pagelist0/m_addBtn", "wait 1",
                    "click UICardGrowthWindow/m_pagelist0/m_confirmBtn", "wait 3", "show");
                // StrengCard carries AddLevel 1 from one press of the add button, and the growth
                // page then reads LV.1.
                Assert.Equal("1", session.Form("StrengCard")["AddLevel"]);
                Assert.Equal("LV.1", Session.Label(output, "UICardGrowthWindow/m_pagelist0/m_labLv"));
                Assert.StartsWith("Your card is stronger already!", Session.Label(output, "White_Dialog/m_objContent"));

                // Meditation: the coins, the temple in the inner city, two meditations that the guide stages (a broken rune, then Gale Blade), their handling.
                output = session.Send("click White_Dialog", "wait 3", "show");
                Assert.Equal("Commander, you've come far. The rune temple is open to you now.", Session.Label(output, "White_Dialog/m_objContent"));
                // Three talk lines, the bonus box and the trip to the temple come in one Send. The
                // temple window must be on top when show lists it.
                output = session.Send(Enumerable.Repeat(talk, 3).SelectMany(c => c).Concat(new[] { "wait 1", "click BonusShowBox", "wait 2", "click MainInterface/btn_inside_city", "wait 2",
                    "click InnerCity/btn_parent/Btn_RuneStrengUI", "wait 3", "show" }).ToArray());
                Assert.Equal("RuneTowerWindowPrefab", Session.TopWindow(output));
                Assert.StartsWith("This is the temple.", Session.Label(output, "White_Dialog/m_objContent"));
                // The muse button is pressed, four talk lines follow, and it is pressed again; the
                // two staged results are listed in pieces 0 and 1.
                output = session.Send(new[] { "click White_Dialog", "wait 1", "click RuneTowerWindowPrefab/templesPage/btn_muse", "wait 1" }.Concat(Enumerable.Repeat(talk, 4).SelectMany(c => c))
                    .Concat(new[] { "click RuneTowerWindowPrefab/templesPage/btn_muse", "wait 1", "show" }).ToArray());
                Assert.Equal("Broken Rune", Session.Label(output, "RuneTowerWindowPrefab/templesPage/m_objPieces0/m_strLabelName"));
                Assert.Equal("Gale Blade", Session.Label(output, "RuneTowerWindowPrefab/templesPage/m_objPieces1/m_strLabelName"));
                // The handle button shows its result box; dismissing it brings the guide's closing
                // line for the meditation.
                output = session.Send("click White_Dialog", "wait 1", "click RuneTowerWindowPrefab/templesPage/btn_handle", "wait 2", "show");
                Assert.Equal("ShowHandleResultBoxPrefab", Session.TopMessageBox(output));
                output = session.Send("click ShowHandleResultBoxPrefab", "wait 3", "show");
                Assert.StartsWith("The rune is yours", Session.Label(output, "White_Dialog/m_objContent"));

                // Fragments: the temple entered again, its exchange tab.
                output = session.Send("click White_Dialog", "wait 2", "click RuneTowerWindowPrefab/btn_back", "wait 1", "click InnerCity/btn_parent/Btn_RuneStrengUI", "wait 3", "show");
                Assert.StartsWith("Meditation also turns up rune fragments.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click RuneTowerWindowPrefab/btn_exchange", "wait 2", "click White_Dialog", "wait 1", "show");
                Assert.StartsWith("Blue, purple and gold fragments", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 2", "show");
                Assert.DoesNotContain("White_Dialog", output);
                // Each guide reported its end, so none starts again.
                string[] fresh = session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]).ToArray();
                // Equal compares the whole array in order: runes (4), strengthening (3),
                // meditation (5) and fragments (6), each guide with its own steps.
                Assert.Equal(new[] { "4_5", "4_13", "3_6", "3_17", "5_16", "6_5" }, fresh);
                session.Close();

                // The meditation guide's awards are kept (EditFresh 5_16): after a second login its 6000 coins and the staged sale's 1200 (5900 without them),
                // and the Gale Blade its staged meditation kept beside the one the player had.
                output = session.Run("wait 12", "show", "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_runes", "wait 2", "show");
                Assert.Equal("13100", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // The regex counts rune rows in the rune list whose label is Gale Blade. Multiline
                // anchors each line and \d+ accepts any element index; the count must be exactly
                // 2.
                Assert.Equal(2, Regex.Matches(output, "^CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_\\d+/RuneMiddle\\(Clone\\)/label_name: label \"Gale Blade\"", RegexOptions.Multiline).Count);
            }
        }

        /// <summary>
        /// Checks the poster girl's opening talk, her choices, the interaction button and a head
        /// tap, then the inner city's arena lock, the out-city districts and the main background
        /// switch.
        /// </summary>
        [Fact]
        public void InnerCityBuildingsOutCityDistrictsAndThePosterGirlBackground()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The poster girl (kanban Interaction) welcomes the player with two choices; a choice, the interaction button and a tap on her head play their scenes.
                string girl = "MainInterface/m_pobjLive2D/";
                string choices = girl + "m_pobjDiaologPanel/m_pobjContent/";
                string output = session.Send(Login.Concat(new[] { "show" }).ToArray());
                // Login alone brings up her greeting and both choice buttons; the second one's
                // label is checked.
                Assert.Equal("Good morning, commander! What shall we do today?", Session.Label(output, "MainInterface/m_YourWife/m_objTalkParent/m_labTalk"));
                Assert.Equal("Just a chat, Irene.", Session.Label(output, choices + "m_pobj_Btn1/m_Lab_Btn1"));
                // The eight-second wait lets the chosen scene's pose finish before its talk line
                // is read.
                output = session.Send("click " + choices + "m_pobj_Btn0", "wait 8", "show");
                Assert.Equal("Your daily tasks wait in the task hall. Good luck!", Session.Label(output, "MainInterface/m_YourWife/m_objTalkParent/m_labTalk"));
                // That scene has no talk of its own; once her pose has played through she moves on (standby), whose talk the button plays.
                output = session.Send("click MainInterface/m_pobjInteraction", "wait 4", "show");
                // After the interaction button, only the first choice button is listed, and the
                // second's path is absent.
                Assert.Equal("I like our talks, commander.", Session.Label(output, "MainInterface/m_YourWife/m_objTalkParent/m_labTalk"));
                Assert.Equal("Tell me more.", Session.Label(output, choices + "m_pobj_Btn0/m_Lab_Btn0"));
                Assert.DoesNotContain(choices + "m_pobj_Btn1", output);
                output = session.Send("click " + girl + "head", "wait 3", "show");
                Assert.Equal("H-hey! Not the hair!", Session.Label(output, "MainInterface/m_YourWife/m_objTalkParent/m_labTalk"));
                // Her mood rose past 10 (2 for the tasks, 5 for the chat, 8 for the tap): it is reported.
                Assert.Equal("15", session.Form("KanBanConf")["Mood"]);
                // The chosen scene offers no choices: the dialog panel goes, and the old choices with it.
                output = session.Send("click " + choices + "m_pobj_Btn0", "wait 2", "show");
                Assert.StartsWith("Hehe", Session.Label(output, "MainInterface/m_YourWife/m_objTalkParent/m_labTalk"));
                Assert.DoesNotContain(girl + "m_pobjDiaologPanel", output);

                output = session.Send("click MainInterface/btn_inside_city", "wait 1", "show");
                Assert.Equal("InnerCity", Session.TopWindow(output));
                // The arena's name label is listed in the inner city, but its button is refused
                // with a message box naming level 11.
                Assert.Contains("InnerCity/btn_namelist/Btn_ArenaUI: label", output);
                output = session.Send("click InnerCity/btn_parent/Btn_ArenaUI", "wait 1", "show");
                Assert.Equal("The arena opens at level 11.", Session.Label(output, "AlphaBoxPrefab/info"));

                output = session.Send("click AlphaBoxPrefab", "click InnerCity/btn_close", "wait 1", "click MainInterface/btn_out_city", "wait 2", "show");
                Assert.Equal("OutCityUI", Session.TopWindow(output));
                string districts = "OutCityUI/mapView/mapListParent/";
                // District 1's label carries its number prefix, and only district 2 lists a lock
                // icon.
                Assert.Equal("1.Green Valley", Session.Label(output, districts + "map1/content/DistrictInfo(Clone)/Label_mapName"));
                Assert.Contains(districts + "map2/content/DistrictInfo(Clone)/icon_lock", output);
                Assert.DoesNotContain(districts + "map1/content/DistrictInfo(Clone)/icon_lock", output);

                output = session.Send("click OutCityUI/btn_ret", "wait 1", "click MainInterface/btn_main_bg", "wait 1", "show");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                // The background button swaps to the old main layout; the Live2D poster girl and
                // her interaction button stay, while kanban object 9 is absent.
                Assert.Contains("MainInterface/m_pobjOldMain", output);
                Assert.DoesNotContain("MainInterface/m_pobjNewMain", output);
                // The server's poster girl (10) is the Live2D one that offers interaction.
                Assert.Contains("MainInterface/m_pobjLive2D", output);
                Assert.DoesNotContain("MainInterface/m_objKanban9", output);
                Assert.Contains("MainInterface/m_pobjInteraction: [button]", output);
                session.Close();
            }
        }

        /// <summary>
        /// The poster girl's first tap after a level-up plays the level-up line and the tap after
        /// it her usual talk. After a lost battle, the first tap plays the lost-fight line.
        /// </summary>
        [Fact]
        public void ThePosterGirlsFirstTapAfterALevelUpOrALostFightPlaysItsLine()
        {
            using (Session session = new Session())
            {
                session.Open();
                string talk = "MainInterface/m_YourWife/m_objTalkParent/m_labTalk";
                // stage1 goes from the main interface through the map to stage 1's battle and its
                // result box. home returns to the main interface and taps the interaction button,
                // the first tap of each part.
                string[] stage1 = { "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2", "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure" };
                string[] home = { "click MapUI/btn_back", "click MapSelectorUI/btn_return", "click MainInterface/m_pobjInteraction" };
                // Stage 1's win pays 10 exp: level 2. Her first tap plays the level-up scene, the next one her usual talk. Both taps go in one
                // script: between two sends the frames run on in real time, so a tap sent later lands at a time that depends on the machine's
                // load, near the end of the level-up pose (5 s, then standby); in one script it comes at 4.5 s.
                string output = session.Send(LoginTests.Script(Login, stage1, new[] { "wait 2", "click BonusShowBox", "wait 3", "click StageUI/btn_close" }, home,
                    new[] { "wait 4.5", "show", "click MainInterface/m_pobjInteraction", "wait 3.5", "show" }));
                // Cutting at the last dump leaves the first show's listing, where the level and
                // the level-up talk are read. The whole output answers with the later, usual talk.
                string levelUp = output.Substring(0, output.LastIndexOf("windows: "));
                Assert.Equal("LV.2", Session.Label(levelUp, "MainInterface/m_pobjLvLabel"));
                Assert.Equal("Level up! You grow stronger, commander.", Session.Label(levelUp, talk));
                Assert.Equal("I like our talks, commander.", Session.Label(output, talk));
                // Stage 1's next level (a Lv.4 hero) is lost; one event a TimeInterval (30 s) has passed: the first tap plays the lost-fight scene.
                output = session.Send(LoginTests.Script(stage1, new[] { "wait 1", "click BattleResultBoxPrefab/m_pobjFailTips/btn_next", "wait 5" }, home, new[] { "wait 4", "show" }));
                Assert.Equal("A lost fight is a lesson. Try again!", Session.Label(output, talk));
                session.Close();
            }
        }

        /// <summary>
        /// The data hook rewrites the map stage file before the session starts. Range(1, 4) yields
        /// four entries, detail ids 1 to 4 on map 1, all with FinishedStage 3; for example, i = 2
        /// gives {"MapStageDetailId": "2", "MapStageId": "1", ...}. Map 2's first stage is then
        /// open.
        /// </summary>
        [Fact]
        public void MapTwosFirstStageFightShowsItsFightTipAndWaitsUntilItIsClosed()
        {
            // A player who has cleared map 1 fights map 2's first stage, the one GetMapFightInfos gives a tip.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "mapstage", "GetUserMapStages.json"),
                "{\"status\": 1, \"data\": [" + string.Join(", ", Enumerable.Range(1, 4).Select(i =>
                    "{\"MapStageDetailId\": \"" + i + "\", \"MapStageId\": \"1\", \"FinishedStage\": \"3\", \"CounterAttackTime\": \"0\"}")) + "]}")))
            {
                // Detail 5 on Map_2 is the stage after map 1's four. Its battle opens with the
                // BattleDescription tip on top and the tip button listed.
                string output = session.Send("click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2",
                    "click MapUI/Map_2/m_pobjContent/5", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 3", "show");
                Assert.Equal("BattleDescription", Session.TopMessageBox(output));
                Assert.Equal("Mend I", Session.Label(output, "BattleDescription/mLabSkillName"));
                Assert.Contains("BattleGround/m_pobjBattleTip: [button]", output);
                // The round label is kept here to compare after a wait while the tip is still
                // open.
                string round = Session.Label(output, "BattleGround/RoundIndicator/m_pobjLabelRound");

                // The battle waits while the tip is open.
                output = session.Send("wait 4", "show");
                // An equal round label four seconds later shows the battle did not advance while
                // the tip was open.
                Assert.Equal(round, Session.Label(output, "BattleGround/RoundIndicator/m_pobjLabelRound"));

                // Closing the tip lets the battle run; 12 seconds are enough for it to reach its
                // result box.
                output = session.Send("click BattleDescription/btn_close", "wait 12", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                session.Close();
            }
        }

        /// <summary>
        /// Opens the activity panel with the season keys added, checks both countdown labels, then
        /// opens the chop shop from its button.
        /// </summary>
        [Fact]
        public void TheActivityPanelsChopShopButtonOpensTheChopShop()
        {
            // The season expedition and the season arena are open: their buttons count down their own times, 2 hours and more than a day.
            using (Session session = BattleTests.Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // The Replace inserts the season keys at the start of actStatus. The inserted text
                // ends with a comma, so the object must already hold a key after it.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"actStatus\": {",
                    "\"actStatus\": {\"PveSeasonOpen\": \"1\", \"PveSeasonOpenCountDown\": \"7200\", \"SeaonArenaIsOpen\": \"1\", \"SeaonArenaIsOpenCountDown\": \"90000\", "));
            }))
            {
                string output = session.Send("click MainInterface/btn_open_activity", "wait 1", "show").Replace("\r", "");
                Assert.Contains("MainInterface/activityPanel/activityBtns8: [button]\n", output);
                // 7200 seconds is two hours, so once any time has passed the label reads 01:59 and
                // a changing number of seconds, hence StartsWith. 90000 seconds, 25 hours, is
                // shown as 1 days.
                Assert.StartsWith("Time left: 01:59:", Session.Label(output, "MainInterface/activityPanel/activityBtns20/Panel/m_labelTimeTxt"));
                Assert.Equal("1 days", Session.Label(output, "MainInterface/activityPanel/activityBtns21/Panel/time"));
                output = session.Send("click MainInterface/activityPanel/activityBtns8", "wait 3", "show");
                Assert.Equal("ChopShop", Session.TopWindow(output));
                // The chop shop window lists 80 as its point count, read with its unit.
                Assert.Equal("80 Point", Session.Label(output, "ChopShop/m_strlabelPointCnt"));
                session.Close();
            }
        }

        /// <summary>
        /// Enters an evil wave map through its buy and recruitment steps, then checks the military
        /// funding calendar: the received day, today's day, a later day's button and their rewards.
        /// </summary>
        [Fact]
        public void EvilWaveMapsMilitaryFundingShowsTheDailyRewardCalendar()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // btn_add is confirmed through the recharge box, the start uses the right-hand buy
                // option, two recruitment slots are filled, and the recruitment start opens the
                // map, where funding is opened. GetMapAwardByDay is requested on the way.
                string output = session.Send("click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2",
                    "click EvilWave/StartButtonObj", "wait 1", "click EvilWaveBuyOptionNew/btn_right", "wait 2", "click TeamRecruitment/SelectCardBtn0", "wait 2",
                    "click TeamRecruitment/SelectCardBtn1", "wait 2", "click TeamRecruitment/m_pobjRecruitmentCompleted/btn_start", "wait 2",
                    "click EvilWaveMap/btn_military_funding", "wait 1", "show");
                Assert.Equal("MilitaryFunding", Session.TopWindow(output));
                Assert.Contains("GetMapAwardByDay", session.Ops);
                Assert.Equal("100", Session.Label(output, "MilitaryFunding/m_labGoldNum"));
                // Day 2 of 7 (CurDays): day 1 is received, day 2 is today's, its tier's 500 coins shown.
                Assert.Contains("MilitaryFunding/m_RewardDaysGrid/0/m_sprReceived", output);
                Assert.Contains("MilitaryFunding/m_RewardDaysGrid/1/m_objAvailable", output);
                Assert.Contains("MilitaryFunding/m_RewardDaysGrid/6: [button]", output);
                Assert.Equal("500", Session.Label(output, "MilitaryFunding/m_RewardGrid/0/mLabNum"));

                // Grid entry 6 is the seventh day, the grid counting from 0; its details list
                // 2000. Closing the details and then the window returns to EvilWaveMap.
                output = session.Send("click MilitaryFunding/m_RewardDaysGrid/6", "wait 1", "show");
                Assert.Equal("2000", Session.Label(output, "MilitaryFunding/m_pobjAwardDetails/m_AwardGrid/0/mLabNum"));
                output = session.Send("click MilitaryFunding/m_pobjAwardDetails/btn_close", "click MilitaryFunding/btn_close", "wait 1", "show");
                Assert.Equal("EvilWaveMap", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>
        /// The game button opens the playground window and logs an OpenURL call for the configured
        /// page; the back button returns to the main interface.
        /// </summary>
        [Fact]
        public void TheGameButtonOpensThePlaygroundPageTheStartConfigured()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_game", "wait 1", "show");
                Assert.Equal("PlayGroundInterface", Session.TopWindow(output));
                // The start points the playground at the server stand-in on this machine.
                Assert.Contains(session.Errors, line => line.EndsWith("Application.OpenURL: " + session.Server.BaseUrl + "/"));

                output = session.Send("click PlayGroundInterface/btn_back", "wait 1", "show");
                Assert.Equal("MainInterface", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>
        /// The advertisement button opens a banner message box that its close button removes. The
        /// gift button's fireworks are then checked through logged sound lines.
        /// </summary>
        [Fact]
        public void TheMainInterfacesAdvertisementButtonOpensTheBannerBox()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_advertisement", "wait 1", "show");
                Assert.Equal("Advertisement", Session.TopMessageBox(output));
                Assert.Contains("Advertisement/m_objBanner", output);

                output = session.Send("click Advertisement/btn_close", "wait 1", "show");
                // No message box is left on top after closing, and MainInterface is the top
                // window.
                Assert.Null(Session.TopMessageBox(output));
                Assert.Equal("MainInterface", Session.TopWindow(output));

                // The New Year gift's fireworks (each plays its sound, missing here): a second tap as they start is held off, a later tap plays them again.
                session.Send("click MainInterface/btn_gift", "click MainInterface/btn_gift", "wait 1", "click MainInterface/btn_gift", "wait 1");
                // Three taps give two sound lines: the second tap, sent with no wait after the
                // first, is held off.
                Assert.Equal(2, session.Errors.Count(e => e.Contains("\"Sound/SEFF_YanHua_Da\"")));
                // No logged line may contain Exception, even with the sounds missing.
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                session.Close();
            }
        }

        /// <summary>
        /// A tap on a locked district leaves OutCityUI on top, a tap on district 1 opens its map,
        /// and the DLC point's area opens its own window.
        /// </summary>
        [Fact]
        public void OutCityDistrictTappedOpensItsMapAndALockedOneStays()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                string districts = "OutCityUI/mapView/mapListParent/";
                // A locked district is passed over by the press: the window stays.
                string output = session.Send("click MainInterface/btn_out_city", "wait 2", "tap " + districts + "map2/content/area", "wait 1", "show");
                Assert.Equal("OutCityUI", Session.TopWindow(output));

                output = session.Send("tap " + districts + "map1/content/area", "wait 2", "show");
                Assert.Equal("MapUI", Session.TopWindow(output));
                // The map's name label reads Green Valley without the 1. prefix that the district
                // label carries.
                Assert.Equal("Green Valley", Session.Label(output, "MapUI/m_pobjLabelName"));

                output = session.Send("click MapUI/btn_back", "wait 1", "tap " + districts + "point_dlc/content/area", "wait 2", "show");
                Assert.Equal("DreamWarDLC", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>
        /// A level 11 player with map 2 cleared up to its boss runs guides 9, 10, 7 and 8 in that
        /// order. The test checks each guide's dialogs, pointers and final EditFresh step.
        /// </summary>
        [Fact]
        public void TheLaterGuidesArenaCostMazeAndItsStairsRunToTheirEnds()
        {
            // A level 11 player who has cleared map 2 to its boss and has not seen guides 7 to 10.
            using (Session session = BattleTests.Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // The Regex replaces whatever FreshStep holds with guides 1 to 6 at given steps,
                // so 7 to 10 have no entry. The Replace then sets level 11 with its experience
                // bounds; if that exact text is missing, the level stays unchanged.
                File.WriteAllText(info, Regex.Replace(File.ReadAllText(info), "\"FreshStep\": \\{[^}]*\\}", "\"FreshStep\": {\"1\": \"21\", \"2\": \"17\", \"3\": \"17\", \"4\": \"13\", \"5\": \"17\", \"6\": \"5\"}")
                    .Replace("\"Level\": \"1\", \"Exp\": \"0\", \"PrevExp\": \"0\", \"NextExp\": \"10\"", "\"Level\": \"11\", \"Exp\": \"550\", \"PrevExp\": \"550\", \"NextExp\": \"660\""));
                // Range(1, 7) gives seven entries, all with FinishedStage 3: i from 1 to 4 on map
                // 1 and 5 to 7 on map 2. For example, i = 5 gives MapStageId 2.
                File.WriteAllText(Path.Combine(data, "mapstage", "GetUserMapStages.json"), "{\"status\": 1, \"data\": [" + string.Join(", ", Enumerable.Range(1, 7).Select(i =>
                    "{\"MapStageDetailId\": \"" + i + "\", \"MapStageId\": \"" + (i <= 4 ? 1 : 2) + "\", \"FinishedStage\": \"3\", \"CounterAttackTime\": \"0\"}")) + "]}");
            }))
            {
                // Guide 9, the arena: it starts on the main interface at level 11.
                string output = session.Send("show");
                // The first Send is a bare show: the guide's first line is already up when Start
                // returns.
                Assert.Equal("I have grown much stronger since the forest.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                // After three talk lines the guide points at the menu button, and after that click
                // it points at the arena button.
                Assert.Contains("ClickArenaButton_DialogNew", output);
                output = session.Send("click MainInterface/m_pobjMenuButton", "wait 1", "show");
                Assert.Contains("ClickArenaButton_Dialog/", output);
                output = session.Send("click MainInterface/btn_arena", "wait 2", "show");
                Assert.Equal("Arena", Session.TopWindow(output));
                Assert.Equal("This is the arena. Each hall here holds its own kind of fight.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                Assert.Contains("ClickRankButton_Dialog", output);
                output = session.Send("click Arena/btn_rank_battle", "wait 2", "show");
                Assert.Equal("RankBattle", Session.TopWindow(output));
                Assert.Equal("These are the commanders ranked near you. Beat one ranked above you and you take their place.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                Assert.DoesNotContain("Dialog", output);
                // EditFresh 9_9 is the arena guide's end, sent once its last two lines on the rank
                // battle window are dismissed.
                Assert.Contains("9_9", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));

                // Guide 10, the cost: a deck over the leadership is not saved while the guide tells of it.
                string cards = "CardsRunesSet/loopPanel/m_parentCardLoop/";
                // Card elements 5 and 0 are clicked before saving. The guide's first cost dialog
                // explains the refusal, and no SetCardGroup is recorded.
                output = session.Send("click RankBattle/btn_back", "wait 1", "click Arena/btn_back", "wait 1", "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click " + cards + "CardElement_5", "click " + cards + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "show");
                Assert.Equal("Your deck's cost is over your leadership, so it cannot be saved.", Session.Label(output, "Cost1_Dialog/m_strlabelContent"));
                Assert.DoesNotContain("SetCardGroup", session.Ops);
                output = session.Send("click Cost1_Dialog", "wait 1", "click Cost2_Dialog", "wait 1", "click Cost2_Dialog", "wait 1", "show");
                Assert.Equal("Your leadership grows as you level up, so stronger decks will fit later.", Session.Label(output, "Cost3_Dialog/m_strlabelContent"));
                // After the three cost dialogs, saving again is refused by a message box, and
                // EditFresh 10_4 marks guide 10 ended.
                output = session.Send("click Cost3_Dialog", "wait 1", "click CardsRunesSet/btn_save", "wait 2", "show");
                Assert.Equal("The deck's cost is over your leadership", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Contains("10_4", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));

                // Guide 7, the maze: tapping map 2's maze holds its window for two lines, then the pointers lead in.
                output = session.Send("click AlphaBoxPrefab", "wait 1", "click CardsRunesSet/btn_cancel", "wait 2", "click CardGroup/btn_back", "wait 1",
                    "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2", "click MapUI/Map_2/m_pobjContent/13", "wait 2", "show");
                Assert.Equal("MapUI", Session.TopWindow(output));
                Assert.Equal("Stone walls and dark halls... What is this place?", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                Assert.Equal("MapUI", Session.TopWindow(output));
                Assert.Equal("Tap the maze to look inside.", Session.Label(output, "ClickMazeButton_Dialog/m_strlabelContent"));
                output = session.Send("click MapUI/Map_2/m_pobjContent/13", "wait 2", "show");
                Assert.Equal("MazeUI", Session.TopWindow(output));
                Assert.Equal("Tap here to enter the maze.", Session.Label(output, "ClickMazeEntrance_Dialog/m_strlabelContent"));
                // The entrance pointer leads into MazeShow, whose two lines end guide 7 with
                // EditFresh 7_7.
                output = session.Send("click MazeUI/m_pobjMazeButton", "wait 2", "show");
                Assert.Equal("MazeShow", Session.TopWindow(output));
                Assert.Equal("It is dark in here. Which way do I go?", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                Assert.DoesNotContain("Dialog", output);
                Assert.Contains("7_7", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));

                // Guide 8, the stairs: past the monster, a walk along the floor finds the stairs up.
                string bricks = "MazeShow/m_pobjMaze/m_pobjBricks/brick_";
                // Brick 02 leads into a battle that is confirmed. Then bricks 03, 04, 05, 06, 16
                // and 26 are clicked in that order, and SelectMany turns the six into twelve
                // commands with 1.5 seconds after each click.
                output = session.Send(new[] { "click " + bricks + "02", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 3" }
                    .Concat(new[] { "03", "04", "05", "06", "16", "26" }.SelectMany(b => new[] { "click " + bricks + b, "wait 1.5" })).Concat(new[] { "show" }).ToArray());
                // The stairs item is listed with its upstairs sprite, and the guide's stairs line
                // is up.
                Assert.Contains("MazeShow/m_pobjMaze/m_pobjItems/Item_stairs(Clone)/m_pobjSprite: sprite upstairs", output);
                Assert.Equal("Stairs! They lead up to the next floor.", Session.Label(output, "White_Dialog/m_objContent"));
                output = session.Send("click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "click White_Dialog", "wait 1", "show");
                Assert.DoesNotContain("Dialog", output);
                // Three lines later no dialog is left, and EditFresh 8_3 marks guide 8 ended.
                Assert.Contains("8_3", session.Server.Requests.Where(r => r.Op == "EditFresh").Select(r => r.Form["FreshStep"]));
                session.Close();
            }
        }
    }
}
