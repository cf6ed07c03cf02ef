/*
 * Drives a per-character task menu. Opening it zooms the camera onto a character, then builds a
 * sorted, scrollable list of the tasks that character may run, with each row showing rewards,
 * required items and a lock state. Pressing a row's start button closes the menu and calls
 * StartNewTask, which records a TaskData in the shared MainControlScript list, saves it, spawns
 * the task prefab through DoTaskAction and logs metrics. GetTasks gathers a character's tasks from
 * data groups, active events and accepted quests, while CanCharacterDoTask and CanPlayerDoTask
 * judge availability from level and prerequisites. Row objects are pooled through AddUiItem and
 * RemoveUiItem, and the Task_Go metric values given to OpenMenu sit in static fields until
 * ExitMenu empties them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq;

public class TasksMenuScript : MenuScript
{
	/// <summary>
	/// Format string filled in OpenMenu: {0} gets the character's display name and {1} the soft
	/// currency name.
	/// </summary>
	private const string menuDescText = "Assign {0} a task to earn {1}, XP, & items";
	/// <summary>
	/// Set by OpenMenu, read by StartNewTask and emptied by ExitMenu. While either one is empty,
	/// StartNewTask logs an error instead of the Task_Go metric.
	/// </summary>
	private static string metricData_Task_Go_Parameter;
	private static string metricData_Task_Go_Param_1;

	
	/// <summary>
	/// Yielded once by FadePanel after the panel is switched on, before the scrollbars are updated.
	/// </summary>
	public float menuPanelFadeTransitionTime = 0.3f;
	
	/// <summary>
	/// Shared parent for every spawned task prefab. DoTaskAction creates it on first use and reuses
	/// it afterwards.
	/// </summary>
	private static Transform taskPrefabContainer;
	
	/// <summary>
	/// When true, StartNewTask and DoTaskAction write verbose logs with the task data and the real
	/// time since startup.
	/// </summary>
	[NonSerialized]
	public static bool debugTasks = false;
	
	[NonSerialized]
	public static bool faceTowardsCamBeforeAnim = true;

	/// <summary>
	/// Rows built by the last SetupItems pass. It is cleared on every rebuild and on exit.
	/// </summary>
	internal List<GameObject> tasksShown = new List<GameObject>();
	/// <summary>
	/// Maps a key to the pooled row currently in use. SetupItems keys rows by task ID, and Start
	/// uses the strings "0" to "29". Dictionary.Add throws on a duplicate key, so keys must be
	/// unique within one pass.
	/// </summary>
	private Dictionary<string, GameObject> uiItems = new Dictionary<string, GameObject>();
	/// <summary>
	/// Inactive rows waiting to be reused. AddUiItem takes from the front, and RemoveUiItem appends
	/// to the end.
	/// </summary>
	private List<GameObject> cachedUiItems = new List<GameObject>();
	
	/// <summary>
	/// Invoked at the very end of StartNewTask, after the task is stored, saved, spawned and
	/// logged.
	/// </summary>
	public static System.Action<TaskData> OnTaskStartedCallback;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened menu is the one the Instance property
	/// returns.
	/// </summary>
	private static TasksMenuScript m_Instance = null;
    private static Dictionary<string, List<ViewableItem>> characterToolTasks = new Dictionary<string, List<ViewableItem>>();
    public static TasksMenuScript Instance
	{
		get { return m_Instance; }
	}
	public UILabel labelCharacterName;
	public UILabel labelMenuDesc;
	public UIDraggablePanel ScrollParent;
	public UIPanel menuPanel;

	/// <summary>
	/// Captured in Start. SetupItems snaps the scroll view back here, and RefreshItems then
	/// restores the offset the user had.
	/// </summary>
	private Vector3 ScrollParentOrgPos;
	
	public GameObject ItemTemplate;
	
	public NpcCameraSetting[] npcCamSettings;
	
	
	/// <summary>
	/// Character the menu was opened for, set by OpenMenu. RefreshItems does nothing while it is
	/// null.
	/// </summary>
	internal ddCharacter Char;
	internal ViewableItem data;
	

	
	/// <summary>
	/// Task named by OpenMenu's firstTaskID. SetupItems moves it to the top of the list, and
	/// CloseButton clears it.
	/// </summary>
	private ViewableItem firstItemInList = null;
	


	private Vector3 oldCamPos;
	private Quaternion oldCamRot;
	private Vector3 oldCamLook;
	
	private float PanelOrgXCenter;

	/// <summary>
	/// Takes the task's property strings, which must contain "Guid" and "Display Name". The new
	/// record is added to the shared list and saved before DoTaskAction spawns its prefab, so the
	/// saved state already holds the task when setup runs.
	/// </summary>
	public static void StartNewTask (ddCharacter Char, SerializableSortedStrings taskToolData)
	{
		if(debugTasks)
		{
			Debug.Log(string.Format("Starting a new task for character {0}, task tool data:\n{1} {2}", Char.name, taskToolData.ToString(), "\n" + Time.realtimeSinceStartup), Char);
		}


		// The uniqueId joins the character ID and the task Guid with an underscore. For example,
		// character "C1" with Guid "G7" gives "C1_G7".
		TaskData newTaskData = new TaskData
		{
			uniqueId = Char.data.ID + "_" + taskToolData["Guid"],
			toolId = taskToolData["Guid"],
			charID = Char.data.ID,
			inProgress = true
		};

		newTaskData.ResetTimers();
		
		MainControlScript.Instance.taskDatas.Add(newTaskData);
		MainControlScript.Save();
		
		DoTaskAction(newTaskData);
		
		MainControlScript mainControlScriptInstance = MainControlScript.Instance;

		EventData evData = null;
		// The event name is only sent as Value3 while the task's event currency is active.
		// Otherwise evData stays null and Value3 is null.
		if(EventManager.m.IsCurrencyActive(newTaskData.data["Event Currency"]))
		{
			evData = EventManager.m.GetEventFromCurrency(newTaskData.data["Event Currency"]);
		}
		
		// Character_Task metric: character name, task name, and the task duration in minutes as a
		// float string, plus player XP and level as context.
		Plugins.m.LogMetricGPC2("Character_Task", 
		                         Char.data["Display Name"], 		//Parameter
		                         taskToolData["Display Name"], 		//Param1
		                         newTaskData.data["Minutes to Complete"].Float().ToString(), 	//Param2
		                         null, //Param3
		                         null, //Value1
		                         null, //Value2
		                         evData != null ? evData.data["Display Name"] : null, //Value3
		                         null, //RelatedTo
		                         mainControlScriptInstance.PlayerXP.ToString(),//context1
		                         mainControlScriptInstance.PlayerLevel.ToString(), //context2
		                         null //evDim
		                         );

        // Both values come from OpenMenu. Because ExitMenu empties them, a call made without an
        // open menu takes the error branch and logs no Task_Go.
        if (!string.IsNullOrEmpty(metricData_Task_Go_Parameter) &&
            !string.IsNullOrEmpty(metricData_Task_Go_Param_1))
        {
            Plugins.m.LogMetricGPC2(
                        "Task_Go",
                        metricData_Task_Go_Parameter,
                        metricData_Task_Go_Param_1,
                        taskToolData["Display Name"],                                   //Param2
                        string.Empty,                                                   //Param3
                        string.Empty,                                                   //Value1
                        string.Empty,                                                   //Value2
                        string.Empty,                                                   //Value3
                        string.Empty,                                                   //RelatedTo
                        MainControlScript.Instance.PlayerXP.ToString(),                 //context1
                        MainControlScript.Instance.PlayerLevel.ToString(),              //context2
                        string.Empty                                                    //evDim
                        );
            

        }
        else
        {
            // The message names whichever of the two values is empty. A present value contributes
            // an empty string.
            Debug.LogError(string.Format("Missing metric data for Task_Go, {0} {1}",
                                                                                        string.IsNullOrEmpty(metricData_Task_Go_Parameter) ? 
                                                                                        "Parameter missing" 
                                                                                        : string.Empty,

                                                                                        string.IsNullOrEmpty(metricData_Task_Go_Param_1) ? 
                                                                                        "Param_1 missing" 
                                                                                        : string.Empty
                                                                                        ));
                            
        }


        // Offers the start reward using the task's duration in minutes and the character.
        OnStartTaskReward.Instance.AttemptTaskWithReward(newTaskData.data["Minutes to Complete"].Float(), Char);

		if(OnTaskStartedCallback != null)
			OnTaskStartedCallback(newTaskData);
	}
	
	/// <summary>
	/// Rebuilds the runtime side of a stored task: it loads the prefab, fills its parameters and
	/// sends the setup message. A null record makes it drop every null entry from the shared list.
	/// A record without tool data makes it drop every entry with that tool ID, for all characters.
	/// </summary>
	public static void DoTaskAction(TaskData taskData)
	{
		if(taskData == null)
		{
			Debug.LogError("Null TaskData detected");
			MainControlScript.Instance.taskDatas.RemoveAll(delegate(TaskData entry) {
                return entry == null; });
			return;
		}
		
		if(taskData.data == null)
		{
			Debug.LogError("Null Task tool data detected for TaskData " + taskData.toolId);
			MainControlScript.Instance.taskDatas.RemoveAll(delegate(TaskData entry) {
                return entry.toolId == taskData.toolId; });
			return;
		}
	
	
		if(debugTasks)
		{
			Debug.Log(string.Format("DoTaskAction for character {0}, task tool data:\n{1} {2}", taskData.ddChar.name, taskData.data.ToString(), "\n" + Time.realtimeSinceStartup));
		}
		
		
		// A task with an empty "Prefab" field has nothing to spawn, and its record is left
		// untouched.
		if(!string.IsNullOrEmpty(taskData.data["Prefab"]))
		{
			// The prefab is loaded from the "Character Tasks/" folder, and the resulting object is
			// kept on the record as spawnedPrefab.
			GameObject prefab = Res.Load(taskData.data["Prefab"], "Character Tasks/");
			taskData.spawnedPrefab = prefab;

			// A fresh parameter set is made on each call, so calling this again for the same
			// record does not carry old keys over.
			taskData.prefabParameters = new SerializableSortedStrings();


            // Each row of the task's parameter group contributes one Key to Value pair. A task
            // without such a group gets an empty set.
            var taskPrefabParams = GenericEditor.GetGroup("Group_TaskPrefabParameters_" + taskData.data.ID);
			if (taskPrefabParams != null)
			{
				foreach (var item in taskPrefabParams)
				{
					taskData.prefabParameters.Add(item["Key"], item["Value"]);
				}
			}

			// If nothing loaded, the empty or filled parameter set is still stored, but no setup
			// message is sent and nothing is parented.
			if (prefab)
			{
				// Prefabs with the go-to-vehicle component receive "PreSetup", and all others
				// receive "Setup". SendMessage calls the named method on the object's components
				// and passes the TaskData.
				if(prefab.GetComponent<CharacterTask_GoToVehicleThenMoveAroundTown>() != null)
				{
					prefab.SendMessage("PreSetup", taskData);
				}
				else
				{
					prefab.SendMessage("Setup", taskData);
				}
				
				if(taskPrefabContainer == null)
				{
					taskPrefabContainer = new GameObject("_taskPrefabContainer").transform;
				}
				
				prefab.transform.parent = taskPrefabContainer;
			}
		}
	}

	/// <summary>
	/// Returns true only when some owned character (inventory quantity above zero) lists the task,
	/// no prerequisites remain, and the player level reaches "Level Unlocked". Unlike
	/// CanCharacterDoTask, it has no cheat override for the level check.
	/// </summary>
	public static bool CanPlayerDoTask(	ViewableItem task,
	                                    bool vehicleMustBeFueled,
	                                    List<SerializableSortedStrings> cachedPrereqsNeeded = null,
	                                    List<ViewableItem> tempTasksToAddToCheck = null)
	{
		if(task == null)
			return false;

		bool found = false;

		foreach (ddCharacter item in MainControlScript.parkSceneController.ddCharacters)
		{
			if(Inventory.GetItemQuantity(item.data.ID) <= 0)
				continue;

			// GetTasks builds a new list on every call, so appending temp tasks here affects only
			// this loop.
			List<ViewableItem> characterTasks = GetTasks(item.data.ID, false);
			if(tempTasksToAddToCheck != null)
				foreach (var tempTask in tempTasksToAddToCheck)
				{
					// Temp entries are added only to the character named in their "Character"
					// field.
					if(tempTask["Character"] == item.data.ID)
						characterTasks.Add(tempTask);
				}

			foreach (var characterTask in characterTasks)
			{
				// A match is either the task itself or an entry whose "Pointer" names it, which
				// covers unresolved temp entries.
				if(characterTask.ID == task.ID || characterTask["Pointer"] == task.ID)
				{
					found = true;
					break;
				}
			}

			if(found)
				break;
				}
		
		if(!found)
			return false;

		// Callers that already hold the prerequisite list pass it in to skip this lookup.
		if(cachedPrereqsNeeded == null)
			cachedPrereqsNeeded = ToolHelper.GetPrerequisitesNeeded(task.ID, vehicleMustBeFueled);

		// For example, "Level Unlocked" 5 passes at player level 5 and fails at 4. Any outstanding
		// prerequisite fails the check regardless of level.
		bool result = cachedPrereqsNeeded.Count == 0 && !(task["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel);
		return result;
	}
	/// <summary>
	/// Checks run in this order: level, prerequisites, temp tasks, then the character's own task
	/// list. The first failing check returns false, and a matching temp task returns true without
	/// consulting the list.
	/// </summary>
	public static bool CanCharacterDoTask(	string CharacterID,
	                                      ViewableItem task,
	                                      bool vehicleMustBeFueled,
	                                      List<ViewableItem> tempTasksToAddToCheck = null,
	                                      List<SerializableSortedStrings> cachedPrereqsNeeded = null,
	                                      List<ViewableItem> cachedTasksList = null)
	{
		// With the cheat that ignores player level, locked tasks are judged on prerequisites and
		// task lists alone.
		if(CheatsUI.m == null || !CheatsUI.m.ignorePlayerLevelInStore) //"Ignore Player Level" in cheats can be used to see all tasks in the task viewer regardless of playerlevel.
		{
			if(task["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				return false;
		}

		if(cachedPrereqsNeeded == null)
			cachedPrereqsNeeded = ToolHelper.GetPrerequisitesNeeded(task.ID, vehicleMustBeFueled);
		
		if(cachedPrereqsNeeded.Count != 0)
			return false;
			
		// An entry counts if its ID or Pointer is the task, unless it points at the task while
		// assigned to another character. For example, Pointer "T" with Character "B" does not
		// count when asking for "A".
		if((tempTasksToAddToCheck != null) && tempTasksToAddToCheck.Any(a => (a.ID == task.ID || a["Pointer"] == task.ID) && !(a["Pointer"] == task.ID && a["Character"] != CharacterID)) == true)
			return true;

		// GetTasks' sorting pass hands in its own list here, so the list is not rebuilt for every
		// task compared.
		if(cachedTasksList == null)
			cachedTasksList = GetTasks(CharacterID, false);

		if(cachedTasksList.Any(a => (a.ID == task.ID || a["Pointer"] == task.ID) && !(a["Pointer"] == task.ID && a["Character"] != CharacterID)) == false)
			return false;

		return true;
	}

	/// <summary>
	/// Called from the confirm callbacks of the speed-up and complete-now menus. Complete-now sends
	/// a store event with eleven semicolon-joined fields (character, task, six empty fields, XP,
	/// level, "Sink"), followed by price, quantity and item ID in that order from the speed-up
	/// menu's last complete-now data. A normal speed-up logs Speed_Up with the name of the speed-up
	/// item used.
	/// </summary>
	public static void LogMetricTimerSpeedUp(TaskData task, bool completeNow)
	{
		if(completeNow)
		{
		string[] results = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
			Plugins.m.sendStoreRGA("Complete_Now", string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}", task.charData["Display Name"],						//param
				                                              task.data["Display Name"], 
				                                              string.Empty,
				                                              string.Empty,
				                                              string.Empty,
				                                              string.Empty,
				                                              string.Empty,
				                                              string.Empty,
				                                              MainControlScript.Instance.PlayerXP.ToString(), 						//context1
				                                              MainControlScript.Instance.PlayerLevel.ToString(), 					//context2
				                                              "Sink"), //Sink Source
			                       /*In app purchase*/		results[0], 	//price
				                                              results[1], 	//quantity
				                                              results[2]	//item Id
				                       );
		}
		else
		{
			Plugins.m.LogMetricGPC2("Speed_Up", 
			                        task.charData["Display Name"],
			                        task.data["Display Name"],
			                        TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"], 	//Param2
			                        null, //Param3
			                        null, //Value1
			                        null, //Value2
			                        null, //Value3
			                        null, //RelatedTo
			                        MainControlScript.Instance.PlayerXP.ToString(),			//context1
			                        MainControlScript.Instance.PlayerLevel.ToString(), 		//context2
			                        null //evDim
			                        );
		}
	}

	public ddCharacter ActiveChar
	{
		get{return Char;}
	}

	void Awake(){
		m_Instance = this;
	}

	/// <summary>
	/// Records the scroll origin, subscribes to task-finished and construction-finished events, and
	/// fills the row pool.
	/// </summary>
	protected override void Start ()
	{
		base.Start();

		ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;

		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinished;

		int maxItemCountInMenu = 30;

		// Thirty rows are taken under the keys "0" to "29" and then returned, so the pool holds
		// thirty hidden copies of the template before the menu first opens.
		for(int i = 0; i < maxItemCountInMenu; i++)
		{
			AddUiItem( i.ToString() );
		}
		for(int i = 0; i < maxItemCountInMenu; i++)
		{
			RemoveUiItem( i.ToString() );
		}
	}

	void OnDestroy()
	{
		ConcessionScript.OnConstructionFinishedCallback -= OnConstructionFinished;
	}
	
	/// <summary>
	/// SetupItems resets the scroll view to its origin, so the current offset is saved first and
	/// put back afterwards. This keeps the view still when the list refreshes after a task
	/// finishes.
	/// </summary>
	public void RefreshItems ()
	{
		if(Char != null)
		{
			Vector3 scrollParentPos = ScrollParent.transform.localPosition;
		
			SetupItems();
		
			ScrollParent.transform.localPosition = scrollParentPos;
		}
	}
	
	/// <summary>
	/// Collects the task items to show for one character and, when asked, sorts them. It returns a
	/// new list each time, which callers may modify.
	/// </summary>
	public static List<ViewableItem> GetTasks(string characterID, bool sortList = false)
    {
        List<ViewableItem> tasksToDisplay;
        tasksToDisplay = new List<ViewableItem>();

        // A character with any active event is limited to event tasks in the normal path below.
        EventData[] currentActiveEvents = EventManager.m.events.Where(a => a.active == true).ToArray();
        bool characterHasActiveEvent = currentActiveEvents.Any(a => a.data["Character"] == characterID);

        //debug override incase of no progress tasks in csv yet
        if ((CheatsUI.m != null) && (CheatsUI.m.settings != null) && CheatsUI.m.settings.testTasksOnly)
        {
            tasksToDisplay = GenericEditor.GetGroup("Group_Tasks").
                Where(entry => entry["Display Name"].StartsWith("Test -")).OrderBy(entry => entry["Display Name"]).ToList();
            sortList = false;
        }
        else
        {
            // Group entries are pointers. Each entry is resolved through its "Pointer" field, and
            // entries that resolve to nothing are skipped.
            List <ViewableItem> characterTasksList = GenericEditor.GetGroup("Group_Tasks_" + characterID);
            if (characterTasksList != null)
            {
                foreach (ViewableItem item in characterTasksList)
                {
                    ViewableItem task = GenericEditor.GetItem(item["Pointer"]);
                    if (!task)
                        continue;

                    // Event tasks appear only while their currency is active, and ordinary tasks
                    // are hidden while this character has an active event. For example, during
                    // such an event, only that event's tasks are listed.
                    ViewableItem eventCurrency = GenericEditor.GetItem(task["Event Currency"]);
                    if (eventCurrency != null)
                    {
                        if (!EventManager.m.IsCurrencyActive(eventCurrency))
                            continue;
                    }
                    else
                    {
                        if (characterHasActiveEvent)
                            continue;
                    }
                    tasksToDisplay.Add(task);
                }
            }
        }

        //Quest temp tasks
		List<Quest> quests = QuestManager.GetQuests(QuestState.accepted);
		// Remembers which task IDs came from quests, for the third sort key below.
		Dictionary<string, bool> isTempTaskFromQuest = new Dictionary<string, bool>();

		if(quests != null)
		{
			List<ViewableItem> tempTasks = new List<ViewableItem>();

            foreach (var quest in quests)
			{
				foreach (var item in quest.objectives)
				{
					if(quest.PrerequisitesCompletedForObjective(item) == false)
						continue;

                    var questTempTasks = GenericEditor.GetGroup("Group_TempTasks_" + item.ID);
                    if (questTempTasks != null)
                    {
                        foreach (var task in questTempTasks)
                        {
                            if (task["Character"] == characterID)
                            {
                                ViewableItem taskViewable = GenericEditor.GetItem(task["Pointer"]);
                                if (taskViewable != null && !tempTasks.Contains(taskViewable))
                                {
                                    tempTasks.Add(taskViewable);

                                    if (!isTempTaskFromQuest.ContainsKey(taskViewable.ID))
									{
										isTempTaskFromQuest.Add(taskViewable.ID, true);
                                    }
								}
							}
						}
					}
				}
			}

			if(tempTasks.Count > 0)
			{
				tasksToDisplay.AddRange(tempTasks);
			}
		}

		//Filter out duplicates
		for(int i = tasksToDisplay.Count - 1; i >= 0; --i)
		{
			if(tasksToDisplay.Count(a => a == tasksToDisplay[i]) > 1)
			{
				tasksToDisplay.RemoveAt(i);
			}
		}
		
		//Sort the tasks
		if(sortList)
		{
			//cache if char can do the task
			Dictionary<string, bool> canCharacterDoTasks = new Dictionary<string, bool>();
			foreach (ViewableItem taskViewable in tasksToDisplay)
			{
				if(!canCharacterDoTasks.ContainsKey(taskViewable.ID))
				{
					bool canCharDoTask = CanCharacterDoTask(characterID, taskViewable, true,
					                                        cachedTasksList: tasksToDisplay);
					canCharacterDoTasks.Add(taskViewable.ID, canCharDoTask);
				}
			}
			// Sort keys in order: tasks this character can do come first, then tasks with no event
			// currency, then quest temp tasks. If both tasks are doable, the shorter "Minutes to
			// Complete" comes first. Otherwise the lower "Level Unlocked" comes first. Any
			// remaining tie falls back to display name.
			tasksToDisplay.Sort
			(
				(ViewableItem x, ViewableItem y)=>
				{
					if(x == y) return 0;

					bool xIsValid = false;
					bool yIsValid = false;
					canCharacterDoTasks.TryGetValue(x.ID, out xIsValid);
					canCharacterDoTasks.TryGetValue(y.ID, out yIsValid);

					if(xIsValid && !yIsValid)
						return -1;
					if(!xIsValid && yIsValid)
						return 1;

					bool xIsNotSpecialEvent = string.IsNullOrEmpty(x["Event Currency"]);
					bool yIsNotSpecialEvent = string.IsNullOrEmpty(y["Event Currency"]);
					
					if(xIsNotSpecialEvent && !yIsNotSpecialEvent)
						return -1;
					if(!xIsNotSpecialEvent && yIsNotSpecialEvent)
						return 1;

					bool xIsTempTaskFromQuest = false;
					bool yIsTempTaskFromQuest = false;
					isTempTaskFromQuest.TryGetValue(x.ID, out xIsTempTaskFromQuest);
					isTempTaskFromQuest.TryGetValue(y.ID, out yIsTempTaskFromQuest);

					if(xIsTempTaskFromQuest && !yIsTempTaskFromQuest)
						return -1;
					if(!xIsTempTaskFromQuest && yIsTempTaskFromQuest)
						return 1;

					// Reaching this point means both tasks share the same availability, so the
					// else branch handles two locked tasks. For example, locked tasks at levels 8
					// and 12 are shown in that order.
					if(xIsValid && yIsValid)
					{
						float xTimeCompletion = x["Minutes to Complete"].Float();
						float yTimeCompletion = y["Minutes to Complete"].Float();
						
						if(xTimeCompletion < yTimeCompletion)
							return -1;
						if(xTimeCompletion > yTimeCompletion)
							return 1;
					}
					else
					{
						if(x["Level Unlocked"].Int() < y["Level Unlocked"].Int())
							return -1;
						
						if(x["Level Unlocked"].Int() > y["Level Unlocked"].Int())
							return 1;
					}


					// string.Compare with two strings uses culture-sensitive ordering.
					return string.Compare(x["Display Name"], y["Display Name"]);
				}
			);
		}

		return tasksToDisplay;
	}
	/// <summary>
	/// Returns every row to the pool, fetches the sorted list, and rebuilds one row per task from
	/// the pool.
	/// </summary>
	private void SetupItems()
	{
		ScrollParent.transform.localPosition = ScrollParentOrgPos;
		
		
		foreach (string id in uiItems.Keys.ToArray())
		{
			RemoveUiItem(id);
		}
		
		
		tasksShown.Clear();
		
		List<ViewableItem> tasksToDisplay = GetTasks(Char.data.ID, true);
		if(tasksToDisplay == null)
			return;
		
		
		// Moves the requested first task to the top, after sorting. It does nothing if that task
		// is not in the list.
		if(firstItemInList != null)
		{
			int firstItemLoc = tasksToDisplay.IndexOf(firstItemInList);
			if(firstItemLoc >= 0)
			{
				tasksToDisplay.RemoveAt(firstItemLoc);
				tasksToDisplay.Insert(0, firstItemInList);
			}
		}

		foreach (ViewableItem task in tasksToDisplay)
		{
			// Event tasks show their event currency reward with that currency's icon. All other
			// tasks show the soft currency reward with the bucks icon.
			int reward = 0;
			string rewardIconPath = string.Empty;
			
			ViewableItem eventCurrency = GenericEditor.GetItem(task["Event Currency"]);
			if(eventCurrency != null)
			{
				reward = task["Event Currency Reward"].Int();
				rewardIconPath = ToolHelper.GetIconPathWithName(eventCurrency);
			}
			else
			{
				reward = task["Soft Currency Reward"].Int();
				rewardIconPath = "Icons/Items/icon-bucks";
			}
			
			// Rows are keyed by task ID. GetTasks has already removed duplicates, so the
			// dictionary Add does not collide.
			GameObject newObj = AddUiItem(task.ID);
			
			newObj.name = task["Display Name"];
			// Activation is deferred. The check skips rows that no longer exist when the deferred
			// call runs.
			OBMELIA_Class_Extenders.InvokeGPC(this, 0, () =>
                                   {
                                       if(newObj != null)
                                       {
                                           newObj.SetActive(true);
                                       }
			                       });
			
			Transform TaskItem = newObj.transform;
			
			Transform uiLocked = null;
			Transform uiUnLocked			= null;
			
			Transform uiChange				= null;
			Transform uiChangeLabel		= null;
			
			Transform uiChangeItem		= null;
			Transform uiReqItem				= null;
			
			Transform uiBgSmall				= null;
			Transform uiBgLarge				= null;
			
			ObmeliaBtn uiStartBtn					= null;
			
			Transform uiCurrencyReward	= null;
			Transform uiCurrencyIcon		= null;
			Transform uiXpReward			= null;
			Transform uiItemIcon				= null;
			Transform uiRarityCircle		= null;
			
			Transform uiLevelTxt				= null;
			Transform uiReqItemLbl			= null;

			Transform uiReqItemPic		= null;
			
			Transform uiNameTxt				= null;
			Transform uiMinutesTxt			= null;
			
			// Child parts are found by name among all descendants, including inactive ones. Note
			// that "Chance" maps to uiChange and "Chance Icon" maps to uiItemIcon.
			Transform[] fullSubTransform = TaskItem.GetComponentsInChildren<Transform>(true);
			foreach (Transform trans in fullSubTransform)
			{
				if(trans.name == "uiLocked")						{	uiLocked                      = trans;}
				else if(trans.name == "uiUnLocked")				{	uiUnLocked                    = trans;}
				else if(trans.name == "Chance")					{	uiChange                      = trans;}
				else if(trans.name == "Label Chance")				{	uiChangeLabel                  = trans;}
				else if(trans.name == "Chance Item")				{	uiChangeItem                   = trans;}
				else if(trans.name == "Required Item")				{	uiReqItem                      = trans;}
				else if(trans.name == "BG Small")					{	uiBgSmall                      = trans;}
				else if(trans.name == "BG Large")					{	uiBgLarge                    = trans;}
				else if(trans.name == "StartButton")				{	uiStartBtn                    = trans.GetComponent<ObmeliaBtn>();}
				else if(trans.name == "CurrencyReward")			{	uiCurrencyReward              = trans;}
				else if(trans.name == "CurrencyIcon")				{	uiCurrencyIcon                  = trans;}
				else if(trans.name == "XP Reward")					{	uiXpReward                    = trans;}
				else if(trans.name == "Chance Icon")				{	uiItemIcon                   = trans;}
				else if(trans.name == "RarityCircle")				{	uiRarityCircle               = trans;}
				else if(trans.name == "Level Unlocked")			{	uiLevelTxt                    = trans;}
				else if(trans.name == "Label Req Item Name")		{	uiReqItemLbl              = trans;}
				else if(trans.name == "Required Icon")				{	uiReqItemPic                  = trans;}
				else if(trans.name == "Name")						{	uiNameTxt                    = trans;}
				else if(trans.name == "MinutesToComplete")			{	uiMinutesTxt                 = trans;}
			}
			
			
			// The small background is the default. It switches to the large one when the task has
			// a reward item or a prerequisite.
			Transform activeBG = uiBgSmall;
			
			// Pooled rows keep whatever state their last task left, so every toggled part is reset
			// before this task's values are applied.
			uiBgSmall.SetActive(false);
			uiBgLarge.SetActive(false);
			uiLocked.SetActive(true);
			uiUnLocked.SetActive(true);
			uiChange.SetActive(true);
			uiChangeLabel.SetActive(true);
			uiChangeItem.SetActive(true);
			uiReqItem.SetActive(true);
			
			// The start button carries the task and its row. StartTaskBtnClicked reads the task
			// from data.
			uiStartBtn.data = task;
			uiStartBtn.data2 = newObj;
			uiStartBtn.clickable = true;
			uiStartBtn.OnClickCallback = StartTaskBtnClicked;
			
			// Each row copies the template's parent and transform. The table repositions the rows
			// later.
			TaskItem.parent = ItemTemplate.transform.parent;
			TaskItem.localPosition = ItemTemplate.transform.localPosition;
			TaskItem.localRotation = ItemTemplate.transform.localRotation;
			TaskItem.localScale = ItemTemplate.transform.localScale;
			
			
			uiCurrencyReward.SetText(reward);
			uiCurrencyIcon.SetIconKeepSizePreserveRatio(rewardIconPath);
			
			uiXpReward.SetText(task["XP Reward"].Int());
			List<ViewableItem> rewardsForTask = GenericEditor.GetGroup("Group_Rewards_" + task.ID);
			if(rewardsForTask != null)
			{
				// Only the first possible reward is shown, with its drop chance plus a percent
				// sign. For example, a DropChance of "25" shows "25%".
				List<SerializableSortedStrings> allRewards = Rewards.GetAllPossibleRewardsData(rewardsForTask);
				activeBG = uiBgLarge;
				SerializableSortedStrings itemEntry = allRewards[0];			
				uiItemIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(itemEntry));				
				uiChange.SetText(itemEntry["DropChance"] + "%");
				ToolHelper.SetRarityIcon(uiRarityCircle, itemEntry);
			}
			else
			{
				uiChange.SetActive(false);
				uiChangeLabel.SetActive(false);
				uiChangeItem.SetActive(false);
			}
			
	
			// Prerequisites are computed once with the vehicle-fueled flag on, then reused for
			// both the lock state and the required-item label.
			List<SerializableSortedStrings> prereqs = ToolHelper.GetPrerequisitesNeeded(task.ID, true);
			bool canStartTask = CanCharacterDoTask(Char.data.ID, task, 
			                                       true, 
			                                       cachedPrereqsNeeded: prereqs,
			                                       cachedTasksList: tasksToDisplay);
			uiLocked.SetActive(!canStartTask);
			uiUnLocked.SetActive(canStartTask);
			// The level label never shows below 1. For example, "Level Unlocked" 0 shows "LVL"
			// above "1".
			uiLevelTxt.SetText("LVL\n" + Mathf.Max(1, task["Level Unlocked"].Int()));
			
			
			//Required Item With Icon
			if(prereqs.Count > 0)
			{
				activeBG = uiBgLarge;
				
				SerializableSortedStrings prereqEntry = prereqs[0];
				
				string prereqName = prereqEntry["Display Name"].ToString();
				
				uiReqItemLbl.SetText(prereqName.ToUpper());
				uiReqItemPic.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(prereqs[0]));
			}
			else
			{
				uiReqItem.SetActive(false);
			}
			
			
			activeBG.SetActive(true);
			
			uiNameTxt.SetText(task["Display Name"]);
			
			uiMinutesTxt.SetText(GameUtil.FormatTimeSpan(task["Minutes to Complete"].Float()));

			tasksShown.Add(newObj);
		}
		
		// The template is hidden after all copies are made from it.
		ItemTemplate.SetActive(false);
		
		// The table is told to reposition in a deferred call, like the row activations above.
		OBMELIA_Class_Extenders.InvokeGPC(this, 0, () =>
			{
				ItemTemplate.transform.parent.GetComponent<GPCUITable>().repositionNow = true;
			});
			

		
		if(OnStartTaskReward.Instance != null)
		{
			OnStartTaskReward.Instance.InitRewarder();
		}
	}
	
	
	
	/// <summary>
	/// Reuses the oldest pooled row, or copies the template when the pool is empty. The row is
	/// registered under the given ID but not activated. SetupItems activates it.
	/// </summary>
	private GameObject AddUiItem(string id)
	{
		GameObject newItem = null;
		
		if(cachedUiItems.Count > 0)
		{
			newItem = cachedUiItems[0];
			cachedUiItems.RemoveAt(0);
		}
		else
		{
			newItem = ItemTemplate.transform.CopyNGUI().gameObject;
		}
		
		uiItems.Add(id, newItem);
		
		return newItem;
	}
	/// <summary>
	/// An ID that is not registered does nothing. A returned row is renamed "zz_Cached" and hidden
	/// before it joins the pool.
	/// </summary>
	private void RemoveUiItem(string id)
	{
		GameObject go = null;
		
		uiItems.TryGetValue(id, out go);
		
		uiItems.Remove( id );
		
		if(go)
		{
			cachedUiItems.Add(go);
			
			go.name = "zz_Cached";
			
			go.SetActive(false);
		}
	}
	/// <summary>
	/// Fills a titled row with icons for the given entries. Entries sharing an icon path are
	/// removed from the caller's list, keeping the earliest. Up to 7 icons are shown, or 4 when any
	/// entry has a DropChance, in which case the grid also moves to x -37 with 105-wide cells.
	/// </summary>
	private void SetupSubItemsRow(Transform row, string title, List<SerializableSortedStrings> items)
	{
		row.FindChild("Title").SetText(title);
		
		Transform template = row.FindRecursive("SubItemTemplate");
		
		for(int i = items.Count - 1; i >= 0; --i)
		{
			SerializableSortedStrings entry = items[i];
			
			if(items.Count(subEntry => ToolHelper.GetIconPathWithName(subEntry) == ToolHelper.GetIconPathWithName(entry)) > 1)
			{
				items.RemoveAt( i );
			}
		}
		
		UIGrid grid = row.FindChild("Grid").GetComponent<UIGrid>();
		
		int maxItems = 7;
		bool hasChance = items.Any(entry => entry.Exists("DropChance"));
		
		if(hasChance)
		{
			
			Vector3 v = grid.transform.localPosition; v.x = -37;
			grid.transform.localPosition = v;
			
			grid.cellWidth = 105f;
			
			maxItems = 4;
		}
		
	
		int i2 = 0;
		foreach (SerializableSortedStrings entry in items)
		{
			if(maxItems <= 0)
				break;
			--maxItems;
			
			Transform newRow = template.CopyNGUI();
			
			newRow.name = entry["Display Name"];
			
			newRow.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(entry));
			
			if(hasChance)
			{
				// The chance is left-padded to three characters, and every entry after the first
				// is prefixed with ", ". For example, "5" becomes "  5%" for the first entry and
				// ",   5%" for later ones.
				string s = entry["DropChance"];
				while(s.Length < 3) s = " " + s;
				newRow.FindRecursive("Chance").SetText((i2 > 0 ? ", " : string.Empty) + s + "%");
			}
			else
			{
				newRow.FindRecursive("Chance").SetActive(false);
			}
			
			ToolHelper.SetRarityIcon(newRow.FindRecursive("RarityCircle"), entry);
			
			++i2;
		}
		
		template.SetActive(false);
		
		grid.repositionNow = true;
	}
	/// <summary>
	/// Plays the task's optional "Start Sound" from "Audio Files/" and logs a warning if the clip
	/// is missing. It then clears the button callback so a second press cannot start the task
	/// again, closes the menu, and starts the task with the item's property strings.
	/// </summary>
	private void StartTaskBtnClicked(ObmeliaBtn btn)
	{
		ViewableItem task = btn.data as ViewableItem;
		
		if(!string.IsNullOrEmpty(task["Start Sound"]))
		{
			AudioClip clip = Resources.Load<AudioClip>("Audio Files/" + task["Start Sound"]);
			if(clip != null)
			{
				Sound.Play(clip);
			}
			else
			{
				Debug.LogWarning("Missing resource: Audio Files/" + task["Start Sound"]);
			}
		}
		
		btn.OnClickCallback = null;
		CloseButton();
		StartNewTask(Char, task.Properties);
	}

	/// <summary>
	/// Opens the speed-up menu for the character's current task. Escape-to-close is off while that
	/// menu is up. A confirmed speed-up logs the metric and refreshes the list. On close, the
	/// default escape setting is restored in a deferred call.
	/// </summary>
	void SpeedUpTaskBtnClicked(ObmeliaBtn btn)
	{
		TaskData taskData = Char.GetCurrentTask();
		
		if(taskData != null)
		{
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenu(taskData.finishTime,
			                              (float minutes)=>
			                              {
				                              LogMetricTimerSpeedUp(taskData, false);
				                              RefreshItems();
			                              }, () =>
			                              {
				OBMELIA_Class_Extenders.InvokeGPC(this, 0, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);
			                              });
		}
	}
	
	/// <summary>
	/// Same flow as the speed-up button, but it uses dynamic prices in hard currency and logs the
	/// complete-now store event.
	/// </summary>
	void CompleteNowTaskBtnClicked(ObmeliaBtn btn)
	{
		TaskData taskData = Char.GetCurrentTask();
		
		if(taskData != null)
		{
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(taskData.finishTime,
			                              (float minutes) =>
			                              {
				                              LogMetricTimerSpeedUp(taskData, true);
				                              RefreshItems();
			                              }, () =>
			                              {
				OBMELIA_Class_Extenders.InvokeGPC(this, 0, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);
			                              }
			                              ,MainControlScript.CurrencyTypes.HardCurrency);
		}
	}


	/// <summary>
	/// ExitMenu runs only once the camera zoom-out finishes, while the first-item choice is cleared
	/// and the character UI refreshed straight away.
	/// </summary>
	public override void CloseButton()
	{
		base.CloseButton();
		
		MainControlScript.parkSceneController.DoCameraZoomOutFromCharacter(Char, npcCamSettings, ()=>
		                     {
			ExitMenu();
		});

		firstItemInList = null;
		
		Char.RefreshUI();
	}
	/// <summary>
	/// Escape is ignored while the camera is zooming, so the menu cannot close in the middle of a
	/// zoom.
	/// </summary>
	protected override void OnGetEscapeKeyUp()
	{
		if(!ParkSceneScript.m.zoomingCamera)
			base.OnGetEscapeKeyUp();
	}
	//====================
	public void OpenMenu(ddCharacter ddChar, string metricData_Task_Go_Parameter, string metricData_Task_Go_Param_1, string firstTaskID = null)
	{
		// The menu refuses to open during the smooth look-at coroutine, during a camera zoom, or
		// while another checked menu root is active.
		if(MainControlScript.Instance.lookHereSmooth_coroutineRunning)
		{
			Debug.LogWarning("Cannot open TasksMenuScript, lookHereSmooth_coroutineRunning");
			return;
		}
		if(MainControlScript.parkSceneController.zoomingCamera)
		{
			Debug.LogWarning("In process of zoomingCamera already");
			return;
		}

		foreach (var menuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
		{
			if(menuRoot != this.menuRoot && menuRoot.activeInHierarchy)
				return;
		}

		Char = ddChar;
		data = Char.data;

		// Opening the menu marks every new-task indicator of this character as seen by storing
		// "False" in each entry.
		foreach (SerializableSortedStrings.SerializableStringEntry item in Char.newTaskIndicatorTracker.Items)
		{
			item._baseValue = false.ToString();
		}
		
		labelCharacterName.text = data["Display Name"];
		labelMenuDesc.text = string.Format(menuDescText, data["Display Name"], ToolHelper.GetCurrencyName(2, MainControlScript.CurrencyTypes.SoftCurrency));

		// Stored in static fields so that StartNewTask, which is static, can log Task_Go when a
		// row is started.
		TasksMenuScript.metricData_Task_Go_Parameter = metricData_Task_Go_Parameter;
		TasksMenuScript.metricData_Task_Go_Param_1 = metricData_Task_Go_Param_1;

		if(!string.IsNullOrEmpty(firstTaskID))
		{
			firstItemInList = GenericEditor.GetItem(firstTaskID);
		}
		
		// The panel stays hidden during the zoom-in. The list is built and the base menu opened
		// only in the zoom-completion callback.
		menuPanel.gameObject.SetActive(false);
		MainControlScript.parkSceneController.DoCameraZoomInOnCharacter(Char, npcCamSettings, delegate{
			SetupItems();
			
			OBMELIA_Class_Extenders.InvokeGPC(this, 0, () => ScrollParent.repositionClipping = true);
			
			base.OpenMenu();
		});
		
		// Runs on a shared surrogate behaviour rather than on this component.
		GameUtil.surrogateMono.StartCoroutine(FadePanel(true));
		

	}
	
	/// <summary>
	/// When showing, it waits until the camera stops zooming, activates the panel, yields twice,
	/// and then updates the scrollbars. When hiding, it deactivates the panel at once.
	/// </summary>
	private IEnumerator FadePanel(bool state)
	{
		if(state)
		{
			while (ParkSceneScript.m.zoomingCamera)
			{
				yield return 0;
			}
		}
		
		menuPanel.gameObject.SetActive(state);
		
		if(state)
		{
			yield return menuPanelFadeTransitionTime;
			yield return 0;
			ScrollParent.UpdateScrollbars(true);
		}
		
		
	}
	
	/// <summary>
	/// Rebuilds the list only while the menu is open and the finished task belongs to the shown
	/// character.
	/// </summary>
	public void OnTaskFinished(TaskData task)
	{
		if (!isOpen)
			return;
		// if the finished task was for this character, refresh
		if (task.charID == Char.data.ID)
			RefreshItems();
	}
	
	/// <summary>
	/// Any finished construction rebuilds the open list, because prerequisites may have changed.
	/// </summary>
	void OnConstructionFinished(ConcessionData concessionData)
	{
		if (isOpen)
			RefreshItems();
	}
	
	/// <summary>
	/// Returns all rows to the pool and empties the Task_Go metric values. After this, a
	/// StartNewTask call logs the missing-data error instead of Task_Go.
	/// </summary>
	private void ExitMenu()
	{
		foreach (string id in uiItems.Keys.ToArray())
		{
			RemoveUiItem(id);
		}
		tasksShown.Clear();

		metricData_Task_Go_Parameter = string.Empty;
		metricData_Task_Go_Param_1 = string.Empty;
	}
}
