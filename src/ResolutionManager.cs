using UnityEngine;

/// <summary>
/// Lowers the render resolution on large screens to save fill rate: the shorter side is brought
/// down to maxLowResolutionHeight pixels, keeping the aspect ratio.
/// </summary>
public static class ResolutionManager
{
	public static int maxLowResolutionHeight = 720;

	public static void SetLowResolution()
	{
		int shortSide = Mathf.Min(Screen.width, Screen.height);
		if (shortSide <= maxLowResolutionHeight)
		{
			return;
		}
		float scale = (float)maxLowResolutionHeight / shortSide;
		Screen.SetResolution(Mathf.RoundToInt(Screen.width * scale), Mathf.RoundToInt(Screen.height * scale), true);
		Debug.Log(string.Format("[ResolutionManager] Resolution lowered to {0}x{1}", Screen.width, Screen.height));
	}
}
