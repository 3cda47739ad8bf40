// Stand-in for Prime31's Google In-App Billing plugin: GoogleIAB (calls), GoogleIABManager (the events the
// scripts subscribe), GooglePurchase and GoogleSkuInfo. The store answers on a later frame: a purchase nobody
// paid for fails, the inventory holds only what was paid and not consumed (see Billing).
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	public static void purchaseProduct(string productId) { GoogleIABManager.Purchase(productId); }
	public static void consumeProduct(string productId) { GoogleIABManager.Consume(productId); }
	public static void queryInventory(string[] productIds) { GoogleIABManager.Query(productIds); }
}

public class GoogleIABManager : SdkService<GoogleIABManager>
{
	/// <summary>The billing service is there (it refuses what is not paid).</summary>
	public static bool billSuported = true;

	// the subscribers belong to the service object, so a fresh start of the engine drops them
	Action<GooglePurchase> purchaseSucceeded;
	Action<string> purchaseFailed;
	Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceeded;
	Action consumePurchaseSucceeded;
	readonly List<string> owned = new List<string>();

	public static event Action<GooglePurchase> purchaseSucceededEvent { add { Instance.purchaseSucceeded += value; } remove { Instance.purchaseSucceeded -= value; } }
	public static event Action<string> purchaseFailedEvent { add { Instance.purchaseFailed += value; } remove { Instance.purchaseFailed -= value; } }
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent { add { Instance.queryInventorySucceeded += value; } remove { Instance.queryInventorySucceeded -= value; } }
	public static event Action consumePurchaseSucceededEvent { add { Instance.consumePurchaseSucceeded += value; } remove { Instance.consumePurchaseSucceeded -= value; } }

	internal static void Purchase(string productId)
	{
		GoogleIABManager m = Instance;
		if (Billing.Charge("Google IAB", productId))
		{
			m.owned.Add(productId);
			Answer(() => { if (m.purchaseSucceeded != null) m.purchaseSucceeded(new GooglePurchase { productId = productId }); });
		}
		else Answer(() => { if (m.purchaseFailed != null) m.purchaseFailed("Purchase of " + productId + " failed: not paid"); });
	}

	internal static void Consume(string productId)
	{
		GoogleIABManager m = Instance;
		if (m.owned.Remove(productId)) Answer(() => { if (m.consumePurchaseSucceeded != null) m.consumePurchaseSucceeded(); });
		else UnityEngine.Debug.Log("Google IAB: consume of " + productId + " failed: not owned");
	}

	internal static void Query(string[] productIds)
	{
		GoogleIABManager m = Instance;
		List<GooglePurchase> purchases = m.owned.FindAll(p => Array.IndexOf(productIds, p) >= 0).ConvertAll(p => new GooglePurchase { productId = p });
		Answer(() => { if (m.queryInventorySucceeded != null) m.queryInventorySucceeded(purchases, new List<GoogleSkuInfo>()); });
	}
}

public class GooglePurchase
{
	public string productId;
}

/// <summary>A product's store listing; the scripts only pass the list on.</summary>
public class GoogleSkuInfo
{
}
