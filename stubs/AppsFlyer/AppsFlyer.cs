// Stand-in for AppsFlyer attribution: every call is logged, nothing is sent.
using UnityEngine;

/// <summary>
/// Attribution settings and tracked events, written to the log.
/// </summary>
public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer.setAppsFlyerKey: " + key);
	}

	public static void setAppID(string appId)
	{
		Debug.Log("AppsFlyer.setAppID: " + appId);
	}

	public static void setCollectIMEI(bool collect)
	{
		Debug.Log("AppsFlyer.setCollectIMEI: " + collect);
	}

	public static void setCollectAndroidID(bool collect)
	{
		Debug.Log("AppsFlyer.setCollectAndroidID: " + collect);
	}

	public static void setCurrencyCode(string currencyCode)
	{
		Debug.Log("AppsFlyer.setCurrencyCode: " + currencyCode);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer.trackAppLaunch");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Debug.Log("AppsFlyer.trackEvent: " + eventName + " = " + eventValue);
	}
}
