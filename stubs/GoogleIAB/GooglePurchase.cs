// Stand-in for Google in-app billing's purchase record (Android): plain data, made only by a test.

/// <summary>
/// One purchase as billing reports it.
/// </summary>
public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string purchaseToken;
	public string developerPayload;
	public string originalJson;
	public long purchaseTime;
	public int purchaseState;
}
