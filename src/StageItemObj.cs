/*
 * One row in a list of awakening stages: InitItem sets its label from an optional wash entry and
 * hides all three markers, which the Set methods then show or hide one at a time.
 */
using UnityEngine;

public class StageItemObj : MonoBehaviour
{
    public GameObject m_next;
    public GameObject m_select;
    public GameObject m_complete;
    public UILabel m_stageDescribe;
    public WashCardInfo m_washCardInfo;

    /// <summary>
    /// With no entry the label is the generic skill-wash text; otherwise it is the stage text for
    /// the given index followed by the entry's skill name.
    /// </summary>
    public void InitItem(WashCardInfo washCardInfo = null, int index = 0)
    {
        m_washCardInfo = washCardInfo;
        if (m_washCardInfo == null)
        {
            m_stageDescribe.text = LanguageSystem.Instance.IDTable.GetUIString("CardAwake_SkillWash");
        }
        else
        {
            SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(m_washCardInfo.Skill);
            m_stageDescribe.text = LanguageSystem.Instance.IDTable.GetUIString("CardAwake_AwakeStage_" + index) + skillData.Name;
        }
        m_next.SetActive(false);
        m_select.SetActive(false);
        m_complete.SetActive(false);
    }

    public void SetNext(bool state)
    {
        m_next.SetActive(state);
    }
    public void SetSelect(bool state)
    {
        m_select.SetActive(state);
    }
    public void SetComplete(bool state)
    {
        m_complete.SetActive(state);
    }
}
