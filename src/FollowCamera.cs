/*
 * On Start, places the object at the main camera's position plus offset and parents it to the
 * camera, so it keeps that relative placement as the camera moves; without a main camera nothing
 * happens.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
	
	public Vector3 offset;
	
	void Start () {
	 
	 if (Camera.main!=null){
		
		GameObject cam_parent = Camera.main.gameObject;
		
		if(cam_parent!=null){
			
			Vector3 targ_pos = cam_parent.transform.position+offset;
			
			transform.position = targ_pos;
			
			transform.parent = cam_parent.transform;
			
		}
	 }
	
	
	}
}
