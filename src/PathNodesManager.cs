/*
 * Runs an in-game path (road) editor as a four-state machine: initial placement, idle, continuous
 * drag placement and delete mode. StartEditPaths enables the component and enters
 * initialPlacement, which drops a first node near the camera's look position; after that Update
 * sends each frame to the handler for the current state. Every node created in a session is
 * appended to tempNodes, and the last two entries (lastNode, nextToLastNode) decide where four
 * directional arrows sit and whether one of them removes the tail instead of extending it. Whether
 * a cell can take a path is tested by moving a hidden dummy decoration there and asking
 * LayoutScript for collisions. The button handlers route by state to save, roll back or destroy
 * nodes, and ExitEditPaths gives back collisions and camera control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathNodesManager : MonoBehaviour {
	#region Private Variables
	/// <summary>
	/// Limits the recursive neighbour search in PlacePathAtNearestCoord; the search stops going
	/// deeper once its incremented depth exceeds this value.
	/// </summary>
	const int maxSearchDepth = 6;
	/// <summary>
	/// Not serialized, so it is not saved or shown in the inspector; the log lines it guards run
	/// only if code sets it.
	/// </summary>
	[NonSerialized]
	bool debug = false;
	#endregion

	#region Public Variables
	/// <summary>
	/// Set in Awake, so whichever instance woke last is the one other code reaches.
	/// </summary>
	public static PathNodesManager Ref;

	public GameObject EditOptions;
	public Transform directionalArrowsRoot;
	public Transform uiEditMode;

	public State state;
	/// <summary>
	/// Nodes created in the current edit session, in creation order; the last entry is always the
	/// one RefreshLastNode makes lastNode, so removing the tail must also remove the last entry
	/// here.
	/// </summary>
	public List<Decoration> tempNodes = new List<Decoration>();
	/// <summary>
	/// Path nodes hidden and taken out of the layout in delete mode; ConfirmDeletePaths destroys
	/// them and CancelDeletePaths puts them back.
	/// </summary>
	public List<Decoration> nodesDeleted = new List<Decoration>();
	public Decoration initialNode;
	public Decoration lastNode;
	public Decoration nextToLastNode;

	/// <summary>
	/// Index order is forward, right, back, left; it must match the arrowPos order in
	/// RefreshDirectionalArrows and the "Arrow"+index names parsed in OnPressArrowBtn.
	/// </summary>
	internal Transform[] directionalArrows;
	#endregion

	#region Private and Inspector Propertes
	Decoration _dummyDec;
	DecorationInfo pathDecInfo;
	/// <summary>
	/// Lazily builds a placeholder decoration for collision probing, and rebuilds it if its scene
	/// object was destroyed; children and any PathNode component are removed so it carries no
	/// visible geometry and is not treated as a node.
	/// </summary>
	public Decoration dummyDec {
		get {
			if (_dummyDec == null || _dummyDec.sceneObject == null) {
				_dummyDec = new Decoration ();
				_dummyDec.sceneObject = new GameObject ("_Path Editor Dummy Decoration");
				_dummyDec.sceneObject.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
				_dummyDec.sceneObject.transform.localPosition = Vector3.zero;
				_dummyDec.toolId = "path";
				_dummyDec.toolData = DecorationInfo.Get (LayoutScript.toolData, "path");
				_dummyDec.rot = 0;
				_dummyDec.sceneObject.transform.DestroyChildren ( );
				PathNode __n = _dummyDec.sceneObject.GetComponent<PathNode> ();
				Destroy (__n);
			}
			return _dummyDec;
		}
	}
	#endregion

	#region Public Events
	public event Action<Decoration> OnPathNodeCreated;
	public event Action<Transform[]> OnDirectionalArrowsRefreshed;
	/// <summary>
	/// override path node position. parameters: the node, its old position and the new position
	/// could be used to force paths to be placed at the same height, for example
	/// </summary>/// <returns>The path node position.</returns>
	public event Func<Decoration, Vector3, Vector3, Vector3> OverridePathNodePosition;
	/// <summary>
	/// override the input when updating the continuous placement state.
	/// return true to allow placing a path node at the given coordinate while dragging.
	/// return false to ignore the input at that coordinate.
	/// </summary>
	public event Predicate<Vector3> CanUpdateContinuousPlacementInput;
	#endregion

	/// <summary>
	/// Registers the singleton, keeps Update off until StartEditPaths, hides the editing UI and
	/// binds press and drag handlers to the four arrows.
	/// </summary>
	void Awake () {
		//when exiting the game, MainControlScript is gone. disable me to avoid calling a bunch of [UpdateDirectionalArrows]
		if (MainControlScript.Instance == null) {
			gameObject.SetActive(false);
			return;
		}


		Ref = this;
		// Update stays off until StartEditPaths, so no per-state logic runs outside an edit
		// session.
		enabled = false;
		directionalArrowsRoot.SetActive ( false );
		uiEditMode.SetActive (false);

		directionalArrows = new Transform[4];
		for (int i=0; i<directionalArrows.Length; i++) {
			// Needs children named Arrow0 to Arrow3 under the arrows root; the numeric suffix is
			// later read back as the direction.
			var arrow = directionalArrowsRoot.FindRecursive ( "Arrow" + i );
			directionalArrows[i] = arrow;
			UIEventListener listener = UIEventListener.Get ( arrow.gameObject );
			listener.onPress = OnPressArrowBtn;
			listener.onDrag = OnDragArrowBtn;
		}

		// The buttons are found by child name under the edit-mode UI, so renaming those objects
		// breaks this lookup.
		btnCancel = uiEditMode.FindRecursive ( "Cancel Button" ).GetComponent<ObmeliaBtn>();
		btnConfirm = uiEditMode.FindRecursive ( "Confirm Button" ).GetComponent<ObmeliaBtn>();
		btnDelete = uiEditMode.FindRecursive ( "Delete Button" ).GetComponent<ObmeliaBtn>();
	}

	#region State Machine
	public enum State : int {
		/// <summary>
		/// when opening the path-editing tab in the geometry builder
		/// so before any nodes are placed
		/// </summary>
		initialPlacement,
		/// <summary>
		/// after some number of nodes are placed, then click confirm
		/// to enter this state, the camera will be free
		/// path editing idle state, can drag the camera and select buttons
		/// </summary>
		idle,
		/// <summary>
		/// click-and-drag placing path nodes. only reverting to idle once
		/// the finger is released
		/// </summary>
		continuousPlacement,
		/// <summary>
		/// deleting paths with the click-drag method
		/// </summary>
		deleteMode
	}
	#endregion
	#region Public Interface
	/// <summary>
	/// Resets the session's tail tracking, stops camera control, and takes existing paths out of
	/// the collision grid before entering initialPlacement.
	/// </summary>
	public void StartEditPaths ( ) {
		enabled = true;
		exiting = false;

		//just to make sure
		initialNode = null;
		lastNode = null;
		tempNodes = new List<Decoration>();

		//enable edit paths mode
		uiEditMode.SetActive (true);
		//disable camera until node is placed or dragged
		MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;

		//need to find the path decoration info for the restrictToWater flag
		if ( pathDecInfo == null )
			pathDecInfo = DecorationInfo.Get ( LayoutScript.toolData, "path" );

		// Obstruction is true only while setCollisions(dec, false) runs and is set back to false
		// afterwards; ExitEditPaths does the reverse and registers every path again with
		// obstruction true.
		foreach ( Decoration dec in MainControlScript.Instance.decorations ) {
			if ( dec.toolData.type == DecorationInfo.DecorationType.Path ) {
				//pretend that its a bridge while deleteing grid
				dec.toolData.obstruction = true;
				LayoutScript.Ref.setCollisions ( dec, false );
				dec.toolData.obstruction = false;
			}
		}

		// SetState first runs the exit branch of whatever state was current before, then creates
		// the initial node.
		SetState( State.initialPlacement );
	}

	/// <summary>
	/// Ends the session: hides the arrows, registers all paths in the collision grid again, drops
	/// their grid guides and gives the camera and park scene back to normal editing.
	/// </summary>
	public void ExitEditPaths ( ) {
		if ( debug )
			Debug.Log ( string.Format ( Time.realtimeSinceStartup + "\t" + "[{0}]", "PathNodesManager.ExitEditPaths" ) );
		// Set first so OnEscapeKeyUp can tell that a cancel has already left the editor.
		exiting = true;
		enabled = false;

		foreach ( Transform t in directionalArrows ) {
			t.SetActive ( false );
		}

		// Only initialPlacement has an unconfirmed node to throw away here; CheckAllNodes is
		// skipped because it runs a few lines below anyway.
		switch ( state ) {
		//reset all path
		case State.initialPlacement:
			//when cancelling the initial placement state, destroy the initial node
			DestroyPathNode ( initialNode, false );
			break;
		}

		//make sure nodes will be collidable and will be hit by the cam drag ray	
		DeactivateOverlappingNodes ( );
		PathNode.CheckAllNodes ( );
		List<Decoration> paths = LayoutScript.Ref.GetDecorationsOfType ( DecorationInfo.DecorationType.Path );
		foreach ( Decoration dec in paths ) {
			//grid may or may not be active, to avoid errors on contents check, just destroy now
			if ( dec.sceneObject ) {
				// The collider is turned off and the decoration marked as an obstruction before
				// setCollisions(dec, true), so each path takes its grid cells again.
				dec.sceneObject.collider.enabled = false;
				dec.toolData.obstruction = true;
				LayoutScript.Ref.setCollisions ( dec, true );
				if (dec.gridGuide)
					Destroy ( dec.gridGuide );
			}
		}

		uiEditMode.SetActive (false);
		directionalArrowsRoot.SetActive (false);

		MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
		MainControlScript.parkSceneController.SetState ( ParkSceneScript.ParkSceneStates.Edit );
	}

	#region Buttons
	/// <summary>
	/// CancelButton already exits from initialPlacement, idle and continuousPlacement; from
	/// deleteMode it only returns to initialPlacement, which creates a new initial node, and the
	/// ExitEditPaths call here then destroys that node through the initialPlacement branch.
	/// </summary>
	public void OnEscapeKeyUp ( ) {
		CancelButton ( );
		if ( !exiting )
			ExitEditPaths ( );
	}
	#endregion

	/// <summary>
	/// Runs the exit actions of the current state and then the enter actions of newState; passing
	/// the current state again re-runs its enter actions. The time stored at the end drives the 0.3
	/// s input guard in Update_deleteMode.
	/// </summary>
	public void SetState ( State newState ) {
		if ( debug )
			Debug.Log ( string.Format ( Time.realtimeSinceStartup + "\t" + "[{0}] change state from {1} to {2}", "PathNodesManager.SetState", state, newState ) );

		//in case something was deleted from another place, like for example when bulldozing the tile that covered it, remove entries null
		tempNodes.RemoveAll ( entry => entry == null );

		#region exit condition
		switch ( state ) {
		case State.initialPlacement:

			// Leaving initialPlacement turns off the click controller check on every session node,
			// which UpdateDragNode turns on while dragging.
			foreach ( Decoration entry in tempNodes ) {
				if ( entry.sceneObject )
					//so it doesnt show flashy collidable red. 
					entry.sceneObject.GetComponent<ClickControllerScript> ().check = false;
			}

			break;
		case State.idle:
			break;
		case State.continuousPlacement:
			break;
		case State.deleteMode:
			// Delete mode hides this button on entry, so leaving it shows the button again.
			btnDelete.SetActive (true);
			break;
		}
		#endregion
		#region enter condition
		state = newState;

		switch ( state ) {
		case State.initialPlacement:
			directionalArrowsRoot.SetActive (false);
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;

			// The initial node is created with onlyIfValidCoord false so it exists even on a
			// blocked cell, and then the nearest free cell is searched for.
			Vector3 dropPos = GetGridCoord ( MainControlScript.Instance.GetCameraLookPos ( ) );
			initialNode = CreateNewPathNode ( dropPos, false );
			if ( !PlacePathAtNearestCoord ( initialNode, dropPos, 0 ) ) {
				// A zero lastDragNodeValidCoord is treated as no earlier valid drag position, in
				// which case the node is removed and the editor closes.
				if ( lastDragNodeValidCoord != Vector3.zero ) {
					PlacePathAtCoord ( initialNode, lastDragNodeValidCoord );
				} else {
					//for now just destroy this and exit
					LayoutScript.Ref.destroyObject ( initialNode.sceneObject );
					ExitEditPaths ( );

					// The notice is shown after 0.05 s, after ExitEditPaths has switched the park
					// scene to its Edit state.
					this.InvokeGPC ( 0.05f, ( ) => {
						MainControlScript.parkSceneController.NoticeMenu.SetMessage ( "Nowhere to place road", 4 );
					} );
					// Returning here leaves lastChangeStateTime unchanged.
					return;
				}
			}

			//move the camera so the ndoe is more centered
			MainControlScript.Instance.camLookHere ( initialNode.sceneObject.transform.position, true );
			UpdateEditOptionsPosition ( );

			DeactivateOverlappingNodes ( );
			btnDelete.SetActive (true);
			break;

		case State.idle:
			// Idle shows the arrows for extending the path and frees the camera.
			directionalArrowsRoot.SetActive (true);
			btnDelete.SetActive ( false );
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
			break;
		case State.continuousPlacement:
			directionalArrowsRoot.SetActive (true);
			MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
			camPosOnStartContinuousPlacement = MainControlScript.Instance.CameraToDrag.transform.position;
			// Continuous placement lasts for one press: once every touch and the left mouse button
			// are released, the state goes back to idle.
			StartCoroutine ( GameUtil.OnWaitForRoutine ( StartCoroutine ( WaitForNoMouseClick ( ) ), ( ) => {
				SetState ( PathNodesManager.State.idle );
			} ) );
			break;
		case State.deleteMode:
			directionalArrowsRoot.SetActive (false);
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
			btnDelete.SetActive (false);
			// Overlapping nodes are hidden so the delete sweep only meets one visible node per
			// cell.
			DeactivateOverlappingNodes ( );
			break;
		}
		#endregion

		lastChangeStateTime = Time.realtimeSinceStartup;
	}
	#endregion

	#region Private Interface

	/// <summary>
	/// attach the edit-mode options below the directional arrows
	/// </summary>
	void UpdateEditOptionsPosition ( ) {
		// Attaches the EditOptions panel's follow script to a "btm" child of the arrows root,
		// created once 280 local units below it, so the panel hangs under the arrows.
		if ( directionalArrowsRoot != null ) {
			EditOptions.SetActive (true);
			var cam = directionalArrowsRoot.camera;
			var edit_options_follow_scr = EditOptions.FindChild ( "bg" ).GetComponent<UIFollowTarget> ( );
			if ( edit_options_follow_scr ) {

				var target = directionalArrowsRoot.gameObject;

				Transform first_node = target.FindChild ( "btm" );
				if ( !first_node ) {
					var go = new GameObject ( "btm" );
					go.transform.position = Vector3.zero;
					go.transform.parent = target.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					var loc = go.transform.localPosition;
					loc.y = -280;
					go.transform.localPosition = loc;
					first_node = go.transform;
				}

				if ( first_node )
					target = first_node.gameObject;

				edit_options_follow_scr.SetMargin ( 0.3f, 0.1f );

				edit_options_follow_scr.SetTarget ( target, cam, MainControlScript.parkSceneController.guiCam );
			}
		} else {
			EditOptions.SetActive (false);
		}
	}

	/// <summary>
	/// Snaps x and z through RoundToNearestInterval with the path node size and sets y to 0; the
	/// exact position comparisons in this class rely on nodes sitting on these snapped coordinates.
	/// </summary>
	public static Vector3 GetGridCoord ( Vector3 worldPos ) {
		worldPos.x = worldPos.x.RoundToNearestInterval ( PathNode.pathNodeSize );
		worldPos.y = 0;
		worldPos.z = worldPos.z.RoundToNearestInterval ( PathNode.pathNodeSize );
		return worldPos;
	}

	/// <summary>
	/// Creates a path decoration at the snapped cell, registers it in tempNodes, places it and
	/// makes it the tail. With onlyIfValidCoord true it returns null for a blocked cell; with false
	/// the node is kept even if placement fails. pathDecInfo must already be set, which
	/// StartEditPaths does.
	/// </summary>
	Decoration CreateNewPathNode ( Vector3 worldPos, bool onlyIfValidCoord = true ) {
		worldPos = GetGridCoord ( worldPos );

		if ( onlyIfValidCoord && !CanPlacePathAtCoord ( worldPos ) )
			return null;

		//when spawning stuff force it to be obstruction false so arent stuck, and then set it back to the initial condition
		pathDecInfo.obstruction = false;
		PathNode p = LayoutScript.Ref.CreateDecoration ( "path", worldPos, true ).GetComponent<PathNode> ( );
		Decoration d = LayoutScript.Ref.getDecoration ( p.gameObject );
		d.toolData.obstruction = false;
		LayoutScript.Ref.AddGridGuidPlacement ( d );
		pathDecInfo.obstruction = true;
		UIEventListener listener = UIEventListener.Get ( p.gameObject );
		// A press on a node reaches OnPressNode, which only reacts to the tail node in idle.
		listener.onPress = OnPressNode;

		//keep track of everything that was placed since we started PathEditManager
		tempNodes.Add ( d );
		bool placed = PlacePathAtCoord ( d, worldPos );
		if ( !placed && onlyIfValidCoord ) {
			if ( debug )
				Debug.LogWarning ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] cannot create a path node at {1}", "PathNodesManager.CreateNewPathNode", worldPos ) );
			LayoutScript.Ref.destroyObject ( p.gameObject );
			return null;
		}

		DeactivateOverlappingNodes ( );
		// RefreshLastNode makes the just-appended node lastNode, so the event below receives the
		// new node.
		RefreshLastNode ( );

		if ( OnPathNodeCreated != null )
			OnPathNodeCreated ( lastNode );

		if ( debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] created new path node at {1}", "PathNodesManager.CreateNewPathNode", worldPos ) );

		return d;
	}

	/// <summary>
	/// Moves a node to a cell if CanPlacePathAtCoord accepts the requested coordinate, applying
	/// OverridePathNodePosition and snapping its result; posX and posY take the local x and z.
	/// Returns false without moving the node when the cell is rejected.
	/// </summary>
	bool PlacePathAtCoord ( Decoration node, Vector3 worldPos ) {
		if ( !CanPlacePathAtCoord ( worldPos ) )
			return false;

		Vector3 prevPos = node.sceneObject.transform.position;


		if ( OverridePathNodePosition != null )
			worldPos = GetGridCoord ( OverridePathNodePosition ( node, prevPos, worldPos ) );

		node.sceneObject.transform.position = worldPos;
		node.posX = node.sceneObject.transform.localPosition.x;
		node.posY = node.sceneObject.transform.localPosition.z;

		// Every successful move calls CheckAllNodes on all path nodes.
		PathNode.CheckAllNodes ( );

		if ( debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] placed path node at {1}, {2}", "PathNodesManager.PlacePathAtCoord", node.sceneObject.transform.position, node.sceneObject.transform.position != worldPos ? "SOMETHING WENT WRONG the node was supposed to go to " + worldPos : "all ok" ) );

		return true;
	}

	//when placing a new one and it's colliding with something just try to place somewhere close
	bool PlacePathAtNearestCoord ( Decoration node, Vector3 worldPos, int searchDepth ) {
		// Depth-first search around worldPos: it tries the cell itself, then its eight neighbours,
		// then recurses into each neighbour. invalidCoords is cleared only by the top-level call
		// (depth 0) and shared by all nested calls as a record of cells that failed. The first
		// success wins, which is not always the closest cell.
		if ( searchDepth == 0 )
			invalidCoords.Clear ( );

		// Depth after increment: the top call becomes 1, and a call made with 6 becomes 7, checks
		// its own neighbours and then stops, so the search reaches at most 7 cells out along an
		// axis.
		searchDepth++;

		//early exit no need to search
		if ( invalidCoords.ContainsKey ( worldPos ) || !PlacePathAtCoord ( node, worldPos ) ) {
			if ( !invalidCoords.ContainsKey ( worldPos ) ) {
				invalidCoords.Add ( worldPos, false );
			}

			Vector3 origin = GetGridCoord ( worldPos );
			// Fixed neighbour order: back, left, back-left, back-right, right, forward,
			// forward-left, forward-right.
			Vector3[] search_order = new Vector3[] {
				origin + Vector3.back*PathNode.pathNodeSize,
				origin + Vector3.left*PathNode.pathNodeSize,
				origin + Vector3.back*PathNode.pathNodeSize + Vector3.left*PathNode.pathNodeSize,
				origin + Vector3.back*PathNode.pathNodeSize + Vector3.right*PathNode.pathNodeSize,
				origin + Vector3.right*PathNode.pathNodeSize,
				origin + Vector3.forward*PathNode.pathNodeSize,
				origin + Vector3.forward*PathNode.pathNodeSize + Vector3.left*PathNode.pathNodeSize,
				origin + Vector3.forward*PathNode.pathNodeSize + Vector3.right*PathNode.pathNodeSize
			};

			//check neighbour cells for an empty one
			foreach ( Vector3 offset in search_order ) {
				if ( invalidCoords.ContainsKey ( offset ) )
					continue;

				if ( PlacePathAtCoord ( node, offset ) )
					return true;

				invalidCoords.Add ( offset, false );
			}

			//do a deeper search
			if ( searchDepth > maxSearchDepth ) {
				return false;
			}

			foreach ( Vector3 offset in search_order ) {
				if ( PlacePathAtNearestCoord ( node, offset, searchDepth ) )
					return true;
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// Hides all but one path in each group sharing a grid position. A hidden node is removed from
	/// paths_active, so the last one enumerated stays active: for A, B, C on one cell, A sees B and
	/// is hidden, B sees C and is hidden, C sees no other and stays active. The optional excluded
	/// node is never hidden and never counts as an overlap.
	/// </summary>
	void DeactivateOverlappingNodes ( Decoration notToBeIncluded = null ) {
		IEnumerable<Decoration> query = MainControlScript.Instance.decorations.Where ( entry => entry.toolData.type == DecorationInfo.DecorationType.Path && (notToBeIncluded != null ? entry != notToBeIncluded : true) );
		List<Decoration> paths_active = query.ToList ( );

		foreach ( var entry in query ) {
			var query_diff = paths_active.Exists ( newNode => newNode != entry && newNode.pos == entry.pos );
			entry.sceneObject.SetActive ( !query_diff );
			if ( query_diff )
				paths_active.Remove ( entry );
		}
	}

	/// <summary>
	/// Rejects cells at or left of the layout's x plus riverXForPaths, then moves the dummy
	/// decoration to the snapped cell and returns the result of setCollisions for it as an
	/// obstruction.
	/// </summary>
	public bool CanPlacePathAtCoord ( Vector3 worldPos ) {
		worldPos = GetGridCoord ( worldPos );

		if ( worldPos.x <= LayoutScript.Ref.transform.position.x + LayoutScript.Ref.riverXForPaths )
			return false;

		//user can still place on top of other decorations, just not on top of another path

		dummyDec.sceneObject.transform.position = worldPos;
		dummyDec.posX = dummyDec.sceneObject.transform.localPosition.x;
		dummyDec.posY = dummyDec.sceneObject.transform.localPosition.z;

		Rect __r = LayoutScript.Ref.getDecorationRect ( dummyDec );

		dummyDec.toolData.obstruction = true;
		bool can = LayoutScript.Ref.setCollisions( dummyDec, true, true );
		return can;
	}

	/// <summary>
	/// returns true if there is a path node at the coordinate, counting inactive ones only if includeInactive is set
	/// </summary>
	public bool IsPathAtCoord ( Vector3 worldPos, bool includeInactive ) {
		worldPos = GetGridCoord ( worldPos );

		if ( lastNode != null && lastNode.sceneObject && GetGridCoord ( lastNode.sceneObject.transform.position ) == worldPos )
			return true;

		foreach ( var dec in MainControlScript.Instance.decorations )
			if ( dec != null && dec.toolData != null && dec.toolData.type == DecorationInfo.DecorationType.Path && dec.sceneObject && dec.sceneObject.transform.position == worldPos ) {
				if ( dec.sceneObject.activeInHierarchy || includeInactive )
					return true;
			}

		return false;
	}

	/// <summary>
	/// Needs at least one entry in tempNodes. Only the tail keeps an enabled collider; the node
	/// before it loses its collider and its grid guide is tinted white. The arrows are then
	/// refreshed, and a tail off screen leads to DraggedOffScreen.
	/// </summary>
	void RefreshLastNode () {
		lastNode = tempNodes[ tempNodes.Count - 1 ];

		nextToLastNode = null;
		if ( tempNodes.Count - 2 >= 0 ) {
			nextToLastNode = tempNodes[ tempNodes.Count - 2 ];
			if ( nextToLastNode.sceneObject ) {
				nextToLastNode.sceneObject.collider.enabled = false;
				LayoutScript.TintGridGuide ( nextToLastNode.sceneObject, Color.white, -1 );
			}
		}

		lastNode.sceneObject.collider.enabled = true;

		RefreshDirectionalArrows ( );

		if ( !MainControlScript.RefPtr.checkOnScreen ( lastNode.sceneObject.transform.position ) ) {
			DraggedOffScreen ( );
		}
	}

	/// <summary>
	/// Shows each arrow green when its neighbouring cell can take a path and hides it otherwise.
	/// The arrow pointing back at nextToLastNode is tinted red and its name gets the
	/// "DestroyLastNode" suffix, which OnPressArrowBtn reads to remove the tail instead of adding a
	/// node.
	/// </summary>
	public void RefreshDirectionalArrows ( ) {
		if ( lastNode == null || lastNode.sceneObject == null ) {
			foreach ( Transform t in directionalArrows )
				t.SetActive ( false );
			return;
		}

		Vector3 dropPos = GetGridCoord ( lastNode.sceneObject.transform.position );
		Vector3[] arrowPos = new Vector3[] {
			dropPos + (Vector3.forward * PathNode.pathNodeSize),
			dropPos + (Vector3.right * PathNode.pathNodeSize),
			dropPos + (Vector3.back * PathNode.pathNodeSize),
			dropPos + (Vector3.left * PathNode.pathNodeSize)
		};

		for ( int i=0; i<arrowPos.Length; i++ ) {
			Transform t = directionalArrows[ i ];
			// Strips the suffix added by an earlier refresh so only the current back-pointing
			// arrow carries it.
			t.name = t.name.Replace("DestroyLastNode", string.Empty);
			UIEventListener.Get ( t.gameObject );
			UITexture utex = t.FindChild ( "Image" ).GetComponent<UITexture> ( );
			if ( CanPlacePathAtCoord ( arrowPos[ i ] ) ) {
				t.SetActive ( true );
				utex.color = Color.green;
			} else {
				t.SetActive ( false );
			}

			//tint red if its next to nextToLastNode (if you need to remove the node you just placed)
			if ( nextToLastNode != null && nextToLastNode.sceneObject != null && nextToLastNode.sceneObject.transform.position != dropPos && arrowPos[ i ] == nextToLastNode.sceneObject.transform.position ) {
				utex.color = Color.red;
				t.name += "DestroyLastNode";
			}

		}

		if ( OnDirectionalArrowsRefreshed != null )
			OnDirectionalArrowsRefreshed ( directionalArrows );
	}

	//starts the deleting mode
	//start deleting a path
	void DeletePathsButton () {
		if ( debug && debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] state {1}", "PathNodesManager.DeletePathsButton", state ) );

		switch ( state ) {
		case State.initialPlacement:
			DestroyPathNode ( initialNode );
			break;
		case State.idle:
			ConfirmPathsPlacement ( );
			break;
		case State.continuousPlacement:
			ConfirmPathsPlacement ( );
			break;
		case State.deleteMode:
			//if you spam the button with confirm/cancel disabled, the cancel/confirm functions will be called anyways,
			//(as with a C++ like add event system) so it would exit with confirm/cancel-delete + exit edit mode
			SetState ( PathNodesManager.State.initialPlacement );

			return;
		}

		SetState ( State.deleteMode );
	}
	/// <summary>
	/// From initialPlacement it only moves to idle; every other state saves and leaves the editor,
	/// and deleteMode first destroys the nodes swept in that mode.
	/// </summary>
	void ConfirmButton () {
		if ( debug && debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] state {1}", "PathNodesManager.ConfirmButton", state ) );

		switch ( state ) {
		case State.initialPlacement:
			ConfirmInitialPlacement ( );
			break;
		case State.idle:
			ConfirmPathsPlacement ( );
			ExitEditPaths ( );
			break;
		case State.continuousPlacement:
			ConfirmPathsPlacement ( );
			ExitEditPaths ( );
			break;
		case State.deleteMode:
			ConfirmDeletePaths ( );
			ConfirmPathsPlacement ( );
			ExitEditPaths ( );
			break;
		}
	}
	/// <summary>
	/// Cancelling in idle or continuousPlacement destroys every node from this session and exits;
	/// in deleteMode it restores the swept nodes and creates a new initial node.
	/// </summary>
	void CancelButton () {
		if ( debug && debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] state {1}", "PathNodesManager.CancelButton", state ) );

		switch ( state ) {
		case State.initialPlacement:
			DestroyPathNode ( initialNode );
			ExitEditPaths ( );
			break;
		case State.idle:
			CancelPathsPlacement ( );
			break;
		case State.continuousPlacement:
			CancelPathsPlacement ( );
			break;
		case State.deleteMode:
			CancelDeletePaths ( );
			SetState ( PathNodesManager.State.initialPlacement );
			break;
		}
	}

	/// <summary>
	/// returns false if it couldnt be confirmed
	/// </summary>
	bool ConfirmInitialPlacement () {
		if ( initialNode == null )
			return false;

		if ( !PlacePathAtCoord ( initialNode, initialNode.sceneObject.transform.position ) ) {
			if ( debug )
				Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] cannot allow initial placement, there is something at {1}", "PathNodesManager.ConfirmInitialPlacement", initialNode.sceneObject.transform.position ) );
			return false;
		}

		DeactivateOverlappingNodes ( );

		//now we have the initial node, move to idle state and add more paths
		SetState ( PathNodesManager.State.idle );
		return true;
	}

	//confirm and go back to idle state
	void ConfirmPathsPlacement () {
		List<Decoration> paths = MainControlScript.Instance.decorations.Where ( entry => entry.toolData.type == DecorationInfo.DecorationType.Path ).ToList ( );
		for ( int i = paths.Count - 1; i >= 0; i-- ) {
			var node = paths[ i ];

			//delete overlapping'ish
			var nodes_over = paths.Count ( entry => entry.sceneObject.transform.position == node.sceneObject.transform.position );
			if ( nodes_over > 1 ) {
				DestroyPathNode ( node,false );
				paths.RemoveAt ( i );
			}
			else {
                //delete grid and reactivate everything
				if ( node.gridGuide )
					Destroy ( node.gridGuide );
                
				if ( node.sceneObject )
					node.sceneObject.SetActive ( true );
			}
		}

		PathNode.CheckAllNodes ( );
		MainControlScript.Save ( );

		lastNode = null;
		tempNodes = new List<Decoration> ( );
	}

	/// <summary>
	/// Destroys every node created this session through LayoutScript and logs an error for any it
	/// could not destroy; nodes swept in delete mode are not in this list.
	/// </summary>
	void CancelPathsPlacement () {
		foreach ( Decoration node in tempNodes ) {
			if ( !LayoutScript.Ref.destroyObject ( node.sceneObject ) ) {
				Debug.LogError("Could not destroy path decoration");
            }
			
		}

		//clear everything
		initialNode = null;
		ExitEditPaths ( );
	}

	/// <summary>
	/// Destroys each swept node without updating neighbours, then calls CheckAllNodes once for the
	/// whole batch.
	/// </summary>
	void ConfirmDeletePaths () {
		foreach ( Decoration node in nodesDeleted )
			DestroyPathNode ( node,false );

		PathNode.CheckAllNodes ( );

		nodesDeleted = new List<Decoration> ( );
	}
	/// <summary>
	/// Returns each swept node to MainControlScript's decoration list and shows it again.
	/// </summary>
	void CancelDeletePaths () {

		foreach ( Decoration node in nodesDeleted ) {
			MainControlScript.Instance.decorations.Add ( node );
			node.sceneObject.SetActive ( true );
		}

		PathNode.CheckAllNodes ( );

		nodesDeleted = new List<Decoration> ( );
	}

	/// <summary>
	/// Last cell where dragging successfully placed the initial node; zero is read as unset by
	/// SetState.
	/// </summary>
	Vector3 lastDragNodeValidCoord;
	Vector3 lastDragNodePos;
	/// <summary>
	/// Horizontal offset from the old tail to the new one after an arrow release, added to the
	/// camera so the view follows the path.
	/// </summary>
	Vector3 lastArrowPressNewNodeOffset;
	Vector3 camPosOnStartContinuousPlacement;
	Vector3 mousePosOnArrowDown;
	ObmeliaBtn btnConfirm;
	ObmeliaBtn btnCancel;
	ObmeliaBtn btnDelete;
	/// <summary>
	/// True between press and release on an arrow; OnDragArrowBtn clears it so a release that ends
	/// a long drag adds no node.
	/// </summary>
	bool arrowBtnDown;
	/// <summary>
	/// Set by ExitEditPaths and cleared by StartEditPaths; OnEscapeKeyUp reads it to avoid exiting
	/// twice.
	/// </summary>
	bool exiting;
	float lastChangeStateTime;
	/// <summary>
	/// Pressing an arrow takes camera control away; releasing it gives control back and, if the
	/// press was not turned into a drag, either removes the tail (red arrow) or adds a node one
	/// cell in the arrow's direction.
	/// </summary>
	void OnPressArrowBtn ( UnityEngine.GameObject go, bool isPressed ) {
		if ( lastNode == null || lastNode.sceneObject == null ) {
			Debug.LogError ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] {1} {2}, but there is no lastNode!", "PathNodesManager.OnPressArrowBtn", go.name, isPressed ) );
			return;
		}

		if ( debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] {1} {2}", "PathNodesManager.OnPressArrowBtn", go.name, isPressed ) );

		if ( isPressed ) {
			MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
			mousePosOnArrowDown = Input.mousePosition;
		} else {
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
			totalDrag = Vector2.zero;
		}

		if ( isPressed == false && arrowBtnDown ) {
			Vector3 nodePos = lastNode.sceneObject.transform.position;
			if ( go.name.Contains ( "DestroyLastNode" ) ) {
				DestroyPathNode ( lastNode );
				tempNodes.RemoveAt ( tempNodes.Count - 1 );
				RefreshLastNode ( );
				DeactivateOverlappingNodes ( );

				PathNode.CheckAllNodes ( );
				// The offset points from the removed node to the new tail, so the camera steps
				// back with the path.
				lastArrowPressNewNodeOffset = lastNode.sceneObject.transform.position - nodePos;
				lastArrowPressNewNodeOffset.y = 0;
			} else {
				// Red arrows carry the suffix and are handled above, so the remaining name parses
				// to a plain index: "Arrow2" gives 2, which is back.
				int arrowName = go.name.Replace("Arrow", string.Empty).Int ( );
				switch ( arrowName ) {
				case 0:
					nodePos = GetGridCoord ( nodePos + ( Vector3.forward * PathNode.pathNodeSize ) );
					break;
				case 1:
					nodePos = GetGridCoord ( nodePos + ( Vector3.right * PathNode.pathNodeSize ) );
					break;
				case 2:
					nodePos = GetGridCoord ( nodePos + ( Vector3.back * PathNode.pathNodeSize ) );
					break;
				case 3:
					nodePos = GetGridCoord ( nodePos + ( Vector3.left * PathNode.pathNodeSize ) );
					break;
				default:
					Debug.LogError ( "Unknown arrow button pressed: " + go.name, go );
					return;
				}

				// The offset is computed before creation, one cell in the arrow's direction with y
				// cleared.
				lastArrowPressNewNodeOffset = nodePos - lastNode.sceneObject.transform.position;
				lastArrowPressNewNodeOffset.y = 0;
				CreateNewPathNode ( nodePos );
			}

			MainControlScript.Instance.CameraToDrag.transform.position += lastArrowPressNewNodeOffset;
		}

		arrowBtnDown = isPressed;
	}

	/// <summary>
	/// Sum of drag deltas since the last arrow release, which sets it back to zero.
	/// </summary>
	Vector2 totalDrag;
	/// <summary>
	/// Switching to continuous placement clears arrowBtnDown first, so the later release neither
	/// adds nor removes a node. On a 1080-pixel-wide screen the threshold is 324 pixels.
	/// </summary>
	void OnDragArrowBtn ( UnityEngine.GameObject go, Vector2 delta ) {
		totalDrag += delta;
		// Once the total drag since the press exceeds 30% of the screen width, the arrow press
		// turns into drag placement.
		if ( arrowBtnDown && totalDrag.magnitude > Screen.width * 0.3f ) {
			if ( debug )
				Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] mouse has moved too far, entering State {1}", "PathNodesManager.Update_idle", State.continuousPlacement ) );
			arrowBtnDown = false;
			SetState ( State.continuousPlacement );
		}
	}
	/// <summary>
	/// Only a press on the current tail while idle starts continuous placement; presses on other
	/// nodes or in other states are ignored.
	/// </summary>
	void OnPressNode ( GameObject go, bool isPressed ) {
		if ( state != PathNodesManager.State.idle )
			return;

		if ( lastNode == null || lastNode.sceneObject != go )
			return;

		if ( debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] {1} {2}", "PathNodesManager.OnPressNode", go.name, isPressed ) );

		if ( isPressed ) {
			SetState ( PathNodesManager.State.continuousPlacement );
		}
	}

	/// <summary>
	/// Null is ignored. Obstruction is set to true before the layout clean-up and removal calls
	/// run. Pass updateAllNodes false when destroying several nodes and call CheckAllNodes once
	/// afterwards.
	/// </summary>
	void DestroyPathNode ( Decoration dec, bool updateAllNodes=true ) {
		if ( dec != null ) {
			dec.toolData.obstruction = true;
			LayoutScript.Ref.cleanUpSceneObject(dec);
			LayoutScript.Ref.destroyDecoration ( dec );
			if ( dec.sceneObject )
				Destroy ( dec.sceneObject );

			if ( updateAllNodes )
				PathNode.CheckAllNodes ( );
		}
	}

	/// <summary>
	/// Clears pending touches and disables game input until every touch and the mouse button are
	/// released, then drops to idle and centres the camera on the tail.
	/// </summary>
	void DraggedOffScreen () {
		//disable input while transitioning
		MainControlScript.Instance.GameInput.Touches = null;
		MainControlScript.Instance.GameInput.enabled = false;
		StartCoroutine ( GameUtil.OnWaitForRoutine ( StartCoroutine ( WaitForNoMouseClick ( ) ), ( ) => {
			MainControlScript.Instance.GameInput.enabled = true;
		} ) );

		SetState ( PathNodesManager.State.idle );
		CenterCameraOnLastNode ( );
	}

	void CenterCameraOnLastNode () {
		if ( lastNode != null && lastNode.sceneObject ) {
			MainControlScript.RefPtr.camLookHere ( lastNode.sceneObject.transform.position, true );
		}
	}

	/// <summary>
	/// Yields once per frame while any touch or the left mouse button is held, so wrapping it with
	/// OnWaitForRoutine runs a callback after release.
	/// </summary>
	IEnumerator WaitForNoMouseClick () {
		while ( Input.touchCount > 0 || Input.GetMouseButton ( 0 ) ) {
			yield return 0;
		}

		if ( debug )
			Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] No more Mouse Click", "PathNodesManager.WaitForNoMouseClick" ) );

	}

	/// <summary>
	/// returns the click controller of the node being dragged, or null if there is no node
	/// </summary>
	ClickControllerScript UpdateDragNode ( Decoration node ) {
		if ( node == null || node.sceneObject == null )
			return null;

		ClickControllerScript cc = node.sceneObject.GetComponent<ClickControllerScript> ( );
		cc.check = true;
		cc.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
		if ( cc.state == ClickControllerScript.ClickStates.Clicked ) {
			// On the first click the dragged node is left out, so it is not hidden by whatever
			// shares its cell.
			DeactivateOverlappingNodes ( node );
		}
		if ( cc.state == ClickControllerScript.ClickStates.Released || cc.state == ClickControllerScript.ClickStates.ReleasedOff || cc.state == ClickControllerScript.ClickStates.Dragging ) {
			//round with gridGuide
			Vector3 worldPos = GetGridCoord ( node.sceneObject.transform.position );
			if ( cc.state == ClickControllerScript.ClickStates.Released || cc.state == ClickControllerScript.ClickStates.ReleasedOff || Vector3.Distance ( node.sceneObject.transform.position, lastDragNodePos ) > PathNode.pathNodeSize ) {
				if ( PlacePathAtCoord ( node, GetGridCoord ( worldPos ) ) ) {
					if ( cc.state != ClickControllerScript.ClickStates.Dragging )
						DeactivateOverlappingNodes ( );//otherwise freaks out everything
					lastDragNodeValidCoord = GetGridCoord ( worldPos );
					// A successful placement during the drag lifts the node 0.2 units above the
					// snapped height.
					if ( cc.state == ClickControllerScript.ClickStates.Dragging )
						node.sceneObject.transform.Translate ( Vector3.up * 0.2f );
				} else if ( cc.state == ClickControllerScript.ClickStates.Released || cc.state == ClickControllerScript.ClickStates.ReleasedOff ) {
					PlacePathAtCoord ( node, lastDragNodeValidCoord );
					DeactivateOverlappingNodes ( );
				}

				RefreshDirectionalArrows ( );
				lastDragNodePos = node.sceneObject.transform.position;
			}
		}

		return cc;
	}

	/// <summary>
	/// Keeps the arrows root on the tail node each frame.
	/// </summary>
	void UpdateDirectionalArrows () {
		if ( lastNode == null || lastNode.sceneObject == null ) {
			return;
		}

		directionalArrowsRoot.position = lastNode.sceneObject.transform.position;
	}

	/// <summary>
	/// Re-enables the tail's collider and updates its red or flashing highlight, using
	/// CanPlacePathAtCoord as the validity test, then runs the handler for the current state.
	/// </summary>
	void Update () {
		UpdateDirectionalArrows ( );

		if ( lastNode != null && lastNode.sceneObject ) {
			//it gets disabled when dragging off screen. 
			lastNode.sceneObject.collider.enabled = true;

			if ( !MainControlScript.parkSceneController.UpdateCheckRedHighlight ( lastNode,
								Vector2.zero,
								false, /*< forceRedHighlightIfInvalid */
								CanPlacePathAtCoord/*< canPlaceDecoration */ ) ) {
				//this node is fine
				MainControlScript.parkSceneController.UpdateFlashyEditObject ( lastNode.sceneObject );
			}
		}

		switch ( state ) {
		case State.initialPlacement:
			Update_initialPlacement ( );
			break;
		case State.idle:
			Update_idle ( );
			break;
		case State.continuousPlacement:
			Update_continuousPlacement ( );
			break;
		case State.deleteMode:
			Update_deleteMode ( );
			break;
		}
	}

	/// <summary>
	/// Camera control is free only while the initial node is not being clicked or dragged.
	/// </summary>
	void Update_initialPlacement() {
		if ( initialNode == null || initialNode.sceneObject == null )
			return;

		ClickControllerScript cc = UpdateDragNode ( initialNode );
		//initialnode is forced to check, see UpdateDragNode
		if ( cc == null || cc.state == ClickControllerScript.ClickStates.Idle )
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
		else
			MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;

		// A touch on the world moves the initial node to the snapped touch cell if that cell is
		// free, then hides the overlaps.
		if ( MainControlScript.Instance.TouchedWorld ) {
			Vector3 potentialPathCoord = GetGridCoord ( MainControlScript.Instance.fingerTouchPos[ 0 ] );
			//adjust last node
			if ( potentialPathCoord != initialNode.sceneObject.transform.position ) {
				if ( debug )
					Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] initialNode tries to move from {1} to {2}", "PathNodesManager.Update_initialPlacement", initialNode.sceneObject.transform.position, potentialPathCoord ) );

				if ( PlacePathAtCoord ( initialNode, potentialPathCoord ) )
					DeactivateOverlappingNodes ( );

			}
		}
	}
	void Update_idle () {
		//nothing to do really!
	}
	/// <summary>
	/// Projects the pointer onto the drag plane and snaps it. The CanUpdateContinuousPlacementInput
	/// handler can veto the cell. Moving back onto the node before the tail removes the tail.
	/// Otherwise a node is added only if the cell is exactly one node size from the tail and free:
	/// with size s and the tail at (0,0,0), (s,0,0) adds a node, while (s,0,s) at about 1.41 s and
	/// (2s,0,0) are ignored.
	/// </summary>
	void Update_continuousPlacement () {
		if ( lastNode == null || lastNode.sceneObject == null ) {
			return;
		}

		RaycastHit __h = new RaycastHit ( );
		if ( MainControlScript.Instance.CameraDragPlane.collider.Raycast ( MainControlScript.Instance.CameraToDrag.ScreenPointToRay ( Input.mousePosition ), out __h, float.MaxValue ) ) {
			Vector3 maybenewnode = GetGridCoord ( __h.point );
			Vector3 lastNodePos = lastNode.sceneObject.transform.position;

			if ( CanUpdateContinuousPlacementInput != null && !CanUpdateContinuousPlacementInput ( maybenewnode ) )
				return;

			if ( nextToLastNode != null && nextToLastNode.sceneObject && maybenewnode == nextToLastNode.sceneObject.transform.position ) {
				if ( debug )
					Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] dragged over to nextToLastNode at {1}, deleting lastNode at {2}", "PathNodesManager.Update_continuousPlacement", maybenewnode, lastNodePos ) );

				DestroyPathNode ( lastNode );
				tempNodes.RemoveAt ( tempNodes.Count - 1 );
				RefreshLastNode ( );
				DeactivateOverlappingNodes ( );
			} else if ( Vector3.Distance ( maybenewnode, lastNodePos ) == PathNode.pathNodeSize && CanPlacePathAtCoord ( maybenewnode ) ) {
				if ( debug )
					Debug.Log ( Time.realtimeSinceStartup + "\t" + string.Format ( "[{0}] create new node from drag at {1}", "PathNodesManager.Update_continuousPlacement", maybenewnode ) );
					
				CreateNewPathNode ( maybenewnode );
			}
		}
	}
	/// <summary>
	/// While the button or a single touch is held, the camera is locked and every path node under
	/// the snapped pointer cell is removed from the layout, hidden and queued for confirm or
	/// cancel.
	/// </summary>
	void Update_deleteMode () {
		//ignore input right after entering the state, so the press that entered it doesnt delete anything
		if ( Time.realtimeSinceStartup - lastChangeStateTime < 0.3f ) {
			MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
			return;
		}

		bool mouseOrTouchButtonDown = false;

		// Touch platforms count one touch, desktop and web players the left mouse button, and any
		// other platform either of them.
		switch ( Application.platform ) {
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
		case RuntimePlatform.NaCl:
		case RuntimePlatform.MetroPlayerX86:
		case RuntimePlatform.MetroPlayerX64:
		case RuntimePlatform.MetroPlayerARM:
		case RuntimePlatform.BlackBerryPlayer:
			mouseOrTouchButtonDown = Input.touchCount == 1;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.OSXDashboardPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.FlashPlayer:
		case RuntimePlatform.WP8Player:
		case RuntimePlatform.TizenPlayer:
		case RuntimePlatform.SamsungTVPlayer:
			mouseOrTouchButtonDown = Input.GetMouseButton ( 0 );
			break;
		case RuntimePlatform.LinuxPlayer:
		default:
			mouseOrTouchButtonDown = Input.GetMouseButton ( 0 ) || Input.touchCount == 1;
			break;
		}

		if ( mouseOrTouchButtonDown ) {
			MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;

			RaycastHit __h = new RaycastHit ( );
			if ( !MainControlScript.Instance.CameraDragPlane.collider.Raycast ( MainControlScript.Instance.CameraToDrag.ScreenPointToRay ( Input.mousePosition ), out __h, float.MaxValue ) )
				return;

			Vector3 maybenewnode = GetGridCoord ( __h.point );
			List<Decoration> temp = new List<Decoration> ( );
			List<Decoration> pathsOnly = MainControlScript.Instance.decorations.Where ( entry => entry.toolData.type == DecorationInfo.DecorationType.Path ).ToList ( );

			// getDecorationsAtPos fills temp with the path decorations at the cell and reports
			// whether it found any.
			if ( LayoutScript.Ref.getDecorationsAtPos ( maybenewnode, pathsOnly, temp ) ) {
				foreach ( Decoration dec in temp ) {
					//only hide the node here, it is destroyed for good when the deletion is confirmed
					LayoutScript.Ref.destroyDecoration ( dec );
					dec.sceneObject.SetActive ( false );

					nodesDeleted.Add ( dec );
				}

				PathNode.CheckAllNodes ( );
			}

		} else {
			MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
		}


	}


	/// <summary>
	/// Cells already found blocked during one PlacePathAtNearestCoord search; only the keys are
	/// read and every value stored is false.
	/// </summary>
	Dictionary<Vector3, bool> invalidCoords = new Dictionary<Vector3, bool> ( );
	#endregion
}
