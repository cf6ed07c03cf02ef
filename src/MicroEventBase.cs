/*
 * MicroEventBase is a base for micro event objects: Setup stores the event data and both reward
 * callbacks for subclasses, and TimesUp destroys the object half a second later.
 */
using UnityEngine;
using System;

public class MicroEventBase : MonoBehaviour
{
    protected MicroEventData eventData;
    protected Action<GameObject, string> GiveSmallRewardCallback;
    protected Action GiveUltimateRewardCallback;
    public virtual void Setup(MicroEventData data, Action<GameObject, string> GiveSmallRewardCallback, Action GiveUltimateRewardCallback)
    {
        this.eventData = data;
        this.GiveSmallRewardCallback = GiveSmallRewardCallback;
        this.GiveUltimateRewardCallback = GiveUltimateRewardCallback;
    }
    public virtual void TimesUp()
    {
        Destroy(gameObject, 0.5f);
    }
}
