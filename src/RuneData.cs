/*
 * Wraps one rune's JSON node, parsing its experience table once and reading other fields on each
 * access. GetSkill maps a level to one of five skill IDs and looks it up in SkillDataBase, and
 * Condition builds a localized description from that skill. ComparerByStar orders runes by star,
 * then by Property, then by ID.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class RuneData
{
    public static int MaxLevel = 4;
    public readonly static int[] m_zn32RuneBaseChg = {10, 12, 20, 30, 40 };

    private JsonData m_pobjData;
    /// <summary>
    /// Null when the data has no ExpArray or an empty one.
    /// </summary>
    private int[] m_zn32ExpArray = null;

    public RuneData(JsonData data)
    {
        m_pobjData = data;
        if(m_pobjData.Contains("ExpArray") && m_pobjData["ExpArray"].Count > 0)
        {
            m_zn32ExpArray = new int[m_pobjData["ExpArray"].Count];
            for (int i=0; i<m_pobjData["ExpArray"].Count; i++)
            {
                m_zn32ExpArray[i] = int.Parse(m_pobjData["ExpArray"][i].ToString());
            }
        }
    }
    public String RuneId{ get { return m_pobjData["RuneId"].ToString(); } }

    public String RuneName { get { return m_pobjData["RuneName"].ToString(); } }

    /// <summary>
    /// Star is read from the Color field.
    /// </summary>
    public int Star { get { return int.Parse(m_pobjData["Color"].ToString()); } }

    public String Property {get { return m_pobjData["Property"].ToString();}}

    public String LockSkill1 { get {
        return m_pobjData["LockSkill1"].ToString(); } }

    public String LockSkill2 { get {
        return m_pobjData["LockSkill2"].ToString(); } }

    public String LockSkill3 { get {
            return m_pobjData["LockSkill3"].ToString(); } }

    public String LockSkill4 {
        get {
            return m_pobjData["LockSkill4"].ToString();
        } }

    public String LockSkill5 {
        get
        {
            return m_pobjData["LockSkill5"].ToString();
        }
    }
    /// <summary>
    /// Levels 0 to 4 select LockSkill1 to LockSkill5; any other level leaves the ID empty before
    /// the lookup.
    /// </summary>
    public SkillData GetSkill(int level)
    {
        String lockSkill = "";

        switch (level)
        {
            case 0:
                lockSkill = LockSkill1;
                break;
            case 1:
                lockSkill = LockSkill2;
                break;
            case 2:
                lockSkill = LockSkill3;
                break;
            case 3:
                lockSkill = LockSkill4;
                break;
            case 4:
                lockSkill = LockSkill5;
                break;
        }
        return SkillDataBase.Instance.GetSkillData(lockSkill);
    }

    public int SkillTimes { get { return int.Parse(m_pobjData["SkillTimes"].ToString()); } }

    public String Condition(int level)
    {
        // The template is first looked up in the UI string table. Then $0, $1 and $2 are filled
        // with the condition text, the skill name (or "????" when no skill is found) and
        // SkillTimes.
        String cond = "$0时,发动$1(每局最多发动$2次)";
        String[] values = {m_pobjData["Condition"].ToString(), GetSkill(level) == null ? "????" : GetSkill(level).Name,
            this.SkillTimes.ToString()};
        return Common.FillString(LanguageSystem.Instance.IDTable.GetUIString(cond), values);
    }

    public int Price { get { return int.Parse(m_pobjData["Price"].ToString()); } }

    public int BaseExp { get { return int.Parse(m_pobjData["BaseExp"].ToString()); } }

    public String Fragment { get { return m_pobjData["Fragment"].ToString(); } }

    public int[] ExpArray { get { return m_zn32ExpArray; } }

    public class ComparerByStar : IComparer<RuneData>
    {
        public int Compare(RuneData x, RuneData y)
        {
            int xstar = x.Star - y.Star;
            int xp = int.Parse(x.Property) - int.Parse(y.Property);
            int xid = int.Parse(x.RuneId) - int.Parse(y.RuneId);
            // Weighted sum: the star difference dominates while the property and ID terms together
            // stay under 100000 in size. For example, stars 3 and 2 with equal property and IDs 10
            // and 1005 give 100000 - 995 = 99005, so x sorts after y.
            return xstar * 100000 + xp * 1000 + xid;

        }
    }
}
