using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer cheats panel. It exists only in cheat builds (Plugins destroys it otherwise);
/// every cheat starts off. While it exists it keeps a log of analytics events (Log) and shows
/// debug messages for a few seconds.
/// </summary>
public class CheatsUI : MonoBehaviour
{
	public static CheatsUI m;

	[Serializable]
	public class Settings
	{
		public bool showAllItemsInStore;
		public bool fastSplashScreen;
		public bool skipInitialTutorialSequence;
		public bool disableMicroEvents;
		public bool debugDecorationPurchase;
		public bool testTasksOnly;
		public bool disableNonVitalErrorLogs;

		public static implicit operator bool(Settings a)
		{
			return !ReferenceEquals(null, a);
		}
	}

	public Settings settings = new Settings();

	public bool unlimitedCurrency;
	public bool ignorePlayerLevelInStore;
	public bool skipTownTutorials;
	public bool skipDuckShootTutorials;
	public bool miniGameFreeBoosts;
	/// <summary>
	/// The task being tried out from the cheats panel, if any.
	/// </summary>
	public TaskData taskDataGettingTested;

	/// <summary>
	/// The lines logged so far, oldest first.
	/// </summary>
	public static List<string> log = new List<string>();

	public string debugMessageText = string.Empty;
	float debugMessageHideTime;

	void Awake()
	{
		m = this;
	}

	void Update()
	{
		if (debugMessageText.Length > 0 && Time.realtimeSinceStartup >= debugMessageHideTime)
		{
			debugMessageText = string.Empty;
		}
	}

	/// <summary>
	/// Shows a message on the panel for the given number of seconds.
	/// </summary>
	public void showDebugMessageText(string text, int seconds)
	{
		debugMessageText = text;
		debugMessageHideTime = Time.realtimeSinceStartup + seconds;
		Debug.Log("[CheatsUI] " + text);
	}

	/// <summary>
	/// Adds the parts, joined, as one line of the panel's log; nothing is kept while there is no
	/// panel.
	/// </summary>
	public static void Log(params string[] parts)
	{
		if (m == null)
		{
			return;
		}
		log.Add(string.Concat(parts));
	}
}
