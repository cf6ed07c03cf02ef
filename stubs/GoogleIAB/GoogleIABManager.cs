// Stand-in for Google in-app billing's event hub (Android): the stand-in raises only the unpaid answers.
using System;
using System.Collections.Generic;

/// <summary>
/// The billing events. GoogleIAB raises the supported, inventory and failed ones; the success
/// events are raised only by whoever invokes these fields directly (a test).
/// </summary>
public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}
