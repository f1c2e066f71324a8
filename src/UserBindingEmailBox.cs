/*
 * Binds an email by verifying a code sent to the account's bound phone. OnSendMessage requests the
 * code, using the guest call when the login type is "device" and the regular call otherwise, and
 * on success starts a 60-second cooldown. Update counts the cooldown down and brings the send
 * button back when it expires. OnSureButton checks the email and code, then NetSBindingEmail
 * submits the code. On success it marks the email as bound, refreshes the settings menu's binding
 * info and closes the box.
 */
using System;

using System.Linq;
using static GameServer;
using LitJson;
using PP;
using UnityEngine;

public class UserBindingEmailBox : UIMessageBox {
    public UIInput m_objEmail;
    public UIInput m_objIdentifyCode;
    public UIInput m_objPasswordConfirm;
    public UIButton m_pobjGetEmailMes;
    public GameObject m_pobjCountDown;
    private float messageTime;

    public GameObject m_pobjPanel;
    public GameObject m_pobjBind;
    public StringIDLabel m_pobjCountDownLabel;
    public StringIDLabel m_objPhoneTip;
    public StringIDLabel m_objPhoneTips;
    public MenuSystemSetting m_objMenuSystemSetting;
    int countTime = 60;

    void Start() {
        string phonenumber = UserPassportData.Bindemailphone.ToString();
        // Characters 3 to 6 of the phone are masked; for example, "12345678901" shows as
        // "123****8901". The number must have at least 7 characters, and Replace masks every
        // occurrence of that four-character run.
        string replacenumber = phonenumber.Substring(3, 4);
        m_objPhoneTip.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("bind_email_phone_code_tip"), phonenumber.Replace(replacenumber, "****"));
    }

    public void Update() {
        if (messageTime > Time.time) {
            // messageTime is an absolute time, and both values are truncated before subtracting:
            // messageTime 70.2 at Time.time 15.9 shows 55. Until a code is sent, messageTime is 0,
            // so the else branch keeps the send button visible.
            int messageTimes = (int)messageTime - (int)Time.time;
            m_pobjCountDownLabel.Format(messageTimes.ToString());
        } else {
            m_pobjCountDown.gameObject.SetActive(false);
            m_pobjGetEmailMes.gameObject.SetActive(true);
        }
    }
    void OnSendMessage() {
        string email = m_objEmail.text;
        if (UserPassportData.PP_Login_Type == "device") {
            UnityEngine.Debug.LogError("guest");
            PassportAccount.GuestBindEmailByPhone(email, delegate (CallbackData callback) {
                UISystem.Instance.OnLoadOK(this.gameObject);
                callback.res = 0;
                if (callback.Success) {
                    if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null) {
                        string returnCode = callback.data["returnCode"].ToString();
                        // In the guest branch, the success message needs returnCode "0". The
                        // non-guest branch below shows it for any returnCode that is present.
                        if (returnCode == "0") {
                            PassportServer.ShowPassportError("GetPhoneSuccess", null);
                        }

                    }
                    // The cooldown starts on any successful reply, whether or not a success
                    // message was shown.
                    m_pobjCountDown.gameObject.SetActive(true);
                    m_pobjGetEmailMes.gameObject.SetActive(false);
                    messageTime = Time.time + countTime;
                } else {
                    PassportServer.ShowPassportError("GetPhoneFail", null);
                }

            });
        } else {
            PassportAccount.BindEmailByPhone(email, delegate (CallbackData callback) {
                UISystem.Instance.OnLoadOK(this.gameObject);
                callback.res = 0;
                if (callback.Success) {
                    if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null) {
                        PassportServer.ShowPassportError("GetPhoneSuccess", null);
                    }
                    m_pobjCountDown.gameObject.SetActive(true);
                    m_pobjGetEmailMes.gameObject.SetActive(false);
                    messageTime = Time.time + countTime;
                } else {
                    PassportServer.ShowPassportError("GetPhoneFail", null);
                }

            });
        }
    }

    void OnCancelButton() {
        Cancel();
    }

    void OnSureButton() {
        string email = m_objEmail.text;
        string phonecode = m_objIdentifyCode.text;
        if (string.IsNullOrEmpty(email)) {
            PassportServer.ShowPassportError("passport_emailEmpty", null);
            return;
        }
        if (string.IsNullOrEmpty(phonecode)) {
            PassportServer.ShowPassportError("ui_login_MessageNull", null);
            return;
        }


        if (!string.IsNullOrEmpty(email)) {
            // The format check only requires an "@" and a "." somewhere in the text, in any order.
            if (email.IndexOf("@") == -1) {
                PassportServer.ShowPassportError("passport_emailFormat", null);
                return;
            }
            if (email.IndexOf(".") == -1) {
                PassportServer.ShowPassportError("passport_emailFormat", null);
                return;
            }

            NetSBindingEmail(phonecode, email);
        }
    }

    void NetSBindingEmail(string phonecode, string email) {
        // The parameters are replaced by the current field texts, and only the code is passed to
        // the binding call.
        email = m_objEmail.text;
        phonecode = m_objIdentifyCode.text;
        if (UserPassportData.PP_Login_Type == "device") {
            UISystem.Instance.StartLoading(this.gameObject);
            PassportAccount.GuestGetEmailPhoneMessageBinding(phonecode, delegate (CallbackData callback) {
                UISystem.Instance.OnLoadOK(this.gameObject);
                // A failed reply closes the loader and the box stays open; the passport's own error
                // message (PassportServer.MessageFilter) tells why.
                if (callback.Success) {
                    PassportServer.ShowPassportError("passport_BindEmailOK", null);
                    // This runs only on success; on failure the box stays open with the typed
                    // values intact.
                    UserPassportData.hasBindEmail = true;
                    m_objMenuSystemSetting.BindInformation();
                    Cancel();
                }
            });
        } else {
            UISystem.Instance.StartLoading(this.gameObject);
            PassportAccount.GetEmailPhoneMessageBinding(phonecode, delegate (CallbackData callback) {
                UISystem.Instance.OnLoadOK(this.gameObject);
                if (callback.Success) {
                    PassportServer.ShowPassportError("passport_BindEmailOK", null);
                    UserPassportData.hasBindEmail = true;
                    m_objMenuSystemSetting.BindInformation();
                    Cancel();
                }
            });
        }
    }
}
