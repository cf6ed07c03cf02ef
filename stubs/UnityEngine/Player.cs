// The stand-in player's public face, for the start and the tests: register the scene table, load the first
// scene, run frames, deliver taps and keys, and read the text the screen shows (the active labels).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Player
	{
		public const float FrameTime = 1f / 30f;

		/// <summary>Clears every object, the scene table, the clock and input, for a fresh start.</summary>
		public static void Reset() { Engine.Reset(); Engine.exceptions.Clear(); }

		/// <summary>A scene of the table: its builder makes the scene's root objects and components.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.scenes.ContainsKey(name)) Engine.sceneOrder.Add(name);
			Engine.scenes[name] = build;
		}

		/// <summary>A prefab of the table, by the name or Resources path the code loads it under.</summary>
		public static void RegisterPrefab(string name, Func<GameObject> build) { Engine.prefabBuilders[name] = build; }

		public static GameObject Prefab(string name) { return Engine.Prefab(name); }

		public static void Load(string scene) { Engine.RequestLoad(scene, false); }

		public static bool HasQuit { get { return Engine.quit; } }
		public static IReadOnlyList<Exception> Exceptions { get { return Engine.exceptions; } }

		public static void Frame() { if (!Engine.quit) Engine.Frame(FrameTime); }

		/// <summary>Runs frames of 1/30 s for the given game time, or until the application quits.</summary>
		public static void Step(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
			for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame(FrameTime);
		}

		/// <summary>The full path of an object, from its root.</summary>
		public static string PathOf(GameObject go)
		{
			var parts = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
			return string.Join("/", parts);
		}

		/// <summary>
		/// An active object by name or by the end of its path ("Menu/Button"); "PATH#2" is the second of several
		/// that the path names alike.
		/// </summary>
		public static GameObject Find(string path)
		{
			int nth = 1, hash = path.LastIndexOf('#');
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
			else nth = 1;
			string want = "/" + path.Trim('/');
			return Engine.SceneObjects().Where(g => g.activeInHierarchy && ("/" + PathOf(g)).EndsWith(want, StringComparison.Ordinal)).Skip(nth - 1).FirstOrDefault();
		}

		/// <summary>
		/// Does what the UI camera does for a tap: press, release and click on the object, then a frame. A tap on
		/// an object of the world (not under a UI panel) also touches the screen where the main camera shows it.
		/// </summary>
		public static bool Tap(string path)
		{
			GameObject go = Find(path);
			if (!go) { Debug.Log("[Player] nothing to tap at " + path); return false; }
			if (go.GetComponentInParent<UIPanel>() == null)
			{
				Camera cam = Camera.main;
				Input.Press(cam ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f));
			}
			Engine.AsInput(() =>
			{
				Engine.Send(go, "OnPress", true);
				if (go) Engine.Send(go, "OnPress", false);
				if (go) Engine.Send(go, "OnClick", null);
			});
			Frame();
			return true;
		}

		/// <summary>
		/// A finger presses the object where the main camera shows it, moves over the ground to the world point
		/// (x, 0, z) and lifts: a frame each, as touches, with OnPress and OnDrag to the object as the UI camera sends.
		/// </summary>
		public static bool Drag(string path, float x, float z)
		{
			GameObject go = Find(path);
			Camera cam = Camera.main;
			if (!go || !cam) { Debug.Log("[Player] nothing to drag at " + path); return false; }
			Vector3 from = cam.WorldToScreenPoint(go.transform.position), to = cam.WorldToScreenPoint(new Vector3(x, 0f, z));
			Input.Touch(from, TouchPhase.Began, Vector2.zero);
			Engine.Send(go, "OnPress", true);
			Frame();
			Input.Touch(to, TouchPhase.Moved, to - from);
			if (go) Engine.Send(go, "OnDrag", (Vector2)(to - from));
			Frame();
			Input.Touch(to, TouchPhase.Ended, Vector2.zero);
			if (go) Engine.Send(go, "OnPress", false);
			Frame();
			return true;
		}

		/// <summary>A finger moves the slider at the path to a value from 0 to 1 (its thumb's place), as NGUI reports it.</summary>
		public static bool Slide(string path, float value)
		{
			UISlider slider = Find(path)?.GetComponent<UISlider>();
			if (slider == null) { Debug.Log("[Player] no slider at " + path); return false; }
			slider.sliderValue = value;
			Frame();
			return true;
		}

		/// <summary>The phone's home button (true) and the return to the game (false): every object hears OnApplicationPause.</summary>
		public static void Pause(bool paused)
		{
			foreach (GameObject go in Engine.SceneObjects()) if (go && go.activeInHierarchy) Engine.Send(go, "OnApplicationPause", paused);
			Frame();
		}

		/// <summary>A key pressed for one frame and released the next (Escape is the phone's back button).</summary>
		public static void Key(KeyCode key)
		{
			Input.PressKey(key);
			Frame();
			Frame();
		}
		public static void Key(string name) { Key((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }

		/// <summary>
		/// The text the screen shows (what a faded-out panel holds is not seen): each active label's text (and slider's value) with its object's path; then each active
		/// object that answers a tap (OnPress or OnClick) and has an enabled collider or a UI widget ("#2" after
		/// the path of the second of several named alike).
		/// </summary>
		public static string Screen()
		{
			var sb = new StringBuilder();
			// A panel faded out (alpha 0) shows nothing of what it holds.
			List<GameObject> shown = Engine.SceneObjects().Where(g => g.activeInHierarchy && !(g.GetComponentInParent<UIPanel>()?.alpha < 0.01f)).ToList();
			foreach (GameObject go in shown)
			{
				foreach (Component c in go.components)
				{
					string type = c.GetType().Name;
					if (type != "UILabel" && type != "tk2dTextMesh") continue;
					if (c is Behaviour b && !b.enabled) continue;
					object text = c.GetType().GetProperty("text")?.GetValue(c) ?? c.GetType().GetField("text")?.GetValue(c);
					if (text is string s && s.Length > 0) sb.Append(PathOf(go)).Append(": ").Append(s.Replace("\n", " / ")).Append('\n');
				}
				UISlider slider = go.GetComponent<UISlider>();
				if (slider != null) sb.Append(PathOf(go)).Append(": ").Append(slider.sliderValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
			}
			var seen = new Dictionary<string, int>();
			foreach (GameObject go in shown)
			{
				string path = PathOf(go);
				seen[path] = seen.TryGetValue(path, out int n) ? n + 1 : 1;
				if (!go.components.Any(c => (c is Collider col && col.enabled) || c is UIWidget)) continue;
				if (go.components.OfType<MonoBehaviour>().Any(mb => mb.enabled
					&& (Engine.FindMethod(mb.GetType(), "OnClick") != null || Engine.FindMethod(mb.GetType(), "OnPress", true, true) != null)))
					sb.Append("tap ").Append(path).Append(seen[path] > 1 ? "#" + seen[path] : "").Append('\n');
			}
			return sb.ToString();
		}
	}
}
