/*
 * Wraps the StoreKit plugin for in-app purchases in a singleton component that persists across
 * scene loads. Init turns off automatic confirmation and transaction update events, subscribes
 * handlers to StoreKitManager's static events, and then adds the StoreKitManager component.
 * Product requests and purchases each keep one pending callback, which the matching success or
 * failure event invokes once and then clears. A purchase awaiting confirmation goes to the pending
 * buy callback if there is one, and otherwise to onAwaitingConfirmationHandle subscribers. It
 * stays pending until FinishPendingTransaction is called. Restore and download events only show a
 * message box when debug is true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class AppleIAPPlugin : MonoBehaviour
{
    private static AppleIAPPlugin _instance;
    /// <summary>
    /// Receives transactions awaiting confirmation that arrive while no BuyProductWithIdentifier
    /// callback is pending.
    /// </summary>
    public event Action<StoreKitTransaction> onAwaitingConfirmationHandle;
    private List<StoreKitProduct> products; //商品列表
    /// <summary>
    /// Only one product request callback is held. A second RequestStoreProducts before the reply
    /// replaces the first, and the first is never called.
    /// </summary>
    private Action<List<StoreKitProduct>, string> onRequestStoreProductsHandle;//请求商品的回调
    private Action<StoreKitTransaction> onBuyProductHandle;
    private static bool debug = false;

    public static AppleIAPPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObj = new GameObject();
                _instance = gameObj.AddComponent<AppleIAPPlugin>();
                _instance.gameObject.name = "AppleIAPPlugin";
                DontDestroyOnLoad(_instance.gameObject);

            }
            return _instance;
        }
    }

    public static bool isIosDevice()
    {
        // When debug is true this returns true without asking StoreKit.
        return debug || StoreKitBinding.canMakePayments();
    }

    /// <summary>
    /// 初始化StoreKit
    /// </summary>
    public void Init()
    {
        // With auto-confirm off, each purchase stays pending until FinishPendingTransaction is
        // called with its identifier.
        StoreKitManager.autoConfirmTransactions = false;
        StoreKitBinding.setShouldSendTransactionUpdateEvents(false);
        // This goes through _instance rather than this, so calling Init on another AppleIAPPlugin
        // component still configures the singleton. The handlers are in place before the
        // StoreKitManager component is added.
        _instance.ConfigureStoreKitEvents();
        _instance.gameObject.AddComponent<StoreKitManager>();
    }

    private void ConfigureStoreKitEvents()
    {
        StoreKitManager.productPurchaseAwaitingConfirmationEvent += productPurchaseAwaitingConfirmationEvent;
        StoreKitManager.purchaseFailedEvent += productPurchaseFailed;
        StoreKitManager.purchaseCancelledEvent += productPurchaseCanelled;
        
        StoreKitManager.productListReceivedEvent += productListReceivedEvent; //获取商品列表成功
        StoreKitManager.productListRequestFailedEvent += productListRequestFailedEvent; //获取商品列表失败
        
        StoreKitManager.restoreTransactionsFailedEvent += restoreTransactionsFailedEvent;
        StoreKitManager.restoreTransactionsFinishedEvent += restoreTransactionsFinishedEvent;
        StoreKitManager.paymentQueueUpdatedDownloadsEvent += paymentQueueUpdatedDownloadsEvent;
    }
    //解除绑定
    private void DisposeStoreKitEvents()
    {
        // Removes the product-list, confirmation, restore and download handlers that
        // ConfigureStoreKitEvents attached.
        StoreKitManager.productPurchaseAwaitingConfirmationEvent -= productPurchaseAwaitingConfirmationEvent;

        StoreKitManager.productListReceivedEvent -= productListReceivedEvent;
        StoreKitManager.productListRequestFailedEvent -= productListRequestFailedEvent;

        StoreKitManager.restoreTransactionsFailedEvent -= restoreTransactionsFailedEvent;
        StoreKitManager.restoreTransactionsFinishedEvent -= restoreTransactionsFinishedEvent;
        StoreKitManager.paymentQueueUpdatedDownloadsEvent -= paymentQueueUpdatedDownloadsEvent;
    }

    public void dispose()
    {
        DisposeStoreKitEvents();
    }

	/// <summary>
	/// 读取商品列表
	/// </summary>
    public void RequestStoreProducts(List<string> _products, Action<List<StoreKitProduct>, string> cb)
    {
        onRequestStoreProductsHandle = cb;
        // The list is copied to an array for the binding; a null list throws here before any
        // request is made.
        StoreKitBinding.requestProductData(_products.ToArray());
    }
    /// <summary>
    /// Set true by the first successful product list, and nothing in this class resets it.
    /// </summary>
    internal bool isRequestProducts = false;

    //获取商品列表成功
    private void productListReceivedEvent(List<StoreKitProduct> productList)
    {
        isRequestProducts = true;
        onRequestStoreProductsHandle?.Invoke(productList, "success");
        // Clearing after use means a later list event with no new request invokes nothing.
        onRequestStoreProductsHandle = null;
    }

    //获取商品列表失败
    private void productListRequestFailedEvent(string error)
    {
        // On failure the list argument is null and the second argument carries the error text
        // instead of "success".
        onRequestStoreProductsHandle?.Invoke(null, error);
        onRequestStoreProductsHandle = null;
    }

    /// <summary>
    /// 购买某个商品
    /// </summary>
    public void BuyProductWithIdentifier(string identifier, int quantity, Action<StoreKitTransaction> cb)
    {
        // Same single slot as product requests: a new purchase replaces a callback still waiting.
        this.onBuyProductHandle = cb;
        StoreKitBinding.purchaseProduct(identifier, quantity);
    }
	/// <summary>
	/// 完成交易
	/// </summary>
    public void FinishPendingTransaction(string transactionIdentifier)
    {
        UnityEngine.Debug.Log("FinishPendingTransaction: " + transactionIdentifier);
        StoreKitBinding.finishPendingTransaction(transactionIdentifier);
    }

    private void productPurchaseAwaitingConfirmationEvent(StoreKitTransaction transaction)
    {
        UnityEngine.Debug.Log("productPurchaseAwaitingConfirmationEvent: " + transaction);
        // A pending buy callback takes the transaction alone. Only when none is waiting do
        // onAwaitingConfirmationHandle subscribers see it.
        if (onBuyProductHandle != null)
        {
            onBuyProductHandle?.Invoke(transaction);
            onBuyProductHandle = null;
            return;
        }
        onAwaitingConfirmationHandle?.Invoke(transaction);
    }

    //调用iap服务器失败，无法做出购买
    private void productPurchaseFailed(string identifier)
    {
        // Failure and cancellation both report null to the buy callback, so the argument alone
        // does not tell them apart.
        onBuyProductHandle?.Invoke(null);
        onBuyProductHandle = null;
    }

    private void productPurchaseCanelled(string identifier)
    {
        onBuyProductHandle?.Invoke(null);
        onBuyProductHandle = null;
    }

    /// <summary>
    /// 回复非消耗性产品，只针对非消耗性商品
    /// </summary>
    public void RestoreProducts()
    {
        // Restore results reach only restoreTransactionsFailedEvent and
        // restoreTransactionsFinishedEvent, which just pass text to debugInfo.
        StoreKitBinding.restoreCompletedTransactions();
    }
    private void restoreTransactionsFailedEvent(string error)
    {
        debugInfo("restoreTransactionsFailedEvent: " + error);
    }

    private void restoreTransactionsFinishedEvent()
    {
        debugInfo("restoreTransactionsFinished");
    }

    private void paymentQueueUpdatedDownloadsEvent(List<StoreKitDownload> downloads)
    {
        // Each download's string form is joined with a trailing newline, so downloads a and b give
        // "a\nb\n".
        string downloadsStr = "";
        foreach (StoreKitDownload d in downloads)
        {
            downloadsStr += d + "\n";
        }
        debugInfo("paymentQueueUpdatedDownloadsEvent: " + downloadsStr);
    }


    private void debugInfo(string str)
    {
        // Nothing is shown unless debug is true; then the text appears in an AlphaBox message
        // window created through UISystem.
        if (debug)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.setInfoText(str);
                return;
            });

        }
    }
    void OnDestroy()
    {
        // Unhooks the StoreKit handlers when this object is destroyed.
        dispose();
    }

}
