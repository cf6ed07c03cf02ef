/*
 * Shows a loading screen that stays alive across scene changes while a level loads asynchronously,
 * then fades it out and destroys it. LoadLevel stores the target level, the delay flag and the
 * callbacks in static fields and starts an async load of "Load1". The instance's Awake registers
 * itself as m and picks the player or friend panel and a tip. Start then unloads unused assets,
 * loads the stored level, runs the loaded callback and hides unless delayHide is set.
 * HideLoadingScreen arms the fade; Update runs it once loading has ended, calling the hide
 * callback before destroying the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreenScript : MonoBehaviour
{
	/// <summary>
	/// Latest instance; Awake destroys any earlier one and replaces it, and the static methods act
	/// through it.
	/// </summary>
	public static LoadingScreenScript m;

	public static bool delayHide = false;

	public static string levelToLoad;

	/// <summary>
	/// True from LoadLevel until Start's level load finishes; it blocks a second LoadLevel and
	/// holds off the fade in Update.
	/// </summary>
	public static bool loadingLevel = false;

	public GameObject PlayerLoadScreen;

	public GameObject FriendLoadScreen;

	public UILabel PlayerName;

	public UILabel tips;

	private UITexture[] texs;

	private UILabel[] labels;

	/// <summary>
	/// Current alpha applied to every cached child texture and label, counted down from 1 to 0 by
	/// Update.
	/// </summary>
	private float fadeOut;

	private float fadeMultiply = 1f;

	private bool doFadeOut;

	/// <summary>
	/// Set once a tip has been shown; OnDisable and OnDestroy clear it so a later screen can pick a
	/// new tip.
	/// </summary>
	private static bool bTipActive;

	private static string[] tipText;

	/// <summary>
	/// Index of the last tip shown, kept across screens so GetTipText can try not to repeat it; -1
	/// before any tip.
	/// </summary>
	private static int tipIndex = -1;

    public List<string> trivia = new List<string>();

	public Vector3 friendLoadingScale = new Vector3(2949.54f, 1674.24f, 1f);

	public Vector3 friendLoadingScaleIPad3 = new Vector3(2760.35f, 1566.851f, 1f);

    private static float startLoadTime;

    private static Action onLoadedLevelCallback;

    private static Action onHideLoadingScreenCallback;

    public static float timeAtLoadingScreenHidden;

	public static void HideLoadingScreen(float fadeSpeed = 1f)
	{
		Debug.Log("HideLoadingScreen ( )");
		if ((bool)m)
		{
			timeAtLoadingScreenHidden = Time.realtimeSinceStartup;
			m.doFadeOut = true;
			m.fadeOut = 1f;
			m.fadeMultiply = fadeSpeed;
		}
	}

    public static void LoadLevel(string levelName, bool delayHiding = false, Action OnLoadedLevelCallback = null, Action OnHideLoadingScreenCallback = null)
	{
		// Only one load runs at a time; a call made during a load is logged and dropped, so the
		// first level and its callbacks are kept.
		if (loadingLevel)
		{
            Debug.LogError(Time.realtimeSinceStartup + "\t[LoadingScreenScript.LoadLevel] Already loading level '" + levelToLoad + "' not going to load new level '" + levelName + "'");
			return;
		}
		loadingLevel = true;
		levelToLoad = levelName;
		delayHide = delayHiding;
        onLoadedLevelCallback = OnLoadedLevelCallback;
        onHideLoadingScreenCallback = OnHideLoadingScreenCallback;
        startLoadTime = Time.realtimeSinceStartup;
		// The target level is not loaded here; these fields are static, so they survive this scene
		// change and are read later by the instance's Start.
		Application.LoadLevelAsync("Load1");
        Debug.Log(Time.realtimeSinceStartup + "\t[LoadingScreenScript.LoadLevel] Load level '" + levelToLoad + "' delayHide = '" + delayHide + "', has onLoadedLevelCallback = " + (onLoadedLevelCallback != null) + ", has onHideLoadingScreenCallback = " + (onHideLoadingScreenCallback != null));
	}

	private string GetTipText()
	{
		// Tips are read once from the Tips text resource, one per line, and cached.
		if (tipText == null || tipText.Length <= 0)
		{
			TextAsset textAsset = Resources.Load("Tips") as TextAsset;
			if (textAsset != null)
			{
				tipText = textAsset.text.Split('\n');
			}
		}
		int num = tipIndex;
		// Makes up to three draws to find an index different from the previous tip. Each draw
		// spans 0 to 100 × count; with 5 tips that is 0–499. Values below 5 are used directly,
		// 5–10 and 11–100 both give 1 (57 → ceil(0.57) = 1), and larger values pick a random index
		// below Length - 1.
		for (int i = 0; i < 3; i++)
		{
			int num2 = UnityEngine.Random.Range(0, 100 * tipText.Length);
			if (num2 < tipText.Length)
			{
				tipIndex = num2;
			}
			else if (num2 <= 10)
			{
				tipIndex = (int)Mathf.Ceil((float)num2 * 0.1f);
			}
			else if (num2 <= 100)
			{
				tipIndex = (int)Mathf.Ceil((float)num2 * 0.01f);
			}
			else
			{
				tipIndex = UnityEngine.Random.Range(0, tipText.Length - 1);
			}
			if (tipIndex != num)
			{
				break;
			}
		}
		// Any out-of-range result falls back to the first tip.
		if (tipIndex < 0 || tipIndex > tipText.Length - 1)
		{
			tipIndex = 0;
		}
		return tipText[tipIndex];
	}

	private void Awake()
	{
		if ((bool)m)
		{
			UnityEngine.Object.Destroy(m.gameObject);
		}
		m = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		tips.text = string.Empty;
		if (!bTipActive)
		{
			tips.text = GetTipText();
			bTipActive = true;
		}
		Debug.Log(Time.realtimeSinceStartup + "\t[LoadingScreenScript.Awake] Going to load '" + levelToLoad + "' delayHide = '" + delayHide + "', has onLoadedLevelCallback = " + (onLoadedLevelCallback != null) + ", has onHideLoadingScreenCallback = " + (onHideLoadingScreenCallback != null));
		// Shows the player's own panel unless RG_AsyncMenu exists and reports it is not its own
		// scene. In that case the friend panel shows the friend's name.
		if (RG_AsyncMenu.Instance == null || (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene))
		{
			PlayerLoadScreen.SetActive(value: true);
			FriendLoadScreen.SetActive(value: false);
			PlayerName.text = string.Empty;
		}
		else
		{
			PlayerLoadScreen.SetActive(value: false);
			FriendLoadScreen.SetActive(value: true);
			PlayerName.text = "Loading " + FriendsCity.CurrentFriendName + "'s City...";
		}
	}

	private IEnumerator Start()
	{
		// Children are cached once here so Update can fade them without searching each frame.
		texs = GetComponentsInChildren<UITexture>();
		labels = GetComponentsInChildren<UILabel>();
		yield return Resources.UnloadUnusedAssets();
		Debug.Log(Time.realtimeSinceStartup + "\t[LoadingScreenScript.Start] Begin LoadLevelAsync '" + levelToLoad + "' delayHide = '" + delayHide + "', has onLoadedLevelCallback = " + (onLoadedLevelCallback != null) + ", has onHideLoadingScreenCallback = " + (onHideLoadingScreenCallback != null));
		yield return Application.LoadLevelAsync(levelToLoad);
        // Cleared before the callbacks run, so Update may begin fading and a callback can start
        // another LoadLevel.
        loadingLevel = false;
        Debug.Log(Time.realtimeSinceStartup + "\t[LoadingScreenScript.Start] LoadLevelAsync complete " + levelToLoad + ", took " + (Time.realtimeSinceStartup - startLoadTime) + " sec, has onLoadedLevelCallback = " + (onLoadedLevelCallback != null) + ", has onHideLoadingScreenCallback = " + (onHideLoadingScreenCallback != null));
		if(onLoadedLevelCallback != null)
			onLoadedLevelCallback();
		// With delayHide set, the screen stays up until HideLoadingScreen is called elsewhere.
		if (!delayHide)
		{
			HideLoadingScreen();
		}
	}

	private void Update()
	{
		// Fading waits while a load is in progress, even if HideLoadingScreen was called early.
		if (!doFadeOut || loadingLevel)
		{
			return;
		}
		if (fadeOut > 0f)
		{
			fadeOut -= Time.deltaTime * fadeMultiply;
			if (fadeOut <= 0f)
			{
				fadeOut = 0f;
				doFadeOut = false;
                Debug.Log(Time.realtimeSinceStartup + "\t[LoadingScreenScript.Update] Destroying LoadingScreen, was visible for " + (Time.realtimeSinceStartup - startLoadTime) + " sec, has onHideLoadingScreenCallback = " + (onHideLoadingScreenCallback != null));
                if (onHideLoadingScreenCallback != null)
                    onHideLoadingScreenCallback();
                // Destroy is deferred, so the alpha loop below still runs this frame and leaves
                // everything fully transparent.
                UnityEngine.Object.Destroy(base.gameObject);
			}
			if (fadeOut <= 1f)
			{
				UITexture[] array = texs;
				foreach (UITexture uITexture in array)
				{
					uITexture.color = new Color(uITexture.color.r, uITexture.color.g, uITexture.color.b, fadeOut);
				}
				UILabel[] array2 = labels;
				foreach (UILabel uILabel in array2)
				{
					uILabel.color = new Color(uILabel.color.r, uILabel.color.g, uILabel.color.b, fadeOut);
				}
			}
		}
	}

	private void OnDisable()
	{
		bTipActive = false;
	}

	private void OnDestroy()
	{
		bTipActive = false;
	}
}
