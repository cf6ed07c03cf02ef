using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set on a character prefab: the assets it is built from (Assets[0] the model to spawn,
/// Assets[1] an object carrying its skin) and the names of its voice clips under
/// Resources/Audio Files, played in turn when the character is tapped or acts.
/// </summary>
public class AssetResources : MonoBehaviour
{
	public List<Object> Assets = new List<Object>();
	public List<string> AudioFilesOnTap = new List<string>();
	public List<string> AudioFilesOnAction = new List<string>();
}
