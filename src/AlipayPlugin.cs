/******************调用支付宝相关的方法******************/

using UnityEngine;
using System.Threading.Tasks;
using Newtonsoft.Json;

public class AlipayPlugin : MonoBehaviour
{
    /// <summary>
    /// Created lazily by Instance and kept across scene loads, so every caller shares one
    /// component.
    /// </summary>
    private static AlipayPlugin _instance;
    private static string sdkVersion ;

    public static AlipayPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first read creates a new GameObject holding this component; every later read
                // returns that same object.
                _instance = new GameObject().AddComponent<AlipayPlugin>();
                DontDestroyOnLoad(_instance.gameObject);
                _instance.gameObject.name = "AlipayPlugin";
            }
            return _instance;
        }
    }

    public async Task<AlipayPlugin.PayResult> payByAlipay(string orderInfo)
    {
        return null;
    }

    public class PayResult
    {
        /// <summary>
        /// The JSON keys differ from the property names, so these attributes bind them when
        /// onPayFinished deserializes; for example resultStatus fills Status.
        /// </summary>
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("resultStatus")]
        public string Status { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("memo")]
        public string Memo { get; set; }
    }

    /// <summary>
    /// Payment a caller is waiting on. onPayFinished completes it once and then clears it, so a
    /// second callback finds null, only logs, and returns.
    /// </summary>
    private TaskCompletionSource<AlipayPlugin.PayResult> taskComp;
    private void onPayFinished(string result)
    {
        Debug.Log("支付宝SDK接入插件支付结束回调: " + result);
        if (taskComp == null)
        {

            //没有等待执行支付宝支付的任务了！
            return;
        }

        PayResult  resultDic = JsonConvert.DeserializeObject<PayResult>(result);
        taskComp.SetResult(resultDic);
        taskComp = null;
    }

    public string getSDKVersion()
    {

        // The cached version is returned only when it holds text; an unset or empty value yields
        // null.
        if (!string.IsNullOrEmpty (sdkVersion)) {
            return sdkVersion;
        }

        return null;
    }
}
