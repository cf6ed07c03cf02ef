// Stand-in for NGUI's UITexture: a widget whose color, alpha and texture are kept; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	/// <summary>The texture the widget shows.</summary>
	public Texture mainTexture;
}
