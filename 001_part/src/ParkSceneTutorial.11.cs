using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The tutorial steps Start runs whose bodies the other pieces hold under another name or as a
/// routine class, and the missing halves of the routine classes gx and hr.
/// </summary>
public partial class ParkSceneTutorial : MonoBehaviour
{
	IEnumerator Tutorial_Initial11() { return StartInitialTutorial9(); }
	IEnumerator Tutorial_Initial14a() { return StartInitialTutorial12(); }
	IEnumerator Tutorial_Initial14() { return TutorialInitialCharacterNPC1a(); }
	IEnumerator Tutorial_Initial15() { return TutorialInitialCharacterNPC2(); }
	IEnumerator Tutorial_Paths3() { return TutorialPaths(); }
	IEnumerator Tutorial_LandExpansion1() { return TutorialLandExpansion1(); }
	IEnumerator Tutorial_Kitchen1() { return new gx(0) { daa = this }; }
	IEnumerator Tutorial_Kitchen3() { return new KitchenCraftingTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_MiniGame1() { return new MiniGameTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_DepotRewards1() { return new DepotRewardsTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_QuestIcon1() { return new QuestIconTutorialRoutine { state = 0, t = this }; }
	IEnumerator Tutorial_SubmitItem2() { return new SubmitItemTutorialRoutine { state = 0, t = this }; }

	/// <summary>
	/// Tutorial_Kitchen1: waits for a finished kitchen and its trigger quest, then points at the kitchen.
	/// </summary>
	private sealed partial class gx
	{
		internal Tutorial czq;
		internal ConcessionData czr;
		internal Action<ConcessionData> czs;
		internal List<ConcessionData>.Enumerator czt;
		internal ConcessionData czu;
		internal Quest czv;
		internal Action<Quest> czw;
		internal bool czx;
		internal int czy;
		internal object czz;
		internal ParkSceneTutorial daa;
		private static Func<Quest, bool> dab;

		public gx(int czy)
		{
			this.czy = czy;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.czz;
			}
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return this.czz;
			}
		}
	}

	/// <summary>
	/// The routine form of Tutorial_SubmitItem3 (ParkSceneTutorial.10.cs): once the first two submit
	/// steps are done, it shows the hint, then points at the first objective button whose item can be
	/// submitted.
	/// </summary>
	private sealed partial class hr
	{
		public hr(int dhy)
		{
			this.dhy = dhy;
		}
		public bool MoveNext()
		{
			int step = this.dhy;
			this.dhy = -1;
			if (step == 0)
			{
				if (!Client.GetBool("tutorialComplete_Tutorial_SubmitItem1") || !Client.GetBool("tutorialComplete_Tutorial_SubmitItem2") || Client.GetBool("tutorialComplete_Tutorial_SubmitItem3") || Client.GetBool("acceptLootQuestCompleted") || Client.GetShowFirstTimeClickOnLooterButton())
				{
					return false;
				}
				this.dhr = Tutorial.Get("Tutorial_SubmitItem3", this.dia.transform);
				if (!this.dhr)
				{
					return false;
				}
				this.dhr.SetActive(true);
				this.dhz = 0;
				this.dhy = 1;
				return true;
			}
			if (step == 1)
			{
				// Waits, one frame at a time, until the hint is closed.
				if (this.dhr.tutorialActive)
				{
					this.dhz = 0;
					this.dhy = 1;
					return true;
				}
				this.dhs = null;
				this.dht = QuestMenu.Ref.uiObjectives.GetEnumerator();
				try
				{
					while (this.dht.MoveNext())
					{
						this.dhu = this.dht.Current;
						this.dhv = this.dhu.FindRecursive("DoObjectiveButton").GetComponent<ObmeliaBtn>();
						if (this.dhv.gameObject.activeInHierarchy)
						{
							this.dhw = this.dhv.data2 as ViewableItem;
							if (QuestManager.IsObjectivesItemReadyToSubmit(QuestMenu.Ref.questDisplayed, this.dhw))
							{
								this.dhs = this.dhv;
								break;
							}
						}
					}
				}
				finally
				{
					this.dht.Dispose();
				}
				this.dhx = this.dhr.FindRecursive("Arrow Pointing").gameObject.AddComponent<FollowTransform>();
				if (this.dhs)
				{
					this.dhx.toFollow = this.dhs.transform;
				}
				else
				{
					UnityEngine.Debug.LogError("Button to press could not be found for Tutorial_SubmitItem3");
					this.dhr.CompleteAndDestroy();
				}
				this.dhr.buttonsToPress = new List<ObmeliaBtn> { this.dhs };
				if (dib == null)
				{
					dib = delegate(Tutorial tutt)
					{
						Client.SetBool("tutorialComplete_Tutorial_SubmitItem1", true);
						Client.SetBool("tutorialComplete_Tutorial_SubmitItem2", true);
						ddCharacter.clickable = true;
						ConcessionScript.clickable = true;
					};
				}
				this.dhr.OnCompleted = dib;
			}
			return false;
		}
		[DebuggerHidden]
		public void Dispose()
		{
			this.dhy = -1;
		}
		[DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
