/*
 * Buys through the park's store with taps and frames, then checks currency and save: cost taken
 * only on confirm, the tab the store opens on, refusal for too few bucks or a locked item,
 * finishing a build for hard currency, collecting from a Fishing Hole, a currency pack raised as a
 * billing event, and ad buttons that give nothing.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The store from the park's store button: buying and placing, building, collecting, currency packs and ads.</summary>
public class StoreTests : IDisposable
{
	const string DuckCallFactory = "a32107b5-e194-4f5a-8935-1ada7e3a4647";
	/// <summary>
	/// Product id passed in the purchase event the currency-pack test raises.
	/// </summary>
	const string GoldPack = "com.example.parkgame.gold_small";

	public void Dispose() { Player.Reset(); }

	/// <summary>Store button, a tab, then the item: the item is placed in edit mode, waiting for confirm.</summary>
	static void Buy(string tab, string item)
	{
		Assert.True(Player.Tap("Store Button"));
		Player.Step(0.5f);
		if (tab != null) Assert.True(Player.Tap(tab));
		Assert.True(Player.Tap(item));
		// The item now sits in edit mode; nothing is charged until btnEdit_Confirm.
		Player.Step(0.5f);
	}

	[Fact]
	public void ABoughtBuildingIsChargedOnConfirmKeptInTheSaveAndCancelChargesNothing()
	{
		MainControlScript main = GameRun.Launch();

		Buy(null, "000 Duck Call Factory");
		Assert.Equal(ParkSceneScript.ParkSceneStates.Edit, ParkSceneScript.m.parkState);
		Assert.NotNull(Player.Find("ParentOfAllPlaceableObjects/Duck Call Factory"));
		Assert.True(Player.Tap("btnEdit_Cancel"));
		Player.Step(0.5f);
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/Duck Call Factory"));
		// Cancel removes the placed object and charges nothing.
		Assert.Equal(500, main.PlayerSoftCurrency);

		Buy(null, "000 Duck Call Factory");
		Assert.Equal(500, main.PlayerSoftCurrency);
		Assert.True(Player.Tap("btnEdit_Confirm"));
		Player.Step(1.5f);
		// Confirm takes the 250 bucks, from 500 to 250.
		Assert.Equal(250, main.PlayerSoftCurrency);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, ParkSceneScript.m.parkState);
		// The placed building's id is kept in the "concessions" save string, which the relaunch
		// reads back.
		Assert.Contains(DuckCallFactory, Client.GetString("concessions"));

		main = GameRun.Launch(keepSave: true);
		Assert.Equal(250, main.PlayerSoftCurrency);
		Assert.NotNull(Player.Find("ParentOfAllPlaceableObjects/Duck Call Factory"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void WithEveryCharactersBuildingPlacedTheStoreOpensOnATabThatHasItems()
	{
		GameRun.Launch();
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		GameRun.Place(null, "000 Bait Shop", "Bait Shop");

		Assert.True(Player.Tap("Store Button"));
		Player.Step(0.5f);
		// With both buildings placed, the store still opens on Buildings rather than an empty tab.
		Assert.True(GameRun.Shows("CategoryText: Buildings"), Player.Screen());
		Assert.False(GameRun.Shows("No Items Available"));
	}

	[Fact]
	public void TooLittleCurrencyShowsTheNoticeAndTheCurrencyTabAndALockedItemIsNotBought()
	{
		MainControlScript main = GameRun.Launch();
		Buy(null, "000 Duck Call Factory");
		Player.Tap("btnEdit_Confirm");
		Player.Step(1.5f);

		// With 250 bucks left the Fishing Hole is out of reach; it costs 400 (500 to 100 in the
		// collect test).
		Buy("ButtonBuildings", "000 Fishing Hole");

		Assert.True(GameRun.Shows("PurchaseFailWindow/Text: You don't have enough Bucks to buy this"), Player.Screen());
		Assert.True(GameRun.Shows("CategoryText: Currency"));
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/Fishing Hole"));

		Assert.True(Player.Tap("ButtonDecorations"));
		Assert.True(GameRun.Shows("001 Oak Tree/LockText: Unlocks at Level 2"), Player.Screen());
		// The item shows as locked until level 2, and tapping it neither places it nor charges.
		Assert.True(Player.Tap("001 Oak Tree"));
		Player.Step(0.5f);
		Assert.Null(Player.Find("ParentOfAllPlaceableObjects/Oak Tree"));
		Assert.Equal(250, main.PlayerSoftCurrency);
	}

	[Fact]
	public void ABuildingUnderConstructionFinishesNowForHardCurrencyAndBringsOutItsCharacter()
	{
		MainControlScript main = GameRun.Launch();
		Buy(null, "000 Duck Call Factory");
		Player.Tap("btnEdit_Confirm");
		Player.Step(1.5f);

		Assert.True(Player.Tap("ParentOfAllPlaceableObjects/Duck Call Factory"));
		Assert.True(GameRun.Shows("BuildingUpgradingMenuScript/MenuRoot/TitleText: Duck Call Factory"), Player.Screen());
		Assert.True(GameRun.Shows("Timerbar/Time: 5"));
		// The character's NPC is absent while the building is still under construction.
		Assert.Null(Player.Find("(NPC) Jase"));

		Assert.True(Player.Tap("ButtonCompleteNow"));
		Player.Step(1f);

		// Finishing now costs 1 hard currency (10 to 9) and gives 20 XP and one factory in the
		// inventory.
		Assert.Equal(9, main.PlayerHardCurrency);
		Assert.Equal(20, main.PlayerXP);
		Assert.Equal(1, Inventory.GetItemQuantity(DuckCallFactory));
		Assert.NotNull(Player.Find("(NPC) Jase"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ABuiltFishingHoleIsCollectedByATapOnceItsTimeHasPassed()
	{
		MainControlScript main = GameRun.Launch();
		Buy("ButtonBuildings", "000 Fishing Hole");
		Player.Tap("btnEdit_Confirm");
		// After 121 seconds construction has finished on its own and paid its XP.
		Player.Step(121f);
		Assert.Equal(30, main.PlayerXP);

		Player.Tap("ParentOfAllPlaceableObjects/Fishing Hole");
		// Bucks fell 500 to 100 for the purchase; "4m 5" matches the start of the remaining
		// collect time.
		Assert.True(GameRun.Shows("ConcessionMenuScript/MenuRoot/CollectTime: 4m 5"), Player.Screen());
		Assert.Equal(100, main.PlayerSoftCurrency);
		Player.Tap("ConcessionMenuScript/MenuRoot/CloseButton");

		Player.Step(300f);
		Assert.True(Player.Tap("ParentOfAllPlaceableObjects/Fishing Hole"));

		// After 300 more seconds the tap collects: 100 + 40 = 140 bucks and 30 + 5 = 35 XP.
		Assert.Equal(140, main.PlayerSoftCurrency);
		Assert.Equal(35, main.PlayerXP);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ACurrencyPackIsNotPaidForByTheStandInAndATestRaisedPurchaseGivesItsAmount()
	{
		MainControlScript main = GameRun.Launch();
		Buy("ButtonCurrency", "000 Pile of Gold Coins");
		Player.Step(2f);

		Assert.True(GameRun.Shows("MessagePopupMenu/MenuRoot/Desc: Please try again later."), Player.Screen());
		// The purchase shows the try-later message and hard currency stays at 10.
		Assert.Equal(10, main.PlayerHardCurrency);

		Plugins.m.useRGverification = false;
		GoogleIABManager.consumePurchaseSucceededEvent(new GooglePurchase { productId = GoldPack, orderId = "test-order" });
		Player.Step(1.5f);

		// The raised purchase event, sent with useRGverification off, adds 50 (10 to 60), and the
		// relaunch shows it saved.
		Assert.Equal(60, main.PlayerHardCurrency);
		Assert.Equal(60, GameRun.Launch(keepSave: true).PlayerHardCurrency);
	}

	[Fact]
	public void TheOfferWallAndTheVideoAreNeverFilledAndGiveNothing()
	{
		MainControlScript main = GameRun.Launch();

		Assert.True(Player.Tap("Offerwall Button"));
		Assert.True(Player.Tap("Video Reward Button"));
		Player.Step(1f);

		Assert.True(GameRun.Shows("MessagePopupMenu/MenuRoot/Desc: No Offers Available"), Player.Screen());
		// Neither button changes hard currency.
		Assert.Equal(10, main.PlayerHardCurrency);
	}
}
