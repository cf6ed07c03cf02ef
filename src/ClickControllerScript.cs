using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a world object touchable: MainControlScript.LateUpdate raycasts every registered controller
/// that has check set, picks the best hit by priority and distance, and writes the result into state
/// (and drags the object along dragPlane when drag is set).
/// </summary>
public class ClickControllerScript : MonoBehaviour
{
	public enum ClickStates { Idle, Clicked, Held, HeldOff, Dragging, DraggedOver, Released, ReleasedOff }

	/// <summary>Every live controller; MainControlScript drops the destroyed ones.</summary>
	public static List<ClickControllerScript> clickControls = new List<ClickControllerScript>();
	/// <summary>Set to skip one frame of touch handling; MainControlScript clears it.</summary>
	public static bool WaitAFrameForClickControllerScript;

	public Camera cam;
	public Collider collide;
	public Collider secondaryCollide;
	public List<Collider> tertiaryCollider = new List<Collider>();
	public float priority = 1f;
	public bool check = true;
	/// <summary>Move the object with the finger while it is dragged.</summary>
	public bool drag = true;
	/// <summary>Give the touch to the camera instead of taking it.</summary>
	public bool dragCam;
	public Collider dragPlane;

	internal ClickStates state = ClickStates.Idle;
	internal Vector3 dragPosition;
	internal ClickControllerScript draggedOver;

	void Awake()
	{
		if (cam == null)
		{
			cam = Camera.main;
		}
		if (collide == null)
		{
			collide = GetComponent<Collider>();
		}
		clickControls.Add(this);
	}

	void OnDestroy()
	{
		clickControls.Remove(this);
	}
}
