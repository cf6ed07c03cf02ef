using System.Collections.Generic;
using System.Text;

/// <summary>
/// A string table saved as plain text. One dictionary is written as "key=value;" pairs closed by
/// '|', so a list is those records one after another; '\', '=', ';' and '|' inside a key or value
/// are escaped with '\'. Example: {a="1", b="x;y"} gives "a=1;b=x\;y;|". A missing key reads as
/// an empty string.
/// </summary>
public class SerializedDictionary : Dictionary<string, string>
{
	const char KeyValueSeparator = '=';
	const char EntrySeparator = ';';
	const char RecordSeparator = '|';
	const char Escape = '\\';

	public new string this[string key]
	{
		get
		{
			string value;
			return TryGetValue(key, out value) ? value : string.Empty;
		}
		set { base[key] = value; }
	}

	public void SerializeToStringBuilder(ref StringBuilder sb)
	{
		foreach (KeyValuePair<string, string> entry in this)
		{
			AppendEscaped(sb, entry.Key);
			sb.Append(KeyValueSeparator);
			AppendEscaped(sb, entry.Value);
			sb.Append(EntrySeparator);
		}
		sb.Append(RecordSeparator);
	}

	public static List<SerializedDictionary> DeserializeList(string data)
	{
		List<SerializedDictionary> result = new List<SerializedDictionary>();
		SerializedDictionary current = new SerializedDictionary();
		StringBuilder token = new StringBuilder();
		string key = null;
		for (int i = 0; i < data.Length; i++)
		{
			char c = data[i];
			if (c == Escape && i + 1 < data.Length)
			{
				token.Append(data[++i]);
			}
			else if (c == KeyValueSeparator && key == null)
			{
				key = token.ToString();
				token.Length = 0;
			}
			else if (c == EntrySeparator)
			{
				current[key] = token.ToString();
				key = null;
				token.Length = 0;
			}
			else if (c == RecordSeparator)
			{
				result.Add(current);
				current = new SerializedDictionary();
			}
			else
			{
				token.Append(c);
			}
		}
		return result;
	}

	static void AppendEscaped(StringBuilder sb, string text)
	{
		if (text == null) return;
		foreach (char c in text)
		{
			if (c == Escape || c == KeyValueSeparator || c == EntrySeparator || c == RecordSeparator)
			{
				sb.Append(Escape);
			}
			sb.Append(c);
		}
	}
}
