/*
 * Turns its object 3 degrees around its own Y axis on every physics step.
 */
using UnityEngine;

public class SpinLoadingScreenObject : MonoBehaviour {

	void FixedUpdate () {
		transform.Rotate(0, 3, 0, Space.Self);
	}
}
