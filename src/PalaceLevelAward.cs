/*
 * Turns a server award object into a flat list of entries, each with an AwardType code and an
 * AwardValue, plus an AwardAmount for per-item entries. It then spawns one PalaceLevelAwardItem
 * per entry in the grid. Coins and Cash are also added to the local UserData totals here, so each
 * Init call adds them again. CloseSelf clears the stored level award on EndlessPalaceData before
 * confirming the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
public class PalaceLevelAward : UIMessageBox
{
    public UIGrid mGird;
    public GameObject mItemPre;

    List<JsonData> Reward_List;
    public void Init(JsonData award)
    {
        // A JSON array is not an award object, so it closes the box the same way null does.
        if (award == null || award.IsArray)
        {
            CloseSelf();
            return;            
        }

        // Entries are appended in the fixed order of the checks below, which is also their order
        // in the grid. Example: {"Coins":100,"Cards":[{"CardId":"a"},{"CardId":"b"}]} gives a type
        // 1 entry with value 100 and two type 4 entries for "a" and "b", each with amount 1, and
        // raises Info.Coins by 100.
        Reward_List = new List<JsonData>();

        if (award.Contains("Coins"))
        {
            JsonData coins = new JsonData();
            coins["AwardType"] = "1";
            coins["AwardValue"] = award["Coins"];
            Reward_List.Add(coins);
            // int.Parse throws if the coin value is not an integer string, and the exception
            // leaves Init before any item is created.
            UserData.Instance.Info.Coins += int.Parse(award["Coins"].ToString());
        }

        if (award.Contains("Cash"))
        {
            JsonData cash = new JsonData();
            cash["AwardType"] = "2";
            cash["AwardValue"] = award["Cash"];
            Reward_List.Add(cash);
            UserData.Instance.Info.Cash += int.Parse(award["Cash"].ToString());
        }
        if (award.Contains("Ticket"))
        {
            JsonData item = new JsonData();
            item["AwardType"] = "3";
            item["AwardValue"] = award["Ticket"];
            Reward_List.Add(item);
        }

        // Each card and each rune in its array becomes its own entry with amount "1"; repeated ids
        // are not merged.
        if (award.Contains("Cards"))
        {
            var cardsData = award["Cards"];
            for (int i = 0; i < cardsData.Count; i++)
            {
                JsonData card = new JsonData();
                card["AwardType"] = "4";
                card["AwardValue"] = cardsData[i]["CardId"];
                card["AwardAmount"] = "1";
                Reward_List.Add(card);
            }
        }
        if (award.Contains("Runes"))
        {
            var RuneData = award["Runes"];
            for (int i = 0; i < RuneData.Count; i++)
            {
                JsonData rune = new JsonData();
                rune["AwardType"] = "5";
                rune["AwardValue"] = RuneData[i]["RuneId"];
                rune["AwardAmount"] = "1";
                Reward_List.Add(rune);
            }
        }
        if (award.Contains("Chips"))
        {
            // Chips keep the server's Num as the amount, unlike cards and runes.
            var ChipsData = award["Chips"];
            for (int i = 0; i < ChipsData.Count; i++)
            {
                JsonData chip = new JsonData();
                chip["AwardType"] = "7";
                chip["AwardValue"] = ChipsData[i]["CardId"];
                chip["AwardAmount"] = ChipsData[i]["Num"];
                Reward_List.Add(chip);
            }
        }

        if(award.Contains("Props"))
        {
            // Props must be a JSON object mapping prop id to amount; each key/value pair becomes a
            // type 10 entry, with both values stored as strings.
            foreach(System.Collections.DictionaryEntry prop in (System.Collections.IDictionary)award["Props"])
            {
                JsonData item = new JsonData();
                item["AwardType"] = "10";
                item["AwardValue"] = prop.Key.ToString();
                item["AwardAmount"] = prop.Value.ToString();
                Reward_List.Add(item);
            }
        }

        if (award.Contains("TrialCoins"))
        {
            JsonData Coins = new JsonData();
            Coins["AwardType"] = "11";
            Coins["AwardValue"] = award["TrialCoins"];
            Reward_List.Add(Coins);
        }

        if (award.Contains("ContractTicket"))
        {
            JsonData ContractTicket = new JsonData();
            ContractTicket["AwardType"] = "12";
            ContractTicket["AwardValue"] = award["ContractTicket"];
            Reward_List.Add(ContractTicket);
        }
        if (award.Contains("DragonGlass"))
        {
            JsonData DragonGlass = new JsonData();
            DragonGlass["AwardType"] = "13";
            DragonGlass["AwardValue"] = award["DragonGlass"];
            Reward_List.Add(DragonGlass);
        }
        if (award.Contains("LifePiont"))
        {
            JsonData LifePiont = new JsonData();
            LifePiont["AwardType"] = "14";
            LifePiont["AwardValue"] = award["LifePiont"];
            Reward_List.Add(LifePiont);
        }
        if (award.Contains("ActionPower"))
        {
            JsonData ActionPower = new JsonData();
            ActionPower["AwardType"] = "15";
            ActionPower["AwardValue"] = award["ActionPower"];
            Reward_List.Add(ActionPower);
        }
        if (award.Contains("PalaceTicket"))
        {
            JsonData PalaceTicket = new JsonData();
            PalaceTicket["AwardType"] = "16";
            PalaceTicket["AwardValue"] = award["PalaceTicket"];
            Reward_List.Add(PalaceTicket);
        }
        if (award.Contains("HolyPower"))
        {
            JsonData HolyPower = new JsonData();
            HolyPower["AwardType"] = "17";
            HolyPower["AwardValue"] = award["HolyPower"];
            Reward_List.Add(HolyPower);
        }
        InitItem();
    }

    void InitItem()
    {
        // Each entry is initialised as soon as it is created, and Reposition after the loop lays
        // out the whole grid at once.
        for (int i = 0; i < Reward_List.Count; i++)
        {
            GameObject newObj = Instantiate(mItemPre, mGird.transform);
            newObj.GetComponent<PalaceLevelAwardItem>().Init(Reward_List[i]);
        }
        mGird.Reposition();
    }

    public void CloseSelf()
    {
        // LevelAwardData is cleared before Confirm, so EndlessPalaceData no longer holds this
        // award once the box closes.
        Singleton<EndlessPalaceData>.Instance.LevelAwardData = null;
        Confirm();
    }
}
