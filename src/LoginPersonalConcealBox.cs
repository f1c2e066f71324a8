/*
 * A consent box that swaps its main panel for an agreement viewer and back. On confirm it accepts
 * the box and starts the SDK and passport login setup.
 */
using UnityEngine;

public class LoginPersonalConcealBox : UIMessageBox
{
    public GameObject m_pobjAgreementView_new;
    public GameObject m_pobjMain;

    public void OnOpenAgreement()
    {
        // The viewer gets key 1 here and key 2 in OnPrivacyClause; otherwise both buttons act
        // alike.
        string mResourceUrl = "1";
        m_pobjMain.SetActive(false);
        m_pobjAgreementView_new.SetActive(true);
        m_pobjAgreementView_new.GetComponent<AgreementMessagebox>().Init(mResourceUrl);
    }
    public void OnPrivacyClause()
    {
        string mResourceUrl = "2";
        m_pobjMain.SetActive(false);
        m_pobjAgreementView_new.SetActive(true);
        m_pobjAgreementView_new.GetComponent<AgreementMessagebox>().Init(mResourceUrl);
    }
    public void OnClickCloseAgreen()
    {
        m_pobjAgreementView_new.SetActive(false);
        m_pobjMain.SetActive(true);
    }
    public void OnClickConfirm()
    {
        // Confirm runs first, then the SDK is initialized, and only then does the passport server
        // receive the client's login settings.
        base.Confirm();
        PluginConnect.Instance.initSDK();
        PP.PassportServer.Init(GameClient.Instance.m_strPassPortLoginURL, GameClient.Instance.UDID, GameClient.Instance.m_strClientType, GameClient.Instance.m_strReleaseChannel, GameClient.Instance.m_strGameName, GameClient.Instance.m_strLocale);

    }
    public void OnClickClose()
    {
        base.Cancel();
    }

}
