using System.Collections;
using UnityEngine;

/// <summary>
/// Asset bundles of a level: counts the bundles asked for and the ones delivered, and tells every menu
/// (MenuController.AllBundlesLoaded) once all of them are in.
/// </summary>
public class DATA : MonoBehaviour
{
	public static DATA m;

	[HideInInspector]
	public bool allBundlesLoaded;
	[HideInInspector]
	public int bundlesCreated;
	int bundlesRequested;

	void Awake()
	{
		m = this;
	}

	/// <summary>
	/// Loads the bundle's prefab and, a fixed step later, hands a copy to callback's OnBundleLoaded
	/// (with no callback the copy just joins the scene).
	/// </summary>
	public void retrieveBundle(string bundle, int priority, GameObject callback)
	{
		bundlesRequested++;
		allBundlesLoaded = false;
		GameObject prefab = (GameObject)Resources.Load(bundle, typeof(GameObject));
		CallbackOnLoad request = new CallbackOnLoad(callback, callback != null ? "OnBundleLoaded" : null, bundle, priority);
		StartCoroutine(request.SendCache(prefab));
	}

	public void CheckForAllBundlesLoaded()
	{
		if (allBundlesLoaded || bundlesCreated < bundlesRequested)
		{
			return;
		}
		allBundlesLoaded = true;
		Debug.Log("DATA all " + bundlesCreated + " bundles loaded");
		foreach (MenuController menu in FindObjectsOfType(typeof(MenuController)))
		{
			menu.AllBundlesLoaded();
		}
	}

	/// <summary>Hides the pressed look ("On" children) of every button under root.</summary>
	public static void TurnOffOnSprite(GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			if (t.name == "On")
			{
				t.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Plays an animation (the named clip, or all of its clips) on real time, so it runs while the game
	/// is frozen (timeScale 0). Ends when the clips are over, never when looping.
	/// </summary>
	public static IEnumerator Play(Animation animation, string clipName, bool loop)
	{
		if (clipName != null)
		{
			animation.Play(clipName);
		}
		else
		{
			animation.Play();
		}
		float elapsed = 0f;
		float last = Time.realtimeSinceStartup;
		bool running = true;
		while (running && animation != null)
		{
			elapsed += Time.realtimeSinceStartup - last;
			last = Time.realtimeSinceStartup;
			running = false;
			foreach (AnimationState state in animation)
			{
				if (clipName != null && state.clip.name != clipName)
				{
					continue;
				}
				float t = state.length > 0f ? elapsed / state.length : 1f;
				running |= loop || t < 1f;
				state.normalizedTime = loop ? t % 1f : Mathf.Min(t, 1f);
			}
			animation.Sample();
			yield return null;
		}
	}
}
