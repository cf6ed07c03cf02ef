using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Game-wide helpers: text formatting, NGUI panel fades, child lookups, waiting coroutines, and
/// extension methods that read an item's cost, currency and icons (see ToolHelper).
/// </summary>
public static class GameUtil
{
	/// <summary>
	/// Tint for UI that can't be used right now.
	/// </summary>
	public static Color ColorDisabled = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Runs the coroutines of surrogateMono.
	/// </summary>
	public class SurrogateMono : MonoBehaviour
	{
	}

	static SurrogateMono _surrogateMono;

	/// <summary>
	/// A behaviour that is always there to run coroutines that must outlive their caller (e.g. of
	/// a menu that may be deactivated): made on first use, kept across scene loads.
	/// </summary>
	public static MonoBehaviour surrogateMono
	{
		get
		{
			if (_surrogateMono == null)
			{
				GameObject obj = new GameObject("GameUtil.surrogateMono");
				UnityEngine.Object.DontDestroyOnLoad(obj);
				_surrogateMono = obj.AddComponent<SurrogateMono>();
			}
			return _surrogateMono;
		}
	}

	#region Text

	public static string CombineStrings(string separator, params string[] parts)
	{
		return string.Join(separator, parts);
	}

	/// <summary>
	/// Joins words as a sentence: "a", "a and b", "a, b and c".
	/// </summary>
	public static string CreateSentence(List<string> words)
	{
		if (words.Count <= 1)
		{
			return words.Count == 1 ? words[0] : string.Empty;
		}
		return string.Join(", ", words.Take(words.Count - 1).ToArray()) + " and " + words[words.Count - 1];
	}

	/// <summary>
	/// English plural of a name: "Berry" gives "Berries", "Box" "Boxes", "Hat" "Hats".
	/// </summary>
	public static string Pluralize(string word)
	{
		if (string.IsNullOrEmpty(word))
		{
			return word;
		}
		string lower = word.ToLowerInvariant();
		if (lower.EndsWith("y") && lower.Length > 1 && "aeiou".IndexOf(lower[lower.Length - 2]) < 0)
		{
			return word.Substring(0, word.Length - 1) + "ies";
		}
		if (lower.EndsWith("s") || lower.EndsWith("x") || lower.EndsWith("z") || lower.EndsWith("ch") || lower.EndsWith("sh"))
		{
			return word + "es";
		}
		return word + "s";
	}

	/// <summary>
	/// A duration in its two largest units: "2d 5h", "3h 20m", "4m 10s", "45s". Negative
	/// durations show as "0s".
	/// </summary>
	public static string FormatTimeSpan(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		if (span.TotalDays >= 1)
		{
			return string.Format("{0}d {1}h", (int)span.TotalDays, span.Hours);
		}
		if (span.TotalHours >= 1)
		{
			return string.Format("{0}h {1}m", span.Hours, span.Minutes);
		}
		if (span.TotalMinutes >= 1)
		{
			return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
		}
		return string.Format("{0}s", span.Seconds);
	}

	/// <summary>
	/// The same for a number of minutes, as the game data gives durations.
	/// </summary>
	public static string FormatTimeSpan(float minutes)
	{
		return FormatTimeSpan(TimeSpanFromMinutes(minutes));
	}

	public static TimeSpan TimeSpanFromMinutes(float minutes)
	{
		return TimeSpan.FromMinutes(minutes);
	}

	public static bool IsDateWithinRange(DateTime date, DateTime start, DateTime end)
	{
		return date >= start && date <= end;
	}

	/// <summary>
	/// Sets the text of the label or text mesh on target. With maxLineLength, the text is broken
	/// into lines of at most that many characters at spaces.
	/// </summary>
	public static void SetText(GameObject target, string text, int maxLineLength = 0)
	{
		if (maxLineLength > 0)
		{
			StringBuilder wrapped = new StringBuilder();
			int lineLength = 0;
			foreach (string word in text.Split(' '))
			{
				if (lineLength > 0 && lineLength + 1 + word.Length > maxLineLength)
				{
					wrapped.Append('\n');
					lineLength = 0;
				}
				else if (lineLength > 0)
				{
					wrapped.Append(' ');
					lineLength++;
				}
				wrapped.Append(word);
				lineLength += word.Length;
			}
			text = wrapped.ToString();
		}
		target.transform.SetText(text);
	}

	#endregion

	#region Math

	/// <summary>
	/// Smooth start and stop for a 0..1 lerp.
	/// </summary>
	public static float easeInOut(float t)
	{
		t = Mathf.Clamp01(t);
		return t * t * (3f - 2f * t);
	}

	#endregion

	#region Objects

	/// <summary>
	/// The first object with this name below root, searched depth first; null when there is none.
	/// </summary>
	public static GameObject FindChild(GameObject root, string name)
	{
		Transform found = root.transform.FindRecursive(name);
		return found != null ? found.gameObject : null;
	}

	public static Transform FindChild(Transform root, string name)
	{
		return root.FindRecursive(name);
	}

	/// <summary>
	/// The direct children by name; of two with the same name the first is kept.
	/// </summary>
	public static Dictionary<string, Transform> DictionaryOfChildren(this Transform parent)
	{
		Dictionary<string, Transform> children = new Dictionary<string, Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (!children.ContainsKey(child.name))
			{
				children.Add(child.name, child);
			}
		}
		return children;
	}

	public static void SetChildrenActive(this Transform parent, bool active)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			parent.GetChild(i).gameObject.SetActive(active);
		}
	}

	public static void SetColorUIRecursive(Transform root, Color color)
	{
		root.SetColorUIRecursive(color);
	}

	#endregion

	#region Fades

	/// <summary>
	/// Fades the UIPanel of target in (alpha 1) or out (alpha 0) over duration seconds.
	/// </summary>
	public static void FadePanel(Component target, bool fadeIn, float duration)
	{
		UIPanel panel = target.GetComponent<UIPanel>();
		if (panel != null)
		{
			surrogateMono.StartCoroutine(FadePanelCR(panel, fadeIn ? 1f : 0f, duration));
		}
	}

	/// <summary>
	/// Fades every UIPanel on and below root, inactive ones too, in or out over duration
	/// seconds (0 sets them at once).
	/// </summary>
	public static void FadePanelsRecursive(this Component root, bool fadeIn, float duration = 0f)
	{
		foreach (UIPanel panel in root.GetComponentsInChildren<UIPanel>(true))
		{
			surrogateMono.StartCoroutine(FadePanelCR(panel, fadeIn ? 1f : 0f, duration));
		}
	}

	public static void FadePanelsRecursive(this GameObject root, bool fadeIn, float duration = 0f)
	{
		root.transform.FadePanelsRecursive(fadeIn, duration);
	}

	static IEnumerator FadePanelCR(UIPanel panel, float targetAlpha, float duration)
	{
		float startAlpha = panel.alpha;
		float timer = 0f;
		while ((timer += Time.deltaTime) < duration)
		{
			if (panel == null)
			{
				yield break;
			}
			panel.alpha = Mathf.Lerp(startAlpha, targetAlpha, timer / duration);
			yield return null;
		}
		if (panel != null)
		{
			panel.alpha = targetAlpha;
		}
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// Waits for a running coroutine to finish, then calls the action.
	/// </summary>
	public static IEnumerator OnWaitForRoutine(Coroutine routine, Action then)
	{
		yield return routine;
		then();
	}

	/// <summary>
	/// Calls update every frame for as long as it returns true.
	/// </summary>
	public static IEnumerator RunUpdate(Func<bool> update)
	{
		while (update())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits until obj has been active in the hierarchy (or not, by state) for duration seconds
	/// running.
	/// </summary>
	public static IEnumerator WaitForGameObjectActiveInHierarchy(GameObject obj, bool state, float duration)
	{
		return WaitForState(() => obj.activeInHierarchy == state, duration);
	}

	public static IEnumerator WaitForGameObjectActiveSelf(GameObject obj, bool state, float duration)
	{
		return WaitForState(() => obj.activeSelf == state, duration);
	}

	static IEnumerator WaitForState(Func<bool> isInState, float duration)
	{
		float since = -1f;
		while (true)
		{
			if (!isInState())
			{
				since = -1f;
			}
			else
			{
				if (since < 0f)
				{
					since = Time.time;
				}
				if (Time.time - since >= duration)
				{
					yield break;
				}
			}
			yield return null;
		}
	}

	#endregion

	#region Item data

	public static MainControlScript.CurrencyTypes GetCurrencyType(this ViewableItem item)
	{
		return ToolHelper.GetCurrencyType(item);
	}

	public static int GetItemCost(this ViewableItem item, int amount = 1)
	{
		return ToolHelper.GetItemCost(item, amount);
	}

	public static string GetIconPath(this ViewableItem item)
	{
		return ToolHelper.GetIconPath(item);
	}

	/// <summary>
	/// The icon of a currency: its name, or with includePath its Resources path.
	/// </summary>
	public static string GetIconPath(this MainControlScript.CurrencyTypes currencyType, bool includePath)
	{
		return ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, includePath);
	}

	public static string GetIconPathWithName(this ViewableItem item)
	{
		return ToolHelper.GetIconPathWithName(item);
	}

	public static string GetIconPathWithName(this SerializableSortedStrings data)
	{
		return ToolHelper.GetIconPathWithName(data);
	}

	public static bool SetRarityIcon(this Transform ui, ViewableItem item)
	{
		return ToolHelper.SetRarityIcon(ui, item);
	}

	public static bool SetRarityIcon(this Transform ui, SerializableSortedStrings data)
	{
		return ToolHelper.SetRarityIcon(ui, data);
	}

	/// <summary>
	/// A currency type as the data writes it ("HardCurrency", "Soft Cur", "Exp"...).
	/// </summary>
	public static MainControlScript.CurrencyTypes ToEnumCurrencyType(this string type)
	{
		return ToolHelper.GetCurrencyType(type);
	}

	/// <summary>
	/// The keys of a table, in its sorted order.
	/// </summary>
	public static IEnumerable<string> Keys(this SerializableSortedStrings table)
	{
		return table.Items.Select(entry => entry.Key);
	}

	#endregion
}
