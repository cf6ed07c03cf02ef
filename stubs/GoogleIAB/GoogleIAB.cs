// Stand-in for Google in-app billing (Android): answers unpaid; no purchase ever succeeds.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The billing calls. Each answers at once through the events of GoogleIABManager: billing is
/// supported, the inventory holds nothing, a purchase fails and a consume finds nothing owned.
/// </summary>
public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init: billing supported, nothing can be bought on this machine");
		if (GoogleIABManager.billingSupportedEvent != null)
			GoogleIABManager.billingSupportedEvent();
	}

	/// <summary>
	/// Succeeds with no purchases and no product details.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory: " + skus.Length + " products asked, no purchases");
		if (GoogleIABManager.queryInventorySucceededEvent != null)
			GoogleIABManager.queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct: " + sku + " not bought");
		if (GoogleIABManager.purchaseFailedEvent != null)
			GoogleIABManager.purchaseFailedEvent("Item unavailable: " + sku + " (no billing on this machine)");
	}

	/// <summary>
	/// Nothing is ever owned, so there is nothing to consume.
	/// </summary>
	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB.consumeProduct: " + sku + " is not owned");
		if (GoogleIABManager.consumePurchaseFailedEvent != null)
			GoogleIABManager.consumePurchaseFailedEvent("Item not owned: " + sku);
	}
}
