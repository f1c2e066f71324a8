/*
 * Wraps the player's equipment JSON: UserEquips splits a JSON object into one UserEquipInfo per
 * entry and indexes them by each entry's UserCardId. Per-player fields such as level, forge
 * progress and lock come from the entry's own JSON, while name, skill, type and Terminate come
 * from the equip config that cfgData looks up by CardId. Nothing is cached, and Lock changes are
 * written straight into the wrapped node that OriginData exposes.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

public class UserEquipInfo
{
    LitJson.JsonData m_pobjData;

    public UserEquipInfo(LitJson.JsonData data)
    {
        m_pobjData = data;
    }

    public string UserCardId
    {
        get { return m_pobjData["UserCardId"].ToString(); }
    }

    public string CardId
    {
        get
        {
            return m_pobjData["CardId"].ToString();
        }
    }

    public string EquipId
    {
        get
        {
            return m_pobjData["EquipId"].ToString();
        }
    }

    public string Name
    {
        get
        {
            return cfgData.Name;
        }
    }

    public string Skill
    {
        get
        {
            return cfgData.Skill;
        }
    }

    public string SuppleSkill
    {
        get
        {
            return m_pobjData["SuppleSkill"].ToString();
        }
    }

    public string SkillNew
    {
        get
        {
            return m_pobjData["SkillNew"].ToString();
        }
    }

    public string EquipType
    {
        get
        {
            return cfgData.EquipType;
        }
    }

    public string ForgeProcess
    {
        get
        {
            return m_pobjData["ForgeProcess"].ToString();
        }
    }

    public int Level
    {
        get
        {
            return int.Parse(m_pobjData["Level"].ToString());
        }
    }

    public int Terminate
    {
        get
        {
            return int.Parse(cfgData.Terminate);
        }
    }

    /// <summary>
    /// Looked up again on every read, so Name, Skill, EquipType and Terminate each do a fresh
    /// lookup by CardId.
    /// </summary>
    public EquipData cfgData
    {
        get
        {
            return Singleton<EquipDataBase>.Instance.GetEquipForCardId(CardId);
        }
    }

    public JsonData OriginData
    {
        get
        {
            return m_pobjData;
        }
    }

    public bool Lock
    {
        get
        {
            // A missing Lock key counts as unlocked; any stored value other than "0" counts as
            // locked.
            if (m_pobjData.Contains("Lock") && m_pobjData["Lock"].ToString() != "0")
            {
                return true;
            }
            return false;
        }
        set
        {
            // Returning when nothing changes keeps an absent key absent when false is set.
            if (Lock == value)
            {
                return;
            }

            if (value)
            {
                // Stored as the strings "1" and "0", which the getter compares as text.
                m_pobjData["Lock"] = "1";
            }
            else
            {
                m_pobjData["Lock"] = "0";
            }
        }
    }

    public SelectEquip.EquipType Type
    {
        get
        {
            // Config codes "1", "2" and "3" map to the three types; any other code falls back to
            // wuqi.
            SelectEquip.EquipType type = SelectEquip.EquipType.wuqi;
            if (EquipType == "1")
            {
                type = SelectEquip.EquipType.wuqi;
            }
            else if (EquipType == "2")
            {
                type = SelectEquip.EquipType.fangju;
            }
            else if (EquipType == "3")
            {
                type = SelectEquip.EquipType.fujian;
            }
            return type;
        }
    }
}

public class UserEquips
{
    LitJson.JsonData m_pobjData;

    Dictionary<string, UserEquipInfo> m_dictUserEquipInfo = new Dictionary<string, UserEquipInfo>();

    public UserEquips(LitJson.JsonData data)
    {
        m_pobjData = data;
        // JsonData can be enumerated as an IDictionary, which yields the entries of a JSON object.
        IDictionary dict = m_pobjData;
        m_dictUserEquipInfo.Clear();
        if (dict.Count > 0)
        {
            foreach (DictionaryEntry each in dict)
            {
                UserEquipInfo userEquipInfo = new UserEquipInfo(m_pobjData[each.Key.ToString()]);
                // Keyed by the UserCardId inside each entry, not by the outer key; a repeated
                // UserCardId makes Add throw ArgumentException.
                m_dictUserEquipInfo.Add(userEquipInfo.UserCardId, userEquipInfo);
            }
        }
    }



    public UserEquipInfo GetUserEquipInfo(string userCardID)
    {
        // Null, empty and unknown ids all give null.
        if (string.IsNullOrEmpty(userCardID))
        {
            return null;
        }
       
         if (m_dictUserEquipInfo.ContainsKey(userCardID))
         {
            return m_dictUserEquipInfo[userCardID];
         }

         return null;
        
    }

    public string[] GetUserEquipIDs()
    {
        string[] fk_userCardID = new string[m_dictUserEquipInfo.Keys.Count];
        // Filled from the last slot backward, so the result is the dictionary's enumeration order
        // reversed, e.g. keys A, B, C give [C, B, A]; with no entries the array is empty and the
        // loop never runs.
        int index = m_dictUserEquipInfo.Keys.Count - 1;
        foreach (string key in m_dictUserEquipInfo.Keys)
        {
            fk_userCardID[index] = key;
            index--;
        }
        return fk_userCardID;
    }
}
