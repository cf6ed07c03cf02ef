/*
 * Tracks how many of each required item the player has put toward unlocking an entry named by id,
 * and keeps each count in a Client integer keyed by id and item. GetUnlockData reads the unlock
 * requirement group for an id and builds one row per required item, holding its total, used, left
 * and available counts. SortUnlockData gives a comparison for ordering those rows.
 * UseItemTowardsUnlock takes items out of the Inventory and adds them to the stored count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UnlockItemHelper
{
    public static List<SerializableSortedStrings> GetUnlockData( string id ) {
        List<ViewableItem> unlockItemsGroup = GenericEditor.GetGroup("Group_UnlockItems_" + id);

        // Returns null rather than an empty list when the group is missing or empty, so callers
        // must check for null.
        if(unlockItemsGroup == null || unlockItemsGroup.Count <= 0) {
            return null;
        }

        List<SerializableSortedStrings> unlockData = new List<SerializableSortedStrings>();

        foreach( ViewableItem item in unlockItemsGroup ) {
            int usedCount = GetUsedTowardsUnlockCount( id, item["Pointer"] );
            int targetCount = item["Amount"].Int();
            // Left never goes below zero, e.g. Amount 5 with 7 used gives Left 0 rather than -2.
            SerializableSortedStrings newData = new SerializableSortedStrings( new string[] { "ID", item["Pointer"], "Total", targetCount.ToString(), "Used", usedCount.ToString(), "Left", Mathf.Clamp( targetCount - usedCount, 0, int.MaxValue ).ToString() } );
            // Available adds the items already used to the current inventory and caps the sum at
            // 99; e.g. 3 held and 2 used gives 5.
            newData.Add( "Available", Mathf.Min( Inventory.GetItemQuantity( item["Pointer"] ) + newData["Used"].Int(), 99 ).ToString() );
            unlockData.Add( newData );
        }

        return unlockData;
    }

    // Returns a comparison function that can be passed into a list sort.
    public static Comparison<SerializableSortedStrings> SortUnlockData() {
        // Rows that still need items sort before finished rows. Among rows that still need items,
        // those the current inventory can cover come first, then those with some items held, then
        // those with none. Ties are settled by display name.
        return delegate( SerializableSortedStrings x, SerializableSortedStrings y ) {
            ViewableItem itemA = GenericEditor.GetItem( x["ID"] );
            ViewableItem itemB = GenericEditor.GetItem( y["ID"] );

            int amountA = x["Left"].Int();
            int amountB = y["Left"].Int();

            if(amountA == 0 && amountB == 0) {
                // 6. Sort Alphabetically
                return String.Compare( itemA["Display Name"], itemB["Display Name"] );
            } else if(amountA != 0 && amountB == 0) {
                // 5. Component Unused First
                return -1;
            } else if(amountA == 0 && amountB != 0) {
                // 4. Component Used Second
                return 1;
            }

            int itemsA = Inventory.GetItemQuantity( x["ID"] );
            int itemsB = Inventory.GetItemQuantity( y["ID"] );

            if(amountA <= itemsA && amountB <= itemsB) {
                // 1.1, 2.1, 3.1, 4.1
                return String.Compare( itemA["Display Name"], itemB["Display Name"] );
            } else if(amountA <= itemsA && amountB > itemsB) {
                // 1.2, 2.2, 3.2, 4.2
                return -1;
            } else if(amountA > itemsA && amountB <= itemsB) {
                // 1.3, 2.3, 3.3, 4.3
                return 1;
            } else {
                if(itemsA <= 0 && itemsB <= 0) {
                    // 4.4.1
                    return String.Compare( itemA["Display Name"], itemB["Display Name"] );
                } else if(itemsA <= 0) {
                    // 4.4.2
                    return 1;
                } else if(itemsB <= 0) {
                    // 4.4.3
                    return -1;
                } else {
                    // 4.4.4. Sorted Alphabetically
                    return String.Compare( itemA["Display Name"], itemB["Display Name"] );
                }
            }
        };
    }

    public static bool UseItemTowardsUnlock( string id, string itemToUse, int count ) {
        int amount = Inventory.GetItemQuantity( itemToUse );

        if(amount < count) {
            return false;
        }

        // The stored count is raised only after the quantity check passes and the inventory has
        // been reduced by the same amount.
        Inventory.IncrementItemQuantity( itemToUse, -count );
        int used = GetUsedTowardsUnlockCount( id, itemToUse );
        SetUsedTowardsUnlockCount( id, itemToUse, used + count );

        return true;
    }

    public static int GetUsedTowardsUnlockCount( string id, string itemToUse ) {
        // Keys follow "<id>_UnlockCount_<item>", and Debug_ResetUnlockCount depends on this prefix
        // to clear every count for an id.
        return Client.GetInt( id + "_UnlockCount_" + itemToUse );
    }

    public static void SetUsedTowardsUnlockCount( string id, string itemToUse, int count ) {
        Client.SetInt( id + "_UnlockCount_" + itemToUse, count );
    }

    public static void Debug_ResetUnlockCount( string id ) {
        Client.Ref.RemoveAllWithPrefix( id + "_UnlockCount_" );
    }
}
