using UnityEngine;

/// <summary>
/// The camp camera: it keeps looking at its target, and dragging pans it sideways, no further than
/// sideDistanceLimit from where it was when given the target.
/// </summary>
public class CampCamera : MonoBehaviour
{
	public float sideDistanceLimit = 2f;
	/// <summary>Metres panned per pixel dragged.</summary>
	public float panSpeed = 0.01f;

	Transform target;
	float pan;

	public void SetTarget(GameObject newTarget)
	{
		target = newTarget.transform;
		pan = 0f;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		if (INPUT.m != null)
		{
			float newPan = Mathf.Clamp(pan + INPUT.m.dragXY.x * panSpeed, -sideDistanceLimit, sideDistanceLimit);
			transform.position += transform.right * (newPan - pan);
			pan = newPan;
		}
		transform.LookAt(target);
	}
}
