/*
 * Wraps one equipment record held as LitJson data and exposes its fields as typed properties.
 * EquipId, SuppleSkill, SkillNew, ForgeProcess and Level read the JSON directly. Name, Skill,
 * EquipType and Terminate go through cfgData, which looks up the equipment config by EquipId on
 * every access. Lock reads and writes the "Lock" key in place, so changes show in OriginData.
 */
using System;
using UnityEngine;
using LitJson;

public class PalaceEquipInfo
{

    private LitJson.JsonData m_pobjData;


    public PalaceEquipInfo(LitJson.JsonData data)
    {
        m_pobjData = data;
    }

    public string EquipId { get { return m_pobjData["EquipId"].ToString(); } }
    public string Name { get { return cfgData.Name; } }
    public string Skill { get { return cfgData.Skill; } }
    public string SuppleSkill { get { return m_pobjData["SuppleSkill"].ToString(); } }
    public string SkillNew { get { return m_pobjData["SkillNew"].ToString(); } }
    public string EquipType { get { return cfgData.EquipType; } }
    public string ForgeProcess { get { return m_pobjData["ForgeProcess"].ToString(); } }
    /// <summary>
    /// Nothing is cached, so int.Parse runs on every read and throws if the stored level is not an
    /// integer string.
    /// </summary>
    public int Level { get { return int.Parse(m_pobjData["Level"].ToString()); } }
    public int Terminate { get { return int.Parse(cfgData.Terminate); } }

    // 方便快速获取
    public EquipData cfgData { get { return Singleton<EquipDataBase>.Instance.GetForEquipId(EquipId); } }
    public LitJson.JsonData OriginData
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
            // A missing "Lock" key counts as unlocked, and any value other than "0" counts as
            // locked.
            if(m_pobjData.Contains("Lock") && m_pobjData["Lock"].ToString() != "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            // Because equal values are skipped, setting false on a record without the key adds no
            // key.
            if (Lock == value)
                return;

            if (value)
                m_pobjData["Lock"] = "1";
            else
                m_pobjData["Lock"] = "0";
        }
    }

    public SelectEquip.EquipType Type
    {
        get
        {
            // Any EquipType other than "1", "2" or "3" falls back to wuqi.
            SelectEquip.EquipType _type = SelectEquip.EquipType.wuqi;
            if (EquipType == "1")
            {
                _type = SelectEquip.EquipType.wuqi;
            }
            else if (EquipType == "2")
            {
                _type = SelectEquip.EquipType.fangju;
            }
            else if (EquipType == "3")
            {
                _type = SelectEquip.EquipType.fujian;
            }
            return _type;
        }
    }
}
