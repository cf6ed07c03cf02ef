/*
 * Coroutines run the steps of a first-time tutorial in the park scene. Each step looks up its
 * named Tutorial under this transform and stops if there is none. Otherwise it records its key in
 * doingInitTut as "True", waits a frame, and then waits for prerequisites or open dialogs. It then
 * limits input and buttons, and attaches FollowTransform components so an arrow and a dimmer track
 * the target. A later step reads the keys of earlier steps to learn whether they ran in this
 * session; if one did not, the later step sets up the UI state itself. Steps 17 to 21 lead the
 * player through buying, placing and finishing BuildingId2, and the Paths steps use edit and paths
 * mode plus the locations that SetupPathPlacementLocations computes beside BuildingId1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ParkSceneTutorial : MonoBehaviour
{
    /// <summary>
    /// Step 17 points at the store button in uiNormalMode and waits until the HUD prerequisites are
    /// met before showing anything.
    /// </summary>
    IEnumerator Tutorial_Initial17()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Initial17", transform);

        if (!tut)
        {
            yield break;
        }

        // Later steps read this entry (step 20 checks "17") to skip setup that this step has
        // already done; the value is stored as a string and read back with Bool().
        doingInitTut.Add("17", true.ToString());

        yield return 0;

        GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
        GpcBtn storeBtn = uiNormalMode.FindRecursive("Store Button").GetComponent<GpcBtn>();

        // wait until the hud configurater is done
        while (!tut.PrerequisitesCompleted())
        {
            yield return 0;
        }

        // Polls every quarter second while character dialogs are queued or open; if step Paths6
        // ran, it also waits until the store button is active in the hierarchy.
        while (CharacterDialogMenu.dialogsQueued.Count > 0 || CharacterDialogMenu.Ref.isOpen || (doingInitTut["Paths6"].Bool() && !storeBtn.gameObject.activeInHierarchy))
        {
            yield return new WaitForSeconds(0.25f);
        }

        tut.SetActive(true);

        // Clicks on the character and on concessions are turned off here, leaving the store button
        // as the only target.
        ddCharacter.clickable = false;
        ConcessionScript.clickable = false;
        uiNormalMode.FadePanelsRecursive(true, 0);

        // When step 16 did not run this session, the HUD was never arranged, so this step fades in
        // uiCommon and uiNormalMode, shows the bottom-right anchor's children, and hides the
        // bottom-left children and the top-right anchor.
        if (!doingInitTut["16"].Bool())
        {
            GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            uiCommon.FadePanelsRecursive(true, 0);

            GpcBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<GpcBtn>();

            uiNormalMode.FadePanelsRecursive(true, 1);
            Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
            botRight.SetChildrenActive(true);

            Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
            botLeft.SetChildrenActive(false);

            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);
        }

        // The store button is the only entry in the tutorial's list of buttons to press.
        tut.buttonsToPress = new List<GpcBtn> { storeBtn };

        // The arrow sits 100 units up the button's local y axis and 1000 back on z, while the
        // dimmer has no vertical shift and sits 900 back, so the two are kept at different depths.
        Transform arrow = tut.FindRecursive("Arrow Pointing");
        FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 100, -1000);

        Transform dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -900);

        // Once the step completes, the store button is hidden.
        tut.OnCompleted = (tutt) =>
        {
            storeBtn.SetActive(false);
        };
    }

    /// <summary>
    /// Step 18 points at the Buildings button inside the store menu; it shows right after the first
    /// frame and does not wait for prerequisites.
    /// </summary>
    IEnumerator Tutorial_Initial18()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Initial18", transform);

        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("18", true.ToString());

        yield return 0;

        tut.SetActive(true);

        GpcBtn storeBtn = park.StoreMenu.FindRecursive("ButtonBuildings").GetComponent<GpcBtn>();

        tut.buttonsToPress = new List<GpcBtn> { storeBtn };

        Transform arrow = tut.FindRecursive("Arrow Pointing");
        FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -1000);

        Transform dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -900);
    }

    /// <summary>
    /// Step 19 has the player tap the store entry for BuildingId2, then sets up edit mode for
    /// placing it.
    /// </summary>
    IEnumerator Tutorial_Initial19()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Initial19", transform);

        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("19", true.ToString());

        yield return 0;

        // If step 18 did not run, the store was not opened by the player, so the HUD anchors are
        // hidden and, after one second, the store is opened straight at BuildingId2.
        if (!doingInitTut["18"].Bool())
        {
            GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            uiCommon.FadePanelsRecursive(true, 0);

            GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            GpcBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<GpcBtn>();

            Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
            botRight.SetChildrenActive(false);

            Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
            botLeft.SetChildrenActive(false);

            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

            yield return new WaitForSeconds(1);

            park.StoreMenu.OpenMenu(BuildingId2);
        }

        tut.SetActive(true);

        // Waits for tutorialActive before the store items are read and the followers are attached.
        while (!tut.tutorialActive)
        {
            yield return 0;
        }

        UIDraggablePanel storeDragPanel = park.StoreMenu.GetComponentInChildren<UIDraggablePanel>();
        // Dragging the store list is turned off so the item under the arrow stays in place; the
        // completion handler turns it back on 0.1 seconds later.
        storeDragPanel.enabled = false;

        // The store must list an item whose ToolId is BuildingId2 at this point, since its
        // sceneObject is used without a null check.
        StoreItemData storeItemData = park.StoreMenu.storeItems.FirstOrDefault(entry => entry.ToolId == BuildingId2);
        GpcBtn btn = storeItemData.sceneObject.GetComponent<GpcBtn>();

        tut.buttonsToPress = new List<GpcBtn> { btn };

        // The arrow and dimmer follow the item's "Button Parent" child, not the object that holds
        // the GpcBtn.
        Transform storeBtn = storeItemData.sceneObject.FindRecursive("Button Parent");

        Transform arrow = tut.FindRecursive("Arrow Pointing");
        FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -1000);

        Transform dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = storeBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -900);

        // Step 20 sets this override back to null after placement is confirmed.
        park.OverrideCancelButtonColor = OverrideCancelEditButtonColor;
        ddCharacter.clickable = false;

        // On purchase, a sink metric is logged with the balance minus the cost; for example, a
        // balance of 500 and a cost of 120 log 380. The camera then returns to normal and the edit
        // buttons fade in.
        tut.OnCompleted = tutt =>
        {
            ViewableItem building = GenericEditor.GetItem(BuildingId2);
            MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(building);
            int cost = ToolHelper.GetItemCost(building, 1);
            int balance = mainControl.GetCurrency(currencyType) - cost;

            Plugins.m.LogMetricGPC2("FTUE", "Buy_Fishing_Hole", "FTUE_1", null, null, null, null, null, null, null, null, "Sink", currencyType, cost, null, balance);

            mainControl.SetCamState(MainControlScript.CamState.Normal);
            park.EditModeButtons.FadePanelsRecursive(true, 1);

            // After 0.1 seconds, store dragging comes back on and the edit bar is cut down to
            // rotate: storage, sell and edit paths are hidden, and cancel stays visible but cannot
            // be clicked.
            this.InvokeGPC(0.1f, () =>
            {
                storeDragPanel.enabled = true;
                park.btnEdit_Storage.SetActive(false);
                park.btnEdit_Sell.SetActive(false);
                park.btnEdit_EditPaths.SetActive(false);
                park.btnEdit_Cancel.clickable = false;
                park.btnEdit_Rotate.SetActive(true);
            });
        };
    }

    /// <summary>
    /// Step 20 waits for placement of BuildingId2 to be confirmed, centres the camera on the
    /// building, grants hard currency, and waits for the building menu to open.
    /// </summary>
    IEnumerator Tutorial_Initial20()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Initial20", transform);

        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("20", true.ToString());

        yield return 0;

        // The OnEditConfirmed handler below sets this flag, and the loop after it polls the flag
        // each frame.
        bool gotCallback = false;

        while (!tut.PrerequisitesCompleted())
        {
            yield return 0;
        }

        // During placement, confirm and rotate are shown, path editing is hidden, and cancel
        // becomes clickable again.
        park.btnEdit_Confirm.SetActive(true);
        park.btnEdit_EditPaths.SetActive(false);
        park.btnEdit_Rotate.SetActive(true);
        park.btnEdit_Cancel.clickable = true;

        if (!doingInitTut["17"].Bool())
        {
            park.EditModeButtons.FadePanelsRecursive(true, 1);
        }

        GameObject building = null;

        // If step 19 ran, the building is being placed now, so a handler waits for an edit confirm
        // whose current decoration has the ID BuildingId2, and is removed once it fires.
        if (doingInitTut["19"].Bool())
        {
            Action<GameObject> OnEditConfirmed = editObj =>
            {
                if (park.currentEditDecoration.data.ID == BuildingId2)
                {
                    building = editObj;
                    gotCallback = true;
                }
            };

            park.OnEditConfirmed += OnEditConfirmed;

            while (!gotCallback)
            {
                yield return 0;
            }

            park.OnEditConfirmed -= OnEditConfirmed;
        }
        else
        {
            // If step 19 did not run, the building is already in the park; after one second its
            // ConcessionData is looked up, and building stays null when nothing matches.
            yield return new WaitForSeconds(1);

            ConcessionData cd = mainControl.concessionDatas.FirstOrDefault(entry => entry.data.ID == BuildingId2);
            if (cd != null)
            {
                building = cd.sceneObject.gameObject;
            }
        }

        Plugins.m.LogMetricGPC("FTUE", "Confirm_Fishing_hole", "FTUE_1");

        // Restores the edit buttons and the concession clicks that step 19 held back.
        park.OverrideCancelButtonColor = null;

        park.btnEdit_Cancel.SetActive(true);
        park.btnEdit_Sell.SetActive(true);
        park.btnEdit_EditPaths.SetActive(true);
        park.btnEdit_Rotate.SetActive(true);
        park.btnEdit_Cancel.clickable = true;
        ConcessionScript.clickable = true;

        ConcessionScript concession = building.GetComponent<ConcessionScript>();

        park.BUgMenu.doNotActivateMenuRootOnOpen = false;

        tut.SetActive(true);

        // If construction of BuildingId2 ends while this step is alive, this step is completed and
        // so is step 21, whose target is the Complete Now button.
        Action<ConcessionData> OnConstructionFinishedCallback = cs =>
        {
            if (cs.data.ID == BuildingId2 && tut)
            {
                tut.CompleteAndDestroy();

                Tutorial tutorial = Tutorial.Get("Tutorial_Initial21", transform);
                if (tutorial)
                {
                    tutorial.CompleteAndDestroy();
                }
            }
        };

        ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinishedCallback;

        // The completion handler gives back the character click and unsubscribes, so the static
        // construction event stops calling the handler after this step ends.
        tut.OnCompleted = tutt =>
        {
            ddCharacter.clickable = true;
            ConcessionScript.OnConstructionFinishedCallback -= OnConstructionFinishedCallback;
        };

        // Centres the camera on the building and then takes camera control away from the player.
        mainControl.camLookHere(building.transform.position, true, true);

        mainControl.SetCamState(MainControlScript.CamState.NoControl);

        // setup arrow and dimmer over the building
        SetupArrowAndDimmerOver3dObj(tut, building.transform);

        // Adds hard currency equal to the present dynamic speed-up price for the building's
        // constructionFinishTime, matching the Complete Now cost at this moment.
        mainControl.AdjustHardCurrency(TimerSpeedUpMenu.CalculateDynamicSpeedUpPrice(concession.concessionData.constructionFinishTime,
            MainControlScript.CurrencyTypes.HardCurrency));

        // Waits until the building menu reports it has opened.
        yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.BUgMenu));

        // the above coroutine doesnt always open the menu, so its possible tutorial wont exist anymore
        if (tut)
        {
            tut.CompleteAndDestroy();
        }
    }

    /// <summary>
    /// Step 21 waits for the building menu on BuildingId2, points at Complete Now, waits for the
    /// menu to close, and logs the result.
    /// </summary>
    IEnumerator Tutorial_Initial21()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Initial21", transform);

        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("21", true.ToString());

        yield return 0;

        if (!doingInitTut["19"].Bool())
        {
            GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            uiCommon.FadePanelsRecursive(true, 0);
        }

        // if we did the 1st round  of initial tutorial, then the building menu should already be open
        if (doingInitTut["20"].Bool())
        {
            // When step 20 ran, the menu is opened by the player's tap, and gotCallback becomes
            // true only if the opened menu holds BuildingId2. The loop also ends if the tutorial
            // is destroyed, for example by step 20's construction handler.
            bool gotCallback = false;

            StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.BUgMenu, menu =>
            {
                gotCallback = park.BUgMenu.selectedBuildingData.data.ID == BuildingId2;
                return gotCallback;
            }));

            while (!gotCallback && tut)
            {
                yield return 0;
            }
        }
        else
        {
            // When step 20 did not run, the menu is opened directly on the matching ConcessionData
            // after one second.
            yield return new WaitForSeconds(1);

            park.BUgMenu.OpenMenu(mainControl.concessionDatas.FirstOrDefault(entry => entry.data.ID == BuildingId2));
        }

        Plugins.m.LogMetricGPC("FTUE", "Tap_Fishing_hole", "FTUE_1");

        canPopupsOpen = true;

        if (tut)
        {
            tut.SetActive(true);

            GpcBtn btn = park.BUgMenu.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn>();
            tut.buttonsToPress = new List<GpcBtn> { btn };

            Transform arrow = tut.FindRecursive("Arrow Pointing");
            FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
            follow.toFollow = btn.transform;
            follow.offsetSpace = Space.Self;
            follow.offset = new Vector3(0, 0, -1000);

            Transform dimmer = tut.FindRecursive("Dimmer");
            follow = dimmer.gameObject.AddComponent<FollowTransform>();
            follow.toFollow = btn.transform;
            follow.offsetSpace = Space.Self;
            follow.offset = new Vector3(0, 0, -900);

            // wait for them to click to complete now
            yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(park.BUgMenu));

            ViewableItem buildingData = GenericEditor.GetItem(BuildingId2);

            // The reward defaults to XP with an amount of 0. Soft currency is checked first, so it
            // wins if both fields are set; for example, a soft reward of "50" with a balance of
            // 200 gives 250.
            MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.XP;

            int reward = 0;
            if (!string.IsNullOrEmpty(buildingData["Soft Currency Reward On Construction Complete"]))
            {
                currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
                reward = buildingData["Soft Currency Reward On Construction Complete"].Int();
            }
            else if (!string.IsNullOrEmpty(buildingData["Hard Currency Reward On Construction Complete"]))
            {
                currencyType = MainControlScript.CurrencyTypes.HardCurrency;
                reward = buildingData["Hard Currency Reward On Construction Complete"].Int();
            }

            int balance = mainControl.GetCurrency(currencyType) + reward;

            // if the player paid to complete it, the tutorial will already be destroyed
            if (tut)
            {
                tut.CompleteAndDestroy();
            }
            else
            {
                // Reached when the tutorial is already gone; the metric uses the currency type and
                // last Complete Now cost recorded by TimerSpeedUpMenu.
                Plugins.m.LogMetricGPC2("FTUE", "Finish_now_Fishing_hole", "FTUE_1", null, null, null, null, null, null, null, null,
                    "Sink", TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType, TimerSpeedUpMenu.Ref.lastCompleteNowCost, null, -9999);
            }

            Plugins.m.LogMetricGPC("FTUE", "Complete_Fishing_hole", "FTUE_1");

            // give the ui catchup time
            yield return 2;
        }
    }

    /// <summary>
    /// Places path indicators beside BuildingId1. It takes a point on the building's local edge,
    /// snaps it to the grid, and shifts it along world x by -3 while paths can be placed there. It
    /// then walks along the building's right axis in steps of 3, placing an indicator at each spot
    /// that can take a path.
    /// </summary>
    void SetupPathPlacementLocations()
    {
        // BuildingId1 must have a ConcessionData with a live scene object; otherwise an error is
        // logged and the arrays are left as they were.
        ConcessionData building1 = mainControl.concessionDatas.FirstOrDefault(a => a.data.ID == BuildingId1);
        // check to make sure the building exists, even though it should
        if (building1 == null || !building1.sceneObject)
        {
            Debug.LogError("Path Placement tutorial cannot find the first building in tutorial");
            return;
        }

        // cache the building script
        ConcessionScript cs = building1.sceneObject.GetComponent<ConcessionScript>();

        // cache the grid size, its 1x3 so we want 3 indicators
        int gridSize = LayoutScript.Ref.layoutGridSize * 3;
        // calcualte where acurately on the centre vertical line on the x axis
        float buildingCenterYLine = Mathf.CeilToInt(cs.height / 2f);
        // calculate the edge of the building on the centre horizontal line on the z axis
        float horizonalEdge = Mathf.FloorToInt(cs.width / 2f);
        // For example, with a width of 5 and a height of 3, horizonalEdge is floor(2.5) = 2 and
        // buildingCenterYLine is ceil(1.5) = 2, so the local point is (-2, 0, -2).
        Vector3 firstPath = cs.transform.TransformPoint(-horizonalEdge, 0, -buildingCenterYLine);
        // determin which grid node we're on and then snap it to the grid
        firstPath = PathNodesManager.GetGridCoord(firstPath);

        // this node is the next one over from the building shifted left by 1 grid unit
        Vector3 pathNode = firstPath;
        // The loop stops at the first coordinate that cannot take a path. firstPath keeps the last
        // one that could, or stays at the snapped start if the first step is already blocked.
        while (true)
        {
            // the building is on the right side, so we figure out the starting place by shfiting left
            pathNode.x -= 3f;
            if (PathNodesManager.Ref.CanPlacePathAtCoord(pathNode))
            {
                firstPath = pathNode;
            }
            else
            {
                break;
            }
        }

        // The step between indicators is kept in a field; it is 3 units along the building's right
        // axis.
        pathPlacementNodeOffset = cs.transform.right * 3f;

        Vector3 pathNodeNext = firstPath;

        // Both arrays hold gridSize entries. If the walk breaks early, the remaining slots stay
        // null in the indicator array and zero in the location array.
        pathPlacementIndicators = new Transform[gridSize];
        pathPlacementLocations = new Vector3[gridSize];
        // just shift right 3 times, if we dont have enough space for 3 nodes, then we will have less indicators
        for (int i = 0; i < pathPlacementIndicators.Length; i++)
        {
            if (!PathNodesManager.Ref.CanPlacePathAtCoord(pathNodeNext))
            {
                break;
            }

            Transform indicator = (Instantiate(pathPlacementInidcatorPrefab) as GameObject).transform;

            pathPlacementIndicators[i] = indicator;
            pathPlacementLocations[i] = pathNodeNext;

            indicator.position = pathNodeNext;

            // Each loop pass moves one step along the building's right axis, so indicator i sits
            // at firstPath + i * pathPlacementNodeOffset.
            pathNodeNext += pathPlacementNodeOffset;
        }
    }

    /// <summary>
    /// Step Paths1 locks the character, concessions, expansion purchases and the camera, then shows
    /// the edit button and hides the inbox, map and store buttons.
    /// </summary>
    IEnumerator Tutorial_Paths1()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Paths1", transform);
        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("Paths1", true.ToString());

        yield return 0;

        while (!tut.PrerequisitesCompleted())
        {
            yield return 0;
        }

        ddCharacter.clickable = false;
        ConcessionScript.clickable = false;
        ExpansionScript.purchaseEnabled = false;
        mainControl.SetCamState(MainControlScript.CamState.NoControl);

        // If step 16 did not run, the HUD is arranged here; if it did, this step waits for
        // character dialogs to clear.
        if (!doingInitTut["16"].Bool())
        {
            GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            uiCommon.FadePanelsRecursive(true, 0);
            uiNormalMode.FadePanelsRecursive(true, 0);
            Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
            botRight.SetChildrenActive(true);

            Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
            botLeft.SetChildrenActive(false);

            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);
        }
        else
        {
            while (CharacterDialogMenu.dialogsQueued.Count > 0 || CharacterDialogMenu.Ref.isOpen)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }

        tut.SetActive(true);

        mainControl.SetCamState(MainControlScript.CamState.NoControl);

        park.btn_Edit.SetActive(true);
        park.btn_Inbox.SetActive(false);
        park.btn_Map.SetActive(false);
        park.btn_Store.SetActive(false);
        park.btn_Inbox.SetActive(false);
        park.btn_Inbox.SetActive(false);
    }

    /// <summary>
    /// Step Paths2 activates at once and then, in edit mode, leaves only the edit-paths button
    /// visible.
    /// </summary>
    IEnumerator Tutorial_Paths2()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Paths2", transform);
        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("Paths2", true.ToString());

        yield return 0;

        // open it on top of buildings tutorial, should be fine as it will copunt as 2 dialogs entering the scene
        tut.SetActive(true);

        while (!tut.tutorialActive)
        {
            yield return 0;
        }

        // If step Paths1 did not run, the UI is faded in and the park is switched straight to the
        // Edit state.
        if (!doingInitTut["Paths1"].Bool())
        {
            GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            uiCommon.FadePanelsRecursive(true, 0);
            uiNormalMode.FadePanelsRecursive(true, 0);

            park.SetState(ParkSceneScript.ParkSceneStates.Edit);
        }

        ddCharacter.clickable = false;
        ConcessionScript.clickable = false;
        ExpansionScript.purchaseEnabled = false;
        mainControl.SetCamState(MainControlScript.CamState.NoControl);

        park.EditModeButtons.SetActive(true);
        park.EditModeButtons.FadePanelsRecursive(true, 1);
        park.btnEdit_EditPaths.SetActive(true);
        park.btnEdit_Cancel.SetActive(false);
        park.btnEdit_Confirm.SetActive(false);
        park.btnEdit_Rotate.SetActive(false);
        park.btnEdit_Sell.SetActive(false);
        park.btnEdit_Storage.SetActive(false);
    }

    /// <summary>
    /// Step Paths4 shows paths mode with only the confirm button.
    /// </summary>
    IEnumerator Tutorial_Paths4()
    {
        Tutorial tut = Tutorial.Get("Tutorial_Paths4", transform);
        if (!tut)
        {
            yield break;
        }

        doingInitTut.Add("Paths4", true.ToString());

        yield return 0;

        while (!tut.PrerequisitesCompleted())
        {
            yield return 0;
        }

        tut.SetActive(true);

        park.PathsModeButtons.SetActive(true);
        park.btnEditPaths_Confirm.SetActive(true);
        park.btnEditPaths_Cancel.SetActive(false);
        park.btnEditPaths_Delete.SetActive(false);
        park.PathsModeButtons.FadePanelsRecursive(true, 1);

        // Adds a handler with +=, so any earlier OnCompleted handlers still run. It needs
        // pathPlacementLocations filled by SetupPathPlacementLocations with at least one entry,
        // because it moves PathNodesManager's last node to the first location.
        tut.OnCompleted += tutt =>
        {
            Vector3 finalPos = pathPlacementLocations[0];

            Decoration decoration = PathNodesManager.Ref.lastNode;

            decoration.sceneObject.transform.position = finalPos;

            ClickControllerScript resizingPathClick = decoration.sceneObject.GetComponent<ClickControllerScript>();

            // With checking off, the node's click controller is set to Released, and the saved
            // tutorialComplete_Tutorial_Paths4 flag is set to false.
            resizingPathClick.check = false;
            resizingPathClick.state = ClickControllerScript.ClickStates.Released;
            Client.SetBool("tutorialComplete_Tutorial_Paths4", false);
        };
    }
}
