using UnityEngine;

/// <summary>
/// The prefab loader under its short name; see ObjectCreation.Res.
/// </summary>
public static class Res
{
	public static GameObject Load(string name, string directory = "")
	{
		return ObjectCreation.Res.Load(name, directory);
	}
}
