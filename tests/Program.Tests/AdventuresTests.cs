/*
 * End-to-end UI tests for four adventure modes: a floor dungeon, a star expedition, a boss journey
 * and devil trials. Each test drives a Session through scripted clicks, drags, waits and "show"
 * dumps, and every test but one starts from the shared login script. After each Send the test
 * checks three things: labels and top windows read from the returned text, the form fields sent
 * with a named op through Form, and the op and path log of the session's server. Server state is
 * shaped with SetLevel, GiveCard, GiveRune or a rewritten data file. Each script starts from the
 * windows the previous one left open, so the order of the Send calls matters.
 */
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>Adventures: dungeon, star expedition, journey, devil trials (J27-J30).</summary>
    public class AdventuresTests
    {
        /// <summary>
        /// The login steps (consent, registration, nickname) joined once into one script, so every
        /// test can put its own steps after them with LoginTests.Script.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// Enters the dungeon from the daily task list: open the task panel, then press the first
        /// button of the third task row ("#2" is a zero-based index among siblings with the same
        /// name, as the sort box's "#4" for its fifth entry shows). It is internal so other test
        /// classes can reuse the route.
        /// </summary>
        internal static readonly string[] DungeonFromTasks = { "click MainInterface/btn_task", "wait 1", "click Dailytasks/mTaskParent/taskItemPre(Clone)#2/mBtns0", "wait 1" };

        /// <summary>
        /// Walks one dungeon visit from floor 4 to floor 5: sweep, battle-page conditions, a rage
        /// buff, floor records, the fight and its reward, the deck and shop from the battle page,
        /// record replay, and the today, award and history rank tables with their player pop-ups.
        /// Each Send starts on the window the previous one ended on.
        /// </summary>
        [Fact]
        public void DungeonFloorsSweepRageBuffAndRanks()
        {
            // The using block disposes the session even when an assertion throws; the explicit
            // Close at the end runs only when every assertion has passed.
            using (Session session = new Session())
            {
                // The level is raised on the server before the client connects; at the default
                // level the same route is refused, as the next test shows.
                session.Server.SetLevel("alice", 30);
                session.Open();
                string output = session.Send(LoginTests.Script(Login, DungeonFromTasks, new[] { "show" }));
                // The task button lands directly on the dungeon window, which opens on floor 4
                // with the sweep button still available.
                Assert.Equal("DungeonMain", Session.TopWindow(output));
                Assert.Equal("4", Session.Label(output, "DungeonMain/m_labelCurFloor"));
                Assert.Contains("DungeonMain/m_objBtnSweep: [button]", output);

                // "wait 7" gives the sweep time to finish before "show". Afterwards the sweep
                // button is gone and the battle button replaces it, so a floor can be swept only
                // once here.
                output = session.Send("click DungeonMain/m_objBtnSweep", "wait 7", "show");
                // The first reward cell of the sweep result carries the colour markup as the label
                // holds it: red, 1500 gold.
                Assert.Equal("[ff0000]Gold * 1500[-]", Session.Label(output, "DungeonMain/SweepResult(Clone)/m_objGrid/1_0/label"));
                Assert.Contains("DungeonMain/m_objBtnBattle: [button]", output);
                Assert.DoesNotContain("DungeonMain/m_objBtnSweep: [button]", output);

                // The click on the result closes it before the battle button is pressed. Clicking
                // grid 002 marks only that cell, while cell 003 still shows its own condition
                // text, which proves the selection follows the click.
                output = session.Send("click DungeonMain/SweepResult(Clone)", "click DungeonMain/m_objBtnBattle", "wait 1", "click BattleMain/m_Cycle/m_objGrids/002", "show");
                Assert.Equal("Win within 10 rounds", Session.Label(output, "BattleMain/m_Cycle/m_objGrids/003/m_labelCondition"));
                Assert.Contains("BattleMain/m_Cycle/m_objGrids/002/m_spriteSelect", output);
                Assert.DoesNotContain("BattleMain/m_Cycle/m_objGrids/003/m_spriteSelect", output);

                // Buying the first rage buff sends BuyBuffer with BuffId 1, leaves 29 rage and
                // turns that button's sprite black.
                output = session.Send("click BattleMain/btn_anger", "wait 1", "click AngerMain/btn_exchange1", "wait 1", "show");
                Assert.Equal("1", session.Form("BuyBuffer")["BuffId"]);
                Assert.Equal("29", Session.Label(output, "AngerMain/m_labelAnger"));
                Assert.Contains("AngerMain/btn_exchange1/m_spriteBtn1: sprite black", output);

                // The third buff costs more rage than is left. "show" comes before the click that
                // dismisses the message box, so the refusal text is still in the dump; the rage
                // label stays at 29 because nothing was spent.
                output = session.Send("click AngerMain/btn_exchange3", "wait 1", "show", "click AlphaBoxPrefab");
                Assert.Equal("Not enough rage.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("29", Session.Label(output, "AngerMain/m_labelAnger"));

                // The records button asks GetStrategy for the current floor, Layer 4, and the
                // first record row shows level 45.
                output = session.Send("click AngerMain/btn_back", "wait 1", "click BattleMain/btn_history", "wait 1", "show");
                Assert.Equal("4", session.Form("GetStrategy")["Layer"]);
                Assert.Equal("LV.45", Session.Label(output, "Records/m_pobjGrid/RecordItem(Clone)/m_pobjLevel"));

                // "wait 12" lets the automatic battle run to the result box. The Fight request
                // carries the same Layer 4, and the result shows a win and 800 coins.
                output = session.Send("click Records/btn_return", "click BattleMain/btn_battle", "wait 12", "show");
                Assert.Equal("4", session.Form("Fight")["Layer"]);
                Assert.Contains("BattleResultBoxPrefab/m_pobjWinMark", output);
                Assert.Equal("800", Session.Label(output, "BattleResultBoxPrefab/m_pobjLabelCoins"));
                Assert.Equal("Lv.2 Floor 4 Keeper", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                Assert.Equal("Iron Knight", Session.Label(output, "BattleGround/Myself/m_pobjBattleList/atk_1/locatorCardObject/CardSmall(Clone)/label_name"));

                // Confirming the result returns to the battle page, and the coin label on the main
                // interface reads 5800 afterwards.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("BattleMain", Session.TopWindow(output));
                Assert.Equal("5800", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                // The deck and the card shop from the floors.
                output = session.Send("click BattleMain/btn_card_group", "wait 2", "show", "click CardGroup/btn_back", "wait 1", "click BattleMain/btn_shop", "wait 2", "show", "click UIStoreNew/btn_close", "wait 1");
                Assert.Equal("Deck 1", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabGroupID"));
                Assert.Equal("Gold Card Pack", Session.Label(output, "UIStoreNew/m_gridItem/001/m_LabName"));

                // Floor 5's records: Tamsin's row replays her own record, not Mira's.
                output = session.Send("click BattleMain/btn_history", "wait 1", "click Records/m_pobjGrid/RecordItem(Clone)#1", "wait 3", "show");
                Assert.Equal("3", session.Server.Requests.Last(r => r.Op == "GetStrategyBattle").Query["id"]);
                Assert.Equal("Lv.60 Tamsin", Session.Label(output, "BattleGround/Myself/m_pobjLabelNickName"));
                Assert.Equal("Lv.2 Floor 5 Keeper", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));

                // "wait 9" lets the replay finish. The script then goes back through the records
                // and battle page to the dungeon, and opens the today rank, its award table and
                // the history rank in turn. The dungeon label confirms floor 5, and the award
                // table's second tier covers ranks 2 to 10.
                output = session.Send("wait 9", "click BattleResultBoxPrefab/btn_sure", "wait 1", "click Records/btn_return", "click BattleMain/btn_back", "wait 1", "click DungeonMain/m_objBtnHistory", "wait 1",
                    "show", "click TodayRank/btn_award", "wait 1", "show", "click RankAward/btn_back", "click TodayRank/btn_history", "wait 1", "show");
                Assert.Equal("5", Session.Label(output, "DungeonMain/m_labelCurFloor"));
                Assert.Equal("Rowan", Session.Label(output, "TodayRank/m_Cycle/m_objGrids/000/m_labelName"));
                Assert.Equal("2-10", Session.Label(output, "RankAward/m_Cycle/m_objGrids/001/m_labelRank"));
                Assert.Equal("HistoryRank", Session.TopWindow(output));
                Assert.Equal("Tamsin", Session.Label(output, "HistoryRank/m_Cycle/m_objGrids/000/m_labelName"));

                // A rank row's head picture opens that row's own player.
                output = session.Send("click HistoryRank/m_Cycle/m_objGrids/000/m_texHead", "wait 2", "show", "click PlayerInfo/btn_close", "wait 1", "click HistoryRank/btn_back",
                    "click TodayRank/m_Cycle/m_objGrids/001/m_texHead", "wait 2", "show");
                // Cutting the output before its last "windows:" marker keeps only the first
                // pop-up's dump. On the full output Label gives the later pop-up, as the next
                // assertion shows, so each row opened its own player.
                Assert.Equal("Lv.60 Tamsin", Session.Label(output.Substring(0, output.LastIndexOf("windows:")), "PlayerInfo/m_labPlayerName"));
                Assert.Equal("Lv.38 Mira", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                session.Close();
            }
        }

        /// <summary>
        /// Below level 30 the task route to the dungeon is refused on the client: a message box
        /// appears, the task list stays on top, and no GetUserDungeon request ever reaches the
        /// server.
        /// </summary>
        [Fact]
        public void DungeonIsLockedBelowLevel30()
        {
            using (Session session = new Session())
            {
                // Run is used here on its own, without the Open and Close calls the other tests
                // make around Send, for a single script.
                string output = session.Run(LoginTests.Script(Login, DungeonFromTasks, new[] { "show" }));
                Assert.Equal("Your level is too low to enter yet.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Dailytasks", Session.TopWindow(output));
                Assert.DoesNotContain("GetUserDungeon", session.Ops);
            }
        }
            /// <summary>
            /// Covers a full star expedition: tickets and points, the locked secret store, the
            /// awards, the ranking, building a team with race and star filters, a fight with entry
            /// themes, spending the fight's points, a reset, and the theme panels. The ticket count
            /// drops from 2 to 1 once the team is saved.
            /// </summary>
            [Fact]
        public void StarExpeditionAwardsRankingAndTeam()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Before the expedition starts the secret store refuses with a message and sends
                // no GetOccult request; the interface shows 2 of 5 tickets and 120 points.
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_star_expedition", "wait 1", "click StarExpeditionInterface/btn_shop", "wait 1", "show" }));
                Assert.Equal("[64f0ff]2[-]/5", Session.Label(output, "StarExpeditionInterface/m_Tickets"));
                Assert.Equal("120", Session.Label(output, "StarExpeditionInterface/m_BP"));
                Assert.Equal("Start the expedition before visiting the secret store.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("GetOccult", session.Ops);

                // Buying the first award sends Exchange with GoodsId 1, leaves 70 in the award
                // window's balance and 2 of that award left; the main coin label reads 7000.
                output = session.Send("click AlphaBoxPrefab", "click StarExpeditionInterface/btn_awards", "wait 1", "click StarExpeditionjiangli/m_shopList/m_shopitemPrefab(Clone)/buy", "wait 1", "show");
                Assert.Equal("1", session.Form("Exchange")["GoodsId"]);
                Assert.Equal("70", Session.Label(output, "StarExpeditionjiangli/m_diamonds"));
                Assert.Contains("StarExpeditionjiangli/m_shopList/m_shopitemPrefab(Clone)/const_xn: label \"2 left\"", output);
                // The award template is hidden beside its copies.
                Assert.DoesNotContain("StarExpeditionjiangli/m_shopitemPrefab/buy", output);
                Assert.Equal("7000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // The second award ("#1") costs more than the 70 left, so it is refused with "Not
                // enough points."; "show" comes before the dismissing click so the text is in the
                // dump.
                output = session.Send("click StarExpeditionjiangli/m_shopList/m_shopitemPrefab(Clone)#1/buy", "wait 1", "show", "click AlphaBoxPrefab");
                Assert.Equal("Not enough points.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The ranking is shown and closed, then the start button sends StartPve and opens
                // team creation with no 4-star card chosen out of the 2 allowed.
                output = session.Send("click StarExpeditionjiangli/btn_close", "wait 1", "click StarExpeditionInterface/btn_ranking", "wait 1", "show",
                    "click StarExpeditionRanking/btn_back", "wait 1", "click StarExpeditionInterface/m_beigin", "wait 2", "show");
                Assert.Equal("Rowan", Session.Label(output, "StarExpeditionRanking/panel/m_objGrids/000/m_labelName"));
                Assert.Contains("StartPve", session.Ops);
                Assert.Equal("StarExpeditionCreaTeam", Session.TopWindow(output));
                Assert.Equal("(0/2)", Session.Label(output, "StarExpeditionCreaTeam/m_card4starCount"));

                // The race and star filters (their buttons' labels follow the choice), a drag and the middle card's details.
                const string Box = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)";
                // Opens the race filter, drags its list by 900 on the y axis so the fifth entry
                // ("#4") is reachable, and picks it. The button then reads that race. Two cards
                // remain (no CardElement_2), and details open the card the loop has in the middle.
                output = session.Send("click StarExpeditionCreaTeam/btn_race", "wait 1", "drag " + Box + " 0 900", "wait 1", "click " + Box + "#4", "wait 1",
                    "click StarExpeditionCreaTeam/btn_details", "wait 1", "show");
                Assert.Equal("Wilds", Session.Label(output, "StarExpeditionCreaTeam/btn_race"));
                Assert.Equal("Marsh Lizard", Session.Label(output, "StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_1/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain("StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_2", output);
                Assert.Equal("Storm Hawk", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // Dragging the loop by -200 on the x axis moves the next card into the middle, so
                // details now name the other card.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "drag StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_0 -200 0", "wait 2",
                    "click StarExpeditionCreaTeam/btn_details", "wait 1", "show");
                Assert.Equal("Marsh Lizard", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // The star filter, picked the same way, leaves one card. The error check catches
                // UI events that found no receiver while the filters changed.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click StarExpeditionCreaTeam/btn_star", "wait 1", "drag " + Box + " 0 900", "wait 1",
                    "click " + Box + "#4", "wait 1", "show");
                Assert.Equal("4 stars", Session.Label(output, "StarExpeditionCreaTeam/btn_star"));
                Assert.DoesNotContain("StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_1", output);
                Assert.DoesNotContain(session.Errors, e => e.Contains("has no receiver"));

                // Choosing the 4-star card raises the count to 1 of 2. Saving asks twice for
                // confirmation and sends SetUserCardOption with preCard 1. The started expedition
                // then opens the secret store, whose first item sends BuyOccult with OccultId 1
                // and leaves 80 in the store's balance.
                output = session.Send("click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "show", "click StarExpeditionCreaTeam/btn_save", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show", "click StarExpeditionInterface/btn_shop", "wait 1", "show",
                    "click StarExpeditionSecretStore/m_shopList/m_shopitemPrefab(Clone)/m_btnBuy", "wait 1", "show");
                Assert.Equal("(1/2)", Session.Label(output, "StarExpeditionCreaTeam/m_card4starCount"));
                Assert.Equal("1", session.Form("SetUserCardOption")["preCard"]);
                Assert.Equal("(1/1)", Session.Label(output, "StarExpeditionInterface/m_4s_RemainingCard"));
                Assert.Equal("[64f0ff]1[-]/5", Session.Label(output, "StarExpeditionInterface/m_Tickets"));
                Assert.Contains("StarExpeditionInterface/m_fighting: [button]", output);
                Assert.Equal("StarExpeditionSecretStore", Session.TopWindow(output));
                Assert.Equal("Field ration", Session.Label(output, "StarExpeditionSecretStore/m_shopList/m_shopitemPrefab(Clone)/m_titleText"));
                Assert.Equal("1", session.Form("BuyOccult")["OccultId"]);
                Assert.Equal("80", Session.Label(output, "StarExpeditionSecretStore/m_diamonds"));

                // The fight's defender carries the expedition's entry themes: the battle's entry-theme button lists them.
                output = session.Send("click StarExpeditionSecretStore/btn_close", "wait 1", "click StarExpeditionInterface/m_fighting", "wait 2", "click BattleGround/m_ButtonEntryTheme", "wait 1", "show");
                Assert.Equal("StarExpeditionBattleEntry", Session.TopWindow(output));
                Assert.Equal("Starlight Thorns", Session.Label(output, "StarExpeditionBattleEntry/m_objGrids/0/label_name"));
                Assert.Equal("Nebula Veil", Session.Label(output, "StarExpeditionBattleEntry/m_objGrids/1/label_name"));

                // Single throws unless exactly one Fight request was sent, and that one must go to
                // the pve.php path.
                output = session.Send("click StarExpeditionBattleEntry/btn_close", "wait 10", "show");
                Assert.Contains("pve.php", session.Server.Requests.Where(r => r.Op == "Fight").Select(r => r.Path).Single());
                Assert.Contains("BattleResultBoxPrefab/m_pobjWinMark", output);

                // After the win the interface is back on top, in state 1, with 2600 of 3000 HP and
                // 100 points left from the 120.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("StarExpeditionInterface", Session.TopWindow(output));
                Assert.Equal("1", Session.Label(output, "StarExpeditionInterface/state/m_stateName"));
                Assert.Equal("2600/3000", Session.Label(output, "StarExpeditionInterface/m_labelHP"));
                Assert.Equal("100", Session.Label(output, "StarExpeditionInterface/m_BP"));

                // The fight's points pay for the card award; after a reset the next team creation lists it among the player's cards.
                string team = "StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/";
                // With the fight's points the second award is now affordable: the balance goes to
                // 0. The script then resets with one confirmation, starts a new team, picks
                // CardElement_1 and presses "unequip all" before dumping.
                output = session.Send("click StarExpeditionInterface/btn_awards", "wait 1", "click StarExpeditionjiangli/m_shopList/m_shopitemPrefab(Clone)#1/buy", "wait 1", "show",
                    "click StarExpeditionjiangli/btn_close", "click StarExpeditionInterface/btn_reset", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2",
                    "click StarExpeditionInterface/m_beigin", "wait 2", "click " + team + "CardElement_1", "wait 1", "click StarExpeditionCreaTeam/btn_unequip_all", "wait 1", "show");
                Assert.Equal("0", Session.Label(output, "StarExpeditionjiangli/m_diamonds"));
                Assert.Equal("Sold out", Session.Label(output, "StarExpeditionjiangli/m_shopList/m_shopitemPrefab(Clone)/const_xn"));
                Assert.Equal("Shield Captain", Session.Label(output, team + "CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.Equal("Shield Captain", Session.Label(output, team + "CardElement_2/CardMiddle(Clone)/label_name"));
                // Unequip all empties the team and builds the list again from the same card template.
                Assert.Equal("(0/2)", Session.Label(output, "StarExpeditionCreaTeam/m_card4starCount"));
                Assert.Equal("Storm Hawk", Session.Label(output, team + "CardElement_1/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain("Exception", output);

                // The entry themes: the reset gave back their life, a fight takes the 100 its record deals to the defender's hero;
                // the next enemy's preview and the all-themes panel list them.
                output = session.Send("click " + team + "CardElement_1", "wait 1", "click StarExpeditionCreaTeam/btn_save", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("1000/1000", Session.Label(output, "StarExpeditionInterface/life/lifeNum"));
                // After one more fight the life reads 900 of 1000, a drop of 100. The second enemy
                // point's preview lists the second theme, and its hidden row template never shows
                // in the dump.
                output = session.Send("click StarExpeditionInterface/m_fighting", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 1",
                    "click StarExpeditionInterface/m_enemyPointParent/m_enemyPoint(Clone)#1/Effect", "wait 1", "show");
                Assert.Equal("900/1000", Session.Label(output, "StarExpeditionInterface/life/lifeNum"));
                Assert.Equal("Nebula Veil", Session.Label(output, "StarExpeditionInterface/m_ShowEnemies/m_objGrids/1/Title"));
                Assert.DoesNotContain("StarExpeditionInterface/m_ShowEnemies/itemPrefab", output);

                // A theme row's skill opens the keyword box with its name and text; a tap on the box closes it.
                output = session.Send("click StarExpeditionInterface/m_ShowEnemies/m_objGrids/1", "wait 1", "show", "click CardRuneDetailsKeywordBoxPrefab", "wait 1");
                Assert.Equal("CardRuneDetailsKeywordBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("Nebula Veil", Session.Label(output, "CardRuneDetailsKeywordBoxPrefab/label_title"));
                Assert.Equal("Entry theme: every defending card has a 40% chance to avoid a physical attack.", Session.Label(output, "CardRuneDetailsKeywordBoxPrefab/html_desc/text"));

                // With the keyword box gone there is no message box on top. The all-themes button
                // sends EntryInfos and lists both themes in the same order as the battle did;
                // after its close button the panel is gone from the dump.
                output = session.Send("click StarExpeditionInterface/m_ShowEnemies/btn_cancel", "click StarExpeditionInterface/btn_all_theme", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Contains("EntryInfos", session.Ops);
                Assert.Equal("Starlight Thorns", Session.Label(output, "StarExpeditionInterface/obj_AllTheme/m_objGrids/0/label_name"));
                Assert.Equal("Nebula Veil", Session.Label(output, "StarExpeditionInterface/obj_AllTheme/m_objGrids/1/label_name"));
                output = session.Send("click StarExpeditionInterface/obj_AllTheme/btn_close", "show");
                Assert.DoesNotContain("StarExpeditionInterface/obj_AllTheme", output);
                session.Close();
            }
        }
        /// <summary>
        /// Saves the only 4-star card as the expedition preset, then decomposes that same card in
        /// the inner city. Reopening the preset team must then leave the card out: the count stays
        /// at 0 of 2 and no exception is logged.
        /// </summary>
        [Fact]
        public void StarExpeditionPresetSkipsACardThePlayerNoLongerOwns()
        {
            using (Session session = new Session())
            {
                // The team's Storm Hawk (1006, the only 4-star card) is kept as the preset, then decomposed in the inner city.
                const string Box = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)";
                const string Exchange = "CardExchangeAll/";
                session.Open();
                session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_star_expedition", "wait 1", "click StarExpeditionInterface/m_beigin", "wait 2",
                    "click StarExpeditionCreaTeam/btn_star", "wait 1", "drag " + Box + " 0 900", "wait 1", "click " + Box + "#4", "wait 1",
                    "click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "click StarExpeditionCreaTeam/btn_save", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "click StarExpeditionInterface/btn_back", "wait 1",
                    "click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_SellStoryUI", "wait 2", "click " + Exchange + "btn_decompose_tab",
                    "click " + Exchange + "FragDecompose/btn_select", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 1",
                    "click " + Exchange + "FragDecompose/btn_decompose", "wait 2", "click FragResult/btn_back", "wait 1", "click CardExchangeAll/btn_back", "wait 1" }));
                // Both requests name card 1006, which confirms the preset and the decomposed card
                // are the same before the preset is reopened.
                Assert.Equal("1006", session.Form("SetUserCardOption")["CardIds"]);
                Assert.Equal("1006", session.Form("DecCards")["UserCardIds"]);

                // The preset team leaves the missing card out instead of throwing.
                string output = session.Send("click MainInterface/btn_star_expedition", "wait 1", "click StarExpeditionInterface/setcards", "wait 2", "show");
                Assert.Equal("StarExpeditionCreaTeam", Session.TopWindow(output));
                Assert.Equal("(0/2)", Session.Label(output, "StarExpeditionCreaTeam/m_card4starCount"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                session.Close();
            }
        }
            /// <summary>
            /// Covers the journey: boss list and point reward, point and rank award tables, the
            /// legion tab, a friend's contribution, boss details and card details, a refused
            /// cooldown purchase, a won fight, and a second boss that can't be fought.
            /// </summary>
            [Fact]
        public void JourneyBossesPointsRanksAndACooldownWithoutGems()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Pressing the get button on the second boss row ("Thieve_1") claims that boss's
                // point reward, so GetJourneyPointReward carries its id 702, not the first boss's.
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_journey", "wait 1",
                    "click JourneyInterface/m_Thieveparent/Thieve_1/m_btnGet", "wait 1", "show" }));
                Assert.Equal("[0000ff]Ember Titan", Session.Label(output, "JourneyInterface/m_Thieveparent/Thieve_0/m_strIDThieveType"));
                Assert.Equal("340", Session.Label(output, "JourneyInterface/m_labelCurPoint"));
                Assert.Equal("X3000", Session.Label(output, "JourneyInterface/m_Value"));
                Assert.DoesNotContain("JourneyInterface/m_objThieveElement", output);
                Assert.Equal("702", session.Form("GetJourneyPointReward")["userJourneyId"]);
                Assert.Equal("100", Session.Label(output, "JourneyInterface/JourneykillPoint(Clone)/m_labelTotal"));

                // The point award shows its first tier at 200 points; the rank tab's second award
                // tier covers ranks 2 to 10.
                output = session.Send("click JourneyInterface/JourneykillPoint(Clone)/btn_close", "wait 1", "click JourneyInterface/btn_point_award", "wait 1", "show",
                    "click JourneyInterface/JourneyPointAward(Clone)/btn_close", "click JourneyInterface/btn_rank", "wait 1", "click JourneyRankInterface/btn_awards", "wait 1", "show");
                Assert.Equal("200 Point", Session.Label(output, "JourneyInterface/JourneyPointAward(Clone)/m_ItemGrid/000/m_strlabelPoint"));
                Assert.Equal("Rowan", Session.Label(output, "JourneyRankInterface/panel/m_objGrids/000/m_labelName"));
                Assert.Equal("2~10", Session.Label(output, "JourneyRankAwardInterface/panel/m_objGrids/001/m_labelRankNum"));

                // The legion tab replaces the player list with legions, and its award table starts
                // at ranks 1 to 3.
                output = session.Send("click JourneyRankAwardInterface/btn_return", "click JourneyRankInterface/btn_legion", "wait 1", "click JourneyRankInterface/btn_awards", "wait 1", "show");
                Assert.Equal("Dawn Watch", Session.Label(output, "JourneyRankInterface/panel/m_objGrids/000/m_labelName"));
                Assert.Equal("1~3", Session.Label(output, "JourneyLegionAwardInterface/panel/m_objGrids/000/m_labelRankNum"));

                // The friend row's point button sends GetContributePoints with that friend's uid,
                // and the bonus box shows the 15 gained. The following show still carries the
                // labels read below: the boss attack 8000 of 10000 and the second card in the
                // rules.
                output = session.Send("click JourneyLegionAwardInterface/btn_return", "click JourneyRankInterface/btn_back", "wait 1", "click JourneyInterface/btn_friend_contribution", "wait 1", "show",
                    "click FriendContribution/m_objGrids/00000/btn_point", "wait 2", "show", "click BonusShowBox", "wait 2",
                    "click FriendContribution/btn_back", "wait 1", "show", "click JourneyInterface/btn_detail", "wait 1", "click JourneyShow/btn_rules", "wait 1", "show");
                Assert.Equal("15", Session.Label(output, "FriendContribution/m_objGrids/00000/m_labelContributePoitn"));
                Assert.DoesNotContain("FriendContribution/m_objFriendPanel", output);
                Assert.Equal("20024", session.Form("GetContributePoints")["friendUid"]);
                Assert.Equal("X15", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Point_Title(Clone)/m_pobjLabelCoins"));
                Assert.Equal("455", Session.Label(output, "JourneyInterface/m_labelCurPoint"));
                Assert.Equal("8000/10000", Session.Label(output, "JourneyShow/m_labelAttack"));
                Assert.Equal("Ash Imp", Session.Label(output, "JourneyShow/JourneyRule(Clone)/m_ItemGrid/001/m_strlabelHint"));

                // A card's picture opens its details.
                output = session.Send("click JourneyShow/JourneyRule(Clone)/m_ItemGrid/001/m_tex", "wait 2", "show", "click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1");
                Assert.Equal("Ash Imp", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                // The cooldown purchase asks for 150 gems, sends ClearCDTime and is refused. The
                // timer still runs: it starts with "00:0" but is not zero.
                output = session.Send("click JourneyShow/JourneyRule(Clone)/btn_close", "click JourneyShow/cd/btn_buy_time", "wait 1", "show", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Clear the cooldown for 150 gems?", Session.Label(output, "AgreeCancelRechargeBoxPrefab/m_pobjLabel"));
                Assert.Contains("ClearCDTime", session.Ops);
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.StartsWith("00:0", Session.Label(output, "JourneyShow/cd/m_labelCDTime/m_labelTimeTxt"));
                Assert.NotEqual("00:00:00", Session.Label(output, "JourneyShow/cd/m_labelCDTime/m_labelTimeTxt"));

                // The fight goes to the boss selected by default, the first one, so JourneyFight
                // carries 701.
                output = session.Send("click AlphaBoxPrefab", "click JourneyShow/btn_fight", "wait 12", "show");
                Assert.Equal("701", session.Form("JourneyFight")["userJourneyId"]);
                Assert.Contains("BattleResultBoxPrefab/m_pobjWinMark", output);

                // After the win the first boss shows 0 of 10000 attack in red, the coins read 5500
                // and the points 490.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("JourneyInterface", Session.TopWindow(output));
                Assert.Equal("5500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("[ff0000]0[-]/10000", Session.Label(output, "JourneyInterface/m_Thieveparent/Thieve_0/m_labelAttack"));
                Assert.Equal("490", Session.Label(output, "JourneyInterface/m_labelCurPoint"));

                // Selecting the second boss first makes details request id 702. Its fight is
                // refused because that boss can no longer be fought.
                output = session.Send("click JourneyInterface/m_Thieveparent/Thieve_1", "click JourneyInterface/btn_detail", "wait 1", "click JourneyShow/btn_fight", "wait 2", "show");
                Assert.Equal("702", session.Form("GetUserJourneyInfo")["userJourneyId"]);
                Assert.Equal("[00ff00]Ash Wyrm", Session.Label(output, "JourneyShow/m_strIDThieveType"));
                Assert.Equal("This boss can no longer be fought.", Session.Label(output, "AlphaBoxPrefab/info"));
                session.Close();
            }
        }
            /// <summary>
            /// Covers the new devil trials (buff, shop, ranks and award table, card line-up, a
            /// fight, medal purchases at rising prices) and then the old trial, which is served
            /// from a different path. It ends with card and rune filters, sorting and details in
            /// the team editor.
            /// </summary>
            [Fact]
        public void DevilTrialsBuffShopRanksTeamsAndTheOldTrial()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Exchanging the first buff, after its gem confirmation, sends ExchangeGian with
                // GianId 11 and leaves 70 in the buff window's balance.
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_new_devil_trials", "wait 1", "show",
                    "click DevilTrialsInterface/btn_buff", "wait 1", "click BuffStatusInterface/buffs0/btnExchange", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show" }));
                Assert.Equal("Sky Paladin", Session.Label(output, "DevilTrialsInterface/txt_devilName"));
                Assert.Equal("4200/6000", Session.Label(output, "DevilTrialsInterface/txt_powerValue"));
                Assert.Equal("11", session.Form("ExchangeGian")["GianId"]);
                Assert.Equal("70", Session.Label(output, "BuffStatusInterface/cash"));
                Assert.Contains("BuffStatusInterface/btn_buff/bg", output);

                // The first shop card is bought and has 0 left; 200 glory coins remain.
                output = session.Send("click BuffStatusInterface/btn_return", "wait 1", "click DevilTrialsInterface/btn_exchange", "wait 1",
                    "click DevilTrialsShopInterface/cards0/exchange", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Bought.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("200", Session.Label(output, "DevilTrialsShopInterface/slzzCoin"));
                Assert.Equal("0 left", Session.Label(output, "DevilTrialsShopInterface/cards0/exchangeNum"));

                // The second card's request (GoodsId 8) is still sent, but the server refuses it
                // and the coin label stays at 200.
                output = session.Send("click AlphaBoxPrefab", "click DevilTrialsShopInterface/cards1/exchange", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("8", session.Form("BuyGoods")["GoodsId"]);
                Assert.Equal("Not enough glory evidence.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("200", Session.Label(output, "DevilTrialsShopInterface/slzzCoin"));

                // Walks the ranks, their awards and the line-up, then saves the first card of the
                // editor. The card ids go in one field joined with "_", and the run returns to the
                // configure window with that card in slot 1.
                output = session.Send("click AlphaBoxPrefab", "click DevilTrialsShopInterface/btn_return", "wait 1", "click DevilTrialsInterface/btn_rank", "wait 1", "show",
                    "click DevilTrialsRanks/btn_awards", "wait 1", "show", "click RankDevilTrialsAwards/btn_back", "click DevilTrialsRanks/btn_return", "wait 1",
                    "click DevilTrialsInterface/btn_lineUp", "wait 1", "show", "click DevilTrialsConfigure/btn_edit_card", "wait 2",
                    "click DevilSetCardRune/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "click DevilSetCardRune/btn_save", "wait 1", "show");
                Assert.Equal("98000", Session.Label(output, "DevilTrialsRanks/m_objGrids/000/m_labelDamageHp"));
                Assert.Equal("2~10", Session.Label(output, "RankDevilTrialsAwards/m_Cycle/m_objGrids/001/m_labelRankNum"));
                Assert.Equal("Stone Skin", Session.Label(output, "DevilTrialsConfigure/runes/slot0/m_transRuneParent/RuneHead(Clone)/label_name"));
                Assert.Equal("1001_1002", session.Form("SetUserCardGroup")["CardIds"]);
                Assert.Equal("DevilTrialsConfigure", Session.TopWindow(output));
                Assert.Equal("Forest Archer", Session.Label(output, "DevilTrialsConfigure/cards/slot1/m_transCardParent/CardSmall(Clone)/label_name"));

                // The fight for the new trial must go to /NewBoss.php; Contains is used because it
                // only has to be one of the Fight paths.
                output = session.Send("click DevilTrialsConfigure/btn_back", "wait 1", "click DevilTrialsInterface/btn_fight", "wait 12", "show");
                Assert.Contains("/NewBoss.php", session.Server.Requests.Where(r => r.Op == "Fight").Select(r => r.Path));
                Assert.Contains("BattleResultBoxPrefab/m_pobjWinMark", output);

                // After the win the boss power goes from 4200 to 3600 of 6000, and the counters
                // read 220 and 2 medals.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("DevilTrialsInterface", Session.TopWindow(output));
                Assert.Equal("220", Session.Label(output, "DevilTrialsInterface/tex_ryzzNum"));
                Assert.Equal("3600/6000", Session.Label(output, "DevilTrialsInterface/txt_powerValue"));
                Assert.Equal("2", Session.Label(output, "DevilTrialsInterface/m_obj_medal/txt_medalNum"));

                // Guardian medals bought for gems at the price the server gives next (20, then 30): with 70 gems the third (40) is refused.
                output = session.Send("click DevilTrialsInterface/m_obj_medal", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("3", Session.Label(output, "DevilTrialsInterface/m_obj_medal/txt_medalNum"));
                Assert.Equal("50", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                // Two more tries: 30 gems takes 50 to 20 and medals to 4, then the 40 price is
                // refused. The refused try still sent a request, which is why three BuyTrialStone
                // requests are counted for two medals bought.
                output = session.Send("click DevilTrialsInterface/m_obj_medal", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1",
                    "click DevilTrialsInterface/m_obj_medal", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("4", Session.Label(output, "DevilTrialsInterface/m_obj_medal/txt_medalNum"));
                Assert.Equal("20", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal(3, session.Server.Requests.Count(r => r.Path == "/NewBoss.php" && r.Op == "BuyTrialStone"));

                // The old trial's button loads through /bosstower.php with the Default op and
                // shows its own counter and boss.
                output = session.Send("click AlphaBoxPrefab", "click DevilTrialsInterface/btn_return", "wait 1", "click MainInterface/btn_devil_trials", "wait 1", "show");
                Assert.Contains("Default", session.Server.Requests.Where(r => r.Path == "/bosstower.php").Select(r => r.Op));
                Assert.Equal("240", Session.Label(output, "DevilTrialsInterface/txt_slzzNum"));
                Assert.Equal("Bone Warlock", Session.Label(output, "DevilTrialsInterface/txt_devilName"));

                // A one-copy card (Elder Treant) in the middle of the team's card loop shows its count in the deck.
                session.Server.GiveCard("alice", "10", 0);
                output = session.Send("click DevilTrialsInterface/btn_return", "wait 1", "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click CardsRunesSet/btn_cancel", "wait 1",
                    "click CardGroup/btn_back", "wait 1", "click MainInterface/btn_new_devil_trials", "wait 1", "click DevilTrialsInterface/btn_lineUp", "wait 1", "click DevilTrialsConfigure/btn_edit_card", "wait 2", "show");
                Assert.Equal("0/1", Session.Label(output, "DevilSetCardRune/equipNum/m_lavelEquipNum"));

                // The race and star filters name their choice on their buttons; details show the middle card, after a drag the next one, and on the runes tab the middle rune.
                const string Entry = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#";
                // The race list is dragged by 600 and its third entry picked, so the button reads
                // "Forest". A drag of the card loop by -200 then moves the next card into the
                // middle, and details show it.
                output = session.Send("click DevilSetCardRune/btn_race", "wait 1", "drag " + Entry + "0 0 600", "wait 1", "click " + Entry + "2", "wait 1",
                    "drag DevilSetCardRune/loopPanel/m_parentCardLoop/CardElement_0 -200 0", "wait 2", "click DevilSetCardRune/btn_details", "wait 1", "show");
                Assert.Equal("Forest", Session.Label(output, "DevilSetCardRune/btn_race"));
                Assert.Equal("Grove Healer", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // The sort box's "HP: high to low" (its fifth entry) sorts by HP, highest first.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click DevilSetCardRune/btn_sort", "wait 1", "drag " + Entry + "0 0 900", "wait 1", "click " + Entry + "4", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Equal("Elder Treant", Session.Label(output, "DevilSetCardRune/loopPanel/m_parentCardLoop/CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.Equal("Forest Archer", Session.Label(output, "DevilSetCardRune/loopPanel/m_parentCardLoop/CardElement_2/CardMiddle(Clone)/label_name"));
                // A 1-star filter leaves a single card: only CardElement_0 remains in the dump.
                output = session.Send("click DevilSetCardRune/btn_star", "wait 1", "drag " + Entry + "0 0 300", "wait 1",
                    "click " + Entry + "1", "wait 1", "show");
                Assert.Equal("1 star", Session.Label(output, "DevilSetCardRune/btn_star"));
                Assert.Equal("Forest Archer", Session.Label(output, "DevilSetCardRune/loopPanel/m_parentCardLoop/CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain("CardElement_1", output);
                // Cancel leaves the card editor, the rune editor opens, and details show its
                // middle rune. The final check covers missing event receivers and null references
                // over the whole session.
                output = session.Send("click DevilSetCardRune/btn_cancel", "wait 1", "click DevilTrialsConfigure/btn_edit_rune", "wait 2", "click DevilSetCardRune/btn_details", "wait 1", "show");
                Assert.Equal("Gale Blade", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("has no receiver") || e.Contains("NullReferenceException"));
                session.Close();
            }
        }
        /// <summary>
        /// Shortens the buff refresh cooldown in the server data so that a second refresh, made
        /// after it has run out, must go through without a gem prompt or a purchase.
        /// </summary>
        [Fact]
        public void DevilTrialsBuffsRefreshWithoutGemsOnceTheCooldownHasRunOut()
        {
            // A refresh cooldown of one second: after it has run out, the next refresh asks for no gems.
            using (Session session = BattleTests.Start(data =>
            {
                // The callback receives the data directory and rewrites the GetGain fixture. If
                // the exact text were not present, Replace would change nothing and the 600-second
                // cooldown would still apply.
                string path = System.IO.Path.Combine(data, "NewBoss", "GetGain.json");
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("\"RefreshCd\": \"600\"", "\"RefreshCd\": \"1\""));
            }))
            {
                // "wait 3" between the two refreshes outlasts the one-second cooldown.
                string output = session.Send("click MainInterface/btn_new_devil_trials", "wait 1", "click DevilTrialsInterface/btn_buff", "wait 1",
                    "click BuffStatusInterface/btn_refresh", "wait 3", "click BuffStatusInterface/btn_refresh", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                // Counting only GetGain requests with a Type field isolates the refresh requests
                // from the plain load of the buff window; both refreshes must have been sent.
                Assert.Equal(2, session.Server.Requests.Count(r => r.Op == "GetGain" && r.Form.ContainsKey("Type")));
                Assert.DoesNotContain("BuyTime", session.Ops);
                session.Close();
            }
        }
            /// <summary>
            /// At level 10, builds a one-card expedition team, sets its cards and runes, and
            /// reopens the setup to check the placed card, rune and cost. The filters and details
            /// work on both tabs, and after more cards and runes are given, a three-card team is
            /// sorted on both tabs.
            /// </summary>
            [Fact]
        public void StarExpeditionCardsAndRunesForTheTeam()
        {
            using (Session session = new Session())
            {
                session.Server.SetLevel("alice", 10);
                session.Open();
                // The team editor lists only the saved team's card, so the loop has a
                // CardElement_0 and no CardElement_1.
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_star_expedition", "wait 1", "click StarExpeditionInterface/m_beigin", "wait 2",
                    "click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "click StarExpeditionCreaTeam/btn_save", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2",
                    "click StarExpeditionInterface/m_cardsConfig", "wait 1", "click StarExpeditionCardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "show" }));
                Assert.Equal("StarExpeditionCardsRunesSet", Session.TopWindow(output));
                Assert.Equal("Storm Hawk", Session.Label(output, "StarExpeditionCardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain("CardElement_1", output);

                // Choosing the first rune on the runes tab and saving sends the card and rune ids
                // in one SetUserCardGroup request and returns to the interface.
                output = session.Send("click StarExpeditionCardsRunesSet/m_EidtorRunesdBtn", "wait 1",
                    "click StarExpeditionCardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "click StarExpeditionCardsRunesSet/btn_save", "wait 1", "show");
                Assert.Equal("1006", session.Form("SetUserCardGroup")["CardIds"]);
                Assert.Equal("2003", session.Form("SetUserCardGroup")["RuneIds"]);
                Assert.Equal("StarExpeditionInterface", Session.TopWindow(output));

                // Reopening the setup shows the placed card and rune and a cost of 12.
                output = session.Send("click StarExpeditionInterface/m_cardsConfig", "wait 1", "show");
                Assert.Equal("Storm Hawk", Session.Label(output, "StarExpeditionCardsRunesSet/m_UICardPlaceMain/m_UICardPlaceElements0/m_transCardParent/CardHead(Clone)/label_name"));
                Assert.Equal("Gale Blade", Session.Label(output, "StarExpeditionCardsRunesSet/m_UIRunePlaceMain/m_UIRunePlaceElements0/m_transRuneParent/RuneHead(Clone)/label_name"));
                Assert.Equal("12", Session.Label(output, "StarExpeditionCardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));

                // The star and race filters (the buttons' labels follow the choice and the tab), the middle card's and the middle rune's details, a drag.
                const string Box = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)";
                // The same "#4" pick in both filter boxes gives 4 stars and the race, and details
                // open the one card left.
                output = session.Send("click StarExpeditionCardsRunesSet/btn_star", "wait 1", "drag " + Box + " 0 900", "wait 1", "click " + Box + "#4", "wait 1",
                    "click StarExpeditionCardsRunesSet/btn_race", "wait 1", "drag " + Box + " 0 900", "wait 1", "click " + Box + "#4", "wait 1", "click StarExpeditionCardsRunesSet/btn_details", "wait 1", "show");
                Assert.Equal("4 stars", Session.Label(output, "StarExpeditionCardsRunesSet/btn_star"));
                Assert.Equal("Wilds", Session.Label(output, "StarExpeditionCardsRunesSet/btn_race"));
                Assert.Equal("Storm Hawk", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // Switching to the runes tab sets the race button back to "All elements", and
                // details now open the middle rune.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click StarExpeditionCardsRunesSet/m_EidtorRunesdBtn", "wait 1",
                    "click StarExpeditionCardsRunesSet/btn_details", "wait 1", "show");
                Assert.Equal("All elements", Session.Label(output, "StarExpeditionCardsRunesSet/btn_race"));
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.Equal("Gale Blade", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // A -200 drag moves the rune loop on, so details name the next rune.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "drag StarExpeditionCardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0 -200 0", "wait 2",
                    "click StarExpeditionCardsRunesSet/btn_details", "wait 1", "show");
                Assert.Equal("Spring Water", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                // Two more cards and runes (reloaded by the deck window), a new team of three: the sorts give the order their labels read; all five runes listed.
                session.Server.GiveCard("alice", "8", 0);
                session.Server.GiveCard("alice", "9", 0);
                session.Server.GiveRune("alice", "4");
                session.Server.GiveRune("alice", "5");
                const string Loop = "StarExpeditionCardsRunesSet/loopPanel/m_parentCardLoop/CardElement_";
                // After the reload the expedition is reset, a three-card team is saved with two
                // confirmations and opened in the setup. The sort list is dragged by 1500 and its
                // seventh entry ("#6") picked.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "click StarExpeditionCardsRunesSet/btn_cancel", "wait 1", "click StarExpeditionInterface/btn_back", "wait 1",
                    "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click CardsRunesSet/btn_cancel", "wait 1", "click CardGroup/btn_set_runes", "wait 2",
                    "click CardsRunesSet/btn_cancel", "wait 1", "click CardGroup/btn_back", "wait 1", "click MainInterface/btn_star_expedition", "wait 1", "click StarExpeditionInterface/btn_reset", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "click StarExpeditionInterface/m_beigin", "wait 2", "click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_0", "wait 1",
                    "click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_1", "wait 1", "click StarExpeditionCreaTeam/loopPanel/m_parentCardLoop/CardElement_2", "wait 1", "click StarExpeditionCreaTeam/btn_save", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "click StarExpeditionInterface/m_cardsConfig", "wait 1", "click StarExpeditionCardsRunesSet/btn_sort", "wait 1",
                    "drag " + Box + " 0 1500", "wait 1", "click " + Box + "#6", "wait 1", "show");
                // That sort puts Sky Paladin first and Storm Hawk third in the three-card loop.
                Assert.Equal("Sky Paladin", Session.Label(output, Loop + "0/CardMiddle(Clone)/label_name"));
                Assert.Equal("Storm Hawk", Session.Label(output, Loop + "2/CardMiddle(Clone)/label_name"));
                // On the runes tab the fifth sort entry orders all five runes, so the loop reaches
                // index 4 and its first and last entries can be checked.
                output = session.Send("click StarExpeditionCardsRunesSet/m_EidtorRunesdBtn", "wait 1", "click StarExpeditionCardsRunesSet/btn_sort", "wait 1",
                    "drag " + Box + " 0 900", "wait 1", "click " + Box + "#4", "wait 1", "show");
                Assert.Equal("Quake Stone", Session.Label(output, Loop + "0/RuneMiddle(Clone)/label_name"));
                Assert.Equal("Stone Skin", Session.Label(output, Loop + "4/RuneMiddle(Clone)/label_name"));
                // No event went without a receiver and no exception was logged over the whole run.
                Assert.DoesNotContain(session.Errors, e => e.Contains("has no receiver") || e.Contains("Exception"));
                session.Close();
            }
        }
    }
}
