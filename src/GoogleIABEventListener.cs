/*
 * Bridges Google Play billing events to the purchase callbacks on Plugins.m. When billing is
 * supported, the IDs in Plugins.m.IAP_IDs are recorded and an inventory query is sent. A
 * successful query sorts already-owned products into static lists and caches sku prices for
 * GetIAPCost. A purchase of a recorded product is consumed at once, and only a successful consume
 * reaches Plugins.m.iapVerify. Failures of either step go to callBackPurchaseFailed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
    private static GoogleIABEventListener refptr;
	public static bool AndriodBillingSupported=false;
	/// <summary>
	/// Product IDs that purchaseSucceededEvent consumes immediately; showIABlist fills it.
	/// </summary>
	private List<string> AndroidPurchaseIDSList = new List<string>();
	public static 	string TestComsumeProductID = null;
	public static bool TestComsumeBeforePurchase = false;
	/// <summary>
	/// Owned products not in NonConsumablesIDList; each entry is removed once its consume succeeds.
	/// </summary>
	public static List<string> IdsWeNeedToComsumeOnMainMenu = new List<string>();
	/// <summary>
	/// Sku details are appended on each successful inventory query, and GetIAPCost reads the first
	/// match.
	/// </summary>
	public static List<GoogleSkuInfo> Myskus = new List<GoogleSkuInfo>();
	public static List<string> IDThatWehavePurchasedButMightNotHaveLocaly = new List<string>();
	
    private List<string> NonConsumablesIDList = new List<string>();
	public static GoogleIABEventListener m;
	public bool iapReady;
    /// <summary>
    /// Lazily finds an active listener in the scene and caches it; returns null if none exists.
    /// </summary>
    public static GoogleIABEventListener RefPtr
    {
        get
        {
            if (refptr == null)
                refptr = FindObjectOfType(typeof(GoogleIABEventListener)) as GoogleIABEventListener;
            return refptr;
        }
    }

	/// <summary>
	/// Linear search of Myskus. Returns the price string of the first sku with that product ID, or
	/// an empty string when the ID is unknown or no query has succeeded yet.
	/// </summary>
	public string GetIAPCost (string id)
	{
		foreach (GoogleSkuInfo g in Myskus) {
			if (g.productId == id)
				return g.price;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Appends every ID in Plugins.m.IAP_IDs without checking for existing entries, so calling it
	/// twice lists each ID twice.
	/// </summary>
	public void showIABlist()
	{
			int numIAP = Plugins.m.IAP_IDs.Length;
			Debug.Log ("showIABlist(), numIAP="+numIAP);
			for (int i=0; i<numIAP; i++)
			{
			AndroidPurchaseIDSList.Add (Plugins.m.IAP_IDs[i]);
				Debug.Log ("  ...purchaseList item [i]="+Plugins.m.IAP_IDs[i]);
			}				
	}
	void Awake()
	{
		m = this;
	}
    /// <summary>
    /// OnDisable detaches exactly this set of handlers, so a disabled listener receives no static
    /// billing events.
    /// </summary>
    void OnEnable()
    {
        // Listen to all events for illustration purposes
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }
    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// The IDs are recorded first so that purchaseSucceededEvent can recognise them. The inventory
    /// query then runs asynchronously and answers through queryInventorySucceededEvent or
    /// queryInventoryFailedEvent.
    /// </summary>
    void billingSupportedEvent()
    {
        Debug.Log("PPPPPPPPPPPPP billingSupportedEvent(), purchaseList count="+AndroidPurchaseIDSList.Count);
		Debug.Log("............. so doing queery inventory next (after showing list of products) ...");	
		showIABlist();
		Debug.Log ("  .....GoogleIAB.queryInventory()  num="+Plugins.m.IAP_IDs.Length+"  waiting for callback...");	
		GoogleIAB.queryInventory(Plugins.m.IAP_IDs );
		AndriodBillingSupported=true;
    }

    void billingNotSupportedEvent(string error)
    {
        Debug.Log("PPPPPPPPPPPPP !!!!!! billingNotSupportedEvent !!!!!!: " + error);
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log("PPPPPPPPPPPPP queryInventorySucceededEvent() IAB purchases (in progress or active) count is " + purchases.Count);
        Debug.Log("....num skus " + skus.Count);
		
		foreach( GooglePurchase g in purchases )
		{
			if( NonConsumablesIDList.Contains( g.productId ) )
			{
				IDThatWehavePurchasedButMightNotHaveLocaly.Add(g.productId);
			} else {
				IdsWeNeedToComsumeOnMainMenu.Add( g.productId );
			}
		
		}
        // Find prices of all (non purchased) items
		iapReady=true;
		// Plugins is notified before the sku loop below runs, so GetIAPCost still returns empty
		// for these skus during that callback.
		Plugins.m.callbackGotProductsOK ();
        foreach (GoogleSkuInfo g in skus)
        {
            Debug.Log("   received sku = " + g.productId);
            Myskus.Add(g);
        }
       
        Debug.Log("PPPPPPPPPPPPP  queryInventorySucceededEvent, iapReady = TRUE !!!!  ");
    }
    void queryInventoryFailedEvent(string error)
    {
        Debug.Log("PPPPPPPPPPPPP  !!!!!!!!!!!!!  IAB queryInventoryFailedEvent: " + error);
    }
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log(" PPPPPPPPPPPPPPPPPP  purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log(Time.realtimeSinceStartup +"\t   PPPPPPPPPPPPPPPPPP  purchaseSucceededEvent: " + purchase );
		// Only products listed by showIABlist are consumed; the reward path continues in
		// consumePurchaseSucceededEvent, and other purchases are only logged.
		if( AndroidPurchaseIDSList.Contains( purchase.productId ) )
		{
			GoogleIAB.consumeProduct( purchase.productId );
            return;
        }
    }
    void purchaseFailedEvent(string error)
    {
        Debug.Log("PPPPPPPPPPPPP purchaseFailedEvent: " + error);
 		// The error text is matched case-insensitively. An already-owned product is consumed
 		// instead of being reported as a failure, using the ID held in Plugins.m.WillBrought. That
 		// ID is then cleared so it is consumed only once.
 		if( error.ToLower().Contains("already owned") || error.ToLower().Contains("already been purchased") ) {
			if (Plugins.m.WillBrought != null)
			{
				Debug.Log ("purchaseFailedEvent consumeProduct " + Plugins.m.WillBrought);
				GoogleIAB.consumeProduct( Plugins.m.WillBrought );
				Plugins.m.WillBrought = null;
			}
			return;
		}
        Plugins.m.callBackPurchaseFailed(error);

    }
    void consumePurchaseSucceededEvent(GooglePurchase purchase)	
    {
        Debug.Log("   **PPPPPPPPPPPPPPPPPP   consumePurchaseSucceededEvent: " + purchase );		
		
        // List.Remove drops only the first occurrence, whether the consume followed a fresh
        // purchase or an inventory-time find.
        if( IdsWeNeedToComsumeOnMainMenu.Contains( purchase.productId ) ) {
            Debug.Log("removing from pending list...");
			IdsWeNeedToComsumeOnMainMenu.Remove( purchase.productId );
        }
	
		// Verification starts only after consumption succeeds, so a failed consume never reaches
		// iapVerify.
		Plugins.m.iapVerify (purchase);
		
    }
    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
		// Consume failures use the purchase-failure path, with a prefix that tells them apart.
		Plugins.m.callBackPurchaseFailed ("consume Fail:"+error);
    }
}
