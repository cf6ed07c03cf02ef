// Stand-in for the studio's ad mediation plugin start-up: it starts, but no ad network is behind it.
using System;
using UnityEngine;

public static class RGAdMediationPluginManager
{
	public static void Initialize(Action onInitialized, Action<string> onFailed)
	{
		Debug.Log("RGAdMediationPluginManager.Initialize: no ad networks on this machine, no ad will be filled");
		if (onInitialized != null)
			onInitialized();
	}
}
