/*
 * Asks the player to confirm selling the object selected in park edit mode, and on confirmation
 * pays them and removes the object. OpenMenu takes the item data from a ConcessionScript or a
 * DecorationScript on that object. It rejects items that are flagged unsellable, cost nothing or
 * are in use, then works out the price and currency. YesButton uses these cached fields, and
 * CloseButton resets them.
 */
using UnityEngine;

public class SellMenuScript : MenuScript
{
    private ViewableItem data = null;
    private MainControlScript.CurrencyTypes currencyType;
    private int sellPrice = 0;
    /// <summary>
    /// False for a concession still under construction, so selling it takes no item from Inventory.
    /// </summary>
    private bool decrementItemQuantity = false;
    public override void OpenMenu()
    {
        data = null;
        // With no selected object the menu stays closed and data stays null.
        if (MainControlScript.parkSceneController.CurrentEditObject == null) { return; }

        decrementItemQuantity = true;

        ConcessionScript conscript = null;
        DecorationScript decScript = null;

        conscript = MainControlScript.parkSceneController.CurrentEditObject.GetComponent<ConcessionScript>();
        if (conscript)
        {
            data = conscript.data;
            if (conscript.concessionData.underConstruction)
                decrementItemQuantity = false;
        }
        else
        {
            decScript = MainControlScript.parkSceneController.CurrentEditObject.GetComponent<DecorationScript>();
            if (decScript)
            {
                data = decScript.data;
            }
        }

        // If neither script supplies data, the menu is not opened.
        if (data)
        {
            bool objInUse = CharacterTaskHelper.IsObjectInUse(ParkSceneScript.m.CurrentEditObject);

            string failureReason = string.Empty;
            // The checks run in order, and only the first failing reason is shown.
            if (data["Tag"] == "Building" && !data["Can Be Sold"].Bool())
                failureReason = "This item cannot be sold!";
            else if (ToolHelper.GetItemCost(data, 1) <= 0)
                failureReason = "This item is too important to be sold!";
            else if (objInUse)
                failureReason = "Cannot be sold right now, in use!";
            if (!string.IsNullOrEmpty(failureReason))
            {
                MainControlScript.parkSceneController.NoticeMenu.SetMessage(failureReason, 3);
                // After the three-second notice, the edit-mode banner comes back only if the park
                // is still in edit mode.
                this.InvokeGPC(3, new System.Action(() =>
                {
                    if (ParkSceneScript.m.parkState == ParkSceneScript.ParkSceneStates.Edit)
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage("Edit Mode", float.MaxValue);
                }));
                return;
            }

            currencyType = ToolHelper.GetCurrencyType(data);
            // The price is the cost of one item times the general "Sell Price" factor, rounded and
            // never below 1. Example: cost 30 with factor 0.5 gives 15.
            sellPrice = Mathf.Max(1, Mathf.RoundToInt(ToolHelper.GetItemCost(data, 1) * ToolHelper.generalSettings["Sell Price"].Float()));
            this.transform.FindRecursive("Desc").SetText(string.Format("Do you want to sell {0} for...", data["Display Name"]));
            this.transform.FindRecursive("SellPrice").SetText(sellPrice.ToString());
            // Event-currency items take both their icon and their payout currency from their own
            // "Event Currency" field.
            if (currencyType != MainControlScript.CurrencyTypes.EventCurrency)
            {
                this.transform.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, true), true);
            }
            else
            {
                this.transform.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(data["Event Currency"], true), true);
            }
            base.OpenMenu();
        }
    }
    
	void YesButton()
	{
        // Catches a selection or menu state that has been cleared between opening the menu and
        // confirming.
        if (!MainControlScript.parkSceneController.CurrentEditObject || sellPrice <= 0 || !data)
        {
            ParkSceneScript.m.NoticeMenu.SetMessage("An error occurred, please try selling item again later.", 5);
            CloseButton();
            return;
        }

        if (currencyType != MainControlScript.CurrencyTypes.EventCurrency)
        {
            MainControlScript.Instance.AdjustCurrency(sellPrice, currencyType, true);
        }
        else
        {
            MainControlScript.Instance.AdjustCurrency(sellPrice, data["Event Currency"], true);
        }
        if (decrementItemQuantity)
        {
            Inventory.IncrementItemQuantity(data.ID, -1);
        }
		if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
        {
            Debug.Log(string.Format("{0}\t[SellMenuScript.YesButton] {1}", Time.realtimeSinceStartup, data != null ? data.ToString() : "null"), this);
        }

        MainControlScript m = MainControlScript.Instance;
        Plugins.m.LogMetricGPC2("Sell_VI", data["Tag"], data["Display Name"],
            null, null, null, null, null, null, m.PlayerXP.ToString(), m.PlayerLevel.ToString(),
            "Source", currencyType, sellPrice, data["Event Currency"], -9999);

		// Collisions are turned off and the object is told it was sold, then the game is saved and
		// the selection is cleared.
		LayoutScript.Ref.setCollisions(MainControlScript.parkSceneController.currentEditDecoration, false, false);
		MainControlScript.parkSceneController.CurrentEditObject.SendMessage("SoldItem", SendMessageOptions.DontRequireReceiver);
		MainControlScript.Save();
		MainControlScript.parkSceneController.currentEditDecoration = null;
        MainControlScript.parkSceneController.CurrentEditObject = null;
        MainControlScript.parkSceneController.SelectEditObject(null);
		CloseButton();
	}

    /// <summary>
    /// Clearing sellPrice and data makes any later YesButton call fail its guard until OpenMenu
    /// runs again.
    /// </summary>
    public override void CloseButton()
    {
        base.CloseButton();
        sellPrice = 0;
        currencyType = MainControlScript.CurrencyTypes.RealMoney;
        data = null;
    }
}
