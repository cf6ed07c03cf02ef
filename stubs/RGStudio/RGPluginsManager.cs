// Stand-in for the studio's receipt verification: no receipt is ever authentic.
using UnityEngine;
using RGPlugins.IAPVerification;

public static class RGPluginsManager
{
	public static bool IsReceiptAuthentic(string productId, string purchaseToken, PurchaseDetails details, int timeOut)
	{
		Debug.Log("RGPluginsManager.IsReceiptAuthentic: " + productId + " order " + details.orderId + " not authentic (no verification server)");
		return false;
	}
}
