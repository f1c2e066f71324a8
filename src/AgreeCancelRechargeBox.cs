/*
 * A three-button message box: the label is set from a string ID with optional format arguments,
 * and each button destroys the box, then reports 0 for cancel, 1 for sure or 2 for recharge to the
 * inherited callback if one is set.
 */
using UnityEngine;

public class AgreeCancelRechargeBox : UIMessageBox
{
    public StringIDLabel m_pobjLabel;
    public UITexture m_pobjIcon;
	public GameObject m_pobjRebate;
    
    public enum BoxStatus
    {
        cancel,
        sure,
        recharge
    }

    public void Init(string stringID, params string[] paramList)
    {
        m_pobjLabel.stringID = stringID;
        if (paramList != null)
        {
            m_pobjLabel.Format(paramList);
        }
    }

    public void Init(string stringID)
    {
        // A null argument reaches the two-argument Init as a null array, so the Format call is
        // skipped.
        Init(stringID, null);
    }


    void OnCancelButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
            m_pfunCallback(0);
    }
    
    void OnSureButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
            m_pfunCallback(1);
    }

    void OnClickReChargeButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_pfunCallback != null)
            m_pfunCallback(2);
    }

    
}
