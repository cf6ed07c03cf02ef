using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>MainMenu: loaded additively by the park.</summary>
	static void MainMenuScene()
	{
		Each(typeof(MainMenu), typeof(OptionsMenu), typeof(ExitAppConfirmMenu), typeof(INPUT));
	}
}
