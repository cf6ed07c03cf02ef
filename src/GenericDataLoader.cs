using UnityEngine;

/// <summary>
/// Where game data files are kept on disk, one folder per platform below it.
/// </summary>
public class GenericDataLoader
{
	public static string dataDirectory = Application.persistentDataPath + "/Data/";
}
