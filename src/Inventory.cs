using System;
using UnityEngine;

/// <summary>
/// Counts the items the player owns, kept in Client under "Inventory_&lt;id&gt;". Buildings and
/// decorations also have a redeemable count ("InventoryRedeemable_&lt;id&gt;": copies that may be
/// placed again at no cost) and a stored count ("InventoryStored_&lt;id&gt;": copies put away into
/// storage). No count goes below 0. The change callbacks get the item ID and its new count.
/// </summary>
public static class Inventory
{
	public static Action<string, int> OnItemQuantityChanged;
	public static Action<string, int> OnItemRedeemQuantityChanged;

	const string QuantityKey = "Inventory_";
	const string RedeemableKey = "InventoryRedeemable_";
	const string StoredKey = "InventoryStored_";

	public static int GetItemQuantity(string id)
	{
		return Client.GetInt(QuantityKey + id);
	}

	public static void SetItemQuantity(string id, int quantity)
	{
		quantity = Mathf.Max(0, quantity);
		Client.SetInt(QuantityKey + id, quantity);
		if (OnItemQuantityChanged != null)
			OnItemQuantityChanged(id, quantity);
	}

	public static void IncrementItemQuantity(string id, int amount)
	{
		SetItemQuantity(id, GetItemQuantity(id) + amount);
	}

	public static int GetItemRedeemableQuantity(string id)
	{
		return Client.GetInt(RedeemableKey + id);
	}

	public static void IncrementItemRedeemableQuantity(string id, int amount)
	{
		int quantity = Mathf.Max(0, GetItemRedeemableQuantity(id) + amount);
		Client.SetInt(RedeemableKey + id, quantity);
		if (OnItemRedeemQuantityChanged != null)
			OnItemRedeemQuantityChanged(id, quantity);
	}

	public static void IncrementItemStoredQuantity(string id, int amount)
	{
		Client.SetInt(StoredKey + id, Mathf.Max(0, Client.GetInt(StoredKey + id) + amount));
	}
}
