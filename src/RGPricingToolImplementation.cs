/*
 * Applies prices and sale flags from the RG pricing tool to game data items. On Start it builds a
 * table that maps each item tag to its group name and a per-platform group ID. When OnLoadedItems
 * receives the pricing collection, a coroutine waits for GenericEditor to finish loading, gathers
 * the items of the priced groups and installs OverrideData on each item's properties. After that,
 * prices, currencies and sticker flags come from the pricing item with the same display name.
 * CreatePricingCsvDocument writes those items to a CSV, using the group table for its header, and
 * ApplyUiStickers shows the Hot, New and Discount stickers from an item's flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public class RGPricingToolImplementation : MonoBehaviour {
    /// <summary>
    /// Set in Awake to the latest instance; ApplyUiStickers checks it to decide whether pricing is
    /// active.
    /// </summary>
    public static RGPricingToolImplementation Ref;
    public bool editor_serializeDownloadedData;

    /// <summary>
    /// Keyed by item tag, and each value holds groupName and groupID. LoadPlateformGroupData
    /// rebuilds it, and CreatePricingCsvDocument uses it for the CSV header row.
    /// </summary>
    public Dictionary<string, SerializableSortedStrings> groupData = new Dictionary<string, SerializableSortedStrings>();
    RGPlugins.Plateform platform;
    /// <summary>
    /// Pricing collection passed to OnLoadedItems; while it is null, OverrideData leaves every
    /// value unchanged.
    /// </summary>
    RGPlugins.PricingTool.ItemCollection rgItems;
    /// <summary>
    /// Items of the priced groups, filled only once GenericEditor has loaded;
    /// CreatePricingCsvDocument iterates it.
    /// </summary>
    List<ViewableItem> effectedItems;
    List<SerializableSortedStrings> debugViewRgItems; // for debug purposes only


    void Awake() {
        Ref = this;
    }

    /// <summary>
    /// Runs after Awake, so Ref is already set when the group table is built.
    /// </summary>
    void Start() {
         LoadPlateformGroupData(RGPlugins.PluginsManager.selectedPlateform);
    }

    /// <summary>
    /// Starts from a new dictionary on each call, so calling it again for another platform replaces
    /// the table instead of failing on duplicate keys in Add. Each block picks the ID for the
    /// Static, IOS or Android platform; any other platform leaves the ID at 0.
    /// </summary>
    void LoadPlateformGroupData(RGPlugins.Plateform plateform) {
        groupData = new Dictionary<string, SerializableSortedStrings>();
      
        platform = plateform;
        // Buildings
        string itemTag = "Building";
        string groupName = "Group_Buildings";
        int groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 538;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 496;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 470;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
            "groupName", groupName,
            "groupID", groupID.ToString()
            ));
        // Complete Timer Now Cost Range
        itemTag = "Complete Timer Now Cost Range";
        groupName = "Group_CompleteTimerNow";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 551;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 552;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 553;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
            "groupID", groupID.ToString()
            ));
        // Currency
        itemTag = "Currency";
        groupName = "Group_Currency";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 539;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 497;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 495;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Decorations
        itemTag = "Decoration";
        groupName = "Group_Decorations";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 540;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 498;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 493;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Duck Calls
        itemTag = "Duck Call";
        groupName = "Group_DuckCalls";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 541;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 508;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 510;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Expansion Data
        itemTag = "Expansion";
        groupName = "Group_ExpansionData";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 542;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 509;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 511;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Items
        itemTag = "Item";
        groupName = "Group_Items";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 543;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 536;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 537;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Recipes
        itemTag = "Recipe";
        groupName = "Group_Recipes";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = -1;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 664;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 663;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Rewards Box
        itemTag = "Rewards Box";
        groupName = "Group_RewardsBoxes";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 549;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 545;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 547;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Timer Speed Ups
        itemTag = "Timer Speed Up";
        groupName = "Group_TimerSpeedUps";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 544;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 499;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 494;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
        // Vehicles
        itemTag = "Vehicle";
        groupName = "Group_Vehicles";
        groupID = 0;
        switch (platform) {
            case RGPlugins.Plateform.Static:
                groupID = 550;
                break;
            case RGPlugins.Plateform.IOS:
                groupID = 546;
                break;
            case RGPlugins.Plateform.Android:
                groupID = 548;
                break;
            default: break;
        }
        groupData.Add(itemTag, new SerializableSortedStrings(
             "groupName", groupName,
           "groupID", groupID.ToString()
            ));
    }


    void CreatePricingCsvDocument(RGPlugins.Plateform plateform) {
        StringBuilder stringBuilder = new StringBuilder();
        SerializableSortedStrings exportFormatProperties = new SerializableSortedStrings(
            "Tag", "@ID (integer - this is used by the custom editor)",
            "Display Name", "FIRST COLUMN - Gameplay Display Name (string)",
            "Currency1", "Currency type for currency icon on Buy buttons (BRONZE HARD SILVER)",
            "Currency2", "Currency type for currency icon on Cost/Currency Given",
            "Price1", "First column price amount (float)",
            "Price2", "Second column price amount (float)",
            "Order", "Pricing order (integer)",
            "IsOnSale", "On Sale checkbox (Yes/True - could be any case and still be recognized)",
            "IsNewItem", "Is New checkbox (Yes/True - could be any case and still be recognized)",
            "IsDiscounted", "Is On Discount checkbox (Yes/True - could be any case and still be recognized)",
            "IsHotSelling", "Is Hot Selling checkbox (Yes/True - could be any case and still be recognized)"
            );
        foreach (KeyValuePair<string, SerializableSortedStrings> property in groupData)
            stringBuilder.Append(property.Key).Append("=@").Append(property.Value.GetValue("groupID", false)).Append(',');
        stringBuilder.AppendLine();
        foreach (ViewableItem item in effectedItems) {
            foreach (string key in exportFormatProperties.Keys()) {
                string value = item[key];
                // A value containing a comma is quoted, with any quotes inside doubled, as CSV
                // requires: Big, "Red" Barn becomes "Big, ""Red"" Barn". Because of the else
                // chain, such a value skips the price and order adjustments below.
                if (value.Contains(',')) {
                    if (value.Contains('\"'))
                        value = value.Replace("\"", "\"\"");
                    value = "\"" + value + "\"";
                }
                else if (key == "Price1" || key == "Price2") {
                    // Prices always carry a decimal point, so "5" is written as "5.0".
                    if (!value.Contains('.'))
                        value += ".0";
                }
                else if (key == "Order") {
                    // Order is cut to its integer part without rounding: "3.0" and "3.7" both
                    // become "3".
                    if (value.Contains('.'))
                        value = value.Substring(0, value.IndexOf('.'));
                }
                stringBuilder.Append(value).Append(',');
            }
            stringBuilder.AppendLine();
        }
        using (StreamWriter streamWriter = File.CreateText(GenericDataLoader.dataDirectory + plateform + "/Data.csv"))
            streamWriter.Write(stringBuilder.ToString());
    }
    /// <summary>
    /// Stores the collection, then defers the override setup until game data exists, since the
    /// groups read by GetEffectedItems come from GenericEditor.
    /// </summary>
    public void OnLoadedItems(RGPlugins.PricingTool.ItemCollection RgItems) {
        Debug.Log("On Loaded RG Pricing items");
        rgItems = RgItems;
        StartCoroutine(WaitForGameDataLoad());
    }
    IEnumerator WaitForGameDataLoad()
    {
        // Polls once per frame until GenericEditor reports that it has loaded.
        while (!GenericEditor.loaded)
        {
            yield return null;
        }
        effectedItems = GetEffectedItems();
        debugViewRgItems = new List<SerializableSortedStrings>(effectedItems.Count);
        // Each item's properties get OverrideData as their override hook, which receives the key,
        // the stored value and all of the item's properties.
        foreach (ViewableItem item in effectedItems)
            item.Properties.overrideGetValue = OverrideData;
        Debug.Log("Tool data loaded, applying override functions for effected RG pricing items, Count = " + effectedItems.Count);
    }
    /// <summary>
    /// Returns true only when the returned value differs from the stored one as a string. If the
    /// stored price is "5" and the pricing item's Price1 also gives "5", the result is false with
    /// newValue "5". newValue starts as the stored value, so every false return leaves it
    /// unchanged.
    /// </summary>
    bool OverrideData(string key, string currentValue, SerializableSortedStrings allProperties, out string newValue) {
        newValue = currentValue;
        if (rgItems == null)
            return false;
        // Pricing items are matched by the game item's Display Name, so an item whose display name
        // differs from the pricing tool's gets no pricing.
        RGPlugins.PricingTool.Item item = rgItems.GetItem(allProperties.GetValue("Display Name", false));
        if (item == null) {
            // Clears the hook on this item's properties, so later reads of this item no longer
            // reach OverrideData.
            allProperties.overrideGetValue = null;
            // The error is suppressed only when a CheatsUI instance exists and its
            // disableNonVitalErrorLogs setting is on.
            if (!CheatsUI.m || !CheatsUI.m.settings.disableNonVitalErrorLogs)
                Debug.LogError("Item could not be found in RG Item Collection, pricing cannot be used. Perhaps the display name has changed?\n" + allProperties.ToString(false));
            // An unmatched item is still reported as on sale: "True" is returned for either sale
            // key.
            if (key == "OnSale" || key == "IsOnSale") {
                newValue = true.ToString();
                return true;
            }
            return false;
        }
        // The generic mapping runs first; the tag-specific cases below overwrite it for keys whose
        // meaning depends on the kind of item.
        newValue = GetGenericValueOverride(item, key, currentValue);
        switch (allProperties.GetValue("Tag", false)) {
            case "Currency":
                switch (key) {
                    case "Amount Given":
                        // A currency item gives one amount: Price1 is used for hard currency and
                        // Price2 for every other currency type.
                        if (allProperties.GetValue("Type of Currency Given", false) == "Hard Currency")
                            newValue = item.Price1.ToString();
                        else
                            newValue = item.Price2.ToString();
                        break;
                }
                break;
            case "Complete Timer Now Cost Range":
                switch (key) {
                    case "Cost":
                        // The currency is read from the display name, and a price of -1 or lower
                        // counts as unset. When neither branch applies, newValue keeps the generic
                        // result, which for Cost is the stored value.
                        if (allProperties.GetValue("Display Name", false).Contains("Hard Currency") && item.Price1 > -1)
                            newValue = item.Price1.ToString();
                        else if (allProperties.GetValue("Display Name", false).Contains("Soft Currency") && item.Price2 > -1)
                            newValue = item.Price2.ToString();
                        else
                            Debug.LogWarning("Could not determine which currency type to use for " + allProperties);
                        break;
                }
                break;
            case "Vehicle":
                switch (key) {
                    // Vehicles also map the refuel cost keys, which the generic mapping doesn't
                    // handle.
                    case "Refuel Hard Currency Cost":
                    case "HardCurrency":
                    case "Hard Currency Cost":
                    case "Price1":
                        newValue = item.Price1.ToString();
                        break;
                    case "Refuel Soft Currency Cost":
                    case "SoftCurrency":
                    case "Soft Currency Cost":
                    case "Price2":
                        newValue = item.Price2.ToString();
                        break;
                }
                break;
        }
        return currentValue != newValue;
    }

    /// <summary>
    /// Maps each pricing-related key, including alternative names for the same field, to the
    /// matching pricing item value. Any other key returns the stored value unchanged. Booleans come
    /// out as "True" or "False".
    /// </summary>
    string GetGenericValueOverride(RGPlugins.PricingTool.Item item, string key, string currentValue) {
        switch (key) {
            case "OnSale":
            case "IsOnSale":
                return item.IsOnSale.ToString();
            case "Currency1":
                return item.Currency1.ToString();
            case "Currency2":
                return item.Currency2.ToString();
            case "HardCurrency":
            case "Hard Currency Cost":
            case "Price1":
                return item.Price1.ToString();
            case "SoftCurrency":
            case "Soft Currency Cost":
            case "Price2":
                return item.Price2.ToString();
            case "Order":
                return item.Order.ToString();
            case "IsDiscounted":
            case "IsOnDiscount":
                return item.IsOnDiscount.ToString();
            case "DiscountValue":
            case "Discount":
                return item.Discount.ToString();
            case "HotSelling":
            case "IsHotSelling":
                return item.IsHotSelling.ToString();
            case "NewItem":
            case "IsNewItem":
                return item.IsNewItem.ToString();
        }
        return currentValue;
    }

    /// <summary>
    /// Collects the items of ten groups into one list. The timer-cost items come from one sub-group
    /// per entry of Group_CompleteTimerNowCosts; the entries of that group are not added
    /// themselves. Only those sub-groups are checked for null, while the other group lookups are
    /// passed straight to AddRange.
    /// </summary>
    public List<ViewableItem> GetEffectedItems() {
        List<ViewableItem> effectedItems = new List<ViewableItem>();
        List<ViewableItem> groupItems = GenericEditor.GetGroup("Group_Buildings");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_CompleteTimerNowCosts");
        foreach (ViewableItem item in groupItems) {
            // The sub-group name ends with the entry's ID; an entry with ID 7 reads
            // Group_CompleteTimerNowCostRange_7.
            List<ViewableItem> subGroupItems = GenericEditor.GetGroup("Group_CompleteTimerNowCostRange_" + item.ID);
            if (subGroupItems != null)
                effectedItems.AddRange(subGroupItems);
        }
        groupItems = GenericEditor.GetGroup("Group_Currency");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_Decorations");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_DuckCalls");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_ExpansionData");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_Items");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_Recipes");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_RewardsBoxes");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_TimerSpeedUps");
        effectedItems.AddRange(groupItems);
        groupItems = GenericEditor.GetGroup("Group_Vehicles");
        effectedItems.AddRange(groupItems);
        return effectedItems;
    }
    /// <summary>
    /// Orders two items by Display Name with string.Compare, which uses culture-sensitive
    /// comparison and sorts a null name first.
    /// </summary>
    int CompareDisplayName(ViewableItem x, ViewableItem y) {
        return string.Compare(x["Display Name"], y["Display Name"]);
    }


    /// <summary>
    /// Does nothing without a sticker root. When the Plugins manager is missing, RG pricing is
    /// turned off, or no RGPricingToolImplementation has run Awake, the whole root is hidden.
    /// Otherwise each sticker child is shown or hidden according to the item's flags.
    /// </summary>
    public static void ApplyUiStickers(SerializableSortedStrings item, Transform uiStickerRoot) {
        if (uiStickerRoot == null)
            return;
        if (!Plugins.m || !Plugins.m.useRGpricing || !Ref) {
            uiStickerRoot.SetActive(false);
            return;
        }
        bool isHotSelling = item["IsHotSelling"].Bool();
        bool isNew = item["IsNewItem"].Bool();
        bool isOnDiscount = item["IsOnDiscount"].Bool();
        string discountValue = item["DiscountValue"];
        uiStickerRoot.FindRecursive("Sticker-Hot").SetActive(isHotSelling);
        uiStickerRoot.FindRecursive("Sticker-New").SetActive(isNew);
        Transform t = uiStickerRoot.FindRecursive("Sticker-Discount");
        if (isOnDiscount) {
            t.SetActive(true);
            // An item on discount with no discount value still shows the sticker, labelled
            // "Discounted".
            if (string.IsNullOrEmpty(discountValue))
                discountValue = "Discounted";
            Transform discountTextTransform = t.FindRecursive("Discount Value");
            discountTextTransform.SetActive(true);
            discountTextTransform.SetText(discountValue);
        }
        else
            t.SetActive(false);
    }
}
