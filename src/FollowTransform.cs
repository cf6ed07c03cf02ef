/*
 * Places this object in LateUpdate, after targets have moved, at the followed transform plus an
 * offset in world or local space. When both cameras are set, the point is projected to screen
 * space by the 3D camera, shifted by offset2dOnly in pixels, and mapped back through the 2D camera
 * with z set to 0.
 */
using UnityEngine;
using MiniJSON;

using UnityEngine.SocialPlatforms;

public class FollowTransform : MonoBehaviour {
	public Transform toFollow;
	public Camera cam2D;
	public Camera cam3D;
	public Vector3 offset;
	public Vector3 offset2dOnly;
    public Space offsetSpace;
	private Transform cachedTransform;
	
	void Awake()
	{
		cachedTransform = transform;
	}

	void LateUpdate () {
		if(!toFollow)
			return;
		
		Vector3 toPlace = new Vector3();

        if (offsetSpace == Space.World)
        {
            toPlace = toFollow.position + offset;
        }
        else
        {
            toPlace = toFollow.TransformPoint(offset);
        }

		if(cam2D && cam3D)
		{
			//convert sit pos to 2D
			Vector3 tempPos = cam3D.WorldToScreenPoint(toPlace);
			tempPos += offset2dOnly;
			tempPos = cam2D.ScreenToWorldPoint(tempPos);
			tempPos.z = 0;
			cachedTransform.position = tempPos;
		}
		else
			cachedTransform.position = toPlace;
	}
}
