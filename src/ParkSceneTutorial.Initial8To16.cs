/*
 * Runs the first-time tutorial steps 8 to 16 as Unity coroutines: buying a building in the store,
 * placing it on the grid, confirming the placement, unlocking and locating a character, and
 * confirming an unlock. Most steps follow the same pattern. They fetch their Tutorial object and
 * stop if there is none, record their step key in doingInitTut, then wait one frame before reading
 * the keys of earlier steps. If an earlier step ran, they wait for the menu it left open.
 * Otherwise they open that menu themselves and rebuild the normal-mode UI. They then aim an arrow
 * and dimmer at one button, and OnCompleted undoes the locks the step set.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ParkSceneTutorial : MonoBehaviour
{
    private IEnumerator Tutorial_Initial8()
    {
        // 8 - Store
        var tut = Tutorial.Get("Tutorial_Initial8", transform);
        if (!tut)
            yield break;

        // Records step 8 as running. Steps 9, 10 and 12 read this key to decide whether to show
        // their own tutorial or to rebuild the UI.
        doingInitTut.Add("8", true.ToString());
        // Yielding 0 waits one frame before step 7's entry is read, so a step 7 coroutine started
        // in the same frame can add its key first.
        yield return 0;
        
        if (doingInitTut["7"].Bool())
        {
            // The menu is already open after showing store badge click tutorial
            yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.StoreMenu));
        }
        else
        {
            // Step 7 did not run, so the UI it would have left behind is rebuilt here. The common
            // and normal-mode panels fade in, the children of both bottom anchors are hidden, the
            // top-right anchor is hidden, and the store opens on BuildingId1.
            var uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            GameUtil.FadePanelsRecursive(uiCommon, true);

            var uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            var questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
            GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

            var anchorBR = uiNormalMode.FindRecursive("Anchor Bottom Right");
            anchorBR.SetChildrenActive(false);
            var anchorBL = uiNormalMode.FindRecursive("Anchor Bottom Left");
            anchorBL.SetChildrenActive(false);
            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

            park.StoreMenu.OpenMenu(BuildingId1);
        }

        // Force store button to stayed hidden until new hard currency is introduced
        var uiEntryNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
        var storeBtn = uiEntryNormalMode.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
        // The store button stays hidden through the following steps. Step 16 shows it again after
        // the character dialog closes.
        storeBtn.SetActive(false);

        tut.SetActive(true);

        var storeDragPanel = park.StoreMenu.GetComponentInChildren<UIDraggablePanel>();
        // Scrolling is locked so the highlighted item stays under the arrow. The OnCompleted
        // handler turns it back on.
        storeDragPanel.enabled = false;
        // The store must list an item whose ToolId is BuildingId1. Otherwise FirstOrDefault yields
        // null and the next line throws.
        var storeItemData = park.StoreMenu.storeItems.FirstOrDefault(entry => entry.ToolId == BuildingId1);
        var btn = storeItemData.sceneObject.GetComponent<ObmeliaBtn>();
        // Only this item's button advances the tutorial.
        tut.buttonsToPress = new List<ObmeliaBtn>() { btn };
        var buyBtn = storeItemData.sceneObject.FindRecursive("Button Parent");

        // Setup arrow and dimmer
        var arrow = tut.FindRecursive("Arrow Pointing");
        // FollowTransform keeps the arrow on the buy button. Its z offset of -1000 sits 100 units
        // from the dimmer's -900, keeping the two at separate depths.
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = buyBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -1000f);

        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = buyBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -900f);

        // The logged balance is the current amount of the item's currency minus the cost of one
        // item. For example, with 500 held and a cost of 200, the metric records 300.
        tut.OnCompleted = (tutt) =>
        {
            var item = GenericEditor.GetItem(BuildingId1);
            var currencyType = ToolHelper.GetCurrencyType(item);
            var itemCost = ToolHelper.GetItemCost(item, 1);
            var currentCurrency = mainControl.GetCurrency(currencyType) - itemCost;

            Plugins.m.LogMetricGPC2("FTUE", "Buy_Duck_Call_Factory",
                                    "FTUE_1", null, null, null, null, null, null, null, null,
                                    "Sink", currencyType, itemCost, null, currentCurrency);
            // The drag panel is re-enabled 0.1 seconds after completion rather than immediately.
            this.InvokeGPC(0.1f, () => {
                storeDragPanel.enabled = true;
            });
        };
    }

    private IEnumerator Tutorial_Initial9()
    {
        // 9 - Unpack the Duck Call Factory
        var tut = Tutorial.Get("Tutorial_Initial9", transform);
        if (!tut)
            yield break;

        doingInitTut.Add("9", true.ToString());
        yield return 0;

        if (!doingInitTut["8"].Bool())
        {
            // Player didn't buy a building, don't show edit mode tutorial
            tut.CompleteAndDestroy();
            yield break;
        }

        // Placement starts only after the store menu closes, when the bought building is the
        // current edit object.
        yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(park.StoreMenu));

        tut.SetActive(true);
        mainControl.SetCamState(MainControlScript.CamState.Normal);

        var editObj = park.CurrentEditObject.transform;

        // Show placement guide on grid
        var gridGuidePos = park.currentEditDecoration.gridGuide.transform.localPosition;
        gridGuidePos.y = 0.03f/* z-fight with the world grid underneath */;
        park.currentEditDecoration.gridGuide.transform.localPosition = gridGuidePos;

        // The highlight marks a fixed target at local position (44, 0, 72) under the
        // placeable-objects parent. The loop below compares the building's world position against
        // it.
        var placementGuide = ((GameObject)Instantiate(placeBuildingHighlightPrefab)).transform;
        placementGuide.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
        placementGuide.localPosition = new Vector3(44f, 0f, 72f);

        var placementMat = placementGuide.renderer.material;
        Color blue = new Color(0f, 0f, 0.75f, 0.5f);
        Color green = new Color(0f, 0.75f, 0f, 0.5f);
        // currentColor starts as the default all-zero colour, which equals neither blue nor green.
        // The first loop pass therefore always applies a colour and sets the confirm button state.
        var currentColor = new Color();

        ConcessionScript.clickable = true;
        yield return new WaitForSeconds(0.1f);

        var uiEditMode = allUi.FirstOrDefault(entry => entry.name == "uiEditMode");
        GameUtil.FadePanelsRecursive(uiEditMode, true);

        // Hide all edit menu buttons except for the place button
        park.btnEdit_Storage.SetActive(false);
        park.btnEdit_Cancel.SetActive(false);
        park.btnEdit_Sell.SetActive(false);
        park.btnEdit_EditPaths.SetActive(false);
        park.btnEdit_Rotate.SetActive(false);
        park.btnEdit_Cancel.clickable = false;

        var inPlace = false;
        while(!inPlace)
        {
            // Highlight placement guide depending on building placement location
            var newColor = currentColor;
            // The building counts as in place within 0.8 world units of the guide. A building 0.5
            // units away turns the guide green, while one 1.2 units away keeps it blue.
            if ((placementGuide.position - editObj.position).magnitude < 0.8f)
                newColor = green;
            else
                newColor = blue;

            // The material and the confirm button are touched only when the colour changes, not on
            // every frame.
            if (newColor != currentColor)
            {
                currentColor = newColor;
                placementMat.color = currentColor;

                if (newColor == green)
                {
                    park.btnEdit_Confirm.SetColorUIRecursive(Color.white);
                    park.btnEdit_Confirm.clickable = true;
                    // After the first green frame the loop ends. Moving the building away
                    // afterwards does not disable Confirm again.
                    inPlace = true;
                }
                else
                {
                    park.btnEdit_Confirm.SetColorUIRecursive(GameUtil.ColorDisabled);
                    park.btnEdit_Confirm.clickable = false;
                }
            }
            yield return 0;
        }

        // Tricky: Release the Factory otherwise edit mode doesn't exit as it's trying to move around the factory
        var ccs = editObj.GetComponent<ClickControllerScript>();
        ccs.state = ClickControllerScript.ClickStates.Released;

        tut.CompleteAndDestroy();
        // Game input is switched off and its touches are cleared so no drag carries on into step
        // 10. Step 10's OnCompleted turns the input back on.
        mainControl.GameInput.enabled = false;
        mainControl.GameInput.Touches = null;

        // The building is snapped exactly onto the guide before the guide is destroyed, so a
        // position up to 0.8 units off ends up aligned.
        editObj.position = placementGuide.position;
        Destroy(placementGuide.gameObject);
    }

    private IEnumerator Tutorial_Initial10()
    {
        // 10 - Confirm Factory Pack
        var tut = Tutorial.Get("Tutorial_Initial10", transform);
        if (!tut)
            yield break;
        
        doingInitTut.Add("10", true.ToString());
        yield return 0;
        // The tutorial is activated before the skip check below, and the button is wired only once
        // tutorialActive becomes true.
        tut.SetActive(true);

        while (!tut.tutorialActive)
            yield return 0;
        var confirmBtn = park.btnEdit_Confirm;
        tut.buttonsToPress = new List<ObmeliaBtn>() { confirmBtn };

        // Setup arrow and dimmer
        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = confirmBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -1000f);

        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = confirmBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -900f);
        
        // Restores the edit buttons and input that step 9 turned off.
        tut.OnCompleted = (tutt) => 
        {
            park.btnEdit_Cancel.SetActive(true);
            park.btnEdit_Rotate.SetActive(true);
            park.btnEdit_Sell.SetActive(true);
            park.btnEdit_EditPaths.SetActive(true);
            mainControl.GameInput.enabled = true;
            park.BUgMenu.doNotActivateMenuRootOnOpen = true;
        };

        // This step needs both the purchase (step 8) and the placement (step 9) to have run.
        if (!doingInitTut["8"].Bool() || !doingInitTut["9"].Bool())
        {
            // Player didn't buy or pack a building, don't show build factory tutorial
            tut.CompleteAndDestroy();
            yield break;
        }
    }

    private IEnumerator Tutorial_Initial12()
    {
        // 12 - Unlock Altevex
        var tut = Tutorial.Get("Tutorial_Initial12", transform);
        if (!tut)
            yield break;

        doingInitTut.Add("12", true.ToString());
        yield return 0;

        // Kept hidden until the character unlock menu is showing the right character and the
        // camera has stopped zooming.
        tut.SetActive(false);

        if (doingInitTut["11"].Bool())
        {
            // The predicate accepts the open menu only when its character's ID is CharacterId2.
            // Any other character keeps the wait going.
            yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.CharUnlockMenu, menu => {
                    if (park.CharUnlockMenu.Char != null && park.CharUnlockMenu.Char.data.ID == CharacterId2)
                        return true;
                    return false;
                }));
        }
        else
        {
            park.CharUnlockMenu.OpenMenu(ddCharacter2);
        }

        Plugins.m.LogMetricGPC("Tutorial", "Altevex_Tap_1", "FTUE_1");

        // If either step 8 or step 11 was skipped, the panels they would have set up are rebuilt
        // here in the same way as in step 8.
        if (!doingInitTut["8"].Bool() || !doingInitTut["11"].Bool())
        {
            // player skipped some tutorials, needs ui setup...

            var uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            GameUtil.FadePanelsRecursive(uiCommon, true);

            var uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            var questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
            GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

            var anchorBR = uiNormalMode.FindRecursive("Anchor Bottom Right");
            anchorBR.SetChildrenActive(false);
            var anchorBL = uiNormalMode.FindRecursive("Anchor Bottom Left");
            anchorBL.SetChildrenActive(false);
            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);
        }

        while (park.zoomingCamera)
            yield return 0;

        park.TaskMenu.doNotActivateMenuRootOnOpen = false;
        QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;

        // AcceptQuest
        {
            // Looks for the fixed quest for CharacterId1. If no matching quest is found, it
            // creates the quest and adds it to the list, so AcceptQuest always receives an object.
            var quest = mainControl.quests.FirstOrDefault(entry => entry.characterID == CharacterId1 &&
                                                          entry.questID == "1c2e131f-c6e0-44ef-ac9d-7adae8956041");
            if (quest == null)
            {
                quest = new Quest(CharacterId1, "1c2e131f-c6e0-44ef-ac9d-7adae8956041");
                mainControl.quests.Add(quest);
            }
            QuestManager.AcceptQuest(quest);
        }

        canPopupsOpen = true;
        tut.SetActive(true);
        
        Plugins.m.LogMetricGPC("FTUE", "Unlock_Altevex_iButton", "FTUE_1");

        // Setup tap on Altevex's purchase/info button
        var itemToBuy = park.CharUnlockMenu.itemsShown.FirstOrDefault();
        var firstItem = itemToBuy.Key.FindRecursive("ItemInfoButton");
        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(-18f, 6f, -1000f);

        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(-36f, -25f, -900f);
        var btn = firstItem.GetComponent<ObmeliaBtn>();
        tut.buttonsToPress = new List<ObmeliaBtn>() { btn };

        // Replaces any earlier handler with one that does nothing.
        tut.OnCompleted = tutt => {};
    }

    private IEnumerator Tutorial_Initial13()
    {
        // 13 - Locate Altevex
        var tut = Tutorial.Get("Tutorial_Initial13", transform);
        if (!tut)
            yield break;

        doingInitTut.Add("13", true.ToString());
        yield return 0;

        tut.SetActive(false);

        if (doingInitTut["12"].Bool())
        {
            yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(ItemLocateMenu.Ref));
            // The locate menu fills uiItems after it opens, so this polls each frame until at
            // least one row exists before the first row is used below.
            while (ItemLocateMenu.Ref.uiItems == null || ItemLocateMenu.Ref.uiItems.Count == 0) // Wait for items to load
                yield return 0;
        }
        else
        {
            // user skipped tutorial, just open locate menu so they can see it
            while (!park.loadedPark)
                yield return 0;
            yield return new WaitForSeconds(1f);

            // The group name is built from CharacterId2. The first entry's "Pointer" field names
            // the item that opens the locate menu.
            var unlockItems = GenericEditor.GetGroup("Group_UnlockItems_" + CharacterId2);
            var item = GenericEditor.GetItem(unlockItems[0]["Pointer"]);

            canPopupsOpen = true;
            ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen = false;
            ItemLocateMenu.Ref.OpenMenu(item, null, null, null, null);
            while (ItemLocateMenu.Ref.uiItems == null || ItemLocateMenu.Ref.uiItems.Count == 0) // Wait for items to load
                yield return 0;

            var uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            GameUtil.FadePanelsRecursive(uiCommon, true);

            var uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            var questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
            GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

            var anchorBR = uiNormalMode.FindRecursive("Anchor Bottom Right");
            anchorBR.SetChildrenActive(false);
            var anchorBL = uiNormalMode.FindRecursive("Anchor Bottom Left");
            anchorBL.SetChildrenActive(false);
            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);
        }

        // Scrolling is locked so the first row stays under the arrow. The OnCompleted handler
        // turns it back on.
        ItemLocateMenu.Ref.ScrollParent.enabled = false;
        var popupRoot = allUi.FirstOrDefault(entry => entry.name == "Popup");
        GameUtil.FadePanelsRecursive(popupRoot, true, 0f);
        tut.SetActive(true);

        // Setup tap on Altevex's locate button
        var uiItems = ItemLocateMenu.Ref.uiItems.FirstOrDefault();
        var firstItem = uiItems.FindRecursive("FindItem");
        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(-51f, 33f, -1000f);
        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -900f);
        var btn = firstItem.GetComponent<ObmeliaBtn>();
        tut.buttonsToPress = new List<ObmeliaBtn>() { btn };

        // Restores locate-menu scrolling, resets the dialog menu flag and makes ddCharacter1
        // clickable again.
        tut.OnCompleted = tutt => 
        {
            ItemLocateMenu.Ref.ScrollParent.enabled = true;
            CharacterDialogMenu.Ref.doNotActivateMenuRootOnOpen = false;
            ddCharacter1.thisClickable = true;
        };
    }

    private IEnumerator Tutorial_Initial16()
    {
        var tut = Tutorial.Get("Tutorial_Initial16", transform);
        if (!tut)
            yield break;

        doingInitTut.Add("16", true.ToString());
        yield return 0;

        tut.SetActive(false);

        if (doingInitTut["15"].Bool())
        {
            // Both conditions are required: the tutorial's prerequisites must be completed and the
            // unlock menu must hold a character. Until then the wait continues.
            yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.CharUnlockMenu, menu => {
                if (tut.PrerequisitesCompleted())
                    if (park.CharUnlockMenu.Char != null)
                        return true;

                return false;
            }));
        }
        else
        {
            // Step 15 did not run, so the normal-mode UI is rebuilt. The unlock menu opens on
            // ddCharacter2 after a one-second delay.
            var uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
            GameUtil.FadePanelsRecursive(uiCommon, true);

            var uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
            var questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
            GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

            var anchorBR = uiNormalMode.FindRecursive("Anchor Bottom Right");
            anchorBR.SetChildrenActive(false);
            var anchorBL = uiNormalMode.FindRecursive("Anchor Bottom Left");
            anchorBL.SetChildrenActive(false);
            uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

            yield return new WaitForSeconds(1f);
            park.CharUnlockMenu.OpenMenu(ddCharacter2);
        }

        while (park.zoomingCamera)
            yield return 0;

        tut.SetActive(true);

        // From here on, completed quests are passed to QuestCompletedMenu.OnQuestCompleted, and
        // both quest menus activate their roots on open again.
        QuestManager.OnCompletedCallback += QuestCompletedMenu.OnQuestCompleted;
        QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
        QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;

        // Setup tap on confirm button
        var itemToBuy = park.CharUnlockMenu.itemsShown.FirstOrDefault();
        var firstItem = itemToBuy.Key.FindRecursive("SubmitButton");
        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 23f, -1000f);
        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = firstItem;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0f, 0f, -900f);
        var btn = firstItem.GetComponent<ObmeliaBtn>();
        tut.buttonsToPress = new List<ObmeliaBtn>() { btn };

        // Completing the tutorial queues the dialog with a fixed ID. The wait below matches the
        // same ID, so it resumes only once that queued dialog is showing.
        tut.OnCompleted = tutt =>
        {
            ConcessionScript.clickable = true;

            CharacterDialogMenu.QueueDialog(GenericEditor.GetItem("1ea45869-827d-4700-b6ef-6e377d1142d5"));
        };

        yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref, menu => {
            if (CharacterDialogMenu.Ref.currentDialog != null && CharacterDialogMenu.Ref.currentDialog.data.ID == "1ea45869-827d-4700-b6ef-6e377d1142d5")
                return true;

            return false;
        }));

        Plugins.m.LogMetricGPC("FTUE", "Aldaren_n_Altevex_Conv_Start_3", "FTUE_1");

        // The skip metric fields are set and the handler is subscribed only while this dialog is
        // open. Both are reset after it closes, so skips elsewhere are not reported under this
        // event.
        dialogSkipMetricSubEvent = "Aldaren_n_Altevex_Conv_Skip_3";
        dialogSkipMetricParam_1 = "FTUE_1";
        CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
        yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
        Plugins.m.LogMetricGPC("FTUE", "Aldaren_n_Altevex_Conv_End_3", "FTUE_1");
        dialogSkipMetricSubEvent = string.Empty;
        CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;

        // force show store button
        var uiEntryNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
        var storeBtn = uiEntryNormalMode.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
        // Shows the store button that step 8 hid, now that the dialog has ended.
        storeBtn.SetActive(true);
    }
}
