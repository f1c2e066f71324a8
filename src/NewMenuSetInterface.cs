/*
 * Menu window with three mutually exclusive tab buttons, plus handlers for help, cache clearing
 * and the agreement and privacy views. Each tab handler sets SelectedThis on exactly one of the
 * three Menu_buttons, and shows m_btnReturn only for the city tab. Start selects the system tab.
 * Both agreement handlers use m_pobjAgreementView and pass it clause "1" or "2".
 */
using UnityEngine;
using LitJson;


public class NewMenuSetInterface : UIWindow
{

    public Menu_buttons m_btnSystemStting;
    public Menu_buttons m_btnCityStting;
    public Menu_buttons m_btnBlockStting;
    public GameObject m_btnReturn;
    public GameObject m_btnUnlock;
    public JsonData kanbanUnlock;
    public GameObject m_pobjAgreementView;
    public string clause;

    protected override void OnLoad(UISystem.Navigation op)
    {

    }

    void Start()
    {
        OnSystemBtnClick();
    }

    void OnSystemBtnClick()
    {
        m_btnSystemStting.SelectedThis = true;
        m_btnCityStting.SelectedThis = false;
        m_btnBlockStting.SelectedThis = false;
        m_btnReturn.SetActive(false);
    }

    void OnCityBtnClick()
    {
        m_btnSystemStting.SelectedThis = false;
        m_btnCityStting.SelectedThis = true;
        m_btnBlockStting.SelectedThis = false;
        m_btnReturn.SetActive(true);
    }

    void OnBlockBtnClick()
    {

        m_btnSystemStting.SelectedThis = false;
        m_btnCityStting.SelectedThis = false;
        m_btnBlockStting.SelectedThis = true;
        m_btnReturn.SetActive(false);
    }

    void OnDetail()
    {
    }
    void OnCloseTap()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnClickHelp()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Help/Menu_Help");
    }

    /// <summary>
    /// 清除缓存
    /// </summary>
    void OnClickClearCache()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            delegate (UIMessageBox layer)
            {
                AgreeCancelBox message = layer.GetComponent<AgreeCancelBox>();
                message.Init("Menu_confrim_cache");
                message.SetCallback(delegate (int ret)
                {
                    // ret 0 means cancel. Any other answer wipes the asset cache and all
                    // PlayerPrefs, saves the empty prefs and logs the client out, so every locally
                    // stored preference is lost.
                    if (ret == 0)
                        return;
                    Caching.ClearCache();

                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    GameClient.Instance.Logout();
                });
            });
    }
    /// <summary>
    /// 点击授权协议
    /// </summary>
    public void OnOpenAgreement()
    {
        // clause is kept in the public field and selects which text AgreementMessagebox.Init
        // shows. The view is activated before Init is called.
        clause = "1";
        m_pobjAgreementView.SetActive(true);
        m_pobjAgreementView.GetComponent<AgreementMessagebox>().Init(clause);
    }
    /// <summary>
    /// 点击隐私条例
    /// </summary> 
    public void OnPrivacyClause()
    {
        clause = "2";
        m_pobjAgreementView.SetActive(true);
        m_pobjAgreementView.GetComponent<AgreementMessagebox>().Init(clause);
    }
}
