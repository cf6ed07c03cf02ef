using UnityEngine;

/// <summary>
/// One touch (or mouse button) that INPUT follows from frame to frame: where it started, where it is,
/// what it hit, the button it holds down and the swipe it draws.
/// </summary>
public class Cursor
{
	public Vector3 start_position;
	public Vector3 last_position;
	public Vector3 current_position;
	/// <summary>World point where the touch ray last hit.</summary>
	public Vector3 hit_position;
	public TouchPhase touch_phase;
	/// <summary>Time.time after which a touch no longer refreshed counts as ended.</summary>
	public float Timeout;
	public GameObject touched_object;
	/// <summary>The button this touch holds down, or null.</summary>
	public ReportButton buttonTouched;
	public bool swiping;
	public bool swipeFail;
	/// <summary>Length of the swipe so far, in screen widths.</summary>
	public float swipeLen;
	public Vector3 swipeVector;
}
