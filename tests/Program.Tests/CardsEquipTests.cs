/*
 * Walks the strengthen room's equipment, rune tower, fragment and card exchange screens end to
 * end. Each test opens one run of the program, sends batches of show, wait and click commands
 * addressed by widget paths, and asserts on the text dump. session.Form returns the named fields
 * of the request the program sent for an operation. State carries from batch to batch within a
 * run, so later steps rely on what earlier ones left. Ops lists every operation sent, which lets a
 * test prove that a refused action sent nothing.
 */
using Xunit;

namespace Program.Tests
{
    /// <summary>The strengthen room's hero equipment, rune tower and exchange, fragments, card exchange and rule boxes (J12, part B).</summary>
    public partial class CardsTests
    {
        /// <summary>
        /// Picker grid rows are named by three-digit index under this path, so EquipGrid + "001"
        /// addresses the row named 001 in whichever tab or filter is showing.
        /// </summary>
        const string EquipGrid = "SelectEquip/body/m_drgpanelItems/clip/m_gridItem/";

        [Fact]
        public void HeroEquipShowsResonancePutsOnArmourForgesAndAdvances()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The fragment button of the strengthen room leads to HeroEquip, and clicking slot
                // 0's skill opens the SkillResonance box. The Resonate request the program sent
                // carries SkillId 103.
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_fragment", "wait 2",
                    "click HeroEquip/m_objTiHuan0/skills0", "wait 1", "show"));
                Assert.Equal("HeroEquip", Session.TopWindow(output));
                Assert.Equal("[f39760]Bronze Sword", Session.Label(output, "HeroEquip/m_objTiHuan0/m_labelName"));
                Assert.Equal("103", session.Form("Resonate")["SkillId"]);
                Assert.Equal("[5a5a5a]Deals 60 extra damage when this card attacks.[-]", Session.Label(output, "SkillResonance/skill2/Desc"));

                // The picker's filters: stage 2 hides the level-1 Leather Mail, unticking every name too; all and its name's row ticked again show it.
                output = session.Send("click SkillResonance/btn_close", "click HeroEquip/m_sprSelectBtns1", "wait 1", "click SelectEquip/btn_level",
                    "click SelectEquip/m_obj_Level/Btns/condition_btn_2", "wait 1", "show");
                Assert.Equal("Stage 2", Session.Label(output, "SelectEquip/m_strIdLevel"));
                Assert.DoesNotContain(EquipGrid + "001", output);
                output = session.Send("click SelectEquip/btn_level", "click SelectEquip/m_obj_Level/Btns/condition_btn_All", "click SelectEquip/btn_index",
                    "click SelectEquip/m_obj_Index/Btns/condition_btn_BloodDown", "click SelectEquip/btn_name", "click SelectEquip/m_obj_Name/btn_all",
                    "click SelectEquip/m_obj_Name/btn_ok", "wait 1", "show");
                // Choosing BloodDown on the index filter shows the quality high-to-low caption.
                // Confirming the name filter with every name unticked closes its panel and leaves
                // row 001 hidden.
                Assert.Equal("By quality: high to low", Session.Label(output, "SelectEquip/m_strIdIndex"));
                Assert.DoesNotContain("SelectEquip/m_obj_Name", output);
                Assert.DoesNotContain(EquipGrid + "001", output);
                // Ticking only row 001 in the name filter brings Leather Mail back. Picking it and
                // pressing replace then sends SetEquitGroup.
                output = session.Send("click SelectEquip/btn_name", "click SelectEquip/m_obj_Name/m_name_gridItem/001", "click SelectEquip/m_obj_Name/btn_ok", "wait 1",
                    "click " + EquipGrid + "001", "click SelectEquip/m_btn_TiHuan", "wait 2", "show");
                // Cards joins the slot ids with an underscore: 3002 is the Leather Mail just put
                // on and 3001 the worn Bronze Sword. When the armour comes off later, the same
                // field reads _3001, with the armour's place left empty.
                Assert.Equal("3002_3001", session.Form("SetEquitGroup")["Cards"]);
                Assert.Equal("HeroEquip", Session.TopWindow(output));
                Assert.Equal("[f39760]Leather Mail", Session.Label(output, "HeroEquip/m_objTiHuan1/m_labelName"));

                // Forging with no equipment chosen gets the code's message and sends nothing.
                output = session.Send("click HeroEquip/btn_duanzhao", "wait 1", "click HeroEquip/m_btnDuanzhao", "wait 1", "show");
                Assert.Equal("Choose an equipment first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Forge", session.Ops);

                // Choosing row 001 for the forge fills the bars before any request is sent: blood
                // +50 of 100, and 5000 gold held against a 500 cost.
                output = session.Send("click AlphaBoxPrefab", "click HeroEquip/m_objDuanzhao/btn_select", "wait 1", "click " + EquipGrid + "001",
                    "click SelectEquip/m_btn_XuanZeQueren_dz", "wait 2", "show");
                Assert.Equal("+50[FFFFFF]/100", Session.Label(output, "HeroEquip/m_label_BloodValue"));
                Assert.Equal("5000[FFFFFF] / 500", Session.Label(output, "HeroEquip/m_label_Gold"));
                // The forge only goes out after the confirm box's sure button. It spends the 500
                // (5000 - 500 = 4500) and fills the bar to MAX.
                output = session.Send("click HeroEquip/m_btnDuanzhao", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("Forged.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("MAX", Session.Label(output, "HeroEquip/m_label_Percent"));
                Assert.Equal("4500[FFFFFF] / 500", Session.Label(output, "HeroEquip/m_label_Gold"));

                // Advancing after a full forge opens EquipAdvanced with the weapon's two tier
                // icons and raises the blood bar from +50/100 to +100/300.
                output = session.Send("click AlphaBoxPrefab", "click HeroEquip/m_btnJinjie", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("EquipAdvanced", Session.TopMessageBox(output));
                Assert.Contains("EquipAdvanced/m_pobj_Equip_1/m_sprLevel: sprite wuqi1_icon", output);
                Assert.Contains("EquipAdvanced/m_pobj_Equip_2/m_sprLevel: sprite wuqi2_icon", output);
                Assert.Equal("+100[FFFFFF]/300", Session.Label(output, "HeroEquip/m_label_BloodValue"));

                // The worn armour's detail popup closes, and opened again takes the armour off.
                output = session.Send("click EquipAdvanced/btn_close", "click HeroEquip/btn_tihuan", "wait 1", "click HeroEquip/m_sprSelectBtns1", "wait 1", "click " + EquipGrid + "001",
                    "click SelectEquip/m_btn_XiangQing", "wait 1", "show");
                Assert.Equal("[f39760]Leather Mail", Session.Label(output, "SelectEquip/m_obj_equipDetail/m_labelName"));
                Assert.Contains("SelectEquip/m_obj_equipDetail/m_sprFangju", output);
                Assert.DoesNotContain("SelectEquip/m_obj_equipDetail/m_sprWeapon", output);
                output = session.Send("click SelectEquip/m_obj_equipDetail/btn_close", "wait 1", "show");
                Assert.DoesNotContain("SelectEquip/m_obj_equipDetail", output);
                // XieXia in the detail popup takes the armour off. Slot 1's name label then drops
                // out of the dump, so Label returns null for it.
                output = session.Send("click SelectEquip/m_btn_XiangQing", "wait 1", "click SelectEquip/m_obj_equipDetail/m_btn_XieXia", "wait 2", "show");
                Assert.Equal("_3001", session.Form("SetEquitGroup")["Cards"]);
                Assert.Equal("HeroEquip", Session.TopWindow(output));
                Assert.Null(Session.Label(output, "HeroEquip/m_objTiHuan1/m_labelName"));
                session.Close();
            }
        }

        [Fact]
        public void HeroEquipSmeltsForDragonGlassAndCraftsOnlyWithItsMaterials()
        {
            using (Session session = new Session())
            {
                session.Open();
                // The armour tab is chosen in the smelt picker, row 001 is ticked with XuanZhong,
                // and the pick is confirmed. The smelt list then holds Leather Mail in row 000 and
                // no empty target slot.
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_fragment", "wait 2",
                    "click HeroEquip/btn_roulian", "wait 1", "click HeroEquip/m_objRoulian/btn_select", "wait 1", "click SelectEquip/btn_fangju", "click " + EquipGrid + "001",
                    "click SelectEquip/m_btn_XuanZhong", "click SelectEquip/m_btn_XuanZeQueren", "wait 2", "show"));
                Assert.Equal("[f39760]Leather Mail", Session.Label(output, "HeroEquip/m_DynamisObj_Card/panel/grid/000/m_labelName"));
                Assert.DoesNotContain("HeroEquip/m_DynamisObj_Card/m_objTarget", output);
                // Before smelting, the dragon glass to be gained reads 20. After the confirmed
                // smelt, the Terminate request names card 3002 and the held count label reads 20.
                Assert.Equal("20", Session.Label(output, "HeroEquip/m_label_longjinNum"));
                output = session.Send("click HeroEquip/m_btnRoulian", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("3002", session.Form("Terminate")["UserCardIds"]);
                Assert.Equal("Smelted.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("20", Session.Label(output, "HeroEquip/m_label_UserlongjinNum"));

                // The Jade Charm's recipe needs 5 Energy Potions and the player holds 2: the code refuses before sending.
                output = session.Send("click AlphaBoxPrefab", "click HeroEquip/btn_zhuzhao", "wait 2", "click HeroEquip/m_objZhouzhao/btn_select", "wait 2",
                    "click SelectEquip/btn_fujian", "click " + EquipGrid + "001", "click SelectEquip/m_btn_XuanZeQueren_zz", "wait 2", "click HeroEquip/m_btnZhuzhao", "wait 1", "show");
                // The recipe's first material row shows its need as /5, and pressing craft brings
                // up the refusal message instead of a confirm box.
                Assert.Equal("/5", Session.Label(output, "HeroEquip/m_gridItem/0/m_labNeedNum"));
                Assert.Equal("You have none of this prop left.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain("Syn", session.Ops);
                // Picking from the weapon tab gives a recipe whose materials are held. After the
                // confirm box, Syn carries EquipId 1.
                output = session.Send("click AlphaBoxPrefab", "click HeroEquip/m_objZhouzhao/btn_select", "wait 2", "click SelectEquip/btn_wuqi", "click " + EquipGrid + "001",
                    "click SelectEquip/m_btn_XuanZeQueren_zz", "wait 2", "click HeroEquip/m_btnZhuzhao", "wait 1", "click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                Assert.Equal("1", session.Form("Syn")["EquipId"]);
                Assert.Equal("Crafted.", Session.Label(output, "AlphaBoxPrefab/info"));
                // The craft gold label reads a green-tagged 4000 against the 1000 cost, and the
                // first material row's count reads 1.
                Assert.Equal("[00ff00]4000[ffffff]/1000", Session.Label(output, "HeroEquip/m_label_Zhuzhao_Gold"));
                Assert.Equal("1", Session.Label(output, "HeroEquip/m_gridItem/0/m_labNum"));
                session.Close();
            }
        }

        [Fact]
        public void SmeltPickerHidesItsItemButtonsWhenAFilterClearsThePick()
        {
            using (Session session = new Session())
            {
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_fragment", "wait 2",
                    "click HeroEquip/btn_roulian", "wait 1", "click HeroEquip/m_objRoulian/btn_select", "wait 1", "click SelectEquip/btn_fangju", "click " + EquipGrid + "001", "show"));
                // Picking row 001 brings up the tick button that the filter change below must hide
                // again.
                Assert.Contains("SelectEquip/m_btn_XuanZhong", output);
                // A tier filter redraws the list with nothing picked: the tick and lock buttons go until an item is picked again.
                output = session.Send("click SelectEquip/btn_level", "click SelectEquip/m_obj_Level/Btns/condition_btn_All", "wait 1", "show");
                Assert.DoesNotContain("SelectEquip/m_btn_XuanZhong", output);
                Assert.DoesNotContain("SelectEquip/m_btn_SuoDing", output);
                session.Close();
            }
        }

        [Fact]
        public void RuneTowerMusesSellsTheJunkAndExchangesFragmentsForARune()
        {
            using (Session session = new Session())
            {
                // Tower and Result prefix the rune tower window and the result box's grid, whose
                // cells are named like 0_1 and 3_0.
                const string Tower = "RuneTowerWindowPrefab/";
                const string Result = "ShowHandleResultBoxPrefab/m_objGrid/";
                // SetLevel is called before Open, so the player signs in already at level 30.
                session.Server.SetLevel("alice", 30);
                session.Open();
                // Three muses at the temple fill three piece slots. The Npc request carries NpcId
                // 1; slot 0 shows a waste sprite, slot 1 a fragment sprite and slot 2 the rune
                // Ember Rain.
                string output = session.Send(Login("click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_RuneStrengUI", "wait 2",
                    "click " + Tower + "templesPage/btn_muse", "wait 1", "click " + Tower + "templesPage/btn_muse", "wait 1", "click " + Tower + "templesPage/btn_muse", "wait 1", "show"));
                Assert.Equal("RuneTowerWindowPrefab", Session.TopWindow(output));
                Assert.Equal("1", session.Form("Npc")["NpcId"]);
                Assert.Contains(Tower + "templesPage/m_objPieces0/m_objWaste: sprite waste_1", output);
                Assert.Contains(Tower + "templesPage/m_objPieces1/m_objWaste: sprite piece_3", output);
                Assert.Equal("Ember Rain", Session.Label(output, Tower + "templesPage/m_objPieces2/m_strLabelName"));
                Assert.Equal("3500", Session.Label(output, Tower + "m_labelCoins"));

                // Handling the pieces lists each gain in its own cell and leaves no template row
                // visible. The 300 coins gained take 3500 to 3800.
                output = session.Send("click " + Tower + "templesPage/btn_handle", "wait 2", "show");
                Assert.Equal("ShowHandleResultBoxPrefab", Session.TopMessageBox(output));
                Assert.DoesNotContain("ShowHandleResultBoxPrefab/m_objItemPrefab", output);
                Assert.Equal("[0000ff]Blue Fragment[-]\t[ffffff]* 1[-]", Session.Label(output, Result + "0_1/label"));
                Assert.Equal("[ff00ff]Ember Rain[-]\t[ffffff]* 1[-]", Session.Label(output, Result + "0_2/label"));
                Assert.Equal("[FFEB82]Coins gained:  300[-]", Session.Label(output, Result + "3_0/label"));
                Assert.Equal("3800", Session.Label(output, Tower + "m_labelCoins"));

                // Gale Blade costs 20 blue fragments: the player's 25 buy one, the 5 left are not enough.
                output = session.Send("click ShowHandleResultBoxPrefab", "wait 1", "click " + Tower + "btn_exchange", "wait 1", "show");
                // The handle added one Blue Fragment, so the 25 become 26. Buying Gale Blade, row
                // 003 and RuneId 3, spends 20 and leaves 6 (26 - 20 = 6). The second exchange then
                // finds 6 too few, shows a message and no success tip.
                Assert.Equal("26", Session.Label(output, Tower + "exchangePage/m_labChip1"));
                Assert.Equal("Gale Blade", Session.Label(output, Tower + "exchangePage/panel/grid/003/m_LabelRuneName"));
                output = session.Send("click " + Tower + "exchangePage/panel/grid/003/m_objBackground", "click " + Tower + "exchangePage/btn_exchange", "wait 1", "show");
                Assert.Equal("3", session.Form("Exchange")["RuneId"]);
                Assert.Contains(Tower + "exchangePage/m_objSuccessTip: [button]", output);
                Assert.Equal("6", Session.Label(output, Tower + "exchangePage/m_labChip1"));
                output = session.Send("click " + Tower + "exchangePage/m_objSuccessTip", "click " + Tower + "exchangePage/btn_exchange", "wait 1", "show");
                Assert.Equal("Not enough fragments", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain(Tower + "exchangePage/m_objSuccessTip: [button]", output);
                session.Close();
            }
        }

        [Fact]
        public void FragmentsComposeACardAndDecomposeItIntoFragments()
        {
            using (Session session = new Session())
            {
                // Fragment rows are clones sharing one name, so the #n suffix after the clone name
                // tells them apart for clicks. Here #3 is Storm Hawk and #4 is Shield Captain.
                const string Chips = "FragCompose/panel/grid/m_FragMaterialCard(Clone)#";
                session.Server.SetLevel("alice", 30);
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/m_buttonCompose", "wait 2", "show"));
                Assert.Equal("FragCompose", Session.TopWindow(output));
                // Each ChipNum reads held / own minimum / total. Storm Hawk's 45 clears its green
                // 40 and needs 60 in all. Shield Captain's 12 falls short of its red-tagged 30.
                Assert.Equal("20", Session.Label(output, "FragCompose/m_objFrag2"));
                Assert.Contains("FragCompose/panel/grid/m_FragMaterialCard(Clone)/m_ChipNum: label \"45/[00ff00]40[-]/60\"", output);
                Assert.Equal("12/[ff0000]30[-]/40", Session.Label(output, "FragCompose/panel/grid/m_FragMaterialCard(Clone)/m_ChipNum"));
                Assert.DoesNotContain("FragCompose/m_FragMaterialCard", output);

                // A row's card head shows that card's details.
                output = session.Send("click " + Chips + "3/m_tranChipParent", "wait 1", "show");
                Assert.Equal("Storm Hawk", Session.Label(output, "CardRuneDetailsWindowPrefab/obj_cardruneObjectParent/CardBig(Clone)/label_name"));

                // Shield Captain has 12 of the 30 own fragments it needs: compose sends nothing.
                output = session.Send("click CardRuneDetailsWindowPrefab/btn_cancel", "wait 1", "click " + Chips + "4", "click FragCompose/btn_compose", "wait 1", "show");
                Assert.Equal("1000", Session.Label(output, "FragCompose/m_objNeedCoin"));
                Assert.Null(Session.TopMessageBox(output));
                Assert.DoesNotContain("CompositeChip", session.Ops);

                // Storm Hawk: 45 own fragments and 15 of the 4-star general ones, after the player agrees.
                output = session.Send("click " + Chips + "3", "click FragCompose/btn_compose", "wait 1", "show");
                // General fragments make up the total minus the held count (60 - 45 = 15), and the
                // program asks before sending.
                Assert.Equal("Use 15 general fragments to make up the rest?", Session.Label(output, "AgreeCancelBoxPrefab/info"));
                output = session.Send("click AgreeCancelBoxPrefab/btn_sure", "wait 3", "show");
                // After sending, the general count of 20 drops by the 15 used, to 5.
                Assert.Equal("7", session.Form("CompositeChip")["ChipId"]);
                Assert.Equal("5", Session.Label(output, "FragCompose/m_objFrag2"));
                Assert.Equal("3000", Session.Label(output, "FragCompose/m_objMyCoin"));

                // Decompose with no card chosen is refused with a message, and the daily allowance
                // stays at 20.
                output = session.Send("click FragCompose/btn_back", "wait 1", "click StrengthenMainInterface/m_buttonDecompose", "wait 2", "click FragDecompose/btn_decompose", "wait 1", "show");
                Assert.Equal("Choose the cards to decompose first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.Equal("Left today: 20", Session.Label(output, "FragDecompose/m_pobjReminNum"));
                // Picking the first card in SelectBase puts Storm Hawk in the decompose list's row
                // 000 and leaves no empty target slot.
                output = session.Send("click AlphaBoxPrefab", "click FragDecompose/btn_select", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0",
                    "click SelectBase/btn_ok", "wait 1", "show");
                Assert.Equal("Storm Hawk", Session.Label(output, "FragDecompose/m_DynamisObj_Card/panel/grid/000/m_labelName"));
                Assert.DoesNotContain("FragDecompose/m_DynamisObj_Card/m_objTarget", output);
                // Decomposing opens FragResult with the fragment counts gained and takes the daily
                // allowance from 20 to 19.
                output = session.Send("click FragDecompose/btn_decompose", "wait 3", "show");
                Assert.Equal("FragResult", Session.TopWindow(output));
                Assert.Equal("Left today: 19", Session.Label(output, "FragDecompose/m_pobjReminNum"));
                Assert.Equal("5", Session.Label(output, "FragResult/panel/grid/001/m_LabelValue"));
                Assert.Equal("2", Session.Label(output, "FragResult/panel/grid/002/m_LabelValue"));
                Assert.DoesNotContain("FragResult/m_prefabItem", output);
                // The detail window names the decomposed card in its first item row.
                output = session.Send("click FragResult/btn_detail", "wait 1", "show");
                Assert.Equal("FragDetail", Session.TopWindow(output));
                Assert.Equal("Card Storm Hawk", Session.Label(output, "FragDetail/panel/grid/001/Items0/m_LabelValue"));
                session.Close();
            }
        }

        [Fact]
        public void CardExchangeComposesDecomposesAndSellsOnItsTabs()
        {
            using (Session session = new Session())
            {
                const string Exchange = "CardExchangeAll/";
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_inside_city", "wait 1", "click InnerCity/btn_parent/Btn_SellStoryUI", "wait 2", "show"));
                // The exchange opens on its compose tab: compose rows and general counts show, and
                // the decompose tab's button is absent until that tab is clicked.
                Assert.Equal("CardExchangeAll", Session.TopWindow(output));
                Assert.Equal("15", Session.Label(output, Exchange + "FragCompose/m_objFrag1"));
                Assert.Contains(Exchange + "FragCompose/panel/grid/m_FragMaterialCard(Clone)/m_labelName: label \"Storm Hawk\"", output);
                Assert.DoesNotContain(Exchange + "FragCompose/m_FragMaterialCard", output);
                // The rows' card heads keep their buff icon templates hidden.
                Assert.DoesNotContain("CardHead(Clone)/obj_buffs/objBuff", output);
                Assert.DoesNotContain(Exchange + "FragDecompose/btn_decompose", output);

                output = session.Send("click " + Exchange + "btn_decompose_tab", "click " + Exchange + "FragDecompose/btn_decompose", "wait 1", "show");
                Assert.Equal("Choose the cards to decompose first.", Session.Label(output, "AlphaBoxPrefab/info"));
                Assert.DoesNotContain(Exchange + "FragDecompose/m_DynamisObj_Card/m_objTarget", output);
                output = session.Send("click AlphaBoxPrefab", "click " + Exchange + "FragDecompose/btn_select", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0",
                    "click SelectBase/btn_ok", "wait 1", "click " + Exchange + "FragDecompose/btn_decompose", "wait 3", "show");
                // Picking the first card on the decompose tab sends DecCards with UserCardIds
                // 1006. The result window opens and the daily allowance drops to 19.
                Assert.Equal("1006", session.Form("DecCards")["UserCardIds"]);
                Assert.Equal("FragResult", Session.TopWindow(output));
                Assert.Equal("Left today: 19", Session.Label(output, Exchange + "FragDecompose/m_pobjReminNum"));

                // Switching to the sell tab hides the compose button and shows the 5000 coins
                // held, with no empty card or rune target slots.
                output = session.Send("click FragResult/btn_back", "wait 1", "click " + Exchange + "btn_sell_tab", "wait 1", "show");
                Assert.Equal("CardExchangeAll", Session.TopWindow(output));
                Assert.Equal("5000", Session.Label(output, Exchange + "SellInterface/m_uilabCoin"));
                Assert.DoesNotContain(Exchange + "SellInterface/m_DynamisObj_Card/m_objTarget", output);
                Assert.DoesNotContain(Exchange + "SellInterface/m_DynamisObj_Rune/m_objTarget", output);
                Assert.DoesNotContain(Exchange + "FragCompose/btn_compose", output);
                // The sell tab's own buttons: nothing chosen gets the stand-in's message; two cards sell for their prices.
                output = session.Send("click " + Exchange + "SellInterface/btn_sell", "wait 2", "show");
                Assert.Equal("Choose the cards or runes to sell", Session.Label(output, "AlphaBoxPrefab/info"));
                output = session.Send("click AlphaBoxPrefab", "click " + Exchange + "SellInterface/btn_select_card", "wait 2", "click SelectBase/list/loopPanel/m_parentGrid/CardElement_0",
                    "click SelectBase/list/loopPanel/m_parentGrid/CardElement_1", "click SelectBase/btn_ok", "wait 2", "show");
                // The two picked cards price 1300 together, and the first row lists Ash Imp in its
                // second material cell.
                Assert.Equal("1300", Session.Label(output, Exchange + "SellInterface/m_uilabPrice"));
                Assert.Equal("Ash Imp", Session.Label(output, Exchange + "SellInterface/m_DynamisObj_Card/panel/grid/000/Materia_2/m_labelName"));
                Assert.Contains(Exchange + "SellInterface/m_DynamisObj_Card/panel/grid/000/Materia_1/m_StarNumManager/m_objStars2", output);
                output = session.Send("click " + Exchange + "SellInterface/btn_sell", "wait 2", "show");
                // Selling sends both card ids joined by an underscore, and the coins become 5000 +
                // 1300 = 6300.
                Assert.Equal("1005_1004", session.Form("SaleCardRunes")["Cards"]);
                Assert.Equal("6300", Session.Label(output, Exchange + "SellInterface/m_uilabCoin"));
                session.Close();
            }
        }

        [Fact]
        public void StrengthenRoomRuleBoxesOpenAndClose()
        {
            using (Session session = new Session())
            {
                session.Server.SetLevel("alice", 30);
                session.Open();
                string output = session.Send(Login("click MainInterface/btn_strengthen", "wait 2", "click StrengthenMainInterface/btn_fragment", "wait 2",
                    "click HeroEquip/btn_rule", "wait 1", "show"));
                // HeroEquip's rules open as a message box. FragDecompose's rules open as an inline
                // rulsInfo panel, so no message box is on top. CardAwakening's rules open as a
                // message box again.
                Assert.Equal("HeroEquipRule", Session.TopMessageBox(output));
                output = session.Send("click HeroEquipRule/btn_close", "wait 1", "click HeroEquip/btn_close", "wait 1", "click StrengthenMainInterface/m_buttonDecompose", "wait 2",
                    "click FragDecompose/btn_rule", "wait 1", "show");
                Assert.Null(Session.TopMessageBox(output));
                Assert.Contains("FragDecompose/rulsInfo/btn_close: [button]", output);
                output = session.Send("click FragDecompose/rulsInfo/btn_close", "click FragDecompose/btn_back", "wait 1", "click StrengthenMainInterface/btn_back", "wait 1",
                    "click MainInterface/btn_card_awakening", "wait 2", "click CardAwakening/btn_rule", "wait 1", "show");
                // Closing the inline panel removes it from the dump before the room is left.
                Assert.DoesNotContain("FragDecompose/rulsInfo", output);
                Assert.Equal("CardAwakeningRule", Session.TopMessageBox(output));
                output = session.Send("click CardAwakeningRule/btn_close", "wait 1", "show");
                // Closing the awakening rules leaves no message box and CardAwakening on top.
                Assert.Null(Session.TopMessageBox(output));
                Assert.Equal("CardAwakening", Session.TopWindow(output));
                session.Close();
            }
        }
    }
}
