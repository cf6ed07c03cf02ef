using UnityEngine;

/// <summary>
/// The levels LEVEL loads. (Declared here: a file Level.cs would clash with LEVEL.cs where file names ignore case.)
/// </summary>
public enum Level
{
	MainMenu,
	Hunting
}

/// <summary>
/// Changes levels behind the loading screen: BeginLoading shows the loading screen camera and loads the
/// level's scene; EndLoading takes the loading screen away once the level is ready.
/// </summary>
public class LEVEL : MonoBehaviour
{
	public static LEVEL m;

	public Camera LoadingScreen_Camera;

	void Awake()
	{
		m = this;
		// this object came with a level that has finished loading
		LoadingScreen_Camera.enabled = false;
	}

	public void BeginLoading(Level level)
	{
		Debug.Log("LEVEL BeginLoading " + level);
		if (MenuController._currentMenu != null)
		{
			MenuController._currentMenu.OnLevelExit(level);
		}
		LoadingScreen_Camera.enabled = true;
		// a level left from the pause menu was frozen; the next one runs at normal speed
		Time.timeScale = 1f;
		Application.LoadLevel(SceneName(level));
	}

	public void EndLoading(Level level)
	{
		Debug.Log("LEVEL EndLoading " + level);
		LoadingScreen_Camera.enabled = false;
	}

	/// <summary>The scene of a level. The hunt is the park's mini game, so its main menu is the park.</summary>
	static string SceneName(Level level)
	{
		switch (level)
		{
			case Level.Hunting:
				return "Hunting";
			default:
				return "ParkScene";
		}
	}
}
