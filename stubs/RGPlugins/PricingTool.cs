// Stand-in for the studio's pricing tool items: plain data; the stand-in server sends an empty collection.
using System.Collections.Generic;

namespace RGPlugins.PricingTool
{
	/// <summary>
	/// One item's prices and store flags; a price of -1 is unset.
	/// </summary>
	public class Item
	{
		public int Price1 = -1;
		public int Price2 = -1;
		public int Currency1;
		public int Currency2;
		public int Order;
		public bool IsOnSale;
		public bool IsOnDiscount;
		public int Discount;
		public bool IsHotSelling;
		public bool IsNewItem;
	}

	/// <summary>
	/// The pricing tool's items by name.
	/// </summary>
	public class ItemCollection
	{
		public Dictionary<string, Item> items = new Dictionary<string, Item>();

		/// <summary>
		/// Null when no item has that name.
		/// </summary>
		public Item GetItem(string name)
		{
			Item item;
			items.TryGetValue(name, out item);
			return item;
		}
	}
}
