/*
 * Builds a level from JSON, together with its enemy team when an Npc entry is present. PalaceNPC
 * turns comma-separated strings of underscore-joined parts into lists of string arrays, keeping
 * only entries with the expected part count.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡
/// </summary>
public class PalaceLevelData
{
    //Id -- 关卡id
    //Name -- 名字
    //ActionPower -- 行动力消耗
    //Fight -- 战力
    //NPC -- 参加战斗的队伍编号
    //LiftPoint -- 体力

    public string ID;
    public string Name;
    public int Diffficulty;
    public int ActionPower;
    public int LiftPoint;
    public int Fight;
    public PalaceNPC NPC;
    /// <summary>
    /// keyIds is created at declaration, so it is empty rather than null for null input or an empty
    /// KeyId array.
    /// </summary>
    public List<string> keyIds = new List<string>();
    public int IsBoss;
    public string Type;
    private JsonData Data;
    public PalaceLevelData(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }
        Data = _data;

        ID = Data["Id"].ToString();
        Name = Data["Name"].ToString();
        ActionPower = int.Parse(Data["ActionPower"].ToString());
        Fight = int.Parse(Data["Fight"].ToString());
        // KeyId is read without a presence check and indexed as an array.
        for (int i = 0; i < Data["KeyId"].Count; i++)
        {
            keyIds.Add(Data["KeyId"][i].ToString());
        }
        // LiftPoint, Npc and IsBoss are optional and stay 0 or null when absent. Id, Name,
        // ActionPower, Fight, KeyId and Type are read without a presence check.
        if (Data.Contains("LiftPoint"))
        {
            LiftPoint = int.Parse(Data["LiftPoint"].ToString());
        }
        if (Data.Contains("Npc"))
        {
            NPC = new PalaceNPC(Data["Npc"]);
        }
        Type = Data["Type"].ToString();
        if (Data.Contains("IsBoss"))
        {
            IsBoss = int.Parse(Data["IsBoss"].ToString());
        }
    }
}

/// <summary>
/// 关卡npc队伍
/// </summary>
public class PalaceNPC
{
    public int ID;
    public int Difficulty;
    public List<string[]> Cards;
    public List<string[]> ConCards;
    public List<string[]> Equips;
    public List<string[]> Runes;

    private JsonData Data;
    public PalaceNPC(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }
        Data = _data;

        // Id and Difficulty are parsed as ints, so non-numeric values make int.Parse throw.
        ID = int.Parse(Data["Id"].ToString());
        Difficulty = int.Parse(Data["Difficulty"].ToString());
        // Each card entry must split into exactly 3 parts: "101_5_2,102_3" keeps ["101","5","2"]
        // and drops "102_3". Cards stays null when the string is empty.
        if (!string.IsNullOrEmpty(Data["Cards"].ToString()))
        {
            Cards = new List<string[]>();
            string[] cards = Data["Cards"].ToString().Split(',');
            foreach (string str in cards)
            {
                string[] card = str.Split('_');
                if (card.Length == 3)
                {
                    Cards.Add(card);
                }
            }
        }

        // Constellation entries need exactly 4 parts; entries with any other count are skipped.
        string tmpConCards = Data["ConCards"].ToString();
        if (!string.IsNullOrEmpty(tmpConCards))
        {
            ConCards = new List<string[]>();
            string[] constellations = tmpConCards.Split(',');
            foreach (string str in constellations)
            {
                string[] constelltion = str.Split('_');
                if (constelltion.Length == 4)
                {
                    ConCards.Add(constelltion);
                }
            }
        }

        string tmpEquips = Data["Equips"].ToString();
        if (!string.IsNullOrEmpty(tmpEquips))
        {
            Equips = new List<string[]>();
            string[] equips = tmpEquips.Split(',');
            foreach (string str in equips)
            {
                string[] equip = str.Split('_');
                // Equipment entries need exactly 5 parts, so "7_1_2_3" with only four is dropped.
                if (equip.Length == 5)
                {
                    Equips.Add(equip);
                }
            }
        }

        // Rune entries need 2 parts. Like the other lists, Runes is null rather than empty when
        // its source string is empty, so readers have to check for null.
        if (!string.IsNullOrEmpty(Data["Runes"].ToString()))
        {
            Runes = new List<string[]>();
            string[] runes = Data["Runes"].ToString().Split(',');
            foreach (string str in runes)
            {
                string[] rune = str.Split('_');
                if (rune.Length == 2)
                {
                    Runes.Add(rune);
                }
            }
        }
    }
}
