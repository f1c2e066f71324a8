using UnityEngine;
using System;

public class OaidUtil : MonoBehaviour
{
    public bool initSucc { get; private set; }

    public bool certSucc { get; private set; }

    public string oaid { get; private set; }

    public bool ready
    {
        get
        {
            return !string.IsNullOrEmpty(oaid);
        }
    }

    public event Action<string> onResult;

    public static OaidUtil Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("OaidUtil");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<OaidUtil>();
            }
            return instance;
        }
    }

    static OaidUtil instance;

    public bool Init()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        this.initSucc = jcUtil.CallStatic<bool>("InitSdk");
        return this.initSucc;
#else
        return false;
#endif
    }

    public bool InitCert(string certFile)
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        this.certSucc = jcUtil.CallStatic<bool>("InitCert", certFile);
        return this.certSucc;
#else
        return false;
#endif
    }

    public int GetOAID()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        jcUtil.CallStatic("GetOAID", new OaidCallback(onGetOAID));
        return 0;
#else
        return 0;
#endif
    }



    void onGetOAID(string oaid)
    {
        this.oaid = oaid;
        if (onResult != null)
            onResult(oaid);
    }

#if UNITY_ANDROID && !UNITY_EDITOR
    AndroidJavaClass jcUtil = new AndroidJavaClass("com.renbemex.oaidutil.OaidUtil");
#endif
}

#if UNITY_ANDROID && !UNITY_EDITOR
class OaidCallback : AndroidJavaProxy
{
    Action<string> cb;

    public OaidCallback(Action<string> cb) : base("com.renbemex.oaidutil.OaidFetcher")
    {
        this.cb = cb;
    }

    void getOAID(string oaid)
    {
        Debug.Log("getOAID " + oaid);
        cb?.Invoke(oaid);
    }
}
#endif
