/*
 * Checks the save store: a save file overwritten with unreadable text makes the next launch start
 * a new game, and inventory counts written with SaveNow come back after a relaunch.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The save store and the counts kept in it.</summary>
public class SaveTests : System.IDisposable
{
	const string DuckFeather = "3cf7ad0c-36b1-5d85-9005-676cac2ca1dd";
	const string CedarBlock = "8e4d0726-c76e-5825-a1ec-77bd3134ecf7";

	public void Dispose() { Player.Reset(); }

	[Fact]
	public void ASaveFileThatCannotBeReadStartsANewGame()
	{
		MainControlScript main = GameRun.Launch();
		main.AdjustXP(60);
		MainControlScript.SaveNow();
		// The 60 XP were saved first, so the level 1 and 500 bucks after the relaunch show the
		// whole save was dropped.
		File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "Saves", "Client.txt"), "not a save");

		main = GameRun.Launch(keepSave: true);

		Assert.Equal(1, main.PlayerLevel);
		Assert.Equal(500, main.PlayerSoftCurrency);
	}

	[Fact]
	public void InventoryCountsItemsAndKeepsThemInTheSave()
	{
		GameRun.Launch();

		Inventory.IncrementItemQuantity(DuckFeather, 3);
		Inventory.IncrementItemQuantity(DuckFeather, -1);
		Inventory.IncrementItemRedeemableQuantity(DuckFeather, 1);
		MainControlScript.SaveNow();
		GameRun.Launch(keepSave: true);

		// 3 - 1 = 2 items, with the redeemable count kept apart from it.
		Assert.Equal(2, Inventory.GetItemQuantity(DuckFeather));
		Assert.Equal(1, Inventory.GetItemRedeemableQuantity(DuckFeather));
		// An item never added reads as 0.
		Assert.Equal(0, Inventory.GetItemQuantity(CedarBlock));
	}
}
