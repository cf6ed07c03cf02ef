/*
 * Shows reward popups that arc out from a world object or the camera's look point, then either fly
 * off to a top-bar, event or inventory target, or move to screen center and wait for a tap. A
 * static linked list holds every instance, sorted by an order key: currency and XP first, then
 * generic rewards, then items by rarity. QueueSplashDoobers clones a template per reward, calls
 * Setup, inserts the clone by order, prunes destroyed entries and starts the first offscreen one
 * if nothing is showing. Each instance runs a per-frame state machine (offscreen, arcing,
 * afterArcIdle, exiting) through Update and SetState, and SetState's exit actions start the next
 * queued entry. Entries that need a tap disable game input and parts of the UI while shown, and
 * restore the saved values when clicked or disabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SplashDooberScript : MonoBehaviour
{
	// tunables:
	private const float moveToCenterTime=0.3f; // seconds
	/// <summary>
	/// Time an auto-exiting entry holds at the arc's end before it starts exiting.
	/// </summary>
	private const float afterArcOnScreenWaitBeforeFlyingOff=1f; // seconds
	
	public enum State{
		offscreen,
		arcing,
		afterArcIdle,
		exiting,
	}

	public enum Movement{
		stayAtArcDest,
		goToScreenCenter,
	}

	public bool forcePlayerToTapThisByDefault = false;
	
	/// <summary>
	/// Node of the entry most recently started by TriggerSplashDoober; QueueSplashDoobers checks it
	/// and its destroyed-or-not Value to decide whether to start one.
	/// </summary>
	private static LinkedListNode<SplashDooberScript> latestActiveDoober;

	[NonSerialized]
	public static bool debug;
	/// <summary>
	/// Shared queue kept in ascending order; entries stay in it through every state until they
	/// finish exiting and remove themselves.
	/// </summary>
	public static LinkedList<SplashDooberScript> queuedDoobers=new LinkedList<SplashDooberScript>();
	
	public Transform Icon;
	public UILabel AmountText;
	public UILabel NameText;
	public UILabel RarityText;
	
	public Camera attachObjCamera;
	/// <summary>
	/// xScale is drawn from [-xScaleMax, xScaleMax] as horizontal drift per unit of scaled time,
	/// and yScale from [yScaleMin, yScaleMax] as the arc's height.
	/// </summary>
	public float xScaleMax = 40;
	public float yScaleMin = 80;
	public float yScaleMax = 110;
	
	float xScale = 1;
	float yScale = 1;
	/// <summary>
	/// With 4, the arc ends when currentStateTime*4 passes PI, about 0.785 s of visible time.
	/// </summary>
	float timeScale = 4;
	
	#region Audio feedback
	public AudioClip sfxCommonItem;
	public AudioClip sfxUncommonItem;
	public AudioClip sfxRareItem;
	#endregion
	
	/// <summary>
	/// Converts screen pixels to UIRoot units; for example activeHeight 720 on a 1440-pixel-high
	/// screen gives 0.5.
	/// </summary>
	private float screenPositionModifier = 1;
	internal State state;
	internal Movement moveType;
	/// <summary>
	/// True means the entry exits by itself after a wait; false means it waits for a tap and blocks
	/// game input meanwhile.
	/// </summary>
	internal bool autoExitAfterArc;

	#region member variables
	internal Vector3 exitPos;
	internal SerializableSortedStrings data;
	
	// System id and storage
	private GameObject attachObj;
	/// <summary>
	/// Start point of the arc, captured once in Setup; later movement of the attach object is not
	/// followed.
	/// </summary>
	private Vector3 lastAttachPoint;
	/// <summary>
	/// Seconds spent in the current state; SetState resets it to 0.
	/// </summary>
	private float currentStateTime;
	
	private bool wasClicked=false;
	private bool disabledInput=false;
	/// <summary>
	/// The old* fields are saved by EnableGameInput(false) and written back by
	/// EnableGameInput(true).
	/// </summary>
	private bool oldCharClickable;
	private bool oldExpansionClickable;
	private bool oldBuildingClickable;
	private bool oldUiNormalModeActive;
	private bool oldTopBarActive;
	private bool oldAnchorCenterActive;

	private LinkedListNode<SplashDooberScript> node=null;
	/// <summary>
	/// Sort key for the queue, set in QueueSplashDoobers before Setup.
	/// </summary>
	private int order;
	/// <summary>
	/// Update does nothing until Setup has finished.
	/// </summary>
	private bool setup=false;
	#endregion
	
	/// <summary>
	/// Adds the doobers to the appropriate queue.
	/// </summary>
	/// <param name="uiData">List of all the doobers to add to the queue.</param>
	/// <param name="attachObject">The GameObject the splash doobers are flying from. For example, a concession or character</param>
	/// <param name="template"></param>
	public static void QueueSplashDoobers(List<SerializableSortedStrings> uiData, GameObject attachObject, SplashDooberScript template=null)
	{
		// template must be non-null after the park-scene fallback, since each entry clones it.
		if(queuedDoobers==null)
		{
			queuedDoobers=new LinkedList<SplashDooberScript>();
		}
		
		// get cached template (only works in the park scene)
		if(template==null && ParkSceneScript.m)
		{
			template=ParkSceneScript.m.splashDooberTemplate;
		}
		
		if(debug)
		{
			Debug.Log (string.Format("{0}\t[SplashDooberScript.QueueSplashDoobers] queue {1} new doobers, attachObject = {2}", Time.realtimeSinceStartup, uiData.Count, attachObject!=null ? attachObject.name:"null"));
		}

		foreach(SerializableSortedStrings entry in uiData)
		{
			// Each reward gets its own clone and its own node, so finishing entries can unlink
			// themselves directly.
			SplashDooberScript newEntry=template.transform.CopyNGUI().GetComponent<SplashDooberScript>();
			newEntry.node=new LinkedListNode<SplashDooberScript>(newEntry);

			// determine the order by rarity and metrictype
			if(string.IsNullOrEmpty(entry["Rarity"]))
			{
				// HC/SC/XP passed by metric type
				if(	entry["metricType"]=="SoftCurrency" ||
					entry["metricType"]=="XP" ||
					entry["metricType"]=="HardCurrency" )
				{
					newEntry.order=0;
				}
				else
				{
					newEntry.order=1; // all generics go after HC/SC/XP, but before item icons (inventory)
				}
			}
			else
			{
				// get item rarity (inventory)
				Rarity rarity=(Rarity)Enum.Parse(typeof(Rarity),entry["Rarity"]);
				// Rarity is parsed by enum name, so an unknown name makes Enum.Parse throw; items
				// sort after order 1, keeping rarity order.
				newEntry.order=1+(int)rarity; // keeps the rarity order, after HC/SC/XP and generics
			}

			newEntry.Setup(entry,attachObject); // order must be set before Setup (used in the name)

			// add to queue
			LinkedListNode<SplashDooberScript> toInsertAfter=null;
			bool reorderAtBeginning=false;
			// Stops at the first entry with a larger order and inserts before it; otherwise
			// remembers the last equal entry so same-order entries stay first in, first out. For
			// orders [0,1,1,3], a new 1 goes after the second 1 and a new 2 before the 3; for
			// [1,2], a new 0 finds no previous node and goes first.
			foreach (SplashDooberScript availableDoobie in queuedDoobers)
			{
				if(availableDoobie.order>newEntry.order)
				{
					toInsertAfter=availableDoobie.node.Previous; // insert before (after previous)
					reorderAtBeginning=true;
					break;
				}
				else if(availableDoobie.order==newEntry.order)
				{
					toInsertAfter=availableDoobie.node; // insert after
				}
			}
            
			if(toInsertAfter!=null)
			{
				if(debug)
				{
					Debug.Log (string.Format("{0}\t[SplashDooberScript.QueueSplashDoobers] queue insert priority doober after {1}: {2}",Time.realtimeSinceStartup,toInsertAfter.Value.name,newEntry.name));
				}
				
				queuedDoobers.AddAfter(toInsertAfter,newEntry.node); 
			}
			else
			{
				if(reorderAtBeginning)
				{
					// insert at beginning
					if(debug)
					{
						Debug.Log (string.Format("{0}\t[SplashDooberScript.QueueSplashDoobers] queue insert doober at beginning: {1}",Time.realtimeSinceStartup,newEntry.name));
					}
					queuedDoobers.AddFirst(newEntry.node);
				}
				else
				{
					// insert at end (default)
					if(debug)
					{
						Debug.Log (string.Format("{0}\t[SplashDooberScript.QueueSplashDoobers] queue insert doober at end: {1}",Time.realtimeSinceStartup,newEntry.name));
					}
					// Reached when the queue is empty or every entry has a smaller order.
					queuedDoobers.AddLast(newEntry.node);
				}
			}
		}

		// remove destroyed entries from the queue
		if(queuedDoobers.First!=null)
		{
			LinkedListNode<SplashDooberScript> current=queuedDoobers.First;
			LinkedListNode<SplashDooberScript> temp;
			while(current!=null)
			{
				// Next is read before Remove because a removed node loses its links.
				temp=current;
				current=temp.Next;
				if(temp.Value==null)
				{
					queuedDoobers.Remove(temp);
				}
			}
		}
		
		// Starts one only when nothing is showing: no latest entry, it was destroyed, or every
		// queued entry is still offscreen; otherwise the chain in SetState and UpdateState_exiting
		// reaches the new entries.
		if(latestActiveDoober==null || latestActiveDoober.Value==null || queuedDoobers.All (entry => entry.state==State.offscreen))
		{
			// we're not currently displaying a queued splashscript, so trigger the first one
			TriggerSplashDoober();
		}
	}
    
	/// <summary>
	/// Takes the first offscreen entry in queue order and does nothing if none is left.
	/// </summary>
	public static void TriggerSplashDoober()
	{
		// start the first queued doober that is still offscreen
		SplashDooberScript nextEntry = queuedDoobers.FirstOrDefault(entry => entry.state == State.offscreen);
		if (nextEntry != null)
		{
			latestActiveDoober = nextEntry.node;
			nextEntry.SetState(State.arcing);
		}
	}

	void Awake()
	{
	}

	public void Setup(SerializableSortedStrings Data, GameObject attachObject)
	{
        gameObject.SetActive(true);

		UIRoot root=GetComponentInParent<UIRoot>();
		// Needs a UIRoot in the parents; see screenPositionModifier.
		screenPositionModifier=(float)root.activeHeight/(float)Screen.height;
		lastAttachPoint=Vector3.zero;

		data = Data;
		attachObj = attachObject;

		if(attachObj != null)
		{
			// Keeps the assigned camera only if its culling mask includes the attach object's
			// layer, else tries the main camera, then the first camera found; if none matches it
			// stays null and Update never moves the entry.
			if(attachObjCamera==null || (attachObjCamera.cullingMask & (1<<attachObj.layer))==0)
			{
				attachObjCamera=null;
				
				// try main camera
				if(Camera.main && (Camera.main.cullingMask & (1<<attachObj.layer))!=0)
				{
					attachObjCamera=Camera.main;
				}
				else
				{
					Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
					foreach(Camera camera in cameras)
					{
						if((camera.cullingMask & (1<<attachObj.layer))!=0)
						{
							attachObjCamera=camera;
							break;
						}
					}
				}
			}
			lastAttachPoint = attachObj.transform.position;
		}
		else
		{
			attachObjCamera=Camera.main;
			// Without an attach object the arc starts from the camera's look position.
			lastAttachPoint = MainControlScript.Instance.GetCameraLookPos();
		}

		int amount = data["Amount"].Int();
		string tempAmountText = string.Empty;
		string tempNameText = string.Empty;
		
		// Uncommon, rare or forced entries move to center and wait for a tap; all others stay at
		// the arc's end and exit by themselves.
		if(forcePlayerToTapThisByDefault || data["Rarity"] == Rarity.rare.ToString() || data["Rarity"] == Rarity.uncommon.ToString())
		{
			moveType = Movement.goToScreenCenter;
			autoExitAfterArc=false;
		}
		else
		{
			moveType = Movement.stayAtArcDest;
			autoExitAfterArc=true;
		}

		RarityText.text = string.Format("{0}", data["Rarity"]);
		
		Icon.SetIconKeepSizePreserveRatio(data["Icon Path"]+data["Icon"], true );
		
		// highlight correct circle background
		Transform itemRarityCircle=null;
		Transform circles=transform.FindRecursive("Rarity Circles");
		// Enables only the circle whose child name equals the rarity string; when none matches,
		// the icon is enlarged instead.
		foreach(Transform child in circles)
		{
			if(child.name==data["Rarity"])
			{
				itemRarityCircle=child;
				child.SetActive(true);
			}
			else
			{
				child.SetActive(false);
			}
		}
		
		// apply rarity color to highlight effect
		if(itemRarityCircle!=null)
		{
			Color color=ToolHelper.GetItemRarityColor(data);
			// White from GetItemRarityColor means no highlight is shown.
			if(color!=Color.white)
			{
				Transform highlight = circles.FindRecursive("Circle Highlight Effect");
				highlight.SetActive(true);
				highlight.SetColorUIRecursive(color, true);
			}
		}
		else
		{
			Icon.localScale*=1.6363f; // compensating because we are compressed within the circle
		}
		
		// Amount reads "+ N" when positive; tagged items with an amount of exactly 1 that are not
		// currency or XP show no amount, and only tagged items show a name.
		if(amount > 0)
		{
			tempAmountText = "+ " + amount;
		}

		if(data["Tag"] == "Item")
		{
			if(amount == 1 && 
			   data["metricType"] != "HardCurrency" && 
			   data["metricType"] != "SoftCurrency" && 
			   data["metricType"] != "XP") 
			{
				tempAmountText = string.Empty;
            }
		
			tempNameText = data["Display Name"] + tempNameText;
		}

		AmountText.text = tempAmountText;
		NameText.text = tempNameText;

		// Random per instance, so several entries fan out differently.
		xScale = UnityEngine.Random.Range(-xScaleMax,xScaleMax);
		yScale = UnityEngine.Random.Range(yScaleMin,yScaleMax);
		
		// default target pos
		exitPos = new Vector3(0, 500, 0);

		// exit to resource location
		ParkSceneScript m = MainControlScript.parkSceneController;
		if(m)
		{
			Vector3 attachPos=new Vector3();
			// Picks the top-bar field for known currency icons, else the top-bar UI of an active
			// event whose currency icon matches, else the inventory button.
			switch(data["Icon"])
			{
			case "icon-coins":
				attachPos=m.HardCurrencyText.cachedTransform.position;
				break;
			case "icon-bucks":
				attachPos=m.SoftCurrencyText.cachedTransform.position;
				break;
			case "icon-XP":
				attachPos=m.XPAmount.cachedTransform.position;
				break;
			default:
				EventData ev=EventManager.m.events.FirstOrDefault(a => a.active && a.currencyData.data["Icon"]==data["Icon"]);
				if(ev!=null && ev.topBarUI)
				{
					attachPos=ev.topBarUI.position;
				}
				else
				{
					// otherwise fly to the inventory button
					attachPos=m.btn_inventory.transform.position;
				}
				break;
			}

			// Moves the entry onto the target's world position only to read it back in local UI
			// space as exitPos; SetState(offscreen) then parks it.
			transform.position=attachPos;
			exitPos=transform.localPosition;
			exitPos.z=0;
		}

		setup=true;
		
		// The name includes order, which is why order must be set before Setup.
		name=order+" "+data["Display Name"];
		if(debug)
		{
			Debug.Log (string.Format("{0}\t[SplashDooberScript.Setup] new doober setup {1} data:\n{2}\n",Time.realtimeSinceStartup,name,data));
		}

		SetState(State.offscreen);
	}

	void Update()
	{
		if(!setup)
		{
			return;
		}

		// Without a camera the state timer stays frozen.
		if(attachObjCamera==null)
		{
			return;
		}

		currentStateTime+=Time.deltaTime;

		switch(state)
		{
		case State.offscreen:
			UpdateState_offscreen();
			break;

		case State.arcing:
			UpdateState_arcing();
			break;

		case State.afterArcIdle:
			UpdateState_afterArcIdle();
			break;

		case State.exiting:
			UpdateState_exiting();
			break;
		}
	}
	
	void UpdateState_offscreen()
	{
		// do nothing
	}

	void UpdateState_arcing()
	{
		Vector3 pos=transform.localPosition;

		// Recomputed from the attach point every frame, so the arc follows camera moves: world to
		// screen, shifted to screen center, scaled to UI units.
		pos=attachObjCamera.WorldToScreenPoint(lastAttachPoint);
		
		pos.x-=Screen.width/2f;
		pos.y-=Screen.height/2f;
		pos.x*=screenPositionModifier;
		pos.y*=screenPositionModifier;
		pos.z=0;

		// For example, with xScale 20 at 0.5 s, scaled time is 2, so x shifts by 40 and y by
		// sin(2)*yScale, about 0.91*yScale.
		pos.x+=currentStateTime*timeScale*xScale;
		pos.y+=Mathf.Sin(currentStateTime*timeScale)*yScale;
        
		// close doober when popups are open
		if(Popup.IsOpen || ParkSceneScript.m.MenuRootsToCheck.Any(menu => menu.activeInHierarchy))
		{
			pos=new Vector3(0,-9999,0);
			currentStateTime=0; // reset
		}

		transform.localPosition=pos;

		// progress through sin wave and end at half circle
		if(currentStateTime*timeScale>Mathf.PI)
		{
			SetState(State.afterArcIdle);
		}		
	}
	void UpdateState_afterArcIdle()
	{
		// hold at the end of the arc, or move to the screen center
		Vector3 pos=transform.localPosition;
		// Recomputes the arc's end point each frame to keep tracking the camera; sin(PI) is about
		// 0.
		Vector3 center=attachObjCamera.WorldToScreenPoint(lastAttachPoint);
		center.x-=Screen.width/2f;
		center.y-=Screen.height/2f;
		center.x*=screenPositionModifier;
		center.y*=screenPositionModifier;
		center.z=0;
		center.x+=Mathf.PI*xScale;
		center.y+=Mathf.Sin(Mathf.PI)*yScale;
		if(moveType==Movement.stayAtArcDest)
		{
			pos=center; // follow arc
		}
		else
		{
			// Origin is screen center under the mapping above; the clamp holds it there after
			// moveToCenterTime.
			pos=Vector3.Lerp(center,Vector3.zero,Mathf.Clamp01(currentStateTime/moveToCenterTime));
		}
		
		transform.localPosition=pos;
		// move to exit state after waiting a bit

		if(autoExitAfterArc && currentStateTime>afterArcOnScreenWaitBeforeFlyingOff)
		{
			SetState(State.exiting);
		}
	}

	void UpdateState_exiting()
	{
		// move towards exit point
		Vector3 pos=transform.localPosition;
		
		// position exit location for daunt
		if(RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
		{
			// Fixed exit point when RG_AsyncMenu.Instance exists and its IsOwnScene is false.
			exitPos=new Vector3(650, -350, exitPos.z);
		}

		// Lerps from the current position with t equal to currentStateTime, so each frame closes a
		// growing fraction and reaches exitPos by 1 s.
		pos=Vector3.Lerp(transform.localPosition,exitPos,currentStateTime);
		transform.localPosition=pos;

		// After one second: refresh the matching top-bar value, leave the queue, start the next if
		// all remaining are offscreen, then destroy.
		if(currentStateTime>1f)
		{
            // update the resource value in the top bar
			if(data!=null)
			{
				if(data["metricType"]=="XP")
				{
					MainControlScript.parkSceneController.RefreshXP();
				}
				else if(data["metricType"]=="SoftCurrency")
				{
					MainControlScript.parkSceneController.RefreshSC();
				}
				else if(data["metricType"]=="HardCurrency")
				{
					MainControlScript.parkSceneController.RefreshHC();
				}
			}

			// remove self from list
			if(node.List!=null && node.List==queuedDoobers)
			{
				queuedDoobers.Remove(node);
			}
            node = null;
			if(queuedDoobers.All (entry => entry.state==State.offscreen))
			{
				// we're not currently displaying a queued splashscript, so trigger the first one
				TriggerSplashDoober();
			}

			// Destroying disables the object, so OnDisable restores any input this entry blocked.
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Runs the old state's exit actions, then switches state, resets the timer and runs the new
	/// state's entry actions.
	/// </summary>
	public void SetState(State newState)
	{
		if(debug)
		{
			Debug.Log (string.Format("{0}\t[SplashDooberScript.SetState] {1} change state from {2} to {3}", Time.realtimeSinceStartup, name, state, newState));
		}

		// state we are exiting (before changing states)
		switch(state)
		{
		case State.offscreen:
			break;
		case State.arcing:
			// Leaving the arc plays the center effect or the rarity sound; auto-exit entries start
			// the next one now so they overlap, while tap-required ones wait for a click.
			if(!TryAfterArcFx())
			{
				PlayItemRewardSound();
			}

			if(autoExitAfterArc || wasClicked)
			{
				TriggerSplashDoober();
			}
			break;
		case State.afterArcIdle:
			// A click during idle also leaves the arc path, so the next entry starts here.
			if(!autoExitAfterArc && wasClicked)
			{
				TriggerSplashDoober();
			}
			break;
		case State.exiting:
			break;
		}

		// issue SetState command:
		state=newState;
		currentStateTime=0;
		
		switch(state)
		{
		case State.offscreen:
			// Parks the entry far outside the visible area until it is triggered.
			transform.localPosition = new Vector3(10000, 10000);
			break;
		case State.arcing:
            // Tap-required entries block game input from the moment their arc starts.
            if (!autoExitAfterArc)
			{
				EnableGameInput(false);
			}
			break;
		case State.afterArcIdle:
			break;
		case State.exiting:
			break;
		}
	}
	
	/// <summary>
	/// Returns true only for center movers, which then skip the reward sound; the animation starts
	/// after moveToCenterTime.
	/// </summary>
	bool TryAfterArcFx()
	{
		// only do special effects if we are moving to the center
		if(moveType==Movement.stayAtArcDest)
		{
			return false;
        }

		if(debug)
		{
			Debug.Log (string.Format("{0}\t[SplashDooberScript.TryAfterArcFx] {1} move to screen center", Time.realtimeSinceStartup,name));
		}
		this.InvokeGPC(moveToCenterTime, delegate
		               {
			if(debug)
			{
				Debug.Log (string.Format("{0}\t[SplashDooberScript.TryAfterArcFx] {1} play FX", Time.realtimeSinceStartup,name));
			}
			animation.Play();
		});

		return true;
	}
	
	#region Audio feedback
	public void PlayItemRewardSound()  
    {
		// No clip is chosen for rarity values other than these three.
		AudioClip clip = null;
		if(data["Rarity"] == Rarity.common.ToString()) 
		{
			clip = sfxCommonItem;
		}
		else if (data["Rarity"] == Rarity.uncommon.ToString()) 
		{
			clip = sfxUncommonItem;
		}
		else if (data["Rarity"] == Rarity.rare.ToString()) 
		{
			clip = sfxRareItem;
		}
		
		Sound.Play(clip, null);
	}
	#endregion

	#region Click/Input handling
	void OnGotClicked()
	{
		if(debug)
		{
			Debug.Log (string.Format("{0}\t[SplashDooberScript.OnGotClicked] {1} state = {2}, wasClicked = {3}, disabledInput = {4}",Time.realtimeSinceStartup, name,state,wasClicked,disabledInput));
		}
		// Repeated clicks during exit only set the flag.
		wasClicked = true;
		if(state != State.exiting)
		{
			// Must run before disabledInput is cleared, because EnableGameInput(true) restores
			// only while it is true.
			EnableGameInput(true);
			disabledInput=false;
			SetState(State.exiting);
		}
	}
	
	/// <summary>
	/// Saves the current values only on the first disable, so repeated calls keep the originals
	/// instead of already-disabled values.
	/// </summary>
	void EnableGameInput(bool enable)
	{
		if(enable)
		{
			if(disabledInput)
			{
				if(debug)
				{
					Debug.Log (string.Format("{0}\t[SplashDooberScript.EnableGameInput] {1} enable input, oldCharClickable = {2}, oldExpansionClickable = {3}, oldBuildingClickable = {4}, oldUiNormalModeActive = {5}, oldAnchorCenterActive = {6}, oldTopBarActive = {7}", Time.realtimeSinceStartup, name, oldCharClickable, oldExpansionClickable, oldBuildingClickable, oldUiNormalModeActive, oldAnchorCenterActive, oldTopBarActive));
				}
				ddCharacter.clickable = oldCharClickable;
				ExpansionScript.purchaseEnabled = oldExpansionClickable;
				ConcessionScript.clickable = oldBuildingClickable;
				// Camera control returns to Normal only if no look-here move or zoom is running.
				if(!MainControlScript.Instance.lookHereSmooth_coroutineRunning && !ParkSceneScript.m.zoomingCamera)
				{
					MainControlScript.Instance.SetCamState(MainControlScript.CamState.Normal);
				}

				// top bar
				ParkSceneScript.m.NormalModeButtons.SetActive(oldUiNormalModeActive);
				ParkSceneScript.m.allMenus_AnchorCenter.SetActive(oldAnchorCenterActive);
				ParkSceneScript.m.topBarPanel.SetActive(oldTopBarActive);
			}
		}
		else
		{
			if(debug)
			{
				Debug.Log (string.Format("{0}\t[SplashDooberScript.EnableGameInput] {1} disabling all input", Time.realtimeSinceStartup, name));
			}
			if(!disabledInput)
			{
				// During a look-here camera move the originals are taken from MainControlScript's
				// saved copies, since the current values may already be disabled.
				if(!MainControlScript.Instance.lookHereSmooth_coroutineRunning)
				{
					oldCharClickable = ddCharacter.clickable;
					oldExpansionClickable = ExpansionScript.purchaseEnabled;
					oldBuildingClickable = ConcessionScript.clickable;
				}
				else
				{
					oldCharClickable = MainControlScript.Instance.oldCharClickable;
					oldExpansionClickable = MainControlScript.Instance.oldExpansionPurchaseAble;
					oldBuildingClickable = MainControlScript.Instance.oldBuildingClickable;
				}

				// top bar
				oldUiNormalModeActive=ParkSceneScript.m.NormalModeButtons.activeSelf;
				oldAnchorCenterActive=ParkSceneScript.m.allMenus_AnchorCenter.activeSelf;
				oldTopBarActive=ParkSceneScript.m.topBarPanel.gameObject.activeSelf;
				if(debug)
				{
					Debug.Log (string.Format("{0}\t[SplashDooberScript.EnableGameInput] {1} disabling all input, setting flags to revert later, oldCharClickable = {2}, oldExpansionClickable = {3}, oldBuildingClickable = {4}, oldUiNormalModeActive = {5}, oldAnchorCenterActive = {6}, oldTopBarActive = {7}", Time.realtimeSinceStartup, name, oldCharClickable, oldExpansionClickable, oldBuildingClickable,oldUiNormalModeActive,oldAnchorCenterActive,oldTopBarActive));
				}
			}

			// Set even when disabling is skipped below, so the restore still runs later.
			disabledInput=true;
			if(!MainControlScript.Instance.lookHereSmooth_coroutineRunning)
			{
				ddCharacter.clickable = false;
				ExpansionScript.purchaseEnabled = false;
                ConcessionScript.clickable = false;
				MainControlScript.Instance.SetCamState(MainControlScript.CamState.NoControl);

				// top bar
				ParkSceneScript.m.NormalModeButtons.SetActive(false);
				ParkSceneScript.m.allMenus_AnchorCenter.SetActive(false);
				ParkSceneScript.m.topBarPanel.SetActive(false);
			}
			else
			{
				Debug.LogError(Time.realtimeSinceStartup+"\tNot disabling game input, camera is moving");
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Re-applies the block on re-enable; OnDisable restores without clearing disabledInput, so
	/// deactivating the object never leaves the game locked.
	/// </summary>
	void OnEnable()
	{
		if(disabledInput)
		{
			EnableGameInput(false);
		}
	}
	
	void OnDisable()
	{
		if(disabledInput)
		{
			EnableGameInput(true);
		}
	}
}
