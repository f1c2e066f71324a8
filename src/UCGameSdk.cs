using LitJson;
using UnityEngine;

public class UCGameSdk : MonoBehaviour
{
	
	 const string SDK_JAVA_CLASS = "cn.uc.gamesdk.unity3d.UCGameSdk";



	private sucInitCallBack mSucInitCallBack = null;

	private failInitCallBack mFailInitCallBack = null;

	private sucLoginCallBack mSucLoginCallBack = null;

	private failLoginCallBack mFailLoginCallBack = null;

	private cancelLoginCallBack mCancelLoginCallBack = null;

	private sucSwitchAccountCallBack mSucSwitchAccountCallBack = null;

	private sucLogoutCallBack mSucLogoutCallBack = null;

	private failLogoutCallBack mFailLogoutCallBack = null;

	private sucPaymentCallBack mSucPaymentCallBack = null;

	private failPaymentCallBack mFailPaymentCallBack = null;

	private cancelPaymentCallBack mCancelPaymentCallBack = null;

	private sucExitGameCallBack mSucExitGameCallBack = null;

	private cancelExitGameCallBack mCancelExitGameCallBack = null;

	static UCGameSdk _instance;

	public static UCGameSdk Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType (typeof(UCGameSdk)) as UCGameSdk;
				if (_instance == null) {
					GameObject go = new GameObject ();
					_instance = go.AddComponent<UCGameSdk> ();
					_instance.gameObject.name = "UCGameSdk";
				}
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}
	
	/***
 * 初始化SDK接口
 */
	public void initSDK (bool debugMode, int gameId, bool enablePayHistory, bool enableUserChange, int orientation, sucInitCallBack suc = null, failInitCallBack fail = null)
	{
		this.mSucInitCallBack = suc;
		this.mFailInitCallBack = fail;
		callSdkApi ("initSDK", new object[]{debugMode,gameId,enablePayHistory,enableUserChange,orientation});
	}

	/***
 * 登录SDK接口
 */
	public void login (sucLoginCallBack suc = null) {
		this.mSucLoginCallBack = suc;

		callSdkApi ("login");
	}

	/***
 * 登出SDK接口
 */
	public void logout (sucLogoutCallBack suc = null) {
		this.mSucLogoutCallBack = suc;

		callSdkApi ("logout");
	}

	/**
 * SDK角色信息提交接口
 */
	public void submitRoleData (string zoneId, string zoneName, string roleId, string roleName, long roleLevel, long roleCTime) {
		callSdkApi ("submitRoleData", new object[]{zoneId,zoneName,roleId,roleName,roleLevel,roleCTime});
	}

	/**
 * 支付接口
 */
	public void pay (string accountId, string cpOrderID, string amount, string callbackInfo, string notifyUrl, string signType,
	                 string sign, sucPaymentCallBack suc = null,failPaymentCallBack fail = null, cancelPaymentCallBack cancel=null) {
		callSdkApi ("pay",new object[]{accountId, cpOrderID, amount, callbackInfo, notifyUrl, signType, sign});
	}

	/**
 * 退出SDK
 */
	public void exitSDK (sucExitGameCallBack suc = null, cancelExitGameCallBack cancel = null) {
		this.mSucExitGameCallBack = suc;
		this.mCancelExitGameCallBack = cancel;
		callSdkApi ("exitSDK");
	}


	private void callSdkApi (string apiName, params object[] args)
	{
#if UNITY_EDITOR
		return;
#elif UNITY_ANDROID
	AndroidJavaObject androidUnity = new AndroidJavaClass ("cn.uc.gamesdk.unity3d.UCGameSdk");
	androidUnity.CallStatic (apiName, args);
#endif
	}

	/**
 * 初始化成功回调方法
 */
	public void onInitSucc (){
		if (mSucInitCallBack != null) {
			mSucInitCallBack ("初始化成功");
		}
	}

	/**
 * 初始化失败回调方法
 */
	public void onInitFailed (string msg){
		if (mFailInitCallBack != null) {
			mFailInitCallBack (msg);
		}
	}

	/**
 * 登录成功回调方法
 */
	public void onLoginSucc (string sid){
		if (mSucLoginCallBack != null) {
			mSucLoginCallBack (sid);
		}
	}

	/**
 * 登录失败回调方法
 */
	public void onLoginFailed (string msg){
		if (mFailLoginCallBack != null) {
			mFailLoginCallBack (msg);
		}
	}

	/**
 * 账号登出成功回调方法
 */
	public void onLogoutSucc (){
		if (mSucLogoutCallBack != null) {
			mSucLogoutCallBack ("注销成功");
		}
	}

	/**
 * 账号登出失败回调方法
 */
	public void onLogoutFailed (string msg){

	}

	/**
 * 退出游戏成功回调方法
 */
	public void onExitSucc (){
		if (mSucExitGameCallBack != null) {
			mSucExitGameCallBack ("退出游戏");
		}
	}

	/**
 * 取消退出游戏回调方法
 */
	public void onExitCanceled (string msg){
		if (mCancelExitGameCallBack != null) {
			mCancelExitGameCallBack ("用户取消退出游戏");
			}
	}

	/**
 * 创建订单成功回调方法
 */
	public void onCreateOrderSucc (string orderInfo){
		if (mSucPaymentCallBack != null) {
			mSucPaymentCallBack (orderInfo);
		}
	}

	/**
 * 支付取消回调方法
 */
	public void onPayUserExit (string orderInfo){
		if (mCancelPaymentCallBack != null) {
			mCancelPaymentCallBack (orderInfo);
		}
	}



	/***
 * 回调委托
 */
	public delegate void sucInitCallBack (string info = "");

	public delegate void failInitCallBack (string info = "");

	public delegate void sucLoginCallBack (string info = "");

	public delegate void failLoginCallBack (string info = "");

	public delegate void cancelLoginCallBack (string info = "");

	public delegate void sucSwitchAccountCallBack (string info = "");

	public delegate void sucLogoutCallBack (string info = "");

	public delegate void failLogoutCallBack (string info = "");

	public delegate void sucPaymentCallBack (string info = "");

	public delegate void failPaymentCallBack (string info = "");

	public delegate void cancelPaymentCallBack (string info = "");

	public delegate void sucExitGameCallBack (string info = "");

	public delegate void cancelExitGameCallBack (string info = "");

	public void onAccountSwitchRequest (string sid)
	{
		GameClient.Instance.Logout ();
	}
}
