using System.Collections;
using System.Globalization;

/// <summary>
/// The game's key/value save store: a sorted string table, read from the SAVE file
/// (Saves/Client.txt under the persistent data path) when first used and written back by Save.
/// Missing keys read as the default given; a bool is kept as "True"/"False".
/// </summary>
public class Client : SerializableSortedStrings
{
	public const string FileName = "Client";

	static Client _ref;
	public static Client Ref
	{
		get
		{
			if (_ref == null)
			{
				new Client();
			}
			return _ref;
		}
	}

	Client()
	{
		// Set before the file is opened: SAVE, on a file it cannot decrypt, already resets the
		// store through Client.
		_ref = this;
		SAVE file = new SAVE(FileName);
		IDictionaryEnumerator entry = file.hashTable.GetEnumerator();
		while (entry.MoveNext())
		{
			AddFastSequential(entry.Key.ToString(), entry.Value.ToString());
		}
		Sort();
	}

	/// <summary>
	/// Writes every entry to the save file now.
	/// </summary>
	public void Save()
	{
		SAVE file = new SAVE(FileName, null);
		foreach (SerializableStringEntry entry in Items)
		{
			file.SetString(entry.Key, entry._baseValue);
		}
		file.Save();
	}

	public static bool HasKey(string key)
	{
		return Ref.Exists(key);
	}

	public static void DeleteKey(string key)
	{
		Ref.Remove(key);
	}

	public static void DeleteAll()
	{
		Ref.Clear();
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return HasKey(key) ? Ref[key] : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Ref[key] = value;
	}

	/// <summary>
	/// A stored value that is not a whole number reads as the default.
	/// </summary>
	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return HasKey(key) && int.TryParse(Ref[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		Ref[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		float value;
		return HasKey(key) && float.TryParse(Ref[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		Ref[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public static bool GetBool(string key, bool defaultValue = false)
	{
		return HasKey(key) ? Ref[key].Bool() : defaultValue;
	}

	public static void SetBool(string key, bool value)
	{
		Ref[key] = value.ToString();
	}

	/// <summary>
	/// Set once the player has been shown the first tap on the looter button.
	/// </summary>
	public static bool GetShowFirstTimeClickOnLooterButton()
	{
		return GetBool("ShowFirstTimeClickOnLooterButton");
	}
}
