// Stand-in for NGUI's NGUITools: the few static helpers the scripts call.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	/// <summary>The first camera whose culling mask takes in the layer, or null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & mask) != 0)
			{
				return cam;
			}
		}
		return null;
	}
}
