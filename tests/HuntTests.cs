using UnityEngine;
using Xunit;

/// <summary>The duck hunt, started from the park as the game's mini-game building does.</summary>
public class HuntTests : System.IDisposable
{
	const string DuckHunt = "59b30a3e-0a43-54e7-85aa-d2d87e626cc5";

	public void Dispose() { Player.Reset(); }

	[Fact]
	public void AHuntStartsSavesItsCooldownAndReturnsToThePark()
	{
		GameRun.Launch();

		MiniGameManager.m.StartMiniGame(GenericEditor.GetItem(DuckHunt));
		Player.Step(6f);
		Assert.True(GameRun.Shows("StartHunt/Text: Start Hunt"), Player.Screen());
		Assert.True(Player.Tap("StartHunt"));

		Assert.True(Client.HasKey("MiniGame_NextPlayTime_" + DuckHunt));
		Assert.True(Player.Tap("FireWeapon"));
		Player.Step(1f);

		Player.Key(KeyCode.Escape);
		Assert.True(Player.Tap("Exit"));
		Assert.True(Player.Tap("Exit_Confirmed"));
		Player.Step(8f);

		Assert.Equal("ParkScene", Application.loadedLevelName);
		Assert.True(GameRun.Shows("TopBar/Level: 1\n"), Player.Screen());
		Assert.Empty(Player.Exceptions);
	}
}
