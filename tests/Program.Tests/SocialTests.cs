/*
 * Runs the game client through scripted UI sessions to check the player-info, mail, friends,
 * legion, chat, rank and legion-battle flows. Each test opens a Session, logs in with the shared
 * Login script, then sends batches of click, type, drag, wait and show commands. The string that
 * Send returns holds one snapshot per show, which Session.Label, TopWindow and TopMessageBox read,
 * while Session.Form and Server.Requests expose what the client posted. Batches depend on order:
 * each assumes the window the previous one left on top, and some change server state that later
 * steps rely on, such as reading a mail to gain gems.
 */
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>Player and social jobs: player info, mail, friends and black list, legion, chat, rank lists.</summary>
    public class SocialTests
    {
        /// <summary>
        /// The login steps, joined once in order by LoginTests.Script (also used below to chain
        /// command arrays), and sent after Open in every test that doesn't get its session from
        /// BattleTests.Start.
        /// </summary>
        static readonly string[] Login = LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick);

        /// <summary>
        /// The rename dialog is a runtime clone under PlayerInfo, so its controls are reached
        /// through this prefix.
        /// </summary>
        const string ChangeName = "PlayerInfo/m_objChangeNamePrefab(Clone)";

        /// <summary>
        /// Needs PlayerInfo on top. The steps open the rename dialog, type the name, press the
        /// availability button, then accept the agree/cancel box. The waits let each dialog and
        /// server reply arrive before the next click, and the closing show puts the result into
        /// Send's output.
        /// </summary>
        static string[] Rename(string name)
        {
            return new[]
            {
                "click PlayerInfo/m_objBtnChangeName", "wait 1", "type " + ChangeName + "/m_input " + name,
                "click " + ChangeName + "/m_AvailableButton", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show",
            };
        }

        /// <summary>
        /// Same pattern for gift codes, also started from PlayerInfo: m_ObjInter opens the input
        /// box, and the code is typed and sent.
        /// </summary>
        static string[] GiftCode(string code)
        {
            return new[] { "click PlayerInfo/m_ObjInter", "wait 1", "type GiftCodeInputBoxPrefab/m_input " + code, "click GiftCodeInputBoxPrefab/btn_sure", "wait 1", "show" };
        }

        [Fact]
        public void PlayerInfoRenamesChoosesTitleAndHeadAndTakesAGiftCode()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The avatar button opens PlayerInfo first. The first name is refused, so the
                // rename stops at the alpha box showing the server's refusal line and no name
                // changes.
                string output = session.Send(LoginTests.Script(new[] { "click MainInterface/btn_avatar", "wait 2" }, Rename("Bob")));
                Assert.Equal("该昵称不可用，请换一个", Session.Label(output, "AlphaBoxPrefab/info"));

                // The refusal box must be clicked away before the second rename can reach the
                // avatar button; the accepted name then shows with the level prefix, and the
                // posted ChangeNick form carries it.
                output = session.Send(LoginTests.Script(new[] { "click AlphaBoxPrefab" }, Rename("Zed")));
                Assert.Equal("Lv.1 Zed", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                Assert.Equal("Zed", session.Form("ChangeNick")["NickName"]);

                // Picks the title in grid slot 002 and confirms it, then opens the head picker
                // from the avatar and picks header1 in the first grid. The output holds two
                // snapshots, one with the picker open and one after it closes.
                output = session.Send("click PlayerInfo/btn_appellation", "click PlayerInfo/m_objAppellation/m_Appellation_gridItem/002",
                    "click PlayerInfo/m_objAppellation/btn_confirm", "wait 1", "click PlayerInfo/m_texAvatar", "wait 1",
                    "click Headers/m_objGrids/000/header1", "wait 1", "show", "click Headers/btn_close", "wait 1", "show");
                // The arrow marks the head chosen; the picker's own blank of it doesn't show.
                Assert.Contains("Headers/m_objGrids/000/header1/arrowIcon", output);
                // Not present in either snapshot.
                Assert.DoesNotContain("Headers/m_curHeaderObj", output);
                // The shown title and the posted glory value differ in case, so both are pinned
                // separately.
                Assert.Equal("Duelist", Session.Label(output, "PlayerInfo/m_appellationtxt"));
                Assert.Equal("duelist", session.Form("SetGlory")["glory"]);
                // Picking header1 in grid 000 posts Avatar as 1.
                Assert.Equal("1", session.Form("EditAvatar")["Avatar"]);
                // Only the filled appellation clones may show, never the template item.
                Assert.DoesNotContain("PlayerInfo/m_Appellation_prefabItem", output);

                // An unknown code is refused with an alpha-box message.
                output = session.Send(GiftCode("WRONG"));
                Assert.Equal("This gift code does not exist.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The refusal box is dismissed before a known code is sent; its reward box lists
                // 1000 coins, and the posted form carries the code as typed.
                output = session.Send(LoginTests.Script(new[] { "click AlphaBoxPrefab" }, GiftCode("WELCOME")));
                Assert.Equal("1000", Session.Label(output, "BonusShowBox/m_pobjMessageBox/Coin_Brief(Clone)/m_pobjLabelDiscp"));
                Assert.Equal("WELCOME", session.Form("GetActiveCodeReward")["Gscode"]);
                session.Close();
            }
        }

        [Fact]
        public void RenameTakesThePriceTheServerAsks()
        {
            // The callback writes GetChangeNickCash.json into the data folder's user directory, so
            // the server quotes a rename price of 60 with one success allowed per day. This test
            // sends no Open or login itself and relies on the session Start returns.
            using (Session session = BattleTests.Start(data => System.IO.File.WriteAllText(System.IO.Path.Combine(data, "user", "GetChangeNickCash.json"),
                "{\"status\": 1, \"data\": {\"Cash\": \"60\", \"ChangeSuccessByDay\": \"0\", \"TryChangeByDay\": \"0\", \"MaxSuccessTimes\": \"1\", \"MaxTryTimes\": \"3\"}}")))
            {
                // The rename goes through at once, and the gem label then drops by the quoted
                // price.
                string output = session.Send(LoginTests.Script(new[] { "click MainInterface/btn_avatar", "wait 2" }, Rename("Zed")));
                Assert.Equal("Lv.1 Zed", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                // 100 gems less the 60 the rename costs.
                Assert.Equal("40", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                session.Close();
            }
        }

        [Fact]
        public void DisplayCardsChosenShowInThePlayerInfo()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Opens the display-card editor from PlayerInfo and picks the first card in the
                // loop panel.
                string output = session.Send("click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_edit_cards", "wait 2",
                    "click DisplayCardsSet/loopPanel/m_parentCardLoop/CardElement_0", "wait 1", "show");
                // The card's name is read from the output rather than fixed, so the checks below
                // hold for whatever card comes first; the slot-0 preview must carry the same name.
                string name = Session.Label(output, "DisplayCardsSet/loopPanel/m_parentCardLoop/CardElement_0/CardMiddle(Clone)/label_name");
                Assert.Equal(name, Session.Label(output, "DisplayCardsSet/m_selectedCards0/m_tsfCardParent/CardShowMiddle(Clone)/m_labCardName"));

                // Saving closes the editor and returns to PlayerInfo. Only the tail of the posted
                // Id_Str is pinned, and the slot-0 card on PlayerInfo must match the picked one.
                output = session.Send("click DisplayCardsSet/btn_save", "wait 2", "show");
                Assert.Equal("PlayerInfo", Session.TopWindow(output));
                Assert.EndsWith("|2_0", session.Form("SelectCard")["Id_Str"]);
                Assert.Equal(name, Session.Label(output, "PlayerInfo/m_cards0/m_tsfCardParent/CardShowMiddle(Clone)/m_labCardName"));

                // The middle card counts as centred: the details button opens it.
                output = session.Send("click PlayerInfo/btn_edit_cards", "wait 2", "click DisplayCardsSet/btn_details", "wait 1", "show");
                // With no drag, the details button opens the card taken above.
                Assert.Equal(name, Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // A drag of about one card brings the next card to the middle.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "drag DisplayCardsSet/loopPanel/m_parentCardLoop/CardElement_0 -200 0", "wait 2",
                    "click DisplayCardsSet/btn_details", "wait 1", "show");
                // After a 200-pixel leftward drag the centred card is a different, named card.
                Assert.Equal("Shield Captain", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                session.Close();
            }
        }

        [Fact]
        public void MailIsReadItsCoinsTakenAndItIsDeleted()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // A ticked unread mail is read (its coins taken) before the batch deletes it.
                string output = session.Send("click MainInterface/btn_mail", "wait 2", "click Menu_Mail/m_objMailRecordList/m_objGrids/000/m_pobjSelected",
                    "click Menu_Mail/m_objButtonDeleteAll", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                // GetTicket is the list fetch and is left out, so only the per-mail calls remain;
                // they must be exactly one read and then one delete, in that order.
                Assert.Equal(new[] { "ReadTicket", "DelTicket" }, session.Server.Requests.Where(r => r.Op.EndsWith("Ticket") && r.Op != "GetTicket").Select(r => r.Op));
                // After the batch the other mail moves up to row 000; its list title is led by its
                // date.
                Assert.Equal("2026-01-02 Maintenance", Session.Label(output, "Menu_Mail/m_objMailRecordList/m_objGrids/000/m_objRecordName"));

                output = session.Send("click Menu_Mail/m_objMailRecordList/m_objGrids/000", "wait 1", "show");
                // The detail view shows the title without the date prefix.
                Assert.Equal("Maintenance", Session.Label(output, "Menu_Mail/m_objDetailObj/m_objTitle"));

                // Deletes the open mail from its detail view, goes back, then opens and closes
                // PlayerInfo, so the last snapshot is taken on the main interface.
                output = session.Send("click Menu_Mail/m_objButtonDelete", "wait 1", "show", "click Menu_Mail/btn_back", "wait 1",
                    "click MainInterface/btn_avatar", "wait 2", "click PlayerInfo/btn_close", "wait 2", "show");
                // No snapshot in this output may still list a mail row.
                Assert.DoesNotContain("Menu_Mail/m_objMailRecordList/m_objGrids/000", output);
                // Form returns the last DelTicket, the single delete.
                Assert.Equal("2", session.Form("DelTicket")["TicketPostId"]);
                // The coin label includes the coins the batch took from the ticked mail before it
                // was deleted.
                Assert.Equal("5500", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                session.Close();
            }
        }

        [Fact]
        public void FriendsApplyRefuseAcceptSendEnergyAndAFriendsInfoBlacksRemovesAndFights()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Pressing apply with no search row picked is refused on the client.
                string output = session.Send("click MainInterface/m_pobjSocietyButton", "wait 2", "click FriendListInterface/btn_search", "wait 1",
                    "click SearchFriendInterface/btn_apply", "wait 1", "show");
                Assert.Equal("Choose a player first.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The alpha box is dismissed, a search is run, and the first result row is picked
                // before applying, so the request goes out for that row's uid 20002.
                output = session.Send("click AlphaBoxPrefab", "type SearchFriendInterface/m_objSearchInput Carol", "click SearchFriendInterface/btn_search", "wait 1",
                    "click SearchFriendInterface/m_objGrids/friendPanel_black_0", "click SearchFriendInterface/btn_apply", "wait 1", "show");
                Assert.Equal("Carol", Session.Label(output, "SearchFriendInterface/m_objGrids/friendPanel_black_0/m_objName"));
                Assert.Equal("Friend request sent.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("20002", session.Form("Apply")["FUid"]);

                // On the notice list, row 1 is refused and a snapshot taken; row 0 is then
                // accepted, the confirmation dismissed, and energy sent to everyone through the
                // batch box.
                output = session.Send("click AlphaBoxPrefab", "click SearchFriendInterface/btn_back", "wait 1", "click FriendListInterface/m_objNoticeButton", "wait 1",
                    "click FriendApplyInterface/m_objGrids/friendPanel_black_1", "click FriendApplyInterface/btn_refuse", "wait 1", "show",
                    "click FriendApplyInterface/m_objGrids/friendPanel_black_0", "click FriendApplyInterface/btn_agree", "wait 1", "click AlphaBoxPrefab", "wait 2",
                    "click FriendListInterface/btn_batch", "wait 1", "click Batch_Operate_MsgBox/btn_send", "wait 2", "show");
                // The output is cut before the friend-list snapshot, so the label is read as the
                // apply list stood after the refusal, with only the row that is later accepted
                // left in it.
                Assert.Equal("Bob", Session.Label(output.Substring(0, output.IndexOf("windows: FriendListInterface")), "FriendApplyInterface/m_objGrids/friendPanel_black_0/m_objName"));
                // The refused row is absent everywhere in this output.
                Assert.DoesNotContain("FriendApplyInterface/m_objGrids/friendPanel_black_1", output);
                // Both replies use the same op, and its type field records reject and then agree,
                // in order.
                Assert.Equal(new[] { "reject", "agree" }, session.Server.Requests.Where(r => r.Op == "DisposeFriendApply").Select(r => r.Form["type"]));
                Assert.Equal("Bob", Session.Label(output, "FriendListInterface/m_objGrids/000/m_objName"));
                // One friend out of a cap of 20, with no template row showing.
                Assert.Equal("1/20", Session.Label(output, "FriendListInterface/m_objLabelFriendCnt"));
                Assert.DoesNotContain("FriendListInterface/m_objPrefab", output);
                // The batch sent energy to the one friend, uid 20001.
                Assert.Equal("20001", session.Form("SendFEnergy")["Fid"]);
                // A row's energy buttons show in energy mode alone.
                Assert.DoesNotContain("FriendListInterface/m_objGrids/000/m_btnEnergySend", output);
                // Energy mode is turned on and a snapshot taken before going back, so the row's
                // send button appears in this output.
                output = session.Send("click FriendListInterface/m_btnEnergy", "wait 1", "show", "click FriendListInterface/btn_back", "wait 1");
                Assert.Contains("FriendListInterface/m_objGrids/000/m_objEnergy/m_btnEnergySend", output);

                // Clicking the friend row opens PlayerInfo for that friend. The player is blacked
                // first, then removed as a friend after confirming.
                output = session.Send("click FriendListInterface/m_objGrids/000", "wait 2", "click PlayerInfo/m_objBtnsIsOthers/m_objBtnAddToBlackList",
                    "click PlayerInfo/m_objBtnsIsOthers/m_objBtnDelFriend", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 1", "show");
                Assert.Equal("Lv.12 Bob", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                // With both done, the other-player buttons flip to their opposites: remove from
                // the black list, and add friend.
                Assert.Contains("PlayerInfo/m_objBtnsIsOthers/m_objBtnRemoveFromBlackList: [button]", output);
                Assert.Contains("PlayerInfo/m_objBtnsIsOthers/m_objBtnAddFriend: [button]", output);
                Assert.Equal("20001", session.Form("DelFriend")["FUid"]);

                // The fight plays a record against the chosen player.
                output = session.Send("click PlayerInfo/m_objBtnsIsOthers/m_objBtnFight", "wait 2", "show");
                // FreeFight posts the chosen player's uid as Competitor, and the battle shows that
                // player as the opponent.
                Assert.Equal("20001", session.Form("FreeFight")["Competitor"]);
                Assert.Equal("Lv.12 Bob", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                session.Close();
            }
        }

        /// <summary>
        /// Shared by the legion and legion-battle tests to reach the legion list.
        /// </summary>
        const string LegionList = "LegionTab/m_objLegionListInterface";

        [Fact]
        public void LegionListApplyCreateRefusedThenCreatedWithMembersTechnologyAndShop()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Opens the legion list from the society menu, picks the first legion panel and
                // applies to it; the request carries that legion's id.
                string output = session.Send("click MainInterface/btn_society", "wait 1", "click SocietyMainInterface/btn_legion", "wait 2",
                    "click " + LegionList + "/m_objListAnchor/m_objLegionListPrefab(Clone)/child0/child0/LegionPanel0", "click " + LegionList + "/m_objButtonApply", "wait 1", "show");
                Assert.Equal("Iron Wolves", Session.Label(output, LegionList + "/m_objListAnchor/m_objLegionListPrefab(Clone)/child0/child0/LegionPanel0/m_objLegionName"));
                Assert.Equal("Your application was sent.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("1", session.Form("Apply")["LegionId"]);

                // The create dialog is also a clone under the list.
                string create = LegionList + "/m_objCreatelegionPrefab(Clone)";
                // A one-letter name is refused as too short.
                output = session.Send("click AlphaBoxPrefab", "click " + LegionList + "/m_objButtonCreate", "wait 1", "type " + create + "/m_InputLegionName X",
                    "click " + create + "/btn_create", "wait 1", "show");
                Assert.Equal("The legion name is too short.", Session.Label(output, "AlphaBoxPrefab/info"));
                // A valid name gets past that check, but the player lacks the gems; the Create
                // form holds the name, so this refusal comes after the request was posted.
                output = session.Send("click AlphaBoxPrefab", "type " + create + "/m_InputLegionName Red Hawks", "click " + create + "/btn_create", "wait 1", "show");
                Assert.Equal("Not enough gems to create a legion.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Red Hawks", session.Form("Create")["Name"]);

                // The welcome mail brings 200 gems: enough for a legion, which the player then heads.
                output = session.Send("click AlphaBoxPrefab", "click " + create + "/btn_cancel", "click " + LegionList + "/btn_back", "wait 1", "click SocietyMainInterface/btn_back", "wait 1",
                    "click MainInterface/btn_mail", "wait 2", "click Menu_Mail/m_objMailRecordList/m_objGrids/000", "wait 1", "click Menu_Mail/btn_back", "click Menu_Mail/btn_back", "wait 1",
                    "click MainInterface/btn_society", "wait 1", "click SocietyMainInterface/btn_legion", "wait 2", "click " + LegionList + "/m_objButtonCreate", "wait 1",
                    "type " + create + "/m_InputLegionName Red Hawks", "click " + create + "/btn_create", "wait 2", "show");
                // After creating, the my-legion view shows the new legion with one member of 20.
                Assert.Equal("Red Hawks", Session.Label(output, "LegionTab/m_objLegionMyLegionInterface/m_objLegionName"));
                Assert.Equal("1/20", Session.Label(output, "LegionTab/m_objLegionMyLegionInterface/m_objMembers"));

                // Four snapshots: the apply list, then the member list after the first applicant
                // is accepted, then technology, then its shop.
                output = session.Send("click LegionTab/m_objLegionListButton", "wait 1", "click LegionTab/m_objApplyButton", "wait 2", "show",
                    "click LegionTab/m_objLegionApplyInterface/m_objGrids/LegionApply0", "click LegionTab/m_objLegionApplyInterface/m_objAgreeButton", "wait 2",
                    "click LegionTab/m_objLegionMemberButton", "wait 2", "show",
                    "click LegionTab/m_objTechButton", "wait 2", "click LegionTab/m_objLegionTechInterface/btn_shop", "wait 2", "show");
                // Row 00000 is the head, named as posted by EditNickName during login.
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "LegionTab/m_objLegionMemberInterface/m_objGrids/00000/m_objName"));
                Assert.Equal("Dan", Session.Label(output, "LegionTab/m_objLegionMemberInterface/m_objGrids/00001/m_objName"));
                // An accepted applicant joins with the lowest duty, at the level he has everywhere.
                Assert.Equal("Member", Session.Label(output, "LegionTab/m_objLegionMemberInterface/m_objGrids/00001/m_objDuty"));
                // Read from the apply-list snapshot taken before the accept.
                Assert.Equal("7", Session.Label(output, "LegionTab/m_objLegionApplyInterface/m_objGrids/LegionApply0/m_objLevel"));
                // The Handle request names the accepted applicant by uid.
                Assert.Equal("20003", session.Form("Handle")["ApplyUid"]);
                Assert.Equal("Red Hawks", Session.Label(output, "LegionTab/m_objLegionTechInterface/m_objLegionName"));
                // The shop's first card slot shows a named card.
                Assert.Equal("Iron Knight", Session.Label(output, "LegionTab/m_objLegionTechInterface/m_objLegionShopPrefab(Clone)/m_objGrids/000000/locatorCardObject/CardSmall(Clone)/label_name"));

                // A donation of 20 gems to a technology gives 200 honour; a card bought for its 100 honour starts the shop's cool-down.
                const string Tech = "LegionTab/m_objLegionTechInterface", Shop = Tech + "/m_objLegionShopPrefab(Clone)";
                // Leaves the shop, picks technology 000001, donates with type 2 and confirms. It
                // then reopens the shop, buys card 000000 and tries card 000001, which the
                // cool-down refuses.
                output = session.Send("click " + Shop + "/btn_back", "click " + Tech + "/m_objGrids/000001", "click " + Tech + "/btn_donate", "wait 1",
                    "click " + Tech + "/m_objDateTypeWindowPrefabe(Clone)/btn_type2", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "click AlphaBoxPrefab",
                    "click " + Tech + "/m_objDateTypeWindowPrefabe(Clone)/btn_close", "wait 2", "click " + Tech + "/btn_shop", "wait 2",
                    "click " + Shop + "/m_objGrids/000000/btn_exchange", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "click AlphaBoxPrefab",
                    "click " + Shop + "/m_objGrids/000001/btn_exchange", "wait 1", "click AgreeCancelRechargeBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("2", session.Form("Donate")["Type"]);
                Assert.Equal("200", Session.Label(output, Tech + "/m_objLevelContribute"));
                // 200 honour from the donation less the 100 the card cost leaves 100.
                Assert.Equal("100", Session.Label(output, Shop + "/m_objGrids/000000/m_objCardHonour"));
                Assert.Equal("100", Session.Label(output, Shop + "/m_objHonour"));
                // Only the minutes part of the countdown is pinned, since the seconds run on.
                Assert.StartsWith("09:", Session.Label(output, Shop + "/m_objCountDown"));
                Assert.Equal("The legion shop is cooling down.", Session.Label(output, "AlphaBoxPrefab/info"));
                session.Close();
            }
        }

        /// <summary>
        /// The chat window is a runtime clone, so its controls are reached through this prefix.
        /// </summary>
        const string Chat = "ChatUI(Clone)";

        [Fact]
        public void ChatShowsAnotherPlayersWorldLineSendsPrivatelyAndToTheWorldAndKeepsABlackList()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Opens chat and switches to its world tab before the server pushes a line.
                session.Send("click MainInterface/m_pobjChatHints", "wait 1", "click " + Chat + "/m_pobjButtons1", "wait 1");
                // Server.Chat pushes a world line from uid 20001 with no second argument; the
                // sender's name comes wrapped in link markup.
                session.Server.Chat("20001", null, "<a href=\"event:user_20001##Bob\"><u>Bob</u></a> : Hi from Bob");
                string output = session.Send("wait 1", "show");
                // The link markup is dropped from the shown text and a channel prefix added, and
                // the main interface mirrors the same line.
                Assert.Equal("【World】Bob : Hi from Bob", Session.Label(output, Chat + "/m_pobjGrid/Message(Clone)/text"));
                Assert.Equal("【World】Bob : Hi from Bob", Session.Label(output, "MainInterface/message1/text"));

                // link0 is the sender link in that line and opens the sender's PlayerInfo; its
                // chat button starts a private chat, into which the reply is typed and sent.
                output = session.Send("click " + Chat + "/m_pobjGrid/Message(Clone)/link0", "wait 2", "click PlayerInfo/m_objBtnsIsOthers/btn_chat", "wait 1",
                    "type " + Chat + "/m_pobjInput Hi Bob", "click " + Chat + "/btn_send", "wait 1", "show");
                Assert.Equal("Lv.12 Bob", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                // The server receives the private line addressed to the friend's uid.
                Assert.Contains(session.Server.ChatMessages, m => m.Destination == "20001" && m.Content == "Hi Bob");
                // The newest row is the fixed away line, shown under the private prefix with the
                // other player's name.
                Assert.Equal("【Private】Bob : " + GameServerStandIns.ChatStandIn.AwayLine, Session.Label(output, Chat + "/m_pobjGrid/Message(Clone)/text"));

                // The world tab is chosen again, so this line goes to chat_world; the player's own
                // name precedes the text, hence only the ending is matched.
                output = session.Send("click " + Chat + "/m_pobjButtons1", "type " + Chat + "/m_pobjInput Hello all", "click " + Chat + "/btn_send", "wait 1", "show");
                Assert.Contains(session.Server.ChatMessages, m => m.Destination == "chat_world" && m.Content.EndsWith(" : Hello all"));
                // The main interface's second message slot mirrors the new line.
                Assert.EndsWith(" : Hello all", Session.Label(output, "MainInterface/message2/text"));

                // The chat window's black list shows the players blacked from their info, and lets them go again.
                output = session.Send("click PlayerInfo/m_objBtnsIsOthers/m_objBtnAddToBlackList", "click " + Chat + "/btn_black_list", "wait 2", "show");
                Assert.Equal("BalckListInterface", Session.TopWindow(output));
                Assert.Equal("Bob", Session.Label(output, "BalckListInterface/m_objGrids/000/m_objName"));
                output = session.Send("click BalckListInterface/m_objGrids/000/btn_release", "wait 2", "show");
                // After the release the count reads 0.
                Assert.Equal("0", Session.Label(output, "BalckListInterface/m_objLabelBlackCnt"));
                session.Close();
            }
        }

        [Fact]
        public void RankListsShowEachTabTheRuleAndAnEntrysPlayerInfo()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The worship button opens the rank lists on their first tab.
                string output = session.Send("click MainInterface/btn_worship", "wait 2", "show");
                // Row 0 holds the top three as head slots head1 to head3; later entries are plain
                // rows starting at index 3.
                Assert.Equal("Kaede", Session.Label(output, "RankMain/m_gridList/0/m_objHead/head1/m_labName"));
                Assert.Equal("Brom", Session.Label(output, "RankMain/m_gridList/0/m_objHead/head3/m_labName"));
                Assert.Equal("Rowan", Session.Label(output, "RankMain/m_gridList/3/m_labName"));
                // Neither the template prefab nor head children under row 3 may appear.
                Assert.DoesNotMatch("RankMain/(m_prefab|m_gridList/3/head:)", output);
                // The player's own row, pinned below the list, shows the login nickname, rank 13,
                // and level 1 as its value.
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "RankMain/m_labName"));
                Assert.Equal("13", Session.Label(output, "RankMain/m_labRank"));
                Assert.Equal("1", Session.Label(output, "RankMain/m_labValue"));

                // The arena tab: the arena's ranks as the rank fights keep them, the player's own at 120.
                output = session.Send("click RankMain/m_gridType/1", "wait 1", "click RankMain/btn_tips", "wait 1", "show", "click RankRule/btn_close", "wait 1",
                    "click RankMain/m_gridList/0/m_objHead/head2", "wait 2", "show");
                // Cut before the PlayerInfo snapshot, so this reads the message box that was on
                // top while the rule was open.
                Assert.Equal("RankRule", Session.TopMessageBox(output.Substring(0, output.IndexOf("windows: PlayerInfo"))));
                // The tab label keeps the colour markup it is drawn with.
                Assert.Equal("[ffffff]Arena", Session.Label(output, "RankMain/m_gridType/1/m_labName"));
                Assert.Equal("Brom", Session.Label(output, "RankMain/m_gridList/0/m_objHead/head2/m_labName"));
                // The player's own arena rank, unlike the level tab's 13.
                Assert.Equal("120", Session.Label(output, "RankMain/m_labRank"));
                Assert.Equal("PlayerInfo", Session.TopWindow(output));
                Assert.Equal("Lv.58 Brom", Session.Label(output, "PlayerInfo/m_labPlayerName"));
                // The opened PlayerInfo shows that player's level rank.
                Assert.Equal("3", Session.Label(output, "PlayerInfo/m_labLevelRank"));

                // The player's own row follows the player's level: raised to 20, sixth, after Mira (38).
                session.Server.SetLevel("alice", 20);
                output = session.Send("click PlayerInfo/btn_close", "wait 1", "click RankMain/btn_close", "wait 1", "click MainInterface/btn_worship", "wait 2", "show");
                Assert.Equal("6", Session.Label(output, "RankMain/m_labRank"));
                Assert.Equal("20", Session.Label(output, "RankMain/m_labValue"));
                // The player's name now sits in row 5, the sixth entry.
                Assert.Equal(session.Form("EditNickName")["NickName"], Session.Label(output, "RankMain/m_gridList/5/m_labName"));

                output = session.Send("click RankMain/btn_close", "wait 1", "click MainInterface/btn_avatar", "wait 2", "show");
                // PlayerInfo reads the same level rank as the list.
                Assert.Equal("6", Session.Label(output, "PlayerInfo/m_labLevelRank"));
                session.Close();
            }
        }

        [Fact]
        public void LegionBattleSignUpNeedsALegionAndABidAndAFoughtTerritoryOpensItsRoom()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // The path from the main interface to the legion-battle map, reused after the
                // player has a legion.
                string[] battle = { "click MainInterface/btn_arena", "wait 2", "click Arena/btn_legions_battle", "wait 2" };
                // Without a legion, tapping territory 0 shows its name and time and refuses
                // sign-up.
                string output = session.Send(LoginTests.Script(battle, new[] { "click LegionsBattle/m_objMapData0", "wait 1", "show" }));
                Assert.Equal("Green Valley  2026-12-20 20:00", Session.Label(output, "LegionsBattle/time/legionBattleTimeInfo"));
                Assert.Equal("Join a legion to sign up for the legion battle.", Session.Label(output, "AlphaBoxPrefab/info"));

                // Territory 1 offers join or watch; watching opens its battle room, which posts
                // Type 2.
                output = session.Send("click AlphaBoxPrefab", "click LegionsBattle/m_objMapData1", "wait 1", "click LegionsBattle/JoinOrWatchInterface(Clone)/m_ButtonWatch0", "wait 2", "show");
                Assert.Equal("Ash Hills", Session.Label(output, "BattleRoomInterface/m_labelMapName"));
                Assert.Equal("2", session.Form("room")["Type"]);

                // Two snapshots: the records for territory 1, then the result of a nickname
                // search.
                output = session.Send("click BattleRoomInterface/btn_close", "wait 1", "click LegionsBattle/btn_records", "click LegionsBattle/m_objMapData1/m_btnRecord", "wait 2", "show",
                    "click LegionBattleRecords/btn_search", "wait 1", "type LegionRecordSearchBoxPrefab/m_input Dan", "click LegionRecordSearchBoxPrefab/btn_search", "wait 1", "show");
                // The first snapshot lists at least one record row.
                Assert.Equal("Carol", Session.Label(output, "LegionBattleRecords/m_Cycle/m_objGrids/000/m_labelLName"));
                // Only the text after the last snapshot marker is searched, so this checks that
                // the search left no rows.
                Assert.DoesNotContain("LegionBattleRecords/m_Cycle/m_objGrids/000", output.Substring(output.LastIndexOf("windows:")));
                Assert.Equal("Dan", session.Form("GetFightRecords")["NickName"]);

                string create = LegionList + "/m_objCreatelegionPrefab(Clone)";
                string signUp = "LegionsBattle/SignUp_MoneyInterface(Clone)";
                // Leaves the battle screens, reads the first mail to gain gems, and creates a
                // legion the same way as in the legion test, then goes back to the main interface.
                session.Send("click LegionBattleRecords/btn_back", "wait 2", "click LegionsBattle/btn_back", "wait 1", "click LegionsBattle/btn_back", "wait 1", "click Arena/btn_back", "wait 1",
                    "click MainInterface/btn_mail", "wait 2", "click Menu_Mail/m_objMailRecordList/m_objGrids/000", "wait 1", "click Menu_Mail/btn_back", "click Menu_Mail/btn_back", "wait 1",
                    "click MainInterface/btn_society", "wait 1", "click SocietyMainInterface/btn_legion", "wait 2", "click " + LegionList + "/m_objButtonCreate", "wait 1",
                    "type " + create + "/m_InputLegionName Red Hawks", "click " + create + "/btn_create", "wait 2",
                    "click LegionTab/m_objLegionListButton", "wait 1", "click " + LegionList + "/btn_back", "wait 1", "click SocietyMainInterface/btn_back", "wait 1");
                // With a legion, territory 0 opens the sign-up window, which lists a legion
                // already signed up.
                output = session.Send(LoginTests.Script(battle, new[] { "click LegionsBattle/m_objMapData0", "wait 1", "show" }));
                Assert.Equal("Grey Owls", Session.Label(output, "LegionsBattle/SignUpBattleInterface(Clone)/list/m_objGrid/m_objLabelLegionNamePrefab(Clone)/label"));

                // Going on to the bid box and confirming with no amount is refused.
                output = session.Send("click LegionsBattle/SignUpBattleInterface(Clone)/btn_sure", "wait 1", "click " + signUp + "/btn_sure", "wait 1", "show");
                Assert.Equal("Please enter the coins to bid.", Session.Label(output, "AlphaBoxPrefab/info"));
                // A bid of 500 signs up, and the posted baoming form carries the coins as typed.
                output = session.Send("click AlphaBoxPrefab", "type " + signUp + "/m_Input 500", "click " + signUp + "/btn_sure", "wait 2", "show");
                Assert.Equal("Signed up. The battle starts at 2026-12-20 20:00.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("500", session.Form("baoming")["Coins"]);
                // The same territory now refuses a second sign-up.
                output = session.Send("click AlphaBoxPrefab", "click LegionsBattle/m_objMapData0", "wait 1", "show");
                Assert.Equal("Your legion has already signed up for Green Valley.", Session.Label(output, "AlphaBoxPrefab/info"));
                session.Close();
            }
        }

        [Fact]
        public void FriendListsEnergyModeShowsTheInviteButtonAndTheInviteShowsTheCodeAndTheCard()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Outside energy mode the invite button doesn't show.
                string output = session.Send("click MainInterface/m_pobjSocietyButton", "wait 2", "show");
                Assert.DoesNotContain("FriendListInterface/m_btnInvite", output);

                // Once energy mode is on, the invite button opens the invite window.
                output = session.Send("click FriendListInterface/m_btnEnergy", "wait 1", "click FriendListInterface/m_btnInvite", "wait 2", "show");
                Assert.Equal("InviteFriendInterface", Session.TopWindow(output));
                // Only the code's shape is pinned: it ends in F and digits.
                Assert.Matches("F[0-9]+$", Session.Label(output, "InviteFriendInterface/m_objInviteCodeLabel"));
                Assert.Equal("Invite your friends with your code and win Friendship Herald.", Session.Label(output, "InviteFriendInterface/m_strLabelContent"));
                Assert.Equal("Friendship Herald", Session.Label(output, "InviteFriendInterface/locatorCardObject/CardMiddle(Clone)/label_name"));

                // Closing the invite window returns to the friend list.
                output = session.Send("click InviteFriendInterface/btn_back", "wait 1", "show");
                Assert.Equal("FriendListInterface", Session.TopWindow(output));
                session.Close();
            }
        }

        [Fact]
        public void LegionBattleRecordReplaysInTheBattleWindow()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Opens the records of territory 1 and plays the first; the 12-second wait lets
                // the replay run until its result box shows.
                string output = session.Send("click MainInterface/btn_arena", "wait 2", "click Arena/btn_legions_battle", "wait 2", "click LegionsBattle/btn_records",
                    "click LegionsBattle/m_objMapData1/m_btnRecord", "wait 2", "click LegionBattleRecords/m_Cycle/m_objGrids/000/btn_play", "wait 12", "show");
                // Ops lists the request ops sent, and the replay fetched its battle by
                // FightBattle.
                Assert.Contains("FightBattle", session.Ops);
                // Both sides come from the record, not from the logged-in player.
                Assert.Equal("Lv.9 Carol", Session.Label(output, "BattleGround/Myself/m_pobjLabelNickName"));
                Assert.Equal("Lv.12 Bob", Session.Label(output, "BattleGround/Opponent/m_pobjLabelNickName"));
                // The replay ends on a result box marked as a loss for the recorded side.
                Assert.Equal("BattleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.Contains("BattleResultBoxPrefab/m_pobjLoseMark", output);

                // Confirming the result returns to the records window.
                output = session.Send("click BattleResultBoxPrefab/btn_sure", "wait 2", "show");
                Assert.Equal("LegionBattleRecords", Session.TopWindow(output));
                session.Close();
            }
        }

        [Fact]
        public void AFriendRowsHeadOpensTheFriendsDetailsWhichChatsRemovesAndFights()
        {
            using (Session session = new Session())
            {
                session.Open();
                session.Send(Login);
                // Accepts two applications, clicking row 0 each time because the accepted row
                // leaves the list. It then opens the details of friend row 0 from its head
                // picture.
                string output = session.Send("click MainInterface/m_pobjSocietyButton", "wait 2", "click FriendListInterface/m_objNoticeButton", "wait 1",
                    "click FriendApplyInterface/m_objGrids/friendPanel_black_0", "click FriendApplyInterface/btn_agree", "wait 1",
                    "click FriendApplyInterface/m_objGrids/friendPanel_black_0", "click FriendApplyInterface/btn_agree", "wait 1", "click AlphaBoxPrefab", "wait 2",
                    "click FriendListInterface/m_objGrids/000/m_objHeaderPic", "wait 1", "show");
                Assert.Equal("FriendDetailInfo", Session.TopWindow(output));
                Assert.Equal("Bob", Session.Label(output, "FriendDetailInfo/m_objNameLabel"));
                // With no recorded fights the win-rate label shows a dash, and the friend has no
                // legion.
                Assert.Equal("-", Session.Label(output, "FriendDetailInfo/m_objWinRageLabel"));
                Assert.Equal("No legion", Session.Label(output, "FriendDetailInfo/m_objLegionName"));
                // The friend's own count and cap, distinct from the player's 1/20 list.
                Assert.Equal("1/25", Session.Label(output, "FriendDetailInfo/m_objFriends"));

                // Chats from the details window, then deletes the friend after confirming, which
                // returns to the friend list.
                output = session.Send("click FriendDetailInfo/btn_chat", "wait 1", "type " + Chat + "/m_pobjInput Hi Bob", "click " + Chat + "/btn_send", "wait 1",
                    "click FriendDetailInfo/btn_delete", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                // The input prefix names the private target.
                Assert.Equal("To Bob:", Session.Label(output, Chat + "/m_pobjPrefix"));
                Assert.Contains(session.Server.ChatMessages, m => m.Destination == "20001" && m.Content == "Hi Bob");
                Assert.Equal("20001", session.Form("DelFriend")["FUid"]);
                Assert.Equal("FriendListInterface", Session.TopWindow(output));
                // One friend is left, and it moves up to row 000.
                Assert.Equal("1/20", Session.Label(output, "FriendListInterface/m_objLabelFriendCnt"));
                Assert.Equal("Dan", Session.Label(output, "FriendListInterface/m_objGrids/000/m_objName"));

                // Opens the details of the remaining friend and fights from there, so the battle's
                // Competitor is that friend's uid.
                output = session.Send("click FriendListInterface/m_objGrids/000/m_objHeaderPic", "wait 1", "click FriendDetailInfo/btn_fight", "wait 1", "show");
                Assert.Equal("BattleGround", Session.TopWindow(output));
                Assert.Equal("20003", session.Form("FreeFight")["Competitor"]);
                session.Close();
            }
        }
    }
}
