/*
 * Parses one server reply for card strengthening and skill washing into ready-made parts: a
 * per-level cost table, two wash cost sets, the enhancement skill entries and the user's prop
 * counts. The constructor builds all of them at once. The properties then hand out those same
 * objects, and UserPropOnValueChange keeps the prop counts current after use.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class StrengAndWashData
{
    private JsonData m_pobjData;
    private WashConf m_washNormalFirst;
    private WashConf m_washNormalLast;
    private WashCardInfo[] m_washCardInfos;
    private Dictionary<string, string> m_userProp;
    private int[] m_strengConf;

    public StrengAndWashData(JsonData data)
    {
        m_pobjData = data;
        // Costs are shifted up one slot so that the index equals the level. Example: StrengConf
        // [100, 200] gives [0, 100, 200], so index 2 holds 200 and index 0 stays 0.
        m_strengConf = new int[m_pobjData["StrengConf"].Count + 1];
        for (int i = 0; i < m_pobjData["StrengConf"].Count; i++)
            m_strengConf[i + 1] = (int)m_pobjData["StrengConf"][i];

        m_washNormalFirst = new WashConf(m_pobjData["WashConf"]["WashNormalFirst"]);
        m_washNormalLast = new WashConf(m_pobjData["WashConf"]["WashNormalLast"]);
        m_washCardInfos = new WashCardInfo[m_pobjData["EnhancementSkill"].Count];
        m_userProp = new Dictionary<string, string>();
        for (int i = 0; i < m_pobjData["EnhancementSkill"].Count; i++)
            m_washCardInfos[i] = new WashCardInfo(m_pobjData["EnhancementSkill"][i]);
        // Prop counts are copied as strings only when the object has entries, with the JSON
        // treated as a key-value map.
        if (m_pobjData["UserProp"].Count > 0)
        {
            foreach (DictionaryEntry e in (IDictionary)m_pobjData["UserProp"])
                m_userProp.Add(e.Key.ToString(), e.Value.ToString());
        }
    }

    public int[] StrengConf
    {
        get { return m_strengConf; }
    }
    public string SkillConf
    {
        get { return m_pobjData["SkillConf"].ToString(); }
    }
    public WashConf WashNormalFirst
    {
        get { return m_washNormalFirst; }
    }
    public WashConf WashNormalLast
    {
        get { return m_washNormalLast; }
    }
    public WashCardInfo[] WashCardInfos
    {
        get { return m_washCardInfos; }
    }

    public Dictionary<string, string> UserProp
    {
        get { return m_userProp; }
    }

    public JsonData UserCardChip
    {
        get { return m_pobjData["UserCardChip"]; }
    }

    /// <summary>
    /// Adds num to a stored count parsed from its string; an unknown id starts at num. Example: "5"
    /// with num -2 becomes "3".
    /// </summary>
    public void UserPropOnValueChange(string id,int num)
    {
        if (m_userProp.ContainsKey(id))
            m_userProp[id] = (int.Parse(m_userProp[id]) + num).ToString();
        else
            m_userProp[id] = num.ToString();
    }
}
public class WashConf
{
    public int Coins;
    public int Cash;
    public int Chips;

    public WashConf(JsonData washConf)
    {
        Coins = (int)washConf["Coins"];
        Cash = (int)washConf["Cash"];
        Chips = (int)washConf["Chips"];
    }
}
public class WashCardInfo
{
    public string Skill;
    public int Cash;
    public int Coins;
    public JsonData Props;
    public JsonData LimitProps;
    public string LimitDate;

    /// <summary>
    /// A missing LimitProps gives null and a missing LimitDate gives "0", so readers must handle
    /// both.
    /// </summary>
    public WashCardInfo(JsonData washCardInfo)
    {
        Skill = washCardInfo["Skill"].ToString();
        Cash = (int)washCardInfo["Cash"];
        Coins = (int)washCardInfo["Coins"];
        Props = washCardInfo["Props"];
        if (washCardInfo.Contains("LimitProps"))
            LimitProps = washCardInfo["LimitProps"];
        else
            LimitProps = null;
        if (washCardInfo.Contains("LimitDate"))
            LimitDate = washCardInfo["LimitDate"].ToString();
        else
            LimitDate = "0";

    }
}
