/*
 * Holds one placed building's saved state and converts lists of it to and from save text.
 * SerializeList appends one SerializedDictionary per entry into a single StringBuilder, writing
 * both times as tick counts and the flag through bool.ToString. DeserializeList rebuilds entries
 * from the same keys, and DeserializeList_Json reads the same fields from the older JSON layout.
 * The data property looks up toolId's item definition when it is read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WyrmTale;

/// <summary>
/// The state of one placed building, saved under the Client key "concessions": its construction
/// timer and last collection. uniqueId is the one of the building's Decoration.
/// </summary>
[Serializable]
public class ConcessionData
{
	public string uniqueId;
	public string toolId;
	public bool underConstruction;
	public DateTimeWrapper constructionFinishTime = new DateTimeWrapper(DateTime.MinValue);
	public DateTime lastCollectTime;

	internal ConcessionScript sceneObject;

	ViewableItem _data;
	public ViewableItem data
	{
		get
		{
			// The cached item is fetched again when it is missing or toolId has changed since it
			// was cached: with cached ID "A" and toolId now "B", GetItem runs again. While the
			// cache stays null, every read looks the id up.
			if (_data == null || _data.ID != toolId)
				_data = GenericEditor.GetItem(toolId);
			return _data;
		}
	}

	#region Serialization Code
	public static string SerializeList(List<ConcessionData> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (ConcessionData cd in list)
		{
			// Null entries are skipped, so the list read back can be shorter than the one written.
			if (cd == null)
				continue;

			SerializedDictionary dict = new SerializedDictionary();
			dict["uniqueId"] = cd.uniqueId;
			dict["toolId"] = cd.toolId;
			dict["underConstruction"] = cd.underConstruction.ToString();
			// Ticks round-trip exactly through long.Parse when read back, and the default
			// DateTime.MinValue is written as "0"; DateTime.Kind is not kept.
			dict["constructionFinishTime"] = cd.constructionFinishTime.time.Ticks.ToString();
			dict["lastCollectTime"] = cd.lastCollectTime.Ticks.ToString();
			dict.SerializeToStringBuilder(ref sb);
		}
		return sb.ToString();
	}

	public static List<ConcessionData> DeserializeList(string data)
	{
		List<ConcessionData> result = new List<ConcessionData>();
		foreach (SerializedDictionary dict in SerializedDictionary.DeserializeList(data))
		{
			result.Add(new ConcessionData {
				uniqueId = dict["uniqueId"],
				toolId = dict["toolId"],
				underConstruction = dict["underConstruction"].Bool(),
				constructionFinishTime = new DateTimeWrapper(new DateTime(long.Parse(dict["constructionFinishTime"]))),
				lastCollectTime = new DateTime(long.Parse(dict["lastCollectTime"]))
			});
		}
		return result;
	}

	/// <summary>
	/// Reads the older JSON save: an object with the array under "ConcessionDataList".
	/// </summary>
	public static List<ConcessionData> DeserializeList_Json(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		List<ConcessionData> result = new List<ConcessionData>();
		foreach (JSON entry in json.ToArray<JSON>("ConcessionDataList"))
		{
			result.Add(new ConcessionData {
				uniqueId = entry.ToString("uniqueId"),
				toolId = entry.ToString("toolId"),
				underConstruction = entry.ToBoolean("underConstruction"),
				constructionFinishTime = new DateTimeWrapper(new DateTime(long.Parse(entry.ToString("constructionFinishTime")))),
				lastCollectTime = new DateTime(long.Parse(entry.ToString("lastCollectTime")))
			});
		}
		return result;
	}
	#endregion
}
