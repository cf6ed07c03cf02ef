/*
 * Plays the park tutorial from a new game with the scripted input in run/tutorial.txt, checks that
 * a relaunch resumes at the first unfinished step, and raises a saved game to level 4 so the land
 * tutorial gives its quest and leads to a land purchase. Steps are tracked as save booleans named
 * Tutorial.keyPrefix plus the step's name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The park's tutorial from a new game, and the hunt's on the first hunt.</summary>
public class TutorialTests : IDisposable
{
	public void Dispose() { Player.Reset(); }

	/// <summary>The README's typed input that plays the park tutorial through, after the launch (its first line).</summary>
	static string[] TutorialInput()
	{
		// Walks up from the test binaries' folder until a folder holding run/tutorial.txt is
		// found.
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(System.IO.Path.Combine(dir, "run", "tutorial.txt")))
			dir = Directory.GetParent(dir).FullName;
		// The file's first line is the launch, which GameRun.Launch already did, so it is skipped.
		return File.ReadAllLines(System.IO.Path.Combine(dir, "run", "tutorial.txt")).Skip(1).ToArray();
	}

	[Fact]
	public void ANewGameGoesThroughTheParkTutorialStepByStepToItsEnd()
	{
		GameRun.Launch(newGame: true);
		Assert.True(GameRun.Shows("Tutorial_Initial1/Text: A beaver dam has flooded the pond. Tap Willie."), Player.Screen());
		Assert.NotNull(Player.Find("Tutorial_Initial1/Arrow Pointing"));
		Assert.NotNull(Player.Find("Tutorial_Initial1/Dimmer"));
		// During the tutorial the store button is hidden.
		Assert.Null(Player.Find("Store Button"));

		foreach (string action in TutorialInput())
			Program.Do(action);

		Assert.True(Client.GetBool("Tutorial_initialParkComplete"));
		Assert.True(Client.GetBool(Tutorial.keyPrefix + "Tutorial_Initial14a"));
		Assert.True(Client.GetBool(Tutorial.keyPrefix + "Tutorial_Paths6"));
		Assert.True(Client.GetBool(Tutorial.keyPrefix + "Tutorial_Initial21"));
		// The tutorial leaves one of each of its two buildings.
		Assert.Equal(1, Inventory.GetItemQuantity(ParkSceneTutorial.BuildingId1));
		Assert.Equal(1, Inventory.GetItemQuantity(ParkSceneTutorial.BuildingId2));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ASecondStartSkipsTheFinishedStepsAndResumesAtTheSavedOne()
	{
		GameRun.Launch(newGame: true);
		// TakeWhile stops at the first "tap (NPC) Willie" line met after step Initial4 is saved as
		// done; that tap is not played, so step 4 is done and step 5 is not.
		foreach (string action in TutorialInput().TakeWhile(a => a != "tap (NPC) Willie" || !Client.GetBool(Tutorial.keyPrefix + "Tutorial_Initial4")))
			Program.Do(action);
		Player.Step(2f);

		GameRun.Launch(keepSave: true);
		Assert.Null(Player.Find("Tutorial_Initial4"));
		Assert.True(GameRun.Shows("Tutorial_Initial5/Text: Tap Willie."), Player.Screen());
		// The tutorial as a whole is still unfinished after the relaunch.
		Assert.False(Client.GetBool("Tutorial_initialParkComplete"));

		Assert.True(Player.Tap("(NPC) Willie"));
		Player.Step(3f);
		Assert.True(GameRun.Shows("Tutorial_Initial6/Text: Start Willie's task."), Player.Screen());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AtLevelFourTheLandTutorialGivesWilliesLandQuestAndLeadsToTheLandsPurchase()
	{
		GameRun.Launch();
		foreach (string step in new[] { "Tutorial_LandExpansion0", "Tutorial_LandExpansion1", "Tutorial_LandExpansion2" })
			Client.SetBool(Tutorial.keyPrefix + step, false);
		MainControlScript.SaveNow();
		// Launch marks these three steps done; clearing them, saving and relaunching makes the
		// game read them as not yet done.
		MainControlScript main = GameRun.Launch(keepSave: true);
		Player.Tap("btn_Edit");
		// Before level 4 the land either cannot be tapped or opens no purchase menu; the && lets
		// either case pass.
		Assert.False(Player.Tap("East Meadow") && PurchaseConfirmMenu.Ref.isOpen);
		Player.Tap("Done Button");

		main.AdjustXP(500);
		// 500 XP crosses several levels; each pass closes the level-up and event menus so they do
		// not cover the tutorial.
		for (int i = 0; i < 4; i++)
		{
			Player.Step(2f);
			foreach (string menu in new[] { "LevelUpMenuScript", "EventStartMenu", "MicroEventStartMenu" })
				Player.Tap(menu + "/MenuRoot/CloseButton");
		}
		Player.Step(2f);
		Assert.Equal(4, main.PlayerLevel);
		// The land quest must be accepted exactly once among the player's quests.
		Assert.Single(main.quests, q => q.questID == "2e5248a4-4514-48f4-9ce4-d8dca9581e17" && q.state == QuestState.accepted);
		Assert.True(GameRun.Shows("Tutorial_LandExpansion0/Text"), Player.Screen());
		Player.Step(1f);
		// Escape moves the tutorial on from its first step to the one that asks for the land tap.
		Player.Key(KeyCode.Escape);
		Player.Step(1f);
		Assert.True(GameRun.Shows("Tutorial_LandExpansion1/Text: Tap the land to clear it."), Player.Screen());
		Player.Tap("btn_Edit");
		Assert.True(Player.Tap("East Meadow"));
		Player.Step(1f);
		Assert.True(GameRun.Shows("Tutorial_LandExpansion2/Text"), Player.Screen());
		int xp = main.PlayerXP;
		Assert.True(Player.Tap("ConfirmPurchase"));
		Player.Step(1f);
		// Buying the land adds 20 XP.
		Assert.Equal(xp + 20, main.PlayerXP);

		// The expansion's finish time is saved under a key built from its id, and step 1 is
		// recorded as done.
		Assert.True(Client.HasKey("Expansion_23ea8581-86f8-5837-bbcc-4e4a1de8aedc_FinishTime"));
		Assert.True(Client.GetBool(Tutorial.keyPrefix + "Tutorial_LandExpansion1"));
		Assert.Empty(Player.Exceptions);
	}
}
