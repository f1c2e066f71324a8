/*
 * Wraps the registration panel in a message box: Init starts the panel and OnReturn closes the
 * box.
 */
using UnityEngine;

using LitJson;


public class AccountRegister : UIMessageBox
{

    public GameObject m_pobjRegisterPanel;


    public void Init(bool isRegister)
    {
        m_pobjRegisterPanel.GetComponent<AccountRegisterPanel>().init();
    }

    private void OnReturn()
    {
        Cancel();
    }
}
