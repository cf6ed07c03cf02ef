// Stand-in for the studio's time server: answers from this machine's clock while the network counts as available.
using System;

/// <summary>The trusted clock the game asks for on launch; here it is this machine's own clock.</summary>
public static class RGTimeServer
{
	/// <summary>How far the server's clock runs ahead of this device's; zero unless a test sets it.</summary>
	public static TimeSpan ClockOffset = TimeSpan.Zero;

	/// <summary>The server's time, false when the server can't be reached.</summary>
	public static bool TryGetTime(out DateTime serverTime)
	{
		serverTime = DateTime.Now + ClockOffset;
		return RG_PopUp.IsNetworkAvailable;
	}
}
