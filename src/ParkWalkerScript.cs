/*
 * Drives one park NPC on top of an A* pathfinding agent through a small state machine of idle,
 * wandering and going-to-building states. SetState applies each state's animation and movement
 * flags and hands any "Destination" to the agent, and Update runs the per-state logic every frame.
 * When a path is set, movement stays off until the walker has turned to face the path; arrival
 * then comes back through the agent's reached-destination event. All walkers share a list on the
 * park scene controller, a static path-refresh flag and a static once-per-frame graph-scan guard.
 * Camera close-ups and park edits pause the walker or snap it onto the nearest graph node.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.IO;
using System;
using System.Collections.Generic;
using Pathfinding;

[RequireComponent(typeof(AstarAIScript))]
public class ParkWalkerScript : MonoBehaviour {
	/// <summary>
	/// When false, Init also forces every instance's debugThis off, so per-walker logging needs
	/// this flag on first.
	/// </summary>
	[System.NonSerialized] static bool debug = false;
	
	/// <summary>
	/// Static and shared by all walkers; the first walker whose Update sees it set while no
	/// recalculation is running clears it and may trigger a layout path recalculation.
	/// </summary>
	public static bool refreshAllWalkerPaths = false; 
	public static float lastRefreshAllPathsTime = 0f;
	public static void RefreshAllPaths() 
	{
		if( debug ) {
			Debug.Log( Time.realtimeSinceStartup + "\t[ParkWalkerScript.RefreshAllPaths]"
				.Frmt() );
		}
		
        refreshAllWalkerPaths = true;
    }
	/// <summary>
	/// Returns true only when Plugins.m exists and its five-second average frame rate is at least
	/// 30, so path refreshes are only requested when the game is running smoothly.
	/// </summary>
	public static bool ShouldRefreshAllPaths() 
	{
		if( Plugins.m && Plugins.m.fpsAverageOver5Sec >= 30 ) {
			return true;
		}
		
        return false;
    }
    
    /// <summary>
    /// Static guard so that several walkers snapping in the same frame share a single A* graph
    /// scan.
    /// </summary>
    static bool didAstarScanCheckForTeleportThisFrame = false;
	
	public enum WalkerState
	{
		IdleHome, IdleNotHome, LongTermIdleNotHome,
		Wander, GoToBuilding, Static
	}

	/// <summary>
	/// When set, called on arrival; returning true skips the default turn-to-camera and
	/// go-idle-or-rewander behaviour.
	/// </summary>
	public System.Func<bool> OnDestinationReachedOverrideBehavior = null;
	
	/// <summary>
	/// Swarmers never go home: an unreachable or reached destination makes them pick a new random
	/// wander spot instead.
	/// </summary>
	public bool swarmer = false;
	
	public bool debugThis = false;
	
    public float walkSpeed = 5;
    public float runSpeed = 10;
    public float rotateSpeedWalking = 360;
    public float rotateSpeedRunning = 360;
    /// <summary>
    /// Holds the rotate speed to restore after a close-up zoom; SetRunningEnabled also refreshes
    /// it.
    /// </summary>
    internal float preZoomInRotateSpeed = 360;
	
	public bool runningEnabledDefaultValue = false;
	
	internal bool inited = false;
	
	// Cached References
	internal AstarAIScript AstarScript = null;
	internal ViewableItem data = null;
	internal ddCharacter ddChar = null;
	internal ddCharacterModel model = null;
	internal Transform home = null;

	/// <summary>
	/// Persists across SetState calls: once "Animation Control Enabled" turns it off, SetAnim does
	/// nothing until a later Data turns it back on.
	/// </summary>
	internal bool hasAnimationControl = true;
	
	internal Node currentNode = null;
      internal Node previousNode = null;
      
      // state
      internal WalkerState state = WalkerState.IdleHome;
      internal WalkerState oldState = WalkerState.IdleHome;
      /// <summary>
      /// Countdown in seconds used by the idle states to decide when to try walking again; the
      /// zoom-in handler sets it to 5.
      /// </summary>
      float nextTryWalkTimer = 0;
      int currentNodeOldPenalty = 0;
      bool zoomedInOn = false;
      bool wasEnabledB4ZoomIn = false;
      bool updateStuckWasEnabled;
      bool runningEnabled = false;
	
	float timeSpentNotMoving = 0;
      float currentStateTimer = 0;
      
      void Start() {
      	Init();
      }
      /// <summary>
      /// Guarded so it runs once; SetState calls it too, so a walker configured before Start is
      /// still registered and bound to its agent.
      /// </summary>
      public void Init() {
      	
      	if( inited ) {
      		return;
      	}
      	
      	inited = true;
      	
      	AstarScript = GetComponent<AstarAIScript>();
      	ddChar = GetComponent<ddCharacter>();
      	
      	SetRunningEnabled( runningEnabledDefaultValue );
      	
      	MainControlScript.parkSceneController.npcParkWalkers.Add( this );

      	// The spawn parent is kept as home and the walker is then unparented, which is what later
      	// code takes as a free roaming walker.
      	home = transform.parent;
      	transform.parent = null;
      	
      	AstarScript.OnReachedDestination += OnDestinationReached;
      	
      	ParkSceneScript.m.OnEditConfirmed += OnParkEditConfirmed;
      	
      	// A walker spawned while a loading screen exists and whose character is unlocked waits to
      	// be snapped onto the graph until A* and the layout are ready in Update.
      	if( LoadingScreenScript.m && ddChar && ddChar.unlocked ) {
	      	snapToWalkableGridCoordWhenReady = true;
      	}
      	
      	if( !debug ) {
      		debugThis = false;
      	}
      }
      
      void OnDestroy() {
      	if( AstarScript ) {
      		AstarScript.OnReachedDestination -= OnDestinationReached;
      	}
      	
      	if( ParkSceneScript.m ) {
	      	ParkSceneScript.m.npcParkWalkers.Remove( this );
	      	ParkSceneScript.m.OnEditConfirmed -= OnParkEditConfirmed;
      	}
      }
      
      public void Setup(ViewableItem Data) {
	      data = Data;
      	
      }
	public void SetupModel(ViewableItem Data) {
		model = ddCharacterModel.CreateModel( Data, transform, false );
	}
	
	/// <summary>
	/// Switches the agent between walk and run speed and rotation, and records the result as the
	/// rotate speed to restore after a zoom.
	/// </summary>
	public void SetRunningEnabled(bool canRun) {
      	runningEnabled = canRun;
      	if( runningEnabled ) {
	      	AstarScript.speed = runSpeed;
	      	AstarScript.rotateSpeed = rotateSpeedRunning;
      	} else {
	      	AstarScript.speed = walkSpeed;
	      	AstarScript.rotateSpeed = rotateSpeedWalking;
      	}
      	preZoomInRotateSpeed = AstarScript.rotateSpeed;
	}
	
	/// <summary>
	/// Picks a random reachable map point and enters Wander with it serialized as the "Destination"
	/// entry.
	/// </summary>
	public void pickNewWanderSpot() {
		
		Vector3 destinationVec = GetRandomDestination();
				              	
		SetState(  WalkerState.Wander
				 , new SerializableSortedStrings( "Destination", destinationVec.Serialize() )
				 , null 
				 );
	}
      
      
      /// <summary>
      /// Optional Data can carry "Animation Control Enabled", "Animation" (parsed as a ddCharAnims
      /// name) and "Destination"; variations are passed on to the model's animation call.
      /// </summary>
      public void SetState( WalkerState newState, SerializableSortedStrings Data = null, ddCharAnimVariationData[] variations = null ) {
      	
      	Init();
      	
      	if( debug || debugThis ) {
	      	Debug.Log( Time.realtimeSinceStartup + "\t[ParkWalkerScript.SetState] {0} {1} ==> {2}"
		      .Frmt( name, oldState, newState ), this  );
      	}
      	switch( state ) {
      		case WalkerState.IdleHome:
	      		
	      		break;
      		case WalkerState.IdleNotHome:
	      		
	      		break;
      		case WalkerState.LongTermIdleNotHome:
	      		
	      		break;
	      		
      		case WalkerState.Wander:
	      		break;
      		case WalkerState.GoToBuilding:
	      		
	      		break;
      	}
      	
      	// The state timer restarts at zero, which UpdateIdleToMovement reads as the first frame of
      	// the new state.
      	oldState = state;
      	state = newState;
      	currentStateTimer = 0f;
      	
      	ddCharAnims nextAnim = ddCharAnims.Idle;
      	bool setAnim = false;
      	
      	if( Data != null ) {
            	if( Data.Exists( "Animation Control Enabled" ) ) {
                		hasAnimationControl = Data["Animation Control Enabled"].Bool();
	      	}
            	if( hasAnimationControl && Data.Exists( "Animation" ) ) {
	            	nextAnim = (ddCharAnims)Enum.Parse( typeof(ddCharAnims), Data["Animation"] );
		      	// A Static animation is not applied, so the state's default animation is used
		      	// instead.
		      	if( nextAnim != ddCharAnims.Static ) {
		      		setAnim = true;
		      	}
      		}
      	}

      	switch( state ) {
      		case WalkerState.IdleHome:
	      		
      		// The idle cases fall through to one shared block that plays the idle or requested
      		// animation and stops movement while still allowing rotation.
      		case WalkerState.IdleNotHome:
	      		
      		case WalkerState.LongTermIdleNotHome:
	      		ddCharAnims animState = ddCharAnims.Idle;
	      		if( setAnim ) {
		      		animState = nextAnim;
	      		}
	      		
		      		
      			SetAnim( animState, variations );
	      		
      			AstarScript.movementEnabled = false;
      			AstarScript.rotationEnabled = true;
      			
      			UpdateMyNodes();
      			
      			switch( state ) {
      				case WalkerState.IdleHome:
		      			
		      			break;
      				case WalkerState.IdleNotHome:
		      			
		      			break;
      				case WalkerState.LongTermIdleNotHome:
		      			// Long-term idle also freezes rotation and disables the agent's stuck
		      			// handling.
		      			AstarScript.allowUpdateStuck = false;
		      			AstarScript.rotationEnabled = false;
		      			break;
      			}
	      		
		      		break;
		      		
      		case WalkerState.Wander:
      		case WalkerState.GoToBuilding:
      			ddCharAnims walkOrRunState = (runningEnabled ? ddCharAnims.Run : ddCharAnims.Walk);
	      		if( setAnim ) {
		      		walkOrRunState = nextAnim;
	      		}
	      		SetAnim( walkOrRunState, variations );
	      		
	      		// Movement stays off even with a path; UpdateIdleToMovement turns it on once the
	      		// walker faces along the path, so both flags are reset here for the new trip.
	      		AstarScript.movementEnabled = false;
	      		
			waitingToFacePathTargetCR = null;
			didIdleToMovementProcedure = false;
	      		AstarScript.rotationEnabled = true;
	      		AstarScript.allowUpdateStuck = true;
	      		
	      		if( Data != null && Data.Exists( "Destination" ) ) {
					Vector3 destination = Data["Destination"].Vector();
					
					Path path = AstarScript.SetTargetDestination( destination );
					
					// On an unreachable target a normal walker falls back to IdleHome, while a
					// swarmer retries with a new random spot and returns, skipping the rest of
					// this call.
					if( path.error ) {
						if( !swarmer ) {
							Debug.LogWarning( "Cannot reach Destination position " + destination, this );
					      	SetState( WalkerState.IdleHome );
						} else {
							// this is a swarmer, pick a new wander spot instead of going home
							
							Debug.LogWarning("cannot reach destination, trying a new random one");
							
					      	pickNewWanderSpot();
					      	
					      	return;
						}
					}				
				} else {
					
					// With no Destination the agent keeps its current target and is allowed to
					// move at once.
					AstarScript.movementEnabled = true;
				}
		      		
		      		break;
      	}
      }
      
      /// <summary>
      /// Emote requests are dropped while the model plays anything other than Idle or Emote, and
      /// while the walker is still turning to face its path.
      /// </summary>
      public void SetAnim(ddCharAnims animState, ddCharAnimVariationData[] variations = null) {
	    
      	if( !hasAnimationControl ) {
      		return;
      	}
      	
      	if( animState == ddCharAnims.Emote ) {
	      	// any emote, need to check if one is playing and stop if one is
	      	if( model.currentAnim != ddCharAnims.Idle && model.currentAnim != ddCharAnims.Emote ) {
	      		return;
	      	}
	      	
	      	if( waitingToFacePathTargetCR != null ) {
	      		return;
	      	}
      	}
      	
      	if( animState == ddCharAnims.Emote ) {
	      	if( model.currentAnim == ddCharAnims.Walk || model.currentAnim == ddCharAnims.Run ) {
		      	return;
	      	}
      	}
      	
      	model.SetAnim( animState, variations );
      }
      
      /// <summary>
      /// Yields each frame until the agent reports it is waiting on a path-complete callback.
      /// </summary>
      public IEnumerator WaitForPathCompleteCR() {
      	
      	while( !AstarScript.waitingOnPathCompleteCallback ) {
      		yield return null;
      	}
      	
      }
      /// <summary>
      /// Ends only after the agent has had no target direction or has faced it for 0.05 seconds in
      /// a row; any frame not facing resets the timer, so turning 0.03 s, drifting off, then 0.05 s
      /// more takes at least 0.08 s.
      /// </summary>
      public IEnumerator WaitForFaceTargetCR() {
      	
      	
      	float timer = 0f;
      	while( timer < 0.05f ) {
	      	if( AstarScript.targetForward == Vector3.zero || AstarScript.facingTargetForward ) {
		      	timer += Time.deltaTime;
	      	} else {
		      	timer = 0f;
	      	}
		      	
		      	yield return null;
		}
	}
	
		
	
      
      /// <summary>
      /// Places the main prop with its offset, starts the animation through TryPlayAnimData and
      /// reports success or failure through the callbacks.
      /// </summary>
      public IEnumerator PlayAnimCR( ddAnimData data, Action OnSuccessCallback = null, Action OnFailedCallback = null, Func<bool> StopAnimation = null ) {
      	
	      if( data != null && data.MainProp != null ) {
	      	data.MainProp.transform.localPosition = data.MainPropPosition;
		      data.MainProp.transform.localPosition += data.mainPropOffset;
	      }
	      
	      // On failure the failure callback runs and the coroutine ends before any wait, so
	      // effects and props are not destroyed here.
	      if( !TryPlayAnimData( data ) ) {
	      	if( OnFailedCallback != null ) {
	      		OnFailedCallback();
	      	}
	      	yield break;
	      }
	      
			if( OnSuccessCallback != null ) {
	      	OnSuccessCallback();
	      }
			
			// a little extra wait time to ensure that the anim is staring to play
			yield return new WaitForSeconds( 0.1f );
			
			
			// now loop to wait for the animation to end
		 	
		 	float timeOut = data.GetDuration();
		 	
	      	// Keeps waiting while animator layer 0 is in a transition or its current state is
	      	// named after the animation, and stops early if StopAnimation returns true.
	      	while(    model.anim.IsInTransition(0) 
	      			|| model.anim.GetCurrentAnimatorStateInfo(0).IsName( data.anim.ToString() ) 
	      		  ) {
		     	
		     	if( StopAnimation != null && StopAnimation() ) {
		     		break;
		     	}
		     	
		     	// The duration timeout is only counted down when enabled and positive; for
		     	// example, a 2 s duration ends the wait about 2 s after the 0.1 s lead-in even if
		     	// the state is still playing.
		     	if( data.enableTimeOutFromDuration && timeOut > 0 && (timeOut -= Time.deltaTime) <= 0 ) {
		     		break;
		     	}
		     	
		     	yield return null;
	      	}
	      	
	      	// Cleanup runs on every path that got past a successful start: normal end, stop
	      	// request or timeout.
	      	data.DestroyEffect();
	      	data.DestroyProp();
      	
      }
      
      /// <summary>
      /// Returns false for a missing animation or one without a name; otherwise records "Animation"
      /// in data (a caller's dictionary is changed in place), enters the animation's walker state
      /// and creates its effect and prop.
      /// </summary>
      public bool TryPlayAnimData( ddAnimData animData, SerializableSortedStrings data = null ) {
      	
      	if( animData == null || string.IsNullOrEmpty( animData.name ) ) {
	      	return false;
      	}
      	
      	if( data == null )
	      	data = new SerializableSortedStrings();
	      
	      // Save data to reference later
	      data.Add( "Animation", animData.anim.ToString() );
	      	animData.generatedData = data;
	      
	      SetState(  animData.walkerState
	      		 , data
	      		 , animData.animationVariation );
	      
	      	// Effects attach to the parent when there is one, otherwise to the walker itself;
	      	// props always attach to the walker.
	      	Transform tempHomeTransform = transform.parent;
	      	if( !tempHomeTransform ) {
		      	tempHomeTransform = transform;
	      	}
	      	animData.CreateEffect( tempHomeTransform, ddChar );	      	
	      	animData.CreateProp( transform, ddChar );
		
		return true;
      }
	
	/// <summary>
	/// Counts walkers in IdleNotHome, Wander or GoToBuilding as active; IdleHome,
	/// LongTermIdleNotHome and Static do not count, and this walker is excluded when includeThis is
	/// false.
	/// </summary>
	int GetTotalNumberWalkersActive(bool includeThis) {
		return MainControlScript.parkSceneController.npcParkWalkers.Count( delegate(ParkWalkerScript entry) {
			bool test = false;
			switch( entry.state ) {
      			case WalkerState.IdleHome:
      			case WalkerState.LongTermIdleNotHome:
      				test = false;
				break;
      			case WalkerState.IdleNotHome:
      			case WalkerState.Wander:
      			case WalkerState.GoToBuilding:
	      			test = true;
				break;
      		}
      		
      		if( !includeThis && entry == this ) {
      			test = false;
      		}
      		
      		return test;
		} );
	}
	
	/// <summary>
	/// Chooses a random path decoration, takes its grid coordinate and looks for the nearest
	/// walkable node in the same graph area as the walker's current node, so the target can be
	/// reached.
	/// </summary>
	void SetTargetToRandomPathDecoration() {
      	List<Decoration> possTargs = LayoutScript.Ref.GetDecorationsOfType( DecorationInfo.DecorationType.Path, false );
      	
      	if( possTargs.Count == 0 ) {
      		return;
      	}
      	
      	Vector3 targCell = new Vector3();
      	Node startNode = (Node)AstarPath.active.GetNearest( transform.position ).node;
      	Node targ;
      	
      	Transform tempTrans = possTargs[UnityEngine.Random.Range(0, possTargs.Count)].sceneObject.transform;
		targCell = PathNodesManager.GetGridCoord( tempTrans.position );
      	
		NNConstraint constraint = NNConstraint.Default;
		constraint.area = startNode.area; 
		constraint.constrainArea = true;
		constraint.constrainWalkability = true;
      	targ = (Node)AstarPath.active.GetNearest( targCell, constraint, startNode ).node;
      	if( targ == null ) {
      		return;
      	}
      	
      	AstarScript.SetTargetDestination( (Vector3)targ.position );
		
		// The state is written directly rather than through SetState, so no animation or movement
		// flags change here.
		state = WalkerState.Wander;
	}
	
      
	/// <summary>
	/// The agent's event may fire for other agents, so only this walker's own agent is handled.
	/// </summary>
	void OnDestinationReached(AstarAIScript ai) {
		
		if( ai != AstarScript )
			return;
		bool overrideDefaultBehavior = false;
		if( OnDestinationReachedOverrideBehavior != null ) {
			overrideDefaultBehavior = OnDestinationReachedOverrideBehavior();
		}
		
		if( debugThis ) {
			Debug.Log( Time.realtimeSinceStartup + "\t[ParkWalkerScript.OnDestinationReached] {0}, override default behavior = {1}"
					.Frmt( name, overrideDefaultBehavior ), this );
		}
		
		if( !overrideDefaultBehavior ) {
			// turn toward camera
			Vector3 camDir = MainControlScript.Instance.CameraToDrag.transform.position - ai.CacheTransform.position;
			// The camera direction is flattened to the ground plane so the walker only turns
			// around the vertical axis.
			camDir.y = 0;
			ai.SetTargetForward( camDir.normalized );
			
			if( swarmer ) {
				pickNewWanderSpot();
				// A swarmer returns right after choosing its next spot, so the path-refresh check
				// below runs only for non-swarmers or overridden arrivals.
				return;
			} else {
				SetState( WalkerState.IdleHome );
			}
		}
		
		if( ShouldRefreshAllPaths() ) {
			refreshAllWalkerPaths = true;
		}
	}
      
      /// <summary>
      /// Saves the rotate speed and stuck setting, slows turning to 180, stops movement and
      /// animation speed, turns toward the camera and disables the component so Update stops;
      /// OnCloseUpCameraZoomOut relies on these saved values, so the two must be called in that
      /// order.
      /// </summary>
      void OnCloseUpCameraZoomIn() {
      	
      	preZoomInRotateSpeed = AstarScript.rotateSpeed;
      	AstarScript.rotateSpeed = 180;
      	zoomedInOn = true;
      	
      	AstarScript.movementEnabled = false;
      	Vector3 camDir = MainControlScript.Instance.CameraToDrag.transform.position - transform.position;
		camDir.y = 0;
		AstarScript.SetTargetForward( camDir.normalized );
		
      	model.SetSpeedNormalized( 0f );
      	updateStuckWasEnabled = AstarScript.allowUpdateStuck;
      	AstarScript.allowUpdateStuck = false;
      	wasEnabledB4ZoomIn = enabled;
      	enabled = false;
      	// Gives the walker five seconds after re-enabling before an idle state tries to walk
      	// again.
      	nextTryWalkTimer = 5f;
      	
      }
      /// <summary>
      /// Re-enables the component only if it was enabled before the zoom, and resumes movement only
      /// for the moving states.
      /// </summary>
      void OnCloseUpCameraZoomOut() {
      	zoomedInOn = false;
      	if( wasEnabledB4ZoomIn )
      		enabled = true;
      	
      	AstarScript.rotateSpeed = preZoomInRotateSpeed;
      	
      	switch( state ) {
      		case WalkerState.IdleHome:
      		case WalkerState.IdleNotHome:
      		case WalkerState.LongTermIdleNotHome:
      			AstarScript.movementEnabled = false;
		      	break;
      		case WalkerState.Wander:
      		case WalkerState.GoToBuilding:
	      		AstarScript.movementEnabled = true;
	      		break;
      	}
      	AstarScript.allowUpdateStuck = updateStuckWasEnabled;
      }
      
      bool snapToWalkableGridCoordWhenReady = false;
      
      /// <summary>
      /// Only free roaming walkers are snapped after a park edit, and locked characters are left
      /// where they are.
      /// </summary>
      void OnParkEditConfirmed(GameObject editObj) {
      	if( transform.parent != null ) {
	      	// only do this if a free roller
	      	return;
      	}
      	// dont do this when there are characters locked, dont want to lock characters in buildings
      	if( ddChar && !ddChar.unlocked ) {
	      	return;
      	}
      	
      	SnapToWalkableGridCoord();
      }
      
      /// <summary>
      /// Moves the walker onto the closest graph node after the graph may have changed, starting
      /// from its last known node rather than its current position when one exists.
      /// </summary>
      public void SnapToWalkableGridCoord() {
      	snapToWalkableGridCoordWhenReady = false;
      	
      	Node oldNode = currentNode;
      	Vector3 startPos = transform.position;
      	if( oldNode != null ) {
	      	startPos = (Vector3)oldNode.position;
      	}
      	
      	// The flag is cleared after a 0-second InvokeGPC, so the next frame can scan again.
      	if( !didAstarScanCheckForTeleportThisFrame ) {
      		didAstarScanCheckForTeleportThisFrame = true;
	      	AstarPath.active.Scan();
	      	this.InvokeGPC( 0, ()=>{ didAstarScanCheckForTeleportThisFrame = false; } );
      	}
      	
      	Node newNode = AstarScript.GetClosestNode( startPos );
      	
      	if( debug || debugThis ) {
	      	if( oldNode != null && newNode.position != oldNode.position ) {
		      	Debug.LogError( "Detected building placed on {0}, teleporting from {1} to {2}"
		      		.Frmt( name, transform.position, (Vector3)newNode.position ) );
	      	} else {
		      	Debug.Log( "Edit mode confirmed, centering {0} on current node, position goes from {1} to {2}"
		      		.Frmt( name, transform.position, (Vector3)newNode.position ) );
	      	}
      	}
      	
      	// Keeps the horizontal gap between the root and the hip bone so the hips land on the node;
      	// a root at (10,0,10) with hips at (10.3,1,9.8) gives an offset of (-0.3,0,0.2).
      	Vector3 offsetFromPivotToPosition = Vector3.zero;
      	if( model.hipBone ) {
	      	offsetFromPivotToPosition = (transform.position - model.hipBone.position);
	      	offsetFromPivotToPosition.y = 0;
      	}
      	
      	transform.position = (Vector3)newNode.position + offsetFromPivotToPosition;
      	currentNode = newNode;
      	
      	// make sure AI knows about this
      	AstarScript.currentSpeed = AstarScript.currentSpeedSmooth = 0;
      	AstarScript.oldPos = transform.position;
      	
      	SpawnPrefab.ResetPositions( gameObject );
      }
	
	/// <summary>
	/// Samples random map points until one lies within 5 units of its closest node (squared
	/// distance under 25): a sample 3 units away (9) is accepted, one 6 units away (36) is tried
	/// again.
	/// </summary>
	public Vector3 GetRandomDestination() {
		
		float visibleRange = 25;
      	// go to random destination in park
      	bool posSelected = false;
      	Vector3 destinationVec = Vector3.zero;
     	while( !posSelected ) {
			Vector3 testPOS = GetRandMapPos();
			Node node = AstarScript.GetClosestNode( testPOS );
			
			Vector3 nodePos = (Vector3)node.position;
			if( (testPOS - nodePos).sqrMagnitude < visibleRange ) {
				destinationVec = nodePos;
				posSelected = true;
			}
		}
		
		return destinationVec;
	}
	
	/// <summary>
	/// Returns a point in a 110 by 80 box around (504, 0, 504), with x in 449..559 and z in
	/// 464..544.
	/// </summary>
	Vector3 GetRandMapPos() {
		float xRange = 55f;
		float zRange = 40f;
		Vector3 startPos = new Vector3( 504, 0, 504 );
		startPos.x += UnityEngine.Random.Range( -xRange, xRange );
		startPos.z += UnityEngine.Random.Range( -zRange, zRange );
		
		return startPos;
	}
      
      Vector3 GetRandomDestinationInFrontOfBuilding() {
      	
      	if( MainControlScript.Instance.concessionDatas.Count < 0 ) {
	      	return transform.position;
      	}
      	
      	
      	// Each concession gives a candidate point 6, 7 or 8 units (integer Random.Range) in a
      	// random flat direction from the building's home pivot or, without one, from its
      	// transform, snapped to the closest node; concessions with no scene object give the
      	// walker's own position.
      	Vector3[] possDest = MainControlScript.Instance.concessionDatas
      			.Select( delegate(ConcessionData entry) {
      				if( entry.sceneObject == null ) {
	      				return transform.position;
      				}
      				ddBuilding build = entry.sceneObject.GetComponent<ddBuilding>();
      				Vector3 destination = new Vector3();
			      	
			      	if( build.characterHomePivot != null ) {
			      		destination = build.characterHomePivot.position;
			      	} else {
			      		destination = build.transform.position;
			      	}
			      	
			      	Vector3 destOffset = UnityEngine.Random.onUnitSphere;
			      	destOffset.y = 0f;
			      	destOffset.Normalize();
			      	destOffset *= UnityEngine.Random.Range( 6, 9 );

			      	destination += destOffset;
			      	destination.y = 0;
			      	Node node = AstarScript.GetClosestNode( destination );
			      	return (Vector3)node.position;
				})
				.Where( delegate(Vector3 pos) {
					
					
					// Candidates that are already another walker's target node are dropped so
					// walkers do not share a destination.
					return !MainControlScript.parkSceneController.npcParkWalkers.Exists( delegate (ParkWalkerScript npc) {
						return npc.AstarScript.targetNode != null 
								&& (Vector3)npc.AstarScript.targetNode.position == pos;
					} );
				} )
				.ToArray();
		
		Vector3 destination = new Vector3();
		if( possDest != null && possDest.Length > 0 ) {
		      	destination = possDest[ UnityEngine.Random.Range(0, possDest.Length ) ];
	      		
		} else {
			// If every candidate was filtered out, the walker picks any node within 15 units of
			// itself instead.
			destination = GetRandomNeabyPosition( 15f );
		}
		
		return destination;
	}
	
	/// <summary>
	/// Offsets the position by up to range on x and z (a square, not a circle) and snaps the result
	/// to the closest node.
	/// </summary>
	Vector3 GetRandomNeabyPosition(float range) {
		
		Vector3 offset = new Vector3( UnityEngine.Random.Range( -range, range ), 0
				, UnityEngine.Random.Range( -range, range ) );
		Vector3 destination = transform.position;
		destination += offset;
		
		Node node = AstarScript.GetClosestNode( destination );
		return (Vector3)node.position;
	}
	
	/// <summary>
	/// Runs its checks only when the walker's closest node changes; it may then request a path
	/// refresh and shift currentNode into previousNode.
	/// </summary>
	void UpdateMyNodes() {
		Node newNode = AstarScript.GetClosestNode( transform.position );

		if( currentNode == null || currentNode.position != newNode.position ) {
			if( ShouldRefreshAllPaths() ) {
				refreshAllWalkerPaths = true;
			}
			
			previousNode = currentNode;
			currentNode = newNode;
			
			// A walking, not running, walker that enters a node where another moving walker is
			// heading within 60 degrees of the same direction stops for 4 seconds to let it get
			// ahead.
			if( AstarScript.movementEnabled && !runningEnabled
					&& MainControlScript.parkSceneController.npcParkWalkers.Any( delegate (ParkWalkerScript entry) {
				
				if( entry == this || entry.currentNode == null ) {
					return false;
				}
				
				if( entry.currentNode.position != currentNode.position ) {
					return false;
				}
				
				if( !entry.AstarScript.movementEnabled ) {
					return false;
				}
				
				float angle = Vector3.Angle( transform.forward, entry.transform.forward );
				
				if( debug || debugThis ) {
					Debug.Log( Time.realtimeSinceStartup + "\t[ParkWalkerScript.UpdateMyNodes] {0}, {1} Angle = {2}"
						.Frmt( name, entry.name, angle ), this );
				}
				
				// if not pretty much walking the same direction, do nothing
				if( angle > 60 ) {
					return false;
				}
				
				if( debug || debugThis ) {
					Debug.LogWarning( Time.realtimeSinceStartup + "\t[ParkWalkerScript.UpdateMyNodes] {0}, {1} is walking on this same node, going to stop and wait a bit before walking again"
	      					.Frmt( name, entry.name )
	      					, this );
				}
				
				return true;
			} ) ) {
				
	      			AstarScript.movementEnabled = false;
	      			
	      			// Movement is resumed after 4 seconds unless the walker is being zoomed in on,
	      			// in which case the zoom-out handler decides.
	      			this.InvokeGPC( 4, delegate() {
		      			if( !zoomedInOn ) {
			      			AstarScript.movementEnabled = true;
			      			if( debug || debugThis ) {
				      			Debug.LogWarning( Time.realtimeSinceStartup + "\t[ParkWalkerScript.UpdateMyNodes] {0}, turning movement back on"
				      					.Frmt( name ), this );
			      			}
	      				
		      			} else {
			      			if( debug || debugThis ) {
				      			Debug.LogWarning( Time.realtimeSinceStartup + "\t[ParkWalkerScript.UpdateMyNodes] {0}, NOT turning movement back on, zoomed in on"
				      					.Frmt( name ), this );
			      			}
		      			}
	      			} );
	      			
			}
		}
	}
	
	/// <summary>
	/// Speed is normalized against run speed, so walking at 5 with a run speed of 10 drives the
	/// animation at 0.5.
	/// </summary>
	void UpdateSpeedForAnims() {
		model.SetSpeedNormalized( AstarScript.currentSpeedSmooth / runSpeed );
	}
	
	/// <summary>
	/// Every 3 to 5 seconds (integer Random.Range 0..2 added to 3) goes wandering toward a building
	/// if the share of other active walkers is below the "Max Percent Characters Walking About"
	/// setting, for example 3 of 10 is 0.3 against a setting of 40 giving 0.4, so it walks.
	/// </summary>
	void Update_IdleHome() {
		
		if( (nextTryWalkTimer -= Time.deltaTime) < 0 ) {
			
			nextTryWalkTimer = 3 + UnityEngine.Random.Range( 0, 3 );
			
			float totalNumberWalkersActive = GetTotalNumberWalkersActive( false );
			if( totalNumberWalkersActive / MainControlScript.parkSceneController.npcParkWalkers.Count 
					< ToolHelper.generalSettings["Max Percent Characters Walking About"].Float()/100 ) {
				Vector3 destinationVec = GetRandomDestinationInFrontOfBuilding();
			      	SetState( WalkerState.Wander
			      			, new SerializableSortedStrings( 
			      					"Destination", destinationVec.Serialize() ) );
			}
		}
	}
	/// <summary>
	/// Unlike IdleHome, this state leaves for a building on every 3 to 5 second tick without
	/// checking how many walkers are active.
	/// </summary>
	void Update_IdleNotHome() {
		if( (nextTryWalkTimer -= Time.deltaTime) < 0 ) {
			
			nextTryWalkTimer = 3 + UnityEngine.Random.Range( 0, 3 );
			
				Vector3 destinationVec = GetRandomDestinationInFrontOfBuilding();
			      	SetState( WalkerState.Wander
			      			, new SerializableSortedStrings( 
			      					"Destination", destinationVec.Serialize() ) );
		}
	}
	bool didIdleToMovementProcedure = false;
	void Update_LongTermIdleNotHome() {
		
	}
	void Update_Wander() {
		
	}
	void Update_GoToBuilding() {
		
	}
	
	bool oldWatingOnPathComplete;
	Coroutine waitingToFaceTargetCR = null;
	Coroutine waitingToFacePathTargetCR = null;
	/// <summary>
	/// Runs until movement is on or the procedure has completed for the current trip; SetState
	/// resets both for each new Wander or GoToBuilding.
	/// </summary>
	void UpdateIdleToMovement() {
		
		if( AstarScript.movementEnabled || didIdleToMovementProcedure ) {
			return;
		}
		
		// On the first frame of the state the timer is still zero, so movement is only held off
		// until the path request has a chance to be issued.
		if( currentStateTimer == 0 ) {
			AstarScript.movementEnabled = false;
			
		} else if( waitingToFacePathTargetCR == null ) {
			if( !AstarScript.waitingOnPathCompleteCallback ) {
				
				// face forward on path at index 1
				Vector3 pathDir = Vector3.zero;
				// Faces the second path point, since the first is normally where the walker
				// already stands; fewer than two points leaves the direction at zero.
				if( AstarScript.path != null && AstarScript.path.vectorPath != null && AstarScript.path.vectorPath.Length > 1 ) {
					pathDir = AstarScript.path.vectorPath[ 1 ] - AstarScript.CacheTransform.position;
					pathDir.y = 0;
					pathDir.Normalize();
					
					AstarScript.SetTargetForward( pathDir );
				}
				
				// With no direction to face, movement starts immediately unless zoomed in.
				if( pathDir == Vector3.zero ) {
					
					// no path, turn on movement.
					if( !zoomedInOn )
						AstarScript.movementEnabled = true;
					didIdleToMovementProcedure = true;
				} else {
					// Otherwise movement starts only after WaitForFaceTargetCR finishes; while
					// this coroutine handle is set, emote requests are refused.
					waitingToFacePathTargetCR = StartCoroutine( GameUtil.OnWaitForRoutine( StartCoroutine( WaitForFaceTargetCR() ), ()=>{
						
						if( !zoomedInOn ) {
							AstarScript.movementEnabled = true;
						}
						waitingToFacePathTargetCR = null;
						didIdleToMovementProcedure = true;
					} ) );
				}
			}
		}
		
		oldWatingOnPathComplete = AstarScript.waitingOnPathCompleteCallback;
	}
	
	bool waitingToFacePathTarget = false;
	void Update() {
		waitingToFacePathTarget = waitingToFacePathTargetCR != null;
		
      	// The snap deferred from Init runs here as soon as the A* graph and layout are ready,
      	// before the model and park checks below.
      	if( snapToWalkableGridCoordWhenReady && AstarPath.active != null && LayoutScript.initialized ) {
	      	SnapToWalkableGridCoord();
      	}
		
		
		if( model == null || !LayoutScript.initialized || !ParkSceneScript.m.loadedPark ) {
			return;
		}
		
		if( refreshAllWalkerPaths && !LayoutScript.Ref.running_reCalcPathsCR ) {
			refreshAllWalkerPaths = false;
			
			// The refresh flag is cleared even when this one-second gap stops the recalculation.
			if( Time.realtimeSinceStartup - lastRefreshAllPathsTime > 1f ) {
				LayoutScript.Ref.reCalcPaths();
			}
		}
		
		switch( state ) {
		case WalkerState.IdleHome:
			Update_IdleHome();
			break;
		case WalkerState.IdleNotHome:
			Update_IdleNotHome();
			break;
		case WalkerState.LongTermIdleNotHome:
			Update_LongTermIdleNotHome();
			break;
		case WalkerState.Wander:
			// Moving states first handle the turn-before-moving step, then track node changes for
			// refreshes and crowding.
			UpdateIdleToMovement();
			Update_Wander();
			UpdateMyNodes();
			break;
		case WalkerState.GoToBuilding:
			UpdateIdleToMovement();
			Update_GoToBuilding();
			UpdateMyNodes();
			break;
		}
		
		// The state timer is advanced after the state logic, so it is exactly zero only on the
		// first Update after SetState.
		currentStateTimer += Time.deltaTime;
		
		UpdateSpeedForAnims();
		 

	}
	
	/// <summary>
	/// Draws the current node in blue, the target node in magenta, and a one-unit line from just
	/// above the walker toward the target.
	/// </summary>
	void OnDrawGizmos() {
		if( currentNode != null ) {
			Gizmos.color = new Color( 0, 0, 1, 0.5F );
			Gizmos.DrawSphere( (Vector3)currentNode.position, 0.2F );
		}
		
		if( AstarScript != null && AstarScript.targetNode != null ) {
			Gizmos.color = new Color( 1, 0, 1, 0.5F );
			Gizmos.DrawSphere( (Vector3)AstarScript.targetNode.position, 0.2F );
			
			Gizmos.color = new Color( 1, 0, 1, 1f );
			Gizmos.DrawLine( transform.position + Vector3.up * 0.05f
					, transform.position + ((Vector3)AstarScript.targetNode.position - transform.position).normalized
					); 
		}
	}
}
