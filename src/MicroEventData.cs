using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One micro event of "Group_MicroEvents" (a swarm of creatures to catch in the park) and its
/// saved state, mirrored into Client under "MicroEventData_&lt;id&gt;_" as it changes.
/// MicroEventManager decides when it starts; ActivateMicroEvent spawns its prefab ("Prefab",
/// from "Micro Events/") for "Active Seconds", and the prefab pays a reward per creature caught
/// (one drop of "Group_Rewards_1_&lt;id&gt;") and a last reward for catching them all (see
/// Rewards.GiveRewards).
/// </summary>
[Serializable]
public class MicroEventData
{
	public const string saveDataKeyPrefixConst = "MicroEventData_";

	public ViewableItem data;
	public SerializableSortedStrings savedData { get; private set; }
	/// <summary>
	/// The prefab's settings, "Key" to "Value" from "Group_MicroEventPrefabParameters_&lt;id&gt;".
	/// </summary>
	public SerializableSortedStrings prefabParameters = new SerializableSortedStrings();

	public bool active;
	public bool activationInProgress;
	public bool cheatedSetActive;
	public float activeSecondsLeft;
	public DateTime nextUpdateTime;
	public GameObject spawnedPrefab;

	bool initialized;
	List<SerializableSortedStrings> prerequisitesRemaining;
	DateTime nextPrereqUpdateTime;

	public MicroEventData(ViewableItem Data)
	{
		data = Data;
		savedData = new SerializableSortedStrings();
		savedData.Items = new List<SerializableSortedStrings.SerializableStringEntry>();
		// Loaded before the callback is attached, so loading does not write the keys back.
		savedData.MergeSubset(saveDataKeyPrefix, Client.Ref);
		savedData.OnChangedCallback = OnSavedDataValueChanged;

		List<ViewableItem> parameters = GenericEditor.GetGroup(ToolHelper.Group_MicroEventPrefabParameters_ + data.ID);
		if (parameters != null)
		{
			foreach (ViewableItem parameter in parameters)
				prefabParameters.Add(parameter["Key"], parameter["Value"]);
		}
	}

	public string saveDataKeyPrefix { get { return saveDataKeyPrefixConst + data.ID + "_"; } }

	/// <summary>
	/// Ready to be rolled for once the player's level reaches "Level Unlocked" and the event's
	/// prerequisites are met (checked again every 10 s while some remain).
	/// </summary>
	public bool canActivate
	{
		get
		{
			if (!initialized)
				return false;
			if (MainControlScript.Instance.PlayerLevel < data["Level Unlocked"].Int())
				return false;
			if (prerequisitesRemaining.Count > 0 && InternetChecker.dateTimeNow > nextPrereqUpdateTime)
			{
				nextPrereqUpdateTime = InternetChecker.dateTimeNow.AddSeconds(10f);
				prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false);
			}
			return prerequisitesRemaining.Count == 0;
		}
	}

	public void OnMainControlScriptInitialized()
	{
		prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false);
		string next = savedData["nextUpdateTime"];
		nextUpdateTime = string.IsNullOrEmpty(next) ? InternetChecker.dateTimeNow : new DateTime(long.Parse(next));
		// An event left with creatures uncaught is still running; MicroEventManager spawns it again.
		active = savedData["remainingZombies"].Int() > 0;
		activeSecondsLeft = savedData["activeSecondsLeft"].Float();
		initialized = true;
	}

	/// <summary>
	/// Spawns the event's prefab and starts its clock; startNew is false when an event left
	/// unfinished (creatures remaining) is being resumed.
	/// </summary>
	public void ActivateMicroEvent(bool startNew)
	{
		activationInProgress = false;
		spawnedPrefab = ObjectCreation.Res.Load(data["Prefab"], ToolHelper.dirMicroEvents);
		if (spawnedPrefab == null)
		{
			Debug.LogError("[MicroEventData.ActivateMicroEvent] missing prefab " + data["Prefab"]);
			return;
		}
		active = true;
		if (startNew || savedData["activeSecondsLeft"].Float() <= 0f)
			activeSecondsLeft = data["Active Seconds"].Float();
		else
			activeSecondsLeft = savedData["activeSecondsLeft"].Float();

		Plugins.m.LogMetricGPC("Micro_Event", data["Display Name"], startNew ? "Start" : "Resume");
		spawnedPrefab.GetComponent<MicroEventBase>().Setup(this, GiveSmallReward, GiveUltimateReward);
	}

	/// <summary>
	/// Ends the event: when its time ran out (completed false) the creatures left go away.
	/// </summary>
	public void EndMicroEvent(bool completed)
	{
		active = false;
		activeSecondsLeft = 0f;
		savedData["activeSecondsLeft"] = "0";
		savedData["remainingZombies"] = "0";
		if (spawnedPrefab != null && !completed)
			spawnedPrefab.GetComponent<MicroEventBase>().TimesUp();
		spawnedPrefab = null;
		Plugins.m.LogMetricGPC("Micro_Event", data["Display Name"], completed ? "Completed" : "Times_Up");
		MainControlScript.Save();
	}

	void GiveSmallReward(GameObject caught, string collectedCount)
	{
		ViewableItem drop = Rewards.GetItemDrop(data, GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + "1_" + data.ID), true);
		if (drop == null)
			return;
		SerializableSortedStrings given = Rewards.ApplyReward(drop.Properties);
		SplashDooberScript.QueueSplashDoobers(new List<SerializableSortedStrings> { given }, caught);
		MainControlScript.Save();
	}

	void GiveUltimateReward()
	{
		List<SerializableSortedStrings> given = Rewards.GiveRewards(data);
		if (given.Count > 0)
			SplashDooberScript.QueueSplashDoobers(given, null);
		EndMicroEvent(true);
	}

	public void SaveData()
	{
		savedData["nextUpdateTime"] = nextUpdateTime.Ticks.ToString();
		savedData["activeSecondsLeft"] = activeSecondsLeft.ToString();
	}

	public void RemoveCallbacks()
	{
		savedData.OnChangedCallback = null;
	}

	void OnSavedDataValueChanged(string key, string theValue)
	{
		Client.Ref[saveDataKeyPrefix + key] = theValue;
	}
}
