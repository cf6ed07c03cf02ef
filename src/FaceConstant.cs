using UnityEngine;

/// <summary>
/// Keeps this object's rotation fixed at the given euler angles.
/// </summary>

public class FaceConstant : MonoBehaviour
{
	public Vector3 eulerAngles;
	
	Transform mTrans;
	
	void Awake ()
	{
		mTrans = transform;
	}
	
	void Update ()
	{
		// Set every frame so parent rotation never changes the angles.
		mTrans.eulerAngles = eulerAngles;
	}
}
