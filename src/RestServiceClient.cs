using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;
using ZFramework.Network;

/// <summary>
/// Client of the JSON services (season pass, crystal abyss): posts an object as JSON and answers
/// with the reply envelope {status, message, data}, where status 0 is success. The reply is read
/// when it arrives, so the Response stays valid after the request is gone.
/// </summary>
public class RestServiceClient : ZeroHttpClient
{
    public class Response
    {
        /// <summary>
        /// The envelope, or null when the request failed or the reply is not JSON.
        /// </summary>
        public ZeroHttpClient.Response.BodyObject body { get; set; }

        /// <summary>
        /// The service's status; -1 when there is no reply to read it from.
        /// </summary>
        public int status { get; set; } = -1;

        /// <summary>
        /// The transport error, or the service's message.
        /// </summary>
        public string error { get; set; } = "";

        public bool success
        {
            get { return body != null && status == 0; }
        }
    }

    public Task<Response> PostJson(string url, Dictionary<string, string> headers, object data)
    {
        TaskCompletionSource<Response> tc = new TaskCompletionSource<Response>();
        PostX(url, headers, data, (ZeroHttpClient.Response rsp) =>
        {
            Response result = new Response();
            UnityWebRequest req = rsp.Req;
            if (req.result == UnityWebRequest.Result.ConnectionError || req.result == UnityWebRequest.Result.ProtocolError)
            {
                result.error = req.error;
            }
            else
            {
                try
                {
                    result.body = JsonConvert.DeserializeObject<ZeroHttpClient.Response.BodyObject>(req.downloadHandler.text);
                }
                catch (JsonException e)
                {
                    result.error = e.Message;
                }
                if (result.body != null)
                {
                    result.status = result.body.status ?? 0;
                    result.error = result.body.message ?? "";
                }
            }
            tc.SetResult(result);
        });
        return tc.Task;
    }
}
