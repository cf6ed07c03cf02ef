using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tracks the quests in MainControlScript.quests: which a character offers, accepting them,
/// counting their objectives and completing them once every objective is done.
/// Objectives of a state the park can be asked about ("Build Building", "Build Decoration",
/// "Unlock Character", "Clear Land Expansion", "Collect From Building") are checked by
/// RefreshQuests; happenings are counted as they come ("Complete Task" when a task is collected,
/// "Bag Mini Game Animal", "Use Duck Call"); "Collect Item" is counted when items are submitted.
/// </summary>
public static class QuestManager
{
	[NonSerialized]
	public static bool debug = false;

	public static Action<Quest> OnAcceptedCallback;
	public static Action<Quest> OnCompletedCallback;
	public static Action<Quest, ViewableItem> OnObjectiveMet;

	/// <summary>
	/// When quests marked "Recurring" that were completed become available again.
	/// </summary>
	public static DateTime nextTimeToUpdateRecurringQuestPool;

	static ParkSceneScript hookedPark;
	static bool refreshing = false;

	static QuestManager()
	{
		// What the player owns and builds can complete objectives.
		Inventory.OnItemQuantityChanged += (id, quantity) => RefreshQuests(true);
		ConcessionScript.OnConstructionFinishedCallback += cd => RefreshQuests(true);
	}

	static List<Quest> quests
	{
		get { return MainControlScript.Instance.quests; }
	}

	/// <summary>
	/// The quests in any of the given states, optionally narrowed by a filter.
	/// </summary>
	public static List<Quest> GetQuests(QuestState state, Func<Quest, bool> filter = null)
	{
		return quests.Where(q => q != null && (q.state & state) != 0 && (filter == null || filter(q))).ToList();
	}

	/// <summary>
	/// The first quest of the character's "Group_Quests_&lt;id&gt;" list that the player has not
	/// accepted yet and whose level and prerequisites are met; null when there is none. A quest
	/// the character already has accepted blocks the rest, so one quest is offered at a time.
	/// </summary>
	public static Quest GetAvailableQuest(string characterID)
	{
		HookParkEvents();
		if (quests.Any(q => q.characterID == characterID && q.state == QuestState.accepted))
			return null;

		List<ViewableItem> group = GenericEditor.GetGroup(ToolHelper.Group_Quests_ + characterID);
		if (group == null)
			return null;

		foreach (ViewableItem pointer in group)
		{
			ViewableItem questData = GenericEditor.GetItem(pointer["Pointer"]);
			if (questData == null)
				continue;
			Quest quest = quests.FirstOrDefault(q => q.questID == questData.ID);
			if (quest != null && quest.state != QuestState.hidden)
				continue;
			if (questData["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				continue;
			if (ToolHelper.GetPrerequisitesNeeded(questData.ID, false).Count > 0)
				continue;
			if (quest == null)
			{
				quest = new Quest(characterID, questData.ID);
				quests.Add(quest);
			}
			return quest;
		}
		return null;
	}

	public static void AcceptQuest(Quest quest)
	{
		if (quest.state == QuestState.accepted)
			return;
		quest.state = QuestState.accepted;
		quest.timeAccepted = InternetChecker.dateTimeNow;
		quest.timeCompleted = new DateTime();
		quest.objectivesAmount.Clear();
		quest.objectivesCompleted.Clear();

		if (debug)
			Debug.Log("[QuestManager.AcceptQuest] " + quest.name);

		Plugins.m.LogMetricGPC2("Quest_Accepted", quest.name, null, null, null, null, null, null, null,
			MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);

		if (OnAcceptedCallback != null)
			OnAcceptedCallback(quest);

		// Objectives already met by the park as it is count at once.
		RefreshQuests(false);
		MainControlScript.Save();

		// The quest giver speaks ("Accept Dialog"), then the quest's objectives are shown.
		ViewableItem dialog = GenericEditor.GetItem(quest.data["Accept Dialog"]);
		if (dialog != null)
			CharacterDialogMenu.QueueDialog(dialog, () => ShowQuest(quest));
		else
			ShowQuest(quest);
	}

	static void ShowQuest(Quest quest)
	{
		if (quest.state == QuestState.accepted && QuestMenu.Ref != null)
			QuestMenu.Ref.ViewQuest(quest);
	}

	/// <summary>
	/// Marks the quest completed and pays its rewards: the quest's own XP and currency rewards and
	/// its "Group_Rewards_&lt;quest id&gt;" group.
	/// </summary>
	public static void CompleteQuest(Quest quest)
	{
		quest.state = QuestState.completed;
		quest.timeCompleted = InternetChecker.dateTimeNow;
		foreach (ViewableItem objective in quest.objectives)
		{
			if (!quest.objectivesCompleted.Contains(objective.ID))
				quest.objectivesCompleted.Add(objective.ID);
		}

		if (debug)
			Debug.Log("[QuestManager.CompleteQuest] " + quest.name);

		List<SerializableSortedStrings> rewards = Rewards.GiveRewards(quest.data);

		Plugins.m.LogMetricGPC2("Quest_Completed", quest.name, null, null, null, null, null, null, null,
			MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);

		if (rewards.Count > 0 && quest.ddChar != null)
			SplashDooberScript.QueueSplashDoobers(rewards, quest.ddChar.gameObject);

		ViewableItem dialog = GenericEditor.GetItem(quest.data["Complete Dialog"]);
		if (dialog != null)
			CharacterDialogMenu.QueueDialog(dialog);

		if (OnCompletedCallback != null)
			OnCompletedCallback(quest);

		MainControlScript.Save();
	}

	/// <summary>
	/// Checks every accepted quest's objectives against the park, completes the quests whose
	/// objectives are all done, and puts recurring quests back once their time has come.
	/// </summary>
	public static void RefreshQuests(bool save)
	{
		// Paying a completed quest's rewards changes the inventory, which asks for a refresh
		// again; that one is left to the refresh already running.
		if (refreshing || MainControlScript.Instance == null || !MainControlScript.Instance.initialized)
			return;
		refreshing = true;
		try
		{
			HookParkEvents();

			if (InternetChecker.dateTimeNow > nextTimeToUpdateRecurringQuestPool)
			{
				foreach (Quest quest in GetQuests(QuestState.completed, q => q.data != null && q.data["Recurring"].Bool()))
					quest.state = QuestState.hidden;
				float minutes = Mathf.Max(1f, ToolHelper.generalSettings["Recurring Quest Pool Update Minutes"].Float());
				nextTimeToUpdateRecurringQuestPool = InternetChecker.dateTimeNow.AddMinutes(minutes);
			}

			// A quest whose data has gone from Game_Data can't be worked on.
			foreach (Quest quest in GetQuests(QuestState.accepted, q => q.data != null))
			{
				foreach (ViewableItem objective in quest.objectives)
				{
					if (quest.objectivesCompleted.Contains(objective.ID))
						continue;
					int have = ObjectiveCountFromPark(quest, objective);
					int counted = quest.objectivesAmount[objective.ID].Int();
					if (have > counted)
						quest.TryIncrementObjective(objective, have - counted);
				}
				if (quest.state == QuestState.accepted && quest.objectives.All(o => quest.objectivesCompleted.Contains(o.ID)))
					CompleteQuest(quest);
			}
		}
		finally
		{
			refreshing = false;
		}

		if (save)
			MainControlScript.Save();
	}

	/// <summary>
	/// How far the park itself has got with an objective, for the kinds that can be read off the
	/// park; -1 for the kinds that are counted as they happen.
	/// </summary>
	static int ObjectiveCountFromPark(Quest quest, ViewableItem objective)
	{
		MainControlScript main = MainControlScript.Instance;
		switch (objective["Objective"])
		{
		case "Build Building":
			return main.concessionDatas.Count(cd => cd.data != null && cd.data.ID == objective["Building"] && !cd.underConstruction);
		case "Build Decoration":
			return main.decorations.Count(d => d.data && d.data.ID == objective["Decoration"]);
		case "Unlock Character":
			return Inventory.GetItemQuantity(objective["Character"]) > 0 ? 1 : 0;
		case "Clear Land Expansion":
			if (!string.IsNullOrEmpty(objective["Land Expansion"]))
				return Inventory.GetItemQuantity(objective["Land Expansion"]) > 0 ? 1 : 0;
			return GenericEditor.GetGroup(ToolHelper.Group_ExpansionData).Count(e => Inventory.GetItemQuantity(e.ID) > 0);
		case "Collect From Building":
			// Each copy of the building collected from since the quest was accepted counts once.
			return main.concessionDatas.Count(cd => cd.data != null && cd.data.ID == objective["Building"] && cd.lastCollectTime > quest.timeAccepted);
		}
		return -1;
	}

	/// <summary>
	/// Counts collected tasks for "Complete Task" objectives of the current park.
	/// </summary>
	static void HookParkEvents()
	{
		ParkSceneScript park = ParkSceneScript.m;
		if (park == null || park == hookedPark)
			return;
		hookedPark = park;
		park.OnTaskCollectedCallback += OnTaskCollected;
	}

	static void OnTaskCollected(TaskData task)
	{
		IncrementObjectives("Complete Task", objective =>
			(string.IsNullOrEmpty(objective["Task"]) || objective["Task"] == task.toolId || objective["Task"] == task.data["Pointer"])
			&& (string.IsNullOrEmpty(objective["Character"]) || objective["Character"] == task.charID));
	}

	public static void OnUsedDuckCall(ViewableItem duckCall)
	{
		IncrementObjectives("Use Duck Call", objective => string.IsNullOrEmpty(objective["Duck Call"]) || objective["Duck Call"] == duckCall.ID);
	}

	/// <summary>
	/// Counts a bagged animal for the objectives of the building whose mini game is being played,
	/// narrowed by "Animal" (the animal's name) when the objective names one.
	/// </summary>
	public static void OnAnimalKilled(GameObject animal)
	{
		AnimalAi ai = animal.GetComponent<AnimalAi>();
		string animalName = ai != null && ai.myData != null ? ai.myData.name : animal.name;
		ViewableItem game = MiniGameManager.m != null ? MiniGameManager.m.currentMiniGameData : null;
		IncrementObjectives("Bag Mini Game Animal", objective =>
		{
			ViewableItem building = GenericEditor.GetItem(objective["Building"]);
			if (building != null && game != null && building["Building Type"] != game["Mini Game Type"])
				return false;
			return string.IsNullOrEmpty(objective["Animal"]) || objective["Animal"] == animalName;
		});
	}

	/// <summary>
	/// Counts one for the matching objectives of every accepted quest, then completes the quests
	/// that are done.
	/// </summary>
	static void IncrementObjectives(string objectiveType, Func<ViewableItem, bool> matches)
	{
		foreach (Quest quest in GetQuests(QuestState.accepted))
		{
			foreach (ViewableItem objective in quest.objectives)
			{
				if (objective["Objective"] == objectiveType && matches(objective))
					quest.TryIncrementObjective(objective, 1);
			}
		}
		RefreshQuests(true);
	}

	/// <summary>
	/// True when the player holds enough of a "Collect Item" objective's item to submit it.
	/// </summary>
	public static bool IsObjectivesItemReadyToSubmit(Quest quest, ViewableItem objective)
	{
		if (quest == null || objective == null || objective["Objective"] != "Collect Item")
			return false;
		if (quest.objectivesCompleted.Contains(objective.ID) || !quest.PrerequisitesCompletedForObjective(objective))
			return false;
		return Inventory.GetItemQuantity(objective["Item"]) >= Mathf.Max(1, objective["Amount"].Int());
	}

	public static bool DoesQuestHaveItemReadyToSubmit(Quest quest)
	{
		return quest.objectives.Any(objective => IsObjectivesItemReadyToSubmit(quest, objective));
	}

	public static Quest GetQuestThatHasItemToSubmit()
	{
		return GetQuests(QuestState.accepted).FirstOrDefault(DoesQuestHaveItemReadyToSubmit);
	}

	/// <summary>
	/// The temporary tasks ("Group_TempTasks_&lt;objective id&gt;") the quests in the given states
	/// add to their characters while their objectives are open.
	/// </summary>
	public static List<ViewableItem> GetAllQuestsTemporaryTasks(QuestState state)
	{
		List<ViewableItem> result = new List<ViewableItem>();
		foreach (Quest quest in GetQuests(state))
		{
			foreach (ViewableItem objective in quest.objectives)
			{
				if (quest.objectivesCompleted.Contains(objective.ID))
					continue;
				List<ViewableItem> tempTasks = GenericEditor.GetGroup(ToolHelper.Group_TempTasks_ + objective.ID);
				if (tempTasks != null)
					result.AddRange(tempTasks);
			}
		}
		return result;
	}
}
