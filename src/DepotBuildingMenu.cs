/*
 * Rows are rebuilt from the hidden template on every OpenMenu and tracked in uiItemsUiMain, so
 * they can be destroyed on the next open and on close. A click checks the cooldown again, then
 * either opens the box directly or, for a paid box, only after the purchase is confirmed. OpenBox
 * draws the reward, applies it, stores the next open time, logs a metric, saves, closes the menu
 * and queues a splash for the reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The rewards depot: one row per rewards box of "Group_RewardsBoxes". Opening a box draws one
/// reward from "Group_Rewards_&lt;box id&gt;" and gives it. A box with a cost is paid for through the
/// purchase confirmation; a box with "Cooldown Minutes" can't be opened again until that time has
/// passed (kept in the Client key "RewardsBoxNextCanOpenTime_&lt;box id&gt;").
/// </summary>
public class DepotBuildingMenu : MenuScript
{
	public static DepotBuildingMenu Ref;

	/// <summary>
	/// Lets a caller replace the reward drawn from a box before it is given.
	/// </summary>
	public Func<ViewableItem, SerializableSortedStrings, SerializableSortedStrings> OverrideReward;

	internal List<GameObject> uiItemsUiMain = new List<GameObject>();

	Transform itemTemplate;

	void Awake()
	{
		Ref = this;
		itemTemplate = transform.FindRecursive("ItemTemplate");
		itemTemplate.SetActive(false);
	}

	public override void OpenMenu()
	{
		base.OpenMenu();
		ClearRows();

		List<ViewableItem> boxes = GenericEditor.GetGroup(ToolHelper.Group_RewardsBoxes) ?? new List<ViewableItem>();
		itemTemplate.SetActive(true);
		foreach (ViewableItem box in boxes)
		{
			// Copied per pass so that each row's click lambda keeps its own box rather than
			// sharing the loop variable.
			ViewableItem thisBox = box;
			Transform row = itemTemplate.CopyNGUI();
			uiItemsUiMain.Add(row.gameObject);
			row.name = string.Format("{0} {1}", uiItemsUiMain.Count, box["Display Name"]);
			row.FindRecursive("Name").SetText(box["Display Name"]);
			row.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(box), true);

			int cost = ToolHelper.GetItemCost(box);
			// A cost of zero or below shows FREE.
			row.FindRecursive("Cost").SetText(cost > 0 ? cost.ToString() : "FREE");

			DateTime nextOpen = NextCanOpenTime(box);
			Transform timerBar = row.FindRecursive("Timerbar");
			// The timer bar shows only while the stored next open time is still in the future.
			timerBar.SetActive(nextOpen > InternetChecker.dateTimeNow);
			if (nextOpen > InternetChecker.dateTimeNow)
				timerBar.GetComponent<TimerBarScript>().SetupTimer(nextOpen, GameUtil.TimeSpanFromMinutes(box["Cooldown Minutes"].Float()));

			GpcBtn getReward = row.FindRecursive("GetReward").GetComponent<GpcBtn>();
			getReward.data = box;
			getReward.OnClickCallback = btn => OnClickedGetReward(thisBox);
		}
		itemTemplate.SetActive(false);
		itemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	static DateTime NextCanOpenTime(ViewableItem box)
	{
		string key = "RewardsBoxNextCanOpenTime_" + box.ID;
		// The time is stored as DateTime ticks in a string. With no key the result is
		// DateTime.MinValue, which is always in the past, so the box can be opened.
		return Client.HasKey(key) ? new DateTime(long.Parse(Client.GetString(key))) : DateTime.MinValue;
	}

	void OnClickedGetReward(ViewableItem box)
	{
		DateTime nextOpen = NextCanOpenTime(box);
		// Checked again on click because the cooldown may have been started after the rows were
		// built.
		if (nextOpen > InternetChecker.dateTimeNow)
		{
			MainControlScript.parkSceneController.NoticeMenu.SetMessage(box["Display Name"] + " can be opened in " + GameUtil.FormatTimeSpan(nextOpen - InternetChecker.dateTimeNow), 3f);
			return;
		}

		if (ToolHelper.GetItemCost(box) > 0)
		{
			// If the purchase is declined, nothing happens: the box stays unopened and no cooldown
			// is stored.
			PurchaseConfirmMenu.Ref.OpenMenu(box.Properties, didBuy =>
			{
				if (didBuy)
					OpenBox(box);
			}, 1, false);
		}
		else
		{
			OpenBox(box);
		}
	}

	void OpenBox(ViewableItem box)
	{
		ViewableItem drop = Rewards.GetItemDrop(box, GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + box.ID), true);
		SerializableSortedStrings reward = drop != null ? drop.Properties : null;
		// The override gets the drawn reward, which may be null, and can replace it or supply one.
		if (OverrideReward != null)
			reward = OverrideReward(box, reward);
		// Returns before the cooldown and the save, so a failed draw costs no waiting time.
		if (reward == null)
		{
			Debug.LogError("[DepotBuildingMenu.OpenBox] no reward in " + box.Name);
			return;
		}

		SerializableSortedStrings given = Rewards.ApplyReward(reward);
		// A box with a "Cooldown Minutes" of 90 stores the ticks of now plus 1.5 hours; zero or
		// missing stores nothing.
		if (box["Cooldown Minutes"].Float() > 0f)
			Client.SetString("RewardsBoxNextCanOpenTime_" + box.ID, InternetChecker.dateTimeNow.AddMinutes(box["Cooldown Minutes"].Float()).Ticks.ToString());

		Plugins.m.LogMetricGPC2("Rewards_Box_Opened", box["Display Name"], given["Display Name"], given["Amount"], null, null, null, null, null,
			MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
		MainControlScript.Save();

		CloseButton();
		SplashDooberScript.QueueSplashDoobers(new List<SerializableSortedStrings> { given }, null);
	}

	void ClearRows()
	{
		foreach (GameObject row in uiItemsUiMain)
		{
			// Hidden at once because Destroy only takes effect at the end of the frame, while
			// OpenMenu builds the new rows in that same frame.
			row.SetActive(false);
			Destroy(row);
		}
		uiItemsUiMain.Clear();
	}

	protected override void CloseNow()
	{
		base.CloseNow();
		ClearRows();
	}
}
