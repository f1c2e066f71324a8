/*
 * Drives an account registration panel. On loading, it asks the passport service for the server
 * list, reads whether a captcha is required, and picks a default game server, preferring the
 * cached server ID over the recommended one. OnRegister validates the account and both password
 * fields in order, stopping at the first failing rule with a passport error. It then hands the
 * values to RegistUserName, which submits them and, on success, closes the panel through the
 * parent AccountRegister. The selected server is shared through m_DefaultServer and
 * m_labelNowServer, which SetSelect updates from the list response and from the server picker
 * opened by OnSelectServer.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using PP;
using Newtonsoft.Json;
using LitJson;
public class AccountRegisterPanel : MonoBehaviour
{
    public UIInput m_objAccount;
    public UIInput m_objPassword1;
    public UIInput m_objPassword2;
    public UILabel  m_labelNowServer;
    /// <summary>
    /// Raw array parsed from the GAME_SERVER string; it stays null until a response carries that
    /// key, and is passed unchanged to the server picker.
    /// </summary>
    private JsonData m_ServerList;
    /// <summary>
    /// Current server choice; only SetSelect writes it, so it keeps the last non-null server it was
    /// given.
    /// </summary>
    private GameServerItem m_DefaultServer = null;
    // 记忆登录名
    const string m_strName = "LoginName";
    // 记忆密码
    const string m_strPassword = "LoginPassword";
    public GameObject m_objServer;

    public float m_fKeyboardHeight = 320;
    // 验证码
    const string m_strCaptchaKey = "YOUR_RECAPTCHA_SITE_KEY";
    const string m_strChallengeURL = "http://www.google.com/recaptcha/api/challenge?k=";
    const string m_strImageURL = "http://www.google.com/recaptcha/api/image?c=";
    string m_strCaptchaChallange;
    /// <summary>
    /// Set once the list response reports NEED_CAPTCHA as "Y"; nothing in this panel sets it back
    /// to false.
    /// </summary>
    protected bool m_bNeedCaptcha = false;
    private string m_strCaptcha = "";



    /// <summary>
    /// Hides the server selector; GetLoginGameServers shows it again when a response has returnObjs
    /// but no GAME_SERVER entry.
    /// </summary>
    public void init()
    {
        m_objServer.gameObject.SetActive(false);
    }    


    // 获得登录服务器列表
    void GetLoginGameServers()
    {
        
        PassportAccount.GetServerList((CallbackData callback) =>
        {
            // The loading indicator is dismissed before the result is checked, so it is closed on
            // the failure and success paths alike.
            UISystem.Instance.OnLoadOK(gameObject);
            if (!callback.Success)
            {
                // On a failed request the panel steps back instead of staying open without a
                // server list.
                UISystem.Instance.Backward(gameObject, null);
                return;
            }
            UnityEngine.Debug.Log(callback.data.ToJson());

            string serverGsid = "";
           
            if(callback.data.Contains("returnObjs")&& callback.data["returnObjs"] != null)
            {
                if (callback.data["returnObjs"].Contains("NEED_CAPTCHA"))
                {
                    m_strCaptcha = callback.data["returnObjs"]["NEED_CAPTCHA"].ToString();
                }
                if(m_strCaptcha == "Y")
                {
                    m_bNeedCaptcha = true;
                }
                
                // Selector visibility: a present but empty list hides it, a missing key shows it,
                // and a non-empty list leaves it as init set it.
                if (callback.data["returnObjs"].Contains("GAME_SERVER"))
                {
                    string strServerList = callback.data["returnObjs"]["GAME_SERVER"].ToString();
                    m_ServerList = JsonMapper.ToObject(strServerList);
                    if (m_ServerList.Count == 0)
                    {
                        m_objServer.gameObject.SetActive(false);
                    }
                }
                else 
                {
                    m_objServer.gameObject.SetActive(true);
                }
                if (callback.data["returnObjs"].Contains("RECOMMENT_SERVER_ID"))
                {

                     serverGsid = UserSettings.CachedAccounts.GSID();

                    // Both IDs are matched in one pass: a recommended match selects and continues,
                    // and a cached GSID match selects and stops. The cached server therefore wins
                    // whenever it is in the list. For list [A,B,C] with recommended C and cached
                    // A, the loop stops at A; with recommended A and cached C, it selects A and
                    // then C.
                    for (int i = 0; i < m_ServerList.Count; i++)
                    {
                        if (m_ServerList[i]["gsId"].ToString().Equals(callback.data["returnObjs"]["RECOMMENT_SERVER_ID"].ToString()))
                        {
                            GameServerItem serverItem = new GameServerItem(m_ServerList[i]);
                            SetSelect(serverItem);
                        }
                        if (serverGsid != "" && m_ServerList[i]["gsId"].ToString().Equals(serverGsid))
                        {
                            GameServerItem serverItem = new GameServerItem(m_ServerList[i]);
                            SetSelect(serverItem);
                            break;
                        }
                    }


                }             
            }
            else
            {
                // A response without returnObjs is handled as an error: a message box is shown and
                // the panel steps back.
                DebugLog.Log("Error: PassPort Account Error!");
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
                });
                UISystem.Instance.Backward(gameObject, null);
            }
        });

    }

    void CheckCaptcha(Action cb)
    {
        // When no captcha is required, the callback is deferred to the next tick rather than run
        // inline.
        if (!m_bNeedCaptcha)
        {
            GameClient.Instance.NextTick(cb);
            return;
        }
    }


    // 设置所选择的服
    public void SetSelect(GameServerItem server)
    {
        
        // Null servers are ignored, so the label and m_DefaultServer are never cleared by this
        // method.
        if (server != null)
        {
            m_DefaultServer = server;
            m_labelNowServer.text = m_DefaultServer.gsName;
        }
    }
    /// <summary>
    /// Checks run in a fixed order, and the first failure shows its error and returns; for example,
    /// account "abc" fails the four-character minimum before any password is read. RegistUserName
    /// is called only after all six checks pass, with an empty server ID and captcha.
    /// </summary>
    void OnRegister()
    {
       

        string strAccount = m_objAccount.text;
        if (string.IsNullOrEmpty(strAccount))
        {
            PassportServer.ShowPassportError("passport_accountEmpty", null);
            return;
        }
        if (strAccount.Length < 4)
        {
            PassportServer.ShowPassportError("passport_nameLength", null);
            return;
        }

        string strPassword1 = m_objPassword1.text;
        if(string.IsNullOrEmpty(strPassword1))
        {
            PassportServer.ShowPassportError("passport_passwordEmpty", null);
            return;
        }
        if (strPassword1.Length < 4)
        {
            PassportServer.ShowPassportError("passport_passwordLength", null);
            return;
        }

        string strPassword2 = m_objPassword2.text;
        if (string.IsNullOrEmpty(strPassword2))
        {
            PassportServer.ShowPassportError("passport_passwordagain", null);
            return;
        }
        if (!strPassword1.Equals(strPassword2))
        {
            PassportServer.ShowPassportError("passport_pwdNotSame", null);
            return;
        }


        {
            RegistUserName(strAccount, strPassword1, "", m_strCaptchaChallange, "");
        }

    }

   

    void RegistUserName(string username,string password,string serverID,string challenge,string captcha)
    {
        UISystem.Instance.StartLoading(gameObject);
        // Only the username and password go to the passport call. Loading is closed on both
        // outcomes, but only success shows the bind message and leaves the panel through OnReturn.
        PassportAccount.ChangeUserNameAndPwd(username, password, (CallbackData callback) =>
        {

            if (!callback.Success)
            {
                UISystem.Instance.OnLoadOK(gameObject);
                return;
            }
            UISystem.Instance.OnLoadOK(gameObject);
            PP.PassportServer.ShowPassportError("bindIDSuccess", null);
            OnReturn();
        });

    }

    /// <summary>
    /// Serializes the passport JSON and hands the text to UserPassportData for storage.
    /// </summary>
    void savePassPort(LitJson.JsonData pp)
    {
        UserPassportData.writePassPort(pp.ToJson());
        
        
    }

    private void OnLogin(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            DebugLog.Log("Login Game Server Failed!");
            return;
        }

        // isSetNick must parse as an integer, or int.Parse throws. Zero goes on to request the
        // user info; any other value stores the Uid and opens the nickname window.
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


    void OnCheckVersion(GameServer.Response res)
    {

    }

    void OnReturn()
    {
        // Closing goes through the AccountRegister component on the parent transform, so this
        // panel must sit under one.
        transform.parent.GetComponent<AccountRegister>().Cancel();
    }

   

    void OnSelectServer()
    {
        UISystem.Instance.CreateMessageBox("GUI/LoginRegister/AccountLogin_ServerList", UILayer.ZOrder.Layer_MessageBox_Medium,
            (UIMessageBox layer) =>
            {

                // Shifts the opened list 35.4 units up on its local Y axis, keeping X and Z.
                layer.gameObject.transform.localPosition = new Vector3(layer.gameObject.transform.localPosition.x, layer.gameObject.transform.localPosition.y + 35.4f, layer.gameObject.transform.localPosition.z);

                var panel = layer.GetComponent<AccountLogin_ServerList>();
                if(m_DefaultServer != null)
                {
                    // The current server ID is given to the picker before Init, and SetSelect is
                    // passed as the callback through which the picker's choice comes back here.
                    panel.SetSelect(m_DefaultServer.gsId);
                }
                
                panel.Init(m_ServerList, null, SetSelect);
            });
    }
}
