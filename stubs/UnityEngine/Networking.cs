// Stand-in for UnityEngine (the engine is not rebuilt): web requests over System.Net.Http, results handed back at a frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_dicHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_dicResponseHeaders;
        CancellationTokenSource m_cancel;
        UnityWebRequestAsyncOperation m_operation;

        public string url { get; set; }
        public Uri uri => new Uri(url);
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        public void SetRequestHeader(string name, string value)
        {
            m_dicHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            string v = null;
            m_dicResponseHeaders?.TryGetValue(name, out v);
            return v;
        }

        public Dictionary<string, string> GetResponseHeaders() => m_dicResponseHeaders;

        // Runs the request on a background task; the results are set and isDone flips on the main
        // thread (the SynchronizationContext current at this call), i.e. at a frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null)
                return m_operation;
            m_operation = new UnityWebRequestAsyncOperation(this);
            m_cancel = new CancellationTokenSource();
            if (timeout > 0)
                m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Complete(null, 0, null, e.Message, Result.ConnectionError);
                return m_operation;
            }
            SynchronizationContext context = SynchronizationContext.Current;
            CancellationToken token = m_cancel.Token;
            Task.Run(async () =>
            {
                byte[] body = null;
                long code = 0;
                string err = null;
                Result res = Result.Success;
                Dictionary<string, string> headers = null;
                try
                {
                    using (HttpResponseMessage response = await s_client.SendAsync(message, token).ConfigureAwait(false))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var h in response.Headers)
                            headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers)
                            headers[h.Key] = string.Join(", ", h.Value);
                        if (code >= 400)
                        {
                            res = Result.ProtocolError;
                            err = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    res = Result.ConnectionError;
                    err = m_bAborted ? "Request aborted" : "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    res = Result.ConnectionError;
                    err = "Cannot connect to destination host (" + e.Message + ")";
                }
                catch (Exception e)
                {
                    res = Result.ConnectionError;
                    err = e.Message;
                }
                finally
                {
                    message.Dispose();
                }
                if (context != null)
                    context.Post(_ => Complete(body, code, headers, err, res), null);
                else
                    Complete(body, code, headers, err, res);
            });
            return m_operation;
        }

        bool m_bAborted;

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            string contentType = null;
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                contentType = uploadHandler.contentType;
            }
            foreach (var kv in m_dicHeaders)
            {
                if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    contentType = kv.Value;
                else
                    message.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            if (message.Content != null)
                message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
            return message;
        }

        void Complete(byte[] body, long code, Dictionary<string, string> headers, string err, Result res)
        {
            responseCode = code;
            m_dicResponseHeaders = headers;
            error = err;
            result = res;
            if (downloadHandler != null)
                downloadHandler.Receive(body ?? new byte[0]);
            isDone = true;
            m_operation.SetDone();
        }

        public void Abort()
        {
            m_bAborted = true;
            m_cancel?.Cancel();
        }

        public void Dispose()
        {
            if (!isDone)
                Abort();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public bool isDone { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body)
        {
            data = body;
            isDone = true;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_texture;

        public DownloadHandlerTexture()
        {
        }

        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture
        {
            get
            {
                if (m_texture == null && data != null)
                {
                    m_texture = new Texture2D(2, 2);
                    m_texture.LoadImage(data);
                }
                return m_texture;
            }
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder m_sb = new StringBuilder();

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(m_sb.ToString());

        public void AddField(string fieldName, string value)
        {
            if (m_sb.Length > 0)
                m_sb.Append('&');
            m_sb.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    // A download that a coroutine waits for by yielding it.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_request;
        readonly bool m_bBundle;
        AssetBundle m_assetBundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false)
        {
        }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, bool bundle)
        {
            m_bBundle = bundle;
            m_request = new Networking.UnityWebRequest(url, postData == null ? "GET" : "POST", new Networking.DownloadHandlerBuffer(), postData == null ? null : new Networking.UploadHandlerRaw(postData));
            if (headers != null)
            {
                foreach (var kv in headers)
                    m_request.SetRequestHeader(kv.Key, kv.Value);
            }
            m_request.SendWebRequest();
        }

        // Nothing is cached here: every call downloads; a bundle's assets cannot be read (see AssetBundle).
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, null, null, true);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public override bool keepWaiting => !m_request.isDone;
        public bool isDone => m_request.isDone;
        public string url => m_request.url;
        public string error => m_request.isDone ? m_request.error : null;
        public byte[] bytes => m_request.isDone ? m_request.downloadHandler.data : null;
        public string text => m_request.isDone ? m_request.downloadHandler.text : null;

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && m_bBundle && m_request.isDone && m_request.error == null)
                    m_assetBundle = new AssetBundle();
                return m_assetBundle;
            }
        }

        public void Dispose()
        {
            m_request.Dispose();
        }
    }
}
