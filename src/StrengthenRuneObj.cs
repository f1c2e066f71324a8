/*
 * Fills the rune strengthen panel from a rune id and the experience and level values before and
 * after strengthening. Init finds the player's rune record and reads its rune table entry. It then
 * writes the gained experience, the two level labels, the skill tied to each level, and the
 * experience bar for the new level. setRuneSkill only copies two skill names into the skill
 * labels.
 */
using UnityEngine;

/// <summary>
/// 符石强化界面显示数据等一些数据显示
/// </summary>
public class StrengthenRuneObj : MonoBehaviour
{
    public UILabel m_labelExp;

    public UILabel m_labelLevel1;

    public UILabel m_labelLevel2;

    public StringIDLabel m_labelSkill1;

    public StringIDLabel m_labelSkill2;

    public UISprite m_uisprExpRed;                      //经验条
    
    public UISprite m_uisprExpBack;

    public UILabel m_labeExpNum;                        //经验数值

    public UILabel m_uilabLevel1;

    public UILabel m_uilabLevel2;

    /// <summary>
    /// UserRuneInfo通过id获取
    /// </summary>
    /// <param name="id"></param>
    /// <param name="exp"></param>
    /// <param name="preExp"></param>
    /// <param name="level1"></param>
    /// <param name="level2"></param>
    public void Init(string id, int exp,int preExp,int level1,int level2)
    {
        // The rune is looked up in Runes first. CardGroup is consulted only when Runes is null,
        // not when Runes lacks the id.
        UserRuneInfo runeInfo = null;
        //判断是否已佩戴的符石
        if (!string.IsNullOrEmpty(id) && UserData.Instance.Runes != null)
        {
            runeInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
        }
        else if (!string.IsNullOrEmpty(id) && UserData.Instance.CardGroup != null)
        {
            runeInfo = UserData.Instance.CardGroup.GetUserRuneInfo(id);
        }

        if(runeInfo == null)
        {
            // An empty id or an unknown rune leaves every label unchanged.
            return;
        }
        // rd supplies the per-level skills and the experience thresholds used below.
        RuneData rd = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfo.RuneId);
        //当前增加的经验
        m_labelExp.text = (exp - preExp).ToString();
        //当前等级
        m_labelLevel1.text = "LV" + level1.ToString();
        m_labelLevel2.text = "LV" + level2.ToString();
        if(m_uilabLevel1 != null)
        {
            // The optional third level label shows the level after strengthening, level2.
            m_uilabLevel1.text = "LV" + level2.ToString();
        }

        // level1 maps 0..3 to LockSkill1..LockSkill4 and level2 maps 0..4 to
        // LockSkill1..LockSkill5. Any other level, or an empty entry for that level, leaves the
        // string empty.
        string strSkill1 = "";
        string strSkill2 = "";
        if (level1 == 0 && !string.IsNullOrEmpty(rd.LockSkill1))
        {
            strSkill1 = rd.LockSkill1;
        }
        else if (level1 == 1 && !string.IsNullOrEmpty(rd.LockSkill2))
        {
            strSkill1 = rd.LockSkill2;
        }
        else if (level1 == 2 && !string.IsNullOrEmpty(rd.LockSkill3))
        {
            strSkill1 = rd.LockSkill3;
        }
        else if (level1 == 3 && !string.IsNullOrEmpty(rd.LockSkill4))
        {
            strSkill1 = rd.LockSkill4;
        }

        if (level2 == 0 && !string.IsNullOrEmpty(rd.LockSkill1))
        {
            strSkill2 = rd.LockSkill1;
        }
        else if (level2 == 1 && !string.IsNullOrEmpty(rd.LockSkill2))
        {
            strSkill2 = rd.LockSkill2;
        }
        else if (level2 == 2 && !string.IsNullOrEmpty(rd.LockSkill3))
        {
            strSkill2 = rd.LockSkill3;
        }
        else if (level2 == 3 && !string.IsNullOrEmpty(rd.LockSkill4))
        {
            strSkill2 = rd.LockSkill4;
        }
        else if (level2 == 4 && !string.IsNullOrEmpty(rd.LockSkill5))
        {
            strSkill2 = rd.LockSkill5;
        }

        // When the levels differ and both skills are found, the old and new skill names are shown.
        // Otherwise the first skill is shown in both labels. If strSkill1 is empty, the skill
        // labels keep what they showed before.
        if (level1 != level2 && !string.IsNullOrEmpty(strSkill1) && !string.IsNullOrEmpty(strSkill2))
        {
            var skill1 = Singleton<SkillDataBase>.Instance.GetSkillData(strSkill1);
            var skill2 = Singleton<SkillDataBase>.Instance.GetSkillData(strSkill2);
            setRuneSkill(skill1.Name,skill2.Name);
        }
        else if(!string.IsNullOrEmpty(strSkill1))
        {
            var skill1 = Singleton<SkillDataBase>.Instance.GetSkillData(strSkill1);
            setRuneSkill(skill1.Name, skill1.Name);
        }

        int nLevel2 = level2;
        // At or above RuneData.MaxLevel the bar is full and the number reads max, so
        // ExpArray[level2 + 1] is only read below the cap.
        if (nLevel2 >= RuneData.MaxLevel)
        {
            if (m_uisprExpRed != null)
                m_uisprExpRed.fillAmount = 1;
            if(m_labeExpNum != null)
                m_labeExpNum.text = "max";
        }
        else
        {
            //经验条
            if (m_uisprExpRed != null)
            {
                // Progress is exp beyond ExpArray[level2] over the width of the
                // ExpArray[level2]..ExpArray[level2+1] step, as the strengthen window shows it. For
                // example, ExpArray {0,100,300}, level2 1 and exp 150 give (150-100)/(300-100) = 0.25.
                float fAmount = (exp - rd.ExpArray[level2]) * 1.0f / (rd.ExpArray[nLevel2 + 1] - rd.ExpArray[nLevel2]);
                m_uisprExpRed.fillAmount = fAmount;
            }
                
            //经验 num
            if (m_labeExpNum != null)
            {
                // Shows the bar's numbers as text: with ExpArray {0,100,300}, level2 1 and exp 150
                // it reads 50/200.
                m_labeExpNum.text = (exp - rd.ExpArray[level2]).ToString() + "/" + (rd.ExpArray[nLevel2 + 1] - rd.ExpArray[nLevel2]).ToString();
            }
        }
    }

    /// <summary>
    /// 设置等级提升新技能提示
    /// </summary>
    /// <param name="skill1"></param>
    /// <param name="skill2"></param>
    private void setRuneSkill(string skill1,string skill2)
    {
        m_labelSkill1.text = skill1;
        m_labelSkill2.text = skill2;
    }
}
