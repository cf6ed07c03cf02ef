/*
 * Reports Google Play in-app purchases to AppsFlyer. Initialize creates a GameObject carrying this
 * component, sets up the AppsFlyer SDK and tracks the app launch. The component's Start then
 * subscribes two static handlers to GoogleIABManager events. The inventory handler caches SKU
 * details in a static list. The purchase handler looks up the bought product in that list and
 * sends its currency code, plus a numeric price string, with an event named after the product. A
 * purchase that arrives before any inventory query has succeeded is only logged, because no price
 * is known for it yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class RGAppsFlyerManager : MonoBehaviour {

    public static List<GoogleSkuInfo> itemsInfo = null;

    void Start() {
        RegisterActions();
        // Keeps this object, and with it the event subscriptions made just before, alive across
        // scene loads.
        DontDestroyOnLoad(this);
    }
    public static void Initialize() {
        GameObject go = new GameObject("RGAppsFlyerManager");
        go.AddComponent<RGAppsFlyerManager>();
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.setCollectIMEI(false);
        AppsFlyer.setCollectAndroidID(false);
        AppsFlyer.trackAppLaunch();
        PrintLog("Appsflyer initialisation ends");
    }
    #region GoogleIAB Actions
    void RegisterActions() {
        PrintLog("Register Actions");
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
    }
    public static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo) {
        // Each successful query replaces the cached list rather than merging into it.
        itemsInfo = skuInfo;
        PrintLog("SKUInfo Count: " + skuInfo.Count);
    }

    public static void PurchaseSucceeded(GooglePurchase purchase) {


        try {
            PrintLog("Purchase Successfull, " + purchase.productId + ", " + purchase.originalJson);

            if (itemsInfo != null && itemsInfo.Count > 0) {
                GoogleSkuInfo purchasedItemInfo = itemsInfo.Find(x => x.productId == purchase.productId);
                if (purchasedItemInfo != null) {
                    PrintLog("ItemSKU: " + purchasedItemInfo.ToString());
                    PrintLog("productId :" + purchasedItemInfo.productId + ", price : " + purchasedItemInfo.price + ", currency code: " + purchasedItemInfo.priceCurrencyCode);
                    // Splitting on every run of characters other than digits and dots, then
                    // dropping empty and lone-dot pieces, leaves only the numeric fragments. For
                    // "$1,234.56" the pieces are "", "1" and "234.56", and the loop joins them
                    // into "1234.56".
                    IEnumerable<string> priceText = Regex.Split(purchasedItemInfo.price, @"[^0-9\.]+").Where(c => c != "." && c.Trim() != string.Empty);
                    string priceValue = string.Empty;
                    foreach (var value in priceText) {
                        priceValue += value;
                        PrintLog("Inside Loop " + value);
                    }
                    AppsFlyer.setCurrencyCode(purchasedItemInfo.priceCurrencyCode);
                    AppsFlyer.trackEvent(purchase.productId, priceValue);
                }
                else {
                    PrintLog("No Item found with name: " + purchase.productId + ", in itemsInfo List");
                }
            }
            else {
                PrintLog("ItemsInfo is Null or Empty");
            }
        }
        catch (System.Exception ex) {
            Debug.LogError("RGAppsFlyerManager->> Error in Converting price");
            Debug.LogException(ex);
        }
    }


    static void PrintLog(string message) {
        Debug.Log("RGAppsFlyerManager->> " + message);
    }
    #endregion
}
