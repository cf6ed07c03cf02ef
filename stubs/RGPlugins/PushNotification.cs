// Stand-in for the studio's push notification plugin: no push service; local notifications stay enabled (kept by EtceteraAndroid).
using System;
using UnityEngine;

namespace RGPlugins.PushNotification
{
	/// <summary>
	/// Raised with the device token when registration succeeds; with no push service it never is.
	/// </summary>
	public static class RGPushNotification
	{
		public static Action<string> onPushNotificationRegistration;
	}

	public static class RGPushNotificationManager
	{
		public static bool IsLocalNotiEnabled = true;

		public static void Initialize()
		{
			Debug.Log("RGPushNotificationManager.Initialize: local notifications " + (IsLocalNotiEnabled ? "on" : "off"));
		}
	}
}
