/*
 * Drives the game client end to end through scripted sessions to check its card screens: deck
 * editing and choice, the strengthen, evolve, wash, awaken, contract and sell windows, the album,
 * the rune tower and the inner city growth window. Each test opens a Session, sets up server state
 * with SetLevel or GiveCard where a case needs it, and sends batches of commands such as click,
 * drag, type, tap, wait and show. Login puts the account steps from LoginTests in front of the
 * first batch. Assertions read the text a batch returns through Session.Label, TopWindow and
 * TopMessageBox, and the client's requests through session.Form and session.Ops. The session keeps
 * its state between Send calls within a test, so each batch starts on whatever screen the previous
 * one left.
 */
using System.Linq;
using Xunit;

namespace Program.Tests
{
    public partial class CardsTests
    {
        /// <summary>
        /// Path prefix of the looping card and rune list in the deck editor. Tests append
        /// CardElement_N, where N is the element's position in the list as shown, and then the
        /// child widget and its label. The same prefix serves cards and runes because the rune tab
        /// reuses the loop.
        /// </summary>
        const string Loop = "CardsRunesSet/loopPanel/m_parentCardLoop/";
        /// <summary>
        /// Label path of a small card in the deck window. string.Format fills {0} with the slot
        /// index, counted from 0, so DeckSlot with 2 reads the third card. A later check swaps
        /// label_name for label_level to read the same slot's level.
        /// </summary>
        const string DeckSlot = "CardGroup/m_UICardMain/m_UICardGroupElements{0}/m_transCardParent/CardSmall(Clone)/label_name";

        /// <summary>
        /// Builds one script that first runs the consent, registration and nickname steps and then
        /// the given commands. With no arguments it only logs in, which tests use when server state
        /// (GiveCard) must change after login but before a screen is opened.
        /// </summary>
        static string[] Login(params string[] commands)
        {
            // The order matters: the commands start with clicks on MainInterface, which the three
            // login steps must reach first.
            return LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick, commands);
        }

        /// <summary>
        /// Walks the default deck from its window through the editor, the camp filter, a card swap,
        /// the rune tab, saving, choosing the deck in the box and the locked contract slots. It
        /// checks both the screen and the SetCardGroup and SetDefalutGroup requests the client
        /// sends.
        /// </summary>
        [Fact]
        public void DeckTakesACardOutAndAnotherInIsSavedAndChosen()
        {
            // The using block disposes the session even when an assertion throws partway; Close at
            // the end is the normal exit.
            using (Session session = new Session())
            {
                // Open comes before the first Send. Tests that change the account's level call
                // SetLevel before it, while tests that give cards log in first and give them
                // afterwards.
                session.Open();
                // Each batch ends in show, and the text Send returns is what the assertions
                // search; the wait steps between clicks let each window load before the next step
                // acts on it.
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "show"));
                // TopWindow names the topmost window, here the deck window opened by
                // btn_cardgroup.
                Assert.Equal("CardGroup", Session.TopWindow(output));
                // Slot 2 holds Marsh Lizard, the card the swap below takes out.
                Assert.Equal("Marsh Lizard", Session.Label(output, string.Format(DeckSlot, 2)));
                // The camp item under the deck's user info does not appear for this deck.
                Assert.DoesNotContain("CardGroup/m_UICardUserInfo/m_uiCampItem", output);
                // The deck's small cards keep their buff icon templates hidden: outside battle no buff is set.
                Assert.DoesNotContain("CardSmall(Clone)/obj_buffs/objBuff", output);

                // The camp filter starts hidden; the None camp unchosen lists no card, all camps chosen again every card.
                output = session.Send("click CardGroup/btn_set_cards", "wait 2", "show");
                // DoesNotContain on the output string is a substring check, so it passes only if
                // no path at all under the camp filter appears.
                Assert.DoesNotContain("CardsRunesSet/m_CampScreening", output);
                // The templates of the camp cells and the loop's cards and runes stay out of sight.
                Assert.DoesNotContain("CardsRunesSet/m_CampObj", output);
                // Templates are checked by their own path: their copies live under loopPanel with
                // CardElement_N names, so these exact prefixes must be absent.
                Assert.DoesNotContain("CardsRunesSet/m_objCardElement", output);
                Assert.DoesNotContain("CardsRunesSet/m_objRuneElement", output);
                // m_CempBtn opens the camp filter. Clicking cell 001 of the gold row toggles the
                // None camp off, and the confirm applies the filter.
                output = session.Send("click CardsRunesSet/m_CempBtn", "wait 1", "click CardsRunesSet/m_CampScreening/m_parentCampGold/001", "click CardsRunesSet/m_CampScreening/btn_confirm", "wait 1", "show");
                // Confirming closes the filter again, and no card element is left in the loop
                // because each starting card belongs to the None camp.
                Assert.DoesNotContain("CardsRunesSet/m_CampScreening", output);
                Assert.DoesNotContain(Loop + "CardElement_0", output);
                // btn_all chooses every camp again before the confirm, which restores the full
                // list.
                output = session.Send("click CardsRunesSet/m_CempBtn", "wait 1", "click CardsRunesSet/m_CampScreening/btn_all", "click CardsRunesSet/m_CampScreening/btn_confirm", "wait 1", "show");
                // Position 6 of the full list is an Iron Knight, the same entry the cost test
                // later puts in as the evolved one.
                Assert.Equal("Iron Knight", Session.Label(output, Loop + "CardElement_6/CardMiddle(Clone)/label_name"));
                // Marsh Lizard out, Ash Imp in; the level-1 deck has three card slots and no rune slot.
                output = session.Send("click " + Loop + "CardElement_3", "click " + Loop + "CardElement_2",
                    "click " + Loop + "CardElement_0", "show");
                // The clicks take out element 3 (Marsh Lizard), put in element 2 (Ash Imp) and
                // then click element 0. The cost reads 10, element 2 carries a check mark and
                // element 0 none, so the click on element 0 added nothing once the three slots
                // were full.
                Assert.Equal("10", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                // obj_checkMark under a middle card marks it as part of the deck being edited.
                Assert.Contains(Loop + "CardElement_2/CardMiddle(Clone)/obj_checkMark", output);
                Assert.DoesNotContain(Loop + "CardElement_0/CardMiddle(Clone)/obj_checkMark", output);
                // m_EidtorRunesdBtn switches the loop to runes. The click on rune 0 is refused
                // because the level-1 deck has no rune slot, so Gale Blade shows without a check
                // mark.
                output = session.Send("click CardsRunesSet/m_EidtorRunesdBtn", "wait 2", "click " + Loop + "CardElement_0", "show");
                Assert.Equal("Gale Blade", Session.Label(output, Loop + "CardElement_0/RuneMiddle(Clone)/label_name"));
                Assert.DoesNotContain(Loop + "CardElement_0/RuneMiddle(Clone)/obj_checkMark", output);

                // The save closes the editor once the server accepts it; the form check reads the
                // request the save sent.
                output = session.Send("click CardsRunesSet/btn_save", "wait 2", "show");
                // Cards are the deck's user card ids joined by underscores: Iron Knight 1001, then
                // 1002, and Ash Imp 1004 in place of Marsh Lizard.
                Assert.Equal("1001_1002_1004", session.Form("SetCardGroup")["Cards"]);
                // The rune list is sent empty because no rune was added.
                Assert.Equal("", session.Form("SetCardGroup")["Runes"]);
                // After a saved deck the editor gives way to the deck window, where slot 2 now
                // reads Ash Imp.
                Assert.Equal("CardGroup", Session.TopWindow(output));
                Assert.Equal("Ash Imp", Session.Label(output, string.Format(DeckSlot, 2)));

                // btn_change_group opens the deck box as a message box rather than a window, so
                // TopMessageBox names it.
                output = session.Send("click CardGroup/btn_change_group", "wait 1", "show");
                Assert.Equal("SelectGroupBoxPrefab", Session.TopMessageBox(output));
                // 1/1 is the count of decks against the decks allowed at this level.
                Assert.Equal("1/1", Session.Label(output, "SelectGroupBoxPrefab/numPanel/m_CardGroupNum"));
                // Clicking the one entry chooses it and closes the box, so TopMessageBox returns
                // null.
                output = session.Send("click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                // Choosing the deck sends SetDefalutGroup with its GroupId 1.
                Assert.Equal("1", session.Form("SetDefalutGroup")["GroupId"]);

                // Contract slots open from level 10 (ConCardLimit): at level 1 all are locked.
                output = session.Send("click CardGroup/btn_contract", "wait 2", "show");
                // The contract button of the deck window opens ContractInterface.
                Assert.Equal("ContractInterface", Session.TopWindow(output));
                // At level 1 slot 0 shows its lock and the label with the level it opens at.
                Assert.Contains("ContractInterface/m_UContractElements0/m_objCardLock", output);
                Assert.Contains("ContractInterface/m_UContractElements0/m_labelNextLevel", output);
                // No card is placed under the locked slot's card parent.
                Assert.DoesNotContain("ContractInterface/m_UContractElements0/m_transCardParent/", output);
                session.Close();
            }
        }

        /// <summary>
        /// Uses the deck box at level 15, where it holds three entries, to create a deck named
        /// Hawks, edit the defence deck and choose the deck that the next stage fight uses.
        /// </summary>
        [Fact]
        public void DeckBoxIsDraggedToANewDeckTheDefenceDeckAndTheDeckInUseOfTheNextFight()
        {
            // Entry plus an index addresses one of the box's same-named entry copies: 0 is the
            // defence deck, 1 deck 1 and 2 New deck, in the order the comment below lists.
            const string Entry = "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#";
            using (Session session = new Session())
            {
                // From level 15 the box lists the defence deck, deck 1 (in use, centred) and "New deck"; only the centred entry takes a click.
                session.Server.SetLevel("alice", 15);
                session.Open();
                // The box opens with deck 1 in the centre, so the click on entry 2 does nothing.
                session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_change_group", "wait 1", "click " + Entry + "2", "wait 1"));
                // No SetDefalutGroup request shows that the off-centre click chose no deck.
                Assert.DoesNotContain("SetDefalutGroup", session.Ops);
                // Dragging entry 1 by 0,300 centres New deck, whose click opens the name panel.
                // After the name Hawks is typed and confirmed, the editor opens on the new deck,
                // two cards are toggled and the deck is saved.
                string output = session.Send("drag " + Entry + "1 0 300", "wait 1", "click " + Entry + "2", "wait 1",
                    "type SelectGroupBoxPrefab/namePanel/m_inputChangeName Hawks", "click SelectGroupBoxPrefab/namePanel/btn_ok", "wait 2",
                    "click " + Loop + "CardElement_2", "click " + Loop + "CardElement_4", "click CardsRunesSet/btn_save", "wait 2", "show");
                // The save of the newly created deck carries no GroupId field.
                Assert.False(session.Form("SetCardGroup").ContainsKey("GroupId"));
                // The new deck gets id 2 and becomes the chosen deck, which SetDefalutGroup
                // reports.
                Assert.Equal("2", session.Form("SetDefalutGroup")["GroupId"]);
                // Hawks' first slot shows Ash Imp in the deck window.
                Assert.Equal("Ash Imp", Session.Label(output, string.Format(DeckSlot, 0)));

                // The defence deck, two entries up: its box, then its cards saved as type 1.
                output = session.Send("click CardGroup/btn_change_group", "wait 1", "drag " + Entry + "2 0 -600", "wait 1", "click " + Entry + "0", "wait 1",
                    "click AlphaBoxPrefab", "wait 2", "click " + Loop + "CardElement_1", "click CardsRunesSet/btn_save", "wait 2", "show");
                // Dragging entry 2 by -600 moves back two entries and centres the defence deck.
                // Its click raises an AlphaBoxPrefab box, which is dismissed before the editor
                // opens, and the defence deck's save carries Type 1.
                Assert.Equal("1", session.Form("SetCardGroup")["Type"]);
                // The deck window then shows the defence deck, with Shield Captain first.
                Assert.Equal("Shield Captain", Session.Label(output, string.Format(DeckSlot, 0)));

                // Hawks chosen as the deck in use: its cards go into the next fight.
                output = session.Send("click CardGroup/btn_change_group", "wait 1", "show", "drag " + Entry + "0 0 600", "wait 1", "click " + Entry + "2", "wait 2",
                    "click CardGroup/btn_back", "wait 1", "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 2", "show");
                // The box's first entry copy reads Hawks once entry 0 has been dragged by 0,600.
                // SetDefalutGroup again names group 2, and the fight is entered from the world
                // map's stage 1.
                Assert.Equal("Hawks", Session.Label(output, "SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)"));
                Assert.Equal("2", session.Form("SetDefalutGroup")["GroupId"]);
                // The first card waiting on the player's side of the fight is Ash Imp, the first
                // card of Hawks.
                Assert.Equal("Ash Imp", Session.Label(output, "BattleGround/Myself/m_pobjWaitingList/atk_1/locatorCardObject/CardHead(Clone)/label_name"));
                session.Close();
            }
        }

        /// <summary>
        /// A deck whose total cost tops the leadership is refused on save: the editor stays on top
        /// with the leadership box over it, and a cancel leaves the deck window on the deck that
        /// was saved before.
        /// </summary>
        [Fact]
        public void DeckOverItsCostTurnsTheCostRedAndIsNotSaved()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click " + Loop + "CardElement_5", "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "show"));
                // Element 5 is the level-1 Iron Knight taken out and element 0 the card put in,
                // raising the shown cost to 19.
                Assert.Equal("19", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                // The refusal arrives as an AlphaBoxPrefab message box over the editor.
                Assert.Equal("AlphaBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("The deck's cost is over your leadership", Session.Label(output, "AlphaBoxPrefab/info"));
                // The editor stays the top window, so the deck was not saved.
                Assert.Equal("CardsRunesSet", Session.TopWindow(output));

                // Cancel leaves the editor without saving, so the deck window still shows Iron
                // Knight first.
                output = session.Send("click AlphaBoxPrefab", "wait 1", "click CardsRunesSet/btn_cancel", "wait 2", "show");
                Assert.Equal("CardGroup", Session.TopWindow(output));
                // Slot 0 still holds the level-1 Iron Knight of the unchanged deck.
                Assert.Equal("Iron Knight", Session.Label(output, string.Format(DeckSlot, 0)));

                // Marsh Lizard and the level-1 Iron Knight out, Ash Imp and the evolved Iron Knight in: its EvoCost 3 makes 11 of 10, refused.
                output = session.Send("click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_3", "click " + Loop + "CardElement_2",
                    "click " + Loop + "CardElement_5", "click " + Loop + "CardElement_6", "click CardsRunesSet/btn_save", "wait 2", "show");
                // Swapping 3 for 2 and 5 for 6 gives the cost 11 named in the comment above.
                Assert.Equal("11", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                // The refused save still sent its request: Cards lists 1000, the evolved Iron
                // Knight, with 1002 and Ash Imp's 1004.
                Assert.Equal("1000_1002_1004", session.Form("SetCardGroup")["Cards"]);
                Assert.Equal("The deck's cost is over your leadership", Session.Label(output, "AlphaBoxPrefab/info"));
                // As in the first refusal, the editor stays on top.
                Assert.Equal("CardsRunesSet", Session.TopWindow(output));
                session.Close();
            }
        }
        /// <summary>
        /// Covers the card strengthen panel: its refusals when nothing is chosen, a deck target
        /// with Ash Imp as material, the price and result, the coins left, a refused second
        /// enhance, and the enhanced level carried into the deck and a fight.
        /// </summary>
        [Fact]
        public void StrengthenRoomEnhancesACardWithAMaterialAndRefusesLockedOrEmptyChoices()
        {
            using (Session session = new Session())
            {
                // Prefix of the picker's grid; a card's index there follows the list the picker
                // shows, which changes when its checkbox toggles.
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/";
                session.Open();
                // At level 1 the compose button answers with the level-30 notice.
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/m_buttonCompose", "wait 1", "show"));
                Assert.Equal("Opens at level 30.", Session.Label(output, "AlphaBoxPrefab/info"));
                // No FragCompose window is opened by the refused compose.
                Assert.DoesNotContain("FragCompose", output);
                // With no target chosen, strengthen shows the notice instead of sending a request.
                output = session.Send("click AlphaBoxPrefab", "click StrengthenMainInterface/btn_card_strengthen", "wait 2", "click CardRuneMsg/btn_strengthen", "wait 1", "show");
                Assert.Equal("CardRuneMsg", Session.TopWindow(output));
                // The notice appears over CardRuneMsg, which stays the top window.
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Skip(Length - 3) keeps the last three operation names, so only the latest
                // requests are checked; Contains on a sequence matches whole names, not
                // substrings.
                Assert.DoesNotContain("Card", session.Ops.Skip(session.Ops.Length - 3));

                output = session.Send("click AlphaBoxPrefab", "click CardRuneMsg/btn_select_card", "wait 2", "show");
                // The picker opens on the deck's three cards, with the deck's Iron Knight at index
                // 2.
                Assert.Equal("Iron Knight", Session.Label(output, Select + "CardElement_2/CardMiddle(Clone)/label_name"));
                // Index 3 is absent because the deck has three cards.
                Assert.DoesNotContain(Select + "CardElement_3", output);
                // The loop's card and rune templates stay out of sight beside their copies.
                Assert.DoesNotContain("SelectBase/list/m_objCardElement", output);
                Assert.DoesNotContain("SelectBase/list/m_objRuneElement", output);
                // The chosen count reads 0 before any pick.
                Assert.Equal("Chosen: 0", Session.Label(output, "SelectBase/m_stringIDLab2"));
                // The ticked box lists the deck's three cards; a click lists all the player's cards, a second the deck's again.
                output = session.Send("click SelectBase/m_objCheckBox", "wait 1", "show");
                // With the box clicked, the list grows to all the player's cards: Storm Hawk first
                // and an Iron Knight at index 5.
                Assert.Equal("Storm Hawk", Session.Label(output, Select + "CardElement_0/CardMiddle(Clone)/label_name"));
                Assert.Equal("Iron Knight", Session.Label(output, Select + "CardElement_5/CardMiddle(Clone)/label_name"));
                output = session.Send("click SelectBase/m_objCheckBox", "wait 1", "show");
                // A second click returns to the deck's three cards with Iron Knight again at index
                // 2.
                Assert.Equal("Iron Knight", Session.Label(output, Select + "CardElement_2/CardMiddle(Clone)/label_name"));
                Assert.DoesNotContain(Select + "CardElement_3", output);
                // Picking index 2 raises the chosen count to 1.
                output = session.Send("click " + Select + "CardElement_2", "wait 1", "show");
                Assert.Equal("Chosen: 1", Session.Label(output, "SelectBase/m_stringIDLab2"));
                // After the target is confirmed, the material picker lists other cards, with Ash
                // Imp at index 2.
                output = session.Send("click SelectBase/btn_ok", "wait 1", "click CardRuneMsg/btn_select_material", "wait 2", "show");
                Assert.Equal("Ash Imp", Session.Label(output, Select + "CardElement_2/CardMiddle(Clone)/label_name"));
                // Picking Ash Imp and confirming fills the price before strengthen sends the Card
                // request; the waits give the result window time to open.
                output = session.Send("click " + Select + "CardElement_2", "click SelectBase/btn_ok", "wait 1", "show", "click CardRuneMsg/btn_strengthen", "wait 3", "show");
                // The window's price (Ash Imp's exp 50 times its 2 stars, at the 1-star target's rate) is what the enhance costs.
                Assert.Equal("1000", Session.Label(output, "CardRuneMsg/m_uilabPrice"));
                // The Card request names the target as UserCardId1, Iron Knight 1001.
                Assert.Equal("1001", session.Form("Card")["UserCardId1"]);
                // The material goes as UserCardId2, Ash Imp 1004.
                Assert.Equal("1004", session.Form("Card")["UserCardId2"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows the target's level before and after, 1 then 4.
                Assert.Equal("LV1", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelLevel1"));
                Assert.Equal("LV4", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelLevel2"));
                // The exp gained is 100, Ash Imp's 50 exp doubled for its two stars.
                Assert.Equal("100", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelExp"));
                // The windows' templates stay out of sight beside their copies.
                Assert.DoesNotContain("StrengthenResult/m_StrengthenCardObj", output);
                Assert.DoesNotContain("StrengthenResult/m_Cardparent/m_objCardElement", output);
                Assert.DoesNotContain("CardRuneMsg/m_objCardElement", output);
                Assert.DoesNotContain("CardRuneMsg/m_DynamisObj/m_objTarget", output);

                // The back button of the result returns to the strengthen panel.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "show");
                Assert.Equal("CardRuneMsg", Session.TopWindow(output));
                // 5000 starting coins less the 1000 price leaves 4000.
                Assert.Equal("4000", Session.Label(output, "CardRuneMsg/m_uilabCoin"));

                // Storm Hawk and Shield Captain cost 6250 coins, more than the 4000 left: the server's "Not enough coins", nothing paid.
                output = session.Send("click CardRuneMsg/btn_select_material", "wait 2", "click " + Select + "CardElement_0", "click " + Select + "CardElement_1", "click SelectBase/btn_ok",
                    "wait 1", "click CardRuneMsg/btn_strengthen", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                // The price of the two materials, 6250, shows even though the coins cannot cover
                // it; the server refuses only after the confirmation box.
                Assert.Equal("6250", Session.Label(output, "CardRuneMsg/m_uilabPrice"));
                // The server's refusal text arrives in the AlphaBoxPrefab box.
                Assert.Equal("Not enough coins", Session.Label(output, "AlphaBoxPrefab/info"));
                // The coin label stays at 4000 because nothing was paid.
                Assert.Equal("4000", Session.Label(output, "CardRuneMsg/m_uilabCoin"));

                // The deck's copy of Iron Knight is the enhanced card: the deck window and stage 1's fight show it at LV4 (140 attack, 420 HP).
                output = session.Send("click AlphaBoxPrefab", "click CardRuneMsg/btn_back", "wait 1", "click StrengthenMainInterface/btn_back", "wait 1",
                    "click MainInterface/btn_cardgroup", "wait 2", "show");
                // Replace on the formatted path turns slot 0's name label into its level label.
                Assert.Equal("4", Session.Label(output, string.Format(DeckSlot, 0).Replace("label_name", "label_level")));
                // Path of the first waiting card on the player's side of the fight, used to read
                // its name, level, attack and health.
                const string Head = "BattleGround/Myself/m_pobjWaitingList/atk_1/locatorCardObject/CardHead(Clone)/";
                output = session.Send("click CardGroup/btn_back", "wait 1", "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 2", "show");
                // The stage fight puts the deck's first card, Iron Knight, in the first waiting
                // place.
                Assert.Equal("Iron Knight", Session.Label(output, Head + "label_name"));
                Assert.Equal("4", Session.Label(output, Head + "label_level"));
                Assert.Equal("140", Session.Label(output, Head + "label_atk"));
                Assert.Equal("420", Session.Label(output, Head + "label_hp"));
                session.Close();
            }
        }
        /// <summary>
        /// Checks that awakening refuses without a target and that its picker lists no card from
        /// the starting set, none of which is at the max level.
        /// </summary>
        [Fact]
        public void AwakeningAsksForATargetAndOffersNoCardBelowTheMaxLevel()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The awaken button is pressed with nothing chosen.
                string output = session.Send(Login("click MainInterface/btn_card_awakening", "wait 2", "click CardAwakening/btn_awaken", "wait 1", "show"));
                Assert.Equal("CardAwakening", Session.TopWindow(output));
                // Opening the window requests GetAwakingCard.
                Assert.Contains("GetAwakingCard", session.Ops);
                // The coin label shows the account's starting 5000.
                Assert.Equal("5000", Session.Label(output, "CardAwakening/m_lab_coinNum"));
                Assert.Equal("Choose the card first.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The card element template stays hidden while no card is chosen.
                Assert.DoesNotContain("CardAwakening/m_objCardElement", output);

                output = session.Send("click AlphaBoxPrefab", "click CardAwakening/btn_select_card", "wait 2", "show");
                Assert.Equal("SelectBase", Session.TopWindow(output));
                // Element 0 being absent means the picker's list is empty.
                Assert.DoesNotContain("SelectBase/list/loopPanel/m_parentGrid/CardElement_0", output);
                // The refused awaken sent no UpgradeUserAwakingCard request.
                Assert.DoesNotContain("UpgradeUserAwakingCard", session.Ops);
                session.Close();
            }
        }
        /// <summary>
        /// Walks the album: the collected count and markers, a card's details with its awakening
        /// arrows, the race, star and season filters, the warehouse's gift bags including a
        /// choose-one bag, the energy and experience potions with their amount controls, and the
        /// runes and holy item tabs.
        /// </summary>
        [Fact]
        public void AlbumMarksTheCollectedCardsShowsACardsDetailsOpensAGiftBagAndUsesProps()
        {
            using (Session session = new Session())
            {
                // First row of the card grid; m_objsN is its Nth slot and m_uiHeaderSpriteN that
                // slot's header sprite, which the checks find absent on collected slots.
                const string Row = "AlbumInterface/m_cardsInterface/panel/grid/000/";
                // Second cell of the warehouse grid; what it holds depends on the tab, the Starter
                // Gift Bag on the first tab and the Energy Potion on tab 100.
                const string Potion = "AlbumInterface/m_wareInterface/panel/grid/001/";
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_collection", "wait 2", "show"));
                Assert.Equal("AlbumInterface", Session.TopWindow(output));
                // The count is collected cards over all cards, 6 of 12.
                Assert.Equal("6/12", Session.Label(output, "AlbumInterface/m_cardsInterface/m_labelCount"));
                Assert.DoesNotContain("AlbumInterface/m_cardsInterface/m_Cycle/m_objPrefab", output);
                // Slot 0 is collected, so no header sprite shows over it, while slot 2's does.
                Assert.DoesNotContain(Row + "m_uiHeaderSprite0", output);
                Assert.Contains(Row + "m_uiHeaderSprite2", output);

                // Clicking slot 0 opens its card's details window.
                output = session.Send("click " + Row + "m_objs0", "wait 2", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // Its awakening arrows step through the awakening data's levels 0..3, wrapping round; its strengthen button opens the growth window.
                output = session.Send("click CardRuneDetailsWindowPrefab/awaken/btn_RightDetail", "wait 1", "show");
                // One right step from level 0 gives stage 1.
                Assert.Equal("Awakened: stage 1", Session.Label(output, "CardRuneDetailsWindowPrefab/awaken/label_JuexingLevel"));
                output = session.Send("click CardRuneDetailsWindowPrefab/awaken/btn_LeftDetail", "click CardRuneDetailsWindowPrefab/awaken/btn_LeftDetail", "wait 1", "show");
                // Two left steps from stage 1 pass 0 and wrap to 3, the last of 0..3.
                Assert.Equal("Awakened: stage 3", Session.Label(output, "CardRuneDetailsWindowPrefab/awaken/label_JuexingLevel"));
                // At stage 3 the level-10 skill slot shows Fireball II.
                Assert.Equal("Fireball II", Session.Label(output, "CardRuneDetailsWindowPrefab/skill_level_10/label_name"));
                output = session.Send("click CardRuneDetailsWindowPrefab/strengthenBtn", "wait 2", "show");
                // The strengthen button opens the growth window on the same card.
                Assert.Equal("UICardGrowthWindow", Session.TopWindow(output));
                Assert.Equal("Iron Knight", Session.Label(output, "UICardGrowthWindow/m_cardObject/label_name"));
                // The row's third collected card (its fourth slot) opens its own details; it has no awakening data.
                output = session.Send("click UICardGrowthWindow/btn_close", "wait 1", "click " + Row + "m_objs3", "wait 2", "show");
                // Slot 3 is Forest Archer.
                Assert.Equal("Forest Archer", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // With no awakening data the details show no awaken section.
                Assert.DoesNotContain("CardRuneDetailsWindowPrefab/awaken", output);

                // The race, star and season filters: Forest's one collected card of three, then its one-star one, then the classic season.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click AlbumInterface/m_cardsInterface/btn_race", "wait 1",
                    "drag SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#0 0 600", "wait 1", "click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#2", "wait 1", "show");
                // In the race box entry 0 is dragged by 0,600 to centre entry 2, Forest, whose
                // click sets the filter.
                Assert.Equal("Forest", Session.Label(output, "AlbumInterface/m_cardsInterface/m_racelabel"));
                // 1/3 means one of Forest's three cards is collected.
                Assert.Equal("1/3", Session.Label(output, "AlbumInterface/m_cardsInterface/m_labelCount"));
                output = session.Send("click AlbumInterface/m_cardsInterface/btn_star", "wait 1", "drag SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#0 0 300", "wait 1",
                    "click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#1", "wait 1", "click AlbumInterface/m_cardsInterface/m_SeasionSelectBtn", "wait 1",
                    "drag SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#1 0 -300", "wait 1", "click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)#0", "wait 1", "show");
                // The star box is dragged to centre entry 1, one star, and the season box back to
                // centre entry 0, Classic.
                Assert.Equal("1 star", Session.Label(output, "AlbumInterface/m_cardsInterface/m_starlabel"));
                Assert.Equal("Classic", Session.Label(output, "AlbumInterface/m_cardsInterface/m_stringSeasionSelectName"));
                // With the race, star and season filters combined, one card is listed and it is
                // collected.
                Assert.Equal("1/1", Session.Label(output, "AlbumInterface/m_cardsInterface/m_labelCount"));

                output = session.Send("click AlbumInterface/btn_warehouse", "wait 2", "show");
                // The warehouse's first tab lists the Starter Gift Bag in cell 001.
                Assert.Equal("Starter Gift Bag", Session.Label(output, Potion + "m_labName"));
                Assert.DoesNotContain("AlbumInterface/m_wareInterface/m_prefab", output);
                // TrimEnd drops the prefix's trailing slash so the click names the cell itself;
                // the consume box's right button opens the bag's contents.
                output = session.Send("click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.Equal("PropGiftBagBoxPrefab", Session.TopWindow(output));
                // The bag's first row gives 1000 coins.
                Assert.Equal("1000", Session.Label(output, "PropGiftBagBoxPrefab/panel/grid/0/mLabNum"));
                output = session.Send("click PropGiftBagBoxPrefab/m_pobjBtnType0", "wait 2", "click SeasonReceiveAward/btn_ok", "wait 1", "show");
                // Taking the bag sends ConsumeUserPropByType for prop 5001.
                Assert.Equal("5001", session.Form("ConsumeUserPropByType")["PropIdConsume"]);
                // Coins go from 5000 to 6000.
                Assert.Equal("6000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // The bag's count falls to 0 once it is used.
                Assert.Equal("0", Session.Label(output, Potion + "m_labCount"));
                // Another bag opens into its own contents: 50 gems and 2000 coins.
                output = session.Send("click AlbumInterface/m_wareInterface/panel/grid/002", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // The cell 002 bag lists 50 gems in its first row.
                Assert.Equal("50", Session.Label(output, "PropGiftBagBoxPrefab/panel/grid/0/mLabNum"));
                output = session.Send("click PropGiftBagBoxPrefab/m_pobjBtnType0", "wait 2", "click SeasonReceiveAward/btn_ok", "wait 1", "show");
                // Gems rise by 50 to 150.
                Assert.Equal("150", Session.Label(output, "MainInterface/m_pobjGemLabel"));
                // Coins rise by 2000, from 6000 to 8000.
                Assert.Equal("8000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                // A choose-one bag sends nothing until an award is chosen, then gives that one: the Grove Healer.
                output = session.Send("click AlbumInterface/m_wareInterface/panel/grid/003", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2",
                    "click PropGiftBagBoxPrefab/m_pobjBtnType0", "wait 1", "click PropGiftBagBoxPrefab/panel/grid/0/btn_Receive", "click PropGiftBagBoxPrefab/panel/grid/2/btn_Receive", "show");
                // Pressing take before any choice sends nothing, and the rewards item template
                // stays hidden.
                Assert.DoesNotContain("PropGiftBagBoxPrefab/m_pobjRewardsItem", output);
                // Two ConsumeUserPropByType requests so far, one for each bag opened before.
                Assert.Equal(2, session.Ops.Count(op => op == "ConsumeUserPropByType"));
                Assert.Equal("Choose", Session.Label(output, "PropGiftBagBoxPrefab/panel/grid/0/btn_Receive/Label"));
                // Row 0 was chosen and then row 2, so row 0 reads Choose again and row 2 reads
                // Chosen.
                Assert.Equal("Chosen", Session.Label(output, "PropGiftBagBoxPrefab/panel/grid/2/btn_Receive/Label"));
                output = session.Send("click PropGiftBagBoxPrefab/m_pobjBtnType0", "wait 2", "show");
                // The second take sends the chosen row's index 2.
                Assert.Equal("2", session.Form("ConsumeUserPropByType")["PropFixedIndexConsume"]);
                // The award window names the Grove Healer, row 2's award.
                Assert.Equal("Grove Healer", Session.Label(output, "SeasonReceiveAward/m_gridItem/0/m_labName"));
                output = session.Send("click SeasonReceiveAward/btn_ok", "wait 1", "show");
                // The chosen award is a card, so coins stay at 8000.
                Assert.Equal("8000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));

                output = session.Send("click AlbumInterface/m_wareInterface/m_gridTabs/100", "wait 1", "show");
                // Tab 100 lists the Energy Potion in the same cell.
                Assert.Equal("Energy Potion", Session.Label(output, Potion + "m_labName"));
                // Two Energy Potions are held.
                Assert.Equal("2", Session.Label(output, Potion + "m_labCount"));
                output = session.Send("click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 1", "click PropConsumeMultiBoxPrefab/btn_add",
                    "click PropConsumeMultiBoxPrefab/btn_right", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // One add in the multi box leads to a request for PropNumConsume 2, both potions.
                Assert.Equal("2", session.Form("ConsumeUserPropByType")["PropNumConsume"]);
                // The use answers with a notice.
                Assert.Equal("Used.", Session.Label(output, "AlphaBoxPrefab/info"));
                // Both potions are spent, so the count reads 0.
                Assert.Equal("0", Session.Label(output, Potion + "m_labCount"));

                output = session.Send("click AlphaBoxPrefab", "click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 1", "show");
                // With none left the use shows this notice.
                Assert.Equal("You have none of this prop left.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The count stays at four: the two bags, the choose-one take and the energy
                // potions.
                Assert.Equal(4, session.Ops.Count(op => op == "ConsumeUserPropByType"));
                // The experience potion's amount follows its slider (half of 3: 2) and its buttons, and the use sends it.
                output = session.Send("click AlphaBoxPrefab", "click AlbumInterface/m_wareInterface/panel/grid/002", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 1",
                    "type PropConsumeMultiBoxPrefab/m_ExchangeSlider 0.5", "show");
                // Cell 002 of this tab is the experience potion; slider 0.5 of the 3 held gives 2.
                Assert.Equal("2", Session.Label(output, "PropConsumeMultiBoxPrefab/m_labUseNum"));
                // Each potion gives 5000 exp, so two show +10000.
                Assert.Equal("+ 10000", Session.Label(output, "PropConsumeMultiBoxPrefab/m_labGainExp"));
                output = session.Send("click PropConsumeMultiBoxPrefab/btn_add", "show");
                // Add raises the amount to 3, the whole stock.
                Assert.Equal("3", Session.Label(output, "PropConsumeMultiBoxPrefab/m_labUseNum"));
                output = session.Send("click PropConsumeMultiBoxPrefab/btn_subtract", "click PropConsumeMultiBoxPrefab/btn_right", "wait 2", "show");
                // Subtract brings it back to 2, which is sent.
                Assert.Equal("2", session.Form("ConsumeUserPropByType")["PropNumConsume"]);
                // One of the three potions is left.
                Assert.Equal("1", Session.Label(output, "AlbumInterface/m_wareInterface/panel/grid/002/m_labCount"));
                // The 10000 exp lifts the main interface's level to LV.45.
                Assert.Equal("LV.45", Session.Label(output, "MainInterface/m_pobjLvLabel"));
                // The album counts the card the bag gave among the collected ones.
                output = session.Send("click AlbumInterface/btn_close", "wait 1", "click MainInterface/btn_collection", "wait 2", "show");
                // 7 of 12 with the Grove Healer added.
                Assert.Equal("7/12", Session.Label(output, "AlbumInterface/m_cardsInterface/m_labelCount"));
                // Slot 4's header sprite is gone, so it counts as collected.
                Assert.DoesNotContain(Row + "m_uiHeaderSprite4", output);
                // The runes and holy items tabs keep their templates out of sight; an owned rune's tile opens its details.
                output = session.Send("click AlbumInterface/btn_runes", "wait 2", "click AlbumInterface/m_runesInterface/m_objGrids/2_2_0000000002", "wait 2", "show");
                // The opened rune cell's details name Spring Water.
                Assert.Equal("Spring Water", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "show", "click AlbumInterface/btn_halidom", "wait 2", "show");
                // The runes grid's cell 1_1 still appears in the text after the holy items tab is
                // opened.
                Assert.Contains("AlbumInterface/m_runesInterface/m_objGrids/1_1_0000000001", output);
                Assert.DoesNotContain("AlbumInterface/m_runesInterface/m_objElementPrefab", output);
                // The holy items tab keeps its tab and item templates hidden.
                Assert.DoesNotContain("AlbumInterface/m_shengwuInterface/tabPre", output);
                Assert.DoesNotContain("AlbumInterface/m_shengwuInterface/itemPre", output);
                session.Close();
            }
        }
        /// <summary>
        /// Gives a contract card at level 10 and checks the contract editor: the condition colours
        /// and filtering, placing the card in the slot, saving, the details button and the card's
        /// display in a fight.
        /// </summary>
        [Fact]
        public void ContractSlotTakesAContractCardTheConditionButtonsFilterTheListAndTheDeckIsSaved()
        {
            using (Session session = new Session())
            {
                // Path of the condition buttons; the #N suffix picks among them, 0 being First
                // strike and 1 Last stand by the checks below.
                const string Condition = "ContractSet/m_interfaceCondition/m_grid/m_conditionInterface(Clone)/m_grid/condition_btn(Clone)";
                // First element of the contract card list.
                const string ContractLoop = "ContractSet/loopPanel/m_parentCardLoop/CardElement_0";
                // One contract slot opens at level 10 (ConCardLimit); the contract card's condition is skill 501 ("First strike").
                session.Server.SetLevel("alice", 10);
                session.Open();
                // Login alone is sent so the card can be given after the account exists.
                session.Send(Login());
                // GiveCard adds card 10011 at level 0 with skill 501; the list then shows it as
                // Oath Seraph.
                session.Server.GiveCard("alice", "10011", 0, "501");
                string output = session.Send("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_contract", "wait 2",
                    "click ContractInterface/btn_set_contract", "wait 2", "click ContractSet/btn_condition", "wait 1", "show");
                // The given card appears first in the contract list.
                Assert.Equal("Oath Seraph", Session.Label(output, ContractLoop + "/CardMiddle(Clone)/label_name"));
                // The bracketed hex is a colour tag on the button text: First strike, which the
                // given card has, is chosen and tagged 6ddbff.
                Assert.Contains(Condition + "/btnText: label \"[6ddbff]First strike\"", output);
                // Last stand, which no card has, is tagged a6a6a6.
                Assert.Contains(Condition + "/btnText: label \"[a6a6a6]Last stand\"", output);
                // The templates that the window copies stay out of sight.
                Assert.DoesNotContain("ContractSet/m_interfaceCondition/m_conditionInterface", output);
                Assert.DoesNotContain("ContractSet/m_objCardElement", output);

                // Unchoosing the only owned condition leaves no contract card; a condition no card has stays disabled.
                output = session.Send("click " + Condition + "#1", "click " + Condition + "#0", "click ContractSet/m_interfaceCondition/btn_confirm", "wait 1", "show");
                Assert.DoesNotContain(ContractLoop, output);
                output = session.Send("click ContractSet/btn_condition", "wait 1", "show");
                // Reopened, First strike carries the 79bcd2 tag of an owned but unchosen
                // condition.
                Assert.Contains(Condition + "/btnText: label \"[79bcd2]First strike\"", output);
                Assert.Contains(Condition + "/btnText: label \"[a6a6a6]Last stand\"", output);
                // Choosing First strike again, confirming and clicking the card places Oath Seraph
                // in contract slot 0.
                output = session.Send("click " + Condition + "#0", "click ContractSet/m_interfaceCondition/btn_confirm", "wait 1", "click " + ContractLoop, "show");
                Assert.Equal("Oath Seraph", Session.Label(output, "ContractSet/m_UContractElements0/m_transCardParent/CardSmall(Clone)/label_name"));

                output = session.Send("click ContractSet/btn_save", "wait 2", "show");
                // The save appends the contract card's id 1007 after the three deck cards.
                Assert.Equal("1001_1002_1003_1007", session.Form("SetCardGroup")["Cards"]);
                // The editor closes back to ContractInterface, whose slot 0 shows the card.
                Assert.Equal("ContractInterface", Session.TopWindow(output));
                Assert.Equal("Oath Seraph", Session.Label(output, "ContractInterface/m_UContractElements0/m_transCardParent/CardSmall(Clone)/label_name"));

                // The middle card counts as centred: the details button opens it.
                output = session.Send("click ContractInterface/btn_set_contract", "wait 2", "click ContractSet/btn_details", "wait 1", "show");
                Assert.Equal("Oath Seraph", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                // In a stage's fight the player's contract button shows the deck's contract card in the panel's first slot; a click opens it.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "click ContractSet/btn_cancel", "wait 2", "click ContractInterface/btn_cancel", "wait 2",
                    "click CardGroup/btn_back", "wait 2", "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2",
                    "click MapUI/Map_1/m_pobjContent/1", "wait 2", "click StageUI/m_pobjButtonBattle", "wait 4", "click BattleGround/Myself/btn_contract",
                    "click BattleGround/m_contractPanel/cards0", "wait 1", "show");
                // The fight's contract panel shows Oath Seraph in cards0.
                Assert.Equal("Oath Seraph", Session.Label(output, "BattleGround/m_contractPanel/cards0/m_transCardParent/CardSmall(Clone)/label_name"));
                // The details opened by the click list First strike as its level-0 skill.
                Assert.Equal("First strike", Session.Label(output, "CardRuneDetailsWindowPrefab/skill_level_0/label_name"));
                session.Close();
            }
        }

        /// <summary>
        /// Advances the given contract card in the strengthen room's contract window after its
        /// refusal with nothing chosen, then checks the recycle picker's exp label and details
        /// button.
        /// </summary>
        [Fact]
        public void StrengthenRoomAdvancesAContractCardAndAsksForOneFirst()
        {
            using (Session session = new Session())
            {
                // Login goes first so that the card can be given to the existing account.
                session.Open();
                session.Send(Login());
                session.Server.GiveCard("alice", "10011", 0, "501");
                // The advance button is pressed before any card is chosen.
                string output = session.Send("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_contract", "wait 2",
                    "click ContractCard/m_objBtnJinjie", "wait 1", "show");
                Assert.Equal("ContractCard", Session.TopWindow(output));
                // The refusal names the contract card to choose.
                Assert.Equal("Choose the contract card to advance first.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The shop item and target templates stay hidden.
                Assert.DoesNotContain("ContractCard/m_shopitemPrefab", output);
                Assert.DoesNotContain("ContractCard/m_DynamisObj_Card/m_objTarget", output);

                output = session.Send("click AlphaBoxPrefab", "click ContractCard/m_objChild_jinjie/btn_select_card", "wait 2",
                    "click SelectConstract/list/loopPanel/m_parentGrid/CardElement_0", "wait 1", "show");
                // SelectConstract is the contract picker; one pick gives Chosen: 1.
                Assert.Equal("Chosen: 1", Session.Label(output, "SelectConstract/m_stringIDLab2"));
                // The picker's card template stays hidden beside its copy.
                Assert.DoesNotContain("SelectConstract/list/m_objCardElement", output);
                output = session.Send("click SelectConstract/btn_ok", "wait 2", "show");
                // After the pick the need label reads /1000, the advance's price.
                Assert.Equal("/1000", Session.Label(output, "ContractCard/m_labNeedCoins"));
                // The advance asks in AgreeCancelBoxPrefab before sending.
                output = session.Send("click ContractCard/m_objBtnJinjie", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                // Advance names the card's id 1007.
                Assert.Equal("1007", session.Form("Advance")["UserCardId"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows Guard II as the new skill.
                Assert.Equal("Guard II", Session.Label(output, "StrengthenResult/m_ParentObj/m_ContractObj(Clone)/m_labelSkilE2"));
                // 5000 coins less the 1000 price leaves 4000.
                Assert.Equal("4000", Session.Label(output, "ContractCard/m_labelGold"));

                // The picker's middle card counts as centred: its exp to the next level shows.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click ContractCard/btn_huishou", "wait 2", "click ContractCard/m_objChild_huishou/btn_select_card", "wait 2", "show");
                // 0/50 is the middle card's exp against its next level.
                Assert.Equal("0/50", Session.Label(output, "SelectConstract/list/m_labeExpNum"));
                // The details button opens the middle card.
                output = session.Send("click SelectConstract/list/btn_details", "wait 1", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                // The details window names Oath Seraph, the picker's middle card.
                Assert.Equal("Oath Seraph", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                session.Close();
            }
        }

        /// <summary>
        /// Puts Gale Blade in the deck's rune slot at level 6, then enhances it in the rune
        /// strengthen panel with Spring Water and checks the request, the exp and the coins.
        /// </summary>
        [Fact]
        public void StrengthenRoomEnhancesADeckRuneWithAnotherRune()
        {
            using (Session session = new Session())
            {
                // Prefix of the picker's grid.
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/";
                // Path of the rune result's copy in the result window.
                const string Result = "StrengthenResult/m_ParentObj/m_StrengthenRuneObj(Clone)/";
                // The rune picker offers the deck's runes (its checkbox starts on them): at level 6 the deck's first rune slot opens.
                session.Server.SetLevel("alice", 6);
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click CardsRunesSet/m_EidtorRunesdBtn", "wait 2", "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2",
                    "click CardGroup/btn_back", "wait 1", "click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_rune_strengthen", "wait 2",
                    "click CardRuneMsg/btn_strengthen", "wait 1", "show"));
                // The saved deck's Runes field is 2003, Gale Blade's id.
                Assert.Equal("2003", session.Form("SetCardGroup")["Runes"]);
                // The rune strengthen panel refuses with no rune chosen.
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));

                output = session.Send("click AlphaBoxPrefab", "click CardRuneMsg/btn_select_card", "wait 2", "show");
                // The rune picker lists the deck's rune Gale Blade.
                Assert.Equal("Gale Blade", Session.Label(output, Select + "CardElement_0/RuneMiddle(Clone)/label_name"));
                // Element 1 is absent since the deck has one rune.
                Assert.DoesNotContain(Select + "CardElement_1", output);
                output = session.Send("click " + Select + "CardElement_0", "click SelectBase/btn_ok", "wait 1", "click CardRuneMsg/btn_select_material", "wait 2", "show");
                // The material picker offers Spring Water first.
                Assert.Equal("Spring Water", Session.Label(output, Select + "CardElement_0/RuneMiddle(Clone)/label_name"));
                output = session.Send("click " + Select + "CardElement_0", "click SelectBase/btn_ok", "wait 1", "click CardRuneMsg/btn_strengthen", "wait 3", "show");
                // The Rune request names the target 2003 as UserRuneId1.
                Assert.Equal("2003", session.Form("Rune")["UserRuneId1"]);
                // The material 2002 goes as UserRuneId2.
                Assert.Equal("2002", session.Form("Rune")["UserRuneId2"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows 60 exp gained.
                Assert.Equal("60", Session.Label(output, Result + "m_labelExp"));
                // 60 of the 300 needed for the rune's next level.
                Assert.Equal("60/300", Session.Label(output, Result + "m_labeExpNum"));
                // Spring Water's exp 60 at the 3-star target's rate: 1200 coins, as the window showed.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "show");
                // 5000 - 1200 = 3800.
                Assert.Equal("3800", Session.Label(output, "CardRuneMsg/m_uilabCoin"));
                session.Close();
            }
        }

        /// <summary>
        /// Evolves a max-level Iron Knight with another, washes it with a level-0 one, sets its
        /// skill after one wash, checks the panel's labels per tab and the activity exchange's wash
        /// count.
        /// </summary>
        [Fact]
        public void StrengthenRoomEvolvesWashesAndSetsTheSkillOfAMaxLevelDeckCard()
        {
            using (Session session = new Session())
            {
                // Prefix of the panel shared by the evolve and wash tabs.
                const string Panel = "CardEvolutionWash/m_objJinHua/";
                // First element of the picker grid.
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/CardElement_0";
                // The two steps that take a picker's first card and confirm; spliced between other
                // steps with LoginTests.Script.
                string[] pick = { "click " + Select, "click SelectBase/btn_ok" };
                session.Open();
                session.Send(Login());
                // Two Iron Knights at the max level 10 (the target and the evolve material) and two at level 0 (wash materials).
                session.Server.GiveCard("alice", "1", 10);
                session.Server.GiveCard("alice", "1", 10);
                session.Server.GiveCard("alice", "1", 0);
                session.Server.GiveCard("alice", "1", 0);
                // The target picker offers the deck's cards: a level-10 Iron Knight goes in for Marsh Lizard.
                session.Send("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_7",
                    "click " + Loop + "CardElement_3", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 1");
                // The evolve tab's button with no target chosen refuses with the notice.
                string output = session.Send("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/m_buttonEvolution", "wait 2",
                    "click CardEvolutionWash/m_btnJinHua", "wait 1", "click " + Panel + "btn_evolution", "wait 1", "show");
                Assert.Equal("Choose the card first.", Session.Label(output, "AlphaBoxPrefab/info"));

                // Script joins the arrays in order, so the pick steps are used once for the target
                // and once for the material.
                output = session.Send(LoginTests.Script(new[] { "click AlphaBoxPrefab", "click " + Panel + "btn_select_card", "wait 2" }, pick,
                    new[] { "wait 1", "click " + Panel + "btn_select_material", "wait 2" }, pick, new[] { "wait 2", "click " + Panel + "btn_evolution", "wait 3", "show" }));
                // The evolve request names 1008 as the material.
                Assert.Equal("1008", session.Form("")["UserCardId2"]);
                Assert.Equal("Mend I", Session.Label(output, "StrengthenResult/m_ParentObj/m_EvolutionObj(Clone)/m_labelSkilE2"));

                // The wash tab takes the same target and a level-0 material through the same pick
                // steps.
                output = session.Send(LoginTests.Script(new[] { "click StrengthenResult/btn_back", "wait 1", "click CardEvolutionWash/m_btnXiLian", "wait 1", "click " + Panel + "btn_select_card", "wait 2" }, pick,
                    new[] { "wait 1", "click " + Panel + "btn_select_material", "wait 2" }, pick, new[] { "wait 2", "click " + Panel + "btn_wash", "wait 3", "show" }));
                // The wash request names 1007, the evolved target, as UserCardId1.
                Assert.Equal("1007", session.Form("Wash")["UserCardId1"]);
                Assert.Equal("Mend I", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilEl"));
                Assert.Equal("Mend II", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilE2"));

                // After one wash (GetSetSkillSetting's WashTime) the player chooses the skill in StrengthenSetSkill.
                output = session.Send(LoginTests.Script(new[] { "click StrengthenResult/btn_back", "wait 1", "click " + Panel + "btn_select_material", "wait 2" }, pick,
                    new[] { "wait 2", "click " + Panel + "btn_canSelectSkills", "wait 2", "show" }));
                // After one wash the select-skills button opens StrengthenSetSkill, whose first
                // entry is Fireball II.
                Assert.Equal("Fireball II", Session.Label(output, "StrengthenSetSkill/m_skillEle1/m_strName"));
                output = session.Send("click StrengthenSetSkill/m_skillEle1", "click StrengthenSetSkill/btn_save", "wait 3", "show");
                // Saving it sends SetSkill with skill id 109.
                Assert.Equal("109", session.Form("SetSkill")["SkillId"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows Fireball II as the card's new skill.
                Assert.Equal("Fireball II", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilE2"));
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "show");
                // The wash tab labels the panel's shared lb_needCoin and lb_number as coins to
                // wash and washes so far.
                Assert.Equal("Coins to wash", Session.Label(output, Panel + "lb_needCoin"));
                Assert.Equal("Washes so far", Session.Label(output, Panel + "lb_number"));
                output = session.Send("click CardEvolutionWash/m_btnJinHua", "wait 1", "show");
                // The evolve tab relabels the same two labels as coins to evolve and materials
                // needed.
                Assert.Equal("Coins to evolve", Session.Label(output, Panel + "lb_needCoin"));
                Assert.Equal("Materials needed", Session.Label(output, Panel + "lb_number"));
                // The activities' skill exchange for Iron Knights counts the washes of the washed one, the most among the player's Iron Knights
                // (not those of the unwashed one given last).
                session.Server.GiveCard("alice", "1", 0);
                // Entry #1 of row 000 in the exchange grid opens the Iron Knights' skill reward.
                output = session.Send("click CardEvolutionWash/btn_close", "wait 1", "click StrengthenMainInterface/btn_back", "wait 1", "click MainInterface/m_pobjActivityButton", "wait 2",
                    "click ActiveInterface/Button_ExchangeReward", "wait 2", "click ActiveInterface/CenterContent/m_grid/000#1", "wait 1", "show");
                // The green tag holds 1, the washed card's wash count, not the 0 of the card given
                // last.
                Assert.Equal("卡牌洗练[7ef068]1[ffffff] / 0次", Session.Label(output, "ActiveInterface/CenterContent/SkillReward/m_grid/m_exchangeCardPrefab(Clone)/m_label"));
                session.Close();
            }
        }

        /// <summary>
        /// Switches the evolution window between its enhance, evolve, wash and super clear panels,
        /// then binds a card's soul, gives it a god grace and checks the fight's numbers.
        /// </summary>
        [Fact]
        public void GrowthWindowSwitchesBetweenItsEnhanceEvolveWashAndSuperClearPanelsAndBindsASoul()
        {
            using (Session session = new Session())
            {
                // Login comes with the first batch, as no server state changes here before the
                // windows open.
                session.Open();
                // The level-15 Iron Knight of soul mark 1 goes into the deck for the level-1 one: the soul picker offers the deck's cards.
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_5",
                    "click " + Loop + "CardElement_6", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 1",
                    "click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/m_buttonEvolution", "wait 2", "show"));
                // The window opens on its enhance panel, m_objQiangHua.
                Assert.Equal("CardEvolutionWash", Session.TopWindow(output));
                // Replace strips carriage returns so the newline after the path matches the panel
                // itself, not only a longer path starting with it.
                Assert.Contains("CardEvolutionWash/m_objQiangHua\n", output.Replace("\r", ""));
                // Arrow 0 shows beside the enhance tab.
                Assert.Contains("CardEvolutionWash/m_btn_Arr0\n", output.Replace("\r", ""));
                Assert.DoesNotContain("CardEvolutionWash/m_objQiangHua/m_objCardElement", output);
                Assert.DoesNotContain("CardEvolutionWash/m_objQiangHua/m_DynamisObj/m_objTarget", output);
                // The evolve and wash panel is hidden on the enhance tab.
                Assert.DoesNotContain("CardEvolutionWash/m_objJinHua", output);

                output = session.Send("click CardEvolutionWash/m_btnJinHua", "wait 1", "show");
                // The evolve tab shows m_objJinHua with btn_evolution and hides the enhance panel.
                Assert.Contains("CardEvolutionWash/m_objJinHua/btn_evolution", output);
                Assert.DoesNotContain("CardEvolutionWash/m_objQiangHua", output);
                // Opening the evolve tab sends getcolor.
                Assert.Contains("getcolor", session.Ops);
                output = session.Send("click CardEvolutionWash/m_btnXiLian", "wait 1", "show");
                // The wash tab reuses m_objJinHua, swapping btn_evolution for btn_wash.
                Assert.Contains("CardEvolutionWash/m_objJinHua/btn_wash", output);
                Assert.DoesNotContain("CardEvolutionWash/m_objJinHua/btn_evolution", output);
                // Arrow 2 shows beside the wash tab.
                Assert.Contains("CardEvolutionWash/m_btn_Arr2\n", output.Replace("\r", ""));
                output = session.Send("click CardEvolutionWash/m_btnChaoxi", "wait 1", "show");
                // The super clear panel shows the user's 5000 coins.
                Assert.Equal("5000", Session.Label(output, "CardEvolutionWash/m_objChaoxi/m_labelUserGold"));
                // The evolve and wash panel hides on the super clear tab.
                Assert.DoesNotContain("CardEvolutionWash/m_objJinHua", output);
                output = session.Send("click CardEvolutionWash/m_btnQiangHua", "wait 1", "show");
                // Back on the enhance tab its panel shows again and the super clear panel hides.
                Assert.Contains("CardEvolutionWash/m_objQiangHua\n", output.Replace("\r", ""));
                Assert.DoesNotContain("CardEvolutionWash/m_objChaoxi", output);
                // The soul release tab: the binding panel, and the god-grace one behind its button, each with its picker and its button.
                const string Soul = "CardEvolutionWash/m_objSoulReleasei/";
                output = session.Send("click CardEvolutionWash/m_btnSoulRelease", "wait 2", "click " + Soul + "m_pobjSoulSworn/btn_bind", "wait 1", "show");
                // Bind with no card chosen shows the notice.
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The god grace button swaps to its own panel, whose picker then opens.
                output = session.Send("click AlphaBoxPrefab", "click " + Soul + "m_pobjGracefromGod_btn", "wait 1", "click " + Soul + "m_pobjGraceFromGod/btn_select_card", "wait 2", "show");
                Assert.Equal("SelectBase", Session.TopWindow(output));
                // The grace panel's button shows under the picker.
                Assert.Contains(Soul + "m_pobjGraceFromGod/btn_grace", output);
                // No path of the binding panel is left.
                Assert.DoesNotContain(Soul + "m_pobjSoulSworn/", output);

                // Binding its soul needs a card of each other kind of its race: without Sky Paladin the stand-in refuses.
                output = session.Send("click SelectBase/btn_ok", "wait 1", "click " + Soul + "m_pobjSoulSworn_btn", "wait 1", "click " + Soul + "m_pobjSoulSworn/btn_select_card", "wait 2",
                    "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2", "click " + Soul + "m_pobjSoulSworn/btn_bind", "wait 2", "show");
                // Picking the first card for binding sets the price to 2000.
                Assert.Equal("2000", Session.Label(output, Soul + "m_labelGold"));
                // With no Sky Paladin held the bind is refused.
                Assert.Equal("Hold a card of each related kind to bind this card's soul", Session.Label(output, "AlphaBoxPrefab/info"));
                // GiveCard adds card 9 at level 0, after which the same bind goes through.
                session.Server.GiveCard("alice", "9", 0);
                output = session.Send("click AlphaBoxPrefab", "click " + Soul + "m_pobjSoulSworn/btn_bind", "wait 5", "show");
                Assert.Equal("250", Session.Label(output, "StrengthenResult/m_ParentObj/m_SoulReleaseObj(Clone)/m_labelAtkFormer"));
                // Attack goes from 250 to 275, a tenth more.
                Assert.Equal("275", Session.Label(output, "StrengthenResult/m_ParentObj/m_SoulReleaseObj(Clone)/m_labelAtkPresent"));
                // The bound card (mark 2, in the player's cards; the window refreshed those, not the deck's) takes a god grace from the unticked picker:
                // the second camp, Dusk, is chosen, the box names it and the result shows it.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click " + Soul + "m_pobjGracefromGod_btn", "wait 1", "click " + Soul + "m_pobjGraceFromGod/btn_select_card", "wait 2",
                    "click SelectBase/m_objCheckBox", "wait 1", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2", "click " + Soul + "m_campItem/1", "click " + Soul + "m_pobjGraceFromGod/btn_grace", "wait 1", "show");
                // Camp cell 1 is Dusk, and the confirm box names it.
                Assert.Equal("Give the card the grace of Dusk?", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                // UpgradeCardGodGrace sends Camp 2 for cell 1.
                Assert.Equal("2", session.Form("UpgradeCardGodGrace")["Camp"]);
                Assert.Equal("None", Session.Label(output, "StrengthenResult/m_ParentObj/m_GraceFromGodObj(Clone)/m_labelOldCampName"));
                // The result shows the old camp None and the new Dusk.
                Assert.Equal("Dusk", Session.Label(output, "StrengthenResult/m_ParentObj/m_GraceFromGodObj(Clone)/m_labelCampName"));
                // The bound tenth stays on the card: its fight has attack 275 and health 825.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click CardEvolutionWash/btn_close", "wait 1", "click StrengthenMainInterface/btn_back", "wait 1",
                    "click MainInterface/btn_map", "wait 2", "tap MapSelectorUI/world_map_1(Clone)/map1", "wait 2", "click MapUI/Map_1/m_pobjContent/1", "wait 2",
                    "click StageUI/m_pobjButtonBattle", "wait 2", "show");
                // 275 attack, 250 raised by a tenth.
                Assert.Equal("275", Session.Label(output, "BattleGround/Myself/m_pobjWaitingList/atk_1/locatorCardObject/CardHead(Clone)/label_atk"));
                // 825 health, 750 raised by a tenth.
                Assert.Equal("825", Session.Label(output, "BattleGround/Myself/m_pobjWaitingList/atk_1/locatorCardObject/CardHead(Clone)/label_hp"));
                session.Close();
            }
        }

        /// <summary>
        /// Opens the growth window from the deck's camp box and enhances the deck's Iron Knight
        /// with Ash Imp on its enhance tab, then checks the details, the coins and the picker's
        /// centred card.
        /// </summary>
        [Fact]
        public void DeckCampBoxsCardGrowthEnhancesADeckCardOnItsEnhanceTab()
        {
            using (Session session = new Session())
            {
                // Prefix of the growth window's enhance tab.
                const string Tab = "CardGrowth/m_objQiangHua/";
                // Index 2 is Iron Knight in the target picker and Ash Imp in the material picker.
                const string Pick = "click SelectBase/list/loopPanel/m_parentGrid/CardElement_2";
                session.Open();
                // The deck's camp box opens the growth window; its enhance tab picks the deck's Iron Knight and Ash Imp, shows the material and the price.
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/m_UICardUserInfo/btn_cooperation_power", "wait 2",
                    "click CardGroupSeasonCamp/btn_card_growth", "wait 2", "click CardGroupSeasonCamp/btn_close", "wait 1", "click CardGrowth/m_btnQiangHua", "wait 1",
                    "click " + Tab + "btn_select_card", "wait 2", Pick, "click SelectBase/btn_ok", "wait 1", "click " + Tab + "btn_select_material", "wait 2", Pick,
                    "click SelectBase/btn_ok", "wait 1", "show"));
                // The material's name shows in the tab's grid.
                Assert.Equal("Ash Imp", Session.Label(output, Tab + "m_DynamisObj/m_objGrids/000/Materia_1/m_labelName"));
                // The target template stays hidden.
                Assert.DoesNotContain(Tab + "m_DynamisObj/m_objTarget", output);
                // The price is 1000, as in the strengthen room.
                Assert.Equal("1000", Session.Label(output, Tab + "m_uilabPrice"));

                output = session.Send("click " + Tab + "btn_strengthen", "wait 3", "show");
                // The Card request names 1001 as the target.
                Assert.Equal("1001", session.Form("Card")["UserCardId1"]);
                // The material is 1004, Ash Imp.
                Assert.Equal("1004", session.Form("Card")["UserCardId2"]);
                // The card goes to level 4.
                Assert.Equal("LV4", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelLevel2"));
                // Back on the tab, the coins are paid and the shown card, whose details open, is the enhanced one.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click " + Tab + "btn_details", "wait 1", "show");
                // 5000 - 1000 = 4000.
                Assert.Equal("4000", Session.Label(output, Tab + "m_uilabCoin"));
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // The details show level 4, the enhanced card.
                Assert.Equal("4", Session.Label(output, "CardRuneDetailsWindowPrefab/label_level"));
                // The picker's middle card counts as centred: its exp to the next level shows (Marsh Lizard's).
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + Tab + "btn_select_card", "wait 2", "show");
                // 0/20 is the exp label of the picker's centred card against its next level.
                Assert.Equal("0/20", Session.Label(output, "SelectBase/list/m_labeExpNum"));
                // After a drag the details button opens the card now in the middle.
                output = session.Send("drag SelectBase/list/loopPanel/m_parentGrid/CardElement_0 -200 0", "wait 2", "click SelectBase/list/btn_details", "wait 1", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                // Details then name Iron Knight, the newly centred card.
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                session.Close();
            }
        }

        /// <summary>
        /// Checks the super clear window: no wash without a card, the price once a card is chosen,
        /// its details, a first wash, a second wash after a confirm box, and a wash of a card with
        /// no new skill.
        /// </summary>
        [Fact]
        public void SuperClearWashesAChosenCardAndStaysShutWithoutOne()
        {
            using (Session session = new Session())
            {
                // Prefix of the super clear panel.
                const string Panel = "SuperClear/m_objChaoxi/";
                session.Open();
                // The strengthen room's super clear button opens the SuperClear window.
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_super_clear", "wait 2", "show"));
                // The enhance panel's target template stays hidden.
                Assert.DoesNotContain("SuperClear/m_objQiangHua/m_DynamisObj/m_objTarget", output);
                // The clear button is pressed with no card chosen.
                output = session.Send("click SuperClear/m_btnChaoxi", "wait 1", "click " + Panel + "m_pobjButtonClearon", "wait 1", "show");
                // No window opens over SuperClear.
                Assert.Equal("SuperClear", Session.TopWindow(output));
                // With no card the price reads 0.
                Assert.Equal("0", Session.Label(output, Panel + "m_labelGold"));
                // No Wash request went out.
                Assert.DoesNotContain("Wash", session.Ops);

                output = session.Send("click " + Panel + "btn_select_card", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2", "show");
                // Choosing the first card sets the price to 300.
                Assert.Equal("300", Session.Label(output, Panel + "m_labelGold"));
                // The chosen card's details, shown once a card is chosen.
                output = session.Send("click " + Panel + "m_Btn_Detail", "wait 1", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                // The chosen card is Marsh Lizard.
                Assert.Equal("Marsh Lizard", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));
                // The details are closed before the wash.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + Panel + "m_pobjButtonClearon", "wait 3", "show");
                // The Wash request names 1003, Marsh Lizard's id.
                Assert.Equal("1003", session.Form("Wash")["UserCardId"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows Slash II as the new skill.
                Assert.Equal("Slash II", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilE2"));
                // 5000 - 300 = 4700.
                Assert.Equal("4700", Session.Label(output, Panel + "m_labelUserGold"));
                // Washed again after the box, the result shows the replaced skill beside the new one.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click " + Panel + "m_pobjButtonClearon", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                // The skill replaced by the second wash is Slash II.
                Assert.Equal("Slash II", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilEl"));
                // The second wash gave Mend II.
                Assert.Equal("Mend II", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilE2"));
                // Another card, with no new skill yet, is washed with no box: its result shows no replaced skill.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click " + Panel + "btn_select_card", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0",
                    "click SelectBase/list/loopPanel/m_parentGrid/CardElement_1", "click SelectBase/btn_ok", "wait 2", "click " + Panel + "m_pobjButtonClearon", "wait 3", "show");
                // Clicking element 0 then element 1 leaves 1002 chosen.
                Assert.Equal("1002", session.Form("Wash")["UserCardId"]);
                // The new skill is Mend I.
                Assert.Equal("Mend I", Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilE2"));
                // No earlier skill means no replaced label, so Label returns null.
                Assert.Null(Session.Label(output, "StrengthenResult/m_ParentObj/m_WashObj(Clone)/m_labelSkilEl"));
                session.Close();
            }
        }

        /// <summary>
        /// Checks the sell window: a request with nothing chosen, the picker's buff templates, a
        /// four-star card's price and confirm box, and the coins after the sale.
        /// </summary>
        [Fact]
        public void SellSellsAChosenCardForItsPriceAndAsksFirstForAFourStarCard()
        {
            using (Session session = new Session())
            {
                // The sell panel's nested path.
                const string Panel = "SellInterface/SellInterface/";
                session.Open();
                // The sell button is pressed with nothing chosen.
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_sell", "wait 2",
                    "click SellInterface/btn_sell", "wait 1", "click " + Panel + "btn_sell", "wait 2", "show"));
                // SellInterface stays the top window.
                Assert.Equal("SellInterface", Session.TopWindow(output));
                // The empty sale still sends SaleCardRunes with empty Cards.
                Assert.Equal("", session.Form("SaleCardRunes")["Cards"]);
                // The notice asks for cards or runes.
                Assert.Equal("Choose the cards or runes to sell", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain(Panel + "m_DynamisObj_Card/m_objTarget", output);
                Assert.DoesNotContain(Panel + "m_DynamisObj_Rune/m_objTarget", output);

                // The picker offers the cards outside the deck; Storm Hawk has four stars.
                output = session.Send("click AlphaBoxPrefab", "click " + Panel + "btn_select_card", "wait 2", "show");
                // The picker's first card is Storm Hawk, outside the deck.
                Assert.Equal("Storm Hawk", Session.Label(output, "SelectBase/list/loopPanel/m_parentGrid/CardElement_0/CardMiddle(Clone)/label_name"));
                // The middle card's buff icon templates wait hidden: outside battle no buff is set.
                Assert.Contains("SelectBase/list/loopPanel/m_parentGrid/CardElement_0/CardMiddle(Clone)/obj_buffs/listPrimary", output);
                Assert.DoesNotContain("CardMiddle(Clone)/obj_buffs/objBuffPrimaryTemplate", output);
                // The primary and secondary buff templates stay hidden.
                Assert.DoesNotContain("CardMiddle(Clone)/obj_buffs/objBuffSecondaryTemplate", output);
                output = session.Send("click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2", "click " + Panel + "btn_sell", "wait 1", "show");
                // Storm Hawk's price is 1600.
                Assert.Equal("1600", Session.Label(output, Panel + "m_uilabPrice"));
                // Being four stars, the sale asks in AgreeCancelBoxPrefab first.
                Assert.Contains("AgreeCancelBoxPrefab/btn_sure", output);
                // One SaleCardRunes so far, the empty one.
                Assert.Equal(1, session.Ops.Count(op => op == "SaleCardRunes"));
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 2", "show");
                // Confirming sends Cards 1006, Storm Hawk's id.
                Assert.Equal("1006", session.Form("SaleCardRunes")["Cards"]);
                // 5000 + 1600 = 6600.
                Assert.Equal("6600", Session.Label(output, Panel + "m_uilabCoin"));
                // The price resets to 0.
                Assert.Equal("0", Session.Label(output, Panel + "m_uilabPrice"));
                output = session.Send("click SellInterface/btn_decompose", "wait 1", "show");
                // The decompose tab shows its button.
                Assert.Contains("SellInterface/FragDecompose/btn_decompose", output);
                // Its card target template stays hidden.
                Assert.DoesNotContain("SellInterface/FragDecompose/m_DynamisObj_Card/m_objTarget", output);
                session.Close();
            }
        }
    

        /// <summary>
        /// Awakens a max-level Iron Knight with another of its kind: the refusal without material,
        /// the preview, the confirm box, the request and result, and the empty picker afterwards.
        /// </summary>
        [Fact]
        public void AwakeningAwakensAMaxLevelCardWithAnotherOfItsKindAndAsksForTheMaterialFirst()
        {
            using (Session session = new Session())
            {
                // First element of the picker grid.
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/CardElement_0";
                session.Open();
                // Login alone first so the cards can be given to the account.
                session.Send(Login());
                // Two Iron Knights at the max level 10, awakening level 0: the card of GetAwakingCard and its material.
                session.Server.GiveCard("alice", "1", 10);
                session.Server.GiveCard("alice", "1", 10);
                // The target picker offers the deck's cards: one goes in for Marsh Lizard.
                session.Send("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_5",
                    "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 1");
                // The target picker opens from the awakening window.
                string output = session.Send("click MainInterface/btn_card_awakening", "wait 2", "click CardAwakening/btn_select_card", "wait 2", "show");
                // The target picker's first card is at level 10.
                Assert.Equal("10", Session.Label(output, Select + "/CardMiddle(Clone)/label_level"));
                output = session.Send("click " + Select, "click SelectBase/btn_ok", "wait 1", "click CardAwakening/btn_awaken", "wait 1", "show");
                // The target shows on the left as CardElement_1008.
                Assert.Contains("CardAwakening/m_CardparentLeft/CardElement_1008", output);
                // Awaken without material refuses.
                Assert.Equal("Choose the material card first.", Session.Label(output, "AlphaBoxPrefab/info"));

                // The material picker offers the other Iron Knight, outside the deck; the preview changes nothing.
                output = session.Send("click AlphaBoxPrefab", "click CardAwakening/btn_select_material", "wait 2", "click " + Select, "click SelectBase/btn_ok", "wait 1",
                    "click CardAwakening/btn_preview", "wait 2", "show");
                // Material 1007 shows on the right.
                Assert.Contains("CardAwakening/m_CardparentRight/CardElement_1007", output);
                // The preview's result shows Slash II as the new skill.
                Assert.Equal("Slash II", Session.Label(output, "StrengthenResult/m_ParentObj/m_CardAwakeningObj(Clone)/m_labelNewSkill"));
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click CardAwakening/btn_awaken", "wait 1", "show");
                // The confirm box names the target and warns that the material is used up.
                Assert.Equal("Awaken Iron Knight? The material card is used up.", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                // Neither the preview nor the box has sent UpgradeUserAwakingCard.
                Assert.DoesNotContain("UpgradeUserAwakingCard", session.Ops);
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                // Confirming sends the target's id as awakingUserCardId.
                Assert.Equal("1008", session.Form("UpgradeUserAwakingCard")["awakingUserCardId"]);
                // The material's id goes as delUserCardId.
                Assert.Equal("1007", session.Form("UpgradeUserAwakingCard")["delUserCardId"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                const string Result = "StrengthenResult/m_ParentObj/m_CardAwakeningObj(Clone)/";
                Assert.Equal("0", Session.Label(output, Result + "m_labelOldLevel"));
                // The awakening level goes from 0 to 1.
                Assert.Equal("1", Session.Label(output, Result + "m_labelNewLevel"));
                Assert.Equal("Guard I", Session.Label(output, Result + "m_labelOldSkill"));
                Assert.Equal("Slash II", Session.Label(output, Result + "m_labelNewSkill"));

                // The material is used up: the card can awaken on, but no card of its kind and level is left for it.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click CardAwakening/btn_select_card", "wait 2", "click " + Select, "click SelectBase/btn_ok", "wait 1",
                    "click CardAwakening/btn_select_material", "wait 2", "show");
                // The material picker opens.
                Assert.Equal("SelectBase", Session.TopWindow(output));
                // The material picker lists nothing.
                Assert.DoesNotContain(Select, output);
                session.Close();
            }
        }

        /// <summary>
        /// Enhances a deck rune on the rune tower's strengthen tab, sells a rune on its sell tab,
        /// and checks the same tabs in the temple's exchange window.
        /// </summary>
        [Fact]
        public void RuneTowerStrengthenTabEnhancesADeckRuneAndItsSellTabSellsARune()
        {
            using (Session session = new Session())
            {
                // Prefix of the rune tower window.
                const string Tower = "RuneTowerWindowPrefab/";
                // First element of the picker grid.
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/CardElement_0";
                // The tower opens at level 21; its strengthen tab is the CardRuneMsg panel for runes (the deck's runes as targets).
                session.Server.SetLevel("alice", 21);
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click CardsRunesSet/m_EidtorRunesdBtn", "wait 2", "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2",
                    "click CardGroup/btn_back", "wait 1", "click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_RuneStrengUI", "wait 2",
                    "click " + Tower + "btn_strength", "wait 1", "click " + Tower + "strengthPage/btn_strengthen", "wait 1", "show"));
                // The tower's strengthen tab refuses with no rune chosen.
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The tab's target, rune and card templates stay hidden.
                Assert.DoesNotContain(Tower + "strengthPage/m_DynamisObj/m_objTarget", output);
                Assert.DoesNotContain(Tower + "strengthPage/m_objRuneElement", output);
                Assert.DoesNotContain(Tower + "strengthPage/m_objCardElement", output);
                // The chosen rune shows as the copy of its template alone.
                output = session.Send("click AlphaBoxPrefab", "click " + Tower + "strengthPage/btn_select_card", "wait 2", "click " + Select, "click SelectBase/btn_ok", "wait 1", "show");
                // The chosen rune shows as RuneElement_2003, named by its id.
                Assert.Equal("Gale Blade", Session.Label(output, Tower + "strengthPage/m_Cardparent/RuneElement_2003/RuneMiddle(Clone)/label_name"));
                // The template stays hidden beside its copy.
                Assert.DoesNotContain(Tower + "strengthPage/m_objRuneElement", output);
                // The material picker's first rune is picked before strengthen.
                output = session.Send("click " + Tower + "strengthPage/btn_select_material", "wait 2", "click " + Select, "click SelectBase/btn_ok", "wait 1", "click " + Tower + "strengthPage/btn_strengthen", "wait 3", "show");
                Assert.Equal("2003", session.Form("Rune")["UserRuneId1"]);
                // The same Rune request as the strengthen room, 2003 with 2002.
                Assert.Equal("2002", session.Form("Rune")["UserRuneId2"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // 60 exp against the 300 needed.
                Assert.Equal("60/300", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenRuneObj(Clone)/m_labeExpNum"));
                // 5000 - 1200 = 3800.
                Assert.Equal("3800", Session.Label(output, Tower + "m_labelCoins"));
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click " + Tower + "btn_sell", "wait 2", "click " + Tower + "sellPage/btn_select_rune", "wait 2", "show");
                // The sell tab's rune picker starts on Stone Skin.
                Assert.Equal("Stone Skin", Session.Label(output, Select + "/RuneMiddle(Clone)/label_name"));
                output = session.Send("click " + Select, "click SelectBase/btn_ok", "wait 2", "click " + Tower + "sellPage/btn_sell", "wait 2", "show");
                // Selling it sends Runes 2001.
                Assert.Equal("2001", session.Form("SaleCardRunes")["Runes"]);
                // Coins rise by 150, from 3800 to 3950.
                Assert.Equal("3950", Session.Label(output, Tower + "sellPage/m_uilabCoin"));
                Assert.DoesNotContain(Tower + "sellPage/m_DynamisObj_Card/m_objTarget", output);
                // The sell tab's card and rune targets stay hidden.
                Assert.DoesNotContain(Tower + "sellPage/m_DynamisObj_Rune/m_objTarget", output);
                // The temple's exchange button opens the same tabs in their own window.
                output = session.Send("click " + Tower + "btn_temples", "wait 1", "click " + Tower + "templesPage/btn_exchange", "wait 2", "click RuneExchangeWindowPrefab/btn_strength", "wait 1", "show");
                // The exchange window's strengthen tab shows its button.
                Assert.Contains("RuneExchangeWindowPrefab/strengthPage/btn_strengthen", output);
                Assert.DoesNotContain("RuneExchangeWindowPrefab/strengthPage/m_DynamisObj/m_objTarget", output);
                Assert.DoesNotContain("RuneExchangeWindowPrefab/strengthPage/m_objRuneElement", output);
                // The exchange window keeps its target and element templates hidden.
                Assert.DoesNotContain("RuneExchangeWindowPrefab/strengthPage/m_objCardElement", output);
                session.Close();
            }
        }

        /// <summary>
        /// Lists the cards in the inner city's card building, filters and orders them, then walks
        /// the growth window's exchange, awake, wash and power tabs for Shield Captain and Storm
        /// Hawk.
        /// </summary>
        [Fact]
        public void InnerCityCardRuneBuildingListsTheCardsAndOpensTheGrowthWindow()
        {
            using (Session session = new Session())
            {
                // Prefix of the card select window.
                const string Picker = "UISelectCardWindow/";
                // {0} is the card's position in the grid's first row.
                const string PickerCard = "UISelectCardWindow/panel/grid/000/cardObj{0}/m_cardObj/label_name";
                // The building opens from level 7; the select window lists the cards once the camps are loaded.
                session.Server.SetLevel("alice", 7);
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_CardRuneUI", "wait 2", "show"));
                // The building opens the select window.
                Assert.Equal("UISelectCardWindow", Session.TopWindow(output));
                // Iron Knight sits at position 5 before any filter.
                Assert.Equal("Iron Knight", Session.Label(output, "UISelectCardWindow/panel/grid/000/cardObj5/m_cardObj/label_name"));
                // The cycle template stays hidden.
                Assert.DoesNotContain(Picker + "cycle/m_objPrefab", output);
                // The dropdowns: attack high to low puts the 250 Iron Knight second; Forest, soul mark 1 and four stars each leave one card.
                output = session.Send("click " + Picker + "btn_order", "click " + Picker + "m_orderSizer/2", "wait 1", "show");
                // Order entry 2 is attack high to low, which puts Iron Knight second.
                Assert.Equal("Iron Knight", Session.Label(output, string.Format(PickerCard, 1)));
                output = session.Send("click " + Picker + "btn_race", "click " + Picker + "m_raceSizer/2", "wait 1", "show");
                // Race entry 2 keeps Forest Archer.
                Assert.Equal("Forest Archer", Session.Label(output, string.Format(PickerCard, 0)));
                // Label is null at position 1, so one card is left.
                Assert.Null(Session.Label(output, string.Format(PickerCard, 1)));
                output = session.Send("click " + Picker + "btn_race", "click " + Picker + "m_raceSizer/0", "click " + Picker + "btn_soul", "click " + Picker + "m_soulSizer/1", "wait 1", "show");
                // Race entry 0 clears the race filter; soul entry 1 keeps the Iron Knight of soul
                // mark 1.
                Assert.Equal("Iron Knight", Session.Label(output, string.Format(PickerCard, 0)));
                Assert.Null(Session.Label(output, string.Format(PickerCard, 1)));
                output = session.Send("click " + Picker + "btn_soul", "click " + Picker + "m_soulSizer/0", "click " + Picker + "btn_star", "click " + Picker + "m_starSizer/4", "wait 1", "show");
                // Soul entry 0 clears the soul filter; star entry 4 keeps Storm Hawk.
                Assert.Equal("Storm Hawk", Session.Label(output, string.Format(PickerCard, 0)));
                Assert.Null(Session.Label(output, string.Format(PickerCard, 1)));
                // The camp rows: unticking "None" (the camp of every card without a camp's soul mark) leaves none; ticked again, the name search lists Storm Hawk alone.
                output = session.Send("click " + Picker + "btn_star", "click " + Picker + "m_starSizer/0", "click " + Picker + "btn_camp", "wait 1", "show");
                // The condition grid's cell 001 is the None camp.
                Assert.Equal("None", Session.Label(output, Picker + "m_condition/m_conditionGrid/001/m_texName"));
                // The camp item template stays hidden.
                Assert.DoesNotContain(Picker + "m_selectCampItem", output);
                output = session.Send("click " + Picker + "m_condition/m_conditionGrid/001", "click " + Picker + "m_condition/btn_ok", "wait 1", "show");
                // Unticking None and confirming closes the condition grid.
                Assert.DoesNotContain(Picker + "m_condition/m_conditionGrid", output);
                // With None unticked no card is left.
                Assert.Null(Session.Label(output, string.Format(PickerCard, 0)));
                output = session.Send("click " + Picker + "btn_camp", "click " + Picker + "m_condition/m_conditionGrid/001", "click " + Picker + "m_condition/btn_ok",
                    "type " + Picker + "input Storm", "click " + Picker + "btn_search", "wait 1", "show");
                // Ticking None again and searching Storm keeps Storm Hawk.
                Assert.Equal("Storm Hawk", Session.Label(output, string.Format(PickerCard, 0)));
                // Position 1 is empty, so Storm Hawk is the only match.
                Assert.Null(Session.Label(output, string.Format(PickerCard, 1)));
                output = session.Send("click " + Picker + "btn_star", "click " + Picker + "m_starSizer/0", "click " + Picker + "btn_season", "click " + Picker + "m_seasonSizer/grid/-1",
                    "click " + Picker + "btn_order", "click " + Picker + "m_orderSizer/0", "wait 1", "show");
                // Season cell -1 names Classic; order entry 0 follows it.
                Assert.Equal("Classic", Session.Label(output, Picker + "m_seasonSizerTitle"));
                output = session.Send("click UISelectCardWindow/panel/grid/000/cardObj1", "wait 2", "show");
                Assert.Equal("UICardGrowthWindow", Session.TopWindow(output));
                // cardObj1 opens Shield Captain in the growth window.
                Assert.Equal("Shield Captain", Session.Label(output, "UICardGrowthWindow/m_cardObject/label_name"));
                // Attack is 220.
                Assert.Equal("220", Session.Label(output, "UICardGrowthWindow/m_pagelist0/m_labAtk"));
                // Coins are 5000.
                Assert.Equal("5000", Session.Label(output, "UICardGrowthWindow/m_labelCoins"));
                // The main interface's diamond exchange, pray stones for gems.
                output = session.Send("click UICardGrowthWindow/btn_diamond_exchange", "wait 2", "show");
                // The exchange box's title names the exchange.
                Assert.Equal("Pray stones for gems", Session.Label(output, "ExchangItems_MsgBox/m_labTitle"));
                // The box is closed before the awake tab is opened.
                session.Send("click ExchangItems_MsgBox/btn_close", "wait 1");
                // The awake tab lists the card's own chips held and needed (its loops over the answer's objects).
                output = session.Send("click UICardGrowthWindow/btn_awake", "wait 1", "show");
                // The page shows 12 of the card's chips held.
                Assert.Equal("12", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNum"));
                // The stage item template stays hidden.
                Assert.DoesNotContain("UICardGrowthWindow/m_pagelist1/m_stageItemObj", output);
                // One chip is needed.
                Assert.Equal("/1", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNeedNum"));
                // The wash spends the chip and 500 coins and gives the card a new skill; the page moves on to stage 1's props.
                output = session.Send("click UICardGrowthWindow/m_pagelist1/m_awakeBtnBottom", "wait 1", "show");
                // The wash gives Venom.
                Assert.Equal("Venom", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_washSucceedSkillName"));
                // 5000 - 500 = 4500.
                Assert.Equal("4500", Session.Label(output, "UICardGrowthWindow/m_labelCoins"));
                // The page moves on to stage 1's props, 20 held.
                Assert.Equal("20", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNum"));
                // Two are needed.
                Assert.Equal("/2", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNeedNum"));
                // The next step costs 1000 coins.
                Assert.Equal("1000", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_coins"));
                // The prop's exchange box offers 2002 (5 held) at 1:2.
                output = session.Send("click UICardGrowthWindow/m_pagelist1/m_awardItem0", "wait 1", "click PropDetailBoxPrefab/m_buttonState2", "wait 1", "show");
                // The exchange box offers 2002 at 1:2.
                Assert.Equal("Ratio: 1:2", Session.Label(output, "UICardAwakeMaterialExchangeMessageBox/m_labExchangeRatio"));
                // 5 of 2002 are held.
                Assert.Equal("5", Session.Label(output, "UICardAwakeMaterialExchangeMessageBox/m_grid/0/m_awardItem/mLabNum"));
                // No amount yet: the buy button's empty state alone (BtnStatus1); an amount turns it to BtnStatus0 (below).
                Assert.Contains("UICardAwakeMaterialExchangeMessageBox/BtnStatus1", output);
                Assert.DoesNotContain("UICardAwakeMaterialExchangeMessageBox/BtnStatus0", output);
                // Each confirm box's right button ("Use") sends the request, its left one cancels.
                output = session.Send("click UICardAwakeMaterialExchangeMessageBox/m_sprAddBtn", "click UICardAwakeMaterialExchangeMessageBox/btn_buy", "wait 1",
                    "click PropConsumeBoxPrefab/btn_left", "wait 1", "click UICardAwakeMaterialExchangeMessageBox/btn_buy", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // Assert.Single with a value checks exactly one ChangePropById: the left button
                // cancels the first buy and the right one sends the second.
                Assert.Single(session.Ops, "ChangePropById");
                // The buy answers with a notice.
                Assert.Equal("Done. The items are in your bag.", Session.Label(output, "AlphaBoxPrefab/info"));
                // 20 + 2 = 22 after one exchange at 1:2.
                Assert.Equal("22", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNum"));
                // The box's second option, 10 Card Fragments at 3:1: half the slider is 2 exchanges, 2 more stones.
                output = session.Send("click AlphaBoxPrefab", "click UICardGrowthWindow/m_pagelist1/m_awardItem0", "wait 1", "click PropDetailBoxPrefab/m_buttonState2", "wait 1",
                    "click UICardAwakeMaterialExchangeMessageBox/m_grid/1", "type UICardAwakeMaterialExchangeMessageBox/m_ExchangeSlider 0.5", "wait 1", "show");
                // The box's second option is at 3:1.
                Assert.Equal("Ratio: 3:1", Session.Label(output, "UICardAwakeMaterialExchangeMessageBox/m_labExchangeRatio"));
                // Half the slider gives 2 exchanges.
                Assert.Equal("2", Session.Label(output, "UICardAwakeMaterialExchangeMessageBox/m_labExchangeNum"));
                Assert.Contains("UICardAwakeMaterialExchangeMessageBox/BtnStatus0", output);
                // With an amount set the buy button turns to BtnStatus0.
                Assert.DoesNotContain("UICardAwakeMaterialExchangeMessageBox/BtnStatus1", output);
                output = session.Send("click UICardAwakeMaterialExchangeMessageBox/btn_buy", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // ChangePropById names 3001 as the prop needed.
                Assert.Equal("3001", session.Form("ChangePropById")["PropNeedId"]);
                // Num is 2.
                Assert.Equal("2", session.Form("ChangePropById")["Num"]);
                // 22 + 2 = 24.
                Assert.Equal("24", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNum"));
                output = session.Send("click AlphaBoxPrefab", "click UICardGrowthWindow/m_pagelist1/m_awakeBtnBottom", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                // Awaking gives Slash II.
                Assert.Equal("Slash II", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awakeSucceedSkillName"));
                // 4500 - 1000 = 3500.
                Assert.Equal("3500", Session.Label(output, "UICardGrowthWindow/m_labelCoins"));
                // The power tab: the health step shows the card's own health (700) and its bonus, the level up spends 500 coins and a stone.
                output = session.Send("click UICardGrowthWindow/btn_power_boost", "wait 1", "click UICardGrowthWindow/m_pagelist2/btn_hp", "show");
                // The health step shows 700 now.
                Assert.Equal("700", Session.Label(output, "UICardGrowthWindow/m_pagelist2/m_hpPageProp_2/m_propertyValue_1"));
                // After the step it is 760, a bonus of 60.
                Assert.Equal("760", Session.Label(output, "UICardGrowthWindow/m_pagelist2/m_hpPageProp_2/m_propertyValue_2"));
                output = session.Send("click UICardGrowthWindow/m_pagelist2/m_objBtnUpgrade", "wait 3", "show");
                // UpgradeCardForce sends type 1 for the health step.
                Assert.Equal("1", session.Form("UpgradeCardForce")["type"]);
                // The upgrade opens the result window.
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The card's health label reads 760.
                Assert.Equal("760", Session.Label(output, "UICardGrowthWindow/m_cardObject/label_hp"));
                // 3500 - 500 = 3000.
                Assert.Equal("3000", Session.Label(output, "UICardGrowthWindow/m_labelCoins"));
                // The first item shows 19 held.
                Assert.Equal("19", Session.Label(output, "UICardGrowthWindow/m_pagelist2/itemList0/m_labNum"));
                // Storm Hawk's awake page lists its own chips (45), not Shield Captain's.
                output = session.Send("click StrengthenResult/btn_back", "wait 1", "click UICardGrowthWindow/btn_close", "wait 2", "click UISelectCardWindow/panel/grid/000/cardObj0", "wait 2",
                    "click UICardGrowthWindow/btn_awake", "wait 1", "show");
                // cardObj0 is Storm Hawk.
                Assert.Equal("Storm Hawk", Session.Label(output, "UICardGrowthWindow/m_cardObject/label_name"));
                // Its awake page shows 45 of its own chips.
                Assert.Equal("45", Session.Label(output, "UICardGrowthWindow/m_pagelist1/m_awardItem0/m_labNum"));
                session.Close();
            }
        }
        /// <summary>
        /// Moves the exchange slider to half and back to 0 and checks that the exchange count and
        /// the buy button follow it.
        /// </summary>
        [Fact]
        public void AwakeMaterialExchangeCountFollowsTheSliderBackToNone()
        {
            using (Session session = new Session())
            {
                // Prefix of the exchange box.
                const string Box = "UICardAwakeMaterialExchangeMessageBox/";
                // SetLevel before Open so the building is open from login.
                session.Server.SetLevel("alice", 7);
                session.Open();
                // Half the slider is 2 exchanges of the Card Fragments at 3:1; moved back to 0 the count and the buy button follow it.
                string output = session.Send(Login("click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_CardRuneUI", "wait 2",
                    "click UISelectCardWindow/panel/grid/000/cardObj1", "wait 2", "click UICardGrowthWindow/btn_awake", "wait 1",
                    "click UICardGrowthWindow/m_pagelist1/m_awakeBtnBottom", "wait 1", "click UICardGrowthWindow/m_pagelist1/m_awardItem0", "wait 1",
                    "click PropDetailBoxPrefab/m_buttonState2", "wait 1", "click " + Box + "m_grid/1", "type " + Box + "m_ExchangeSlider 0.5", "wait 1", "show"));
                // Half the slider gives 2 exchanges.
                Assert.Equal("2", Session.Label(output, Box + "m_labExchangeNum"));
                output = session.Send("type " + Box + "m_ExchangeSlider 0", "wait 1", "show");
                // At 0 the count is 0.
                Assert.Equal("0", Session.Label(output, Box + "m_labExchangeNum"));
                Assert.Contains(Box + "BtnStatus1", output);
                // At 0 the buy button shows BtnStatus1 and not BtnStatus0.
                Assert.DoesNotContain(Box + "BtnStatus0", output);
                session.Close();
            }
        }

        /// <summary>
        /// Checks the deck window's experience button: subtract at 0 does not go below 0.
        /// </summary>
        [Fact]
        public void ExpPotionCountStaysAtZeroOnMinus()
        {
            using (Session session = new Session())
            {
                // Login comes with the first batch; no server state changes here.
                session.Open();
                // The deck's experience button: minus at 0 keeps 0, so one plus makes 1 of the 3 potions.
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_exp_add", "wait 2",
                    "click PropConsumeMultiBoxPrefab/btn_subtract", "click PropConsumeMultiBoxPrefab/btn_add", "show"));
                // One add after a subtract at 0 gives 1.
                Assert.Equal("1", Session.Label(output, "PropConsumeMultiBoxPrefab/m_labUseNum"));
                // The stock shows 2 of the 3 potions left after the one counted.
                Assert.Equal("Available:  2", Session.Label(output, "PropConsumeMultiBoxPrefab/m_labStock"));
                session.Close();
            }
        }
        /// <summary>
        /// Raises an evolved card's attack one power step for coins and stones, after checking the
        /// health step's values.
        /// </summary>
        [Fact]
        public void PowerPromoteRaisesAnEvolvedCardsAttackForCoinsAndStones()
        {
            using (Session session = new Session())
            {
                // Prefix of the power promote panel.
                const string Panel = "EnhanceCard/m_objErwei/";
                session.Open();
                // Login alone first so the card can be given to the account.
                session.Send(Login());
                // A level-15 Iron Knight is given.
                session.Server.GiveCard("alice", "1", 15);
                // The picker offers the deck's cards: the evolved level-15 Iron Knight goes in for Marsh Lizard.
                session.Send("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_4",
                    "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "click CardGroup/btn_back", "wait 1");
                // The power promote tab's picker opens from the strengthen room.
                string output = session.Send("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_power_promote", "wait 2",
                    "click EnhanceCard/m_btnErwei", "wait 2", "click " + Panel + "btn_select_card", "wait 2", "show");
                // Only a card from level 15 with power steps (force.php?do=GetForces) is offered.
                Assert.Equal("15", Session.Label(output, "SelectBase/list/loopPanel/m_parentGrid/CardElement_0/CardMiddle(Clone)/label_level"));
                // Element 1 is absent, so the picker offers one card.
                Assert.DoesNotContain("m_parentGrid/CardElement_1", output);
                output = session.Send("click SelectBase/list/loopPanel/m_parentGrid/CardElement_0", "click SelectBase/btn_ok", "wait 2", "click " + Panel + "btn_hp", "show");
                // The health step shows 750 now.
                Assert.Equal("750", Session.Label(output, Panel + "m_labCurValue"));
                // 780 after the step.
                Assert.Equal("780", Session.Label(output, Panel + "m_labNextValue"));
                output = session.Send("click " + Panel + "btn_atk", "show");
                // The attack step is at Lv.0.
                Assert.Equal("Lv.0", Session.Label(output, Panel + "m_labCurLv"));
                // The attack step costs 500 coins.
                Assert.Equal("/500", Session.Label(output, Panel + "m_labNeedCoins"));
                // 20 stones are held.
                Assert.Equal("20", Session.Label(output, Panel + "m_gridItem/0/m_labNum"));

                output = session.Send("click " + Panel + "m_objBtnUpgrade", "wait 3", "show");
                // UpgradeCardForce sends type 0 for the attack step.
                Assert.Equal("0", session.Form("UpgradeCardForce")["type"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                // The result shows Lv.1.
                Assert.Equal("Lv.1", Session.Label(output, "StrengthenResult/m_ParentObj/m_EnhanceCardObj(Clone)/m_labelLevel2"));
                // Attack reaches 260.
                Assert.Equal("260", Session.Label(output, "StrengthenResult/m_ParentObj/m_EnhanceCardObj(Clone)/m_labelAttack2"));
                // 5000 - 500 = 4500.
                Assert.Equal("4500", Session.Label(output, Panel + "m_labHaveCions"));
                // The step spends one stone, 20 to 19.
                Assert.Equal("19", Session.Label(output, Panel + "m_gridItem/0/m_labNum"));
                session.Close();
            }
        }
    }
}
