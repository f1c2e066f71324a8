/*
 * Runs the login screen. It picks which login panels to show for the current language and auth
 * platform. It runs phone-code, one-click, guest, Facebook, Apple and channel-plugin logins
 * against the PP passport service, then switches the same window to a server-selection view. A
 * typical path is initPlugin or init; then GetServerList fills m_ServerList and calls SetSelect to
 * choose m_DefaultServer; then a login callback calls SaveLoginData and showSelectSever; finally
 * OnSureSever logs in to the chosen game server and hands the response to OnLogin. Agreement
 * consent is stored per account key through UserSettings, with checkId holding the key in use and
 * m_pobjAgreementSure showing it as a checkbox. One messageTime deadline drives both SMS
 * countdowns in Update.
 */
using LitJson;
using P31RestKit;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login UI root panel, contains all controller logic related to UI elements both in landscape and portrait mode.
/// Currently only the account login controller pop out window is still a separate UI.
/// </summary>
public class LoginMainMessagebox : UIWindow
{
	/// <summary>
	/// Tab button for the password panel. init hides it when an auth platform is set or the build
	/// is chs-overseas, and showSelectSever hides it once a login has succeeded.
	/// </summary>
	[HideInInspector]
	public UIButton m_pobjPwdLogin;

	/// <summary>
	/// Highlight behind the password tab. OnPwdLogin turns it on, and OnPhoneLogin, OnFacebookLogin
	/// and init turn it off.
	/// </summary>
	[HideInInspector]
	public GameObject m_pobjPwdBG;

	/// <summary>
	/// Password tab caption. It is white (1, 1, 1) while the password panel is selected and grey
	/// (0.47, 0.53, 0.55) otherwise, the same colour pair used for m_labPhoneTxt.
	/// </summary>
	[HideInInspector]
	public UILabel m_labPwdTxt;

	/// <summary>
	/// Tab button for the phone-code panel. init hides it for plugin platforms, English and
	/// chs-overseas, and showSelectSever hides it after login.
	/// </summary>
	[HideInInspector]
	public UIButton m_pobjPhoneLogin;

	[HideInInspector]
	public GameObject m_pobjPhoneBG;

	[HideInInspector]
	public UILabel m_labPhoneTxt;

    /// <summary>
    /// Login password panel
    /// Landscape mode 1
    /// </summary>
	public GameObject m_pobjPwdPanel;


    /// <summary>
    /// Mobile phone login panel
    /// Landscape mode 1
    /// </summary>
	public GameObject m_pobjPhonePanel;

	/// <summary>
	/// Phone number input. init prefills it from the cached phone; checkPhone validates its text;
	/// OnSendMessage sends it; SaveLoginData stores it for login type 1; and OnAgreement and
	/// initAgreeMent use it as an agreement key.
	/// </summary>
	[HideInInspector]
	public UIInput m_objPhone;

	/// <summary>
	/// SMS code typed by the user. In the code shown, only OnMessageLogin reads it.
	/// </summary>
	[HideInInspector]
	public UIInput m_objMessage;

    /// <summary>
    /// Contrl of the countdown for receiving the verification code.
    /// Landscape mode 1
    /// </summary>
	public GameObject m_pobjCountDown;

    /// <summary>
    /// Get the phone verification code button.
    /// Landscape mode
    /// </summary>
	[HideInInspector]
	public UIButton m_pobjGetPhoneMes;


	/// <summary>
	/// Countdown text on the phone panel. Update formats it every frame with the whole seconds left
	/// until messageTime.
	/// </summary>
	public StringIDLabel m_pobjCountDownLabel;

	/// <summary>
	/// Active login button. OnSendMessage reveals it, in place of m_pobjLoginBlack, once the code
	/// request answers with a returnCode.
	/// </summary>
	[HideInInspector]
	public UIButton m_pobjLogin;

	/// <summary>
	/// Caption under m_btnTouristLogin. On mobile chs builds without an auth platform, init
	/// replaces its text so the button reads as one-click login.
	/// </summary>
	[HideInInspector]
	public UILabel m_touristLable;

	[HideInInspector]
	public UILabel m_touristLable2;

    /// <summary>
    /// A quick login button to check for local store login information. If not found, guest login.
    /// Landscape mode 1
    /// </summary>
	public UIButton m_btnTouristLogin;

    /// <summary>
    /// A quick login button to check for local store login information. If not found, guest login.
    /// Landscape mode 2
    /// </summary>
    public UIButton m_btnTouristLogin2;

    /// <summary>
    /// Quick login button for phone landscape mode 1 of the verification code
    /// </summary>
	[HideInInspector]
	public UIButton m_btnphoneLogin;

    /// <summary>
    /// Quick login button for phone verification landscape mode 2
    /// </summary>
	[HideInInspector]
	public UIButton m_btnphoneLogin2;

    /// <summary>
    /// Quick Login button for password login in landscape mode
    /// </summary>
	[HideInInspector]
	public UIButton m_btnpwdLogin;

    /// <summary>
    /// It does not work in the current version, the registration button.
    /// Landscape mode 1
    /// </summary>
	[HideInInspector]
	public UIButton m_pobjFastRegister;

    /// <summary>
    /// Landscape mode login button, the controller switches between two different states.
    /// 
    /// One: Log in button, click on log in verification phone number and verification code error will prompt.
    /// Two: Fast registration, click on the fast registration button to pop up different error prompts.
    /// </summary>
	[HideInInspector]
	public UIButton m_pobjLoginBlack;

    /// <summary>
    /// Server selection button.
    /// </summary>
	[HideInInspector]
	public UIButton m_pobjSelectSever;

    /// <summary>
    /// Server selection button, which is the root node of this function.
    /// </summary>
	public GameObject m_pobjSever;

    /// <summary>
    /// To change login state, it is to go back to the account login window.
    /// </summary>
	public GameObject m_pobjSwitchAccount;

    /// <summary>
    /// Root node of announcement.
    /// </summary>
	public GameObject m_pobjUpdateAnnouncement;

    /// <summary>
    /// Exit button, only visible on android platform.
    /// </summary>
	public GameObject m_pobjExit;

    /// <summary>
    /// The current server control panel root node, divided into landscape mode and portrait mode:
    /// landscape mode has annex scene flow and other features, portrait mode no more display.
    /// </summary>
	public GameObject m_pobjSelectSeverPanel;

	/// <summary>
	/// Raw login info from the channel plugin, set by initPlugin or FacebookPluginCallBack. For the
	/// QUICK platforms and Facebook it holds JSON that OnSureSever parses again; for the other
	/// platforms it is a plain id appended to a platform prefix to form UDID_FOR_PP.
	/// </summary>
	[HideInInspector]
	public string InfoPlugin;

	/// <summary>
	/// Facebook tab. init shows it only for English, and hides it again when
	/// AppVersionCheckController reports Facebook login disabled.
	/// </summary>
	[HideInInspector]
	public UIButton m_pobjFacebookLogin;

	[HideInInspector]
	public GameObject m_pobjFacebookBG;

	/// <summary>
	/// Facebook login panel. OnFacebookLogin shows it, and the phone and password switches and
	/// showSelectSever hide it.
	/// </summary>
	public GameObject m_pobjFacebookPanel;

	[HideInInspector]
	public UIButton m_pobjFBGuestLogin;

	[HideInInspector]
	public UIButton m_pobjFBLogin;

	/// <summary>
	/// iOS Facebook button. The English setup in init hides it and shows m_pobjFBLogin instead.
	/// </summary>
	[HideInInspector]
	public GameObject m_pobjFBLogin_IOS;

	/// <summary>
	/// Apple login root. The English setup in init hides it; OnClickedAppleLoginBtn is the handler
	/// for the login itself.
	/// </summary>
	public GameObject m_pobjAppleLogin;

    /// <summary>
    /// The root node of the agreement panel for the iphone and ipad verification phone numbers.
    /// </summary>
	public GameObject m_pobjCheckList;

    /// <summary>
    /// I have selected and agreed with the protocol, click the selected state after the representation.
    /// </summary>
	public GameObject m_pobjAgreementSure;

    /// <summary>
    /// Protocol panel, used to display the contents of the agreement.
    /// </summary>
    public GameObject m_pobjAgreementView;

    /// <summary>
    /// Agreement panel opened from the user agreement and privacy policy links.
    /// </summary>
    public GameObject m_pobjAgreementView_new;

    /// <summary>
    /// Forgot the password root node.
    /// </summary>
	public GameObject m_pobjForgotPassword;


    /// <summary>
    /// Real-name authentication
    /// </summary>
    public GameObject Authentication;


    /// <summary>
    /// Root node for card binding at risk of fraud
    /// </summary>
    public GameObject AbnormalIDCard;


    /// <summary>
    /// Prompt text for ID card anomalies
    /// </summary>
    public UILabel AbnormalIDCardTips;


    /// <summary>
    /// Log out account button in login window.
    /// </summary>
    public GameObject m_pobjDeleteUser;


    /// <summary>
    /// One-click login switch. Only enabled on Android and iOS.
    /// </summary>
    private bool isShowAutoLogin;


    /// <summary>
    /// Status marker for one-click login.
    /// </summary>
    private bool isAutoLogin;


    /// <summary>
    /// An event that is triggered when login is completed.
    /// </summary>
    private Action cb;


    /// <summary>
    /// Logo image. Landscape mode 1 2.
    /// </summary>
	public GameObject[] logo;


    /// <summary>
    /// Current version number.
    /// </summary>
	public UILabel label_version;


    /// <summary>
    /// Reminder for registration code name. Chinese to Chinese, Taiwan to Taiwan, English to English.
    /// </summary>
	public GameObject[] tips;


    /// <summary>
    /// Mark whether the user has an abnormal ID. Set PP the backend, normal users will not be marked as abnormal status
    /// </summary>
    public bool isAbnormalIDCard;


    /// <summary>
    /// The ID card binding panel. 
    /// </summary>
    public GameObject m_objBindIDPanel;


    /// <summary>
    /// The ID card binding panel for Abnormal user.
    /// </summary>
    public GameObject m_objAbnormalBindIDPanel;


    /// <summary>
    /// Name input box.
    /// </summary>
	public UIInput m_objName;


    /// <summary>
    /// ID card input box.
    /// </summary>
	public UIInput m_objID;


    /// <summary>
    /// Name input box.
    /// </summary>
    public UIInput m_objAbnormalName;


    /// <summary>
    ///  ID card input box.
    /// </summary>
    public UIInput m_objAbnormalID;


    /// <summary>
    /// Change the length of time we get the phone verification code.
    /// </summary>
    private float messageTime;



    /// <summary>
    /// Identifier returned by the Apple plugin on success (code 0). OnClickedAppleLoginBtn copies
    /// it to GameClient, and the AppleID case of OnSureSever passes it to LoginByAppleID.
    /// </summary>
    private string AppleID;

    /// <summary>
    /// Whether the server confirmation is locked.
    /// </summary>
	private bool hasOnSureSever;

    /// <summary>
    /// Selection server list.
    /// </summary>
	private JsonData m_ServerList;

    /// <summary>
    /// Login server
    /// </summary>
	public GameServerItem m_DefaultServer;

	/// <summary>
	/// Shows the selected server's name. SetSelect appends the maintenance text when gsState is
	/// "6".
	/// </summary>
	public UILabel m_labelNowServer;

	/// <summary>
	/// Role name the account has on the selected server. showUserNickName fills it from
	/// m_UsedServerList, or clears it when there is no match.
	/// </summary>
	public UILabel m_labelNickName;

	/// <summary>
	/// Icon next to the nickname. It is visible only while showUserNickName has found a role for
	/// the selected server.
	/// </summary>
	public GameObject m_iconNickName;

	/// <summary>
	/// Static, so it keeps its value when Switch_Account builds a new copy of this window.
	/// GetServerList sets it the first time a cached server is found on a plugin platform in chs.
	/// </summary>
	public static bool hasAutoSelectSever;

	/// <summary>
	/// Servers this account has played on, parsed from GetUsedGameServers. It stays null until that
	/// call returns a list, and showUserNickName shows nothing while it is null.
	/// </summary>
	private JsonData m_UsedServerList;

	/// <summary>
	/// Which text AgreementMessagebox shows. OnOpenAgreement sets "1" and OnPrivacyClause sets "2",
	/// and CheeckAgreement passes whatever value is current when it opens m_pobjAgreementView.
	/// </summary>
	public string clause;

	/// <summary>
	/// Phone-binding panel. OnClickTouristLogin opens it on return code 60020, and BindPhone_Return
	/// closes it.
	/// </summary>
	public GameObject BindPhonePanel;

	public UIInput BindPhone_m_objPhone;

	public UIInput BindPhone_m_objMessage;

	/// <summary>
	/// Countdown shown on the binding panel. BindPhone_SendMessage starts it, and Update hides it
	/// once messageTime has passed.
	/// </summary>
	public GameObject BindPhone_m_pobjCountDown;

	public UIButton BindPhone_m_pobjGetPhoneMes;

	/// <summary>
	/// Countdown text on the binding panel. Update formats it with the same value as
	/// m_pobjCountDownLabel, because both read messageTime.
	/// </summary>
	public StringIDLabel BindPhone_m_pobjCountDownLabel;

	/// <summary>
	/// Length in seconds of the SMS resend wait, added to Time.time to get messageTime.
	/// </summary>
	private int countTime = 60;

	private string select = "rect_lanseyeqian1";

	private string unselect = "rect_shenlanseyeqian1";

	/// <summary>
	/// Key under which agreement consent is read and written in UserSettings. CheeckAgreement or
	/// the CheckId setter assigns it before a login. showSelectSever, CheckSavedAgree,
	/// setAgreementCheckList and OnAgreement read it. It starts empty, so OnAgreement falls back to
	/// the device UDID until it is set.
	/// </summary>
	private string checkId = "";

	/// <summary>
	/// 1 selects the guest binding calls in BindPhone_SendMessage and BindPhone_SureBind; any other
	/// value selects the account binding calls. OnClickTouristLogin sets it to 1 before opening the
	/// panel.
	/// </summary>
	public int bind_type = 1;

	/// <summary>
	/// Account name passed as the last argument to every phone-binding call. OnClickTouristLogin
	/// clears it for the guest case.
	/// </summary>
	public string UserName = "";

	protected override void OnLoad(UISystem.Navigation op)
	{
		// Builds the version label from GameClient fields; for example version 1.0 and build time
		// T give "ver: 1.0 Build: T".
		string versionText = "ver: " + GameClient.Instance.m_strGameVersion + " Build: " + GameClient.Instance.m_strBuildTime;
		label_version.text = versionText;
		// Hides every logo first, so that only the one chosen by language below is visible. For
		// languages other than en and chs, no logo and no tip is switched on.
		for(int i = 0; i < logo.Length; i++)
		{
			logo[i].SetActive(value: false);
		}
		// Index 1 of logo and tips belongs to en and index 0 to chs, so both arrays need at least
		// two entries for the en branch.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			tips[1].SetActive(value: true);
			logo[1].SetActive(value: true);
		}
		else if(GameClient.Instance.m_strLanguage == "chs")
        {
			tips[0].SetActive(value: true);
			logo[0].SetActive(value: true);
		}
	}

	/// <summary>
	/// Entry point for channel-plugin logins. It stores the plugin info and the callback, derives
	/// PP.PassportServer.UDID_FOR_PP from them, then runs init. UDID_FOR_PP also serves as the
	/// agreement key that initAgreeMent, OnAgreement and OnSureSever use on these platforms, so it
	/// must be set before init.
	/// </summary>
	public void initPlugin(string info, Action callback)
	{
		InfoPlugin = info;
		cb = callback;
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_OPPOSDK)
		{
			// In native test mode the OPPO id is replaced by a fixed test id, which gives the key
			// OPPO_OPPO_TEST_SSOID.
			if (PluginConnect.Instance.isNativeTest)
			{
				InfoPlugin = "OPPO_TEST_SSOID";
			}
			PP.PassportServer.UDID_FOR_PP = "OPPO_" + InfoPlugin;
		}
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_HUAWEI)
		{
			// ANDROID_HUAWEI and Honor prefix the raw plugin id; for example id abc becomes
			// huawei_abc or honor_abc. OnSureSever rebuilds the same value before logging in.
			PP.PassportServer.UDID_FOR_PP = "huawei_" + InfoPlugin;
		}
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.Honor)
		{
			PP.PassportServer.UDID_FOR_PP = "honor_" + InfoPlugin;
		}
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.UCGame)
		{
			// UCGame uses the plugin info as the key with no prefix.
			PP.PassportServer.UDID_FOR_PP = InfoPlugin;
		}
		// Both QUICK variants receive JSON with uid, userToken and channel. The key becomes dashi_
		// + channel + @ + uid, with quotes removed from uid. With the test JSON, channel 0 and uid
		// QUICK_TEST_UID give dashi_0@QUICK_TEST_UID.
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK || GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
		{
			JsonData pluginInfo;
			if (PluginConnect.Instance.isNativeTest)
			{
				pluginInfo = JsonMapper.ToObject<JsonData>("{\"uid\":\"QUICK_TEST_UID\",\"userToken\":\"QUICK_TEST_USER_TOKEN\",\"channel\":\"0\"}");
			}
			else
			{
				pluginInfo = JsonMapper.ToObject<JsonData>(InfoPlugin);
			}
			PP.PassportServer.UDID_FOR_PP = "dashi_" + pluginInfo["channel"].ToString() + "@" + pluginInfo["uid"].ToString().Replace("\"", "");
		}
		// init runs last, so initAgreeMent inside it sees the UDID_FOR_PP just set.
		init();
	}

    /// <summary>
    /// This interface is used to open the account cancellation UI panel.
    /// </summary>
	public void OnClickDeleteUser()
	{
		// Opens the account deletion box on the medium message-box layer and calls its Init once
		// the box exists.
		UISystem.Instance.CreateMessageBox("GUI/LoginRegister/DeleteUserAccount", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox layer)
		{
			layer.GetComponent<DeleteUserAccount>().Init();
		});
	}

    /// <summary>
    /// Open the update announcement interface.
    /// </summary>
	public void OnClickUpdateTips()
	{
		UpdateAnnouncementMgr.RequerUpdateTips(false);
	}

    /// <summary>
    /// This interface is used to initialize the login panel.
    /// </summary>
	public void init()
	{

		// Starts from the phone-code layout: phone panel shown, password panel hidden, phone tab
		// highlighted, countdown off, and every post-login button hidden. The blocks after
		// GetServerList override this layout for auth platforms, English and chs-overseas builds.
		base.gameObject.SetActive(value: true);
		// The password panel is initialised before it is hidden, so its account field is ready
		// when OnPwdLogin, OnAgreement or initAgreeMent reads it.
		m_pobjPwdPanel.GetComponent<PwdLogin_Login>().init();
		// Real-name and abnormal-ID prompts start hidden; showSelectSever decides whether to show
		// them after a login.
		Authentication.gameObject.SetActive(false);
		AbnormalIDCard.SetActive(false);
		m_pobjPwdPanel.gameObject.SetActive(value: false);
		m_pobjPhonePanel.gameObject.SetActive(value: true);
		m_pobjCountDown.gameObject.SetActive(value: false);
		m_pobjGetPhoneMes.gameObject.SetActive(value: true);

		// Prefills the last phone that OnSendMessage saved to the account cache.
		m_objPhone.text = UserSettings.cachedAccounts.phone;

		m_objPhone.defaultText = LanguageSystem.Instance.IDTable.GetUIString("ui_TiptopBindingPhone_Phone");

		m_pobjLogin.gameObject.SetActive(value: false);
		m_pobjFastRegister.gameObject.SetActive(value: false);
		m_pobjLoginBlack.gameObject.SetActive(value: true);
		m_pobjFacebookLogin.gameObject.SetActive(value: false);
		m_pobjFacebookPanel.SetActive(value: false);
		Debug.Log("game init");
		m_pobjPhoneBG.gameObject.SetActive(value: true);
		m_pobjPhoneLogin.gameObject.SetActive(value: true);
		m_labPhoneTxt.color = new Color(1f, 1f, 1f, 1f);
		m_pobjPwdBG.gameObject.SetActive(value: false);
		// Grey marks the unselected tab; OnPwdLogin and OnPhoneLogin swap this colour with white.
		m_labPwdTxt.color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
		m_pobjSever.gameObject.SetActive(value: false);
		m_pobjSwitchAccount.gameObject.SetActive(value: false);
		m_pobjUpdateAnnouncement.gameObject.SetActive(value: false);
		m_pobjExit.gameObject.SetActive(value: false);
		m_pobjDeleteUser.gameObject.SetActive(value: false);
		m_pobjSelectSever.gameObject.SetActive(value: false);
		// Requests the server list asynchronously. Its callback selects m_DefaultServer and, for
		// plugin platforms in chs, may move straight to showSelectSever, so the layout set after
		// this call can be replaced when the reply arrives.
		GetServerList();
		m_pobjSelectSeverPanel.SetActive(value: false);
		// The checkbox starts unticked; initAgreeMent, when it runs below, ticks it from stored
		// consent.
		m_pobjAgreementSure.SetActive(value: false);
		// With any auth platform the identity comes from initPlugin, so the manual phone and
		// password controls are hidden and consent is loaded for UDID_FOR_PP.
		if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None)
		{
			m_pobjSelectSeverPanel.SetActive(value: false);
			m_pobjPhonePanel.gameObject.SetActive(value: false);
			m_pobjGetPhoneMes.gameObject.SetActive(value: false);
			m_pobjLoginBlack.gameObject.SetActive(value: false);
			m_pobjPhoneLogin.gameObject.SetActive(value: false);
			m_pobjPwdLogin.gameObject.SetActive(value: false);
			initAgreeMent();
		}
		// English builds offer the Facebook and password tabs, with the Facebook panel open by
		// default and Apple hidden.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_pobjPhonePanel.gameObject.SetActive(value: false);
			m_pobjPhoneLogin.gameObject.SetActive(value: false);
			m_pobjSelectSeverPanel.SetActive(value: false);
			m_pobjFacebookLogin.gameObject.SetActive(value: true);
			m_pobjPwdLogin.gameObject.SetActive(value: true);
			m_pobjFacebookPanel.SetActive(value: true);
			m_pobjFBGuestLogin.gameObject.SetActive(value: true);
			m_pobjFBLogin.gameObject.SetActive(value: true);
			m_pobjFBLogin_IOS.gameObject.SetActive(value: false);
			m_pobjAppleLogin.gameObject.SetActive(value: false);
			// A child named _static_board(Clone) is hidden when present; Find returns null
			// otherwise, which the check guards against.
			if (base.transform.Find("_static_board(Clone)") != null)
			{
				base.transform.Find("_static_board(Clone)").gameObject.SetActive(value: false);
			}
			initAgreeMent();
			// When the version check disables Facebook, the password panel opens in its place and
			// the Facebook tab is removed.
			if (!AppVersionCheckController.Instance.enableFacebookLogin)
			{
				OnPwdLogin();
				m_pobjFacebookLogin.gameObject.SetActive(value: false);
			}
		}
		else if (GameClient.Instance.isChsOverseas)
		{
			// chs-overseas builds offer password login alone, so both tabs are hidden and the
			// password panel is opened.
			m_pobjPwdLogin.gameObject.SetActive(value: false);
			m_pobjPhoneLogin.gameObject.SetActive(value: false);
			OnPwdLogin();
		}
		// On Android and iPhone the tourist buttons remain. For chs with no auth platform and not
		// overseas, they become one-click buttons, and the method returns at that point.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (GameClient.Instance.m_strLanguage == "chs" && GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.None && !GameClient.Instance.isChsOverseas)
			{
				// With isShowAutoLogin set, OnClickTouristLogin runs AliAutoLogin instead of the
				// guest login; isAutoLogin resets until a one-click login succeeds.
				isShowAutoLogin = true;
				isAutoLogin = false;
				m_touristLable.GetComponent<StringIDLabel>().text = "本机登录";
				m_touristLable2.GetComponent<StringIDLabel>().text = "本机登录";
				return;
			}
		}
		else
		{
			// On other platforms the tourist buttons are removed, and the three quick-login
			// buttons are moved to the same spot, (-22, -130, 1).
			m_btnTouristLogin.gameObject.SetActive(value: false);
			m_btnTouristLogin2.gameObject.SetActive(value: false);
			m_btnphoneLogin.transform.localPosition = new Vector3(-22f, -130f, 1f);
			m_btnpwdLogin.transform.localPosition = new Vector3(-22f, -130f, 1f);
			m_btnphoneLogin2.transform.localPosition = new Vector3(-22f, -130f, 1f);
		}
	}

    /// <summary>
    /// This interface is used to open the service-selection panel.
    /// </summary>
	public void showSelectSever()
	{
		// Switches the window from login controls to the server view after a passport login. It
		// first requests the used-server list so the nickname can be shown once the reply arrives.
		GetUsedLoginGameServers();
		m_pobjPhonePanel.gameObject.SetActive(value: false);
		m_pobjGetPhoneMes.gameObject.SetActive(value: false);
		m_pobjLoginBlack.gameObject.SetActive(value: false);
		m_pobjPhoneLogin.gameObject.SetActive(value: false);
		m_pobjPwdLogin.gameObject.SetActive(value: false);
		m_pobjPwdPanel.gameObject.SetActive(value: false);
		m_pobjCheckList.gameObject.SetActive(value: false);
		m_pobjSelectSeverPanel.SetActive(value: true);
		m_pobjSever.gameObject.SetActive(value: true);
		m_pobjUpdateAnnouncement.gameObject.SetActive(value: true);
		// chs shows the agreement row under the server panel, at (11, -30, 0). The checkbox is
		// ticked from the consent stored for checkId.
		if (GameClient.Instance.m_strLanguage == "chs")
		{
			m_pobjCheckList.transform.localPosition = new Vector3(11f, -30f, 0f);
			m_pobjCheckList.gameObject.SetActive(value: true);
			m_pobjAgreementSure.SetActive(UserSettings.Agreement(checkId));
			// After a one-click login the checkbox is cleared. In that mode CheckSavedAgree reads
			// the checkbox, so OnSureSever waits until the user ticks it again.
			if (isAutoLogin)
			{
				m_pobjAgreementSure.SetActive(value: false);
			}
		}
		else
		{
			// Outside chs, the switch-account and delete buttons appear unless running on Steam,
			// and the Facebook controls are removed.
			m_pobjSwitchAccount.gameObject.SetActive(!SteamManager.IsSteamPlatform());
			m_pobjDeleteUser.gameObject.SetActive(!SteamManager.IsSteamPlatform());
			m_pobjFacebookPanel.gameObject.SetActive(value: false);
			m_pobjFacebookLogin.gameObject.SetActive(value: false);
		}
		// Account logins in chs (no auth platform, not Steam) get the switch and delete buttons
		// and the real-name checks. Among plugin platforms, ANDROID_QUICK shows the exit button,
		// ANDROID_QUICK_Mi hides it, and ANDROID_HUAWEI shows delete.
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.None && !SteamManager.IsSteamPlatform())
		{
			if (GameClient.Instance.m_strLanguage == "chs")
			{
				m_pobjSwitchAccount.gameObject.SetActive(value: true);
				m_pobjDeleteUser.gameObject.SetActive(value: true);

				// Registers CheckBindID as the callback of the binding check and also runs it at
				// once, so the prompt matches the current isBindIdentity value straight away.
				UserAntindulgence.Instance.checkedBindIDStart(CheckBindID);
				CheckBindID();

				// Accounts flagged abnormal by a login reply see the abnormal-ID panel with its
				// localized tip; OnSureSever also refuses to continue while the flag is set.
				if (UserPassportData.isAbnormalIDCard)
				{
					AbnormalIDCard.SetActive(true);
					AbnormalIDCardTips.text = LanguageSystem.Instance.IDTable.GetUIString("AbnormalIDCard");
				}
			}
		}
		else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK)
		{
			m_pobjExit.gameObject.SetActive(value: true);
		}
		else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
		{
			m_pobjExit.gameObject.SetActive(value: false);
			
		}
		else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_HUAWEI)
		{
			m_pobjDeleteUser.gameObject.SetActive(value: true);
		}
	}

    /// <summary>
    /// Check the real name.
    /// </summary>
	public void CheckBindID()
	{
		// If no identity is bound, the authentication prompt is shown with its input panel closed,
		// and OnBindID opens the inputs. If an identity is bound, the prompt is hidden.
		if (!UserAntindulgence.isBindIdentity)
		{
            m_objBindIDPanel.gameObject.SetActive(false);
            Authentication.gameObject.SetActive(true);
        }
		else
		{
			Authentication.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Open the real name of the panel.
    /// </summary>
	private void OnBindID()
    {
        m_objBindIDPanel.gameObject.SetActive(true);
    }


    /// <summary>
    /// Open the real name of the abnormal panel.
    /// </summary>
	private void OnAbnormalBindID()
    {
        m_objAbnormalBindIDPanel.gameObject.SetActive(true);
    }


    /// <summary>
    /// Bind real name.
    /// </summary>
	private void BindID_SureBind()
	{
		// Sends the name and ID number from the normal binding panel for
		// UserPassportData.UserName.
		string name = m_objName.text;
		string cardID = m_objID.text;
		PP.PassportAccount.BindIDCard(UserPassportData.UserName, cardID, name, delegate (PP.CallbackData callback)
		{
			// Clears the loading indicator before reading the result. On a failed call nothing
			// else changes and the panel stays open for another try.
			UISystem.Instance.OnLoadOK(base.gameObject);
			if (!callback.Success)
			{
				return;
			}
			// Return code 90424 shows the AntiDulgenrence_14 box and leaves the panels open. Any
			// other successful reply counts as a completed binding.
			if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null && callback.data["returnCode"].ToString() == "90424")
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("AntiDulgenrence_14");
				});
			}
			else
			{
				PP.PassportServer.ShowPassportError("bindIDSuccess");
				m_objBindIDPanel.gameObject.SetActive(false);
				Authentication.gameObject.SetActive(false);
				// Re-runs the binding check with CheckBindID as callback, so the authentication
				// prompt follows the new state.
				UserAntindulgence.Instance.checkedBindIDStart(CheckBindID);
			}
		});
	}


    /// <summary>
    /// Real name of the abnormal user to bond.
    /// </summary>
    private void BindID_Abnormal_SureBind()
    {
        // Same flow as BindID_SureBind, using the abnormal panel's inputs. On success it also
        // clears UserPassportData.isAbnormalIDCard, which lets OnSureSever pass its abnormal-ID
        // gate.
        string name = m_objAbnormalName.text;
        string cardID = m_objAbnormalID.text;
        PP.PassportAccount.BindIDCard(UserPassportData.UserName, cardID, name, delegate (PP.CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            if (!callback.Success)
            {
                return;
            }
            if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null && callback.data["returnCode"].ToString() == "90424")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
                {
                    layer.GetComponent<AlphaBox>().Init("AntiDulgenrence_14");
                });
            }
            else
            {
                PP.PassportServer.ShowPassportError("bindIDSuccess");
                UserPassportData.isAbnormalIDCard = false;
                m_objAbnormalBindIDPanel.gameObject.SetActive(false);
                AbnormalIDCard.gameObject.SetActive(false);
                UserAntindulgence.Instance.checkedBindIDStart(CheckBindID);
            }
        });
    }


    /// <summary>
    /// Callback for real name authentication.
    /// </summary>
    private void OnGetAward(GameServer.Response ret)
	{
		// Only ends the loading indicator started for the request.
		UISystem.Instance.OnLoadOK(base.gameObject);
	}


    /// <summary>
    /// Hide the real name authentication panel.
    /// </summary>
    private void HideBind_ID()
    {
        m_objBindIDPanel.gameObject.SetActive(false);
    }


    /// <summary>
    /// Hide the real name of the abnormal authentication panel.
    /// </summary>
    private void HideAbnormalBind_ID()
    {
        m_objAbnormalBindIDPanel.gameObject.SetActive(false);
    }

	
    /// <summary>
    /// Count down the time to receive the SMS verification code.
    /// </summary>
	public void Update()
	{
		// Both integer parts are taken before subtracting. For example, a code sent at Time.time
		// 100.7 sets messageTime to 160.7; at 101.2 the labels show 160 - 101 = 59.
		if (messageTime > Time.time)
		{
			int secondsLeft = (int)messageTime - (int)Time.time;
			m_pobjCountDownLabel.Format(secondsLeft.ToString());
			BindPhone_m_pobjCountDownLabel.Format(secondsLeft.ToString());
		}
		else
		{
			// After the deadline, and before any code was sent while messageTime is 0, both
			// countdowns are hidden and both send buttons shown. This repeats every frame.
			m_pobjCountDown.gameObject.SetActive(value: false);
			m_pobjGetPhoneMes.gameObject.SetActive(value: true);
			BindPhone_m_pobjCountDown.gameObject.SetActive(value: false);
			BindPhone_m_pobjGetPhoneMes.gameObject.SetActive(value: true);
		}
	}

    /// <summary>
    /// Send the phone verification code to UIButton.OnClick.
    /// </summary>
	private void OnSendMessage()
	{
		// The phone is saved to the account cache before the request, so init can prefill it next
		// time even if the request fails.
		if (checkPhone())
		{
			UserSettings.cachedAccounts.SavePhone(m_objPhone.text);
			UISystem.Instance.StartLoading(base.gameObject);
			PP.PassportAccount.GetPhoneMessage(m_objPhone.text, delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				callback.res = 0;
				if (!callback.Success)
				{
					return;
				}
				// A returnCode in the reply swaps the grey login button for the active one and
				// shows the success text. The countdown starts on any successful reply, with or
				// without it.
				if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
				{
					callback.data["returnCode"].ToString();
					m_pobjLogin.gameObject.SetActive(value: true);
					m_pobjFastRegister.gameObject.SetActive(value: false);
					m_pobjLoginBlack.gameObject.SetActive(value: false);
					PP.PassportServer.ShowPassportError("GetPhoneSuccess");
				}
				m_pobjCountDown.gameObject.SetActive(value: true);
				m_pobjGetPhoneMes.gameObject.SetActive(value: false);
				// Starts the 60-second wait read by Update. BindPhone_SendMessage writes the same
				// field, so a new request from either panel restarts both labels.
				messageTime = Time.time + countTime;
			});
		}
	}

    /// <summary>
    /// Checking phone number validity.
    /// </summary>
	private bool checkPhone()
	{
		// Accepts only a non-empty string of exactly 11 characters that char.IsNumber counts as
		// numeric. The first rule that fails shows its message and returns false. For example,
		// 12345678901 passes, while 1234567890 passes the digit loop and fails on length.
		bool result = true;
		string phone = m_objPhone.text;
		if (string.IsNullOrEmpty(phone))
		{
			PP.PassportServer.ShowPassportError("ui_login_PhoneNull");
			result = false;
			return result;
		}
		foreach (char c in phone)
		{
			if (!char.IsNumber(c))
			{
				PP.PassportServer.ShowPassportError("ui_login_PhoneIsNumber");
				result = false;
				return result;
			}
		}
		// A wrong length reuses the message shown for non-digit input.
		if (phone.Length != 11)
		{
			PP.PassportServer.ShowPassportError("ui_login_PhoneIsNumber");
			result = false;
		}
		return result;
	}

    /// <summary>
    /// Phone verification code login button.
    /// </summary>
	private void OnMessageLogin()
	{
		// Validates the phone and code, checks consent, then calls PhoneMessageLogin with
		// m_DefaultServer's id. This needs GetServerList to have chosen a server first.
		if (!checkPhone())
		{
			return;
		}
		if (string.IsNullOrEmpty(m_objPhone.text))
		{
			PP.PassportServer.ShowPassportError("ui_login_PhoneNull");
			return;
		}
		string smsCode = m_objMessage.text;
		if (string.IsNullOrEmpty(smsCode))
		{
			PP.PassportServer.ShowPassportError("ui_login_MessageNull");
			return;
		}
		// Only the build with this game name asks for consent before logging in. Other builds just
		// record this GameObject's name as the agreement key, which CheckSavedAgree reads later in
		// OnSureSever.
		if (GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP")
		{
			if (!CheeckAgreement(base.name))
			{
				return;
			}
		}
		else
		{
			CheckId = base.name;
		}
		UISystem.Instance.StartLoading(base.gameObject);
		string serverId = m_DefaultServer.gsId;
		PP.PassportAccount.PhoneMessageLogin(m_objPhone.text, smsCode, serverId, delegate (PP.CallbackData callback)
		{
			// 90234 marks the account abnormal before Success is checked, so the flag is set
			// whatever the outcome.
			if (callback.ReturnCode == "90234")
			{
				UserPassportData.isAbnormalIDCard = true;
			}

			if (callback.Success)
			{
				// Success with 90234 takes the binding user name from returnObjs.source, opens the
				// ID binding box and saves the login, but does not move to the server view.
				if (callback.ReturnCode == "90234")
				{
					UserPassportData.BindCardUserName = callback.data["returnObjs"]["source"].ToString();
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box)
					{
					});
					SaveLoginData(1, callback.data);
					UISystem.Instance.OnLoadOK(base.gameObject);
				}
				else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
				{
					// A reply carrying returnObjs is a completed login. It is saved as type 1, so
					// the typed phone is kept, and then the server view opens.
					DebugLog.Log("手机登录成功,进入游戏");
					UISystem.Instance.OnLoadOK(base.gameObject);
					SaveLoginData(1, callback.data);
					showSelectSever();
				}
				else
				{
					// Known codes show a matching message. After the message, the method still
					// falls through to the delayed retry below.
					if (callback.ReturnCode == "60113")
					{
						PP.PassportServer.ShowPassportError("ErrorNumber1003");
					}
					else if (callback.ReturnCode == "61107")
					{
						PP.PassportServer.ShowPassportError("VerificationCodeExpired");
					}
					else if (callback.ReturnCode == "90602")
					{
						PP.PassportServer.ShowPassportError("InvalidCaptcha");
					}
					else if (callback.ReturnCode == "90202")
					{
						PP.PassportServer.ShowPassportError("RegisterFirst");
					}
					else if (callback.ReturnCode == "90203")
					{
						PP.PassportServer.ShowPassportError("CheckSettings");
					}
					else if (callback.ReturnCode == "90102")
					{
						PP.PassportServer.ShowPassportError("DuplicateRegistration");
					}
					else if (callback.ReturnCode == "90234")
					{
						UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box)
						{
						});
						UISystem.Instance.OnLoadOK(base.gameObject);
						return;
					}
					// Successful replies without returnObjs end here. onLoginByPhone runs three
					// seconds later with the same phone, to check whether it has been activated.
					DebugLog.Log("登陆新UDID, 等待三秒后再次调用手机验证码登录");
					GameClient.Instance.NextTick(delegate
					{
						onLoginByPhone(m_objPhone.text);
					}, 3f);
				}
			}
			else
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
			}
		});
	}

    /// <summary>
    /// Login.
    /// </summary>
	private void onLoginByPhone(string phone, bool _isAutoLogin = false)
	{
		// Asks the passport service whether the phone is activated; a reply with returnObjs
		// completes the login. loginType is 2 for one-click and 1 otherwise, and SaveLoginData
		// uses it to decide whether m_objPhone's text is stored as telephone.
		PP.PassportAccount.CheckPhoneActivited(delegate (PP.CallbackData cb)
		{
			if (cb.Success)
			{
				if (cb.data.Contains("returnObjs") && cb.data["returnObjs"] != null)
				{
					int loginType = _isAutoLogin ? 2 : 1;
					if (_isAutoLogin)
					{
						isAutoLogin = true;
					}
					SaveLoginData(loginType, cb.data);
					showSelectSever();
				}
				else
				{
					// Without returnObjs the attempt ends quietly; the loading indicator is
					// removed and the panel stays.
					UISystem.Instance.OnLoadOK(base.gameObject);
				}
			}
			else
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
			}
		}, phone, _isAutoLogin);
	}


    /// <summary>
    /// Phone verification centralized login.
    /// </summary>
	private void onRegisterAccount()
	{
		// Registration by phone code goes through the same path as code login.
		OnMessageLogin();
	}


    /// <summary>
    /// One-click login.
    /// </summary>
	private void AliAutoLogin()
	{
		// One-click login. The plugin returns a token, or -1 on failure, and a failure shows the
		// Android or iOS tip. AutoNumberLogin then exchanges the token for a passport login.
		UISystem.Instance.StartLoading(base.gameObject);
		AliLoginPlugin.Instance.CallAliAutoLogin(delegate (string token)
		{
			if (token == "-1")
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				Debug.Log("一键登陆失败");
				if (Application.platform == RuntimePlatform.Android)
				{
					PP.PassportServer.ShowPassportError("AliAutoLoginTip_Android");
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					PP.PassportServer.ShowPassportError("AliAutoLoginTip_Ios");
				}
			}
			else
			{
				PP.PassportAccount.AutoNumberLogin(token, delegate (PP.CallbackData callback)
				{
					// 90234 is handled before Success is checked: the abnormal flag is set, the
					// binding user name is read from returnObjs.source, the binding box opens, and
					// the login is saved as type 2.
					if (callback.ReturnCode == "90234")
					{
						UserPassportData.isAbnormalIDCard = true;
						UserPassportData.BindCardUserName = callback.data["returnObjs"]["source"].ToString();
						UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box)
						{
						});
						SaveLoginData(2, callback.data);
						UISystem.Instance.OnLoadOK(base.gameObject);
					}
					else if (callback.Success)
					{
						if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
						{
							DebugLog.Log("手机一键登录成功,进入游戏");
							SaveLoginData(2, callback.data);
							// Marks one-click mode. showSelectSever then clears the checkbox, and
							// CheckSavedAgree requires it to be ticked again.
							isAutoLogin = true;
							// A querytime of 9999 in returnObjs also sets the abnormal flag and
							// shows the AbnormalIDCard message before the server view opens.
							if (callback.data["returnObjs"].Contains("querytime") && callback.data["returnObjs"]["querytime"].ToString() == "9999")
							{
								UserPassportData.isAbnormalIDCard = true;
								PP.PassportServer.ShowPassportError("AbnormalIDCard");
							}
							showSelectSever();
						}
						else if (callback.data.Contains("returnMsg") && callback.data["returnMsg"] != null)
						{
							// With no returnObjs but a returnMsg, that message is passed as the
							// phone to onLoginByPhone three seconds later, in one-click mode.
							string returnMsg = callback.data["returnMsg"].ToString();
							GameClient.Instance.NextTick(delegate
							{
								onLoginByPhone(returnMsg, _isAutoLogin: true);
							}, 3f);
						}
					}
					else
					{
						UISystem.Instance.OnLoadOK(base.gameObject);
					}
				});
			}
		});
	}

    /// <summary>
    /// Quick login button for guest login.
    /// </summary>
	private void OnClickTouristLogin()
	{
		// On mobile chs builds where init enabled one-click, this button runs AliAutoLogin instead
		// of the guest login.
		if (isShowAutoLogin)
		{
			AliAutoLogin();
			return;
		}
		// Forces the account path, so OnSureSever later uses SwitchServer rather than a plugin
		// login.
		GameClient.Instance.m_eAuthPlatforms = GameClient.AuthPlatform.None;
		// An empty device id, or one starting with wp7test, cannot log in and shows the
		// cantloginWP box.
		if (string.IsNullOrEmpty(GameClient.Instance.UDID) || GameClient.Instance.UDID.StartsWith("wp7test"))
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
			{
				layer.GetComponent<AlphaBox>().Init("cantloginWP");
			});
			return;
		}
		// Consent for guest login is keyed by the device UDID.
		if (GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP")
		{
			if (!CheeckAgreement(GameClient.Instance.UDID))
			{
				return;
			}
		}
		else
		{
			CheckId = GameClient.Instance.UDID;
		}
		UISystem.Instance.StartLoading(base.gameObject);
		// LoginByUdid passes m_DefaultServer.gsId, so a server must already be selected.
		if (GameClient.Instance.isPassport)
		{
			PP.PassportAccount.LoginByUdid(delegate (PP.CallbackData callback)
			{
				// 90235 stops the login with an error, whether or not Success is set.
				if (callback.ReturnCode == "90235")
				{
					UISystem.Instance.OnLoadOK(base.gameObject);
					PP.PassportServer.ShowPassportError("PPLoginError_MainLand");
					return;
				}
				if (callback.Success)
				{
					// 60020 opens the bind-phone panel in guest mode (bind_type 1, empty UserName)
					// instead of continuing.
					if (callback.data.Contains("returnCode") && callback.ReturnCode == "60020")
					{
						bind_type = 1;
						UserName = "";
						BindPhonePanel.SetActive(value: true);
						UISystem.Instance.OnLoadOK(base.gameObject);
						return;
					}
					// The remaining codes only show a message. The method still moves to the
					// server view after any of them.
					if (callback.ReturnCode == "60014")
					{
						PP.PassportServer.ShowPassportError("RegisterFirst");
					}
					else if (callback.ReturnCode == "94019")
					{
						PP.PassportServer.ShowPassportError("Relogin");
					}
					else if (callback.ReturnCode == "90202")
					{
						PP.PassportServer.ShowPassportError("RegisterFirst");
					}
					else if (callback.ReturnCode == "90203")
					{
						PP.PassportServer.ShowPassportError("CheckSettings");
					}
					else if (callback.ReturnCode == "90231")
					{
						PP.PassportServer.ShowPassportError("passport_90231");
					}
					else if (callback.ReturnCode == "90406")
					{
						PP.PassportServer.ShowPassportError("DuplicateRegistration");
					}
					else if (callback.ReturnCode == "90102")
					{
						PP.PassportServer.ShowPassportError("DuplicateRegistration");
					}
					else if (callback.ReturnCode == "90401")
					{
						PP.PassportServer.ShowPassportError("NoUser");
					}
					UISystem.Instance.OnLoadOK(base.gameObject);
					showSelectSever();
				}
				else
				{
					UISystem.Instance.OnLoadOK(base.gameObject);
				}
			}, m_DefaultServer.gsId);
		}
	}

    /// <summary>
    /// Save the login data locally. 
    /// </summary>
    /// <param name="loginType"></param>
    /// <param name="_data"></param>
	private void SaveLoginData(int loginType, JsonData _data)
	{
		// Adds the selected server's fields to returnObjs and writes returnObjs through
		// UserPassportData.writePassPort. Both returnObjs and its userName must be present. Null
		// data is only logged.
		if (_data == null)
		{
			Debug.Log("登陆信息保存失败！！！登陆类型： " + loginType.ToString());
		}
		else
		{
			// Both login types are saved with pp_login_type phone. Only type 1 stores the typed
			// phone, which the default branch of OnSureSever copies back when the stored type is
			// phone.
			_data["returnObjs"]["pp_login_type"] = "phone";
			if (loginType == 1)
			{
				_data["returnObjs"]["telephone"] = m_objPhone.text;
			}
			_data["returnObjs"]["GS_CHAT_PORT"] = m_DefaultServer.gsChatPort;
			_data["returnObjs"]["GS_CHAT_IP"] = m_DefaultServer.gsChatIp;
			_data["returnObjs"]["GS_NAME"] = m_DefaultServer.gsName;
			_data["returnObjs"]["GS_PORT"] = m_DefaultServer.gsPort;
			_data["returnObjs"]["GS_DESC"] = m_DefaultServer.gsDesc;
			_data["returnObjs"]["GS_IP"] = m_DefaultServer.gsIp;
			_data["returnObjs"]["GS_TYPE"] = m_DefaultServer.gsServiceType;
			_data["returnObjs"]["GS_ID"] = m_DefaultServer.gsId;
			// Joins server and account name; for example GS_NAME S1 and userName u123 give
			// S1-u123.
			_data["returnObjs"]["GS_USER_NAME"] = _data["returnObjs"]["GS_NAME"].ToString() + "-" + _data["returnObjs"]["userName"].ToString();
			UserPassportData.writePassPort(_data["returnObjs"].ToJson());
		}
	}

    /// <summary>
    /// Login callback.
    /// </summary>
	private void OnLogin(GameServer.Response ret)
	{
		// Closes this window whether or not the game server login worked. On success, the
		// LoginRegisterUI now on top receives the response.
		if (!ret.Success)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			UISystem.Instance.Backward(base.gameObject);
			return;
		}
		UISystem.Instance.OnLoadOK(base.gameObject);
		UISystem.Instance.Backward(base.gameObject);
		// If the top window is not a LoginRegisterUI, Logout is called and the top window is read
		// again before passing the response on.
		LoginRegisterUI loginRegisterUI = UISystem.Instance.TopWindow as LoginRegisterUI;
		if (loginRegisterUI == null)
		{
			GameClient.Instance.Logout();
			loginRegisterUI = UISystem.Instance.TopWindow as LoginRegisterUI;
		}
		loginRegisterUI.OnLoginGameServer(ret);
	}

    /// <summary>
    /// Password login panel displays logic.
    /// </summary>
	public void OnPwdLogin()
	{
		// Shows the password panel and highlights its tab. initAgreeMent runs after the panels
		// change, because it decides from which panel is active.
		m_pobjFacebookPanel.gameObject.SetActive(value: false);
		m_pobjPwdPanel.gameObject.SetActive(value: true);
		m_pobjPhonePanel.gameObject.SetActive(value: false);
		m_pobjFacebookBG.gameObject.SetActive(value: false);
		m_pobjPhoneBG.gameObject.SetActive(value: false);
		m_labPhoneTxt.color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
		m_pobjPwdBG.gameObject.SetActive(value: true);
		m_labPwdTxt.color = new Color(1f, 1f, 1f, 1f);
		initAgreeMent();
	}

    /// <summary>
    /// Phone number login panel displays logic.
    /// </summary>
	private void OnPhoneLogin()
	{
		// Mirror of OnPwdLogin for the phone panel; initAgreeMent reloads consent for the phone or
		// the device id.
		m_pobjFacebookPanel.gameObject.SetActive(value: false);
		m_pobjPwdPanel.gameObject.SetActive(value: false);
		m_pobjPhonePanel.gameObject.SetActive(value: true);
		m_pobjPhoneLogin.gameObject.SetActive(value: true);
		m_pobjPhoneBG.gameObject.SetActive(value: true);
		m_labPhoneTxt.color = new Color(1f, 1f, 1f, 1f);
		m_pobjPwdBG.gameObject.SetActive(value: false);
		m_labPwdTxt.color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
		initAgreeMent();
	}

    /// <summary>
    /// Facebook panel display logic.
    /// </summary>
	private void OnFacebookLogin()
	{
		// Shows the Facebook panel with both other tabs grey. Unlike the other two switches, it
		// does not reload consent.
		m_pobjFacebookPanel.gameObject.SetActive(value: true);
		m_pobjPwdPanel.gameObject.SetActive(value: false);
		m_pobjPhonePanel.gameObject.SetActive(value: false);
		m_pobjFacebookBG.SetActive(value: true);
		m_pobjPhoneBG.gameObject.SetActive(value: false);
		m_labPhoneTxt.color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
		m_pobjPwdBG.gameObject.SetActive(value: false);
		m_labPwdTxt.color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
	}

    /// <summary>
    /// Facebook login.
    /// </summary>
	private void OnFacebookLoginBtn()
	{
		// Waits one second, then sets the platform to Facebook and calls the plugin;
		// FacebookPluginCallBack receives the result.
		GameClient.Instance.NextTick(delegate
		{
			GameClient.Instance.m_eAuthPlatforms = GameClient.AuthPlatform.Facebook;
			PluginConnect.Instance.Login(FacebookPluginCallBack);
		}, 1f);
	}

    /// <summary>
    /// Facebook service interface call back.
    /// </summary>
    /// <param name="info"></param>
	private void FacebookPluginCallBack(string info)
	{
		// The value native stands for a test run and is replaced by fixed test JSON with the same
		// keys the plugin result carries.
		if (info == "native")
		{
			JsonData facebookInfo = new JsonData();
			facebookInfo["UserId"] = "FACEBOOK_TEST_USER_ID";
			facebookInfo["Token"] = "FACEBOOK_TEST_TOKEN";
			facebookInfo["nickName"] = "默认账号";
			InfoPlugin = facebookInfo.ToJson();
		}
		else
		{
			InfoPlugin = info;
		}
		UISystem.Instance.StartLoading(base.gameObject);
		// UserId from the JSON forms UDID_FOR_PP; for example FACEBOOK_TEST_USER_ID gives
		// facebook_FACEBOOK_TEST_USER_ID. The passport login itself happens later, in the Facebook
		// case of OnSureSever.
		PP.PassportServer.UDID_FOR_PP = "facebook_" + JsonMapper.ToObject<JsonData>(InfoPlugin)["UserId"].ToString();
		UserPassportData.writeLocalType(1);
		showSelectSever();
	}

    /// <summary>
    /// Apple login.
    /// </summary>
	private void OnClickedAppleLoginBtn()
	{
		// The plugin reports code 2 or 1 as failures with their own boxes. Code 0 is success, with
		// the Apple identifier in info.
		AppleLoginPlugin.Instance.Init();
		AppleLoginPlugin.Instance.Login(delegate (int code, string info)
		{
			if (code == 2)
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("AppleVersionLow");
				});
			}
			else if (code == 1)
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("AppleLoginFail");
				});
			}
			else if (code == 0)
			{
				// Sets the AppleID platform and records local type 2 before opening the server
				// view; OnSureSever performs the passport login.
				GameClient.Instance.m_eAuthPlatforms = GameClient.AuthPlatform.AppleID;
				AppleID = info;
				GameClient.Instance.m_strAppleId = AppleID;
				UserPassportData.writeLocalType(2);
				showSelectSever();
			}
		});
	}

    /// <summary>
    /// Forgot password interface cancel button click events.
    /// </summary>
	private void OnForgotCancal()
	{
		m_pobjForgotPassword.gameObject.SetActive(value: false);
	}

    /// <summary>
    /// @ClickEvent: User forgot password, from the account panel to the forgot password panel.
    /// </summary>
	private void OnAccountManage()
	{
		// Closes this window, opens the account box with a back reference to this instance, and
		// puts the box straight into find-password mode.
		UISystem.Instance.Backward(base.gameObject);
		UISystem.Instance.CreateMessageBox("GUI/LoginRegister/AccountManageMessagebox", delegate (UIMessageBox layer)
		{
			layer.GetComponent<AccountManageMessagebox>().m_pobjmainMessagebox = this;
			(layer as AccountManageMessagebox)?.Init();
			(layer as AccountManageMessagebox)?.OnFindPassword();
		});
	}

    /// <summary>
    /// @ClickEvent: Sign up new user, from the account panel to the register panel.
    /// </summary>
	private void OnClickRegister()
	{
		// Same hand-off as OnAccountManage, but the account box is initialised in register mode.
		UISystem.Instance.Backward(base.gameObject);
		UISystem.Instance.CreateMessageBox("GUI/LoginRegister/AccountManageMessagebox", delegate (UIMessageBox layer)
		{
			layer.GetComponent<AccountManageMessagebox>().m_pobjmainMessagebox = this;
			(layer as AccountManageMessagebox)?.Init(isRegister: true);
		});
	}

    /// <summary>
    /// Set the login server.
    /// </summary>
	public void SetSelect(GameServerItem server)
	{
		// A null server is ignored and the current selection stays.
		if (server != null)
		{
			m_DefaultServer = server;
			// gsState "6" adds the maintenance text to the label; OnSureSever refuses such a
			// server.
			if (m_DefaultServer.gsState == "6")
			{
				m_labelNowServer.text = m_DefaultServer.gsName + LanguageSystem.Instance.IDTable.GetUIString("ui_Server_maintenance");
			}
			else
			{
				m_labelNowServer.text = m_DefaultServer.gsName;
			}
			// Mirrors the choice into PP.PassportAccount, then refreshes the nickname for the new
			// server.
			PP.PassportAccount.m_DefaultServer = server;
			showUserNickName();
		}
	}

    /// <summary>
    /// Select the selection server panel for landscape mode.
    /// </summary>
	private void OnSelectServer()
	{
		// Opens the server list on the medium layer with the full and used lists, highlighting the
		// current server when there is one; the box gets SetSelect as its selection callback.
		UISystem.Instance.CreateMessageBox("GUI/LoginRegister/AccountLogin_ServerList", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox layer)
		{
			AccountLogin_ServerList serverListBox = layer.GetComponent<AccountLogin_ServerList>();
			if (m_DefaultServer != null)
			{
				serverListBox.SetSelect(m_DefaultServer.gsId);
			}
			serverListBox.Init(m_ServerList, m_UsedServerList, SetSelect);
		});
	}

    /// <summary>
    /// Reset login button lock events.
    /// </summary>
	private void resetOnSureSever()
	{
		// Called from a three-second timer set in OnSureSever, to release the confirm lock.
		hasOnSureSever = false;
	}

    /// <summary>
    /// When you confirm the server, you need to wait a while, otherwise the server will return invalid message.
    /// </summary>
	private void OnSureSever()
	{
		// The checks run in order and return at the first failure: for chs account logins, the
		// anti-addiction time and the abnormal ID; then consent in chs; then maintenance and the
		// repeat lock.
		if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.None && !SteamManager.IsSteamPlatform() && GameClient.Instance.m_strLanguage == "chs")
		{
            Debug.LogWarning("防沉迷" + UserAntindulgence.Instance.SurPlusTime());
			// A remaining time from 0 to 30 inclusive blocks with AntiDulgenrence_7; negative
			// values pass.
			if (UserAntindulgence.Instance.SurPlusTime() <=30 && UserAntindulgence.Instance.SurPlusTime() >=0)
			{
				GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", delegate(int ret)
				{
				});
				return;
			}
            if (UserPassportData.isAbnormalIDCard)
            {
                GeneralMessageBoxController.Pop("AbnormalIDCard", "", delegate (int ret)
                {
                });
                return;
            }
        }
		if (GameClient.Instance.m_strLanguage == "chs")
		{
			// The checkbox itself must be visibly ticked.
			if (!m_pobjAgreementSure.activeInHierarchy)
			{
				GeneralMessageBoxController.Pop("Read_terms_of_agreement");
				return;
			}
			// Plugin platforms also need stored consent for UDID_FOR_PP; CheeckAgreement shows the
			// prompt when it is missing.
			if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None && !CheeckAgreement(PP.PassportServer.UDID_FOR_PP))
			{
				return;
			}
			// Account logins need stored consent for checkId, or in one-click mode a ticked
			// checkbox.
			if (!CheckSavedAgree())
			{
				return;
			}
 		}
		if(m_DefaultServer.gsState == "6")
        {
			GeneralMessageBoxController.Pop("ui_Server_maintenance_Tips", "", delegate (int ret)
			{
			});
			return;
		}
		// Taps within three seconds of the last accepted one are ignored. The lock clears on the
		// timer, not when the login returns.
		if (hasOnSureSever)
		{
			return;
		}
		hasOnSureSever = true;
		GameClient.Instance.NextTick(resetOnSureSever, 3f);
		// The chosen server is published to PluginConnect, and its IP becomes the game host,
		// before any login call.
		PluginConnect.Instance.m_currentServer = m_DefaultServer;
		GameClient.Instance.m_strHost = m_DefaultServer.gsIp;
		UISystem.Instance.StartLoading(base.gameObject);
		JsonData pluginInfo;
		// Each plugin case logs in to the passport with its own credentials and, on success, calls
		// GameServer login with OnLogin. On failure it clears the cached server id, closes this
		// window and invokes cb from initPlugin.
		switch (GameClient.Instance.m_eAuthPlatforms)
		{
		// Credentials come from the InfoPlugin JSON, or the test JSON, as userToken, uid and
		// channel.
		case GameClient.AuthPlatform.ANDROID_QUICK:
			if (PluginConnect.Instance.isNativeTest)
			{
				pluginInfo = JsonMapper.ToObject<JsonData>("{\"uid\":\"QUICK_TEST_UID\",\"userToken\":\"QUICK_TEST_USER_TOKEN\",\"channel\":\"0\"}");
				Debug.Log("quick sdk infjson" + pluginInfo);
			}
			else
			{
				pluginInfo = JsonMapper.ToObject<JsonData>(InfoPlugin);
			}
			UISystem.Instance.StartLoading(base.gameObject);
			PP.PassportAccount.LoginByQuick(delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (!callback.Success)
				{
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, pluginInfo["userToken"].ToString(), pluginInfo["uid"].ToString(), pluginInfo["channel"].ToString());
			break;
		// Same flow as ANDROID_QUICK for the Mi variant.
		case GameClient.AuthPlatform.ANDROID_QUICK_Mi:
			if (PluginConnect.Instance.isNativeTest)
			{
				pluginInfo = JsonMapper.ToObject<JsonData>("{\"uid\":\"QUICK_TEST_UID\",\"userToken\":\"QUICK_TEST_USER_TOKEN\",\"channel\":\"0\"}");
				Debug.Log("quick sdk infjson" + pluginInfo);
			}
			else
			{
				pluginInfo = JsonMapper.ToObject<JsonData>(InfoPlugin);
			}
			UISystem.Instance.StartLoading(base.gameObject);
			PP.PassportAccount.LoginByQuick(delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (!callback.Success)
				{
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, pluginInfo["userToken"].ToString(), pluginInfo["uid"].ToString(), pluginInfo["channel"].ToString());
			break;
		// The last argument is true here, while the earlier call in GetServerList passes false.
		case GameClient.AuthPlatform.UCGame:
			if (PluginConnect.Instance.isNativeTest)
			{
				InfoPlugin = "UC_TEST_SID";
			}
			UISystem.Instance.StartLoading(base.gameObject);
			PP.PassportAccount.LoginUGame(delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (!callback.Success)
				{
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, InfoPlugin, true);
			break;
		case GameClient.AuthPlatform.Facebook:
			// InfoPlugin holds the JSON saved by FacebookPluginCallBack, and its UserId is
			// prefixed the same way as UDID_FOR_PP.
			pluginInfo = JsonMapper.ToObject<JsonData>(InfoPlugin);
			UISystem.Instance.StartLoading(base.gameObject);
			PP.PassportAccount.LoginByFaceBook(delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (!callback.Success)
				{
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					UISystem.Instance.StartLoading(base.gameObject);
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, "facebook_" + pluginInfo["UserId"].ToString());
			break;
		case GameClient.AuthPlatform.AppleID:
			UISystem.Instance.StartLoading(base.gameObject);
			// Loading is ended here only on failure; on success it is ended in OnLogin.
			PP.PassportAccount.LoginByAppleID(delegate (PP.CallbackData callback)
			{
				if (!callback.Success)
				{
					UISystem.Instance.OnLoadOK(base.gameObject);
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, AppleID);
			break;
			case GameClient.AuthPlatform.ANDROID_HUAWEI:
				Debug.Log("InfoPlugin" + InfoPlugin);
				// Rebuilds the prefixed id from InfoPlugin, the same value initPlugin set, and
				// passes it to the passport login.
				PP.PassportServer.UDID_FOR_PP = "huawei_" + InfoPlugin;
				UISystem.Instance.StartLoading(base.gameObject);
				PP.PassportAccount.LoginHuaWei(delegate (PP.CallbackData callback)
				{
					UISystem.Instance.OnLoadOK(base.gameObject);
					if (!callback.Success)
					{
						UserSettings.cachedAccounts.SaveGSID("");
						UISystem.Instance.Backward(base.gameObject);
						cb.Invoke();
					}
					else
					{
						UISystem.Instance.StartLoading(base.gameObject);
						GameServer.Instance.Login(OnLogin);
					}
				}, m_DefaultServer.gsId, "huawei_" + InfoPlugin);
				break;
			case GameClient.AuthPlatform.Honor:
				Debug.Log("InfoPlugin" + InfoPlugin);
				PP.PassportServer.UDID_FOR_PP = "honor_" + InfoPlugin;
				UISystem.Instance.StartLoading(base.gameObject);
				PP.PassportAccount.LoginByHonor(delegate (PP.CallbackData callback)
				{
					UISystem.Instance.OnLoadOK(base.gameObject);
					if (!callback.Success)
					{
						UserSettings.cachedAccounts.SaveGSID("");
						UISystem.Instance.Backward(base.gameObject);
						cb.Invoke();
					}
					else
					{
						UISystem.Instance.StartLoading(base.gameObject);
						GameServer.Instance.Login(OnLogin);
					}
				}, m_DefaultServer.gsId, "honor_" + InfoPlugin);
				break;
		case GameClient.AuthPlatform.ANDROID_OPPOSDK:
			if (PluginConnect.Instance.isNativeTest)
			{
				InfoPlugin = "OPPO_TEST_SSOID";
			}
			Debug.Log("OPPO ssoid:" + InfoPlugin);
			// Test mode substitutes the fixed id as in initPlugin; the prefixed value is both
			// stored and sent.
			PP.PassportServer.UDID_FOR_PP = "OPPO_" + InfoPlugin;
			PP.PassportAccount.LoginByOppoSDK(delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (!callback.Success)
				{
					UserSettings.cachedAccounts.SaveGSID("");
					UISystem.Instance.Backward(base.gameObject);
					cb.Invoke();
				}
				else
				{
					GameServer.Instance.Login(OnLogin);
				}
			}, m_DefaultServer.gsId, PP.PassportServer.UDID_FOR_PP);
			break;
		default:
			// Steam logins use the session token. On failure they clear the server id and close
			// the window, but cb is not invoked.
			if (SteamManager.IsSteamPlatform())
			{
				UISystem.Instance.StartLoading(base.gameObject);
				if (SteamManager.Token_string != null)
				{
					PP.PassportAccount.LoginBySteam(delegate (PP.CallbackData callback)
					{
						UISystem.Instance.OnLoadOK(base.gameObject);
						if (!callback.Success)
						{
							UserSettings.cachedAccounts.SaveGSID("");
							UISystem.Instance.Backward(base.gameObject);
						}
						else
						{
							UISystem.Instance.StartLoading(base.gameObject);
							GameServer.Instance.Login(OnLogin);
						}
					}, m_DefaultServer.gsId, SteamManager.Token_string.ToString());
				}
				else
				{
					// Without a Steam token no request is sent; only a log line is written.
					Debug.Log("没有成功获取SteamToken");
				}
			}
			else
			{
				// Account logins move the passport session to the chosen server, rewrite the
				// stored passport with that server's details the same way SaveLoginData does, and
				// then log in to the game server.
				PP.PassportAccount.SwitchServer(m_DefaultServer.gsId, delegate (PP.CallbackData callback)
				{
					if (callback.Success)
					{
						if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
						{
							DebugLog.Log("切换服务器成功,进入游戏");
							if (PP.PassportServer.UDID_FOR_PP != null)
							{
								Debug.LogWarning("uid" + PP.PassportServer.UDID_FOR_PP);
							}
							UISystem.Instance.OnLoadOK(base.gameObject);
							// The phone is restored from stored passport data only when the stored
							// login type is phone.
							if (UserPassportData.PP_Login_Type == "phone")
							{
								callback.data["returnObjs"]["telephone"] = UserPassportData.Telephone;
							}
							callback.data["returnObjs"]["pp_login_type"] = UserPassportData.PP_Login_Type;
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
							GameServer.Instance.Login(OnLogin);
						}
					}
					else
					{
						// 90432 deletes the stored passport; other failures only end loading.
						if (callback.ReturnCode == "90432")
						{
							UISystem.Instance.OnLoadOK(base.gameObject);
							UserPassportData.deletePassPort();
						}
						else
						{
							UISystem.Instance.OnLoadOK(base.gameObject);
						}
					}
				});
			}
			break;
		}
	}

    /// <summary>
    /// Requesting server list.
    /// </summary>
	private void GetServerList()
	{
		// Fetches every game server. On a failed call the window closes with the passport_svrerror
		// box, and a reply without returnObjs closes it with http_io.
		UISystem.Instance.StartLoading(base.gameObject);
		PP.PassportAccount.GetServerList(delegate (PP.CallbackData callback)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			Debug.Log("GetServerList --- ");
			if (!callback.Success)
			{
				UISystem.Instance.Backward(base.gameObject);
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("passport_svrerror");
				});
				Debug.Log("Failed to request server list on LoginMainMeassagebox");
			}
			else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
			{
				Debug.Log($"GetServerList --- {callback.data["returnObjs"]}");
				if (callback.data["returnObjs"].Contains("GAME_SERVER"))
				{
					string json = callback.data["returnObjs"]["GAME_SERVER"].ToString();
					m_ServerList = JsonMapper.ToObject(json);
					// An empty list hides the server picker; a reply without GAME_SERVER still
					// shows it.
					if (m_ServerList.Count == 0)
					{
						m_pobjSelectSever.gameObject.SetActive(value: false);
					}
					else
					{
						m_pobjSelectSever.gameObject.SetActive(value: true);
					}
				}
				else
				{
					m_pobjSelectSever.gameObject.SetActive(value: true);
				}
				// The recommended server is picked first, and a cached server id met later
				// replaces it and stops the loop. For the list A, B, C with B recommended and C
				// cached, B is set at index 1 and then C at index 2. If A is cached, the loop
				// stops at index 0 and B is never reached.
				if (callback.data["returnObjs"].Contains("RECOMMENT_SERVER_ID"))
				{
					bool cachedServerFound = false;
					string gsid = UserSettings.CachedAccounts.GSID();
					for (int i = 0; i < m_ServerList.Count; i++)
					{
						if (m_ServerList[i]["gsId"].ToString().Equals(callback.data["returnObjs"]["RECOMMENT_SERVER_ID"].ToString()))
						{
							GameServerItem recommendedServer = new GameServerItem(m_ServerList[i]);
							SetSelect(recommendedServer);
						}
						if (gsid != "" && m_ServerList[i]["gsId"].ToString().Equals(gsid))
						{
							GameServerItem cachedServer = new GameServerItem(m_ServerList[i]);
							SetSelect(cachedServer);
							cachedServerFound = true;
							break;
						}
					}
					// On plugin platforms in chs, the window goes straight to the server view,
					// because the plugin has already identified the user.
					if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None && GameClient.Instance.m_strLanguage == "chs")
					{
						if (cachedServerFound && !hasAutoSelectSever)
						{
							Debug.Log("OnSureSever");
                            hasAutoSelectSever = true;
						}
						if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.UCGame)
						{
							// In test mode the UC session id is replaced by a fixed test value
							// before the refresh call below.
							if (PluginConnect.Instance.isNativeTest)
							{
								InfoPlugin = "UC_TEST_SID";
							}
							// The result is not checked here. This call is only used to refresh
							// the list of servers the account has played on; the real UC login
							// happens in OnSureSever with isLogin true.
							PP.PassportAccount.LoginUGame(delegate (PP.CallbackData callback_UC)
							{
								GetUsedLoginGameServers();
							}, m_DefaultServer.gsId, InfoPlugin, false);
						}
						showSelectSever();
					}
				}
			}
			else
			{
				DebugLog.Log("Error: PassPort Account Error on LoginMainMessagebox!");
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("http_io");
				});
				UISystem.Instance.Backward(base.gameObject);
			}
		});
	}

    /// <summary>
    /// Requesting the list of servers that have been logged in.
    /// </summary>
	private void GetUsedLoginGameServers()
	{
		// Stores the servers this account has played on when GAME_SERVER is present and not the
		// text null, then refreshes the nickname whenever the call succeeds.
		UISystem.Instance.StartLoading(base.gameObject);
		PP.PassportAccount.GetUsedGameServers(delegate (PP.CallbackData callback)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			if (callback.Success)
			{
				Debug.Log(callback.data.ToJson());
				if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null && callback.data["returnObjs"].Contains("GAME_SERVER") && callback.data["returnObjs"]["GAME_SERVER"].ToString() != "null")
				{
					try
					{
						string json = callback.data["returnObjs"]["GAME_SERVER"].ToString();
						m_UsedServerList = JsonMapper.ToObject(json);
					}
					catch (Exception)
					{
						throw;
					}
				}
				showUserNickName();
			}
		});
	}

	/// <summary>
	/// Shows the role name recorded for m_DefaultServer. The label is cleared when the used list is
	/// missing, and icon and label are hidden for a server in maintenance. Otherwise both are
	/// cleared first, so a server with no entry shows nothing.
	/// </summary>
	private void showUserNickName()
	{
		if (m_UsedServerList == null)
		{
			m_labelNickName.text = "";
			return;
		}
		if (m_DefaultServer.gsState == "6")
		{
			m_iconNickName.gameObject.SetActive(false);
			m_labelNickName.text = "";
			return;
		}
		m_iconNickName.gameObject.SetActive(false);
		m_labelNickName.text = "";
		// The first entry whose gsId matches the selected server supplies roleInfo.
		for (int i = 0; i < m_UsedServerList.Count; i++)
		{
			JsonData usedServer = m_UsedServerList[i];
			if (m_DefaultServer.gsId == usedServer["gsId"].ToString())
			{
				m_iconNickName.gameObject.SetActive(true);
				m_labelNickName.text = usedServer["roleInfo"].ToString();
				break;
			}
		}
	}

    /// <summary>
    /// Determine if you have agreed to the agreement.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
	public bool CheeckAgreement(string id)
	{
		// English builds skip consent. Otherwise the id becomes checkId and stored consent is
		// looked up. When it is missing, account logins open the agreement view with the current
		// clause, and plugin logins get a prompt; both return false.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			return true;
		}
		checkId = id;
		bool result = false;
		if (UserSettings.Agreement(id))
		{
			result = true;
		}
		else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.None)
		{
			m_pobjAgreementView.SetActive(value: true);
			m_pobjAgreementView.GetComponent<AgreementMessagebox>().Init(clause);
		}
		else
		{
			GeneralMessageBoxController.Pop("Read_terms_of_agreement", "", delegate(int ret)
			{
			});
		}
		return result;
	}

    /// <summary>
    /// Save the current checked status.
    /// </summary>
	public string CheckId
	{
		// Write-only access to checkId, used by login paths that skip CheeckAgreement.
		set
		{
			checkId = value;
		}
	}

    /// <summary>
    /// Login button to determine the validity of the process status, mainly for resetting players again after their phone numbers are removed.
    /// </summary>
    /// <returns></returns>
	public bool CheckSavedAgree()
	{
		// English builds pass. In one-click mode the visible checkbox decides, with a prompt when
		// it is unticked. Otherwise stored consent for checkId decides.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			return true;
		}
		if (isAutoLogin)
		{
			if (!m_pobjAgreementSure.activeInHierarchy)
			{
				GeneralMessageBoxController.Pop("Read_terms_of_agreement");
			}
			return m_pobjAgreementSure.activeInHierarchy;
		}
		bool result = false;
		if (UserSettings.Agreement(checkId))
		{
			result = true;
		}
		else
		{
			GeneralMessageBoxController.Pop("Read_terms_of_agreement", "", delegate(int ret)
			{
			});
		}
		return result;
	}

    /// <summary>
    /// Set the current agreement status with a large node.
    /// </summary>
    /// <param name="agree"></param>
	public void setAgreementCheckList(bool agree)
	{
		// Updates the checkbox and stores the choice under the current checkId.
		m_pobjAgreementSure.SetActive(agree);
		UserSettings.SetAgreement(checkId, agree);
	}

    /// <summary>
    /// For the login panel, different agreement states are stored for different login types.
    /// </summary>
    /// <param name="agree"></param>
    /// <param name="id"></param>
	public void setAgreementCheckListById(bool agree, string id)
	{
		// Same as setAgreementCheckList, with an explicit key, so consent can follow the account
		// being typed.
		m_pobjAgreementSure.SetActive(agree);
		UserSettings.SetAgreement(id, agree);
	}

    /// <summary>
    /// Agreement node for checkbox events.
    /// </summary>
	public void OnAgreement()
	{
		// Toggles the checkbox, then stores the new state under the key of the active login mode,
		// in this priority: phone panel, password panel, plugin passport id, checkId, device UDID.
		m_pobjAgreementSure.SetActive(!m_pobjAgreementSure.activeInHierarchy);
		if (m_pobjPhonePanel.activeInHierarchy)
		{
			// The phone key is saved only for an 11-digit number, by the checkPhone rules without
			// messages; otherwise the toggle is only visual.
			bool isValidPhone = true;
			string phone = m_objPhone.text;
			if (string.IsNullOrEmpty(phone))
			{
				isValidPhone = false;
			}
			foreach (char c in phone)
			{
				if (!char.IsNumber(c))
				{
					isValidPhone = false;
				}
			}
			if (phone.Length != 11)
			{
				isValidPhone = false;
			}
			if (isValidPhone)
			{
				setAgreementCheckListById(m_pobjAgreementSure.activeInHierarchy, m_objPhone.text);
			}
		}
		else if (m_pobjPwdPanel.activeInHierarchy)
		{
			// The typed account name is the key; an empty field leaves the toggle unsaved.
			string account = m_pobjPwdPanel.GetComponent<PwdLogin_Login>().m_objAccount.text;
			if (!string.IsNullOrEmpty(account))
			{
				setAgreementCheckListById(m_pobjAgreementSure.activeInHierarchy, account);
			}
		}
		else if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None)
		{
			string passportId = PP.PassportServer.UDID_FOR_PP;
			if (!string.IsNullOrEmpty(passportId))
			{
				setAgreementCheckListById(m_pobjAgreementSure.activeInHierarchy, passportId);
			}
		}
		else if (!string.IsNullOrEmpty(checkId))
		{
			setAgreementCheckListById(m_pobjAgreementSure.activeInHierarchy, checkId);
		}
		else
		{
			string udid = GameClient.Instance.UDID;
			if (!string.IsNullOrEmpty(udid))
			{
				setAgreementCheckListById(m_pobjAgreementSure.activeInHierarchy, udid);
			}
		}
	}

    /// <summary>
    /// User porotocal agreement.
    /// </summary>
	public void OnOpenAgreement()
	{
		// Shows the user agreement text in the newer view, and leaves clause at "1" for later
		// CheeckAgreement calls.
		clause = "1";
		m_pobjAgreementView_new.SetActive(value: true);
		m_pobjAgreementView_new.GetComponent<AgreementMessagebox>().Init(clause);
	}

    /// <summary>
    /// The privacy policy agreement.
    /// </summary>
	public void OnPrivacyClause()
	{
		// Shows the privacy text; afterwards CheeckAgreement also opens its view with clause "2".
		clause = "2";
		m_pobjAgreementView_new.SetActive(value: true);
		m_pobjAgreementView_new.GetComponent<AgreementMessagebox>().Init(clause);
	}

    /// <summary>
    /// Initialize the agreement status.
    /// </summary>
	public void initAgreeMent()
	{
		// Each visible mode resets the checkbox and ticks it if consent is stored for its key.
		// Later blocks override earlier ones, so on a plugin platform the UDID_FOR_PP key decides.
		if (m_pobjPhonePanel.activeInHierarchy)
		{
			m_pobjAgreementSure.SetActive(value: false);
			// On the phone panel, consent stored under either the device UDID or the typed phone
			// ticks the box.
			if (UserSettings.Agreement(GameClient.Instance.UDID))
			{
				m_pobjAgreementSure.SetActive(value: true);
			}
			if (UserSettings.Agreement(m_objPhone.text))
			{
				m_pobjAgreementSure.SetActive(value: true);
			}
		}
		if (m_pobjPwdPanel.activeInHierarchy)
		{
			m_pobjAgreementSure.SetActive(value: false);
			string account = m_pobjPwdPanel.GetComponent<PwdLogin_Login>().m_objAccount.text;
			// An empty account returns early, which leaves the box unticked and skips the plugin
			// check below.
			if (string.IsNullOrEmpty(account))
			{
				return;
			}
			if (UserSettings.Agreement(account))
			{
				m_pobjAgreementSure.SetActive(value: true);
			}
		}
		if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.None)
		{
			m_pobjAgreementSure.SetActive(value: false);
			string passportId = PP.PassportServer.UDID_FOR_PP;
			if (!string.IsNullOrEmpty(passportId) && UserSettings.Agreement(passportId))
			{
				m_pobjAgreementSure.SetActive(value: true);
			}
		}
	}

    /// <summary>
    /// Valid for mobile number validity check.
    /// </summary>
    /// <returns></returns>
	private bool BindPhone_checkPhone()
	{
		// Same rules and messages as checkPhone, applied to the binding panel's phone field.
		bool result = true;
		string phone = BindPhone_m_objPhone.text;
		if (string.IsNullOrEmpty(phone))
		{
			PP.PassportServer.ShowPassportError("ui_login_PhoneNull");
			result = false;
			return result;
		}
		foreach (char c in phone)
		{
			if (!char.IsNumber(c))
			{
				PP.PassportServer.ShowPassportError("ui_login_PhoneIsNumber");
				result = false;
				return result;
			}
		}
		if (phone.Length != 11)
		{
			PP.PassportServer.ShowPassportError("ui_login_PhoneIsNumber");
			result = false;
		}
		return result;
	}

    /// <summary>
    /// Return to phone verification code login.
    /// </summary>
	private void BindPhone_Return()
	{
		BindPhonePanel.SetActive(value: false);
	}

    /// <summary>
    /// Confirm binding of mobile number.
    /// </summary>
	private void BindPhone_SureBind()
	{
		// Validates the binding phone and code, then binds through the guest call when bind_type
		// is 1, or the account call otherwise, passing UserName.
		if (BindPhone_checkPhone())
		{
			string phone = BindPhone_m_objPhone.text;
			if (string.IsNullOrEmpty(phone))
			{
				PP.PassportServer.ShowPassportError("ui_login_PhoneNull");
				return;
			}
			string smsCode = BindPhone_m_objMessage.text;
			if (string.IsNullOrEmpty(smsCode))
			{
				PP.PassportServer.ShowPassportError("ui_login_MessageNull");
				return;
			}
			UISystem.Instance.StartLoading(base.gameObject);
			// The third argument is a fixed string for account binding and empty for guest
			// binding.
			string sms = "111111";
			if (bind_type == 1)
			{
				sms = "";
				PP.PassportAccount.GuestBindingPhone(phone, smsCode, sms, delegate (PP.CallbackData callback)
				{
					if (callback.Success)
					{
						// Success with a returnCode shows the success text and closes the panel;
						// other replies only end loading.
						if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
						{
							DebugLog.Log("绑定手机成功");
							UISystem.Instance.OnLoadOK(base.gameObject);
							PP.PassportServer.ShowPassportError("bindIDSuccess");
							BindPhone_Return();
						}
						else
						{
							UISystem.Instance.OnLoadOK(base.gameObject);
						}
					}
					else
					{
						UISystem.Instance.OnLoadOK(base.gameObject);
					}
				}, UserName);
			}
			else
			{
				PP.PassportAccount.BindingPhone(phone, smsCode, sms, delegate (PP.CallbackData callback)
				{
					if (callback.Success)
					{
						if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
						{
							DebugLog.Log("绑定手机成功");
							UISystem.Instance.OnLoadOK(base.gameObject);
							PP.PassportServer.ShowPassportError("bindIDSuccess");
							BindPhone_Return();
						}
						else
						{
							UISystem.Instance.OnLoadOK(base.gameObject);
						}
					}
					else
					{
						UISystem.Instance.OnLoadOK(base.gameObject);
					}
				}, UserName);
			}
		}
		Debug.Log("Click Sure Bind");
	}

	private void Switch_Account()
	{
		// Closes this window, resets one-click mode and the abnormal flag, and opens a fresh copy.
		// The copy runs init rather than initPlugin, so its InfoPlugin and cb start unset.
		UISystem.Instance.Backward(base.gameObject);
		isAutoLogin = false;
		UserPassportData.isAbnormalIDCard = false;
        UISystem.Instance.CreateWindow("GUI/LoginRegister/LoginMainMessagebox", delegate(UIWindow layer)
        {
            LoginMainMessagebox loginMainMessagebox = layer as LoginMainMessagebox;
            loginMainMessagebox.transform.localScale = Vector3.one;
            loginMainMessagebox.init();
        }, default(Color));
    }

	private void OnClickExitGame()
	{
		// After the channel SDK confirms the exit, the cached server id is cleared so no server is
		// preselected next launch, and the app quits.
		QuickEventHandle.Instace.Exit(delegate
		{
			UserSettings.cachedAccounts.SaveGSID("");
			Debug.Log("SDKExit");
			Application.Quit();
		});
	}

	public void SetSelect(JsonData pp)
	{
	}

    /// <summary>
    /// Send the verification code for the bound mobile number event.
    /// </summary>
	private void BindPhone_SendMessage()
	{
		// Sends a binding code to the panel's phone, using the guest call when bind_type is 1 and
		// the account call otherwise, with the same fixed second argument in both.
		if (!BindPhone_checkPhone())
		{
			return;
		}
		UISystem.Instance.StartLoading(base.gameObject);
		string sms = "111111";
		if (bind_type == 1)
		{
			PP.PassportAccount.GetGuestPhoneMessageBinding(BindPhone_m_objPhone.text, sms, delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				callback.res = 0;
				if (!callback.Success)
				{
					// Failure code 90431 gets its own message; other failures are silent apart
					// from ending loading.
					if (callback.ReturnCode == "90431")
					{
						PP.PassportServer.ShowPassportError("BindPhoneError90431");
					}
					return;
				}
				if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
				{
					callback.data["returnCode"].ToString();
					PP.PassportServer.ShowPassportError("GetPhoneSuccess");
				}
				BindPhone_m_pobjCountDown.gameObject.SetActive(value: true);
				BindPhone_m_pobjGetPhoneMes.gameObject.SetActive(value: false);
				// Writes the shared deadline, so the phone panel's countdown in Update restarts
				// along with the binding one.
				messageTime = Time.time + countTime;
			}, UserName);
		}
		else
		{
			PP.PassportAccount.GetPhoneMessageBinding(BindPhone_m_objPhone.text, sms, delegate (PP.CallbackData callback)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				callback.res = 0;
				if (!callback.Success)
				{
					if (callback.ReturnCode == "90431")
					{
						PP.PassportServer.ShowPassportError("BindPhoneError90431");
					}
					return;
				}
				if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
				{
					callback.data["returnCode"].ToString();
					PP.PassportServer.ShowPassportError("GetPhoneSuccess");
				}
				BindPhone_m_pobjCountDown.gameObject.SetActive(value: true);
				BindPhone_m_pobjGetPhoneMes.gameObject.SetActive(value: false);
				messageTime = Time.time + countTime;
			}, UserName);
		}
	}
}
