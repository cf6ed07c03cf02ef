using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Rewards from the Game_Data groups "Group_Rewards_&lt;id&gt;" (what a task, building, quest,
/// rewards box or event reward gives) and "Group_Rewards_&lt;n&gt;_&lt;id&gt;" (a mini game's crate
/// n). A reward row has:
/// "Reward Type": Soft Currency, Hard Currency, XP, Event Currency, Specific Item, Specific
/// Building or Decoration, or Random Item From Subset;
/// "Amount": a number or a "min:max" range (empty is 1);
/// "Pointer": the item, building or decoration given, or the subset
/// ("Group_ItemSubsetEntries_&lt;subset id&gt;") one item is drawn from;
/// "Event Currency": the currency of an Event Currency row;
/// "Drop Chance": the chance in percent that the row drops; a row without one always gives.
/// The UI data of a reward is the given item's properties with "Amount", "DropChance",
/// "Reward Type" and "metricType" (SoftCurrency, HardCurrency, XP, EventCurrency or Item) added.
/// </summary>
public static class Rewards
{
	public static Action<List<SerializableSortedStrings>> OnRewardsGiven;

	/// <summary>
	/// Every task some character can be given, from the "Group_Tasks_&lt;character id&gt;" groups;
	/// filled with the drop locations.
	/// </summary>
	public static List<ViewableItem> allCharacterTasks = new List<ViewableItem>();

	static Dictionary<string, List<ViewableItem>> locationsOfItem;

	/// <summary>
	/// Grants one reward row and returns its UI data, with the amount that was given.
	/// </summary>
	public static SerializableSortedStrings ApplyReward(SerializableSortedStrings reward)
	{
		return GetRewardUiData(reward, true, true);
	}

	/// <summary>
	/// The UI data of one reward row. With rollAmount the amount is drawn from its range (and a
	/// subset row draws its item); otherwise a range is shown as "min-max". With grant the reward
	/// is also given to the player.
	/// </summary>
	public static SerializableSortedStrings GetRewardUiData(SerializableSortedStrings reward, bool rollAmount, bool grant)
	{
		SerializableSortedStrings ui = new SerializableSortedStrings();
		string rewardType = reward["Reward Type"];
		string metricType = "Item";
		ViewableItem item = null;
		switch (rewardType)
		{
		case "Soft Currency":
			metricType = "SoftCurrency";
			ui["Icon"] = ToolHelper.iconSoftCur;
			ui["Tag"] = "Currency";
			break;
		case "Hard Currency":
			metricType = "HardCurrency";
			ui["Icon"] = ToolHelper.iconHardCur;
			ui["Tag"] = "Currency";
			break;
		case "XP":
			metricType = "XP";
			ui["Icon"] = ToolHelper.iconXP;
			ui["Tag"] = "Currency";
			ui["Display Name"] = "XP";
			break;
		case "Event Currency":
			metricType = "EventCurrency";
			item = GenericEditor.GetItem(reward["Event Currency"]);
			break;
		case "Random Item From Subset":
			item = GenericEditor.GetItem(reward["Pointer"]);
			if (rollAmount)
			{
				List<ViewableItem> entries = GenericEditor.GetGroup(ToolHelper.Group_ItemSubsetEntries_ + reward["Pointer"]);
				if (entries != null && entries.Count > 0)
					item = GenericEditor.GetItem(entries[UnityEngine.Random.Range(0, entries.Count)]["Pointer"]);
			}
			break;
		default:
			item = GenericEditor.GetItem(reward["Pointer"]);
			break;
		}
		if (item != null)
			ui.Merge(item.Properties);

		int[] range = AmountRange(reward["Amount"]);
		int amount = rollAmount ? UnityEngine.Random.Range(range[0], range[1] + 1) : range[0];
		ui["Amount"] = rollAmount || range[0] == range[1] ? amount.ToString() : range[0] + "-" + range[1];
		ui["DropChance"] = string.IsNullOrEmpty(reward["Drop Chance"]) ? "100" : reward["Drop Chance"];
		ui["Reward Type"] = rewardType;
		ui["metricType"] = metricType;
		switch (metricType)
		{
		case "SoftCurrency":
			ui["Display Name"] = ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.SoftCurrency);
			break;
		case "HardCurrency":
			ui["Display Name"] = ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.HardCurrency);
			break;
		}

		if (grant)
			Grant(ui, item, reward, amount);
		return ui;
	}

	static void Grant(SerializableSortedStrings ui, ViewableItem item, SerializableSortedStrings reward, int amount)
	{
		MainControlScript main = MainControlScript.Instance;
		switch (ui["metricType"])
		{
		case "SoftCurrency":
			main.AdjustCurrency(amount, MainControlScript.CurrencyTypes.SoftCurrency);
			return;
		case "HardCurrency":
			main.AdjustCurrency(amount, MainControlScript.CurrencyTypes.HardCurrency);
			return;
		case "XP":
			main.AdjustCurrency(amount, MainControlScript.CurrencyTypes.XP);
			return;
		case "EventCurrency":
			main.AdjustCurrency(amount, reward["Event Currency"]);
			return;
		}
		if (item == null)
		{
			Debug.LogError("[Rewards.Grant] reward points at no item:\n" + reward);
			return;
		}
		switch (item["Tag"])
		{
		case "Building":
		case "Decoration":
			// Given as copies the player may place at no cost.
			Inventory.IncrementItemRedeemableQuantity(item.ID, amount);
			break;
		case "Duck Call":
			Client.SetInt(item.ID + "mini", Client.GetInt(item.ID + "mini") + amount);
			break;
		default:
			Inventory.IncrementItemQuantity(item.ID, amount);
			break;
		}
	}

	/// <summary>
	/// "min:max" (or a single number, or empty for 1) as {min, max}.
	/// </summary>
	static int[] AmountRange(string amount)
	{
		if (string.IsNullOrEmpty(amount))
			return new int[] { 1, 1 };
		int[] range = amount.IntRange();
		return new int[] { range[0], Mathf.Max(range[0], range[1]) };
	}

	/// <summary>
	/// Picks the row that drops from a group: one roll of 0-100 against the rows' drop chances in
	/// turn. When nothing drops and guaranteed is set, a row is drawn weighted by its chance.
	/// source is the place the drop comes from; it is only named in the log.
	/// </summary>
	public static ViewableItem GetItemDrop(ViewableItem source, List<ViewableItem> group, bool guaranteed)
	{
		if (group == null || group.Count == 0)
		{
			Debug.LogWarning("[Rewards.GetItemDrop] no rewards for " + (source != null ? source.Name : "null"));
			return null;
		}

		float roll = UnityEngine.Random.Range(0f, 100f);
		float total = 0f;
		foreach (ViewableItem row in group)
		{
			total += DropChance(row);
			if (roll < total)
				return row;
		}
		if (!guaranteed)
			return null;

		roll = UnityEngine.Random.Range(0f, total);
		float sum = 0f;
		foreach (ViewableItem row in group)
		{
			sum += DropChance(row);
			if (roll < sum)
				return row;
		}
		return group[group.Count - 1];
	}

	static float DropChance(ViewableItem row)
	{
		return string.IsNullOrEmpty(row["Drop Chance"]) ? 100f : row["Drop Chance"].Float();
	}

	/// <summary>
	/// Gives what a source rewards: its own "XP Reward", "Soft Currency Reward", "Hard Currency
	/// Reward" and "Event Currency Reward" (in its "Event Currency"), every row of
	/// "Group_Rewards_&lt;source id&gt;" without a drop chance, and at most one of the rows with one.
	/// Returns the UI data of everything given and raises OnRewardsGiven with it.
	/// </summary>
	public static List<SerializableSortedStrings> GiveRewards(ViewableItem source)
	{
		List<SerializableSortedStrings> given = new List<SerializableSortedStrings>();
		foreach (SerializableSortedStrings row in OwnCurrencyRewards(source))
			given.Add(ApplyReward(row));

		List<ViewableItem> group = GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + source.ID);
		if (group != null)
		{
			foreach (ViewableItem row in group.Where(r => string.IsNullOrEmpty(r["Drop Chance"])))
				given.Add(ApplyReward(row.Properties));
			ViewableItem drop = GetItemDrop(source, group.Where(r => !string.IsNullOrEmpty(r["Drop Chance"])).ToList(), false);
			if (drop != null)
				given.Add(ApplyReward(drop.Properties));
		}

		if (OnRewardsGiven != null)
			OnRewardsGiven(given);
		return given;
	}

	static List<SerializableSortedStrings> OwnCurrencyRewards(ViewableItem source)
	{
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		if (source["XP Reward"].Int() > 0)
			rows.Add(new SerializableSortedStrings("Reward Type", "XP", "Amount", source["XP Reward"]));
		if (source["Soft Currency Reward"].Int() > 0)
			rows.Add(new SerializableSortedStrings("Reward Type", "Soft Currency", "Amount", source["Soft Currency Reward"]));
		if (source["Hard Currency Reward"].Int() > 0)
			rows.Add(new SerializableSortedStrings("Reward Type", "Hard Currency", "Amount", source["Hard Currency Reward"]));
		if (source["Event Currency Reward"].Int() > 0 && !string.IsNullOrEmpty(source["Event Currency"]))
			rows.Add(new SerializableSortedStrings("Reward Type", "Event Currency", "Amount", source["Event Currency Reward"], "Event Currency", source["Event Currency"]));
		return rows;
	}

	/// <summary>
	/// The UI data of every reward a group can give, a subset row standing for each item it can
	/// draw, most likely drop first.
	/// </summary>
	public static List<SerializableSortedStrings> GetAllPossibleRewardsData(List<ViewableItem> group)
	{
		List<SerializableSortedStrings> result = new List<SerializableSortedStrings>();
		foreach (ViewableItem row in group)
			result.AddRange(PossibleRewards(row.Properties));
		return result.OrderByDescending(ui => ui["DropChance"].Float()).ToList();
	}

	static List<SerializableSortedStrings> PossibleRewards(SerializableSortedStrings row)
	{
		List<SerializableSortedStrings> result = new List<SerializableSortedStrings>();
		List<ViewableItem> entries = row["Reward Type"] == "Random Item From Subset"
			? GenericEditor.GetGroup(ToolHelper.Group_ItemSubsetEntries_ + row["Pointer"]) : null;
		if (entries == null)
		{
			result.Add(GetRewardUiData(row, false, false));
			return result;
		}
		foreach (ViewableItem entry in entries)
		{
			SerializableSortedStrings single = new SerializableSortedStrings(row);
			single["Reward Type"] = "Specific Item";
			single["Pointer"] = entry["Pointer"];
			result.Add(GetRewardUiData(single, false, false));
		}
		return result;
	}

	/// <summary>
	/// The UI data of what an item rewards, without giving it: the rows of the group rewardGroup
	/// (default "Group_Rewards_" + item ID). With expandSubsets a subset row is listed
	/// as each item it can draw. Currency rewards (the rows' and the item's own, see GiveRewards)
	/// are listed only with includeCurrencies. rollAmounts and grant are as in GetRewardUiData.
	/// </summary>
	public static List<SerializableSortedStrings> GetRewardsUiData(ViewableItem item, bool expandSubsets = true, bool rollAmounts = false, bool grant = false, string rewardGroup = null, bool includeCurrencies = false)
	{
		List<SerializableSortedStrings> result = new List<SerializableSortedStrings>();
		if (includeCurrencies)
		{
			foreach (SerializableSortedStrings row in OwnCurrencyRewards(item))
				result.Add(GetRewardUiData(row, rollAmounts, grant));
		}

		List<ViewableItem> group = GenericEditor.GetGroup(rewardGroup ?? ToolHelper.Group_Rewards_ + item.ID);
		if (group != null)
		{
			foreach (ViewableItem row in group)
			{
				if (expandSubsets && !grant)
					result.AddRange(PossibleRewards(row.Properties));
				else
					result.Add(GetRewardUiData(row.Properties, rollAmounts, grant));
			}
		}
		if (!includeCurrencies)
			result.RemoveAll(ui => ui["metricType"] != "Item");
		return result;
	}

	/// <summary>
	/// Every place the item can drop from: the task, building, quest, rewards box, mini game,
	/// event reward or micro event whose reward group holds it. Worked out once for all items.
	/// </summary>
	public static List<ViewableItem> GetLocationsItemCanBeDropped(string itemID)
	{
		if (locationsOfItem == null)
			BuildLocations();
		List<ViewableItem> locations;
		if (!locationsOfItem.TryGetValue(itemID, out locations))
			return null;
		return new List<ViewableItem>(locations);
	}

	static void BuildLocations()
	{
		locationsOfItem = new Dictionary<string, List<ViewableItem>>();
		foreach (string groupName in GenericEditor.StaticData.Keys.Where(k => k.StartsWith(ToolHelper.Group_Rewards_)).ToList())
		{
			// "Group_Rewards_<id>" or "Group_Rewards_<n>_<id>"
			string id = groupName.Substring(ToolHelper.Group_Rewards_.Length);
			int split = id.IndexOf('_');
			if (split >= 0 && id.Substring(0, split).All(char.IsDigit))
				id = id.Substring(split + 1);
			ViewableItem location = GenericEditor.GetItem(id);
			List<ViewableItem> group = GenericEditor.GetGroup(groupName);
			if (location == null || group == null)
				continue;

			foreach (ViewableItem row in group)
			{
				foreach (SerializableSortedStrings ui in PossibleRewards(row.Properties))
				{
					string itemID = ui["Guid"];
					if (string.IsNullOrEmpty(itemID))
						continue;
					List<ViewableItem> list;
					if (!locationsOfItem.TryGetValue(itemID, out list))
						locationsOfItem[itemID] = list = new List<ViewableItem>();
					if (!list.Contains(location))
						list.Add(location);
				}
			}
		}

		allCharacterTasks.Clear();
		foreach (string groupName in GenericEditor.StaticData.Keys.Where(k => k.StartsWith(ToolHelper.Group_Tasks_)).ToList())
		{
			foreach (ViewableItem row in GenericEditor.GetGroup(groupName) ?? new List<ViewableItem>())
			{
				// A character's entry is the task itself or points at it.
				foreach (ViewableItem task in new ViewableItem[] { row, GenericEditor.GetItem(row["Pointer"]) })
				{
					if (task != null && !allCharacterTasks.Contains(task))
						allCharacterTasks.Add(task);
				}
			}
		}
	}
}
