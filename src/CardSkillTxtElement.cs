/*
 * Fills one row of a card's skill list: the name and description text, an unlock-level note for
 * three special skill levels, and the row's height so a caller can stack rows.
 */
using UnityEngine;

public class CardSkillTxtElement : UnityEngine.MonoBehaviour
{
    public UILabel m_SkillName;
    public StringIDLabel m_SkillTxt;
    public StringIDLabel m_LockTxt5;

    /// <summary>
    /// 设置技能名称，和技能说明
    /// </summary>
    /// <param name="name">技能的名称</param>
    /// <param name="Txt">技能的说明流水号</param>
    public void SetSkill(string name, string Txt, bool isSuperClear)
    {
        m_SkillName.text = name;
        m_SkillTxt.text = Txt;

        // Yellow is applied but never reverted, so a row reused for an ordinary skill keeps the
        // yellow it was given earlier.
        if (isSuperClear)
        {
            m_SkillName.color = Color.yellow;
            m_SkillTxt.color = Color.yellow;
        }
    }

    /// <summary>
    /// 设置解锁等级状态
    /// </summary>
    /// <param name="level"></param>
    public void SetLockLevel(int level)
    {
        // The three CardData level constants map to unlock text 5, 10 and 15. Any other value
        // leaves the lock label as it was, neither shown nor hidden.
        if (level == CardData.m_cn32SkillLevel1)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format("5");
        }
        else if (level == CardData.m_cn32SkillLevel2)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format("10");
        }
        else if (level == CardData.m_cn32SkillLevel3)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format("15");
        }
    }
    /// <summary>
    /// 获取这个技能你的高度
    /// </summary>
    /// <returns></returns>
    public float GetHeight()
    {
        // Height of the bounds of all widgets under this row, measured in the parent's space.
        return NGUIMath.CalculateRelativeWidgetBounds(transform.parent, transform).size.y;
    }

}
