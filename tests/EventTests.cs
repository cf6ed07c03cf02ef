/*
 * Tests cover the Harvest Festival and its acorn currency, buying the event character Maggie, the
 * Runaway Ducklings micro event, and timers shifted when a valid clock arrives late. AtLevelTwo
 * and GatherAcorns give the common start and the task that earns acorns; Acorns and Key read the
 * single event's amount and its save keys. The clock test changes static switches on RGTimeServer,
 * RG_PopUp and MainControlScript, so Dispose puts them back before Player.Reset for the tests that
 * follow.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Live and micro events, buying an event character, and timers moved by a clock that arrives late.</summary>
public class EventTests : IDisposable
{
	/// <summary>
	/// Ids matched against event, currency, character, task and quest data and save keys.
	/// </summary>
	const string Festival = "b6f07e19-ed71-578a-bf76-7cb5091450b7";
	const string Acorn = "69fc7dfb-8a3c-5810-a503-f59bb91806ad";
	const string Maggie = "27b53958-8faf-5e81-be1a-44c1ccb40496";
	const string AcornTask = "7a496697-a22e-5252-8c41-6b99d82d0554";
	const string AcornHunt = "d3c776d1-e222-5c1f-ac6b-662e6d8ef4e2";
	const string Ducklings = "c0bceaec-6cb4-5938-bd1e-8ca845ac377f";

	public void Dispose()
	{
		// These are static, so a changed value would carry into every later test.
		RGTimeServer.ClockOffset = TimeSpan.Zero;
		RG_PopUp.IsNetworkAvailable = true;
		MainControlScript.requireInternetOnAppLaunch = true;
		Player.Reset();
	}

	/// <summary>
	/// Single throws unless exactly one event is loaded.
	/// </summary>
	static int Acorns() { return EventManager.m.events.Single().currencyData.Amount; }

	/// <summary>
	/// Builds a festival save key, as in MainEventData_&lt;festival&gt;_CurrencyCollected.
	/// </summary>
	static string Key(string name) { return "MainEventData_" + Festival + "_" + name; }

	/// <summary>A new game where Willie has given his first quest (its words skipped, the quest closed), brought to level 2; the level-up menu closed.</summary>
	static MainControlScript AtLevelTwo()
	{
		MainControlScript main = GameRun.Launch();
		Player.Tap("(NPC) Willie");
		Player.Step(1f);
		Player.Tap("SkipDialogButton");
		Player.Step(1f);
		Player.Tap("QuestMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		// 50 XP takes a new game from level 1 to 2.
		main.AdjustXP(50);
		Player.Step(3f);
		Player.Tap("LevelUpMenuScript/MenuRoot/CloseButton");
		Player.Step(1f);
		return main;
	}

	/// <summary>Willie gathers golden acorns: the task started from his menu, a minute, collected.</summary>
	static void GatherAcorns()
	{
		Player.Tap("(NPC) Willie");
		Player.Step(3f);
		Assert.True(Player.Tap("Gather Golden Acorns/uiUnLocked/StartButton"), Player.Screen());
		// 63 seconds covers the task's run before the collecting tap.
		Player.Step(63f);
		Player.Tap("(NPC) Willie");
		Player.Step(2f);
	}

	[Fact]
	public void TheFestivalStartsByItsDatesAtItsLevelIsEarnedByATaskPaysAThresholdOnceAndEnds()
	{
		MainControlScript main = GameRun.Launch();
		Player.Step(2f);
		// Within its dates the festival still waits for level 2.
		Assert.False(EventManager.m.events.Single().active);

		main = AtLevelTwo();
		Assert.True(EventManager.m.events.Single().active);
		Assert.True(GameRun.Shows("TopBar/Currencies/CurrencyTemplate/CurrencyAmount: 0"), Player.Screen());
		Assert.NotNull(Player.Find("SharedEventsActiveDisplay/Grid/Template"));
		Assert.NotNull(Player.Find("BuildingSpawn/AcornStand(Clone)"));
		Assert.True(GameRun.Shows("uiIntro/TitleText: Harvest Festival"), Player.Screen());
		Assert.True(Player.Tap("uiIntro/StartButton"));
		Player.Step(1f);
		Assert.Equal(QuestState.accepted, main.quests.Single(q => q.questID == AcornHunt).state);

		int bucks = main.PlayerSoftCurrency;
		GatherAcorns();
		Assert.Equal(10, Acorns());
		// The total collected is saved as a string: one gather gives "10".
		Assert.Equal("10", Client.GetString(Key("CurrencyCollected")));
		// Reaching 10 acorns pays the 100 bucks prize.
		Assert.Equal(bucks + 100, main.PlayerSoftCurrency);
		Assert.Equal(QuestState.completed, main.quests.Single(q => q.questID == AcornHunt).state);
		Player.Tap("QuestCompletedMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		Assert.True(GameRun.Shows("MessagePopupMenu/MenuRoot/Desc: You have unlocked: 100 Bucks!"), Player.Screen());
		Player.Tap("Option Template");
		Player.Step(1f);
		// Acorns added with the third argument true leave the saved total at "10".
		main.AdjustCurrency(5, Acorn, true);
		Assert.Equal("10", Client.GetString(Key("CurrencyCollected")));

		GatherAcorns();
		// The 100 bucks prize is not paid a second time; the next prize, a bench, comes up
		// instead.
		Assert.Equal(bucks + 100, main.PlayerSoftCurrency);
		Assert.True(GameRun.Shows("EventPrize/ItemDesc: You have unlocked: Wooden Bench!"), Player.Screen());
		Assert.True(Player.Tap("Option Template#2"));
		Player.Step(1.5f);
		Assert.Equal(1, Inventory.GetItemRedeemableQuantity("46a92cd6-5b4e-56e4-8d6b-ea08d6a79e18"));

		main = GameRun.Launch(keepSave: true);
		// 10 + 10 from the two gathers; the 5 added directly are not in it.
		Assert.Equal("20", Client.GetString(Key("CurrencyCollected")));
		Assert.True(Client.GetBool(Key("IntroMenuShown")));
		Assert.True(EventManager.m.events.Single().active);

		// An end date a day back ends the festival on the next Step: its currency display, its
		// quest and its Initialized flag all go.
		EventManager.m.events.Single().endDate = InternetChecker.dateTimeNow.AddDays(-1);
		Player.Step(2f);
		Assert.False(EventManager.m.events.Single().active);
		Assert.Null(Player.Find("TopBar/Currencies/CurrencyTemplate"));
		Assert.DoesNotContain(main.quests, q => q.questID == AcornHunt);
		Assert.False(Client.GetBool(Key("Initialized")));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheEventCharacterIsBoughtForTheEventCurrencyAndComesBackOnASecondStart()
	{
		MainControlScript main = AtLevelTwo();
		Player.Tap("EventStartMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		Assert.Equal(0, Inventory.GetItemQuantity(Maggie));

		// 25 acorns, as tasks would earn them: the festival's two prizes come up first.
		main.AdjustCurrency(25, Acorn);
		Player.Step(1f);
		Player.Tap("Option Template");
		Player.Step(1f);
		Player.Tap("Option Template#2");
		Player.Step(1f);
		Assert.True(Player.Tap("SharedEventsActiveDisplay/Grid/Template"));
		Player.Step(1f);
		Assert.True(Player.Tap("uiMain/EventStoreButton"), Player.Screen());
		Player.Step(1f);
		// Maggie costs 30 acorns, so the tap below with 25 buys nothing.
		Assert.True(GameRun.Shows("000 Maggie/CostText: 30"), Player.Screen());
		Player.Tap("000 Maggie");
		Player.Step(1f);
		Assert.Equal(25, Acorns());
		Assert.Equal(0, Inventory.GetItemQuantity(Maggie));

		// 25 + 5 = 30, exactly her price, leaving 0 after buying.
		main.AdjustCurrency(5, Acorn);
		Player.Tap("StoreMenuScript/MenuRoot/CloseButton");
		Player.Step(1f);
		Player.Tap("SharedEventsActiveDisplay/Grid/Template");
		Player.Step(1f);
		Player.Tap("uiMain/EventStoreButton");
		Player.Step(1f);
		Assert.True(Player.Tap("000 Maggie"), Player.Screen());
		Player.Step(1.5f);
		Assert.Equal(0, Acorns());
		Assert.Equal(1, Inventory.GetItemQuantity(Maggie));
		Assert.Contains(Maggie, Client.GetString("Event_CharactersPurchased"));
		Assert.True(Player.Tap("(NPC) Maggie"));
		Player.Step(2f);
		Assert.True(GameRun.Shows("TasksMenuScript/MenuRoot/CharacterName: Maggie"), Player.Screen());

		GameRun.Launch(keepSave: true);
		// After relaunching from the save Maggie is placed once, not twice.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ddCharacter>(), c => c.name == "(NPC) Maggie");
		Assert.True(Player.Tap("(NPC) Maggie"));
		Player.Step(2f);
		Assert.True(GameRun.Shows("TasksMenuScript/MenuRoot/CharacterName: Maggie"), Player.Screen());
		Assert.True(GameRun.Shows("Table/Gather Golden Acorns/CurrencyReward: 10"), Player.Screen());

		// Her acorn task runs beside Willie's own: each has its own timer and is paid once, to its own tap.
		Assert.True(Player.Tap("Gather Golden Acorns/uiUnLocked/StartButton"), Player.Screen());
		Player.Step(2f);
		Player.Tap("(NPC) Willie");
		Player.Step(2f);
		Assert.True(Player.Tap("Gather Golden Acorns/uiUnLocked/StartButton"), Player.Screen());
		Player.Step(62f);
		// Read before collecting so the check below is the total plus 10.
		int collected = int.Parse(Client.GetString(Key("CurrencyCollected")));
		Player.Tap("(NPC) Maggie");
		Player.Step(2f);
		Assert.Equal(10, Acorns());
		Assert.Equal((collected + 10).ToString(), Client.GetString(Key("CurrencyCollected")));
		// After Maggie's task is collected only Willie's is left.
		Assert.Single(MainControlScript.Instance.taskDatas, t => t.charID != Maggie);
		Player.Tap("(NPC) Willie");
		Player.Step(2f);
		// 10 + 10: each task pays once, on its own character's tap.
		Assert.Equal(20, Acorns());
		Assert.Empty(MainControlScript.Instance.taskDatas);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheDucklingsRollInArePaidForEachCatchAndTheLastAndTimeOut()
	{
		MainControlScript main = AtLevelTwo();
		Player.Tap("EventStartMenu/MenuRoot/CloseButton");
		MicroEventData ducklings = MicroEventManager.m.microEvents.Single();
		// Steps a minute at a time, at most ten, until the start menu opens.
		for (int minute = 0; minute < 10 && !MicroEventStartMenu.Ref.isOpen; minute++) Player.Step(60f);
		Assert.True(GameRun.Shows("MicroEventStartMenu/MenuRoot/TitleText: Runaway Ducklings"), Player.Screen());
		Player.Tap("MicroEventStartMenu/MenuRoot/CloseButton");
		Player.Step(8f);

		int bucks = main.PlayerSoftCurrency, hard = main.PlayerHardCurrency;
		// Catching one duckling pays 5 bucks.
		Assert.True(Player.Tap(Swarm()[0]), Player.Screen());
		Player.Step(1f);
		Assert.Equal(bucks + 5, main.PlayerSoftCurrency);
		// 125 seconds lets the ducklings time out: the event ends with none left, and its start
		// menu is saved as shown.
		Player.Step(125f);
		Assert.False(ducklings.active);
		Assert.Equal("0", Client.GetString(ducklings.saveDataKeyPrefix + "remainingZombies"));
		Assert.Equal("True", Client.GetString(ducklings.saveDataKeyPrefix + "DidShowMicroEventStartMenu"));

		// Waits for a swarm of at least 3; the start menu does not open again.
		for (int minute = 0; minute < 10 && Swarm().Length < 3; minute++) Player.Step(60f);
		Assert.False(MicroEventStartMenu.Ref.isOpen);
		foreach (string duckling in Swarm()) Player.Tap(duckling);
		Player.Step(2f);
		// After the first catch's 5, the second swarm brings 15 more bucks and 1 hard currency.
		Assert.Equal(bucks + 20, main.PlayerSoftCurrency);
		Assert.Equal(hard + 1, main.PlayerHardCurrency);
		Assert.False(ducklings.active);
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>The ducklings running about, by name.</summary>
	static string[] Swarm()
	{
		return UnityEngine.Object.FindObjectsOfType<ddCharacterSwarm>().Select(duckling => duckling.name).ToArray();
	}

	[Fact]
	public void AFestivalBeforeItsStartDateDoesNotStart()
	{
		MainControlScript main = GameRun.Launch();
		EventManager.m.events.Single().startDate = InternetChecker.dateTimeNow.AddDays(1);
		// 60 XP reaches level 2, but a start date a day ahead keeps the festival off.
		main.AdjustXP(60);
		Player.Step(3f);

		Assert.Equal(2, main.PlayerLevel);
		Assert.False(EventManager.m.events.Single().active);
	}

	[Fact]
	public void AClockThatArrivesLateMovesTheRunningTimersByTheGapButNotAGapUnder15Seconds()
	{
		// Without these the offline launch could not reach the park; the two-hour offset makes the
		// late clock differ by that much.
		MainControlScript.requireInternetOnAppLaunch = false;
		RG_PopUp.IsNetworkAvailable = false;
		RGTimeServer.ClockOffset = TimeSpan.FromHours(2);
		MainControlScript main = GameRun.Launch();
		Assert.Equal("ParkScene", Application.loadedLevelName);
		Assert.False(InternetChecker.m.hasValidTime);
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		DateTime finish = main.concessionDatas.Single().constructionFinishTime.time;

		// With the network back, retry lets InternetChecker get a valid time on the next Step.
		RG_PopUp.IsNetworkAvailable = true;
		InternetChecker.m.retry = true;
		Player.Step(0.5f);
		Assert.True(InternetChecker.m.hasValidTime);
		// The running construction finish moves by the two-hour gap.
		Assert.InRange((main.concessionDatas.Single().constructionFinishTime.time - finish).TotalMinutes, 119.9, 120.1);

		// A 10-second gap is under 15 seconds, so the finish time is left as it was.
		RGTimeServer.ClockOffset = TimeSpan.FromSeconds(10);
		RG_PopUp.IsNetworkAvailable = false;
		main = GameRun.Launch();
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		finish = main.concessionDatas.Single().constructionFinishTime.time;
		RG_PopUp.IsNetworkAvailable = true;
		InternetChecker.m.retry = true;
		Player.Step(0.5f);
		Assert.Equal(finish, main.concessionDatas.Single().constructionFinishTime.time);
	}
}
