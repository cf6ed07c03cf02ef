/*
 * Lets a finger drag move a content transform within limits. The touch-area collider is moved to
 * the "TouchScroll" layer at wake-up, and OnCursorDown/Up/Exit latch one cursor index. Each frame,
 * the latched cursor's previous and current screen positions are raycast through that layer. The
 * world distance between the two hits moves objToScroll along the enabled axes, and its local
 * position is then clamped to min and max. If no target is set, an empty child is created to serve
 * as one.
 */
using UnityEngine;

public class TouchScroll : MonoBehaviour
{
	public bool scrollVerticle = true;
	public bool scrollHorizontal;

	public Vector2 min;
	public Vector2 max;

	public Collider touchArea;
	public Transform objToScroll;

	public float mouseScrollMultiplier = 1f;
	public float movementMultiplier = 1f;

	public Camera rayCastCam;
    
	private int layerMask;
	/// <summary>
	/// -1 means no cursor is latched.
	/// </summary>
	private int cursorIndex = -1;
    

	public Cursor cursor {
		get {
			Cursor result = null;
			// Null when no cursor is latched or the index is no longer in INPUT.Cursors.
			if (INPUT.Cursors.TryGetValue(cursorIndex, out result))
				return result;
			return null;
		}
	}

	void Awake()
	{
		if (touchArea == null)
			touchArea = GetComponent<Collider>();
        
		touchArea.gameObject.layer =  LayerMask.NameToLayer("TouchScroll");
		// Mask for that layer alone, so the rays ignore everything else.
		layerMask = 1 << touchArea.gameObject.layer;
        
		if (objToScroll == null)
		{
			objToScroll = new GameObject(name + " : objToScroll").transform;
			objToScroll.parent = transform;
			objToScroll.transform.localPosition = Vector3.zero;
		}
	}

	public void Enable(bool enable)
	{
		// Turns the component, the collider and the scrolled object on or off together.
		enabled = touchArea.enabled = enable;
		objToScroll.gameObject.SetActive(enable);
	}
    
	void Update()
	{
		if (cursor != null && cursor.touch_phase == TouchPhase.Moved)
		{
			Camera rayCam = rayCastCam == null ? INPUT.touchCamera : rayCastCam;
			RaycastHit hit1;
			RaycastHit hit2;
			Ray ray1 = rayCam.ViewportPointToRay(new Vector3(cursor.last_position.x / Screen.width, cursor.last_position.y / Screen.height, 0));
			Ray ray2 = rayCam.ViewportPointToRay(new Vector3(cursor.current_position.x / Screen.width, cursor.current_position.y / Screen.height, 0));

			// Both positions must hit the layer and the current one must hit this touch area;
			// otherwise the frame does nothing.
			if (Physics.Raycast(ray1, out hit1, Mathf.Infinity, layerMask) && Physics.Raycast(ray2, out hit2, Mathf.Infinity, layerMask) && hit2.collider == touchArea)
			{
				ScrollObj(hit1.point - hit2.point);
			}
		}
	}

	void ScrollObj(Vector3 scroll)
	{
		if (scroll != Vector3.zero)
		{
			scroll.z = 0;
			
			if (!scrollHorizontal)		scroll.x = 0;
			if (!scrollVerticle)		scroll.y = 0;
			
			scroll *= movementMultiplier;

			// The delta was last minus current; flipping it makes the content follow the finger.
			// Example: hits moving from x 0 to x 0.5 give -0.5, flipped to +0.5.
			scroll.x = -scroll.x;
			scroll.y = -scroll.y;

			// Translate moves along the object's own local axes.
			objToScroll.Translate(scroll);
        
			Vector3 locPos = objToScroll.localPosition;
			
			if (scrollHorizontal)		locPos.x = Mathf.Clamp(locPos.x, min.x, max.x);
            
			if (scrollVerticle)		locPos.y = Mathf.Clamp(locPos.y, min.y, max.y);

			if (locPos != objToScroll.localPosition)
			{
				objToScroll.localPosition = locPos;
			}
		}
	}
    

	public void OnCursorDown(int cursor_index)
	{
		// The first cursor down keeps control; later ones are ignored until it goes up or exits.
		if (cursorIndex != -1)
		{
			return;
		}
		cursorIndex = cursor_index;
	}

	public void OnCursorUp(int cursor_index)
	{
		if (cursor_index != cursorIndex)
		{
			return;
		}
		cursorIndex = -1;
	}

	public void OnCursorExit(int cursor_index)
	{
		if (cursor_index != cursorIndex)
		{
			return;
		}
		cursorIndex = -1;

	}
}
