/*
 * Checks the start and the player's numbers through whole launches: the park reached with starting
 * values, a relaunch reading the save, level-ups, refused spends, the check that quits when a
 * currency's backing field is changed on its own, and Escape's quit dialog. A second class runs
 * the launch with the network marked unavailable.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The start's jobs: launch, save and reload, XP and currencies, tamper check, quitting.</summary>
public class LaunchTests : IDisposable
{
	public void Dispose() { Player.Reset(); }

	[Fact]
	public void LaunchReachesTheParkWithTheDataStartingValues()
	{
		MainControlScript main = GameRun.Launch();

		Assert.Equal("ParkScene", Application.loadedLevelName);
		Assert.True(main.initialized);
		Assert.True(ParkSceneScript.m.loadedPark);
		// A trailing newline pins the whole value, so "Level: 1" cannot match "Level: 10".
		Assert.True(GameRun.Shows("TopBar/Level: 1\n"), Player.Screen());
		Assert.True(GameRun.Shows("TopBar/XP: 0/50\n"));
		Assert.True(GameRun.Shows("TopBar/SoftCurrency: 500\n"));
		Assert.True(GameRun.Shows("TopBar/HardCurrency: 10\n"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ASecondStartLoadsTheSave()
	{
		MainControlScript main = GameRun.Launch();
		main.AdjustXP(60);
		// Sixty XP past level 1's 50 leaves level 2 with 10 XP, and 500 - 120 = 380 bucks, the
		// values read back below.
		main.AdjustSoftCurrency(-120);
		MainControlScript.Save();
		Player.Step(2f);

		// keepSave relaunches with the statics cleared, so these values can only come from the
		// save file.
		main = GameRun.Launch(keepSave: true);

		Assert.Equal(2, main.PlayerLevel);
		Assert.Equal(10, main.PlayerXP);
		Assert.Equal(380, main.PlayerSoftCurrency);
		Assert.True(GameRun.Shows("TopBar/Level: 2\n"), Player.Screen());
		Assert.True(GameRun.Shows("TopBar/SoftCurrency: 380\n"));
	}

	[Fact]
	public void XPPastTheThresholdRaisesTheLevelAndOpensTheLevelUpMenu()
	{
		MainControlScript main = GameRun.Launch();

		main.AdjustXP(60);
		Player.Step(3f);

		Assert.Equal(2, main.PlayerLevel);
		Assert.Equal(10, main.PlayerXP);
		Assert.True(LevelUpMenuScript.Ref.isOpen);
		Assert.True(GameRun.Shows("TopBar/Level: 2\n"), Player.Screen());
		// Level 2 shows 150 as the XP needed for the next level.
		Assert.True(GameRun.Shows("TopBar/XP: 10/150\n"));
	}

	[Fact]
	public void ASpendPastZeroIsRefused()
	{
		MainControlScript main = GameRun.Launch();

		// 501 is one more than the starting 500 bucks and 11 one more than the 10 hard currency,
		// so each call is refused and nothing changes.
		Assert.False(main.CheckCurrency(501, MainControlScript.CurrencyTypes.SoftCurrency));
		Assert.False(main.AdjustSoftCurrency(-501));
		Assert.False(main.AdjustHardCurrency(-11));
		// Spending exactly the balance is allowed and leaves zero.
		Assert.True(main.AdjustSoftCurrency(-500));
		Player.Step(0.1f);

		Assert.Equal(0, main.PlayerSoftCurrency);
		Assert.Equal(10, main.PlayerHardCurrency);
		Assert.True(GameRun.Shows("TopBar/SoftCurrency: 0\n"), Player.Screen());
	}

	[Fact]
	public void AValueChangedBehindItsMirrorQuitsTheApp()
	{
		MainControlScript main = GameRun.Launch();
		// Reflection writes the private backing field directly, leaving the value it is compared
		// with unchanged.
		FieldInfo soft = typeof(MainControlScript).GetField("_PlayerSoftCurrency", BindingFlags.NonPublic | BindingFlags.Instance);

		soft.SetValue(main, (int)soft.GetValue(main) + 1000);
		int read = main.PlayerSoftCurrency;
		Player.Step(0.1f);

		// The property still returned the 500 held before the write, and within a frame the
		// mismatch quit the app.
		Assert.Equal(500, read);
		Assert.True(Player.HasQuit);
	}

	[Fact]
	public void EscapeOnTheParkAsksToQuitAndConfirmQuits()
	{
		GameRun.Launch();

		Player.Key(KeyCode.Escape);
		Player.Step(1f);
		ExitAppConfirmMenu menu = UnityEngine.Object.FindObjectOfType<ExitAppConfirmMenu>();
		Assert.True(menu.isOpen);
		Assert.False(Player.HasQuit);

		Assert.True(Player.Tap("ExitAppConfirmMenu/MenuRoot/ConfirmButton"));

		Assert.True(Player.HasQuit);
	}
}

/// <summary>The launch waits for a valid time from the time server before it loads anything.</summary>
public class NoInternetTests : IDisposable
{
	/// <summary>
	/// IsNetworkAvailable is static and outlives the test, so Dispose sets it back for the tests
	/// that follow.
	/// </summary>
	public void Dispose() { RG_PopUp.IsNetworkAvailable = true; Player.Reset(); }

	[Fact]
	public void WithoutTheTimeServerTheSplashAsksToConnectAndRetryGoesOn()
	{
		RG_PopUp.IsNetworkAvailable = false;
		// With no save and eight seconds of frames the launch is stopped at the splash's connect
		// prompt.
		GameRun.Launch(seconds: 8f, newGame: true);

		Assert.True(GameRun.Shows("ConnectToInternetWindow/Desc: Could not connect to server."), Player.Screen());
		// No MainControlScript exists yet, so nothing past the splash has loaded.
		Assert.Null(MainControlScript.Instance);

		RG_PopUp.IsNetworkAvailable = true;
		Assert.True(Player.Tap("ConnectToInternetWindow/RetryButton"));
		// With the network back, Retry carries the launch on to the park within 16 seconds.
		Player.Step(16f);

		Assert.Equal("ParkScene", Application.loadedLevelName);
		Assert.True(MainControlScript.Instance.initialized);
	}
}
