using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>Starts the game the way the start does: the scene table, the first scene, frames.</summary>
static class GameRun
{
	static readonly string dataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	/// <summary>The save folder is fixed for the process (SAVE reads it once), as on a phone.</summary>
	[ModuleInitializer]
	internal static void UseTestDataDir() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir); }

	/// <summary>
	/// A fresh start; keepSave keeps the save of the run before, as a second start of the program would.
	/// </summary>
	public static MainControlScript Launch(bool keepSave = false, float seconds = 16f)
	{
		Player.Reset();
		// A new process starts with no game data, popups, queues or caches, and reads the save file afresh.
		GenericEditor.ClearAll();
		typeof(Client).GetField("_ref", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		foreach (string popups in new[] { "open", "waiting" })
			((System.Collections.IList)typeof(Popup).GetField(popups, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		ddCharacter.clickable = ConcessionScript.clickable = true;
		InternetChecker.OnGotValidTime = null;
		MenuScript.OnMenuOpenedCallback = MenuScript.OnMenuClosedCallback = null;
		QuestCompletedMenu.completedQuestsQueue.Clear();
		CharacterDialogMenu.dialogsQueued.Clear();
		SplashDooberScript.queuedDoobers.Clear();
		foreach (var cache in new[] { (typeof(TasksMenuScript), "characterToolTasks"), (typeof(ToolHelper), "prerequisites") })
			((System.Collections.IDictionary)cache.Item1.GetField(cache.Item2, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		typeof(Rewards).GetField("locationsOfItem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (!keepSave && Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
		SceneTable.Register();
		Player.Load(SceneTable.FirstScene);
		Player.Step(seconds);
		return MainControlScript.Instance;
	}

	public static bool Shows(string pathAndText) { return Player.Screen().Contains(pathAndText); }
}
