/*
 * Sends JSON POST requests to a passport service and turns each reply into a CallbackData for the
 * caller. Init stores the base Url and client settings in static properties, so it must run before
 * the overloads that build Url + "httpService.do". In each family of overloads, JsonData is
 * encoded to UTF-8 bytes and passed to one byte-array overload that adds headers and calls the
 * inherited Post. Request passes every result through MessageFilter, which pops message boxes for
 * failures. RequestAgain hands results straight to the callback without any popup.
 */
using LitJson;
using P31RestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PP
{
    public class PassportServer:HttpUtility
    {
        public static string Url { get; set; }

        public static string UDID { get; set; }

        public static string ClientType { get; set; }

        public static string ReleaseChannel { get; set; }

        public static string GameName { get; set; }

        public static string Locale { get; set; }

        public static string UDID_FOR_PP { get; set; }

        public static string TOKEN { get; set; }

        public static string SIGN { get; set; }

        public static void Init(string passportUrl,string udid, string clientType,string releaseChannel, string gameName, string locale){
            Url = passportUrl;
            UDID = udid;
            ClientType = clientType;
            ReleaseChannel = releaseChannel;
            GameName = gameName;
            Locale = locale;
        }

        public static void Request(JsonData data, PassportCallback cb, params string[] filters)
        {
            // Missing values under an existing "callPara" object are filled in from the device
            // IDFA and the stored ppAccessToken. Values the caller already set are kept, and
            // nothing is added when there is no "callPara".
            if (data.Contains("callPara") && !data["callPara"].Contains("idfa")) {
                data["callPara"]["idfa"] = DevicePlugin.Instance.IDFA;
            }
            if (data.Contains("callPara") && !data["callPara"].Contains("ppAccessToken")) {
                data["callPara"]["ppAccessToken"] = UserPassportData.ppAccessToken; 
            }
            byte[] postData = null;
            if (data!=null) {
                postData = System.Text.Encoding.UTF8.GetBytes(data.ToJson());
            }
            // If Init has not run, Url is null and the concatenation yields just "httpService.do".
            Request(Url + "httpService.do", postData, cb, filters);
        }

        public static void Request(string url, JsonData data, PassportCallback cb, params string[] filters)
        {
            byte[] postData = null;
            if (data != null)
            {
                postData = System.Text.Encoding.UTF8.GetBytes(data.ToJson());
            }
            Request(url, postData, cb, filters);
        }

        public static void Request(string url, byte[] postData, PassportCallback cb, params string[] filters)
        {
            var header = new Dictionary<string, string>();
            header.Add("Content-Type", "Application/json");
            // The token goes into a header as well as the body, but only when it is non-empty.
            if (!string.IsNullOrEmpty(UserPassportData.ppAccessToken))
            {
                header.Add("ppAccessToken", UserPassportData.ppAccessToken);
            }
            Post(url, header, postData, (req, txt) =>
            {
                var callbackdata = new CallbackData();
                // Filters are applied to the CallbackData before the body or result code is set.
                if (filters != null && filters.Length > 0)
                {
                    foreach (var item in filters)
                    {
                        callbackdata.Filter(item);
                    }
                }
                callbackdata.body = req.downloadHandler.text;
                // The result codes are -1 for a transport error, with err holding the request's
                // error text; -2 when Process returns null; and 0, with the parsed JSON in data,
                // otherwise.
                if (!string.IsNullOrEmpty(req.error))
                {
                    callbackdata.res = -1;
                    callbackdata.err = req.error;
                    // MessageFilter runs before the callback, so any popup is queued before the
                    // caller sees the result.
                    MessageFilter(callbackdata);
                    cb.Invoke(callbackdata);
                    return;
                }
                JsonData json = HttpUtility.Process(txt);
                if (json == null)
                {
                    callbackdata.res = -2;
                    callbackdata.err = "Request to " + url + " response body is empty.";
                    MessageFilter(callbackdata);
                    cb.Invoke(callbackdata);
                    return;
                }
                callbackdata.res = 0;
                callbackdata.data = json;
                MessageFilter(callbackdata);
                cb?.Invoke(callbackdata);
            });
        }
        public static void RequestAgain(JsonData data, PassportCallback cb, params string[] filters)
        {
            if (data.Contains("callPara") && !data["callPara"].Contains("idfa"))
            {
                data["callPara"]["idfa"] = DevicePlugin.Instance.IDFA;
            }
            // Unlike Request, the token is not injected into the body when it equals the empty
            // string.
            if (data.Contains("callPara") && !data["callPara"].Contains("ppAccessToken") && UserPassportData.ppAccessToken!="")
            {
                data["callPara"]["ppAccessToken"] = UserPassportData.ppAccessToken;
            }
            byte[] postData = null;
            if (data != null)
            {
                postData = System.Text.Encoding.UTF8.GetBytes(data.ToJson());
            }
            RequestAgain(Url + "httpService.do", postData, cb, filters);
        }
        public static void RequestAgain(string url, JsonData data, PassportCallback cb, params string[] filters)
        {
            byte[] postData = null;
            if (data != null)
            {
                postData = System.Text.Encoding.UTF8.GetBytes(data.ToJson());
            }
            RequestAgain(url, postData, cb, filters);
        }
        public static void RequestAgain(string url, byte[] postData, PassportCallback cb, params string[] filters)
        {
            var header = new Dictionary<string, string>();
            header.Add("Content-Type", "Application/json");
            if (!string.IsNullOrEmpty(UserPassportData.ppAccessToken))
            {
                header.Add("ppAccessToken", UserPassportData.ppAccessToken);
            }
            // This produces the same result codes as Request, but MessageFilter is never called,
            // so failures reach the callback with no popup.
            Post(url, header, postData, (req, txt) =>
            {
                var callbackdata = new CallbackData();
                if (filters != null && filters.Length > 0)
                {
                    foreach (var item in filters)
                    {
                        callbackdata.Filter(item);
                    }
                }
                callbackdata.body = req.downloadHandler.text;
                if (!string.IsNullOrEmpty(req.error))
                {
                    callbackdata.res = -1;
                    callbackdata.err = req.error;
                    cb.Invoke(callbackdata);
                    return;
                }
                JsonData json = HttpUtility.Process(txt);
                if (json == null)
                {
                    callbackdata.res = -2;
                    callbackdata.err = "Request to " + url + " response body is empty.";
                    cb.Invoke(callbackdata);
                    return;
                }
                callbackdata.res = 0;
                callbackdata.data = json;
                cb.Invoke(callbackdata);
            });
        }
        public static void MessageFilter(CallbackData data)
        {

            // A transport failure shows the generic "http_io" box and logs err, then skips the
            // return-code checks.
            if (data.WWWError)
            {
                GeneralMessageBoxController.Pop("http_io");
				Debug.Log(data.err);
                return;
            }
            // Concatenating with "" compares ReturnCode as text. Codes 98001 and 60037, and the
            // codes checked below, are passed over silently. Any other failed code, for example
            // 12345, shows the string id "passport_12345".
            if (!data.Success && (data.ReturnCode + "") != "98001" && (data.ReturnCode + "") != "60037")
            {
                if (data.ReturnCode == "90431")
                {
                    return;
                }
                if (data.ReturnCode == "60133")
                {
                    return;
                }
                if (data.ReturnCode == "90112")
                {
                    return;
                }
                if (data.ReturnCode == "90439")
                {
                    return;
                }

                if (data.ReturnCode == "90438")
                {
                    return;
                }

                ShowPassportError("passport_" + data.ReturnCode);
            }
        }

        public static void ShowPassportError(string strID,string[] formats =null)
        {
            var _id = strID;

            // An id with no localized text falls back to "passport_svrerror", with a warning that
            // names the original id.
            if (LanguageSystem.Instance.IDTable.GetUIString(_id) == null)
            {
                DebugLog.LogWarning("passport_svrerror id:" + strID);
                _id = "passport_svrerror";
            }
            // The box is popped on the next tick rather than right away, and formats is passed
            // only when it is supplied.
            GameClient.Instance.NextTick(() => {
                if (formats == null)
                {
                    GeneralMessageBoxController.Pop(_id);
                }
                else
                {
                    GeneralMessageBoxController.Pop(_id, formats);
                }
            });
        }
    }
}
