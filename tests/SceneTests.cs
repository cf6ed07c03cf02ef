/*
 * Registers small scenes built in code and loads them through Player, checking that LoadScene
 * replaces a scene while DONTDESTROYONLOAD objects survive, and that SingletonScript keeps one
 * instance when its scene loads again. The assembly attribute runs the tests one at a time, as
 * every test class drives the same static Player.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Scene loading and the objects that outlive it, through the game's own scene scripts.</summary>
public class SceneTests : IDisposable
{
	/// <summary>
	/// Resetting before the test as well clears scenes registered by earlier tests.
	/// </summary>
	public SceneTests() { Player.Reset(); }
	public void Dispose() { Player.Reset(); }

	/// <summary>
	/// The build delegate creates the scene's objects each time the scene is loaded.
	/// </summary>
	static void Scene(string name, Action build) { Player.RegisterScene(name, build); }

	[Fact]
	public void LoadSceneReplacesTheSceneButKeepsDontDestroyOnLoadObjects()
	{
		Scene("Start", () =>
		{
			new GameObject("Keeper").AddComponent<DONTDESTROYONLOAD>();
			new GameObject("Loader").AddComponent<LoadScene>()._SceneName = "Next";
		});
		Scene("Next", () => new GameObject("NextRoot"));
		Player.Load("Start");
		// Just after the load the Loader still exists, so the switch to Next happens on a later
		// frame.
		Assert.NotNull(GameObject.Find("Loader"));

		Player.Step(0.1f);

		Assert.Equal("Next", Application.loadedLevelName);
		Assert.Null(GameObject.Find("Loader"));
		Assert.NotNull(GameObject.Find("Keeper"));
		Assert.NotNull(GameObject.Find("NextRoot"));
	}

	[Fact]
	public void ASecondSingletonIsDestroyedWhenItsSceneLoadsAgain()
	{
		Scene("Menu", () => new GameObject("Music").AddComponent<SingletonScript>());
		Scene("Other", () => new GameObject("Loader").AddComponent<LoadScene>()._SceneName = "Menu");
		Player.Load("Menu");
		SingletonScript first = UnityEngine.Object.FindObjectOfType<SingletonScript>();

		Player.Load("Other");
		// Other's loader brings Menu back, whose build makes a second SingletonScript.
		Player.Step(0.2f);

		Assert.Equal("Menu", Application.loadedLevelName);
		SingletonScript[] all = UnityEngine.Object.FindObjectsOfType<SingletonScript>();
		Assert.Single(all);
		// Only the first instance survives; the newly built one is destroyed.
		Assert.Same(first, all[0]);
	}
}
