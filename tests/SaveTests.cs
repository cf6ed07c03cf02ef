using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The save store and the counts kept in it.</summary>
public class SaveTests : System.IDisposable
{
	public void Dispose() { Player.Reset(); }

	[Fact]
	public void ASaveFileThatCannotBeReadStartsANewGame()
	{
		MainControlScript main = GameRun.Launch();
		main.AdjustXP(60);
		MainControlScript.SaveNow();
		File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "Saves", "Client.txt"), "not a save");

		main = GameRun.Launch(keepSave: true);

		Assert.Equal(1, main.PlayerLevel);
		Assert.Equal(500, main.PlayerSoftCurrency);
	}

	[Fact]
	public void InventoryCountsItemsAndKeepsThemInTheSave()
	{
		GameRun.Launch();

		Inventory.IncrementItemQuantity("Duck Feather", 3);
		Inventory.IncrementItemQuantity("Duck Feather", -1);
		Inventory.IncrementItemRedeemableQuantity("Duck Feather", 1);
		MainControlScript.SaveNow();
		GameRun.Launch(keepSave: true);

		Assert.Equal(2, Inventory.GetItemQuantity("Duck Feather"));
		Assert.Equal(1, Inventory.GetItemRedeemableQuantity("Duck Feather"));
		Assert.Equal(0, Inventory.GetItemQuantity("Cedar Block"));
	}
}
