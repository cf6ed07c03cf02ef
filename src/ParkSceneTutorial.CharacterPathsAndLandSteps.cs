/*
 * Coroutines that run four tutorial steps in the park scene: collecting the first character's
 * task, unlocking and clicking the next character, placing a path piece, and opening the land
 * expansion menu. Each one looks up its Tutorial by name under this transform and does nothing if
 * it is absent. Most record themselves in the shared doingInitTut dictionary, show the tutorial,
 * and wait for it to become active. They then limit what the player can click, wait on park,
 * inventory or menu events or poll the scene, and finally complete the tutorial. Later steps read
 * the entries that earlier steps wrote to decide how much setup to skip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class ParkSceneTutorial : MonoBehaviour {
	public IEnumerator TutorialInitialCharacterNPC1a() // Willie explains about the meats
	{
		Tutorial tut = Tutorial.Get("Tutorial_Initial14", transform);
		if(tut != null)
		{
			doingInitTut.Add("14", true.ToString());
			yield return 0;
			
			tut.SetActive(true);
			while(!tut.tutorialActive)
				yield return 0;
			
			while(tut.tutorialActive)
			{
				// The HUD setup runs only when the "14a" entry reads false: parts of the
				// normal-mode HUD are hidden, and after a one-second wait the task menu opens for
				// ddCharacter1.
				if(!doingInitTut["14a"].Bool())
				{
                    ddCharacter2.thisClickable = false;

                    GameObject panelCOMMON = allUi.FirstOrDefault((GameObject entry) => { return entry.name == "uiCommon"; });
                    GameUtil.FadePanelsRecursive(panelCOMMON, true, 0.0f);

                    GameObject panelUI = allUi.FirstOrDefault((GameObject entry) => { return entry.name == "uiNormalMode"; });
                    ObmeliaBtn questSructure = panelUI.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
                    GameUtil.FadePanelsRecursive(panelUI, true, 1.0f);

                    Transform leftAnchor = panelUI.FindRecursive("Anchor Bottom Right");
                    GameUtil.SetChildrenActive(leftAnchor, false);

                    Transform rightAnchor = panelUI.FindRecursive("Anchor Bottom Left");
                    GameUtil.SetChildrenActive(rightAnchor, false);

                    panelUI.FindRecursive("Anchor Top Right").SetActive(false);

                    yield return new WaitForSeconds(1.0f);

					park.TaskMenu.OpenMenu(ddCharacter1, null, null);
				}

				QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
				TaskInProgressMenu.Ref.doNotActivateMenuRootOnOpen = false;
				TaskInProgressMenu.Ref.FindRecursive("ButtonSpeedUp").SetActive(false);
                TaskInProgressMenu.Ref.FindRecursive("ButtonCompleteNow").SetActive(false);
				ddCharacter2.thisClickable = false;
				
				Transform arrow = tut.FindRecursive("Arrow Pointing");
				Transform dimmer = tut.FindRecursive("Dimmer");
				
				Transform task = null;
				// Picks the first shown task whose "uiUnLocked" child is active and makes its
				// start button the only one the tutorial accepts.
				foreach(GameObject taskGO in park.TaskMenu.tasksShown)
				{
					Transform uiUnlocked = taskGO.FindRecursive("uiUnLocked");
                    if(uiUnlocked.gameObject.activeSelf)
                    {
                        ObmeliaBtn beginTaskBtn = taskGO.FindRecursive("StartButton").GetComponent<ObmeliaBtn>();
                        task = beginTaskBtn.transform;
                        tut.buttonsToPress = new List<ObmeliaBtn>{ beginTaskBtn };
                        break;
                    }
				}
				
				// Unity's bool conversion is false for a null or destroyed Transform, so if no
				// unlocked task is found the arrow and dimmer are left where they are.
				if((bool)task)
				{
					FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
					follow.toFollow = task;
					
					follow = dimmer.gameObject.AddComponent<FollowTransform>();
					follow.toFollow = task;
				}

                tut.OnCompleted = (Tutorial tutt) =>
                {
                    
                };
				
				bool beyondWaitWillie1 = false;

				// The lambda captures beyondWaitWillie1 and passes it by ref, so when
				// OnCollectTask sets it true the polling loop below sees the change and exits.
				Action<TaskData> acWH1 = (TaskData taskData) => { OnCollectTask(taskData, ref beyondWaitWillie1); };

                park.OnTaskCollectedCallback += acWH1; 

				while(!beyondWaitWillie1)
				{
					yield return 0;
				}

                // Unsubscribing here keeps later task collections from calling OnCollectTask again
                // after this step is over.
                park.OnTaskCollectedCallback -= acWH1; 

				GameObject panel = allUi.FirstOrDefault((GameObject a) => { return a.name == "uiNormalMode"; });
				panel.SetActive(true);
				GameUtil.FadePanelsRecursive(panel, true, 1.0f);

				park.btn_inventory.transform.parent.SetActive(true);
				park.btn_inventory.SetActive(true);
				park.btn_inventory.clickable = false;
				park.btn_OfferWall.SetActive(false);
				park.btn_MainMenu.SetActive(false);
				
				// The break makes the outer while run exactly once; it does not wait for
				// tutorialActive to turn false.
				break;
			}
		}
	}

    /// <summary>
    /// Reacts only to a task from CharacterId1; collections from other characters leave unQueueNext
    /// untouched, so the caller keeps waiting.
    /// </summary>
    void OnCollectTask(TaskData taskData, ref bool unQueueNext)
    {
        if (taskData.charID == CharacterId1)
        {
            unQueueNext = true;

            ddCharacter1.thisClickable = false;

            // Hard currency takes priority over soft. For example, Hard 0 and Soft 25 logs
            // SoftCurrency with 25. If neither reward is positive, the metric is logged as
            // RealMoney with amount 0.
            MainControlScript.CurrencyTypes rewardType = MainControlScript.CurrencyTypes.RealMoney;
            int rewardAmt = 0;

            if (taskData.data["Hard Currency Reward"].Int() > 0)
            {
                rewardType = MainControlScript.CurrencyTypes.HardCurrency;
                rewardAmt = taskData.data["Hard Currency Reward"].Int();
            }
            else if (taskData.data["Soft Currency Reward"].Int() > 0)
            {
                rewardType = MainControlScript.CurrencyTypes.SoftCurrency;
                rewardAmt = taskData.data["Soft Currency Reward"].Int();
            }

            // log metric
            Plugins.m.LogMetricGPC2( "FTUE", "Willie_Beef_Jerky_Done", "FTUE_1", null, null, null, null, null,
                taskData.data["XP Reward"].Int().ToString(),
                mainControl.PlayerXP.ToString(),
                mainControl.PlayerLevel.ToString(),
                "Source",
                rewardType,
                rewardAmt, null
                );
        }
    }
	
	public IEnumerator  TutorialInitialCharacterNPC2()//John explains about upgrades
	{
		Tutorial tut = Tutorial.Get("Tutorial_Initial15", transform);
		if(tut != null)
		{
			doingInitTut.Add("15", true.ToString());
			yield return 0;

			// The tutorial stays hidden until the next character is ready and any pending doobers
			// have cleared.
			tut.SetActive(false);

			// make sure the player is set up to receive this quest if 14 is actually completed already
			ddCharacter newChar = null;
			// Runs on every inventory change. It picks the first character with no inventory
			// quantity whose unlock entries all have Available >= Left. For example, entries (3,3)
			// and (5,2) qualify, but (1,2) does not. An empty entry list also qualifies, because
			// TrueForAll returns true on an empty list.
			Action<string, int> inventoryChangedCallback = (string id, int amount) => {
				foreach(ddCharacter ddChar in park.ddCharacters)
				{
					if(Inventory.GetItemQuantity(ddChar.data.ID) <= 0)
					{
						List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(ddChar.data.ID);
						if(unlockData != null)
						{
							if(unlockData.TrueForAll((SerializableSortedStrings entry) => { return entry["Available"].Int() >= entry["Left"].Int(); }))
							{
								newChar = ddChar;
								// set these to not clickable to prevent any accidental popups
								ddCharacter.clickable = false;
								break;
							}
						}
					}
				}
			};
			// This stays true unless the check below finds ddCharacter2 already unlockable, in
			// which case the inventory wait is skipped.
			bool subscribeToInventory = true;

            // The setup below runs only when step "14" is not marked as running. It limits the
            // HUD, makes only ddCharacter1 clickable, stops its movement, and focuses the camera
            // on it.
            if (!doingInitTut["14"].Bool())
            {

                GameObject panelCOMMON = allUi.FirstOrDefault((GameObject entry) => { return entry.name == "uiCommon"; });
                GameUtil.FadePanelsRecursive(panelCOMMON, true, 0.0f);

                GameObject panelUI = allUi.FirstOrDefault((GameObject entry) => { return entry.name == "uiNormalMode"; });
                ObmeliaBtn questSructure = panelUI.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
                GameUtil.FadePanelsRecursive(panelUI, true, 1.0f);

                Transform leftAnchor = panelUI.FindRecursive("Anchor Bottom Right");
                GameUtil.SetChildrenActive(leftAnchor, false);

                Transform rightAnchor = panelUI.FindRecursive("Anchor Bottom Left");
                GameUtil.SetChildrenActive(rightAnchor, false);

                panelUI.FindRecursive("Anchor Top Right").SetActive(false);

				canPopupsOpen = true;
				
				// make sure the next character isn't clickable and also do other set ups at the same time
				ddCharacter2.thisClickable = false;
				ddCharacter1.thisClickable = true;
				ddCharacter1.npcWalkScript.AstarScript.movementEnabled = false;
				
				// get the next character viability (in some cases the player may have already have x characters soft unlocked)
				List<SerializableSortedStrings> unlockData2 = UnlockItemHelper.GetUnlockData(ddCharacter2.data.ID);
				if(unlockData2 != null)
				{
					if(unlockData2.TrueForAll((SerializableSortedStrings entry) => { return entry["Available"].Int() >= entry["Left"].Int(); }))
					{
						newChar = ddCharacter2;
						// set these to not clickable to prevent any accidental popups
						ddCharacter.clickable = false;
						subscribeToInventory = false;
					}
				}
				
				// focus on willie
				mainControl.camLookHere(ddCharacter1.transform.position, true);
				
				// The next stage starts only after the camera has finished moving to ddCharacter1.
				yield return StartCoroutine(mainControl.WaitForCamLookLerpToFinishCR());
            }

            // Here we will wait for the inventory added callback
            while (subscribeToInventory)
			{
				Inventory.OnItemQuantityChanged += inventoryChangedCallback;
				
				while(newChar == null)
				{
					yield return 0;
				}

				Inventory.OnItemQuantityChanged -= inventoryChangedCallback;
				
				// Waits for the character dialog to open and then close, logging a metric at each
				// point.
				yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref));
				
                Plugins.m.LogMetricGPC("FTUE", "Willie_n_Jase_Conv_Start_2", "FTUE_1");

				yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));

                Plugins.m.LogMetricGPC("FTUE", "Willie_n_Jase_Conv_End_2", "FTUE_1");
				
				break;
			}

			// wait until queued doobers are cleared
			while(SplashDooberScript.queuedDoobers != null && SplashDooberScript.queuedDoobers.Count > 0)
			{
				yield return new WaitForSeconds(0.5f);
			}

            park.btn_inventory.SetActive(false);
			
			// activate tut, set up arrow overs
			
			tut.SetActive(true);
			
			// make the next character clickable
			ddCharacter.clickable = true;
			ddCharacter2.thisClickable = true;
            ddCharacter1.thisClickable = false;

            // By this point newChar has been set, either directly by the ddCharacter2 check or by
            // the inventory callback.
            mainControl.camLookHere(newChar.transform.position, true);
			mainControl.SetCamState(MainControlScript.CamState.NoControl);
			
			SetupArrowAndDimmerOver3dObj(tut, newChar.transform);
			
			// Clicking the chosen character completes the tutorial. OnCompleted then removes this
			// handler, so the click triggers completion only once.
			Action<ddCharacter> onClickCallback = (ddCharacter ddChar) => {
				tut.CompleteAndDestroy();
			};
			
			newChar.OnClickedCallback += onClickCallback;
			
			tut.OnCompleted = (Tutorial tutt) => {
				newChar.OnClickedCallback -= onClickCallback;
                
                // Movement is re-enabled on the character whose ID is CharacterId1, which was
                // frozen during the setup above.
                ddCharacter npcObj = park.ddCharacters.FirstOrDefault((ddCharacter entry) => { return entry.data.ID == CharacterId1; });
				npcObj.npcWalkScript.enabled = true;
				
				if(taskMenuDragPanel)
				{
					taskMenuDragPanel.enabled = true;
				}
			};
		}
	}


	public IEnumerator TutorialPaths() // Paths
	{
		Tutorial tut = Tutorial.Get("Tutorial_Paths3", transform);
		if(tut != null)
		{
			doingInitTut.Add("Paths3", true.ToString());

			yield return 0;


			tut.SetActive(true);
			while(!tut.tutorialActive)
				yield return 0;
			
			while(tut.tutorialActive)
			{
				mainControl.SetCamState(MainControlScript.CamState.Normal);

				// Existing paths are cleared and edit-paths mode is entered only when the "Paths2"
				// entry reads false.
				if(!doingInitTut["Paths2"].Bool())
				{		
					List<Decoration> paths = LayoutScript.Ref.GetDecorationsOfType(DecorationInfo.DecorationType.Path);
					foreach(Decoration path in paths)
					{
						LayoutScript.Ref.destroyObject(path.sceneObject);
					}

					park.SetState(ParkSceneScript.ParkSceneStates.EditPaths);
				}
				
				// Only the first placement indicator is shown, and it is the only one the polling
				// loop below checks.
				SetupPathPlacementLocations();
				for(int i = 0; i < pathPlacementIndicators.Length; i++)
				{
					pathPlacementIndicators[i].SetActive(i == 0);
				}

				// The camera moves to the first placement location only after any camera move
				// already in progress has finished.
				StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(mainControl.WaitForCamLookLerpToFinishCR()), 
					() => {
						mainControl.camLookHere(pathPlacementLocations[0], true);
					}
				));

				// Concessions, characters and the edit-path buttons are disabled so that placing
				// the path is the only action left.
				ConcessionScript.clickable = false;
				ddCharacter.clickable = false;
				
				park.btnEditPaths_Cancel.SetActive(false);
				park.btnEditPaths_Confirm.SetActive(false);
				park.btnEditPaths_Delete.SetActive(false);
				
				while(true)
				{
					// Checks every quarter second whether a path now exists at the indicator's
					// position.
					if(PathNodesManager.Ref.IsPathAtCoord(pathPlacementIndicators[0].position, false))
					{
						// Touches need to be set to Ended, or they'll still be active
						// when route menu pops up
						foreach(GameInputClass.InputTouch touch in mainControl.GameInput.Touches)
						{
							touch.phase = TouchPhase.Ended;
						}

						Vector3 targetLocation = pathPlacementIndicators[0].position;
						// The most recently placed node is taken to be the player's piece and is
						// snapped to the exact indicator position.
						Decoration overlapPath = PathNodesManager.Ref.lastNode;
						overlapPath.sceneObject.transform.position = targetLocation;

						ClickControllerScript overlapPathCC = overlapPath.sceneObject.GetComponent<ClickControllerScript>();
						overlapPathCC.check = false;
						overlapPathCC.state = ClickControllerScript.ClickStates.Released;

						// The same snap and release state are applied again after 0.1 s and 0.5 s,
						// so the piece is at the target and released even if input in the frames
						// between moved it. The 0.1 s call also turns off path editing, game input
						// and main control.
						this.InvokeGPC(0.1f, () => {
							overlapPathCC.check = false;
							overlapPathCC.state = ClickControllerScript.ClickStates.Released;

							PathNodesManager.Ref.enabled = false;
							mainControl.GameInput.enabled = false;
							mainControl.enabled = false;

							foreach(GameInputClass.InputTouch touch in mainControl.GameInput.Touches)
							{
								touch.phase = TouchPhase.Ended;
							}

							overlapPath.sceneObject.transform.position = targetLocation;
						});


						this.InvokeGPC(0.5f, () => {
							overlapPath.sceneObject.transform.position = targetLocation;
							overlapPathCC.check = false;
							overlapPathCC.state = ClickControllerScript.ClickStates.Released;
						});

						Destroy(pathPlacementIndicators[0].gameObject);

						tut.CompleteAndDestroy();
						Client.SetBool("tutorialComplete_Tutorial_Paths3", false);
						yield break;
					}
           
					yield return new WaitForSeconds(0.25f);
				}
			}
		}
	}

	public IEnumerator TutorialLandExpansion1()
	{
		Tutorial tut = Tutorial.Get("Tutorial_LandExpansion1", transform);
		if(tut != null)
		{
			yield return 0;
			
			tut.SetActive(true);
			while(!tut.tutorialActive)
				yield return 0;
			
			while(tut.tutorialActive)
			{
				ExpansionScript expansion = null;
				// The target expansion comes from the first "Clear Land Expansion" objective of
				// the accepted quest with LandExpansionQuestID. If no objective matches,
				// GetExpansion(null) is used instead.
				Quest quest = QuestManager.GetQuests(QuestState.accepted, (Quest entry) => { return entry.questID == LandExpansionQuestID; }).FirstOrDefault();
				foreach(ViewableItem completeCondition in quest.objectives)
				{
					if(completeCondition["Objective"] == "Clear Land Expansion")
					{
						expansion = ExpansionScript.GetExpansion(completeCondition["Land Expansion"]);
						break;
					}
				}
				
				if(expansion == null)
				{
					expansion = ExpansionScript.GetExpansion(null);
				}
				
				// Passes the expansion's cost and currency type to AdjustCurrency and then turns
				// purchasing on, before the arrow and camera point at the expansion.
				int expansionCost = ToolHelper.GetItemCost(expansion.data);
				MainControlScript.CurrencyTypes finalCurrencyType = ToolHelper.GetCurrencyType(expansion.data);
				mainControl.AdjustCurrency(expansionCost, finalCurrencyType, false);
				ExpansionScript.purchaseEnabled = true;
				
				
				SetupArrowAndDimmerOver3dObj(tut, expansion.transform);
				// display the expansion menu and the arrow over next to expand button
				mainControl.SetCamState(MainControlScript.CamState.NoControl);
				MainControlScript.Instance.camLookHere(expansion.transform.position, true);
				
				
				// The tutorial completes as soon as the expansion menu opens; the purchase itself
				// is not waited for.
				yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.ExpansionMenu));
				
				tut.CompleteAndDestroy();
                Client.SetBool("tutorialComplete_Tutorial_LandExpansion1", false);
                break;
			}
		}
	}
}
