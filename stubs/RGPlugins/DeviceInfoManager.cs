// Stand-in for the studio's device info utility: a fixed build version and a device id made once and kept in PlayerPrefs.
using System;
using UnityEngine;

namespace RGPlugins.Utilities
{
	public static class DeviceInfoManager
	{
		public const string BuildVersion = "1.0";
		const string deviceIdKey = "RGPlugins_DeviceUniqueIdentifier";

		public static string GetBuildVersion()
		{
			return BuildVersion;
		}

		/// <summary>
		/// Made on the first call and kept in PlayerPrefs, so it stays the same from run to run.
		/// </summary>
		public static string GetDeviceUniqueIdentifier()
		{
			if (!PlayerPrefs.HasKey(deviceIdKey))
			{
				PlayerPrefs.SetString(deviceIdKey, Guid.NewGuid().ToString("N"));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(deviceIdKey);
		}
	}
}
