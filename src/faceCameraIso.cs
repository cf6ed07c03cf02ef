/*
 * Keeps an object turned flat toward the main camera, or along a fixed flat direction when there
 * is no camera to follow. Start sets the direction and aims once, Update re-aims each frame only
 * when constantUpdate is on, and in the editor OnDrawGizmos keeps faceAt, faceRight and faceUp
 * mutually exclusive.
 */
using UnityEngine;

public class faceCameraIso : MonoBehaviour
{
	public bool faceMainCamera;
	
	public Vector3 faceVector;
	
	public bool constantUpdate;
	
	public bool faceRight;
	
	public bool faceUp;
	
	bool oldFaceRight = false;

	bool oldFaceUp = false;

	public bool faceBackwards = false;
	
	public bool faceAt = true;
	
	bool oldFaceAt = true;
	
	public bool doRotateFix;
	
	public Vector3 rotXYZ = Vector3.zero;
	
	private void Start ()
	{
		// This replaces any inspector value; after normalizing it is about (-0.707, 0, -0.707).
		faceVector = new Vector3(-1, 0, -1);
		faceVector.Normalize();
		PointMeNow();
	}
	
	private void Update()
	{
		if(constantUpdate)
		{
			PointMeNow();
		}
	}
	
	public void PointMeNow()
	{
		if(faceMainCamera && Camera.main != null)
		{
			faceVector = Camera.main.transform.position - transform.position;
			// Dropping the height keeps the turn about the vertical axis only, so the object stays
			// upright.
			faceVector.y = 0;
			faceVector.Normalize();
			
			if(faceBackwards)
			{
				faceVector = -faceVector;
			}
			
			// faceRight takes precedence over faceUp, and forward is used when neither is set.
			if(faceRight)
			{
				transform.right = faceVector;
			}
			else if(faceUp)
			{
				transform.up = faceVector;
			}
			else
			{
				transform.forward = faceVector;
			}
			
			if(doRotateFix)
			{
				transform.Rotate(rotXYZ, Space.Self);
			}
			
			return;
		}
		// Reached without a camera or with faceMainCamera off, reusing faceVector from Start or
		// from the last camera pass.
		transform.forward = faceVector;
	}
	
	private void OnDrawGizmos()
	{
		// The old fields hold last pass's values, so a mismatch means that box was just toggled;
		// unchecking the active box sets it back on.
		if(oldFaceAt != faceAt)
		{
			if(faceAt)
			{
				faceRight = false;
				faceUp = false;
				oldFaceRight = false;
				oldFaceUp = false;
			}
			else{faceAt = true;}
			oldFaceAt = faceAt;
			PointMeNow();
		}
		else if(oldFaceRight != faceRight)
		{
			if(faceRight)
			{
				faceAt = false;
				faceUp = false;
				oldFaceAt = false;
				oldFaceUp = false;
			}
			else{faceRight = true;}
			oldFaceRight = faceRight;
			PointMeNow();
		}
		else if(oldFaceUp != faceUp)
		{
			if(faceUp)
			{
				faceRight = false;
				faceAt = false;
				oldFaceRight = false;
				oldFaceAt = false;
			}
			else{faceUp = true;}
			oldFaceUp = faceUp;
			PointMeNow();
		}
		else
		{
			oldFaceAt = faceAt;
			oldFaceRight = faceRight;
			oldFaceUp = faceUp;
		}
	}
}
