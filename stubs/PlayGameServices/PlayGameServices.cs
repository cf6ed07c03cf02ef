// Stand-in for Google Play Games services (Android): never signed in; scores and achievements are refused and logged.
using UnityEngine;

/// <summary>
/// Sign-in, achievements and leaderboards. No player is ever signed in, so what needs a player is
/// refused and logged.
/// </summary>
public static class PlayGameServices
{
	public static void enableDebugLog(bool enable)
	{
		Debug.Log("PlayGameServices.enableDebugLog: " + enable);
	}

	public static void authenticate()
	{
		Debug.Log("PlayGameServices.authenticate: no sign-in on this machine, still signed out");
	}

	public static bool isSignedIn()
	{
		return false;
	}

	public static void signOut()
	{
		Debug.Log("PlayGameServices.signOut: already signed out");
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices.showAchievements refused: not signed in");
	}

	public static void showLeaderboard(string leaderboardId)
	{
		Debug.Log("PlayGameServices.showLeaderboard refused: not signed in (" + leaderboardId + ")");
	}

	public static void submitScore(string leaderboardId, long score, string scoreTag)
	{
		Debug.Log("PlayGameServices.submitScore refused: not signed in (" + leaderboardId + ", " + score + ")");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Debug.Log("PlayGameServices.unlockAchievement refused: not signed in (" + achievementId + ")");
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		Debug.Log("PlayGameServices.incrementAchievement refused: not signed in (" + achievementId + ", " + numSteps + ")");
	}
}
