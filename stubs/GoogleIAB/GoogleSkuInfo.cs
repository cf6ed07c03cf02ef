// Stand-in for Google in-app billing's product details (Android): plain data; the stand-in inventory has none.

/// <summary>
/// One product's store details.
/// </summary>
public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public string priceCurrencyCode;
}
