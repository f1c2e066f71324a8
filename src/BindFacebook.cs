/*
 * Sets up a window for binding the account to a social platform. On load it picks the bind type
 * from the client language, fills the name field from the user info when that info exists, and
 * reads whether the type is already bound. The OK handler routes by language, and a helper adds or
 * removes the bind type in the passport data.
 */
using UnityEngine;

public class BindFacebook : UIWindow
{
    private string m_strBindType = "facebook";

    private bool m_bIsBind;

    public UIInput m_objName;

    public UIInput m_objPwd;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The bind type defaults to "facebook" and becomes "vk" only for "ru". It must be set
        // before isBindType is queried below.
        if (GameClient.Instance.m_strLanguage == "ru")
            m_strBindType = "vk";
        if (UserData.Instance.Info != null)
        {
            m_objName.text = UserData.Instance.Info.UserName;
        }
        m_bIsBind = UserPassportData.isBindType(m_strBindType);
    }


    private void OnClickCancel()
    {
        UISystem.Instance.Backward(base.gameObject);
    }

    private void OnClickOK()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            OnClickOK_facebook();
        }
        else if (GameClient.Instance.m_strLanguage == "ru")
        {
            OnClickOK_vk();
        }
    }

    private void OnClickOK_facebook()
    {
        string password = m_objPwd.text;
    }

    private void OnClickOK_vk()
    {
        string password = m_objPwd.text;
    }

    /// <summary>
    /// Adds m_strBindType to the passport login types when isBind is true and removes it otherwise,
    /// so it acts on whichever type OnLoad chose.
    /// </summary>
    private void chgPassportPlayerPrefs(bool isBind)
    {
        if (isBind)
        {
            UserPassportData.addLoginType(m_strBindType);
        }
        else
        {
            UserPassportData.delLoginType(m_strBindType);
        }
    }
}
