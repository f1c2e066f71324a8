/*
 * Loads one page image of an agreement text. Init builds a URL from the clause type, the client
 * language and a page index, and requests it; OnAckGetPic then puts the downloaded texture on the
 * banner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgreementItem : MonoBehaviour
{
    public UITexture m_objBanner;//背景图
    public void Init(int idx, string clause)
    {

        string url = "";
        // For clause "1" or "2" with a language other than "en", the Chinese page is requested.
        if(clause == "1")
        {
            if(GameClient.Instance.m_strLanguage == "en")
            {
                url = "http://cdn.cardgame.example/public/yonghuxieyi_en/0_";
            }
            else
            {
                url = "http://cdn.cardgame.example/public/yonghuxieyi/0_";
            }
            
        }
        else if(clause == "2")
        {
            if (GameClient.Instance.m_strLanguage == "en")
            {
                url = "http://cdn.cardgame.example/public/yinsitiaokuan_en/0_";
            }
            else
            {
                url = "http://cdn.cardgame.example/public/yinsitiaokuan/0_";
            }
        }
        else
        {
            // Any clause other than "1" or "2" uses the non-English folder of clause "1", whatever
            // the language.
            url = "http://cdn.cardgame.example/public/yonghuxieyi/0_";
        }

        

        // Both branches append the same suffix; for example, idx 3 gives the prefix plus "3.jpg".
        // Only indexes below 10 are logged.
        if (idx < 10)
        {
            
            url = url + idx.ToString() + ".jpg";
            UnityEngine.Debug.Log("url------" + url);
        }
        else
        {
            url = url + idx.ToString() + ".jpg";
            
        }

        WebRequest.GetUrl(url, OnAckGetPic);

    }

    void OnAckGetPic(UnityEngine.Networking.UnityWebRequest www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugLog.Log(www.error);
            return;
        }
        // The explicit cast throws if the request was not made with a texture download handler.
        Texture2D tex = ((UnityEngine.Networking.DownloadHandlerTexture)www.downloadHandler).texture;

        if (tex != null)
        {
            string[] name = www.url.Split('/', '\\');

            string strFile = name[name.Length - 1];
            this.m_objBanner.mainTexture = tex;
        }
    }
}
