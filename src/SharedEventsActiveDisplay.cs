/*
 * Keeps a grid of clickable timer tiles, one per active event, each cloned from a hidden child
 * named "Template". Awake publishes the instance through the static Ref and looks up the template
 * and grid, so it must run before any AddDisplay call. AddDisplay clones the template, sets its
 * icon, timer and button, and records a data object that the button carries back to the click
 * callback. RemoveDisplay takes that same object, drops it from the list and destroys its tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SharedEventsActiveDisplay : MonoBehaviour {

	public static SharedEventsActiveDisplay Ref;

	List<SharedEventsActiveDisplayData>					displayItems;
	Transform											template;
	UIGrid												grid;


	void Awake() {
		Ref = this;
		displayItems = new List<SharedEventsActiveDisplayData>();
		template	 = transform.FindRecursive("Template");
		grid 		 = transform.FindRecursive("Grid").GetComponent<UIGrid>();
		// Hiding the template keeps it out of the grid as a visible tile; each clone is switched
		// on by hand after copying.
		template.SetActive(false);
	}


	public SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, Func<TimeSpan> GetTimeLeft, Action<ObmeliaBtn> OnClickedDisplay) {
		return AddDisplay(iconPath, duration, GetTimeLeft, new DateTime(), OnClickedDisplay);
	}
	public SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, DateTime finishTime, Action<ObmeliaBtn> OnClickedDisplay) {
		return AddDisplay(iconPath, duration, null, finishTime, OnClickedDisplay);
	}
	/// <summary>
	/// A null GetTimeLeft selects a countdown to a fixed finishTime; otherwise the bar polls
	/// GetTimeLeft and finishTime stays the default value passed in by the public overload.
	/// </summary>
	SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, Func<TimeSpan> GetTimeLeft, DateTime finishTime, Action<ObmeliaBtn> OnClickedDisplay) {
		Transform newDisplay = template.CopyNGUI();
		newDisplay.SetActive(true);

		newDisplay.FindRecursive("Icon").SetIconKeepSizePreserveRatio(iconPath);

		var timerBar = newDisplay.FindRecursive("TimerBar").GetComponent<TimerBarScript>();
		if(GetTimeLeft == null) {
			timerBar.SetupTimer(finishTime, duration);
		}
		else {
			timerBar.SetupTimer(duration, GetTimeLeft);
		}

		var btn = newDisplay.GetComponent<ObmeliaBtn>();

		var displayData = new SharedEventsActiveDisplayData {
			iconPath = iconPath,
			duration = duration,
			finishTime = finishTime,
			btn = btn
		};

		displayItems.Add(displayData);
		// The button keeps its data entry, so the click callback can tell which tile was pressed
		// and hand it to RemoveDisplay.
		btn.data = displayData;
		btn.OnClickCallback = OnClickedDisplay;

		//reposition
		grid.repositionNow = true;
		return displayData;
	}

	public void RemoveDisplay(SharedEventsActiveDisplayData item) {
		if(item == null)
			return;
		displayItems.Remove(item);
		// Unity's null test also skips a tile whose object was already destroyed elsewhere.
		if(item.btn) {
			item.btn.gameObject.SetActive(false);
			Destroy(item.btn.gameObject);
		}
		//reposition
		grid.repositionNow = true;
	}
}

public class SharedEventsActiveDisplayData {
	public string			iconPath;
	public TimeSpan			duration;
	public DateTime			finishTime;
	public ObmeliaBtn			btn;
}
