/*
 * Adds a host prefix and a JSON envelope on top of HttpUtility. Init stores the host, Get and Post
 * append an api path to it, and GetX and PostX send full URLs and hand back a Response that wraps
 * the finished request. Response parses the body lazily into status, message and raw data fields,
 * and from them derives success, error text and a log string. Because HttpUtility disposes the
 * request after the callback, a Response should be read inside the callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZFramework.Network
{
    public class ZeroHttpClient : HttpUtility
    {
        public string Host { get; protected set; }

        public void Init(string host)
        {
            Host = host;
            if (!Host.StartsWith("http://") && !Host.StartsWith("https://"))
            {
                Host = "https://" + Host;
            }
        }

        public class Response
        {
            public UnityWebRequest Req { get; set; }
            Newtonsoft.Json.Linq.JObject bodyJObject;
            BodyObject body;
            public bool NetError => Req.result == UnityWebRequest.Result.ConnectionError || Req.result == UnityWebRequest.Result.ProtocolError || Body == null;
            public BodyObject Body
            {
                get
                {
                    if (Req.result == UnityWebRequest.Result.ConnectionError || Req.result == UnityWebRequest.Result.ProtocolError) return null;
                    // The body is parsed once and cached. Text that is not valid JSON makes the
                    // deserializer throw, and NetError, Status, Code and Error all read Body.
                    if (body != null) return body;
                    body = JsonConvert.DeserializeObject<BodyObject>(Req.downloadHandler.text);
                    return body;
                }
            }
            public bool Success
            {
                get
                {
                    // Status gives 0 and Code gives -1 when there is no status, so this is true
                    // for a status of 1 or 0. A status of 1 passes the first test and 0 passes the
                    // second; a status of 2 or a network error passes neither.
                    return Status == 1 || Code == 0;
                }
            }

            public int Status
            {
                get
                {
                    if (!NetError && Body.status != null) return Body.status.Value;
                    return 0;
                }
            }
            public int Code
            {
                get
                {
                    if (!NetError && Body.status != null) return Body.status.Value;
                    else return -1;
                }
            }

            public string Error
            {
                get
                {
                    if (Req.result == UnityWebRequest.Result.ConnectionError || Req.result == UnityWebRequest.Result.ProtocolError) return Req.error;
                    if (Body == null) return "";
                    return Body.message;
                }
            }

            public override string ToString()
            {
                if (Req.result == UnityWebRequest.Result.ConnectionError || Req.result == UnityWebRequest.Result.ProtocolError) return Req.error;
                string str = $"HTTP {Req.responseCode}: {Req.downloadHandler.text}";
                // Long bodies are cut to 1024 characters for logging.
                if (str.Length > 1024) str = str.Substring(0, 1024) + "...<truncated>";
                return str;
            }

            public class BodyObject
            {
                [JsonProperty("status")] public int? status { get; set; }
                [JsonProperty("message")] public string message { get; set; }
                [JsonProperty("data")] public JRaw data { get; set; }

                public T ParseData<T>()
                {
                    // data holds the raw JSON text of the data field, which is deserialized again
                    // as T.
                    return JsonConvert.DeserializeObject<T>(data.Value<string>());
                }
            }
        }

        public void GetX(string url, Action<Response> cb)
        {
            Debug.Log($"请求(GET) {url}");
            base.Get(url, (request) => {
                Response rsp = new Response() { Req = request };
                Debug.Log($"应答 {url} 返回: {rsp}");
                cb(rsp);
            });
        }

        public void Get(string api, Action<Response> cb)
        {
            GetX(Host + api, cb);
        }

        public void PostX(string url, Dictionary<string, string> headers, object data, Action<Response> cb)
        {
            string str = "";
            byte[] dat = null;
            // A WWWForm sends its own encoded bytes, any other object is serialized to JSON, and
            // null sends an empty JSON object. The Content-Type set by HttpUtility stays
            // form-urlencoded unless headers supplies another.
            if (data is WWWForm wwwForm)
            {
                dat = wwwForm.data;
                str = Encoding.UTF8.GetString(dat);
            }
            else if (data != null)
            {
                str = JsonConvert.SerializeObject(data);
            }
            else
            {
                str = "{}";
            }
            if(dat == null)
                dat = Encoding.UTF8.GetBytes(str);
            base.Post(url, headers, dat, (request) => {
                Response rsp = new Response() { Req = request };
                cb(rsp);
            });
        }

        public void Post(string api, object data, Action<Response> cb)
        {
            PostX(Host + api, null, data, cb);
        }

        public void Post(string api, Dictionary<string, string> headers, object data, Action<Response> cb)
        {
            PostX(Host + api, headers, data, cb);
        }
    }
}
