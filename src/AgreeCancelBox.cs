/*
 * Shows a message box whose label text comes from a string ID, optionally formatted, and reports
 * the user's choice to the inherited callback after destroying the box: 0 for cancel, 1 for
 * confirm.
 */
using UnityEngine;
using LitJson;

public class AgreeCancelBox : UIMessageBox
{
    public GameObject info;
    public StringIDLabel m_pobjLabel;

    // Callback codes: 0 for cancel, 1 for confirm.
    public enum BoxStatus
    {
        cancel,
        sure
    }
    
    /// <summary>
    /// Must run before Format, because it fetches the label component that Format uses.
    /// </summary>
    public void Init(string strInfo_id)
    {
        m_pobjLabel = info.GetComponent<StringIDLabel>();
		m_pobjLabel.stringID = strInfo_id;
    }
    
    public void Format(params string[] paramList)
    {
        m_pobjLabel.Format(paramList);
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

    
}
