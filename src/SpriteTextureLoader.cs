using UnityEngine;

/// <summary>
/// Swaps the texture of a sprite's collection for its high-resolution copy ("collection name@2x" in
/// Resources), or back to the normal one.
/// </summary>
public class SpriteTextureLoader : MonoBehaviour
{
	public static SpriteTextureLoader m;

	void Awake()
	{
		m = this;
	}

	public void LoadHiResTexture(tk2dSprite sprite, bool hiRes)
	{
		string textureName = sprite.Collection.name + (hiRes ? "@2x" : string.Empty);
		Texture2D texture = (Texture2D)Resources.Load(textureName, typeof(Texture2D));
		if (texture != null)
		{
			sprite.renderer.material.mainTexture = texture;
		}
		else
		{
			Debug.LogWarning("SpriteTextureLoader: no texture '" + textureName + "'");
		}
	}
}
