using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The one short piece of the game's scene and prefab data that code can't infer: for each scene the code
/// loads, its root objects and the game's components on them; for each prefab the code instantiates, the
/// components it carries. Inspector references left unset here get blank placeholders from the engine.
/// </summary>
public static partial class SceneTable
{
	public const string FirstScene = "0LoadFirst";

	public static void Register()
	{
		Player.RegisterScene("0LoadFirst", LoadFirst);
		Player.RegisterScene("Load1", () => Root("LoadingScreen", typeof(LoadingScreenScript)));
		Player.RegisterScene("ParkScene", ParkScene);
		Player.RegisterScene("MainMenu", MainMenuScene);
		Player.RegisterPrefab("InitObjects", InitObjects);
		Player.RegisterPrefab("Facebook Popup", () => Root("Facebook Popup", typeof(Prime31.facebookPopup)));
		RegisterHunt();
		RegisterPlaceables();
		RegisterCharacters();
		RegisterEvents();
		RegisterTutorialProps();
	}

	internal static GameObject Root(string name, params Type[] components)
	{
		return new GameObject(name, components);
	}

	/// <summary>One root object for each component, named after its type.</summary>
	internal static void Each(params Type[] components)
	{
		foreach (Type t in components) Root(t.Name, t);
	}

	internal static GameObject Child(Component parent, string name, params Type[] components)
	{
		return Child(parent.gameObject, name, components);
	}

	internal static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>An NGUI button: a collider that takes the tap and a UIButtonMessage that sends functionName to target.</summary>
	internal static GameObject MessageButton(GameObject parent, string name, Component target, string functionName, params Type[] components)
	{
		GameObject button = Child(parent, name, components);
		button.AddComponent<BoxCollider>();
		var message = button.AddComponent<UIButtonMessage>();
		message.target = target.gameObject;
		message.functionName = functionName;
		return button;
	}

	/// <summary>A button whose tap the code hands on itself (GpcBtn.OnClickCallback).</summary>
	internal static GpcBtn CodeButton(GameObject parent, string name)
	{
		return Child(parent, name, typeof(GpcBtn), typeof(BoxCollider)).GetComponent<GpcBtn>();
	}

	/// <summary>Sets an inspector field the component keeps private ([SerializeField]).</summary>
	internal static void Set(Component component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
	}

	static void LoadFirst()
	{
		var splash = Root("SplashScreen", typeof(SplashScreenScript)).GetComponent<SplashScreenScript>();
		splash.InitObjectsPrefab = Player.Prefab("InitObjects");
		splash.SplashScreens = new[] { new Texture2D { name = "Splash" } };
		Child(splash, "Loading Label", typeof(UILabel));
		splash.connectToInternetWindow = Child(splash, "ConnectToInternetWindow");
		Child(splash.connectToInternetWindow, "Desc", typeof(UILabel));
		MessageButton(splash.connectToInternetWindow, "RetryButton", splash, "RetryConnection", typeof(GpcBtn));

		var plugins = Root("Plugins", typeof(Plugins)).GetComponent<Plugins>();
		plugins.buildNumber = "1.0.0";
		// The store's products: the "IAP ID Google" of each Group_Currency pack.
		plugins.IAP_IDs = new[] { "com.example.parkgame.gold_small", "com.example.parkgame.bucks_small" };
		// The share popup a score post shows (Prime31's Facebook popup).
		plugins.facebookPopupPrefab = Player.Prefab("Facebook Popup");
		// The Play Games achievements and the game event that grants each (Achievements.Grant).
		plugins.Achiev_Helper = new[] { "AnimalKilled", "MiniGameFinished" };
		plugins.Achiev_IDs = new[] { "achievement_first_duck", "achievement_first_hunt" };
		plugins.achievementNames = new[] { "First Duck", "First Hunt" };
		plugins.URLachievementIcons = new[] { "", "" };
		plugins.leaderboardDuckID = "leaderboard_duck_hunt";
		// The clock and the billing listener live through every scene.
		Root("InternetChecker", typeof(InternetChecker), typeof(DONTDESTROYONLOAD));
		Root("GoogleIABEventListener", typeof(GoogleIABEventListener), typeof(DONTDESTROYONLOAD));
	}

	/// <summary>SplashScreenScript.InitObjectsPrefab: the event managers wake before MainControlScript loads the data.</summary>
	static GameObject InitObjects()
	{
		// MiniGameManager rides beside MainControlScript: the park starts the hunt through it, and it keeps the
		// hunt's data through the scene loads and then loads the park again.
		GameObject root = Root("InitObjects", typeof(EventManager), typeof(MicroEventManager), typeof(MainControlScript), typeof(MiniGameManager), typeof(AudioSource), typeof(Sound));
		root.GetComponent<MiniGameManager>().postGameLevelName = "ParkScene";
		var main = root.GetComponent<MainControlScript>();
		// The ground that a finger drags things and the camera over: a flat box as wide as the world.
		main.CameraDragPlane = Child(root, "CameraDragPlane", typeof(BoxCollider));
		main.CameraDragPlane.GetComponent<BoxCollider>().size = new Vector3(10000f, 0f, 10000f);
		main.CameraToDrag = ParkCamera(Child(root, "DragCamera", typeof(Camera))).GetComponent<Camera>();
		return root;
	}

}
