/*
 * Drives the game client through scripted sessions and checks what it shows and what it sends to
 * the server. Each test gets a Session, either from Start or by building one itself. A test may
 * rewrite JSON files in the session's copy of the server data before the session opens. Once
 * logged in as a new player, the test sends lists of "click", "tap", "drag", "type", "wait" and
 * "show" commands. It reads the text dumped by each "show" with Session.Label, TopWindow and
 * TopMessageBox, and also checks the forms, ops, requests and error log the session records. State
 * carries over from one Send to the next within a session, so each script starts from the window
 * the previous one left open. The shared arrays OpenStage1 and WinStage1 are joined into longer
 * scripts, and LoginTests.Script does the joining.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each test owns its session in a using block, so the session is disposed when the test ends.
    /// The tests share only the two static readonly command arrays and the static helpers, which
    /// edit the data folder they are given.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Goes from the main interface through the world map to stage 1 of Map_1 and leaves
        /// StageUI open on that stage. It starts with MainInterface/btn_map, so it only works when
        /// the main interface is on top, as it is after login or after backing out of the deck
        /// window.
        /// </summary>
        static readonly string[] OpenStage1 =
        {
            "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2",
            "click MapUI/Map_1/m_pobjContent/1", "wait 2",
        };

        /// <summary>
        /// Starts the stage-1 fight from the open StageUI and waits 12 seconds for it to play out.
        /// It then confirms the result box and dismisses the BonusShowBox reward. Its first "show"
        /// captures the battleground, which is why the first test can check the fight's scene in
        /// the returned output. StageUI is still open at the end, so a test can fight the same
        /// stage again or close it.
        /// </summary>
        static readonly string[] WinStage1 =
        {
            "click StageUI/m_pobjButtonBattle", "wait 12", "show", "click BattleResultBoxPrefab/btn_sure", "wait 2",
            "click BonusShowBox", "wait 0.5", "show",
        };

        // A session whose server data a test changes first (editData gets the copy's folder).
        internal static Session Start(System.Action<string> editData = null)
        {
            // The session is created before Open, so its CopyData and Server can be used to
            // prepare the data first. With editData null, the session opens on the data as it
            // stands.
            Session session = new Session();
            if (editData != null)
            {
                // CopyData returns the folder of the copy. The edits land there, and the server is
                // pointed at that folder afterwards.
                string data = session.CopyData();
                editData(data);
                // DataRoot is switched before Open and before the login script, so every request
                // of the session, including the login ones, reads the edited files.
                session.Server.DataRoot = data;
            }
            session.Open();
            // Every test that uses Start begins as a newly registered player with consent given
            // and a nickname set, on the main interface.
            session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick));
            // The caller disposes the returned session through its using block.
            return session;
        }

        // A player who has cleared stages 1 to 7: map 2 is finished, so its maze (stage 13) and coop maze (stage 14) are open.
        static void ClearedToStage7(string data)
        {
            // Overwrites the whole GetUserMapStages.json with seven entries, with ids 1 to 4 under
            // MapStageId 1 and 5 to 7 under MapStageId 2. For example, i = 5 yields
            // {"MapStageDetailId": "5", "MapStageId": "2", "FinishedStage": "3",
            // "CounterAttackTime": "0"}. Entries are joined with ", " inside a data array, next to
            // status 1.
            File.WriteAllText(Path.Combine(data, "mapstage", "GetUserMapStages.json"), "{\"status\": 1, \"data\": [" + string.Join(", ", Enumerable.Range(1, 7).Select(i =>
                "{\"MapStageDetailId\": \"" + i + "\", \"MapStageId\": \"" + (i <= 4 ? 1 : 2) + "\", \"FinishedStage\": \"3\", \"CounterAttackTime\": \"0\"}")) + "]}");
        }

        [Fact]
        public void MapStageFightIsWonTheNextStageOpensAndTheClearedStageIsSwept()
        {
            using (Session session = Start())
            {
                // LoginTests.Script here only joins the two command arrays into one. Before the
                // fight, the map lists stage 1 alone, which is why stage 2's content entry is
                // absent.
                string output = session.Send(LoginTests.Script(OpenStage1, new[] { "show" }));
                Assert.Equal("1.Green Valley", Session.Label(output, "MapSelectorUI/world_map_1(Clone)/map1/mapName"));
                Assert.Equal("Valley Gate", Session.Label(output, "MapUI/Map_1/m_pobjContent/1/m_pobjName"));
                Assert.DoesNotContain("MapUI/Map_1/m_pobjContent/2", output);
                Assert.Equal("2", Session.Label(output, "StageUI/m_pobjPower"));

                // Form returns the fields the client posted for the named op. Here
                // EditUserMapStages carries stage 1's detail id, which ties the saved result to
                // the stage just fought.
                output = session.Send(WinStage1);
                Assert.Equal("1", session.Form("EditUserMapStages")["MapStageDetailId"]);
                // The fight's scene (FightScenes A, the forest) alone of the four backgrounds.
                Assert.Contains("BattleGround/m_Forest", output);
                Assert.DoesNotContain("BattleGround/m_Dungeon", output);
                Assert.DoesNotContain("BattleGround/m_Lava", output);
                Assert.DoesNotContain("BattleGround/m_Glacier", output);
                // After the win, StageUI is still on top. The map now lists stage 2, and the
                // notice announces it. Energy goes from the new player's 30 down to 28, a fall of
                // 2 that matches the stage's power label of "2" checked above.
                Assert.Equal("StageUI", Session.TopWindow(output));
                Assert.Equal("Old Bridge", Session.Label(output, "MapUI/Map_1/m_pobjContent/2/m_pobjName"));
                Assert.Equal("New stage unlocked: Old Bridge", Session.Label(output, "NoticeUI(Clone)/m_pobjNoticeLabel"));
                Assert.Equal("28/30", Session.Label(output, "MainInterface/label_energy"));
                Assert.Equal("5100", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                // The win's 10 exp reach the new player's NextExp: level 2, whose exp steps are 10 to 30.
                output = session.Send("wait 2.5", "show");
                Assert.Equal("Congratulations, you reached level 2!", Session.Label(output, "NoticeUI(Clone)/m_pobjNoticeLabel"));
                Assert.Equal("LV.2", Session.Label(output, "MainInterface/m_pobjLvLabel"));

                // StageUI is closed and reopened on stage 1 so that its explore button runs the
                // sweep, which the session records as the Explore op. The sweep costs the same 2
                // energy, taking it from 28 to 26.
                output = session.Send("click StageUI/btn_close", "wait 1", "click MapUI/Map_1/m_pobjContent/1", "wait 2",
                    "click StageUI/m_pobjButtonExplore", "wait 2", "show");
                Assert.Contains("Explore", session.Ops);
                Assert.Equal("X50", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Exp_Brief(Clone)/m_pobjLabelCoins"));
                Assert.Equal("26/30", Session.Label(output, "MainInterface/label_energy"));

                // The sweep's 5 exp: 15 of level 2's 10 to 30, 15 to go on the deck window's exp bar.
                output = session.Send("click BonusShowBox", "wait 0.5", "click StageUI/btn_close", "wait 1", "click MapUI/btn_back", "wait 1",
                    "click MapSelectorUI/btn_return", "wait 2", "click MainInterface/btn_cardgroup", "wait 2", "show");
                Assert.Equal("2", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabLevel"));
                Assert.Equal("15", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabExpNum"));
            }
        }

        [Fact]
        public void ARaceChangeWithNoTargetInTheRecordLetsTheFightPlayOnToItsResult()
        {
            // The stage's record with a race change (Opp 1024) that names no target first in round 1.
            using (Session session = Start(data =>
            {
                // The edit is a plain text insert into the stage record file, so the record's
                // remaining JSON stays byte for byte as it was.
                string record = Path.Combine(data, "mapstage", "EditUserMapStages.json");
                string text = File.ReadAllText(record);
                // IndexOf finds the first "Opps": [ in the file, and adding the marker's length
                // puts at just inside its opening bracket. Only that first array gets the new op,
                // and the op becomes the array's first entry.
                int at = text.IndexOf("\"Opps\": [") + "\"Opps\": [".Length;
                // The trailing ", " makes the inserted object precede the entries already in the
                // array. It relies on that array having at least one entry.
                File.WriteAllText(record, text.Insert(at, "{\"Opp\": 1024, \"UUID\": \"atk_1\", \"Value\": 3}, "));
            }))
            {
                // The wait of 14 seconds is longer than WinStage1's 12. The only check is that the
                // fight reaches its result box, which means the targetless op did not stop the
                // playback.
                string output = session.Send(LoginTests.Script(OpenStage1, new[] { "click StageUI/m_pobjButtonBattle", "wait 14", "show" }));
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
            }
        }

        [Fact]
        public void ALevelUpOpensTheRuneSlotWithItsEffectAndTheRuneSetThereIsCastInTheNextFight()
        {
            // A level 5 player 5 exp short of level 6, where the first rune slot opens.
            using (Session session = Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // Replace must match the exact text, spacing included, or the file stays at level
                // 1. The win's 10 exp take Exp from 145 to 155, which passes NextExp 150, so the
                // player reaches level 6.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"Level\": \"1\", \"Exp\": \"0\", \"PrevExp\": \"0\", \"NextExp\": \"10\"",
                    "\"Level\": \"5\", \"Exp\": \"145\", \"PrevExp\": \"100\", \"NextExp\": \"150\""));
            }))
            {
                session.Send(LoginTests.Script(OpenStage1, WinStage1));
                string output = session.Send("click StageUI/btn_close", "wait 1", "click MapUI/btn_back", "wait 1", "click MapSelectorUI/btn_return", "wait 2",
                    "click MainInterface/btn_cardgroup", "wait 2", "show");
                // The deck window reads level 6, and the first rune group element carries the
                // fx_ui_unclock effect for the newly opened slot.
                Assert.Equal("6", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabLevel"));
                Assert.Contains("CardGroup/m_UIRuneMain/m_UIRuneGroupElements0/fx_ui_unclock", output);

                // Spring Water (Property 2) into the slot: the stage's round 3 casts it, with its own skill, and the fight ends.
                output = session.Send("click CardGroup/btn_set_cards", "wait 2", "click CardsRunesSet/m_EidtorRunesdBtn", "wait 2",
                    "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_1", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 2");
                Assert.Equal("2002", session.Form("SetCardGroup")["Runes"]);
                // Because CardGroup/btn_back returns to the main interface, OpenStage1 can be sent
                // alone without the login commands. After 6 seconds the fight has reached the
                // rune's cast.
                output = session.Send(OpenStage1.Concat(new[] { "click StageUI/m_pobjButtonBattle", "wait 6", "show" }).ToArray());
                Assert.Contains("BattleGround/m_pobjFSEffectLocator/fx_rune_2", output);
                // Errors is joined with newlines so that one Contains searches every logged line.
                // The skill's text is found in this log even though it is not an exception.
                Assert.Contains("Spring Water I[321(1)]", string.Join("\n", session.Errors));
                // The further 8 seconds, 14 in all, let the fight end. No NullReferenceException
                // may be logged on the way.
                output = session.Send("wait 8", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));
            }
        }

        [Fact]
        public void AStageStrategyPlaysRoundByRoundToItsResultBoxAndClosesBack()
        {
            using (Session session = Start())
            {
                // The stage record button lists the stored strategies, and the first row's name
                // label is Rowan.
                string output = session.Send(LoginTests.Script(OpenStage1, new[] { "click StageUI/btn_record", "wait 2", "show" }));
                Assert.Contains("StageRecord/m_pobjGrid/ButtonStageRecord(Clone)/m_pobjName: label \"Rowan\"", output);

                // The second row replays its own strategy.
                output = session.Send("click StageRecord/m_pobjGrid/ButtonStageRecord(Clone)#1", "wait 4", "click BattleGround/Opponent/btn_contract", "show");
                Assert.Equal("BattleGround", Session.TopWindow(output));
                // A side's contract button opens the contract panel with that side's contract cards: six open slots, none here.
                Assert.Contains("BattleGround/m_contractPanel/cards5/m_objAdd", output);
                Assert.DoesNotContain("BattleGround/m_contractPanel/cards0/m_transCardParent/CardSmall(Clone)", output);
                // The replay shows the sides stored in the record (Lv.8 Wren against the stage
                // hero), not the newly registered player.
                Assert.Equal("Lv.8 Wren", Session.Label(output, "BattleGround/Myself/m_pobjLabelNickName"));
                Assert.Equal("Lv.2 Valley Gate", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                Assert.Equal("Forest Archer", Session.Label(output, "BattleGround/Myself/m_pobjWaitingList/atk_2/locatorCardObject/CardHead(Clone)/label_name"));
                // No message box is open while the replay and its contract panel are shown.
                Assert.Null(Session.TopMessageBox(output));
                // A solo fight: its controls under PVEControlPanel, no status mark or manual hint; the return button is the contract panel's.
                Assert.Contains("BattleGround/PVEControlPanel/m_pobjSpeedButton: [button]", output);
                Assert.DoesNotContain("m_pobjStatus", output);
                Assert.DoesNotContain("m_pobjManualHint", output);
                Assert.DoesNotContain("BattleGround/btn_return", output);

                // Closing the contract panel lets the replay run. Eight seconds later it is in
                // round 5, the opponent's def_1 is in the tomb, the opponent's HP reads 0, and the
                // result box shows the win mark.
                output = session.Send("click BattleGround/m_contractPanel/btn_return", "wait 8", "show");
                Assert.DoesNotContain("BattleGround/m_contractPanel", output);
                Assert.Equal("5", Session.Label(output, "BattleGround/RoundIndicator/m_pobjLabelRound"));
                Assert.Equal("230", Session.Label(output, "BattleGround/Myself/m_pobjBattleList/atk_1/locatorCardObject/CardSmall(Clone)/label_hp"));
                Assert.Contains("BattleGround/Opponent/m_pobjTomb/def_1", output);
                Assert.Equal("0", Session.Label(output, "BattleGround/Opponent/m_pobjLabelHP"));
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("BattleResultBoxPrefab/m_pobjWinMark", output);

                // Confirming the result returns to StageRecord, the list the replay was started
                // from, with no message box left open.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("StageRecord", Session.TopWindow(output));
                Assert.Null(Session.TopMessageBox(output));
            }
        }

        [Fact]
        public void AStageWithAStrongerHeroIsLostWithFailTipsAndOpensNothing()
        {
            // The deck in use without Iron Knight: the fight's own side is that deck, Forest Archer first.
            using (Session session = Start(data =>
            {
                // The deck file is edited as a JSON tree through System.Text.Json.Nodes, so the
                // layout of the file does not matter to the edit.
                string decks = Path.Combine(data, "card", "GetCardGroup.json");
                var groups = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(decks));
                // RemoveAt(0) drops the first card of the first group. UserCardIds must then be
                // rewritten to the two ids that are left, joined by "_" as the file stores them,
                // so that both fields describe the same deck.
                groups["data"]["Groups"][0]["Cards"].AsArray().RemoveAt(0);
                groups["data"]["Groups"][0]["UserCardIds"] = "1002_1003";
                File.WriteAllText(decks, groups.ToJsonString());
            }))
            {
                // The first win makes the player level 2: the stage's second level, its hero at level 4, is too strong.
                session.Send(LoginTests.Script(OpenStage1, WinStage1));
                // StageUI is still open after WinStage1, so the same stage is fought again
                // straight away. The first 2 seconds let the first win's aftermath finish.
                string output = session.Send("wait 2", "click StageUI/m_pobjButtonBattle", "wait 3", "show");
                // The regex accepts any Card prefab name under atk_1, and its parentheses are
                // escaped to match "(Clone)" literally. It checks that the fight's first own card
                // is Forest Archer from the edited deck.
                Assert.Matches("/atk_1/locatorCardObject/Card\\w+\\(Clone\\)/label_name: label \"Forest Archer\"", output);
                Assert.Equal("Lv.4 Valley Gate", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                output = session.Send("wait 7", "show");
                Assert.Contains("BattleResultBoxPrefab/m_pobjLoseMark", output);
                // The lose mark shows, and the result box gives 20 coins for the lost fight.
                Assert.Equal("20", Session.Label(output, "BattleResultBoxPrefab/m_pobjLabelCoins"));

                // The fail tips banner only appears once the result box's confirm button is
                // clicked.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Strengthen your cards or change your deck, then try again.", Session.Label(output, "BattleResultBoxPrefab/m_pobjFailTips/bannertips"));

                // A stage of one star fights from the map (StageUI goes back first): the map is shown again.
                output = session.Send("click BattleResultBoxPrefab/m_pobjFailTips/btn_next", "wait 2", "show");
                Assert.Equal("MapUI", Session.TopWindow(output));
                Assert.Null(Session.TopMessageBox(output));
                // Map_1 lists no stage 3. The first win opened stage 2, and the loss opened
                // nothing more.
                Assert.DoesNotContain("MapUI/Map_1/m_pobjContent/3", output);
            }
        }

        [Fact]
        public void FightRecordsListThePlayersOwnFightAndReplayIt()
        {
            using (Session session = Start())
            {
                string output = session.Send("click MainInterface/btn_fight_records", "wait 2", "show");
                Assert.Equal("Menu_FightRecords", Session.TopWindow(output));
                // The new player has no fight records, so the count label reads 0 and no row
                // 000000 exists.
                Assert.Equal("0", Session.Label(output, "Menu_FightRecords/m_objCnt"));
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000000", output);
                // The row template, which the code copies, stays hidden.
                Assert.DoesNotContain("/m_objFightRecord", output);

                // Leather Mail put on and forged once (J12), then two free battles (Orvin, then Sela after buying off the cool-down) and a rank battle (Milla).
                session.Send("click Menu_FightRecords/btn_back", "wait 1", "click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_fragment", "wait 2",
                    "click HeroEquip/m_sprSelectBtns1", "wait 1", "click SelectEquip/body/m_drgpanelItems/clip/m_gridItem/001", "click SelectEquip/m_btn_TiHuan", "wait 2",
                    "click HeroEquip/btn_duanzhao", "wait 1", "click HeroEquip/m_objDuanzhao/btn_select", "wait 1", "click SelectEquip/btn_fangju", "click SelectEquip/body/m_drgpanelItems/clip/m_gridItem/001",
                    "click SelectEquip/m_btn_XuanZeQueren_dz", "wait 1", "click HeroEquip/m_btnDuanzhao", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click AlphaBoxPrefab",
                    "click HeroEquip/btn_close", "wait 1", "click StrengthenMainInterface/btn_back", "wait 1", "click MainInterface/btn_arena", "wait 1", "click Arena/btn_free_battle", "wait 1",
                    "click FreeBattle/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 1",
                    "click FreeBattle/btn_buy_time", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1");
                // A side's head opens its hero's equipment (Sela wears Leather Mail; the player the Bronze Sword and the Leather Mail), btn_close
                // puts it away; a side's dead-card pile opens and closes its list of dead cards, which starts closed.
                string[] shows = session.Send("click FreeBattle/m_objGrids/001", "click FreeBattle/btn_fight", "wait 3", "click BattleGround/Opponent/m_pobjHeadImg", "wait 1", "show",
                    "click BattleGround/Opponent/m_EquipPanel/btn_close", "click BattleGround/Myself/m_pobjHeadImg", "wait 1", "show", "click BattleGround/Myself/m_EquipPanel/btn_close",
                    "wait 4.3", "show", "click BattleGround/Opponent/m_pobjTomb", "wait 0.5", "show", "click BattleGround/Opponent/m_pobjTomb", "wait 0.5", "show").Split("windows:");
                // Dump 1 comes after the opponent's head is clicked. Only the opponent's equipment
                // panel is open, with Leather Mail in its equips1 entry, and no finish button is
                // shown.
                Assert.Equal("[ffffff]Leather Mail", Session.Label(shows[1], "BattleGround/Opponent/m_EquipPanel/equips1/m_labelName"));
                Assert.DoesNotContain("BattleGround/Myself/m_EquipPanel", shows[1]);
                Assert.DoesNotContain("m_pobjFinishButton", shows[1]);
                // Dump 2 comes after the opponent's panel is closed and the player's head is
                // clicked. The opponent's panel is gone, and the player's panel lists both
                // equipped pieces.
                Assert.DoesNotContain("BattleGround/Opponent/m_EquipPanel", shows[2]);
                Assert.Equal("[f39760]Bronze Sword", Session.Label(shows[2], "BattleGround/Myself/m_EquipPanel/equips0/m_labelName"));
                Assert.Equal("[f39760]Leather Mail", Session.Label(shows[2], "BattleGround/Myself/m_EquipPanel/equips1/m_labelName"));
                // The level-2 hero's HP 120 has the pieces' forge progress on top: the Bronze Sword's 50 and the worn Leather Mail's 50 forged.
                Assert.Equal("HP:120[00ff00] +100", Session.Label(shows[2], "BattleGround/Myself/m_EquipPanel/m_pobjHP"));
                // The side's HP label reads 220, which is the hero's 120 plus the 100 shown in
                // green on the equipment panel.
                Assert.Equal("220", Session.Label(shows[2], "BattleGround/Myself/m_pobjLabelHP"));
                // Dump 3 comes after the player's panel is closed and 4.3 seconds pass. The
                // opponent's def_1 is in the tomb, but the tomb's card list is still closed.
                Assert.DoesNotContain("BattleGround/Myself/m_EquipPanel", shows[3]);
                Assert.Contains("BattleGround/Opponent/m_pobjTomb/def_1", shows[3]);
                Assert.DoesNotContain("m_pobjTombShow/m_pobjGrid/", shows[3]);
                // Dump 4 comes after the first click on the tomb, which opens the list with Ash
                // Imp in it. Dump 5 comes after the second click, which closes the list again, so
                // the tomb toggles it.
                Assert.Equal("Ash Imp", Session.Label(shows[4], "BattleGround/Opponent/m_pobjTombShow/m_pobjGrid/1/locatorCardObject/CardHead(Clone)/label_name"));
                Assert.DoesNotContain("m_pobjTombShow/m_pobjGrid/", shows[5]);
                // Finishes the free battle, moves to rank battle, buys an extra fight through the
                // recharge box, and fights the first listed opponent. This is the third recorded
                // fight.
                session.Send("wait 4", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click FreeBattle/btn_back", "wait 1",
                    "click Arena/btn_rank_battle", "wait 1", "click RankBattle/btn_add_count", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1",
                    "click RankBattle/m_objGrids/001", "click RankBattle/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click RankBattle/btn_back", "wait 1", "click Arena/btn_back", "wait 1");
                output = session.Send("click MainInterface/btn_fight_records", "wait 2", "show");
                // Records are listed newest first. The rank battle with Milla, fought last, is row
                // 000000, and Orvin's free battle, fought first, is row 000002.
                Assert.Equal("Milla", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_labelName"));
                Assert.Equal("Rank battle", Session.Label(output, "Menu_FightRecords/m_objGrids/000000/m_objRecordType"));
                Assert.Equal("Free battle", Session.Label(output, "Menu_FightRecords/m_objGrids/000001/m_objRecordType"));
                Assert.Equal("Orvin", Session.Label(output, "Menu_FightRecords/m_objGrids/000002/m_labelName"));
                Assert.Equal("100%", Session.Label(output, "Menu_FightRecords/m_objRate"));

                // The record type picker: "Free battle" lists the two free battles, "Rank battle" the rank battle alone, "All" all three.
                const string Box = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)";
                // After the first pick, row 000000 is hidden while 000001 and 000002 remain under
                // their old names. Filtering therefore hides rows and does not renumber them.
                output = session.Send("click Menu_FightRecords/btn_class", "wait 1", "drag " + Box + " 0 300", "wait 1", "click " + Box + "#1", "wait 1", "show");
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000000", output);
                Assert.Contains("Menu_FightRecords/m_objGrids/000001", output);
                Assert.Contains("Menu_FightRecords/m_objGrids/000002", output);
                output = session.Send("click Menu_FightRecords/btn_class", "wait 1", "drag " + Box + " 0 600", "wait 1", "click " + Box + "#2", "wait 1", "show");
                Assert.Contains("Menu_FightRecords/m_objGrids/000000", output);
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000001", output);
                Assert.DoesNotContain("Menu_FightRecords/m_objGrids/000002", output);
                // Reopening the picker shows its first row labelled All. Clicking that row with no
                // index restores every record row.
                output = session.Send("click Menu_FightRecords/btn_class", "wait 1", "show");
                Assert.Contains(Box + ": label \"All\"", output);
                output = session.Send("click " + Box, "wait 1", "show");
                Assert.Contains("Menu_FightRecords/m_objGrids/000002", output);
                Assert.Contains("Menu_FightRecords/m_objGrids/000000", output);

                // Row 000002 replays Orvin's fight. Requests.Last takes the latest GetFightBattle
                // request, so the BattleId checked is the one this replay asked for.
                output = session.Send("click Menu_FightRecords/m_objGrids/000002/btn_play", "wait 12", "show");
                Assert.Equal("1", session.Server.Requests.Last(r => r.Op == "GetFightBattle").Query["BattleId"]);
                Assert.Equal("Lv.2 Orvin", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));

                // Confirming the replay's result returns to Menu_FightRecords.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("Menu_FightRecords", Session.TopWindow(output));
            }
        }

        [Fact]
        public void AFightWithTooLittleEnergyGetsTheServersMessageAndTheBuyEnergyBox()
        {
            using (Session session = Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // Two chained Replace calls set energy to 1 and Cash to 10. Each one only takes
                // effect if its exact text is in the file. The later gem label confirms that Cash
                // is the gem count: 10 + 200 − 20 = 190.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"Energy\": \"30\"", "\"Energy\": \"1\"").Replace("\"Cash\": \"100\"", "\"Cash\": \"10\""));
            }))
            {
                // With 1 energy the fight is refused. StageUI stays on top, and the server's "Not
                // enough energy." text is shown in AlphaBoxPrefab.
                string output = session.Send(LoginTests.Script(OpenStage1, new[] { "click StageUI/m_pobjButtonBattle", "wait 2", "show" }));
                Assert.Equal("StageUI", Session.TopWindow(output));
                Assert.Equal("Not enough energy.", Session.Label(output, "AlphaBoxPrefab/info"));

                // Dismissing the message opens the buy-energy box, and energy is still 1/30.
                output = session.Send("click AlphaBoxPrefab", "wait 1", "show");
                Assert.Equal("AgreeCancelRechargeBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("1/30", Session.Label(output, "MainInterface/label_energy"));

                // 10 gems are too few for the 20 the box asks: refused, the energy stays.
                output = session.Send("click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("1/30", Session.Label(output, "MainInterface/label_energy"));

                // The welcome mail's 200 gems: the buy, still at 20, gives 60 energy and the fight starts.
                session.Send("click AlphaBoxPrefab", "click StageUI/btn_close", "click MapUI/btn_back", "click MapSelectorUI/btn_return", "click MainInterface/btn_mail", "wait 2",
                    "click Menu_Mail/m_objMailRecordList/m_objGrids/000", "wait 1", "click Menu_Mail/btn_back", "click Menu_Mail/btn_back", "wait 1");
                // Script is used only to join the stage commands with the fight attempt, which
                // once more leads to the buy-energy box.
                output = session.Send(LoginTests.Script(OpenStage1, new[] { "click StageUI/m_pobjButtonBattle", "wait 2", "click AlphaBoxPrefab", "wait 1", "show" }));
                Assert.Equal("Buy 60 energy for 20 gems?", Session.Label(output, "AgreeCancelRechargeBoxPrefab/m_pobjLabel"));
                output = session.Send("click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("190", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                // Energy is 1 + 60 = 61, above the 30 cap, and the label then wraps the number in
                // colour markup.
                Assert.Equal("[64f0ff]61[-]/30", Session.Label(output, "MainInterface/label_energy"));
                // With energy bought, the same battle button now starts the fight against the
                // stage hero.
                output = session.Send("click StageUI/m_pobjButtonBattle", "wait 2", "show");
                Assert.Equal("Lv.2 Valley Gate", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
            }
        }

        [Fact]
        public void TheMazeOfAClearedMapIsEnteredItsMonsterFoughtThenAutoMazeFightsTheRest()
        {
            using (Session session = Start(ClearedToStage7))
            {
                // Opens map 2 and its stage 13 and enters the maze, which starts on floor 1 of 3
                // with 0 of its 1 monster beaten and a chess piece item on the board.
                string output = session.Send("click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2",
                    "click MapUI/Map_2/m_pobjContent/13", "wait 2", "click MazeUI/m_pobjMazeButton", "wait 2", "show");
                Assert.Equal("MazeShow", Session.TopWindow(output));
                Assert.Equal("1/3", Session.Label(output, "MazeShow/m_pobjLabelFloor"));
                Assert.Equal("0/1", Session.Label(output, "MazeShow/m_pobjLabelMob"));
                Assert.Contains("MazeShow/m_pobjMaze/m_pobjItems/Item_chesspiece(Clone)/m_pobjSprite: sprite chess_piece_4", output);

                // Clicking brick_02 starts the fight, and the Battle form names ItemIndex 2. The
                // 12-second wait lets the fight reach its 50-coin result box.
                output = session.Send("click MazeShow/m_pobjMaze/m_pobjBricks/brick_02", "wait 12", "show");
                Assert.Equal("2", session.Form("Battle")["ItemIndex"]);
                Assert.Equal("Lv.8 Ash Maze Guard", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                Assert.Equal("50", Session.Label(output, "BattleResultBoxPrefab/m_pobjLabelCoins"));

                // Back in MazeShow after the win, the monster count is 1/1 and the chess piece
                // sprite is gone.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("MazeShow", Session.TopWindow(output));
                Assert.Equal("1/1", Session.Label(output, "MazeShow/m_pobjLabelMob"));
                Assert.DoesNotContain("sprite chess_piece_4", output);

                // Battle ops already recorded are counted first, so the later check measures only
                // the fights the auto maze adds. It needs at least 3, and more are allowed.
                int fights = session.Ops.Count(op => op == "Battle");
                output = session.Send("click MazeShow/btn_back", "wait 2", "click MazeUI/m_pobjAutoMazeButton", "wait 1",
                    "click AutoMazeInterface/m_pobjStartAttack", "wait 6", "show");
                Assert.True(session.Ops.Count(op => op == "Battle") >= fights + 3);
                // Row 0003 of the auto maze's battle list shows 50 coins, and the reward box
                // carries the title for a cleared maze.
                Assert.Equal("50", Session.Label(output, "AutoMazeInterface/m_pobjBattleList/0003/m_pobjCoins"));
                // The last floor's guard cleared the maze: its reward box (MazeCoinsExp) has its own title.
                Assert.Equal("Maze cleared! Your rewards:", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Exp_Brief(Clone)/m_pobjLabelTitle"));
            }
        }

        [Fact]
        public void TheMysticMazeListsItsSubMazesKeepsTheTowerClosedAndEntersAnUnclearedMaze()
        {
            using (Session session = Start())
            {
                string output = session.Send("click MainInterface/btn_mystic_maze", "wait 2", "show");
                Assert.Equal("MysticMazeUI", Session.TopWindow(output));
                // The mystic maze's sub-mazes sit in numbered containers. m_Mazes0 and m_Mazes6
                // hold Ash Maze and Star Maze, and the tower box shows the closed sprite.
                Assert.Equal("Ash Maze", Session.Label(output, "MysticMazeUI/m_Mazes0/mazeItem(Clone)/m_strlabelName"));
                Assert.Equal("Star Maze", Session.Label(output, "MysticMazeUI/m_Mazes6/mazeItem(Clone)/m_strlabelName"));
                Assert.Contains("MysticMazeUI/m_MyMaze/myMazeItem(Clone)/m_boxStatus: sprite big_close", output);

                // Clicking the closed tower gives only a message and opens no window.
                output = session.Send("click MysticMazeUI/m_MyMaze/myMazeItem(Clone)/m_box", "wait 1", "show");
                Assert.Equal("The tower opens once every maze below it is cleared.", Session.Label(output, "AlphaBoxPrefab/info"));

                // After the message is dismissed, the m_Mazes1 entry opens MazeUI for Frost Maze,
                // and the Show form carries MapStageId 3.
                output = session.Send("click AlphaBoxPrefab", "click MysticMazeUI/m_Mazes1/mazeItem(Clone)/m_box", "wait 2", "show");
                Assert.Equal("MazeUI", Session.TopWindow(output));
                Assert.Equal("Frost Maze", Session.Label(output, "MazeUI/m_pobjName"));
                Assert.Equal("3", session.Form("Show")["MapStageId"]);
            }
        }

        // A level 5 player who has cleared stages 1 to 3: map 1's boss stage 4 is open.
        static void Level5ClearedToStage3(string data)
        {
            // Overwrites the map stage file with three entries, all under MapStageId 1. For
            // example, i = 2 yields {"MapStageDetailId": "2", "MapStageId": "1", "FinishedStage":
            // "3", "CounterAttackTime": "0"}.
            File.WriteAllText(Path.Combine(data, "mapstage", "GetUserMapStages.json"), "{\"status\": 1, \"data\": [" + string.Join(", ", Enumerable.Range(1, 3).Select(i =>
                "{\"MapStageDetailId\": \"" + i + "\", \"MapStageId\": \"1\", \"FinishedStage\": \"3\", \"CounterAttackTime\": \"0\"}")) + "]}");
            string info = Path.Combine(data, "user", "GetUserinfo.json");
            // Only the "Level": "1", "Exp" text is replaced. The exp fields that follow keep their
            // values, unlike the edits in other tests that replace level and exp together.
            File.WriteAllText(info, File.ReadAllText(info).Replace("\"Level\": \"1\", \"Exp\"", "\"Level\": \"5\", \"Exp\""));
        }

        [Fact]
        public void WinningAMapsBossStageUnlocksTheNextMapOnTheWorldMap()
        {
            // A level 5 player who has cleared stages 1 to 3 fights map 1's boss stage 4.
            using (Session session = Start(Level5ClearedToStage3))
            {
                // Before the boss fight, the world map shows map 2 with its lock icon.
                string output = session.Send("click MainInterface/btn_map", "wait 2", "show");
                Assert.Contains("MapSelectorUI/world_map_1(Clone)/map2/content/icon_lock", output);

                // Fights stage 4 from map 1, confirms the result, and dismisses the reward. The 4
                // seconds after that let the world map's dump show map 2.
                output = session.Send("tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2", "click MapUI/Map_1/m_pobjContent/4", "wait 2",
                    "click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 4", "show");
                // The win sends AwardClear, and map 2 then shows its name and no lock icon.
                Assert.Contains("AwardClear", session.Ops);
                Assert.Equal("2.Ash Hills", Session.Label(output, "MapSelectorUI/world_map_1(Clone)/map2/mapName"));
                Assert.DoesNotContain("MapSelectorUI/world_map_1(Clone)/map2/content/icon_lock", output);
            }
        }

        [Fact]
        public void ABossStageWonOnTheMapTheDeckGuideOpenedEndsWithoutAThrow()
        {
            // The same player without the deck guide (2) done: the guide opens the map from the main interface, no map selector below it.
            using (Session session = Start(data =>
            {
                // Reuses the level-5 stage edit, then removes the "2": "17" entry together with
                // its trailing ", ". The text left around it then stays valid JSON.
                Level5ClearedToStage3(data);
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"2\": \"17\", ", ""));
            }))
            {
                // Repeat and SelectMany turn nine pairs into 18 commands, each click on
                // White_Dialog followed by 0.5 seconds. Two BonusShowBox dismissals come after
                // them.
                string output = session.Send(Enumerable.Repeat(new[] { "click White_Dialog", "wait 0.5" }, 9).SelectMany(c => c)
                    .Concat(new[] { "click BonusShowBox", "wait 1", "click BonusShowBox", "wait 1", "show" }).ToArray());
                // After the dialogs, MapUI is on top, and the dump contains no MapSelectorUI at
                // all.
                Assert.Equal("MapUI", Session.TopWindow(output));
                Assert.DoesNotContain("MapSelectorUI", output);

                // The guide's deck steps, then the boss stage in place of the stage the guide points at.
                string cards = "CardsRunesSet/loopPanel/m_parentCardLoop/";
                // In the deck steps, CardElement_4 is picked, then CardElement_0, and the deck is
                // saved. After leaving the deck window, stage 4 is clicked on the map that is
                // already open, and it is fought and won.
                output = session.Send("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click " + cards + "CardElement_4", "wait 1",
                    "click " + cards + "CardElement_0", "wait 1", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/4", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click BonusShowBox", "wait 3", "show");
                // The boss win still sends AwardClear, and no NullReferenceException is logged
                // even though no map selector lies under the map.
                Assert.Contains("AwardClear", session.Ops);
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));
            }
        }

        [Fact]
        public void TheOpenMysticTowerSellsTimeForGemsUntilTooFewAndItsStairsGuardLeadsUpAFloor()
        {
            // A player who has cleared every sub-maze ("0" to "1"): the tower is open for 10 more minutes.
            using (Session session = Start(data =>
            {
                string mystic = Path.Combine(data, "maze", "ShowMysticMaze.json");
                // The first Replace changes every "0" string in the file to "1", not just one
                // field. The second sets expire to 600 seconds, which is the 10 minutes the
                // comment above gives.
                File.WriteAllText(mystic, File.ReadAllText(mystic).Replace("\"0\"", "\"1\"").Replace("\"expire\": \"1\"", "\"expire\": \"600\""));
            }))
            {
                // With the tower open, btn_add goes straight to the buy-time box, and the open
                // sprite and the tower's effect are shown.
                string output = session.Send("click MainInterface/btn_mystic_maze", "wait 2", "click MysticMazeUI/btn_add", "wait 1", "show");
                Assert.Contains("MysticMazeUI/m_MyMaze/myMazeItem(Clone)/m_boxStatus: sprite big_open", output);
                Assert.Contains("MysticMazeUI/m_MyMaze/EF_ShenMiZhiTa01", output);
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));
                Assert.Equal("Buy 30 more minutes of the tower for 50 gems?", Session.Label(output, "AgreeCancelRechargeBoxPrefab/m_pobjLabel"));

                output = session.Send("click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Contains("BuyTime", session.Ops);
                // The tower has 10 + 30 = 40 minutes left. A few seconds pass before the dump, so
                // the mm:ss label starts with "39:5".
                Assert.StartsWith("39:5", Session.Label(output, "MysticMazeUI/m_labelT"));
                // Gems fall from 100 to 50 after the 50-gem buy, and the next buy is refused with
                // the server's "Not enough gems."
                Assert.Equal("50", Session.Label(output, "MainInterface/m_pobjGemLabel"));

                output = session.Send("click MysticMazeUI/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The tower box opens MazeShow as Mystic Tower, on floor 1 of 5.
                output = session.Send("click AlphaBoxPrefab", "click MysticMazeUI/m_MyMaze/myMazeItem(Clone)/m_box", "wait 2", "show");
                Assert.Equal("MazeShow", Session.TopWindow(output));
                Assert.Equal("Mystic Tower", Session.Label(output, "MazeShow/m_pobjName"));
                Assert.Equal("1/5", Session.Label(output, "MazeShow/m_pobjLabelFloor"));

                // Winning at brick_02 sends Battle with MapStageId 100 and MysticMazeInfo with
                // Layer 2, and the floor label moves to 2/5.
                output = session.Send("click MazeShow/m_pobjMaze/m_pobjBricks/brick_02", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("100", session.Form("Battle")["MapStageId"]);
                Assert.Equal("2", session.Form("MysticMazeInfo")["Layer"]);
                Assert.Equal("2/5", Session.Label(output, "MazeShow/m_pobjLabelFloor"));

                // Back in the mystic maze the tower's time left still counts down from its opening: the 40 minutes less the floor's fight.
                output = session.Send("click MazeShow/btn_back", "wait 2", "show");
                // The label is read as minutes and seconds and converted with minutes × 60 +
                // seconds. The range 2300 to 2385 is 38:20 to 39:45, that is, 40 minutes (2400
                // seconds) less between 15 and 100 seconds.
                string[] left = Session.Label(output, "MysticMazeUI/m_labelT").Split(':');
                Assert.InRange(int.Parse(left[0]) * 60 + int.Parse(left[1]), 2300, 2385);
            }
        }

        [Fact]
        public void TheCoopMazeOpensOnItsFirstPageWhenItsFourTowersFillOne()
        {
            using (Session session = Start(ClearedToStage7))
            {
                // Opens stage 14 of map 2, which shows CoopMazePortalInterface in place of a stage
                // window.
                string output = session.Send("click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2",
                    "click MapUI/Map_2/m_pobjContent/14", "wait 2", "show");
                Assert.Equal("CoopMazePortalInterface", Session.TopWindow(output));
                // One page: no arrow to page to another.
                Assert.DoesNotContain("CoopMazePortalInterface/m_pobjLeftBtn", output);
                Assert.DoesNotContain("CoopMazePortalInterface/m_pobjRightBtn", output);
                // Close is called directly inside the using block, and the block's dispose still
                // runs after it.
                session.Close();
            }
        }

        [Fact]
        public void TheCoopMazeOpensFromItsMapStageJoinsAnInviteThenAPartyClimbsTheTowerDiesRevivesAndClearsIt()
        {
            using (Session session = Start(ClearedToStage7))
            {
                string output = session.Send("click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2",
                    "click MapUI/Map_2/m_pobjContent/14", "wait 2", "show");
                // The portal list shows Portal 1's tower name, Portal 2's remaining count label,
                // and the opening times.
                Assert.Equal("Twin Tower", Session.Label(output, "CoopMazePortalInterface/Content/Grid/List/Portal 1/Contents/Name"));
                Assert.Equal("Clear the Twin Tower", Session.Label(output, "CoopMazePortalInterface/Content/Grid/List/Portal 2/Remains/Count"));
                Assert.Equal("10:00-14:00  18:00-23:00", Session.Label(output, "CoopMazePortalInterface/openTimes"));
                // Clicking Portal 1's contents opens CoopMazeHall. Its back button returns to the
                // portal list before the chat steps.
                output = session.Send("click CoopMazePortalInterface/Content/Grid/List/Portal 1/Contents", "wait 2", "show");
                Assert.Equal("CoopMazeHall", Session.TopWindow(output));
                session.Send("click CoopMazeHall/btn_back", "wait 1");

                // Bob's invite in world chat: its link opens the hall and joins his room.
                session.Send("click MainInterface/m_pobjChatHints", "wait 1", "click ChatUI(Clone)/m_pobjButtons1", "wait 1");
                // The server pushes an invite from user "20001" after the chat is open. The
                // following "wait 1" lets it arrive before its link is clicked.
                session.Server.CoopInvite("20001");
                // The link opens the hall in the inviter's room. The player, as Member 1, presses
                // the prepare button and then shows as Ready, with Bob listed as Captain in Member
                // 0.
                output = session.Send("wait 1", "click ChatUI(Clone)/m_pobjGrid/Message(Clone)/link1", "wait 2",
                    "click CoopMazeHall/Room/Members/Grid/Member 1/RightAnchor/ButtonPrepare", "wait 1", "show");
                Assert.Equal("CoopMazeHall", Session.TopWindow(output));
                Assert.Equal("Bob", Session.Label(output, "CoopMazeHall/Room/Members/Grid/Member 0/Name"));
                Assert.Equal("Captain", Session.Label(output, "CoopMazeHall/Room/Members/Grid/Member 0/RightAnchor/Status"));
                Assert.Equal("Ready", Session.Label(output, "CoopMazeHall/Room/Members/Grid/Member 1/RightAnchor/Status"));

                // Leaving the room takes a confirmation. The hall's party 0 then reads 1/3, and
                // the ranks window lists Carol first.
                output = session.Send("click CoopMazeHall/Room/RightButton/ButtonQuit", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1",
                    "click CoopMazeHall/BottomBar/ButtonRanks", "wait 1", "show");
                Assert.Equal("1/3", Session.Label(output, "CoopMazeHall/Hall/Parties/Grid/Party 0/RightAnchor/Label_Number"));
                Assert.Equal("Carol", Session.Label(output, "CoopMazeRankInterface/m_Cycle/m_objGrids/000/m_labelName01"));

                // The player's own party of one: the code asks before a party under 3 starts.
                output = session.Send("click CoopMazeRankInterface/btn_back", "wait 1", "click CoopMazeHall/Hall/RightButton/ButtonCreate", "wait 1",
                    "click CoopMazeCreateRoomMessageBox/btn_middle", "wait 1", "click CoopMazeHall/Room/RightButton/ButtonFight", "wait 1", "show");
                Assert.Equal("Captain", Session.Label(output, "CoopMazeHall/Room/Members/Grid/Member 0/RightAnchor/Status"));
                Assert.Equal("The party has fewer than 3 players. Start anyway?", Session.Label(output, "AgreeCancelBoxPrefab/info"));

                // After the start, a chat line is typed and sent, and the rules box is opened. The
                // boss count, the Tower Lord at g(18) and the chat bubble's text are all shown.
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 2", "click CoopMazeMain/btn_chat", "wait 1",
                    "type CoopMazeMain/objChatInput/inputText Hello team", "click CoopMazeMain/objChatInput/btnSubmit", "wait 1",
                    "click CoopMazeMain/btn_rules", "wait 1", "show");
                Assert.Equal("CoopMazeRulesBox", Session.TopMessageBox(output));
                Assert.Equal("1/1", Session.Label(output, "CoopMazeMain/labelBoss"));
                Assert.Equal("Tower Lord", Session.Label(output, "CoopMazeMain/Map/MapRoot/g(18)/Item(Clone)/Title/Name"));
                Assert.Equal("Hello team", Session.Label(output, "CoopMazeMain/Map/MapRoot/Item(Clone)/ChatBox/m_pobjText"));

                // A step left, then down into the tower lord: the first fight is lost and the hero dies.
                output = session.Send("click CoopMazeRulesBox/btn_close", "click CoopMazeMain/Map/MoveIndicator/Left", "wait 2",
                    "click CoopMazeMain/Map/MoveIndicator/Down", "wait 12", "show");
                Assert.Equal("Lv.12 Tower Lord", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 3", "show");
                // Move sends nseat 8, and Battle sends siteid 18, the same number as the g(18)
                // square that holds the Tower Lord.
                Assert.Equal("8", session.Form("Move")["nseat"]);
                Assert.Equal("18", session.Form("Battle")["siteid"]);
                Assert.Equal("Revive at the entrance for free, or here for 20 gems?", Session.Label(output, "CoopMazeReviveMessageBox/labelTitle"));

                // The revive box's middle button sends Revive with type 2. Moving down again
                // repeats the fight, which this time ends with the victory result box and a score
                // of 200.
                output = session.Send("click CoopMazeReviveMessageBox/btn_middle", "wait 2", "click CoopMazeMain/Map/MoveIndicator/Down", "wait 12",
                    "click BattleResultBoxPrefab/btn_sure", "wait 4", "show");
                Assert.Equal("2", session.Form("Revive")["type"]);
                Assert.Equal("CoopMazeResultBox", Session.TopMessageBox(output));
                Assert.Contains("CoopMazeResultBox/objPopVictory", output);
                Assert.Equal("200", Session.Label(output, "CoopMazeResultBox/labelScore"));

                // The result box returns to the hall, and the hall's back button returns to the
                // portal list, where Portal 1's remaining count reads 2.
                output = session.Send("click CoopMazeResultBox/btn_sure", "wait 2", "show");
                Assert.Equal("CoopMazeHall", Session.TopWindow(output));
                output = session.Send("click CoopMazeHall/btn_back", "wait 2", "show");
                Assert.Equal("2", Session.Label(output, "CoopMazePortalInterface/Content/Grid/List/Portal 1/Remains/Count"));
            }
        }

        [Fact]
        public void AStageWinToLevel3RaisesTheLeadershipSoTheFourthSlotsCardIsSaved()
        {
            // A level 2 player 10 exp short of level 3, where the deck's fourth card slot opens; level 2's row of the level table: leadership 12, hero HP 120.
            using (Session session = Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // Both Replace calls need their exact text. Exp 20 plus the win's 10 reaches
                // NextExp 30, so the player reaches level 3.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"Level\": \"1\", \"Exp\": \"0\", \"PrevExp\": \"0\", \"NextExp\": \"10\"",
                    "\"Level\": \"2\", \"Exp\": \"20\", \"PrevExp\": \"10\", \"NextExp\": \"30\"").Replace("\"LeaderShip\": \"10\", \"HP\": \"100\"", "\"LeaderShip\": \"12\", \"HP\": \"120\""));
            }))
            {
                // The stage's 10 exp: level 3, whose row gives leadership 14 and hero HP 140, shown on the deck window.
                session.Send(LoginTests.Script(OpenStage1, WinStage1));
                string output = session.Send("wait 2.5", "show");
                Assert.Equal("Congratulations, you reached level 3!", Session.Label(output, "NoticeUI(Clone)/m_pobjNoticeLabel"));
                output = session.Send("click StageUI/btn_close", "wait 1", "click MapUI/btn_back", "wait 1", "click MapSelectorUI/btn_return", "wait 2",
                    "click MainInterface/btn_cardgroup", "wait 2", "show");
                // The deck window shows the leadership and hero HP from level 3's row.
                Assert.Equal("14", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabCost"));
                Assert.Equal("140", Session.Label(output, "CardGroup/m_UICardUserInfo/m_uilabHP"));

                // The evolved Iron Knight (cost 3) into the fourth slot: 12 of 14, saved.
                output = session.Send("click CardGroup/btn_set_cards", "wait 2", "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_6", "show");
                Assert.Equal("14", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabAllCost"));
                Assert.Equal("12", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                output = session.Send("click CardsRunesSet/btn_save", "wait 2", "show");
                // The saved Cards field keeps the first three ids in order and appends the new
                // card's id at the end.
                Assert.Equal("1001_1002_1003_1000", session.Form("SetCardGroup")["Cards"]);
                Assert.Equal("CardGroup", Session.TopWindow(output));
                Assert.Null(Session.TopMessageBox(output));
                Assert.Equal("Iron Knight", Session.Label(output, "CardGroup/m_UICardMain/m_UICardGroupElements3/m_transCardParent/CardSmall(Clone)/label_name"));

                // The level-3 hero fights with its HP 140 and the worn Bronze Sword's 50, and the win's last hit still brings the stage's hero to 0.
                output = session.Send(LoginTests.Script(new[] { "click CardGroup/btn_back", "wait 2" }, OpenStage1, new[] { "click StageUI/m_pobjButtonBattle", "wait 2", "show" }));
                // Script joins the return to the main interface, the stage steps and the fight
                // start. The player's side starts the fight at 140 + 50 = 190 HP.
                Assert.Equal("190", Session.Label(output, "BattleGround/Myself/m_pobjLabelHP"));
            }
        }

        [Fact]
        public void HitsShowTheirNumbersAndAGaleBladeOrStoneSkinRuneGivesTheCardsOnTheFieldAttackOrAShield()
        {
            // A level 6 player: the first rune slot is open.
            using (Session session = new Session())
            {
                // Start is not used here, since the level is set through Server.SetLevel in place
                // of a data edit. The call comes before Open, as Start's edits do.
                session.Server.SetLevel("alice", 6);
                session.Open();
                session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick));
                // The runes and save arrays are reused around each change of rune. The card string
                // prefixes the paths of the player's first card on the field.
                string[] runes = { "click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click CardsRunesSet/m_EidtorRunesdBtn", "wait 2" };
                string[] save = { "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 2" };
                string card = "BattleGround/Myself/m_pobjBattleList/atk_1/";
                // Gale Blade I, cast in round 3 once Iron Knight is on the field: its attack 110 + 20.
                string output = session.Send(LoginTests.Script(runes, new[] { "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0" }, save, OpenStage1,
                    new[] { "click StageUI/m_pobjButtonBattle", "wait 7", "show" }));
                // After 7 seconds the rune's +20 float is shown over atk_1, its attack reads 110 +
                // 20 = 130, and the opponent's hero shows a hit of 60.
                Assert.Equal("+20", Session.Label(output, card + "fx_floatnumber_ATup/m_pobjLabel"));
                Assert.Equal("130", Session.Label(output, card + "locatorCardObject/CardSmall(Clone)/label_atk"));
                Assert.Equal("-60", Session.Label(output, "BattleGround/Opponent/Head/skillAnchorPoint/fx_floatnumber_damage/m_pobjLabel"));
                // Another 3.5 seconds show a hit of 100 on atk_1. After 4 more seconds, 14.5 in
                // all, the result box is up.
                output = session.Send("wait 3.5", "show");
                Assert.Equal("-100", Session.Label(output, card + "fx_floatnumber_damage/m_pobjLabel"));
                output = session.Send("wait 4", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));

                // Stone Skin I in its place: a shield of 30, which the card keeps.
                session.Send(LoginTests.Script(new[] { "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 0.5", "click StageUI/btn_close", "wait 1",
                    "click MapUI/btn_back", "wait 1", "click MapSelectorUI/btn_return", "wait 2" }, runes,
                    new[] { "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0", "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_2" }, save));
                Assert.Equal("2001", session.Form("SetCardGroup")["Runes"]);
                output = session.Send(LoginTests.Script(OpenStage1, new[] { "click StageUI/m_pobjButtonBattle", "wait 7", "show" }));
                // Stone Skin's +30 float shows over atk_1, and the card's shield label reads 30.
                Assert.Equal("+30", Session.Label(output, card + "fx_floatnumber_shield/m_pobjLabel"));
                Assert.Equal("30", Session.Label(output, card + "locatorCardObject/CardSmall(Clone)/shield/label_shield"));
                output = session.Send("wait 8", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));

                // Gale Blade again, in a free battle against Orvin: the rune casts once Iron Knight is on the field.
                session.Send(LoginTests.Script(new[] { "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 0.5",
                    "click MapUI/btn_back", "wait 1", "click MapSelectorUI/btn_return", "wait 2" }, runes,
                    new[] { "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_2", "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0" }, save));
                // The free battle's fight button is pressed without picking an opponent, and after
                // 7 seconds atk_1 again shows +20 and an attack of 130.
                output = session.Send("click MainInterface/btn_arena", "wait 1", "click Arena/btn_free_battle", "wait 1", "click FreeBattle/btn_fight", "wait 7", "show");
                Assert.Equal("+20", Session.Label(output, card + "fx_floatnumber_ATup/m_pobjLabel"));
                Assert.Equal("130", Session.Label(output, card + "locatorCardObject/CardSmall(Clone)/label_atk"));
                output = session.Send("wait 8", "show");
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                // No logged line may mention an exception or a float-number effect with no
                // receiver, across all three fights of the session.
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception") || e.Contains("no receiver! (fx_floatnumber"));
            }
        }
    }
}
