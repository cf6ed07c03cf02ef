using UnityEngine;

/// <summary>
/// Marks a part of an animal's body a shot can hit.
/// </summary>
public class AnimalHitLocations : MonoBehaviour
{
}
