// Stand-in for Prime31 StoreKit (the App Store is a host that isn't here): no products, every purchase answers cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreKitProduct
{
}

public class StoreKitTransaction
{
    public string productIdentifier;
    public string transactionIdentifier;
    public string base64EncodedTransactionReceipt;
    public StoreKitTransactionState transactionState;
}

public class StoreKitDownload
{
}

/// <summary>
/// Answers right away on the calling thread, through the StoreKitManager events.
/// </summary>
public static class StoreKitBinding
{
    /// <summary>
    /// False: there is no App Store account to pay with.
    /// </summary>
    public static bool canMakePayments()
    {
        return false;
    }

    public static void setShouldSendTransactionUpdateEvents(bool shouldSend)
    {
    }

    /// <summary>
    /// The store knows none of the products, so the list comes back empty.
    /// </summary>
    public static void requestProductData(string[] productIdentifiers)
    {
        StoreKitManager.OnProductListReceived(new List<StoreKitProduct>());
    }

    /// <summary>
    /// Nothing is paid: the purchase answers cancelled.
    /// </summary>
    public static void purchaseProduct(string productIdentifier, int quantity)
    {
        StoreKitManager.OnPurchaseCancelled(productIdentifier);
    }

    public static void finishPendingTransaction(string transactionIdentifier)
    {
    }

    /// <summary>
    /// Nothing was ever bought, so the restore finishes with no transactions.
    /// </summary>
    public static void restoreCompletedTransactions()
    {
        StoreKitManager.OnRestoreTransactionsFinished();
    }
}

public class StoreKitManager : MonoBehaviour
{
    public static bool autoConfirmTransactions = true;

    public static event Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<string> purchaseCancelledEvent;
    public static event Action<List<StoreKitProduct>> productListReceivedEvent;
    public static event Action<string> productListRequestFailedEvent;
    public static event Action<string> restoreTransactionsFailedEvent;
    public static event Action restoreTransactionsFinishedEvent;
    public static event Action<List<StoreKitDownload>> paymentQueueUpdatedDownloadsEvent;

    internal static void OnProductListReceived(List<StoreKitProduct> products)
    {
        if (productListReceivedEvent != null)
        {
            productListReceivedEvent(products);
        }
    }

    internal static void OnPurchaseCancelled(string productIdentifier)
    {
        if (purchaseCancelledEvent != null)
        {
            purchaseCancelledEvent(productIdentifier);
        }
    }

    internal static void OnRestoreTransactionsFinished()
    {
        if (restoreTransactionsFinishedEvent != null)
        {
            restoreTransactionsFinishedEvent();
        }
    }
}
