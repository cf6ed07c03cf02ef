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

	static readonly string doneTutorialsSave = dataDir + "-tutorials-done";

	/// <summary>
	/// A fresh start from a new game whose save records the tutorials done (Tutorial_initialParkComplete and each
	/// step's tutorialComplete_ key, the park's and the hunt's), as the game's own save does; keepSave keeps the save of the run before, as a second start of
	/// the program would; newGame starts with no save at all, in the park's tutorial.
	/// </summary>
	public static MainControlScript Launch(bool keepSave = false, float seconds = 16f, bool newGame = false)
	{
		if (!keepSave && !newGame)
		{
			if (!Directory.Exists(doneTutorialsSave))
			{
				Launch(newGame: true);
				Client.SetBool("Tutorial_initialParkComplete", true);
				foreach (Tutorial step in ParkSceneTutorial.Ref.GetComponentsInChildren<Tutorial>(true))
					Client.SetBool(Tutorial.keyPrefix + step.name, true);
				foreach (int step in new[] { 1, 4, 5, 7, 8, 9, 10 })
					Client.SetBool(Tutorial.keyPrefix + "Tutorial Duck Shoot " + step, true);
				MainControlScript.SaveNow();
				Player.Reset();
				Copy(dataDir, doneTutorialsSave);
			}
			if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
			Copy(doneTutorialsSave, dataDir);
			keepSave = true;
		}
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
		Tutorial.allTutorials = new SerializableSortedTable();
		Tutorial.activeTutorial = null;
		foreach (var cache in new[] { (typeof(TasksMenuScript), "characterToolTasks"), (typeof(ToolHelper), "prerequisites") })
			((System.Collections.IDictionary)cache.Item1.GetField(cache.Item2, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		typeof(Rewards).GetField("locationsOfItem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (!keepSave && Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
		SceneTable.Register();
		Player.Load(SceneTable.FirstScene);
		Player.Step(seconds);
		return MainControlScript.Instance;
	}

	static void Copy(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = System.IO.Path.Combine(to, System.IO.Path.GetRelativePath(from, file));
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}

	/// <summary>Buys an item from the store (on its tab, when given) and confirms it where the store puts it; returns it.</summary>
	public static GameObject Place(string tab, string item, string placed)
	{
		Player.Tap("Store Button");
		if (tab != null) Player.Tap(tab);
		Player.Tap(item);
		Player.Step(0.5f);
		Player.Tap("btnEdit_Confirm");
		Player.Step(1.5f);
		return Player.Find("ParentOfAllPlaceableObjects/" + placed);
	}

	/// <summary>Places a building and finishes its construction at once for hard currency.</summary>
	public static void Build(string tab, string item, string building)
	{
		Place(tab, item, building);
		Player.Tap("ParentOfAllPlaceableObjects/" + building);
		Player.Tap("ButtonCompleteNow");
		Player.Step(2f);
	}

	public static bool Shows(string pathAndText) { return Player.Screen().Contains(pathAndText); }
}
