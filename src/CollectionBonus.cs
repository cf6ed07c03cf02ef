/*
 * Holds one running bonus, looks up its item data lazily, and turns a list of bonuses into one
 * string and back, with each bonus written as a SerializedDictionary and its finish time kept as
 * ticks.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A running collection bonus (toolId, an item of a Group_CollectionBonuses_ group) granted by the
/// item sourceItemId, saved under the Client key "collectionBonuses" until finishTime.
/// </summary>
[Serializable]
public class CollectionBonus
{
	public string toolId;
	public string sourceItemId;
	public DateTime finishTime;

	ViewableItem _data;
	public ViewableItem data
	{
		get
		{
			// The cached item is looked up again whenever toolId has changed since the last
			// lookup.
			if (_data == null || _data.ID != toolId)
				_data = GenericEditor.GetItem(toolId);
			return _data;
		}
	}

	public static string SerializeList(List<CollectionBonus> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (CollectionBonus bonus in list)
		{
			// Null entries are dropped, so reading the string back can yield fewer bonuses.
			if (bonus == null)
				continue;

			SerializedDictionary dict = new SerializedDictionary();
			dict["toolId"] = bonus.toolId;
			dict["sourceItemId"] = bonus.sourceItemId;
			// Written as ticks so that new DateTime(long) in DeserializeList restores the same
			// tick count.
			dict["finishTime"] = bonus.finishTime.Ticks.ToString();
			dict.SerializeToStringBuilder(ref sb);
		}
		return sb.ToString();
	}

	public static List<CollectionBonus> DeserializeList(string data)
	{
		List<CollectionBonus> result = new List<CollectionBonus>();
		foreach (SerializedDictionary dict in SerializedDictionary.DeserializeList(data))
		{
			result.Add(new CollectionBonus {
				toolId = dict["toolId"],
				sourceItemId = dict["sourceItemId"],
				finishTime = new DateTime(long.Parse(dict["finishTime"]))
			});
		}
		return result;
	}
}
