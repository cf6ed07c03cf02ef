using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Makes a running timer finish sooner. OpenMenu lists the speed-ups of "Group_TimerSpeedUps"
/// (each takes its "Speed Up Minutes" off the timer; one the player owns is used, one the player
/// doesn't is bought first). OpenMenuDynamicPrices finishes the timer now for a price that grows
/// with the time left. Either way the finish time is moved in place, so the caller only has to
/// save it in its success callback.
/// Complete-now prices: the "Group_CompleteTimerNowCosts" item of the currency (its "Currency
/// Type") names the brackets "Group_CompleteTimerNowCostRange_&lt;id&gt;", each a "Cost" for up to
/// "Max Minutes" left; past the last bracket its cost is kept.
/// </summary>
public class TimerSpeedUpMenu : MenuScript
{
	public static TimerSpeedUpMenu Ref;

	internal UIDraggablePanel ScrollParent;
	internal List<Transform> uiItems = new List<Transform>();
	/// <summary>
	/// A speed-up to list first, set by a tutorial that has given the player that one.
	/// </summary>
	internal string firstItemId;

	internal ViewableItem lastSpeedUpUsed;
	internal MainControlScript.CurrencyTypes dynamicPriceCurrencyType = MainControlScript.CurrencyTypes.HardCurrency;
	internal int lastCompleteNowCost;
	string lastCompleteNowItemId = string.Empty;

	Transform itemTemplate;
	DateTimeWrapper finishTime;
	Action<float> onSpeedUpCallback;
	Action onClosedCallback;

	void Awake()
	{
		Ref = this;
		itemTemplate = transform.FindRecursive("ItemTemplate");
		ScrollParent = transform.FindRecursive("ScrollParent").GetComponent<UIDraggablePanel>();
		itemTemplate.SetActive(false);
	}

	public void OpenMenu(DateTimeWrapper FinishTime, Action<float> OnSpeedUpCallback, Action OnClosedCallback)
	{
		finishTime = FinishTime;
		onSpeedUpCallback = OnSpeedUpCallback;
		onClosedCallback = OnClosedCallback;
		ClearRows();
		base.OpenMenu();

		List<ViewableItem> speedUps = GenericEditor.GetGroup(ToolHelper.Group_TimerSpeedUps) ?? new List<ViewableItem>();
		speedUps = speedUps
			.OrderBy(entry => entry.ID == firstItemId ? 0 : 1)
			.ThenBy(entry => entry["Speed Up Minutes"].Float())
			.ToList();

		itemTemplate.SetActive(true);
		foreach (ViewableItem speedUp in speedUps)
		{
			ViewableItem item = speedUp;
			Transform ui = itemTemplate.CopyNGUI();
			uiItems.Add(ui);
			ui.name = string.Format("{0} {1}", uiItems.Count, item["Display Name"]);
			ui.FindRecursive("Name").SetText(item["Display Name"]);
			ui.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(item), true);

			int owned = Inventory.GetItemQuantity(item.ID);
			ui.FindRecursive("Quantity").SetText(owned);
			Transform use = ui.FindRecursive("UseSpeedUp");
			Transform buy = ui.FindRecursive("BuySpeedUp");
			use.SetActive(owned > 0);
			buy.SetActive(owned <= 0);
			buy.FindRecursive("Cost").SetText(ToolHelper.GetItemCost(item));
			buy.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(ToolHelper.GetCurrencyType(item), true), true);

			use.GetComponent<GpcBtn>().OnClickCallback = btn => UseSpeedUp(item);
			buy.GetComponent<GpcBtn>().OnClickCallback = btn =>
			{
				PurchaseConfirmMenu.Ref.OpenMenu(item.Properties, didBuy =>
				{
					if (didBuy)
						UseSpeedUp(item);
				});
			};
		}
		itemTemplate.SetActive(false);
		itemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	void UseSpeedUp(ViewableItem item)
	{
		if (Inventory.GetItemQuantity(item.ID) <= 0)
			return;
		Inventory.IncrementItemQuantity(item.ID, -1);

		float minutes = item["Speed Up Minutes"].Float();
		finishTime.time = finishTime.time.AddMinutes(-minutes);
		lastSpeedUpUsed = item;
		if (onSpeedUpCallback != null)
			onSpeedUpCallback(minutes);
		MainControlScript.Save();
		CloseButton();
	}

	/// <summary>
	/// Finishes the timer now, once the player has paid the price for the time left (through the
	/// purchase confirmation, which sends a player who can't pay to the store).
	/// </summary>
	public void OpenMenuDynamicPrices(DateTimeWrapper FinishTime, Action<float> OnSpeedUpCallback, Action OnClosedCallback, MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.HardCurrency)
	{
		int price = CalculateDynamicSpeedUpPrice(FinishTime, currencyType);
		string costKey = currencyType == MainControlScript.CurrencyTypes.SoftCurrency ? "Soft Currency Cost" : "Hard Currency Cost";
		SerializableSortedStrings completeNow = new SerializableSortedStrings("Display Name", "Complete Now", "Tag", "Complete Now", costKey, price.ToString());

		PurchaseConfirmMenu.Ref.OpenMenu(completeNow, didBuy =>
		{
			if (didBuy)
			{
				float minutes = Mathf.Max(0f, (float)(FinishTime.time - InternetChecker.dateTimeNow).TotalMinutes);
				FinishTime.time = InternetChecker.dateTimeNow;
				dynamicPriceCurrencyType = currencyType;
				lastCompleteNowCost = price;
				lastCompleteNowItemId = PriceItem(currencyType) != null ? PriceItem(currencyType).ID : string.Empty;
				if (OnSpeedUpCallback != null)
					OnSpeedUpCallback(minutes);
				MainControlScript.Save();
			}
			if (OnClosedCallback != null)
				OnClosedCallback();
		}, 1, false);
	}

	static ViewableItem PriceItem(MainControlScript.CurrencyTypes currencyType)
	{
		List<ViewableItem> costs = GenericEditor.GetGroup(ToolHelper.Group_CompleteTimerNowCosts);
		if (costs == null || costs.Count == 0)
			return null;
		return costs.FirstOrDefault(entry => ToolHelper.GetCurrencyType(entry["Currency Type"]) == currencyType) ?? costs[0];
	}

	/// <summary>
	/// The price to finish the timer now: the cost of the first bracket whose "Max Minutes" covers
	/// the time left, at least 1 while time is left, 0 once it has run out or when no timer runs.
	/// </summary>
	public static int CalculateDynamicSpeedUpPrice(DateTimeWrapper FinishTime, MainControlScript.CurrencyTypes currencyType)
	{
		double minutesLeft = FinishTime == null ? 0 : (FinishTime.time - InternetChecker.dateTimeNow).TotalMinutes;
		if (minutesLeft <= 0)
			return 0;

		ViewableItem priceItem = PriceItem(currencyType);
		List<ViewableItem> brackets = priceItem != null ? GenericEditor.GetGroup(ToolHelper.Group_CompleteTimerNowCostRange_ + priceItem.ID) : null;
		if (brackets == null || brackets.Count == 0)
		{
			Debug.LogError("[TimerSpeedUpMenu.CalculateDynamicSpeedUpPrice] no complete-now price brackets for " + currencyType);
			return 1;
		}
		brackets = brackets.OrderBy(entry => entry["Max Minutes"].Float()).ToList();
		ViewableItem bracket = brackets.FirstOrDefault(entry => minutesLeft <= entry["Max Minutes"].Float()) ?? brackets[brackets.Count - 1];
		return Mathf.Max(1, bracket["Cost"].Int());
	}

	/// <summary>
	/// Shows the complete-now price on a button's "Cost" label and its currency on "CurrencyIcon",
	/// kept up to date while the button is shown.
	/// </summary>
	public void SetupCompleteNowButton(Transform button, DateTimeWrapper FinishTime, MainControlScript.CurrencyTypes currencyType)
	{
		Transform icon = button.FindRecursive("CurrencyIcon");
		if (icon != null)
			icon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, true), true);
		StartCoroutine(UpdateCompleteNowPriceCR(button, FinishTime, currencyType));
	}

	IEnumerator UpdateCompleteNowPriceCR(Transform button, DateTimeWrapper FinishTime, MainControlScript.CurrencyTypes currencyType)
	{
		Transform cost = button.FindRecursive("Cost");
		do
		{
			cost.SetText(CalculateDynamicSpeedUpPrice(FinishTime, currencyType));
			yield return new WaitForSeconds(1f);
		}
		while (button != null && button.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Price, quantity and item ID of the last complete-now, for the purchase metric.
	/// </summary>
	public string[] GetLastCompleteNow_MetricData()
	{
		return new string[] { lastCompleteNowCost.ToString(), "1", lastCompleteNowItemId };
	}

	void ClearRows()
	{
		foreach (Transform ui in uiItems)
		{
			ui.SetActive(false);
			Destroy(ui.gameObject);
		}
		uiItems.Clear();
	}

	protected override void CloseNow()
	{
		base.CloseNow();
		ClearRows();

		Action closed = onClosedCallback;
		onClosedCallback = null;
		onSpeedUpCallback = null;
		if (closed != null)
			closed();
	}
}
