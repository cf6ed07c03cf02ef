using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>MainMenu: loaded additively by the park.</summary>
	static void MainMenuScene()
	{
		Root("GUICamera", typeof(Camera));
		Root("INPUT", typeof(INPUT));

		// The menu's pages sit under its root; OptionsMenu, on the options page, looks in its parent (the root)
		// for the options' radio buttons and the about page's credits.
		var mainMenu = Root("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
		mainMenu.menuRoot = Child(mainMenu, "MenuRoot");
		mainMenu.uiMain = Child(mainMenu.menuRoot, "uiMain").transform;
		mainMenu.uiOptions = Child(mainMenu.menuRoot, "uiOptions", typeof(OptionsMenu)).transform;
		mainMenu.uiAbout = Child(mainMenu.menuRoot, "uiAbout").transform;
		mainMenu.uiAchievements = Child(mainMenu.menuRoot, "uiAchievements").transform;
		var options = mainMenu.uiOptions.GetComponent<OptionsMenu>();
		foreach (string option in new[] { "PushNotifications", "HardCurrencySpendConfirm" })
		{
			GameObject radio = Child(options, option, typeof(RadioButtons));
			foreach (string state in new[] { "On", "Off" })
				MessageButton(radio, state, options, option + state, typeof(GpcBtn));
		}
		Child(options.FindRecursive("HardCurrencySpendConfirm"), "RadioLabel", typeof(UILabel));
		Child(mainMenu.uiAbout, "CreditsLabel", typeof(UILabel));
		mainMenu.achievementsButton = Child(options, "AchievementsButton");
		Child(mainMenu.achievementsButton, "GooglePlay");
		Child(mainMenu.achievementsButton, "GameCenter");
		mainMenu.achievementsTitle = Child(mainMenu.uiAchievements, "AchievementsTitle", typeof(UILabel)).GetComponent<UILabel>();
		mainMenu.logoutButton = Child(mainMenu.uiAchievements, "LogoutButton");
		Child(mainMenu.logoutButton, "PlatformIcon", typeof(UISprite));

		var exitMenu = Root("ExitAppConfirmMenu", typeof(ExitAppConfirmMenu)).GetComponent<ExitAppConfirmMenu>();
		exitMenu.menuRoot = Child(exitMenu, "MenuRoot");
		MessageButton(exitMenu.menuRoot, "ConfirmButton", exitMenu, "ConfirmExitAppButton");
		MessageButton(exitMenu.menuRoot, "CancelButton", exitMenu, "CloseButton");
	}
}
