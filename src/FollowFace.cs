/*
 * While doFace is true, resets the object's forward direction to facingForward every frame,
 * overriding any rotation from parents or other scripts.
 */
using UnityEngine;

public class FollowFace : MonoBehaviour {
	
	public bool doFace=false;
	public Vector3 facingForward = Vector3.forward;

	void Start () {
	}
	
	void Update () {
		if (doFace){
			transform.forward = facingForward;	
		}
	}
}
