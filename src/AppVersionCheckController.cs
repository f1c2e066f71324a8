/*
 * Compares the installed app version with the server's and, when the server's is newer, shows an
 * update prompt built on a shared dialog object. checkVersionUpdate posts the game name to the
 * version URL, keeps the reply in info, may update the Facebook login flag, and reports to the
 * caller. It reports -1 when the request fails, 1 when there is nothing new or the update is
 * optional, and 0 when it is forced. The dialog buttons later read the same info, so they depend
 * on a check having finished.
 */
using UnityEngine;
using System;

using LitJson;


public class AppVersionCheckController : MonoBehaviour
{    
    private static AppVersionCheckController _instance;
    /// <summary>
    /// Built on first access from the agree/cancel box prefab: its AgreeCancelBox component is
    /// removed and this one added. The object is parented under the UI camera, kept across scene
    /// loads, named, and started hidden.
    /// </summary>
    public static AppVersionCheckController Instance
    {
        get {
            if (_instance == null)
            {
                GameObject obj = Instantiate(ResourceSystem.Load<GameObject>("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab"));

                _instance = obj.AddComponent<AppVersionCheckController>();

                Destroy(obj.GetComponent<AgreeCancelBox>());
                obj.transform.parent = FindObjectOfType<UICamera>().transform;
                obj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                obj.transform.localScale = Vector3.one;
                DontDestroyOnLoad(_instance.gameObject);
                _instance.gameObject.name = "UpdateAppPlugin";

                _instance.stringIDLabel = obj.transform.Find("info").GetComponent<StringIDLabel>();
                _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Starts true and changes only when a reply carries facebook_login and needUpdate is still
    /// true after the version loop.
    /// </summary>
    public bool enableFacebookLogin { get; protected set; } = true;

    private Action<int> mUpdateFinishCallBack;
    private JsonData info;


    public StringIDLabel stringIDLabel;
    public void checkVersionUpdate(System.Action<int> cb)
    {
        mUpdateFinishCallBack = cb;

        WWWForm url = new WWWForm();
        url.AddField("name", GameClient.Instance.m_strGameName);
        url.AddField("pform", "std");


        GameServer.Instance.RequestNoFilter(GameClient.Instance.m_strVersionCheckURL, url, delegate (GameServer.Response res)
        {
            if (res.Success == false)
            {
                mUpdateFinishCallBack(-1);
                return;
            }

            info = res.Data[0];

            // The cast throws if isForce is not a boolean.
            bool isForceUpdate = (bool)info["isForce"];

            bool needUpdate = true;
            if(info.Contains("version"))
            {
                string[] localVersionX = GameClient.Instance.m_strGameVersion.Split('.');
                string[] targetVersionX = info["version"].ToString().Split('.');
                int iDepth = Mathf.Min(localVersionX.Length, targetVersionX.Length);
                for(int i = 0; i < iDepth; i++)
                {
                    int local = int.Parse(localVersionX[i]);
                    int target = int.Parse(targetVersionX[i]);
                    if(local < target)
                    {
                        needUpdate = false;
                        break;
                    }
                    else if(local > target)
                    {
                        break;
                    }
                }
            }
            
            if(needUpdate)
            {
                if (info.Contains("facebook_login"))
                {
                    enableFacebookLogin = (bool)info["facebook_login"];
                }
            }


            // Example: local 1.2.0 against server 1.3.0 makes hasNewVersion true and the prompt
            // appears; server 1.2.0 returns 1 with the dialog left hidden.
            if (!hasNewVersion(info["version"].ToString()))
            {
                mUpdateFinishCallBack(1);
                return;
            }

            gameObject.SetActive(true);

            if (isForceUpdate == false)
            {
                stringIDLabel.stringID = "appUpdate_newVersionAttention";
                stringIDLabel.Format(new string[] {info["version"].ToString() });
                mUpdateFinishCallBack(1);
            }
            else
            {
                stringIDLabel.stringID = "appUpdate_newVersionForceUpdateTips";
                stringIDLabel.Format(new string[] { info["version"].ToString() });
                mUpdateFinishCallBack(0);
            }

        });
    }



    /// <summary>
    /// Hides the prompt; when the update is forced, cancelling quits the application.
    /// </summary>
    private void OnCancelButton()
    {
        gameObject.SetActive(false);
        if ((bool)info["isForce"])
        {
            Application.Quit();
        }
    }

    private void OnSureButton()
    {
        updateApp();
    }

    public void updateApp()
    {
        WebPlugin.OpenWebBrowser(info["url"].ToString());
    }

    /// <summary>
    /// 是否有新版本
    /// </summary>
    /// <param name="versionCode">版本号 1.0.0</param>
    /// <returns>true:有新版本</returns>
    private bool hasNewVersion(string versionCode)
    {
        // System.Version compares part by part as numbers, so 1.10.0 is newer than 1.9.0; a string
        // that is not a valid version throws.
        var newVersion = new Version(versionCode);
        var localVersion = new Version(GameClient.Instance.m_strGameVersion);
        return newVersion > localVersion;
    }
}
