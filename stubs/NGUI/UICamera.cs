// Stand-in for NGUI's UICamera: the UI camera's script; it tells where the screen was last touched.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Where the screen was last touched, in pixels: the input's pointer position.</summary>
	public static Vector2 lastTouchPosition
	{
		get { return Input.mousePosition; }
	}
}
