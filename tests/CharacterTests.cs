/*
 * Each test launches the game, drives it with Player taps and Player.Step time steps, then checks
 * MainControlScript's numbers, Inventory counts, values saved through Client and what
 * GameRun.Shows finds on screen. Every test starts from GameRun.Launch, directly or through
 * WithBuilding. TakeWilliesFirstQuest and StartCarving are chained: carving needs the first quest
 * already taken. QuestOf reads quests from the live MainControlScript.Instance, so it only works
 * after a launch.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Characters at work: tasks, their speed-up, quests, unlocking a character and finding an item.</summary>
public class CharacterTests : IDisposable
{
	/// <summary>
	/// Ids matched against task unique ids, quest ids, inventory items and save keys; they must
	/// match the game's data exactly.
	/// </summary>
	const string Willie = "8793dc5f-ab45-461d-a756-e90ad096ee67";
	const string Earl = "ec94a4e8-aaac-5ecd-957d-44d80251cecc";
	const string CarveDuckCalls = "c3d06d4c-1a28-5e70-b577-222b8d408ec1";
	const string DuckFeather = "3cf7ad0c-36b1-5d85-9005-676cac2ca1dd";
	const string WilliesCarving = "ce4cf43e-9e4d-5e37-a081-f5e597568f74";
	const string FeathersForWillie = "514d311a-5f0f-5542-8a12-fd100a2f8403";

	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so Player.Reset runs
	/// after every test, even one whose assertion failed.
	/// </summary>
	public void Dispose() { Player.Reset(); }

	/// <summary>A new game that has bought and built a character's building (its price is paid, then completed now).</summary>
	static MainControlScript WithBuilding(string item, string building)
	{
		MainControlScript main = GameRun.Launch();
		GameRun.Build(null, item, building);
		return main;
	}

	/// <summary>Taps Willie, who lives in the park: he gives his first quest and says why (skipped), then it shows; closes it.</summary>
	static void TakeWilliesFirstQuest()
	{
		// Player.Screen() is the assertion's failure message, so a tap that finds nothing reports
		// what was on screen; the Step after each tap gives the next menu time to open.
		Assert.True(Player.Tap("(NPC) Willie"));
		Player.Step(1f);
		Assert.True(Player.Tap("SkipDialogButton"), Player.Screen());
		Player.Step(1f);
		Assert.True(Player.Tap("QuestMenu/MenuRoot/CloseButton"), Player.Screen());
		Player.Step(1f);
	}

	/// <summary>Willie's first quest taken, his task menu opens; then starts Carve Duck Calls.</summary>
	static void StartCarving()
	{
		// The first quest comes first because, per the summary, Willie's task menu opens only once
		// it is taken.
		TakeWilliesFirstQuest();
		Assert.True(Player.Tap("(NPC) Willie"));
		Player.Step(3f);
		Assert.True(Player.Tap("Carve Duck Calls/uiUnLocked/StartButton"), Player.Screen());
		Player.Step(3f);
	}

	/// <summary>
	/// Gives null when no quest has the id, so a caller reading .state on a missing quest throws
	/// NullReferenceException.
	/// </summary>
	static Quest QuestOf(string id) { return MainControlScript.Instance.quests.FirstOrDefault(q => q.questID == id); }

	[Fact]
	public void ATaskStartedFromTheTaskMenuRunsAndIsCollectedForItsRewards()
	{
		MainControlScript main = GameRun.Launch();
		TakeWilliesFirstQuest();
		Player.Tap("(NPC) Willie");
		Player.Step(3f);
		// Deliver Duck Calls is listed with its level 2 requirement but has no start button at
		// level 1, which the Null check proves.
		Assert.True(GameRun.Shows("Carve Duck Calls/Level Unlocked: LVL / 1"), Player.Screen());
		Assert.True(GameRun.Shows("Deliver Duck Calls/Level Unlocked: LVL / 2"));
		Assert.Null(Player.Find("Deliver Duck Calls/uiUnLocked/StartButton"));
		Assert.True(Player.Tap("Carve Duck Calls/uiUnLocked/StartButton"));
		Player.Step(3f);
		TaskData task = main.taskDatas.Single();
		// A task's uniqueId is the character id and the task id joined by an underscore.
		Assert.Equal(Willie + "_" + CarveDuckCalls, task.uniqueId);
		// The window leaves room for the seconds stepped after the start tap.
		Assert.InRange((task.finishTime.time - InternetChecker.dateTimeNow).TotalSeconds, 50, 60);
		Assert.Contains(Willie + "_" + CarveDuckCalls, Client.GetString("tasks"));
		Assert.NotNull(Player.Find("_taskPrefabContainer/DuckCallTruck(Clone)"));

		Player.Tap("(NPC) Willie");
		Assert.True(GameRun.Shows("TaskInProgressMenu/MenuRoot/Desc: Carve Duck Calls"), Player.Screen());
		Player.Tap("TaskInProgressMenu/MenuRoot/CloseButton");

		// Sixty seconds lets the running task finish; the next tap on Willie collects it.
		Player.Step(60f);
		// Feathers are counted before collecting so the check below is a difference, not a total.
		int feathers = Inventory.GetItemQuantity(DuckFeather);
		Assert.True(Player.Tap("(NPC) Willie"));
		Player.Step(2f);

		// The task's 10 XP and 25 bucks, and Willie's first quest, done by it: 15 XP, 50 bucks and 2 feathers.
		Assert.Equal(25, main.PlayerXP);
		// 575 is the 500 bucks of a new game plus the task's 25 and the quest's 50.
		Assert.Equal(575, main.PlayerSoftCurrency);
		Assert.Empty(main.taskDatas);
		Assert.DoesNotContain(CarveDuckCalls, Client.GetString("tasks"));
		// Up to two feathers above the quest's 2 are allowed, since Carve Duck Calls is also
		// listed as a drop place for Duck Feather.
		Assert.InRange(Inventory.GetItemQuantity(DuckFeather) - feathers, 2, 4);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ASpeedUpFinishesATaskForHardCurrencyAndIsRefusedWithoutEnough()
	{
		MainControlScript main = GameRun.Launch();
		StartCarving();
		Player.Tap("(NPC) Willie");
		Player.Tap("TaskInProgressMenu/MenuRoot/ButtonSpeedUp");
		Player.Step(0.5f);

		// A new game has 10 hard currency; 10 − 9 leaves 1, too few for the speed-up, so the store
		// opens on its Currency tab and the task keeps running.
		main.AdjustHardCurrency(-9);
		Player.Tap("BuySpeedUp");
		Player.Step(1f);
		Assert.True(GameRun.Shows("CategoryText: Currency"), Player.Screen());
		Assert.True(main.taskDatas.Single().inProgress);
		Assert.Equal(1, main.PlayerHardCurrency);

		// 1 + 5 = 6; the 4 left after buying means this speed-up cost 2.
		main.AdjustHardCurrency(5);
		Player.Tap("StoreMenuScript/MenuRoot/CloseButton");
		Player.Step(1f);
		Player.Tap("(NPC) Willie");
		Player.Tap("TaskInProgressMenu/MenuRoot/ButtonSpeedUp");
		Player.Step(0.5f);
		Assert.True(Player.Tap("BuySpeedUp"));
		Player.Step(1f);

		Assert.Equal(4, main.PlayerHardCurrency);
		Assert.False(main.taskDatas.Single().inProgress);
	}

	[Fact]
	public void AQuestIsAcceptedWorkedByItsOwnTaskAndByAnItemAndPaysItsRewards()
	{
		MainControlScript main = GameRun.Launch();
		TakeWilliesFirstQuest();
		// Taking the quest from Willie leaves it accepted, not completed.
		Assert.Equal(QuestState.accepted, QuestOf(WilliesCarving).state);

		Assert.True(Player.Tap("Quest Button"));
		Assert.True(Player.Tap("Willie's Carving"));
		Player.Step(0.5f);
		Assert.True(GameRun.Shows("QuestMenu/MenuRoot/QuestName: Willie's Carving"), Player.Screen());
		// The objective's button leads straight to Willie's task menu, checked below.
		Assert.True(Player.Tap("Carve Duck Calls/DoObjectiveButton"));
		Player.Step(4f);
		Assert.True(GameRun.Shows("TasksMenuScript/MenuRoot/CharacterName: Willie"), Player.Screen());
		Assert.True(Player.Tap("Carve Duck Calls/uiUnLocked/StartButton"));
		// 63 seconds covers the task's run with a few seconds to spare.
		Player.Step(63f);
		Player.Tap("(NPC) Willie");
		Player.Step(2f);

		Assert.Equal(QuestState.completed, QuestOf(WilliesCarving).state);
		Assert.True(GameRun.Shows("QuestCompletedMenu/MenuRoot/QuestName: Willie's Carving"), Player.Screen());
		// The same 25 XP as a plain task run: 10 from the task and 15 from the quest.
		Assert.Equal(25, main.PlayerXP);
		Player.Tap("QuestCompletedMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		// Willie says the quest is done.
		Assert.True(Player.Tap("SkipDialogButton"), Player.Screen());
		Player.Step(1f);

		int feathers = Inventory.GetItemQuantity(DuckFeather);
		// The quest's reward supplies at least the 2 feathers the next quest asks for.
		Assert.True(feathers >= 2);
		Player.Tap("(NPC) Willie");
		Player.Step(0.5f);
		Player.Tap("Quest Button");
		Assert.True(Player.Tap("Feathers for Willie"));
		Player.Step(0.5f);
		Assert.True(Player.Tap("Bring 2 Duck Feathers/DoObjectiveButton"));
		Player.Step(2f);

		// Handing in the objective takes exactly the 2 feathers.
		Assert.Equal(feathers - 2, Inventory.GetItemQuantity(DuckFeather));
		Assert.Equal(QuestState.completed, QuestOf(FeathersForWillie).state);
		// One above the 10 hard currency a new game starts with.
		Assert.Equal(11, main.PlayerHardCurrency);
		Player.Step(1.5f);
		// Relaunching from the kept save proves the completed state was saved, not just held in
		// memory.
		GameRun.Launch(keepSave: true, seconds: 16f);
		Assert.Equal(QuestState.completed, QuestOf(FeathersForWillie).state);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AnObjectiveIsCountedOnlyByItsOwnTask()
	{
		MainControlScript main = GameRun.Launch();
		TakeWilliesFirstQuest();
		// 50 XP brings the player to level 2, which unlocks Deliver Duck Calls.
		main.AdjustXP(50);
		Player.Step(3f);
		Player.Tap("LevelUpMenuScript/MenuRoot/CloseButton");
		Player.Step(1f);
		// Level 2 starts the Harvest Festival, whose intro comes up once.
		Assert.True(Player.Tap("EventStartMenu/MenuRoot/CloseButton"), Player.Screen());
		Player.Step(1f);

		Player.Tap("(NPC) Willie");
		Player.Step(3f);
		Assert.True(Player.Tap("Deliver Duck Calls/uiUnLocked/StartButton"), Player.Screen());
		Player.Step(3f);
		Player.Tap("(NPC) Willie");
		// Complete Now finishes the task at once, so the next tap collects it.
		Player.Tap("TaskInProgressMenu/MenuRoot/ButtonCompleteNow");
		Player.Step(2f);
		Player.Tap("(NPC) Willie");
		Player.Step(2f);

		Assert.Empty(main.taskDatas);
		// Finishing Willie's other task leaves the carving quest accepted with no objective
		// counted.
		Assert.Equal(QuestState.accepted, QuestOf(WilliesCarving).state);
		Assert.Empty(QuestOf(WilliesCarving).objectivesCompleted);
	}

	[Fact]
	public void ALockedCharacterIsUnlockedByHandingInWhatItNeeds()
	{
		// Earl appears once the Bait Shop is built.
		MainControlScript main = WithBuilding("001 Bait Shop", "Bait Shop");
		Assert.Equal(0, Inventory.GetItemQuantity(Earl));
		Assert.True(Player.Tap("(NPC) Earl"));
		Player.Step(0.5f);
		// Earl asks for 2 duck feathers and 1 cedar block, none held yet.
		Assert.True(GameRun.Shows("CharacterUnlockMenu/MenuRoot/Grid/2 Duck Feather/Amount: 0/2"), Player.Screen());
		Assert.True(GameRun.Shows("1 Cedar Block/Amount: 0/1"));

		Inventory.IncrementItemQuantity(DuckFeather, 2);
		Player.Tap("CharacterUnlockMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		Player.Tap("(NPC) Earl");
		Player.Step(0.5f);
		// A single submit hands in both feathers: the count saved under Earl_UnlockCount_<feather>
		// is 2.
		Assert.True(Player.Tap("1 Duck Feather/SubmitButton"), Player.Screen());
		Assert.Equal(2, Client.GetInt(Earl + "_UnlockCount_" + DuckFeather));
		// Earl stays locked until every need is met.
		Assert.Equal(0, Inventory.GetItemQuantity(Earl));
		// The block bought from its info menu can be handed in at once.
		Player.Tap("2 Cedar Block/ItemInfoButton");
		Player.Step(0.5f);
		Player.Tap("Buy");
		Player.Step(1f);
		Assert.True(Player.Tap("2 Cedar Block/SubmitButton"), Player.Screen());

		// Earl's quantity of 1 marks him unlocked, and both feathers are used up.
		Assert.Equal(1, Inventory.GetItemQuantity(Earl));
		Assert.Equal(0, Inventory.GetItemQuantity(DuckFeather));
		Player.Step(1f);
		Assert.True(Player.Tap("(NPC) Earl"));
		Player.Step(2f);
		Assert.True(GameRun.Shows("TasksMenuScript/MenuRoot/CharacterName: Earl"), Player.Screen());
		// Earl's task list also holds Carve Duck Calls.
		Assert.True(GameRun.Shows("Table/Carve Duck Calls/Name: Carve Duck Calls"), Player.Screen());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AnItemsDropPlacesAreListedGoToFindsTheCharacterAndBuyingGoesThroughTheConfirmDialog()
	{
		MainControlScript main = GameRun.Launch();
		// Marking the first quest completed directly offers Feathers for Willie without running
		// the carving task.
		QuestOf(WilliesCarving).state = QuestState.completed;
		Player.Tap("(NPC) Willie");
		Player.Step(0.5f);
		Player.Tap("Quest Button");
		Player.Tap("Feathers for Willie");
		Player.Step(0.5f);
		Assert.True(Player.Tap("Bring 2 Duck Feathers/ItemInfoBtn"));
		Player.Step(0.5f);
		Assert.True(GameRun.Shows("ItemLocateMenu/MenuRoot/TitleText: Duck Feather"), Player.Screen());
		Assert.True(GameRun.Shows("0 Carve Duck Calls/Desc: Carve Duck Calls"));

		Assert.True(Player.Tap("0 Carve Duck Calls/FindItem"));
		Player.Step(4f);
		// Find Item closes the locate menu and opens the task menu of the character who can drop
		// the item.
		Assert.False(ItemLocateMenu.Ref.isOpen);
		Assert.True(GameRun.Shows("TasksMenuScript/MenuRoot/CharacterName: Willie"), Player.Screen());
		Player.Tap("TasksMenuScript/MenuRoot/Anchor Right/CloseButton");
		Player.Step(2f);

		Player.Tap("Quest Button");
		Player.Tap("Feathers for Willie");
		Player.Step(0.5f);
		Player.Tap("Bring 2 Duck Feathers/ItemInfoBtn");
		Player.Step(0.5f);
		// Plus raises the amount bought to 2, shown at a cost of 2.
		Assert.True(Player.Tap("Plus"));
		Assert.True(GameRun.Shows("PurchaseItem/Cost: 2"), Player.Screen());
		Assert.True(Player.Tap("Buy"));
		Player.Step(1f);
		Assert.Equal(2, Inventory.GetItemQuantity(DuckFeather));
		// 10 − 2 = 8 hard currency for the 2 feathers.
		Assert.Equal(8, main.PlayerHardCurrency);
		Assert.Empty(Player.Exceptions);
	}
}
