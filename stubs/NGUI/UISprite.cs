// Stand-in for NGUI's UISprite and UIFilledSprite: keep the sprite name and fill amount; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName = "";

	/// <summary>How much of the sprite is filled, 0 to 1.</summary>
	public float fillAmount = 1f;

	/// <summary>Puts the sprite on whole pixels (its size is not known here, so its scale stays).</summary>
	public void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}

public class UIFilledSprite : UISprite
{
}
