// Stand-in for the game's Amazon In-App Purchasing connector (a wrapper of Amazon's plugin). The store answers
// on a later frame: a purchase nobody paid for fails (see Billing), and there is nothing to restore.
using System;

public class AmazonIAPConnector : SdkService<AmazonIAPConnector>
{
	public event Action<string> purchaseSucceededEvent;
	public event Action<string> purchaseFailedEvent;
	public event Action<string> restoreTransactionsFailedEvent;
	public event Action onrestoreTransactionSuccessfulEvent;

	/// <summary>The store is there (it refuses what is not paid).</summary>
	public bool IsBillingAvailable() { return true; }

	public void PurchaseProduct(string productId)
	{
		if (Billing.Charge("Amazon IAP", productId)) Answer(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId); });
		else Answer(() => { if (purchaseFailedEvent != null) purchaseFailedEvent("Purchase of " + productId + " failed: not paid"); });
	}

	public void RestoreTransactions()
	{
		Answer(() => { if (restoreTransactionsFailedEvent != null) restoreTransactionsFailedEvent("No purchases to restore"); });
	}
}
