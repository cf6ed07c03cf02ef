/*
 * Drives the purchase menu for a single land expansion tile. It opens in one of three states: a
 * "cannot buy" panel, a hand-off to PurchaseConfirmMenu for a tile not yet bought, or a
 * construction view with a timer bar and speed-up and complete-now buttons. The target tile is
 * kept in the expansion field, and every callback reads it from there, so
 * OpenMenu(ExpansionScript, bool) must run before any button does anything. Each path that changes
 * the finish time writes its ticks to Client under "Expansion_{uniqueId}_FinishTime" and then
 * calls MainControlScript.Save. While a child menu is up, escape-key closing is switched off, and
 * it is restored later through InvokeGPC with a zero delay.
 */
using UnityEngine;
using MiniJSON; 
using GooglePlayGames.BasicApi;

public class ExpansionMenuScript : MenuScript {

	Transform uiValidPurchase = null;
	Transform uiInvalidPurchase  = null;

	ExpansionScript expansion = null;
	
    Transform completeNowBtn;

    void Awake()
    {
        uiInvalidPurchase = transform.FindRecursive("uiInvalidPurchase");
        uiValidPurchase = transform.FindRecursive("uiValidPurchase");
        completeNowBtn = transform.FindRecursive("ButtonCompleteNow");
    }
	// Use this for initialization
	override protected void Start () {
		base.Start();
	}
	
	public void OpenMenu(ExpansionScript Expansion, bool validPurchase)
    {
        // If any other root in MenuRootsToCheck is already active, this menu hides its own root
        // and returns before storing the tile, so it never opens over another active menu from
        // that list.
        foreach (GameObject menuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if (menuRoot != this.menuRoot && menuRoot.activeInHierarchy)
            {
                this.menuRoot.SetActive(false);
                return;
            }
        } 

        expansion = Expansion;

        // Both panels are hidden before opening so that only the branch below decides which one,
        // if either, is shown.
        uiInvalidPurchase.SetActive(false);
        uiValidPurchase.SetActive(false); 

		OpenMenu ();
		
		if(validPurchase) 
        {
            // A null finish time means the tile has not been bought yet; in that case neither
            // panel is turned on here, and the confirm menu handles the purchase.
            if (expansion.constructionFinishTime == null)
            {
                ShowPurchaseUI();
            }
            else
            {
                uiValidPurchase.SetActive(true);
                ShowUnderConstructionUI();
            }
        }
        else
        {
            uiInvalidPurchase.SetActive(true);
        }
            
	}

	public override void CloseButton () {
		base.CloseButton ();
        // The guard matters because Update calls this when the tile reference is gone; otherwise
        // the highlight effect spawned by SelectExpansion is destroyed at once.
        if (expansion != null)
        {
            expansion.CleanUpFX(expansion.HighlightFX, 0);
        }
	}

	private void ShowPurchaseUI() {

        // Escape closing is turned off so the key goes to the confirmation menu instead of also
        // closing this menu underneath it.
        closeOnGetEscapeKeyUp = false;

		PurchaseConfirmMenu.Ref.OpenMenu (expansion.data.Properties, 
			 new System.Action<bool>( (bool purchased) => {
			
                //delay this so that the click is not passed beyond (destroyed scale bar can't receive clicks....so it triggers onpress on the object behind and then reopens a new menu...
                this.InvokeGPC(0,()=> { closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault; } );

				CloseButton();

                if (purchased)
                {
					// On purchase the item quantity is set to 0 and the finish time becomes now
					// plus "Minutes to Complete"; for example, 90 minutes gives a finish 1.5 hours
					// after InternetChecker.dateTimeNow, stored as ticks that
					// LoadConstructionFinishTime parses back.
					Inventory.SetItemQuantity (expansion.data.ID, 0);
                    expansion.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow + GameUtil.TimeSpanFromMinutes(expansion.data["Minutes to Complete"].Float()));
					Client.SetString(string.Format("Expansion_{0}_{1}",expansion.dec.uniqueId, "FinishTime"), expansion.constructionFinishTime.time.Ticks.ToString());
					MainControlScript.Save ();
                }
                
            }),
			1
		);

	}
	
	private void ShowUnderConstructionUI()
    {
        Transform trans = this.transform;

        var timerBar = trans.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
		// The bar receives the finish time and the full duration in seconds, so 90 minutes is
		// passed as 5400.
		timerBar.SetupTimer (expansion.constructionFinishTime, GameUtil.TimeSpanFromMinutes(expansion.data["Minutes to Complete"].Float()).TotalSeconds);
        
		
        var speedUpBtn = trans.FindRecursive("ButtonSpeedUp").GetComponent<ObmeliaBtn>();

        speedUpBtn.OnClickCallback = (btn => {
			
            closeOnGetEscapeKeyUp = false;

			//Timer SpeedUp
			TimerSpeedUpMenu.Ref.OpenMenu(expansion.constructionFinishTime, (minutes)=>{ 
				// After a speed-up is applied, the tile's current constructionFinishTime is
				// written again under the same key and saved, so the persisted value follows
				// whatever the field holds.
				Plugins.m.LogMetricGPC2("Speed_Up", "Expansion Clearing",  expansion.data["Display Name"], (string)TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"], null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
				Client.SetString(string.Format("Expansion_{0}_{1}",expansion.dec.uniqueId, "FinishTime"), expansion.constructionFinishTime.time.Ticks.ToString());
				MainControlScript.Save ();
			}, () => { 
                
                //delay this so that the click is not passed beyond (destroyed scale bar can't receive clicks....so it triggers onpress on the object behind and then reopens a new menu...
                this.InvokeGPC(0,()=> { closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault; } );
			});
		});

        var completeNowBtn = trans.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
        
        // The complete-now button is priced in hard currency from the remaining time until the
        // finish time.
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton( completeNowBtn.transform, expansion.constructionFinishTime, MainControlScript.CurrencyTypes.HardCurrency);

        completeNowBtn.OnClickCallback = (btn => {

            closeOnGetEscapeKeyUp = false;

			//Complete Now
			TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices (expansion.constructionFinishTime,  (minutes)=>{ 

				Plugins.m.LogMetricGPC2("Complete_Now", "Land_Expansion",  expansion.data["Display Name"], null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Sink", TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType, TimerSpeedUpMenu.Ref.lastCompleteNowCost);
				Client.SetString(string.Format("Expansion_{0}_{1}",expansion.dec.uniqueId, "FinishTime"), expansion.constructionFinishTime.time.Ticks.ToString());
				MainControlScript.Save ();
			},
			() => { 

                //delay this so that the click is not passed beyond (destroyed scale bar can't receive clicks....so it triggers onpress on the object behind and then reopens a new menu...

                this.InvokeGPC(0,()=> { closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault; } );
			});
		});
		
	}
	
	private void Update() {
		
		if(!isOpen)
			return;
		
		// Unity's overloaded equality makes a destroyed ExpansionScript compare equal to null, so
		// an open menu closes itself once the tile is destroyed on completion.
		if(expansion == null)
			CloseButton();
	}
}
