/*
 * Relays one-tap login results to game code: a lazily created singleton that survives scene loads
 * keeps one callback, and LoginHandle and IosLoginHandle later pass it either a token or the
 * failure marker "-1" and log the outcome.
 */
using System;
using UnityEngine;
using LitJson;
using UnityEngine.Events;


public class AliLoginPlugin : MonoBehaviour
{
    static AliLoginPlugin _instance;

    public static AliLoginPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "AliLoginPlugin";
                _instance = go.AddComponent<AliLoginPlugin>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    const string key_Android = "YOUR_ANDROID_AUTH_SDK_KEY";
    const string key_Ios = "YOUR_IOS_AUTH_SDK_KEY";

    AndroidJavaClass aliLogin;
    Action<string> mLoginHandle;
    public void CallAliAutoLogin(Action<string> loginHandle)
    {
        // Only stores the handler; each call replaces the previous one, so only the latest caller
        // gets the result.
        mLoginHandle = loginHandle;
    }

    public void LoginHandle(string _res)
    {
        mLoginHandle?.Invoke(_res);

        if (_res == "-1")
        {
            _log("一键登陆获取号码Token失败");
        }
        else
        {
            _log("一键登录获取Token成功： " + _res);
        }

    }

    public void IosLoginHandle(string token)
    {
        string ret;
        // Both "-1" and "-2" map to "-1", so handlers see the same failure marker that LoginHandle
        // passes through.
        if (token == "-1")
        {
            ret = "-1";
            _log("一键登录初始化失败");
        }
        else if (token == "-2")
        {
            ret = "-1";
            _log("一键登录授权页面拉起失败or Token获取失败");
        }
        else
        {
            ret = token;
            _log("获取Token成功：" + token);
        }

        mLoginHandle?.Invoke(ret);
    }


    private void _log(string _login)
    {

        Debug.Log("AliLoginPlugin: " + _login);
    }
}
