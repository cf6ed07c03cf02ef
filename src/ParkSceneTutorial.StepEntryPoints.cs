/*
 * Gives each of these tutorial steps an entry point that hands Start an IEnumerator to run as a
 * coroutine. Some entries pass on the routine of another method unchanged. Others build a routine
 * object that starts at state 0 and holds t, the tutorial it acts on. In
 * SubmitItem3TutorialRoutine, MoveNext runs one step per call: it records the next step in state
 * and the yielded value in current, then returns true, or returns false to finish. A yield of 0
 * makes Unity resume the routine on the next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The tutorial steps Start runs whose bodies the other pieces hold under another name or as a
/// routine class, and the missing halves of the routine classes KitchenTutorialRoutine and
/// SubmitItem3TutorialRoutine.
/// </summary>
public partial class ParkSceneTutorial : MonoBehaviour
{
	/// <summary>
	/// Each forwarding entry only renames: the step runs under this name, and the named method's
	/// routine does the work.
	/// </summary>
	IEnumerator Tutorial_Initial11() { return StartInitialTutorial9(); }
	IEnumerator Tutorial_Initial14a() { return StartInitialTutorial12(); }
	IEnumerator Tutorial_Initial14() { return TutorialInitialCharacterNPC1a(); }
	IEnumerator Tutorial_Initial15() { return TutorialInitialCharacterNPC2(); }
	IEnumerator Tutorial_Paths3() { return TutorialPaths(); }
	IEnumerator Tutorial_LandExpansion1() { return TutorialLandExpansion1(); }
	/// <summary>
	/// KitchenTutorialRoutine takes its starting state through its constructor, while the other
	/// routines set it through an initializer.
	/// </summary>
	IEnumerator Tutorial_Kitchen1() { return new KitchenTutorialRoutine(0) { t = this }; }
	IEnumerator Tutorial_Kitchen3() { return new KitchenCraftingTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_MiniGame1() { return new MiniGameTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_DepotRewards1() { return new DepotRewardsTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_QuestIcon1() { return new QuestIconTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_SubmitItem2() { return new SubmitItemTutorialRoutine { state = 0, t = this }; }

	/// <summary>
	/// Tutorial_Kitchen1: waits for a finished kitchen and its trigger quest, then points at the kitchen.
	/// </summary>
	private sealed partial class KitchenTutorialRoutine
	{
		internal Tutorial tState;
		internal ConcessionData building;
		internal Action<ConcessionData> onFinish;
		internal List<ConcessionData>.Enumerator enumerator1;
		internal ConcessionData concession_1;
		internal Quest triggerQuest;
		internal Action<Quest> onQuestCompleted;
		internal bool closingQuestMenu;
		/// <summary>
		/// The next step MoveNext runs, or -1 once the routine has finished.
		/// </summary>
		internal int state;
		/// <summary>
		/// The value from the last step, which both Current getters return.
		/// </summary>
		internal object current;
		internal ParkSceneTutorial t;
		private static Func<Quest, bool> isTriggerQuestCompleted;

		public KitchenTutorialRoutine(int state)
		{
			this.state = state;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
			}
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
			}
		}
	}

	/// <summary>
	/// The routine form of Tutorial_SubmitItem3 (ParkSceneTutorial.SubmitItem3.cs): once the first two submit
	/// steps are done, it shows the hint, then points at the first objective button whose item can be
	/// submitted.
	/// </summary>
	private sealed partial class SubmitItem3TutorialRoutine
	{
		public SubmitItem3TutorialRoutine(int state)
		{
			this.state = state;
		}
		public bool MoveNext()
		{
			// Because state is set to -1 before the step runs, any step that picks no next step
			// leaves the routine finished.
			int step = this.state;
			this.state = -1;
			if (step == 0)
			{
				// Ends at once unless submit steps 1 and 2 are complete, step 3 is not, and
				// neither the acceptLootQuestCompleted flag nor the first-time looter-button flag
				// is set.
				if (!Client.GetBool("tutorialComplete_Tutorial_SubmitItem1") || !Client.GetBool("tutorialComplete_Tutorial_SubmitItem2") || Client.GetBool("tutorialComplete_Tutorial_SubmitItem3") || Client.GetBool("acceptLootQuestCompleted") || Client.GetShowFirstTimeClickOnLooterButton())
				{
					return false;
				}
				this.tState = Tutorial.Get("Tutorial_SubmitItem3", this.t.transform);
				// If no tutorial object comes back, nothing is shown and the routine ends.
				if (!this.tState)
				{
					return false;
				}
				this.tState.SetActive(true);
				this.current = 0;
				this.state = 1;
				return true;
			}
			if (step == 1)
			{
				// Waits, one frame at a time, until the hint is closed.
				if (this.tState.tutorialActive)
				{
					this.current = 0;
					this.state = 1;
					return true;
				}
				this.buttonToPress = null;
				// Picks the first objective button that is visible and whose item is ready to
				// submit for the displayed quest. The finally block disposes the enumerator even
				// if a lookup throws.
				this.enumerator1 = QuestMenu.Ref.uiObjectives.GetEnumerator();
				try
				{
					while (this.enumerator1.MoveNext())
					{
						this.objective = this.enumerator1.Current;
						this.objectiveButton = this.objective.FindRecursive("DoObjectiveButton").GetComponent<ObmeliaBtn>();
						if (this.objectiveButton.gameObject.activeInHierarchy)
						{
							this.objectiveItem = this.objectiveButton.data2 as ViewableItem;
							if (QuestManager.IsObjectivesItemReadyToSubmit(QuestMenu.Ref.questDisplayed, this.objectiveItem))
							{
								this.buttonToPress = this.objectiveButton;
								break;
							}
						}
					}
				}
				finally
				{
					this.enumerator1.Dispose();
				}
				this.follow = this.tState.FindRecursive("Arrow Pointing").gameObject.AddComponent<FollowTransform>();
				// When no button qualifies, the error is logged and the tutorial is completed and
				// destroyed instead of pointing anywhere.
				if (this.buttonToPress)
				{
					this.follow.toFollow = this.buttonToPress.transform;
				}
				else
				{
					UnityEngine.Debug.LogError("Button to press could not be found for Tutorial_SubmitItem3");
					this.tState.CompleteAndDestroy();
				}
				this.tState.buttonsToPress = new List<ObmeliaBtn> { this.buttonToPress };
				// On completion, the delegate marks submit steps 1 and 2 done and makes characters
				// and buildings clickable again.
				if (onCompleted == null)
				{
					onCompleted = delegate(Tutorial tutt)
					{
						Client.SetBool("tutorialComplete_Tutorial_SubmitItem1", true);
						Client.SetBool("tutorialComplete_Tutorial_SubmitItem2", true);
						ddCharacter.clickable = true;
						ConcessionScript.clickable = true;
					};
				}
				this.tState.OnCompleted = onCompleted;
			}
			// Every call ends here unless it yielded earlier, so step 1 finishes the routine right
			// after wiring up the tutorial.
			return false;
		}
		[DebuggerHidden]
		public void Dispose()
		{
			// After Dispose, the next MoveNext call finds state -1 and returns false.
			this.state = -1;
		}
		[DebuggerHidden]
		public void Reset()
		{
			// A finished routine cannot be rewound, so running the step again needs a new routine,
			// as the entry points build.
			throw new NotSupportedException();
		}
	}
}
