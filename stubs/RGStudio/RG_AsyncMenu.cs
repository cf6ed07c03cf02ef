// Stand-in for the studio's cloud save and friend-visit menu: no cloud; the player is always in their own scene and the local save stays as it is.
using UnityEngine;

/// <summary>
/// The cloud sync menu. There is no cloud here: visits to friends' parks never happen, the game is
/// never reloaded from the cloud, and a sync request leaves the local save alone.
/// </summary>
public class RG_AsyncMenu
{
	public static RG_AsyncMenu Instance;
	public static bool IsGameReloaded = false;
	public static bool IsInReload = false;

	/// <summary>
	/// False while a friend's park is shown; no friend's park is shown here.
	/// </summary>
	public bool IsOwnScene = true;

	public static void Init()
	{
		if (Instance == null)
			Instance = new RG_AsyncMenu();
		Debug.Log("RG_AsyncMenu.Init: no cloud, the local save is the only save");
	}

	public void TrySaveAndUpdate(object forceUpdate)
	{
		Debug.Log("RG_AsyncMenu.TrySaveAndUpdate(" + forceUpdate + "): no cloud, local save kept as it is");
	}

	public void ConfigurePopup(string message, string title)
	{
		Debug.Log("RG_AsyncMenu popup: " + title + ": " + message);
	}
}
