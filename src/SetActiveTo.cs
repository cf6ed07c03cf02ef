/*
 * Holds a GameObject reference; its enable and disable handlers do nothing.
 */
using UnityEngine;

public class SetActiveTo : MonoBehaviour {
    public GameObject _Object;

	void OnEnable () {
	
	}
    void OnDisable()
    {

    }
}
