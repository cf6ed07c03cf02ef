// Stand-in for the studio's multiplayer login: no login is ever created.

public static class RG_AsyncMultiplayer
{
	public static bool IsLoginCreated = false;
	public static string UserName = string.Empty;
}
