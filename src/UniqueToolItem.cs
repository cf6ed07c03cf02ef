using UnityEngine;

/// <summary>
/// Checks on tool items (guns, objectives).
/// </summary>
public static class UniqueToolItem
{
	/// <summary>True when there is no item: null, or a game object since destroyed.</summary>
	public static bool IsNullOrEmpty(object item)
	{
		return item == null || (item is Object && !(Object)item);
	}
}
