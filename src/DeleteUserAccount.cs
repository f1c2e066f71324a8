/*
 * Runs the account deletion dialog, showing one of two input panels depending on whether the
 * client authenticates through Huawei. On other platforms, deletion uses the ID text the user
 * types. The Huawei path logs in to Huawei first and then deletes with a code built from the D, L,
 * E and T buttons, which CheckLength trims to its last six letters. When the returnCode is "0",
 * both paths close the dialog, log out and show a success box; the Huawei path also deletes the
 * stored passport data.
 */
using System;
using PP;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;


public class DeleteUserAccount : UIMessageBox
{
    public UIInput m_objIDCard;
    public GameObject m_HUAWEI;
    public GameObject m_OTHER;

    string m_HUAWEI_verifyCode = "";

    public void Init()
    {

        // Exactly one of the two panels is active, chosen by the auth platform.
        m_HUAWEI.gameObject.SetActive(GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_HUAWEI);
        m_OTHER.gameObject.SetActive(GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.ANDROID_HUAWEI);


        
    }


    void OnClickDelectAccount()
    {
        string strHardware = m_objIDCard.text;

        // An empty ID shows a tip and sends nothing.
        if(string.IsNullOrEmpty(strHardware))
        {
            PassportServer.ShowPassportError("LoginDeleteAccountTips", null);
            return;
        }

        PassportAccount.UserDeleteAccount(m_objIDCard.text, (CallbackData callback) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!callback.Success)
            {
                return;
            }
            // Success needs both a successful callback and a returnCode of "0"; any other result
            // returns without closing the dialog.
            if (callback.data.Contains("returnCode") && callback.ReturnCode == "0")
            {
                Cancel();
                GameClient.Instance.Logout();
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium,
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("LoginDeleteAccountSucess", "dialog_sclose");
                });
                 
            }
        });//end UserDeleteAccount callback

    }

    void OnClickDelectAccountHuawei()
    {
        
        {
            UISystem.Instance.StartLoading(gameObject);
            PassportAccount.LoginHuaWei((CallbackData callback) =>
            {
                
                // The delete request runs inside the Huawei login callback and sends the code as
                // collected so far.
                PassportAccount.UserDeleteAccountHUAWE(m_HUAWEI_verifyCode, (CallbackData cb) =>
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    if (!cb.Success)
                    {
                        return;
                    }
                    if (cb.data.Contains("returnCode") && cb.ReturnCode == "0")
                    {
                        Cancel();
                        UserPassportData.deletePassPort();
                        GameClient.Instance.Logout();
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium,
                        (UIMessageBox layer) =>
                        {
                            layer.GetComponent<AlphaBox>().Init("LoginDeleteAccountSucess", "dialog_sclose");
                        });
                        
                    }
                });// end UserDeleteAccountHUAWE callback
            },null, PassportServer.UDID_FOR_PP);
        }
    }

    public void ClickD()
    {
        m_HUAWEI_verifyCode += "D";
        CheckLength();
    }
    public void ClickL()
    {
        m_HUAWEI_verifyCode += "L";
        CheckLength();
    }
    public void ClickE()
    {
        m_HUAWEI_verifyCode += "E";
        CheckLength();
    }
    public void ClickT()
    {
        m_HUAWEI_verifyCode += "T";
        CheckLength();
    }

    public void CheckLength()
    {
        // Keeps only the last six letters. For example, after "DELETE", pressing D gives
        // "DELETED", seven letters, and the loop copies indexes 1 to 6, leaving "ELETED".
        if(m_HUAWEI_verifyCode.Length > 6)
        {

            string strTemp = m_HUAWEI_verifyCode;
            m_HUAWEI_verifyCode = "";
            for (int i = strTemp.Length - 6; i < strTemp.Length; i++)
            {

                m_HUAWEI_verifyCode += strTemp[i];
            }
            
        }
        Debug.Log("======> CheckLength m_HUAWEI_verifyCode : " + m_HUAWEI_verifyCode);

    }
    void CloseSelf()
    {
        Cancel();
    }
}
