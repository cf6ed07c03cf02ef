/*
 * Coroutine that, once earlier submit tutorials are flagged done, activates a tutorial, waits
 * while it reports active, then points its arrow at a quest objective button whose item is ready
 * to submit. Completion sets client flags and re-enables clicking on the character and concession.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections; using System.Collections.Generic;

public partial class ParkSceneTutorial : MonoBehaviour
{
	IEnumerator Tutorial_SubmitItem3()
	{
		if(Client.GetBool("tutorialComplete_Tutorial_SubmitItem1") && Client.GetBool("tutorialComplete_Tutorial_SubmitItem2") && !Client.GetBool("tutorialComplete_Tutorial_SubmitItem3") && !Client.GetBool("acceptLootQuestCompleted") && !Client.GetShowFirstTimeClickOnLooterButton()
		)
		{		
			Tutorial tutt = Tutorial.Get("Tutorial_SubmitItem3", transform);
			// Without a tutorial object the coroutine stops here, so no later step touches a null
			// reference.
			if(tutt)
			{
				GPC_Class_Extenders.SetActive(tutt, true);
				yield return 0;
			}
			else
			{
				yield break;
			}
			
			// Polled once per frame; the arrow is attached only after this becomes false.
			while(tutt.tutorialActive)
			{
				yield return 0;
			}

			//point at accept button
			GpcBtn btn = null;
			foreach(Transform trans in QuestMenu.Ref.uiObjectives)
			{
				// The first active objective whose item is ready to submit wins; inactive buttons
				// are skipped.
				GpcBtn gpc = GPC_Class_Extenders.FindRecursive(trans, "DoObjectiveButton").GetComponent<GpcBtn>();
				if(gpc.gameObject.activeInHierarchy)
				{
					ViewableItem item = gpc.data2 as ViewableItem;
					if(QuestManager.IsObjectivesItemReadyToSubmit(QuestMenu.Ref.questDisplayed, item))
					{
						btn = gpc;
						break;
					}
				}
			}
			
			FollowTransform ft = GPC_Class_Extenders.FindRecursive(tutt, "Arrow Pointing").gameObject.AddComponent<FollowTransform>();
			if(btn)
			{
				ft.toFollow = btn.transform;
			}
			else
			{
				Debug.LogError("Button to press could not be found for Tutorial_SubmitItem3");
				tutt.CompleteAndDestroy();
			}

			tutt.buttonsToPress = new List<GpcBtn>() { btn };

			tutt.OnCompleted = (tutt1) =>
			{
				Client.SetBool("tutorialComplete_Tutorial_SubmitItem1", true);
				Client.SetBool("tutorialComplete_Tutorial_SubmitItem2", true);
				
				ddCharacter.clickable = true;
				ConcessionScript.clickable = true;
			};
		}
	}
}
