/*
 * Keeps the GameObject holding this component alive across scene loads by marking it in Awake.
 */
using UnityEngine;

public class DONTDESTROYONLOAD : MonoBehaviour {
	//
	//
	private void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}
		
}
