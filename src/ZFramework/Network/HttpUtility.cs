/*
 * Wraps UnityWebRequest GET, form POST and texture downloads in coroutines started through
 * Loom.Current, so callers get the finished request in a callback instead of yielding. Each
 * request is disposed right after the callback returns, so the callback must read any response
 * data before it returns. The callback runs whether or not the request failed, and callers must
 * check its result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using ZFramework.Utilities;

namespace ZFramework.Network
{
    public class HttpUtility
    {
        /// <summary>
        /// Seconds, applied to every request through UnityWebRequest.timeout.
        /// </summary>
        public int Timeout { get; set; } = 15;

        public void Get(string url, Action<UnityWebRequest> cb)
        {
            Loom.Current.StartCoroutine(get(url, cb));
        }

        System.Collections.IEnumerator get(string url, Action<UnityWebRequest> cb)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.timeout = Timeout;
            yield return request.SendWebRequest();
            cb(request);
            request.Dispose();
        }

        public void Post(string url, Dictionary<string, string> headers, byte[] data, Action<UnityWebRequest> cb)
        {
            Loom.Current.StartCoroutine(post(url, headers, data, cb));
        }

        System.Collections.IEnumerator post(string url, Dictionary<string, string> headers, byte[] data, Action<UnityWebRequest> cb)
        {
            UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
            // The default form content type; entries in headers are set after it, so a
            // Content-Type given there is applied later.
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if(headers != null)
            {
                foreach(var kv in headers)
                {
                    request.SetRequestHeader(kv.Key, kv.Value);
                }
            }
            // Raw bytes are sent unchanged, and the buffer download handler keeps the response
            // body readable in the callback.
            request.uploadHandler = new UploadHandlerRaw(data);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.timeout = Timeout;
            yield return request.SendWebRequest();
            cb(request);
            request.Dispose();
        }

        public void GetTexture(string url, Action<UnityWebRequest> cb)
        {
            Loom.Current.StartCoroutine(getTexture(url, cb));
        }

        protected System.Collections.IEnumerator getTexture(string url, Action<UnityWebRequest> cb)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            // Replaces the default buffer handler so the response is decoded as a texture.
            request.downloadHandler = new DownloadHandlerTexture();
            request.timeout = Timeout;
            yield return request.SendWebRequest();
            cb(request);
            request.Dispose();
        }
    }
}
