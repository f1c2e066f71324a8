/*
 * Handles username and password login inside a LoginMainMessagebox parent. init and
 * ReadCachedAccounts fill the fields and a dropdown from cached accounts. OnClickLogin checks the
 * input and the agreement, then calls PassportAccount.LoginByUserName with the parent's default
 * server. Its callback branches on the return code to show errors, open phone or ID binding, or on
 * success cache the account, add server fields to the passport data and move to server selection.
 * OnLogin hands a game-server response to the LoginRegisterUI on top.
 */
using UnityEngine;
using System;
using LitJson;
using P31;
using PP;
public class PwdLogin_Login : MonoBehaviour
{
	public UIInput m_objAccount;
	public UIInput m_objPassword;
	public UIPopupList m_pobjCachedAccounts;
	string m_strInputPassword;
	public string usernames;
	public GameObject mBtnLogin;
	public GameObject mBtnGuest;

	public void init()
	{
		// 有缓存的用户名及密码时自动填入
		if (UserSettings.cachedAccounts.hasCached)
		{
			// The first cached account fills both fields.
			m_objAccount.text = UserSettings.cachedAccounts.accounts[0].uname;
			m_objPassword.text = UserSettings.cachedAccounts.accounts[0].pwd;

			ReadCachedAccounts();
		}
		if (GameClient.Instance.m_strLanguage == "en")
		{
			mBtnGuest.gameObject.SetActive(true);
		}
	}

	void ReadCachedAccounts()
	{
		m_pobjCachedAccounts.items.Clear();

		if (UserSettings.cachedAccounts.hasCached)
		{
			for (int i = 0; i < UserSettings.cachedAccounts.accounts.Count; ++i)
			{
				// The dropdown lists at most 6 names; with 9 cached accounts only the first 6 are
				// shown.
				if (i >= 6)
				{
					break;
				}

				m_pobjCachedAccounts.items.Add(UserSettings.cachedAccounts.accounts[i].uname);
			}

			// functionName is cleared while the selection is set, so filling the list does not
			// call OnSelectUsername; it is restored afterwards.
			m_pobjCachedAccounts.functionName = "";
			m_pobjCachedAccounts.selection = m_pobjCachedAccounts.items[0];
			m_pobjCachedAccounts.functionName = "OnSelectUsername";
		}
	}

	void OnClickLogin()
	{
		// Password login forces the platform to None, which makes LoginRegisterUI take its
		// non-channel paths.
		GameClient.Instance.m_eAuthPlatforms = GameClient.AuthPlatform.None;
		var username = m_objAccount.text;
		// 检验用户名
		if (String.IsNullOrEmpty(username))
		{
			PassportServer.ShowPassportError("passport_accountEmpty");
			return;
		}

		var pwd = m_objPassword.text;

		// 检验密码
		if (String.IsNullOrEmpty(pwd))
		{
			PassportServer.ShowPassportError("passport_passwordEmpty");
			return;
		}
		LoginMainMessagebox loginMessBox = base.gameObject.transform.parent.GetComponent<LoginMainMessagebox>();
		// Only this game name requires the agreement check before login; otherwise the username is
		// just stored as CheckId.
		if (GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP")
		{
			if (!loginMessBox.CheeckAgreement(username))
			{
				return;
			}
		}
		else
		{
			loginMessBox.CheckId = username;
		}

		// Each branch of the callback below ends this loading overlay with OnLoadOK.
		UISystem.Instance.StartLoading(gameObject);
		GameServerItem m_DefaultServer = loginMessBox.m_DefaultServer;
		PassportAccount.LoginByUserName(username, pwd, m_DefaultServer.gsId, (CallbackData callback) =>
		{
			// This test stands apart from the chain below. It sets the abnormal-ID flag and then
			// still goes on into the chain.
			if (callback.ReturnCode == "90234")
			{
				UserPassportData.isAbnormalIDCard = true;
				// 身份信息异常
				UISystem.Instance.OnLoadOK(gameObject);
			}
			if (callback.ReturnCode == "90235")
			{
				UISystem.Instance.OnLoadOK(gameObject);
				// 运营要求
				PassportServer.ShowPassportError("PPLoginError_MainLand");
			}
			else if (!callback.Success)
			{
				if (callback.ReturnCode == "60037" || callback.ReturnCode == "98001")
				{
					// These codes show the forgot-password link, but only while the agreement view
					// is not active.
					if (loginMessBox.m_pobjAgreementView.activeInHierarchy == false)
					{
						loginMessBox.m_pobjForgotPassword.SetActive(true);
					}
					//密码错误
				} else if (callback.ReturnCode == "60087")
				{
					PassportServer.ShowPassportError("ErrorToken");
				}
				// 告诉用户账户名只能小于24个汉字/48个英文字符
				else if (callback.ReturnCode == "60020")
				{
					PassportServer.ShowPassportError("UserNameLong1001");
				}
				else if (callback.ReturnCode == "60021")
				{
					// 账户名或密码错误
					PassportServer.ShowPassportError("UserNameWrong1002");
				}
				else if (callback.ReturnCode == "60037")
				{
					// 账户名小于24个汉字/48个英文字符
					PassportServer.ShowPassportError("UserNameLong1001");
				}
				else if (callback.ReturnCode == "94019")
				{
					PassportServer.ShowPassportError("ErrorToken");
				}
				else if (callback.ReturnCode == "98001")
				{
					PassportServer.ShowPassportError("passport_98001");
				}
				else if (callback.ReturnCode == "90439")
				{
					if (callback.data["returnObjs"].Contains("BAN_TIME") && callback.data["returnObjs"]["BAN_TIME"] != null)
					{
						// BAN_TIME is turned into a DateTime, formatted with the full date and
						// time pattern, stripped of spaces and passed as the message's parameter.
						DateTime time = Common.GetTime_New(long.Parse(callback.data["returnObjs"]["BAN_TIME"].ToString()), true);
						string[] param = new string[] {
							string.Format("{0:F}",time).Replace(" ","")
						};
						//时间
						PassportServer.ShowPassportError("passport_9043901", param);
					}
					else
					{
						//无 时间
						PassportServer.ShowPassportError("passport_9043902");
					}
				}
				else if (callback.ReturnCode == "90438")
				{
					//系统维护
					PassportServer.ShowPassportError("passport_90404");
				}

				UISystem.Instance.OnLoadOK(gameObject);
			}

			// 绑定手机号
			else if (callback.data.Contains("returnCode") && callback.ReturnCode == "60020")
			{
				// Only a response that is not a failure reaches here. It opens phone binding and
				// saves the returned objects with writePassNewPort.
				loginMessBox.bind_type = 2;
				loginMessBox.UserName = m_objAccount.text;
				loginMessBox.BindPhonePanel.SetActive(true);
				UserPassportData.writePassNewPort(callback.data["returnObjs"].ToJson());
				UISystem.Instance.OnLoadOK(gameObject);
			}
			// 绑定身份证
			else if (callback.data.Contains("returnCode") && callback.ReturnCode == "90234")
			{
				// Opens the ID-binding box and keeps the returned source name and passport data
				// for it.
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box) {
				});
				UserPassportData.BindCardUserName = callback.data["returnObjs"]["source"].ToString();
				UserPassportData.writePassPort(callback.data["returnObjs"].ToJson());
				UISystem.Instance.OnLoadOK(gameObject);
			}
			// 登录成功
			else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
			{
				// The account is cached and the dropdown rebuilt before the passport data is
				// written.
				UserSettings.cachedAccounts.Add(username, pwd);
				ReadCachedAccounts();
				// The returned objects get the login type and the default server's fields.
				// GS_USER_NAME joins the server name and user name, for example "S1" and "player"
				// give "S1-player".
				callback.data["returnObjs"]["pp_login_type"] = "username";
				callback.data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
				callback.data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
				callback.data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
				callback.data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
				callback.data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
				callback.data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
				callback.data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
				callback.data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
				callback.data["returnObjs"]["GS_USER_NAME"] = callback.data["returnObjs"]["GS_NAME"].ToString() + "-" + callback.data["returnObjs"]["userName"].ToString();
				UserPassportData.writePassPort(callback.data["returnObjs"].ToJson());
				if (callback.data["returnObjs"].Contains("querytime"))
				{
					// A querytime of "9999" flags the ID card as abnormal and shows an error, but
					// login still goes on to server selection.
					if (callback.data["returnObjs"]["querytime"].ToString() == "9999")
					{
						UserPassportData.isAbnormalIDCard = true;
						PassportServer.ShowPassportError("AbnormalIDCard");
					}
				}

				UISystem.Instance.OnLoadOK(gameObject);

				loginMessBox.showSelectSever();
			}
			else
			{
				UISystem.Instance.OnLoadOK(gameObject);
				DebugLog.Log("Error: PassPort Account Error!");

				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
				{
					var alphaBox = layer.GetComponent<AlphaBox>();
					alphaBox.Init("http_io", "dialog_sclose");
				});
			}
		});
	}

	void OnSelectUsername(string username)
	{
		m_objAccount.text = username;
		// Called by the dropdown through functionName. It fills the saved password and adds the
		// account again so it moves to the top of the cache.
		m_objPassword.text = UserSettings.cachedAccounts.Get(username).pwd;

		// 置顶
		UserSettings.cachedAccounts.Add(m_objAccount.text, m_objPassword.text);
	}


	void OnLogin(GameServer.Response ret)
	{
		// Both outcomes close the enclosing message box. Only a success is passed on, to the top
		// window used as a LoginRegisterUI.
		if (!ret.Success)
		{
			UISystem.Instance.OnLoadOK(gameObject);

			GetComponentInParent<UIMessageBox>().Cancel();
			return;
		}
		GetComponentInParent<UIMessageBox>().Cancel();
		UISystem.Instance.OnLoadOK(gameObject);

		var login_register_ui = UISystem.Instance.TopWindow as LoginRegisterUI;
		login_register_ui.OnLoginGameServer(ret);
	}

	void OnReturn()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
}
