/*
 * End-to-end tests that drive the game client through scripted commands (click, drag, tap, wait,
 * show) sent to a Session, then check the text those commands return and the requests the
 * session's server recorded. Each test signs in, then walks arena screens in order: rank battle,
 * free battle, tournaments, rank season, arena king, boss war, thieves and the competition season.
 * Server state such as level, month card, thieves or schedule is set through session.Server before
 * or between steps, and the assertions after that point depend on it. Within a test each Send
 * continues from the windows the previous one left open.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each Fact builds its own Session in a using block and calls Close as its last step, and the
    /// using block still disposes the session when an assertion throws first. Inside a Fact, steps
    /// can't be reordered or dropped without shifting every assertion after them, because each one
    /// reads the state the earlier steps produced.
    /// </summary>
    public class ArenaTests
    {
        /// <summary>
        /// The shared sign-in commands, built once from LoginTests' consent, register and nick-name
        /// steps. The script names the account alice, which is why the server setters below target
        /// alice, and why the free-battle fragment test replaces ' alice' with ' brian' to sign in
        /// a second player.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// Rank battle from its records to a won fight, free battle with fragments and cool-down,
        /// then both tournaments: the coin one refused at the starting level, and the ended gem one
        /// browsed day by day, with its decks and replays checked at levels 15 and 61.
        /// </summary>
        [Fact]
        public void ArenaRankBattleFreeBattleAndATournamentLockedByLevel()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // In the command script, wait lets the client run on so windows open and server
                // replies arrive before the next step, and show appends a dump of the open windows
                // and their labels to the text Send returns. The assertions read only that text
                // and the server's recorded requests.
                string output = session.Send("click MainInterface/btn_arena", "wait 1", "click Arena/btn_rank_battle", "wait 1", "click RankBattle/btn_record", "wait 1", "show");
                // BattleRecordsInterface is on top, yet the RankBattle labels below are still read
                // from the same dump, so windows beneath the top one stay in it; 120 is the
                // player's starting rank, which the fight further on lowers.
                Assert.Equal("BattleRecordsInterface", Session.TopWindow(output));
                Assert.Equal("Ragna", Session.Label(output, "RankBattle/m_objGrids/000/m_labelName"));
                Assert.Equal("77%", Session.Label(output, "RankBattle/m_objGrids/000/m_labelRate"));
                Assert.Equal("120", Session.Label(output, "RankBattle/m_objMyRank"));

                // One Send with two show commands: the rank list's row is read from the first dump
                // and the awards' rows from the second, each path taken from the dump where its
                // window was open.
                output = session.Send("click BattleRecordsInterface/btn_back", "click RankBattle/btn_rank", "wait 1", "show", "click RankInterface/btn_awards", "wait 1", "show");
                Assert.Equal("Kaede", Session.Label(output, "RankInterface/scroll/grid/000/m_labelName"));
                // Award rows: row 000 pays 500, and row 001 covers ranks 2 to 10, written as 2~10.
                Assert.Equal("x 500", Session.Label(output, "RankBattleAwards/m_Cycle/m_objGrids/000/m_lblAwardCount"));
                Assert.Equal("2~10", Session.Label(output, "RankBattleAwards/m_Cycle/m_objGrids/001/m_labelRankNum"));

                // Buying one more rank fight goes through the recharge confirm box; exactly one
                // BuyRankTime request may leave the client, and the fight count label then reads
                // 1.
                output = session.Send("click RankBattleAwards/btn_back", "click RankInterface/btn_back", "click RankBattle/btn_add_count", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("1", Session.Label(output, "RankBattle/m_objBattleCnt"));
                Assert.Equal(1, session.Ops.Count(op => op == "BuyRankTime"));

                // Row 001 (Milla, one place above the player) is chosen before btn_fight; wait 3
                // reaches the battleground for the first show, and wait 9 more lets the fight end
                // so the result box can be confirmed.
                output = session.Send("click RankBattle/m_objGrids/001", "click RankBattle/btn_fight", "wait 3", "show", "wait 9", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // Worked through: the player starts at 120 and Milla at 119; the request carries
                // her 119 as CompetitorRank, and the win gives the player 119 while her row drops
                // to 120.
                Assert.Equal("119", session.Form("RankFight")["CompetitorRank"]);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.12 Milla\"", output);
                Assert.Equal("119", Session.Label(output, "RankBattle/m_objMyRank"));
                Assert.Equal("120", Session.Label(output, "RankBattle/m_objGrids/001/m_labelRank"));

                // A row's head picture opens that row's player; the rank list holds the player at the rank the fight left (119), Milla below.
                output = session.Send("click RankBattle/m_objGrids/000/m_objHeaderTex", "wait 2", "show", "click PlayerInfo/btn_close", "wait 1", "click RankBattle/btn_rank", "wait 1",
                    "click RankInterface/scroll/grid/004/m_objHeaderTex", "wait 2", "show");
                // This Send shows two PlayerInfo windows. Cutting the output at the last
                // 'windows:' drops the final dump, so this read gets the first one, Ragna from
                // fight row 000; the unsliced reads further down get Milla, opened from the rank
                // list's row 004.
                Assert.Equal("Lv.14 Ragna", Session.Label(output.Substring(0, output.LastIndexOf("windows:")), "PlayerInfo/m_labPlayerName"));
                // The rank list's row 003 must carry the nick name the login sent in its
                // EditNickName request, next to the 119 the fight left.
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "RankInterface/scroll/grid/003/m_labelName"));
                Assert.Equal("119", Session.Label(output, "RankInterface/scroll/grid/003/m_labelRank"));
                // The won fight counts as the player's own: one fight, all won.
                Assert.Equal("1", Session.Label(output, "RankInterface/scroll/grid/003/m_labelCnt"));
                Assert.Equal("100%", Session.Label(output, "RankInterface/scroll/grid/003/m_labelRate"));
                // Row 004, one below the player's row 003, is Milla at 120, the rank she fell to.
                Assert.Equal("Lv.12 Milla", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                Assert.Equal("120", Session.Label(output, "PlayerInfo/m_labArenaRank"));

                // The last show in this script comes before PlayerInfo/btn_close, so the dump
                // still has PlayerInfo on top; the close and the wait after it change nothing the
                // assertions read.
                output = session.Send("click PlayerInfo/btn_close", "wait 1", "click RankInterface/btn_back", "click RankBattle/btn_back", "click Arena/btn_free_battle", "wait 1",
                    "click FreeBattle/m_objGrids/000/m_objHeaderTex", "wait 2", "show", "click PlayerInfo/btn_close", "wait 1");
                Assert.Equal("PlayerInfo", Session.TopWindow(output));
                // Row 000 of the free-battle list is Orvin at level 2, and row 001 is Sela.
                Assert.Equal("Lv.2 Orvin", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                Assert.Equal("Sela", Session.Label(output, "FreeBattle/m_objGrids/001/m_labelName"));

                // The magic fragments: a fragment's tip tells its number, whether it is held (chip.php?do=GetUserChip) and how it is won.
                output = session.Send("click FreeBattle/btn_fragment", "wait 1", "click MagicCardFragment/m_MagicCards4", "show", "click MagicCardFragment/m_MagicCards1", "show", "click MagicCardFragment/btn_return", "wait 1");
                // Opening the fragment window asks the server which fragments the player holds
                // (GetUserChip) before any tip is read.
                Assert.Contains("GetUserChip", session.Ops);
                // Two tips in one Send. The sliced output keeps the first show, after
                // m_MagicCards4, which tells fragment 5, held. The whole output gives the later
                // show, after m_MagicCards1, which tells fragment 2, not held.
                Assert.Equal("Magic fragment 5 (Collected): won on the map's stages.", Session.Label(output.Substring(0, output.LastIndexOf("windows:")), "MagicCardFragment/m_tipText"));
                Assert.Equal("Magic fragment 2 (Not collected): won in free battles against players who carry a chip.", Session.Label(output, "MagicCardFragment/m_tipText"));

                // The row chosen is the opponent: Sela with her own cards; the free-battle cool-down then holds a second fight until it is bought off.
                output = session.Send("click FreeBattle/m_objGrids/001", "click FreeBattle/btn_fight", "wait 3", "show", "wait 9", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click FreeBattle/btn_fight", "wait 1", "show");
                // 40002 is Sela's id, from the row 001 clicked before btn_fight; the fragment test
                // further down has Orvin in row 000 as 40001.
                Assert.Equal("40002", session.Form("FreeFight")["Competitor"]);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.1 Sela\"", output);
                // def_1 in the opponent's waiting list is Ash Imp, one of Sela's own cards, so her
                // deck is the one loaded.
                Assert.Contains("BattleGround/Opponent/m_pobjWaitingList/def_1/locatorCardObject/CardHead(Clone)/label_name: label \"Ash Imp\"", output);
                // The second btn_fight meets the cool-down: the client shows a message box and
                // sends no request, so FreeFight is still counted once.
                Assert.Equal("Still cooling down. Please wait.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal(1, session.Ops.Count(op => op == "FreeFight"));

                // Buying the cool-down off goes through the recharge confirm box, sends
                // BuyFreeTime and leaves the timer label at 00:00:00.
                output = session.Send("click AlphaBoxPrefab", "click FreeBattle/btn_buy_time", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Contains("BuyFreeTime", session.Ops);
                Assert.Equal("00:00:00", Session.Label(output, "FreeBattle/m_labelCDTime/m_labelTimeTxt"));

                // The coin tournament's check-in is refused at the player's starting level with a
                // message naming level 15, and no Apply request goes out; its name label shows
                // Kaede.
                output = session.Send("click FreeBattle/btn_back", "click Arena/btn_melee", "wait 1", "click TournamentMainInterface/btn_check_in_coin", "wait 1", "show");
                Assert.Equal("Kaede", Session.Label(output, "TournamentMainInterface/m_labelNameCoin"));
                Assert.Equal("The tournament opens at level 15.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Apply", session.Ops);

                // The ended gem tournament's record is the player's own: its name and games (level 1: lost to Bob, then to Dan, knocked out on day 1).
                string nick = session.Form("EditNickName")["NickName"];
                // The gem tournament (btn_check_in_cash) reads its record with GetRecord type 2,
                // while the coin sign-up in the next test sends Apply type 1.
                output = session.Send("click AlphaBoxPrefab", "click TournamentMainInterface/btn_check_in_cash", "wait 1", "click TournamentInfoInterface/btn_day1", "click TournamentInfoInterface/btn_my_games", "wait 1",
                    "click DetailGamesInterface/btn_games", "wait 1", "show");
                Assert.Equal("2", session.Form("GetRecord")["type"]);
                Assert.Equal(nick, Session.Label(output, "TournamentInfoInterface/m_labelName"));
                // Lost 2 and Knocked out: the player lost both games on day 1.
                Assert.Equal("2", Session.Label(output, "TournamentInfoInterface/m_strLabelLostPerson"));
                Assert.Equal("Knocked out", Session.Label(output, "TournamentInfoInterface/m_strLabelStatus"));
                // Bob is on the left of game 000, the one he won, and the player is on the right
                // of game 001.
                Assert.Equal("Bob", Session.Label(output, "DetailGamesInterface/scroll/grid/000/m_labelLeftName"));
                Assert.Equal(nick, Session.Label(output, "DetailGamesInterface/scroll/grid/001/m_labelRightName"));
                // A game's replay shows only on the tournament's third day; a player without friends has no friends' games.
                Assert.DoesNotContain("DetailGamesInterface/scroll/grid/000/btn_play", output);
                Assert.DoesNotContain("DetailGamesInterface/m_objTarget", output);
                Assert.DoesNotContain("FriendGamesInterface/scroll/grid/000", output);
                // A game's player opens that player's tournament deck: Bob, who won the first game.
                output = session.Send("click FriendGamesInterface/btn_back", "click DetailGamesInterface/scroll/grid/000/m_objLeftPerson", "wait 1", "show", "click TournamentCardGroupInterface/btn_back", "wait 1");
                // Requests is searched for any GetCardGroup carrying Uid 20001, Bob's id;
                // TryGetValue lets a request without a Uid field fail the match instead of
                // throwing.
                Assert.Contains(session.Server.Requests, r => r.Op == "GetCardGroup" && r.Form.TryGetValue("Uid", out string uid) && uid == "20001");
                Assert.Equal("Bob", Session.Label(output, "TournamentCardGroupInterface/m_labelName"));

                // Day 3 swiped back to day 2: the final four's heads open their decks (Kaede's own cards); day 3's final games replay to the result box.
                output = session.Send("click DetailGamesInterface/btn_back", "click TournamentInfoInterface/btn_day3", "wait 2",
                    "drag TournamentInfoInterface/m_draggablePanel/m_objDays2 1200 0", "wait 1", "click TournamentInfoInterface/btn_left1", "wait 1", "show");
                Assert.Contains("TournamentInfoInterface/m_uiSpriteButtons1: sprite day1", output);
                Assert.Equal("20005", session.Form("GetCardGroup")["Uid"]);
                Assert.Equal("Kaede", Session.Label(output, "TournamentCardGroupInterface/m_labelName"));
                // Kaede's first card, in slot m_objCards0, is Iron Knight.
                Assert.Equal("Iron Knight", Session.Label(output, "TournamentCardGroupInterface/m_objCardGroup/m_objCards0/CardSmall(Clone)/label_name"));
                // Another player's deck can't be dealt anew or set: no new-deal button, and the set button is dead.
                Assert.DoesNotContain("TournamentCardGroupInterface/btn_change_cards", output);
                // btn_set_cards on another player's deck does nothing: after the click and the
                // wait, the card group window is still on top.
                output = session.Send("click TournamentCardGroupInterface/btn_set_cards", "wait 1", "show");
                Assert.Equal("TournamentCardGroupInterface", Session.TopWindow(output));
                // Orvin's deck in use holds one card; his tournament deck is seven, the prize card and six others.
                output = session.Send("click TournamentCardGroupInterface/btn_back", "wait 1", "click TournamentInfoInterface/btn_right2", "wait 1", "show");
                Assert.Equal("40001", session.Form("GetCardGroup")["Uid"]);
                Assert.Equal("Orvin", Session.Label(output, "TournamentCardGroupInterface/m_labelName"));
                Assert.Equal("Storm Hawk", Session.Label(output, "TournamentCardGroupInterface/m_objCardGroup/m_objCards6/CardSmall(Clone)/label_name"));
                // Day 3's games: the first friend game's details, then game 001's right player
                // (Tamsin, uid 20025), then that game's replay. wait 14 lets the replay run on to
                // its result box.
                output = session.Send("click TournamentCardGroupInterface/btn_back", "wait 1", "click TournamentInfoInterface/btn_day3", "click TournamentInfoInterface/btn_my_games", "wait 1",
                    "click FriendGamesInterface/scroll/grid/000/btn_detail", "wait 1", "show", "click FriendDetailGamesInterface/scroll/grid/001/m_objRightPerson", "wait 1", "show",
                    "click TournamentCardGroupInterface/btn_back", "wait 1", "click FriendDetailGamesInterface/scroll/grid/001/btn_play", "wait 14", "show");
                Assert.Contains(session.Server.Requests, r => r.Op == "GetCardGroup" && r.Form.TryGetValue("Uid", out string uid) && uid == "20025");
                Assert.Equal("Tamsin", Session.Label(output, "TournamentCardGroupInterface/m_labelName"));
                // Kaede is named champion, and the friend game's row is in the winners' group.
                Assert.Equal("Kaede", Session.Label(output, "TournamentInfoInterface/m_uilabelChampionName"));
                Assert.Equal("Winners' group", Session.Label(output, "FriendGamesInterface/scroll/grid/000/m_strLabelStatus"));
                Assert.Equal("Tamsin", Session.Label(output, "FriendDetailGamesInterface/scroll/grid/001/m_labelRightName"));
                // TopMessageBox reads the result box over the battleground, and the opponent label
                // carries Tamsin's level 60.
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("Lv.60 Tamsin", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));

                // A coin deck set at level 15 (a new deal, seven cards and the prize) leaves the ended gem tournament's own deck as it was played,
                // and at level 61, the player its champion, the deck its final's replay plays.
                session.Server.SetLevel("alice", 15);
                // The command array is built with Concat: Enumerable.Range(0, 7) yields the clicks
                // on CardElement_0 to CardElement_6, then the prize is set on slot m_objCards3 and
                // the deck is joined, before the gem tournament's deck is opened and shown.
                output = session.Send(new[] { "click BattleResultBoxPrefab/btn_sure", "wait 1", "click FriendDetailGamesInterface/btn_back", "click FriendGamesInterface/btn_back", "click TournamentInfoInterface/btn_back",
                    "wait 1", "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_close", "wait 1", "click TournamentMainInterface/btn_check_in_coin", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1",
                    "click ChangeCardsInterface/btn_change", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click ChangeCardsInterface/btn_return", "wait 1" }
                    .Concat(Enumerable.Range(0, 7).Select(i => "click SetCardInterface/loopPanel/m_parentCardLoop/CardElement_" + i)).Concat(new[] { "click SetCardInterface/btn_set_prize",
                    "click SetCardInterface/m_objSelectCards/m_objCards3", "click SetCardInterface/btn_join", "wait 1", "show", "click AlphaBoxPrefab", "click TournamentCardGroupInterface/btn_back", "wait 1",
                    "click TournamentMainInterface/btn_check_in_cash", "wait 1", "click TournamentInfoInterface/btn_cards_info", "wait 1", "show", "click TournamentCardGroupInterface/btn_back", "wait 1" }).ToArray());
                // The first dump, taken after joining, shows the new coin deck's attack of 3600.
                // The final dump, the gem tournament's deck, still shows 2600 with Storm Hawk in
                // the seventh slot, so setting one deck left the other as it was played.
                Assert.Equal("3600", Session.Label(output.Substring(0, output.LastIndexOf("windows:")), "TournamentCardGroupInterface/m_labelCardsATK"));
                Assert.Equal("2600", Session.Label(output, "TournamentCardGroupInterface/m_labelCardsATK"));
                Assert.Equal("Storm Hawk", Session.Label(output, "TournamentCardGroupInterface/m_objCardGroup/m_objCards6/CardSmall(Clone)/label_name"));
                // At level 61 the final's replay, game 000 of the first friend game, puts the
                // player on the Myself side, labelled with the new level and with Iron Knight in
                // slot atk_1.
                session.Server.SetLevel("alice", 61);
                output = session.Send("click TournamentInfoInterface/btn_back", "wait 1", "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_close", "wait 1",
                    "click TournamentMainInterface/btn_check_in_cash", "wait 1", "click TournamentInfoInterface/btn_day3",
                    "click TournamentInfoInterface/btn_my_games", "wait 1", "click FriendGamesInterface/scroll/grid/000/btn_detail", "wait 1", "click FriendDetailGamesInterface/scroll/grid/000/btn_play", "wait 3", "show");
                Assert.Equal("Lv.61 " + nick, Session.Label(output, "BattleGround/Myself/m_pobjLabelNickName"));
                Assert.Equal("Iron Knight", Session.Label(output, "BattleGround/Myself/m_pobjWaitingList/atk_1/locatorCardObject/CardHead(Clone)/label_name"));
                // Close ends the session explicitly before the using block disposes it.
                session.Close();
            }
        }

        /// <summary>
        /// Coin tournament sign-up at level 15, with its fee and a deck not yet set, then a rank
        /// season fight won against Gorm.
        /// </summary>
        [Fact]
        public void TournamentSignUpDealsTheCardsAndTheRankSeasonShowsItsRivals()
        {
            using (Session session = new Session())
            {
                // Level 15 is set before Open, so the first login already reads it and
                // MainInterface shows LV.15.
                session.Server.SetLevel("alice", 15);
                session.Open();
                session.Send(Login);
                // The player's own deck in the ended gem tournament, none set: the seven it played with, and back leaves it.
                string output = session.Send("click MainInterface/btn_arena", "wait 1", "click Arena/btn_melee", "wait 1", "click TournamentMainInterface/btn_check_in_cash", "wait 1",
                    "click TournamentInfoInterface/btn_cards_info", "wait 1", "show", "click TournamentCardGroupInterface/btn_back", "wait 1", "show");
                // 2600 is the same deck attack the first test reads for the ended gem tournament's
                // deck.
                Assert.Equal("2600", Session.Label(output, "TournamentCardGroupInterface/m_labelCardsATK"));
                Assert.Contains("TournamentCardGroupInterface/m_objCardGroup/m_objCards6/CardSmall(Clone)/label_name: label \"Storm Hawk\"", output);
                Assert.Equal("TournamentInfoInterface", Session.TopWindow(output));

                // Checking in to the coin tournament and confirming sends Apply type 1 and opens
                // the card change window, whose coin label reads 4000 after the fee.
                output = session.Send("click TournamentInfoInterface/btn_back", "wait 1", "click TournamentMainInterface/btn_check_in_coin", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("LV.15", Session.Label(output, "MainInterface/m_pobjLvLabel"));
                Assert.Equal("1", session.Form("Apply")["type"]);
                Assert.Equal("ChangeCardsInterface", Session.TopWindow(output));
                Assert.Contains("ChangeCardsInterface/m_UIGrid/m_StoreCard(Clone)/m_labelName: label \"Iron Knight\"", output);
                Assert.Equal("4000", Session.Label(output, "ChangeCardsInterface/m_labelCoins"));

                // Checking in again now opens the deck window, and leaving it with no deck set is
                // refused with a message. The last melee GetCardGroup request, picked by its path
                // among all GetCardGroup requests, asks for type 1.
                output = session.Send("click ChangeCardsInterface/btn_return", "wait 1", "click TournamentMainInterface/btn_check_in_coin", "wait 1", "click TournamentCardGroupInterface/btn_back", "wait 1", "show");
                Assert.Equal("1", session.Server.Requests.Last(r => r.Op == "GetCardGroup" && r.Path.Contains("melee")).Form["type"]);
                Assert.Equal("1200", Session.Label(output, "TournamentCardGroupInterface/m_labelHeroHP"));
                Assert.Equal("Set your tournament deck before leaving.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The server kept the entry fee: the user info read anew (the player's own info closed) has the client's 4000 coins.
                output = session.Send("click AlphaBoxPrefab", "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_close", "wait 1", "show");
                Assert.Equal("4000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                // The rank season: Talia heads the opponent rows, 5 fights remain, and the season
                // list, requested with GetRank Type 1, starts with Kaede.
                output = session.Send("click MainInterface/btn_rank_season", "wait 1",
                    "click RankBattleSeason/btn_rank", "wait 1", "show");
                Assert.Equal("Talia", Session.Label(output, "RankBattleSeason/m_objGrids/000/m_labelName"));
                Assert.Equal("5", Session.Label(output, "RankBattleSeason/m_objBattleCnt"));
                Assert.Equal("Kaede", Session.Label(output, "RankBattleSeasionList/scroll/grid/000/m_labelName"));
                Assert.Equal("1", session.Form("GetRank")["Type"]);

                // Row 001 is chosen, and the request carries CompetitorRank 42, Gorm's rank.
                output = session.Send("click RankBattleSeasionList/btn_back", "click RankBattleSeason/m_objGrids/001", "click RankBattleSeason/btn_fight", "wait 3", "show", "wait 9", "show",
                    "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("42", session.Form("RankFight")["CompetitorRank"]);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.18 Gorm\"", output);
                // Gorm's hero has level 18's HP and the fight won ends it at 0.
                Assert.Contains("BattleGround/Opponent/m_pobjLabelHP: label \"440\"", output);
                Assert.Equal("0", Session.Label(output, "BattleGround/Opponent/m_pobjLabelHP"));
                // After the win, fights left go from 5 to 4, the player's rank points read 1020,
                // and the player holds rank 42.
                Assert.Equal("4", Session.Label(output, "RankBattleSeason/m_objBattleCnt"));
                Assert.Equal("1020", Session.Label(output, "RankBattleSeason/m_MyRankInfo/m_objRankPoints"));
                Assert.Equal("42", Session.Label(output, "RankBattleSeason/m_MyRankInfo/m_labelRank"));
                session.Close();
            }
        }

        /// <summary>
        /// Arena king: the no-skill warning, choosing and fighting an opponent, zone ranks and
        /// awards, and a revenge fight.
        /// </summary>
        [Fact]
        public void ArenaKingWarnsOfSkillessCardsThenFindsOpponentsRanksAndRecords()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Looking for an opponent with a card that has no skill set opens a confirm box
                // first, and the hall behind it shows 100 cash.
                string output = session.Send("click MainInterface/btn_compete", "wait 2", "click ArenakingArenaHall/btn_get_opponent", "wait 1", "show");
                Assert.Equal("ArenakingArenaHall", Session.TopWindow(output));
                Assert.Equal("100", Session.Label(output, "ArenakingArenaHall/m_LabelCash"));
                Assert.Equal("A card in this deck has no skill set. Look for an opponent anyway?", Session.Label(output, "AgreeCancelBoxPrefab/info"));

                // Clicking _2 selects Hald: his row gets m_objSelect, and the value label reads
                // X5000.
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click GetOpponent/m_gridParent/_2", "show");
                Assert.Equal("GetOpponent", Session.TopWindow(output));
                Assert.Equal("Hald", Session.Label(output, "GetOpponent/m_gridParent/_2/m_labelName"));
                Assert.Equal("X5000", Session.Label(output, "GetOpponent/m_Value"));
                Assert.Contains("GetOpponent/m_gridParent/_2/m_objSelect", output);

                // _1 is clicked last, so Vesna (id 30001) is fought rather than Hald; the win
                // leaves the player 132 points and puts Vesna's row at rank 36.
                output = session.Send("click GetOpponent/m_gridParent/_1", "click GetOpponent/btn_fight", "wait 3", "show", "wait 9", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("30001", session.Form("Fight")["Opponent"]);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.24 Vesna\"", output);
                Assert.Equal("132", Session.Label(output, "GetOpponent/m_labelCurPoint"));
                Assert.Equal("36", Session.Label(output, "GetOpponent/m_gridParent/_1/m_labelRank"));

                // The player's zone ranks as the fight left them: the player took Vesna's 30, she is at 36.
                output = session.Send("click GetOpponent/btn_rank", "wait 1", "show");
                Assert.Equal("30", Session.Label(output, "ArenakingRank/m_DynamisObj/m_objGrids/001/m_labelRank"));
                Assert.Equal("Vesna", Session.Label(output, "ArenakingRank/m_DynamisObj/m_objGrids/002/m_labelName"));
                Assert.Equal("36", Session.Label(output, "ArenakingRank/m_DynamisObj/m_objGrids/002/m_labelRank"));

                // The war-zone rank is opened and left again, then zone jjc2 is opened and shows
                // Silver zone; the Errors check keeps any NullReferenceException from this round
                // trip out of the log.
                output = session.Send("click ArenakingRank/btn_all_war_zones", "wait 1", "click ArenakingAllWarZone/btn_war_zone_rank", "wait 1",
                    "click ArenakingRank/btn_all_war_zones", "wait 1", "click ArenakingAllWarZone/zones/grid/jjc2", "wait 1", "show");
                Assert.Equal("Silver zone", Session.Label(output, "ArenakingRank/m_warZone"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));

                // On the awards page, the last WarZoneRank request asked for zone 2, the one
                // opened, and the first award row covers ranks 1 to 10; OpenZoneInfo was sent on
                // the way.
                output = session.Send("click ArenakingRank/btn_all_war_zones", "wait 1", "click ArenakingAllWarZone/btn_awards", "wait 1", "show");
                Assert.Equal("Brannoc", Session.Label(output, "ArenakingRank/m_DynamisObj/m_objGrids/000/m_labelName"));
                Assert.Equal("2", session.Server.Requests.Last(r => r.Op == "WarZoneRank").Form["ZoneId"]);
                Assert.Equal("1~10", Session.Label(output, "ArenakingRankAwards/m_Rankparent/000/m_labelRankNum"));
                Assert.Contains("OpenZoneInfo", session.Ops);

                // Backing out to GetOpponent and opening revenge lists Hald. Clicking his row
                // starts the fight at once, without a separate fight button.
                output = session.Send("click ArenakingRankAwards/btn_back", "click ArenakingAllWarZone/btn_back", "click ArenakingRank/btn_back", "click GetOpponent/btn_revenge", "wait 1", "show");
                Assert.Equal("ArenakingRevengeList", Session.TopWindow(output));
                Assert.Equal("Hald", Session.Label(output, "ArenakingRevengeList/m_DynamisObj/m_objGrids/000/m_labelName"));

                output = session.Send("click ArenakingRevengeList/m_DynamisObj/m_objGrids/000", "wait 3", "show");
                // FightRevenge carries Hald's id 30002, and his HP label reads 480 at the show.
                Assert.Equal("30002", session.Form("FightRevenge")["Opponent"]);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.20 Hald\"", output);
                Assert.Equal("480", Session.Label(output, "BattleGround/Opponent/m_pobjLabelHP"));
                session.Close();
            }
        }

        /// <summary>
        /// Boss war without a month card: boss HP, honour, ranks and honour awards, then joining
        /// the fight.
        /// </summary>
        [Fact]
        public void BossWarShowsTheBossJoinsTheFightRanksAndHonourAwardsAndAutoBattleNeedsAMonthCard()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The auto-battle button is refused with a message, because the player has no
                // month card; the boss's 64000 of 100000 HP and the player's 120 honour are read
                // from the same dump.
                string output = session.Send("click MainInterface/btn_boss_war", "wait 2", "click BossWar/m_pobjButtonAutoBattle", "wait 1", "show");
                Assert.Equal("64000/100000", Session.Label(output, "BossWar/m_labelHP"));
                Assert.Equal("120", Session.Label(output, "BossWar/m_labelMyHonor"));
                Assert.Equal("Auto battle is for month card holders.", Session.Label(output, "AlphaBoxPrefab/info"));

                output = session.Send("click AlphaBoxPrefab", "click BossWar/btn_ranking", "wait 1", "show");
                Assert.Equal("Kaede", Session.Label(output, "BossWarRanks/m_Rankparent/Rank_0/m_labelName"));

                // btn_mine asks for the ranks around the player's own place: GetRanks starts at
                // 12, and row 0 shows the player's 120 honour.
                output = session.Send("click BossWarRanks/btn_mine", "wait 1", "click BossWarRanks/btn_awards", "wait 1", "show");
                Assert.Equal("12", session.Form("GetRanks")["StartRank"]);
                Assert.Equal("120", Session.Label(output, "BossWarRanks/m_Rankparent/Rank_0/m_labelHonor"));
                // The honour awards' row named 0000000003 covers ranks 0 to 100.
                Assert.Equal("0-100", Session.Label(output, "BossHonorAwards/m_Rankparent/0000000003/m_labelRankNum"));

                // The last of the Fight and GetBoss ops must be Fight, so joining sent a Fight
                // after the boss was last read.
                output = session.Send("click BossHonorAwards/btn_back", "click BossWarRanks/btn_back", "wait 1", "click BossWar/btn_fight", "wait 1", "show");
                Assert.Equal("Fight", session.Ops.Last(op => op == "Fight" || op == "GetBoss"));
                // The fight countdown starts at one minute and keeps running through the wait and
                // the show, so any value from 00:01:00 down to 00:00:58 is accepted.
                Assert.Contains(Session.Label(output, "BossWar/m_TimeCount/m_labelTimeTxt"), new[] { "00:01:00", "00:00:59", "00:00:58" });
                session.Close();
            }
        }

        /// <summary>
        /// With a month card the auto boss battle starts and lists each fight's coins and honour.
        /// </summary>
        [Fact]
        public void AutoBossFightsForAMonthCardHolderAndShowsTheResult()
        {
            using (Session session = new Session())
            {
                // A month card is set for alice before Open, so the login already has it.
                session.Server.SetMonthCard("alice", "2099-01-01 00:00:00");
                session.Open();
                session.Send(Login);
                // btn_start sends GetFightData while the auto boss window stays on top, and its
                // row 0001 shows 800 coins and 35 honour.
                string output = session.Send("click MainInterface/btn_boss_war", "wait 2", "click BossWar/m_pobjButtonAutoBattle", "wait 1", "click AutoBossInterface/btn_start", "wait 2", "show");
                Assert.Equal("AutoBossInterface", Session.TopWindow(output));
                Assert.Contains("GetFightData", session.Ops);
                Assert.Equal("800", Session.Label(output, "AutoBossInterface/m_pobjBattleList/0001/m_pobjCoins"));
                Assert.Equal("35", Session.Label(output, "AutoBossInterface/m_pobjBattleList/0001/m_pobjHonor"));
                session.Close();
            }
        }

        /// <summary>
        /// Thieves found for alice are listed, one is fought, and a stage sweep then meets a new
        /// one.
        /// </summary>
        [Fact]
        public void ThieveListShowsTheThievesFoundAndOneIsChosenToFight()
        {
            using (Session session = new Session())
            {
                // FindThieves runs before Open, so the list already holds thieves when it is first
                // shown.
                session.Server.FindThieves("alice");
                session.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_thieve_list", "wait 1", "show");
                Assert.Equal("ThieveList", Session.TopWindow(output));
                Assert.Equal("Mystic thief", Session.Label(output, "ThieveList/m_Thieveparent/Thieve_0/m_strIDThieveType"));
                // The attack labels read current over maximum: Thieve_0's current 1500 is wrapped
                // in [ffff00]...[-] colour markup, while Thieve_1, at full 5000, has none.
                Assert.Equal("[ffff00]1500[-]/5000", Session.Label(output, "ThieveList/m_Thieveparent/Thieve_0/m_labelAttack"));
                Assert.Equal("5000/5000", Session.Label(output, "ThieveList/m_Thieveparent/Thieve_1/m_labelAttack"));

                // Thieve_1 is chosen, and wait 14 lets the fight run on to its result box over the
                // battleground.
                output = session.Send("click ThieveList/m_Thieveparent/Thieve_1", "click ThieveList/btn_fight", "wait 14", "show");
                Assert.Contains("ThievesFight", session.Ops);
                Assert.Equal("BattleGround", Session.TopWindow(output));
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.20 Elite thief\"", output);

                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                // Once the result is confirmed, Thieve_1 is down from 5000 to 3000 of 5000.
                Assert.Equal("3000/5000", Session.Label(output, "ThieveList/m_Thieveparent/Thieve_1/m_labelAttack"));

                // A player meets a thief on a stage sweep (every second one): its window opens with the thief at full HP.
                output = session.Send("click ThieveList/btn_back", "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BonusShowBox", "wait 2",
                    "click StageUI/btn_close", "wait 1", "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonExplore", "wait 2", "click BonusShowBox", "click StageUI/m_pobjButtonExplore", "wait 2", "show");
                Assert.Equal("ThieveWar", Session.TopWindow(output));
                Assert.Equal("5000/5000", Session.Label(output, "ThieveWar/m_labelAttack"));
                session.Close();
            }
        }

        /// <summary>
        /// A won free battle against a chip carrier pays a magic fragment to the winner only,
        /// checked against a second player.
        /// </summary>
        [Fact]
        public void FreeBattleWonAgainstAChipRowPaysAMagicFragmentEachPlayerCountsItsOwn()
        {
            // Commands used by both sessions to open the fragment window and show fragment 2's
            // tip.
            string[] fragments = { "click FreeBattle/btn_fragment", "wait 1", "click MagicCardFragment/m_MagicCards1", "show" };
            // second is created from session and opened beside it; it signs in as brian, so it is
            // a separate player with its own fragments.
            using (Session session = new Session())
            using (Session second = new Session(session))
            {
                session.Open();
                second.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_arena", "wait 1", "click Arena/btn_free_battle", "wait 1", "show");
                // Row 000 carries a chip (m_objChip), and row 001 doesn't.
                Assert.Contains("FreeBattle/m_objGrids/000/m_objChip", output);
                Assert.DoesNotContain("FreeBattle/m_objGrids/001/m_objChip", output);

                // Orvin, the first row, carries a chip: the won fight pays fragment 2 (the free battles' one not held), and his chip is gone.
                output = session.Send("click FreeBattle/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("40001", session.Form("FreeFight")["Competitor"]);
                Assert.False(session.Form("FreeFight").ContainsKey("NoChip"));
                // The bonus box names fragment 2, and row 000's chip is gone from the list after
                // the fight.
                Assert.Equal("Magic fragment 2", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Icon_Brief(Clone)/m_pobjLabelDiscp"));
                Assert.DoesNotContain("FreeBattle/m_objGrids/000/m_objChip", output);
                output = session.Send(new[] { "click BonusShowBox", "wait 1" }.Concat(fragments).ToArray());
                Assert.Equal("Magic fragment 2 (Collected): won in free battles against players who carry a chip.", Session.Label(output, "MagicCardFragment/m_tipText"));

                // Another player keeps its own fragments and its own Orvin with his chip.
                second.Send(Login.Select(c => c.Replace(" alice", " brian")).ToArray());
                output = second.Send(new[] { "click MainInterface/btn_arena", "wait 1", "click Arena/btn_free_battle", "wait 1" }.Concat(fragments).ToArray());
                Assert.Contains("FreeBattle/m_objGrids/000/m_objChip", output);
                // For brian fragment 2 is still not collected, even though the first player won
                // it.
                Assert.Equal("Magic fragment 2 (Not collected): won in free battles against players who carry a chip.", Session.Label(output, "MagicCardFragment/m_tipText"));
                session.Close();
                second.Close();
            }
        }

        /// <summary>
        /// The competition season's tabs, a point award received once, then the card group's season
        /// camp, card growth, season skills and camp filter.
        /// </summary>
        [Fact]
        public void CompetitionSeasonShowsItsTabsAndAReachedPointAwardIsReceivedOnce()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Opening the rules (btn_role) shows their text, the season title and the player's
                // 150 points are read behind them, and no NullReferenceException may be logged.
                string output = session.Send("click MainInterface/btn_compettion_season", "wait 1", "click CompettionSeason/m_objSeasonChallenge/btn_role", "wait 1", "show");
                Assert.Equal("Season of Embers", Session.Label(output, "CompettionSeason/m_objSeasonChallenge/m_Title"));
                Assert.Equal("Clear season stages to earn season points.", Session.Label(output, "CommonRole/m_labRule"));
                Assert.Equal("150", Session.Label(output, "CompettionSeason/m_objSeasonChallenge/SeasonPoint"));
                Assert.DoesNotContain(session.Errors, e => e.Contains("NullReferenceException"));

                // Camp 1's preview names Dawn oath, camp 2's cell shows its side as (Dusk), and
                // camp 1 is at level 1 of 2.
                output = session.Send("click CommonRole/btn_close", "click CompettionSeason/btn_cooperation_power", "wait 1", "click CompettionSeason/m_objCooperationPower/m_gridItem/1/btn_preview", "wait 1", "show");
                Assert.Equal("Dawn oath", Session.Label(output, "SeasonCampPreview/m_gridItem/1/m_labelName"));
                Assert.Equal("(Dusk)", Session.Label(output, "CompettionSeason/m_objCooperationPower/m_gridItem/2/campname2"));
                Assert.Equal("Lv.1/2", Session.Label(output, "CompettionSeason/m_objCooperationPower/m_gridItem/1/m_labelLv"));

                // On the pinnacle tab's rank awards the first row pays 300, and the player is not
                // ranked.
                output = session.Send("click SeasonCampPreview/btn_close", "click CompettionSeason/btn_pinnacle", "wait 1", "click CompettionSeason/m_objThePinnacle/btn_rank_awards", "wait 1", "show");
                Assert.Equal("x 300", Session.Label(output, "SeasonRankAwards/m_objGrids/000/m_lblAwardCount"));
                Assert.Equal("Not ranked", Session.Label(output, "CompettionSeason/m_objThePinnacle/m_labRank"));

                // Award 1 needs 300 points and the player has 150, shown wrapped in [9ef9ff]...[-]
                // markup, so its Receive button sends no ReceivePointAward.
                output = session.Send("click SeasonRankAwards/btn_back", "click CompettionSeason/btn_season_awards", "wait 1", "show", "click CompettionSeason/m_objSeasonAwards/m_gridItem/1/btn_Receive", "wait 1");
                Assert.Equal("[9ef9ff]150[-]/300", Session.Label(output, "CompettionSeason/m_objSeasonAwards/m_gridItem/1/m_SeasonPoint"));
                Assert.DoesNotContain("ReceivePointAward", session.Ops);

                // Award 0 is within reach: ReceivePointAward carries its 100 points, the award box
                // shows x5000, and the coin label then reads 10000.
                output = session.Send("click CompettionSeason/m_objSeasonAwards/m_gridItem/0/btn_Receive", "wait 1", "show");
                Assert.Equal("100", session.Form("ReceivePointAward")["ReceivePoint"]);
                Assert.Equal("x5000", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labCount"));
                Assert.Contains("CompettionSeason/m_objSeasonAwards/m_gridItem/1/m_Received", output);
                Assert.Equal("10000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                // The camp deck box from the deck's user info, and a deck card's season skills from its details.
                output = session.Send("click SeasonReceiveAward/btn_ok", "click CompettionSeason/btn_close", "wait 1", "click MainInterface/btn_cardgroup", "wait 2",
                    "click CardGroup/m_UICardUserInfo/btn_cooperation_power", "wait 2", "show", "click CardGroupSeasonCamp/btn_card_growth", "wait 2", "click CardGroupSeasonCamp/btn_close", "wait 1",
                    "click CardGrowth/m_objSoulReleasei/m_pobjSoulSworn/btn_bind", "wait 1", "show", "click AlphaBoxPrefab", "click CardGrowth/btn_close", "wait 1",
                    "click CardGroup/m_UICardMain/m_UICardGroupElements2", "wait 2", "click CardRuneDetailsWindowPrefab/btn_seasonCardSkill", "wait 1", "show");
                Assert.Equal("Twilight bond", Session.Label(output, "CardGroupSeasonCamp/m_gridItem/2/m_labelName"));
                // Its card growth opens the growth window on the soul release tab, with the player's coins.
                Assert.Equal("10000", Session.Label(output, "CardGrowth/m_objSoulReleasei/m_labelUserGold"));
                // Carriage returns are stripped so the '\n' after the path matches whichever line
                // ends the dump uses, and the path has to end its line rather than begin a longer
                // one.
                Assert.Contains("CardGrowth/m_btn_Arr5\n", output.Replace("\r", ""));
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Lightning", Session.Label(output, "FightCooperationPower/m_grid/1/m_labSkillName"));

                // A camp cell of the deck's camp filter, unchosen and chosen again, tells its camp (None, id 0) with the click.
                session.Send("click FightCooperationPower/btn_cancel", "click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click CardGroup/btn_set_cards", "wait 2",
                    "click CardsRunesSet/m_CempBtn", "wait 1", "click CardsRunesSet/m_CampScreening/m_parentCampGold/001", "click CardsRunesSet/m_CampScreening/m_parentCampGold/001", "wait 1");
                // Errors holds logged lines too: a line with 'Click...' that ends in 'id===0'
                // shows the second click on the cell chose it again and told camp id 0.
                Assert.Contains(session.Errors, e => e.Contains("Click...") && e.EndsWith("id===0"));
                session.Close();
            }
        }

        /// <summary>
        /// A tournament deck set from data edited before start: too few gems for the gem
        /// tournament, a new deal, the prize card rule, a rank season attack deck, and card details
        /// that follow a drag.
        /// </summary>
        [Fact]
        public void TournamentDeckIsDealtAgainSetWithItsPrizeCardAndTheSeasonDeckSaved()
        {
            // BattleTests.Start is handed an action over the data folder's path, which rewrites
            // two reply files before the session starts; the session it returns is used here with
            // no Open or Login.
            using (Session session = BattleTests.Start(data =>
            {
                // Cash 100 becomes 30, which the gem label then shows, and isApply 3 becomes 1;
                // each file is read whole, the text replaced and written back.
                foreach ((string file, string from, string to) in new[] { ("user/GetUserinfo.json", "\"Cash\": \"100\"", "\"Cash\": \"30\""), ("melee/GetInfo.json", "\"isApply\": \"3\"", "\"isApply\": \"1\"") })
                    File.WriteAllText(Path.Combine(data, file), File.ReadAllText(Path.Combine(data, file)).Replace(from, to));
            }))
            {
                // Path prefix of the deck loop's cells, to which a cell index is appended.
                const string Loop = "SetCardInterface/loopPanel/m_parentCardLoop/CardElement_";
                // Level 15 from the user info read anew (the player's own info closed); the gem tournament open: 30 gems are too few for its 50-gem fee.
                session.Server.SetLevel("alice", 15);
                // With 30 gems against the 50-gem fee, confirming gives 'Not enough gems.', and
                // the tournament main window stays on top.
                string output = session.Send("click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_close", "wait 1", "click MainInterface/btn_arena", "wait 1", "click Arena/btn_melee", "wait 1",
                    "click TournamentMainInterface/btn_check_in_cash", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Not enough gems.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("TournamentMainInterface", Session.TopWindow(output));
                Assert.Equal("30", Session.Label(output, "MainInterface/m_pobjGemLabel"));

                // In the coin tournament the change button asks to confirm a new deal (3 left, 20
                // coins each); confirming sends ResetCardGroupAll type 1, and the first new card
                // is Marsh Lizard.
                output = session.Send("click AlphaBoxPrefab", "click TournamentMainInterface/btn_check_in_coin", "wait 1",
                    "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "click ChangeCardsInterface/btn_change", "show", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("A new deal of cards: 3 left, 20 coins each.", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                Assert.Equal("1", session.Form("ResetCardGroupAll")["type"]);
                Assert.Equal("Marsh Lizard", Session.Label(output, "ChangeCardsInterface/m_UIGrid/m_StoreCard(Clone)/m_labelName"));

                // Seven cells are clicked but no prize is chosen, so joining is refused and no
                // SetCardGroup request goes out.
                output = session.Send(new[] { "click ChangeCardsInterface/btn_return", "wait 1" }.Concat(Enumerable.Range(0, 7).Select(i => "click " + Loop + i)).Concat(new[] { "click SetCardInterface/btn_join", "show" }).ToArray());
                Assert.Equal("Choose the prize card of your deck first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("SetCardGroup", session.Ops);

                // With the prize set on slot 3 and the deck joined, SetCardGroup's OtherCardId
                // holds six ids joined by '_', the seven picked less the prize; the deck's attack
                // reads 3600, and its first card is Elder Treant.
                output = session.Send("click AlphaBoxPrefab", "click SetCardInterface/btn_set_prize", "click SetCardInterface/m_objSelectCards/m_objCards3", "click SetCardInterface/btn_join", "wait 1", "show");
                Assert.Equal("TournamentCardGroupInterface", Session.TopWindow(output));
                Assert.Equal("Your tournament deck is set.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal(6, session.Form("SetCardGroup")["OtherCardId"].Split('_').Length);
                Assert.Equal("3600", Session.Label(output, "TournamentCardGroupInterface/m_labelCardsATK"));
                Assert.Equal("Elder Treant", Session.Label(output, "TournamentCardGroupInterface/m_objCardGroup/m_objCards0/CardSmall(Clone)/label_name"));

                // Rank season deck: team 2 is made the attack deck (SetUserGroup DefaultAtk 2),
                // then edited down to one card and saved, so EditUserAtkGroup carries group 2 and
                // card 1006, shown as Storm Hawk.
                output = session.Send("click AlphaBoxPrefab", "click TournamentCardGroupInterface/btn_back", "click MainInterface/btn_rank_season", "wait 1", "click RankBattleSeason/btn_group", "wait 1",
                    "click RankBattleSeasonCardGroup/btn_team2", "click RankBattleSeasonCardGroup/m_IsOnAtk", "wait 1", "click RankBattleSeasonCardGroup/btn_edit_cards", "wait 2",
                    "click CardsRunesSet/loopPanel/m_parentCardLoop/CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "show");
                Assert.Equal("RankBattleSeasonCardGroup", Session.TopWindow(output));
                Assert.Equal("2", session.Form("SetUserGroup")["DefaultAtk"]);
                Assert.Equal("2", session.Form("EditUserAtkGroup")["GroupId"]);
                Assert.Equal("1006", session.Form("EditUserAtkGroup")["Cards"]);
                Assert.Equal("Storm Hawk", Session.Label(output, "RankBattleSeasonCardGroup/m_UICardGroupMain/m_UICardGroupElements0/m_transCardParent/CardSmall(Clone)/label_name"));

                // The player's own deck can be dealt anew; the tournament deck's middle card counts as centred: the details button opens it, after a drag the next card's.
                output = session.Send("click RankBattleSeasonCardGroup/btn_back", "wait 1", "click RankBattleSeason/btn_back", "wait 1", "click MainInterface/btn_arena", "wait 1", "click Arena/btn_melee", "wait 1",
                    "click TournamentMainInterface/btn_check_in_coin", "wait 1", "click TournamentCardGroupInterface/btn_change_cards", "show", "click AgreeCancelBoxPrefab/btn_cancel",
                    "click TournamentCardGroupInterface/btn_set_cards", "wait 1", "click SetCardInterface/btn_details", "wait 1", "show", "click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1",
                    "drag " + Loop + "0 -200 0", "wait 2", "click SetCardInterface/btn_details", "wait 1", "show");
                // The new-deal box now says 2 left after the earlier deal, and it is cancelled.
                // The first details window, read from the sliced output, opens Marsh Lizard in the
                // loop's middle; after the -200 drag the final one opens Forest Archer.
                Assert.Equal("A new deal of cards: 2 left, 20 coins each.", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.Equal("Marsh Lizard", Session.Label(output.Substring(0, output.LastIndexOf("windows:")), "CardRuneDetailsWindowPrefab/label_name"));
                Assert.Equal("Forest Archer", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                session.Close();
            }
        }

        /// <summary>
        /// Arena king deck set-up: a card's skill set once, a rune saved, an extra card drafted,
        /// the rules box, and the rule window after the schedule changes.
        /// </summary>
        [Fact]
        public void ArenaKingSetsACardsSkillOnceConfiguresRunesDrawsAnExtraCardAndShowsItsRules()
        {
            using (Session session = new Session())
            {
                // Opens the skill window for the first placed card through the seventh button
                // (obj_buttons6) of its details.
                string[] setSkill = { "click ArenakingConfigureCard/m_UICardPlaceMain/m_UICardPlaceElements0", "wait 1", "click CardRuneDetailsWindowPrefab/obj_buttonGrid/obj_buttons6", "wait 1" };
                session.Open();
                session.Send(Login);
                string output = session.Send("click MainInterface/btn_compete", "wait 2", "click ArenakingArenaHall/btn_group", "wait 2", "show");
                // The card in the loop's middle, Ash Imp, has no skill set: the set-skill button glows.
                Assert.Contains("ArenakingConfigureCard/btn_set_skill/fx_rectBtn_active", output);
                // Refresh asks to confirm three new skills for 20 gems and names the 100 gems
                // held; the first listed skill is Slash I.
                output = session.Send(setSkill.Concat(new[] { "click ArenakingSetSkill/btn_refresh", "show" }).ToArray());
                Assert.Equal("Slash I", Session.Label(output, "ArenakingSetSkill/m_skillEle0/m_strName"));
                Assert.Equal("Three new skills for 20 gems? You hold 100 gems.", Session.Label(output, "AgreeCancelBoxPrefab/info"));

                // After confirming, skill 1 is Fireball II; saving it sends SelectNewSkill with
                // skill 109 and returns to the configure window.
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show", "click ArenakingSetSkill/m_skillEle1", "click ArenakingSetSkill/btn_save", "wait 1", "show");
                Assert.Equal("Fireball II", Session.Label(output, "ArenakingSetSkill/m_skillEle1/m_strName"));
                Assert.Equal("ArenakingConfigureCard", Session.TopWindow(output));
                Assert.Equal("109", session.Form("SelectNewSkill")["Skill"]);

                // Opening the same card's skills again and saving skill 0 is refused: the window
                // stays open, skill 1 is still selected, and SelectNewSkill is counted once.
                output = session.Send(setSkill.Concat(new[] { "click ArenakingSetSkill/m_skillEle0", "click ArenakingSetSkill/btn_save", "wait 1", "show" }).ToArray());
                Assert.Equal("ArenakingSetSkill", Session.TopWindow(output));
                Assert.Contains("ArenakingSetSkill/m_skillEle1/m_objSelect", output);
                Assert.Equal(1, session.Ops.Count(op => op == "SelectNewSkill"));

                // In rune mode the first loop cell is picked and saved: SaveCardGroup carries
                // RuneIds 2, and the hall's first rune slot shows Spring Water.
                output = session.Send("click ArenakingSetSkill/btn_back", "click ArenakingConfigureCard/btn_runes", "click ArenakingConfigureCard/loopPanel/m_parentCardLoop/CardElement_0",
                    "click ArenakingConfigureCard/btn_save", "wait 2", "show");
                Assert.Equal("2", session.Form("SaveCardGroup")["RuneIds"]);
                Assert.Equal("Spring Water", Session.Label(output, "ArenakingArenaHall/m_UIRuneMain/m_UIRuneGroupElements0/m_transParent/RuneHead(Clone)/label_name"));

                // btn_pick on the offer's second card sends SelectCard with card 6, Grove Healer,
                // leaving the deck at 5 of 11 with one extra card left; the rule box lists both
                // runes.
                output = session.Send("click ArenakingArenaHall/btn_get_card", "wait 2", "click ArenakingGetCard/btn_get_card", "wait 2", "click ArenakingGetCard/offer/m_animationCards1/btn_pick", "wait 2",
                    "click ArenakingGetCard/btn_rule", "wait 1", "show");
                Assert.Equal("6", session.Form("SelectCard")["CardId"]);
                Assert.Equal("Grove Healer", Session.Label(output, "ArenakingGetCard/heads/95_6/CardHead(Clone)/label_name"));
                Assert.Equal("Deck: 5/11 cards", Session.Label(output, "ArenakingGetCard/m_CardGroup"));
                Assert.Equal("Extra cards left: 1", Session.Label(output, "ArenakingGetCard/m_GetCardNum"));
                Assert.Equal("Runes: Stone Skin,Spring Water", Session.Label(output, "RuleMsgBox/m_labelRune"));

                // The runes window's first cell is Stone Skin.
                output = session.Send("click RuleMsgBox/btn_close", "click ArenakingGetCard/btn_runes", "wait 1", "show");
                Assert.Equal("Stone Skin", Session.Label(output, "ArenakingRunes/loopPanel/m_parentGrid/CardElement_0/RuneMiddle(Clone)/label_name"));

                // With schedule '2' set for alice, the next compete opens ArenakingRule with the
                // draft hint and a deck cost of 100, and its create-group button leads to the
                // draft window.
                session.Server.SetArenaKingSchedule("alice", "2");
                output = session.Send("click ArenakingRunes/btn_back", "click ArenakingGetCard/btn_back", "click ArenakingArenaHall/btn_back", "wait 1", "click MainInterface/btn_compete", "wait 2",
                    "show", "click ArenakingRule/btn_create_group", "wait 2", "show");
                Assert.Equal("Draft your deck before the season starts.", Session.Label(output, "ArenakingRule/m_labelHine2"));
                Assert.Equal("Deck cost up to 100", Session.Label(output, "ArenakingRule/m_labelCost"));
                Assert.Equal("ArenakingGetCard", Session.TopWindow(output));
                Assert.Equal("Draft your deck: pick one card of three each time.", Session.Label(output, "ArenakingGetCard/m_LabelTopTxt"));
                session.Close();
            }
        }

        /// <summary>
        /// The arena king's card loop after drags: the card it settles on, the set-skill glow, the
        /// skill button, then sorting and the race filter.
        /// </summary>
        [Fact]
        public void ArenaKingsCardLoopDraggedSettlesOnACardThatTheSetSkillGlowAndButtonFollow()
        {
            // Path prefix of the configure window's loop cells.
            const string Loop = "ArenakingConfigureCard/loopPanel/m_parentCardLoop/";
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // About one card (136 UI units) to the left: let go, the loop runs on a little and settles on Marsh Lizard, who has no skill set: the glow comes back.
                string output = session.Send("click MainInterface/btn_compete", "wait 2", "click ArenakingArenaHall/btn_group", "wait 2", "drag " + Loop + "CardElement_0 -200 0", "wait 2", "show");
                Assert.Contains("ArenakingConfigureCard/btn_set_skill/fx_rectBtn_active", output);
                Assert.Equal("All stars", Session.Label(output, "ArenakingConfigureCard/btn_star"));
                Assert.Equal("All races", Session.Label(output, "ArenakingConfigureCard/btn_race"));
                output = session.Send("click ArenakingConfigureCard/btn_set_skill", "wait 1", "show");
                Assert.Equal("Marsh Lizard", Session.Label(output, "ArenakingSetSkill/m_tranParent/CardMiddle(Clone)/label_name"));
                // Two cards further, to the last: Iron Knight in the middle.
                output = session.Send("click ArenakingSetSkill/btn_back", "wait 1", "drag " + Loop + "CardElement_1 -400 0", "wait 2", "click ArenakingConfigureCard/btn_set_skill", "wait 1", "show");
                Assert.Equal("Iron Knight", Session.Label(output, "ArenakingSetSkill/m_tranParent/CardMiddle(Clone)/label_name"));
                // Forest Archer's skill set, the window opened anew on Ash Imp: a drag of three cards' worth settles on Forest Archer, no glow, and the button opens him.
                session.Send("click ArenakingSetSkill/btn_back", "wait 1", "click ArenakingConfigureCard/m_UICardPlaceMain/m_UICardPlaceElements1", "wait 1", "click CardRuneDetailsWindowPrefab/obj_buttonGrid/obj_buttons6", "wait 1", "click ArenakingSetSkill/m_skillEle1", "click ArenakingSetSkill/btn_save", "wait 1");
                // The window is opened again, starting on Ash Imp, and -400 from cell 0 settles on
                // Forest Archer: no glow, and the button opens him.
                output = session.Send("click ArenakingConfigureCard/btn_back", "wait 1", "click ArenakingArenaHall/btn_group", "wait 2", "drag " + Loop + "CardElement_0 -400 0", "wait 2", "show");
                Assert.DoesNotContain("ArenakingConfigureCard/btn_set_skill/fx_rectBtn_active", output);
                output = session.Send("click ArenakingConfigureCard/btn_set_skill", "wait 1", "show");
                Assert.Equal("Forest Archer", Session.Label(output, "ArenakingSetSkill/m_tranParent/CardMiddle(Clone)/label_name"));
                // Back to Marsh Lizard (glow), then -200 from him: Forest Archer again, no glow.
                output = session.Send("click ArenakingSetSkill/btn_back", "wait 1", "drag " + Loop + "CardElement_2 200 0", "wait 2", "show");
                Assert.Contains("ArenakingConfigureCard/btn_set_skill/fx_rectBtn_active", output);
                output = session.Send("drag " + Loop + "CardElement_1 -200 0", "wait 2", "show");
                Assert.DoesNotContain("ArenakingConfigureCard/btn_set_skill/fx_rectBtn_active", output);
                // Path of the select box's entries; a '#n' suffix picks one of the same-named
                // clones by index, so #4 is the fifth.
                const string Box = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)";
                // The sort box's "HP: high to low" (its fifth entry): Marsh Lizard 1000 first, Forest Archer 625 last.
                output = session.Send("click ArenakingConfigureCard/btn_sort", "wait 1", "drag " + Box + " 0 900", "wait 1",
                    "click " + Box + "#4", "wait 1", "show");
                // Sorted by HP, Marsh Lizard (1000) is in cell 0 and Forest Archer (625) in cell
                // 3, the fourth and last.
                Assert.Equal("Marsh Lizard", Session.Label(output, Loop + "CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.Equal("Forest Archer", Session.Label(output, Loop + "CardElement_3/CardMiddle(Clone)/label_name"));
                // The race filter: its button shows the race chosen, the loop that race's cards.
                output = session.Send("click ArenakingConfigureCard/btn_race", "wait 1", "drag " + Box + " 0 600", "wait 1", "click " + Box + "#2", "wait 1", "show");
                Assert.Equal("Forest", Session.Label(output, "ArenakingConfigureCard/btn_race"));
                Assert.Equal("Forest Archer", Session.Label(output, Loop + "CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain(Loop + "CardElement_1", output);
                // None of these clicks may log a 'has no receiver' message to Errors.
                Assert.DoesNotContain(session.Errors, e => e.Contains("has no receiver"));
                session.Close();
            }
        }

        /// <summary>
        /// The record windows of rank battle, rank season and arena king list the player's own
        /// fights, latest first, and replay them.
        /// </summary>
        [Fact]
        public void RankSeasonAndArenaKingRecordsListThePlayersOwnFightsTheLatestFirstAndReplayThem()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The opponents open with the first chosen: only its row is lit.
                string output = session.Send("click MainInterface/btn_arena", "wait 1", "click Arena/btn_rank_battle", "wait 1", "show");
                Assert.Contains("RankBattle/m_objGrids/000/m_objHighlight", output);
                Assert.DoesNotContain("RankBattle/m_objGrids/001/m_objHighlight", output);
                // Two rank fights, each bought, the cooldown between them cleared: Milla (120 -> 119), then Ragna (119 -> 118).
                session.Send("click RankBattle/btn_add_count", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1",
                    "click RankBattle/m_objGrids/001", "click RankBattle/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click RankBattle/btn_add_count", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1", "click RankBattle/btn_buy_time", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 1",
                    "click RankBattle/m_objGrids/000", "click RankBattle/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2");
                // The two fights ran Milla first, then Ragna, so Ragna, the latest, is row 000 and
                // Milla row 001; clicking row 001 lights only that row.
                output = session.Send("click RankBattle/btn_record", "wait 1", "click BattleRecordsInterface/m_objGrids/001", "show");
                Assert.Equal("Ragna", Session.Label(output, "BattleRecordsInterface/m_objGrids/000/m_labelName"));
                // Only the clicked row is highlighted.
                Assert.Contains("BattleRecordsInterface/m_objGrids/001/m_objHighlight", output);
                Assert.DoesNotContain("BattleRecordsInterface/m_objGrids/000/m_objHighlight", output);
                Assert.Equal("Milla", Session.Label(output, "BattleRecordsInterface/m_objGrids/001/m_labelName"));
                Assert.Equal("LV.12", Session.Label(output, "BattleRecordsInterface/m_objGrids/001/m_labelLevel"));
                // [32BE3C]1 is the gain of one place, 120 to 119, in green markup, and Milla's
                // level reads LV.12.
                Assert.Equal("[32BE3C]1", Session.Label(output, "BattleRecordsInterface/m_objGrids/001/m_labelChange"));

                // Replaying row 001 asks GetFightBattle for BattleId 1 in the query, the test's
                // first fight; wait 3 and then 9 take it from the battleground to the result box.
                output = session.Send("click BattleRecordsInterface/m_objGrids/001/btn_play", "wait 3", "show", "wait 9", "show");
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.12 Milla\"", output);
                Assert.Equal("1", session.Server.Requests.Last(r => r.Op == "GetFightBattle").Query["BattleId"]);
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));

                // The season's report lists its own fight (Gorm: rank 50 -> 42), the arena king's war log its own (Hald: 12 points).
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "click BattleRecordsInterface/btn_back", "click RankBattle/btn_back", "click Arena/btn_back", "wait 1",
                    "click MainInterface/btn_rank_season", "wait 1", "click RankBattleSeason/m_objGrids/000", "show");
                // Clicking the season's row 000 lights that row alone, not row 001 and not the
                // player's own rank info.
                Assert.Contains("RankBattleSeason/m_objGrids/000/m_objHighlight", output);
                Assert.DoesNotContain("RankBattleSeason/m_objGrids/001/m_objHighlight", output);
                Assert.DoesNotContain("RankBattleSeason/m_MyRankInfo/m_objHighlight", output);
                // Row 001, Gorm, is fought, and the report lists only that fight: +8, for rank 50
                // to 42, with no row 001.
                output = session.Send("click RankBattleSeason/m_objGrids/001", "click RankBattleSeason/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click RankBattleSeason/btn_report", "wait 1", "show", "click BattleRecordsInterface/m_objGrids/000/btn_play", "wait 3", "show");
                Assert.Equal("Gorm", Session.Label(output, "BattleRecordsInterface/m_objGrids/000/m_labelName"));
                Assert.Equal("[32BE3C]8", Session.Label(output, "BattleRecordsInterface/m_objGrids/000/m_labelChange"));
                Assert.Null(Session.Label(output, "BattleRecordsInterface/m_objGrids/001/m_labelName"));
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.18 Gorm\"", output);

                // The arena king fight against Hald (_2); the war log's row 000 shows him with 12
                // points and a win flag, and clicking the row replays the fight.
                output = session.Send("wait 9", "click BattleResultBoxPrefab/btn_sure", "wait 2", "click BattleRecordsInterface/btn_back", "click RankBattleSeason/btn_back", "wait 1",
                    "click MainInterface/btn_compete", "wait 2", "click ArenakingArenaHall/btn_get_opponent", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1",
                    "click GetOpponent/m_gridParent/_2", "click GetOpponent/btn_fight", "wait 12", "click BattleResultBoxPrefab/btn_sure", "wait 2",
                    "click GetOpponent/btn_rank", "wait 1", "click ArenakingRank/btn_war_log", "wait 1", "show", "click ArenakingFightRecord/m_DynamisObj/m_objGrids/000", "wait 3", "show");
                Assert.Equal("Hald", Session.Label(output, "ArenakingFightRecord/m_DynamisObj/m_objGrids/000/m_labelName"));
                Assert.Equal("12", Session.Label(output, "ArenakingFightRecord/m_DynamisObj/m_objGrids/000/m_labelRank"));
                Assert.Contains("ArenakingFightRecord/m_DynamisObj/m_objGrids/000/m_objWinFlag", output);
                Assert.Contains("BattleGround/Opponent/m_pobjLabelNickName: label \"Lv.20 Hald\"", output);
                // This replay asks for BattleId 4, where the first rank fight's replay asked for
                // 1; four fights have run in this test by this point.
                Assert.Equal("4", session.Server.Requests.Last(r => r.Op == "GetFightBattle").Query["BattleId"]);
                session.Close();
            }
        }
    }
}
