using UnityEngine;

/// <summary>
/// Mark a game object parent of this script with this script to make it a Singleton that persists across scenes
/// </summary>
public class SingletonScript : MonoBehaviour {
	private static SingletonScript singleton;
	
	/// <summary>
	/// The first instance wins; any later copy, such as one made when its scene loads again,
	/// destroys its whole game object.
	/// </summary>
	void Awake() {
			if ( singleton != null && singleton != this ) {
				Destroy( gameObject );
				return;
			}			
			DontDestroyOnLoad( gameObject );
			singleton = this;
	}
}
