/*
 * Drives an account registration screen in Unity. init asks the passport service for game servers,
 * and its callback stores the server list, notes whether a captcha is required and picks a default
 * server. OnRegister checks the input fields and then calls RegistUserName, which sends the
 * registration. Failure codes from the service become localized error keys. On success the
 * returned passport JSON is saved, the game server login runs and its response goes to the
 * LoginRegisterUI window. OnSelectServer opens a server picker that reports back through
 * SetSelect, which stores the choice and updates the server label.
 */
using UnityEngine;

using LitJson;
using PP;

public class AccountLogin_Register : MonoBehaviour
{
    public float m_fKeyboardHeight = 320;

    /// <summary>
    /// 输入框
    /// </summary>
    public UIInput m_objAccount;
    public UIInput m_objPassword1;
    public UIInput m_objPassword2;
    public UILabel m_labelNowServer;
    private JsonData m_ServerList;
    /// <summary>
    /// Set only through SetSelect. RegistUserName gets the server id from here, and the picker uses
    /// it to preselect a row.
    /// </summary>
    private GameServerItem m_DefaultServer;

    private const string m_strName = "LoginName";
    private const string m_strPassword = "LoginPassword";

    public GameObject m_objServer;


    private const string m_strCaptchaKey = "RECAPTCHA_SITE_KEY_PLACEHOLDER";
    private const string m_strChallengeURL = "http://www.google.com/recaptcha/api/challenge?k=";
    private const string m_strImageURL = "http://www.google.com/recaptcha/api/image?c=";

    /// <summary>
    /// Passed as the challenge argument of the registration request in OnRegister.
    /// </summary>
    private string m_strCaptchaChallange;
    /// <summary>
    /// Holds the raw NEED_CAPTCHA value from the server-list response. Only the exact string "Y"
    /// turns captcha handling on.
    /// </summary>
    private string m_strCaptcha = "";
    /// <summary>
    /// Set to true only when the server-list response reports "Y". CheckCaptcha reads it.
    /// </summary>
    protected bool m_bNeedCaptcha;


    /// <summary>
    /// Hides the server button until the server-list callback decides whether there are any servers
    /// to show.
    /// </summary>
    public void init()
    {
        GetLoginGameServers();
        m_objServer.gameObject.SetActive(false);
    }


    private void GetLoginGameServers()
    {
        PP.PassportAccount.GetServerList(delegate (PP.CallbackData callback)
        {
            // Ends the loading state before success is checked, so it closes on every outcome,
            // including the early Backward on failure.
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!callback.Success)
            {
                UISystem.Instance.Backward(this.gameObject, null);
                return;
            }

            Debug.Log(callback.data.ToJson());

            // A response without returnObjs is treated as a service error. It shows an alert box
            // and leaves the screen.
            if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
            {
                
                if (callback.data["returnObjs"].Contains("NEED_CAPTCHA"))
                {
                    m_strCaptcha = callback.data["returnObjs"]["NEED_CAPTCHA"].ToString();
                }
                if (m_strCaptcha == "Y")
                {
                    m_bNeedCaptcha = true;
                    GetCaptcha();
                }

                if (callback.data["returnObjs"].Contains("GAME_SERVER"))
                {
                    string buff = callback.data["returnObjs"]["GAME_SERVER"].ToString();
                    // GAME_SERVER arrives as a JSON string and is parsed a second time here. The
                    // server button appears only when the parsed list has entries.
                    m_ServerList = JsonMapper.ToObject(buff);
                    if (m_ServerList.Count == 0)
                    {
                        m_objServer.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_objServer.gameObject.SetActive(true);
                    }
                }


                // m_ServerList stays null when GAME_SERVER was missing, so default selection is
                // skipped in that case.
                if (callback.data["returnObjs"].Contains("RECOMMENT_SERVER_ID") && m_ServerList != null)
                {
                    // Each entry is checked against both the recommended id and the cached
                    // last-used id. A cached match selects and stops the loop, so it always wins.
                    // For example, recommended at index 0 and cached at index 2 gives 0 then 2.
                    // Cached at index 0 stops the loop before the recommended entry is reached.
                    string lastServer = UserSettings.CachedAccounts.GSID();
                    for (int i = 0; i < m_ServerList.Count; i++)
                    {
                        if (m_ServerList[i]["gsId"].ToString().Equals(callback.data["returnObjs"]["RECOMMENT_SERVER_ID"].ToString()))
                        {
                            GameServerItem server = new GameServerItem(m_ServerList[i]);
                            SetSelect(server);
                        }

                        if(lastServer != "" && m_ServerList[i]["gsId"].ToString().Equals(lastServer))
                        {
                            GameServerItem server = new GameServerItem(m_ServerList[i]);
                            SetSelect(server);
                            break;
                        }
                    }
                }
            }
            else
            {
                DebugLog.Log("Error: PassPort Account Error!");
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
                {
                    layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
                });
                UISystem.Instance.Backward(this.gameObject, null);
            }

        }
        );
    }

    private void GetCaptcha()
    {

    }
    /// <summary>
    /// When no captcha is needed, cb runs on the next client tick rather than synchronously.
    /// </summary>
    private void CheckCaptcha(System.Action cb)
    {
        if(!m_bNeedCaptcha)
        {
            GameClient.Instance.NextTick(cb);
            return;
        }
    }


    /// <summary>
    /// A null server is ignored, so the previous selection and label stay as they were.
    /// </summary>
    public void SetSelect(GameServerItem server)
    {
        if (server != null)
        {
            m_DefaultServer = server;
            m_labelNowServer.text = m_DefaultServer.gsName;
        }
    }

    private void Update()
    {

    }

    /// <summary>
    /// Checks run in a fixed order and the first failure shows its message and stops. Account is
    /// checked for empty and then length under 4, then the password for empty and length under 4,
    /// then the confirmation for empty and finally for a mismatch. For example, the account "abc"
    /// stops at passport_nameLength.
    /// </summary>
    private void OnRegister()
    {
        string Account = m_objAccount.text;
        if (string.IsNullOrEmpty(Account))
        {
            PP.PassportServer.ShowPassportError("passport_accountEmpty");
            return;
        }

        if (Account.Length < 4)
        {
            PP.PassportServer.ShowPassportError("passport_nameLength");
            return;
        }

        string PWD1 = m_objPassword1.text;
        if (string.IsNullOrEmpty(PWD1))
        {
            PP.PassportServer.ShowPassportError("passport_passwordEmpty");
            return;
        }
        if (PWD1.Length < 4)
        {
            PP.PassportServer.ShowPassportError("passport_passwordLength");
            return;
        }


        string PWD2 = m_objPassword2.text;
        if (string.IsNullOrEmpty(PWD2))
        {
            PP.PassportServer.ShowPassportError("passport_passwordagain");
            return;
        }
        if (!PWD1.Equals(PWD2))
        {
            PP.PassportServer.ShowPassportError("passport_pwdNotSame");
            return;
        }

        // With no server selected, an empty server id is sent.
        string ServerList = m_DefaultServer != null ? m_DefaultServer.gsId : "";
        RegistUserName(Account, PWD1, ServerList, m_strCaptchaChallange, "");
    }

    private void RegistUserName(string username, string password, string serverID, string challenge, string captcha)
    {
        // The loading state started here is ended in the failure branch, in the review branch, or
        // after the game server login.
        UISystem.Instance.StartLoading(this.gameObject);
        PP.PassportAccount.ActiveUserWithGameServer(username, password, serverID, challenge, captcha, delegate (PP.CallbackData callback)
        {
            // Each known failure code maps to one error key. Three different duplicate-account
            // codes share DuplicateRegistration. A code not listed here is only written to the
            // debug log. A captcha refresh is requested before any message is shown.
            if (!callback.Success)
            {
                Debug.Log(callback.ReturnCode);
                UISystem.Instance.OnLoadOK(this.gameObject);
                GetCaptcha();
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
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.InvalidUUID_90202).ToString())         //无法获取UUID
                {
                    PP.PassportServer.ShowPassportError("RegisterFirst");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.SettingsErrorWrongUUID_90203).ToString())     //无可用UUID
                {
                    PP.PassportServer.ShowPassportError("CheckSettings");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.TokenExpiredChangePassword_94019).ToString())    //登录失效重新登陆
                {
                    PP.PassportServer.ShowPassportError("ErrorToken1005");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.InvalidCaptcha_90231).ToString())             //验证码错误
                {
                    PP.PassportServer.ShowPassportError("InvalidCaptcha");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.NotAllowRegister_90406).ToString())       //账号或者UUID重复
                {
                    PP.PassportServer.ShowPassportError("DuplicateRegistration");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.UserNameAlreadyExist_90102).ToString())        //账户已存在
                {
                    PP.PassportServer.ShowPassportError("DuplicateRegistration");
                    return;
                }
                if (callback.ReturnCode == ((int)PP.PassportErrorCode.USER_NAME_IS_EXISTS_OR_UUID_IS_USED_98001).ToString())        //账户已存在
                {
                    PP.PassportServer.ShowPassportError("DuplicateRegistration");
                    return;
                }


                return;
            }


            // This code is also checked on a successful response. There the screen shows a
            // phone-binding notice after a 0.5 second delay and skips the passport save and login.
            if (callback.data.Contains("returnCode") && callback.ReturnCode == ((int)PP.PassportErrorCode.CurrentlyInReview_60020).ToString())
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                GameClient.Instance.NextTick(delegate ()
                {
                    PP.PassportServer.ShowPassportError("RegisteSuccess_BindingPhone");
                }, 0.5f);
                return;
            }



            if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
            {
                // Adds the login type into the returned object before it is serialized, so the
                // stored passport records it.
                callback.data["returnObjs"]["pp_login_type"] = "username";
                savePassPort(callback.data["returnObjs"]);

                // The callback closes the enclosing message box and ends loading. It then casts
                // the top window to LoginRegisterUI, so that window must be on top, or the cast
                // gives null and the call throws.
                GameServer.Instance.Login(delegate (GameServer.Response ret)
                {
                    this.GetComponentInParent<UIMessageBox>().Cancel();
                    UISystem.Instance.OnLoadOK(this.gameObject);
                    (UISystem.Instance.TopWindow as LoginRegisterUI).OnLoginGameServer(ret);
                });
            }
        }
        );
    }

    /// <summary>
    /// 保存passPort 
    /// </summary>
    /// <param name="pp"></param>
    private void savePassPort(JsonData pp)
    {
        // Stores the passport object as its JSON text.
        UserPassportData.writePassPort(pp.ToJson());
    }

    private void OnChangeCaptcha()
    {
        GetCaptcha();
    }

    /// <summary>
    /// If the login failed, it only logs. Otherwise isSetNick is parsed as an integer, so a
    /// non-numeric value throws. A value of 0 requests user info with OnCheckVersion as the
    /// handler. Any other value records the Uid and opens the nickname window.
    /// </summary>
    private void OnLogin(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success == false)
        {
            DebugLog.Log("Login Game Server Failed!");
            return;
        }

        if (int.Parse(ret.Data["isSetNick"].ToString()) == 0)
        {
            DebugLog.Log("isSetNick 0, prepare to change scene");
            GameServer.Instance.Request("user.php?do=GetUserinfo", null, OnCheckVersion);
        }
        else
        {
            GameClient.Instance.UserInfo_UID = ret.Data["Uid"].ToString();
            UISystem.Instance.CreateWindow("GUI/LoginRegister/SetNickUI");
        }
    }

    private void OnCheckVersion(GameServer.Response ret)
    {
    }

    private void OnReturn()
    {
        UISystem.Instance.Backward(this.gameObject, null);
    }

    /// <summary>
    /// 选择所连接的服务器
    /// </summary>
    private void OnSelectServer()
    {
        // Opens the picker at the medium message-box layer and moves it up by 35.4 units. The
        // current server is preselected before Init, and SetSelect is passed as the callback so
        // that a pick updates m_DefaultServer and the label.
        UISystem.Instance.CreateMessageBox("GUI/LoginRegister/AccountLogin_ServerList", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
        {
            layer.gameObject.transform.localPosition = new Vector3(layer.gameObject.transform.localPosition.x, layer.gameObject.transform.localPosition.y + 35.4f, layer.gameObject.transform.localPosition.z);
            AccountLogin_ServerList obj = layer.GetComponent<AccountLogin_ServerList>();
            if (m_DefaultServer != null)
            {
                obj.SetSelect(m_DefaultServer.gsId);
            }
            obj.Init(m_ServerList, new JsonData(), new AccountLogin_ServerList.OnSelectServer(SetSelect));
        });
    }
}
