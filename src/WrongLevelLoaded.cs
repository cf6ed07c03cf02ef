/*
 * Removes this component from its object as soon as it wakes.
 */
using UnityEngine;

public class WrongLevelLoaded : MonoBehaviour
{
	
	public void Awake()
	{
		Destroy(this);
	}
}
