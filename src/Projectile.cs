using UnityEngine;

/// <summary>
/// A bullet the camera follows in slow motion.
/// </summary>
public class Projectile : MonoBehaviour
{
	/// <summary>Seconds from the muzzle to the target.</summary>
	public float bulletTravelTime = 1f;
}
