using Xunit;

namespace Program.Tests
{
    public partial class ChallengeTests
    {
        [Fact]
        public void EndlessPalaceRunOpensAFloorAndARoomPaysItsAward()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_infinite_palace", "wait 2", "click UIEndlessPalace/btn_buy_ticket", "wait 1", "show" }));
                Assert.Equal("UIEndlessPalace", Session.TopWindow(output));
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));
                Assert.Equal("You already hold as many tickets as you can.", Session.Label(output, "Palace_MsgBox/mLabInfo"));
                Assert.DoesNotContain("BuyItem", session.Ops);

                output = session.Send("click Palace_MsgBox/btn_close", "click UIEndlessPalace/mBtn_Start", "wait 1", "click TipWindow/btn_right", "wait 2", "show");
                Assert.Equal("2/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));
                Assert.Equal("1", Session.Label(output, "UIEndlessPalace/mLab_Stage"));
                Assert.Equal("Scorched Ground", Session.Label(output, "UIEndlessPalace/mLevelParents1/Level1/mGird/mKeywordPre(Clone)/mLabName"));

                // Two tickets bought on 2 of 3: the count stops at the most the player can hold.
                output = session.Send("click UIEndlessPalace/btn_buy_ticket", "wait 1", "click TipWindow/btn_right", "wait 1", "show");
                Assert.Equal("9001", session.Form("BuyItem")["buyType"]);
                Assert.Equal("3/3", Session.Label(output, "UIEndlessPalace/mLab_Ticket"));

                output = session.Send("click UIEndlessPalace/mLevelParents1/Level1/mCardIcon", "wait 1", "click UIEndlessPalace/PalaceLevelInfo/btn_enter", "wait 2", "show");
                Assert.Equal("102", session.Form("NoCombat")["SenceId"]);
                Assert.Equal("PalaceLevelAward", Session.TopMessageBox(output));
                Assert.Contains("PalaceLevelAward/mGird/mItemPre(Clone)/m_labCount: label \"x200\"", output);
                Assert.Equal("5200", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                output = session.Send("click PalaceLevelAward/btn_ok", "click UIEndlessPalace/btn_rank", "wait 1", "show");
                Assert.Equal("Mira", Session.Label(output, "PalaceRank/mList/m_objGrids/000/m_labelName"));
                session.Close();
            }
        }

        [Fact]
        public void RuinExplorersExchangePointsAndListRanksAndAwards()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_secret_land", "wait 2", "click RuinExplorers/btn_buy_energy", "wait 1", "show" }));
                Assert.Equal("RuinExplorers", Session.TopWindow(output));
                Assert.Equal("120/200", Session.Label(output, "RuinExplorers/m_labelEmergy"));
                Assert.Equal("1", session.Form("SetMission")["MissionId"]);
                Assert.Equal("No energy purchases are left today.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("BuyEnergy", session.Ops);

                output = session.Send("click AlphaBoxPrefab", "click RuinExplorers/btn_exchange", "wait 1", "click ExplorersPointExchange/m_shopList/m_shopitemPrefab(Clone)/btn_buy", "wait 1", "show");
                Assert.Equal("1", session.Form("Exchange")["GoodsId"]);
                Assert.Equal("20", Session.Label(output, "ExplorersPointExchange/m_diamonds"));

                output = session.Send("click ExplorersPointExchange/btn_close", "wait 1", "click RuinExplorers/btn_ranking", "wait 1", "click ExplorersRanking/btn_award", "wait 1", "show");
                Assert.Equal("Mira", Session.Label(output, "ExplorersRanking/mList/m_objGrids/000/m_labelName"));
                Assert.Equal("Enhancement Stone", Session.Label(output, "ExplorersRankAward/m_Cycle/m_objGrids/001/m_strlabelType"));
                session.Close();
            }
        }

        [Fact]
        public void DreamWarChapterPaysAPointsAwardOnceAndShowsItsHallOfFame()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/m_DLC_Btn_BG", "wait 2", "click DreamWarDLC/m_ChapterGroup/m_Btn_IntegralAward", "wait 1",
                        "click PointsAwardDLC/m_gridList/m_prefabList(Clone)/m_obj_receive", "wait 2", "show" }));
                Assert.Equal("4 days", Session.Label(output, "DreamWarDLC/m_ChapterGroup/m_LabelRankingAwardLeftTime"));
                Assert.Equal("2001", session.Form("ReceivePointAward")["MapId"]);
                Assert.Equal("100", session.Form("ReceivePointAward")["ReceivePoint"]);
                Assert.Equal("SeasonReceiveAward", Session.TopMessageBox(output));
                Assert.Equal("5500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                output = session.Send("click SeasonReceiveAward/btn_ok", "click PointsAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_IntegralAward", "wait 1", "show");
                Assert.DoesNotContain("PointsAwardDLC/m_gridList/m_prefabList(Clone)/m_obj_receive", output);

                output = session.Send("click PointsAwardDLC/btn_close", "click DreamWarDLC/m_ChapterGroup/m_Btn_Glory", "wait 1", "show");
                Assert.Equal("Mira", Session.Label(output, "GloryPeakDLC/m_objGloryPeakGroup/m_items0/m_name"));
                session.Close();
            }
        }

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

                output = session.Send("click AlphaBoxPrefab", "click EvilWave/btn_add", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Contains("BuyTicket", session.Ops);
                Assert.Equal("1/", Session.Label(output, "EvilWave/m_labCurrentNum"));
                session.Close();
            }
        }

        [Fact]
        public void CrystalAbyssShowsItsLayersFromTheJsonServiceAndTheRankAwards()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick,
                    new[] { "click MainInterface/btn_crystal_abyss", "wait 2", "click CrystalAbyssMain/btn_rank_reward", "wait 1", "show" }));
                Assert.Equal("60/100", Session.Label(output, "CrystalAbyssMain/m_brawnNum"));
                Assert.Equal("Layer 2", Session.Label(output, "CrystalAbyssMain/m_CurreAbyssName"));
                Assert.Equal("Layer 3", Session.Label(output, "CrystalAbyssMain/m_LayerTempGrid/Level3/m_title"));
                Assert.Equal("CrystalAbyssRankingAward", Session.TopWindow(output));
                Assert.Contains("CrystalAbyssRankingAward/m_gridList/m_prefabList(Clone)/m_Range: label \"2~10\"", output);
                Assert.Equal("You are not ranked yet.", Session.Label(output, "CrystalAbyssRankingAward/m_myrank_txt"));
                session.Close();
            }
        }
    }
}
