/*
 * Binds a phone number to the account, where m_objEmail holds the phone number and m_objPassword
 * the value sent with it. OnSendMessage validates the number, caches it in user settings and
 * requests a message, then starts a 60-second resend cooldown that Update counts down.
 * OnSureButton validates again, calls the guest bind when the login type is "device" and the
 * regular bind otherwise, and awaits the callback through a TaskCompletionSource. On success it
 * stores the phone, closes the box and broadcasts HideBindPhone.
 */
using System;
using System.Threading.Tasks;
using static GameServer;
using LitJson;
using PP;
using UnityEngine;

/// <summary>
/// 绑定手机
/// </summary>
public class UserBindingPhoneBox : UIMessageBox
{
    public UIInput m_objEmail;
    public UIInput m_objPassword;
    public UIInput m_objPasswordConfirm;
    public UIButton m_pobjLogin;
    public GameObject m_pobjCountDown;
    public UIButton m_pobjGetPhoneMes;
    private float messageTime;
    public StringIDLabel m_pobjCountDownLabel;
    int countTime = 60;
    void OnCancelButton()
    {
        Cancel();
    }
    void Update()
    {
        if (messageTime > Time.time)
        {
            // Same cooldown display as the email box: messageTime 70.2 at Time.time 15.9 shows 55.
            // Before any send, messageTime is 0, so the send button stays visible.
            int messageTimes = (int)messageTime - (int)Time.time;
            m_pobjCountDownLabel.Format(messageTimes.ToString());
        }
        else
        {
            m_pobjCountDown.gameObject.SetActive(false);
            m_pobjGetPhoneMes.gameObject.SetActive(true);
        }

    }
    void OnSendMessage()
    {
        if(!checkPhone())
        {
            return;
        }
        var saveAccount = m_objEmail.text;
        // The number is cached before the request, so it stays saved even when the request fails.
        UserSettings.cachedAccounts.SavePhone(saveAccount);
        UISystem.Instance.StartLoading(this.gameObject);
        string sessionId = "1111111";
        PassportAccount.GetPhoneMessageBinding(m_objEmail.text, sessionId, delegate (CallbackData callback){
            UISystem.Instance.OnLoadOK(this.gameObject);
            callback.res = 0;
            if (callback.Success)
            {
                    // The success message needs a returnCode to be present, but the cooldown
                    // starts on any successful reply.
                    if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
                    {
                        PassportServer.ShowPassportError("GetPhoneSuccess", null);
                    }
                    m_pobjCountDown.gameObject.SetActive(true);
                    m_pobjGetPhoneMes.gameObject.SetActive(false);
                    messageTime = Time.time + countTime;
            }
            else
            {
                // Each listed return code selects its own message key (90419 uses passport_90422).
                // Any other failure shows GetPhoneFail.
                if (callback.ReturnCode == "60113")
                {
                    PassportServer.ShowPassportError("ui_login_PhoneIsNumber", null);
                }
                else if (callback.ReturnCode == "90401")
                {
                    PassportServer.ShowPassportError("RegisterFirst", null);
                }
                else if (callback.ReturnCode == "90419")
                {
                    PassportServer.ShowPassportError("passport_90422", null);
                }
                else if (callback.ReturnCode == "90421")
                {
                    PassportServer.ShowPassportError("InvalidCaptcha", null);
                }
                
                else
                {
                    PassportServer.ShowPassportError("GetPhoneFail", null);
                }
            }
        }, "");
    }


    /// <summary>
    /// The number is rejected if it is empty, if any character fails char.IsNumber (which also
    /// accepts non-ASCII numerals), or if its length is not 11; for example, a 10-digit number
    /// fails only the length check.
    /// </summary>
    bool checkPhone()
    {
        bool flag = true;//是否合适
        string param = m_objEmail.text;
        if (string.IsNullOrEmpty(param))
        {
            PassportServer.ShowPassportError("ui_login_PhoneNull", null);
            flag = false;
            return flag;
        }

        foreach (var ch in param)
        {
            if (!char.IsNumber(ch))
            {
                PassportServer.ShowPassportError("ui_login_PhoneIsNumber", null);
                flag = false;
                return flag;
            }
        }
        if (param.Length != 11)
        {
            PassportServer.ShowPassportError("ui_login_PhoneIsNumber", null);
            flag = false;
        }
        return flag;
    }

    async void OnSureButton()
    {
        if(!checkPhone())
        {
            return;
        }
        string phone = m_objEmail.text;
        if (string.IsNullOrEmpty(phone))
        {

            PassportServer.ShowPassportError("ui_login_PhoneNull", null);
            return;
        }
        string password = m_objPassword.text;
        if (string.IsNullOrEmpty(password))
        {
            PassportServer.ShowPassportError("ui_login_MessageNull", null);
            return;
        }

        UISystem.Instance.StartLoading(gameObject);

        string sessionID = "1111111";
        // The callback result is turned into an awaitable, so the code after the await runs once
        // the reply arrives. If no callback comes, the loading indicator stays up.
        var tc = new TaskCompletionSource<CallbackData>();
        if (UserPassportData.PP_Login_Type == "device")
        {
            //游客
            PassportAccount.GuestBindingPhone(m_objEmail.text, password, sessionID, (CallbackData callback) =>
            {
                tc.SetResult(callback);
            }, "");
        }
        else
        {
            PassportAccount.BindingPhone(m_objEmail.text, password, sessionID, (CallbackData callback) =>
            {
                tc.SetResult(callback);
            }, "");
        }//正式账号
        var callback = await tc.Task;

        UISystem.Instance.OnLoadOK(this.gameObject);
        // A failed reply, or one without a returnCode, only closes the loader and shows no
        // message.
        if (!callback.Success)
        {
            return;
        }
        if (!callback.data.Contains("returnCode") || callback.data["returnCode"] == null)
        {
            return;
        }
        DebugLog.Log("绑定手机成功");
        UISystem.Instance.OnLoadOK(this.gameObject);
        PassportServer.ShowPassportError("bindIDSuccess", null);
        // UserBindingEmailBox masks this stored phone in its tip.
        UserPassportData.Bindemailphone = phone;
        Cancel();
        // The broadcast goes through the UI system so that other open UI can hide its bind-phone
        // entry.
        UISystem.Instance.BroadcastMessage("HideBindPhone");
    }
}
