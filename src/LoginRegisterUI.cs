/*
 * Runs the startup login screen. OnLoad hides its widgets and starts music, then after a 0.7 delay
 * runs GameLogin, directly or after privacy consent. GameLogin fades in a logo chosen by language
 * and runs a version check when the fade ends. If no update is needed it sets prepared and picks a
 * path: channel plugin login, the Steam login window, auto-login with a stored key, or a hint that
 * waits for OnClick. A game-server login reaches OnLoginGameServer, which either opens nickname
 * setup or calls UpdateAndEnterMainInterface. That method runs update, service-URL and
 * anti-addiction checks before playing the entry effect that opens the main interface.
 */
using UnityEngine;
using P31;
using PP;
using System.Threading.Tasks;
using LitJson;
using DG.Tweening;

public class LoginRegisterUI : UIWindow
{
	public GameObject serverSelectUI;

	/// <summary>
	/// True while a login or the entry into the game is in progress. OnClick ignores clicks while
	/// it is set, and each failure path clears it and shows label_hint again.
	/// </summary>
	public bool enteringGame
	{
		get;
		protected set;
	}

	public Effect effect_entergame;
	public UISprite sprite_whitecover;

	public bool isFirstLauch = true;
	public GameObject label_hint;

	public UILabel label_version;
	public UISprite login_bg;
	public GameObject[] logo;
	public UITexture logoEn;
	public GameObject[] tips;
	private TweenAlpha tween_logo;
	/// <summary>
	/// Stays false until the version check passes, so OnClick ignores clicks during the logo fade
	/// and the check.
	/// </summary>
	public bool prepared
	{
		get;
		protected set;
	}

	void OnClickTip()
	{
		WebPlugin.OpenWebBrowser("https://fanpage.example/GameFansPage");
	}

	void OnFacebookClickTip()
	{
		WebPlugin.OpenWebBrowser("http://www.game-site.example/pc/article.html?aid=4809");
	}

	void OnClickWen()
	{
		WebPlugin.OpenWebBrowser("http://sq.ccm.gov.cn:80/ccnt/sczr/service/business/emark/toDetail/5AD4E495B4C94773B4E487CD5F0881BB");
	}

	void OnClickGame()
	{
		WebPlugin.OpenWebBrowser("http://sq.ccm.gov.cn/ccnt/sczr/service/business/emark/gameNetTag/4028c08b58bd467b0158f106ddfe37d8");
	}

	void OnClickHomePage()
	{
		WebPlugin.OpenWebBrowser("http://www.game-site.example");
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
		serverSelectUI.SetActive(false);
		op.startLoading = false;
		op.resetSprite = true;
		op.startTransferEffect = false;
		this.enteringGame = false;
		effect_entergame.gameObject.SetActive(false);
		sprite_whitecover.gameObject.SetActive(false);

		this.prepared = false;

		// Every logo starts hidden; GameLogin later shows only the one for the current language.
		for (int i = 0; i < logo.Length; i++)
		{
			logo[i].SetActive(false);
		}

		// The version label is filled now but stays hidden until the logo starts its fade.
		string label_version_text = "ver: " + GameClient.Instance.m_strGameVersion + " Build: " + GameClient.Instance.m_strBuildTime;
		label_version.text = label_version_text;
		label_version.gameObject.SetActive(false);

		ResourceSystem.LoadAsync("Sound/bgm_main", (Object asset) => {
			AudioSystem.PlayBGM(asset as AudioClip);
		});

		// 点击logo 继续
		System.Action GameLogin = () =>
		{
			// Index 1 of logo and tips is used for "en" and index 0 for "chs".
			if (GameClient.Instance.m_strLanguage == "en")
			{
				tween_logo = logo[1].GetComponent<TweenAlpha>();
				Vector3 tmepPos = new Vector3(0, 156.6f, 0);
				tween_logo.gameObject.transform.localPosition = tmepPos;
				if (GameClient.Instance.m_strGameName == "CARDNEW-IOS2ND-EN" || GameClient.Instance.m_strGameName == "CARDNEW-ANDROID2ND-EN")
				{
					logoEn.mainTexture = ResourceSystem.Load("Localization/en/textures/Logo/logo_4") as Texture;
				}
				tips[1].SetActive(true);
			}
			else if (GameClient.Instance.m_strLanguage == "chs")
			{
				tween_logo = logo[0].GetComponent<TweenAlpha>();

				tips[0].SetActive(true);
			}

			tween_logo.gameObject.SetActive(true);

			if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK || GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
			{
				// DontDestroyOnLoad keeps this handler object alive across later scene loads.
				var hanleGameObj = new GameObject("QuickEventHandle");
				hanleGameObj.AddComponent<QuickEventHandle>();
				GameObject.DontDestroyOnLoad(hanleGameObj);
			}
			tween_logo.Reset();
			tween_logo.Play(true);
			label_version.gameObject.SetActive(true);

			// The version check runs only after the logo fade has finished.
			tween_logo.onFinished = (UITweener tweener) =>
			{
				UISystem.Instance.StartLoading(gameObject);
				// The callback's info value chooses the path: -1 shows a failure box whose button
				// recreates this root window, so the whole check starts again; 0 stops here and
				// leaves prepared false; any other value continues to login.
				AppVersionCheckController.Instance.checkVersionUpdate((int info) =>
				{
					UISystem.Instance.OnLoadOK(gameObject);

					// 检查更新文件失败, 网络情况很差, 此时弹一个版本检查失败的提示框
					// 玩家点击后重新进入入口界面重新开始检查
					if (info == -1)
					{
						GeneralMessageBoxController.Pop("", "检查更新失败\n(请尽快将此文字加入多语言表)", (ret) =>
						{
							UISystem.Instance.CreateRootWindow("GUI/LoginRegister/LoginRegister");
						});
						return;
					}
					if (info == 0)
					{
						return;
					}
					// 执行到这里说明没有版本需要更新, 接着做登陆操作.
					tween_logo.onFinished = null;
					// Clearing onFinished first means a later finish of the tween cannot start a
					// second check. Setting prepared lets OnClick act from now on.
					prepared = true;
					// 检查渠道容器 启动插件容器（接入SDK）
					if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None && GameClient.Instance.m_strLanguage == "chs")
					{
						// 启动渠道
						PluginConnect.Instance.Login(PluginLoginCallBack);
						// 关掉默认登陆界面
						if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.ANDROID_HUAWEI)
						{
							login_bg.gameObject.SetActive(false);
						}
					}
					else
					{
						// 查询游戏是否是Steam版,是则自动登陆
						if (SteamManager.IsSteamPlatform())
						{
							// Steam builds skip the hint and open the login window straight at
							// server selection, with the agreement checks run against the device
							// ID.
							UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", (UIWindow layer) => {

								var window = layer as LoginMainMessagebox;
								window.init();
								window.showSelectSever();
								window.CheeckAgreement(PassportServer.UDID_FOR_PP);
								window.setAgreementCheckList(UserSettings.Agreement(PassportServer.UDID_FOR_PP));
							});
						}
						else
						{
							// 自动登录,如果是游客登陆,且存储的key不为空,则进行自动登录
							if (UserPassportData.hasLoginGameKey())
							{
								// This is set before the welcome notice, so clicks are ignored
								// while the notice shows and the server login runs.
								// OnLoginGameServer clears it if the login fails.
								enteringGame = true;
								NoticeUI.Create("ui_login_welcome", new string[] { UserPassportData.UserDisplayName }, 1,
								  () =>
								  {
									  GameServer.Instance.Login(OnLoginGameServer);
								  });
							}

							else
							{
								// With no stored key the hint is shown, and the player's click
								// then goes to OnClick.
								label_hint.SetActive(true);
							}
						}

					}
				});
			};
		};

		// A stored PersonalConceal key means consent was already given. English builds never show
		// the box.
		GameClient.Instance.NextTick(() =>
		{
			//欧服不出现隐私弹框
			//或 第一次进入游戏显示"个人信息隐私保护声明",点击"同意",继续未完成事项;点击"拒绝",则游戏不再继续执行，出现确认退出选项
			if (GameClient.Instance.m_strLanguage == "en" || PlayerPrefs.HasKey("PersonalConceal"))
			{
				GameLogin?.Invoke();
			}
			else
			{
				UISystem.Instance.CreateMessageBox("GUI/LoginRegister/LoginPersonalConcealBox", (UIMessageBox layer) =>
				{
					layer.SetCallback(ret =>
					{
						if (ret == (int)UIMessageBox.ResultButtonType.Cancel)
						{
							// Refusing the privacy statement quits the application instead of
							// continuing.
							Application.Quit();
						}
						else
						{
							// The consent is saved so the box is not shown on later launches.
							PlayerPrefs.SetInt("PersonalConceal", 1);
							GameLogin?.Invoke();
						}
					});

				});
			}
		}, 0.7f);
	}

	/// <summary>
	/// Called by GameServer.Login from the auto-login path and by PwdLogin_Login.OnLogin. It closes
	/// the loading overlay first in every case.
	/// </summary>
	public void OnLoginGameServer(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);

		if (!ret.Success)
		{
			enteringGame = false;
			label_hint.SetActive(true);
			return;
		}

		// reset seasonTime after login so that no bug will appear if season end or start
		if (ret.Data.Contains("season"))
		{
			Singleton<SeasonDataBase>.Instance.Reset(ret.Data["season"]);
		}
		ADTraceServiceController.sendGameDeviceEvent("login", "");
		// An isSetNick of 0 goes straight to entering the game. Any other value saves the Uid and
		// opens nickname setup, and OnSetNicknameFinished resumes with
		// UpdateAndEnterMainInterface.
		if (int.Parse(ret.Data["isSetNick"].ToString()) == 0)
		{
			UpdateAndEnterMainInterface();
		}
		else
		{
			GameClient.Instance.UserInfo_UID = ret.Data["Uid"].ToString();
			UISystem.Instance.CreateWindow("GUI/LoginRegister/SetNickUI");
		}
	}

	/// <summary>
	/// Awaits each step in turn. Any failed step clears enteringGame and shows the hint again, so
	/// the player can click to retry.
	/// </summary>
	async void UpdateAndEnterMainInterface()
	{
		// For this one app identifier, any UpdateMessagebox already under the same parent is
		// cancelled before a new one is created.
		if (Application.identifier == "com.renbemex.mkhx.vivo")
		{
			foreach (Transform child in gameObject.transform.parent)
			{
				if (child.name == "UpdateMessagebox")
				{
					Debug.LogWarning("have UpdateMessagebox");
					child.GetComponent<UpdateMessagebox>().Cancel();
				}
			}
		}

		// The TaskCompletionSource turns the box's callback into an await; a nonzero result counts
		// as success.
		TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
		UISystem.Instance.CreateMessageBox("GUI/LoginRegister/UpdateMessagebox", (UIMessageBox layer) =>
		{
			(layer as UpdateMessagebox).Init(true);
			(layer as UpdateMessagebox).SetCallback((success) =>
			{
				tc.SetResult(success != 0);
			});
		});
		if (!(await tc.Task))
		{
			enteringGame = false;
			label_hint.SetActive(true);
			GeneralMessageBoxController.Pop("http_io");
			return;
		}

		if (!(await GameServer.Instance.GetIndepServicesURLs()).Success)
		{
			enteringGame = false;
			label_hint.SetActive(true);
			GeneralMessageBoxController.Pop("http_io");
			return;
		}
		// The ID-binding and anti-addiction checks run only for the Chinese build with no channel
		// platform and no Steam.
		if (GameClient.Instance.m_strLanguage == "chs" && !SteamManager.IsSteamPlatform() && GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.None)
		{
			Debug.LogWarning("当前版本为中文官方版，检查实名认证和防沉迷状态");
			// A fresh source is needed because the previous one has already completed.
			tc = new TaskCompletionSource<bool>();
			UserAntindulgence.Instance.checkedBindIDStart(() =>
			{
				tc.SetResult(true);
			});
			await tc.Task;
			// A remaining time from 0 to 30 inclusive blocks entry and logs out. For example, 30
			// blocks, while 31 or a negative value passes this test.
			Debug.LogWarning("防沉迷剩余时间: " + UserAntindulgence.Instance.SurPlusTime());
			// 是否绑定了ID和是否在防沉迷规则内两个条件判断.第二个条件包括了第一个条件
			// 如果玩家没有绑定或者玩家的绑定信息是异常的
			if ((UserAntindulgence.Instance.SurPlusTime() >= 0 && UserAntindulgence.Instance.SurPlusTime() <= 30))
			{
				Debug.LogWarning("没有绑定身份证");
				GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", delegate (int ret) { });
				enteringGame = false;
				GameClient.Instance.Logout();
				return;
			}

			if (UserAntindulgence.Instance.isAbnormalIDCard)
			{
				Debug.LogWarning("绑定身份证信息异常");
				GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", delegate (int ret) { });
				enteringGame = false;
				GameClient.Instance.Logout();
				return;
			}
		}

		// The login visuals are hidden before the entry effect plays over the screen.
		login_bg.gameObject.SetActive(false);
		tween_logo.gameObject.SetActive(false);
		label_version.gameObject.SetActive(false);

		enteringGame = true;

		effect_entergame.Play();
		// The trigger shows the white cover partway through the effect. The final callback
		// replaces the root window with the main interface.
		effect_entergame.SetTrigger(() =>
		{
			sprite_whitecover.gameObject.SetActive(true);
		});
		effect_entergame.SetCallback(() =>
		{
			UISystem.Instance.CreateRootWindow("GUI/MainInterface/MainInterface", Color.white);
		});

		PluginConnect.Instance.EnterGame();
	}

	void ClickAgeAppropriate()
	{
		UISystem.Instance.CreateMessageBox(  "GUI/CompettionSeason/CommonRole" , UILayer.ZOrder.Layer_MessageBox_Medium , delegate ( UIMessageBox layer )
		{
			( layer ).GetComponent<CommonRole>( ).init( 8 ) ;
		} ) ;
	}


	/// <summary>
	/// Clears the abnormal-ID flag on each click, then acts only when this window is on top, the
	/// version check has passed and no entry is in progress.
	/// </summary>
	public void OnClick()
	{
		UserAntindulgence.Instance.isAbnormalIDCard = false;
		if (!isTopLayer)
		{
			return;
		}
		if (!prepared)
		{
			return;
		}
		if (enteringGame)
		{
			return;
		}

		// 检查渠道容器
		if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None && GameClient.Instance.m_strLanguage == "chs")
		{
			// A non-empty PluginInfo is reused from an earlier plugin login instead of starting a
			// new plugin login.
			if (PluginConnect.Instance.PluginInfo != "")
			{
				PluginLoginCallBack(PluginConnect.Instance.PluginInfo);
			}
			else
			{
				PluginConnect.Instance.Login(PluginLoginCallBack);
			}
		}
		else
		{
			// 检查Steam版登录
			if (SteamManager.IsSteamPlatform())
			{
				UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", (UIWindow layer) => {
					var window = layer as LoginMainMessagebox;
					window.init();
					window.showSelectSever();
					window.CheeckAgreement(PassportServer.UDID_FOR_PP);
					window.setAgreementCheckList(UserSettings.Agreement(PassportServer.UDID_FOR_PP));
				});
			}
			else
			{
				// The plain build opens the login window at its start view, with no server
				// selection or agreement check.
				UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", (UIWindow layer) =>
				{
					var soloWindow = layer as LoginMainMessagebox;
					soloWindow.transform.localScale = Vector3.one;
					soloWindow.init();
				});
			}

		}
	}

	// 渠道调用中文网登陆
	void PluginLoginCallBack(string info)
	{
		Debug.Log("LoginRegister  PluginLoginCallBack  info:" + info);
		// Closes the login-choice box if it is open before handing info and PluginLoginError to
		// the login window.
		LoginMsg_YYB.DestroyMsg();
		label_hint.SetActive(false);
		login_bg.gameObject.SetActive(false);
		UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", (UIWindow layer) =>
		{
			var window = layer as LoginMainMessagebox;
			window.transform.localScale = Vector3.one;
			window.initPlugin(info, PluginLoginError);
		});
	}

	public void PluginLoginError()
	{
		// Undoes what PluginLoginCallBack hid, so the player can click and retry.
		enteringGame = false;
		label_hint.SetActive(true);
		login_bg.gameObject.SetActive(true);
	}

	void OnSetNicknameFinished()
	{
		UpdateAndEnterMainInterface();

	}
}
