/*
 * A two-button box with a string-ID label and optional format arguments. After the box is
 * destroyed, cancel reports 0 and recharge reports 1 to the inherited callback.
 */
using UnityEngine;

public class CancelRechargeBox : UIMessageBox
{
    public StringIDLabel m_pobjLabel;

    public void Init(string stringID, string[] paramList)
    {
        m_pobjLabel.stringID = stringID;
        if (paramList != null)
        {
            m_pobjLabel.Format(paramList);
        }
    }

    public void Init(string stringID)
    {
        Init(stringID, null);
    }

    void OnCancelButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
            m_pfunCallback(0);
    }

    void OnClickReChargeButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        // Recharge is code 1 here, not 2 as in the three-button recharge box.
        if (m_pfunCallback != null)
            m_pfunCallback(1);
    }
}
