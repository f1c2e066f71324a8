/*
 * Builds purchase, purchase-notification and catalogue requests for the passport server, and a
 * browser URL for web payment. Each request method fills a JsonData with a callPara object, mostly
 * identity fields read from PassportServer, UserData and UserPassportData. It then sets
 * serviceName and hands the object to PassportServer.Request with the caller's callback, sometimes
 * adding extra return codes. Gift variants mostly add giftId and, for some channels, switch
 * serviceName. All values are read at call time, so they reflect whatever login and game-server
 * state is current when a method runs.
 */
using System;
using UnityEngine;
using LitJson;

namespace PP
{
	public static class PassportPay
	{
		/// <summary>
		/// Sends the store's purchase identifier as token, together with currency and productId.
		/// The reply reaches cb through PassportServer.Request.
		/// </summary>
		public static void sendAppleIapToPassport(string identifier, string currency, string productId, bool isgift, PP.PassportCallback cb)
		{
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["userName"] = UserData.Instance.Info.UserName;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["token"] = identifier;
			data["callPara"]["currency"] = currency;
			data["callPara"]["productId"] = productId;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			// Username-based identity fields are added only for accounts without
			// AuthPlatform.Facebook. For Facebook-linked accounts the server gets no regtype,
			// identifier or udid.
			if (!GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
			{
				data["callPara"]["regtype"] = "username";
				data["callPara"]["identifier"] = UserData.Instance.Info.UserName;
				data["callPara"]["udid"] = PP.PassportServer.UDID;
			}
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["serviceName"] = "inAppPurchaseJson";
			// A gift keeps productId and also sends the same value as giftId. It overwrites the
			// serviceName set just above, so the order of these assignments matters.
			if (isgift)
			{
				data["callPara"]["giftId"] = productId;
				data["serviceName"] = "inAppGiftJson";
			}
			PP.PassportServer.Request(data, cb);
		}
		//Google支付
		public static void sendGoogleIAPToPassport(string productId, string ext, GooglePayPurchaseInfo purchaseInfo, PassportCallback callback)
		{
			// The gift id is looked up for the GOOGLE_IAP channel. A null or empty result means
			// the product is treated as an ordinary purchase.
			string giftid = Singleton<StoreController>.Instance.GetGiftId("GOOGLE_IAP", productId);
			Debug.LogWarning("giftid" + giftid);
			// Unlike the other methods, this one posts to an explicit URL built from the login
			// URL, using the Request overload that takes it.
			string url = (GameClient.Instance.m_strPassPortLoginURL + "httpService.do");

			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = GameClient.Instance.UDID;
			data["callPara"]["gameRoleId"] = ext;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["userName"] = UserData.Instance.Info.UserName;
			// Exactly one of productId or giftId is sent, never both. For example, a product with
			// no gift mapping sends only productId.
			if (string.IsNullOrEmpty(giftid))
			{
				data["callPara"]["productId"] = productId;
			}
			else
			{
				data["callPara"]["giftId"] = giftid;
			}
			data["callPara"]["clientType"] = "android";
			data["callPara"]["paymentType"] = "InGoogle";
			data["callPara"]["releaseChannel"] = "googlePlay";
			// purchaseInfo is dereferenced here, so a null value throws before any request is
			// sent.
			data["callPara"]["signature"] = purchaseInfo.signature;
			data["callPara"]["signedData"] = purchaseInfo.jsonPurchaseInfo;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["serviceName"] = "inGooglePurchaseJson";
			PP.PassportServer.Request(url, data, callback);
		}
		//支付宝支付
		public static void requestAlipayToPassport(string productId, bool isGift,string couponId, PP.PassportCallback cb)
		{
			// Identity here comes from the UserPassportData login type and identifier, not the
			// username-based fields used by sendAppleIapToPassport.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["userName"] = UserData.Instance.Info.UserName;
			data["callPara"]["udid"] = PP.PassportServer.UDID;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
			data["callPara"]["identifier"] = UserPassportData.User_Identifier;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			// Gift and ordinary purchases differ in both the key (giftId or productId) and the
			// serviceName.
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;
				data["serviceName"] = "alipaySecureGiftJson";
			}
			else
			{
				data["callPara"]["productId"] = productId;
				data["serviceName"] = "alipaySecureJson";
			}
			// Only null omits couponId; an empty string is still sent as a couponId field.
			if (couponId != null)
			{
				Debug.Log("优惠券ID" + couponId);
				data["callPara"]["couponId"] = couponId;
            }
			PP.PassportServer.Request(data, cb);

		}
		//微信支付
		public static void requsetWechatPayToPassport(string productId, bool isgift,string couponid, PP.PassportCallback cb)
		{
			// Same payload shape as requestAlipayToPassport but without udid. A single serviceName
			// covers gifts and ordinary purchases, so only the giftId or productId key tells them
			// apart.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["userName"] = UserData.Instance.Info.UserName;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			if (isgift)
			{
				data["callPara"]["giftId"] = productId;
			}
			else
			{
				data["callPara"]["productId"] = productId;
			}
			data["callPara"]["idfa"] = "";
			data["callPara"]["identifier"] = UserPassportData.User_Identifier;
			data["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
			data["serviceName"] = "wxPayJson";
			// As in requestAlipayToPassport, a null couponid leaves the field out entirely.
			if (couponid!=null)
			{
				Debug.Log("优惠券ID" + couponid);
				data["callPara"]["couponId"] = couponid;
			}
			PP.PassportServer.Request(data, cb);
		}
		public static void requestQuickToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// udid comes from UDID_FOR_PP here and in the channel methods that follow, not from
			// PassportServer.UDID.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["productId"] = productId;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			// Only an exact empty string falls back to the current server's gsId; a null
			// GameServerID takes the first branch. The fallback does not write gsId back to
			// UserPassportData.
			if (UserPassportData.GameServerID != "")
			{
				data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			}
			else
			{
				var gameserver = PluginConnect.Instance.m_currentServer;
				Debug.LogWarning("gsid" + UserPassportData.GameServerID);
				data["callPara"]["selGsId"] = gameserver.gsId;
			}
			Debug.LogWarning("sevrerid" + UserPassportData.GameServerID);


			// Gift purchases keep productId, add the same value as giftId and replace the
			// serviceName.
			data["serviceName"] = "dashiPurchaseJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;
				data["serviceName"] = "dashiPurchaseGiftJson";
			}
			PP.PassportServer.Request(data, cb);
		}

		//UC
		public static void requestUCToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// The same serviceName is used whether or not isGift is set. Only the key, giftId or
			// productId, changes.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;

			data["serviceName"] = "ucPurchaseGiftJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;
			}
			else
			{
				data["callPara"]["productId"] = productId;
			}
			PP.PassportServer.Request(data, cb);
		}

		//oppo支付
		public static void requestOPPOToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// productId is always sent. For gifts, the same value is also added as giftId and
			// serviceName becomes oppoPurchaseGiftJson.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["productId"] = productId;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;


			data["serviceName"] = "oppoPurchaseJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;
				data["serviceName"] = "oppoPurchaseGiftJson";

			}
			PP.PassportServer.Request(data, cb);
		}

		//华为支付
		public static void requestHuaWeiToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// As in requestUCToPassport, hwPurchaseJson is used for both cases and only the key
			// differs.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;


			data["serviceName"] = "hwPurchaseJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;

			}
			else
			{
				data["callPara"]["productId"] = productId;
			}
			PP.PassportServer.Request(data, cb);
		}

		//华为购买成功通知
		public static void consumptionHuaWeiToPassport(string productId, string purchaseToken, PP.PassportCallback cb)
		{
			// Reports a completed purchase by its token. The payload carries no user identity
			// fields, only the token, product and game server.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["purchaseToken"] = purchaseToken;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["serviceName"] = "hwConsumptionJson";
			data["callPara"]["productId"] = productId;
			PP.PassportServer.Request(data, cb);
		}

		//荣耀支付
		public static void requestHonorToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// Mirrors requestHuaWeiToPassport: honorPurchaseJson serves both gifts and ordinary
			// purchases, and only the key changes.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;


			data["serviceName"] = "honorPurchaseJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;

			}
			else
			{
				data["callPara"]["productId"] = productId;
			}
			PP.PassportServer.Request(data, cb);
		}
		//荣耀购买成功通知
		public static void consumptionHonorToPassport(string productId, string purchaseToken, PP.PassportCallback cb)
		{
			// Sends only the purchase token, product and game server. The two return codes after
			// cb are handed to PassportServer.Request along with the request.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["purchaseToken"] = purchaseToken;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["serviceName"] = "honorConsumptionJson";
			data["callPara"]["productId"] = productId;
			PP.PassportServer.Request(data, cb, "98605", "92103");//过滤某些错误码
		}

		//支付STEAM
		public static void requestSteamToPassport(string productId, PP.PassportCallback cb, bool isGift = false)
		{
			// appid is read from Steamworks.SteamUtils at call time and sent as a decimal string.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["udid"] = PassportServer.UDID_FOR_PP;
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["productId"] = productId;
			data["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
			data["callPara"]["appid"] = Steamworks.SteamUtils.GetAppID().ToString();
			data["callPara"]["sandbox"] = UserData.Instance.Info.UID;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;

			// Gifts keep productId, add giftId with the same value and switch to
			// steamPurchaseGiftJson.
			data["serviceName"] = "steamPurchaseJson";
			if (isGift)
			{
				data["callPara"]["giftId"] = productId;
				data["serviceName"] = "steamPurchaseGiftJson";
			}
			PP.PassportServer.Request(data, cb);
		}
		//支付STEAM后购买成功需要通知服务器
		public static void requestSteamPaySuccessToPassport(uint appId, ulong orderId, int retryTime = 0)
		{
			// retryTime counts re-requests. The first call uses 0 and is not logged.
			if (retryTime > 0)
			{
				Debug.Log("Steam_购买失败_重新请求次数" + retryTime);
			}
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["appId"] = appId;
			data["callPara"]["orderId"] = orderId;
			data["serviceName"] = "steamNotifyJson";
			PP.PassportServer.Request(data, async ret =>
			{
				Debug.Log("Steam支付回调返回码" + ret.ReturnCode);
				// Retry trace: a call with retryTime 5 that gets 92006 increments to 6 and
				// re-requests. The call with 6 hits the limit, so at most six re-requests follow
				// the first call.
				if (ret.ReturnCode == "92006")//orderID不存在
				{
					//等待三秒再重新请求
					if (retryTime > 5)
					{
						Debug.Log("Steam_购买失败");
						return;//请求次数超限
					}
					retryTime++;
                    // The TaskCompletionSource is completed inside GameClient.NextTick, so the
                    // await defers the re-request instead of issuing it at once, and the callback
                    // returns to its caller in the meantime.
                    var tc = new System.Threading.Tasks.TaskCompletionSource<bool>();

                    GameClient.Instance.NextTick(() =>
                    {
                        tc.SetResult(true);
                    }, 3);

                    await tc.Task;
                    requestSteamPaySuccessToPassport(appId, orderId, retryTime);
				}
				NoticeUI.Create("Pay_success", new string[0], 1f, null);
			});
		}

		//获取支付渠道列表
		public static void GetPayChannels(PP.PassportCallback cb)
		{
			// Lists the pay channels for the current game, client type and release channel. No
			// extra return codes are passed with the request.
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["gameName"] = PassportServer.GameName;
			data["callPara"]["udid"] = PassportServer.UDID;
			data["callPara"]["gameName"] = PassportServer.GameName;
			data["callPara"]["locale"] = PassportServer.Locale;
			data["callPara"]["clientType"] = PassportServer.ClientType;
			data["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
			data["serviceName"] = "getPayChannel";
			PP.PassportServer.Request(data, cb);
		}
		//获取相应支付渠道的商品列表
		public static void GetProductsForChannel(string pcId, PP.PassportCallback cb)
		{
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["gameName"] = PassportServer.GameName;
			data["callPara"]["udid"] = PassportServer.UDID;
			data["callPara"]["locale"] = PassportServer.Locale;
			data["callPara"]["clientType"] = PassportServer.ClientType;
			data["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
			data["callPara"]["pcId"] = pcId;
			data["serviceName"] = "getPayChannelProduct";

			// Passes 91303 as an extra return code to PassportServer.Request, as
			// GetProductsForChannelNew and GetBattlePassGift also do.
			PP.PassportServer.Request(data, cb, "91303");
		}
		//获取相应支付渠道的商品列表-New
		public static void GetProductsForChannelNew(string pcId, PP.PassportCallback cb)
		{
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["gameName"] = PassportServer.GameName;
			data["callPara"]["locale"] = PassportServer.Locale;
			data["callPara"]["clientType"] = PassportServer.ClientType;
			data["callPara"]["releaseChannel"] = PassportServer.ReleaseChannel;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["callPara"]["pcId"] = pcId;
			data["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
			data["callPara"]["identifier"] = UserPassportData.User_Identifier;
			// The chs branch wins whenever the platform is anything but SignalGameIDFail, even for
			// AppleID. The AppleID branch replaces only identifier and keeps the login-type
			// regtype set above.
			if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.SignalGameIDFail && GameClient.Instance.m_strLanguage == "chs")
			{
				data["callPara"]["regtype"] = "device";
				data["callPara"]["identifier"] = PassportServer.UDID_FOR_PP;
			}
			else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.AppleID)
			{
				data["callPara"]["identifier"] = GameClient.Instance.m_strAppleId;
			}
			data["serviceName"] = "getPayChannelGift";

			PP.PassportServer.Request(data, cb, "91303");
		}

		//获取通行证礼包列表
		public static void GetBattlePassGift(PP.PassportCallback cb)
		{
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["gameName"] = PP.PassportServer.GameName;
			data["callPara"]["udid"] = PP.PassportServer.UDID;
			data["callPara"]["locale"] = PP.PassportServer.Locale;
			data["callPara"]["clientType"] = PP.PassportServer.ClientType;
			data["callPara"]["releaseChannel"] = PP.PassportServer.ReleaseChannel;
			data["callPara"]["selGsId"] = UserPassportData.GameServerID;
			data["callPara"]["identifier"] = UserPassportData.User_Identifier;
			data["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
			// Applies the same identity override rule as GetProductsForChannelNew.
			if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.SignalGameIDFail && GameClient.Instance.m_strLanguage == "chs")
			{
				data["callPara"]["regtype"] = "device";
				data["callPara"]["identifier"] = PassportServer.UDID_FOR_PP;
			}
			else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.AppleID)
			{
				data["callPara"]["identifier"] = GameClient.Instance.m_strAppleId;
			}

			// Unlike the channel catalogue calls, this request also carries the access token.
			data["callPara"]["ppAccessToken"] = UserPassportData.ppAccessToken;
			data["serviceName"] = "getGiftByGame";
			data["callPara"]["idfa"] = "";
			data["callPara"]["clazz"] = "zl";
			PassportServer.Request(data, cb, "91303");
		}

		/// <summary>
		/// Maps a channel name to the payment_channel value that WebPay and WebPayNew send. For
		/// example, "MOL" gives "Mol", and unlisted names pass through unchanged. A null name falls
		/// to default and returns null.
		/// </summary>
		private static string GetWebPayType(string channelName)
		{
			switch (channelName)
			{
				case "ALIPAY_WEB":
					return "Alipay";
				case "PAYPAL_EC":
					return "Paypal";
				case "MOL":
					return "Mol";
				case "XSOLLA_WEB":
					return "XSOLLA_WEB";
				case "PAYMENTWALL":
					return "PAYMENTWALL";
				case "ONECARD":
					return "Onecard";
				case "TENPAY_WEB":
					return "Tenpay";
				case "YEEFAST":
					return "Yeefast";
				case "CASHU":
					return "CASHU";
				case "UNIONWEB":
					return "UnionWeb";
				default:
					return channelName;
			}
		}

		public static void WebPay(string channelName, string productId)
		{
			// Builds the query string by concatenating the current values and opens it in the
			// browser. No result comes back to the caller.
			WebPlugin.OpenWebBrowser(PassportServer.Url + "pay.do" +
				"?udid=" + PassportServer.UDID +
				"&gameRoleId=" + UserData.Instance.Info.UID +
				"&userName=" + UserData.Instance.Info.UserName +
				"&gameName=" + PassportServer.GameName +
				"&productId=" + productId +
				"&payment_channel=" + GetWebPayType(channelName) +
				"&clientType=" + PassportServer.ClientType +
				"&releaseChannel=" + PassportServer.ReleaseChannel +
				"&locale=" + PassportServer.Locale +
				"&regtype=" + UserPassportData.PP_Login_Type +
				"&identifier=" + UserPassportData.User_Identifier +
				"&selGsId=" + UserPassportData.GameServerID +
				"&ppAccessToken=" + UserPassportData.ppAccessToken);
		}
		/// <summary>
		/// Identical to WebPay except that productId is sent under the key giftId.
		/// </summary>
		public static void WebPayNew(string channelName, string productId)
		{
			WebPlugin.OpenWebBrowser(PassportServer.Url + "pay.do" +
				"?udid=" + PassportServer.UDID +
				"&gameRoleId=" + UserData.Instance.Info.UID +
				"&userName=" + UserData.Instance.Info.UserName +
				"&gameName=" + PassportServer.GameName +
				"&giftId=" + productId +
				"&payment_channel=" + GetWebPayType(channelName) +
				"&clientType=" + PassportServer.ClientType +
				"&releaseChannel=" + PassportServer.ReleaseChannel +
				"&locale=" + PassportServer.Locale +
				"&regtype=" + UserPassportData.PP_Login_Type +
				"&identifier=" + UserPassportData.User_Identifier +
				"&selGsId=" + UserPassportData.GameServerID +
				"&ppAccessToken=" + UserPassportData.ppAccessToken);
		}

		//优惠券

		


		/// <summary>
		/// 打开购物车支持优惠券状态
		/// </summary>
		/// <param name="payChannelName">PayChannelName is in PP.PayType</param>
		public static bool IsAppSupportCoupon(string payChannelName = null)
		{
			// The windows check runs first, so windows builds get false even for the two listed
			// game names.
			if (GameClient.Instance.m_strClientType == "windows")
			{
				return false;
			}
			if (GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS" || GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP")
			{
				// For those two games, a null payChannelName returns true; only PAYPAL_EC is
				// excluded.
				if (payChannelName == "PAYPAL_EC")
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 请求优惠券折扣列表
		/// </summary>
		/// <param name="page">页数</param>
		/// <param name="cb">回调方法</param>
		/// <param name="amount">如果不等于0就按权重从小到大排序优惠券</param>
		public static void RequestDiscountCoupon(int page, Action cb,float amount=0)
		{
			// pageNum is captured by the callback below so it knows which page each reply belongs
			// to.
			int pageNum = page;
			JsonData data = new JsonData();
			data["callPara"] = new JsonData();
			data["callPara"]["regtype"] = UserPassportData.PP_Login_Type;
			data["callPara"]["identifier"] = UserPassportData.User_Identifier;
			data["callPara"]["ppAccessToken"] = UserPassportData.ppAccessToken;
			data["callPara"]["page"] = pageNum.ToString();
			data["serviceName"] = "getCouponByUser";
			
			PP.PassportServer.Request(data, result => {
				if (result.ReturnCode == "0")
				{
					// Only page 1 clears the shared list, so later pages append to the coupons
					// already collected.
					if (pageNum == 1)
						UserInfo.DiscountCouponList.Clear();
					if (result.data["returnObjs"].Contains("CouponList"))
					{
						JsonData discountObject = JsonMapper.ToObject(result.data["returnObjs"]["CouponList"].ToString());
						for (int i = 0; i < discountObject.Count; i++)
						{
							int g = 0;
							// Weight example: a type 1 coupon with discountRatio "8.5" is
							// rewritten to "85" and weighs 10085. Other coupons weigh 20000 minus
							// discountAmount when amount reaches fullAmount, else 30000 minus it.
							// With discountAmount 50 that is 19950 or 29950.
							if (discountObject[i]["couponType"].ToString() == "1")
							{
								discountObject[i]["discountRatio"] = discountObject[i]["discountRatio"].ToString().Replace(".", "");
								g = 10000 + int.Parse(discountObject[i]["discountRatio"].ToString().Replace(".",""));
							}
							else
							{
								// int.Parse throws on a non-integer fullAmount or discountAmount,
								// which ends this callback before cb runs.
								if (amount < int.Parse(discountObject[i]["fullAmount"].ToString()))
								{
									g = 30000 - int.Parse(discountObject[i]["discountAmount"].ToString());
								}
								else 
								{
									g = 20000 - int.Parse(discountObject[i]["discountAmount"].ToString());
								}
							}
							discountObject[i]["weight"] = g.ToString();
							UserInfo.DiscountCouponList.Add(discountObject[i]);

						}
						
						
					}
					
					if (result.data["returnObjs"].Contains("SUMCOUNT"))//总数
					{
						// SUMCOUNT 45 gives Ceil(2.25) = 3, so the replies to pages 1 and 2 each
						// request the next page.
						var index = Mathf.Ceil(float.Parse(result.data["returnObjs"]["SUMCOUNT"].ToString()) / 20f);//一页最多20个
						if (index > pageNum)
						{
							// The next page is requested before this page's sort and cb, so cb
							// runs once per page rather than once at the end.
							RequestDiscountCoupon(pageNum + 1, cb, amount);
						}
					}

					// The ascending weight sort puts ratio coupons first, lowest ratio first.
					// Coupons whose fullAmount is met come next, largest discount first, then the
					// rest. With amount 0 the received order is kept.
					if (amount != 0)
					{
						UserInfo.DiscountCouponList.Sort((x, y) =>
						{
							if (int.Parse(x["weight"].ToString()) > int.Parse(y["weight"].ToString())) return 1; else if (int.Parse(x["weight"].ToString()) < int.Parse(y["weight"].ToString())) return -1; else return 0;
						});
					}
					cb();
				}
				else
				{
					// On any non-zero return code cb is not invoked; these three codes only
					// produce a log line.
					if (result.ReturnCode == "60117")
					{
						Debug.Log("regtype，identifier参数有一个为空regtype，identifier都不能为空");

					}
					else if (result.ReturnCode == "80002")
					{
						Debug.Log("调用中出现异常");
					}
					else if (result.ReturnCode == "90401")
					{
						Debug.Log("用户没有找到");
					}
				}
			});
		}
	}
}
