using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using RestUnity;
using SimpleJSON;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using UObject = UnityEngine.Object;

using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public partial class ParkSceneTutorial : MonoBehaviour
{
	IEnumerator Tutorial_Paths5()
	{
		var tut = Tutorial.Get("Tutorial_Paths5", transform);
		if(!tut)
			yield break;
		
		doingInitTut.Add("Paths5",true.ToString());
		
		yield return 0; // delay a single frame
		tut.SetActive();
		while(!tut.tutorialActive)
			yield return 0;
		
		PathNodesManager.Ref.enabled = true;
		mainControl.GameInput.enabled = true;
		mainControl.enabled = true;
		// This overwrites the start node's position with the first placement location.
		var pos = pathPlacementLocations[0];
		// NOTE: hard coded design decision that pathPlacementLocations[0] will always be close
		//  AND we want the first path tile placed directly on line with the path_finish dialog NPC
		// therefore overwrite the placement of the start node made in ParkSceneScript.Start
		// force new position, the two lines above are set based on this assumption
		var startPathNode = PathNodesManager.Ref.lastNode;
		// (it should still be able to connect to the rest of the cloud since gets created up in the air slightly!)
		startPathNode.sceneObject.transform.position = pos;
		park.btnEditPaths_Confirm.SetActive(false);
		for(var i=0; i<pathPlacementIndicators.Length; ++i)
		{
			if(pathPlacementIndicators[i])
				pathPlacementIndicators[i].SetActive(true);
		}
		// The handlers are declared as null first so each lambda can refer to the others and
		// unsubscribe all three from inside OnPathNodeCreated.
		Action<Decoration> OnPathNodeCreated = null;
		Action<Transform[]> OnDirectionalArrowsRefreshed = null;
		Predicate<Vector3> CanUpdateContinuousPlacementInput = null;
		OnPathNodeCreated = (dec) => {
			// deduce what indicator was activated by comparing world to world
			for(var x=0; x<pathPlacementIndicators.Length; ++x)
			{
				if(pathPlacementIndicators[x])
				{
					// Every indicator tile that now has a path is destroyed and nulled. The null
					// test above skips it on later calls, and the All check below counts it as
					// done.
					if(PathNodesManager.Ref.IsPathAtCoord(pathPlacementIndicators[x].position, false))
					{
						// deactivate indicator
						Destroy(pathPlacementIndicators[x].gameObject);
						pathPlacementIndicators[x] = null;
					}
				}
			}
			// The tutorial ends only when every indicator is gone. An empty indicator array would
			// end it on the first created node.
			if(pathPlacementIndicators.All(a=>a==null))
			{
				tut.CompleteAndDestroy();
				// This is kept false even though the tutorial finished. Tutorial_Paths6 sets
				// Paths3, Paths4 and Paths5 to true together when it completes.
				Client.SetBool("tutorialComplete_"+"Tutorial_Paths5", false);
				// destroy event handlers
				PathNodesManager.Ref.OnPathNodeCreated -= OnPathNodeCreated;
				PathNodesManager.Ref.OnDirectionalArrowsRefreshed -= OnDirectionalArrowsRefreshed;
				PathNodesManager.Ref.CanUpdateContinuousPlacementInput -= CanUpdateContinuousPlacementInput;
				// disable manager
				PathNodesManager.Ref.enabled = false;
				// disable directional arrows since we are done
				PathNodesManager.Ref.directionalArrowsRoot.SetActive(false);
				foreach(var arrow in PathNodesManager.Ref.directionalArrows)
					arrow.SetActive(false);
				mainControl.GameInput.enabled = false;
				// find click controller in last node and force it to give up
				var lastNode = PathNodesManager.Ref.lastNode;
				// The click controller on the last node is forced into Released so a drag in
				// progress stops once input is turned off.
				var cc = lastNode.sceneObject.GetComponent<ClickControllerScript>();
				cc.check = false;
				cc.state = ClickControllerScript.ClickStates.Released;
			}
		};
		OnDirectionalArrowsRefreshed = (arrows) => {
			// if any arrow won't result in placing node in valid location
			for(var i=0; i<arrows.Length; ++i)
			{
				var dir = arrows[i].position - arrows[i].parent.position;
				var dot = Vector3.Dot(pathPlacementNodeOffset.normalized,dir.normalized);
				// The dot product of the two unit vectors is the cosine of the angle between them.
				// An arrow stays visible only when that angle is under about 75.5 degrees (acos
				// 0.25), so only directions leaning toward pathPlacementNodeOffset can be chosen.
				var can = dot > 0.25f;
				if(can)
				{
					arrows[i].SetActive(true);
				}
				else
				{
					arrows[i].SetActive(false);
				}
			}			
		};
		CanUpdateContinuousPlacementInput = (worldPos)=> {
			// if the tutorial doesn't require us to place down a tile at the given location, don't do it
			var indicator = pathPlacementIndicators.FirstOrDefault(a=>{
				// Placement is allowed only onto a live indicator's position. Unity's Vector3 ==
				// compares within a small tolerance, so the world positions must match almost
				// exactly.
				return (a!=null) && (a.position == worldPos);
			});
			if(indicator == null)
				return false;
			return true;
		};
		PathNodesManager.Ref.OnPathNodeCreated += OnPathNodeCreated;
		PathNodesManager.Ref.OnDirectionalArrowsRefreshed += OnDirectionalArrowsRefreshed;
		PathNodesManager.Ref.CanUpdateContinuousPlacementInput += CanUpdateContinuousPlacementInput;
		// Filter the arrows once now, because the event only fires on later refreshes.
		OnDirectionalArrowsRefreshed(PathNodesManager.Ref.directionalArrows);
	}
	
	IEnumerator Tutorial_Paths6()
	{
		var tut = Tutorial.Get("Tutorial_Paths6", transform);
		if(!tut)
			yield break;
		
		doingInitTut.Add("Paths6",true.ToString());
		
		yield return 0; // delay a single frame
		tut.SetActive();
		while(!tut.tutorialActive)
			yield return 0;
		
		// enable the paths menu
		park.PathsModeButtons.SetActive(true);
		// Make the confirm button fading work
		park.btnEditPaths_Confirm.SetActive(true);
		park.btnEditPaths_Cancel.SetActive(false);
		park.btnEditPaths_Delete.SetActive(false);
		GameUtil.FadePanelsRecursive(park.PathsModeButtons, true, 1f); // 1s fade
		
		// Completing Paths6 marks the earlier path tutorials complete in one place.
		tut.OnCompleted = (tutt)=> {
			// increment dependent tutorials
			Client.SetBool("tutorialComplete_"+"Tutorial_Paths3", true);
			Client.SetBool("tutorialComplete_"+"Tutorial_Paths4", true);
			Client.SetBool("tutorialComplete_"+"Tutorial_Paths5", true);
			
			// A short delay of 0.05 s before restoring the normal UI and queueing the closing
			// dialog.
			this.InvokeGPC(.05f, ()=>{
				// bring back editing elements
				park.SetState(ParkSceneScript.ParkSceneStates.Normal);
				park.NormalModeButtons.SetActive(true);
				GameUtil.FadePanelsRecursive(park.NormalModeButtons, true, 1f);
				park.btn_Store.SetActive(true);
				park.btn_Edit.SetActive(false);
				mainControl.GameInput.enabled = true;
				// placing path over, give dialog and conclude
				Plugins.m.LogMetricGPC("FTUE", "Willie_n_Jase_Conv_Start_4","FTUE_1");
				dialogSkipMetricSubEvent = "Willie_n_Jase_Conv_Skip_4";
				dialogSkipMetricParam_1 = "FTUE_1";
				// The skip handler is attached only while this dialog runs and is removed in its
				// end callback.
				CharacterDialogMenu.Ref.OnSkippedDialog+=OnSkippedDialog;
				CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(PathPlacementFinishingDialogID), () => {
					Plugins.m.LogMetricGPC("FTUE", "Willie_n_Jase_Conv_End_4","FTUE_1");
					CharacterDialogMenu.Ref.OnSkippedDialog-=OnSkippedDialog;
					dialogSkipMetricSubEvent = string.Empty;
				}, true);
			});
		};
	}
	
	IEnumerator Tutorial_LandExpansion0() // directs to QuestMenu ; prompts player if first segment of land has not been purchased
	{
		// break out if this tutorial doesn't exist
		Tutorial tut = Tutorial.Get("Tutorial_LandExpansion0",transform);
		if(!tut)
			yield break;
		
		// If the follow-up land tutorial is already complete, this one finishes at once.
		if(Tutorial.IsComplete("Tutorial_LandExpansion1"))
		{
			tut.CompleteAndDestroy();
			yield break;
		}
		
		yield return 0;
		
		//  avoid pressing red button
		ExpansionScript.purchaseEnabled = false;
		
		bool gotCallback = false;
		Quest quest = null;
		// Only the land expansion quest counts. Acceptance also stops the quest menu from showing
		// its root when it opens.
		Action<Quest> OnAcceptedQuest = (Quest q) => {
			if(q.questID == LandExpansionQuestID)
			{
				gotCallback = true;
				quest = q;
				QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;
			}
		};
		QuestManager.OnAcceptedCallback += OnAcceptedQuest;
			// when use newly added quest arrow button, callback fires
			// unless quest has already been accepted
			// NOTE: if quest had already been accepted, this callback will never fire!
		var quests = QuestManager.GetQuests(QuestState.accepted, entry => entry.questID == LandExpansionQuestID);
		// An already accepted quest never raises OnAcceptedCallback. That case is marked here,
		// otherwise the wait below would never end.
		if(quests != null && quests.Count > 0)
		{
			// park quest is accepted/finished already
			quest = quests[0];
			gotCallback = true;
		}
		else
		{
			// wait to get level 4
			bool level4 = false;
			Action OnPlayerLevelUp = () => {
				if(mainControl.PlayerLevel >= 4)
					level4 = true;
			};
			MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
			if(mainControl.PlayerLevel >= 4)
			{
				level4 = true;
			}
			// Wait for level 4 and for every queued or open level-up menu to clear, so the quest
			// is not offered underneath them.
			while(!level4 || LevelUpMenuScript.queuedLevels.Count > 0 || LevelUpMenuScript.Ref.isOpen)
				yield return 0;
			MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
			
			// Accepting here is expected to raise OnAcceptedCallback. The loop below waits for
			// that to set gotCallback.
			var contextualQuest = new Quest(CharacterId1,LandExpansionQuestID);
			QuestManager.AcceptQuest(contextualQuest);
			mainControl.quests.Add(contextualQuest);
		}
		while(!gotCallback)
			yield return 0;
		
		// make sure quest completed menu doesnt activate
		QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
		
		// remove event handler for callback regardless of whether it fired or not
		QuestManager.OnAcceptedCallback -= OnAcceptedQuest;
		
		// wait for any performing dialogs to complete
		while(CharacterDialogMenu.dialogsQueued.Count > 0 || park.MenuRootsToCheck.Any(entry => entry.activeInHierarchy))
			yield return 0;
		
		// if all dialogs are done, enable tutorial
		tut.SetActive();
		// wait for tutorial to become active before enabling
		while(!tut.tutorialActive)
			yield return 0;
		
		// Setup when the Quest menu opens.
		QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
		ExpansionScript.purchaseEnabled = false; // avoid pressing red button incorrectly
		
		tut.OnCompleted = (tutt)=> {
			// Left false on completion. Tutorial_LandExpansion2 sets it true after the buy is
			// confirmed.
			Client.SetBool("tutorialComplete_"+"Tutorial_LandExpansion0", false);
		};
	}
	
	IEnumerator Tutorial_LandExpansion2()
	{
		var tut = Tutorial.Get("Tutorial_LandExpansion2",transform);
		if(!tut)
			yield break;
		var prevTut = Tutorial.Get("Tutorial_LandExpansion1",transform);
		if(!prevTut)
		{
			tut.CompleteAndDestroy();
			yield break;
		}
		
		yield return 0;
		
		// wait for the purchase confirm menu of the expansion
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(PurchaseConfirmMenu.Ref, (menu)=> {
			// Only a confirm menu for an item tagged "Expansion" resumes this step. Other
			// purchases are ignored.
			return PurchaseConfirmMenu.Ref.itemData["Tag"] == "Expansion";
		}));
		var expansionData = PurchaseConfirmMenu.Ref.itemData;
		
		tut.SetActive();
		
		// Put magnifying glass over button
		var yesButton = PurchaseConfirmMenu.Ref.FindRecursive("ConfirmPurchase").GetComponent<GpcBtn>();
		var arrow = tut.transform.FindRecursive("Arrow Pointing");
		var follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = yesButton.transform;
		follow.offsetSpace = Space.Self;
		// The arrow sits 100 units nearer the camera than the dimmer (-1000 against -900), so it
		// draws in front of it.
		follow.offset = new Vector3(0,0,-1000);
		var dimmer = tut.transform.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = yesButton.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,-900);
		
		// Guide user to click YES button
		tut.buttonsToPress = new List<GpcBtn>() {yesButton};
		
		tut.OnCompleted = (tutt)=> {
			mainControl.GameInput.backButtonEnabled = true;
			// Restores the back button, quest completed menu and camera that earlier steps held
			// back, then marks both land tutorials done.
			QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;
			mainControl.SetCamState(MainControlScript.CamState.Normal);
			Client.SetBool("tutorialComplete_"+"Tutorial_LandExpansion0", true);
			Client.SetBool("tutorialComplete_"+"Tutorial_LandExpansion1", true);
			// Metrics are logged after a 0.2 s delay. expansionData is captured before the confirm
			// menu changes.
			GPC_Class_Extenders.InvokeGPC(this, 0.2f, ()=> {
				Plugins.m.LogMetricGPC2("FTUE","Buy_Land","FTUE_7",null,null,null,null,null,null,null,null,"Sink",ToolHelper.GetCurrencyType(expansionData),ToolHelper.GetItemCost(expansionData, 1),null,-9999);
			});
		};
	}
	
	IEnumerator Tutorial_Kitchen2() // directs user to the crafting button
	{
		// break out if this tutorial doesn't exist
		var tut = Tutorial.Get("Tutorial_Kitchen2",transform);
		if(!tut)
			yield break;
		
		// avoid this tutorial going active spuriously
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", false);
		
		// The tutorial stays hidden until the kitchen crafting menu opens.
		tut.SetActive(false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, (menu)=> {
			if(CraftingMenu.Ref.menuType == "Kitchen")
				return true;
			return false;
		}));
		
		tut.SetActive();
		// wait for tutorial to become active before enabling
		while(!tut.tutorialActive)
			yield return 0;
		tut.DisableOtherButtons();
		// wait for the menu items to be filled
		while(CraftingMenu.Ref.uiItems == null || CraftingMenu.Ref.uiItems.Count <= 0)
			yield return 0;
		var uiShown = CraftingMenu.Ref.uiItems.FirstOrDefault();
		var dimmer = tut.transform.FindRecursive("Dimmer");
		var follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,-10);
	}
	
	IEnumerator Tutorial_Kitchen4() // directs user to perform craft operation
	{
		// break out if this tutorial doesn't exist
		var tut = Tutorial.Get("Tutorial_Kitchen4",transform);
		if(!tut)
			yield break;
		
		// avoid this tutorial going active spuriously
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", false);
		
		tut.SetActive();
		// wait for tutorial to become active before enabling
		while(!tut.tutorialActive)
			yield return 0;
		
		// Quest completed menus may reactivate the tutorial while the kitchen menu is closed. It
		// is forced off each frame until the kitchen is open.
		while(!CraftingMenu.Ref.isOpen || CraftingMenu.Ref.menuType != "Kitchen")
		{
			// since we don't wait for the QuestCompletedMenu's to close, it can reactive this tut, which we don't want
			tut.SetActive(false);
			yield return 0;
		}
		
		tut.SetActive();
		
		// The ui items should be in page 1, sorted by first to last when opened like a normal player would
		var uiShown = CraftingMenu.Ref.uiItems.FirstOrDefault().FindRecursive("StartCrafting");
		
		// The purchase confirm window is skipped for this first craft only. Kitchen5 turns it back
		// on.
		CraftingMenu.Ref.disablePurchaseConfirm = true; // to avoid having the extra window come up this first time
		
		// edit the arrow pointing
		var arrow = tut.transform.FindRecursive("Arrow Pointing");
		var follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,42,-1000); // I don't know why offsetting this by - only screws up the placement of the magnifying glass
			// which is between it and the camera
		var dimmer = tut.transform.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,-900); // I don't know why it needs to be in front of the dimmer and the magnifying glass
			// by only offsetting their z positions by 100 is odd, but that's what I'm doing now.
		
		// guide user to click this button
		var btn = uiShown.GetComponent<GpcBtn>();
		tut.buttonsToPress = new List<GpcBtn> {btn};
		
		// setup metrics logging
		CraftItem craftItem = btn.data as CraftItem;
		tut.OnCompleted = (tutt)=> {
			GPC_Class_Extenders.InvokeGPC(this, 0.2f, ()=> {
				Plugins.m.LogMetricGPC2("FTUE","Buy_Duck_Gumbo","FTUE_8",null,null,null,null,null,null,null,null,"Sink",ToolHelper.GetCurrencyType(craftItem.data),ToolHelper.GetItemCost(craftItem.data, 1),null,-9999);
			});
		};
	}
	
	IEnumerator Tutorial_Kitchen5() // directs user to speed up timer
	{
		// break out if this tutorial doesn't exist
		var tut = Tutorial.Get("Tutorial_Kitchen5",transform);
		if(!tut)
			yield break;
		
		// avoid this tutorial going active spuriously
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, (menu)=> {
			if(CraftingMenu.Ref.menuType == "Kitchen")
				return true;
			return false;
		}));
		
		Transform uiShown = null;
		while(!tut.PrerequisitesCompleted())
			yield return 0;
		
		// sync with menu contents
		float menuRefreshWindow = 0.25f;
		// Menu sync: each frame spent refreshing resets the window, so this exits only after 0.25
		// s pass with no refresh. A menu that keeps refreshing holds the tutorial here.
		while((menuRefreshWindow -= Time.deltaTime) > 0f)
		{
			if(CraftingMenu.Ref.refreshingItems)
				menuRefreshWindow = 0.25f;
			yield return 0;
		}
		tut.SetActive();
		
		// check if they already have a speed up or if we detected an exploit
		if(!Client.GetBool("tutorialComplete_"+"Tutorial_Kitchen5_FreeItemGiven"))
		{
			// DONT save in playerData, since we don't want them refreshing or reloading app, or CraftingMenu stuff to goof this up
			Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen5_FreeItemGiven", true);
			Inventory.IncrementItemQuantity(timerSpeedUpId, 1);
		}
		else if(Inventory.GetItemQuantity(timerSpeedUpId) <= 0)
		{
			Debug.LogError("Player exploit attempt detected, stopping Tutorial_Kitchen5");
			// They either tried to exploit a reset, gave them more timers to reduce purchases (have to handle this in parent tut Kitchen1)
			tut.CompleteAndDestroy();
			var nextTut5 = Tutorial.Get("Tutorial_Kitchen6",transform);
			if(nextTut5)
				nextTut5.CompleteAndDestroy();
			yield break;
		}
		
		// This presumably puts the granted speed-up first in the speed-up menu. Kitchen6 clears it
		// on close.
		TimerSpeedUpMenu.Ref.firstItemId = timerSpeedUpId;
		
		CraftingMenu.Ref.disablePurchaseConfirm = false;
		
		// The ui items should be in page 1, showing the buy speedup option since doesnt have a speed up yet
		uiShown = CraftingMenu.Ref.uiItems.FirstOrDefault().FindRecursive("ButtonSpeedUp");
		if(Tutorial.printDetails || tut.thisPrintDetails)
			Debug.Log(string.Format("{0}\t[Tutorial_Kitchen5] found button to press",Time.realtimeSinceStartup),uiShown);
		
		// edit the arrow pointing
		var arrow = tut.transform.FindRecursive("Arrow Pointing");
		var follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,12,-1000); // I don't know why offsetting this by - only screws up the placement of the magnifying glass
			// which is between it and the camera
		var dimmer = tut.transform.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,-900); // I don't know why it needs to be in front of the dimmer and the magnifying glass
			// by only offsetting their z positions by 100 is odd, but that's what I'm doing now.
		
		// guide user to click this button
		var btn = uiShown.GetComponent<GpcBtn>();
		tut.buttonsToPress = new List<GpcBtn> {btn};
		
		// wait until tutorial is totally active just before going into loop
		while(!tut.tutorialActive) // we dont care about state == Active, gets reset on Reactivate in between dialogs
			yield return 0;
		// This loop exists only to catch the speed-up button disappearing, which happens when the
		// craft timer ran out. The rest of the chain ends then.
		while(tut.tutorialActive)
		{
			// we just need to detect the magnifying class being re-activated in between dialogs from tut.Reactivate here, not when crafting menu opens
			if(uiShown == null || !uiShown.gameObject.activeSelf)
			{
				// the player let the timer run out
				if(Tutorial.printDetails || tut.thisPrintDetails)
					Debug.Log(string.Format("{0}\t[Tutorial_Kitchen5] player let timer run out",Time.realtimeSinceStartup),uiShown);
				tut.CompleteAndDestroy();
				var nextTut = Tutorial.Get("Tutorial_Kitchen6",transform);
				if(nextTut)
					nextTut.CompleteAndDestroy();
				CraftingMenu.Ref.ignoreCloseButton = false;
				if(CraftingMenu.Ref.isOpen)
					CraftingMenu.Ref.CloseButton();
				break;
			}
			yield return 0;
		}
		
		// avoid this tut.Reactivate from tut after player clicks this button and system does callback -> tutorial_kitchen5keywait, to advance
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen5", false);
	}
	
	IEnumerator Tutorial_Kitchen6() // directs user to speed up timer
	{
		// break out if this tutorial doesn't exist
		var tut = Tutorial.Get("Tutorial_Kitchen6",transform);
		if(!tut)
			yield break;
		
		// avoid this tutorial going active spuriously
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", false);
		
		// Kitchen5 is reset here as well, so it cannot come back while this step waits.
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen5", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, (menu)=> {
			if(CraftingMenu.Ref.menuType == "Kitchen")
				return true;
			return false;
		}));
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(TimerSpeedUpMenu.Ref));
		
		// disable scroll parents (gets upset/refreshes if you attempt to switch between pages here - we need to wait for player)
		TimerSpeedUpMenu.Ref.ScrollParent.enabled = false;
		
		// the tutorial may have been destroyed while waiting
		if(tut == null)
			yield break;
		
		tut.SetActive();
		
		tut.OnCompleted = (tutt)=> {
			Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen5", true);
		};
		
		var uiShown = TimerSpeedUpMenu.Ref.uiItems.FirstOrDefault().FindRecursive("UseSpeedUp");
		// With no use button in the first item there is nothing to point at, so the step ends.
		if(uiShown == null)
		{
			tut.CompleteAndDestroy();
			yield break;
		}
		
		// edit the arrow pointing
		var arrow = tut.transform.FindRecursive("Arrow Pointing");
		var follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,12,-1000); // I don't know why offsetting this by - only screws up the placement of the magnifying glass
			// which is between it and the camera
		var dimmer = tut.transform.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = uiShown;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,-900); // I don't know why it needs to be in front of the dimmer and the magnifying glass
			// by only offsetting their z positions by 100 is odd, but that's what I'm doing now.
		
		// guide user to click this button
		var btn = uiShown.GetComponent<GpcBtn>();
		tut.buttonsToPress = new List<GpcBtn> {btn};
		
		// Runs once the speed-up menu closes, whether or not it was used.
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(TimerSpeedUpMenu.Ref));
		
		TimerSpeedUpMenu.Ref.ScrollParent.enabled = true;
		TimerSpeedUpMenu.Ref.firstItemId = null;
		
		if(tut != null)
			tut.CompleteAndDestroy();
		
		// cleanup in the case they bought the speed up. it refreshes the countdown, which would tell the system they've canceled it! therefore they couldnt buy it!
		CraftingMenu.Ref.ignoreCloseButton = false;
		if(CraftingMenu.Ref.isOpen)
			CraftingMenu.Ref.CloseButton();
	}
	
	IEnumerator Tutorial_Kitchen7() // for magnifying glass over building when timer expires
	{
		// break out if this tutorial doesn't exist
		var tut = Tutorial.Get("Tutorial_Kitchen7",transform);
		if(!tut)
			yield break;
		
		// avoid this tutorial going active spuriously
		Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, (menu)=> {
			if(CraftingMenu.Ref.menuType == "Kitchen")
				return true;
			return false;
		}));
		
		// give it a frame to be sure we aren't activating it right away
		yield return 3;
		
		tut.SetActive();
		// wait for tutorial to become active before enabling
		while(!tut.tutorialActive)
			yield return 0;
		
		// switch the anchor
		SetupArrowAndDimmerOver3dObj(tut, ConcessionScript.buildingsOfEachType["Kitchen"].transform);
		
		Action<ConcessionScript> OnClickedBuilding = null;
		OnClickedBuilding = (cs) => {
			// Only a click on a kitchen building finishes this step. The handler then removes
			// itself.
			if(cs.data["Building Type"] == "Kitchen")
			{
				// done, hide tutorial
				ConcessionScript.OnGotClicked -= OnClickedBuilding;
				tut.CompleteAndDestroy();
				ddCharacter.clickable = true;
				CraftingMenu.Ref.ignoreCloseButton = false;
				
				CraftingMenu.Ref.ScrollParent.enabled = true;
				
				ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen = false;
				mainControl.GameInput.backButtonEnabled = true;
				
				// Lets even mark the tutorials as complete for completeness
				Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen1", true);
				Client.SetBool("tutorialComplete_"+"Tutorial_Kitchen5", true);
				
				// expected result
				int expected = -1;
				// If no consumed craft item is recorded, the expected XP is logged as -1.
				if(CraftingMenu.Ref.lastCraftItemConsumed) //or so we think, but in case the CraftingMenu.Instance.lastCraftItemConsumed gets messed up, log -1
					expected = GPC_Class_Extenders.Int(CraftingMenu.Ref.lastCraftItemConsumed["XP Reward"]);
				
				Plugins.m.LogMetricGPC2("FTUE","Collect_Gumbo","FTUE_8",null,null,null,null,null,expected.ToString(),mainControl.PlayerXP.ToString(),mainControl.PlayerLevel.ToString(),null);
			}
		};
		ConcessionScript.OnGotClicked += OnClickedBuilding;
	}
}
