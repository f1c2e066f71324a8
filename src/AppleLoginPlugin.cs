/*
 * Wraps Sign in with Apple in a scene-persistent singleton that reports results through a callback
 * taking a code and a string. Init must run before Login, because Login calls the SignInWithApple
 * component that Init adds. Login answers at once with a cached user ID, or with the version-low
 * code when the OS major version is below 13. Otherwise it stores the caller's handler and starts
 * the SDK login. OnLoginCallBack then invokes and clears that handler.
 */
using System;
using UnityEngine;
using UnityEngine.SignInWithApple;

public class AppleLoginPlugin : MonoBehaviour {

    /// <summary>
    /// Codes passed as the first callback argument. Success carries the user ID, fail carries the
    /// error text, and version-low carries null.
    /// </summary>
    private const int LoginSuccess = 0;
    private const int LoginFail = 1;
    private const int LoginVersionLow = 2;

    private static AppleLoginPlugin _instance;
    /// <summary>
    /// Guards Init so that repeated calls add only one SignInWithApple component.
    /// </summary>
    private bool isInit = false;

    SignInWithApple appleSDK;
    private System.Action<int, string> LoginHandle;
  

    /// <summary>
    /// Filled by a successful login; while it is non-empty, Login returns it without contacting
    /// Apple.
    /// </summary>
    public string UserID;
    public static AppleLoginPlugin Instance {
		get {
			if (_instance == null) {
                _instance = new GameObject("AppleLoginPlugin").AddComponent<AppleLoginPlugin>();
                DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
    private bool isFirst = true;
    public void Init ()
    {
        if (isInit)
            return;
        isInit = true;
        appleSDK = gameObject.AddComponent<SignInWithApple>();
    }

    public void Login(Action<int, string> _loginHandle) {
        if (!string.IsNullOrEmpty(UserID))
        {
            _loginHandle?.Invoke(LoginSuccess, UserID);
            return;
        }
        if (!JudgeIosVersion()) {
            _loginHandle?.Invoke(LoginVersionLow, null);
            return;
        }

        LoginHandle = _loginHandle;
        // Only the first request passes OnLoginCallBack to the SDK. Later requests call Login with
        // no argument, while LoginHandle is still replaced each time.
        if (isFirst)
        {
            isFirst = false;
            appleSDK.Login(OnLoginCallBack);
            return;
        }
        else appleSDK.Login();
    }
    /// <summary>
    /// 截取第一个‘.’前的数字来判断版本
    /// </summary>
    private bool JudgeIosVersion()
    {
        // Example: "iOS 13.3" splits into "iOS 13" and "3". The first part ends in a digit, so the
        // backward walk prepends 3 and then 1, giving "13". At the space, showEnd is set, and the
        // outer loop stops before "3".
        string[] versions = SystemInfo.operatingSystem.Split('.');
        string num = "";
        bool showEnd = false;
        for (int i = 0; i < versions.Length; i++)
        {
            if (showEnd)
                break;
            string s = versions[i];
            if (char.IsNumber(s[s.Length - 1]))
            {
                for (int j = 0; j < s.Length; j++)
                {
                    char c = s[s.Length - 1 - j];
                    if (!char.IsNumber(c))
                        showEnd = true;
                    else
                        num = c + num;
                }
            }
        }
        int v = 0;
        int.TryParse(num, out v);
        // A string with no digits leaves num empty, so TryParse fails, v stays 0, and the check
        // returns false.
        if (v == 0)
            return false;
        return v >= 13 ;

    }
    void OnLoginCallBack(SignInWithApple.CallbackArgs args)
    {
        // Any error text means failure: the handler gets the fail code and the error, and is then
        // cleared.
        if (!string.IsNullOrEmpty(args.error))
        {
            Debug.Log("获取Apple ID失败： " + args.error);
            LoginHandle?.Invoke(LoginFail, args.error);
            LoginHandle = null;
            return;
        }   
        // The user ID is cached before the handler runs, and the handler is cleared so that one
        // response answers one request.
        UserID = args.userInfo.userId;
        LoginHandle?.Invoke(LoginSuccess, UserID);
        LoginHandle = null;
        
    }
}
