/*
 * Manages one park NPC in Unity: it spawns the character from item data, builds its model and
 * locate-menu entry, and turns taps into task collection, quest acceptance or task, unlock and
 * in-progress menus. Setup must run first, because it fills data, model, npcWalkScript and the UI
 * references that every later method uses. Inventory, quest, level-up and task events all funnel
 * into RefreshUI, which only sets a flag. FixedUpdate then coalesces those requests into a delayed
 * RefreshUI_real call and each physics step keeps the shadow, secondary collider and overhead UI
 * under the hip bone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ddCharacter : MonoBehaviour
{
	/// <summary>
	/// Seconds FixedUpdate waits after the last RefreshUI request before rebuilding the UI;
	/// repeated requests keep pushing the rebuild back.
	/// </summary>
	const float refreshUiDelayWindow = .2f;
	/// <summary>
	/// Fraction of Screen.width a press may drag before it stops counting as a tap; on a
	/// 1080-pixel-wide screen that is 97.2 pixels.
	/// </summary>
	const float maxTouchDeltaB4Cancel = .09f;
	[NonSerialized]
	public static bool debug = false;
	/// <summary>
	/// Global switch checked in OnPress together with the per-instance thisClickable; either being
	/// false ignores all presses.
	/// </summary>
	public static bool clickable = true;
	/// <summary>
	/// Static callbacks fire for every character, instance callbacks only for this one; both run
	/// before any tap handling.
	/// </summary>
	public static Action<ddCharacter> OnClickedCallbackStatic;
	public static Action<ddCharacter> OnClickReleasedCallbackStatic;
	public Action<ddCharacter> OnClickedCallback;
	public Action<ddCharacter> OnClickReleasedCallback;
	/// <summary>
	/// Keyed by task ID, holding the strings produced by bool.ToString ("True" or "False"); filled
	/// by Setup_canDoTaskTracker.
	/// </summary>
	internal SerializableSortedStrings canDoTaskTracker = new SerializableSortedStrings();
	internal SerializableSortedStrings newTaskIndicatorTracker = new SerializableSortedStrings();
	public Transform myUiRootParent;
	public Transform myUiRoot;
	public ddBuilding myBuilding;
	public TaskEmoteSelectionType emoteSelectionType;
	public ddAnimData[] TaskCompleteAnimData;
	#region State
	internal ViewableItem data;
	internal ddCharState state;
	public Collider secondaryCollider;
	public List<ViewableItem> questToolData;
	internal List<ViewableItem> unlockItems;
	internal ddCharacterModel model;
	internal ParkWalkerScript npcWalkScript;
	internal bool renderersEnabled = false;
	internal bool modelActive = false;
	internal bool thisClickable = false;
	internal Transform indicatorIconActive = null;
	GameObject busyTr;
	UITexture CharIcon;
	UISprite CharBackground;
	DateTimeWrapper taskFinishTime = null;
	float taskTotalSeconds = 0;
	/// <summary>
	/// True between a press and its release unless OnDrag cancelled it; OnPress compares it with
	/// the new press state to detect a genuine release.
	/// </summary>
	internal bool mPressed = false;
	Vector2 mouseDownPos;
	#endregion

	internal Transform myCharacterLocateUi;
	internal Transform shadowProjectorTransform;
	internal Transform hipBone;
	internal bool unlocked = false;

	bool refreshUiFlag = false;
	float refreshUiTime = 0f;

	public static ddCharacter SpawnCharacter( string id, Vector3 position, Quaternion rotation )
	{
		// Returns null and logs an error when the ID has no item data, so callers must check the
		// result.
		ViewableItem data = GenericEditor.GetItem(id);
		if( !data )
		{
			Debug.LogError( "Invalid Character data" );
			return null;
		}

		var go = Instantiate( MainControlScript.parkSceneController.CharacterContollerPrefab, position, rotation ) as GameObject;
		// SendMessage invokes Setup on the new object's components, so the returned ddCharacter is
		// already initialised.
		go.SendMessage( "Setup", data );
		return go.GetComponent<ddCharacter>();
	}

	// Use this for initialization
	public void Setup( ViewableItem Data )
	{
		this.data = Data;

		this.name = "(NPC) " + this.data["Display Name"];
		MainControlScript.parkSceneController.ddCharacters.Add(this);
		this.transform.eulerAngles = new Vector3( 0f, 225f, 0f );
		this.npcWalkScript = this.GetComponent<ParkWalkerScript>();
		this.npcWalkScript.enabled = false;
		this.thisClickable = true;

		// Cache values for performance.
		unlockItems = GenericEditor.GetGroup( "Group_UnlockItems_" + data.ID );
		var unlockData = UnlockItemHelper.GetUnlockData( data.ID );
		var quantity = Inventory.GetItemQuantity( data.ID );
		// A character with no inventory count is granted one when it has no unlock requirements or
		// every requirement has "Left" equal to "0"; otherwise it stays locked.
		if( quantity <= 0 )
			if( unlockData == null || unlockData.TrueForAll( entry => entry["Left"] == "0" ) )
			{
				Inventory.IncrementItemQuantity( data.ID, 1 );
				quantity = 1;
			}

		var group = GenericEditor.GetGroup( "Group_Quests_" + data.ID );
		if( group != null )
		{
			// Each quest group entry's "Pointer" is resolved to its item, and entries whose item
			// cannot be found are dropped.
			questToolData = group
				.Select( pointer => new { toolData = pointer, questEntry = GenericEditor.GetItem( pointer["Pointer"] ) } )
				.Where( a => a.questEntry != null )
				.Select( a => a.questEntry )
				.ToList();
		}

		// Runs in the background; the tracker is empty for at least the first second after Setup.
		StartCoroutine( Setup_canDoTaskTracker() );
		this.unlocked = ( quantity > 0 );
		renderersEnabled = modelActive = true;

		SetupModel();
		SetupUI();

		// Every subscription here is removed in OnDestroy except the menu callback, which Destroy
		// removes.
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		MainControlScript.parkSceneController.OnEditConfirmed += OnEditConfirmed;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		QuestManager.OnCompletedCallback += OnQuestCompleted;
		RefreshUI_real();

		MenuScript.OnMenuOpenedCallback += CharacterMenuOpened;
	}

	/// <summary>
	/// Waits one second, then records each task's can-do state and advances one task per frame to
	/// spread the checks over several frames.
	/// </summary>
	IEnumerator Setup_canDoTaskTracker()
	{
		yield return new WaitForSeconds( 1f );

		var tasks = TasksMenuScript.GetTasks( data.ID, false );
		if( tasks != null )
		{
			foreach( var t in tasks )
			{
				newTaskIndicatorTracker.Add( t.ID, false.ToString() );
				canDoTaskTracker.Add( t.ID, TasksMenuScript.CanPlayerDoTask( t, false, null ) ? true.ToString() : false.ToString() );
				yield return 0;
			}
		}
	}

	void CharacterMenuOpened( MenuScript inMenu )
	{
		if( inMenu.gameObject.name.Contains( "CharacterLocate" ) )
			RefreshUI();
	}

	/// <summary>
	/// All events subscribed in Setup except the menu callback are removed here; the menu callback
	/// is removed in Destroy().
	/// </summary>
	void OnDestroy()
	{
		if( MainControlScript.parkSceneController != null )
		{
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			MainControlScript.parkSceneController.OnEditConfirmed -= OnEditConfirmed;
		}
		Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
		QuestManager.OnCompletedCallback -= OnQuestCompleted;
	}

	public void RefreshUI()
	{
		if( debug )
			Debug.Log( string.Format( "{0}\t[ddCharacter.RefreshUI] {1}", Time.realtimeSinceStartup, name ), this );

		// Only sets a flag; FixedUpdate turns one or many requests into a single delayed
		// RefreshUI_real.
		refreshUiFlag = true;
	}
	
	public void RefreshUI_real()
	{
		if( debug )
			Debug.Log( string.Format( "{0}\t[ddCharacter.RefreshUI_real] {1}", Time.realtimeSinceStartup, name ), this );

		StartCoroutine( RefreshUI_CR() );
	}

	bool running_RefreshUI_CR = false;

	void SetupModel()
	{
		// The model is created under this transform, so hipBone and the renderers found later
		// belong to it.
		model = ddCharacterModel.CreateModel( data, transform, false );

		npcWalkScript.model = model;

		// Falls back to a second bone name; if neither is found hipBone stays null and FixedUpdate
		// stops repositioning the shadow, collider and UI.
		hipBone = model.FindRecursive( "BONE_bip" );
		if( !hipBone )
			hipBone = model.FindRecursive( "BONE_hip" );


		var rot = model.transform.localEulerAngles;
		// Keeps only the yaw of the model so it stands upright.
		rot.x = rot.z = 0;
		model.transform.localEulerAngles = rot;

		npcWalkScript.Init();

		// Only owned characters walk; a locked one waits until OnItemQuantityChanged reports a
		// positive amount.
		if( Inventory.GetItemQuantity( data.ID ) > 0 )
			npcWalkScript.enabled = true;
		else
			npcWalkScript.enabled = false;

		npcWalkScript.SetState( ParkWalkerScript.WalkerState.IdleHome );
	}

	public void SetupTask()
	{
		var currentTask = GetCurrentTask();

		if( currentTask != null )
			TasksMenuScript.DoTaskAction( currentTask );
	}

	/// <summary>
	/// Setup all relevant data to the UI.
	/// </summary>
	void SetupUI()
	{
		myCharacterLocateUi = CharacterLocateMenu.Ref.AddUiItem( this );
		CharIcon = myCharacterLocateUi.FindChild( "Icon" ).gameObject.GetComponent<UITexture>();
		CharBackground = myCharacterLocateUi.FindChild( "ScaleFix/BackGround" ).gameObject.GetComponent<UISprite>();

		foreach( Transform child in myUiRoot )
			child.SetActive( false );
	}

	/// <summary>
	/// Both switches have empty cases, so at present this only stores the new state.
	/// </summary>
	public void SetState( ddCharState newState, SerializableSortedStrings stateData = null )
	{
		if( debug )
			Debug.Log( string.Format( Time.realtimeSinceStartup
			           + "\tSet State from {0} to {1} on {2} {3}", state, newState, name, stateData ), this );

		// Was in the previous state, do any change.
		switch( state )
		{
		case ddCharState.Idle:
			break;
		case ddCharState.DoingTask:
			break;
		}

		// Changing to a state, do any change.
		state = newState;
		switch( state )
		{
		case ddCharState.Idle:
			break;
		case ddCharState.DoingTask:
			break;
		}
	}

	public void SetRenderersEnabled( bool visible )
	{
		renderersEnabled = visible;
		// The overhead UI shows only while both renderersEnabled and modelActive are true, so
		// either setter can hide it.
		myUiRoot.SetActive( renderersEnabled && modelActive );

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = visible;
		}
			
		SpawnPrefab.SetChildrenRenderersEnabled( gameObject, visible );
	}

	public void SetModelActive( bool visible )
	{
		modelActive = visible;
		myUiRoot.SetActive( renderersEnabled && modelActive );
		model.SetActive( visible );
	}

	/// <summary>
	/// Return the task attached to this character. null if not doing any task.
	/// </summary>
	public TaskData GetCurrentTask()
	{
		// Locked characters never report a task, even if a matching task entry exists.
		if (!this.unlocked || data == null)
			return null;

		// Matches by substring, so any task whose uniqueId contains this character's ID counts;
		// the first match wins.
		return MainControlScript.Instance.taskDatas.FirstOrDefault( entry => entry != null && entry.uniqueId != null && entry.uniqueId.Contains(data.ID) );
	}

	public bool IsDoingTask()
	{
		return GetCurrentTask() != null;
	}

	void OnTaskFinished( TaskData task )
	{
		// Ignores tasks belonging to other characters; for its own it saves and then schedules a
		// UI refresh.
		if( task.ddChar == this )
		{
			RG_AsyncMenu.Instance.TrySaveAndUpdate( true );
			RefreshUI();
		}
	}

	void OnItemQuantityChanged( string itemID, int amount )
	{
		bool refreshUi = false;
		var itemData = GenericEditor.GetItem( itemID );

		// Losing the character item sets unlocked to false but does not itself request a refresh;
		// gaining it restarts walking from home.
		if( itemID == data.ID )
		{
			unlocked = ( amount > 0 );
			if( unlocked )
			{
				npcWalkScript.enabled = true;
				npcWalkScript.SetState( ParkWalkerScript.WalkerState.IdleHome );
				refreshUi = true;
			}
		}
		else if( unlockItems != null )
		{
			foreach( var expansion in unlockItems )
			{
				if( expansion[ "Pointer" ] == itemID )
				{
					refreshUi = true;
					break;
				}
			}
		}

		// Changes to any building, decoration, character or vehicle item also refresh the UI,
		// because they can change which tasks are available.
		if( !refreshUi )
			switch( itemData[ "Tag" ] )
			{
			case "Building":
			case "Decoration":
			case "Character":
			case "Vehicle":
				refreshUi = true;
				break;
			}

		if( refreshUi )
			RefreshUI();
	}

	void OnPlayerLevelUp()
	{
		// Delays the refresh request by 0.1 seconds after the level-up event.
		this.InvokeGPC( 0.1f, RefreshUI );
	}

	void OnQuestCompleted( Quest quest )
	{
		RG_AsyncMenu.Instance.TrySaveAndUpdate( true );
		RefreshUI();
	}

	void OnEditConfirmed( GameObject obj )
	{
		// Only a locked character is moved to its walker's home point after its building is
		// repositioned.
		if( myBuilding != null && obj == myBuilding.gameObject && !unlocked )
			transform.position = npcWalkScript.home.position;
	}

	void OnDrag( Vector2 delta )
	{
		if( mPressed && enabled && NGUITools.GetActive( this.gameObject ) )
		{
			float dist = Vector3.Distance( UICamera.lastTouchPosition, mouseDownPos );
			// Once the touch has moved past the threshold, mPressed is cleared, so the coming
			// release fails the state-change test in OnPress and triggers nothing.
			if( dist > ( Screen.width * maxTouchDeltaB4Cancel ) )
			{
				// Set flag to false, so release clicks are not valid.
				mPressed = false;
			}
		}
	}

	void OnPress( bool isPressed )
	{
		if( MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.Normal )
			return;

		if( !clickable || !thisClickable )
			return;

		// Clicked callbacks run on both the press and the release, before any filtering by enabled
		// or data.
		if( OnClickedCallback != null )
			OnClickedCallback( this );

		if( OnClickedCallbackStatic != null )
			OnClickedCallbackStatic( this );

		bool controlActivated = false;

		if( this.enabled && data != null )
		{
			// True only when the press state actually changes; a release after a cancelled drag
			// (false to false) leaves it false.
			bool press = ( mPressed != isPressed );
			mPressed = isPressed;

			if( press && !isPressed )
			{
				if( OnClickReleasedCallback != null )
					OnClickReleasedCallback( this );

				if( OnClickReleasedCallbackStatic != null )
					OnClickReleasedCallbackStatic( this );

				// Lock Check
				var unlockData = UnlockItemHelper.GetUnlockData( data.ID );
				// Same unlock rule as Setup, except that null entries count as not satisfied.
				if( unlockData == null || unlockData.All( entry => entry != null && entry[ "Left" ] == "0" ) )
				{
					var currentTask = GetCurrentTask();
					if( currentTask != null )
					{
						if( debug )
							Debug.Log( string.Format( Time.realtimeSinceStartup +
                                "\t[ddCharacter.OnPress] {0} currentTask.inProgress {1} {2}", data[ "Display Name" ],
							                           currentTask.inProgress, currentTask.data ), this );

						// Progress is already active. just open the window.
						if( currentTask.inProgress )
							TaskInProgressMenu.Ref.OpenMenu( this );
						else
						{
							// Emote Bubble  -  Finished!					
							Invoke( "PlayTaskCompleteAnim", 1f );
							MainControlScript.parkSceneController.OnTaskCollected( currentTask );
							controlActivated = true;
							refreshUiFlag = true;
						}
					}
					else // No current task? open a new task window!
					{
						var quest = QuestManager.GetAvailableQuest( data.ID );
						if( quest != null )
						{
							if( quest )
							{
								quest.AcceptQuest();
								controlActivated = true;
								refreshUiFlag = true;
							}

							if( debug )
								Debug.Log( string.Format( Time.realtimeSinceStartup +
                                    "\t[ddCharacter.OnPress] {0} uiQuestAvailable.SetActive( false )", data[ "Display Name" ] ), this );
						}
						else
							MainControlScript.parkSceneController.TaskMenu.OpenMenu( this, "Character_Tap", data[ "Display Name" ] );
					}
				}
				else // Locked? Unlock Menu please.
					MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu( this );


				// After collecting a task or accepting a quest, the overhead indicators are hidden
				// until the next refresh rebuilds them.
				if( controlActivated )
					foreach( Transform child in myUiRoot )
						child.SetActive( false );

			}

			// Click
			if( isPressed )
				mouseDownPos = UICamera.lastTouchPosition;

		}
	}

	void PlayTaskCompleteAnim()
	{
		if( data != null )
			if( data[ "Display Name" ] != null )
				if( data[ "Display Name" ] == "Willie" || data[ "Display Name" ] == "Jase" ||
								   data[ "Display Name" ] == "John Luke" || data[ "Display Name" ] == "Charles" ||
								   data[ "Display Name" ] == "Phil" || data[ "Display Name" ] == "Hank" || data[ "Display Name" ] == "Billy" ||
								   data[ "Display Name" ] == "Kennedy" || data[ "Display Name" ] == "Gus" ||
								   data[ "Display Name" ] == "Si" || data[ "Display Name" ] == "Kolby" ||
								   data[ "Display Name" ] == "Frank" || data[ "Display Name" ] == "Matt" ||
								   data[ "Display Name" ] == "Rufus" || data[ "Display Name" ] == "Jon" ||
								   data[ "Display Name" ] == "Jep" || data[ "Display Name" ] == "Sid" ||
								   data[ "Display Name" ] == "Vernon" || data[ "Display Name" ] == "Boone" ||
								   data[ "Display Name" ] == "Wade" || data[ "Display Name" ] == "Karl the Carnie" )
					GameUtil.surrogateMono.StartCoroutine( this.npcWalkScript.PlayAnimCR( this.TaskCompleteAnimData[ UnityEngine.Random.Range( 0, 1 ) ] ) );
				else
					GameUtil.surrogateMono.StartCoroutine( this.npcWalkScript.PlayAnimCR( this.TaskCompleteAnimData[ UnityEngine.Random.Range( 2, 3 ) ] ) );
	}

	/// <summary>
	/// Explicit removal path: unsubscribes the menu callback, drops the character and its tasks
	/// (same substring match as GetCurrentTask), returns one owned copy to inventory, then destroys
	/// the object, which triggers OnDestroy for the remaining events.
	/// </summary>
	public void Destroy()
	{
		MenuScript.OnMenuOpenedCallback -= CharacterMenuOpened;
		MainControlScript.parkSceneController.ddCharacters.Remove( this );
		MainControlScript.Instance.taskDatas.RemoveAll( entry => entry.uniqueId.Contains( data.ID ) );

		// Only destroy it if we own it.
		if( Inventory.GetItemQuantity( data.ID ) > 0 )
			Inventory.IncrementItemQuantity( data.ID, -1 );

		Destroy( this.gameObject );
	}

	void FixedUpdate()
	{
		// Refresh UI.
		if( refreshUiFlag )
		{
			// Each new request restarts the delay: a flag raised at t=10 sets refreshUiTime to
			// 10.2, and the rebuild runs on the first step after t=10.4.
			refreshUiFlag = false;
			refreshUiTime = Time.realtimeSinceStartup + refreshUiDelayWindow;
		}

		// The upper bound of 5 seconds means a pending refresh is dropped if more than 5.2 seconds
		// pass after the request; resetting refreshUiTime to 0 afterwards closes the window.
		if( Time.realtimeSinceStartup - refreshUiTime > refreshUiDelayWindow &&
			Time.realtimeSinceStartup - refreshUiTime < 5 )
		{
			refreshUiTime = 0f;
			RefreshUI_real();
		}


		// Shadow, collider and UI follow the hip bone on x and z only, keeping their own heights.
		if( hipBone )
		{
			Vector3 charPos = hipBone.position;
			if( shadowProjectorTransform )
			{
				var pos = shadowProjectorTransform.position;
				pos.x = charPos.x;
				pos.z = charPos.z;

				shadowProjectorTransform.position = pos;
			}

			if( secondaryCollider )
			{
				var pos = secondaryCollider.transform.position;
				pos.x = charPos.x;
				pos.z = charPos.z;

				secondaryCollider.transform.position = pos;
			}

			if( myUiRootParent )
			{
				Vector3 worldPoint = myUiRootParent.position;
				worldPoint.x = charPos.x;
				worldPoint.z = charPos.z;

				myUiRootParent.position = worldPoint;
			}
		}


		// Outside the in-progress case, the locate-menu icon and background are reset to white on
		// every step.
		if( GetCurrentTask() != null && GetCurrentTask().inProgress && busyTr != null )
		{
		}
		else //No Task
		{
			if( CharIcon )
				CharIcon.color = Color.white;

			if( CharBackground )
				CharBackground.color = Color.white;
		}
	}

}

[System.Serializable]
public class ddCharAnimVariationData
{
	public string name;
	public int variation = 0;
}
