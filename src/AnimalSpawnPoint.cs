using UnityEngine;

/// <summary>
/// A place animals come from; popup points are holes varmints pop up from.
/// </summary>
public class AnimalSpawnPoint : MonoBehaviour
{
	public bool popupPoint;
	/// <summary>Distance band from the hunter, 0 nearest.</summary>
	public int zone;
	[HideInInspector]
	public bool used;
}
