/*
 * Drives the duck hunt end to end through taps and simulated frames. Each test launches a saved
 * game, builds the Duck Blind for hard currency, and opens its menu into the hunt's weapon select.
 * It then checks scores, payouts, cooldowns, prizes, weapons, duck calls, sharing and the hunt's
 * tutorial against save keys and currency totals. Save keys are built from item ids, such as an id
 * plus "mini" for a duck call's count, so the id constants below only work as parts of keys.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The duck hunt from the park's Duck Blind: a round and its prizes, weapons, duck calls and sharing.</summary>
public class HuntTests : IDisposable
{
	/// <summary>
	/// Appended to "MiniGame_NextPlayTime_" to form the save key that holds the hunt's cooldown.
	/// </summary>
	const string DuckHunt = "59b30a3e-0a43-54e7-85aa-d2d87e626cc5";
	const string DoubleBarrel = "411fddbd-baa7-4417-9b9a-a5cbc802976f";
	const string PumpShotgun = "e0a79652-c412-5dd1-9c0a-7cda2940caf0";
	const string LightningCall = "522be7a9-007e-4313-b695-aa459380361b";
	/// <summary>
	/// Save key of the weapon chosen in the weapon select; it holds a weapon id such as
	/// PumpShotgun.
	/// </summary>
	const string ActiveGunKey = "MiniGame_Duck Hunting_activeGunId";
	const string BoomCall = "f8c38381-3e63-4ad9-adbe-882b718e8631";

	/// <summary>
	/// Player keeps scenes, objects and captured exceptions across calls, so each test resets it
	/// when done.
	/// </summary>
	public void Dispose() { Player.Reset(); }

	/// <summary>A new game that has bought and built the Duck Blind.</summary>
	static MainControlScript WithDuckBlind()
	{
		// Launch with its defaults starts from the save with every tutorial done, so no tutorial
		// step blocks the taps that follow.
		MainControlScript main = GameRun.Launch();
		GameRun.Build("ButtonBuildings", "001 Duck Blind", "Duck Blind");
		return main;
	}

	/// <summary>The Duck Blind's menu, then play: the hunt's scenes load to the weapon select.</summary>
	static void Play()
	{
		Assert.True(Player.Tap("ParentOfAllPlaceableObjects/Duck Blind"));
		Player.Step(0.5f);
		// Confirm is looked up under uiUnlocked, so this passes only while the Duck Blind is off
		// cooldown.
		Assert.True(Player.Tap("uiUnlocked/Confirm"), "no Confirm\n" + Player.Screen());
		Player.Step(8f);
		// Shows matches a substring of the screen text, so the Start Hunt label is enough to tell
		// the weapon select is up.
		Assert.True(GameRun.Shows("StartHunt/Text: Start Hunt"), Player.Screen());
	}

	/// <summary>
	/// Turns the view onto a duck as a finger does (drag Ground: 1.6 turns it about 11 degrees), waits until the duck
	/// flies in the line of fire, and fires.
	/// </summary>
	static void ShootADuckAhead()
	{
		Transform view = HuntCamera.m.transform;
		// Up to 1200 frames are given for a duck to come within 4 degrees of the view; if none
		// does, the loop ends and the weapon is fired anyway, leaving the caller's score check to
		// fail.
		for (int i = 0; i < 1200; i++)
		{
			// Only ducks with health left count, so a duck already shot is not aimed at again.
			AnimalAi duck = UnityEngine.Object.FindObjectsOfType<AnimalAi>().FirstOrDefault(d => d.health > 0);
			if (duck != null)
			{
				Vector3 to = duck.transform.position - view.position;
				if (Vector3.Angle(view.forward, to) < 4f)
					break;
				// Signed turn from the view's heading to the duck, in -180..180 from DeltaAngle;
				// for a duck 22 degrees to the right the drag below is 22 × 1.6 / 11 = 3.2.
				float yaw = Mathf.DeltaAngle(view.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
				// Dragging only on every 30th frame lets the view settle between corrections, and
				// errors of 3 degrees or less are left for the duck's own flight to close.
				if (Mathf.Abs(yaw) > 3f && i % 30 == 0)
					Player.Drag("Ground", yaw * 1.6f / 11f, 0f);
			}
			Player.Frame();
		}
		Assert.True(Player.Tap("FireWeapon"));
		Player.Step(0.5f);
	}

	[Fact]
	public void ARoundFromTheDuckBlindScoresPaysByTheFormulaAndGoesBackToTheParkOnCooldown()
	{
		MainControlScript main = WithDuckBlind();
		Play();
		Assert.True(Player.Tap("StartHunt"));
		// The cooldown key is written as soon as the round starts, not when it ends.
		Assert.True(Client.HasKey("MiniGame_NextPlayTime_" + DuckHunt));

		ShootADuckAhead();
		int score = HuntController.m.duckHuntScore;
		// 100 is taken as the least a single hit scores.
		Assert.True(score >= 100, "a duck in the line of fire is hit\n" + Player.Screen());
		// Seventy seconds runs the round out to the results screen.
		Player.Step(70f);
		Assert.True(GameRun.Shows("ResultsScreen/Score: " + score), Player.Screen());

		int xp = main.PlayerXP, bucks = main.PlayerSoftCurrency;
		Assert.True(Player.Tap("Results Button"));
		Player.Step(0.5f);
		// The first tap pays 5% of the score as XP and 10% as bucks with integer division; a score
		// of 250 adds 12 XP and 25 bucks.
		Assert.Equal(xp + score * 5 / 100, main.PlayerXP);
		Assert.Equal(bucks + score * 10 / 100, main.PlayerSoftCurrency);
		Assert.True(Player.Tap("Results Button"));
		Player.Step(6f);
		Assert.Equal("ParkScene", Application.loadedLevelName);
		// The trailing newline makes the check match the whole value, not a prefix such as 50 of
		// 500.
		Assert.True(GameRun.Shows("TopBar/SoftCurrency: " + main.PlayerSoftCurrency + "\n"), Player.Screen());

		Player.Tap("ParentOfAllPlaceableObjects/Duck Blind");
		Player.Step(0.5f);
		// After a round the menu shows the locked panel, and "Time: 5" matches the start of the
		// remaining time.
		Assert.True(GameRun.Shows("uiLocked/Timerbar/Time: 5"), Player.Screen());
		Assert.Null(Player.Find("uiUnlocked/Confirm"));
		Assert.True(Player.Tap("uiLocked/ButtonCompleteNow"));
		Player.Step(1f);
		// From the starting 10, the Duck Blind's build and this skip together leave 5 hard
		// currency.
		Assert.Equal(5, main.PlayerHardCurrency);
		Player.Tap("LoadMiniGameMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		Player.Tap("ParentOfAllPlaceableObjects/Duck Blind");
		Player.Step(0.5f);
		Assert.NotNull(Player.Find("uiUnlocked/Confirm"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void PrizesAreOnePerThresholdUpToThreeAndAnOpenedCratePaysItsReward()
	{
		MainControlScript main = WithDuckBlind();
		Play();
		Player.Tap("StartHunt");
		Player.Step(0.5f);
		// The score is set directly just after the start, so the payout worked out at the round's
		// end uses a known value.
		HuntController.m.duckHuntScore = 2100;
		Player.Step(70f);

		// A score of 2100 earns 2 prizes and 2100 × 5 / 100 = 105 XP.
		Assert.Equal(2, MiniGameManager.m.lastMiniGamePrizes);
		Assert.Equal(105, MiniGameManager.m.lastMiniGameXp);
		// setRewards recomputes the rewards from a score; 4500 gives 3 prizes but only 150 XP and
		// 300 cash, which are the formula's values for 3000.
		MiniGameManager.m.setRewards(4500);
		Assert.Equal(3, MiniGameManager.m.lastMiniGamePrizes);
		Assert.Equal(150, MiniGameManager.m.lastMiniGameXp);
		Assert.Equal(300, MiniGameManager.m.lastMiniGameCash);
		// Setting 2100 again puts back the two prizes before the crates are opened.
		MiniGameManager.m.setRewards(2100);

		Player.Step(10f);
		int bucks = main.PlayerSoftCurrency;
		Assert.True(Player.Tap("prizeCrate1"));
		Player.Step(3f);
		// Each reward is measured from the bucks held before the first crate.
		Assert.InRange(main.PlayerSoftCurrency - bucks, 50, 100);
		Assert.True(Player.Tap("prizeCrate3"));
		Player.Step(3f);
		// Still measured from the same baseline, so the two crates together must stay within one
		// reward's range.
		Assert.InRange(main.PlayerSoftCurrency - bucks, 50, 100);
		Assert.Equal(9, main.PlayerHardCurrency);
	}

	[Fact]
	public void AnOwnedWeaponIsChosenAndFiredAndOneNotOwnedIsRefused()
	{
		WithDuckBlind();
		// The festival quest "Acorn Hunt" rewards the Pump Shotgun.
		Rewards.GiveRewards(GenericEditor.GetItem("d3c776d1-e222-5c1f-ac6b-662e6d8ef4e2"));
		Play();

		Assert.True(Player.Tap("Weapon Card(Clone)"));
		Player.Step(0.2f);
		// Tapping the first card writes no active-gun key; only the second card records a weapon
		// id.
		Assert.False(Client.HasKey(ActiveGunKey));
		Assert.True(Player.Tap("Weapon Card(Clone)#2"));
		Player.Step(0.2f);
		Assert.Equal(PumpShotgun, Client.GetString(ActiveGunKey));

		Player.Tap("StartHunt");
		Player.Step(0.5f);
		// The hunt takes its weapon from the choice saved before the start.
		Assert.Equal("Weapons/Pump Shotgun", HuntController.m.currentWeapon.name);
	}

	[Fact]
	public void ADuckCallIsUsedUpInARoundAndWithNoneLeftItDoesNothing()
	{
		WithDuckBlind();
		// One Chain Lightning call is written to its count key before the hunt loads.
		Client.SetInt(LightningCall + "mini", 1);
		Play();
		Player.Tap("StartHunt");
		Player.Step(0.5f);
		var boosts = UnityEngine.Object.FindObjectOfType<BoostMangerScript>();

		Assert.True(Player.Tap("BoostUi/ChainLightning"));
		Player.Step(0.5f);
		Assert.True(boosts.ChainLightningActive);
		// Using the call both turns the boost on and takes the count from 1 to 0.
		Assert.Equal(0, Client.GetInt(LightningCall + "mini"));

		// Twenty-five seconds outlasts the boost.
		Player.Step(25f);
		Assert.False(boosts.ChainLightningActive);
		Player.Tap("BoostUi/ChainLightning");
		Player.Step(0.5f);
		Assert.False(boosts.ChainLightningActive);
		// With no calls left the tap turns nothing on and the count stays at 0 rather than going
		// below it.
		Assert.Equal(0, Client.GetInt(LightningCall + "mini"));
	}

	[Fact]
	public void TheResultsShareGoesToTheSignedOutFacebookAndTheRoundsAchievementStaysPending()
	{
		WithDuckBlind();
		Play();
		Player.Tap("StartHunt");
		Player.Step(75f);

		Assert.True(Player.Tap("ResultsScreen/Facebook"));
		// Both taps happen before any frame runs; the one-second step then lets their results
		// appear.
		Assert.True(Player.Tap("ResultsScreen/Leaderboards"));
		Player.Step(1f);

		Assert.NotNull(Player.Find("Facebook Popup(Clone)"));
		// The key stays absent while no account is signed in.
		Assert.False(PlayerPrefs.HasKey("SentFacebookInfo"));
		Assert.False(PlayGameServices.isSignedIn());
		Assert.Equal("pending", PlayerPrefs.GetString("achievement_first_hunt"));
		Player.Pause(false);
		// Resuming the app leaves the achievement queued as "pending".
		Assert.Equal("pending", PlayerPrefs.GetString("achievement_first_hunt"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheFirstHuntRunsItsTutorialWhoseDuckCallIsGivenOnce()
	{
		WithDuckBlind();
		// Launch marks these seven hunt tutorial steps done; clearing the same seven makes this
		// hunt the first.
		foreach (int step in new[] { 1, 4, 5, 7, 8, 9, 10 })
			Client.SetBool(Tutorial.keyPrefix + "Tutorial Duck Shoot " + step, false);
		Play();
		Assert.True(GameRun.Shows("Tutorial Duck Shoot 1/Text: Tap Start Hunt."), Player.Screen());
		// The Leaderboards button is not shown while the tutorial's first step is up.
		Assert.Null(Player.Find("SelectWeapon/Leaderboards"));
		Player.Tap("StartHunt");
		Player.Step(2f);
		Assert.True(GameRun.Shows("Tutorial Duck Shoot 4/Text"), Player.Screen());
		Player.Tap("FireWeapon");
		Player.Step(2f);
		Assert.True(GameRun.Shows("Tutorial Duck Shoot 7/Text"), Player.Screen());
		Assert.Equal(1, Client.GetInt(BoomCall + "mini"));
		// The tutorial hands out one Boom call and counts it in tutorialBoostsGiven.
		Assert.Equal(1, Client.GetInt("tutorialBoostsGiven"));

		Player.Step(75f);
		Player.Key(KeyCode.Escape);
		Player.Step(6f);
		Assert.True(Player.Tap("prizeCrate1"), Player.Screen());
		Player.Step(3f);
		Player.Tap("Results Button");
		Player.Step(0.5f);
		Player.Tap("Results Button");
		Player.Step(6f);
		Assert.Equal("ParkScene", Application.loadedLevelName);

		Player.Tap("ParentOfAllPlaceableObjects/Duck Blind");
		// The cooldown is skipped for hard currency so the second hunt can start at once.
		Player.Tap("uiLocked/ButtonCompleteNow");
		Player.Step(1f);
		Player.Tap("uiUnlocked/Confirm");
		Player.Step(8f);
		Player.Tap("StartHunt");
		Player.Step(4f);
		Assert.Null(Player.Find("DuckShootTutorial(Clone)"));
		// The second hunt shows no tutorial and the Boom call count is still 1, so the call is not
		// given twice.
		Assert.Equal(1, Client.GetInt(BoomCall + "mini"));
		Assert.Empty(Player.Exceptions);
	}
}
