/*
 * Loads a tab image by URL, reusing a texture cached in NewMenuData under the URL's last path
 * segment, or downloading it and caching it under that name.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;

public class PrayTabImg : MonoBehaviour {
    public UITexture m_texImg;
    public void Init(string _url)
    {
        TexImg(_url);
    }
    public void TexImg(string url)
    {
        // Splits on both slash kinds, so "a/b\c.png" yields the key "c.png".
        string[] nameArr = url.Split(new char[2] { '/', '\\' });
        string url_mini = nameArr[nameArr.Length - 1];

        if (NewMenuData.Instance.ExsitTexture(url_mini))
        {
            m_texImg.mainTexture = NewMenuData.Instance.m_objTextureWeather[url_mini];
        }
        else
        {
            WebRequest.GetUrl(url, OnTabTex);
        }
    }
    private void OnTabTex(UnityWebRequest www)
    {
        Debug.LogWarning("url" + www.url);
        if (!String.IsNullOrEmpty(www.error))
        {
            DebugLog.LogWarning(www.error);
            return;
        }
        Texture2D tex = (www.downloadHandler as DownloadHandlerTexture).texture;
        if (tex != null)
        {
            // The cache key comes from the request's uri, the same last segment TexImg looks up.
            string[] webnameArr = www.uri.ToString().Split(new char[] { '/', '\\' });
            string webname = webnameArr[webnameArr.Length - 1];
            NewMenuData.Instance.AddTexture(webname, tex);
            // The texture is cached even when the target texture field is unset.
            if (m_texImg != null)
                m_texImg.mainTexture = tex;
        }
    }
}
