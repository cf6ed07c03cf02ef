using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WyrmTale;

/// <summary>
/// One character's quest and how far its objectives have got, saved under the Client key
/// "quests". The objectives are the items of "Group_Objectives_&lt;quest id&gt;"; each counts up
/// to its "Amount" (at least 1) and is completed when it gets there.
/// </summary>
[Serializable]
public class Quest
{
	public string questID;
	public string characterID;
	public QuestState state = QuestState.hidden;
	public DateTime timeAccepted;
	public DateTime timeCompleted;

	/// <summary>
	/// Progress per objective ID; a missing objective reads as empty, which counts as 0.
	/// </summary>
	public SerializableSortedStrings objectivesAmount = new SerializableSortedStrings();
	public List<string> objectivesCompleted = new List<string>();

	public Quest()
	{}

	public Quest(string characterID, string questID)
	{
		this.characterID = characterID;
		this.questID = questID;
	}

	ViewableItem _data;
	public ViewableItem data
	{
		get
		{
			if (_data == null || _data.ID != questID)
				_data = GenericEditor.GetItem(questID);
			return _data;
		}
	}

	public string name
	{
		get { return data != null ? data["Display Name"] : questID; }
	}

	List<ViewableItem> _objectives;
	public List<ViewableItem> objectives
	{
		get
		{
			if (_objectives == null)
			{
				_objectives = GenericEditor.GetGroup(ToolHelper.Group_Objectives_ + questID);
				if (_objectives == null)
					_objectives = new List<ViewableItem>();
			}
			return _objectives;
		}
	}

	public ddCharacter ddChar
	{
		get
		{
			if (MainControlScript.parkSceneController == null)
				return null;
			return MainControlScript.parkSceneController.ddCharacters.FirstOrDefault(entry => entry.data != null && entry.data.ID == characterID);
		}
	}

	public QuestState GetState()
	{
		return state;
	}

	public void AcceptQuest()
	{
		QuestManager.AcceptQuest(this);
	}

	/// <summary>
	/// An objective can be worked on once every objective it names in "Prerequisite Objective"
	/// (comma separated IDs) is completed. An objective naming none is always open.
	/// </summary>
	public bool PrerequisitesCompletedForObjective(ViewableItem objective)
	{
		string prereqs = objective["Prerequisite Objective"];
		if (string.IsNullOrEmpty(prereqs))
			return true;
		return prereqs.Split(',').All(id => string.IsNullOrEmpty(id.Trim()) || objectivesCompleted.Contains(id.Trim()));
	}

	/// <summary>
	/// Adds amount to an open objective of an accepted quest, and marks it completed when it
	/// reaches its Amount. Returns false when nothing was counted: the quest is not accepted, the
	/// objective is not this quest's, already completed, or still locked.
	/// </summary>
	public bool TryIncrementObjective(ViewableItem objective, int amount)
	{
		if (state != QuestState.accepted || objective == null)
			return false;
		if (!objectives.Any(entry => entry.ID == objective.ID))
			return false;
		if (objectivesCompleted.Contains(objective.ID) || !PrerequisitesCompletedForObjective(objective))
			return false;

		int total = Math.Max(1, objective["Amount"].Int());
		int done = Math.Min(total, objectivesAmount[objective.ID].Int() + amount);
		objectivesAmount[objective.ID] = done.ToString();
		if (done >= total)
		{
			objectivesCompleted.Add(objective.ID);
			if (QuestManager.OnObjectiveMet != null)
				QuestManager.OnObjectiveMet(this, objective);
		}
		MainControlScript.Save();
		return true;
	}

	/// <summary>
	/// A quest counts as true only when its data resolves.
	/// </summary>
	public static implicit operator bool(Quest a)
	{
		return !ReferenceEquals(a, null) && a.data != null;
	}

	#region Serialization Code
	SerializedDictionary ToDictionary()
	{
		SerializedDictionary dict = new SerializedDictionary();
		dict["questID"] = questID;
		dict["characterID"] = characterID;
		dict["state"] = ((int)state).ToString();
		dict["timeAccepted"] = timeAccepted.Ticks.ToString();
		dict["timeCompleted"] = timeCompleted.Ticks.ToString();
		dict["objectivesCompleted"] = string.Join(",", objectivesCompleted.ToArray());
		foreach (var entry in objectivesAmount.Items)
			dict["objectiveAmount_" + entry.Key] = entry._baseValue;
		return dict;
	}

	static Quest FromStrings(Func<string, string> get)
	{
		Quest quest = new Quest(get("characterID"), get("questID"));
		quest.state = (QuestState)get("state").Int();
		quest.timeAccepted = new DateTime(long.Parse(get("timeAccepted")));
		quest.timeCompleted = new DateTime(long.Parse(get("timeCompleted")));
		string completed = get("objectivesCompleted");
		if (!string.IsNullOrEmpty(completed))
			quest.objectivesCompleted.AddRange(completed.Split(','));
		return quest;
	}

	public static string SerializeList(List<Quest> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Quest quest in list)
		{
			if (quest != null)
				quest.ToDictionary().SerializeToStringBuilder(ref sb);
		}
		return sb.ToString();
	}

	public static List<Quest> DeserializeList(string data)
	{
		List<Quest> result = new List<Quest>();
		foreach (SerializedDictionary dict in SerializedDictionary.DeserializeList(data))
		{
			Quest quest = FromStrings(key => dict[key]);
			foreach (string key in dict.Keys.Where(k => k.StartsWith("objectiveAmount_")))
				quest.objectivesAmount[key.Substring("objectiveAmount_".Length)] = dict[key];
			result.Add(quest);
		}
		return result;
	}

	/// <summary>
	/// Reads the older JSON save: an object with the quests under "QuestList", each with the same
	/// keys as the current format except the progress, kept as "objectivesAmount":
	/// "objectiveID:amount" pairs separated by commas.
	/// </summary>
	public static List<Quest> DeserializeList_Json(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		List<Quest> result = new List<Quest>();
		foreach (JSON entry in json.ToArray<JSON>("QuestList"))
		{
			JSON e = entry;
			Quest quest = FromStrings(key => e.ToString(key));
			string amounts = e.ToString("objectivesAmount");
			if (!string.IsNullOrEmpty(amounts))
			{
				foreach (string pair in amounts.Split(','))
				{
					string[] parts = pair.Split(':');
					if (parts.Length == 2)
						quest.objectivesAmount[parts[0]] = parts[1];
				}
			}
			result.Add(quest);
		}
		return result;
	}
	#endregion
}
