/*
 * Shows a card's attack and HP before and after an upgrade, adding the increments to the old
 * values.
 */
using UnityEngine;
using GameDefine;

public class SoulSwornResuli : MonoBehaviour
{
    //属性文本框
    public UILabel m_labelAtkFormer;
   
    public UILabel m_labelAtkPresent;
   
    public UILabel m_labelHpFormer;
    
    public UILabel m_labelHpPresent;
 
    /// <summary>
    /// For example AtkOld 100 and AddAtk 20 show 100 and 120.
    /// </summary>
    public void Init(int AddAtk,int AddHp,int AtkOld,int HpOld)
    {
        m_labelAtkFormer.text = AtkOld.ToString();
        m_labelHpFormer.text = HpOld.ToString();
        m_labelAtkPresent.text = (AtkOld + AddAtk).ToString();
        m_labelHpPresent.text = (HpOld + AddHp).ToString();

    }

	
}
