using UnityEngine;

/// <summary>
/// A look for a generic character, kept on a prefab under Characters/Variants/: the names of the
/// model parts it shows.
/// </summary>
public class CharDesign : MonoBehaviour
{
	public string[] PartValues;
}
