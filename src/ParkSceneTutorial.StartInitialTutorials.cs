/*
 * Three coroutine steps of a first-time tutorial in the park scene. Each step fetches its tutorial
 * overlay by name, records its key in doingInitTut and yields one frame. It then reads keys
 * recorded by earlier steps to choose between two paths: hiding most of the UI itself, or waiting
 * on park events, dialogs and menus from the previous step. Once it has waited, it shows the
 * overlay and attaches FollowTransform components so the arrow and dimmer track a target button or
 * object. The steps share the character fields, allUi and the dialog-skip metric fields with the
 * rest of the class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class ParkSceneTutorial : MonoBehaviour
{
    private IEnumerator StartInitialTutorial8()
    {
        Tutorial initTut8 = Tutorial.Get("Tutorial_Initial7", this.transform);
        if (initTut8)
        {
            // The step records key "7" even though it loads the overlay named "Tutorial_Initial7".
            doingInitTut.Add("7", true.ToString());
            yield return 0;

            GameObject uiLayer7 = allUi.FirstOrDefault((GameObject entry) => entry.name == "TopBar");

            // When step "6" is not marked true, nothing ran before this step, so the step hides
            // the bottom anchors and the top-right anchor itself. Otherwise it waits for the quest
            // left open by the earlier step to finish.
            if (!doingInitTut["6"].Bool())
            {
                ddCharacter1.npcWalkScript.enabled = false;
                ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;
                QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
                DisableTopBar();
                ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;

                GameObject uiBottomRoot = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiCommon");
                GameUtil.FadePanelsRecursive(uiBottomRoot, true, 0);

                GameObject uiNormalmode = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiNormalMode");
                GameUtil.FadePanelsRecursive(uiNormalmode, true, 1);
                ObmeliaBtn QuestButton = uiNormalmode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

                Transform topRight = uiNormalmode.FindRecursive("Anchor Bottom Right");
                topRight.SetChildrenActive(false);
                Transform topLeft = uiNormalmode.FindRecursive("Anchor Bottom Left");
                topLeft.SetChildrenActive(false);
                uiNormalmode.FindRecursive("Anchor Top Right").SetActive(false);
            }
            else
            {
                bool tutCompleted = false;
                TaskData questCompleted = null;
                // The handler only sets captured locals, and the loop below checks them once per
                // frame. It also keeps the finished task so it can be collected later.
                System.Action<TaskData> taskFinish = (task =>
                    {
                        tutCompleted = true;
                        questCompleted = task;
                    });
                park.OnTaskFinished += taskFinish;

                while (!tutCompleted)
                {
                    yield return 0;
                }

                // Unsubscribes once the first finished task arrives, so later task completions do
                // not overwrite questCompleted.
                park.OnTaskFinished -= taskFinish;

                uiLayer7.SetActive(true);
                uiLayer7.transform.SetChildrenActive(true);

                if (tutBuildings)
                    Destroy(tutBuildings);

                // The checks against null let this branch run even if the tutorial buildings or
                // the third character were never created or are already gone.
                if (ddCharacter3 != null)
                {
                    MainControlScript.parkSceneController.ddCharacters.Remove(ddCharacter3);
                    Destroy(ddCharacter3.gameObject);
                }

                ddCharacter1.transform.position = new Vector3(490.25f, 0, 510.92f);
                ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;

                Plugins.m.LogMetricGPC("FTUE", "Willie_Conv_Start_2", "FTUE_1");
                dialogSkipMetricSubEvent = "Willie_Conv_2_Skip";
                dialogSkipMetricParam_1 = "FTUE_1";
                CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;

                // Runs alongside this coroutine: a second coroutine waits for the dialog menu to
                // close and then removes the skip handler, so skip metrics are only logged for
                // this conversation.
                this.StartCoroutine(GameUtil.OnWaitForRoutine(this.StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref)), () => CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog));

                // Declared as null first so that the lambda can refer to itself and unsubscribe on
                // its first call, which logs only one reward batch.
                System.Action<List<SerializableSortedStrings>> rewardGiven = null;
                rewardGiven = (List<SerializableSortedStrings> rew) =>
                    {
                        Rewards.OnRewardsGiven -= rewardGiven;

                        // The defaults report the currency as XP with amount 0 when the batch has
                        // no hard or soft currency entry.
                        MainControlScript.CurrencyTypes rewardCurrencyType = MainControlScript.CurrencyTypes.XP;
                        int amount = 0, xpAmount = 0;
                        // A later currency entry overwrites an earlier one. For example, a batch
                        // of [SoftCurrency 50, HardCurrency 5] logs HardCurrency with amount 5.
                        foreach (var reward in rew)
                            if (reward["metricType"] == "HardCurrency")
                            {
                                rewardCurrencyType = MainControlScript.CurrencyTypes.HardCurrency;
                                amount = reward["Amount"].Int();
                            }
                            else if (reward["metricType"] == "SoftCurrency")
                            {
                                rewardCurrencyType = MainControlScript.CurrencyTypes.SoftCurrency;
                                amount = reward["Amount"].Int();
                            }
                            else if (reward["metricType"] == "XP")
                                xpAmount = reward["Amount"].Int();
                        Plugins.m.LogMetricGPC2("FTUE", "Reward_Collected", "FTUE_1", null, null, null, null, null, xpAmount.ToString(), mainControl.PlayerXP.ToString(), mainControl.PlayerLevel.ToString(), "Source", rewardCurrencyType, amount, null);
                    };
                // Subscribed before the task is collected, so the handler is in place if rewards
                // are given during OnTaskCollected.
                Rewards.OnRewardsGiven += rewardGiven;
                park.OnTaskCollected(questCompleted);

                yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
            }

            // Both paths arrive here, so the top bar is switched back on whichever branch ran.
            uiLayer7.SetActive(true);
            uiLayer7.transform.SetChildrenActive(true);

            TasksMenuScript.faceTowardsCamBeforeAnim = true;
            ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = true;

            initTut8.SetActive(true);

            mainControl.SetCamState(MainControlScript.CamState.NoControl);

            GameObject uiNormalMode = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiNormalMode");
            GameUtil.FadePanelsRecursive(uiNormalMode, true, 1);
            ObmeliaBtn toStore = uiNormalMode.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
            toStore.SetActive(true);
            // Only the store button is assigned as a button to press for this overlay.
            initTut8.buttonsToPress = new List<ObmeliaBtn> { toStore };

            Transform arrow = initTut8.FindRecursive("Arrow Pointing");
            // The arrow and dimmer are attached to the store button with offsets in its local
            // space. The dimmer uses a smaller Z offset (-900) than the arrow (-1000).
            FollowTransform followOn3d = arrow.gameObject.AddComponent<FollowTransform>();
            followOn3d.toFollow = toStore.transform;
            followOn3d.offsetSpace = Space.Self;
            followOn3d.offset = new Vector3(0, 100, -1000);

            Transform dimmer = initTut8.FindRecursive("Dimmer");
            followOn3d = dimmer.gameObject.AddComponent<FollowTransform>();
            followOn3d.toFollow = toStore.transform;
            followOn3d.offsetSpace = Space.Self;
            followOn3d.offset = new Vector3(0, 0, -900);
        }
    }

    private IEnumerator StartInitialTutorial9()
    {
        Tutorial initTut9 = Tutorial.Get("Tutorial_Initial11", this.transform);
        if (initTut9)
        {
            // Records key "11" even though the method is numbered 9.
            doingInitTut.Add("11", true.ToString());
            yield return 0;

            // If any of steps 8, 9 or 10 did not run, this step hides the UI itself. It also
            // blocks character clicks and allows concession clicks, so that the player builds.
            if (!doingInitTut["8"].Bool() || !doingInitTut["9"].Bool() || !doingInitTut["10"].Bool())
            {
                GameObject uiBottomRoot = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiCommon");
                GameUtil.FadePanelsRecursive(uiBottomRoot, true, 0);

                GameObject uiNormalmode = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiNormalMode");
                GameUtil.FadePanelsRecursive(uiNormalmode, true, 1);
                ObmeliaBtn QuestButton = uiNormalmode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

                Transform topRight = uiNormalmode.FindRecursive("Anchor Bottom Right");
                topRight.SetChildrenActive(false);
                Transform topLeft = uiNormalmode.FindRecursive("Anchor Bottom Left");
                topLeft.SetChildrenActive(false);
                uiNormalmode.FindRecursive("Anchor Top Right").SetActive(false);

                ddCharacter.clickable = false;
                ConcessionScript.clickable = true;
            }

            bool buildingPlaced = false;
            System.Action<ConcessionData> buildingPlacedSet = (data) => buildingPlaced = true;
            // Subscribes before scanning the existing concessions, so the building counts whether
            // it finished earlier or finishes later.
            ConcessionScript.OnConstructionFinishedCallback += buildingPlacedSet;

            // A finished concession with BuildingId1 that already exists skips the wait. Entries
            // that are null, have no data or are still under construction are ignored.
            foreach (var data in mainControl.concessionDatas)
                if (data != null && data.data && data.data.ID == BuildingId1 && !data.underConstruction)
                {
                    buildingPlaced = true;
                    break;
                }

            while (!buildingPlaced)
                yield return 0;

            ConcessionScript.OnConstructionFinishedCallback -= buildingPlacedSet;
            ConcessionScript.clickable = false;

            // Holds the dialog back while reward doobers or level-ups are queued or the level-up
            // menu is open. It checks every half second and keeps the icon panel active meanwhile.
            while ((SplashDooberScript.queuedDoobers != null && SplashDooberScript.queuedDoobers.Count > 0) || LevelUpMenuScript.Ref.isOpen || LevelUpMenuScript.queuedLevels.Count > 0)
            {
                park.IconPanel.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }

            var item = GenericEditor.GetItem(BuildingId1);
            var cType = item.GetCurrencyType();
            // The cost is taken for a quantity of 1. It is logged with the player's current
            // balance of that currency.
            var cost = item.GetItemCost(1);
            var cTypeAmount = mainControl.GetCurrency(cType);
            Plugins.m.LogMetricGPC2("FTUE", "Construction_Done_1", "FTUE_1", null, null, null, null, null, item["XP Reward On Construction Complete"].Int().ToString(), mainControl.PlayerXP.ToString(), mainControl.PlayerLevel.ToString(), "Source", cType, cost, null, cTypeAmount);
            bool asked = false;
            // The completion callback sets asked, which releases the wait below. It also clears
            // the skip metric and removes the skip handler that is subscribed just after queueing.
            CharacterDialogMenu.QueueDialog(GenericEditor.GetItem("38a6b958-3548-4017-a73e-390769000f2e"), () =>
                {
                    asked = true;
                    Plugins.m.LogMetricGPC("FTUE", "Willie_nJase_Conv_End", "FTUE_1");
                    dialogSkipMetricSubEvent = string.Empty;
                    CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
                }, true);
            Plugins.m.LogMetricGPC("FTUE", "Willie_n_Jase_Conv_Start", "FTUE_1");
            dialogSkipMetricSubEvent = "Willie_nJase_Conv_Skip";
            dialogSkipMetricParam_1 = "FTUE_1";
            CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;

            while (!asked)
                yield return 0;

            initTut9.SetActive(true);
            ddCharacter.clickable = true;
            // Only the second character should respond now: ddCharacter1 stops being clickable
            // while clicks on characters in general are switched back on.
            ddCharacter1.thisClickable = false;

            // Stored in ddCharacter2 so that the later step can make it unclickable again.
            ddCharacter char2 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId2);
            ddCharacter2 = char2;
            mainControl.camLookHere(char2.transform.position, true, true);
            mainControl.SetCamState(MainControlScript.CamState.NoControl);
            SetupArrowAndDimmerOver3dObj(initTut9, char2.transform);

            // Releasing a click on the second character completes and destroys the overlay.
            // OnCompleted then removes this handler, so later clicks do nothing to the tutorial.
            System.Action<ddCharacter> removeAction = (ddChar) => { initTut9.CompleteAndDestroy(); };
            char2.OnClickReleasedCallback += removeAction;

            initTut9.OnCompleted = tutt => char2.OnClickReleasedCallback -= removeAction;
        }
    }

    private IEnumerator StartInitialTutorial12()
    {
        Tutorial initTut12 = Tutorial.Get("Tutorial_Initial14a", this.transform);

        if (initTut12)
        {
            doingInitTut.Add("14a", true.ToString());
            yield return 0;

            // Hidden right after it is fetched, so the overlay stays invisible until the task menu
            // is open.
            initTut12.SetActive(false);

            ddCharacter char1 = null;
            if (doingInitTut["13"].Bool())
            {
                // The predicate accepts an opening only when the tutorial's prerequisites are
                // complete and the menu belongs to CharacterId1. For that character it hides the
                // floating UI root, and any other opening keeps the wait going.
                yield return this.StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.TaskMenu, (menu) =>
                {
                    if (initTut12.PrerequisitesCompleted() && park.TaskMenu.Char != null && park.TaskMenu.Char.data.ID == CharacterId1)
                    {
                        char1 = park.TaskMenu.Char;
                        char1.myUiRoot.SetActive(false);
                        return true;
                    }

                    return false;
                }));
            }
            else
            {
                // When step 13 did not run, this path hides the UI itself. After one second it
                // opens the task menu for ddCharacter1 directly.
                ddCharacter2.thisClickable = false;

                GameObject uiBottomRoot = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiCommon");
                GameUtil.FadePanelsRecursive(uiBottomRoot, true, 0);

                GameObject uiNormalmode = allUi.FirstOrDefault((GameObject entry) => entry.name == "uiNormalMode");
                GameUtil.FadePanelsRecursive(uiNormalmode, true, 1);
                ObmeliaBtn QuestButton = uiNormalmode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

                Transform topRight = uiNormalmode.FindRecursive("Anchor Bottom Right");
                topRight.SetChildrenActive(false);
                Transform topLeft = uiNormalmode.FindRecursive("Anchor Bottom Left");
                topLeft.SetChildrenActive(false);
                uiNormalmode.FindRecursive("Anchor Top Right").SetActive(false);

                yield return new WaitForSeconds(1);

                park.TaskMenu.OpenMenu(ddCharacter1, null, null);
            }

            // Waits for the camera zoom to finish before the overlay is shown.
            while (park.zoomingCamera)
                yield return 0;
            QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
            ddCharacter2.thisClickable = false;
            #region Tutorial Stuffs
            initTut12.SetActive(true);

            Transform arrow = initTut12.FindRecursive("Arrow Pointing");
            Transform dimmer = initTut12.FindRecursive("Dimmer");

            // Points at the "Chance Icon" of the first shown task whose "uiUnLocked" child is
            // active. If no such task exists, the arrow and dimmer get no FollowTransform.
            Transform toPoint = null;
            foreach (var item in park.TaskMenu.tasksShown)
                if (item.FindRecursive("uiUnLocked").gameObject.activeSelf)
                {
                    toPoint = item.FindRecursive("Chance Icon");
                    break;
                }

            if (toPoint)
            {
                var followOn3d = arrow.gameObject.AddComponent<FollowTransform>();
                followOn3d.toFollow = toPoint;
                followOn3d = dimmer.gameObject.AddComponent<FollowTransform>();
                followOn3d.toFollow = toPoint;
            }

            // Assigns an empty handler, so completing this tutorial runs no extra cleanup.
            initTut12.OnCompleted = (tutt) => { };
            #endregion
        }
    }
}
