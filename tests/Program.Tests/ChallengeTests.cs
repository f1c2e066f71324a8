/*
 * End-to-end UI tests for the challenge modes (endless palace, ruin explorers, the DLC chapters,
 * evil wave and crystal abyss) drive a Session with scripted clicks and waits, then read the
 * result back from its "show" dump. Each test gets its session in one of two ways. Some create a
 * new Session and log in through LoginTests.Script with the consent, registration and nickname
 * steps. Others call BattleTests.Start with a callback that rewrites JSON files in the data folder
 * to force a case. Assertions read label text and the top window or message box from the dump, the
 * op names the client sent through session.Ops, and a sent request's fields through session.Form.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    public partial class ChallengeTests
    {
        /// <summary>
        /// Walks one endless palace run end to end in a single session, so each block depends on
        /// what the one before left behind: tickets, stage, rooms, coins and action points all
        /// carry over.
        /// </summary>
        [Fact]
        public void EndlessPalaceRunOpensAFloorAndARoomPaysItsAward()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The login steps and the palace clicks form one script. The ticket is bought
                // while the count already reads 3/3, so the purchase must be refused on the
                // client, which the missing BuyItem op below proves.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/btn_buy_ticket", "wait 1", "show" }));
                Assert.Equal("UIEndlessPalace", Session.TopWindow(output));
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));
                // The refusal shows in Palace_MsgBox, which the next Send has to close before it
                // can reach the start button.
                Assert.Equal("You already hold as many tickets as you can.", Session.Label(output, "Palace_MsgBox/mLabInfo"));
                Assert.DoesNotContain("BuyItem", session.Ops);
                // The room and holy-item templates stay hidden; only their copies show.
                Assert.DoesNotContain("UIEndlessPalace/mLevelPre", output);
                Assert.DoesNotContain("UIEndlessPalace/mShengwuChoosePre", output);
                Assert.DoesNotContain("UIEndlessPalace/mShengwuPre", output);

                // Starting the run needs TipWindow's confirmation. The count then drops from 3/3
                // to 2/3, and stage 1 appears with rooms built from clones of the hidden
                // templates.
                output = session.Send("click Palace_MsgBox/btn_close", "click UIEndlessPalace/mBtn_Start", "wait 1", "click TipWindow/btn_right", "wait 2", "show");
                Assert.Equal("2/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));
                Assert.Equal("1", Session.Label(output, "UIEndlessPalace/mLab_Stage"));
                // Only the keyword clone under mGird carries the name; the keyword template
                // directly under Level1 must not appear in the dump.
                Assert.Equal("Scorched Ground", Session.Label(output, "UIEndlessPalace/mLevelParents1/Level1/mGird/mKeywordPre(Clone)/mLabName"));
                Assert.DoesNotContain("UIEndlessPalace/mLevelParents1/Level1/mKeywordPre", output);

                // Two tickets bought on 2 of 3: the count stops at the most the player can hold.
                output = session.Send("click UIEndlessPalace/btn_buy_ticket", "wait 1", "click TipWindow/btn_right", "wait 1", "show");
                // This time the BuyItem request does go out, with buyType 9001 in its form. Even
                // so, the label stops at 3/3 instead of climbing past the maximum.
                Assert.Equal("9001", session.Form("BuyItem")["buyType"]);
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));

                // Entering room 1 sends NoCombat with the field written SenceId. It pays an x200
                // award shown in PalaceLevelAward, after which coins read 5200 and action power
                // 17/20.
                output = session.Send("click UIEndlessPalace/mLevelParents1/Level1/mCardIcon", "wait 1", "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 2", "show");
                Assert.Equal("102", session.Form("NoCombat")["SenceId"]);
                Assert.Equal("PalaceLevelAward", Session.TopMessageBox(output));
                Assert.Contains("PalaceLevelAward/mGird/mItemPre(Clone)/m_labCount: label \"x200\"", output);
                Assert.Equal("5200", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("17/20", Session.Label(output, "UIEndlessPalace/mLab_ActionPower"));

                // A room skipped leaves the floor; the palace opened again keeps the tickets, gems and action points.
                output = session.Send("click PalaceLevelAward/btn_ok", "click UIEndlessPalace/mLevelParents2/Level2/mSkipBtn", "wait 2", "click UIEndlessPalace/btn_close", "wait 1",
                    "click MainInterface/btn_infinite_palace", "wait 2", "show");
                // The Skip form's key is written senceId with a lowercase s, unlike NoCombat's
                // SenceId, and the lookup uses that exact spelling.
                Assert.Equal("103", session.Form("Skip")["senceId"]);
                Assert.DoesNotContain("UIEndlessPalace/mLevelParents2/Level2", output);
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));
                Assert.Equal("17/20", Session.Label(output, "UIEndlessPalace/mLab_ActionPower"));
                // Gems, tickets and action points are read after the palace window was closed and
                // opened again, so they have to come back unchanged.
                Assert.Equal("80", Session.Label(output, "MainInterface/m_pobjGemLabel"));

                // The floor's last room taken: floor 2 comes with its own rooms, its boss's room without a skip.
                output = session.Send("click UIEndlessPalace/mLevelParents0/Level0/mSkipBtn", "wait 2", "show");
                // Skipping room 0 (senceId 101) clears the floor's last room, which moves the
                // stage label from 1 to 2. Room 0 on the new floor shows Scorched Ground again.
                Assert.Equal("101", session.Form("Skip")["senceId"]);
                Assert.Equal("2", Session.Label(output, "UIEndlessPalace/mLab_Stage"));
                Assert.Equal("Scorched Ground", Session.Label(output, "UIEndlessPalace/mLevelParents0/Level0/mGird/mKeywordPre(Clone)/mLabName"));
                // On floor 2, rooms 0 and 1 have a skip button and room 2 has none; the boss room
                // is the one left without a skip.
                Assert.Contains("UIEndlessPalace/mLevelParents1/Level1/mSkipBtn: [button]", output);
                Assert.Contains("UIEndlessPalace/mLevelParents2/Level2/mCardIcon", output);
                Assert.DoesNotContain("UIEndlessPalace/mLevelParents2/Level2/mSkipBtn", output);

                // Giving the run up: asked first, then palace.php Reset; the floor and its rooms are gone, a new run can start.
                output = session.Send("click UIEndlessPalace/btn_reset", "wait 1", "show");
                Assert.Equal("Do you want to give up?", Session.Label(output, "TipWindow/mLabInfo"));
                output = session.Send("click TipWindow/btn_right", "wait 2", "show");
                // After Reset the stage reads 0, room 0 is gone and mBtn_Start is a button again,
                // so a new run can be started.
                Assert.Contains("Reset", session.Ops);
                Assert.Equal("0", Session.Label(output, "UIEndlessPalace/mLab_Stage"));
                Assert.DoesNotContain("UIEndlessPalace/mLevelParents0/Level0", output);
                Assert.Contains("UIEndlessPalace/mBtn_Start: [button]", output);

                // A rank row's head picture opens that row's player.
                output = session.Send("click UIEndlessPalace/btn_rank", "wait 1", "click PalaceRank/mList/m_objGrids/001/m_objHeaderTex", "wait 2", "show");
                Assert.Equal("Mira", Session.Label(output, "PalaceRank/mList/m_objGrids/000/m_labelName"));
                Assert.Equal("Lv.12 Milla", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                // The player's own part of the board, which is empty: the rows shown before are gone.
                string data = session.CopyData();
                File.WriteAllText(Path.Combine(data, "palace", "Rank.json"), "{\"status\": 1, \"data\": {\"Ranks\": []}}");
                session.Server.DataRoot = data;
                output = session.Send("click PlayerInfo/btn_close", "wait 1", "click PalaceRank/btn_my_rank", "wait 2", "show");
                // "My rank" asks from StartRank 1. With no rows returned, the earlier row 000 has
                // to be cleared from the grid rather than left standing.
                Assert.Equal("1", session.Form("Rank")["StartRank"]);
                Assert.DoesNotContain("PalaceRank/mList/m_objGrids/000", output);
                session.Close();
            }
        }

        /// <summary>
        /// RankAward answers with status 0 and a message. The request must still be sent, but
        /// PalaceRankAwards must not become the top window and no exception may be logged.
        /// </summary>
        [Fact]
        public void EndlessPalaceRankAwardsRefusedByTheServerGoBackWithoutAThrow()
        {
            // BattleTests.Start takes a callback that receives the data folder path; here it
            // writes the refusing RankAward.json into it.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "palace", "RankAward.json"),
                "{\"status\": 0, \"message\": \"The ranks are being settled.\"}")))
            {
                string output = session.Send("click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/btn_rank", "wait 1",
                    "click PalaceRank/btn_rank_award", "wait 2", "show");
                Assert.Contains("RankAward", session.Ops);
                Assert.NotEqual("PalaceRankAwards", Session.TopWindow(output));
                // Any Errors entry containing "Exception" fails the test, whatever the exception
                // type.
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                session.Close();
            }
        }

        /// <summary>
        /// Same shape as the rank-award case: a Store response with status 0 must leave no
        /// PalaceShop open, checked by the absence of its close button, and must log no exception.
        /// </summary>
        [Fact]
        public void EndlessPalaceShopRefusedByTheServerClosesWithoutAThrow()
        {
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "palace", "Store.json"),
                "{\"status\": 0, \"message\": \"The shop is closed today.\"}")))
            {
                string output = session.Send("click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/btn_shop", "wait 2", "show");
                Assert.Contains("Store", session.Ops);
                Assert.DoesNotContain("UIEndlessPalace/PalaceShop/btn_close", output);
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                session.Close();
            }
        }

        /// <summary>
        /// Ruin explorers in one session: energy buying, a theme's skills, mission 1's enemy, the
        /// strength additions, the point exchange, then the ranking and its awards.
        /// </summary>
        [Fact]
        public void RuinExplorersExchangePointsAndListRanksAndAwards()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The first energy purchase is confirmed and sends BuyEnergy. The second is
                // refused with the no-purchases message, and Assert.Single proves the refusal sent
                // nothing. The energy label reads 200/200, and SetMission was sent with MissionId
                // 1.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_secret_land", "wait 2", "click RuinExplorers/btn_buy_energy", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1",
                        "click RuinExplorers/btn_buy_energy", "wait 1", "show" }));
                Assert.Equal("RuinExplorers", Session.TopWindow(output));
                Assert.Equal("200/200", Session.Label(output, "RuinExplorers/m_labelEmergy"));
                Assert.Equal("1", session.Form("SetMission")["MissionId"]);
                Assert.Equal("No energy purchases are left today.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Single(session.Ops, op => op == "BuyEnergy");

                // A theme's skill page, closed; then mission 1's enemy and its card's details.
                output = session.Send("click AlphaBoxPrefab", "click RuinExplorers/m_tranThemeGrid/m_objTheme(Clone)#1", "wait 1", "show");
                Assert.Equal("Fireball I", Session.Label(output, "RuinExplorers/m_objDescription/m_labelSkillName0"));
                // The leading newline ties the check to a dump line that begins with the theme
                // template's path, so the clone paths under m_tranThemeGrid don't count.
                Assert.DoesNotContain("\nRuinExplorers/m_objTheme", output);
                // Every path in the enemy panel starts with this prefix, so the prefix alone is
                // enough to check later that the panel has closed.
                const string Enemy = "RuinExplorers/m_scriptContent/m_objEnemyDescription/";
                output = session.Send("click RuinExplorers/m_objDescription/btn_close", "click RuinExplorers/m_scriptContent/m_btns0/m_objBtnTitle", "wait 1",
                    "click " + Enemy + "enemySwpan/enemy(Clone)", "wait 1", "show");
                Assert.DoesNotContain("RuinExplorers/m_objDescription", output);
                // The enemy's reward label reads X10, and its card opens
                // CardRuneDetailsWindowPrefab with the name Iron Knight.
                Assert.Equal("X10", Session.Label(output, Enemy + "m_labelReward"));
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                // The strength addition: Shield Captain's skill, Rally, and its details.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + Enemy + "btn_close", "click RuinExplorers/btn_strength_addition", "wait 1",
                    "click ExplorersAddition/m_tranStrengthGrid/m_objAdditionItem(Clone)/m_btnSkillDetail", "wait 1", "show");
                // With the enemy panel closed before the strength page opened, no line of the dump
                // may contain its prefix.
                Assert.DoesNotContain(Enemy, output);
                // The addition row and its details page both show Rally, so the detail button
                // opens the skill of the row it sits on.
                Assert.Equal("Rally", Session.Label(output, "ExplorersAddition/m_tranStrengthGrid/m_objAdditionItem(Clone)/m_labelStregth"));
                Assert.Equal("Rally", Session.Label(output, "ExplorersAddition/m_objShowDetails/m_labelSkillName0"));

                // Buying the first exchange good sends Exchange with GoodsId 1, after which the
                // points label reads 20.
                output = session.Send("click ExplorersAddition/m_objShowDetails/btn_close", "click ExplorersAddition/btn_back", "wait 1", "click RuinExplorers/btn_exchange", "wait 1", "click ExplorersPointExchange/m_shopList/m_shopitemPrefab(Clone)/btn_buy", "wait 1", "show");
                Assert.Equal("1", session.Form("Exchange")["GoodsId"]);
                Assert.Equal("20", Session.Label(output, "ExplorersPointExchange/m_diamonds"));

                output = session.Send("click ExplorersPointExchange/btn_close", "wait 1", "click RuinExplorers/btn_ranking", "wait 1", "click ExplorersRanking/btn_award", "wait 1", "show");
                // The ranking shows Mira in row 000, and the award page's row 001 lists
                // Enhancement Stone.
                Assert.Equal("Mira", Session.Label(output, "ExplorersRanking/mList/m_objGrids/000/m_labelName"));
                Assert.Equal("Enhancement Stone", Session.Label(output, "ExplorersRankAward/m_Cycle/m_objGrids/001/m_strlabelType"));
                session.Close();
            }
        }

        [Fact]
        public void DreamWarWithNoSeasonMapSelectsItsFirstChapter()
        {
            // The server sends no season map ("Old" null): the first chapter is chosen, as with a closed season map.
            using (Session session = BattleTests.Start(data =>
            {
                // string.Replace changes nothing when its text isn't found, so this edit only
                // works while the file holds the Old object spelled exactly as written here,
                // spacing included.
                string path = Path.Combine(data, "seasonmapstagedlc", "GetMapDefault.json");
                File.WriteAllText(path, File.ReadAllText(path).Replace("{\"OpenStatus\": \"0\", \"MapId\": \"1000\", \"LeftTime\": \"0\", \"PointNoReceive\": \"False\"}", "null"));
            }))
            {
                string output = session.Send("click MainInterface/m_DLC_Btn_BG", "wait 2", "show");
                Assert.Equal("DreamWarDLC", Session.TopWindow(output));
                // The chapter page still opens as DreamWarDLC with its 4-day time left, and no
                // NullReferenceException is logged.
                Assert.Equal("4 days", Session.Label(output, "DreamWarDLC/m_ChapterGroup/m_LabelRankingAwardLeftTime"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));
                session.Close();
            }
        }

        [Fact]
        public void RuinExplorersExchangeListsAGoodWithoutARankLimitAndThePoints()
        {
            // The shop's good carries no rank limit ("limit"): the row counts it as none.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "SecretLand", "GetExchange.json"),
                "{\"status\": 1, \"data\": [{\"goodsId\": \"1\", \"times\": \"2\", \"point\": \"30\", \"AwardType\": \"10\", \"AwardValue\": \"2001\", \"AwardNum\": \"3\"}]}")))
            {
                string output = session.Send("click MainInterface/btn_secret_land", "wait 2", "click RuinExplorers/btn_exchange", "wait 1", "show");
                Assert.Equal("ExplorersPointExchange", Session.TopWindow(output));
                // The points read 50, and the row still gets its buy button, so the missing limit
                // doesn't drop the good from the list.
                Assert.Equal("50", Session.Label(output, "ExplorersPointExchange/m_diamonds"));
                Assert.Contains("ExplorersPointExchange/m_shopList/m_shopitemPrefab(Clone)/btn_buy", output);
                session.Close();
            }
        }

        [Fact]
        public void EndlessPalaceShopShowsARelicWithoutKeywords()
        {
            // The shop's relic, the Ember Crown, carries no keywords.
            using (Session session = BattleTests.Start(data =>
            {
                string file = Path.Combine(data, "palace", "GetAllHolyInfo.json");
                // Replace removes the KeyWords field together with the comma and space after it,
                // leaving the relic's other fields in place.
                File.WriteAllText(file, File.ReadAllText(file).Replace("\"KeyWords\": [\"2\"], ", ""));
            }))
            {
                // Its details: name and text, and no keyword rows (blank rows are hidden).
                string output = session.Send("click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/btn_shop", "wait 2",
                    "click UIEndlessPalace/PalaceShop/mGird/mItemPre(Clone)#2/m_uiHeaderTex", "wait 1", "show");
                // The "#2" clone's picture opens HolyInfo as a message box with the name Ember
                // Crown. The absence of any mLabkeys path means no keyword row is shown.
                Assert.Equal("HolyInfo", Session.TopMessageBox(output));
                Assert.Equal("Ember Crown", Session.Label(output, "HolyInfo/mLabName"));
                Assert.DoesNotContain("HolyInfo/mLabkeys", output);
                session.Close();
            }
        }

        /// <summary>
        /// A points award is taken, the list is reopened to show it isn't offered again, and then
        /// the hall of fame opens.
        /// </summary>
        [Fact]
        public void DreamWarChapterPaysAPointsAwardOnceAndShowsItsHallOfFame()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/m_DLC_Btn_BG", "wait 2", "click DreamWarDLC/m_ChapterGroup/m_Btn_IntegralAward", "wait 1",
                        "click PointsAwardDLC/m_gridList/m_prefabList(Clone)/m_obj_receive", "wait 2", "show" }));
                // The m_tabsprefab template must not appear, since only its copies belong in the
                // dump.
                Assert.Equal("4 days", Session.Label(output, "DreamWarDLC/m_ChapterGroup/m_LabelRankingAwardLeftTime"));
                Assert.DoesNotContain("DreamWarDLC/m_tabsprefab", output);
                // ReceivePointAward carries MapId 2001 and ReceivePoint 100. The award opens
                // SeasonReceiveAward, and coins read 5500 afterwards.
                Assert.Equal("2001", session.Form("ReceivePointAward")["MapId"]);
                Assert.Equal("100", session.Form("ReceivePointAward")["ReceivePoint"]);
                Assert.Equal("SeasonReceiveAward", Session.TopMessageBox(output));
                Assert.Equal("5500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                output = session.Send("click SeasonReceiveAward/btn_ok", "click PointsAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_IntegralAward", "wait 1", "show");
                // After the list is reopened, the receive button is absent from the row, so the
                // award just taken can't be claimed twice.
                Assert.DoesNotContain("PointsAwardDLC/m_gridList/m_prefabList(Clone)/m_obj_receive", output);

                output = session.Send("click PointsAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_Glory", "wait 1", "show");
                // The hall of fame's first entry, m_items0, is Mira.
                Assert.Equal("Mira", Session.Label(output, "GloryPeakDLC/m_objGloryPeakGroup/m_items0/m_name"));
                session.Close();
            }
        }

        /// <summary>
        /// The evil wave is entered with no ticket: the count label's text is "0/" and Start is
        /// refused with a message.
        /// </summary>
        [Fact]
        public void EvilWaveRefusesAStartWithoutTicketsAndSellsOne()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/StartButtonObj", "wait 1", "show" }));
                Assert.Equal("0/", Session.Label(output, "EvilWave/m_labCurrentNum"));
                Assert.Equal("You have no tickets left.", Session.Label(output, "AlphaBoxPrefab/info"));

                // After the message box is dismissed, btn_add and its confirmation send BuyTicket,
                // and the count label changes from "0/" to "1/".
                output = session.Send("click AlphaBoxPrefab", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Contains("BuyTicket", session.Ops);
                Assert.Equal("1/", Session.Label(output, "EvilWave/m_labCurrentNum"));
                session.Close();
            }
        }

        /// <summary>
        /// Integral is raised from 0 to 70 in GetMapInfo.json so the store has points to spend; the
        /// Replace only matches the exact spacing written here.
        /// </summary>
        [Fact]
        public void EvilWaveStoreSellsGoodsForTheMapsPoints()
        {
            using (Session session = BattleTests.Start(data =>
            {
                string map = Path.Combine(data, "evilWave", "GetMapInfo.json");
                File.WriteAllText(map, File.ReadAllText(map).Replace("\"Integral\": \"0\"", "\"Integral\": \"70\""));
            }))
            {
                string output = session.Send("click MainInterface/btn_evil_wave", "wait 2", "click EvilWave/btn_store", "wait 1",
                    "click EvilWaveStore/m_shopList/m_shopitemPrefab(Clone)#1/buy", "wait 2", "show");
                // The "#1" clone is goods 2. Buying it leaves 30 of the 70 points, so it cost 40.
                // The unsuffixed clone's award count reads x2.
                Assert.Equal("2", session.Form("BuyGoods")["GoodsId"]);
                Assert.Equal("30", Session.Label(output, "EvilWaveStore/m_labIntegral"));
                Assert.Contains("EvilWaveStore/m_shopList/m_shopitemPrefab(Clone)/m_lblAwardCount: label \"x2\"", output);

                // Gold for the last 30 points; the good of 200 points can't be bought with none left.
                output = session.Send("click EvilWaveStore/m_shopList/m_shopitemPrefab(Clone)/buy", "wait 2", "click EvilWaveStore/m_shopList/m_shopitemPrefab(Clone)#2/buy", "wait 1", "show");
                // Worked through: 30 points left, minus the gold good's 30, gives 0. That row then
                // shows "1 left" and coins read 5500.
                Assert.Equal("0", Session.Label(output, "EvilWaveStore/m_labIntegral"));
                Assert.Contains("EvilWaveStore/m_shopList/m_shopitemPrefab(Clone)/const_xn: label \"1 left\"", output);
                Assert.Equal("5500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // Only two BuyGoods ops were sent, so the click on the "#2" good worth 200 points,
                // made with no points left, sent no request.
                Assert.Equal(2, session.Ops.Count(op => op == "BuyGoods"));
                session.Close();
            }
        }

        /// <summary>
        /// Crystal abyss reads its layers and then opens the ranking award page, all in one Send.
        /// </summary>
        [Fact]
        public void CrystalAbyssShowsItsLayersFromTheJsonServiceAndTheRankAwards()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_crystal_abyss", "wait 2", "click CrystalAbyssMain/btn_rank_reward", "wait 1", "show" }));
                // Brawn reads 60/100, the current layer is Layer 2, and the Level3 entry in the
                // layer grid is titled Layer 3.
                Assert.Equal("60/100", Session.Label(output, "CrystalAbyssMain/m_brawnNum"));
                Assert.Equal("Layer 2", Session.Label(output, "CrystalAbyssMain/m_CurreAbyssName"));
                Assert.Equal("Layer 3", Session.Label(output, "CrystalAbyssMain/m_LayerTempGrid/Level3/m_title"));
                Assert.Equal("CrystalAbyssRankingAward", Session.TopWindow(output));
                // The award row shows the range 2~10, and an unranked player gets the "not ranked
                // yet" text.
                Assert.Contains("CrystalAbyssRankingAward/m_gridList/m_prefabList(Clone)/m_Range: label \"2~10\"", output);
                Assert.Equal("You are not ranked yet.", Session.Label(output, "CrystalAbyssRankingAward/m_myrank_txt"));
                // Neither the award template nor the layer template may appear in the dump; only
                // their copies do.
                Assert.DoesNotContain("CrystalAbyssRankingAward/m_prefabList", output);
                Assert.DoesNotContain("CrystalAbyssMain/m_LayerTempPrefab", output);
                session.Close();
            }
        }

        /// <summary>
        /// Holy items, a fight room, the relic temple, both shops, a holy-power cap and the rank
        /// awards, all on one run in one session.
        /// </summary>
        [Fact]
        public void EndlessPalaceHolyItemsAFoughtRoomItsAwardTheShopsAndRankAwards()
        {
            using (Session session = new Session())
            {
                session.Open();
                // Holy items: the keyword panel hides the items of an unchosen keyword; all chosen, one item is taken along.
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/mBtn_HolyChoose", "wait 1",
                        "click mShengwuChoosePre(Clone)/mGird/shengwuPre(Clone)", "click mShengwuChoosePre(Clone)/btn_keyword", "wait 1",
                        "click KeywordPanel/mGirdParent/mConditionPre(Clone)/mGird/KeywordPre(Clone)", "click KeywordPanel/btn_confirm", "wait 1", "show" }));
                // The choice counter reads (1/3). Once a keyword is confirmed, the shengwuPre
                // clone that doesn't match it is hidden, and the KeywordPanel's template stays out
                // of the dump.
                Assert.Equal("(1/3)", Session.Label(output, "mShengwuChoosePre(Clone)/mLabNum"));
                Assert.DoesNotContain("KeywordPanel/mConditionPre", output);
                Assert.DoesNotContain("mShengwuChoosePre(Clone)/mGird/shengwuPre(Clone)", output);
                // Selecting all keywords brings the item back. Saving asks in TipWindow and then
                // sends SaveSelectedUserHoly with HolyId 5001.
                session.Send("click mShengwuChoosePre(Clone)/btn_keyword", "wait 1", "click KeywordPanel/btn_sel_all", "click KeywordPanel/btn_confirm", "wait 1",
                    "click mShengwuChoosePre(Clone)/btn_save", "wait 1", "click TipWindow/btn_right", "wait 1");
                Assert.Equal("5001", session.Form("SaveSelectedUserHoly")["HolyId"]);

                // A fight room: its keyword's tip, the enemy lineup, the holy item equipped, the battle window, the level award.
                output = session.Send("click UIEndlessPalace/mBtn_Start", "wait 1", "click TipWindow/btn_right", "wait 2",
                    "click UIEndlessPalace/mLevelParents0/Level0/mGird/mKeywordPre(Clone)", "wait 1", "show");
                // The keyword clone of room 0 opens KeywordInfo with the name Thick Fog.
                Assert.Equal("Thick Fog", Session.Label(output, "KeywordInfo/mNameLab"));
                // The lineup tab builds card and rune clones from hidden templates; clicking the
                // rune opens its details, Stone Skin.
                output = session.Send("click KeywordInfo/btn_confirm", "click UIEndlessPalace/mLevelParents0/Level0/mCardIcon", "wait 1",
                    "click UIEndlessPalace/PalaceLevelInfo/btn_lineup", "click UIEndlessPalace/PalaceLevelInfo/girdRune/runePre(Clone)", "wait 1", "show");
                Assert.Contains("UIEndlessPalace/PalaceLevelInfo/girdCard/cardPre(Clone)", output);
                Assert.Equal("Stone Skin", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                Assert.DoesNotContain("UIEndlessPalace/PalaceLevelInfo/runePre", output);
                Assert.DoesNotContain("UIEndlessPalace/PalaceLevelInfo/cardPre", output);
                // The lineup's enemy card opens its details as its rune does.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click UIEndlessPalace/PalaceLevelInfo/girdCard/cardPre(Clone)", "wait 1", "show");
                // Its cancel button closes the rune's details, and then the enemy card's clone
                // opens the same details window, here with Iron Knight.
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click UIEndlessPalace/PalaceLevelInfo/btn_equip", "show");
                // Equipping puts Silver Chalice in the holy grid as a clone, and its mHolyPre
                // template stays hidden.
                Assert.DoesNotContain("UIEndlessPalace/PalaceLevelInfo/mHolyPre", output);
                Assert.Equal("Silver Chalice", Session.Label(output, "UIEndlessPalace/PalaceLevelInfo/mGird_Holy/mHolyPre(Clone)/mName"));
                // The equipped item's icon on the details page leads back to the equip page.
                output = session.Send("click UIEndlessPalace/PalaceLevelInfo/mGird_Holy/mHolyPre(Clone)", "click UIEndlessPalace/PalaceLevelInfo/btn_detail",
                    "click UIEndlessPalace/PalaceLevelInfo/mHolyIcons0", "show");
                Assert.Contains("UIEndlessPalace/PalaceLevelInfo/mShengwuEquip", output);
                Assert.DoesNotContain("UIEndlessPalace/PalaceLevelInfo/mLevelDetail", output);
                // Entering sends FitHoly for the equipped item and then Fight. The "wait 12" runs
                // before the result box is confirmed.
                output = session.Send("click UIEndlessPalace/PalaceLevelInfo/btn_enter",
                    "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // The equipped item goes out as FitHoly with HolyId 5001, and the room as Fight
                // with SceneId 101.
                Assert.Equal("5001", session.Form("FitHoly")["HolyId"]);
                Assert.Equal("101", session.Form("Fight")["SceneId"]);
                Assert.Equal("PalaceLevelAward", Session.TopMessageBox(output));
                // After the fight, coins read 5300, holy power 20 and action power 15/20, and room
                // 0 has left the floor.
                Assert.DoesNotContain("PalaceLevelAward/mItemPre", output);
                Assert.Equal("5300", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("20", Session.Label(output, "UIEndlessPalace/mLab_HolySpirit"));
                Assert.Equal("15/20", Session.Label(output, "UIEndlessPalace/mLab_ActionPower"));
                Assert.DoesNotContain("UIEndlessPalace/mLevelParents0/Level0", output);

                // The relic temple's holy-item shop: an item bought for holy power.
                output = session.Send("click PalaceLevelAward/btn_ok", "click UIEndlessPalace/mLevelParents2/Level2/mCardIcon", "wait 1",
                    "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 2", "click UIEndlessPalace/ShengwuShop/mGird/shengwuPre(Clone)",
                    "click UIEndlessPalace/ShengwuShop/btn_buy", "wait 1", "show");
                // Holy power goes from 20 to 0, so the item bought as PropId 5002 cost 20. Its
                // clone then leaves the shop grid.
                Assert.Equal("5002", session.Form("BuyHoly")["PropId"]);
                Assert.DoesNotContain("UIEndlessPalace/ShengwuShop/shengwuPre", output);
                Assert.Equal("0", Session.Label(output, "UIEndlessPalace/mLab_HolySpirit"));
                Assert.DoesNotContain("UIEndlessPalace/ShengwuShop/mGird/shengwuPre(Clone)", output);

                // The palace shop: too little holy power is the code's message; a good for gold is bought; tickets stop at the most held.
                output = session.Send("click UIEndlessPalace/ShengwuShop/btn_close", "click TipWindow/btn_right", "wait 1", "click PalaceLevelAward/btn_ok",
                    "click UIEndlessPalace/btn_shop", "wait 1", "click UIEndlessPalace/PalaceShop/mGird/mItemPre(Clone)/btn_buy", "wait 1", "show");
                // With holy power at 0, the first palace good is refused with the "not enough holy
                // power" message.
                Assert.Equal("Not enough holy power.", Session.Label(output, "Palace_MsgBox/mLabInfo"));
                Assert.DoesNotContain("UIEndlessPalace/PalaceShop/mItemPre", output);
                output = session.Send("click Palace_MsgBox/btn_close", "click UIEndlessPalace/PalaceShop/mGird/mItemPre(Clone)#1/btn_buy", "wait 1",
                    "click TipWindow/btn_right", "wait 1", "click Palace_MsgBox/btn_close", "click UIEndlessPalace/PalaceShop/btn_buy_ticket", "wait 1",
                    "click TipWindow/btn_right", "wait 1", "show");
                // The gold good's purchase is sent under the lowercase op name "buy" with
                // AwardValue 2002. Coins go from 5300 to 5400, the limit label shows 1, and the
                // ticket bought at the end leaves the count at 3/3.
                Assert.Equal("2002", session.Form("buy")["AwardValue"]);
                Assert.Equal("5400", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("1", Session.Label(output, "UIEndlessPalace/PalaceShop/mGird/mItemPre(Clone)/mLabLimitNum"));
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/PalaceShop/mLab_Ticket"));

                // Holy power stops at the palace's Max (100): the floor's last room (30) and floor 2's fight (20) bring it to 80, a room's 30 more to 100.
                output = session.Send("click UIEndlessPalace/PalaceShop/btn_close", "click UIEndlessPalace/mLevelParents1/Level1/mCardIcon", "wait 1",
                    "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 2", "click PalaceLevelAward/btn_ok", "click UIEndlessPalace/mLevelParents0/Level0/mCardIcon", "wait 1",
                    "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // The fight on floor 2 is sent as SceneId 201.
                Assert.Equal("201", session.Form("Fight")["SceneId"]);
                Assert.Equal("80", Session.Label(output, "UIEndlessPalace/mLab_HolySpirit"));
                output = session.Send("click PalaceLevelAward/btn_ok", "click UIEndlessPalace/mLevelParents1/Level1/mCardIcon", "wait 1", "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 2", "show");
                // Worked through: 80 plus the room's x30 would be 110, but the label stops at the
                // maximum of 100.
                Assert.Equal("202", session.Form("NoCombat")["SenceId"]);
                Assert.Contains("PalaceLevelAward/mGird/mItemPre(Clone)/m_labCount: label \"x30\"", output);
                Assert.Equal("100", Session.Label(output, "UIEndlessPalace/mLab_HolySpirit"));

                output = session.Send("click PalaceLevelAward/btn_ok", "click UIEndlessPalace/btn_rank", "wait 1", "click PalaceRank/btn_rank_award", "wait 1", "show");
                // The rank awards window's row 001 shows 2~10, and neither rank page's m_objPrefab
                // template appears in the dump.
                Assert.Equal("PalaceRankAwards", Session.TopWindow(output));
                Assert.Equal("2~10", Session.Label(output, "PalaceRankAwards/mList/m_objGrids/001/m_labelRankNum"));
                Assert.DoesNotContain("PalaceRankAwards/m_objPrefab", output);
                Assert.DoesNotContain("PalaceRank/m_objPrefab", output);
                session.Close();
            }
        }

        /// <summary>
        /// A DLC chapter's rankings and awards, then a season-map stage won whose points and
        /// achievement flow back into the chapter's award pages.
        /// </summary>
        [Fact]
        public void DlcChapterRanksAwardsAndItsSeasonMapStageWonWithTheDeckAtHand()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/m_DLC_Btn_BG", "wait 2", "click DreamWarDLC/m_ChapterGroup/m_Btn_Glory", "wait 1",
                        "click GloryPeakDLC/m_btnTimeLimitedRanking", "wait 1", "show" }));
                Assert.Equal("Mira", Session.Label(output, "GloryPeakDLC/m_objTimeLimitedRanking/m_gridList/m_prefabList(Clone)/m_name"));
                // The time-limited ranking lists Mira first, and the player's own row reads "Not
                // ranked".
                Assert.Equal("Not ranked", Session.Label(output, "GloryPeakDLC/m_objTimeLimitedRanking/m_MyRank/m_rank_label"));

                output = session.Send("click GloryPeakDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_RankingAward", "wait 1", "show");
                Assert.Equal("RankingAwardDLC", Session.TopWindow(output));
                Assert.Contains("RankingAwardDLC/m_gridList/m_prefabList(Clone)/m_Range: label \"2~10\"", output);
                output = session.Send("click RankingAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_AchievementAward", "wait 1", "show");
                Assert.Equal("AchievementAwardDLC", Session.TopWindow(output));
                // The achievement row starts at 0/6 progress.
                Assert.Contains("AchievementAwardDLC/m_gridList/m_prefabList(Clone)/m_AchieveProgress: label \"0/6\"", output);

                // The chapter's season map: its first stage fought in the battle window opens the next; the deck at hand.
                output = session.Send("click AchievementAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/btn_enter", "wait 2",
                    "click SeasonMapUI/SeasonMap/m_pobjContent/20011", "wait 2", "show");
                // Before the battle, the score reads 120, stage 20011 is named Rift Gate and stage
                // 20012 is not yet on the map.
                Assert.Equal("120", Session.Label(output, "SeasonMapUI/mLabScore"));
                Assert.Equal("Rift Gate", Session.Label(output, "StageUI/m_pobjLabelName"));
                Assert.DoesNotContain("SeasonMapUI/SeasonMap/m_pobjContent/20012", output);
                output = session.Send("click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // Winning sends EditUserMapStages for stage 20011. The score goes from 120 to 160,
                // stage 20012 appears as Mirror Hall, and coins read 5150.
                Assert.Equal("20011", session.Form("EditUserMapStages")["MapStageDetailId"]);
                Assert.Equal("160", Session.Label(output, "SeasonMapUI/mLabScore"));
                Assert.Equal("Mirror Hall", Session.Label(output, "SeasonMapUI/SeasonMap/m_pobjContent/20012/stageName"));
                Assert.Equal("5150", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                output = session.Send("click SeasonMapUI/btn_cardgroup", "wait 2", "show");
                // The deck button opens CardGroup from the season map.
                Assert.Equal("CardGroup", Session.TopWindow(output));

                // The points the win added are the points awards' count; the cleared stage reaches an achievement, taken once.
                output = session.Send("click CardGroup/btn_back", "wait 1", "click SeasonMapUI/btn_close", "wait 1", "click DreamWarDLC/m_ChapterGroup/m_Btn_IntegralAward", "wait 1", "show");
                // The points award row reads 160/300, the same 160 the season map's score showed
                // after the win.
                Assert.Contains("PointsAwardDLC/m_gridList/m_prefabList(Clone)/m_Range: label \"160/300\"", output);
                output = session.Send("click PointsAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_AchievementAward", "wait 1",
                    "click AchievementAwardDLC/m_gridList/m_prefabList(Clone)/m_obj_receive", "wait 2", "show");
                // Worked through: coins go from 5150 to 6150, which is the x1000 that
                // ReceiveAchieveAward paid for AchieveId 1.
                Assert.Equal("1", session.Form("ReceiveAchieveAward")["AchieveId"]);
                Assert.Equal("x1000", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));
                Assert.Equal("6150", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                session.Close();
            }
        }

        [Fact]
        public void DlcBelowItsLevelShowsTheCodesMessage()
        {
            using (Session session = BattleTests.Start(data =>
            {
                string info = Path.Combine(data, "user", "GetUserinfo.json");
                // SeasonDlcInfo's Status is changed from 1 to -1 before the session starts.
                File.WriteAllText(info, File.ReadAllText(info).Replace("\"SeasonDlcInfo\": {\"Status\": \"1\"", "\"SeasonDlcInfo\": {\"Status\": \"-1\""));
            }))
            {
                string output = session.Send("click MainInterface/m_DLC_Btn_BG", "wait 1", "show");
                // The DLC button only shows the level message; MainInterface stays the top window,
                // so no chapter page opened.
                Assert.Equal("Your level is too low for the DLC chapters.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("MainInterface", Session.TopWindow(output));
                session.Close();
            }
        }
    }
}
