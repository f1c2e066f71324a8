/*
 * A two-button confirm box: each button destroys the box, then passes 0 for cancel or 1 for
 * confirm to the inherited callback if one is set.
 */
using UnityEngine;
using DG.Tweening;


public class CrystalAbyssGiveUp_MsgBox : UIMessageBox
{
    public UILabel m_Label;

    public void Init(string str)
    {

    }

    void OnCancelButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if(m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }
    }

    void OnSureButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if(m_pfunCallback != null)
        {
            m_pfunCallback(1);
        }
    }
}
