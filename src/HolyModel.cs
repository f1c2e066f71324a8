/*
 * Reads one holy item from a JSON object. Id, name, price and description are copied as strings,
 * KeyWords is read only when it is an array, and status is parsed as an int.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 圣物数据
/// </summary>
public class HolyModel
{
    public string PropId;
    public string Name;
    public string Price;
    public int ChargePrice;
    public string Description;
    public string Level;
    public List<string> KeyWords;
    public int Status;//01已拥有 11已挑选

    private JsonData Data;
    public HolyModel(JsonData _data)
    {
        if (_data == null)
        {
            // A null object leaves every field at its default.
            return;
        }
        Data = _data;

        PropId = Data["PropId"].ToString();
        Name = Data["Name"].ToString();
        Price = Data["Price"].ToString();
        Description = Data["Description"].ToString();
        // KeyWords stays null, not empty, when the key is absent or is not an array.
        if(Data.Contains("KeyWords") &&  Data["KeyWords"].IsArray)
        {
            KeyWords = new List<string>();
            for (int i = 0; i < Data["KeyWords"].Count; i++)
            {
                KeyWords.Add(Data["KeyWords"][i].ToString());
            }
        }
        // Parsed from the lowercase "status" key. For example "11" gives 11, and a non-numeric
        // value makes int.Parse throw.
        Status = int.Parse(Data["status"].ToString());
    }
}
