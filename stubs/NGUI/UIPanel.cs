// Stand-in for NGUI's UIPanel: keeps its clip range (center x, center y, width, height) and alpha; nothing is clipped or drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;

	/// <summary>Opacity of everything in the panel, 0 to 1.</summary>
	public float alpha = 1f;
}
