// Stand-in for the studio's network popup helper: the network counts as available (the stand-in servers answer from this machine).

public static class RG_PopUp
{
	public static bool IsNetworkAvailable = true;
}
