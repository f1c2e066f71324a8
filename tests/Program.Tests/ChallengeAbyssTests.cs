/*
 * Drives the game client through scripted sessions to check the crystal abyss, evil wave and ruin
 * explorers screens end to end. Each test either opens a new Session and runs the login script, or
 * starts one through BattleTests.Start with a callback that first rewrites the test server's JSON
 * data. It then sends click, tap, drag, type and wait commands and checks the text that each show
 * returns. Session.Label reads a label by its UI path, and TopWindow and TopMessageBox name what
 * is in front. On the server side, session.Ops, session.Server.Requests and session.Form give the
 * ops sent and their fields. Commands run in the order given and each Send starts from the screens
 * the last one left open, so steps can't be reordered.
 */
using System.IO;
using Xunit;

namespace Program.Tests
{
    public partial class ChallengeTests
    {
        /// <summary>
        /// Covers two cases: a settle object that asks for nothing must not change the first visit,
        /// and a refused equipment request must show the server's own message.
        /// </summary>
        [Fact]
        public void CrystalAbyssWithNothingToSettleShowsItsThemeAndPollsTheEnergy()
        {
            // The season's settlement is there but has nothing to receive: the first visit goes on as with none.
            using (Session session = BattleTests.Start(data =>
            {
                // The callback gets the data folder and edits the file in place, so the change is
                // there before the abyss data is read.
                string path = Path.Combine(data, "abyss", "api", "getAbyss.json");
                // String.Replace changes nothing unless the exact text "settle": null, with one
                // space, is in the file. If the file spelled it another way, it would be written
                // back unchanged and the test would run the plain no-settle case. Both flags in
                // the new object are false.
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"settle\": null", "\"settle\": {\"season_challange_end\": false, \"need_settle\": false}"));
                // The whole equipment answer is replaced by status 0 and a message. The message
                // must match the AlphaBoxPrefab text checked further down.
                File.WriteAllText(Path.Combine(data, "equip", "UserEquip.json"), "{\"status\": 0, \"message\": \"The armoury is closed.\"}");
            }))
            {
                // With the settle object present, the window in front after entering must still be
                // the theme entry, which the next assert reads.
                string output = session.Send("click MainInterface/btn_crystal_abyss", "wait 2", "show");
                Assert.Equal("Stone Skin I", Session.Label(output, "CrystalAbyssAbnormalEntry/m_title"));
                // A getDynamicInfo op in the log shows the energy poll still ran.
                Assert.Contains("getDynamicInfo", session.Ops);
                // A stage's equipment, refused by the server: its message, and the loading overlay goes with the answer.
                output = session.Send("click CrystalAbyssAbnormalEntry/btn_close", "wait 1", "click CrystalAbyssMain/m_LayerTempGrid/Level2", "click CrystalAbyssMain/btn_EnterAbyssConsume", "wait 2",
                    "click CrystalAbyssMapUI/stages0", "wait 1", "click CrystalAbyssBattleDetail/btn_equip", "wait 2", "show");
                // This is the message written into UserEquip.json by the callback, shown as it
                // stands.
                Assert.Equal("The armoury is closed.", Session.Label(output, "AlphaBoxPrefab/info"));
                // No LoadingUIPrefab path may appear anywhere in the output. The overlay must
                // close even when the answer is a refusal.
                Assert.DoesNotContain("LoadingUIPrefab", output);
                // Each test closes the session itself before the using block disposes it.
                session.Close();
            }
        }

        /// <summary>
        /// A new player's full abyss run: stage details and popups, a won stage with its modifier
        /// and blessing offers, the boss of layer 2, layer 3, giving up and the diary.
        /// </summary>
        [Fact]
        public void CrystalAbyssRunFightsAStageTakesABlessingAndGivesUp()
        {
            using (Session session = new Session())
            {
                // Open comes before any Send, and the consent, register and nickname steps lead
                // the first script, so every command after them runs as a freshly made player.
                session.Open();
                // This script has two show commands: one right after entering and one on the map.
                // The returned text holds both snapshots, which is why the theme popup's labels
                // can still be asserted although the popup is closed later in the same script.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_crystal_abyss", "wait 2", "show", "click CrystalAbyssAbnormalEntry/btn_close", "wait 1", "click CrystalAbyssMain/m_LayerTempGrid/Level2", "click CrystalAbyssMain/btn_EnterAbyssConsume", "wait 2",
                        "click CrystalAbyssMapUI/stages0", "wait 1", "show" }));
                // Layer 1 is cleared, 2 open, 3 locked.
                Assert.Contains("CrystalAbyssMain/m_LayerTempGrid/Level3/m_spriteSuo", output);
                // Only layer 3 carries the lock sprite. Layer 2 has none, which is why clicking
                // Level2 and the enter button could start the run.
                Assert.DoesNotContain("CrystalAbyssMain/m_LayerTempGrid/Level2/m_spriteSuo", output);
                // The map's battle count reads 3/3 on entering, before any stage is fought.
                Assert.Equal("3/3", Session.Label(output, "CrystalAbyssMapUI/m_UseBattleCount"));
                // Stage 0's detail belongs to layer 2 because Level2 was the layer picked before
                // entering.
                Assert.Equal("Layer 2-Crystal Warden", Session.Label(output, "CrystalAbyssBattleDetail/m_title"));
                // A path with the prefab directly under the window is the hidden template. Only
                // clones under a grid may be shown. The same check recurs for other templates
                // below.
                Assert.DoesNotContain("CrystalAbyssBattleDetail/EntryPrefab", output);
                Assert.DoesNotContain("CrystalAbyssMapUI/m_objEntryPrefab", output);
                // After entering, the energy reads 50 of 100.
                Assert.Equal("50/100", Session.Label(output, "CrystalAbyssMain/m_brawnNum"));
                // The first visit showed the abyss's environmental changes; closing them told the server (showTheme).
                Assert.Equal("Stone Skin I", Session.Label(output, "CrystalAbyssAbnormalEntry/m_title"));
                // The grid row named 1 carries this season text.
                Assert.Equal("In this season: every ally card on the field is healed by 40 while the modifier lasts.", Session.Label(output, "CrystalAbyssAbnormalEntry/m_grid/1/dec/text"));
                // Closing the theme popup must have sent showTheme. It sits in Ops because the
                // closing click ran in the same script.
                Assert.Contains("showTheme", session.Ops);
                // The intro texts wait in their hidden frame; btn_brawn_info shows it with the energy text alone.
                Assert.DoesNotContain("CrystalAbyssMain/BriefIntroductionBrawnInfo", output);
                // The close click comes after show, so this output still holds the open intro
                // window.
                output = session.Send("click CrystalAbyssMain/btn_brawn_info", "show", "click CrystalAbyssMain/BriefIntroduction/btn_close");
                // The energy text sits under BriefIntroductionBrawn. Its sibling crystal text must
                // stay absent, as the next assert checks.
                Assert.Equal("Each run uses 10 energy; 10 energy comes back over time.", Session.Label(output, "CrystalAbyssMain/BriefIntroduction/BriefIntroductionBrawn/BriefIntroductionBrawnInfo"));
                Assert.DoesNotContain("BriefIntroductionCrystal", output);
                // The enemy's spell, Guard I, opens its season text; an entry and the rune open theirs.
                output = session.Send("click CrystalAbyssBattleDetail/EquipspellsGrid/EquipspellsPrefab(Clone)", "wait 1", "click EntryDetailsPopup/btn_details", "wait 1", "show");
                // The enemy spell popup starts on its short text. The btn_details click switches
                // it to the season text read here.
                Assert.Equal("In this season: the damage this card takes is lowered by 20 while the spell lasts.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));
                // Clicking the popup background closes it before the next item is opened. Each
                // later step repeats this so that only one popup is on top.
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssBattleDetail/EntryGrid/EntryPrefab(Clone)", "wait 1", "show");
                Assert.Equal("Stone Skin I", Session.Label(output, "EntryDetailsPopup/label_title"));
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssBattleDetail/RunesGrid/RunesPrefab(Clone)", "wait 1", "show");
                // The rune opens CardRuneDetailsWindowPrefab, not EntryDetailsPopup, so it is
                // closed with btn_cancel.
                Assert.Equal("Spring Water", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click CrystalAbyssBattleDetail/CardGrid/cardOrContractsPrefab(Clone)/btn", "wait 1", "show");
                // The card button opens the same window as the rune, now showing the card's name.
                Assert.Equal("Marsh Lizard", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // Nothing is shown here. This Send only closes the card window so that the next
                // one starts from the battle detail.
                session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1");

                // The won stage raises an enemy modifier (event 2), then offers the blessings (event 1).
                output = session.Send("click CrystalAbyssBattleDetail/btn_battle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // The recorded startBattle request must have a body containing "301".
                Assert.Contains(session.Server.Requests, r => r.Op == "startBattle" && r.Body.Contains("301"));
                // After the battle result is confirmed, the first box in front is the
                // environmental changes box, before any blessing offer.
                Assert.Equal("CrystalAbyssEnvironmentalChanges", Session.TopMessageBox(output));
                // The raised modifier appears as a clone in status 0's new_grid.
                Assert.Equal("Stone Skin II", Session.Label(output, "CrystalAbyssEnvironmentalChanges/m_disturbanceStatus0/new_grid/m_objImtemPrefab(Clone)/m_entryName"));
                Assert.DoesNotContain("CrystalAbyssEnvironmentalChanges/m_objImtemPrefab", output);
                // The popup's background click runs after show, so the popup's title is read
                // before it closes.
                output = session.Send("click CrystalAbyssEnvironmentalChanges/m_disturbanceStatus0/new_grid/m_objImtemPrefab(Clone)", "wait 1", "show", "click EntryDetailsPopup/bg");
                Assert.Equal("Stone Skin II", Session.Label(output, "EntryDetailsPopup/label_title"));

                // Other blessings for 10 pray stones; the next offer costs more than the player holds: the code's own message.
                output = session.Send("click CrystalAbyssEnvironmentalChanges/btn_close", "click CrystalAbyssEnvironmentalChanges/btn_close", "wait 1",
                    "click CrystalAbyssBlessing/btn_refresh", "click CrystalAbyssPropConsumMsgBox/btn_right", "wait 1", "click CrystalAbyssBlessing/btn_refresh", "wait 1", "show");
                // After the two btn_close clicks, one refresh is paid through the consume box's
                // right button. The second refresh is the one refused, so the new first offer and
                // the refusal message come from the same show.
                Assert.Equal("Keen Edge II", Session.Label(output, "CrystalAbyssBlessing/Items0/m_title1"));
                // Each blessing's type title names its skill's category (31 attack, 32 health, 33 skill).
                Assert.Equal("Attack blessing", Session.Label(output, "CrystalAbyssBlessing/Items0/m_title2"));
                // The type titles follow each blessing's skill category, not its position. Here
                // the three offers happen to be one of each kind.
                Assert.Equal("Health blessing", Session.Label(output, "CrystalAbyssBlessing/Items1/m_title2"));
                Assert.Equal("Skill blessing", Session.Label(output, "CrystalAbyssBlessing/Items2/m_title2"));
                // This is the client's own text for an unaffordable refresh, read from the alpha
                // box.
                Assert.Equal("You don't have enough to offer other blessings.", Session.Label(output, "AlphaBoxPrefab/info"));

                // Select with nothing chosen sends nothing; the chosen blessing alone lights.
                output = session.Send("click AlphaBoxPrefab", "click CrystalAbyssBlessing/btn_select", "wait 1", "click CrystalAbyssBlessing/Items0", "show");
                // btn_select was clicked before any blessing was chosen, so chossePlayerBuff must
                // be absent from the whole op log.
                Assert.DoesNotContain("chossePlayerBuff", session.Ops);
                // Assert.Single with a predicate needs exactly one output line mentioning
                // m_SelectLight. So the light on Items0 is checked and the other items' lights are
                // ruled out at once.
                Assert.Equal("CrystalAbyssBlessing/Items0/m_SelectLight", Assert.Single(output.Split('\n'), l => l.Contains("m_SelectLight")).Trim());
                // Once a blessing is chosen, select sends the choice and returns to the map, as
                // the next asserts check.
                output = session.Send("click CrystalAbyssBlessing/btn_select", "wait 1", "show");
                Assert.Equal("CrystalAbyssMapUI", Session.TopWindow(output));
                // The taken blessing is listed in the map's addition grid with its name and type
                // title.
                Assert.Equal("Keen Edge II", Session.Label(output, "CrystalAbyssMapUI/m_objAdditionGird/m_objAdditionObjPrefab(Clone)/m_entryName"));
                Assert.Equal("Attack blessing", Session.Label(output, "CrystalAbyssMapUI/m_objAdditionGird/m_objAdditionObjPrefab(Clone)/title"));
                Assert.DoesNotContain("CrystalAbyssMapUI/m_objAdditionObjPrefab", output);
                // The map's collected crystal count reads 20 after the first stage.
                Assert.Equal("20", Session.Label(output, "CrystalAbyssMapUI/m_CollectCrystalNum"));

                // An entry's details: its season text, then its short text again.
                output = session.Send("click CrystalAbyssMapUI/m_objEntryGrid/m_objEntryPrefab(Clone)", "wait 1", "click EntryDetailsPopup/btn_details", "wait 1", "show");
                // The first entry on the map is the HP modifier. btn_details brings up its season
                // text.
                Assert.Equal("In this season: the HP of every ally card on the field rises by 45 while the modifier lasts.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));
                // btn_simple turns the same popup back to the short text, without reopening it.
                output = session.Send("click EntryDetailsPopup/btn_simple", "wait 1", "show");
                Assert.Equal("Raises the HP of every ally card on the field by 45.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));
                // The second entry, an environment change, and the blessing taken have their season texts too.
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssMapUI/m_objEntryGrid/m_objEntryPrefab(Clone)#1", "wait 1", "click EntryDetailsPopup/btn_details", "wait 1", "show");
                // The #1 suffix picks the second clone of that name in the grid.
                Assert.Equal("Spring Water I", Session.Label(output, "EntryDetailsPopup/label_title"));
                Assert.Equal("In this season: every ally card on the field is healed by 40 while the modifier lasts.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));
                // The taken blessing in the addition grid opens the same EntryDetailsPopup as the
                // entries do.
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssMapUI/m_objAdditionGird/m_objAdditionObjPrefab(Clone)", "wait 1", "click EntryDetailsPopup/btn_details", "wait 1", "show");
                Assert.Equal("In this season: the attack of every ally card on the field rises by 30 while the blessing lasts.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));
                // The chosen cards' spell, Rally, has its season text too.
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssMapUI/m_Tianxuan", "wait 1", "click EntryDetailsPopup/btn_details", "wait 1", "show");
                // m_Tianxuan opens the detail for the chosen cards' spell.
                Assert.Equal("In this season: the attack of every ally card of its race rises by 25 while the blessing lasts.", Session.Label(output, "EntryDetailsPopup/html_desc/text"));

                // The boss clears layer 2; its answer opens layer 3 (the result's breakthrough badge alone), which is entered.
                output = session.Send("click EntryDetailsPopup/bg", "wait 1", "click CrystalAbyssMapUI/stages1", "wait 1", "click CrystalAbyssBattleDetail/btn_battle", "wait 12",
                    "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // The only output line naming a CrystalAbyssResult icon is m_icons1, so just the
                // breakthrough badge is shown.
                Assert.Equal("CrystalAbyssResult/m_icons1", Assert.Single(output.Split('\n'), l => l.Contains("CrystalAbyssResult/m_icons")).Trim());
                // Error text may come up, but none of the session's errors may contain
                // "Exception".
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                // Confirming the result returns to the main abyss window, where layer 2 shows
                // complete.
                output = session.Send("click CrystalAbyssResult/btn_sure", "wait 2", "show");
                Assert.Contains("CrystalAbyssMain/m_LayerTempGrid/Level2/m_spriteComplete", output);
                // Layer 3 loses its lock sprite after the boss win, so it can be entered next.
                Assert.DoesNotContain("CrystalAbyssMain/m_LayerTempGrid/Level3/m_spriteSuo", output);
                // One Send enters layer 3, fights stage 0, closes the two change boxes and takes
                // the third blessing. Only the final show is checked.
                output = session.Send("click CrystalAbyssMain/m_LayerTempGrid/Level3", "click CrystalAbyssMain/btn_EnterAbyssConsume", "wait 2", "click CrystalAbyssMapUI/stages0", "wait 1",
                    "click CrystalAbyssBattleDetail/btn_battle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click CrystalAbyssEnvironmentalChanges/btn_close",
                    "click CrystalAbyssEnvironmentalChanges/btn_close", "wait 1", "click CrystalAbyssBlessing/Items2", "click CrystalAbyssBlessing/btn_select", "wait 1", "show");
                // The map's title now names layer 3.
                Assert.Equal("Layer 3", Session.Label(output, "CrystalAbyssMapUI/m_AbyssName"));
                Assert.Equal("Starfall I", Session.Label(output, "CrystalAbyssMapUI/m_objAdditionGird/m_objAdditionObjPrefab(Clone)/m_entryName"));

                // Giving up goes through a confirm box. Only its sure button sends closeInstance.
                output = session.Send("click CrystalAbyssMapUI/btn_give_up", "wait 1", "click CrystalAbyssGiveUp_MsgBox/btn_sure", "wait 2", "show");
                Assert.Contains("closeInstance", session.Ops);
                // Giving up ends on the result window.
                Assert.Equal("CrystalAbyssResult", Session.TopWindow(output));
                // The result window's retreat loss label reads 20.
                Assert.Equal("20", Session.Label(output, "CrystalAbyssResult/m_retreatLoss"));
                // The diary: the blessings taken are discovered, Keen Edge I (offered, not taken) is not.
                output = session.Send("click CrystalAbyssResult/btn_sure", "wait 2", "click CrystalAbyssMain/btn_diary", "wait 1", "click CrystalAbyssDiary/btn_blessing", "wait 1", "show");
                // Row 000's first item is still hidden as not discovered.
                Assert.Equal("Not discovered", Session.Label(output, "CrystalAbyssDiary/m_BlessingBonusContent/m_CycleBlessing/m_objGrids/000/items0/m_entryName"));
                Assert.Equal("Starfall I", Session.Label(output, "CrystalAbyssDiary/m_BlessingBonusContent/m_CycleBlessing/m_objGrids/000/items2/m_entryName"));
                // Two blessings were taken in the run, Keen Edge II and Starfall I, against six in
                // the diary.
                Assert.Equal("Discovered: 2/6", Session.Label(output, "CrystalAbyssDiary/m_Discovered_Text"));
                // The diary is left open. Closing the session ends the test from any window.
                session.Close();
            }
        }

        /// <summary>
        /// Buying energy while the pray stones last, and the refusal once they run short.
        /// </summary>
        [Fact]
        public void CrystalAbyssEnergyIsBoughtForPrayStonesUntilTheyRunShort()
        {
            // Energy at 200 pray stones a buy: the player's 300 pay for one.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "abyss", "api", "getAbyss.json"),
                File.ReadAllText(Path.Combine(data, "abyss", "api", "getAbyss.json")).Replace("\"next_energy_cost\": 20,", "\"next_energy_cost\": 200,"))))
            {
                // The add button opens a confirm box. The first show captures the box's text
                // before its sure button is clicked, and the second show the result.
                string output = session.Send("click MainInterface/btn_crystal_abyss", "wait 2", "click CrystalAbyssAbnormalEntry/btn_close", "wait 1", "click CrystalAbyssMain/btn_add_brawn", "wait 1", "show",
                    "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                // The price comes from next_energy_cost, which the callback raised to 200 with a
                // Replace that needs the exact text, trailing comma included.
                Assert.Equal("Buy 30 energy for 200 pray stones?", Session.Label(output, "AgreeCancelRechargeBoxPrefab/m_pobjLabel"));
                // The energy reads 90 of 100 after the 30 bought.
                Assert.Equal("90/100", Session.Label(output, "CrystalAbyssMain/m_brawnNum"));
                // Worked: 300 pray stones − 200 = 100 left on the main interface.
                Assert.Equal("100", Session.Label(output, "MainInterface/m_pobjInoriStoneLabel"));
                // A second buy goes through the same box. With 100 held against a price of 200, it
                // has to be refused.
                output = session.Send("click CrystalAbyssMain/btn_add_brawn", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                // The refusal is the client's text in the alpha box.
                Assert.Equal("Not enough pray stones.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The energy and the stones are both unchanged by the refused buy.
                Assert.Equal("90/100", Session.Label(output, "CrystalAbyssMain/m_brawnNum"));
                Assert.Equal("100", Session.Label(output, "MainInterface/m_pobjInoriStoneLabel"));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// The notice above level 60, the season's end and its reward, the adventure chart, the
        /// diary and the crystal shop.
        /// </summary>
        [Fact]
        public void CrystalAbyssSeasonAwardChartDiaryAndShop()
        {
            // Nothing is opened yet. The level and the stored preferences must be set before Open
            // so they are in place when the client starts.
            using (Session session = new Session())
            {
                // Above level 60 the main interface shows the abyss's notice (getBanner); it leads into the abyss.
                session.Server.SetLevel("alice", 61);
                // A "not for 7 days" tick whose day was yesterday: the notice shows again.
                System.DateTime day = System.DateTime.Now.AddDays(-1);
                // The persistent folder may not exist for a new session folder. CreateDirectory
                // makes it and does nothing if it is already there.
                Directory.CreateDirectory(Path.Combine(session.Folder, "persistent"));
                // Year, month and day are joined as plain integers with no padding, so a one-digit
                // month or day adds only one character. The tick holds yesterday's day rather than
                // today's, so the test expects the notice to come up.
                File.WriteAllText(Path.Combine(session.Folder, "persistent", "PlayerPrefs.json"), "{\"Strings\": {\"AbyssNotice\": \"10002" + day.Year + day.Month + day.Day + "\"}}");
                // Open comes after the level and the prefs file are in place.
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick, new[] { "show" }));
                // With level 61, the login script alone brings the notice to the front.
                Assert.Equal("CrystalAbyssNotice", Session.TopWindow(output));
                Assert.Equal("Ranks 1~10 get the abyss card.", Session.Label(output, "CrystalAbyssNotice/m_description"));
                Assert.Equal("Sky Paladin", Session.Label(output, "CrystalAbyssNotice/ultimate_name"));
                // The item grid's clone shows this card name, read as a raw output line.
                Assert.Contains("CrystalAbyssNotice/item_grid/item_prefab(Clone)/card_name: label \"Enhancement Stone\"", output);
                // The season is ended on the server while the notice is open, so the enter click
                // below meets the finished season.
                session.Server.EndAbyssSeason();
                output = session.Send("click CrystalAbyssNotice/btn_enter", "wait 2", "show");
                // Entering after the season ended shows the reward window instead of the main
                // abyss window.
                Assert.Equal("CrystalAbyssReceiveReward", Session.TopWindow(output));
                Assert.Equal("The season is over: level 3, Realm One, rank 7.", Session.Label(output, "CrystalAbyssReceiveReward/m_tips"));
                // The reward window's award template stays hidden.
                Assert.DoesNotContain("CrystalAbyssReceiveReward/m_awardPrefab", output);

                // Receiving sends settlement. The same Send then opens the billboard, so its
                // result and the chart can be checked together.
                output = session.Send("click CrystalAbyssReceiveReward/btn_receive", "wait 2", "click CrystalAbyssMain/btn_billboard", "wait 1", "show");
                Assert.Contains("settlement", session.Ops);
                // The main window's layer 3 title is read while the chart is open over it.
                Assert.Equal("Layer 3", Session.Label(output, "CrystalAbyssMain/m_LayerTempGrid/Level3/m_title"));
                // The chart lists Mira in a clone row. The next two asserts keep the row template
                // and the selection template hidden.
                Assert.Equal("Mira", Session.Label(output, "CrystalAbyssAdventureChart/m_gridList/m_prefabList(Clone)/m_name"));
                Assert.DoesNotContain("CrystalAbyssAdventureChart/m_prefabList", output);
                Assert.DoesNotContain("CrystalAbyssAdventureChart/m_SelectPrefab", output);

                // The chart is closed before the diary opens, so the diary's labels are the ones
                // read.
                output = session.Send("click CrystalAbyssAdventureChart/btn_close", "click CrystalAbyssMain/btn_diary", "wait 1", "show");
                // This session's diary has four items, none of them discovered yet.
                Assert.Equal("Discovered: 0/4", Session.Label(output, "CrystalAbyssDiary/m_Discovered_Text"));
                // The disturbance cycle's template stays hidden.
                Assert.DoesNotContain("m_CycleDisturbance/m_objPrefab", output);

                // One energy for 10 of the 40 crystals.
                output = session.Send("click CrystalAbyssDiary/btn_close", "click CrystalAbyssMain/btn_shop", "wait 2", "click CrystalAbyssShop/m_shopItemGrid/m_shopItemFour(Clone)/item0", "wait 1",
                    "click CrystalAbyssShopExchang_MsgBox/btn_add", "click CrystalAbyssShopExchang_MsgBox/btn_right", "wait 2", "show");
                // btn_add raises the exchange count to one before btn_right confirms it. The alpha
                // box then reports the items went to the bag.
                Assert.Equal("Done. The items are in your bag.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Worked: 40 crystals − 10 for one energy = 30.
                Assert.Equal("30", Session.Label(output, "CrystalAbyssShop/m_crystal"));
                Assert.DoesNotContain("CrystalAbyssShop/m_shopItemFour", output);
                // The item's own upper limit now reads Left: 4.
                Assert.Equal("Left: 4", Session.Label(output, "CrystalAbyssShop/m_shopItemGrid/m_shopItemFour(Clone)/item0/mLabUpLimit"));

                // The slider sets the count: half of the 4 left is 2, for 20 crystals.
                output = session.Send("click AlphaBoxPrefab", "click CrystalAbyssShop/m_shopItemGrid/m_shopItemFour(Clone)/item0", "wait 1",
                    "type CrystalAbyssShopExchang_MsgBox/m_ExchangeSlider 0.5", "wait 1", "show");
                // The slider's 0.5 of the 4 left gives an exchange of 2.
                Assert.Equal("Exchange 2", Session.Label(output, "CrystalAbyssShopExchang_MsgBox/m_labExchangeNum"));
                // Confirming exchanges both items, 20 crystals.
                output = session.Send("click CrystalAbyssShopExchang_MsgBox/btn_right", "wait 2", "show");
                // Worked: 30 − 2 × 10 = 10 crystals left.
                Assert.Equal("10", Session.Label(output, "CrystalAbyssShop/m_crystal"));
                // Worked: 4 − 2 = 2 left for this item.
                Assert.Equal("Left: 2", Session.Label(output, "CrystalAbyssShop/m_shopItemGrid/m_shopItemFour(Clone)/item0/mLabUpLimit"));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// An evil wave run from buying the ticket through recruiting, the card filters, the map's
        /// blocks and one fight with its awards.
        /// </summary>
        [Fact]
        public void EvilWaveRecruitsATeamAndFightsABlockOfTheMap()
        {
            // Each evil wave test plays the same ticket purchase at the start of its script.
            using (Session session = new Session())
            {
                session.Open();
                // Extending the card pool is chosen before btn_right. With 10 items needed and 5
                // held, the consume box shows the refusal.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2",
                        "click EvilWave/StartButtonObj", "wait 1", "click EvilWaveBuyOptionNew/btn_extend_card", "click EvilWaveBuyOptionNew/btn_right", "wait 1", "show" }));
                // Extending the card pool takes 10 items; the player holds 5: the code's own message.
                Assert.Equal("Not enough items. Go to the store to buy some!", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                // EnterSelect must not be sent after the refused extension.
                Assert.DoesNotContain("EnterSelect", session.Ops);

                // btn_left closes the consume box. Starting again without the extension lets
                // btn_right go on to the team recruitment window.
                output = session.Send("click PropConsumeBoxPrefab/btn_left", "click EvilWave/StartButtonObj", "wait 1", "click EvilWaveBuyOptionNew/btn_right", "wait 2", "show");
                Assert.Equal("TeamRecruitment", Session.TopWindow(output));
                // The first recruit slot's card is read by its label under the slot's clone.
                Assert.Equal("Iron Knight", Session.Label(output, "TeamRecruitment/m_animationCards0/CardMiddle(Clone)/label_name"));

                // Both recruit buttons are pressed, each followed by a wait, before the team is
                // opened.
                output = session.Send("click TeamRecruitment/SelectCardBtn0", "wait 2", "click TeamRecruitment/SelectCardBtn1", "wait 2",
                    "click TeamRecruitment/btn_selected", "wait 2", "show");
                // The team window lists the two recruited cards as 2/2.
                Assert.Equal("Your team", Session.Label(output, "EvilWaveSelectedCard/m_TitleLabel"));
                Assert.Equal("2/2", Session.Label(output, "EvilWaveSelectedCard/m_labelCount"));

                // The filters: 1 star and Kingdom leave the Iron Knight of the two; the order box opens with its orders named and closes.
                string[] second = { "wait 1", "drag SelectGroupBoxPrefab/panel/grid/m_objElement(Clone) 0 225", "wait 1", "click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#1", "wait 1" };
                // Script joins the pieces in order. The shared second array drags the filter list
                // by 225 and clicks the element with the #1 suffix, and it is used once for the
                // star filter and once for the race filter. The order box is opened last and left
                // open for the show.
                output = session.Send(LoginTests.Script(new[] { "click EvilWaveSelectedCard/btn_star" }, second, new[] { "click EvilWaveSelectedCard/btn_race" }, second,
                    new[] { "click EvilWaveSelectedCard/btn_order", "wait 1", "show" }));
                // Both filter labels read their chosen value.
                Assert.Equal("1 star", Session.Label(output, "EvilWaveSelectedCard/m_starlabel"));
                Assert.Equal("Kingdom", Session.Label(output, "EvilWaveSelectedCard/m_racelabel"));
                // After filtering, row 000 keeps only its first slot, and slot 1 is gone.
                Assert.Contains("EvilWaveSelectedCard/BigGrid/grid/000/m_objs0", output);
                Assert.DoesNotContain("EvilWaveSelectedCard/BigGrid/grid/000/m_objs1", output);
                // The order box is the message box in front. Its first order text must be in the
                // output.
                Assert.Equal("SelectGroupBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("\"Cost: high to low\"", output);

                // Each box is closed in turn. The recruitment's start button then opens the map.
                output = session.Send("click SelectGroupBoxPrefab/btn_close", "wait 1", "click EvilWaveSelectedCard/btn_close", "click TeamRecruitment/m_pobjRecruitmentCompleted/btn_start", "wait 2", "show");
                // The SelectCard form carries round 2, matching the two picks made.
                Assert.Equal("2", session.Form("SelectCard")["round"]);
                Assert.Equal("EvilWaveMap", Session.TopWindow(output));
                // tile_1_0 is titled Old Ruin on the map.
                Assert.Equal("Old Ruin", Session.Label(output, "EvilWaveMap/m_tileManager/tileRoot/tile_1_0/SmallTitle"));

                output = session.Send("click EvilWaveMap/m_tileManager/tileRoot/tile_1_0/building", "wait 2", "show");
                // The EnterBlock form's CoordinateX is 1 for tile_1_0, so the first number in the
                // tile name is x.
                Assert.Equal("1", session.Form("EnterBlock")["CoordinateX"]);
                Assert.Equal("A chest lies among the stones.", Session.Label(output, "EvilWaveSelectEvent/ExplainLabel"));
                // The first choice button is read as a raw output line.
                Assert.Contains("EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)/title: label \"Open the chest\"", output);

                // A recruit block: a card for 30 of the 100 tokens.
                output = session.Send("click EvilWaveSelectEvent/btn_close", "wait 1", "click EvilWaveMap/m_tileManager/tileRoot/tile_-1_0/building", "wait 2",
                    "click EvilWaveRecruitEvent/ContentGrid/ItemPrefab(Clone)/RecruitButton", "wait 2", "show");
                // The recruit block confirms the new card by name.
                Assert.Equal("Shield Captain joins your team.", Session.Label(output, "EvilWaveRecruitSuccess/CardName"));
                // Worked: 100 tokens − 30 for the card = 70.
                Assert.Equal("70", Session.Label(output, "EvilWaveRecruitEvent/tokenLabel"));

                // A combat block: no card put in yet is the code's own tip, then a recruited card fights.
                output = session.Send("click EvilWaveRecruitSuccess/btn_ok", "click EvilWaveRecruitEvent/btn_close", "wait 1", "click EvilWaveMap/m_tileManager/tileRoot/tile_0_1/building", "wait 2",
                    "click EvilWaveCombatEvents/btn_fight", "wait 1", "show");
                // The enemy side lists Ash Imp in its card grid before any own card is set.
                Assert.Equal("Ash Imp", Session.Label(output, "EvilWaveCombatEvents/Def_CardGrid/CardSocketPrefab(Clone)/CardSocketObj/EvilWaveCardHead(Clone)/label_name"));
                // Fighting with no card put in shows the client's tip and sends nothing.
                Assert.Equal("Put at least one card into the fight.", Session.Label(output, "AlphaBoxPrefab/info"));
                // No Fight op may be in the log yet.
                Assert.DoesNotContain("Fight", session.Ops);

                // A support card for 3 of the 5 items, chosen from two; the offer closed unchosen is opened again from the support state.
                output = session.Send("click AlphaBoxPrefab", "click EvilWaveCombatEvents/SupportBtn", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2",
                    "click EvilWaveSelectSupportCard/btn_close", "wait 1", "click EvilWaveCombatEvents/SupportBtnState2", "wait 1", "click EvilWaveSelectSupportCard/m_grid/00", "wait 2", "show");
                // The support grid's item 00 sends ChooseId 0, so here the choice index starts at
                // zero.
                Assert.Equal("0", session.Form("SelectAddCard")["ChooseId"]);
                // The chosen support card sits in the own card grid.
                Assert.Contains("EvilWaveCombatEvents/My_CardGrid/CardSocketPrefab(Clone)/CardSocketObj/EvilWaveCardHead(Clone)/label_name: label \"Grove Healer\"", output);
                // Worked: 5 items − 3 for the support card = 2.
                Assert.Equal("2", Session.Label(output, "EvilWaveCombatEvents/PropNumLabel"));

                // The team card is put in through the selected card box before the fight.
                output = session.Send("click EvilWaveCombatEvents/btn_select_cards", "wait 2", "click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs0",
                    "click EvilWaveSelectedCard/ConfirmButtonBg", "wait 1", "click EvilWaveCombatEvents/btn_fight", "wait 12", "show");
                // The Fight form's UserCards holds the one chosen card's id, "800".
                Assert.Equal("800", session.Form("Fight")["UserCards"]);
                // The fight's award item reads 200.
                Assert.Equal("200", Session.Label(output, "EvilWaveAward/itemContent/AwardItemPrefab(Clone)/m_lblAwardCount"));

                output = session.Send("click EvilWaveAward/btn_ok", "wait 1", "show");
                // After the award comes the trend box, with one rising line.
                Assert.Equal("Rising: The horde grows bolder.", Session.Label(output, "EvilWaveTrendValues/ContentGrid/ItemPrefab(Clone)"));

                output = session.Send("click EvilWaveTrendValues/btn_ok", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // Confirming the trend and the battle result returns to the map.
                Assert.Equal("EvilWaveMap", Session.TopWindow(output));
                // The map's integral label reads 50 after the fight.
                Assert.Equal("50", Session.Label(output, "EvilWaveMap/IntegralLabel"));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// A ruin explorers fight for points, and the mission choice and exchange after it.
        /// </summary>
        [Fact]
        public void RuinExplorersFightAMissionForItsPoints()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                session.Open();
                // One script logs in, opens the ruin explorers window and fights right away.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_secret_land", "wait 2", "click RuinExplorers/m_buttonBattle", "wait 12", "show" }));
                // The fight is for mission 1, the one chosen on entering.
                Assert.Equal("1", session.Form("Fight")["MissionId"]);
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                // The battle result box shows 10 points.
                Assert.Equal("10", Session.Label(output, "BattleResultBoxPrefab/m_pobjPoint_X"));

                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // After the result comes the bonus box.
                Assert.Equal("BonusShowBox", Session.TopMessageBox(output));
                // The window's point total reads 60.
                Assert.Equal("60", Session.Label(output, "RuinExplorers/m_labelPoint"));
                // The energy label reads 110/200.
                Assert.Equal("110/200", Session.Label(output, "RuinExplorers/m_labelEmergy"));

                // Mission 2 is open now and chosen; the player picks mission 1 again, and the exchange spends the points fights add.
                output = session.Send("click BonusShowBox", "wait 2", "click RuinExplorers/m_scriptContent/m_btns0", "wait 1", "click RuinExplorers/btn_exchange", "wait 1", "show");
                // m_btns0 sets mission 1 again through SetMission, although mission 2 was the
                // chosen one after the fight.
                Assert.Equal("1", session.Form("SetMission")["MissionId"]);
                // The current-select marker sits on the first mission button.
                Assert.Contains("RuinExplorers/m_scriptContent/m_btns0/m_objCurrentSelect", output);
                // The exchange window offers the same 60 points the main window showed.
                Assert.Equal("60", Session.Label(output, "ExplorersPointExchange/m_diamonds"));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// The evil wave rank and its awards, the adventures found, and the adventure effects held
        /// during a run.
        /// </summary>
        [Fact]
        public void EvilWaveRankAwardsAdventuresAndTheRunsAdventureEffects()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                session.Open();
                // The rank button is pressed before any ticket is bought, so no run is needed to
                // see the rank.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/btn_rank", "wait 1", "show" }));
                // Opening the rank sends RankAward.
                Assert.Contains("RankAward", session.Ops);
                Assert.Equal("12", Session.Label(output, "RankInterface/m_labelRank"));
                // Grid row 001 is the 2~20 bracket, with an award of 3000.
                Assert.Equal("2~20", Session.Label(output, "RankInterface/m_Cycle/m_objGrids/001/m_labelRankNum"));
                Assert.Equal("x 3000", Session.Label(output, "RankInterface/m_Cycle/m_objGrids/001/m_lblAwardCount"));

                output = session.Send("click RankInterface/btn_back", "click EvilWave/btn_adventure", "wait 1", "show");
                // The adventure button opens a message box, not a window.
                Assert.Equal("EvilWaveAdventureExperience", Session.TopMessageBox(output));
                Assert.Contains("EvilWaveAdventureExperience/chilParentGrid/childItemPrefab(Clone)/useTimeLabel: label \"Explored in 3 days\"", output);
                // Three adventures are counted as found.
                Assert.Equal("Adventures found: 3", Session.Label(output, "EvilWaveAdventureExperience/exploredCountLabel"));

                // The run's map lists the adventure effects the player holds.
                output = session.Send("click EvilWaveAdventureExperience/btn_close", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2",
                    "click EvilWave/StartButtonObj", "wait 1", "click EvilWaveBuyOptionNew/btn_right", "wait 2", "click TeamRecruitment/SelectCardBtn0", "wait 2",
                    "click TeamRecruitment/SelectCardBtn1", "wait 2", "click TeamRecruitment/m_pobjRecruitmentCompleted/btn_start", "wait 2",
                    "click EvilWaveMap/btn_adventure_effect", "wait 1", "show");
                // The run is started with the same steps as TheSelectEventOfTheMap up to the map,
                // then the effects box is opened. Its first row is read here.
                Assert.Equal("Lucky Find", Session.Label(output, "EvilWaveAdventureEffect/m_objGrids/000/title"));
                // The second row's stars use the sprite xingxing1_di.
                Assert.Contains("EvilWaveAdventureEffect/m_objGrids/001/stars: sprite xingxing1_di", output);
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// A select event's choice taken by a tap on its collider, its award, and the block's tip
        /// marker going away.
        /// </summary>
        [Fact]
        public void EvilWaveSelectEventChoiceTakenByThePointerGivesItsAward()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                session.Open();
                // The shared prefix leaves the select event of tile_1_0 open.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    TheSelectEventOfTheMap, new[] { "show" }));
                Assert.Equal("EvilWaveSelectEvent", Session.TopWindow(output));
                // While the event is open, tile_1_0 carries its tip sprite.
                Assert.Contains("EvilWaveMap/m_tileManager/tileRoot/tile_1_0/tipSprite", output);

                // The choice is taken by a press over its collider ("Open the chest", the first button).
                output = session.Send("tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)", "wait 2", "show");
                // A clone with no # suffix is the first button and sends ChooseId 1. Worked: the
                // #2 suffix below sends 3, so the suffix index plus one is the id sent.
                Assert.Equal("1", session.Form("BlockActions")["ChooseId"]);
                // The first award item reads 150.
                Assert.Contains("EvilWaveAward/itemContent/AwardItemPrefab(Clone)/m_lblAwardCount: label \"150\"", output);
                // The award template stays hidden.
                Assert.DoesNotContain("EvilWaveAward/AwardItemPrefab", output);

                // The chest's card, Marsh Lizard, shows its details.
                output = session.Send("click EvilWaveAward/itemContent/AwardItemPrefab(Clone)#1", "wait 1", "show");
                // The #1 award item, the second one, is the card, and it opens the card details
                // window.
                Assert.Equal("Marsh Lizard", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click EvilWaveAward/btn_ok", "wait 2", "show");
                // Closing the award returns to the map.
                Assert.Equal("EvilWaveMap", Session.TopWindow(output));
                // The tip sprite on tile_1_0 is gone after the choice.
                Assert.DoesNotContain("EvilWaveMap/m_tileManager/tileRoot/tile_1_0/tipSprite", output);
                // This Assert.Single overload needs exactly one BlockActions entry in Ops, so the
                // tap sent the choice once.
                Assert.Single(session.Ops, "BlockActions");
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>A ticket bought, the team recruited, the run's map and the select block tile_1_0 entered.</summary>
        static readonly string[] TheSelectEventOfTheMap = { "click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2",
            "click EvilWave/StartButtonObj", "wait 1", "click EvilWaveBuyOptionNew/btn_right", "wait 2", "click TeamRecruitment/SelectCardBtn0", "wait 2",
            "click TeamRecruitment/SelectCardBtn1", "wait 2", "click TeamRecruitment/m_pobjRecruitmentCompleted/btn_start", "wait 2",
            "click EvilWaveMap/m_tileManager/tileRoot/tile_1_0/building", "wait 2" };

        /// <summary>
        /// The select event's third choice, which goes on to the next map. Here every map is
        /// passed, so the clearance award comes up and the run resets.
        /// </summary>
        [Fact]
        public void EvilWaveSelectEventWayOnClearsTheMapsAndResetsTheRun()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                session.Open();
                // The shared prefix leaves the select event open. The #2 tap then takes the third
                // choice.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    TheSelectEventOfTheMap, new[] { "tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)#2", "wait 2", "show" }));
                // The third choice leads on to the next map; all maps are passed: the clearance award.
                Assert.Equal("3", session.Form("BlockActions")["ChooseId"]);
                // With every map passed, the clearance box is in front.
                Assert.Equal("EvilWaveClearance", Session.TopMessageBox(output));
                // The first clearance award reads 300.
                Assert.Contains("EvilWaveClearance/itemContent/AwardItemPrefab(Clone)/m_lblAwardCount: label \"300\"", output);

                output = session.Send("click EvilWaveClearance/itemContent/AwardItemPrefab(Clone)#1", "wait 1", "show");
                // The clearance's second award item is Shield Captain's card.
                Assert.Equal("Shield Captain", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click EvilWaveClearance/btn_ok", "wait 2", "show");
                // Confirming the clearance sends Reset exactly once.
                Assert.Single(session.Ops, "Reset");
                // After the reset, the evil wave window is in front.
                Assert.Equal("EvilWave", Session.TopWindow(output));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// The select event's meditation: a free try, then cancelling it, then a paid try with the
        /// tick set.
        /// </summary>
        [Fact]
        public void EvilWaveSelectEventMeditationChangesACardsSkill()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                session.Open();
                // The #3 tap takes the fourth choice, which opens the team box. The second slot's
                // details icon is then clicked.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    TheSelectEventOfTheMap, new[] { "tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)#3", "wait 2", "click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs1/m_Details", "wait 1", "show" }));
                // A slot's details icon (the second card's, Shield Captain) sits in its slot: the empty ones have none.
                Assert.Equal("Shield Captain", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // No m_Details sits directly under row 000, only inside a filled slot.
                Assert.DoesNotContain("EvilWaveSelectedCard/SmallGrid/grid/000/m_Details", output);

                // The first slot, Iron Knight, is picked and confirmed, which sends WashCardSkill.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs0", "click EvilWaveSelectedCard/ConfirmButtonBg", "wait 2", "show");
                // The fourth choice meditates: the team's first card (Iron Knight) washes its skill Guard I into Mend I.
                Assert.Equal("800", session.Form("WashCardSkill")["UserCardId"]);
                // StrengByProp is 0 because the meditation tick was not set.
                Assert.Equal("0", session.Form("WashCardSkill")["StrengByProp"]);
                // The meditation window shows the skill before and after.
                Assert.Equal("EvilWaveSkillMeditate", Session.TopWindow(output));
                Assert.Equal("Guard I", Session.Label(output, "EvilWaveSkillMeditate/OldSkillName"));
                Assert.Equal("Mend I", Session.Label(output, "EvilWaveSkillMeditate/NewSkillName"));

                // Cancel washes the old skill back and returns to the select event.
                output = session.Send("click EvilWaveSkillMeditate/btn_cancel", "wait 2", "show");
                // Cancel sends WashCardSkill again, with OldCardSkill holding "101".
                Assert.Equal("101", session.Form("WashCardSkill")["OldCardSkill"]);
                Assert.Equal("EvilWaveSelectEvent", Session.TopWindow(output));
                // The free meditation left the 5 items untouched.
                Assert.Equal("5", Session.Label(output, "EvilWaveSelectEvent/PropNumLabel"));

                // Ticked, the meditation is paid with 2 of the 5 items (the first tick shows what it costs).
                output = session.Send("tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)#3", "wait 2", "click EvilWaveSelectedCard/m_pobjMindfulMeditation/m_MeditationBtn", "wait 1", "show");
                // The first press of the meditation button opens the cost box before the tick is
                // set.
                Assert.Equal("Meditation costs 2 items.", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                // The tick sprite is shown while the cost box is still open.
                Assert.Contains("EvilWaveSelectedCard/m_pobjMindfulMeditation/m_sprTick", output);
                // The cost is accepted, then the first card is picked and confirmed.
                output = session.Send("click PropConsumeBoxPrefab/btn_right", "click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs0", "click EvilWaveSelectedCard/ConfirmButtonBg", "wait 2", "show");
                // With the tick set, StrengByProp is 1.
                Assert.Equal("1", session.Form("WashCardSkill")["StrengByProp"]);
                // Worked: 5 items − 2 for the meditation = 3.
                Assert.Equal("3", Session.Label(output, "EvilWaveSelectEvent/PropNumLabel"));
                // Each test closes its own session.
                session.Close();
            }
        }

        /// <summary>
        /// A card tired by a fight is revived through the select event's fifth choice, and
        /// afterwards the revive list is empty.
        /// </summary>
        [Fact]
        public void EvilWaveSelectEventRevivesACardTiredByAFight()
        {
            // Starts a new session for the player.
            using (Session session = new Session())
            {
                // One script fights the combat block with the first team card, then returns to the
                // select block and takes the #4 choice. The fight must come first so that a tired
                // card exists.
                session.Open();
                // The team's first card fights the combat block and is tired; then back to the select block.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick, TheSelectEventOfTheMap, new[] { "click EvilWaveSelectEvent/btn_close", "wait 1",
                    "click EvilWaveMap/m_tileManager/tileRoot/tile_0_1/building", "wait 2", "click EvilWaveCombatEvents/btn_select_cards", "wait 2",
                    "click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs0", "click EvilWaveSelectedCard/ConfirmButtonBg", "wait 1", "click EvilWaveCombatEvents/btn_fight", "wait 12",
                    "click EvilWaveAward/btn_ok", "wait 1", "click EvilWaveTrendValues/btn_ok", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click EvilWaveMap/m_tileManager/tileRoot/tile_1_0/building", "wait 2", "tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)#4", "wait 2", "show" }));
                // The fifth choice revives a tired card (10 tokens): the box lists the one tired card.
                Assert.Equal("1/1", Session.Label(output, "EvilWaveSelectedCard/m_labelCount"));

                // The one tired card is picked and confirmed, which sends ChangeUserCardStatus.
                output = session.Send("click EvilWaveSelectedCard/SmallGrid/grid/000/m_objs0", "click EvilWaveSelectedCard/ConfirmButtonBg", "wait 2", "show");
                // The revived card's id must equal the one sent in the Fight form, tying the
                // revive to the card that fought.
                Assert.Equal(session.Form("Fight")["UserCards"], session.Form("ChangeUserCardStatus")["UserCardId"]);
                // The revive tip is the message box in front.
                Assert.Equal("RevertTipBox", Session.TopMessageBox(output));
                // Worked: 100 tokens − 10 for the revive = 90.
                Assert.Equal("90", Session.Label(output, "EvilWaveSelectEvent/TokenLabel"));

                // The tip closes on a tap; the card lives again, so the box has no tired card left.
                output = session.Send("click RevertTipBox", "wait 1", "tap EvilWaveSelectEvent/ButtonsGrid/EventButton(Clone)#4", "wait 2", "show");
                // Reopening the choice lists no tired card, 0/0.
                Assert.Equal("0/0", Session.Label(output, "EvilWaveSelectedCard/m_labelCount"));
                // Only the one revive was sent. Opening the box again sends nothing.
                Assert.Single(session.Ops, "ChangeUserCardStatus");
                // Each test closes its own session.
                session.Close();
            }
        }
        /// <summary>
        /// The evil wave guide: turning its pages both ways and finishing it, which the server
        /// keeps.
        /// </summary>
        [Fact]
        public void EvilWaveGuideTurnsItsPagesAndFinishingItIsKept()
        {
            // A player who has not seen the evil wave's guide yet.
            using (Session session = BattleTests.Start(data =>
            {
                // NoviceGuide is set from "1" to "0" in EnterGame.json, so the start button opens
                // the guide. The Replace needs the exact text, spacing included.
                string game = System.IO.Path.Combine(data, "evilWave", "EnterGame.json");
                // The file is written back in place before the session reads it.
                System.IO.File.WriteAllText(game, System.IO.File.ReadAllText(game).Replace("\"NoviceGuide\": \"1\"", "\"NoviceGuide\": \"0\""));
            }))
            {
                // The prefix is written as it stands, with its capital U, since every guide path
                // below is built from it.
                const string Guide = "EvilWaveGUide/";
                // The first start press opens the guide instead of the ticket check.
                string output = session.Send("click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/StartButtonObj", "wait 1", "show");
                Assert.Equal("EvilWaveGUide", Session.TopMessageBox(output));
                Assert.Equal("Lead your team over the evil wave's map: each block is a fight, a recruit or a choice.", Session.Label(output, Guide + "m_LabGuideTips"));
                // Next and then previous come back to the first page. Its tip text is checked
                // again.
                output = session.Send("click " + Guide + "m_TexNextStepState1", "click " + Guide + "m_TexPrevState1", "show");
                Assert.Equal("Lead your team over the evil wave's map: each block is a fight, a recruit or a choice.", Session.Label(output, Guide + "m_LabGuideTips"));
                // On the first page the previous button is hidden.
                Assert.DoesNotContain(Guide + "m_TexPrevState1", output);
                // Two next presses from the first page reach the last page.
                output = session.Send("click " + Guide + "m_TexNextStepState1", "click " + Guide + "m_TexNextStepState1", "show");
                Assert.Equal("Clear the map for its award, then go on to the next one.", Session.Label(output, Guide + "m_LabGuideTips"));
                // On the last page the next button's label reads Finish.
                Assert.Equal("Finish", Session.Label(output, Guide + "m_LabNextStep"));

                // Finishing is kept by the server: the start goes on to the ticket check.
                output = session.Send("click " + Guide + "m_TexNextStepState0", "wait 2", "click EvilWave/StartButtonObj", "wait 1", "show");
                // Finishing sends SetNoviceGuide with NoviceGuide 1.
                Assert.Equal("1", session.Form("SetNoviceGuide")["NoviceGuide"]);
                // The next start press goes on to the ticket check. No ticket was bought, so the
                // client's message comes up.
                Assert.Equal("You have no tickets left.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The guide must not open again after it was finished.
                Assert.DoesNotContain("EvilWaveGUide", output);
                // Each test closes its own session.
                session.Close();
            }
        }
    }
}
