using UnityEngine;

/// <summary>
/// Grants the Google Play achievements the game's events earn. Which achievement an event
/// counts toward is set in the Plugins inspector: Achiev_Helper[i] names the event of
/// Achiev_IDs[i] ("FacebookLogin", "AnimalKilled", "MiniGameFinished"). Counted achievements are
/// incremental ones: each event adds one step. Achievements that could not be sent wait as
/// "pending" in PlayerPrefs until UpdateMissedAchievements sends them.
/// </summary>
public static class Achievements
{
	public static void OnFacebookLogin()
	{
		Grant("FacebookLogin", 0);
	}

	public static void OnAnimalKilled(GameObject animal)
	{
		Grant("AnimalKilled", 1);
	}

	public static void OnMiniGameFinished(ViewableItem miniGameData, int score, float secondsPlayed)
	{
		Grant("MiniGameFinished", 1);
	}

	/// <summary>
	/// Sends again every achievement still pending.
	/// </summary>
	public static void UpdateMissedAchievements()
	{
		Plugins plugins = Plugins.m;
		for (int i = 0; i < plugins.Achiev_IDs.Length; i++)
		{
			string id = plugins.Achiev_IDs[i];
			if (PlayerPrefs.HasKey(id))
			{
				// grantAchievementsMissed marks it pending again if it can't be sent now.
				PlayerPrefs.DeleteKey(id);
				plugins.grantAchievementsMissed(id, plugins.achievementNames[i], plugins.URLachievementIcons[i]);
			}
		}
	}

	static void Grant(string gameEvent, int steps)
	{
		Plugins plugins = Plugins.m;
		for (int i = 0; i < plugins.Achiev_Helper.Length; i++)
		{
			if (plugins.Achiev_Helper[i] == gameEvent)
			{
				plugins.grantAchievement(plugins.Achiev_IDs[i], plugins.achievementNames[i], plugins.URLachievementIcons[i], steps);
			}
		}
	}
}
