/*
 * Builds the MainMenu scene. It creates a GUI camera and input, then a MainMenu panel whose main,
 * options, about and achievements pages sit under one MenuRoot. The options page gets volume
 * sliders, On/Off radio pairs and buttons that switch pages or quit. A HUD button opens the menu
 * and is handed to the park only when a park script is present. The scene ends with an
 * exit-confirm menu, and the Slider helper points a UISlider's callback at a given component's
 * object.
 */
using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>MainMenu: loaded additively by the park, with the park's menu button that opens it.</summary>
	static void MainMenuScene()
	{
		Root("GUICamera", typeof(Camera));
		Root("INPUT", typeof(INPUT));

		// The menu's pages sit under its root; OptionsMenu, on the options page, looks in its parent (the root)
		// for the options' radio buttons and the about page's credits.
		var mainMenu = Root("MainMenu", typeof(MainMenu), typeof(UIPanel)).GetComponent<MainMenu>();
		GameObject menuRoot = mainMenu.menuRoot = Child(mainMenu, "MenuRoot");
		mainMenu.googleLayout = Child(menuRoot, "GoogleLayout");
		mainMenu.iosLayout = Child(menuRoot, "iOSLayout");
		mainMenu.uiMain = Child(menuRoot, "uiMain").transform;
		// The options page carries OptionsMenu, so the sliders and radio buttons built below sit
		// on that page.
		mainMenu.uiOptions = Child(menuRoot, "uiOptions", typeof(OptionsMenu)).transform;
		mainMenu.uiAbout = Child(menuRoot, "uiAbout").transform;
		mainMenu.uiAchievements = Child(menuRoot, "uiAchievements").transform;
		MessageButton(menuRoot, "CloseButton", mainMenu, "CloseButton");

		var options = mainMenu.uiOptions.GetComponent<OptionsMenu>();
		// Each slider move calls the named function on the options page's object.
		options.sliderMusicVol = Slider(options, "MusicSlider", "OnMusicSliderChange");
		options.sliderFxVol = Slider(options, "SoundSlider", "OnFxSliderChange");
		foreach (string option in new[] { "PushNotifications", "HardCurrencySpendConfirm" })
		{
			GameObject radio = Child(options, option, typeof(RadioButtons));
			foreach (string state in new[] { "On", "Off" })
			{
				// For example, option PushNotifications with state Off makes a button named Off
				// that sends PushNotificationsOff to the options menu.
				GameObject button = MessageButton(radio, state, options, option + state, typeof(GpcBtn));
				// Every On and Off button gets a Selected child whose label reads "(selected)".
				Child(Child(button, "Selected"), "Label", typeof(UILabel)).GetComponent<UILabel>().text = "(selected)";
			}
		}
		// Only HardCurrencySpendConfirm gets a RadioLabel, looked up after the loop has created
		// it.
		Child(options.FindRecursive("HardCurrencySpendConfirm"), "RadioLabel", typeof(UILabel));
		MessageButton(options.gameObject, "AboutButton", mainMenu, "OpenUiAbout");
		MessageButton(options.gameObject, "QuitButton", mainMenu, "AppQuit");
		Child(mainMenu.uiAbout, "CreditsLabel", typeof(UILabel));
		MessageButton(mainMenu.uiAbout.gameObject, "BackButton", mainMenu, "OpenUiOptions");

		// The achievements button sits on the options page and holds both platform icons as
		// children.
		mainMenu.achievementsButton = MessageButton(options.gameObject, "AchievementsButton", mainMenu, "OpenUiAchievements");
		Child(mainMenu.achievementsButton, "GooglePlay");
		Child(mainMenu.achievementsButton, "GameCenter");
		GameObject achievements = mainMenu.uiAchievements.gameObject;
		mainMenu.achievementsTitle = Child(achievements, "AchievementsTitle", typeof(UILabel)).GetComponent<UILabel>();
		MessageButton(achievements, "ShowAchievements", mainMenu, "ShowAchievements");
		MessageButton(achievements, "Leaderboard", mainMenu, "ShowLeaderboardDuckShoot");
		MessageButton(achievements, "CloseButton", mainMenu, "CloseUiAchievements");
		mainMenu.logoutButton = MessageButton(achievements, "LogoutButton", mainMenu, "GPSLogOut");
		Child(mainMenu.logoutButton, "PlatformIcon", typeof(UISprite));

		// The park's menu button, drawn over the park by this scene.
		GpcBtn menuButton = MessageButton(Root("MainMenuHud", typeof(UIPanel)), "btn_MainMenu", mainMenu, "OpenMenu", typeof(GpcBtn)).GetComponent<GpcBtn>();
		// When no park is loaded, the button is still built but is not given to any park.
		if (ParkSceneScript.m) ParkSceneScript.m.btn_MainMenu = menuButton;

		var exitMenu = Root("ExitAppConfirmMenu", typeof(ExitAppConfirmMenu), typeof(UIPanel)).GetComponent<ExitAppConfirmMenu>();
		exitMenu.menuRoot = Child(exitMenu, "MenuRoot");
		MessageButton(exitMenu.menuRoot, "ConfirmButton", exitMenu, "ConfirmExitAppButton");
		MessageButton(exitMenu.menuRoot, "CancelButton", exitMenu, "CloseButton");
	}

	/// <summary>An NGUI slider that reports each move to the receiver's function.</summary>
	static UISlider Slider(Component receiver, string name, string functionName)
	{
		var slider = Child(receiver, name, typeof(UISlider), typeof(BoxCollider)).GetComponent<UISlider>();
		// The receiver's GameObject, not the component, is stored, so the function is looked up on
		// that object.
		slider.eventReceiver = receiver.gameObject;
		slider.functionName = functionName;
		return slider;
	}
}
