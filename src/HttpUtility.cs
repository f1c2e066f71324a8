using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base of the game-server and passport clients: posts a body with headers and hands the finished
/// request and its body text to the callback, and turns a reply body into JSON. The sending is done
/// by ZFramework's HttpUtility, so timeout, default Content-Type and disposal follow that class.
/// </summary>
public class HttpUtility : MonoBehaviour
{
    private static readonly ZFramework.Network.HttpUtility s_client = new ZFramework.Network.HttpUtility();

    /// <summary>
    /// The callback gets the request (error, downloadHandler) and the body text; the request is
    /// disposed as soon as the callback returns.
    /// </summary>
    public static void Post(string url, Dictionary<string, string> headers, byte[] body, Action<UnityWebRequest, string> cb)
    {
        s_client.Post(url, headers, body, (req) =>
        {
            string txt = req.downloadHandler != null ? req.downloadHandler.text : null;
            cb(req, txt);
        });
    }

    /// <summary>
    /// Returns null for an empty body or one that is not JSON, so callers can tell a bad reply
    /// from a good one.
    /// </summary>
    public static JsonData Process(string txt)
    {
        if (string.IsNullOrWhiteSpace(txt))
        {
            return null;
        }
        try
        {
            return JsonMapper.ToObject(txt);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
