using System.Linq;
using Xunit;

namespace Program.Tests
{
    public partial class CardsTests
    {
        const string Loop = "CardsRunesSet/loopPanel/m_parentCardLoop/";
        const string DeckSlot = "CardGroup/m_UICardMain/m_UICardGroupElements{0}/m_transCardParent/CardSmall(Clone)/label_name";

        static string[] Login(params string[] commands)
        {
            return LoginTests.Script(LoginTests.Consent, LoginTests.Register, LoginTests.SetNick, commands);
        }

        [Fact]
        public void DeckTakesACardOutAndAnotherInIsSavedAndChosen()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "show"));
                Assert.Equal("CardGroup", Session.TopWindow(output));
                Assert.Equal("Marsh Lizard", Session.Label(output, string.Format(DeckSlot, 2)));

                // Marsh Lizard out, Ash Imp in; the level-1 deck has three card slots and no rune slot.
                output = session.Send("click CardGroup/btn_set_cards", "wait 2", "click " + Loop + "CardElement_3", "click " + Loop + "CardElement_2",
                    "click " + Loop + "CardElement_0", "show");
                Assert.Equal("10", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                Assert.Contains(Loop + "CardElement_2/CardMiddle(Clone)/obj_checkMark", output);
                Assert.DoesNotContain(Loop + "CardElement_0/CardMiddle(Clone)/obj_checkMark", output);
                output = session.Send("click CardsRunesSet/m_EidtorRunesdBtn", "wait 2", "click " + Loop + "CardElement_0", "show");
                Assert.Equal("Gale Blade", Session.Label(output, Loop + "CardElement_0/RuneMiddle(Clone)/label_name"));
                Assert.DoesNotContain(Loop + "CardElement_0/RuneMiddle(Clone)/obj_checkMark", output);

                output = session.Send("click CardsRunesSet/btn_save", "wait 2", "show");
                Assert.Equal("1001_1002_1004", session.Form("SetCardGroup")["Cards"]);
                Assert.Equal("", session.Form("SetCardGroup")["Runes"]);
                Assert.Equal("CardGroup", Session.TopWindow(output));
                Assert.Equal("Ash Imp", Session.Label(output, string.Format(DeckSlot, 2)));

                output = session.Send("click CardGroup/btn_change_group", "wait 1", "show");
                Assert.Equal("SelectGroupBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("1/1", Session.Label(output, "SelectGroupBoxPrefab/numPanel/m_CardGroupNum"));
                output = session.Send("click SelectGroupBoxPrefab/panel/grid/m_objElement(Clone)", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Equal("1", session.Form("SetDefalutGroup")["GroupId"]);

                // Contract slots open from level 10 (ConCardLimit): at level 1 all are locked.
                output = session.Send("click CardGroup/btn_contract", "wait 2", "show");
                Assert.Equal("ContractInterface", Session.TopWindow(output));
                Assert.Contains("ContractInterface/m_UContractElements0/m_objCardLock", output);
                Assert.Contains("ContractInterface/m_UContractElements0/m_labelNextLevel", output);
                Assert.DoesNotContain("ContractInterface/m_UContractElements0/m_transCardParent/", output);
                session.Close();
            }
        }

        [Fact]
        public void DeckOverItsCostTurnsTheCostRedAndIsNotSaved()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_cardgroup", "wait 2", "click CardGroup/btn_set_cards", "wait 2",
                    "click " + Loop + "CardElement_5", "click " + Loop + "CardElement_0", "click CardsRunesSet/btn_save", "wait 2", "show"));
                Assert.Equal("19", Session.Label(output, "CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost"));
                Assert.Equal("AlphaBoxPrefab", Session.TopMessageBox(output));
                Assert.Equal("The deck's cost is over your leadership", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("CardsRunesSet", Session.TopWindow(output));

                output = session.Send("click AlphaBoxPrefab", "wait 1", "click CardsRunesSet/btn_cancel", "wait 2", "show");
                Assert.Equal("CardGroup", Session.TopWindow(output));
                Assert.Equal("Iron Knight", Session.Label(output, string.Format(DeckSlot, 0)));
                session.Close();
            }
        }
        [Fact]
        public void StrengthenRoomEnhancesACardWithAMaterialAndRefusesLockedOrEmptyChoices()
        {
            using (Session session = new Session())
            {
                const string Select = "SelectBase/list/loopPanel/m_parentGrid/";
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/m_buttonCompose", "wait 1", "show"));
                Assert.Equal("Opens at level 30.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("FragCompose", output);
                output = session.Send("click AlphaBoxPrefab", "click StrengthenMainInterface/btn_card_strengthen", "wait 2", "click CardRuneMsg/btn_strengthen", "wait 1", "show");
                Assert.Equal("CardRuneMsg", Session.TopWindow(output));
                Assert.Equal("Choose the card or rune to strengthen first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Card", session.Ops.Skip(session.Ops.Length - 3));

                output = session.Send("click AlphaBoxPrefab", "click CardRuneMsg/btn_select_card", "wait 2", "show");
                Assert.Equal("Iron Knight", Session.Label(output, Select + "CardElement_2/CardMiddle(Clone)/label_name"));
                output = session.Send("click " + Select + "CardElement_2", "click SelectBase/btn_ok", "wait 1", "click CardRuneMsg/btn_select_material", "wait 2", "show");
                Assert.Equal("Ash Imp", Session.Label(output, Select + "CardElement_2/CardMiddle(Clone)/label_name"));
                output = session.Send("click " + Select + "CardElement_2", "click SelectBase/btn_ok", "wait 1", "click CardRuneMsg/btn_strengthen", "wait 3", "show");
                Assert.Equal("1001", session.Form("Card")["UserCardId1"]);
                Assert.Equal("1004", session.Form("Card")["UserCardId2"]);
                Assert.Equal("StrengthenResult", Session.TopWindow(output));
                Assert.Equal("LV1", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelLevel1"));
                Assert.Equal("LV3", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelLevel2"));
                Assert.Equal("130", Session.Label(output, "StrengthenResult/m_ParentObj/m_StrengthenCardObj(Clone)/m_labelAttack2"));

                output = session.Send("click StrengthenResult/btn_back", "wait 1", "show");
                Assert.Equal("CardRuneMsg", Session.TopWindow(output));
                Assert.Equal("4950", Session.Label(output, "CardRuneMsg/m_uilabCoin"));
                session.Close();
            }
        }
        [Fact]
        public void AwakeningAsksForATargetAndOffersNoCardBelowTheMaxLevel()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_card_awakening", "wait 2", "click CardAwakening/btn_awaken", "wait 1", "show"));
                Assert.Equal("CardAwakening", Session.TopWindow(output));
                Assert.Contains("GetAwakingCard", session.Ops);
                Assert.Equal("5000", Session.Label(output, "CardAwakening/m_lab_coinNum"));
                Assert.Equal("Choose the card first.", Session.Label(output, "AlphaBoxPrefab/info"));

                output = session.Send("click AlphaBoxPrefab", "click CardAwakening/btn_select_card", "wait 2", "show");
                Assert.Equal("SelectBase", Session.TopWindow(output));
                Assert.DoesNotContain("SelectBase/list/loopPanel/m_parentGrid/CardElement_0", output);
                Assert.DoesNotContain("UpgradeUserAwakingCard", session.Ops);
                session.Close();
            }
        }
        [Fact]
        public void AlbumMarksTheCollectedCardsShowsACardsDetailsOpensAGiftBagAndUsesProps()
        {
            using (Session session = new Session())
            {
                const string Row = "AlbumInterface/m_cardsInterface/panel/grid/000/";
                const string Potion = "AlbumInterface/m_wareInterface/panel/grid/001/";
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_collection", "wait 2", "show"));
                Assert.Equal("AlbumInterface", Session.TopWindow(output));
                Assert.Equal("6/10", Session.Label(output, "AlbumInterface/m_cardsInterface/m_labelCount"));
                Assert.DoesNotContain(Row + "m_uiHeaderSprite0", output);
                Assert.Contains(Row + "m_uiHeaderSprite2", output);

                output = session.Send("click " + Row + "m_objs0", "wait 2", "show");
                Assert.Equal("CardRuneDetailsWindowPrefab", Session.TopWindow(output));
                Assert.Equal("Iron Knight", Session.Label(output, "CardRuneDetailsWindowPrefab/label_name"));

                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click AlbumInterface/btn_warehouse", "wait 2", "show");
                Assert.Equal("Starter Gift Bag", Session.Label(output, Potion + "m_labName"));
                output = session.Send("click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.Equal("PropGiftBagBoxPrefab", Session.TopWindow(output));
                Assert.Equal("1000", Session.Label(output, "PropGiftBagBoxPrefab/panel/grid/0/mLabNum"));
                output = session.Send("click PropGiftBagBoxPrefab/m_pobjBtnType0", "wait 2", "click SeasonReceiveAward/btn_ok", "wait 1", "show");
                Assert.Equal("5001", session.Form("ConsumeUserPropByType")["PropIdConsume"]);
                Assert.Equal("6000", Session.Label(output, "MainInterface/m_pobjCoinLabel"));
                Assert.Equal("0", Session.Label(output, Potion + "m_labCount"));

                output = session.Send("click AlbumInterface/m_wareInterface/m_gridTabs/100", "wait 1", "show");
                Assert.Equal("Energy Potion", Session.Label(output, Potion + "m_labName"));
                Assert.Equal("2", Session.Label(output, Potion + "m_labCount"));
                output = session.Send("click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 1", "click PropConsumeMultiBoxPrefab/btn_add",
                    "click PropConsumeMultiBoxPrefab/btn_right", "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 2", "show");
                Assert.Equal("2", session.Form("ConsumeUserPropByType")["PropNumConsume"]);
                Assert.Equal("Used.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("0", Session.Label(output, Potion + "m_labCount"));

                output = session.Send("click AlphaBoxPrefab", "click " + Potion.TrimEnd('/'), "wait 1", "click PropConsumeBoxPrefab/btn_right", "wait 1", "show");
                Assert.Equal("You have none of this prop left.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal(2, session.Ops.Count(op => op == "ConsumeUserPropByType"));
                session.Close();
            }
        }
    }
}
