/*
 * Text-entry message box. It reports through a two-argument callback after destroying itself: 0 on
 * cancel, 2 when confirmed with empty input, and 1 with the typed text otherwise.
 */
using UnityEngine;
public class GiftCodeInputBox : UIMessageBox
{
    public delegate void MessageBoxCallback2(int ret,string txt);
    protected MessageBoxCallback2 m_pfunCallback2;
    public UIInput m_input;


    public GameObject info;
    public StringIDLabel m_pobjLabel;
    public void Init(string strInfo_id)
    {
        // Init takes the label from info, so Format writes to that label only after Init has run
        // or the field has been set directly.
        m_pobjLabel = info.GetComponent<StringIDLabel>();
        m_pobjLabel.stringID = strInfo_id;
    }
    public void Format(string[] paramList)
    {
        m_pobjLabel.Format(paramList);
    }
    #region 添加回调
    public void SetCallback2(MessageBoxCallback2 cb)
    {
        m_pfunCallback2 = cb;
    }
    #endregion

    #region
    private void OnCancelButton()
    {
        // The box is destroyed before the callback runs, and the callback is optional.
        UISystem.Instance.DestroyMessageBox(gameObject,null);
        if (m_pfunCallback2 != null)
        {
            m_pfunCallback2(0,"");
        }
    }
    private void OnSureButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject, null);
        if (string.IsNullOrEmpty( m_input.text ))
        {
            if (m_pfunCallback2 != null)
            {
                m_pfunCallback2(2, "");
            }
            
        }
        else
        {
            if (m_pfunCallback2 != null)
            {
                m_pfunCallback2(1, m_input.text);
            }
        }
    }

    #endregion
}
