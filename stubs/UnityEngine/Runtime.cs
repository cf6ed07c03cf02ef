// Stand-in for Unity's runtime services: Time (advanced only by the frame loop), Debug (standard output),
// Application (scenes, persistentDataPath from GAME_DATA_DIR, Quit), Screen, SystemInfo, PlayerPrefs (a real
// file under persistentDataPath), Resources (files beside the program; other types are blank placeholders),
// TextAsset, and the small enums and helpers the scripts name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Unlike Unity, where this follows the wall clock, it only grows by each frame's dt in
		/// Advance, so it is game time that ignores timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		static float levelLoadTime;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f; frameCount = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception)
		{
			Engine.exceptions.Add(exception);
			Console.Out.WriteLine("Exception: " + exception);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor,
		IPhonePlayer, Android, LinuxPlayer, FlashPlayer, NaCl, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM,
		WP8Player, BlackBerryPlayer, TizenPlayer, SamsungTVPlayer
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static int levelCount { get { return Engine.sceneOrder.Count; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = 30;
		public static bool runInBackground;
		/// <summary>
		/// A fixed string, unlike Unity, which returns the version set for the project.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// The same folder as persistentDataPath, while Unity gives a separate cache folder.
		/// </summary>
		public static string temporaryCachePath { get { return persistentDataPath; } }
		public static string persistentDataPath
		{
			get
			{
				// The folder comes from GAME_DATA_DIR, or "gamedata" under the working directory,
				// not from the company and product names as in Unity; each read also creates it.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(dir) ? "gamedata" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static readonly List<string> openedUrls = new List<string>();

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevel(int index) { LoadLevel(Engine.sceneOrder[index]); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true); }
		/// <summary>
		/// Only records and logs the URL; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("[Application] OpenURL " + url); }
		/// <summary>
		/// Sends OnApplicationQuit at once to each awoken script and sets the quit flag; later
		/// calls return early.
		/// </summary>
		public static void Quit()
		{
			if (Engine.quit) return;
			Debug.Log("[Application] Quit");
			Engine.quit = true;
			foreach (GameObject go in Engine.SceneObjects())
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb && mb.awoken) Engine.Call(mb, "OnApplicationQuit");
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Plain settable fields with fixed starting values, while Unity's width and height are
		/// read-only and follow the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool fullScreen = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "headless-" + Environment.MachineName; } }
		public static string deviceModel { get { return "Headless"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return "Android OS (headless)"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	/// <summary>Key/value preferences kept in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Every value is held as text, so GetString on a key set by SetInt returns its digits,
		/// where Unity returns the default for a key of another type.
		/// </summary>
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					values = new Dictionary<string, string>();
					loadedFrom = path;
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							int i = line.IndexOf('\t');
							if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
						}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		internal static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
		/// <summary>
		/// Each set writes the whole file at once, while Unity writes to disk only on Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override string ToString() { return text; }
	}

	/// <summary>Loads files from Resources/ beside the program; prefabs of the table; else blank placeholders.</summary>
	public static class Resources
	{
		static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			// Unlike Unity, which returns null for a path it cannot find, a missing prefab or text
			// file yields a new blank GameObject or a placeholder of the asked type; only
			// TextAsset gives null.
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject prefab = Engine.Prefab(path);
				if (prefab) return prefab;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
				foreach (string ext in textExtensions)
				{
					string file = System.IO.Path.Combine(root, path + ext);
					if (File.Exists(file)) return new TextAsset { name = System.IO.Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
				}
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject blank = null;
				Engine.Build(() => { blank = new GameObject(System.IO.Path.GetFileName(path)); }, true);
				return blank;
			}
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = System.IO.Path.GetFileName(path);
			return placeholder;
		}
		/// <summary>
		/// Always empty, whatever lies under the path.
		/// </summary>
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static int NameToLayer(string layerName)
		{
			// An unknown name is added and gets the next index, where Unity returns -1 for a layer
			// that is not defined.
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] : ""; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public static class Physics
	{
		/// <summary>
		/// Every raycast misses and finds no hits; there are no physics here.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>
		/// Plays nothing and only logs the path.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("[Handheld] movie " + path + " (not shown headless)");
			return false;
		}
		public static void Vibrate() { }
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) fontSize = other.fontSize; }
	}
	public class GUIContent { public string text; public GUIContent(string text) { this.text = text; } }

	/// <summary>A skin is a set of named styles; nothing is drawn.</summary>
	public class GUISkin : ScriptableObject, IEnumerable<GUIStyle>
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public IEnumerator<GUIStyle> GetEnumerator() { yield return box; yield return label; yield return button; }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Immediate-mode GUI: nothing is drawn headless; buttons are never pressed.</summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static GUISkin skin = new GUISkin();
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		/// <summary>
		/// Never pressed, so code behind a GUI button never runs here.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
