/*
 * Holds the timed events built from the Group_Events data group and starts or ends them in the
 * park scene. Awake publishes the instance as m and subscribes to the data-loaded and
 * main-initialized callbacks; OnDestroy undoes both. Update starts events that can activate and
 * ends those whose date range has passed, but only while no loading screen, tutorial or level-up
 * is pending. StartEvent sets up saved data on a first start, claims a map location, and adds a
 * top-bar currency display and a countdown icon. EndEvent removes these, drops tasks and quests
 * tied to inactive event currencies, and saves.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;

public class EventManager : MonoBehaviour
{
	public static EventManager m;

	public List<EventData> events = new List<EventData>();//available events to start

	internal List<ViewableItem> group_Events;
	internal EventMapLocation[] locations;
	Transform currencyTemplateTopBarUI;

	void Awake()
	{
		m = this;

		GenericEditor.OnGameDataLoadedCallback += OnGameDataLoadedCallback;
		MainControlScript.OnInitialized += OnMainControlScriptInitialized;
	}

	private void OnDestroy()
	{
		GenericEditor.OnGameDataLoadedCallback -= OnGameDataLoadedCallback;
		MainControlScript.OnInitialized -= OnMainControlScriptInitialized;

		foreach (var evt in events)
		{
			evt.RemoveCallbacks();
		}
	}

	private void OnGameDataLoadedCallback()
	{
		group_Events = GenericEditor.GetGroup("Group_Events");

		if (group_Events != null)
		{
			// The list is rebuilt from the data group; if the group is null, the existing list is
			// kept.
			events = new List<EventData>(group_Events.Count);
			foreach (var eventData in group_Events)
			{
				EventData evt = new EventData(eventData);
				events.Add(evt);
			}
		}
	}

	private void OnMainControlScriptInitialized()
	{
		if (events != null)
		{
			foreach (var evt in events)
			{
				evt.OnMainControlScriptInitialized();
			}
		}
	}

	public void StartEvent(EventData eventData)
	{
		if (!ParkSceneScript.m)
		{
			Debug.LogError("Events should only be started when on ParkScene");
			return;
		}

		// When RG_AsyncMenu exists and IsOwnScene is false, the call returns before anything
		// changes.
		if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
			return;

		// Runs when Initialized reads false, including after EndEvent resets it. It records the
		// current currency amount as the starting amount, zeroes the collected count and clears
		// rewards given.
		if (!eventData.savedData["Initialized"].Bool())
		{
			eventData.savedData["Initialized"] = true.ToString();
			eventData.savedData["StartingCurrency"] = eventData.currencyData.Amount.ToString();
			eventData.savedData["CurrencyCollected"] = "0";
			eventData.savedData["RewardsGiven"] = string.Empty;
			eventData.savedData["IntroMenuShown"] = false.ToString();
		}

		eventData.active = true;

		// locations must already be filled by ParkSceneLoaded, sorted by ascending priority. The
		// event takes the first location with no event assigned.
		eventData.mapLocation = locations.FirstOrDefault(entry => !entry.eventData);

		if (eventData.mapLocation)
		{
			eventData.mapLocation.StartEvent(eventData);
		}
		else
		{
			Debug.LogError("Event Location not found for:\n" + eventData.data);
		}

		// The top-bar template is looked up once and cached for later copies.
		if (currencyTemplateTopBarUI == null)
		{
			currencyTemplateTopBarUI = ParkSceneScript.m.topBarPanel.FindRecursive("CurrencyTemplate");
		}

		Transform currencyUi = currencyTemplateTopBarUI.CopyNGUI();
		eventData.topBarUI = currencyUi;
		currencyUi.SetActive(true);

		UIGrid grid = currencyUi.GetComponentInParent<UIGrid>();
		grid.repositionNow = true;

		// The copy loses its GettCurrency child, and its icon is set from the event currency's
		// data.
		Destroy(currencyUi.FindRecursive("GettCurrency").gameObject);
		currencyUi.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(eventData.currencyData.data), true);

		// The countdown display gets the event's total duration and end date, and clicking it
		// opens the event's main menu.
		eventData.iconAndCountDownUI = SharedEventsActiveDisplay.Ref.AddDisplay(ToolHelper.GetIconPathWithName(eventData.data), eventData.endDate - eventData.startDate, eventData.endDate, (btn) =>
		{
			EventStartMenu.Ref.OpenMenu(eventData, "Main_Menu");
		});

		UpdateEventCurrencyUI();

		if (!eventData.savedData["IntroMenuShown"].Bool())
		{
			StartCoroutine(EventStartMenu.Ref.TryOpenMenu(eventData));
		}
	}

	public void EndEvent(EventData eventData)
	{
		if (!eventData.active)
			return;

		eventData.savedData["Initialized"] = false.ToString();

		eventData.active = false;

		// Entries with no data are removed. Entries with no Event Currency, or whose currency
		// still belongs to an active event, are kept. Because this event was marked inactive
		// above, tasks using its own currency fall through: they are stopped, reported finished,
		// have their prefab told to finish, and are removed.
		MainControlScript.Instance.taskDatas.RemoveAll(a =>
		{
			if (!a.data)
				return true;

			string currencyId = a.data["Event Currency"];

			if (string.IsNullOrEmpty(currencyId))
				return false;

			bool isEventCurrencyActive = IsCurrencyActive(currencyId);
			if (isEventCurrencyActive)
				return false;

			a.inProgress = false;

			if (ParkSceneScript.m && ParkSceneScript.m.OnTaskFinished != null)
				ParkSceneScript.m.OnTaskFinished(a);

			if (a.spawnedPrefab)
				a.spawnedPrefab.SendMessage("FinishTaskAnimsAndDestroy");

			return true;
		});

		// Quests follow the same rules but are only set hidden; the removed count decides whether
		// the quest icons need refreshing.
		int removedQuests = MainControlScript.Instance.quests.RemoveAll(a =>
		{
			if (!a.data)
				return true;

			string currencyId = a.data["Event Currency"];

			if (string.IsNullOrEmpty(currencyId))
				return false;

			bool isEventCurrencyActive = IsCurrencyActive(currencyId);
			if (isEventCurrencyActive)
				return false;

			a.state = QuestState.hidden;

			return true;
		});

		if (ParkSceneScript.m)
		{
			if (eventData.mapLocation)
			{
				eventData.mapLocation.EndEvent();
			}
			else
			{
				Debug.LogError("Event Location not found for:\n" + eventData.data.Name);
			}

			Transform currencyUi = eventData.topBarUI;
			if (currencyUi)
			{
				// The parent grid is fetched before the copy is destroyed so it can still be told
				// to reposition.
				UIGrid grid = currencyUi.GetComponentInParent<UIGrid>();
				currencyUi.SetActive(false);
				Destroy(currencyUi.gameObject);
				grid.repositionNow = true;
			}

			SharedEventsActiveDisplay.Ref.RemoveDisplay(eventData.iconAndCountDownUI);

			if (removedQuests > 0)
				QuestMenu.Ref.RefreshQuestIconItems();
		}

		MainControlScript.Save();
	}

	internal void ParkSceneLoaded()
	{
		// Sorted by ascending priority so StartEvent fills lower-priority values first; active
		// events are then restarted to rebuild their scene objects.
		locations = GameObject.FindObjectsOfType<EventMapLocation>().OrderBy(entry => entry.priority).ToArray();

		foreach (var evt in events)
		{
			if (evt.active)
			{
				StartEvent(evt);
			}
		}

		// The saved value is a comma-separated list of item ids. Each id spawns a character at a
		// random local position; integer Random.Range excludes its upper bound, giving x 60–79 and
		// z 85–104.
		string[] characters = Client.GetString("Event_CharactersPurchased").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

		if (characters != null && characters.Length > 0)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				ViewableItem character = GenericEditor.GetItem(characters[i]);

				GameObject spawnedCharacter = Instantiate(MainControlScript.parkSceneController.CharacterContollerPrefab) as GameObject;
				spawnedCharacter.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
				spawnedCharacter.transform.localPosition = new Vector3(UnityEngine.Random.Range(60, 80), 0, UnityEngine.Random.Range(85, 105));
				spawnedCharacter.SendMessage("Setup", character);
			}
		}
	}

	public void UpdateEventCurrencyUI()
	{
		foreach (var evt in events)
		{
			if (evt.topBarUI)
			{
				evt.topBarUI.FindRecursive("CurrencyAmount").SetText(evt.currencyData.Amount);
			}
		}

		if (EventStartMenu.Ref && EventStartMenu.Ref.isOpen)
		{
			EventStartMenu.Ref.UpdateUiMainCurrencyAmountDisplay();
		}

		if (StoreMenuScript.Ref && StoreMenuScript.Ref.isOpen)
		{
			StoreMenuScript.Ref.UpdateEventCurrencyAmountDisplay();
		}
	}

	/// <summary>
	/// These checks match only active events, while GetEventFromCurrency below ignores the active
	/// flag and returns the first match or null.
	/// </summary>
	public bool IsCurrencyActive(string id)
	{
		return m.events.Any(a => a.active && a.currencyData.ID== id);
	}

	public bool IsCurrencyActive(ViewableItem item)
	{
		return m.events.Any(a => a.active && a.currencyData.data == item);
	}

	public bool IsCurrencyActive(CurrencyDesc currencyInfo)
	{
		return m.events.Any(a => a.active && a.currencyData == currencyInfo);
	}

	public EventData GetEventFromCurrency(string id)
	{
		return m.events.FirstOrDefault(a => a.currencyData.ID== id);
	}

	public EventData GetEventFromCurrency(ViewableItem item)
	{
		return m.events.FirstOrDefault(a => a.currencyData.data == item);
	}

	public EventData GetEventFromCurrency(CurrencyDesc currencyInfo)
	{
		return m.events.FirstOrDefault(a => a.currencyData == currencyInfo);
	}

	void Update()
	{
		if (ParkSceneScript.m && ParkSceneScript.m.loadedPark && group_Events != null)
		{
			// Events are started or ended only when no loading screen, active tutorial, queued
			// level-up or open level-up menu is present.
			if (LoadingScreenScript.m == null && !Tutorial.activeTutorial && LevelUpMenuScript.queuedLevels.Count <= 0 && !LevelUpMenuScript.Ref.isOpen)
			{
				foreach (var evt in events)
				{
					if (!evt.levelReqMet)
						continue;

					if (CheatsUI.m && evt.cheatedSetActive)
						continue;

					if (!evt.active && evt.canActivate)
					{
						StartEvent(evt);
					}
					else
					{
						// Reached for events that are active or cannot activate. Outside the date
						// range, EndEvent is called, and it returns at once for events that are
						// not active.
						if (!GameUtil.IsDateWithinRange(InternetChecker.dateTimeNow, evt.startDate, evt.endDate))//event over
						{
							EndEvent(evt);
						}
					}
				}
			}


		}
	}

	public void SaveAllEventData()
	{
		foreach (var evt in events)
		{
			evt.SaveData();
		}
	}
}
