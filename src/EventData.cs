/*
 * Tracks one live event's state: whether it can be activated, how much event currency the player
 * has collected, and which collection rewards have been granted. The constructor reads the event
 * record, loads this event's saved values from Client.Ref and subscribes to MainControlScript's
 * level-up and currency events. OnMainControlScriptInitialized must run afterwards to resolve the
 * currency and prerequisites, since canActivate and the currency handler read them. Each saved
 * value change is written back to Client.Ref under a per-event key prefix. RemoveCallbacks
 * detaches the handlers when the event is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectCreation;
using UnityEngine;

#region Serializable Class - EventData

[System.Serializable]
public class EventData
{
    /// <summary>
    /// Builds the event from its record and sets active to false. currencyData,
    /// prerequisitesRemaining and levelReqMet are left unset here and are filled in by
    /// OnMainControlScriptInitialized.
    /// </summary>
    public EventData(ViewableItem Data)
    {
        active = false;
        cheatedSetActive = false;
        data = Data;
        characterData = GenericEditor.GetItem(data["Character"]);
        //load/init saved data
        savedData = new SerializableSortedStrings();
        savedData.Items = new List<SerializableSortedStrings.SerializableStringEntry>();
        // Pulls in the values already stored in Client.Ref under this event's prefix, so counters
        // such as CurrencyCollected resume from their saved values.
        savedData.MergeSubset(saveDataKeyPrefix, Client.Ref);
        // Set after the merge, so loading does not echo values back to Client.Ref. Later changes
        // are mirrored through OnSavedDataValueChanged.
        savedData.OnChangedCallback = OnSavedDataValueChanged;
        //start time
        if (!DateTime.TryParse(Data["Start Date"], out startDate))
        {
            // On failure TryParse leaves the date at DateTime.MinValue. The error is only logged,
            // and canActivate then checks its range against that value.
            Debug.LogError("Error: Couldn't parse Start Date for event: " + Data.Name);
        }
        //end time
        if (!DateTime.TryParse(Data["End Date"], out endDate))
        {
            Debug.LogError("Error: Couldn't parse End Date for event: " + Data.Name);
        }
        //rewards
        group_EventRewards = GenericEditor.GetGroup("Group_EventRewards_" + data.ID);

        // Orders rewards by ascending "Event Currency Collected" threshold, so the 1-based reward
        // numbers used in the currency handler follow threshold order. Equal thresholds are never
        // reported as equal.
        group_EventRewards.Sort(
            (ViewableItem x, ViewableItem y) =>
            {
                if (x["Event Currency Collected"].Int() < y["Event Currency Collected"].Int())
                    return -1;
                return 1;
            }
        );
        //next prereq time
        nextPrereqUpdateTime = InternetChecker.dateTimeNow;
        //init callbacks
        MainControlScript.OnPlayerLevelUp += UpdatePlayerLevelRequirement;
        // These handlers stay attached until RemoveCallbacks runs.
        MainControlScript.OnEventCurrencyAdjusted += OnEventCurrencyAdjusted;
    }

    #region Variables - Constant, Public, Static, Private
    /// <summary>
    /// Combined with the event ID in saveDataKeyPrefix to namespace this event's saved keys.
    /// </summary>
    public const string saveDataKeyPrefixConst = "MainEventData_";
    
    /// <summary>
    /// Must be true for collected currency to count; the currency handler returns early otherwise.
    /// </summary>
    public bool active;
    public bool cheatedSetActive;

    public DateTime startDate;
    public DateTime endDate;

    public Transform topBarUI;
    public ViewableItem data;
    public ViewableItem characterData;
    /// <summary>
    /// Sorted in the constructor by reward threshold, lowest first.
    /// </summary>
    public List<ViewableItem> group_EventRewards { get; private set; }
    public CurrencyDesc currencyData;
    public bool levelReqMet { get; private set; }
    public SerializableSortedStrings savedData { get; private set; }

    public EventMapLocation mapLocation;
    public SharedEventsActiveDisplayData iconAndCountDownUI;

    //update freq for "prerequisitesRemaining"
    private DateTime nextPrereqUpdateTime;
    #endregion
    #region Variables - JIT Access
    /// <summary>
    /// For an event with ID "E1", the key "CurrencyCollected" is stored in Client.Ref as
    /// "MainEventData_E1_CurrencyCollected".
    /// </summary>
    public string saveDataKeyPrefix { get { return saveDataKeyPrefixConst + data.ID + "_"; } }

    /// <summary>
    /// Stays null until OnMainControlScriptInitialized, and canActivate returns false while it is
    /// null.
    /// </summary>
    public List<SerializableSortedStrings> prerequisitesRemaining { get; private set; }
    /// <summary>
    /// True only when the level requirement is met, the current time is within the event's start
    /// and end dates, and no prerequisites remain. Reading it can refresh the prerequisite list as
    /// a side effect.
    /// </summary>
    public bool canActivate
    {
        get
        {
            if (!levelReqMet)
                return false;

            if (!GameUtil.IsDateWithinRange(InternetChecker.dateTimeNow, startDate, endDate))
                return false;
            if (prerequisitesRemaining == null)
                return false;
            // Throttles the prerequisite lookup to once per interval while some prerequisites
            // remain. Once the list is empty it is never refreshed again.
            if (prerequisitesRemaining.Count > 0 && InternetChecker.dateTimeNow > nextPrereqUpdateTime)
            {
                // Reading at 12:00:00 schedules the next lookup between 12:00:10 and 12:00:11. The
                // random fraction is added to the 10 seconds.
                nextPrereqUpdateTime = InternetChecker.dateTimeNow.AddSeconds(10f + UnityEngine.Random.value);
                prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false);
            }
            if (prerequisitesRemaining.Count > 0)
                return false;

            return true;
        }
    }
    #endregion
    #region Methods - Getters
    #endregion
    #region Methods - Callbacks
    /// <summary>
    /// Undoes the two subscriptions made in the constructor. Without this, the handlers stay
    /// attached and keep running.
    /// </summary>
    public void RemoveCallbacks()
    {
        MainControlScript.OnPlayerLevelUp -= UpdatePlayerLevelRequirement;
        MainControlScript.OnEventCurrencyAdjusted -= OnEventCurrencyAdjusted;
    }

    /// <summary>
    /// Counts only positive gains of this event's currency while the event is active, and only if
    /// the gain did not come from selling an item. It then grants, once each, every reward whose
    /// threshold the new total reaches.
    /// </summary>
    private void OnEventCurrencyAdjusted(string currencyID, int oldAmount, int newAmount, bool adjustmentFromSellingItem)
    {
        // would be nice to have a reference to the passed in CurrencyDesc here, but no ParkEventScreen needs that too, so...
        if (adjustmentFromSellingItem == true)
        {
            // adjustments from selling item can't update the currency collected attribute
            return;
        }

        // Reads currencyData, which is only assigned by OnMainControlScriptInitialized.
        if (currencyID != currencyData.ID)
            return;

        if (active == false)
            return;

        // A gain from 90 to 130 counts 40; spending or no change is ignored.
        int amountCollected = newAmount - oldAmount;
        if (amountCollected <= 0)
            return;

        // Increment returns the updated running total, which is stored through savedData and so
        // persisted via the change callback.
        int totalCollected = savedData.Increment("CurrencyCollected", amountCollected);

        if (group_EventRewards != null)
        {
            // Counts every reward in sorted order, including ones skipped below, so "Reward N"
            // names the Nth threshold and not the Nth reward granted.
            int rewardNumber = 0;
            foreach (var reward in group_EventRewards)
            {
                rewardNumber++;
                // With thresholds 100 and 250 and a new total of 130, only the first reward
                // qualifies. The "RewardsGiven" token list keeps a reward from being granted
                // twice.
                if (totalCollected >= reward["Event Currency Collected"].Int() && !savedData["RewardsGiven"].Contains(reward.ID))
                {
                    // The ID is recorded before the reward is handed out.
                    savedData["RewardsGiven"] = savedData["RewardsGiven"].AddToken(reward.ID);

                    List<SerializableSortedStrings> rewardsData = Rewards.GiveRewards(reward);

                    MainControlScript.Save();//give rewards saves game...

                    SplashDooberScript.QueueSplashDoobers(rewardsData, null);

                    SerializableSortedStrings placeableObject = null;
                    int placeableObjectAmount = 0;
                    MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.RealMoney;
                    int currencyTypeAmount = 0;

                    List<string> unlockedList = new List<string>();
                    // Builds the unlock text ("3 Gems" when the amount is above 1, just the name
                    // otherwise). It also picks out the placeable item and currency used for the
                    // metric and popup.
                    foreach (SerializableSortedStrings ss in rewardsData)
                    {
                        if (ss["Amount"].Int() > 1)
                        {
                            unlockedList.Add(ss["Amount"] + " " + ss["Display Name"]);
                        }
                        else
                        {
                            unlockedList.Add(ss["Display Name"]);
                        }

                        // If several buildings or decorations are granted, the last one is kept
                        // for the popup and metric.
                        if (ss["Tag"] == "Building" || ss["Tag"] == "Decoration")
                        {
                            placeableObject = ss;
                            // Amounts below 1 are reported as 1.
                            placeableObjectAmount = Mathf.Max(1, ss["Amount"].Int());
                        }
                        else
                        {
                            //ok, might add something to metrics
                            if (ss["metricType"] == "SoftCurrency")
                            {
                                currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
                                currencyTypeAmount = Mathf.Max(1, ss["Amount"].Int());
                            }
                            if (ss["metricType"] == "HardCurrency")
                            {
                                currencyType = MainControlScript.CurrencyTypes.HardCurrency;
                                currencyTypeAmount = Mathf.Max(1, ss["Amount"].Int());
                            }
                        }
                    }

                    // The currency type and amount are passed to the metric only when a soft or
                    // hard currency reward was found.
                    if (currencyTypeAmount > 0)
                        Plugins.m.LogMetricGPC2("Live_Event_Collect_Reward",
                            data["Display Name"],
                            "Reward " + rewardNumber,
                            placeableObject != null ? placeableObject["Display Name"] : null, placeableObjectAmount.ToString(),
                            null,
                            null,
                            null,
                            null,
                            MainControlScript.Instance.PlayerXP.ToString(),
                            MainControlScript.Instance.PlayerLevel.ToString(),
                            "Source",
                            currencyType,
                            currencyTypeAmount);
                    else
                        Plugins.m.LogMetricGPC2("Live_Event_Collect_Reward", data["Display Name"], "Reward " + rewardNumber, placeableObject != null ? placeableObject["Display Name"] : null, placeableObjectAmount.ToString(), null, null, null, null,
                        MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Source");

                    // The extra buttons are offered only for a placeable reward.
                    string[] rightButton = null;
                    if (placeableObject != null)
                        rightButton = new string[] { "Place Now", "Add to Inventory" };

                    string unlockedText = string.Format("You have unlocked: {0}!", GameUtil.CreateSentence(unlockedList));

                    // For a placeable reward the body text is empty, because the text is shown
                    // inside the custom item panel built by the first delegate instead.
                    MessagePopupMenu.Ref.QueueMenu("Item Unlocked!", placeableObject == null ? unlockedText : string.Empty, true,
                        delegate
                        {
                            // Returns null when there is no placeable reward, so the popup adds no
                            // extra panel.
                            List<Transform> extraTransforms = null;
                            if (placeableObject != null)
                            {
                                extraTransforms = new List<Transform>();

                                // Copies the popup's item template and hides every child except
                                // "EventPrize", which receives the item icon and unlock text.
                                Transform eventPanel = OBMELIA_NGUI_Extender.CopyNGUI(MessagePopupMenu.Ref.itemTemplate.transform);
                                extraTransforms.Add(eventPanel);
                                eventPanel.SetActive(true);
                                eventPanel.localPosition = new Vector3(-94, 112, -100);
                                Transform eventPrize = null;
                                foreach (Transform trans in eventPanel)
                                {
                                    if (trans.name == "EventPrize")
                                    {
                                        trans.SetActive(true);
                                        eventPrize = trans;
                                    }
                                    else
                                    {
                                        trans.SetActive(false);
                                    }
                                }
                                OBMELIA_NGUI_Extender.SetIconKeepSizePreserveRatio(eventPrize.FindRecursive("Icon"), ToolHelper.GetIconPathWithName(placeableObject));
                                OBMELIA_NGUI_Extender.SetText(eventPrize.FindRecursive("ItemDesc"), unlockedText);
                            }
                            return extraTransforms;
                        },
                        delegate(string option)
                        {
                            // "Add to Inventory" needs no action here; only "Place Now" takes the
                            // item out of storage.
                            if (option == "Place Now")
                            {
                                InventoryStorageMenu.Ref.MoveItemOutOfStorage(placeableObject);
                            }
                        }
                        , rightButton
                     );
                }
            }
        }
    }

    /// <summary>
    /// Must be called once MainControlScript.Instance exists. FirstOrDefault leaves currencyData
    /// null when no event currency has a matching ID.
    /// </summary>
    public void OnMainControlScriptInitialized()
    {
        currencyData = MainControlScript.Instance.EventCurrencies.FirstOrDefault(a => a.ID == data["Currency Type"]);
        prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false);
        UpdatePlayerLevelRequirement();
    }

    private void UpdatePlayerLevelRequirement()
    {
        // Also re-run on every player level-up through the constructor's subscription.
        levelReqMet = MainControlScript.Instance.PlayerLevel >= data["Level Unlocked"].Int();

    }
    #endregion

    public void SaveData()
    {
    }

    /// <summary>
    /// Mirrors every savedData change into Client.Ref under this event's prefix.
    /// </summary>
    private void OnSavedDataValueChanged(string key, string theValue)
    {
        Client.Ref[saveDataKeyPrefix + key] = theValue;
    }

    /// <summary>
    /// Allows checks such as `if (eventData)`, which are true for any non-null instance.
    /// </summary>
    public static implicit operator bool(EventData a) 
    {
        return !Equals(a, null);
    }
}
#endregion
