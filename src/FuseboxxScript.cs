/*
 * Holds hooks for an ads and analytics service, but every method body is empty, so each call has
 * no effect. defaultHash returns a new, empty Hashtable.
 */
using System.Collections;

using FuseEngine;

using UnityEngine;

using MiniJSON; 

public class FuseboxxScript : MonoBehaviour
{
    string logOutput;
    static string lastRescue = string.Empty;

    void RegisterActions()
    {
    }

    void sessionLoginFailed(int error)
    {
    }

    void sessionStarted()
    {
    }

    void adAvailabilityResponse(int isAdAvailable, int hasError)
    {
    }

    void adWillClose()
    {
    }

    void UnRegisterActions()
    {
    }

    void OnDestroy()
    {
    }

    void CheckAdAvailability()
    {
    }

    public static void ShowAd()
    {
    }

    /// <summary>
    /// Passed to RegisterPurchase to label the kind of purchase; that method currently ignores it.
    /// </summary>
    public enum PurchaseType
    {
        Normal, CoinPack, CashPack
    }

    static Hashtable defaultHash()
    {
        Hashtable h = new Hashtable();

        return h;
    }

    public static void RegisterLevel()
    {
    }

    public static void RegisterPurchase(string purchase, PurchaseType type)
    {
    }

	public static void RegisterEndFirstSession()
	{
	}

    public static void RegisterJobComplete(string job)
    {
    }

    public static void RegisterBuildingUpgrade(string building, int newLevel)
    {
    }

    public static void RegisterSpeedUpUsed(string type, int minutesLeft)
    {
    }

    public static void RegisterOpenRescueStart(string rescue)
    {
    }

    public static void RegisterOpenRescueComplete(string critter)
    {
    }
}
