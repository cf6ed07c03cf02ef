/*
 * Each frame, matches the icons in the grid to the recipes still cooking. An icon is removed once
 * its recipe leaves the timer or its finishTime passes, and a copy of Template is added for each
 * new recipe, with a timer bar counting down to its finishTime. Awake must run first, since Update
 * copies Template and finds the grid through it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shows an icon with a countdown for every recipe cooking (MainControlScript.craftItems on their
/// timer), copied from the hidden child "Template" into its grid.
/// </summary>
public class RecipesActiveDisplay : MonoBehaviour
{
	public static RecipesActiveDisplay Ref;

	internal Transform Template;

	Dictionary<CraftItem, Transform> displays = new Dictionary<CraftItem, Transform>();

	void Awake()
	{
		Ref = this;
		Template = transform.FindRecursive("Template");
		Template.SetActive(false);
	}

	void Update()
	{
		if (MainControlScript.Instance == null)
			return;
		List<CraftItem> cooking = MainControlScript.Instance.craftItems
			.Where(c => c.onTimer && InternetChecker.dateTimeNow < c.finishTime.time).ToList();

		bool changed = false;
		// The keys are copied with ToList first, because removing from displays while enumerating
		// its Keys would throw.
		foreach (CraftItem gone in displays.Keys.Where(c => !cooking.Contains(c)).ToList())
		{
			Destroy(displays[gone].gameObject);
			displays.Remove(gone);
			changed = true;
		}
		foreach (CraftItem craftItem in cooking.Where(c => !displays.ContainsKey(c)))
		{
			Transform display = Template.CopyNGUI();
			display.SetActive(true);
			display.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(craftItem.data), true);
			display.FindRecursive("Timerbar").GetComponent<TimerBarScript>().SetupTimer(craftItem.finishTime, GameUtil.TimeSpanFromMinutes(craftItem.data["Minutes to Complete"].Float()));
			displays.Add(craftItem, display);
			changed = true;
		}
		// The grid is laid out again only when an icon was added or removed.
		if (changed)
			Template.parent.GetComponent<UIGrid>().repositionNow = true;
	}
}
