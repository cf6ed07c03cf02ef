/*
 * Coroutines here stage park-scene tutorial steps. Most fetch their Tutorial by name, wait for a
 * menu, quest, task or inventory condition, and then show the overlay. Some attach a
 * FollowTransform so the arrow tracks the button to press. On completion they write Client flags
 * and log FTUE metrics. The CharacterLocateMenu steps share the quest whose ID is
 * CharacterLocateTutQuestTrigger and use the task named by its first objective. KillAllMenus
 * clears competing menus and popups between frames, and LateUpdate ties the tutorial camera to
 * whether any tutorial is active.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class ParkSceneTutorial : MonoBehaviour
{
	/// <summary>
	/// Points the player at the Confirm button of LoadMiniGameMenu, and only once that menu has
	/// opened.
	/// </summary>
	private IEnumerator Tutorial_MiniGame2()
	{
		Tutorial tut = Tutorial.Get("Tutorial_MiniGame2", transform);
		// A falsy result from Tutorial.Get ends the coroutine before anything is shown or
		// subscribed.
		if (!tut)
		{
			yield break;
		}
		
		// The overlay stays hidden while waiting, because the button it points at only exists once
		// the menu is open.
		tut.SetActive(false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(LoadMiniGameMenu.Ref, null));
		
		tut.SetActive(true);
		
		GpcBtn btn = LoadMiniGameMenu.Ref.FindRecursive("Confirm").GetComponent<GpcBtn>();
		
		tut.buttonsToPress = new List<GpcBtn>() { btn };
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		
		follow.toFollow = btn.transform;
		
		follow.offsetSpace = Space.Self;
		
		// Shifts the arrow 1000 units along the button's negative local z axis, and keeps that
		// offset as the button moves.
		follow.offset = new Vector3(0, 0, -1000f);

		// Completion writes the shown flag and lets LevelUpMenuScript activate its menu root on
		// open again. It also makes the character and every concession clickable again.
		tut.OnCompleted = tutt =>
		{
			Client.SetBool("tutorialComplete_Tutorial_MiniGame1", true);
			
			if (LevelUpMenuScript.Ref)
			{
				LevelUpMenuScript.Ref.doNotActivateMenuRootOnOpen = false;
			}

			ddCharacter.clickable = true;

			foreach (ConcessionData c_ in mainControl.concessionDatas)
			{
				c_.sceneObject.thisClickable = true;
			}
		};
	}

	/// <summary>
	/// Leads the player to collect a free depot reward, then forces that reward to a fixed
	/// hard-currency amount.
	/// </summary>
	private IEnumerator Tutorial_DepotRewards2()
	{
		Tutorial tut = Tutorial.Get("Tutorial_DepotRewards2", transform);
		
		if (!tut)
		{
			yield break;
		}

		// Waits one frame before listening for the depot menu to open.
		yield return null;
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(DepotBuildingMenu.Ref, null));

		tut.SetActive(true);
		
		GpcBtn btn = null;
		
		// FirstOrDefault returns the row GameObject, so the matching GetReward button is captured
		// into btn inside the predicate. A row matches when its item costs 0 or less for quantity
		// 1, and only the first match is kept.
		GameObject go = DepotBuildingMenu.Ref.uiItemsUiMain.FirstOrDefault(a=>
		{
			GpcBtn g = a.FindRecursive("GetReward").GetComponent<GpcBtn>();
			
			if (ToolHelper.GetItemCost(g.data as ViewableItem, 1) <= 0)
			{
				btn = g;
				return true;
			}
			
			return false;
		});
		
		tut.buttonsToPress = new List<GpcBtn>() { btn };
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		
		follow.toFollow = btn.transform;
		
		follow.offsetSpace = Space.Self;
		
		follow.offset = new Vector3(0, 0, -1000f);

		// The delegate is declared as null first so its body can refer to itself and unsubscribe.
		// The override therefore replaces just one reward.
		System.Func<ViewableItem, SerializableSortedStrings, SerializableSortedStrings> OverrideReward = null;
		int overrideHardCurrencyRewardAmount = 12;
		OverrideReward = (rewardsBox, currentReward) =>
		{
			DepotBuildingMenu.Ref.OverrideReward -= OverrideReward;
			// With the amount 12, the reward built is "Amount" = "12:12" and "Reward Type" = "Hard
			// Currency".
			return new SerializableSortedStrings( new [] { "Amount", overrideHardCurrencyRewardAmount + ":" + overrideHardCurrencyRewardAmount, "Reward Type", "Hard Currency" });
		};
		DepotBuildingMenu.Ref.OverrideReward += OverrideReward;
		
		tut.OnCompleted = tutt =>
		{
			// Completion restores character and concession clicks, as the mini-game step does.
			Client.SetBool("tutorialComplete_Tutorial_DepotRewards1", true);

			ddCharacter.clickable = true;
		
			foreach (ConcessionData c_ in mainControl.concessionDatas)
			{
				c_.sceneObject.thisClickable = true;
			}
		};	

		// Everything below runs only after the depot menu has closed again.
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(DepotBuildingMenu.Ref, null));
		
		ViewableItem depotQuest = GenericEditor.GetItem("8be741f7-9edb-451e-918f-12872c014fb0");
		
		MainControlScript.CurrencyTypes curType = MainControlScript.CurrencyTypes.RealMoney;
		
		int curReward = 0;
		
		// Hard currency wins when both rewards are set. If neither is above 0, the type stays
		// RealMoney and the amount stays 0.
		if (depotQuest["Hard Currency Reward"].Int() > 0)
		{
			curType = MainControlScript.CurrencyTypes.HardCurrency;
			
			curReward = depotQuest["Hard Currency Reward"].Int();
		}
		else if (depotQuest["Soft Currency Reward"].Int() > 0)
		{
			curType = MainControlScript.CurrencyTypes.SoftCurrency;
			
			curReward = depotQuest["Soft Currency Reward"].Int();
		}

		// Logs the quest's XP reward, the player's XP and level, and the hard-currency amount set
		// by the override above.
		Plugins.m.LogMetricGPC2
		(
			"FTUE",
			"Collect_Coins",
			"FTUE_5", null, null, null, null, null,
			depotQuest["XP Reward"].Int().ToString(),
			mainControl.PlayerXP.ToString(),
			mainControl.PlayerLevel.ToString(),
			"Source",
			MainControlScript.CurrencyTypes.HardCurrency,
			overrideHardCurrencyRewardAmount, null
		);
		
		yield break;
	}

	/// <summary>
	/// Waits for the trigger quest and its task, then for the task's character model and a quiet
	/// screen. It then shows the tutorial until the character-locate scroll is visible.
	/// </summary>
	private IEnumerator Tutorial_CharacterLocateMenu1()
	{
		Tutorial tut = Tutorial.Get("Tutorial_CharacterLocateMenu1", transform);

		if (!tut)
		{
			yield break;
		}

		yield return null;
		
		Quest quest = mainControl.quests.FirstOrDefault(a => a.questID == CharacterLocateTutQuestTrigger);
		
		// If the quest isn't accepted yet, a self-removing handler fills it in when the matching
		// quest is accepted. The loop below polls once per second.
		if (quest == null)
		{
			System.Action<Quest> OnQuestAccepted = null;
			OnQuestAccepted = q =>
			{
				if (q.questID == CharacterLocateTutQuestTrigger)
				{
					quest = q;
					
					QuestManager.OnAcceptedCallback -= OnQuestAccepted;
				}
			};

			QuestManager.OnAcceptedCallback += OnQuestAccepted;
		}
		
		while (quest == null)
		{
			yield return new WaitForSeconds(1f);
		}

		// A completed quest skips every wait and goes straight to completion.
		if (quest.state != QuestState.completed)
		{
			string taskId = quest.objectives[0]["Task"];
		
			TaskData task = mainControl.taskDatas.FirstOrDefault(a => a.data.ID == taskId);

			// Uses the same self-removing pattern for the task-started callback, polled every 0.1
			// s.
			if (task == null)
			{ 
				System.Action<TaskData> OnTaskStarted = null;
				OnTaskStarted = (t) =>
				{
					if (t.data.ID == taskId)
					{
						task = t;
					
						TasksMenuScript.OnTaskStartedCallback -= OnTaskStarted;
						
						Debug.Log(Time.realtimeSinceStartup + "\t Tutorial_CharacterLocateMenu1 OnTaskStarted");
					}
				};
			
				TasksMenuScript.OnTaskStartedCallback += OnTaskStarted;
			}
		
			while (task == null)
			{
				yield return new WaitForSeconds(0.1f);
			}

			// Waits on the task character's model with target state false and a 2-second argument.
			yield return StartCoroutine(GameUtil.WaitForGameObjectActiveInHierarchy(task.ddChar.model.gameObject, false, 2f));

			Debug.Log(Time.realtimeSinceStartup + "\t Tutorial_CharacterLocateMenu1 Character has been turned off for 2 seconds");
		
			// Holds until no popup is open, the park is in its Normal state and no checked menu
			// root is active.
			while (Popup.IsOpen || ParkSceneScript.m.parkState != ParkSceneScript.ParkSceneStates.Normal || ParkSceneScript.m.MenuRootsToCheck.Any(a => a.activeInHierarchy))
			{
				yield return new WaitForSeconds(0.1f);
			}

			Debug.Log(Time.realtimeSinceStartup + "\t Tutorial_CharacterLocateMenu1 Tutorial activated again");
			
			tut.SetActive(true);
		
			while (tut.tutorialActive == false)
			{
				yield return null;
			}
		
			Debug.Log(Time.realtimeSinceStartup + "\t Tutorial_CharacterLocateMenu1 Tutorial should be showing now");
		
			// Closes every menu again each frame until the scroll appears, so menus opened
			// meanwhile cannot cover it.
			while (CharacterLocateMenu.Ref.scrollVisible == false)
			{
				KillAllMenus(null);
			
				yield return null;
			}
			
			Debug.Log(Time.realtimeSinceStartup + "\t Tutorial_CharacterLocateMenu1 CharacterLocateMenu scroll is visible");
		}
		
		if (tut)
		{
			tut.CompleteAndDestroy();
		}
		
		Client.SetBool("tutorialComplete_Tutorial_CharacterLocateMenu1", false);
	}
	
	/// <summary>
	/// Closes MainMenu, every popup and every open menu that isn't already closing. It skips
	/// exception, and null excludes nothing.
	/// </summary>
	private void KillAllMenus(MenuScript exception)
	{
		if (MainMenu.Ref.isOpen && MainMenu.Ref != exception)
		{
			Debug.LogError(Time.realtimeSinceStartup + "\t KillAllMenus MainMenu is open closing it now");
			
			MainMenu.Ref.CloseButton();
		}
	
		if (Popup.IsOpen)
		{
			Debug.LogError(Time.realtimeSinceStartup + "\t KillAllMenus Popup.IsOpen closing it now");
		
			Popup.CloseAll("Close Button");
		}
	
		foreach (MenuScript menu in MenuScript.allMenus)
		{
			if (menu.isOpen && menu != exception && menu.closing == false)
			{
				Debug.LogError(Time.realtimeSinceStartup + "\t KillAllMenus " + menu.name + " isOpen  closing it now");
				
				menu.CloseButton();
			}
		}
	}
	
	/// <summary>
	/// Points at the task character's locate UI and keeps every other menu closed. It finishes once
	/// TaskInProgressMenu opens.
	/// </summary>
	private IEnumerator Tutorial_CharacterLocateMenu2()
	{
		Tutorial tut = Tutorial.Get("Tutorial_CharacterLocateMenu2", transform);
		
		if (!tut)
		{
			yield break;
		}
		
		yield return null;

		tut.SetActive(true);
		
		while (tut.tutorialActive == false)
		{
			yield return null;
		}
		
		FollowTransform follow = tut.FindRecursive("Arrow Pointing").gameObject.AddComponent<FollowTransform>();

		// The quest isn't null-checked here, so it must already be in mainControl.quests.
		Quest quest = mainControl.quests.FirstOrDefault(a => a.questID == CharacterLocateTutQuestTrigger);
		
		if (quest.state != QuestState.completed)
		{
			string taskId = quest.objectives[0]["Task"];
	
			TaskData task = mainControl.taskDatas.FirstOrDefault(a => a.data.ID == taskId);

			follow.toFollow = task.ddChar.myCharacterLocateUi;
					
			tut.buttonsToPress = new List<GpcBtn>() { task.ddChar.myCharacterLocateUi.GetComponent<GpcBtn>() };
			
			tut.OnCompleted = tutt =>
			{
				Client.SetBool("tutorialComplete_Tutorial_CharacterLocateMenu2", false);
			};
			
			// Runs every frame while the tutorial is showing. Opening TaskInProgressMenu, the one
			// menu KillAllMenus spares, ends the step.
			while (tut.tutorialActive == true)
			{
				KillAllMenus(TaskInProgressMenu.Ref);

				if (TaskInProgressMenu.Ref.isOpen)
				{
					Debug.LogError(Time.realtimeSinceStartup + "\t TaskInProgressMenu is open, stopping Tutorial_CharacterLocateMenu2");
					
					tut.CompleteAndDestroy();
					
					break;
				}
				
				yield return null;
			}
		}
		else
		{
			tut.CompleteAndDestroy();
		}
	}
	
	/// <summary>
	/// Waits for TaskInProgressMenu and grants just enough hard currency to finish the task now. It
	/// then logs the spend after the menu closes.
	/// </summary>
	private IEnumerator Tutorial_CharacterLocateMenu3()
	{
		Tutorial tut = Tutorial.Get("Tutorial_CharacterLocateMenu3", transform);
		
		if (!tut)
		{
			yield break;
		}
		
		yield return null;
		
		tut.SetActive(true);
		
		while (tut.tutorialActive == false)
		{
			yield return null;
		}
		
		Quest quest = mainControl.quests.FirstOrDefault(a => a.questID == CharacterLocateTutQuestTrigger);
		
		if (quest.state != QuestState.completed)
		{
			// Only an opening that happens after the prerequisites are met, or after the quest has
			// completed, releases the wait.
			yield return StartCoroutine( MenuScript.WaitForMenuOpenCallback(TaskInProgressMenu.Ref, menu =>
			{
				if (tut.PrerequisitesCompleted() || quest.state == QuestState.completed)
				{
					Debug.Log(Time.realtimeSinceStartup + "\tTutorial_CharacterLocateMenu3 TaskInProgressMenu just opened");
					
					return true;
				}
				
				return false;
			}));

			string taskId = quest.objectives[0]["Task"];
	
			TaskData task = mainControl.taskDatas.FirstOrDefault(a => a.data.ID == taskId);
		
			// The price comes from the task's finish time in hard currency. It is 0 when no task
			// matches.
			int amnt = task != null ? TimerSpeedUpMenu.CalculateDynamicSpeedUpPrice(task.finishTime, MainControlScript.CurrencyTypes.HardCurrency) : 0;
			
			// The flag is set before the grant, so the currency is given at most once across runs.
			// When no task exists the flag is still set, but nothing is granted.
			if (!Client.GetBool("tutorialComplete_Tutorial_CharacterLocateMenu3_currencyGiven"))
			{
				Client.SetBool("tutorialComplete_Tutorial_CharacterLocateMenu3_currencyGiven", true);
			
				if (task != null)
				{
					mainControl.AdjustCurrency(amnt, MainControlScript.CurrencyTypes.HardCurrency, false);
				}
			}
		
			yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(TaskInProgressMenu.Ref, null));
		
			Plugins.m.LogMetricGPC2
			(
				"FTUE",
				"Tap_Finish_Now",
				"FTUE_6", null, null, null, null, null, null, null, null,
				"Sink",
				MainControlScript.CurrencyTypes.HardCurrency,
				amnt, null
			);
		}
		
		if (tut)
		{
			tut.CompleteAndDestroy();
		}
		
		// Finishing this step also marks both earlier locate steps complete.
		Client.SetBool("tutorialComplete_Tutorial_CharacterLocateMenu1", true);
		Client.SetBool("tutorialComplete_Tutorial_CharacterLocateMenu2", true);
	}

	/// <summary>
	/// Waits until some quest has an item ready to submit and the tutorial is unblocked. It then
	/// shows the tutorial until the quest scroll is visible.
	/// </summary>
	private IEnumerator Tutorial_SubmitItem1()
	{
		Tutorial tut = Tutorial.Get("Tutorial_SubmitItem1", transform);
		if (!tut)
		{
			yield break;
		}

		yield return null;
		
		Quest quest = QuestManager.GetQuestThatHasItemToSubmit();
		
		// Inventory changes refresh the quest only while prerequisites are met and no blocker is
		// active. Other changes leave quest unchanged.
		System.Action<string, int> OnItemQuantityChanged = (id, quantity) =>
		{
			if (tut.PrerequisitesCompleted() && tut.AnyBlockerActive() == false)
			{
				quest = QuestManager.GetQuestThatHasItemToSubmit();
			}
		};
		
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;

		while (quest == null || tut.PrerequisitesCompleted() == false || tut.AnyBlockerActive() == true)
		{
			yield return null;
		}
		
		// The handler is removed as soon as the wait ends, so later inventory changes don't touch
		// quest.
		Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
		
		// Character and concession clicks stay off from here, so the player cannot start another
		// interaction.
		ddCharacter.clickable = false;
		ConcessionScript.clickable = false;

		// Holds until every queued doober has played, so the overlay doesn't appear under them.
		while (SplashDooberScript.queuedDoobers.Count > 0)
		{
			yield return null;
		}

		tut.SetActive(true);
		
		while (QuestMenu.Ref.questScrollVisible == false)
		{
			yield return null;
		}
		
		if (tut)
		{
			tut.CompleteAndDestroy();
		}
		
		Client.SetBool("tutorialComplete_Tutorial_SubmitItem1", false);
	}

	/// <summary>
	/// Logs start, skip and end metrics for the dialog with the shown ID.
	/// </summary>
	private IEnumerator Tutorial_FTUE_4()
	{
		yield return StartCoroutine( MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref, menu =>
		{
			if (CharacterDialogMenu.Ref.currentDialog.data.ID == "de0b6496-83f3-4cec-b3a4-b8ed80a3e819")
			{
				return true;
			}
			
			return false;
		}));
		
		Plugins.m.LogMetricGPC("FTUE", "Jase_Conv_Start_6", "FTUE_4");
		
		// Stores the skip sub-event and parameter in fields, then keeps OnSkippedDialog subscribed
		// only while the dialog stays open.
		dialogSkipMetricSubEvent = "Jase_Conv_Skip_6";
		
		dialogSkipMetricParam_1 = "FTUE_4";
		
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;

		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref, null));
		
		CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
		
		Plugins.m.LogMetricGPC("FTUE", "Jase_Conv_End_6", "FTUE_4");
		
		yield break;
	}

	/// <summary>
	/// Each frame, enables cam and uiCamScript exactly when Tutorial.activeTutorial is non-null,
	/// and disables them otherwise.
	/// </summary>
	private void LateUpdate()
	{
		bool v;
		if (Tutorial.activeTutorial != null)
		{
			v = true;
			
			cam.enabled = v;
			uiCamScript.enabled = v;
		}
		else
		{
			v = false;
			
			cam.enabled = v;
			uiCamScript.enabled = v;
		}
	}
}
