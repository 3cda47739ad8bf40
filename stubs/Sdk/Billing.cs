// Shared by the billing stand-ins (Google IAB, Amazon IAP, China Mobile): the store account behind them.
// Nothing is paid, so every purchase is refused; only a test's own call to PayFor pays for one purchase.
using System.Collections.Generic;
using UnityEngine;

public static class Billing
{
	static readonly List<string> paid = new List<string>();

	/// <summary>Test only: the next purchase of this product is paid.</summary>
	public static void PayFor(string productId) { paid.Add(productId); }

	/// <summary>Charges a purchase: true only when a test paid for it.</summary>
	public static bool Charge(string store, string productId)
	{
		bool ok = paid.Remove(productId);
		Debug.Log(store + ": purchase of " + productId + (ok ? " paid" : " refused, not paid"));
		return ok;
	}
}
