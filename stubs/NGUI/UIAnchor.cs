// Stand-in for NGUI's UIAnchor: holds the camera the UI is anchored to; it does not move anything.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}
