/*
 * Asks the player to confirm a purchase in a popup, then charges the currency, adds the item to
 * inventory, logs a metric and reports the result to the caller. OpenMenu works out the cost,
 * currency type and affordability once, and both callbacks it passes to Popup.Open use these
 * values. The first callback fills in the popup text and icon, or confirms at once when no prompt
 * is wanted. The second acts on the value that PurchaseConfirmed or CloseButton writes to
 * Popup.Answer before closing. Start keeps the first instance in the static Ref.
 */
using UnityEngine;

using System;

public class PurchaseConfirmMenu : MenuScript
{
    public static PurchaseConfirmMenu Ref;

    public SerializableSortedStrings itemData;

    protected override void Start()
    {
        // A later instance destroys its own GameObject and returns before base.Start, so Ref keeps
        // the first instance.
        if (Ref != null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        Ref = this;
        base.Start();
    }

    public void PurchaseConfirmed()
    {
        Popup.Answer = "ConfirmPurchase";
        Popup.Close();
    }

    public override void CloseButton()
    {
        Popup.Answer = "CancelPurchase";
        Popup.Close();

		AdsManager.ShowInterstitialsAd(AdsManager.NOT_ENOUGH_SOFT_CURRENCY, null);
    }

    public void OpenMenu(SerializableSortedStrings item, Action<bool> ConfirmationCallback, int amount = 1, bool autoAddToInventory = true, bool disablePurchaseConfirm = false)
    {
        int itemCost = ToolHelper.GetItemCost(item, amount);

        // A negative cost is clamped to 0, so neither the displayed price nor the currency
        // adjustment can be negative.
        if (itemCost < 0) { itemCost = 0; }

        transform.FindRecursive("Cost").SetText(itemCost.ToString());

        MainControlScript.CurrencyTypes costCurrencyType = ToolHelper.GetCurrencyType(item);
        // Affordability is captured here and not checked again at confirm time; the result of the
        // Adjust call decides whether the charge succeeded.
        bool playerCanAfford = MainControlScript.Instance.CheckCurrency(itemCost, costCurrencyType);

        Popup.Open("PurchaseConfirm", (obj) =>
        {
            this.itemData = item;

            string displayedName = item["Display Name"];

            // A fallback name is used when Display Name is empty, and always for the Expansion
            // tag. Other tags with an empty name stay empty.
            if (String.IsNullOrEmpty(displayedName) || item["Tag"] == "Expansion")
            {
                switch (item["Tag"])
                {
                    case "Timer Speed Up":
                        displayedName = GameUtil.FormatTimeSpan(item["Speed Up Minutes"].Float()) + " Timer Speed Up";
                        break;
                    case "Expansion":
                        displayedName = "Land Expansion";
                        break;
                }
            }

            if (amount > 1)
            {
                displayedName = GameUtil.Pluralize(displayedName);
            }

            string description = string.Empty;

            if (playerCanAfford)
            {
                switch (item["Tag"])
                {
                    case "Expansion":
                        description = "Are you sure you want to buy this land expansion?";
                        break;
                    default:
                        description = string.Format("Are you sure you want to buy {0}?", displayedName);
                        break;
                }
            }
            else
            {
                switch (item["Tag"])
                {
                    case "Expansion":
                        description = "Are you sure you want to buy this land expansion?";
                        break;
                    default:
                        // When the player cannot afford the item, the text names the missing
                        // currency instead of the item. Expansion shows the same question in both
                        // cases.
                        description = string.Format("Not have enough {0}! Would you like to get more?", ToolHelper.GetCurrencyName(2, costCurrencyType));
                        break;
                }
            }

            obj.FindRecursive("Desc").SetText(description);

            string currencyIcon = "Icons/Items/icon-coins";
            // The icon is chosen from the Hard Currency Cost field, not from costCurrencyType.
            if (item["Hard Currency Cost"].Int() > 0)
            {
                currencyIcon = "Icons/Items/icon-bucks";
            }

            obj.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(currencyIcon, true);

            // With hard currency and the spend-confirm option off, or with disablePurchaseConfirm
            // set for any currency, the answer is set to confirm and the popup closes before
            // base.OpenMenu runs, so the player never sees the dialog.
            if (costCurrencyType == MainControlScript.CurrencyTypes.HardCurrency || disablePurchaseConfirm)
            {
                if (!Client.GetBool("Options_HardCurrencySpendConfirm") || disablePurchaseConfirm)
                { Popup.Answer = "ConfirmPurchase"; Popup.Close(); return; }
            }

            obj.FindRecursive("Sales Icons").SetActive(false);

            base.OpenMenu();
        },
        delegate (Transform obj)
        {
            // This stays false for a cancel or for any answer other than ConfirmPurchase.
            bool confirmPurchase = false;

            switch (Popup.Answer)
            {
                case "ConfirmPurchase":
                    if (playerCanAfford)
                    {
                        switch (costCurrencyType)
                        {
                            case MainControlScript.CurrencyTypes.SoftCurrency:
                                confirmPurchase = MainControlScript.Instance.AdjustSoftCurrency(-itemCost);
                                break;
                            case MainControlScript.CurrencyTypes.HardCurrency:
                                confirmPurchase = MainControlScript.Instance.AdjustHardCurrency(-itemCost);
                                break;
                        }
                    }

                    // Both an unaffordable item and a rejected adjustment arrive here. A notice
                    // appears only when a park scene controller exists, and the store then opens
                    // the tab for the missing currency.
                    if (confirmPurchase == false)
                    {
                        if(MainControlScript.parkSceneController)
                        {
                            MainControlScript.parkSceneController.NoticeMenu.SetMessage(costCurrencyType, 3.0f, null); 
                        }
                        StoreMenuScript.Ref.CloseAllOtherMenusAndOpenCurrencyTab(costCurrencyType);
                    }
                    break;
            }

            if (confirmPurchase)
            {
                if (autoAddToInventory)
                {
                    Inventory.IncrementItemQuantity(item["Guid"], amount);
                }

                Sound.Play(Sounds.Purchase);

				string itemTag = item["Tag"];
                // The cost is recomputed for the metric, and the player's balance is read after
                // the deduction.
                int purchaseCost = ToolHelper.GetItemCost(item, amount);
                MainControlScript.CurrencyTypes purchaseCurrencyType = ToolHelper.GetCurrencyType(item);
                int playerCurr = MainControlScript.Instance.GetCurrency(purchaseCurrencyType);

				if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase) {
					Debug.Log (Time.realtimeSinceStartup + "\t[PurchaseConfrimMenu.ConfirmedPurchase] " + item, this);
				}
				
				// Tags other than Item are logged as Buy_VI under the display name, with Skip
				// Timer renamed. Items are logged as Buy_Item with the amount and the locate
				// source, which defaults to Unknown.
				if (itemTag != "Item")
                {
                    string metricVal2 = item["Display Name"];

                    if (item["Display Name"] == "Skip Timer")
                    {
                        metricVal2 = "Video_SpeedUp";
                    }

                    Plugins.m.LogMetricGPC2(
						"Buy_VI",
						itemTag,
                        metricVal2,
						null, null, null, null, null, null,
                        MainControlScript.Instance.PlayerXP.ToString(),
						MainControlScript.Instance.PlayerLevel.ToString(),
                        "Sink",
                        purchaseCurrencyType,
                        purchaseCost,
                        null,
                        playerCurr);
                }
                else
                {
                    string itemsLocated = "Unknown";
                    if (!string.IsNullOrEmpty(ItemLocateMenu.Ref.metricData_Buy_Item))
                    {
                        itemsLocated = ItemLocateMenu.Ref.metricData_Buy_Item;
                    }

                    MainControlScript m = MainControlScript.Instance;

                    Plugins.m.LogMetricGPC2(
                        "Buy_Item",
                        item["Display Name"],
                        amount.ToString(),
						itemsLocated,
                        null, null, null, null, null,
                        m.PlayerXP.ToString(),
                        m.PlayerLevel.ToString(),
                        "Sink",
                        purchaseCurrencyType,
                        purchaseCost,
                        null,
                        playerCurr); 
                }
            }

            // The menu closes whatever the outcome, and the callback receives true only when the
            // currency was charged.
            base.CloseButton();

            if (ConfirmationCallback != null) { ConfirmationCallback(confirmPurchase); }
        });
    }
}
