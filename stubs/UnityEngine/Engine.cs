// Stand-in for the Unity player's core: the object registry, the life cycle (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded), the frame loop, destruction, scene loading from the
// table the start registers, blank placeholders for inspector references, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation
		{
			internal readonly string methodName;
			internal float time;
			internal readonly float repeat;
			internal Invocation(string methodName, float time, float repeat) { this.methodName = methodName; this.time = time; this.repeat = repeat; }
		}

		sealed class PendingLoad { internal string name; internal bool additive; internal AsyncOperation op; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<PendingLoad> loads = new List<PendingLoad>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		static int building;
		static bool buildingAsset;
		static List<Component> built;
		static bool inFrame;
		internal static bool quit;
		internal static readonly List<Exception> exceptions = new List<Exception>();

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToList()) if (go && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			toDestroy.Clear();
			loads.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			prefabBuilders.Clear();
			prefabs.Clear();
			quit = false;
			Time.Reset();
			Random.seed = 1;
			Input.Reset();
			PlayerPrefs.Reload();
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			objects.RemoveAll(o => o.destroyed);
			return objects.ToList();
		}

		internal static void Register(GameObject go)
		{
			go.isAsset = buildingAsset;
			if (!buildingAsset) objects.Add(go);
		}

		// ---- life cycle ----

		/// <summary>A method by name, private ones too: with an argument, one that takes it, else one with none.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object arg = null, bool withArg = false)
		{
			string key = type.FullName + ":" + name + ":" + (withArg ? (arg == null ? "null" : arg.GetType().FullName) : "");
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			var named = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				named.AddRange(t.GetMethods(flags).Where(m => m.Name == name));
			if (withArg)
				found = named.FirstOrDefault(m => m.GetParameters().Length == 1
					&& (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			if (found == null) found = named.FirstOrDefault(m => m.GetParameters().Length == 0);
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method by name; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg, withArg);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator e && mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb) any |= Call(mb, name, value, true);
			}
			return any;
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || !mb || mb.gameObject.isAsset) return;
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ComponentAdded(Component c)
		{
			if (building > 0) { built.Add(c); return; }
			if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Awake(mb);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (nowActive != t.gameObject.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
				{
					if (building > 0 && built.Contains(mb)) continue;
					if (nowActive)
					{
						if (!mb.awoken) Awake(mb);
						else if (mb.enabled) Call(mb, "OnEnable");
					}
					else if (mb.awoken)
					{
						if (mb.enabled) Call(mb, "OnDisable");
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.awoken && mb.gameObject.activeInHierarchy)
				Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			// A Transform passed to this chain destroys its whole GameObject, while Unity refuses
			// to destroy a Transform component and only logs an error.
			if (obj is GameObject go)
			{
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
				{
					foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
					t.gameObject.destroyed = true;
				}
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Transform tr) DestroyNow(tr.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
			c.destroyed = true;
		}

		// ---- frames ----

		static IEnumerable<MonoBehaviour> Running()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go || !go.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb && mb.awoken && mb.enabled && go.activeInHierarchy) yield return mb;
			}
		}

		/// <summary>Runs input as the frame's input events run: a scene it loads loads at the end of the next frame.</summary>
		internal static void AsInput(Action input)
		{
			bool outer = inFrame;
			inFrame = true;
			try { input(); }
			finally { inFrame = outer; }
		}

		internal static void Frame(float dt)
		{
			inFrame = true;
			try
			{
				Time.Advance(dt);
				foreach (MonoBehaviour mb in Running().ToList())
				{
					if (!mb.started && mb && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
				}
				// One physics step a frame: FixedUpdate runs before Update.
				foreach (MonoBehaviour mb in Running().ToList()) if (mb.started && mb && mb.enabled) Call(mb, "FixedUpdate");
				foreach (MonoBehaviour mb in Running().ToList()) if (mb.started && mb && mb.enabled) Call(mb, "Update");
				RunInvokes();
				RunCoroutines(false);
				foreach (MonoBehaviour mb in Running().ToList()) if (mb.started && mb && mb.enabled) Call(mb, "LateUpdate");
				RunCoroutines(true);
				foreach (var pair in toDestroy.Where(p => p.Value <= Time.time).ToList())
				{
					toDestroy.Remove(pair);
					if (pair.Key) DestroyNow(pair.Key);
				}
				while (loads.Count > 0)
				{
					PendingLoad load = loads[0];
					loads.RemoveAt(0);
					DoLoad(load.name, load.additive);
					if (load.op != null) load.op.done = true;
				}
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		static void RunInvokes()
		{
			foreach (GameObject go in SceneObjects())
			{
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					foreach (Invocation inv in mb.invokes.Where(i => i.time <= Time.time).ToList())
					{
						if (!mb || !mb.invokes.Contains(inv) || !go.activeInHierarchy) continue;
						if (inv.repeat > 0f) inv.time += inv.repeat;
						else mb.invokes.Remove(inv);
						Call(mb, inv.methodName);
					}
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (GameObject go in SceneObjects())
			{
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					foreach (Coroutine co in mb.coroutines.ToList())
					{
						if (mb && go.activeInHierarchy && co.Ready(endOfFrame)) co.Step();
					}
				}
			}
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			// A scene missing from the table throws here, while Unity logs an error and loads
			// nothing.
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it is not in the scene table.");
			var op = new AsyncOperation();
			if (inFrame) loads.Add(new PendingLoad { name = name, additive = additive, op = op });
			else { DoLoad(name, additive); op.done = true; }
			return op;
		}

		static void DoLoad(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
					DestroyNow(go);
				Application.loadedLevelName = name;
				Application.loadedLevel = sceneOrder.IndexOf(name);
				Time.LevelLoaded();
			}
			Debug.Log("[Engine] Loading scene " + name + (additive ? " (additive)" : ""));
			Build(scenes[name], false);
			if (!additive)
			{
				foreach (GameObject go in SceneObjects())
					foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
						if (mb && mb.awoken) Call(mb, "OnLevelWasLoaded", Application.loadedLevel, true);
			}
		}

		/// <summary>Runs a builder with Awake held back, fills placeholders, then wakes what it built.</summary>
		internal static List<Component> Build(Action builder, bool asAsset, bool placeholders = true)
		{
			List<Component> outer = built;
			bool outerAsset = buildingAsset;
			built = new List<Component>();
			building++;
			buildingAsset = asAsset;
			List<Component> mine;
			try
			{
				builder();
				if (placeholders) FillPlaceholders(built.ToList(), built, 0);
			}
			finally
			{
				mine = built;
				building--;
				buildingAsset = outerAsset;
				built = outer;
			}
			if (!asAsset) WakeAll(mine);
			return mine;
		}

		static void WakeAll(List<Component> list)
		{
			foreach (MonoBehaviour mb in list.OfType<MonoBehaviour>().ToList())
				if (mb && mb.gameObject.activeInHierarchy) Awake(mb);
		}

		/// <summary>A prefab of the table, built once as an asset that never runs.</summary>
		internal static GameObject Prefab(string name)
		{
			if (prefabs.TryGetValue(name, out GameObject p) && p) return p;
			if (!prefabBuilders.TryGetValue(name, out Func<GameObject> builder)) return null;
			GameObject made = null;
			Build(() => { made = builder(); }, true);
			prefabs[name] = made;
			return made;
		}

		// ---- placeholders for inspector references ----

		static readonly Assembly stubsAssembly = typeof(Engine).Assembly;

		static IEnumerable<FieldInfo> InspectorFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
		}

		/// <summary>
		/// Fills any still-empty serialized reference of the freshly built scripts with a component
		/// of the same batch or with a new child object named after the field, while in Unity an
		/// inspector reference left unassigned stays null; the empty arrays, lists and strings
		/// match what Unity's serializer gives.
		/// </summary>
		static void FillPlaceholders(List<Component> set, List<Component> all, int depth)
		{
			if (depth > 2) return;
			foreach (Component c in set)
			{
				Type ct = c.GetType();
				if (!(c is MonoBehaviour) || ct.Namespace == "UnityEngine") continue;
				foreach (FieldInfo f in InspectorFields(ct))
				{
					object value = f.GetValue(c);
					if (value is Object o ? (bool)o : value != null) continue;
					Type ft = f.FieldType;
					// A prefab holds no scene's camera: the script finds one (Camera.main) when it runs.
					if (ft == typeof(Camera) && buildingAsset) continue;
					object made = null;
					if (ft == typeof(GameObject) || ft == typeof(Transform) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract
						&& ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour)))
					{
						if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform) && ft.Assembly != stubsAssembly)
							made = all.FirstOrDefault(x => ft.IsInstanceOfType(x) && x);
						if (made == null)
						{
							int count = all.Count;
							var child = new GameObject(f.Name);
							child.transform.SetParent(c.transform, false);
							if (ft == typeof(GameObject)) made = child;
							else if (ft == typeof(Transform)) made = child.transform;
							else made = child.AddComponent(ft);
							FillPlaceholders(all.Skip(count).ToList(), all, depth + 1);
						}
					}
					else if (ft.IsArray) made = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) made = Activator.CreateInstance(ft);
					else if (ft == typeof(string)) made = "";
					else if (ft == typeof(AudioClip) || ft == typeof(Texture2D) || ft == typeof(Texture) || ft == typeof(Material))
					{
						made = Activator.CreateInstance(ft);
						((Object)made).name = f.Name;
					}
					if (made != null) f.SetValue(c, made);
				}
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original is GameObject go) return CloneObject(go, position, rotation);
			if (original is Component comp)
			{
				GameObject copy = CloneObject(comp.gameObject, position, rotation, comp, out Component mapped);
				return mapped;
			}
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			// Copies every instance field, private and non-serialized ones included, while Unity's
			// Instantiate copies serialized state only.
			foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(clone, f.GetValue(original));
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneObject(GameObject go, Vector3? position, Quaternion? rotation)
		{
			return CloneObject(go, position, rotation, null, out _);
		}

		static GameObject CloneObject(GameObject go, Vector3? position, Quaternion? rotation, Component wanted, out Component mapped)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = null;
			Build(() =>
			{
				root = CopyTree(go, null, map);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}, false, false);
			mapped = wanted != null && map.TryGetValue(wanted, out Object m) ? (Component)m : null;
			return root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.tag = src.tag;
			dst.layer = src.layer;
			if (!src.activeSelf) dst.SetActive(false);
			dst.transform.SetParent(parent, false);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			var pairs = new List<KeyValuePair<Component, Component>>();
			foreach (Component c in src.components.Skip(1))
			{
				Component copy = dst.AddComponentInternal(c.GetType());
				built.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children.ToList()) CopyTree(child.gameObject, dst.transform, map);
			if (parent == null)
			{
				foreach (var kv in map.Where(k => k.Key is Component && !(k.Key is Transform)).ToList())
					CopyFields((Component)kv.Key, (Component)kv.Value, map);
			}
			return dst;
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags)) yield return f;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			foreach (FieldInfo f in AllFields(src.GetType()))
			{
				if (f.IsInitOnly && f.FieldType.IsGenericType) continue;
				// All fields are copied, including non-serialized ones that Unity would leave at
				// their defaults, and a field holding a plain class instance ends up shared
				// between original and copy, while Unity gives the clone its own copy of a
				// serializable class.
				f.SetValue(dst, Remap(f.GetValue(src), map));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array arr)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
