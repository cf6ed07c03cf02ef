// Stand-in for NGUI's UIWidget, the base of labels, sprites and textures: keeps a color and alpha; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	/// <summary>Set when the widget has changed and would be redrawn.</summary>
	public bool _MarkAsChanged;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; _MarkAsChanged = true; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}
}
