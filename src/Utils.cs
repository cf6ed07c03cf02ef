using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Debug helpers.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Logs an object; dictionaries and lists are written out entry by entry, nested ones
	/// indented.
	/// </summary>
	public static void logObject(object obj)
	{
		StringBuilder sb = new StringBuilder();
		Append(sb, obj, 0);
		Debug.Log(sb.ToString());
	}

	static void Append(StringBuilder sb, object obj, int depth)
	{
		if (obj is IDictionary)
		{
			foreach (DictionaryEntry entry in (IDictionary)obj)
			{
				sb.Append('\n').Append(' ', depth * 2).Append(entry.Key).Append(": ");
				Append(sb, entry.Value, depth + 1);
			}
		}
		else if (obj is IEnumerable && !(obj is string))
		{
			foreach (object item in (IEnumerable)obj)
			{
				sb.Append('\n').Append(' ', depth * 2).Append("- ");
				Append(sb, item, depth + 1);
			}
		}
		else
		{
			sb.Append(obj == null ? "null" : obj.ToString());
		}
	}
}
