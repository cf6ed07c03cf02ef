/*
 * Keeps a string key/value table in memory and stores it as one encrypted, compressed text file
 * under the app's persistent data folder. A constructor either reads that file or takes text that
 * is already encrypted, decrypts it with SimpleAES, splits it into "k == v" entries joined by " :=
 * ", and fills hashTable. Callers read and change values through the Get, Set and Delete methods,
 * then call Save to write the table back. The last encrypted text that was read or written is
 * cached, so GetSavedData can return it without saving again.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Linq;
using System.Runtime.Serialization.Json;
using GameTool.Utils;

public class SAVE
{
	/// <summary>
	/// Shared by every instance: each save lives at directory + name + ".txt", and Save creates
	/// this folder when it is absent.
	/// </summary>
	public static readonly string directory = Application.persistentDataPath + "/Saves/";

	public string fileName = null;
	public string filePath = null;
	/// <summary>
	/// Holds the last encrypted text that was loaded or written. A Save that returns early leaves
	/// it unchanged.
	/// </summary>
	private string encryptedCompressedData = null;

	public const string PARAMETERS_SEPERATOR = ":="; //delimits each entry
	public const string KEY_VALUE_SEPERATOR = "=="; //delimits key and value in each entry (k==v)

	/// <summary>
	/// Keys and values are written with ToString, so anything stored here comes back as a string
	/// after a reload.
	/// </summary>
	public Hashtable hashTable = new Hashtable();

	/// <summary>
	/// Does nothing when the file is missing, which leaves the table empty.
	/// </summary>
	private void OpenSaveData()
	{
		if (File.Exists(filePath) == false) return;
		
		StreamReader reader = new StreamReader(filePath);
		string encryptedCompressed = reader.ReadToEnd();
		string savedBinaryCompressed_decrypted = string.Empty;
		reader.Close();

		if (!string.IsNullOrEmpty(encryptedCompressed))
		{
			SimpleAES _saveWrapper = new SimpleAES();
			try
			{                
				savedBinaryCompressed_decrypted = _saveWrapper.DecryptDecompress(encryptedCompressed);
			}
			catch (Exception)
			{
                // If decryption throws, the table stays empty. When no menu exists or the menu
                // owns the scene, Client data may also be cleared and its identifiers reset; with
                // a login, this happens only when the stored user name differs from the current
                // one.
                if ((RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene) || RG_AsyncMenu.Instance == null)
                {
                    if (RG_AsyncMultiplayer.IsLoginCreated)
                    {
                        if (!string.IsNullOrEmpty(Client.GetString("RG_UserName", string.Empty)) && Client.GetString("RG_UserName", RG_AsyncMultiplayer.UserName) != RG_AsyncMultiplayer.UserName)
                        {
							Debug.LogError("RG_AsyncMultiplayer User name Mismatched!!");
							RG_AsyncMenu.IsGameReloaded = false;
							Client.DeleteAll();
                            Client.SetString("deviceUniqueIdentifier", string.Empty);
                            Client.SetString("RGDeviceUniqueIdentifier", string.Empty);
                            Client.SetString("RGVersion", RGPlugins.Utilities.DeviceInfoManager.GetBuildVersion());
                            Client.SetString("RG_UserName", RG_AsyncMultiplayer.UserName + "_cheat");
                            Client.Ref.Save();
                        }
                    }
                    else
                    {
                        Client.DeleteAll();
                        Client.SetString("deviceUniqueIdentifier", string.Empty);
                        Client.SetString("RGDeviceUniqueIdentifier", string.Empty);
                        Client.SetString("RGVersion", RGPlugins.Utilities.DeviceInfoManager.GetBuildVersion());
                        Client.Ref.Save();
                    }
                }
            }
			encryptedCompressedData = string.Empty + encryptedCompressed;

			// The split uses the separators with spaces around them, as Save writes them, so
			// escaped separators survive it. Example: "a == 1 := b == x\==y" gives the rows "a ==
			// 1" and "b == x\==y", and then b maps to "x==y".
			string[] rows = savedBinaryCompressed_decrypted.Split(new string[]{" := "}, System.StringSplitOptions.None);
			foreach (string row in rows)
			{
                string[] parameters = row.Split(new string[]{" == "}, System.StringSplitOptions.None);
                if (parameters.Length >= 2)
                {
                    // Hashtable.Add throws if a key appears twice.
                    hashTable.Add(DeEscapeNonSeperators(parameters[0]), DeEscapeNonSeperators(parameters[1]));
                }
                else
                {
                    Debug.LogError("Invalid parameter in SAVE file: " + row);
                }
			}
			Debug.Log(string.Format("Loaded save from:\n{0}\n\n{1}\n\n{2}\n", filePath, savedBinaryCompressed_decrypted, encryptedCompressed));
		}
	}

	/// <summary>
	/// Parses text supplied by the caller in the same way as OpenSaveData, but a decryption
	/// exception here is not caught.
	/// </summary>
	public void OpenSaveData_RG(string encryptedCompressed)
	{
		if (!string.IsNullOrEmpty(encryptedCompressed))
		{
			SimpleAES _saveWrapper = new SimpleAES();
			string savedBinaryCompressed_decrypted = _saveWrapper.DecryptDecompress(encryptedCompressed);
			encryptedCompressedData = string.Empty + encryptedCompressed;

			string[] rows = savedBinaryCompressed_decrypted.Split(new string[] { " := " }, System.StringSplitOptions.None);
			foreach (string row in rows)
			{
				string[] parameters = row.Split(new string[] { " == " }, System.StringSplitOptions.None);
				if (parameters.Length >= 2)
				{
					hashTable.Add(DeEscapeNonSeperators(parameters[0]), DeEscapeNonSeperators(parameters[1]));
				}
				else
				{
					Debug.LogError("Invalid parameter in SAVE file: " + row);
				}
			}
			Debug.Log(string.Format("Loaded save from:\n{0}\n\n{1}\n\n{2}\n", filePath, savedBinaryCompressed_decrypted, encryptedCompressed));
		}
	}

	public SAVE(string FileName)
	{
		fileName = FileName;
		filePath = directory + fileName + ".txt";
		
		OpenSaveData();
	}


	/// <summary>
	/// Builds the table from encrypted text without reading the disk. Null or empty text leaves the
	/// table empty and nothing cached.
	/// </summary>
	public SAVE(string FileName, string encryptedCompressed)
	{
		fileName = FileName;
		filePath = directory + fileName + ".txt";

		if (!string.IsNullOrEmpty(encryptedCompressed))
		{
			OpenSaveData_RG(encryptedCompressed);
		}
	}


	/// <summary>
	/// If Save returned early, this returns the earlier cached text, which may be null.
	/// </summary>
	public string SaveAndGetData()
	{
		Save();
		return encryptedCompressedData;
	}

    /// <summary>
    /// Saves only when nothing is cached yet, so edits made after a save show up only after the
    /// next Save.
    /// </summary>
    public string GetSavedData()
    {
        if (!string.IsNullOrEmpty(encryptedCompressedData))
        {
            return encryptedCompressedData;
        }

        return SaveAndGetData();
    }

    public bool HasKey(string key)
	{
		return hashTable.ContainsKey(key);
	}

	public void SetString(string key, string value)
	{
		// Null is stored as empty, so Save never meets a null value here.
		if (value == null) value = string.Empty;

		if (HasKey(key) == false) hashTable.Add(key, value);
		else hashTable[key] = value;
	}

	public string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public string GetString(string key, string defaultValue)
	{
		// Reading a missing key stores the default, so HasKey then returns true and the next Save
		// writes it.
		if (HasKey(key) == false) hashTable.Add(key, defaultValue);

		return hashTable[key].ToString();
	}

	public void DeleteKey(string key)
	{
		hashTable.Remove(key);
	}

	public void DeleteAll()
	{
		hashTable.Clear();
	}

	public void Save()
	{
        // Skipped during a reload or while another scene is active; nothing is written and the
        // cache is kept.
        if (RG_AsyncMenu.IsInReload || (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene))
            return;
		
		StringBuilder saveString = new StringBuilder();
		//Create and save the new save file
		IDictionaryEnumerator enumerator = hashTable.GetEnumerator();
		while (enumerator.MoveNext())
		{
			// A separator goes before every entry after the first. Hashtable order is not fixed,
			// so the order of entries can differ between saves.
			if (saveString.Length > 0)
			{
				saveString.Append(" ");
				saveString.Append(PARAMETERS_SEPERATOR);
				saveString.Append(" ");
			}
			if (enumerator.Key != null && enumerator.Value != null)
			{
				string key = enumerator.Key.ToString();
				string val = enumerator.Value.ToString();

				saveString.Append(EscapeNonSeperators(key));
				saveString.Append(" ");
				saveString.Append(KEY_VALUE_SEPERATOR);
				saveString.Append(" ");
				saveString.Append(EscapeNonSeperators(val));				
			}
			else
			{
				Debug.LogError("SAVE null reference exception, key: " + ((enumerator.Key != null) ? enumerator.Key : "null") + ", value: " + ((enumerator.Value != null) ? enumerator.Value : "null")); 
			}
		}
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
		
		StreamWriter fileWriter_encoded = null;
		fileWriter_encoded = File.CreateText(filePath);
		if( fileWriter_encoded == null )
		{
			Debug.LogError("fileWriter_encoded null");
			return;
		}

		SimpleAES _saveWrapper = new SimpleAES();
		string saveString_text = saveString.ToString();
		// The whole table is encrypted as one string and then cached, so GetSavedData matches the
		// file.
		string saveString_encoded = _saveWrapper.CompressEncrypt(saveString_text);
		fileWriter_encoded.Write(saveString_encoded); 
		fileWriter_encoded.Close ();
		Debug.Log(string.Format(Time.realtimeSinceStartup + "\tSave file to: {0}", filePath)); 
		encryptedCompressedData = string.Empty + saveString_encoded;
	}

    /// <summary>
    /// Puts a backslash in front of each separator, for example "a:=b" becomes "a\:=b".
    /// DeEscapeNonSeperators undoes this after splitting.
    /// </summary>
    private static string EscapeNonSeperators(string inputToEscape)
    {
        inputToEscape = inputToEscape.Replace(KEY_VALUE_SEPERATOR, "\\==");
        inputToEscape = inputToEscape.Replace(PARAMETERS_SEPERATOR, "\\:=");
        return inputToEscape;
    }

    private static string DeEscapeNonSeperators(string inputToDeEscape)
    {
        inputToDeEscape = inputToDeEscape.Replace("\\==", KEY_VALUE_SEPERATOR);
        inputToDeEscape = inputToDeEscape.Replace("\\:=", PARAMETERS_SEPERATOR);
        return inputToDeEscape;
    }
}
