// Stand-in for tk2d's tk2dSpriteCollectionData: a plain component for a sprite collection; it numbers its sprite names as they are asked for.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	Dictionary<string, int> mSpriteIds = new Dictionary<string, int>();

	public int GetSpriteIdByName(string name)
	{
		return IdFor(mSpriteIds, name);
	}

	/// <summary>The id of the name in the table; a name not seen before gets the next id.</summary>
	internal static int IdFor(Dictionary<string, int> ids, string name)
	{
		int id;
		if (!ids.TryGetValue(name, out id))
		{
			id = ids.Count;
			ids.Add(name, id);
		}
		return id;
	}
}
