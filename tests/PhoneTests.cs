/*
 * Checks what the game does around the phone: the main menu's options written to the save and read
 * back after a relaunch, the local reminders scheduled on pause and cancelled on resume, the
 * achievements page while signed out, and the reward flyers that go to the top bar after a
 * collection.
 */
using System;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>The main menu's options and sign-in, the reminders a pause leaves, and the pop-ups rewards fly in.</summary>
public class PhoneTests : IDisposable
{
	public void Dispose() { Player.Reset(); }

	/// <summary>A new game with the Duck Call Factory bought and building.</summary>
	static MainControlScript Building()
	{
		MainControlScript main = GameRun.Launch();
		// Place without Build leaves the factory under construction, which gives the pause test
		// its ready reminder.
		GameRun.Place(null, "000 Duck Call Factory", "Duck Call Factory");
		return main;
	}

	[Fact]
	public void TheOptionsShowTheSavedValuesSetThemAndAreKeptAfterClosing()
	{
		MainControlScript main = GameRun.Launch();
		Assert.True(Player.Tap("btn_MainMenu"));
		Player.Step(1f);
		// A new game shows music at 0.25, sound at 1 and push notifications on.
		Assert.True(GameRun.Shows("uiOptions/MusicSlider: 0.25\n"), Player.Screen());
		Assert.True(GameRun.Shows("uiOptions/SoundSlider: 1\n"));
		Assert.True(GameRun.Shows("PushNotifications/On/Selected/Label"));

		Assert.True(Player.Slide("MusicSlider", 0.6f));
		Assert.Equal(0.6f, Client.GetFloat("Options_MusicVol"), 3);
		// Sliding saves the value and applies it to the park's music at once; both are compared to
		// 3 decimal places.
		Assert.Equal(0.6f, ParkSceneScript.m.Music.volume, 3);
		Assert.True(Player.Slide("SoundSlider", 0.3f));
		Assert.True(Player.Tap("PushNotifications/Off"));
		Assert.True(Player.Tap("HardCurrencySpendConfirm/On"));
		// GetBool falls back to true when the key is missing, so false here means Off was saved.
		Assert.False(Client.GetBool("Options_PushNotifications", true));
		Assert.True(Client.GetBool("Options_HardCurrencySpendConfirm"));
		Assert.True(Player.Tap("MainMenu/MenuRoot/CloseButton"));
		Player.Step(2f);

		bool music = main.MusicOn;
		Player.Key(KeyCode.M);
		// M flips the music whichever way it was; the relaunch below must keep the flipped value.
		Assert.Equal(!music, main.MusicOn);
		Player.Step(2f);

		GameRun.Launch(keepSave: true);
		Player.Tap("btn_MainMenu");
		Player.Step(1f);
		Assert.True(GameRun.Shows("uiOptions/MusicSlider: 0.6\n"), Player.Screen());
		Assert.True(GameRun.Shows("uiOptions/SoundSlider: 0.3\n"));
		Assert.True(GameRun.Shows("PushNotifications/Off/Selected/Label"));
		Assert.True(GameRun.Shows("HardCurrencySpendConfirm/On/Selected/Label"));
		Assert.Equal(!music, MainControlScript.Instance.MusicOn);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void APauseLeavesTheComebackAndTimerRemindersAResumeCancelsThemAndPushOffLeavesNone()
	{
		Building();
		Player.Pause(true);
		// Pausing schedules a comeback reminder 60 seconds ahead; the factory's reminder is
		// allowed 55 to 65 seconds, since time has passed since placing.
		Assert.Contains(EtceteraAndroid.scheduledNotifications, n => n.secondsFromNow == 60 && n.subtitle.StartsWith("We miss you"));
		Assert.Contains(EtceteraAndroid.scheduledNotifications, n => n.subtitle == "Building Duck Call Factory is ready!" && n.secondsFromNow > 55 && n.secondsFromNow <= 65);
		// Each scheduled reminder is also kept under a droidNotification_ key, two in all.
		Assert.Equal(2, Client.Ref.GetAllWithPrefix("droidNotification_").Count());

		Player.Pause(false);
		Assert.Empty(EtceteraAndroid.scheduledNotifications);
		// Resuming cancels both reminders and deletes their keys.
		Assert.Empty(Client.Ref.GetAllWithPrefix("droidNotification_"));

		Player.Tap("btn_MainMenu");
		Player.Step(1f);
		Player.Tap("PushNotifications/Off");
		Player.Tap("MainMenu/MenuRoot/CloseButton");
		Player.Step(1f);
		Player.Pause(true);
		// With push notifications turned off, a pause schedules nothing.
		Assert.Empty(EtceteraAndroid.scheduledNotifications);
	}

	[Fact]
	public void TheAchievementsPageSignInStaysSignedOut()
	{
		GameRun.Launch();
		Player.Tap("btn_MainMenu");
		Player.Step(1f);
		Assert.True(Player.Tap("uiOptions/AchievementsButton"));
		Player.Step(1f);

		Assert.False(PlayGameServices.isSignedIn());
		Assert.Null(Player.Find("uiAchievements/LogoutButton"));
		// Not being signed in, the page offers no logout and the options page stays open.
		Assert.NotNull(Player.Find("MainMenu/MenuRoot/uiOptions"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ACollectionsRewardsFlyToTheTopBarWhichShowsTheRightValues()
	{
		MainControlScript main = GameRun.Launch();
		GameRun.Place("ButtonBuildings", "000 Fishing Hole", "Fishing Hole");
		// After just under 420 seconds the Fishing Hole has built and its first collection is
		// ready.
		Player.Step(419.5f);

		Player.Tap("ParentOfAllPlaceableObjects/Fishing Hole");
		Player.Step(0.5f);
		// The tap collects, and a flyer showing 40 bucks appears under UI Root.
		Assert.True(GameRun.Shows("UI Root/0 Bucks/AmountText: + 40"), Player.Screen());
		Player.Step(8f);
		Assert.Null(Player.Find("UI Root/0 Bucks"));
		Assert.Null(Player.Find("UI Root/0 XP"));
		Assert.True(GameRun.Shows("TopBar/SoftCurrency: " + main.PlayerSoftCurrency + "\n"), Player.Screen());
		// "/50" shows the player is still on level 1 after the collection's XP.
		Assert.True(GameRun.Shows("TopBar/XP: " + main.PlayerXP + "/50\n"));
		Assert.Empty(Player.Exceptions);
	}
}
