/*
 * Holds one timed task that pairs a tool item with a character. Its persisted fields live as
 * strings in savedData, so the properties only parse and format entries in that dictionary.
 * finishTime is also cached as a DateTimeWrapper. The item and character lookups are cached until
 * their IDs change. There are two ways to save a task: a SerializedDictionary string form that
 * writes whole savedData dictionaries, and a JSON form whose conversion operators copy only
 * uniqueId, toolId, charID, timeStarted, finishTime and inProgress.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using WyrmTale;

[Serializable]
public class TaskData
{
	public const string decorationTransformNamePrefixForTaskAction = "TaskLocation-";

	public SerializedDictionary savedData = new SerializedDictionary();
	/// <summary>
	/// Cached wrapper for finishTime; when null, the getter rebuilds it from savedData on first
	/// access.
	/// </summary>
	DateTimeWrapper _finishTime;

	public bool hasSpedUp = false;

	internal UnityEngine.GameObject spawnedPrefab;
	internal SerializableSortedStrings prefabParameters;

	internal Decoration attachedToDecoration;
	internal bool timeStartedDelayed = false;

	public TaskData()
	{}
	public TaskData(SerializedDictionary savedData)
	{
		this.savedData = savedData;
		// Parses the stored tick count at once, so a dictionary passed here needs a numeric
		// finishTime entry.
		_finishTime = new DateTimeWrapper(new DateTime(long.Parse(this.savedData["finishTime"])));
	}

	public string	uniqueId
	{
		get{return savedData["uniqueId"];}
		set{savedData["uniqueId"] = value;}
	}
	public string	charID
	{
		get{return savedData["charID"];}
		set{savedData["charID"] = value;}
	}
	public string	toolId
	{
		get{return savedData["toolId"];}
		set{savedData["toolId"] = value;}
	}
	public bool		inProgress
	{
		get{return savedData["inProgress"].Bool();}
		set{savedData["inProgress"] = value.ToString();}
	}
	public DateTime	timeStarted
	{
		// Stored as DateTime ticks in string form; each get builds a new DateTime from them.
		get{return new DateTime(long.Parse(savedData["timeStarted"]));}
		set{savedData["timeStarted"] = value.Ticks.ToString();}
	}

	public DateTimeWrapper	finishTime
	{
		get{
			if(_finishTime == null)
				_finishTime = new DateTimeWrapper( new DateTime(long.Parse(savedData["finishTime"])) );
			return _finishTime;
		}
		// Updates both the cache and savedData so the two stay in step.
		set{_finishTime = value; savedData["finishTime"] = value.time.Ticks.ToString();}
	}
	public float	TotalMinutesForTask
	{
		get{return savedData["TotalMinutesForTask"].Float();}
		set{savedData["TotalMinutesForTask"] = value.ToString();}
	}

	internal List<SerializableSortedStrings> rewardsGivenUiData = new List<SerializableSortedStrings>();


	ViewableItem	_data;
	public ViewableItem data
	{
		get{
			// Looks the item up again only when nothing is cached or toolId has changed since the
			// last lookup.
			if(_data == null || _data.ID != toolId)
				_data = GenericEditor.GetItem(toolId);
			return _data;
		}
	}
	ViewableItem	_charData;
	public ViewableItem charData
	{
		get{
			if(_charData == null || _charData.ID != charID)
				_charData = GenericEditor.GetItem(charID);
			return _charData;
		}
	}

	ddCharacter _ddChar;

	public ddCharacter ddChar{
		get{
			// Without a park scene controller the previously cached character is returned
			// unchanged, which may be null.
			if(MainControlScript.parkSceneController != null)
			{
				if(_ddChar == null || _ddChar.data.ID != charID)
				{
					// Takes the first park character whose item ID matches charID, or null when
					// none matches.
					_ddChar = MainControlScript.parkSceneController.ddCharacters.Where(entry => entry.data.ID == charID).FirstOrDefault();
				}
			}
			return _ddChar;
		}
	}

	public void ResetTimers()
	{
		timeStarted = InternetChecker.dateTimeNow;
		timeStartedDelayed = false;
		// Finish is now plus the tool's "Minutes to Complete" value; for example, 30 puts
		// finishTime about 30 minutes after timeStarted.
		finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes((double)data["Minutes to Complete"].Float()));
		hasSpedUp = false;
	}

	#region Serialization Code
	public static List<TaskData> ToList_Json(JSON[] array)
	{
		List<TaskData> result = new List<TaskData>(array.Length);

		for(int i = 0; i < array.Length; i++)
			result.Add((TaskData)array[i]);

		return result;
	}

	public static string SerializeList_Json(List<TaskData> list)
	{
		var array = new List<JSON>(list.Count);

		foreach(var entry in list)
			array.Add(entry);

		var result = new JSON();

		result["TaskDataList"] = array.ToArray();

		return result.serialized;
	}
	public static List<TaskData> DeserializeList_Json(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		return ToList_Json(json.ToArray<JSON>("TaskDataList"));
	}
	public string Serialize_Json(){
		return ((JSON)this).serialized;
	}
	public static TaskData Deserialize_Json(string data){
		JSON json = new JSON();
		json.serialized = data;
		return (TaskData)json;
	}

	public static string SerializeList(List<TaskData> list)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		foreach(TaskData data in list)
		{
			// Null entries and entries without a dictionary are skipped without output.
			if(data != null && data.savedData != null)
			{
				// Copies the cached finishTime back into savedData before writing, so the string
				// carries the wrapper's current time.
				data.savedData["finishTime"] = data.finishTime.time.Ticks.ToString();

				data.savedData.SerializeToStringBuilder(ref sb);
			}
		}
		
		return sb.ToString();
	}
	public static List<TaskData> DeserializeList(string data)
	{
		List<SerializedDictionary> dicts = SerializedDictionary.DeserializeList(data);
		
		List<TaskData> result = new List<TaskData>(dicts.Count);
		
		foreach(SerializedDictionary dict in dicts)
		{
			// The constructor parses finishTime from each dictionary as it is built.
			var taskData = new TaskData(dict);
			result.Add(taskData);
		}
		
		return result;
	}

	/// <summary>
	/// Entries in savedData beyond these six keys, such as TotalMinutesForTask, are not placed in
	/// the JSON object.
	/// </summary>
	public static implicit operator JSON(TaskData value)
	{
		JSON d =new JSON();

		d["uniqueId"] = value.uniqueId;
		d["toolId"] = value.toolId;
		d["charID"] = value.charID;
		d["timeStarted"] = value.timeStarted.Ticks.ToString();
		d["finishTime"] = value.finishTime.time.Ticks.ToString();
		d["inProgress"] = value.inProgress;

		return d;
	}
	public static explicit operator TaskData(JSON value)
	{
		// Starts with an empty savedData; each setter below adds its own key.
		TaskData data = new TaskData();

		data.uniqueId = value.ToString("uniqueId");
		data.toolId = value.ToString("toolId");
		data.charID = value.ToString("charID");
		data.timeStarted = new DateTime(long.Parse(value.ToString("timeStarted")));
		data.finishTime = new DateTimeWrapper( new DateTime(long.Parse(value.ToString("finishTime"))) );
		data.inProgress = value.ToBoolean("inProgress");

		return data;
	}
	#endregion
}
