/*
 * Runs the step-by-step tutorial for the duck-hunting mini game on top of the hunt scene. Awake
 * caches the hunt hierarchy root and the results button, then SetupTutorials decides whether any
 * step should run. If they should, it waits for HuntController and starts one coroutine per step.
 * Each step looks its Tutorial up by name and quits if it is missing. It then waits on a hunt
 * event (Start Hunt click, first miss, results state, crate click) or sets activation callbacks,
 * and pins the step's arrow and dimmer onto a target with FollowTransform. resultsCollect is
 * shared state: Tutorial8 hides it and Tutorial10's activation shows it again.
 */
#pragma warning disable 168
using System.Collections.Generic;
using System;

using UnityEngine;
using System.Collections;


public class DuckShootTutorial : MonoBehaviour {
	
	public static DuckShootTutorial Ref;
	GameObject resultsCollect;
	Transform huntingRoot;
	void Awake(){
		// When MainControlScript.Instance is null, the object is switched off and the scene
		// 0LoadFirst is loaded instead, so Ref and the lookups below are never set.
		if(MainControlScript.Instance == null){
			gameObject.SetActive(false);
			Application.LoadLevel("0LoadFirst");
			return;
		}
		Ref = this;
		GameUtil.SetChildrenActive(transform, true);
		
		// Later lookups search below the root of HuntController's hierarchy. resultsCollect is
		// cached here because Tutorial8 and Tutorial10 both toggle it.
		huntingRoot = HuntController.m.transform.root;
		resultsCollect = OBMELIA_Class_Extenders.FindRecursive(huntingRoot, "Results Button").gameObject;
		
		StartCoroutine(SetupTutorials());
	}
	
	IEnumerator SetupTutorials(){
		if(Tutorial.printDetails)Debug.Log(string.Format("{0}"+"\t[DuckShootTutorial.SetupTutorials] Begin", Time.realtimeSinceStartup));
		
		GameUtil.SetChildrenActive(transform, false);
		
		// For any other mini game type the whole object is disabled, which also stops this
		// coroutine's work.
		if(MiniGameManager.m.currentMiniGameData["Mini Game Type"] != "Duck Hunting"){
			if(Tutorial.printDetails)Debug.Log(string.Format("{0}"+"\t[DuckShootTutorial.SetupTutorials] Not Duck Hunting mini game, no tutorial", Time.realtimeSinceStartup));
			gameObject.SetActive(false);
			yield break;
		}
		
		// When skipping, the object stays enabled but its children remain hidden from above, and
		// no step coroutine is started.
		if(CheatsUI.m){
			if(CheatsUI.m.skipDuckShootTutorials || Tutorial.skipTutorials){
				yield break;
			}
		}
		
		// Polls once per frame until HuntController reports ready; only then are the steps shown
		// and started.
		while(!HuntController.m.ready){yield return 0;}
		
		GameUtil.SetChildrenActive(transform, true);
		
		// Step 1 acts as a gate: if it cannot be found, this object is destroyed and none of the
		// steps run.
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 1");
		if(!tut){
			gameObject.SetActive(false);
			Destroy(gameObject);
			yield break;
		}
		
		// All steps start together, and each one waits on its own condition or callback.
		StartCoroutine(Tutorial1());
		StartCoroutine(Tutorial4());
		StartCoroutine(Tutorial5());
		StartCoroutine(Tutorial7());
		StartCoroutine(Tutorial8());
		StartCoroutine(Tutorial9());
		StartCoroutine(Tutorial10());
		
		yield break;
	}
	
	
	
	IEnumerator Tutorial1 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 1");
		if(!tut)yield break;
		
		tut.SetActive(true);
		// With tap-to-close off, this step ends only through the Start Hunt click handled below.
		tut.tapToClose = false;
		
		// Removes the Leaderboards entries under both the weapon selection and the results screens
		// while the tutorial runs.
		Destroy(OBMELIA_Class_Extenders.FindRecursive(OBMELIA_Class_Extenders.FindRecursive(huntingRoot, "SelectWeapon"), "Leaderboards").gameObject);
		Destroy(OBMELIA_Class_Extenders.FindRecursive(OBMELIA_Class_Extenders.FindRecursive(huntingRoot, "ResultsScreen"), "Leaderboards").gameObject);
		
		bool gotCallback = false;
		ReportButton StartHunt = OBMELIA_Class_Extenders.FindRecursive(huntingRoot, "StartHunt").GetComponent<ReportButton>();
		// The handler only raises a flag that the loop below polls. It is unsubscribed right
		// after, so later Start Hunt clicks no longer reach it.
		Action<ReportButton> OnClickCallback = (rb)=>{
			gotCallback = true;
		};
		StartHunt.OnClickCallback += OnClickCallback;
		
		// The arrow and dimmer track the Start Hunt button with a zero offset in its local space,
		// so they stay on it if it moves.
		Transform arrow = OBMELIA_Class_Extenders.FindRecursive(tut, "Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = StartHunt.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
		
		Transform dimmer = OBMELIA_Class_Extenders.FindRecursive(tut, "Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = StartHunt.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
		
		while(!gotCallback){yield return 0;}
		StartHunt.OnClickCallback -= OnClickCallback;
		
		tut.CompleteAndDestroy();
	}
	
	IEnumerator Tutorial4 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 4");
		if(!tut)yield break;
		
		// A destroyed Tutorial compares equal to null in Unity, so this waits until step 4 has
		// been destroyed. The back button is re-enabled about 0.1 s later.
		while(tut){
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.1f);
		MainControlScript.gameInput.backButtonEnabled = true;
		
	}
	
	IEnumerator Tutorial5 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 5");
		if(!tut)yield break;
		
		// Hidden until the first shot misses or a duck leaves the level.
		tut.SetActive(false);
		
		bool gotCallback = false;
		Action<bool> OnShotMissOrDuckLeftLevel = (bool escaped)=>{
			gotCallback = true;
		};
		HuntController.m.OnShotMissOrDuckLeftLevel += OnShotMissOrDuckLeftLevel;
		
		while(!gotCallback){yield return 0;}
		
		if(HuntController.m.state == HuntController.HuntState.results || HuntController.m.goingToResultsState){
			yield break;//if you missed too many ducks, there will be no need to blind you with a tutorial
		}
		
		HuntController.m.OnShotMissOrDuckLeftLevel -= OnShotMissOrDuckLeftLevel;
		
		// Once past the results check, the arrow and dimmer are pinned on the Bird1 element.
		Transform ui = OBMELIA_Class_Extenders.FindRecursive(huntingRoot, "Bird1");
		
		tut.SetActive(true);
		
		Transform arrow = OBMELIA_Class_Extenders.FindRecursive(tut, "Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
		
		Transform dimmer = OBMELIA_Class_Extenders.FindRecursive(tut, "Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
	}
	
	IEnumerator Tutorial6 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 6");
		if(!tut)yield break;
		
		tut.SetActive(false);
	}
	
	IEnumerator Tutorial7 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 7");
		if(!tut)yield break;
		
		// The button is found by the Explosion enum value's name.
		Transform ui = OBMELIA_Class_Extenders.FindRecursive(huntingRoot, DuckBoostFXType.Explosion.ToString());
		
		ReportButton btn = ui.GetComponent<ReportButton>();
		// Pressing the Explosion boost button completes and destroys this step.
		Action<ReportButton> useBoost = (rb)=>{
			tut.CompleteAndDestroy();
		};
		
		tut.OnActivated = (Tutorial tutt)=>{
			// A free Explosion boost is granted as the step activates, so the button the arrow
			// points to can be used; once only, however often the step comes back unused.
			if(HuntController.m.tut_numBoostsGiven == 0){
				BoostMangerScript.m.AddBoost(DuckBoostFXType.Explosion);
				HuntController.m.tut_numBoostsGiven++;
			}
			btn.OnClickCallback += useBoost;
			
			Transform arrow = OBMELIA_Class_Extenders.FindRecursive(tut, "Arrow Pointing");
			FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0,0,0);
			
			Transform dimmer = OBMELIA_Class_Extenders.FindRecursive(tut, "Dimmer");
			follow = dimmer.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0,0,0);
		};
		
		// On completion the click handler is taken off the boost button, so later boost uses no
		// longer touch the destroyed step.
		tut.OnCompleted = (Tutorial tutt)=>{
			btn.OnClickCallback -= useBoost;
		};
	}
	
	IEnumerator Tutorial8 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 8");
		if(!tut)yield break;
		
		tut.SetActive(false);
		
		bool gotCallback = false;
		Action OnChangeStateToResults = ()=>{
			gotCallback = true;
			// The score is measured against three times the prize threshold. With a threshold of
			// 100, a score of 90 gives 90/300 = 0.3, which is below 0.33, so the step is shown and
			// the score is raised to 100. A score of 120 gives 0.4, so the step is simply
			// completed.
			float prct = HuntController.m.duckHuntScore / (MiniGameManager.m.scorePrizeThreshold * 3f);
			if(prct < 0.33f){
				tut.SetActive(true);
				HuntController.m.duckHuntScore = MiniGameManager.m.scorePrizeThreshold;
			}else{
				tut.CompleteAndDestroy();
			}
		};
		HuntController.m.OnChangeStateToResults += OnChangeStateToResults;
		
		while(!gotCallback){yield return 0;}
		
		HuntController.m.OnChangeStateToResults -= OnChangeStateToResults;
		
		// The results collect button stays hidden until Tutorial10 activates and shows it again.
		resultsCollect.SetActive(false);
		
		while(tut != null){yield return 0;}
		
	}
	
	IEnumerator Tutorial9 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 9");
		if(!tut)yield break;
		
		tut.SetActive(false);
		// While hooked, the reward revealed for crate 0 is replaced by a fixed Hard Currency
		// reward; other crates keep their current reward.
		Func<int, bool, SerializableSortedStrings, SerializableSortedStrings> OnRevealRewardOverrideItem = (crateID, grantIt, currentReward)=>{
			SerializableSortedStrings output = currentReward;
			if(crateID == 0){
				output = new SerializableSortedStrings(new string[]{"Amount", "3:3", "Reward Type", "Hard Currency"});
			}
			return output;
		};
		HuntController.m.OnRevealRewardOverrideItem += OnRevealRewardOverrideItem;
		
		tut.SetActive(true);
		
		// Waits until the tutorial system reports the step active, then hides it for 4.5 s before
		// showing it again.
		while(!tut.tutorialActive){yield return 0;}
		tut.SetActive(false);
		
		yield return new WaitForSeconds(4.5f);
		
		tut.SetActive(true);
		
		// If prizeCrate1 is not active in the hierarchy, there is nothing to point at, so the step
		// is completed at once.
		Transform ui = OBMELIA_Class_Extenders.FindRecursive(HuntController.m, "prizeCrate1");
		if(!ui.gameObject.activeInHierarchy){
			tut.CompleteAndDestroy();
			yield break;
		}
		ReportButton btn = ui.GetComponent<ReportButton>();
		// Clicking the crate completes the step; the null check skips this if the step is already
		// gone.
		btn.OnClickCallback = (rb)=>{
			if(tut != null){
				tut.CompleteAndDestroy();
			}
		};
		
		Transform arrow = OBMELIA_Class_Extenders.FindRecursive(tut, "Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
		
		Transform dimmer = OBMELIA_Class_Extenders.FindRecursive(tut, "Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0,0,0);
	}
	
	IEnumerator Tutorial10 () {
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 10");
		if(!tut)yield break;
		
		
		// On activation the results button hidden by Tutorial8 is shown again, and the arrow and
		// dimmer are pinned to it.
		tut.OnActivated = (Tutorial tutt)=>{
			Transform ui;
			ui = resultsCollect.transform;
			resultsCollect.SetActive(true);
			
			Transform arrow = OBMELIA_Class_Extenders.FindRecursive(tut, "Arrow Pointing");
			FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0,0,0);
			
			Transform dimmer = OBMELIA_Class_Extenders.FindRecursive(tut, "Dimmer");
			follow = dimmer.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0,0,0);
		};
	}
}
