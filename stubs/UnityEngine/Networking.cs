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
    /// <summary>
    /// Sends each request once, on a background task through one shared HttpClient, and counts it
    /// as in flight until its answer or failure arrives. The result is then posted to the
    /// synchronization context that started the send, where the download handler gets the body,
    /// isDone turns true and the async operation finishes. WWW wraps this same path, and WWWForm
    /// builds a URL-encoded body for it.
    /// </summary>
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

        // Cookies are kept for the program's run, as Unity's web requests keep them, so a server's session tells players apart.
        // A kept-alive connection idle for 10 seconds is not used again: a server that closes idle ones at 15 (HttpListener does)
        // would otherwise drop a request sent just as it closes, where Unity's own client sends it again on a new connection.
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseCookies = true, CookieContainer = new CookieContainer(), PooledConnectionIdleTimeout = TimeSpan.FromSeconds(10) }) { Timeout = Timeout.InfiniteTimeSpan };

        static int s_nInFlight;

        /// <summary>Requests sent whose answer has not come back yet (the host's waits let them land first).</summary>
        public static int InFlight => Volatile.Read(ref s_nInFlight);

        readonly Dictionary<string, string> m_dicHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource m_cancel;
        UnityWebRequestAsyncOperation m_operation;
        bool m_bAborted;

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

        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        public void SetRequestHeader(string name, string value)
        {
            m_dicHeaders[name] = value;
        }

        // Runs the request on a background task; the results are set and isDone flips on the main
        // thread (the SynchronizationContext current at this call), i.e. at a frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null)
                return m_operation;
            m_operation = new UnityWebRequestAsyncOperation();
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
                Complete(null, 0, e.Message, Result.ConnectionError);
                return m_operation;
            }
            SynchronizationContext context = SynchronizationContext.Current;
            CancellationToken token = m_cancel.Token;
            Interlocked.Increment(ref s_nInFlight);
            Task.Run(async () =>
            {
                byte[] body = null;
                long code = 0;
                string err = null;
                Result res = Result.Success;
                try
                {
                    using (HttpResponseMessage response = await s_client.SendAsync(message, token).ConfigureAwait(false))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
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
                    Interlocked.Decrement(ref s_nInFlight);
                }
                if (context != null)
                    context.Post(_ => Complete(body, code, err, res), null);
                else
                    Complete(body, code, err, res);
            });
            return m_operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            string contentType = null;
            if (uploadHandler != null && uploadHandler.data != null)
                message.Content = new ByteArrayContent(uploadHandler.data);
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

        void Complete(byte[] body, long code, string err, Result res)
        {
            responseCode = code;
            error = err;
            result = res;
            if (downloadHandler != null)
                downloadHandler.Receive(body ?? new byte[0]);
            isDone = true;
            m_operation.SetDone();
        }

        // Disposing a request still running cancels it.
        public void Dispose()
        {
            if (isDone)
                return;
            m_bAborted = true;
            m_cancel?.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal void Receive(byte[] body)
        {
            data = body;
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

        /// <summary>
        /// The readable flag is ignored here, while in Unity it decides whether the downloaded
        /// texture's pixels stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable)
        {
        }

        // Only a PNG or JPEG body gives a texture; anything else (an error page, nothing) gives null.
        public Texture2D texture
        {
            get
            {
                byte[] d = data;
                if (m_texture == null && d != null && d.Length > 3 && ((d[0] == 0x89 && d[1] == (byte)'P') || (d[0] == 0xFF && d[1] == 0xD8)))
                {
                    m_texture = new Texture2D(2, 2);
                    m_texture.LoadImage(d);
                }
                return m_texture;
            }
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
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
        public string url => m_request.url;
        public string error => m_request.isDone ? m_request.error : null;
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
