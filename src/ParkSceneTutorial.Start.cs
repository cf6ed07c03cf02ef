/*
 * Sets up the park scene's tutorials once the park has loaded, and runs one step of the initial
 * sequence. Start hides this component's children and waits for park.loadedPark. It then fills
 * doingInitTut with entries "1" to "21" and, while the initial sequence is still pending, starts
 * all of that sequence's step coroutines together. When a Tutorial named "Tutorial_Initial21"
 * exists, a callback later restores input, characters, menus and UI and saves the game. Before
 * that, if any step has marked itself active, the camera, characters and UI are locked.
 * Tutorial_Initial6 records itself in doingInitTut, opens the task menu for ddCharacter1 and
 * points an arrow at the start button of the first unlocked task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using RGPlugins;

public partial class ParkSceneTutorial : MonoBehaviour
{

  IEnumerator Start() {

    // Log lines are prefixed with Time.realtimeSinceStartup so the timing of steps can be
    // compared; nothing is logged unless Tutorial.printDetails is set.
    if (Tutorial.printDetails)
      Debug.Log(String.Format ("{0}\t[ParkSceneTutorial.SetupTutorials] Begin", Time.realtimeSinceStartup));
    // Tutorial objects are children of this transform; they start hidden, and a step such as
    // Tutorial_Initial6 shows its own object when it reaches it.
    GameUtil.SetChildrenActive(transform, false);
    // CheatsUI.m may be absent, so it is checked before any of its flags are read.
    if (CheatsUI.m)
    {
      if (Tutorial.skipTutorials ||
        CheatsUI.m.skipTownTutorials)
      {
        // Skipping through cheats marks the initial tutorial complete and ends Start at once, so
        // none of the later tutorials below are started either.
        Client.SetBool(
          "Tutorial_initialParkComplete",
          true);
        yield break;
      }
    }
    {
      // A save without the flag reads as false, so a fresh game runs the initial sequence.
      bool tutorialNow = 
        !Client.GetBool("Tutorial_initialParkComplete", false);
      // Unlike the early return above, this setting turns off only the initial sequence; the else
      // branch below still writes the completion flag, and the later tutorials still start.
      if (CheatsUI.m &&
        CheatsUI.m.settings.skipInitialTutorialSequence)
      {
        tutorialNow = false;
      }
      // Polls once per frame, because the steps and the lock-down below read park characters and
      // UI that exist only after loading.
      while (!this.park.loadedPark)
        yield return 0;
      
      if (Tutorial.printDetails)
        Debug.Log(String.Format ("{0}\t[ParkSceneTutorial.SetupTutorials] park.loadedPark == true", Time.realtimeSinceStartup));

      //have to do a bit of a hack, here. When i replace strings with numbers, it might be hard to compare strings to ints, and serialize the dictionary.
      for(int i=1;i<=21;i++){
        // Values are stored as strings and read back with Bool(), so each entry starts as "False"
        // until its step records itself.
        doingInitTut.Add(i.ToString(), false.ToString());
      }
      // StartCoroutine runs each step synchronously up to its first yield, so any step whose
      // Tutorial object exists has already written its doingInitTut entry when the check further
      // down runs.
      if(tutorialNow){
        StartCoroutine(Tutorial_Initial1());
        StartCoroutine(Tutorial_Initial2());
        StartCoroutine(Tutorial_Initial3());
        StartCoroutine(Tutorial_Initial4());
        StartCoroutine(Tutorial_Initial5());
        StartCoroutine(Tutorial_Initial6());
        StartCoroutine(Tutorial_Initial7());
        StartCoroutine(Tutorial_Initial8());
        StartCoroutine(Tutorial_Initial9());
        StartCoroutine(Tutorial_Initial10());
        StartCoroutine(Tutorial_Initial11());
        StartCoroutine(Tutorial_Initial12());
        StartCoroutine(Tutorial_Initial13());
        StartCoroutine(Tutorial_Initial14a());
        StartCoroutine(Tutorial_Initial14());
        StartCoroutine(Tutorial_Initial15());
        StartCoroutine(Tutorial_Initial16());
        StartCoroutine(Tutorial_Paths1());
        StartCoroutine(Tutorial_Paths2());
        StartCoroutine(Tutorial_Paths3());
        StartCoroutine(Tutorial_Paths4());
        StartCoroutine(Tutorial_Paths5());
        StartCoroutine(Tutorial_Paths6());
        StartCoroutine(Tutorial_Initial17());
        StartCoroutine(Tutorial_Initial18());
        StartCoroutine(Tutorial_Initial19());
        StartCoroutine(Tutorial_Initial20());
        // When no Tutorial named "Tutorial_Initial21" is found, neither the restore callback nor
        // the lock-down block runs, and Start does not write the completion flag.
        Tutorial JohnLukeSpawnTut = Tutorial.Get("Tutorial_Initial21", transform);
        if (JohnLukeSpawnTut) {
          // The callback handed to GameUtil.OnWaitForRoutine undoes what the lock-down block
          // disables and sets the completion flag both in the field and in Client. It then
          // re-enables the top bar, normal-mode, edit-mode and park buttons, and ends by calling
          // MainControlScript.Save.
          StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(Tutorial_Initial21()),
            () => {
              Tutorial_initialParkComplete = 
                true;
              Client.SetBool(
                "Tutorial_initialParkComplete", 
                true);
              mainControl.GameInput.enabled = true;
              PathNodesManager.Ref.enabled = true;
              GPC_Class_Extenders.SetActive(PathNodesManager.Ref.directionalArrowsRoot, true);
              foreach (Transform Arrow in PathNodesManager.Ref.directionalArrows)
              {
                GPC_Class_Extenders.SetActive(Arrow, true);
              }
              mainControl.SetCamState(MainControlScript.CamState.Normal);
              ddCharacter1.npcWalkScript.AstarScript.movementEnabled = true;
              // ddCharacter2 may not exist in the park, so every use of it is null-checked.
              if (ddCharacter2) {
                ddCharacter2.npcWalkScript.AstarScript.movementEnabled = true;
              }
              ConcessionScript.clickable = true;
              ddCharacter.clickable= true;
              ddCharacter1.thisClickable = true;
              if (ddCharacter2) {
                ddCharacter2.thisClickable = true;
              }
              CraftingMenu.Ref.doNotActivateMenuRootOnOpen = false;
              QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;
              // topBar, uiNormalMode and uiEditMode are found by name in allUi.
              GameObject topBar = allUi.FirstOrDefault(entry => entry.name == "TopBar");
              topBar.SetActive(true);
              GameUtil.SetChildrenActive(topBar.transform, true);
              foreach (GpcBtn btn in topBar.GetComponentsInChildren<GpcBtn>(true))
              {
                btn.clickable = true;
                btn.enabled = true;
                GPC_Class_Extenders.SetActive(btn, true);
              }
              GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");

              Transform[] allNormalModeElements = uiNormalMode.GetComponentsInChildren<Transform>(true);
              foreach (Transform element in allNormalModeElements) {
                // Elements named "indicator" or "exclamation" are skipped, so their active state
                // stays as it was.
                if (element.name != "indicator" && element.name != "exclamation") {
                  GPC_Class_Extenders.SetActive(element, true);
                }
              }
              GameObject uiEditMode = allUi.FirstOrDefault(entry => entry.name == "uiEditMode");
              GameUtil.SetChildrenActive(uiEditMode.transform, true);
              GPC_Class_Extenders.SetActive(park.btnEditPaths_Cancel, true);
              GPC_Class_Extenders.SetActive(park.btnEditPaths_Confirm, true);
              GPC_Class_Extenders.SetActive(park.btnEditPaths_Delete, true);
              GPC_Class_Extenders.SetActive(park.btn_Store, true);
              GPC_Class_Extenders.SetActive(park.btn_Edit, true);
              GPC_Class_Extenders.SetActive(park.btn_Inbox, true);
              GPC_Class_Extenders.SetActive(park.btn_inventory, true);
              GPC_Class_Extenders.SetActive(park.btn_Map, true);
              GPC_Class_Extenders.SetActive(park.btn_Video, true);
              GPC_Class_Extenders.SetActive(park.btn_inventory, true);
              GPC_Class_Extenders.SetActive(park.btn_OfferWall, true);
              GPC_Class_Extenders.SetActive(park.btn_MainMenu, true);
              // The video entry is first shown, then hidden again if the device cannot show ads,
              // no video ad is available, or the plugin setting is 0. It therefore stays visible
              // only when all three checks pass.
              park.MainMenuSlider.HideMainMenuElement("Video Reward", false);
              if (!AdsManager.IsDeviceCapableToShowAds() || !RGMainMenuAdSDK.isVideoAdAvail || Plugins.m.enable_video_reward_dropdown == 0) {
                GPC_Class_Extenders.SetActive(park.btn_Video, false);
                park.MainMenuSlider.HideMainMenuElement("Video Reward", true);
              }
              // The offerwall entry is hidden only when ads are unavailable or its setting is 0,
              // and only when the button exists at that path under NormalModeButtons.
              park.MainMenuSlider.HideMainMenuElement("Offerwall", false);
              if (!AdsManager.IsDeviceCapableToShowAds() || Plugins.m.enable_offerwall_dropdown == 0) {
                if (park.NormalModeButtons.transform.FindChild("Anchor Top Right/Main Menu Slider/Offerwall Button") != null) {
                  park.MainMenuSlider.HideMainMenuElement("Offerwall", true);
                  GPC_Class_Extenders.SetActive(park.btn_OfferWall, false);
                }
              }
              park.btn_inventory.clickable = true;

              //Starter Pack pop-up animation button set up here //starter_pack_anim_unlock_level starter_pack_currency
              if (park.StarterPackAnimButton != null) {
                // The button is hidden when the item is owned, when starter_pack_currency is at
                // most 0, or when the player level is below starter_pack_anim_unlock_level. For
                // example, with an unlock level of 5, a player at level 3 with positive currency
                // has it hidden.
                if (Inventory.GetItemQuantity(Plugins.m.JohnLukeId) > 0) {
                  park.StarterPackAnimButton.SetActive(false);
                }
                else {
                  var unlockLevel = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level");
                  var currency    = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_currency");

                  if (currency <= 0) {
                    park.StarterPackAnimButton.SetActive(false);
                  }

                  // The activeSelf check means this branch only hides the button; it never
                  // activates one that was already inactive.
                  if (park.StarterPackAnimButton.activeSelf && (MainControlScript.Instance.PlayerLevel < unlockLevel)) {
                    park.StarterPackAnimButton.SetActive(false);
                  }
                }
              }

              PathNodesManager.Ref.RefreshDirectionalArrows();
              GPC_Class_Extenders.SetActive(TaskInProgressMenu.Ref.FindRecursive("ButtonSpeedUp"), true);
              GPC_Class_Extenders.SetActive(TaskInProgressMenu.Ref.FindRecursive("ButtonCompleteNow"), true);
              EnableAllUi(true);
              mainControl.GameInput.backButtonEnabled = true;
              GPC_Class_Extenders.SetActive(RecipesActiveDisplay.Ref.Template, false);
              MainControlScript.Save();

            }));
          // The lock-down runs only when some step has set its entry to true.
          if (doingInitTut.Items.Any(entry => entry.Value.Bool())) {
            mainControl.SetCamState(MainControlScript.CamState.NoControl);
            mainControl.CameraToDrag.transform.localPosition = new Vector3 (465.73f, 23.08f, 492.45f);
            // Characters are looked up by data ID in park.ddCharacters and stored in fields that
            // the steps and the completion callback use.
            ddCharacter ddCharacter1 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId1);
            this.ddCharacter1 = ddCharacter1;
            this.ddCharacter1.npcWalkScript.AstarScript.movementEnabled = false;

            // The controller for the CharacterId3 entry of "Group_Characters" is instantiated
            // before ddCharacter3 is looked up in park.ddCharacters.
            List<ViewableItem> uiGroupCharacters = GenericEditor.GetGroup("Group_Characters");
            foreach (ViewableItem viewableItem in uiGroupCharacters) {
              if (viewableItem.ID == CharacterId3) {
                ViewableItem villageElder = viewableItem;
                GameObject charConObj = Instantiate(MainControlScript.parkSceneController.CharacterContollerPrefab) as GameObject;
                // SendMessage calls Setup on every component of the new object that has a Setup
                // method.
                charConObj.SendMessage("Setup", villageElder);
              }
            }
            ddCharacter ddCharacter3 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId3);
            this.ddCharacter3 = ddCharacter3;
            this.ddCharacter3.npcWalkScript.AstarScript.movementEnabled = false;
            ddCharacter ddCharacter2 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId2); 
            this.ddCharacter2 = ddCharacter2;
            if (this.ddCharacter2) {
              this.ddCharacter2.npcWalkScript.AstarScript.movementEnabled = false;
            }
            mainControl.GameInput.backButtonEnabled = false;
            canPopupsOpen = false;
            ConcessionScript.clickable = false;
            QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
            EnableAllUi(false);
            GPC_Class_Extenders.SetActive(this.park.btn_Edit, false);
            GPC_Class_Extenders.SetActive(this.park.btn_Inbox, false);
            GPC_Class_Extenders.SetActive(this.park.btn_Map, false);
            GPC_Class_Extenders.SetActive(this.park.btn_Store, false);
            GPC_Class_Extenders.SetActive(this.park.btn_Inbox, false);
            GPC_Class_Extenders.SetActive(this.park.btn_Inbox, false);

            GameObject topBar = allUi.FirstOrDefault(entry => entry.name == "TopBar");
            GpcBtn[] allBtnsInTopBar = topBar.GetComponentsInChildren<GpcBtn>(true);
            // Each top bar button is disabled three ways: not clickable, component disabled and
            // object inactive. The completion callback reverses all three.
            for (int i = 0; i < allBtnsInTopBar.Length; i++) {
              GpcBtn btn = allBtnsInTopBar[i];
              btn.clickable = false;
              btn.enabled = false;
              GPC_Class_Extenders.SetActive(btn, false);
            }

          }
        }
      }
      else
      {
        // Skipping the Tutorial intro completely 
        Client.SetBool("Tutorial_initialParkComplete", true);
      }
      // These tutorials start whether the intro ran, was skipped by the setting, or was already
      // complete; only the cheat return above prevents them.
      StartCoroutine(Tutorial_LandExpansion0());
      StartCoroutine(Tutorial_LandExpansion1());
      StartCoroutine(Tutorial_LandExpansion2());
      StartCoroutine(Tutorial_Kitchen1());
      StartCoroutine(Tutorial_Kitchen2());
      StartCoroutine(Tutorial_Kitchen3());
      StartCoroutine(Tutorial_Kitchen4());
      StartCoroutine(Tutorial_Kitchen5());
      StartCoroutine(Tutorial_Kitchen6());
      StartCoroutine(Tutorial_Kitchen7());
      StartCoroutine (Tutorial_MiniGame1 ());
      StartCoroutine (Tutorial_MiniGame2 ());
      StartCoroutine(Tutorial_DepotRewards1());
      StartCoroutine(Tutorial_DepotRewards2());
      StartCoroutine(Tutorial_CharacterLocateMenu1());
      StartCoroutine(Tutorial_CharacterLocateMenu2());
      StartCoroutine(Tutorial_CharacterLocateMenu3());
      StartCoroutine(Tutorial_QuestIcon1());
      StartCoroutine(Tutorial_SubmitItem1());
      StartCoroutine(Tutorial_SubmitItem2());
      StartCoroutine(Tutorial_SubmitItem3());
      StartCoroutine(Tutorial_FTUE_4());
      if (Tutorial.printDetails)
        Debug.Log(String.Format ("{0}\t[ParkSceneTutorial.SetupTutorials] DONE", Time.realtimeSinceStartup));

      // Yields one frame, so the DONE2 log marks the frame after all coroutines were started.
      yield return 0;
      if (Tutorial.printDetails)
        Debug.Log(String.Format ("{0}\t[ParkSceneTutorial.SetupTutorials] DONE2", Time.realtimeSinceStartup));
    }
  }

  IEnumerator Tutorial_Initial6(){
    Tutorial Tut = Tutorial.Get("Tutorial_Initial6", transform);
    if(Tut){
      // Start reads this entry right after launching the steps to decide whether to lock the
      // camera and UI.
      doingInitTut.Add("6", true.ToString());
      yield return 0;

      SetupCharacterAndBeaverDamForIntro();

      GPC_Class_Extenders.SetActive(Tut, false);
      // The value of step 5's entry decides the path: when it is false, this step hides parts of
      // the UI and opens the task menu itself; when it is true, it only waits below for the menu
      // to open some other way.
      if (!doingInitTut ["5"].Bool()) { //The rest of this is so we can skip the text if they already have the blue prints and therefore skip the description of how to find the blueprints menu.
        GameObject uiCom = this.park.allUi.FirstOrDefault(entry => entry.name == "uiCommon");

        GameUtil.FadePanelsRecursive(uiCom, true, 0);
        GameObject uiNormalMode = this.park.allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
        GpcBtn questButton = uiNormalMode.FindRecursive("Quest Button").GetComponent<GpcBtn>();

        GameUtil.FadePanelsRecursive(uiNormalMode, true, 1);
        Transform quest = uiNormalMode.FindRecursive("Anchor Bottom Right");
        GameUtil.SetChildrenActive(quest, false);
        Transform t = uiNormalMode.FindRecursive("Anchor Bottom Left");
        GameUtil.SetChildrenActive(t, false);

        uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

        while (!this.park.loadedPark)
          yield return 0;
        yield return new WaitForSeconds (1f);
        park.TaskMenu.OpenMenu(ddCharacter1, null, null);
      }

      // The menu root may be activated by the call above or from elsewhere; this step waits for it
      // either way.
      yield return StartCoroutine(GameUtil.WaitForGameObjectActiveSelf(this.park.TaskMenu.menuRoot, true, 0f));
      if (Tutorial.printDetails)
        Debug.Log(String.Format ("{0}\t[ParkSceneTutorial.Tutorial3] park.TaskMenu.menuRoot is active", Time.realtimeSinceStartup));

      Transform CloseButton = park.TaskMenu.FindRecursive("Anchor Right").FindRecursive("CloseButton");
      GPC_Class_Extenders.SetActive (CloseButton, false); //don't let them close it before naming the Village.

      // The tutorial object is shown only after the camera stops zooming.
      while (this.park.zoomingCamera)
        yield return 0;

      GPC_Class_Extenders.SetActive(Tut, true);

      ddCharacter.clickable = false;
      taskMenuDragPanel = park.TaskMenu.GetComponentInChildren<UIDraggablePanel>();
      taskMenuDragPanel.enabled = false;
      TaskInProgressMenu.Ref.doNotActivateMenuRootOnOpen = true;
      TasksMenuScript.faceTowardsCamBeforeAnim = false;
      QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
      Transform arrowPointing = Tut.FindRecursive("Arrow Pointing");
      Transform targetTransform = null;
      bool foundFirstOne = false;
      // All other tasks are deactivated, including later unlocked ones, and the start button
      // becomes the only entry in Tut.buttonsToPress. For tasks ordered locked, unlocked,
      // unlocked, the second is kept and the first and third are hidden.
      foreach (GameObject task in park.TaskMenu.tasksShown) {
          Transform uiUnLocked = task.FindRecursive("uiUnLocked");
          if (!foundFirstOne && uiUnLocked.gameObject.activeSelf) { //only work with the first quest matching condition, the one we want.
              GpcBtn btn = task.FindRecursive("StartButton").GetComponent<GpcBtn>();
              targetTransform = btn.transform;
              Tut.buttonsToPress = new List<GpcBtn>(){btn};
              foundFirstOne = true;
          } else {
              task.SetActive(false);
          }
      }
      // If no task is unlocked, the arrow gets no FollowTransform and buttonsToPress keeps its
      // previous value.
      if (targetTransform) {
        FollowTransform followTransform = arrowPointing.gameObject.AddComponent<FollowTransform>();
        followTransform.toFollow = targetTransform;
        followTransform.offset = new Vector3(0f, 0f, 0f);
        followTransform.offsetSpace = Space.Self;
      }
      // On completion, ddCharacter1 is turned toward the beaver dam and its pathing rotation is
      // disabled so the pose holds. The close button comes back, and DestroyBeaverDamProp is
      // passed to InvokeGPC with a 2.5 second delay.
      Tut.OnCompleted = tutt =>
      {
        Vector3 forward = (beaverDamProp.transform.position - ddCharacter1.transform.position).normalized;
        // Zeroing y after normalizing shortens the vector when heights differ; assigning it to
        // transform.forward normalizes it again, so only the horizontal direction counts.
        forward.y = 0;
        ddCharacter1.transform.forward = forward;
        ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;

        GPC_Class_Extenders.SetActive (CloseButton, true); //Let them close it after naming the Village.
        GPC_Class_Extenders.InvokeGPC(this, 2.5f, DestroyBeaverDamProp);
      };
    }
  }
}
