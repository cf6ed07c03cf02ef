using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The cooking menu of a building (a Kitchen): one row per recipe of "Group_Recipes" whose
/// "Building Type" is the building's. A recipe is paid for (its cost, through the purchase
/// confirmation) and cooks for its "Minutes to Complete" as a CraftItem in
/// MainControlScript.craftItems; meanwhile its row offers a speed-up. A finished recipe is used up
/// the next time the menu opens: it pays its rewards (see Rewards.GiveRewards) and counts for
/// "Consume Recipe" quest objectives.
/// </summary>
public class CraftingMenu : MenuScript
{
	public static CraftingMenu Ref;

	internal string menuType;
	internal List<Transform> uiItems = new List<Transform>();
	internal UIDraggablePanel ScrollParent;
	internal bool refreshingItems = false;
	internal bool disablePurchaseConfirm = false;
	internal bool ignoreCloseButton = false;
	internal ViewableItem lastCraftItemConsumed;

	Transform itemTemplate;
	string firstRecipeId;

	void Awake()
	{
		Ref = this;
		itemTemplate = transform.FindRecursive("ItemTemplate");
		ScrollParent = transform.FindRecursive("ScrollParent").GetComponent<UIDraggablePanel>();
		itemTemplate.SetActive(false);
	}

	/// <summary>
	/// Opens the menu of the building whose properties are given, with recipeID (if any) first.
	/// </summary>
	public void OpenMenu(SerializableSortedStrings building, string recipeID)
	{
		menuType = building["Building Type"];
		firstRecipeId = recipeID;
		ConsumeFinishedItems();
		base.OpenMenu();
		RefreshItems();
		transform.FindRecursive("TitleText").SetText(building["Display Name"]);
	}

	void ConsumeFinishedItems()
	{
		List<CraftItem> finished = MainControlScript.Instance.craftItems
			.Where(c => c.data != null && c.data["Building Type"] == menuType && InternetChecker.dateTimeNow >= c.finishTime.time)
			.ToList();
		foreach (CraftItem craftItem in finished)
		{
			MainControlScript.Instance.craftItems.Remove(craftItem);
			lastCraftItemConsumed = craftItem.data;

			List<SerializableSortedStrings> rewards = Rewards.GiveRewards(craftItem.data);
			if (rewards.Count > 0)
				SplashDooberScript.QueueSplashDoobers(rewards, null);

			foreach (Quest quest in QuestManager.GetQuests(QuestState.accepted))
			{
				foreach (ViewableItem objective in quest.objectives.Where(o => o["Objective"] == "Consume Recipe" && (string.IsNullOrEmpty(o["Recipe"]) || o["Recipe"] == craftItem.toolId)))
					quest.TryIncrementObjective(objective, 1);
			}
			Plugins.m.LogMetricGPC2("Recipe_Consumed", craftItem.data["Display Name"], null, null, null, null, null, null, null,
				MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
		}
		if (finished.Count > 0)
		{
			QuestManager.RefreshQuests(false);
			MainControlScript.Save();
		}
	}

	void RefreshItems()
	{
		refreshingItems = true;
		ClearRows();

		List<ViewableItem> recipes = (GenericEditor.GetGroup(ToolHelper.Group_Recipes) ?? new List<ViewableItem>())
			.Where(r => r["Building Type"] == menuType)
			.OrderBy(r => r.ID == firstRecipeId ? 0 : 1)
			.ThenBy(r => r["Level Unlocked"].Int())
			.ToList();

		itemTemplate.SetActive(true);
		foreach (ViewableItem recipe in recipes)
		{
			Transform row = itemTemplate.CopyNGUI();
			uiItems.Add(row);
			row.name = string.Format("{0} {1}", uiItems.Count, recipe["Display Name"]);
			row.FindRecursive("Name").SetText(recipe["Display Name"]);
			row.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(recipe), true);
			row.FindRecursive("Cost").SetText(ToolHelper.GetItemCost(recipe));
			row.FindRecursive("Time").SetText(GameUtil.FormatTimeSpan(recipe["Minutes to Complete"].Float()));

			CraftItem cooking = MainControlScript.Instance.craftItems.FirstOrDefault(c => c.toolId == recipe.ID);
			CraftItem craftItem = cooking ?? new CraftItem { toolId = recipe.ID };
			bool locked = recipe["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel;

			Transform start = row.FindRecursive("StartCrafting");
			Transform speedUp = row.FindRecursive("ButtonSpeedUp");
			start.SetActive(cooking == null && !locked);
			speedUp.SetActive(cooking != null);
			row.FindRecursive("Locked").SetActive(locked);

			GpcBtn startBtn = start.GetComponent<GpcBtn>();
			startBtn.data = craftItem;
			startBtn.OnClickCallback = btn => StartCrafting(craftItem);
			speedUp.GetComponent<GpcBtn>().OnClickCallback = btn =>
			{
				closeOnGetEscapeKeyUp = false;
				TimerSpeedUpMenu.Ref.OpenMenu(craftItem.finishTime, minutes => MainControlScript.Save(),
					() => this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault));
			};
			if (cooking != null)
				row.FindRecursive("Timerbar").GetComponent<TimerBarScript>().SetupTimer(cooking.finishTime, GameUtil.TimeSpanFromMinutes(recipe["Minutes to Complete"].Float()));
		}
		itemTemplate.SetActive(false);
		itemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
		refreshingItems = false;
	}

	void StartCrafting(CraftItem craftItem)
	{
		PurchaseConfirmMenu.Ref.OpenMenu(craftItem.data.Properties, didBuy =>
		{
			if (!didBuy)
				return;
			craftItem.timeStarted = InternetChecker.dateTimeNow;
			craftItem.finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(craftItem.data["Minutes to Complete"].Float()));
			craftItem.onTimer = true;
			MainControlScript.Instance.craftItems.Add(craftItem);
			MainControlScript.Save();
			if (isOpen)
				RefreshItems();
		}, 1, false, disablePurchaseConfirm);
	}

	void Update()
	{
		// A recipe that finishes while the menu is open is used up straight away.
		if (isOpen && MainControlScript.Instance.craftItems.Any(c => c.onTimer && c.data != null && c.data["Building Type"] == menuType && InternetChecker.dateTimeNow >= c.finishTime.time))
		{
			ConsumeFinishedItems();
			RefreshItems();
		}
	}

	/// <summary>
	/// Does nothing while ignoreCloseButton is set (a tutorial keeps the menu open).
	/// </summary>
	public override void CloseButton()
	{
		if (ignoreCloseButton)
			return;
		base.CloseButton();
	}

	void ClearRows()
	{
		foreach (Transform row in uiItems)
		{
			row.SetActive(false);
			Destroy(row.gameObject);
		}
		uiItems.Clear();
	}

	protected override void CloseNow()
	{
		base.CloseNow();
		ClearRows();
	}
}
