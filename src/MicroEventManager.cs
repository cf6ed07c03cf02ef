/*
 * Builds one MicroEventData per entry of the "Group_MicroEvents" group when game data loads,
 * passes main-control initialization on to each, and, each frame in the park scene, decides
 * whether each event starts. An idle event is rolled against its trigger chance at most once per
 * update interval, and its first activation waits for the start menu to close. Active events count
 * down activeSecondsLeft and end at zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MicroEventManager:MonoBehaviour
{
    /// <summary>
    /// Set to the most recently awakened instance.
    /// </summary>
    public static MicroEventManager m;
    public List<MicroEventData> microEvents = new List<MicroEventData>();
    internal List<ViewableItem> group_MicroEvents;

    // Use this for initialization
    void Awake()
    {
        m = this;
        GenericEditor.OnGameDataLoadedCallback += OnGameDataLoadedCallback;
        MainControlScript.OnInitialized += OnMainControlScriptInitialized;
    }

    void OnDestroy()
    {
        GenericEditor.OnGameDataLoadedCallback -= OnGameDataLoadedCallback;
        MainControlScript.OnInitialized -= OnMainControlScriptInitialized;
        foreach( var microEvent in microEvents )
        {
            microEvent.RemoveCallbacks();
        }
    }

    /// <summary>
    /// Each call appends new entries, so a second load event adds a second set.
    /// </summary>
    void OnGameDataLoadedCallback()
    {
        group_MicroEvents = GenericEditor.GetGroup( "Group_MicroEvents" );
        if( group_MicroEvents != null )
        {
            foreach( var viewData in group_MicroEvents )
            {
                MicroEventData eventData = new MicroEventData( viewData );
                microEvents.Add( eventData );
            }
        }
    }

    void OnMainControlScriptInitialized()
    {
        foreach( var eventData in microEvents )
        {
            eventData.OnMainControlScriptInitialized();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Skips all events while there is no park scene, while a loading screen exists, or while
        // the async menu is not in its own scene.
        if( !ParkSceneScript.m || LoadingScreenScript.m )
        {
            return;
        }
        if( RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene )
        {
            return;
        }
        foreach( var microEvent in microEvents )
        {
            UpdateMicroEvent( microEvent );
        }
    }

    void UpdateMicroEvent( MicroEventData eventData )
    {
        // Tutorials block only starting events; the countdown below still runs.
        if( !Tutorial.activeTutorial )
        {
            if( eventData.canActivate || (CheatsUI.m && eventData.cheatedSetActive) )
            {
                if( !eventData.active && !eventData.activationInProgress )
                {
                    // Due once the current time passes nextUpdateTime and the start menu is
                    // closed. The cheat override comes last, so cheatedSetActive wins over
                    // disableMicroEvents.
                    bool updateNow = InternetChecker.dateTimeNow > eventData.nextUpdateTime && MicroEventStartMenu.Ref.isOpen == false;
                    if( CheatsUI.m && CheatsUI.m.settings.disableMicroEvents )
                    {
                        updateNow = false;
                    }
                    if( CheatsUI.m && eventData.cheatedSetActive )
                    {
                        updateNow = true;
                    }
                    if( updateNow )
                    {
                        // Set before the roll, so a failed roll waits the full interval: a
                        // frequency of 30 pushes the next try 30 minutes ahead.
                        eventData.nextUpdateTime = InternetChecker.dateTimeNow.AddMinutes( eventData.data["Update Frequency in Minutes"].Float() );
                        int random = UnityEngine.Random.Range( 0, 100 );
                        Debug.Log( Time.realtimeSinceStartup + "\tUpdateMicroEvent " + eventData.data.Name + ", dice roll = " + random + ", activate chance = " + eventData.data["Chance to Trigger On Update"].Int() + ", next update at " + eventData.nextUpdateTime );
                        // The roll is 0 to 99 and succeeds when it is at or below the chance, so a
                        // chance of 25 succeeds on 26 of 100 rolls and any chance of 99 or more
                        // always succeeds.
                        if( random <= eventData.data["Chance to Trigger On Update"].Int() )
                        {
                            // Keeps later frames from rolling again while the start menu is
                            // showing.
                            eventData.activationInProgress = true;
                            // The start menu is shown only on the first activation; the flag is
                            // saved as the string form of true.
                            if( !eventData.savedData["DidShowMicroEventStartMenu"].Bool() )
                            {
                                eventData.savedData["DidShowMicroEventStartMenu"] = true.ToString();
                                MicroEventStartMenu.Ref.OpenMenu( eventData );
                                // Declared before assignment so the handler can unsubscribe
                                // itself; it ignores closes of every other menu.
                                Action<MenuScript> OnMenuClosed = null;
                                OnMenuClosed = delegate(MenuScript menu)
                                {
                                    if( menu == MicroEventStartMenu.Ref )
                                    {
                                        MenuScript.OnMenuClosedCallback -= OnMenuClosed;
                                        eventData.ActivateMicroEvent( true );
                                    }
                                };
                                MenuScript.OnMenuClosedCallback += OnMenuClosed;
                            }
                            else
                            {
                                eventData.ActivateMicroEvent( true );
                            }
                        }
                    }
                }
                else
                {
                    // if microevent app has been quit for a while, reactivate it
                    if( eventData.spawnedPrefab == null )
                    {
                        // Applies to an event that is active or being activated but has no spawned
                        // object; it is re-activated with false only while saved zombies remain.
                        int remainingZombies = eventData.savedData["remainingZombies"].Int();
                        if( remainingZombies > 0 )
                        {
                            eventData.ActivateMicroEvent( false );
                        }
                    }
                }
            }
        }
        if( eventData.active )
        {
            // Counts down by frame time, so the time left only drops while Update runs.
            if( (eventData.activeSecondsLeft -= Time.deltaTime) <= 0.0f )
            {
                eventData.EndMicroEvent( false );
            }
        }
    }

    public void SaveAllMicroEventData()
    {
        foreach( var eventData in microEvents )
        {
            eventData.SaveData();
        }
    }
}
