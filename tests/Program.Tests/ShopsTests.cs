using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    public class ShopsTests
    {
        /// <summary>
        /// Login script shared by most tests: consent, register and set a nickname. The
        /// second-player tests reuse it with every " alice" turned into " brian", so its commands
        /// carry the account name after a space.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// Pray stones start at 300, each single pray takes 150. So two single prays succeed (300 →
        /// 150 → 0), and the ten-draw button is refused with no request sent.
        /// </summary>
        [Fact]
        public void PrayOnceTakesStonesAndGivesTheCardTenTimesWantsMoreStones()
        {
            using (Session session = new Session())
            {
                // Open only starts the process and its readers; nothing is sent until the first
                // Send, which waits for the program to echo back the end mark.
                session.Open();
                // Login and the first pray-window steps go in one Send, so the output holds every
                // `show` so far. TopWindow and Label still see the latest one.
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_pray", "wait 2", "show" }));
                Assert.Equal("Pray", Session.TopWindow(output));
                // The pray-stone counter before any pray; the later checks of 150 and the refusal
                // all follow from this 300.
                Assert.Equal("300", Session.Label(output, "Pray/m_labNewCurrency"));
                // The counters' taps show what each is; the rule button shows the pray rule.
                output = session.Send("click Pray/m_labPoint", "wait 1", "show");
                // KeywordInfo is the small description box; each counter's tap fills its name
                // label, and it must be confirmed away before the next tap.
                Assert.Equal("Pray Points", Session.Label(output, "KeywordInfo/mNameLab"));
                output = session.Send("click KeywordInfo/btn_confirm", "click Pray/m_labLuckyValue", "wait 1", "show");
                Assert.Equal("Luck", Session.Label(output, "KeywordInfo/mNameLab"));
                output = session.Send("click KeywordInfo/btn_confirm", "click Pray/btn_role", "wait 1", "show");
                Assert.Equal("Pray with pray stones for cards; ten draws at once give a better card.", Session.Label(output, "CommonRole/m_labRule"));
                session.Send("click CommonRole/btn_close", "wait 1");

                // Tick the check button of the cost box and confirm it, so the pray goes through;
                // the first `show` captures the cost text before confirmation and the second the
                // draw window.
                output = session.Send("click Pray/btn_once", "wait 1", "show", "click PropConsumeBoxPrefab/m_checkBtn", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // The cost text comes from the first `show` in this Send, because the confirmed
                // box is gone from the second one.
                Assert.Equal("Use 150 for this pray?", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                Assert.Equal("PrayDrawCard", Session.TopWindow(output));
                // A single pray goes out as BuyPackage with TenTimesBatch "0"; Form reads the last
                // such request and fails if none was sent.
                Assert.Equal("0", session.Form("BuyPackage")["TenTimesBatch"]);
                // Checks that the result grid has a slot at index 2, that is, at least three
                // entries.
                Assert.Contains("PrayDrawCard/m_grid/2/", output);

                // The saved setting (rarity 5, cards and items) with its two kinds taken off leaves a rarity alone: refused.
                output = session.Send("click PrayDrawCard/m_pobjDecomposeSetting", "wait 1", "click DecomposeSetting/m_pobjItems5", "click DecomposeSetting/m_pobjItems8", "click DecomposeSetting/btn_apply", "wait 1", "show");
                // Rarity item 4 keeps its select child and item 5 shows its di child, which is how
                // the printed tree reveals each toggle's state after the taps.
                Assert.Contains("DecomposeSetting/m_pobjItems4/select", output);
                Assert.Contains("DecomposeSetting/m_pobjItems5/di", output);
                Assert.Equal("Choose at least one rarity and one kind.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Dismiss the refusal, choose all, apply: the decompose point label must then hold
                // a non-zero amount, kept in points for the award check.
                output = session.Send("click AlphaBoxPrefab", "click DecomposeSetting/btn_all", "click DecomposeSetting/btn_apply", "wait 1", "show");
                string points = Session.Label(output, "PrayDrawCard/m_labDecomposePoint");
                Assert.NotEqual("0", points);
                // Decomposing through the result button and confirming the tip box yields an award
                // box whose count is "x" plus that same points value.
                output = session.Send("click PrayDrawCard/m_pobjBtn0/bg", "wait 1", "click PrayResult_Tips_MsgBox/btn_right", "wait 2", "show");
                Assert.Equal("SeasonReceiveAward", Session.TopMessageBox(output));
                Assert.Equal("Pray Points", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"));
                Assert.Equal("x" + points, Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));

                output = session.Send("click SeasonReceiveAward/btn_ok", "wait 1", "click Pray/btn_history", "wait 1", "show");
                // The second read of the stone counter: 300 minus the one 150 pray.
                Assert.Equal("150", Session.Label(output, "Pray/m_labNewCurrency"));
                // The newest history row's information ends in "*" and a count of digits, as the
                // history list prints it.
                Assert.Matches(@"\*[0-9]+$", Session.Label(output, "PrayHistory/m_grid/0/m_labInformation1"));

                // Second single pray. Until the continue button is pressed the decompose button is
                // absent, so the check is on its missing path.
                output = session.Send("click PrayHistory/btn_close", "click Pray/btn_once", "wait 1", "click PropConsumeBoxPrefab/m_checkBtn", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.DoesNotContain("PrayDrawCard/m_pobjBtn0/bg", output);
                // After continue and a longer wait the decompose button appears and works as in
                // the first pray.
                output = session.Send("click PrayDrawCard/m_pobjContinueBtn", "wait 5", "click PrayDrawCard/m_pobjBtn0/bg", "wait 1", "click PrayResult_Tips_MsgBox/btn_right", "wait 2", "show");
                Assert.Equal("SeasonReceiveAward", Session.TopMessageBox(output));

                output = session.Send("click SeasonReceiveAward/btn_ok", "wait 1", "click Pray/btn_ten", "wait 1", "show");
                // With 0 stones left, the ten-draw is stopped in the cost box before any request.
                Assert.Equal("Not enough items. Go to the store to buy some!", Session.Label(output, "PropConsumeBoxPrefab/m_labContent"));
                // Two BuyPackage requests in all: the two single prays; the refused ten-draw sent
                // nothing.
                Assert.Equal(2, session.Ops.Count(op => op == "BuyPackage"));
                session.Close();
            }
        }

        /// <summary>
        /// One test walks three screens: the PT exchange in the pray window, the currency exchange
        /// until gems run out, and the capsule machine until pray stones run out.
        /// </summary>
        [Fact]
        public void PtExchangeGivesThePoolsCardAndExchangesStopWhenGemsOrStonesRunOut()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_pray", "wait 2", "click Pray/btn_tab2", "click Pray/m_pobjPT/btn_exchange", "wait 2", "show" }));
                // 40 PT before the exchange; one Storm Hawk exchange brings it to 0.
                Assert.Equal("40", Session.Label(output, "Pray/m_labPTNum"));
                Assert.Equal("Storm Hawk", Session.Label(output, "PtExchange/m_grid/0/m_labPropName"));

                // The exchange box's add and confirm, then the cost box's confirm; afterwards the
                // pray window is on top again.
                output = session.Send("click PtExchange/m_grid/0/btn_exchange", "wait 1", "click ExchangItems_MsgBox/btn_add", "wait 1", "click ExchangItems_MsgBox/btn_right", "wait 1",
                    "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.Equal("Pray", Session.TopWindow(output));
                Assert.Equal("0", Session.Label(output, "Pray/m_labPTNum"));
                // The PTExchange request carries Amount "1".
                Assert.Equal("1", session.Form("PTExchange")["Amount"]);

                // One currency exchange followed by dismissing its result box; run twice and then
                // a third time ending in `show`, which is refused for lack of gems.
                string[] exchange = { "click CurrencyExchangeWindowPrefab/btn_exchange", "click CurrencyExchangeConfirmBoxPrefab/btn_right", "wait 1", "click AlphaBoxPrefab" };
                // LoginTests.Script is fed the pieces in order to build one command list for a
                // single Send, starting by closing the pray window and opening the currency
                // exchange.
                output = session.Send(LoginTests.Script(new[] { "click AlphaBoxPrefab", "click Pray/btn_close", "wait 1", "click MainInterface/btn_currency_exchange", "wait 2" }, exchange, exchange,
                    new[] { "click CurrencyExchangeWindowPrefab/btn_exchange", "click CurrencyExchangeConfirmBoxPrefab/btn_right", "wait 1", "show" }));
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));
                // After the refused exchange, cash reads 0 and gems 400 as the exchange window
                // prints them.
                Assert.Equal("0", Session.Label(output, "CurrencyExchangeWindowPrefab/m_labUserCashNum"));
                Assert.Equal("400", Session.Label(output, "CurrencyExchangeWindowPrefab/m_labUserGemNum"));

                // One turn of the capsule machine: the first lottery button and the exchange tip's
                // confirm.
                string[] turn = { "click CapsuleToyWindow/m_lottery1", "click CapsuleToyWindow/m_exchangeTipPage/btn_confirm", "wait 1" };
                // Before the first turn the grand prize must be chosen: selecting child 1 of the
                // selection page goes out as SelectFinalAward with FinalId "2".
                output = session.Send(LoginTests.Script(new[] { "click AlphaBoxPrefab", "click CurrencyExchangeWindowPrefab/btn_close", "wait 1", "click MainInterface/btn_capsule_toy", "wait 2",
                    "click CapsuleToyWindow/m_lottery1", "click CapsuleToyWindow/m_selectAwardPage/1", "click CapsuleToyWindow/m_selectAwardPage/btn_confirm", "wait 1", "click CapsuleToyWindow/btn_check" },
                    turn, new[] { "show" }));
                // The prize is random, so the check only requires it to be one of the machine's
                // eight listed prizes.
                Assert.Contains(Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"), new[] { "Enhancement Stone", "Energy Potion", "Marsh Lizard", "Great Enhancement Stone", "Card Fragment", "Spring Water", "Pray Ticket", "Ash Imp" });
                // After the first turn the stone counter reads 300.
                Assert.Equal("300", Session.Label(output, "CapsuleToyWindow/m_inoriStone"));
                Assert.Equal("2", session.Form("SelectFinalAward")["FinalId"]);

                // Dismiss the last award box and turn again; four of these follow.
                string[] next = LoginTests.Script(new[] { "click SeasonReceiveAward/btn_ok" }, turn);
                // Starting from 300, three more turns reach 0 and the fourth is refused, which
                // fits each turn taking 100.
                output = session.Send(LoginTests.Script(next, next, next, next, new[] { "show" }));
                Assert.Equal("0", Session.Label(output, "CapsuleToyWindow/m_inoriStone"));
                Assert.Equal("Not enough pray stones.", Session.Label(output, "RectConfirmBoxPrefab/info"));
                // Four RandUserAward requests in all (the first turn plus three); the refused turn
                // sent none.
                Assert.Equal(4, session.Ops.Count(op => op == "RandUserAward"));

                // The machine's rule, then the "+" by its stones opens the store's gem tab.
                output = session.Send("click RectConfirmBoxPrefab", "click CapsuleToyWindow/btn_rule", "wait 1", "show");
                Assert.Equal("Turn the capsule machine for prizes; choose the grand prize first.", Session.Label(output, "CommonRole/m_labRule"));
                // The "+" by the machine's stones leaves the machine and puts the store on top.
                output = session.Send("click CommonRole/btn_close", "wait 1", "click CapsuleToyWindow/m_inoriStone/btn_add", "wait 2", "show");
                Assert.Equal("UIStoreNew", Session.TopWindow(output));
                session.Close();
            }
        }

        /// <summary>
        /// Store flows: buying with gems and tickets, running out, an unpaid recharge, the exchange
        /// store, per-player buy counts, and empty pay-channel data.
        /// </summary>
        [Fact]
        public void StoreSellsCardPacksForGemsAndTicketsThenWantsMoreAndARechargeStaysUnpaid()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_store", "wait 3", "show" }));
                // The store's rows are named by three-digit index under m_gridItem; row 002 is the
                // gem pack and row 003 the ticket pack.
                Assert.Equal("Gem Card Pack", Session.Label(output, "UIStoreNew/m_gridItem/002/m_LabName"));
                // The row template itself never prints, only the filled rows.
                Assert.DoesNotContain("UIStoreNew/m_prefabItem", output);
                // The coupon panel and its button stay hidden without a coupon.
                Assert.DoesNotContain("UIStoreNew/m_prefabDiscountDetail", output);
                Assert.DoesNotContain("UIStoreNew/m_Discount_Btn", output);

                // Buying row 002 once sends Buy with GoodsId "2" and opens the continue-buy
                // window, whose card is one of the pack's three.
                output = session.Send("click UIStoreNew/m_gridItem/002/btn_buy", "wait 1", "click Store_MsgBox/btn_purchaseOneTime", "wait 3", "show");
                Assert.Equal("UIStoreContinueBuy", Session.TopWindow(output));
                Assert.Equal("2", session.Form("Buy")["GoodsId"]);
                Assert.Contains(Session.Label(output, "UIStoreContinueBuy/m_UIGrid/m_StoreCard(Clone)/m_labelName"), new[] { "Grove Healer", "Storm Hawk", "Ash Imp" });
                // Cash after the buy reads 20; the next continue is refused as not enough gems.
                Assert.Equal("20", Session.Label(output, "UIStoreContinueBuy/m_labelCash"));

                output = session.Send("click UIStoreContinueBuy/btn_continue", "wait 1", "show");
                Assert.Equal("Not enough gems.", Session.Label(output, "CancelRechargeBoxPrefab/m_pobjLabel"));
                // Assert.Single proves the refused continue sent no second Buy.
                Assert.Single(session.Ops, op => op == "Buy");

                // The ticket pack is refused before any request while the player has no tickets.
                output = session.Send("click CancelRechargeBoxPrefab/btn_cancel", "click UIStoreContinueBuy/btn_return", "wait 1", "click UIStoreNew/m_gridItem/003/btn_buy", "wait 1", "show");
                Assert.Equal("You have no magic tickets.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Single(session.Ops, op => op == "Buy");
                session.Server.GiveTickets("alice", 1);
                output = session.Send("click AlphaBoxPrefab", "click UIStoreNew/btn_close", "wait 1", "click MainInterface/btn_store", "wait 3", "click UIStoreNew/m_gridItem/003/btn_buy", "wait 1", "show", "click Store_MsgBox/btn_purchaseOneTime", "wait 3", "show");
                // The reopened store shows the one ticket; after buying, the continue window shows
                // 0 and GoodsId "3" is sent.
                Assert.Contains("UIStoreNew/m_labelTicket: label \"1\"", output);
                Assert.Equal("3", session.Form("Buy")["GoodsId"]);
                Assert.Equal("0", Session.Label(output, "UIStoreContinueBuy/m_labelTicket"));
                // The ticket pack's card is shown as Sky Paladin with a fragment mask over its
                // head.
                Assert.Contains("UIStoreContinueBuy/m_UIGrid/m_StoreCard(Clone)/m_transCardParent/CardHead(Clone)/label_name: label \"Sky Paladin\"", output);
                Assert.Contains("UIStoreContinueBuy/m_UIGrid/m_StoreCard(Clone)/m_transCardParent/CardHead(Clone)/tex_fragmentMask", output);

                // The first-pay panel on the main interface opens by its tween box and lists its
                // big and small awards.
                output = session.Send("click UIStoreContinueBuy/btn_return", "wait 1", "click UIStoreNew/btn_close", "wait 1",
                    "click MainInterface/m_firstPayPanel/m_tweenBox", "wait 2", "show");
                Assert.Equal("Storm Hawk", Session.Label(output, "MainInterface/m_firstPayPanel/m_bigAward/m_labName"));
                Assert.Equal("Gemsx50", Session.Label(output, "MainInterface/m_firstPayPanel/m_smallAwards0/m_labName"));

                output = session.Send("click MainInterface/m_firstPayPanel/m_objBtnRecharge", "wait 3",
                    "click UIStoreNew/m_gridItem/001/btn_buy", "wait 1", "show", "click UIStoreNew/m_prefabDetail/btn_buy", "wait 2", "show");
                // Row 001's gift title, printed before the pay step, reads "60 Gems", and the
                // request's productId is gem.60.
                Assert.Contains("UIStoreNew/m_labGiftTitle: label \"60 Gems\"", output);
                // The pay channel's tab sprite and name sit in its button; the hidden buttons' don't show.
                Assert.Equal("Alipay", Session.Label(output, "UIStoreNew/payChannelBtn0/payChannelLab"));
                Assert.Contains("UIStoreNew/payChannelBtn0/payChannelSpr: sprite yeqian_xuanzhong", output);
                // The sprite appears only under the visible channel button, never directly under
                // the store.
                Assert.DoesNotContain("UIStoreNew/payChannelSpr", output);
                Assert.Equal("gem.60", session.Form("alipaySecureJson")["productId"]);
                Assert.Contains("AlphaBoxPrefab/info: label \"The purchase was not completed.\"", output);
                // The unpaid recharge leaves cash at 20, as before.
                Assert.Equal("20", Session.Label(output, "UIStoreNew/m_labelCash"));

                // Two AlphaBoxPrefab clicks dismiss the boxes left from the pay step; then the
                // exchange store's first shelf is bought and its second shelf's award is
                // inspected.
                output = session.Send("click AlphaBoxPrefab", "click AlphaBoxPrefab", "click UIStoreNew/btn_close", "wait 1", "click MainInterface/btn_exchange_store", "wait 3",
                    "click ExchangeStore/cycle/m_objGrids/000/item1", "wait 1", "click ExchangeStore/StoreItemBox/mSureBtn", "wait 1",
                    "click ExchangeStore/cycle/m_objGrids/000/item0", "wait 1", "click ExchangeStore/StoreItemBox/mTarAwardPar/CommonReward(Clone)/btn", "wait 1", "show");
                // The shelf's award tells what it is.
                Assert.Equal("Great Enhancement Stone", Session.Label(output, "KeywordInfo/mNameLab"));
                output = session.Send("click KeywordInfo/btn_confirm", "click ExchangeStore/StoreItemBox/mSureBtn", "wait 2", "show");
                // The exchange store sends ExchangeStoreByProp once with StoreId "1" and shows the
                // award box; the prop counter then reads X250.
                Assert.Equal("1", session.Form("ExchangeStoreByProp")["StoreId"]);
                Assert.Single(session.Ops, op => op == "ExchangeStoreByProp");
                Assert.Equal("Great Enhancement Stone", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"));
                Assert.Equal("X250", Session.Label(output, "ExchangeStore/m_propNum"));
                Assert.DoesNotContain("ExchangeStore/m_currencyItemPrefab", output);

                output = session.Send("click SeasonReceiveAward/btn_ok", "click ExchangeStore/btn_screen", "wait 1", "show");
                // The filter screen prints its sure button as a button node.
                Assert.Contains("Keyword/btn_sure: [button]", output);
                // Both shelves of the currency are on sale: with the on-sale state filtered out, none is left on the shelf.
                output = session.Send("click Keyword/stateConditions2", "click Keyword/btn_sure", "wait 1", "show");
                // With the on-sale state filtered out, shelf row 000 no longer has item0.
                Assert.DoesNotContain("ExchangeStore/cycle/m_objGrids/000/item0", output);

                // Each player's own packs count its buys of each: the gold pack's box reads 1, then 2, the gem pack's 0; another player's gold pack 0.
                using (Session second = new Session(session))
                {
                    second.Open();
                    // The same login script with every " alice" turned into " brian", so the
                    // second player has his own account.
                    second.Send(Login.Select(c => c.Replace(" alice", " brian")).ToArray());
                    output = second.Send("click MainInterface/btn_store", "wait 3", "click UIStoreNew/m_gridItem/001/btn_buy", "wait 1", "click Store_MsgBox/btn_purchaseOneTime", "wait 3",
                        "click UIStoreContinueBuy/btn_return", "wait 1", "click UIStoreNew/m_gridItem/001/btn_buy", "wait 1", "show");
                    // The buy box text ends with the player's count of buys of that pack; after
                    // one buy of the gold pack it shows 1.
                    Assert.Equal("One card from the gold pack.今天已经购买了1个", Session.Label(output, "Store_MsgBox/m_lableTxt"));
                    output = second.Send("click Store_MsgBox/btn_purchaseOneTime", "wait 3", "click UIStoreContinueBuy/btn_return", "wait 1", "click UIStoreNew/m_gridItem/001/btn_buy", "wait 1", "show");
                    // A second gold-pack buy raises the count to 2.
                    Assert.Equal("One card from the gold pack.今天已经购买了2个", Session.Label(output, "Store_MsgBox/m_lableTxt"));
                    output = second.Send("click Store_MsgBox/btn_cancel", "wait 1", "click UIStoreNew/m_gridItem/002/btn_buy", "wait 1", "show");
                    // The gem pack keeps its own count, 0 for this player.
                    Assert.Equal("One card from the gem pack.今天已经购买了0个", Session.Label(output, "Store_MsgBox/m_lableTxt"));
                    second.Close();
                }
                output = session.Send("click ExchangeStore/btn_close", "wait 1", "click MainInterface/btn_store", "wait 3", "click UIStoreNew/m_gridItem/001/btn_buy", "wait 1", "show");
                // Back on the first player, the gold pack reads 0, so the second player's buys
                // were counted only for him.
                Assert.Equal("One card from the gold pack.今天已经购买了0个", Session.Label(output, "Store_MsgBox/m_lableTxt"));

                // No pay channel has products to sell: the gem tab still opens, with its own welcome.
                string data = session.CopyData();
                File.WriteAllText(Path.Combine(data, "paycenter", "getPayChannelProduct.json"), "{\"returnCode\": \"0\", \"returnObjs\": {\"PRODUCTS\": []}}");
                File.WriteAllText(Path.Combine(data, "paycenter", "getPayChannelGift.json"), "{\"returnCode\": \"0\", \"returnObjs\": {\"GIFTS\": []}}");
                // Pointing DataRoot at the copy makes the running server serve the changed files
                // without a restart.
                session.Server.DataRoot = data;
                output = session.Send("click Store_MsgBox/btn_cancel", "wait 1", "click UIStoreNew/btn_close", "wait 1", "click MainInterface/btn_store", "wait 3", "click UIStoreNew/shopTypeBtn1", "wait 1", "show");
                Assert.Equal("Gems for every adventure.", Session.Label(output, "UIStoreNew/shopTips/label"));
                // Errors collects the program's standard-error lines; the empty lists must not
                // raise a KeyNotFoundException there.
                Assert.DoesNotContain(session.Errors, e => e.Contains("KeyNotFoundException"));
                session.Close();
            }
        }

        /// <summary>
        /// Starting from prepared map progress, closing stage 10 opens the first-recharge window;
        /// its unpaid tiers cannot be taken.
        /// </summary>
        [Fact]
        public void EnteringMapTwosStageTenOpensTheFirstRechargeWindowOnTheWayBackAndItsUnpaidDaysAreRefused()
        {
            // A player who has cleared map 1 and taken all three stars of map 2's stage 6: its branch, stage 10, is open.
            using (Session session = BattleTests.Start(data => File.WriteAllText(Path.Combine(data, "mapstage", "GetUserMapStages.json"),
                "{\"status\": 1, \"data\": [" + string.Join(", ", Enumerable.Range(1, 6).Select(i =>
                    "{\"MapStageDetailId\": \"" + i + "\", \"MapStageId\": \"" + (i <= 4 ? 1 : 2) + "\", \"FinishedStage\": \"3\", \"CounterAttackTime\": \"0\"}")) + "]}")))
            {
                // "tap" is used for the world map's map node rather than "click".
                string output = session.Send("click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map2", "wait 2", "show");
                // Stage 10 exists and is named on map 2's content, as the comment above the test
                // expects from the three stars on stage 6.
                Assert.Equal("Ember Well", Session.Label(output, "MapUI/Map_2/m_pobjContent/10/m_pobjName"));

                // Opening stage 10 and closing its stage window leaves FirstAccrualRecharge on
                // top.
                output = session.Send("click MapUI/Map_2/m_pobjContent/10", "wait 2", "click StageUI/btn_close", "wait 2", "show");
                Assert.Equal("FirstAccrualRecharge", Session.TopWindow(output));
                Assert.Equal("300 Gems", Session.Label(output, "FirstAccrualRecharge/m_labRechargeCash1"));
                Assert.Equal("Recharge first", Session.Label(output, "FirstAccrualRecharge/m_labBtnTextStatus0"));
                // Tier 0's first grid item reads 30; switching to gear 1 changes it to 150.
                Assert.Equal("30", Session.Label(output, "FirstAccrualRecharge/uiGrids0/0/mLabNum"));

                // Nothing is paid, so no day can be taken: the server refuses and the day stays as it was.
                output = session.Send("click FirstAccrualRecharge/btn_receive0", "wait 1", "show");
                // Taking tier 0 sends AwardByGift with AccountId "1"; the server refuses it.
                Assert.Equal("1", session.Form("AwardByGift")["AccountId"]);
                Assert.Equal("Recharge to reach this tier before taking its awards.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Recharge first", Session.Label(output, "FirstAccrualRecharge/m_labBtnTextStatus0"));
                // Gems stay at 100 on the main interface, since the refused award gave nothing.
                Assert.Equal("100", Session.Label(output, "MainInterface/m_pobjGemLabel"));

                output = session.Send("click AlphaBoxPrefab", "click FirstAccrualRecharge/btn_gear1", "wait 1", "show");
                Assert.Equal("150", Session.Label(output, "FirstAccrualRecharge/uiGrids0/0/mLabNum"));

                // The window's recharge button opens the store, with row 001 buyable.
                output = session.Send("click FirstAccrualRecharge/btn_recharge", "wait 3", "show");
                Assert.Equal("UIStoreNew", Session.TopWindow(output));
                Assert.Contains("UIStoreNew/m_gridItem/001/btn_buy", output);
                session.Close();
            }
        }

        /// <summary>
        /// The longest battle-pass walk: buy screen, level awards, buying levels, the pass shop,
        /// the server-wide bonus, tasks, and a second device.
        /// </summary>
        [Fact]
        public void BattlePassStaysUnpaidGivesALevelAwardSellsALevelExchangesPassCoinsAndTakesATaskAward()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/m_battlePassBtn", "wait 3", "show" }));
                // Opening the pass shows the buy window first, over the pass, whose bonus page
                // already reads 40 of 100 exp.
                Assert.Equal("BuyBattlePass", Session.TopWindow(output));
                Assert.Equal("Buy for ¥30", Session.Label(output, "BuyBattlePass/m_leftBuyBtnLable"));
                Assert.Equal("40/100", Session.Label(output, "BattlePass/m_bonusPage/m_experienceNum"));
                Assert.DoesNotContain("BattlePass/m_bonusPage/m_cycle/m_objPrefab", output);
                // Each tab shows its own page and background alone: the bonus page first.
                Assert.DoesNotContain("BattlePass/m_shopPage", output);
                Assert.DoesNotContain("BattlePass/m_toggleBg0", output);
                Assert.Contains("BattlePass/m_toggleBg1", output);
                // The reward frame: level 4's 3000 gold times the 2 unclaimed levels; each slot's tile, mark and lock in its own parent.
                Assert.Equal("6000", Session.Label(output, "BattlePass/m_bonusPage/m_rewardFrame0/m_rewardFrameAwardItems0/mLabNum"));
                // Slot 1 has its lock, slot 0 none, and there is no slot 2 at all.
                Assert.Contains("BattlePass/m_bonusPage/m_rewardFrame1/m_rewardFrameLock1", output);
                Assert.DoesNotContain("BattlePass/m_bonusPage/m_rewardFrame0/m_rewardFrameLock0", output);
                Assert.DoesNotContain("BattlePass/m_bonusPage/m_rewardFrame2", output);

                output = session.Send("click BuyBattlePass/m_leftBuyBtn", "wait 1", "click ChannelSwitchMessageBox/m_obj1", "click ChannelSwitchMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("bpass.vip1", session.Form("alipaySecureGiftJson")["giftId"]);
                Assert.Contains("AlphaBoxPrefab/info: label \"The purchase was not completed.\"", output);
                Assert.Equal("Unlock the pass", Session.Label(output, "BattlePass/m_bonusPage/m_unLockBtnName"));

                // Two AlphaBoxPrefab clicks clear the boxes, then the reward frame's item and
                // level row 000 are tapped; the row tap claims level 1.
                output = session.Send("click AlphaBoxPrefab", "click AlphaBoxPrefab", "click BuyBattlePass/btn_close", "wait 1",
                    "click BattlePass/m_bonusPage/m_rewardFrame0/m_rewardFrameAwardItems0/btn", "wait 1", "click BattlePass/m_bonusPage/m_cycle/m_objGrids/000/m_item0", "wait 2", "show");
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                Assert.Equal("1", session.Form("receiveLevelAward")["level"]);
                // Level 1's award shows x1000, and Errors holds no exception from the claim.
                Assert.Equal("x1000", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));

                // A level row's card award opens its details.
                output = session.Send("click SeasonReceiveAward/btn_ok", "click BattlePass/m_bonusPage/m_cycle/m_objGrids/001/m_awardItem1/btn", "wait 1", "show");
                // Row 001's second award item is a card, and tapping it opens the card details
                // window.
                Assert.Equal("Shield Captain", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                // Buying with add pressed raises the level from 2 to 3 and leaves 250 stones.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click BattlePass/m_bonusPage/btn_buy_level", "wait 1", "click BuyBattlePassLevelMessageBox/btn_add", "wait 1",
                    "click BuyBattlePassLevelMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("3", Session.Label(output, "BattlePass/m_bonusPage/m_battlePassLevel"));
                Assert.Equal("250", Session.Label(output, "BattlePass/m_lab_InoriStone"));
                Assert.Equal("Bought.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The slider sets the count: half of the 5 levels the 250 stones pay for is 3, for 150 stones.
                output = session.Send("click AlphaBoxPrefab", "click BattlePass/m_bonusPage/btn_buy_level", "wait 1", "type BuyBattlePassLevelMessageBox/m_ExchangeSlider 0.5", "wait 1", "show");
                Assert.Equal("3 levels", Session.Label(output, "BuyBattlePassLevelMessageBox/m_labExchangeNum"));
                output = session.Send("click BuyBattlePassLevelMessageBox/btn_buy", "wait 2", "show");
                // Level 3 plus 3 is 6, and 250 minus 150 leaves 100 stones.
                Assert.Equal("6", Session.Label(output, "BattlePass/m_bonusPage/m_battlePassLevel"));
                Assert.Equal("100", Session.Label(output, "BattlePass/m_lab_InoriStone"));

                // Nothing counted yet: the pass service's refusal, and the box stays.
                output = session.Send("click AlphaBoxPrefab", "click BattlePass/btn_shop", "wait 1", "click BattlePass/m_shopPage/m_grid/Product_0/btn_exchange", "wait 1",
                    "click BattlePassShopExchangeMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("Choose what to exchange.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                // Slider at 1 sets the exchange count to 1; the exchange then leaves 10 pass coins
                // and gives the shop item's award.
                output = session.Send("click AlphaBoxPrefab", "type BattlePassShopExchangeMessageBox/m_ExchangeSlider 1", "wait 1", "show");
                Assert.Equal("Exchange 1", Session.Label(output, "BattlePassShopExchangeMessageBox/m_labExchangeNum"));
                output = session.Send("click BattlePassShopExchangeMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("10", Session.Label(output, "BattlePass/m_lab_currency"));
                Assert.DoesNotContain("BattlePass/m_shopPage/m_shopItem", output);
                // After the exchange only the shop page is shown: no bonus page, and the shop
                // tab's background 3 instead of the bonus tab's 1.
                Assert.DoesNotContain("BattlePass/m_bonusPage", output);
                Assert.DoesNotContain("BattlePass/m_toggleBg1", output);
                Assert.Contains("BattlePass/m_toggleBg3", output);
                Assert.Equal("Great Enhancement Stone", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"));
                // A shop row shows its own rarity's background (Sr) and none of the marks that don't apply.
                Assert.Contains("BattlePass/m_shopPage/m_grid/Product_0/m_srBg", output);
                // None of the other rarity backgrounds, the sell-out or lock mark, or the red
                // point prints for Product_0.
                foreach (string mark in new[] { "m_rBg", "m_ssrBg", "m_urBg", "m_sellOut", "m_lock", "m_redPoint" })
                    Assert.DoesNotContain("BattlePass/m_shopPage/m_grid/Product_0/" + mark, output);

                output = session.Send("click SeasonReceiveAward/btn_ok", "click BattlePass/m_shopPage/m_grid/Product_1/btn_exchange", "wait 1", "show");
                // Product_1 costs more coins than are left, so its box shows the currency shortage
                // node.
                Assert.Contains("BattlePassShopExchangeMessageBox/CurrencyShortage", output);

                output = session.Send("click BattlePassShopExchangeMessageBox/btn_close", "click BattlePass/btn_full_service", "wait 1", "click BattlePass/m_fullServiceBonusPage/btn_servers", "wait 2", "show");
                Assert.Equal("38 more buyers to go", Session.Label(output, "BattlePass/m_fullServiceBonusPage/sliderLable1"));
                Assert.Equal("Stand-in server 2", Session.Label(output, "ParticipateServerMessageBox/m_grid/serverItem_1/m_serverName"));
                Assert.DoesNotContain("BattlePass/m_shopPage", output);
                Assert.Contains("BattlePass/m_toggleBg0", output);
                // Below the level limit (10) a reached stage is still under way.
                Assert.Contains("BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_underwayBtn", output);

                // Taking daily task 1 gives 80 exp: 40 + 80 = 120, so level 6 becomes 7 with
                // 20/100 left.
                output = session.Send("click ParticipateServerMessageBox/btn_close", "click BattlePass/btn_task", "wait 1", "click BattlePass/m_taskPage/m_grid/task_1/m_receiveBtn", "wait 2", "show");
                Assert.Equal("Task award received: 80 pass exp.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("7", Session.Label(output, "BattlePass/m_taskPage/m_battlePassLevel"));
                Assert.Equal("20/100", Session.Label(output, "BattlePass/m_taskPage/m_experienceNum"));
                // The taken task row shows its complete mark, and the task template does not
                // print.
                Assert.DoesNotContain("BattlePass/m_taskPage/m_taskItem", output);
                Assert.Contains("BattlePass/m_taskPage/m_grid/task_1/m_complete", output);
                Assert.DoesNotContain("BattlePass/m_fullServiceBonusPage", output);
                Assert.Contains("BattlePass/m_toggleBg2", output);
                // The task page's own tabs: the daily tab's background alone, then the weekly one's.
                Assert.Contains("BattlePass/m_taskPage/m_toggleBg0", output);
                Assert.DoesNotContain("BattlePass/m_taskPage/m_toggleBg1", output);
                output = session.Send("click AlphaBoxPrefab", "click BattlePass/m_taskPage/btn_weekly", "wait 1", "show");
                Assert.Contains("BattlePass/m_taskPage/m_toggleBg1", output);
                Assert.DoesNotContain("BattlePass/m_taskPage/m_toggleBg0", output);
                // A level bought on the task tab leaves the bonus page hidden.
                output = session.Send("click BattlePass/m_taskPage/btn_buy_level", "wait 1", "click BuyBattlePassLevelMessageBox/btn_add", "click BuyBattlePassLevelMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("50", Session.Label(output, "BattlePass/m_lab_InoriStone"));
                Assert.Contains("BattlePass/m_taskPage/m_toggleBg1", output);
                Assert.DoesNotContain("BattlePass/m_bonusPage", output);
                output = session.Send("click AlphaBoxPrefab", "click BattlePass/btn_bonus", "wait 1", "show");
                // Back on the bonus tab the level is 8.
                Assert.Equal("8", Session.Label(output, "BattlePass/m_bonusPage/m_battlePassLevel"));
                // The frame counts the levels bought since: levels 2 to 4 unclaimed.
                Assert.Equal("9000", Session.Label(output, "BattlePass/m_bonusPage/m_rewardFrame0/m_rewardFrameAwardItems0/mLabNum"));
                Assert.DoesNotContain("BattlePass/m_taskPage", output);
                Assert.DoesNotContain("BattlePass/m_toggleBg2", output);
                Assert.Contains("BattlePass/m_toggleBg1", output);
                // The "+" by the pray stones closes the pass and opens the store (the code counts every phone as bound).
                output = session.Send("click BattlePass/m_lab_InoriStone/btn_add", "wait 1", "show");
                Assert.Equal("UIStoreNew", Session.TopWindow(output));
                // The windows line shows the store directly over the main interface, so the pass
                // was closed, not left below.
                Assert.Contains("windows: UIStoreNew > MainInterface ", output);

                // 50 gems for 50 stones pay for the 2 levels to the server-wide bonus's level limit, 10: its first stage can be collected.
                output = session.Send("click UIStoreNew/btn_close", "wait 1", "click MainInterface/btn_currency_exchange", "wait 2", "click CurrencyExchangeWindowPrefab/btn_exchange",
                    "click CurrencyExchangeConfirmBoxPrefab/btn_right", "wait 1", "click AlphaBoxPrefab", "click CurrencyExchangeWindowPrefab/btn_close", "wait 1",
                    "click MainInterface/m_battlePassBtn", "wait 3", "click BattlePass/m_bonusPage/btn_buy_level", "wait 1", "type BuyBattlePassLevelMessageBox/m_ExchangeSlider 1", "wait 1",
                    "click BuyBattlePassLevelMessageBox/btn_buy", "wait 2", "show");
                Assert.Equal("10", Session.Label(output, "BattlePass/m_bonusPage/m_battlePassLevel"));
                Assert.Equal("0", Session.Label(output, "BattlePass/m_lab_InoriStone"));
                output = session.Send("click AlphaBoxPrefab", "click BattlePass/btn_full_service", "wait 1", "show");
                // At level 10 the first server-wide stage offers Collect; stage 1 has no receive
                // button.
                Assert.Equal("Collect", Session.Label(output, "BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_btnStateName"));
                Assert.DoesNotContain("BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages1/m_receiveBtn", output);
                // The same player on a second device opens the same page before the first collects.
                using (Session second = new Session(session))
                {
                    second.Open();
                    output = second.Send("wait 3", "click LoginPersonalConcealBox/m_pobjMain/btn_agree", "wait 3", "click LoginRegister", "wait 2", "click LoginMainMessagebox/m_pobjPwdLogin",
                        "type LoginMainMessagebox/m_pobjPwdPanel/m_objAccount alice", "type LoginMainMessagebox/m_pobjPwdPanel/m_objPassword secret1", "click LoginMainMessagebox/m_pobjPwdPanel/mBtnLogin", "wait 2",
                        "click LoginMainMessagebox/m_pobjCheckList/btn_agree", "click LoginMainMessagebox/m_pobjSever/btn_enter", "wait 8",
                        "click MainInterface/m_battlePassBtn", "wait 3", "click BuyBattlePass/btn_close", "wait 1", "click BattlePass/btn_full_service", "wait 1", "show");
                    // Before either collects, both devices show Collect for stage 0.
                    Assert.Equal("Collect", Session.Label(output, "BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_btnStateName"));

                    // The first device collects: receiveGlobalAward with stage "0", x500, and the
                    // state turns to Received.
                    output = session.Send("click BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_receiveBtn", "wait 2", "show");
                    Assert.Equal("0", session.Form("receiveGlobalAward")["stage"]);
                    Assert.Equal("x500", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));
                    Assert.Equal("Received", Session.Label(output, "BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_btnStateName"));

                    // Collected once: the second device's collect is refused.
                    output = second.Send("click BattlePass/m_fullServiceBonusPage/m_buyPeopleNumStages0/m_receiveBtn", "wait 2", "show");
                    Assert.Equal("This award is already received.", Session.Label(output, "AlphaBoxPrefab/info"));
                    second.Close();
                }
                session.Close();
            }
        }

        /// <summary>
        /// The chop shop's exchange: points, goods count and step status before and after, then the
        /// rank lists with a second player.
        /// </summary>
        [Fact]
        public void ChopShopTakesTheGoodsForPointsGivesTheStepReachedThenHasNothingToTake()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(LoginTests.Script(Login, new[] { "click MainInterface/btn_chop_shop", "wait 3", "show" }));
                Assert.Equal("ChopShop", Session.TopWindow(output));
                // 80 points and 20 goods before the exchange; after it, 200 points, 0 goods, and
                // step 001 received with a bonus box.
                Assert.Equal("80 Point", Session.Label(output, "ChopShop/m_strlabelPointCnt"));
                Assert.Equal("20", Session.Label(output, "ChopShop/m_GoodGrid/000/m_labelCount"));
                Assert.Contains("ChopShop/m_ItemGrid/001/m_UILabelUnAchievement", output);

                output = session.Send("click ChopShop/m_buttonExchange", "wait 3", "show");
                Assert.Equal("200 Point", Session.Label(output, "ChopShop/m_strlabelPointCnt"));
                Assert.Equal("0", Session.Label(output, "ChopShop/m_GoodGrid/000/m_labelCount"));
                Assert.Equal("Received", Session.Label(output, "ChopShop/m_ItemGrid/001/m_strlabelStatus"));
                Assert.Equal("BonusShowBox", Session.TopMessageBox(output));
                // The main interface's gem label then reads 120.
                Assert.Equal("120", Session.Label(output, "MainInterface/m_pobjGemLabel"));

                // A second exchange with no goods left sends no second GetReward, which
                // Assert.Single checks.
                output = session.Send("click BonusShowBox", "wait 1", "click ChopShop/m_buttonExchange", "wait 1", "click ChopShop/btn_rank", "wait 2", "show");
                Assert.Single(session.Ops, op => op == "GetReward");
                Assert.Equal("Mira", Session.Label(output, "ChopShopRankInterface/m_objGrids/000/m_labelName"));
                // The ranks are the points the shop keeps, the held players' among them: the player's 200 after Tamsin's 600.
                string alice = session.Form("EditNickName")["NickName"];
                // Row 003 is the first player with 200 points.
                Assert.Equal(alice, Session.Label(output, "ChopShopRankInterface/m_objGrids/003/m_labelName"));
                Assert.Equal("200", Session.Label(output, "ChopShopRankInterface/m_objGrids/003/m_labelChievement"));

                // A second player, who keeps the shop's first 80 points: both in the top list by points, its own row in my rank, a row's head picture opens its player.
                string brian;
                using (Session second = new Session(session))
                {
                    second.Open();
                    // The second player logs in as brian and his nickname is read the same way.
                    second.Send(Login.Select(c => c.Replace(" alice", " brian")).ToArray());
                    brian = second.Form("EditNickName")["NickName"];
                    output = second.Send("click MainInterface/btn_chop_shop", "wait 3", "click ChopShop/btn_rank", "wait 2", "show");
                    Assert.Equal(alice, Session.Label(output, "ChopShopRankInterface/m_objGrids/003/m_labelName"));
                    Assert.Equal(brian, Session.Label(output, "ChopShopRankInterface/m_objGrids/004/m_labelName"));
                    // Row 004 is the second player with 80 points; his own rank view shows rank 5
                    // in that row.
                    Assert.Equal("80", Session.Label(output, "ChopShopRankInterface/m_objGrids/004/m_labelChievement"));
                    output = second.Send("click ChopShopRankInterface/btn_my_rank", "wait 2", "show");
                    Assert.Equal("5", Session.Label(output, "ChopShopRankInterface/m_objGrids/004/m_labelRank"));
                    Assert.Equal(brian, Session.Label(output, "ChopShopRankInterface/m_objGrids/004/m_labelName"));
                    // Tapping row 003's head picture opens the first player's info at level 1.
                    output = second.Send("click ChopShopRankInterface/m_objGrids/003/m_objHeaderTex", "wait 2", "show");
                    Assert.Equal("Lv.1 " + alice, Session.Label(output, "PlayerInfo/m_labPlayerName"));
                    second.Close();
                }
                // Back on the first device, its own rank view lists both players in rows 003 and
                // 004.
                output = session.Send("click ChopShopRankInterface/btn_my_rank", "wait 2", "show");
                Assert.Equal(alice, Session.Label(output, "ChopShopRankInterface/m_objGrids/003/m_labelName"));
                Assert.Equal(brian, Session.Label(output, "ChopShopRankInterface/m_objGrids/004/m_labelName"));
                output = session.Send("click ChopShopRankInterface/m_objGrids/001/m_objHeaderTex", "wait 2", "show");
                Assert.Equal("Lv.45 Rowan", Session.Label(output, "PlayerInfo/m_labPlayerName"));

                output = session.Send("click PlayerInfo/btn_close", "wait 1", "click ChopShopRankInterface/btn_award", "wait 2", "show");
                // The award list's second tier covers ranks 2 to 10.
                Assert.Equal("2~10", Session.Label(output, "ChopShopAward/m_objGrids/001/m_labelRankNum"));
                session.Close();
            }
        }

        /// <summary>
        /// The server-wide page's red point with a fifth stage added to the prepared pass data.
        /// </summary>
        [Fact]
        public void BattlePassServerWideBonusWithAFifthStageShowsItsRedPoint()
        {
            // Pass level 20, five server-wide stages all reached, the first four received: the fifth is still to take.
            using (Session session = BattleTests.Start(data =>
            {
                // BattleTests.Start's callback rewrites this JSON under the data folder it
                // receives; the session it returns is already open, as the test sends to it
                // without calling Open.
                string path = Path.Combine(data, "bpass", "api", "getAllInfo.json");
                // Text replacements: level 2 → 20, buyers 12 → 300, stages 0–3 marked received,
                // and a fifth stage at 250 buyers with a 3000 award. A replacement that finds
                // nothing leaves the file as it was.
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"roleinfo\": {\"level\": 2,", "\"roleinfo\": {\"level\": 20,")
                    .Replace("\"vip_purchased\": 12", "\"vip_purchased\": 300").Replace("\"award_received\": []", "\"award_received\": [0, 1, 2, 3]")
                    .Replace("\"AwardValue\": 50}]}]", "\"AwardValue\": 50}]}, {\"upg_cum\": 250, \"awards\": [{\"AwardType\": 1, \"AwardValue\": 3000}]}]"));
            }))
            {
                string output = session.Send("click MainInterface/m_battlePassBtn", "wait 3", "click BuyBattlePass/btn_close", "wait 1", "click BattlePass/btn_full_service", "wait 1", "show");
                Assert.DoesNotContain(session.Errors, e => e.Contains("Exception"));
                // The tabs' red points are all worked out: the server-wide one on, the shop's (nothing new) off.
                Assert.Contains("BattlePass/m_toggleRedPoint0", output);
                Assert.DoesNotContain("BattlePass/m_toggleRedPoint3", output);
                Assert.Equal("300 players bought the pass", Session.Label(output, "BattlePass/m_fullServiceBonusPage/m_lable_peopleNum"));
                session.Close();
            }
        }

        [Fact]
        public void BattlePassShowsTheMinutesLeftInItsLastHour()
        {
            // Thirty minutes and five seconds left: the hours and minutes show, not the seconds alone.
            using (Session session = BattleTests.Start(data =>
            {
                // left_time goes from 1209600 to 1805 seconds; worked value: 1805 s is 30 min 5 s.
                string path = Path.Combine(data, "bpass", "api", "getAllInfo.json");
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"left_time\": \"1209600\"", "\"left_time\": \"1805\""));
            }))
            {
                string output = session.Send("click MainInterface/m_battlePassBtn", "wait 3", "click BuyBattlePass/btn_close", "wait 1", "show");
                // Both the bonus page and the task page show the hours and minutes, with 0 hours.
                Assert.Equal("0 hours 30 minutes left", Session.Label(output, "BattlePass/m_bonusPage/m_remainTime"));
                output = session.Send("click BattlePass/btn_task", "wait 1", "show");
                Assert.Equal("0 hours 30 minutes left", Session.Label(output, "BattlePass/m_taskPage/m_remainTime"));
                session.Close();
            }
        }

        [Fact]
        public void BattlePassShopUnlocksAGoodOnceItsLevelIsBought()
        {
            // Storm Hawk unlocks at pass level 3: locked at level 2, open with its stock after a level is bought.
            using (Session session = BattleTests.Start(data =>
            {
                // The rarity-3 good's unlock level goes from 1 to 3.
                string path = Path.Combine(data, "bpass", "api", "getAllInfo.json");
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"rarity\": 3, \"unlock_level\": 1", "\"rarity\": 3, \"unlock_level\": 3"));
            }))
            {
                string output = session.Send("click MainInterface/m_battlePassBtn", "wait 3", "click BuyBattlePass/btn_close", "wait 1", "click BattlePass/btn_shop", "wait 1", "show");
                // At pass level 2 Product_1 carries its lock.
                Assert.Contains("BattlePass/m_shopPage/m_grid/Product_1/m_lock", output);
                // Buying one level with add reaches 3; AlphaBoxPrefab is dismissed before
                // returning to the shop.
                output = session.Send("click BattlePass/btn_bonus", "wait 1", "click BattlePass/m_bonusPage/btn_buy_level", "wait 1", "click BuyBattlePassLevelMessageBox/btn_add", "wait 1",
                    "click BuyBattlePassLevelMessageBox/btn_buy", "wait 2", "click AlphaBoxPrefab", "click BattlePass/btn_shop", "wait 1", "show");
                Assert.DoesNotContain("BattlePass/m_shopPage/m_grid/Product_1/m_lock", output);
                // Product_1 is then unlocked, with stock text 0 of 1 for the season.
                Assert.Equal("This season: 0/1", Session.Label(output, "BattlePass/m_shopPage/m_grid/Product_1/m_inventoryNum"));
                session.Close();
            }
        }

        [Fact]
        public void BattlePassTaskTabListsAFinishedTaskAfterTheUnfinishedOnes()
        {
            // Four daily tasks, the second finished: the three unfinished come first, the finished one last.
            using (Session session = BattleTests.Start(data =>
            {
                // Two unfinished daily tasks (ids 3 and 4) are inserted right after the finished,
                // untaken one.
                string path = Path.Combine(data, "bpass", "api", "getAllInfo.json");
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"finished\": true, \"rewared\": false}], \"weekly\"",
                    "\"finished\": true, \"rewared\": false}, {\"quest_id\": 3, \"class\": 0, \"type\": 1, \"value\": 5, \"exp\": 60, \"description\": \"Win 5 battles\", \"jump\": \"\", \"progress\": 1, \"finished\": false, \"rewared\": false}, " +
                    "{\"quest_id\": 4, \"class\": 0, \"type\": 1, \"value\": 2, \"exp\": 40, \"description\": \"Clear 2 stages\", \"jump\": \"\", \"progress\": 0, \"finished\": false, \"rewared\": false}], \"weekly\""));
            }))
            {
                string output = session.Send("click MainInterface/m_battlePassBtn", "wait 3", "click BuyBattlePass/btn_close", "wait 1", "click BattlePass/btn_task", "wait 1", "show");
                // Row task_3, the fourth and last, is the finished task with its receive button,
                // so it is sorted after the three unfinished ones.
                Assert.Equal("Log in today", Session.Label(output, "BattlePass/m_taskPage/m_grid/task_3/m_name"));
                Assert.Contains("BattlePass/m_taskPage/m_grid/task_3/m_receiveBtn", output);
                session.Close();
            }
        }
    }
}

