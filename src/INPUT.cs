/*
 * Turns touches into per-finger Cursor records, raycasts each one from the GUI camera and sends
 * OnCursorDown, Up, Drag, Over, Enter and Exit messages to the objects hit, and derives drag
 * deltas, double taps and eight-way swipes into static fields that other scripts read. Each Update
 * first removes cursors queued on earlier frames, refreshes cursors from the current touches and
 * expires old double-tap trackers, then handles swipes, double taps, raycasts and new trackers for
 * every cursor. LateUpdate clears doubleTap and ACTIVATION_KEY, so each holds for a single frame.
 * m points to the most recently awakened instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class INPUT : MonoBehaviour {
	
	public static bool rayCastOnDrag = false;

	public static Menu MENU = Menu.None;
	
	public static bool ACTIVATION_KEY = false;
	
	public Camera touchCam;
	public Menu menu;
	
	public tk2dSprite m_Sprite;
	
	public static bool runSwipeCode = false;
	
	public static bool doubleTap = false;
	/// <summary>
	/// Update drops a tracker once this many frames have passed since its downFrame, so the second
	/// tap must end within 15 frames.
	/// </summary>
	public const int frameDeltaToDoubleTap = 15;
	/// <summary>
	/// A fraction of Screen.width: on a 1000-pixel-wide screen, a second tap must end within 50
	/// pixels of the tracker's position.
	/// </summary>
	public const float doubleTapMaxMoveDelta = 0.05f;
	public static List<DoubleTapTracker> doubleTapTracker = new List<DoubleTapTracker>();
	
	/// <summary>
	/// Keyed by touch fingerId; PC_MimicDeviceInput uses mouse button indexes 0 to 2 as keys.
	/// </summary>
	public static Dictionary<int, Cursor> Cursors;
	
	public static bool acceptBackButton = true;
	
	/// <summary>
	/// Keys that ended this frame, removed at the start of the next Update so they still receive
	/// their Ended raycast messages first.
	/// </summary>
	private List<int> Remove_Cursors;
	
	public static swipeDirections swipe;
	
	/// <summary>
	/// Only this cursor adds to dragXY in the cursor loop: the first cursor seen in the Began phase
	/// while no other is held.
	/// </summary>
	private Cursor swipeCursor = null;
	
	private static Camera _touchCamera;
	public  static Camera touchCamera{ 
        get{ return _touchCamera;                      } 
        set{ _touchCamera = value;        } 
	} 
	
	public static bool doSceneCamRay=false;
	private Camera sceneCamera;
	private int sceneLayerMask=0;
	
	protected int Layer_Mask = 0;
	
	public static INPUT m = null;
	
	[HideInInspector]
	public static GameObject tapObj = null;
	
	[HideInInspector]
	public Vector3 dragXY = Vector3.zero;
	[HideInInspector]
	public int numDrags = 0;
	
	private bool doOldDragMethod = false;
	
	private int  numSwipes=0;
	
	/// <summary>
	/// Measured in screen widths, as swipeLen is.
	/// </summary>
	private float minSwipeLength = 0.08f;
	
	[HideInInspector]
	public float dragSpeed = 1f;
	
	[HideInInspector]
	public float dragSpeedNew = 1f;
	private static  Dictionary<string, int> st;
	

	//
	void Awake(){
		m = this;
		if(m_Sprite != null)
		{ Destroy(m_Sprite.gameObject); }
		
		Cursors = new Dictionary<int, Cursor>();
		
		Remove_Cursors = new List<int>();
		
		// NameToLayer returns -1 for a missing layer, and & 31 turns that into bit 31.
		Layer_Mask = 1 <<  LayerMask.NameToLayer("GUI")  ;//GUI
		Layer_Mask += 1 << (LayerMask.NameToLayer("GUIPOPUP") & 31);
		
		findCam();
	}
	
	
	void OnLevelWasLoaded(int i){
		acceptBackButton = true;
		findCam();
	}
	
	/// <summary>
	/// Falls back to Camera.main and a mask of -1 (every layer) only when touchCamera is still
	/// null. If neither named object exists but an earlier camera is stored, that camera and the
	/// current mask are kept.
	/// </summary>
	void findCam(){
		GameObject c = GameObject.Find("GUICamera");
		
		if (c==null)
		{	c = GameObject.Find("Hunting GUI Camera");	}
		
		
		if (c!=null)
		{
			touchCamera = c.GetComponent<Camera>();
			Layer_Mask = (1 << LayerMask.NameToLayer("GUI")) + (1 << (LayerMask.NameToLayer("GUIPOPUP") & 31));
		}

		if (touchCamera==null)
		{
			Debug.LogWarning("WARNING, INPUT.cs couldn't find 'GUICamera' or 'Hunting GUI Camera'  defaulting to use main scene camera");
			
			touchCamera = Camera.main;
			Layer_Mask = -1;
		}
	}
	
	public void SetSceneCam(Camera cam, int layerMask)
	{
		sceneCamera = cam;
		sceneLayerMask = layerMask;
	}
	//
	void LateUpdate()
	{
		// Runs after every Update, so a script reading these flags in its own Update sees each
		// flag for exactly one frame.
		ACTIVATION_KEY = false;
		
		doubleTap = false;
	}
	//
	public void ClearInput()
	{
		// Drops every cursor and tracker without sending OnCursorUp or OnCursorExit to touched
		// objects.
		Debug.Log("clear INPUT");
		
		if (Cursors.Count>0)
		{
			Cursors.Clear();
		}
		
		swipeCursor = null;
		
		if (doubleTapTracker.Count>0)
		{
			doubleTapTracker.Clear();
		}
	}
	//
	void updateTouchDrag()
	{
		// Sums the moving touches' Unity deltas scaled by dragSpeedNew, then blends 30% of that
		// sum with 70% of lastDrag. Called from Update, lastDrag is the swipe-cursor delta built
		// this frame. Example: a sum of (20,0) and lastDrag (10,0) give (13,0); with two moving
		// touches, Update then divides this to (6.5,0).
		Vector3 lastDrag = dragXY;
		
		if (!doOldDragMethod)
		{
			dragXY = Vector3.zero;
			numDrags = 0;
			foreach (Touch touch in Input.touches) {
				if (touch.deltaPosition.sqrMagnitude > 0) {
					Vector3 deltaPosition = Vector3.zero;
					deltaPosition.x = touch.deltaPosition.x;
					deltaPosition.y = touch.deltaPosition.y;

					deltaPosition *= dragSpeedNew;

					dragXY += deltaPosition;
					numDrags++;
				}
			}
			dragXY.x = dragXY.x * 0.3f + lastDrag.x * 0.7f;
			dragXY.y = dragXY.y * 0.3f + lastDrag.y * 0.7f;
		}
	}
	//
	public void Update () 
	{
		tapObj = null;
		
		// This return comes before the swipe reset and the cursor refresh, so swipe, dragXY and
		// Cursors keep last frame's values for this frame.
		if (Input.GetKeyUp(KeyCode.Escape) && LEVEL.m && LEVEL.m.LoadingScreen_Camera)
		{
			Debug.Log("Got escape key up");
			if (!LEVEL.m.LoadingScreen_Camera.enabled)
			{
				Debug.Log("Loading Screen camera is turned off ");
				if (DATA.m.allBundlesLoaded)
				{
					Debug.Log("bundles are loaded");
					if (MenuController._currentMenu != null)
					{
						Debug.Log("Menu controller is not null");
						if (acceptBackButton)
						{
							Debug.Log("accept back buttons right now");
							Debug.LogWarning("quit touch input early !!");
							return;
						}
					}
				}
			}
		}
		
		touchCam = touchCamera;
		menu = MENU;
		
		//
		if (numSwipes==0)
		{
			swipe = swipeDirections.None;	
		}
		numSwipes = 0;

		if (touchCamera==null)
		{
			Debug.LogWarning("touch camera is NULL !!");
			findCam();
			
			if (touchCamera==null)
			{ return; }
		}

		//
		foreach (int key in Remove_Cursors)
		{
			if (Cursors.ContainsKey(key))
			{
				Cursor removeCursor = null;
				Cursors.TryGetValue(key, out removeCursor);

				if (removeCursor != null && removeCursor.buttonTouched != null)
				{
					removeCursor.buttonTouched.CancelButton(true);
				}
				Cursors.Remove(key);
			}
		}
		
		Remove_Cursors = new List<int>();
			
			dragXY = Vector3.zero;
			numDrags = 0;

		// With no touches, dragXY stays zero. The one-second timeout below is also checked only
		// while some finger is down.
		if (Input.touchCount == 0)
		{
			return;
		}
		  
		
		  for (int i = 0; i < Input.touchCount; i++)
		  {
			Touch touch = Input.GetTouch(i);
		
			// A finger seen for the first time is always given Began, even if Unity reports it as
			// already moving, so every cursor starts with a down event.
			if (Cursors.ContainsKey(touch.fingerId))
			{
				Cursors[touch.fingerId].touch_phase = touch.phase;
				Cursors[touch.fingerId].last_position = Cursors[touch.fingerId].current_position;
				Cursors[touch.fingerId].current_position = touch.position;
			}
			else
			{
				Cursor c = new Cursor();
				c.current_position = c.start_position = c.last_position = touch.position;

				c.touch_phase = TouchPhase.Began;
				
				Cursors.Add(touch.fingerId, c);
			}
			
			Cursors[touch.fingerId].Timeout = Time.time + 1;

		  }
		
		// Emptying Cursors here means the loop below sends no messages while the loading screen
		// shows.
		if(LEVEL.m!=null && LEVEL.m.LoadingScreen_Camera.enabled)
		{
		  /// CLEAR ALL INPUT while the loading screen is active !!!!
		  ClearInput();
		}
		
		/// update doubleTapTracker
		List<DoubleTapTracker> trackersToRemove = null;
		foreach (var tracker in doubleTapTracker)
		{
			
			// Expired trackers are collected first, because a List cannot be changed while it is
			// being enumerated.
			if (Time.frameCount-tracker.downFrame >= frameDeltaToDoubleTap)
			{
				if (trackersToRemove == null){
					trackersToRemove = new List<DoubleTapTracker>();
				}

				trackersToRemove.Add(tracker);
			}
				
		}
		
		//
		if (trackersToRemove != null)
		{
			foreach (var tracker in trackersToRemove)
			{
				doubleTapTracker.Remove(tracker);
				
			}
		}
		
		//
		foreach (KeyValuePair<int, Cursor>cursor in Cursors)
		{
		    Cursor c = cursor.Value;
			
			// A cursor whose finger has not been reported for a second is treated as lifted.
			if (c.Timeout < Time.time)
			{
				c.touch_phase = TouchPhase.Ended;
			}
			
			if (swipeCursor == null)
			{
				if (c.touch_phase == TouchPhase.Began)
				{
					swipeCursor = c;
				}
			}
			else if (c == swipeCursor)
			{
				if (c.touch_phase == TouchPhase.Ended || c.touch_phase == TouchPhase.Canceled)
				{
					swipeCursor = null;
				}
			}


			//
			if (c == swipeCursor)
			{
				Vector3 deltaPosition = c.current_position - c.last_position;
				
				if (deltaPosition.sqrMagnitude > 0)
				{
					deltaPosition *= dragSpeed;
					dragXY += deltaPosition;
					numDrags++;
				}
			}
			
			// When a cursor ends, a live tracker from another cursor that touched no button and
			// lies within the distance marks a double tap. This is not counted if the ending
			// cursor's touched object has a BushShake component.
			if (c.touch_phase == TouchPhase.Ended ||
				c.touch_phase == TouchPhase.Canceled)
			{
				foreach (var tracker in doubleTapTracker)
				{
					if (tracker.c.buttonTouched == null && tracker.c != c)
					{
						
						Vector3 currToTracker = c.current_position - tracker.position;
				
						if (currToTracker.magnitude <= (Screen.width * doubleTapMaxMoveDelta))
						{
								if(c.touched_object == null || c.touched_object.GetComponent<BushShake>() == null)
								{
									doubleTap = true;
									break;
								}
								
								
						}
					}
					
				}
				
			}
			
			// Stationary closes a swipe the same way Ended does, so a finger must keep moving for
			// a swipe to grow.
			if (runSwipeCode)
			{
				switch (c.touch_phase)
				{
					case  TouchPhase.Began : //
						c.swipeFail = false;
					break;
					case  TouchPhase.Canceled : //
						Debug.Log("swipe cancelled");
						c.swipeFail = false;
						c.swiping = false;
					break;
					case  TouchPhase.Ended : //
						if (c.swiping && !c.swipeFail)
						{
							checkSwipeSuccess(c);
						}
						c.swiping = false;
						c.swipeFail = false;
					break;
					case  TouchPhase.Moved : //
						UpdateSwipe(c);
						numSwipes++;
					break;
					case  TouchPhase.Stationary : //
						if (c.swiping && !c.swipeFail)
						{
							checkSwipeSuccess(c);
						}
						c.swiping = false;
						c.swipeFail = false;
					break;
					default : 
					Debug.Log("illegal touch state !");
					break;
				}
			}
			//
			//
			bool doCast = true;

			// Moving cursors are raycast only when rayCastOnDrag is set, so OnCursorDrag is sent
			// only then.
			if (c.touch_phase == TouchPhase.Moved)
			{
				if (!rayCastOnDrag)
				{ doCast = false; }
			}
			
			if (doCast && (touchCam!=null) && touchCam.enabled)
			{				
				DoRayCast(touchCam, cursor, Layer_Mask);
			}
			
			// A new tracker starts only on a Began cursor with no button recorded, and only when
			// no double tap was found earlier in this frame.
			if (!doubleTap)
			{
				if (c.touch_phase == TouchPhase.Began)
				{
					if (c.buttonTouched == null)
					{

						DoubleTapTracker tracker = new DoubleTapTracker(c);
						
						doubleTapTracker.Add(tracker);
					}
					
				}
			}
			
		}
		
		if (!doOldDragMethod)
		{
			updateTouchDrag();
		}

		// numDrags is the count from updateTouchDrag, so dragXY becomes the average per moving
		// touch.
		if (numDrags > 0)
		{
			dragXY = dragXY / numDrags;
		}
	}
	
	/// <summary>
	/// Mouse buttons 0 to 2 become cursors 0 to 2, and only button 0 follows the mouse after the
	/// press. A release sets Ended and queues the cursor for removal, and a cursor whose button is
	/// neither held nor released is dropped at once.
	/// </summary>
	private void PC_MimicDeviceInput() {
		
		for (int i = 0; i < 3; i++)
		{
			if (Input.GetMouseButtonDown(i))
			{			
				Cursor newCursor = new Cursor();
				newCursor.swiping = false;
				
				if (Cursors.ContainsKey(i))
				{
					Cursors.Remove(i);
				}
				
				Cursors.Add(i, newCursor);
			
				Cursors[i].start_position = Input.mousePosition;
				Cursors[i].current_position = Input.mousePosition;			
				Cursors[i].touch_phase = TouchPhase.Began;
				
				
			}
			else
			{
				Cursor cursortouch = null;
				
				if (Cursors.TryGetValue(i, out cursortouch))
				{
					if (Input.GetMouseButton(i))
					{
						// last_position and current_position were updated at the end of the
						// previous call, so Moved reflects last frame's motion and lags one frame.
						if (i == 0 && cursortouch.last_position != cursortouch.current_position)
						{
							cursortouch.touch_phase = TouchPhase.Moved;
						}
						else
						{
							cursortouch.touch_phase = TouchPhase.Stationary;
						}
						
					}	
					else if (Input.GetMouseButtonUp(i))
					{
						cursortouch.touch_phase = TouchPhase.Ended;
						//EARLY escape vs extra flag in next loop 
						Remove_Cursors.Add(i);
					}
					else
					{
						Cursors.Remove(i);
					}
					
				}
				
			}	
			Cursor cursor = null;
		
			if (Cursors.TryGetValue(i, out cursor))
			{
				
				cursor.last_position = cursor.current_position;
				
				if (i == 0)
				{
					cursor.current_position = Input.mousePosition;	
				}
				cursor.Timeout = Time.time + 1;
			}
			
		}	
	}
	
	
	/// <summary>
	/// Casts up to 1000 units against layerMask. The first object hit is stored without
	/// OnCursorEnter, and later a change of object sends Exit to the old one and Enter to the new
	/// one. The phase message then goes to the touched object, and Ended or Canceled queues the
	/// cursor for removal. On a miss, Exit goes to any touched object, and only Ended queues
	/// removal.
	/// </summary>
	private bool DoRayCast(Camera cam, KeyValuePair<int, Cursor> c, int layerMask){
		if (cam==null)
		{ Debug.LogWarning("DoRayCast cam==null"); return false; }
		if (!cam.enabled)
		{ Debug.LogWarning("DoRayCast cam.enabled==false"); return false; }
		if (c.Value==null)
		{ Debug.LogWarning("DoRayCast cursor.Value==null"); return false; }
		
		bool did_hit = false;
		
		Cursor cursor = c.Value;
		
		RaycastHit hit = new RaycastHit();
		
		Ray ray = cam.ScreenPointToRay(cursor.current_position);
		

		if (Physics.Raycast(ray, out hit, (float)1000.0f, layerMask)){  
			did_hit = true;
			
			cursor.hit_position = hit.point;
			//
			tapObj = hit.transform.gameObject;
			if (cursor.touched_object == null)
			{
				cursor.touched_object = hit.transform.gameObject;	
			}
			else if (cursor.touched_object != hit.transform.gameObject)
			{
				cursor.touched_object.SendMessage("OnCursorExit", c.Key, SendMessageOptions.DontRequireReceiver);
				hit.transform.gameObject.SendMessage("OnCursorEnter", c.Key, SendMessageOptions.DontRequireReceiver);
				cursor.touched_object = hit.transform.gameObject;
			}
			
			switch (cursor.touch_phase){
			case TouchPhase.Began :
				
				cursor.touched_object.SendMessage("OnCursorDown", c.Key, SendMessageOptions.DontRequireReceiver);
					ToggleSprite(true);
				break;
			case TouchPhase.Canceled :
			case TouchPhase.Ended :
				ToggleSprite(false);
				
				cursor.touched_object.SendMessage("OnCursorUp", c.Key, SendMessageOptions.DontRequireReceiver);
				Remove_Cursors.Add(c.Key);
				break;
			case TouchPhase.Moved :
				cursor.touched_object.SendMessage("OnCursorDrag", c.Key, SendMessageOptions.DontRequireReceiver);
				break;
			case TouchPhase.Stationary :
				cursor.touched_object.SendMessage("OnCursorOver", c.Key, SendMessageOptions.DontRequireReceiver);
				break;
			default : 
				break;
			}

			if (hit.transform!=null && hit.transform.gameObject!=null)
				cursor.touched_object = hit.transform.gameObject;

		} 
		else 
		{
			Debug.Log("touch-cursor touched nothing");
			//if we found an existing touched_object, notify it that we just slipped off it.
			
			if (cursor.touched_object != null) 
			{
				ToggleSprite(false);
				cursor.touched_object.SendMessage("OnCursorExit", c.Key, SendMessageOptions.DontRequireReceiver);
				cursor.touched_object = null;
			}
			if (cursor.touch_phase == TouchPhase.Ended)
			{
				Remove_Cursors.Add(c.Key);
			}
		}
		
		
		return did_hit;
		
	}

	public static int checkTouch(Rect rec) 
	{
		
		// Flips a top-origin rect to Unity's bottom-origin screen space. Example: screen height
		// 800, y 100 and height 50 give y 650.
		rec.y = Screen.height - (rec.y + rec.height);
		
		// The first cursor inside the rect decides the result: 3 for Began, 5 for Ended, 1 for any
		// other phase including Canceled, and 0 if no cursor is inside.
		foreach (KeyValuePair<int, Cursor> c in Cursors)
		{		
			Cursor cursor = c.Value;	
			
			if (rec.Contains(cursor.current_position))
			{
				switch (cursor.touch_phase){
					case TouchPhase.Began :
						return 3;
					case TouchPhase.Ended :
						return 5;
					default : 
						return 1;
				}
			}
			
		
		}
		
		return 0;
	}
	
	public static swipeDirections GetSwipeFromStr(string swipeStr)
	{
		swipeDirections swipe = swipeDirections.None;
		switch (swipeStr)
		{
			case "toRight" : swipe = swipeDirections.toRight;break;
			case "toUpRight" : swipe = swipeDirections.toUpRight;break;
			case "toUp" : swipe = swipeDirections.toUp;break;
			case "toUpLeft" : swipe = swipeDirections.toUpLeft;break;
             
			case "toLeft" : swipe = swipeDirections.toLeft;break;
			case "toDownLeft" : swipe = swipeDirections.toDownLeft;break;
			case "toDown" : swipe = swipeDirections.toDown;break;
			case "toDownRight" : swipe = swipeDirections.toDownRight;break;
			// Unknown strings are logged and return None.
			default : Debug.LogError("Invalid swipe string: " + swipeStr);break;
		}
		return swipe;
	}	
	
	/// <summary>
	/// swipeLen is movement divided by screen width, so 50 pixels on a 1000-pixel screen gives
	/// 0.05.
	/// </summary>
	private void newSwipe(Cursor cursor)	{
		float n = Screen.width;
		Vector3 deltapos = (cursor.current_position - cursor.last_position);
		float len = deltapos.magnitude / n;
		
		cursor.swipeVector = deltapos.normalized;
		cursor.swipeLen = len;				
		cursor.swiping = true;
		cursor.swipeFail = false;
	}

	private void UpdateSwipe(Cursor cursor)
	{
		float n = Screen.width;
		float stationaryspeed = 0.1f; //depends on if n=width or height

		Vector3 deltapos = (cursor.current_position - cursor.last_position);
		float len = deltapos.magnitude / n;
		// Speed is in screen widths per second; a speed at or below 0.1 ends the current segment.
		float speed = len / Time.deltaTime;

		if (!cursor.swiping)
		{
			newSwipe(cursor);
		}
		else
		{
			if (speed > stationaryspeed) 
			{
				cursor.swipeLen += len;
				cursor.swiping = true;
			}
			else
			{
				//this was a stationary, close enough to a swipeLen, check it off!
				if (checkSwipeSuccess(cursor)) {
					//check off as the last segment
					cursor.swipeFail = true;
					return;                             // in case we did fail, MUST call return because newSwipe(cursor) will reset the swipeFail
				}
				newSwipe(cursor);				
				return;
			}
			// Direction is checked only after the segment passes 3% of the screen width. The
			// direction runs from start_position, which newSwipe does not reset.
			if (cursor.swipeLen > 0.03f)
			{
				

				cursor.swipeVector = (cursor.current_position - cursor.start_position).normalized;
				
				//check dot product between new motion and swipe vector, if more than about 25deg apart, start over
				deltapos.Normalize ();				
				float dp = Vector3.Dot(deltapos, cursor.swipeVector);

				if (dp < 0.9f)
				{
					newSwipe(cursor);
					return;
				}
				
				if (cursor.swipeLen >= minSwipeLength)
				{

					// On success swipeFail is set, which blocks further reports until newSwipe or
					// the end of the touch resets it.
					if (checkSwipeSuccess(cursor)) {
						cursor.swipeFail = true;
					}
				}
			}		
		}
	}

	private bool checkSwipeSuccess(Cursor cursor)
	{
		
		if (cursor.swipeFail)
		{
			return false;
		}
		
		if (cursor.swipeLen >= minSwipeLength)
		{
			// The angle is turned into one of eight 45-degree sectors centred on the axes and
			// diagonals. Example: (0,1) gives 90, plus 22.5 is 112.5, divided by 45 is 2.5, so
			// index 2 is stored as (swipeDirections)3. A slightly downward-right vector of about
			// 359.4 degrees wraps to 21.9, which is index 0.
			float angle = Mathf.Atan2(cursor.swipeVector.y, cursor.swipeVector.x);
			angle *= Mathf.Rad2Deg;
			if (angle < 0) { angle += 360; }
			angle += 22.5f; // Shift over a bit to compensate for raw index
			if (angle >= 360) { angle -= 360; }
			angle /= 45;	// 45 degrees in each of 8 angles
			int index = (int)(angle);
			index = Mathf.Clamp(index, 0, 7);
			INPUT.swipe = (swipeDirections)(index+1);
			return true;
		}
		return false;
		
	}
	
	private void ToggleSprite(bool toggle)
	{
	}
}
