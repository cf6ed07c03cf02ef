using UnityEngine;

/// <summary>
/// A gun of the player's toolbox (hunts outside the mini game).
/// </summary>
public class Weapon : MonoBehaviour
{
}
