/*
 * Shows one skill's name and an HTML description built from its full description plus any
 * DescExtra in a small grey paragraph.
 */
using UnityEngine;

public class Cooperationskill : MonoBehaviour
{
    public UILabel m_labSkillName;
    public SkillDiscrptionHtml m_labSkillContext;

    public void Init(SkillData skill)
    {
        string desc = "";
        desc += skill.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal);
        // The extra note is left-aligned when it stands alone, and right-aligned with a dash
        // prefix when it follows a main description.
        if (!string.IsNullOrEmpty(skill.DescExtra))
        {
            if (string.IsNullOrEmpty(desc))
            {
                desc += "<p/>" + "<p align=" + "\"left\"" + ">" + "<font size=\"18\" color=\"#aaaaaa\">" + skill.DescExtra + "</font></p>";
            }
            else
            {
                desc += "<p/>" + "<p align=" + "\"right\"" + ">" + "<font size=\"18\" color=\"#aaaaaa\">" + "— —" + " " + skill.DescExtra + "</font></p>";
            }
        }
        m_labSkillContext.CooperationPowerInit(desc);
        m_labSkillName.text = skill.Name;
    }
}
