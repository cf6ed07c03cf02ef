using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Extension methods on Unity objects and on the strings of the game data (also known as
/// OBMELIA_Class_Extenders). Numbers in data strings are read with the invariant culture; text
/// that is not a number reads as 0.
/// </summary>
public static class GPC_Class_Extenders
{
	static readonly char[] RangeSeparators = { ',', '-', '~', ':' };

	#region Unity objects

	/// <summary>
	/// The first descendant with this name, searching each child and then its children, depth
	/// first; inactive objects are searched too. Null when there is none.
	/// </summary>
	public static Transform FindRecursive(this Component root, string name)
	{
		Transform parent = root.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindRecursive(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindRecursive(this GameObject root, string name)
	{
		return root.transform.FindRecursive(name);
	}

	/// <summary>
	/// Destroys the object at the end of the frame, as Object.Destroy.
	/// </summary>
	public static void Destroy(this UnityEngine.Object obj)
	{
		UnityEngine.Object.Destroy(obj);
	}

	/// <summary>
	/// Destroys every child of parent (at the end of the frame).
	/// </summary>
	public static void DestroyChildren(this Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Shows or hides every renderer of obj and of the prefabs spawned below it (see SpawnPrefab).
	/// </summary>
	public static void SetChildrenRenderersEnabled(this GameObject obj, bool enabled)
	{
		SpawnPrefab.SetChildrenRenderersEnabled(obj, enabled);
	}

	/// <summary>
	/// As Transform.FindChild: the child at this name or path ("a/b"), or null.
	/// </summary>
	public static Transform FindChild(this GameObject root, string name)
	{
		return root.transform.FindChild(name);
	}

	public static void SetActive(this Component component, bool active = true)
	{
		component.gameObject.SetActive(active);
	}

	/// <summary>
	/// Calls the action once after delay seconds of game time (a delay of 0 waits for the next
	/// frame). On a MonoBehaviour the call runs as its coroutine, so it is dropped if that
	/// behaviour is destroyed or its object deactivated first; on other components it runs on
	/// GameUtil.surrogateMono and is dropped if the component is destroyed.
	/// </summary>
	public static Coroutine InvokeGPC(this Component owner, float delay, Action action)
	{
		MonoBehaviour runner = owner as MonoBehaviour;
		if (runner == null)
		{
			runner = GameUtil.surrogateMono;
		}
		return runner.StartCoroutine(InvokeCR(owner, delay, action));
	}

	static IEnumerator InvokeCR(Component owner, float delay, Action action)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		else
			yield return null;
		if (owner)
		{
			action();
		}
	}

	/// <summary>
	/// After delay seconds, calls the action every frame for duration seconds of game time, the
	/// last call on the frame the duration is reached. Used for animations that advance by
	/// Time.deltaTime.
	/// </summary>
	public static Coroutine InvokeRepeatingGPC(this MonoBehaviour owner, float delay, float duration, Action action)
	{
		return owner.StartCoroutine(InvokeRepeatingCR(delay, duration, action));
	}

	static IEnumerator InvokeRepeatingCR(float delay, float duration, Action action)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		float endTime = Time.time + duration;
		while (true)
		{
			action();
			if (Time.time >= endTime)
			{
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Sets the color of every NGUI widget and tk2d sprite on and below this object; inactive ones
	/// too when includeInactive is set.
	/// </summary>
	public static void SetColorUIRecursive(this Component root, Color color, bool includeInactive = false)
	{
		foreach (UIWidget widget in root.GetComponentsInChildren<UIWidget>(includeInactive))
		{
			widget.color = color;
		}
		foreach (tk2dBaseSprite sprite in root.GetComponentsInChildren<tk2dBaseSprite>(includeInactive))
		{
			sprite.color = color;
		}
	}

	public static UILabel label(this Component component)
	{
		return component.GetComponent<UILabel>();
	}

	public static UISprite sprite(this Component component)
	{
		return component.GetComponent<UISprite>();
	}

	/// <summary>
	/// Makes this object a child of parent, placed at the parent's origin with no local rotation
	/// (the local scale is kept). With setToParentLayerRecursive it and all its children take the
	/// parent's layer.
	/// </summary>
	public static void ParentTo(this Component child, Component parent, bool setToParentLayerRecursive = false)
	{
		child.gameObject.ParentTo(parent, setToParentLayerRecursive);
	}

	public static void ParentTo(this GameObject child, Component parent, bool setToParentLayerRecursive = false)
	{
		Transform t = child.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		if (setToParentLayerRecursive)
		{
			int layer = parent.gameObject.layer;
			foreach (Transform part in t.GetComponentsInChildren<Transform>(true))
			{
				part.gameObject.layer = layer;
			}
		}
	}

	#endregion

	#region Strings and numbers

	public static int Int(this string value)
	{
		int result;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return (int)value.Float();
	}

	public static float Float(this string value)
	{
		float result;
		return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
	}

	/// <summary>
	/// "true", "yes" and "1" in any case read as true; anything else as false.
	/// </summary>
	public static bool Bool(this string value)
	{
		string text = value == null ? string.Empty : value.Trim().ToLowerInvariant();
		return text == "true" || text == "yes" || text == "1";
	}

	/// <summary>
	/// A "min-max" range (also "min,max" or "min~max") as {min, max}; a single number gives
	/// {n, n}.
	/// </summary>
	public static float[] FloatRange(this string range)
	{
		string[] parts = (range ?? string.Empty).Split(RangeSeparators, StringSplitOptions.RemoveEmptyEntries);
		float min = parts.Length > 0 ? parts[0].Float() : 0f;
		float max = parts.Length > 1 ? parts[1].Float() : min;
		return new float[] { min, max };
	}

	public static int[] IntRange(this string range)
	{
		float[] floats = range.FloatRange();
		return new int[] { (int)floats[0], (int)floats[1] };
	}

	public static float RoundToNearestInterval(this float value, float interval)
	{
		return Mathf.Round(value / interval) * interval;
	}

	public static string Frmt(this string format, params object[] args)
	{
		return string.Format(format, args);
	}

	/// <summary>
	/// Appends a token to a separated list: "a,b".AddToken("c") gives "a,b,c"; "".AddToken("c")
	/// gives "c".
	/// </summary>
	public static string AddToken(this string list, string token, string separator = ",")
	{
		return string.IsNullOrEmpty(list) ? token : list + separator + token;
	}

	/// <summary>
	/// A vector as "x,y,z"; Vector reads it back.
	/// </summary>
	public static string Serialize(this Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", v.x, v.y, v.z);
	}

	public static Vector3 Vector(this string text)
	{
		string[] parts = text.Split(',');
		return new Vector3(parts[0].Float(), parts[1].Float(), parts[2].Float());
	}

	/// <summary>
	/// A JSON object as a dictionary: nested objects become dictionaries, arrays lists, numbers
	/// long or double, and null stays null.
	/// </summary>
	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			return (Dictionary<string, object>)FromJson(doc.RootElement);
		}
	}

	static object FromJson(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dict[property.Name] = FromJson(property.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(FromJson(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	#endregion
}
