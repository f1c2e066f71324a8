/*
 * Runs the account management dialog with three tabs, register, find password and change password,
 * switching them by toggling panels, tab backgrounds and label colours. Each action checks the
 * typed fields in a fixed order, shows the first failure as a passport message, and otherwise
 * calls the matching PassportAccount method, clearing the loading state when its callback arrives.
 * Phone recovery has three steps: OnPhoneBind looks up the bound number, and OnSendMessage
 * requests a code and starts a 60-second resend countdown driven by Update. Then OnPhoneFind
 * checks the fields before CheckChangePwdPhone submits the code. The account used for recovery is
 * read from m_objAccount's label, which Init copies from the login panel.
 */
using UnityEngine;
using PP;

public class AccountManageMessagebox : UIMessageBox
{
    public UIButton m_pobjRegister;
    public UISprite m_pobjRegisterBG;
    public UIButton m_pobjFindPassword;
    public GameObject m_pobjFindPasswordBG;
    public UILabel m_labFindPasswordTxt;
    public UIButton m_pobjAlterPassword;
    public GameObject m_pobjAlterPasswordBG;
    public UILabel m_labAlterPasswordTxt;

    public GameObject m_pobjRegisterPanel;
    public GameObject m_pobjFindPanel;
    public GameObject m_pobjAlterPanel;

    public UIInput m_objAccount;
    public UIInput m_objAccount0;
    public UIInput m_objPassword1;
    public UIInput m_objPassword2;

    public UIInput m_objPasswordOld;

    public UIInput m_objPasswordfind;
    public UIInput m_objPasswordfind1;
    public UIInput m_objCodefind;

    public GameObject m_pobjPhoneFind;
    public GameObject m_objEmailFing;


    public GameObject m_pobjCountDown;
    public UIButton m_pobjGetPhoneMes;
    public UILabel m_pobjPhoneTips;
    public StringIDLabel m_pobjCountDownLabel;

    public LoginMainMessagebox m_pobjmainMessagebox;

    public GameObject m_labFindByEmail;


    /// <summary>
    /// Sprite names for the selected and unselected register tab background.
    /// </summary>
    private string select = "rect_lanseyeqian1";
    private string unselect = "rect_shenlanseyeqian1";
    /// <summary>
    /// Seconds to wait before another phone code can be requested.
    /// </summary>
    private int countTime = 60;

    /// <summary>
    /// Time.time at which the resend countdown ends; it is zero until a code is requested, so
    /// Update starts with the send button shown.
    /// </summary>
    private float messageTime;
    /// <summary>
    /// Defaults to the find-password panel; isRegister switches to the register panel and hides the
    /// find and change tabs, so only registration can be reached. The register panel's init runs in
    /// both cases, starting its server-list request, and the register tab button is hidden at the
    /// end.
    /// </summary>
    public void Init(bool isRegister = false)
    {
        // Prefills the recovery account from the login panel's account field.
        m_objAccount.label.text = m_pobjmainMessagebox.GetComponentInChildren<PwdLogin_Login>().m_objAccount.text;
        m_pobjRegisterPanel.gameObject.SetActive(false);
        m_pobjFindPanel.gameObject.SetActive(true);
        m_pobjAlterPanel.gameObject.SetActive(false);
        m_pobjRegisterBG.spriteName = unselect;
        m_pobjRegisterBG.depth = 1;
        m_pobjFindPasswordBG.gameObject.SetActive(false);
        m_pobjAlterPasswordBG.gameObject.SetActive(false);
        if (isRegister)
        {
            m_pobjRegisterPanel.gameObject.SetActive(true);
            m_pobjFindPanel.gameObject.SetActive(false);
            m_pobjAlterPanel.gameObject.SetActive(false);
            m_pobjRegisterBG.spriteName = select;
            m_pobjRegisterBG.depth = 3;
            m_pobjFindPassword.gameObject.SetActive(false);
            m_pobjAlterPassword.gameObject.SetActive(false);
        }
        m_pobjRegisterPanel.GetComponent<AccountLogin_Register>().init();

        m_pobjRegister.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (messageTime > Time.time)
        {
            // Both values are truncated before subtracting. Example: messageTime 160.0 and
            // Time.time 100.7 give 160 - 100 = 60, shown as 60 seconds; at 159.5 it shows 1.
            int lastTime = ((int)messageTime - (int)Time.time);
            m_pobjCountDownLabel.Format(new string[] { lastTime.ToString() });
        }
        else
        {
            // Runs every frame once the countdown is over, keeping the send button visible.
            m_pobjCountDown.gameObject.SetActive(false);
            m_pobjGetPhoneMes.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Checks, stopping at the first failure: account present and at least 4 characters, old
    /// password present with no length rule, new password present and at least 4, confirmation
    /// present and equal to the new password.
    /// </summary>
    private void OnClickAlterPwdOk()
    {
        string UserName = m_objAccount0.text;
        if (string.IsNullOrEmpty(UserName))
        {
            PP.PassportServer.ShowPassportError("passport_accountEmpty");
            return;
        }
        if (UserName.Length < 4)
        {
            PP.PassportServer.ShowPassportError("passport_nameLength");
            return;
        }

        string PwdOld = m_objPasswordOld.text;
        if (string.IsNullOrEmpty(PwdOld))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        string Pwd1 = m_objPassword1.text;
        if (string.IsNullOrEmpty(Pwd1))
        {
            PP.PassportServer.ShowPassportError("passport_newpassword");
            return;
        }
        if (Pwd1.Length < 4)
        {
            PP.PassportServer.ShowPassportError("passport_passwordLength");
            return;
        }
        string Pwd2 = m_objPassword2.text;
        if (string.IsNullOrEmpty(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_passwordagain");
            return;
        }
        if (!Pwd1.Equals(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_pwdNotSame");
            return;
        }

        UISystem.Instance.StartLoading(this.gameObject);
        PP.PassportAccount.ChangePwd(UserName, PwdOld, Pwd1, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!callback.Success)
            {
                // Known codes map to messages; AccountLocked reuses the 90401 account-missing
                // message, and any other failure ends silently.
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.CurrentlyInReview_60020).ToString())         //太短
                {
                    PP.PassportServer.ShowPassportError("UserNameLong1001");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.InvalidCharacter_60021).ToString())  //用户名格式错误
                {
                    PP.PassportServer.ShowPassportError("UserNameWrong1002");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.PasswordTooShort_60037).ToString())    //密码长度不够
                {
                    PP.PassportServer.ShowPassportError("UserPsdLong1004");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.PasswordFormatError_60038).ToString())    //密码格式错误
                {
                    PP.PassportServer.ShowPassportError("UserPsdLong60038");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.PlatformErrorAccount_90401).ToString())    //账户不存在
                {
                    PP.PassportServer.ShowPassportError("passport_90401");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.AccountLocked_90404).ToString())
                {
                    PP.PassportServer.ShowPassportError("passport_90401");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.WrongPassword_60133).ToString())    //密码错误
                {
                    PP.PassportServer.ShowPassportError("PsdError60133");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.USER_NAME_IS_EXISTS_OR_UUID_IS_USED_98001).ToString())
                {
                    PP.PassportServer.ShowPassportError("passport_98001");
                    return;
                }
                return;
            }

            // Success is also reported through ShowPassportError, with the success message key.
            PP.PassportServer.ShowPassportError("passport_ChgPasswordOK");
        }
        );
    }

    private void OnPhoneBind()
    {
        // For language "en" the phone flow is skipped and the email reset in OnClickOk is used
        // instead.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            OnClickOk();
            return;
        }
        string UserName = m_objAccount.label.text;
        Debug.LogWarning("username" + UserName);
        PP.PassportAccount.GetIsBindPhone(UserName, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!callback.Success)
            {
                return;
            }
            // returnMsg holds the bound phone number; an empty value or the text "null" means no
            // phone is bound, and "user not find" means the account does not exist.
            if (callback.data["returnMsg"].ToString() == "" || callback.data["returnMsg"].ToString() == "null")
            {
                PP.PassportServer.ShowPassportError("ui_NoBindingPhone");
                return;
            }
            string Phone = callback.data["returnMsg"].ToString();
            if (Phone == "user not find")
            {
                PP.PassportServer.ShowPassportError("passport_90401");
                return;
            }
            // With a bound phone, the tip shows the number and the phone panel replaces the email
            // panel and both tab buttons.
            m_pobjPhoneTips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("bind_email_phone_code_tip"), new string[] { Phone });
            m_pobjPhoneFind.gameObject.SetActive(true);
            m_objEmailFing.gameObject.SetActive(false);
            m_pobjAlterPassword.gameObject.SetActive(false);
            m_pobjFindPassword.gameObject.SetActive(false);
        }
        );
    }

    /// <summary>
    /// Only the confirmation is length-checked; requiring both passwords to be equal applies the
    /// 4-character minimum to the first as well. A missing code is checked last.
    /// </summary>
    private void OnPhoneFind()
    {
        string Pwd1 = m_objPasswordfind.text;
        string Pwd2 = m_objPasswordfind1.text;
        string Code = m_objCodefind.text;
        if (string.IsNullOrEmpty(Pwd1))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        if (string.IsNullOrEmpty(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        if (Pwd2.Length < 4)
        {
            PP.PassportServer.ShowPassportError("passport_passwordLength");
            return;
        }
        if (!Pwd1.Equals(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_pwdNotSame");
            return;
        }
        if (string.IsNullOrEmpty(Code))
        {
            PP.PassportServer.ShowPassportError("passport_90230");
            return;
        }

        CheckChangePwdPhone(Code);
    }

    /// <summary>
    /// Requests a phone code for the account and new password; unlike OnPhoneFind, it has no length
    /// or code check.
    /// </summary>
    private void OnSendMessage()
    {
        string UserName = m_objAccount.label.text;
        string Pwd1 = m_objPasswordfind.text;
        string Pwd2 = m_objPasswordfind1.text;
        string Code = m_objCodefind.text;
        if (string.IsNullOrEmpty(Pwd1))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        if (string.IsNullOrEmpty(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        if (!Pwd1.Equals(Pwd2))
        {
            PP.PassportServer.ShowPassportError("passport_pwdNotSame");
            return;
        }

        PP.PassportAccount.ChangePwdPhoneCode(UserName, Pwd1, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            callback.res = 0;
            if (!callback.Success)
            {
                PP.PassportServer.ShowPassportError("GetPhoneFail");
                return;
            }

            // The success message appears only when returnCode is the text "0", but the countdown
            // starts for any successful callback.
            if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null && callback.data["returnCode"].ToString() == "0")
            {
                PP.PassportServer.ShowPassportError("GetPhoneSuccess");
            }
            m_pobjCountDown.gameObject.SetActive(true);
            m_pobjGetPhoneMes.gameObject.SetActive(false);
            // Example: Time.time 100.0 sets messageTime to 160.0, which hides the send button for
            // 60 seconds.
            messageTime = Time.time + countTime;
        }
        );
    }

    private void CheckChangePwdPhone(string phonecode)
    {
        string UserName = m_objAccount.label.text;
        // The parameter is replaced with the code field's text, which is the same value
        // OnPhoneFind passes in.
        phonecode = m_objCodefind.text;

        UISystem.Instance.StartLoading(this.gameObject);
        PP.PassportAccount.CheckChangePwdPhoneCode(UserName, phonecode, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!callback.Success)
            {
                return;
            }
            // On success this box closes and a fresh login main window is created and initialised
            // at unit scale.
            PP.PassportServer.ShowPassportError("passport_ChgPasswordOK");
            Cancel();
            UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", delegate (UIWindow layer)
            {
                LoginMainMessagebox obj = layer as LoginMainMessagebox;
                obj.transform.localScale = Vector3.one;
                obj.init();
            }
            );
        }
        );
    }

    /// <summary>
    /// Requests a password reset by account name alone; success is reported with the FindPasswordOK
    /// message, and a failure ends silently.
    /// </summary>
    private void OnClickOk()
    {
        string UserName = m_objAccount.label.text;
        if (string.IsNullOrEmpty(UserName))
        {
            PP.PassportServer.ShowPassportError("passport_accountEmpty");
            return;
        }
        UISystem.Instance.StartLoading(this.gameObject);
        PP.PassportAccount.ForgetPwd(UserName, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!callback.Success)
            {
                return;
            }

            PP.PassportServer.ShowPassportError("passport_FindPasswordOK");
        }
        );
    }

    /// <summary>
    /// Shows the find-password panel and highlights its tab; the email option is shown only when
    /// isChsOverseas is set and is never hidden here.
    /// </summary>
    public void OnFindPassword()
    {
        m_pobjRegisterPanel.gameObject.SetActive(false);
        m_pobjFindPanel.gameObject.SetActive(true);
        m_pobjAlterPanel.gameObject.SetActive(false);
        m_pobjRegisterBG.spriteName = unselect;
        m_pobjRegisterBG.depth = 1;
        m_pobjFindPasswordBG.gameObject.SetActive(true);
        m_pobjAlterPasswordBG.gameObject.SetActive(false);
        m_labFindPasswordTxt.color = new Color(1, 1, 1, 1);
        // Grey colour for the unselected tab label; the selected tab label is white.
        m_labAlterPasswordTxt.color = new Color(0.4745098f, 0.5254902f, 0.5490196f, 1);
        if (GameClient.Instance.isChsOverseas)
        {
            m_labFindByEmail.gameObject.SetActive(true);
        }
    }
    public void OnAlterPassword()
    {
        m_pobjRegisterPanel.gameObject.SetActive(false);
        m_pobjFindPanel.gameObject.SetActive(false);
        m_pobjAlterPanel.gameObject.SetActive(true);
        m_pobjRegisterBG.spriteName = unselect;
        m_pobjRegisterBG.depth = 1;
        m_pobjFindPasswordBG.gameObject.SetActive(false);
        m_pobjAlterPasswordBG.gameObject.SetActive(true);
        m_labFindPasswordTxt.color = new Color(0.4745098f, 0.5254902f, 0.5490196f, 1);
        m_labAlterPasswordTxt.color = new Color(1, 1, 1, 1);
    }
    /// <summary>
    /// Only the panels and the register background change; the find and change tab backgrounds and
    /// label colours keep their last state.
    /// </summary>
    private void OnRegister()
    {
        m_pobjRegisterPanel.gameObject.SetActive(true);
        m_pobjFindPanel.gameObject.SetActive(false);
        m_pobjAlterPanel.gameObject.SetActive(false);
        m_pobjRegisterBG.spriteName = select;
        m_pobjRegisterBG.depth = 3;
    }

    /// <summary>
    /// Undoes the panel swap made by OnPhoneBind.
    /// </summary>
    private void OnPhoneFindReturn()
    {
        m_pobjPhoneFind.gameObject.SetActive(false);
        m_objEmailFing.gameObject.SetActive(true);
        m_pobjAlterPassword.gameObject.SetActive(true);
        m_pobjFindPassword.gameObject.SetActive(true);
    }
    /// <summary>
    /// Closes this box and reopens the login main window on its password-login view.
    /// </summary>
    private void OnReturn()
    {
        Cancel();
        UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", delegate (UIWindow layer)
        {
            LoginMainMessagebox obj = layer as LoginMainMessagebox;
            obj.transform.localScale = Vector3.one;
            obj.init();
            obj.OnPwdLogin();
        }
        );
    }
}
