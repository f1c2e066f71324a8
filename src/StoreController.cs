/*
 * Keeps the store's product catalogue for each payment channel and runs purchases through several
 * payment SDKs, confirming each one with the passport server. Products live in tabShopDic, keyed
 * first by channel id, then by shop tab, then by productId or giftId. GetPassportPayChannels and
 * the product callbacks refill that map from the server, and SaveShopData and GetShopData mirror
 * it, together with the channel map, into PlayerPrefs. PayByPassportForProduct and
 * PayByPassportForGift switch on the channel name and hand off to per-SDK BuyProductFor* methods,
 * which turn SDK callbacks into awaitable results through TaskCompletionSource. Store purchases
 * the server has not yet accepted are cached under "iap_order_" keys and go through
 * pendingOrderQueue, whose head UpdatePendingOrderQueue moves one step per call, so it has to be
 * called repeatedly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

/// <summary>
/// Static code and SDK callbacks reach this object through
/// Singleton&lt;StoreController&gt;.Instance, so the purchase paths share tabShopDic,
/// m_dicPayChannel and the order queue. m_dicPayChannel maps a channel id (pcId) to a channel name
/// such as "GOOGLE_IAP". Lookups by name walk that map in reverse to get the id, then use the id as
/// the key into tabShopDic.
/// </summary>
public class StoreController : Singleton<StoreController>
{

    //商品数据列表
    public Dictionary<string, Dictionary<int, Dictionary<string, GoodsData>>> tabShopDic = new Dictionary<string, Dictionary<int, Dictionary<string, GoodsData>>>();

    //支付渠道列表
    public Dictionary<string, string> m_dicPayChannel = new Dictionary<string, string>();
    /// <summary>
    /// Holds store orders still waiting for server confirmation. Only the head is worked on. Its
    /// processing flag stops a second call from sending it again while a request is out. Orders
    /// that cannot be settled yet are dequeued and enqueued again, so the next order gets a turn.
    /// Nothing checks whether an order is already queued before adding it.
    /// </summary>
    private Queue<PendingIAPOrder> pendingOrderQueue = new Queue<PendingIAPOrder>();

    /// <summary>
    /// True once any channel id has been added to tabShopDic, whether from the PlayerPrefs cache or
    /// from a server response. A channel whose tabs are all empty still counts.
    /// </summary>
    public bool HasStoreData
    {
        get
        {
            return tabShopDic.Count > 0;
        }
    }

    /// <summary>
    /// Loads the cached catalogue first, so GetGoodsData can match queued orders before any server
    /// refresh. It then hooks both store plugins' pending-confirmation callbacks to
    /// pendingOrderQueue. Each handler is attached before that plugin's Init call.
    /// </summary>
    public void Init()
    {
        //本地商品数据
        GetShopData();
        //AppleStore支付插件注册
        AppleIAPPlugin.Instance.onAwaitingConfirmationHandle += transaction =>
        {
            Debug.Log("Applestore transaction return order:" + transaction.ToString());

            // The order is built without ppRawData. UpdatePendingOrderQueue fills it later from
            // the cached order or, failing that, from the catalogue entry for productIdentifier on
            // the APPLE_IAP channel.
            var order = new PendingIAPOrder();
            order.platform = PendingIAPOrder.Platform.Apple;
            order.orderId = transaction.transactionIdentifier;
            order.productId = transaction.productIdentifier;
            order.platformRawData = transaction;
            OnPlatformIAPNewOrders(order);
        };
        // Runs after the Apple handler is attached, so any transaction the plugin reports from
        // Init on goes through that handler.
        AppleIAPPlugin.Instance.Init();
        
        //GooglePayPlugin 的 google pay callback 直接传入 purchase info
        GooglePayPlugin.onAwaitingConfirmationHandle += (purchaseInfo) => {
            // orderId and productId come from parsing the purchase's JSON string. The whole
            // purchaseInfo is kept as platformRawData so the queue can later send its signature,
            // userid and token.
            var iapInfo = JsonMapper.ToObject<GooglePayJsonPurchaseInfo>(purchaseInfo.jsonPurchaseInfo);
            var order = new PendingIAPOrder();
            order.platform = PendingIAPOrder.Platform.Google;
            order.orderId = iapInfo.orderId;
            order.productId = iapInfo.productId;
            order.platformRawData = purchaseInfo;
            Debug.LogWarning("order" + order);
            OnPlatformIAPNewOrders(order);

        };
        // The Google handler is attached on every platform, but GooglePayPlugin.Init runs only
        // when the client's IAP entry is Google.
        if (GameClient.Instance.m_eIapEntry == GameClient.IAPEntry.Google)
        {
            GooglePayPlugin.Init();
        }


    }

    /// <summary>
    /// Finds the first channel id whose name equals payChannel, then scans every tab of that
    /// channel for an entry whose productId property matches and returns that entry's giftId. Only
    /// the first channel with that name is searched (the break), and "" comes back when nothing
    /// matches. Example: with m_dicPayChannel {"7":"GOOGLE_IAP"} and tabShopDic["7"][1] holding an
    /// entry with productId "p1" and giftId "g1", GetGiftId("GOOGLE_IAP","p1") returns "g1".
    /// sendGoogleIAPToPassport uses a non-empty result to send giftId in place of productId.
    /// </summary>
    public string GetGiftId(string payChannel, string productId)
    {
        foreach (var pair in m_dicPayChannel)
        {
            if (pair.Value == payChannel)
            {
                foreach (var pair2 in tabShopDic[pair.Key])
                {
                    foreach (var pair3 in pair2.Value)
                    {
                        if (pair3.Value.productId == productId)
                        {
                            return pair3.Value.giftId;
                        }
                    }
                }
                break;
            }
        }
        return "";
    }

    /// <summary>
    /// Same reverse lookup as GetGiftId, but it compares the raw "productId" field in each entry's
    /// JSON rather than the productId property, and returns the whole GoodsData. It returns null
    /// when either map is empty or the channel id has no catalogue. It also returns null as soon as
    /// any scanned entry lacks a "productId" field, even if a later entry would match.
    /// UpdatePendingOrderQueue calls it with "APPLE_IAP" or "GOOGLE_IAP" to rebuild an order's
    /// data.
    /// </summary>
    public GoodsData GetGoodsData(string payChannel, string productId)
    {
        if (m_dicPayChannel == null || m_dicPayChannel.Count == 0) { return null; }
        if (tabShopDic == null || tabShopDic.Count == 0) { return null; }

        foreach (var pair in m_dicPayChannel)
        {

            if (pair.Value == payChannel)
            {
                if (!tabShopDic.ContainsKey(pair.Key))
                {
                    return null;
                }
                foreach (var pair2 in tabShopDic[pair.Key])
                {
                    foreach (var pair3 in pair2.Value)
                    {
                        // Returns null for the whole search, not just for this entry, so one entry
                        // without the field hides every entry after it.
                        if (!pair3.Value.data.Contains("productId"))
                        {
                            return null;
                        }
                        if (pair3.Value.data["productId"].ToString() == productId)
                        {
                            return pair3.Value;
                        }
                    }
                }
                break;
            }
        }
        // Reached when no channel has this name, or when the named channel has no entry with a
        // matching productId. The other null exits return before this log.
        Debug.Log("___________________找不到数据信息" + productId + "____________" + payChannel);
        return null;
    }



    /// <summary>
    /// Writes tabShopDic and m_dicPayChannel to PlayerPrefs as JSON, replacing the previous values.
    /// The shape is {channelId: {tab: {productId: {isGift, isFromMasterServer, goodsData}}}}. The
    /// innermost key is always the productId property, even for gifts, so two entries of one tab
    /// with the same productId are written as one. GetShopData rebuilds the in-memory key from
    /// isGift.
    /// </summary>
    public void SaveShopData()
    {
        //save shop data
        LitJson.JsonData jd = new LitJson.JsonData();

        foreach (var outer in tabShopDic)
        {
            LitJson.JsonData jdOuter = new LitJson.JsonData();
            foreach (var inner in outer.Value)
            {
                LitJson.JsonData jdInner = new LitJson.JsonData();
                foreach (var item in inner.Value)
                {
                    LitJson.JsonData jdItem = new LitJson.JsonData();
                    jdItem["isGift"] = item.Value.isGift;
                    jdItem["isFromMasterServer"] = item.Value.isFromMasterServer;
                    jdItem["goodsData"] = item.Value.data;
                    jdInner[item.Value.productId] = jdItem;
                }
                // JSON object keys must be strings, so the int tab number is stored as text.
                // GetShopData turns it back with int.Parse.
                jdOuter[inner.Key.ToString()] = jdInner;
            }
            jd[outer.Key.ToString()] = jdOuter;
        }

        //save channels
        LitJson.JsonData jd2 = new LitJson.JsonData();

        foreach (var item in m_dicPayChannel)
        {
            jd2[item.Key] = item.Value;
        }

        // PlayerPrefs.Save writes both keys to disk immediately instead of leaving them until the
        // application quits.
        PlayerPrefs.SetString("ShopData_All", jd.ToJson());
        PlayerPrefs.SetString("channel_all", jd2.ToJson());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Merges the PlayerPrefs cache into the in-memory maps. A channel present in the cache
    /// replaces that channel's whole entry; channels not in the cache are left alone. The same rule
    /// applies to the channel map read from "channel_all". Init calls this before any server data
    /// arrives.
    /// </summary>
    public void GetShopData()
    {
        //Get shopData
        string data = PlayerPrefs.GetString("ShopData_All");

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject(data);

        Debug.Log("缓存里的商品数据:" + jd.ToJson());

        // A LitJson object enumerates as an IDictionary of DictionaryEntry pairs, each value
        // another JsonData. The cast expects the top level to be a JSON object.
        foreach (DictionaryEntry pair in (IDictionary)jd)
        {
            Dictionary<int, Dictionary<string, GoodsData>> outer = new Dictionary<int, Dictionary<string, GoodsData>>();

            // The second level is one JSON object per shop tab, and each of its values holds that
            // tab's entries keyed by id.
            foreach (DictionaryEntry pair2 in pair.Value as IDictionary)
            {
                Dictionary<string, GoodsData> inner = new Dictionary<string, GoodsData>();
                foreach (DictionaryEntry pair3 in pair2.Value as IDictionary)
                {
                    LitJson.JsonData jdItem = pair3.Value as LitJson.JsonData;
                    // A LitJson boolean prints as "True" or "False", which bool.Parse reads back.
                    bool isGift = bool.Parse(jdItem["isGift"].ToString());
                    bool isFromMasterServer = bool.Parse(jdItem["isFromMasterServer"].ToString());
                    Debug.Log("反序列化商品信息——————————————：" + jdItem["goodsData"].ToJson());
                    // The stored flags are passed in so the rebuilt GoodsData keeps its gift and
                    // master-server status.
                    GoodsData data2 = new GoodsData(jdItem["goodsData"], isFromMasterServer, isGift);

                    // Gifts are re-keyed by giftId and other goods by productId. These are the
                    // same keys onProductsForChannelReady uses, so later server data overwrites
                    // these cached entries instead of sitting beside them. Dictionary.Add throws
                    // if two cached entries resolve to the same key.
                    string goodsDataKey = data2.isGift ? data2.giftId : data2.productId;

                    inner.Add(goodsDataKey, data2);

                }

                // Turns the tab key written by SaveShopData back into its int; a non-numeric key
                // throws FormatException.
                outer.Add(int.Parse(pair2.Key.ToString()), inner);

            }

            if (tabShopDic.ContainsKey(pair.Key.ToString()))
            {
                tabShopDic[pair.Key.ToString()] = outer;
            }
            else
            {
                tabShopDic.Add(pair.Key.ToString(), outer);
            }
        }

        //Get channels
        data = PlayerPrefs.GetString("channel_all");

        LitJson.JsonData jd2 = LitJson.JsonMapper.ToObject(data);

        Debug.Log("缓存里的渠道信息数据:" + jd2.ToJson());

        // Channel names from the cache overwrite in-memory names for the same channel id; other
        // ids keep their current names.
        foreach (DictionaryEntry pair in (IDictionary)jd2)
        {

            if (m_dicPayChannel.ContainsKey(pair.Key.ToString()))
            {
                m_dicPayChannel[pair.Key.ToString()] = pair.Value.ToString();
            }
            else
            {
                m_dicPayChannel.Add(pair.Key.ToString(), pair.Value.ToString());
            }
            Debug.Log("111111name:" + pair.Key.ToString());

        }
        Debug.Log("缓存里面的 m_dicPayChannel 的数量" + m_dicPayChannel.Count.ToString());
    }

    /// <summary>
    /// Appends to the tail. Called by the plugin handlers set up in Init, and by the Apple and
    /// Google purchase paths when the passport reply is a network error or a rejection.
    /// </summary>
    public void OnPlatformIAPNewOrders(PendingIAPOrder order)
    {
        Debug.Log("存入队列——————————————————————————：" + order.productId);
        pendingOrderQueue.Enqueue(order);
    }

    /// <summary>
    /// Moves the head order forward by at most one step per call, then returns. A server request
    /// started here finishes in its callback, which either dequeues the order or clears its
    /// processing flag. First ppRawData (product data plus buyer identity) is resolved: from the
    /// order cached at purchase time if it holds a userName, otherwise from the current catalogue.
    /// Orders that cannot be resolved or sent yet are moved to the tail, and any exception also
    /// rotates the head to the tail before it is rethrown.
    /// </summary>
    public void UpdatePendingOrderQueue()
    {
        if (pendingOrderQueue == null || pendingOrderQueue.Count == 0) { return; }
        // Peek, not Dequeue: the order stays at the head while its request is out, and the
        // callbacks dequeue it.
        PendingIAPOrder pendingOrder = pendingOrderQueue.Peek();
        Debug.LogWarning("pendingOrder" + pendingOrder);

        if (pendingOrder == null) { return; }
        Debug.LogWarning("pendingOrder.processing" + pendingOrder.processing);

        // While the head's request is out, later calls return here instead of sending it again.
        if (pendingOrder.processing) { return; }

        pendingOrder.processing = true;
        Debug.LogWarning("值不为空");

        try
        {
            
            if (pendingOrder.ppRawData == null)
            {
                // SaveCacheOrder wrote this entry before the first server attempt. It is used only
                // if it holds a userName, which the Apple and Google purchase paths write into the
                // product data before caching.
                PendingIAPOrder cache = FindCacheOrder(pendingOrder.orderId);
                if (cache != null)
                {
                    if (cache.ppRawData != null && cache.ppRawData.Contains("userName"))
                    {
                        pendingOrder.ppRawData = cache.ppRawData;
                        DebugLog.Log(string.Format("队列头部订单 {0}({1}) 找到匹配的缓存订单 {2}", pendingOrder.productId, pendingOrder.orderId, cache.ppRawData.ToJson()));
                    }
                    else
                    {
                        DebugLog.Log(string.Format("队列头部订单 {0}({1}) 找到匹配的缓存订单，但其PP原始数据为空", pendingOrder.productId, pendingOrder.orderId));
                    }
                }
            }

            // No usable cache entry, so the code falls back to the catalogue entry for this
            // product on the matching store channel. Unless that entry's data already holds a
            // userName, the request built later uses the logged-in user's identity.
            if (pendingOrder.ppRawData == null)
            {
                GoodsData goodsData = null;
                switch (pendingOrder.platform)
                {
                    case PendingIAPOrder.Platform.Apple:
                        goodsData = GetGoodsData("APPLE_IAP", pendingOrder.productId);
                        break;
                    case PendingIAPOrder.Platform.Google:
                        goodsData = GetGoodsData("GOOGLE_IAP", pendingOrder.productId);
                        break;
                }

                // Without a catalogue match or a logged-in user, the order cannot be sent. It is
                // moved from head to tail with processing cleared and tried again on a later call.
                if (goodsData == null || UserData.Instance.Info == null)
                {
                    if (goodsData == null)
                    {
                        DebugLog.Log(string.Format("队列头部订单 {0}({1}) 未找到匹配的缓存订单，并且在缓存商品列表中找不到", pendingOrder.productId, pendingOrder.orderId));
                    }
                    pendingOrderQueue.Dequeue();
                    pendingOrder.processing = false;
                    //放回队列末尾
                    pendingOrderQueue.Enqueue(pendingOrder);
                    return;
                }

                DebugLog.Log(string.Format("队列头部订单 {0}({1}) 未找到匹配的缓存订单，使用缓存商品列表(注意: 此时订单默认充给当前登录用户{2})", pendingOrder.productId, pendingOrder.orderId, UserData.Instance.Info.NickName));
                Debug.Log(goodsData.data.ToJson());
                // From here on, ppRawData is the catalogue entry's own JSON, which the request
                // builders read for isGift, userName, gameRoleId and selGsId.
                pendingOrder.ppRawData = goodsData.data;
            }

            // Needed as well for orders resolved from the cache, which skip the check above. Both
            // request builders read UserData.Instance.Info for any field missing from ppRawData.
            if (UserData.Instance.Info == null)
            {
                pendingOrderQueue.Dequeue();
                pendingOrder.processing = false;
                //放回队列末尾
                pendingOrderQueue.Enqueue(pendingOrder);
                return;
            }

            switch (pendingOrder.platform)
            {
                case PendingIAPOrder.Platform.Apple:
                    StoreKitTransaction transaction = pendingOrder.platformRawData as StoreKitTransaction;
                    // The gift flag is read back from the "isGift" text in ppRawData, which is
                    // "True" for a stored true boolean; a missing field means not a gift. For a
                    // gift, the giftId is sent in place of the productId. The currency argument is
                    // currency followed by price, so "USD" and "0.99" give "USD0.99".
                    GoodsData goodsData2 = new GoodsData(pendingOrder.ppRawData, false, pendingOrder.ppRawData.Contains("isGift") ? ((pendingOrder.ppRawData["isGift"].ToString()).Equals("True") ? true : false) : false);
                    sendAppleIapToPassport(goodsData2.isGift ? goodsData2.giftId : goodsData2.productId, goodsData2.productDefaultCurrency + goodsData2.productDefaultPrice, goodsData2.isGift, transaction.base64EncodedTransactionReceipt, pendingOrder.ppRawData, ret =>
                    {
                        // Network error: the order stays at the head with processing cleared, so
                        // the next call resends it.
                        if (ret.WWWError)
                        {
                            pendingOrder.processing = false;
                            return;
                        }
                        else if (ret.ReturnCode.Equals("91106"))
                        {
                            pendingOrderQueue.Dequeue();
                            return;
                        }

                        // Any other reply removes the head first. Success or code 92103 finishes
                        // the store transaction and deletes the cached order. Any other code puts
                        // the order back at the tail for another try.
                        pendingOrderQueue.Dequeue();
                        if (ret.Success || ret.ReturnCode.Equals("92103"))
                        {
                            AppleIAPPlugin.Instance.FinishPendingTransaction(transaction.transactionIdentifier);
                            RemoveCacheOrder(pendingOrder.orderId);
                        }
                        else
                        {
                            pendingOrder.processing = false;
                            //放回队列末尾
                            pendingOrderQueue.Enqueue(pendingOrder);
                        }

                    });
                    break;
                case PendingIAPOrder.Platform.Google:
                    Debug.Log("开始支付Google——————————————————————————：" + pendingOrder.productId);
                    // platformRawData holds the GooglePayPurchaseInfo stored by the Init handler
                    // or by BuyProductForGoogle.
                    GooglePayPurchaseInfo purchaseInfo = pendingOrder.platformRawData as GooglePayPurchaseInfo;
                    var iapInfo = JsonMapper.ToObject<GooglePayJsonPurchaseInfo>(purchaseInfo.jsonPurchaseInfo);

                    // purchaseInfo.userid is passed as ext, which sendGoogleIAPToPassport sends as
                    // gameRoleId.
                    sendGoogleIAPToPassport(pendingOrder.productId, purchaseInfo.userid, purchaseInfo, pendingOrder.ppRawData, ret =>
                    {
                        if (ret.WWWError)
                        {
                            pendingOrder.processing = false;
                            return;
                        }

                        // Same outcome rules as the Apple branch, except that no return code drops
                        // the order outright. On success or 92103, the purchase token is consumed
                        // through GooglePaySDK before the cache entry is deleted.
                        pendingOrderQueue.Dequeue();
                        if (ret.Success || ret.ReturnCode.Equals("92103"))
                        {
                            Debug.LogWarning("92103||Success");
                            GooglePayPurchaseListInfo listInfo = new GooglePayPurchaseListInfo();
                            List<GooglePayPurchaseInfo> purchases = new List<GooglePayPurchaseInfo>();
                            purchases.Add(purchaseInfo);
                            listInfo.Purchase = purchases.ToArray();
                            GooglePaySDK.Instance.BillingConsume(purchaseInfo.token);
                            RemoveCacheOrder(pendingOrder.orderId);
                        }
                        else
                        {
                            pendingOrder.processing = false;
                            //放回队列末尾
                            pendingOrderQueue.Enqueue(pendingOrder);
                        }

                    });
                    break;
            }
        }
        catch (Exception)
        {
            // Covers failures raised while preparing or sending the request: the head goes to the
            // tail with processing cleared, then the exception propagates to the caller.
            pendingOrderQueue.Dequeue();
            pendingOrder.processing = false;
            //放回队列末尾
            pendingOrderQueue.Enqueue(pendingOrder);
            throw;
        }
    }

    /// <summary>
    /// Persists one order under "iap_order_" plus its orderId, overwriting any earlier entry for
    /// that id. platform is stored as its int value. platformRawData is not stored, so a reloaded
    /// order carries only ids and ppRawData.
    /// </summary>
    public void SaveCacheOrder(PendingIAPOrder order)
    {
        LitJson.JsonData jd = new LitJson.JsonData();
        jd["platform"] = (int)order.platform;
        jd["orderId"] = order.orderId;
        jd["productId"] = order.productId;
        jd["ppRawData"] = order.ppRawData;
        PlayerPrefs.SetString("iap_order_" + order.orderId, jd.ToJson());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns null when no entry exists for orderId, or when the stored text cannot be parsed or
    /// lacks one of the read fields. The rebuilt order has no platformRawData and processing false.
    /// </summary>
    public PendingIAPOrder FindCacheOrder(string orderId)
    {
        string iapOrder = PlayerPrefs.GetString("iap_order_" + orderId);
        if (string.IsNullOrEmpty(iapOrder)) { return null; }

        try
        {
            JsonData jd = LitJson.JsonMapper.ToObject(iapOrder);
            PendingIAPOrder order = new PendingIAPOrder();
            order.orderId = jd["orderId"].ToString();
            // JsonData converts explicitly to int, and that int is cast back to the enum, so the
            // result depends on Platform's member order.
            order.platform = (PendingIAPOrder.Platform)(int)jd["platform"];
            order.productId = jd["productId"].ToString();
            order.ppRawData = jd["ppRawData"];
            return order;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Called once the passport has accepted an order (success or 92103); a later FindCacheOrder
    /// for the same id then returns null.
    /// </summary>
    public void RemoveCacheOrder(string orderId)
    {
        Debug.LogWarning("RemoveCacheOrder");
        PlayerPrefs.DeleteKey("iap_order_" + orderId);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Builds the passport request for an App Store receipt and sends it with
    /// PP.PassportServer.RequestAgain. The identity fields userName, gameRoleId and selGsId prefer
    /// the values in rawData, stamped at purchase time, and fall back to the current user and game
    /// server. A retried order therefore carries the buyer recorded at purchase rather than whoever
    /// is logged in now. For gifts, the caller passes the giftId as productId.
    /// </summary>
    private void sendAppleIapToPassport(string productId, string currency, bool isgift, string transactionReceipt, JsonData rawData, PP.PassportCallback cb)
    {
        LitJson.JsonData reqObj = new LitJson.JsonData();

        reqObj["callPara"] = new LitJson.JsonData();

        reqObj["callPara"]["userName"] = rawData.Contains("userName") ? rawData["userName"].ToString() : UserData.Instance.Info.UserName;
        reqObj["callPara"]["gameName"] = PP.PassportServer.GameName;
        reqObj["callPara"]["locale"] = PP.PassportServer.Locale;
        reqObj["callPara"]["clientType"] = PP.PassportServer.ClientType;
        reqObj["callPara"]["token"] = transactionReceipt;
        reqObj["callPara"]["currency"] = currency;
        reqObj["callPara"]["productId"] = productId;
        reqObj["callPara"]["gameRoleId"] = (rawData.Contains("gameRoleId") ? rawData["gameRoleId"].ToString() : UserData.Instance.Info.UID);

        // These three fields are added only when the client has no Facebook auth platform.
        // identifier uses the same userName choice as above.
        if (!GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
        {
            reqObj["callPara"]["regtype"] = "username";
            reqObj["callPara"]["identifier"] = rawData.Contains("userName") ? rawData["userName"].ToString() : UserData.Instance.Info.UserName;
            reqObj["callPara"]["udid"] = PP.PassportServer.UDID;
        }
        reqObj["callPara"]["selGsId"] = (rawData.Contains("selGsId") ? rawData["selGsId"].ToString() : UserPassportData.GameServerID);

        reqObj["serviceName"] = "inAppPurchaseJson";


        // Gifts switch to the gift service name and send the same id again as giftId.
        if (isgift)
        {
            reqObj["callPara"]["giftId"] = productId;
            reqObj["serviceName"] = "inAppGiftJson";
        }

        PP.PassportServer.RequestAgain(reqObj, cb);
    }



    /// <summary>
    /// Being static, it reaches the catalogue through the singleton. Whether the item is a gift is
    /// decided by GetGiftId on the "GOOGLE_IAP" channel, not by ppRawData's isGift: a non-empty
    /// giftId is sent instead of productId. ext becomes gameRoleId, and the request goes to the
    /// passport login URL plus "httpService.do". Only userName and selGsId fall back from rawData
    /// to the current user and server.
    /// </summary>
    public static void sendGoogleIAPToPassport(string productId, string ext, GooglePayPurchaseInfo purchaseInfo, JsonData rawData, PP.PassportCallback callback)
    {

        string giftId = Singleton<StoreController>.Instance.GetGiftId("GOOGLE_IAP", productId);
        Debug.LogWarning("giftid" + giftId);
        string url = GameClient.Instance.m_strPassPortLoginURL + "httpService.do";
        LitJson.JsonData reqObj = new LitJson.JsonData();

        reqObj["callPara"] = new LitJson.JsonData();
        reqObj["callPara"]["udid"] = GameClient.Instance.UDID;
        reqObj["callPara"]["gameRoleId"] = ext;
        reqObj["callPara"]["gameName"] = PP.PassportServer.GameName;
        reqObj["callPara"]["locale"] = PP.PassportServer.Locale;
        reqObj["callPara"]["userName"] = rawData.Contains("userName") ? rawData["userName"].ToString() : UserData.Instance.Info.UserName;

        // Exactly one of productId and giftId is sent.
        if (string.IsNullOrEmpty(giftId))
        {
            reqObj["callPara"]["productId"] = productId;
        }
        else
        {
            reqObj["callPara"]["giftId"] = giftId;
        }



        reqObj["callPara"]["clientType"] = "android";
        reqObj["callPara"]["paymentType"] = "InGoogle";
        reqObj["callPara"]["releaseChannel"] = "googlePlay";
        // The purchase JSON string is sent as signedData together with its signature.
        reqObj["callPara"]["signature"] = purchaseInfo.signature;
        reqObj["callPara"]["signedData"] = purchaseInfo.jsonPurchaseInfo;
        reqObj["callPara"]["selGsId"] = (rawData.Contains("selGsId") ? rawData["selGsId"].ToString() : UserPassportData.GameServerID);

        reqObj["serviceName"] = "inGooglePurchaseJson";

        PP.PassportServer.RequestAgain(url, reqObj, callback);
    }

    /// <summary>
    /// Refreshes the channel map and catalogue from the server. The map is cleared and refilled
    /// without APPLE_IAP entries. Products and gifts are then requested for every channel in the
    /// response, APPLE_IAP included, so tabShopDic can hold a channel id that m_dicPayChannel
    /// lacks. checkGiftPurchasable calls this to refresh purchase-limit counts.
    /// </summary>
    public void GetPassportPayChannels()
    {
        PP.PassportPay.GetPayChannels(
            result =>
            {
                if (!result.Success)
                {
                    PP.PassportServer.ShowPassportError("passport_" + result.ReturnCode, null);
                    return;
                }
                LitJson.JsonData channels = result.data["returnObjs"]["PAY_CHANNEL"];
                // PAY_CHANNEL may arrive as a JSON string rather than an array; it is parsed again
                // before use.
                if (channels.IsString)
                {
                    channels = LitJson.JsonMapper.ToObject(channels.ToString());
                }

                // The map is rebuilt from scratch. Add throws if the response repeats a pcId.
                m_dicPayChannel.Clear();

                for (int i = 0; i < channels.Count; ++i)
                {
                    if (channels[i]["payChannel"].ToString() == "APPLE_IAP") { continue; }
                    m_dicPayChannel.Add(channels[i]["pcId"].ToString(), channels[i]["payChannel"].ToString());
                    Debug.Log("22222222222222222222222name:" + channels[i]["pcId"].ToString());

                }


                // This loop has no APPLE_IAP filter, so catalogue requests go out for that channel
                // as well.
                for (int i = 0; i < channels.Count; ++i)
                {
                    string id = channels[i]["pcId"].ToString();
                    GetPassportProducts(id);
                }
            }
        );
    }

    /// <summary>
    /// Starts two independent requests for one channel: plain products and gifts. Each callback
    /// merges its list into tabShopDic and then rewrites the whole PlayerPrefs cache, so the cache
    /// is saved twice per channel.
    /// </summary>
    private void GetPassportProducts(string payid)
    {
        PP.PassportPay.GetProductsForChannel(payid, result => { onProductsForChannelReady(payid, false, result);
            SaveShopData();
        });

        PP.PassportPay.GetProductsForChannelNew(payid, (result =>
        {
            onProductsForChannelReady(payid, true, result);
            SaveShopData();
        }));
    }

    /// <summary>
    /// Merges one response into tabShopDic[payid][tabShop], creating levels as needed. Entries are
    /// keyed by giftId for gifts and productId otherwise, and a repeated key overwrites the old
    /// entry. Entries missing from the response stay in place. A failed response or return code
    /// 91303 changes nothing and does not mark its list as ready.
    /// </summary>
    private void onProductsForChannelReady(string payid, bool IsGift, PP.CallbackData result)
    {

        if (!result.Success)
        {
            return;
        }
        if (result.ReturnCode == "91303")
        {
            return;
        }

        LitJson.JsonData products = null;

        if (IsGift)
        {
            products = result.data["returnObjs"]["GIFTS"];
        }
        else
        {
            products = result.data["returnObjs"]["PRODUCTS"];
        }
        // The list may come as a JSON string and is parsed into an array first.
        if (products.IsString)
        {
            products = LitJson.JsonMapper.ToObject(products.ToString());
        }

        for (int i = 0; i < products.Count; ++i)
        {
            // The flag is written into the raw product JSON that GoodsData is built from.
            products[i]["isGift"] = IsGift;

            GoodsData data = new GoodsData(products[i], false, IsGift);

            // payID records the channel id; checkGiftPurchasable uses it to find the refreshed
            // entry.
            data.payID = payid;

            if (!tabShopDic.ContainsKey(payid))
            {
                tabShopDic.Add(payid, new Dictionary<int, Dictionary<string, GoodsData>>());
            }

            if (!tabShopDic[payid].ContainsKey(data.tabShop))
            {
                tabShopDic[payid].Add(data.tabShop, new Dictionary<string, GoodsData>());
            }

            if (!IsGift)
            {
                tabShopDic[payid][data.tabShop][data.productId] = data;
            }
            else
            {
                tabShopDic[payid][data.tabShop][data.giftId] = data;
            }
        }

        // The two flags are shared by all channels and never reset. After the first product list
        // and the first gift list arrive, each later merged response reaches the platform check.
        // requestProductForStore then returns at once if products were already fetched.
        if (IsGift)
        {
            channelNewReady = true;
        }
        else
        {
            channelOldReady = true;
        }

        if (!channelNewReady || !channelOldReady)
        {
            return;
        }

        // Only the iPhone build asks the Apple plugin for store product info.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            requestProductForStore();
        }
    }

    /// <summary>
    /// Set by onProductsForChannelReady once a product list (old) or gift list (new) has been
    /// merged.
    /// </summary>
    private bool channelOldReady = false;
    private bool channelNewReady = false;

    /// <summary>
    /// Collects a store product id from every catalogue entry on every channel and asks the Apple
    /// plugin for those products. Gifts contribute the "productId" field of their raw data; other
    /// goods contribute their productId property. Any entry whose id is "tapjoy1" is left out.
    /// Nothing is requested once isRequestProducts is set, and only a "success" status sets it.
    /// </summary>
    private void requestProductForStore()
    {
        if (AppleIAPPlugin.Instance.isRequestProducts)
        {
            return;
        }

        List<GoodsData> products = new List<GoodsData>();

        foreach (Dictionary<int, Dictionary<string, GoodsData>> channel in tabShopDic.Values)
        {
            foreach (Dictionary<string, GoodsData> outer in channel.Values)
            {
                foreach (GoodsData inner in outer.Values)
                {
                    if (inner.isGift)
                    {
                        if (inner.data["productId"].ToString() != "tapjoy1")
                        {
                            products.Add(inner);
                        }
                    }
                    else
                    {
                        if (inner.productId != "tapjoy1")
                        {
                            products.Add(inner);
                        }
                    }
                }
            }
        }

        // Ids can repeat when several channels list the same product; the list is passed on as
        // built.
        List<string> id = new List<string>();

        foreach (var p in products)
        {
            if (p.isGift)
            {
                id.Add(p.data["productId"].ToString());
            }
            else
            {
                id.Add(p.productId);
            }

        }

        AppleIAPPlugin.Instance.RequestStoreProducts(id, (product, status) =>
        {
            if (status == "success")
            {
                AppleIAPPlugin.Instance.isRequestProducts = true;
                Debug.Log("商城商品列表请求成功");
                return;
            }
            else
            {
                Debug.Log("商城商品列表请求失败:" + status);
                // Any status other than "success" calls this method again, which rebuilds the id
                // list and repeats the request.
                requestProductForStore();
                return;
            }
        });
    }

    /// <summary>
    /// 以passport 为后台支付
    /// </summary>
    /// <param name="channelName">Channel name.</param>
    /// <param name="checkNum">优惠券索引</param>
    public async Task<bool> PayByPassportForProduct(string channelName, GoodsData productData, int checkNum)
    {
        // Returns true only from the Alipay and WeChat cases, after their purchase task completes,
        // whatever its outcome. Every other case returns false, including the awaited SDK paths,
        // whose PayResult is discarded. The UCGameSdk, OPPO and QUICK cases start a request and
        // return without waiting for the SDK. The Huawei, Honor and Steam methods get false as the
        // gift flag.
        GoodsData goodsData = productData;
        string productId = goodsData.productId;
        // UserAntindulgence.checkPay receives the price parsed as a float; a refusal ends the
        // purchase with false.
        if (!UserAntindulgence.Instance.checkPay(float.Parse(goodsData.productDefaultPrice)))
        {
            return false;
        }
        string couponId = null;
        // A coupon is used only when checkNum is not -1, the channel supports coupons, and the
        // user has at least one coupon. checkNum then indexes DiscountCouponList directly, so it
        // must be within range. Only the Alipay and WeChat cases pass couponId on.
        if (checkNum != -1 && PP.PassportPay.IsAppSupportCoupon(channelName) && UserInfo.DiscountCouponList.Count > 0)
        {
            couponId = UserInfo.DiscountCouponList[checkNum]["couponId"].ToString();
        }
        switch (channelName)
        {
            case "APPLE_IAP":
                //AppleStore
                await BuyProductForIOS(goodsData);
                break;
            case "ALIPAY_WEB":
            case "ALIPAY":
                //支付宝
                await BuyProductForAlipay(goodsData, false, couponId);

                return true;
            case "微信":
                //微信
               
                await BuyProductForWechat(goodsData, false, couponId);
                return true;
            case "久游":

                // The UCGameSdk flow runs in callbacks after this method has already returned
                // false. Success and failure only show a message box, and a failed passport
                // request shows nothing.
                PP.PassportPay.requestUCToPassport(productId, (res) =>
                {
                    if (!res.Success)
                    {
                        return;
                    }
                    UCGameSdk.Instance.pay(res.data["returnObjs"]["accountId"].ToString(), res.data["returnObjs"]["cpOrderId"].ToString(), res.data["returnObjs"]["amount"].ToString(), res.data["returnObjs"]["callbackInfo"].ToString(), res.data["returnObjs"]["notifyUrl"].ToString(), res.data["returnObjs"]["signType"].ToString(), res.data["returnObjs"]["sign"].ToString(), info =>
                    {
                        
                        GeneralMessageBoxController.Pop("ui_devilTrials_devilTrialsBuyOk");
                    }, info =>
                     {
                         
                         GeneralMessageBoxController.Pop("ui_buyFailure");
                     }, info =>
                     {
                         Debug.Log("取消购买!"); 
                     });
                }, false);

                break;
            case "OPPO":
                Debug.Log("request OPPO productId:" + productId);

                // The OPPO SDK is started only when the passport returns returnCode "0" and a
                // non-empty payid; otherwise a failure box appears.
                PP.PassportPay.requestOPPOToPassport(productId, (res) =>
                {
                    Debug.Log("OnResponseOPPO PassportPayment~~~~~~~~~~~");
                    if (res.Success)
                    {
                        Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                        if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                                && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                        {
                            string totalCountStr = goodsData.productDefaultPrice;
                            // The amount is sent in hundredths as text: a price of "6" gives 600
                            // and "0.5" gives 50.
                            float totalCountFen = 100 * float.Parse(totalCountStr);
                            string payid = res.data["returnObjs"]["payid"].ToString();
                            Debug.Log("HuaWeiPay StartPay totalCount=" + totalCountStr + "    payid=" + payid);
                            OppoSDkPlugin.Instance.payFromOppo(totalCountFen.ToString(), goodsData.productName, goodsData.productName, payid, info =>
                            {
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha => {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, info =>
                            {
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, info =>
                            {
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            });

                        }
                        else
                        {
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                _alpha =>
                                {
                                    _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                    _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                });
                        }
                    }
                    else
                    {
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                            _alpha =>
                            {
                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                            });
                    }
                    // Clears the loading state after any outcome of the passport request, without
                    // waiting for the OPPO SDK result.
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);

                }, false);
                break;
            case "QUICK":
                Debug.Log("request Quick productId:" + productId);
                Debug.Log("goodsData" + goodsData);
                // Uses the same passport checks as the OPPO case. The QUICK SDK takes the order
                // through SetOrderInfo, with quantity 1 and the fixed channel string, before Pay
                // is called.
                PP.PassportPay.requestQuickToPassport(productId, (res) =>
                {
                    if (res.Success)
                    {
                        Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                        if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                                && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                        {
                            string totalCountStr = goodsData.productDefaultPrice;

                            double total = double.Parse(totalCountStr);
                            string payid = res.data["returnObjs"]["payid"].ToString();
                            string ExternalProductId = goodsData.productId;
                            string ExternalProductName = goodsData.productName;
                            string channel = "ludashi";

                            Debug.Log("quick pay totalconut----" + totalCountStr);
                            Debug.Log("quick pay totalconut----" + total);
                            Debug.Log("quick pay payid----" + payid);
                            Debug.Log("quick pay productid----" + ExternalProductId);
                            Debug.Log("quick pay productidName----" + ExternalProductName);
                            QuickEventHandle.SetOrderInfo(ExternalProductId, ExternalProductName, total, 1, payid, channel);
                            QuickEventHandle.Instace.Pay(() =>
                            {
                                Debug.Log("购买成功");
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha => {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, () =>
                            {
                                Debug.Log("购买失败，订单信息错误");
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, () =>
                            {
                                Debug.Log("取消购买");
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            });
                        }
                        else
                        {
                            Debug.Log("购买失败，订单信息错误1");
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                _alpha =>
                                {
                                    _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                    _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                });
                        }
                    }
                    else
                    {
                        Debug.Log("购买失败，订单信息错误2");
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                            _alpha =>
                            {
                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                            });
                    }
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);

                }, false);
                break;
            case "HUAWEI":
                await BuyProductForHuawei(goodsData, false);
                break;
            case "荣耀":
                await BuyProductForHonor(goodsData, false);
                break;
            case "GOOGLE_IAP":
                await BuyProductForGoogle(goodsData);
                break;
            case "STEAM":
                await BuyProductForSteam(goodsData, false);
                break;
            default:
                // Unlisted channel names open web payment for productId, and the method still
                // returns false.
                PP.PassportPay.WebPay(channelName, productId);
                break;
        }

        return false;
    }

    /// <summary>
    /// Buys one unit through the Apple plugin and confirms it with the passport. A null transaction
    /// means no purchase, and the result is false. Otherwise the buyer's identity is stamped into
    /// goodsData.data and the order is cached before the server call, so the record stays in
    /// PlayerPrefs if the reply never comes. Network errors and rejected replies put the order on
    /// pendingOrderQueue. Accepted replies delete the cache entry, finish the transaction and
    /// refresh user info.
    /// </summary>
    private async Task<PayResult> BuyProductForIOS(GoodsData goodsData)
    {
        Debug.Log("----------------------------------------------APPLE_IAP--------------------------------------------------");
        Debug.Log("payID:" + goodsData.payID + "   productId:" + goodsData.productId + "   productName:" + goodsData.productName + "   productPoint:" + goodsData.productPoint + "   productDefaultCurrency:" + goodsData.productDefaultCurrency + "   productDefaultPrice:" + goodsData.productDefaultPrice);
        Debug.Log("---------------------------------------------------------------------------------------------------------");
        UISystem.Instance.StartLoading(UISystem.Instance.TopWindow.gameObject);
        string productId = goodsData.productId;
        // Holds the giftId for gifts and the productId otherwise. Only this id goes to the
        // passport; the store purchase itself uses productId.
        string giftId = goodsData.isGift ? goodsData.giftId : goodsData.productId;
        Debug.Log("购买商品： " + productId);
        var _result = new PayResult();
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();
        AppleIAPPlugin.Instance.BuyProductWithIdentifier(productId, 1, (transaction) =>
        {
            if (transaction == null)
            {
                UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                _result.success = false;
                tc.SetResult(_result);
                return;
            }

            // These writes go into goodsData's own data object, so the caller's GoodsData keeps
            // them. They are the fields UpdatePendingOrderQueue and sendAppleIapToPassport read
            // back on a retry.
            goodsData.data["isGift"] = goodsData.isGift;
            goodsData.data["userName"] = UserData.Instance.Info.UserName;
            goodsData.data["gameRoleId"] = UserData.Instance.Info.UID;
            goodsData.data["selGsId"] = UserPassportData.GameServerID;

            PendingIAPOrder order = new PendingIAPOrder();
            order.platform = PendingIAPOrder.Platform.Apple;
            order.orderId = transaction.transactionIdentifier;
            order.productId = transaction.productIdentifier;
            order.platformRawData = transaction;
            order.ppRawData = goodsData.data;

            // Cached before the passport call, so a retry can recover the buyer's identity even if
            // this callback chain stops here.
            Singleton<StoreController>.Instance.SaveCacheOrder(order);

            Debug.Log("productIdentifier: " + transaction.productIdentifier + "  transactionState:  " + transaction.transactionState);

            PP.PassportPay.sendAppleIapToPassport(transaction.base64EncodedTransactionReceipt, goodsData.productDefaultCurrency + goodsData.productDefaultPrice, giftId, goodsData.isGift, result =>
            {
                Debug.Log("商品购买PP端回调");
                UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                // A network error queues the order for UpdatePendingOrderQueue and reports
                // failure; the transaction stays unfinished.
                if (result.WWWError)
                {
                    Singleton<StoreController>.Instance.OnPlatformIAPNewOrders(order);
                    _result.success = false;
                    tc.SetResult(_result);
                    return;
                }
                else if (!result.Success && result.ReturnCode != "92103")
                {
                    Singleton<StoreController>.Instance.OnPlatformIAPNewOrders(order);
                    _result.success = true;
                    tc.SetResult(_result);
                    return;
                }

                // Success or 92103: the cache entry is removed before the transaction is finished.
                // User info is requested again after NextTick's 3f delay.
                Singleton<StoreController>.Instance.RemoveCacheOrder(order.orderId);
                Debug.Log("商品购买成功PP");
                _result.success = true;
                tc.SetResult(_result);
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    var alphaBox = layer.GetComponent<AlphaBox>();
                    alphaBox.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                    alphaBox.setHintsID("dialog_sclose");
                });
                AppleIAPPlugin.Instance.FinishPendingTransaction(transaction.transactionIdentifier);
                GameClient.Instance.NextTick(() =>
                {
                    UserData.Instance.RequestUserInfo();
                }, 3f);
            });
        });
        return await tc.Task;
    }

    //支付宝充值
    private async Task<PayResult> BuyProductForAlipay(GoodsData goodsData, bool isGift, string couponId = null)
    {
        // productId is the giftId when isGift is set. Loading stays up until the passport replies.
        // A failed request, or a reply without a non-empty orderStr, shows a failure box and
        // returns the passport error text in rawData. Otherwise the order string goes to the
        // Alipay plugin, whose Success decides the result. A purchase analytics event with the
        // price is sent only on success.
        string productId = isGift ? goodsData.giftId : goodsData.productId;
        Debug.Log(string.Format("request Alipay isGift={0} productId={1}", isGift, productId));

        UISystem.Instance.StartLoading(UISystem.Instance.TopWindow.gameObject);

        var result = new PayResult();
        result.isAlipay = true;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();

        PP.PassportPay.requestAlipayToPassport(productId, isGift, couponId, async (res) =>
        {
            UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
            if (!res.Success || !res.data["returnObjs"].Contains("orderStr") || string.IsNullOrEmpty(res.data["returnObjs"]["orderStr"].ToString()))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                    _alpha =>
                    {
                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                    });
                result.success = false;
                result.rawData = res.err;
                tc.SetResult(result);
                return;
            }

            AlipayPlugin.PayResult payResult = await AlipayPlugin.Instance.payByAlipay(res.data["returnObjs"]["orderStr"].ToString());
            result.success = payResult.Success;

            if (payResult.Success)
            {
                ADTraceServiceController.sendGameDeviceEvent("purchase", goodsData.productDefaultPrice);
            }
            tc.SetResult(result);
        });

        return await tc.Task;
    }

    //微信充值
    private async Task<PayResult> BuyProductForWechat(GoodsData goodsData, bool _isGift, string couponid = null)
    {
        // A failed passport request clears loading and returns the error text. The orderStr field
        // is itself JSON and is parsed before it is handed to WechatPayPlugin. The plugin's
        // integer code decides the result: 0 is success (message box, user info refresh after 3f,
        // analytics event), while -2, -1 and any other value leave success false. rawData always
        // holds the code as text.
        PayResult result = new PayResult();
        result.isWechatPay = true;

        UISystem.Instance.StartLoading(UISystem.Instance.TopWindow.gameObject);

        string productId = _isGift ? goodsData.giftId : goodsData.productId;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();

        PP.PassportPay.requsetWechatPayToPassport(productId, _isGift, couponid, res =>
        {
            if (!res.Success)
            {
                UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                result.success = false;
                result.rawData = res.err;
                tc.SetResult(result);
                return;
            }
            var orderStr = LitJson.JsonMapper.ToObject(res.data["returnObjs"]["orderStr"].ToString());
            WechatPayPlugin.Instance.Pay(orderStr, res1 =>
            {
                UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                result.success = false;
                result.rawData = res1.ToString();
                switch (res1)
                {
                    case 0: //成功
                        result.success = true;
                         UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                             _alpha =>
                             {
                                  _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                  _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                             });
                        GameClient.Instance.NextTick(() =>
                        {
                            UserData.Instance.RequestUserInfo();
                        }, 3f);
                        ADTraceServiceController.sendGameDeviceEvent("purchase", goodsData.productDefaultPrice);
                        break;
                    case -2://取消支付
                        break;
                    case -1://失败
                        break;
                }
                tc.SetResult(result);
            });
        });

        return await tc.Task;
    }

    //华为充值	
    private async Task<PayResult> BuyProductForHuawei(GoodsData goodsData, bool isgift)
    {
        // Works through a chain of callbacks. The passport issues a payid; the Huawei plugin pulls
        // the product and runs the purchase; the passport delivers the goods for the purchase
        // token; the plugin consumes the purchase. Only a completed consume sets success true, and
        // every other exit completes the task with success false. productId (the giftId for gifts)
        // goes to the passport request, while consumptionHuaWeiToPassport uses hwproductId, which
        // is always the goods' productId.
        var _result = new PayResult();
        _result.success = false;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();
        string productId = isgift ? goodsData.giftId : goodsData.productId;
        Debug.Log("request HUAWEI productId:" + productId);
        Debug.Log("goodsData" + goodsData);
        string hwproductId = goodsData.productId;
        Debug.Log("HWproductId:" + hwproductId);
        PP.PassportPay.requestHuaWeiToPassport(productId, res =>
        {
            if (res.Success)
            {
                Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                Debug.Log("sdk Rechaarge");
                if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                        && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                {
                    string payid = res.data["returnObjs"]["payid"].ToString();
                    //拉单
                    HuaWeiSDKPlugin.Instance.PullProductList(productId, hwproductId, result =>
                    {
                        if (result)
                        {
                            Debug.Log("PullSuccess -- " + productId + " | " + hwproductId + " | " + payid);
                            HuaWeiSDKPlugin.Instance.Purchase(productId, hwproductId, payid, (resultData, returnCode) =>
                            {
                                // Cancel only shows a message. FAILED and OWNED also run
                                // CheckHuaweiPendingOrder, which asks the plugin for outstanding
                                // orders and sends each one to the passport.
                                if (returnCode == "ORDER_STATE_CANCEL")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("取消购买");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                                    return;
                                }
                                else if (returnCode == "ORDER_STATE_FAILED")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("购买失败，订单信息错误");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                        _alpha =>
                                        {
                                            _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                            _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                        });
                                    CheckHuaweiPendingOrder();
                                    return;
                                }
                                else if (returnCode == "ORDER_PRODUCT_OWNED")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("购买失败，订单信息错误");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                      _alpha =>
                                      {
                                          _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                          _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                      });
                                    CheckHuaweiPendingOrder();
                                    return;
                                }
                                else if (returnCode == "Unkown Error")
                                {
                                    tc.SetResult(_result);
                                    Debug.LogWarning("Unkown Error:" + (resultData == null ? "null" : resultData.orderId));
                                    return;
                                }
                                Debug.LogWarning("purchaseToken" + resultData.purchaseToken);
                                //发放物品
                                PP.PassportPay.consumptionHuaWeiToPassport(hwproductId, resultData.purchaseToken, ret =>
                                {
                                    if (ret.Success)
                                    {
                                        Debug.Log("发放奖励成功");
                                        //消耗
                                        HuaWeiSDKPlugin.Instance.Consume(resultData.developerPayload, resultData.purchaseToken, consumeres =>
                                        {
                                            _result.success = true;
                                            tc.SetResult(_result);
                                            // consumeres is split on '_' and its second part is
                                            // only logged. A string without '_' throws here, after
                                            // the task already holds success.
                                            string[] sArray = consumeres.Split('_');
                                            string token = sArray[1];
                                            Debug.LogWarning("resultData.purchaseToken" + resultData.purchaseToken);
                                            Debug.LogWarning("token" + token);
                                            Debug.LogWarning("payid" + resultData.developerPayload);
                                            Debug.LogWarning("developerPayload" + payid);
                                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                            _alpha =>
                                            {
                                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                            });
                                        });

                                    }
                                    else
                                    {
                                        tc.SetResult(_result);
                                        //失败的情况
                                    }
                                });
                            });
                        }
                        else
                        {
                            tc.SetResult(_result);
                            Debug.Log("PullFiled");
                        }
                    });
                    // Runs right after PullProductList is called, not when it reports back.
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                }
                else
                {
                    tc.SetResult(_result);
                }
            }
            else
            {
                tc.SetResult(_result);
            }
        }, isgift);
        return await tc.Task;
    }

    /// <summary>
    /// Runs only on the ANDROID_HUAWEI auth platform. Each string from SupplementOrder has '|'
    /// removed and is split on '_' into token, product id and payid, so "tok_p1_42|" gives "tok",
    /// "p1" and "42". The parsing assumes none of the three parts contains '_'. Each order is sent
    /// to the passport for delivery. On success or codes 98605 or 92103 the purchase is consumed
    /// and a success box is shown; any other reply leaves it unconsumed. An empty or null list only
    /// logs.
    /// </summary>
    public void CheckHuaweiPendingOrder()
    {
        if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_HUAWEI)
        {
            HuaWeiSDKPlugin.Instance.SupplementOrder(info =>
            {
                Debug.LogWarning("info" + info);

                if (info == null || info.Count == 0)
                {
                    Debug.Log("补单异常");
                    return;
                }
                for (int i = 0; i < info.Count; i++)
                {
                    Debug.LogWarning("i" + info[i]);

                    string[] sArray = info[i].Replace("|", "").Split('_');
                    string token = sArray[0];
                    string huaweiProductId = sArray[1];
                    string payid = sArray[2];
                    PP.PassportPay.consumptionHuaWeiToPassport(huaweiProductId, token, ret =>
                    {
                        if (ret.Success)
                        {
                            //发放奖励
                            Debug.Log("发放奖励");
                            HuaWeiSDKPlugin.Instance.Consume(payid, token, consumeres =>
                            {
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");

                                    });


                            });
                        }
                        else if (ret.ReturnCode == "98605"||ret.ReturnCode == "92103")
                        {
                            HuaWeiSDKPlugin.Instance.Consume(payid, token, consumeres =>
                            {
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");

                                    });


                            });
                        }
                    });
                }
            });
        }
    }


    /// <summary>
    /// Same chain as BuyProductForHuawei, through the Honor plugin. GetProductInfo and Purchase
    /// take only hwproductId (plus payid for Purchase), and Consume takes only the purchase token.
    /// A null resultData is treated like the unknown-error code. FAILED and OWNED run
    /// CheckPendingOrderInHonorPlatform.
    /// </summary>
    private async Task<PayResult> BuyProductForHonor(GoodsData goodsData, bool isgift)
    {
        var _result = new PayResult();
        _result.success = false;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();
        string productId = isgift ? goodsData.giftId : goodsData.productId;
        Debug.Log("request HONOR productId:" + productId);
        Debug.Log("goodsData" + goodsData);
        string hwproductId = goodsData.productId;
        Debug.Log("goodsData.HWproductId:" + goodsData.productId);
        PP.PassportPay.requestHonorToPassport(productId, res =>
        {
            if (res.Success)
            {
                Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                Debug.Log("sdk Rechaarge");
                if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                        && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                {
                    string payid = res.data["returnObjs"]["payid"].ToString();
                    Debug.Log("payid:" + payid);
                    //拉单
                    HonorSDKPlugin.Instance.GetProductInfo(hwproductId, 0, (result =>
                    {
                        Debug.Log($"payid result:{result}");
                        if (result)
                        {
                            Debug.Log("PullSuccess -- " + productId + " | " + hwproductId + " | " + payid);
                            HonorSDKPlugin.Instance.Purchase(hwproductId, payid, (resultData, returnCode) =>
                            {
                                if (returnCode == "ORDER_STATE_CANCEL")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("取消购买");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                                    return;
                                }
                                else if (returnCode == "ORDER_STATE_FAILED")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("购买失败，订单信息错误");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                        _alpha =>
                                        {
                                            _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                            _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                        });
                                    CheckPendingOrderInHonorPlatform();
                                    return;
                                }
                                else if (returnCode == "ORDER_PRODUCT_OWNED")
                                {
                                    tc.SetResult(_result);
                                    Debug.Log("购买失败，订单信息错误");
                                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                      _alpha =>
                                      {
                                          _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                          _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                      });
                                    CheckPendingOrderInHonorPlatform();
                                    return;
                                }
                                else if (returnCode == "Unknown Error" || resultData == null)
                                {
                                    tc.SetResult(_result);
                                    Debug.LogWarning("Unkown Error:" + (resultData == null ? "null" : resultData.ToString()));
                                    return;
                                }
                                Debug.LogWarning("purchaseToken" + resultData.purchaseToken);
                                //发放物品
                                PP.PassportPay.consumptionHonorToPassport(hwproductId, resultData.purchaseToken, ret =>
                                {
                                    if (ret.Success)
                                    {
                                        Debug.Log("发放奖励成功");
                                        //消耗
                                        HonorSDKPlugin.Instance.Consume(resultData.purchaseToken, consumeres =>
                                        {
                                            _result.success = true;
                                            tc.SetResult(_result);
                                            Debug.Log("consumeres:" + consumeres);
                                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                            _alpha =>
                                            {
                                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                            });
                                        });

                                    }
                                    else
                                    {
                                        tc.SetResult(_result);
                                        //失败的情况
                                    }
                                });
                            });
                        }
                        else
                        {
                            tc.SetResult(_result);
                            Debug.Log("PullFiled");
                        }
                    }));
                    // Clears loading as soon as GetProductInfo is called, not when it reports
                    // back.
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
                }
                else
                {
                    tc.SetResult(_result);
                }
            }
            else
            {
                tc.SetResult(_result);
            }
        }, isgift);
        return await tc.Task;
    }
    /// <summary>
    /// Honor counterpart of CheckHuaweiPendingOrder, run only on the Honor auth platform. Strings
    /// are split on '_' into token, product id and payid without removing '|'. Purchases the
    /// passport delivers, or answers with 98605 or 92103, are consumed with only a log line and no
    /// message box.
    /// </summary>
    public void CheckPendingOrderInHonorPlatform()
    {
        if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.Honor)
        {
            HonorSDKPlugin.Instance.CheckObtainOwnedPurchases(info =>
            {
                Debug.LogWarning("info" + info);

                if (info == null || info.Count == 0)
                {
                    Debug.Log("补单异常");
                    return;
                }
                for (int i = 0; i < info.Count; i++)
                {
                    Debug.LogWarning("i" + info[i]);
                    string[] sArray = info[i].Split('_');
                    string token = sArray[0];
                    string huaweiProductId = sArray[1];
                    string payid = sArray[2];
                    PP.PassportPay.consumptionHonorToPassport(huaweiProductId, token, ret =>
                    {
                        if (ret.Success)
                        {
                            //发放奖励
                            Debug.Log("发放奖励");
                            HonorSDKPlugin.Instance.Consume(token, consumeres =>
                            {
                                Debug.LogWarning("CheckPendingOrderInHonorPlatform consumeres:" + consumeres);
                            });
                            

                        }
                        else if (ret.ReturnCode == "98605" || ret.ReturnCode == "92103")
                        {
                            HonorSDKPlugin.Instance.Consume(token, consumeres =>
                            {
                                Debug.LogWarning("CheckPendingOrderInHonorPlatform consumeres:" + consumeres);
                            });

                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Only a passport request is made; this method has no client SDK step. res.Success alone
    /// completes the task with success true. returnCode and payid are checked afterwards only to
    /// decide whether to show a failure box, and TrySetResult there leaves the completed result
    /// unchanged. A failed request completes with false and shows the box. Loading is cleared at
    /// the end of either path.
    /// </summary>
    private async Task<PayResult> BuyProductForSteam(GoodsData goodsData, bool isgift)
    {
        var _result = new PayResult();
        _result.success = false;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();
        string productId = isgift ? goodsData.giftId : goodsData.productId;
        Debug.Log("request Steam productId:" + productId);
        Debug.Log("goodsData" + goodsData);
        string hwproductId = goodsData.productId;
        Debug.Log("HWproductId:" + hwproductId);
        PP.PassportPay.requestSteamToPassport(productId, res =>
        {
            Debug.Log("OnResponseSteamPassportPayment~~~~~~~~~~~");
            if (res.Success)
            {
                _result.success = true;
                tc.SetResult(_result);
                Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                        && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                {
                }
                else
                {
                    tc.TrySetResult(_result);
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                    _alpha =>
                    {
                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                    });
                }
                
            }
            else
            {
                tc.SetResult(_result);
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                    _alpha =>
                    {
                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                    });
            }

            UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
        }, isgift);
        return await tc.Task;
    }

    //谷歌充值
    private async Task<PayResult> BuyProductForGoogle(GoodsData goodsData)
    {
        var _result = new PayResult();
        _result.success = false;
        TaskCompletionSource<PayResult> tc = new TaskCompletionSource<PayResult>();

        UISystem.Instance.StartLoading(UISystem.Instance.TopWindow.gameObject);

        GooglePayPlugin.Pay(goodsData.productId, UserData.Instance.Info.UID, purchaseListInfo =>
        {
            UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);
            if (purchaseListInfo == null)
            {
                tc.SetResult(_result);
                return;
            }

            foreach (var purchaseInfo in purchaseListInfo.Purchase)
            {
                goodsData.data["isGift"] = goodsData.isGift;
                goodsData.data["userName"] = UserData.Instance.Info.UserName;
                goodsData.data["gameRoleId"] = UserData.Instance.Info.UID;
                goodsData.data["selGsId"] = UserPassportData.GameServerID;

                var iapInfo = JsonMapper.ToObject<GooglePayJsonPurchaseInfo>(purchaseInfo.jsonPurchaseInfo);
                //iapInfo.productId存储的是谷歌机器人链接过来的productid; goodsData.productId有可能是从js缓存文件读来的productid,
                //有的玩家会遇到谷歌游戏币扣款成功，但是c#购买流程中断，无法更新 PlayerPrefs 中的 ShopData_All, 导致AllGoodsData 无法找到新product
                PendingIAPOrder order = new PendingIAPOrder();
                order.platform = PendingIAPOrder.Platform.Google;
                order.orderId = iapInfo.orderId;
                order.productId = iapInfo.productId;
                order.platformRawData = purchaseInfo;
                order.ppRawData = goodsData.data;
                // Written before the passport call, so the order can be retried with this buyer's
                // identity if the callback never completes.
                Singleton<StoreController>.Instance.SaveCacheOrder(order);

                Debug.LogWarning("userid" + purchaseInfo.userid);


                // The order's productId here is the one from the purchase JSON, not
                // goodsData.productId.
                PP.PassportPay.sendGoogleIAPToPassport(order.productId, purchaseInfo.userid, purchaseInfo, result =>
                {
                    if (result.WWWError)
                    {
                        Debug.LogWarning("WWWError!!!!");
                        Singleton<StoreController>.Instance.OnPlatformIAPNewOrders(order);
                        tc.SetResult(_result);
                        return;
                    }

                    if (!result.Success && result.ReturnCode != "92103")
                    {
                        Debug.LogWarning("not 92103!!!!");
                        Singleton<StoreController>.Instance.OnPlatformIAPNewOrders(order);
                        _result.success = true;
                        tc.SetResult(_result);
                        return;
                    }
                    Singleton<StoreController>.Instance.RemoveCacheOrder(order.orderId);

                    Debug.LogWarning("发放奖励");
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                        _alpha =>
                        {
                            _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                            _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");

                        });


                    GooglePayPurchaseListInfo listInfo = new GooglePayPurchaseListInfo();
                    List<GooglePayPurchaseInfo> purchasesNew = new List<GooglePayPurchaseInfo>();
                    purchasesNew.Add(purchaseInfo);
                    listInfo.Purchase = purchasesNew.ToArray();
                    // Consumption happens only after the passport has accepted the purchase or
                    // answered 92103.
                    GooglePaySDK.Instance.BillingConsume(purchaseInfo.token);

                    _result.success = true;
                    tc.SetResult(_result);

                });
            }

        });
        return await tc.Task;
    }

    /// <summary>
    /// 准备购买通行证通用充值商品
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="giftData"></param>
    /// <returns></returns>
    public async Task<PayResult> PayByPassportForGift(string channelName, GoodsData giftData)
    {
        // Gift version of PayByPassportForProduct. checkGiftPurchasable runs first, and a refusal
        // returns a PayResult with success false. Here every case yields a PayResult, and the
        // UCGameSdk, OPPO and QUICK cases wait for their SDK callback through a
        // TaskCompletionSource. The WeChat case always passes true as the gift flag, Alipay passes
        // goodsData.isGift, and the Huawei, Honor and Steam cases pass true.
        TaskCompletionSource<PayResult> tc;
        PayResult result = new PayResult();
        if (!await checkGiftPurchasable(giftData))
        {
            return result;
        }

        GoodsData goodsData = giftData;
        // giftId for gifts, productId otherwise. The UCGameSdk, OPPO and QUICK passport requests
        // get this id and true as their last argument.
        string productId = goodsData.isGift ? goodsData.giftId : goodsData.productId;

        switch (channelName)
        {
            case "APPLE_IAP":
                return await BuyProductForIOS(goodsData);
            case "ALIPAY_WEB":
            case "ALIPAY":
                return await BuyProductForAlipay(goodsData, goodsData.isGift);
            case "微信":
                return await BuyProductForWechat(goodsData, true);
            case "久游":
                tc = new TaskCompletionSource<PayResult>();

                PP.PassportPay.requestUCToPassport(productId, (res) =>
                {
                    // Each callback builds its own result, which stays false unless an SDK success
                    // callback sets it.
                    PayResult _result = new PayResult();
                    _result.success = false;

                    // A failed passport request completes the task at once, with no message box.
                    if (!res.Success)
                    {
                        tc.SetResult(_result);
                        return;
                    }
                    UCGameSdk.Instance.pay(res.data["returnObjs"]["accountId"].ToString(), res.data["returnObjs"]["cpOrderId"].ToString(), res.data["returnObjs"]["amount"].ToString(), res.data["returnObjs"]["callbackInfo"].ToString(), res.data["returnObjs"]["notifyUrl"].ToString(), res.data["returnObjs"]["signType"].ToString(), res.data["returnObjs"]["sign"].ToString(), info =>
                    {
                        GeneralMessageBoxController.Pop("ui_devilTrials_devilTrialsBuyOk");
                        _result.success = true;
                        tc.SetResult(_result);
                    }, info =>
                    {
                        GeneralMessageBoxController.Pop("ui_buyFailure");
                        tc.SetResult(_result);
                    }, info =>
                    {
                        Debug.Log("取消购买!"); 
                        tc.SetResult(_result);
                    });
                }, true);

                return await tc.Task;
            case "OPPO":
                tc = new TaskCompletionSource<PayResult>();

                Debug.Log("request OPPO productId:" + productId);
                PP.PassportPay.requestOPPOToPassport(productId, (res) =>
                {
                     PayResult _result = new PayResult();
                     _result.success = false;

                    Debug.Log("OnResponseOPPO PassportPayment~~~~~~~~~~~");
                    if (res.Success)
                    {
                        Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                        if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                                && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                        {
                            string totalCountStr = goodsData.productDefaultPrice;
                            // Same hundredths conversion as in PayByPassportForProduct: a price of
                            // "6" gives 600.
                            float totalCountFen = 100 * float.Parse(totalCountStr);
                            string payid = res.data["returnObjs"]["payid"].ToString();
                            Debug.Log("HuaWeiPay StartPay totalCount=" + totalCountStr + "    payid=" + payid);
                            OppoSDkPlugin.Instance.payFromOppo(totalCountFen.ToString(), goodsData.productName, goodsData.productName, payid, info =>
                            {
                                _result.success = true;
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha => {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, info =>
                            {
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, info =>
                            {
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            });

                        }
                        else
                        {
                            tc.SetResult(_result);
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                _alpha =>
                                {
                                    _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                    _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                });
                        }
                    }
                    else
                    {
                        tc.SetResult(_result);
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                            _alpha =>
                            {
                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                            });
                    }
                    // Loading is cleared once the passport replies, while the task itself waits
                    // for the OPPO SDK callback when one was started.
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);

                }, true);

                return await tc.Task;
            case "QUICK":
                Debug.Log("request YINGHE productId:" + productId);
                Debug.Log("goodsData" + goodsData);
                tc = new TaskCompletionSource<PayResult>();

                PP.PassportPay.requestQuickToPassport(productId, (res) =>
                {
                    PayResult _result = new PayResult();
                    _result.success = false;

                    if (res.Success)
                    {
                        Debug.Log("OnResponsePassportPayment:" + res.data["returnCode"].ToString());
                        if (res.data["returnCode"].ToString() == "0" && res.data["returnObjs"].Contains("payid")
                                && !string.IsNullOrEmpty(res.data["returnObjs"]["payid"].ToString()))
                        {
                            string totalCountStr = goodsData.productDefaultPrice;

                            double total = double.Parse(totalCountStr);
                            string payid = res.data["returnObjs"]["payid"].ToString();
                            string ExternalProductId = goodsData.productId;
                            string ExternalProductName = goodsData.productName;
                            string channel = "ludashi";

                            Debug.Log("quick pay totalconut----" + totalCountStr);
                            Debug.Log("quick pay totalconut----" + total);
                            Debug.Log("quick pay payid----" + payid);
                            Debug.Log("quick pay productid----" + ExternalProductId);
                            Debug.Log("quick pay productidName----" + ExternalProductName);
                            // The QUICK SDK receives the price as a double, quantity 1, the
                            // passport payid and the fixed channel string.
                            QuickEventHandle.SetOrderInfo(ExternalProductId, ExternalProductName, total, 1, payid, channel);
                            QuickEventHandle.Instace.Pay(() =>
                            {
                                Debug.Log("购买成功");
                                _result.success = true;
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha => {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, () =>
                            {
                                Debug.Log("购买失败，订单信息错误");
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            }, () =>
                            {
                                Debug.Log("取消购买");
                                tc.SetResult(_result);
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                    _alpha =>
                                    {
                                        _alpha.GetComponent<AlphaBox>().setInfoText("取消购买");
                                        _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                    });
                            });
                        }
                        else
                        {
                            Debug.Log("购买失败，订单信息错误1");
                            tc.SetResult(_result);
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                                _alpha =>
                                {
                                    _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                    _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                                });
                        }
                    }
                    else
                    {
                        Debug.Log("购买失败，订单信息错误2");
                        tc.SetResult(_result);
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                            _alpha =>
                            {
                                _alpha.GetComponent<AlphaBox>().setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_buyFailure"));
                                _alpha.GetComponent<AlphaBox>().setHintsID("dialog_sclose");
                            });
                    }
                    UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);

                }, true);


                return await tc.Task;
            case "HUAWEI":
                return await BuyProductForHuawei(goodsData, true);
            case "荣耀":
                return await BuyProductForHonor(goodsData, true);
            case "GOOGLE_IAP":
                return await BuyProductForGoogle(goodsData);

            case "STEAM":
                return await BuyProductForSteam(goodsData, true);
            default:
                PP.PassportPay.WebPay(channelName, productId);
                // Web payment returns at once with success false.
                return result;
        }
    }

    /// <summary>
    /// Returns false when UserAntindulgence refuses the price, or when the player's level is below
    /// a positive minLevel, in which case a popup is shown. With a purchase limit, a limitMax of 0
    /// or less means unlimited. Otherwise the channel list and catalogue are refreshed, and the
    /// refreshed entry is read from tabShopDic by payID, tabShop and giftId. A missing entry
    /// returns false. A limitNum at or above limitMax, for example 2 of 2, shows the max popup and
    /// returns false, while 1 of 2 passes.
    /// </summary>
    private async Task<bool> checkGiftPurchasable(GoodsData giftData)
    {
        GoodsData goodsData = giftData;
        if (!UserAntindulgence.Instance.checkPay(float.Parse(goodsData.productDefaultPrice)))
        {
            return false;
        }
        //检查是不是满足充值等级的条件
        if (giftData.data.Contains("minLevel"))
        {
            // minLevel 0 or below disables the level check.
            int minLevel = int.Parse(giftData.data["minLevel"].ToString());
            if (minLevel > 0 && minLevel > UserData.Instance.Info.Level)
            {
                string message = LanguageSystem.Instance.IDTable.GetUIString("ui_Store_Level_Not_Enough");

                string[] para = { minLevel.ToString() };
                Common.FillString(message, para);

                GeneralMessageBoxController.Pop("ui_Store_Level_Not_Enough", para, GeneralMessageBoxController.Style.Agree, null);
                return false;
            }
        }
        if (giftData.data.Contains("limitNum"))
        {
            int limitNum = int.Parse(giftData.data["limitNum"].ToString());
            // limitMax must exist whenever limitNum does; a missing field throws on this read.
            int limitMax = int.Parse(giftData.data["limitMax"].ToString());
            if (limitMax <= 0)
            {
                return true;
            }

            // The refresh is only started here, and the code waits a fixed 3f NextTick delay
            // rather than for the replies. If the product replies come after that delay, the
            // counts read below are those held before the refresh.
            GetPassportPayChannels();
            UISystem.Instance.StartLoading(UISystem.Instance.TopWindow.gameObject);
            TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
            GameClient.Instance.NextTick(() => { tc.SetResult(true); }, 3f);
            await tc.Task;
            UISystem.Instance.OnLoadOK(UISystem.Instance.TopWindow.gameObject);

            int tabShop = giftData.tabShop;
            string payid = giftData.payID;
            string productId = giftData.giftId;

            if (!Singleton<StoreController>.Instance.tabShopDic.ContainsKey(payid))
            {
                return false;
            }
            if (!Singleton<StoreController>.Instance.tabShopDic[payid].ContainsKey(tabShop))
            {
                return false;
            }
            // Gift entries are keyed by giftId (see onProductsForChannelReady), so productId here
            // holds the giftId.
            if (!Singleton<StoreController>.Instance.tabShopDic[payid][tabShop].ContainsKey(productId))
            {
                return false;
            }
            GoodsData selectedData = Singleton<StoreController>.Instance.tabShopDic[payid][tabShop][productId];

            limitNum = int.Parse(selectedData.data["limitNum"].ToString());
            limitMax = int.Parse(selectedData.data["limitMax"].ToString());

            // Uses the counts from the refreshed entry, not the ones from giftData read above.
            if (limitNum >= limitMax)
            {
                GeneralMessageBoxController.Pop("ui_Store_Buy_Max");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// One store purchase awaiting passport confirmation. platformRawData holds the plugin object
    /// (a StoreKitTransaction or a GooglePayPurchaseInfo), and ppRawData holds the product JSON
    /// plus buyer identity. processing is set while UpdatePendingOrderQueue has a request out for
    /// the order.
    /// </summary>
    public class PendingIAPOrder
    {
        public bool processing { get; set; }

        public Platform platform { get; set; }
        public string orderId { get; set; }
        public string productId { get; set; }
        public object platformRawData { get; set; }
        public LitJson.JsonData ppRawData { get; set; }

        /// <summary>
        /// Stored as an int by SaveCacheOrder and cast back by FindCacheOrder (Apple 0, Google 1,
        /// Huawei 2), so reordering or inserting members changes the meaning of cached orders.
        /// </summary>
        public enum Platform
        {
            Apple,
            Google,
            Huawei,
        }
    }

    /// <summary>
    /// Outcome of one purchase attempt; isAlipay and isWechatPay are set only by those two purchase
    /// methods.
    /// </summary>
    public class PayResult
    {
        public bool success { get; set; }

        public bool isAlipay { get; set; }

        public bool isWechatPay { get; set; }

        public bool isAliOrWX
        {
            get
            {
                return isAlipay || isWechatPay;
            }
        }

        /// <summary>
        /// Holds the passport error text when an Alipay or WeChat passport request fails, or the
        /// WeChat plugin's result code as text.
        /// </summary>
        public string rawData { get; set; }
    }
}
