/*
 * Each test launches, places objects through GameRun.Place, enters edit mode with btn_Edit, then
 * checks positions, currencies, Inventory counts and the saved decorations. Select taps a placed
 * object and asserts it became ParkSceneScript's CurrentEditObject; Saved reads the decoration
 * list back from the "decorations" save string, so it sees only what edit mode has written out.
 * In-memory counts and saved counts are checked separately where they can differ, as with
 * cancelled paths.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Editing the park from its edit button: moving, selling, storage, paths, land and the confirm dialog.</summary>
public class EditTests : IDisposable
{
	/// <summary>
	/// Ids matched against decoration toolIds, inventory items and save keys.
	/// </summary>
	const string WoodenBench = "46a92cd6-5b4e-56e4-8d6b-ea08d6a79e18";
	const string WelcomeSign = "b5505e54-f91d-576b-838d-4697feb2c6b6";
	const string EastMeadow = "23ea8581-86f8-5837-bbcc-4e4a1de8aedc";

	/// <summary>
	/// Runs after every test, since xUnit disposes the instance each test used.
	/// </summary>
	public void Dispose() { Player.Reset(); }

	/// <summary>In edit mode, a tap on a placed object selects it.</summary>
	static void Select(string placed)
	{
		Assert.True(Player.Tap("ParentOfAllPlaceableObjects/" + placed));
		Player.Step(0.2f);
		// Comparing names confirms the tap reached the object and made it the one being edited.
		Assert.Equal(placed, ParkSceneScript.m.CurrentEditObject.name);
	}

	static Decoration Saved(string toolId)
	{
		// Gives the first saved decoration with the toolId, or null when none is saved.
		return Decoration.DeserializeList(Client.GetString("decorations")).FirstOrDefault(d => d.toolId == toolId);
	}

	[Fact]
	public void AnObjectDraggedToAFreeSpotIsKeptThere()
	{
		GameRun.Launch();
		GameObject bench = GameRun.Place("ButtonDecorations", "000 Wooden Bench", "Wooden Bench");
		Assert.True(Player.Tap("btn_Edit"));

		// Drag takes a target x and z (see the factory drag below); the bench is moved to 60, 60.
		Assert.True(Player.Drag("ParentOfAllPlaceableObjects/Wooden Bench", 60f, 60f));
		Player.Step(0.2f);
		Assert.Same(bench, ParkSceneScript.m.CurrentEditObject);
		Assert.True(Player.Tap("btnEdit_Confirm"));
		Player.Step(1.5f);

		Decoration saved = Saved(WoodenBench);
		// The saved spot is within one unit of the drag target on both axes.
		Assert.InRange(saved.posX, 59f, 61f);
		Assert.InRange(saved.posY, 59f, 61f);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AnObjectDraggedOntoAnotherIsRefusedAndGoesBack()
	{
		GameRun.Launch();
		GameObject bench = GameRun.Place("ButtonDecorations", "000 Wooden Bench", "Wooden Bench");
		Vector3 benchSpot = bench.transform.position;
		GameObject factory = GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		Player.Tap("btn_Edit");

		// The target is the factory's own x and z, so the bench would overlap it.
		Player.Drag("ParentOfAllPlaceableObjects/Wooden Bench", factory.transform.position.x, factory.transform.position.z);
		Player.Step(0.2f);
		Player.Tap("btnEdit_Confirm");
		Assert.True(GameRun.Shows("NoticeMenuScript/MenuRoot/Message: There's no room to place this"), Player.Screen());
		Player.Tap("Done Button");
		Player.Step(0.5f);

		// The refused move puts the bench back exactly where it was and returns the park to its
		// Normal state.
		Assert.Equal(benchSpot, bench.transform.position);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, ParkSceneScript.m.parkState);
	}

	[Fact]
	public void ASoldDecorationPaysItsSellPriceAndLeavesTheParkAndTheInventory()
	{
		MainControlScript main = GameRun.Launch();
		GameRun.Place("ButtonDecorations", "000 Wooden Bench", "Wooden Bench");
		// Placing the bench puts one into the inventory.
		Assert.Equal(1, Inventory.GetItemQuantity(WoodenBench));
		Player.Tap("btn_Edit");
		Select("Wooden Bench");

		Assert.True(Player.Tap("btnEdit_Sell"));
		Assert.True(GameRun.Shows("SellMenuScript/MenuRoot/SellPrice: 15"), Player.Screen());
		Assert.True(Player.Tap("YesButton"));
		Player.Step(1.5f);

		// 500 − 30 paid for the bench + 15 back from the sale = 485.
		Assert.Equal(485, main.PlayerSoftCurrency);
		Assert.Equal(0, Inventory.GetItemQuantity(WoodenBench));
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/Wooden Bench"));
		// The sold bench is gone from the save as well as from the park.
		Assert.Null(Saved(WoodenBench));
	}

	[Fact]
	public void AZeroCostObjectOrABuildingInUseIsNotSold()
	{
		MainControlScript main = GameRun.Launch();
		// A redeemable sign is placed without a price, which makes it a zero-cost object.
		Inventory.IncrementItemRedeemableQuantity(WelcomeSign, 1);
		GameRun.Place("ButtonDecorations", "000 Welcome Sign", "Welcome Sign");
		GameRun.Place("ButtonBuildings", "000 Fishing Hole", "Fishing Hole");
		Player.Step(121f);
		Player.Tap("btn_Edit");

		Select("Welcome Sign");
		Player.Tap("btnEdit_Sell");
		Assert.True(GameRun.Shows("Message: This item is too important to be sold!"), Player.Screen());

		// A character's task at the hole: the task is in progress and holds it.
		var task = new TaskData { inProgress = true };
		// attachedToDecoration is non-public, so reflection sets it to the hole's Decoration found
		// by LayoutScript.
		typeof(TaskData).GetField("attachedToDecoration", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(task, LayoutScript.Ref.getDecoration(Player.Find("ParentOfAllPlaceableObjects/Fishing Hole")));
		main.taskDatas.Add(task);
		Select("Fishing Hole");
		Player.Tap("btnEdit_Sell");
		Assert.True(GameRun.Shows("Message: Cannot be sold right now, in use!"), Player.Screen());
		// The refusal comes before the sell menu opens.
		Assert.False(UnityEngine.Object.FindObjectOfType<SellMenuScript>().isOpen);
		// Bucks stay at 100, so neither refused sale paid anything.
		Assert.Equal(100, main.PlayerSoftCurrency);
	}

	[Fact]
	public void AStoredObjectLeavesTheParkAndIsPlacedBackFromTheInventoryForFree()
	{
		MainControlScript main = GameRun.Launch();
		GameRun.Place("ButtonDecorations", "000 Wooden Bench", "Wooden Bench");
		Player.Tap("btn_Edit");
		Select("Wooden Bench");

		// Storing asks first; its Yes option is tapped below.
		Assert.True(Player.Tap("btnEdit_Storage"));
		Assert.True(GameRun.Shows("Option Template/Label: Yes"), Player.Screen());
		Assert.True(Player.Tap("Option Template"));
		Player.Step(1.5f);
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/Wooden Bench"));
		Assert.Equal(0, Inventory.GetItemQuantity(WoodenBench));
		// The stored bench moves from the inventory count to the InventoryStored_ count.
		Assert.Equal(1, Client.GetInt("InventoryStored_" + WoodenBench));
		Assert.Null(Saved(WoodenBench));

		Player.Tap("Done Button");
		Assert.True(Player.Tap("btn_inventory"));
		Assert.True(Player.Tap("InventoryStorageMenu/MenuRoot/CategoryButtons/ButtonDecorations"));
		Assert.True(Player.Tap("0 - Wooden Bench"));
		Player.Step(0.5f);
		Assert.True(Player.Tap("btnEdit_Confirm"));
		Player.Step(1.5f);

		Assert.NotNull(Saved(WoodenBench));
		Assert.Equal(1, Inventory.GetItemQuantity(WoodenBench));
		// 500 − 30 for the first placing is 470; placing it back from storage costs nothing.
		Assert.Equal(470, main.PlayerSoftCurrency);
	}

	[Fact]
	public void ABuildingUnderConstructionOrWithACharacterIsNotStored()
	{
		GameRun.Launch();
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		Player.Tap("btn_Edit");
		Select("Duck Call Factory");

		Player.Tap("btnEdit_Storage");
		// The factory is still under construction right after placing.
		Assert.True(GameRun.Shows("MessagePopupMenu/MenuRoot/Desc: Building is under construction!"), Player.Screen());
		Player.Tap("Option Template");
		Player.Tap("Done Button");

		// After 61 seconds construction is over, and the factory is now refused for another
		// reason.
		Player.Step(61f);
		Player.Tap("btn_Edit");
		Select("Duck Call Factory");
		Player.Tap("btnEdit_Storage");
		Assert.True(GameRun.Shows("MessagePopupMenu/MenuRoot/Desc: This is too important to put away!"), Player.Screen());
		Assert.NotNull(Player.Find("ParentOfAllPlaceableObjects/Duck Call Factory"));
	}

	[Fact]
	public void PathsLaidWithTheArrowsAreKeptCancelDropsNewOnesAndDeleteRemovesThem()
	{
		GameRun.Launch();
		Player.Tap("btn_Edit");
		Assert.True(Player.Tap("btnEdit_EditPaths"));
		Assert.True(Player.Tap("uiEditPaths/Confirm Button"));
		// Each Arrow tap lays more path; three paths are saved by the relaunch below.
		Assert.True(Player.Tap("Arrow1"));
		Assert.True(Player.Tap("Arrow1"));
		Assert.True(Player.Tap("uiEditPaths/Confirm Button"));
		Player.Step(1.5f);

		GameRun.Launch(keepSave: true);
		Assert.Equal(3, Decoration.DeserializeList(Client.GetString("decorations")).Count(d => d.toolId == "path"));

		Player.Tap("btn_Edit");
		Player.Tap("btnEdit_EditPaths");
		Player.Tap("uiEditPaths/Confirm Button");
		Player.Tap("Arrow0");
		// Arrow0 adds two paths in memory, 3 to 5; Cancel drops them, back to 3.
		Assert.Equal(5, MainControlScript.Instance.decorations.Count(d => d.toolId == "path"));
		Assert.True(Player.Tap("uiEditPaths/Cancel Button"));
		Assert.Equal(3, MainControlScript.Instance.decorations.Count(d => d.toolId == "path"));

		Player.Tap("btnEdit_EditPaths");
		Assert.True(Player.Tap("uiEditPaths/Delete Button"));
		Player.Step(0.5f);
		// Each tap on a path removes one; the loop variable is only a count of three.
		foreach (int i in new[] { 1, 2, 3 })
		{
			Assert.True(Player.Tap("ParentOfAllPlaceableObjects/path"));
			Player.Step(0.1f);
		}
		Player.Tap("uiEditPaths/Confirm Button");
		Player.Step(1.5f);

		// Confirm writes the deletions: no path is left in the save.
		Assert.Equal(0, Decoration.DeserializeList(Client.GetString("decorations")).Count(d => d.toolId == "path"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LandBoughtThroughTheConfirmDialogClearsFinishesForHardCurrencyAndIsSaved()
	{
		MainControlScript main = GameRun.Launch();
		Player.Tap("btn_Edit");
		Assert.True(Player.Tap("East Meadow"));
		// 500 is every buck a new game has, hence 0 after buying.
		Assert.True(GameRun.Shows("PurchaseConfirmMenu/MenuRoot/Cost: 500"), Player.Screen());
		Assert.True(Player.Tap("ConfirmPurchase"));
		Player.Step(1.5f);
		Assert.Equal(0, main.PlayerSoftCurrency);
		// A saved finish time marks the land as still being cleared.
		Assert.True(Client.HasKey("Expansion_" + EastMeadow + "_FinishTime"));

		Player.Tap("East Meadow");
		Assert.True(GameRun.Shows("uiValidPurchase/Timerbar/Time: 59m"), Player.Screen());
		Assert.True(Player.Tap("ButtonCompleteNow"));
		Player.Step(1.5f);

		// Complete Now took 4 of the 10 hard currency, and removed the finish time.
		Assert.Equal(6, main.PlayerHardCurrency);
		Assert.False(Client.HasKey("Expansion_" + EastMeadow + "_FinishTime"));
		Assert.Equal(1, Inventory.GetItemQuantity(EastMeadow));
		// Once finished, the land object is removed from the park.
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/East Meadow"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheConfirmDialogsCloseChargesNothingAndTooLittleCurrencyOpensTheCurrencyTab()
	{
		MainControlScript main = GameRun.Launch();
		Player.Tap("btn_Edit");
		Player.Tap("East Meadow");
		Assert.True(Player.Tap("PurchaseConfirmMenu/MenuRoot/CloseButton"));
		Player.Step(0.5f);
		// Closing the dialog charges nothing and starts no clearing.
		Assert.Equal(500, main.PlayerSoftCurrency);
		Assert.False(Client.HasKey("Expansion_" + EastMeadow + "_FinishTime"));

		// 499 is one short of the 500 price, so the confirm opens the store's Currency tab
		// instead.
		main.AdjustSoftCurrency(-1);
		Player.Tap("East Meadow");
		Assert.True(GameRun.Shows("Desc: Are you sure you want to buy this land expansion?"), Player.Screen());
		Player.Tap("ConfirmPurchase");
		Player.Step(1f);
		Assert.True(GameRun.Shows("CategoryText: Currency"), Player.Screen());
		Assert.Equal(499, main.PlayerSoftCurrency);
	}

	[Fact]
	public void AHardCurrencyPriceAsksFirstOnlyWithTheSpendConfirmOption()
	{
		MainControlScript main = GameRun.Launch();
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		// The option is read when Complete Now is tapped, so it is set first.
		Client.SetBool("Options_HardCurrencySpendConfirm", true);

		Player.Tap("ParentOfAllPlaceableObjects/Duck Call Factory");
		Player.Tap("ButtonCompleteNow");
		Player.Step(0.5f);
		Assert.True(GameRun.Shows("PurchaseConfirmMenu/MenuRoot/Desc: Are you sure you want to buy Complete Now?"), Player.Screen());
		// Nothing is paid while the confirm dialog is open.
		Assert.Equal(10, main.PlayerHardCurrency);
		Player.Tap("ConfirmPurchase");
		Player.Step(1f);

		// Confirming pays 1 and finishes the factory, bringing Willie out.
		Assert.Equal(9, main.PlayerHardCurrency);
		Assert.NotNull(Player.Find("(NPC) Willie"));
	}
}
