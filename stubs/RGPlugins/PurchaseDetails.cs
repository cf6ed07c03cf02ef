// Stand-in for the studio's receipt verification data: the purchase fields sent for checking (plain data).

namespace RGPlugins.IAPVerification
{
	public class PurchaseDetails
	{
		public string orderId;
		public string purchaseTime;
		public string developerPayload;
		public string purchaseState;
	}
}
