using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using WyrmTale;

/// <summary>
/// One placed object of the park (building, decoration, path tile or land expansion plot): its tool,
/// its grid position and rotation, saved under the Client key "decorations", and the scene object
/// LayoutScript made for it.
/// </summary>
[Serializable]
public class Decoration
{
	public string toolId;
	public string uniqueId;
	/// <summary>Local x and z of the scene object under LayoutScript.ParentOfAllPlaceableObjects.</summary>
	public float posX;
	public float posY;
	/// <summary>Quarter turns clockwise, 0..3.</summary>
	public int rot;

	internal GameObject sceneObject;
	internal GameObject gridGuide;
	/// <summary>Set while the object is being edited: its cells are already freed, so destroying it must not free them again.</summary>
	internal bool hackFixDoNotUnsetCollisionsOnDestroy;

	public Vector2 pos
	{
		get { return new Vector2(posX, posY); }
	}

	DecorationInfo _toolData;
	public DecorationInfo toolData
	{
		get
		{
			if (_toolData == null || _toolData.id != toolId)
				_toolData = DecorationInfo.Get(LayoutScript.toolData, toolId);
			return _toolData;
		}
		set { _toolData = value; }
	}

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
	public static string SerializeList(List<Decoration> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Decoration dec in list)
		{
			if (dec == null)
				continue;

			SerializedDictionary dict = new SerializedDictionary();
			dict["toolId"] = dec.toolId;
			dict["uniqueId"] = dec.uniqueId;
			dict["posX"] = dec.posX.ToString(CultureInfo.InvariantCulture);
			dict["posY"] = dec.posY.ToString(CultureInfo.InvariantCulture);
			dict["rot"] = dec.rot.ToString();
			dict.SerializeToStringBuilder(ref sb);
		}
		return sb.ToString();
	}

	public static List<Decoration> DeserializeList(string data)
	{
		List<Decoration> result = new List<Decoration>();
		foreach (SerializedDictionary dict in SerializedDictionary.DeserializeList(data))
		{
			result.Add(new Decoration {
				toolId = dict["toolId"],
				uniqueId = dict["uniqueId"],
				posX = dict["posX"].Float(),
				posY = dict["posY"].Float(),
				rot = dict["rot"].Int()
			});
		}
		return result;
	}

	/// <summary>
	/// Reads the older JSON save: an object with the array under "DecorationList".
	/// </summary>
	public static List<Decoration> DeserializeList_Json(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		List<Decoration> result = new List<Decoration>();
		foreach (JSON entry in json.ToArray<JSON>("DecorationList"))
		{
			result.Add(new Decoration {
				toolId = entry.ToString("toolId"),
				uniqueId = entry.ToString("uniqueId"),
				posX = entry.ToString("posX").Float(),
				posY = entry.ToString("posY").Float(),
				rot = entry.ToString("rot").Int()
			});
		}
		return result;
	}
	#endregion
}
