/*
 * Keeps a scene-persistent singleton that holds the handlers for Google billing results, reusing a
 * GooglePaySDK already in the scene before creating one. init stores the purchase, failure and
 * consume handlers. purchaseback, purchasebackFail and consumeback forward their result strings
 * unchanged to whichever of those handlers is set.
 */
using System;
using LitJson;
using UnityEngine;

public class GooglePaySDK : MonoBehaviour
{
	private static GooglePaySDK _instance;

	// java主入口
	private AndroidJavaObject mMainJavaObject;
	/// <summary>
	/// Set by init. Any of these may be null, in which case the matching result method skips it;
	/// consume defaults to null.
	/// </summary>
	private Action<string> mPurchaseCallback;
    private Action<string> mPurchaseCallbackFail;
	private Action<string> mConsumeCallback;

    /// <summary>
    /// purchaseback stores the latest purchase result string here after the handler runs.
    /// </summary>
    private string purchaseresult;

	public static GooglePaySDK Instance
    {
		get
        {
			if (_instance == null)
			{
				//查找继承于GooglePaySDK的对象是否存在
				_instance = GameObject.FindObjectOfType(typeof(GooglePaySDK)) as GooglePaySDK;
				//不存在则创建
				if (_instance == null)
                {
					GameObject gameObj = new GameObject("GooglePaySDK");
					_instance = gameObj.AddComponent<GooglePaySDK>();

				}
				// Also applied to an instance found in the scene, so it survives scene loads
				// either way.
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private AndroidJavaObject getAndroidJavaObject()
	{
		return mMainJavaObject;
	}

	public void init(string publicKey, Action<string> purchase, Action<string> purchaseFail, Action<string> consume = null)
	{
		mPurchaseCallback = purchase;
		mConsumeCallback = consume;
        mPurchaseCallbackFail = purchaseFail;

        Debug.Log ("Google SDK init Start");

		Debug.Log ("Google SDK init finished");
	}


	public void pay(string sku, string exa)
	{
	}
    
	public void queryInventory( )
	{
	}

	//购买成功后回调|购买结果
	public void purchaseback(string result)
	{	
		// The string is passed through unparsed; GooglePayPlugin.onPurchaseSuccess parses it when
		// that is the registered handler.
		if (mPurchaseCallback != null) {
			mPurchaseCallback(result);
		}
        purchaseresult = result;
	}
	public void BillingConsume(string token){
	}

	public void purchasebackFail(string result)
	{
		// Failure text goes only to the failure handler; purchaseresult keeps its earlier value.
		if (mPurchaseCallbackFail != null) {
            mPurchaseCallbackFail(result);
		}
	}

	//消耗返回
	public void consumeback(string result)
	{
		if (mConsumeCallback != null) {
			mConsumeCallback(result);
		}
	}

	public void consume(string purchase)
	{
		Debug.Log("----------消耗商品==>" + purchase + "-------------");
    }


	private void Awake()
	{
		// Logs the object's name. A created instance is named GooglePaySDK, while one found in the
		// scene keeps its own name.
		Debug.Log(gameObject.name);
	}

	private void onDestory()
	{

	}

}
