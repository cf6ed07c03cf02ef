/*
 * Holds one recipe's cooking state and converts lists of it to and from save text. SerializeList
 * appends one SerializedDictionary per non-null entry into a single StringBuilder, with both times
 * as tick counts and onTimer through bool.ToString. DeserializeList rebuilds entries from those
 * keys, and DeserializeList_Json reads the same fields from the older JSON layout. The data
 * property looks up toolId and caches the result until toolId changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WyrmTale;

/// <summary>
/// A recipe being cooked or waiting to be used, saved under the Client key "craftItems".
/// </summary>
[Serializable]
public class CraftItem
{
	public string toolId;
	public DateTime timeStarted;
	public DateTimeWrapper finishTime = new DateTimeWrapper(DateTime.MinValue);
	/// <summary>True while the timer runs.</summary>
	public bool onTimer;

	ViewableItem _data;
	public ViewableItem data
	{
		get
		{
			if (_data == null || _data.ID != toolId)
				_data = GenericEditor.GetItem(toolId);
			return _data;
		}
	}

	#region Serialization Code
	public static string SerializeList(List<CraftItem> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (CraftItem item in list)
		{
			if (item == null)
				continue;

			SerializedDictionary dict = new SerializedDictionary();
			dict["toolId"] = item.toolId;
			dict["timeStarted"] = item.timeStarted.Ticks.ToString();
			// Only the wrapped time is stored, and reading it back makes a new wrapper; an unset
			// finishTime is written as "0".
			dict["finishTime"] = item.finishTime.time.Ticks.ToString();
			dict["onTimer"] = item.onTimer.ToString();
			dict.SerializeToStringBuilder(ref sb);
		}
		return sb.ToString();
	}

	public static List<CraftItem> DeserializeList(string data)
	{
		List<CraftItem> result = new List<CraftItem>();
		foreach (SerializedDictionary dict in SerializedDictionary.DeserializeList(data))
		{
			// A stored time that is not a whole number makes long.Parse throw, so one bad entry
			// stops the whole list from loading.
			result.Add(new CraftItem {
				toolId = dict["toolId"],
				timeStarted = new DateTime(long.Parse(dict["timeStarted"])),
				finishTime = new DateTimeWrapper(new DateTime(long.Parse(dict["finishTime"]))),
				onTimer = dict["onTimer"].Bool()
			});
		}
		return result;
	}

	/// <summary>
	/// Reads the older JSON save: an object with the array under "CraftItemList".
	/// </summary>
	public static List<CraftItem> DeserializeList_Json(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		List<CraftItem> result = new List<CraftItem>();
		foreach (JSON entry in json.ToArray<JSON>("CraftItemList"))
		{
			result.Add(new CraftItem {
				toolId = entry.ToString("toolId"),
				timeStarted = new DateTime(long.Parse(entry.ToString("timeStarted"))),
				finishTime = new DateTimeWrapper(new DateTime(long.Parse(entry.ToString("finishTime")))),
				onTimer = entry.ToBoolean("onTimer")
			});
		}
		return result;
	}
	#endregion
}
