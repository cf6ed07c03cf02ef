using System;
using UnityEngine;

/// <summary>
/// Knows whether the game is online and keeps the trusted clock. It asks the time server when it
/// wakes, every checkInterval seconds and whenever retry is set; the server answers with this
/// machine's clock while the network (RG_PopUp.IsNetworkAvailable) is up, so the first answer
/// gives a valid time. Until then dateTimeNow is the device clock; after it, the valid time plus the
/// game's real time (Time.realtimeSinceStartup) passed since it arrived. When the valid time
/// arrives, the gap from the clock used so far is reported through HasValidTimeHasChanged and
/// OnGotValidTime with the old time.
/// </summary>
public class InternetChecker : MonoBehaviour
{
	public static InternetChecker m;

	public static Action OnConnectionEstablishedCallback;
	public static Action OnConnectionFailedCallback;
	public static Action<DateTime> OnGotValidTime;

	public bool hasInternet;
	public bool hasValidTime;
	/// <summary>
	/// Set to ask the time server again; cleared when the answer is in.
	/// </summary>
	public bool retry;
	public float checkInterval = 30f;
	float nextCheckTime;

	/// <summary>
	/// The trusted time that arrived, and Time.realtimeSinceStartup when it did.
	/// </summary>
	DateTime validTime;
	float validTimeRealtime;

	public static DateTime dateTimeNow
	{
		get { return m != null && m.hasValidTime ? m.validTime.AddSeconds(Time.realtimeSinceStartup - m.validTimeRealtime) : DateTime.Now; }
	}

	void Awake()
	{
		m = this;
		CheckConnection();
	}

	void Update()
	{
		if (retry || Time.realtimeSinceStartup >= nextCheckTime)
		{
			CheckConnection();
		}
	}

	void CheckConnection()
	{
		retry = false;
		nextCheckTime = Time.realtimeSinceStartup + checkInterval;
		DateTime serverTime;
		bool connected = RGTimeServer.TryGetTime(out serverTime);
		bool changed = connected != hasInternet;
		hasInternet = connected;

		if (connected && !hasValidTime)
		{
			DateTime oldTime = dateTimeNow;
			validTime = serverTime;
			validTimeRealtime = Time.realtimeSinceStartup;
			hasValidTime = true;
			Debug.Log("[InternetChecker] Got valid time " + dateTimeNow + ", device clock was " + oldTime);
			MainControlScript.HasValidTimeHasChanged(oldTime);
			if (OnGotValidTime != null)
				OnGotValidTime(oldTime);
		}

		if (changed)
		{
			if (connected && OnConnectionEstablishedCallback != null)
				OnConnectionEstablishedCallback();
			if (!connected && OnConnectionFailedCallback != null)
				OnConnectionFailedCallback();
		}
	}

}
