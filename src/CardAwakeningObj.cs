/*
 * Fills four labels with the old and new awakening level and skill text passed to Init, each
 * string as given.
 */
using UnityEngine;

public class CardAwakeningObj : MonoBehaviour
{
    public UILabel m_labelOldLevel;
    public UILabel m_labelNewLevel;
    public UILabel m_labelOldSkill;
    public UILabel m_labelNewSkill;

    //===============================================
    // 初始化界面数据
    public void Init(string OldSkill, string NewSkill, string OldLevel, string NewLevel)
    {
        m_labelOldLevel.text = OldLevel;
        m_labelNewLevel.text = NewLevel;
        m_labelOldSkill.text = OldSkill;
        m_labelNewSkill.text = NewSkill;
    }

}
