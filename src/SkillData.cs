/*
 * Wraps one skill's JSON record and reads its fields on demand. It also splits the description
 * into segments, each tied to this skill or to another skill named inside the segment, and builds
 * a rich-text description where each segment's colour shows whether its skill is enabled in a
 * given season. Season ids and segments are parsed lazily once and shared by IsEnableInSeason,
 * GetFullDesc and the entry description methods. Linked skills are looked up through
 * SkillDataBase, so that catalogue should be loaded first.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// 技能数据
public class SkillData
{
    /// <summary>
    /// One description segment. spellId stays null for a segment without "::". spell falls back to
    /// the owning skill when there is no id or the id is not found.
    /// </summary>
    public class Component
    {
        public string spellId;
        public SkillData spell;
        public string descSpan;
    }

    /// <summary>
    /// Guards the lazy parse; New_GetEntryDesc resets it to force a different parse.
    /// </summary>
    protected bool seasonSpecificParsed = false;
    protected int[] seasons = null;
    protected Component[] components = null;
    /// <summary>
    /// Set on this instance while a linked segment's skill is being checked, so a chain of skills
    /// that refers back to this one stops instead of recursing forever.
    /// </summary>
    private bool checkingSeason = false;

    // 基本属性
    public string SkillId
    {
        get { return m_pobjData[@"SkillId"].ToString(); }
    }

    public string Name
    {
        get { return m_pobjData[@"Name"].ToString(); }
    }

    /// <summary>
    /// Like the other numeric getters, this parses on every read and throws FormatException when
    /// the field is not an integer string.
    /// </summary>
    public int Type
    {
        get { return int.Parse(m_pobjData[@"Type"].ToString()); }
    }

    public int LanchType
    {
        get { return int.Parse(m_pobjData[@"LanchType"].ToString()); }
    }

    public int LanchCondition
    {
        get { return int.Parse(m_pobjData[@"LanchCondition"].ToString()); }
    }

    public int LanchConditionValue
    {
        get { return int.Parse(m_pobjData[@"LanchConditionValue"].ToString()); }
    }

    public int AffectType
    {
        get { return int.Parse(m_pobjData[@"AffectType"].ToString()); }
    }

    public int AffectValue
    {
        get { return int.Parse(m_pobjData[@"AffectValue"].ToString()); }
    }

    public int AffectValue2
    {
        get { return int.Parse(m_pobjData["AffectValue2"].ToString()); }
    }

    public int SkillCategory
    {
        get { return int.Parse(m_pobjData[@"SkillCategory"].ToString()); }
    }

    // 技能描述
    public string SimpleDesc
    {
        get { return m_pobjData["Desc"].ToString(); }
    }

    // NEW新技能描述
    public string DescNew
    {
        // Returns an empty string when the field is absent, so callers can split it without a null
        // check.
        get
        {
            if (!m_pobjData.Contains("DESCRIBE_NEW"))
            {
                return "";
            }
            return m_pobjData["DESCRIBE_NEW"].ToString();
        }
    }

    // 卡牌额外技能描述
    public string DescExtra
    {
        get
        {
            if (!m_pobjData.Contains("DESCRIBE_EXTRA"))
            {
                return "";
            }
            return m_pobjData["DESCRIBE_EXTRA"].ToString();
        }
    }

    //特殊描述
    public string DescSeason
    {
        get
        {
            if (!m_pobjData.Contains("DescSeason"))
            {
                return "";
            }
            return m_pobjData["DescSeason"].ToString();
        }
    }

    /// <summary>
    /// Season ids and segments are parsed together, so both reflect the same record.
    /// </summary>
    protected void parseSeasonSpecific()
    {
        if (seasonSpecificParsed)
        {
            return;
        }
        seasonSpecificParsed = true;

        parseSeasonIds();
        parseSeasonDesc();
    }

    protected void parseSeasonIds()
    {
        if (!m_pobjData.Contains("Season"))
        {
            return;
        }
        // Entries that are not integers are skipped: "1,x,3" gives [1, 3]. Without a Season field,
        // seasons stays null, so the skill is enabled in no season.
        string[] ss = m_pobjData["Season"].ToString().Split(',');
        List<int> ids = new List<int>();
        foreach (var item in ss)
        {
            int season;
            if (int.TryParse(item, out season))
            {
                ids.Add(season);
            }
        }
        this.seasons = ids.ToArray();
    }

    /// <summary>
    /// DescSeason, when present, replaces DescNew as the source text.
    /// </summary>
    protected void parseSeasonDesc()
    {
        List<Component> components = new List<Component>();

        string desc = this.DescNew;
        if (m_pobjData.Contains("DescSeason"))
        {
            desc = m_pobjData["DescSeason"].ToString();
        }
        // Segments are separated by "&&", and blank ones are dropped. For example, "101::A && B"
        // gives two segments: A linked to skill 101, and B belonging to this skill.
        foreach (var item in desc.Split(new string[] { "&&" }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            var descItem = item.Trim();
            if (string.IsNullOrEmpty(descItem))
            {
                continue;
            }

            // Only the first two pieces are used: "101::x::y" gives id "101" and text "x".
            string[] ss = descItem.Split(new string[] { "::" }, System.StringSplitOptions.RemoveEmptyEntries);
            var component = new Component() { spell = this, descSpan = descItem };
            if (ss.Length >= 2)
            {
                component.spellId = ss[0].Trim();
                component.descSpan = ss[1].Trim();
                SkillData spell = Singleton<SkillDataBase>.Instance.GetSkillData(component.spellId);
                if (spell != null)
                {
                    component.spell = spell;
                }
            }
            components.Add(component);
        }

        this.components = components.ToArray();
    }

    /// <summary>
    /// Triggers the lazy parse; null when the record has no Season field.
    /// </summary>
    public int[] Seasons
    {
        get
        {
            parseSeasonSpecific();
            return seasons;
        }
    }

    protected bool isSeasonFieldContains(int season)
    {
        if (seasons == null)
        {
            return false;
        }
        foreach (var item in seasons)
        {
            if (item == season)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A plain single-segment description uses this skill's own season list; otherwise it is
    /// enabled if any segment's skill is. A segment reached again while its check is still
    /// running counts as disabled.
    /// </summary>
    public bool IsEnableInSeason(int season)
    {
        // With no segments at all, the loop below never runs and the result is false.
        parseSeasonSpecific();

        // A single segment with no link is checked against this skill's own list, with no
        // recursion.
        if (components.Length == 1 && components[0].spell == this)
        {
            return isSeasonFieldContains(season);
        }

        foreach (var component in components)
        {
            bool enable = false;
            if (component.spell == this)
            {
                enable = isSeasonFieldContains(season);
            }
            else if (!checkingSeason)
            {
                // The flag on this instance suppresses nested checks of other segments until this
                // call returns. The finally block clears it even if the nested check throws.
                checkingSeason = true;
                try
                {
                    enable = component.spell.IsEnableInSeason(season);
                }
                finally
                {
                    checkingSeason = false;
                }
            }

            if (enable)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// specialMode applies only when a specific season above zero is given. Otherwise the common
    /// format uses seasonSpecific, or seasonGlobal when seasonSpecific is 0.
    /// </summary>
    public string GetFullDesc(int seasonGlobal, int seasonSpecific = 0, bool specialMode = false)
    {
        parseSeasonSpecific();

        if (specialMode)
        {
            if (seasonSpecific > 0)
            {
                return getFullDescSpecial(seasonSpecific);
            }
        }

        return getFullDescCommon(seasonSpecific == 0 ? seasonGlobal : seasonSpecific);
    }

    /// <summary>
    /// Forces a reparse from the entry description, then clears the parsed flag again so the next
    /// parse rebuilds the components from the season description.
    /// </summary>
    public string New_GetEntryDesc(int seasonGlobal, bool isDetails)
    {
        seasonSpecificParsed = false;
        New_EntryParseSeasonSpecific(isDetails);
        string entryDesc = getFullDescCommon(seasonGlobal);
        seasonSpecificParsed = false;
        return entryDesc;
    }

    protected void New_EntryParseSeasonSpecific(bool isDetails)
    {
        if (seasonSpecificParsed)
        {
            return;
        }
        seasonSpecificParsed = true;

        parseSeasonIds();
        New_parseEntryDesc(isDetails);
    }

    protected void New_parseEntryDesc(bool isDatails)
    {
        List<Component> components = new List<Component>();

        // The entry view uses the plain Desc text. The details view uses DescSeason, or a single
        // space that trims away and so leaves no segments.
        string desc = this.SimpleDesc;
        if (isDatails)
        {
            desc = " ";
            if (m_pobjData.Contains("DescSeason"))
            {
                desc = m_pobjData["DescSeason"].ToString();
            }
        }
        foreach (var item in desc.Split(new string[] { "&&" }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            var descItem = item.Trim();
            if (string.IsNullOrEmpty(descItem))
            {
                continue;
            }

            string[] ss = descItem.Split(new string[] { "::" }, System.StringSplitOptions.RemoveEmptyEntries);
            var component = new Component() { spell = this, descSpan = descItem };
            if (ss.Length >= 2)
            {
                component.spellId = ss[0].Trim();
                component.descSpan = ss[1].Trim();
                SkillData spell = Singleton<SkillDataBase>.Instance.GetSkillData(component.spellId);
                if (spell != null)
                {
                    component.spell = spell;
                }
            }
            components.Add(component);
        }

        this.components = components.ToArray();
    }

    /// <summary>
    /// Colour rule per segment. If its skill is enabled in the given non-zero season, it is
    /// highlighted. Otherwise, if the skill is enabled in season 0, it is white. Otherwise it is
    /// grey. Segments are joined with &lt;br&gt;, and no trailing break is added.
    /// </summary>
    protected string getFullDescCommon(int season)
    {
        string descTag = "";
        for (int i = 0; i < this.components.Length; i++)
        {
            Component item = this.components[i];

            string color = "#5a5a5a";
            if (item.spell.IsEnableInSeason(season) && season != 0)
            {
                color = "#6fdfff";
            }
            else if (item.spell.IsEnableInSeason(0))
            {
                color = "#ffffff";
            }

            // The segment text is appended as it is.
            descTag += "<font color=\"" + color + "\">" + item.descSpan + "</font>";

            if (i < this.components.Length - 1)
            {
                descTag += "<br>";
            }
        }
        return descTag;
    }

    /// <summary>
    /// Segments enabled in the season share one colour, white when the season is 0. Disabled
    /// segments turn grey, and their &lt;a href= links become &lt;i href= tags, so they no longer
    /// read as links.
    /// </summary>
    protected string getFullDescSpecial(int season)
    {
        string color = "#6fdfff";
        if (season == 0)
        {
            color = "#ffffff";
        }
        string descTag = "";
        for (int i = 0; i < this.components.Length; i++)
        {
            var item = this.components[i];
            string color2 = color;
            string descSpan = item.descSpan;

            if (!item.spell.IsEnableInSeason(season))
            {
                color2 = "#5a5a5a";
                descSpan = descSpan.Replace("<a href=", "<i href=").Replace("</a>", "</i>");
            }

            // The assembled text is passed to string.Format as the format string, so braces inside
            // a segment are treated as format items.
            descTag += string.Format("<font color=\"" + color2 + "\">" + descSpan + "</font>");

            if (i < this.components.Length - 1)
            {
                descTag += "<br>";
            }
        }
        return descTag;
    }

    public int RacePacketRoll
    {
        get { return int.Parse(m_pobjData["RacePacketRoll"].ToString()); }
    }

    /// <summary>
    /// Keeps the JSON node as given; every getter reads from it lazily.
    /// </summary>
    public SkillData(JsonData data)
    {
        m_pobjData = data;
    }
    private JsonData m_pobjData;
}
