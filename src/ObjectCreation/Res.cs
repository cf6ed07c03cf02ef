using UnityEngine;

namespace ObjectCreation
{
	/// <summary>
	/// Creates prefab instances from Resources: Load("Fireworks One Shot") or
	/// Load(name, "Character Prefabs/"). The copy is named as Unity names clones, "name(Clone)".
	/// </summary>
	public static class Res
	{
		/// <summary>
		/// Returns null when there is no prefab at directory + name.
		/// </summary>
		public static GameObject Load(string name, string directory = "")
		{
			GameObject prefab = Resources.Load(directory + name, typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				Debug.LogWarning("Res.Load: no prefab at Resources/" + directory + name);
				return null;
			}
			return (GameObject)Object.Instantiate(prefab);
		}
	}
}
