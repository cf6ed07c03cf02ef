// Stand-in for the studio's server plugins (analytics, remote variables and files, pricing tool, push): answers from this machine with nothing new; analytics logged.
using UnityEngine;
using RGPlugins.PricingTool;

namespace RGPlugins
{
	/// <summary>
	/// The studio's servers as seen from this machine: nothing is sent, and every remote value is
	/// absent, so callers keep their own defaults and the shipped Game_Data.
	/// </summary>
	public static class PluginsManager
	{
		public static bool isTestDeviceOn = false;
		public static Plateform selectedPlateform = Plateform.Android;

		public static void InitializeRGAnalytics()
		{
			Debug.Log("PluginsManager.InitializeRGAnalytics");
		}

		public static void InitializeRGGameVariablesPlugin()
		{
			Debug.Log("PluginsManager.InitializeRGGameVariablesPlugin: no remote variables");
		}

		public static void InitializeRGPricingTool(int timeOut)
		{
			Debug.Log("PluginsManager.InitializeRGPricingTool: no remote prices");
		}

		public static void RegisterRGPushNotification()
		{
			Debug.Log("PluginsManager.RegisterRGPushNotification: no push service on this machine");
		}

		/// <summary>
		/// No remote variable exists: the answer is the type's default (0, false, null).
		/// </summary>
		public static T GetVariableValue<T>(string name)
		{
			return default(T);
		}

		/// <summary>
		/// No remote file exists: the answer is null.
		/// </summary>
		public static string GetFileData(string fileName, bool isEncrypted)
		{
			return null;
		}

		public static ItemCollection GetAllPricingToolItems()
		{
			return new ItemCollection();
		}

		public static void SendAnalyticsEvent(string eventName, string eventData)
		{
			Debug.Log("RGAnalytics: " + eventName + " -> " + eventData);
		}

		public static void SendAnalyticsEvent(string eventName, string eventData, string currencyName, string currencyValue, string accountBalance)
		{
			Debug.Log("RGAnalytics: " + eventName + " -> " + eventData + " " + currencyName + " " + currencyValue + " " + accountBalance);
		}
	}
}
