using System.Collections.Generic;

/// <summary>
/// How one kind of placeable object sits on the park grid: its footprint in world units, whether it
/// blocks other objects, and the prefab that shows it. LayoutScript.LoadToolData builds one per
/// building, decoration and land expansion in the game data, plus the built-in "path".
/// </summary>
public class DecorationInfo
{
	public enum DecorationType { Decoration, Concession, Path, Expansion }

	public string id;
	public DecorationType type;
	/// <summary>Footprint along local x and z before rotation, in world units.</summary>
	public float width = 3f;
	public float height = 3f;
	/// <summary>Obstructions claim grid cells, so nothing else can be placed over them.</summary>
	public bool obstruction = true;
	/// <summary>Resources folder and name the scene object is loaded from (see Res).</summary>
	public string prefabFolder;
	public string prefab;
	public ViewableItem data;

	/// <summary>
	/// The entry for id, or null when id is not a placeable tool.
	/// </summary>
	public static DecorationInfo Get(Dictionary<string, DecorationInfo> infos, string id)
	{
		DecorationInfo info = null;
		if (id != null)
		{
			infos.TryGetValue(id, out info);
		}
		return info;
	}
}
