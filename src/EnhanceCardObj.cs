/*
 * Fills a before/after panel for an enhancement. isAtk chooses between the attack-change and
 * HP-change text ids for the heading label. The old and new levels and values are written as
 * given, with the levels prefixed by "Lv.".
 */
using UnityEngine;

//强化缓动动画
public class EnhanceCardObj : MonoBehaviour
{

    public UILabel m_labelTips;
    public StringIDLabel m_labelAtkHPTips;
    public UILabel m_labelLevel1;      //level1
    public UILabel m_labelLevel2;
    public UILabel m_labelAttack1;     //攻击力1
    public UILabel m_labelAttack2;

    public void Init(bool isAtk, string LvOld, string LvNew, string numberOld, string numberNew)
    {
        if (isAtk)
        {
            m_labelAtkHPTips.stringID = "ui_strengthen_atkChange";
        }
        else
        {
            m_labelAtkHPTips.stringID = "ui_strengthen_hpChange";
        }

        m_labelLevel1.text = "Lv." + LvOld;
        m_labelLevel2.text = "Lv." + LvNew;
        m_labelAttack1.text = numberOld;
        m_labelAttack2.text = numberNew;
    }

    public void InitRune(string id, int exp, int level1, int level2)
    {

    }

    void clear()
    {
        this.m_labelTips.text = "";
        // Blanks every label, including the tips label, which Init never sets.
        this.m_labelAtkHPTips.text = "";
        this.m_labelLevel1.text = "";
        this.m_labelLevel2.text = "";
        this.m_labelAttack1.text = "";
        this.m_labelAttack2.text = "";
    }

}
