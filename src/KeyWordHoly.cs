/*
 * Holds one keyword from JSON. Its Relation string is split on underscores into KwLeIDs, and
 * HolyIDs is filled afterward through SetHolyID.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关联圣物
/// </summary>
public class KeyWordHoly
{
    public int ID;
    public string Name;
    public string Description;
    public List<string> HolyIDs;//拥有此圣物的圣物id
    public List<string> KwLeIDs;//关联此圣物的圣物等级的id
    public int status;//人物是否拥有0没有1拥有
    private JsonData Data;

    public KeyWordHoly(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }
        Data = _data;
        ID = int.Parse(Data["Id"].ToString());
        Name = Data["Name"].ToString();
        Description = Data["Desc"].ToString();
        // "4_9" gives ["4","9"]. An empty Relation gives a list with one empty entry.
        string[] strs = Data["Relation"].ToString().Split('_');
        KwLeIDs = new List<string>(strs);
    }

    public void SetHolyID(List<string> id)
    {
        // Null or empty lists are ignored, so HolyIDs keeps its previous value.
        if(id == null || id.Count == 0)
        {
            return;
        }
        HolyIDs = id;
    }
}
