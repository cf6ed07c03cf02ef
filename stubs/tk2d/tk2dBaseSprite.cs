// Stand-in for tk2d's tk2dBaseSprite: keeps the sprite's collection, id, scale and color; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>Ids of sprites named on a sprite without a collection.</summary>
	static Dictionary<string, int> sSpriteIds = new Dictionary<string, int>();

	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Vector3 scale = Vector3.one;
	public Color color = Color.white;

	public int GetSpriteIdByName(string name)
	{
		return Collection != null ? Collection.GetSpriteIdByName(name) : tk2dSpriteCollectionData.IdFor(sSpriteIds, name);
	}

	/// <summary>Shows the named sprite of the collection.</summary>
	public void SetSprite(string name)
	{
		spriteId = GetSpriteIdByName(name);
	}
}
