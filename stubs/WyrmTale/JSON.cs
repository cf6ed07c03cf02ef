// Stand-in for WyrmTale's JSON object: keeps named values and hands reading and writing the text on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace WyrmTale
{
	/// <summary>
	/// A JSON object: named values (strings, numbers, bools, JSON objects and arrays of them).
	/// </summary>
	public class JSON
	{
		Dictionary<string, object> fields = new Dictionary<string, object>();

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		/// <summary>
		/// The object as JSON text; setting it replaces every value with those read from the text.
		/// </summary>
		public string serialized
		{
			get { return JsonSerializer.Serialize(Plain(this)); }
			set
			{
				using (JsonDocument document = JsonDocument.Parse(value))
					fields = ((JSON)Read(document.RootElement)).fields;
			}
		}

		public string ToString(string key)
		{
			return Convert.ToString(fields[key], CultureInfo.InvariantCulture);
		}

		public bool ToBoolean(string key)
		{
			return Convert.ToBoolean(fields[key], CultureInfo.InvariantCulture);
		}

		public T[] ToArray<T>(string key)
		{
			IList list = (IList)fields[key];
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = (T)list[i];
			return result;
		}

		/// <summary>
		/// The value as dictionaries, lists and plain values, as System.Text.Json writes them.
		/// </summary>
		static object Plain(object value)
		{
			JSON json = value as JSON;
			if (json != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> entry in json.fields)
					dict[entry.Key] = Plain(entry.Value);
				return dict;
			}
			if (value is IEnumerable && !(value is string))
			{
				List<object> list = new List<object>();
				foreach (object entry in (IEnumerable)value)
					list.Add(Plain(entry));
				return list;
			}
			return value;
		}

		static object Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSON json = new JSON();
					foreach (JsonProperty property in element.EnumerateObject())
						json.fields[property.Name] = Read(property.Value);
					return json;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement entry in element.EnumerateArray())
						list.Add(Read(entry));
					return list.ToArray();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
						return whole;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			return null;
		}
	}
}
