// Stand-in for the studio's plugin logger: writes with Debug.Log.
using UnityEngine;

namespace RGPlugins.Utilities
{
	public static class RGPluginsLogs
	{
		public static void Log(string message)
		{
			Debug.Log("RGPlugins: " + message);
		}
	}
}
