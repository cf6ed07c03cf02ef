/*
 * Runs several step-by-step park tutorials as Unity coroutines, each an explicit enumerator whose
 * state field records the step where MoveNext resumes. A routine fetches its Tutorial by name and
 * stops at once when none comes back. It then waits frame by frame (yielding null), on a timed
 * wait, or on a started coroutine until a building finishes construction, a quest completes, or a
 * menu opens or closes. When the condition holds it shows the tutorial, points the outer
 * component's arrow and dimmer at the target, and narrows what can be clicked. Static construction
 * and quest callbacks are subscribed while waiting and removed once satisfied.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.Diagnostics;

using System.Linq;

using UnityEngine;


public partial class ParkSceneTutorial : MonoBehaviour
{
    private sealed partial class KitchenTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        /// <summary>
        /// Steps 0 to 5 run in order. Step 0 finds a kitchen, 1 waits for it to be built and its
        /// character to be owned, and 2 and 3 wait for the trigger quest. Step 4 waits for dialogs
        /// to clear, then shows the tutorial and waits for the crafting menu, and 5 finishes. A
        /// step that is already satisfied falls through to the next step in the same call, and each
        /// return true hands a frame back to Unity.
        /// </summary>
        public bool MoveNext()
        {
            // state is set to -1 before any step runs, so a step that ends without storing a new
            // state leaves the routine finished, and any later MoveNext returns false.
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                // A null or destroyed Tutorial fails this Unity truth test and ends the routine
                // before any callback is subscribed.
                this.tState = Tutorial.Get("Tutorial_Kitchen1", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                // When the Kitchen7 completion flag is already set, the routine sets the Kitchen5
                // flag, destroys this tutorial and stops, all before any handler is added, so
                // there is nothing to unsubscribe.
                if (Client.GetBool("tutorialComplete_Tutorial_Kitchen7"))
                {
                    UnityEngine.Debug.LogError("Do not show Tutorial_Kitchen1, kitchen tutorial is complete");
                    Client.SetBool("tutorialComplete_Tutorial_Kitchen5", true);
                    this.tState.CompleteAndDestroy();
                    return false;
                }
                // The tutorial stays hidden while the kitchen, the character and the quest are
                // awaited; step 4 shows it again.
                this.tState.SetActive(false);
                this.building = null;
                // This handler accepts any building of type Kitchen whose construction finishes.
                // For example, if the only kitchen is still being built, the scan below leaves
                // building null. When that kitchen finishes, the handler stores it, and the next
                // frame's step 1 moves on.
                this.onFinish = delegate(ConcessionData aBuilding)
                {
                    if (aBuilding.data["Building Type"] == "Kitchen")
                    {
                        this.building = aBuilding;
                    }
                };
                this.enumerator1 = this.t.mainControl.concessionDatas.GetEnumerator();
                try
                {
                    while (this.enumerator1.MoveNext())
                    {
                        this.concession_1 = this.enumerator1.Current;
                        // Only the first kitchen is checked. If it is still under construction,
                        // the loop stops with building null and the construction-finished callback
                        // supplies it later.
                        if (this.concession_1.data["Building Type"] == "Kitchen")
                        {
                            if (!this.concession_1.underConstruction)
                            {
                                this.building = this.concession_1;
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    this.enumerator1.Dispose();
                }
                // The handler is subscribed even when the scan already found a finished kitchen.
                // Step 1 removes it on the first pass that sees building set.
                ConcessionScript.OnConstructionFinishedCallback += this.onFinish;
                // With a finished kitchen already found, this falls straight into step 1, so no
                // frame is spent waiting.
                step = 1;
            }
            if (step == 1)
            {
                // The routine yields one frame at a time until the construction handler supplies a
                // kitchen; state 1 brings the next call back to this check.
                if (this.building == null)
                {
                    this.current = null;
                    this.state = 1;
                    return true;
                }
                ConcessionScript.OnConstructionFinishedCallback -= this.onFinish;
                // A quantity of zero or less for the kitchen's Character item means the character
                // is not owned yet. The routine then waits for the unlocked-notice menu to close,
                // passing a predicate that matches only when the notice's data ID is this
                // kitchen's character. State 2 resumes at the quest step.
                if (Inventory.GetItemQuantity(this.building.data["Character"]) <= 0)
                {
                    this.current = this.t.StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterUnlockedNoticeMenu.Ref, (MenuScript menu) => CharacterUnlockedNoticeMenu.Ref.data != null && CharacterUnlockedNoticeMenu.Ref.data.ID == this.building.data["Character"]));
                    this.state = 2;
                    return true;
                }
                step = 2;
            }
            if (step == 2)
            {
                if (isTriggerQuestCompleted == null)
                {
                    // The predicate is cached in the static isTriggerQuestCompleted and built only
                    // once, on first use.
                    isTriggerQuestCompleted = (Quest a) => a.questID == KitchenTutQuestTrigger && a.state == QuestState.completed;
                }
                // An already completed trigger quest skips the wait. Otherwise the completion
                // callback sets triggerQuest, and it accepts that quest ID in any state.
                this.triggerQuest = this.t.mainControl.quests.FirstOrDefault(isTriggerQuestCompleted);
                // The handler records the trigger quest in any state. It stays subscribed until
                // step 3 sees triggerQuest set.
                this.onQuestCompleted = delegate(Quest a)
                {
                    if (a.questID == KitchenTutQuestTrigger)
                    {
                        this.triggerQuest = a;
                    }
                };
                QuestManager.OnCompletedCallback += this.onQuestCompleted;
                step = 3;
            }
            if (step == 3)
            {
                // The routine polls once per frame until triggerQuest is set, either by the
                // initial search or by the completion handler.
                if (this.triggerQuest == null)
                {
                    this.current = null;
                    this.state = 3;
                    return true;
                }
                QuestManager.OnCompletedCallback -= this.onQuestCompleted;
                step = 4;
            }
            if (step == 4)
            {
                // The routine waits while character dialogs are queued or the dialog menu is open,
                // so the tutorial does not appear over a conversation.
                if (CharacterDialogMenu.dialogsQueued.Count > 0 || CharacterDialogMenu.Ref.isOpen)
                {
                    this.current = null;
                    this.state = 4;
                    return true;
                }
                // The loop calls CloseButton for as long as the quest-completed menu reports open.
                // The queue is then cleared so that no held-back completion popup reopens over the
                // tutorial.
                while (QuestCompletedMenu.Ref.isOpen)
                {
                    QuestCompletedMenu.Ref.CloseButton();
                }
                if (QuestCompletedMenu.completedQuestsQueue.Count > 0)
                {
                    QuestCompletedMenu.completedQuestsQueue.Clear();
                }
                // The routine shows the tutorial and turns off character clicks. It then moves the
                // camera to the kitchen, takes camera control from the player, and aims the arrow
                // and dimmer at the kitchen's scene object. Camera control comes back in step 5.
                this.tState.SetActive(true);
                ddCharacter.clickable = false;
                this.t.mainControl.camLookHere(this.building.sceneObject.transform.position, true, true);
                this.t.mainControl.SetCamState(MainControlScript.CamState.NoControl);
                this.t.SetupArrowAndDimmerOver3dObj(this.tState, this.building.sceneObject.transform);
                this.closingQuestMenu = true;
                // This flag stays set while closingQuestMenu forces the quest menu shut, and step
                // 5 clears it again.
                QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;
                // While closingQuestMenu is true, this update keeps closing the quest menu every
                // frame. Returning false once closingQuestMenu is cleared in step 5 stops the update.
                this.t.StartCoroutine(GameUtil.RunUpdate(delegate
                {
                    if (this.closingQuestMenu)
                    {
                        if (QuestMenu.Ref.isOpen && !QuestMenu.Ref.closing)
                        {
                            QuestMenu.Ref.CloseButton();
                        }
                        return true;
                    }
                    return false;
                }));
                // No predicate is passed, so step 5 runs once this coroutine reports the crafting
                // menu open.
                this.current = this.t.StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, null));
                this.state = 5;
                return true;
            }
            if (step == 5)
            {
                // The crafting menu is left ignoring its close button with its scroll parent
                // disabled. This routine does not undo either setting.
                CraftingMenu.Ref.ignoreCloseButton = true;
                CraftingMenu.Ref.ScrollParent.enabled = false;
                ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen = true;
                // Camera control is restored and the tutorial completed. Clearing closingQuestMenu
                // makes the update started in step 4 return false on its next run, which ends it.
                this.t.mainControl.SetCamState(MainControlScript.CamState.Normal);
                this.tState.CompleteAndDestroy();
                Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
                this.closingQuestMenu = false;
                QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
                this.state = -1;
            }
            return false;
        }
        /// <summary>
        /// Dispose only marks the routine finished, so any later MoveNext returns false. It does
        /// not unsubscribe the construction or quest handlers.
        /// </summary>
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        /// <summary>
        /// The routine cannot be rewound; restarting needs a new instance with state 0.
        /// </summary>
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// A two-step routine that waits for the crafting menu to open as a kitchen menu. It then
    /// completes Tutorial_Kitchen3 and installs a handler that grants the tutorial recipe's unlock
    /// items and adjusts currency by the recipe's cost.
    /// </summary>
    private sealed class KitchenCraftingTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal Tutorial tState;
        /// <summary>
        /// 0 starts the routine, 1 resumes after the menu wait, and -1 means finished.
        /// </summary>
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
        /// <summary>
        /// Both Current getters return what the last MoveNext stored: null for a one-frame wait, or
        /// a Coroutine that Unity runs to its end before calling MoveNext again.
        /// </summary>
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
        public bool MoveNext()
        {
            int num = this.state;
            this.state = -1;
            // Any state other than 0 or 1, including -1 after completion or Dispose, falls to
            // default and returns false.
            switch(num)
            {
            case 0:
                this.tState = Tutorial.Get("Tutorial_Kitchen3", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
                // The predicate accepts the crafting menu only when its menuType is Kitchen, so
                // opening it for another building type keeps the routine waiting.
                this.current = this.t.StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate (MenuScript menu)
                {
                    return CraftingMenu.Ref.menuType == "Kitchen";
                }));
                this.state = 1;
                return true;
            case 1:
                this.tState.SetActive(true);
                // Assigning an empty delegate replaces any OnActivated handler set earlier.
                this.tState.OnActivated = delegate(Tutorial tutt)
                {
                };
                this.tState.CompleteAndDestroy();
                // The handler adds each unlock entry's Total, converted with Int(), to the item
                // named by that entry's ID; for example, an entry with Total "3" raises that
                // item's quantity by 3. A null unlock list skips the grants, but AdjustCurrency
                // still runs with the recipe's cost for a quantity of 1 and its currency type.
                this.tState.OnCompleted = delegate(Tutorial tutt)
                {
                    ViewableItem recipe = GenericEditor.GetItem(KitchenTutRecipeToCraftID);
                    List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(KitchenTutRecipeToCraftID);
                    if (unlockData != null)
                    {
                        foreach (SerializableSortedStrings unlock in unlockData)
                        {
                            Inventory.IncrementItemQuantity(unlock["ID"], unlock["Total"].Int());
                        }
                    }
                    this.t.mainControl.AdjustCurrency(ToolHelper.GetItemCost(recipe, 1), ToolHelper.GetCurrencyType(recipe), false);
                };
                this.state = -1;
                return false;
            default:
                return false;
            }
        }
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The routine waits one frame, then waits for a Duck Hunting building to exist and finish
    /// construction. It then shows the tutorial on that building, leaves only buildings of that
    /// type clickable, and completes once the mini-game load menu opens.
    /// </summary>
    private sealed class MiniGameTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal Tutorial tState;
        /// <summary>
        /// Each concession's Building Type is compared with this value, both in the scan in step 1
        /// and in the construction handler.
        /// </summary>
        internal string buildingToWaitFor;
        internal ConcessionData building;
        internal Action<ConcessionData> onFinish;
        internal List<ConcessionData>.Enumerator enumerator1;
        internal ConcessionData concession_1;
        internal List<ConcessionData>.Enumerator enumerator2;
        internal ConcessionData concession_2;
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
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
        /// <summary>
        /// Step 0 fetches and hides the tutorial, and step 1 scans for the building and subscribes.
        /// Step 2 waits, then highlights the building and waits for the menu, and step 3 completes
        /// the tutorial.
        /// </summary>
        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                this.tState = Tutorial.Get("Tutorial_MiniGame1", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                // The tutorial stays hidden for one frame; step 1 runs on the next MoveNext.
                this.tState.SetActive(false);
                this.current = null;
                this.state = 1;
                return true;
            }
            if (step == 1)
            {
                // These values are set in step 1 and read by onFinish through this, so a
                // construction event after subscription compares against the current
                // buildingToWaitFor.
                this.buildingToWaitFor = "Duck Hunting";
                this.building = null;
                this.onFinish = delegate(ConcessionData cd)
                {
                    if (cd.data["Building Type"] == this.buildingToWaitFor)
                    {
                        this.building = cd;
                    }
                };
                this.enumerator1 = this.t.mainControl.concessionDatas.GetEnumerator();
                try
                {
                    while (this.enumerator1.MoveNext())
                    {
                        this.concession_1 = this.enumerator1.Current;
                        // The scan stops at the first building of the wanted type. If that
                        // building is still under construction, building stays null and onFinish
                        // supplies a matching building once construction finishes.
                        if (this.concession_1.data["Building Type"] == this.buildingToWaitFor)
                        {
                            if (!this.concession_1.underConstruction)
                            {
                                this.building = this.concession_1;
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    this.enumerator1.Dispose();
                }
                // The handler is subscribed whether or not the scan succeeded; step 2 removes it
                // once building is set.
                ConcessionScript.OnConstructionFinishedCallback += this.onFinish;
                step = 2;
            }
            if (step == 2)
            {
                if (this.building == null)
                {
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                ConcessionScript.OnConstructionFinishedCallback -= this.onFinish;
                this.tState.SetActive(true);
                // Character clicks are turned off. In the loop below, concessions of the wanted
                // type are made clickable and every other concession is made unclickable. This
                // routine does not restore these flags.
                ddCharacter.clickable = false;
                this.enumerator2 = this.t.mainControl.concessionDatas.GetEnumerator();
                try
                {
                    while (this.enumerator2.MoveNext())
                    {
                        this.concession_2 = this.enumerator2.Current;
                        if (this.concession_2.data["Building Type"] == this.buildingToWaitFor)
                        {
                            this.concession_2.sceneObject.thisClickable = true;
                        }
                        else
                        {
                            this.concession_2.sceneObject.thisClickable = false;
                        }
                    }
                }
                finally
                {
                    this.enumerator2.Dispose();
                }
                this.t.SetupArrowAndDimmerOver3dObj(this.tState, this.building.sceneObject.transform);
                this.t.mainControl.camLookHere(this.building.sceneObject.transform.position, true, true);
                // The level-up menu is set not to activate its root when it opens, and this
                // routine leaves the setting in place.
                LevelUpMenuScript.Ref.doNotActivateMenuRootOnOpen = true;
                // The routine resumes at step 3 once the mini-game load menu opens; no predicate
                // is given.
                this.current = this.t.StartCoroutine(MenuScript.WaitForMenuOpenCallback(LoadMiniGameMenu.Ref, null));
                this.state = 3;
                return true;
            }
            if (step == 3)
            {
                this.tState.CompleteAndDestroy();
                Client.SetBool("tutorialComplete_Tutorial_MiniGame1", false);
                this.state = -1;
            }
            return false;
        }
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The routine is skipped if any rewards box has a future next-open time. Otherwise it waits
    /// for a finished Rewards Depot and for popups to clear. It then highlights the depot, makes it
    /// the only clickable concession, and completes once the depot menu opens.
    /// </summary>
    private sealed class DepotRewardsTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal Tutorial tState;
        internal List<ViewableItem> group;
        internal List<ViewableItem>.Enumerator enumerator1;
        internal ViewableItem item;
        /// <summary>
        /// This holds a box's stored next-open time, rebuilt from the tick count saved as a string.
        /// </summary>
        internal DateTime dt;
        internal Tutorial subTut;
        internal string buildingToWaitFor;
        internal ConcessionData building;
        internal Action<ConcessionData> onFinish;
        internal List<ConcessionData>.Enumerator enumerator2;
        internal ConcessionData concession_1;
        internal List<ConcessionData>.Enumerator enumerator3;
        internal ConcessionData concession_2;
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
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
        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                this.tState = Tutorial.Get("Tutorial_DepotRewards1", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                // Only boxes that have a stored key are checked. The stored value is parsed as
                // DateTime ticks, so a non-numeric value makes long.Parse throw, and finally still
                // disposes the enumerator.
                this.group = GenericEditor.GetGroup("Group_RewardsBoxes");
                this.enumerator1 = this.group.GetEnumerator();
                try
                {
                    while (this.enumerator1.MoveNext())
                    {
                        this.item = this.enumerator1.Current;
                        // For example, a stored tick count one hour ahead of
                        // InternetChecker.dateTimeNow gives dt later than now. This and the second
                        // depot tutorial are then completed and the routine ends. A past time is
                        // ignored and the scan goes on.
                        if (Client.HasKey("RewardsBoxNextCanOpenTime_" + this.item.ID))
                        {
                            this.dt = new DateTime(long.Parse(Client.GetString("RewardsBoxNextCanOpenTime_" + this.item.ID)));
                            if (this.dt > InternetChecker.dateTimeNow)
                            {
                                this.tState.CompleteAndDestroy();
                                // The second depot tutorial is fetched only so that it can be
                                // completed; it is skipped if it does not exist.
                                this.subTut = Tutorial.Get("Tutorial_DepotRewards2", this.t.transform);
                                if (this.subTut)
                                {
                                    this.subTut.CompleteAndDestroy();
                                }
                                return false;
                            }
                        }
                    }
                }
                finally
                {
                    this.enumerator1.Dispose();
                }
                // With no pending box, the routine waits one frame before looking for the depot.
                this.current = null;
                this.state = 1;
                return true;
            }
            if (step == 1)
            {
                // This follows the same find-or-wait pattern as the other building routines: the
                // first Rewards Depot is taken if it is finished, and otherwise onFinish supplies
                // it when its construction ends.
                this.buildingToWaitFor = "Rewards Depot";
                this.building = null;
                this.onFinish = delegate(ConcessionData cd)
                {
                    if (cd.data["Building Type"] == this.buildingToWaitFor)
                    {
                        this.building = cd;
                    }
                };
                this.enumerator2 = this.t.mainControl.concessionDatas.GetEnumerator();
                try
                {
                    while (this.enumerator2.MoveNext())
                    {
                        this.concession_1 = this.enumerator2.Current;
                        if (this.concession_1.data["Building Type"] == this.buildingToWaitFor)
                        {
                            if (!this.concession_1.underConstruction)
                            {
                                this.building = this.concession_1;
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    this.enumerator2.Dispose();
                }
                // The handler is subscribed unconditionally and removed in step 2 once building is
                // set.
                ConcessionScript.OnConstructionFinishedCallback += this.onFinish;
                step = 2;
            }
            if (step == 2)
            {
                if (this.building == null)
                {
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                ConcessionScript.OnConstructionFinishedCallback -= this.onFinish;
                step = 3;
            }
            if (step == 3)
            {
                // The routine waits while quest completions are queued or shown, or while
                // level-ups are queued, so the tutorial appears only after those popups are gone.
                if (QuestCompletedMenu.completedQuestsQueue.Count > 0 || QuestCompletedMenu.Ref.isOpen || LevelUpMenuScript.queuedLevels.Count > 0)
                {
                    this.current = null;
                    this.state = 3;
                    return true;
                }
                // Character clicks are turned off, and only concessions of the Rewards Depot type
                // stay clickable; the loop sets every other concession unclickable.
                this.tState.SetActive(true);
                ddCharacter.clickable = false;
                this.enumerator3 = this.t.mainControl.concessionDatas.GetEnumerator();
                try
                {
                    while (this.enumerator3.MoveNext())
                    {
                        this.concession_2 = this.enumerator3.Current;
                        if (this.concession_2.data["Building Type"] == this.buildingToWaitFor)
                        {
                            this.concession_2.sceneObject.thisClickable = true;
                        }
                        else
                        {
                            this.concession_2.sceneObject.thisClickable = false;
                        }
                    }
                }
                finally
                {
                    this.enumerator3.Dispose();
                }
                this.t.SetupArrowAndDimmerOver3dObj(this.tState, this.building.sceneObject.transform);
                this.t.mainControl.camLookHere(this.building.sceneObject.transform.position, true, true);
                // No predicate is given, so the routine resumes at step 4 once the depot menu
                // reports open.
                this.current = this.t.StartCoroutine(MenuScript.WaitForMenuOpenCallback(DepotBuildingMenu.Ref, null));
                this.state = 4;
                return true;
            }
            if (step == 4)
            {
                this.tState.CompleteAndDestroy();
                Client.SetBool("tutorialComplete_Tutorial_DepotRewards1", false);
                this.state = -1;
            }
            return false;
        }
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The routine waits until a park character shows an exclamation indicator, then stops that
    /// character, points at it and makes it the only clickable character. When the player clicks
    /// it, the routine logs metrics around the dialog that follows and ends when the dialog menu
    /// closes.
    /// </summary>
    private sealed class QuestIconTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal Tutorial tState;
        internal ddCharacter character;
        internal List<ddCharacter>.Enumerator enumerator1;
        internal ddCharacter char_1;
        internal List<ddCharacter>.Enumerator enumerator2;
        internal ddCharacter char_2;
        /// <summary>
        /// The handler is kept in a field so that it can unsubscribe itself from the character's
        /// click-released callback.
        /// </summary>
        internal Action<ddCharacter> clickHandler;
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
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
        /// <summary>
        /// Steps 1 and 2 both lead into step 3, which searches for a character and, once one is
        /// found, sets it up. Step 4 polls until a click destroys the tutorial, and step 5 runs
        /// after the dialog closes.
        /// </summary>
        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                this.tState = Tutorial.Get("Tutorial_QuestIcon1", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                // If the initial park flag is already set, the tutorial is completed and the
                // routine ends without searching.
                if (Client.GetBool("Tutorial_initialParkComplete"))
                {
                    this.tState.CompleteAndDestroy();
                    return false;
                }
                this.current = null;
                this.state = 1;
                return true;
            }
            if (step == 1)
            {
                // Step 1 clears the target once. Step 2 is only the resume point after a frame
                // spent waiting on prerequisites, blockers or dialogs, so it keeps any earlier
                // search result.
                this.character = null;
                step = 3;
            }
            if (step == 2)
            {
                step = 3;
            }
            if (step == 3)
            {
                if (this.character == null)
                {
                    // The search waits while prerequisites are unfinished, a blocker is active or
                    // dialogs are queued, and each of these checks is repeated every frame through
                    // state 2.
                    if (!this.tState.PrerequisitesCompleted() || this.tState.AnyBlockerActive() || CharacterDialogMenu.dialogsQueued.Count > 0)
                    {
                        this.current = null;
                        this.state = 2;
                        return true;
                    }
                    // The first character whose active indicator icon is named exclamation is
                    // chosen. The routine yields a frame either way; if none matched, character is
                    // still null and the search repeats next frame.
                    this.enumerator1 = this.t.park.ddCharacters.GetEnumerator();
                    try
                    {
                        while (this.enumerator1.MoveNext())
                        {
                            this.char_1 = this.enumerator1.Current;
                            if (this.char_1.indicatorIconActive != null && this.char_1.indicatorIconActive.name == "exclamation")
                            {
                                this.character = this.char_1;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        this.enumerator1.Dispose();
                    }
                    this.current = null;
                    this.state = 3;
                    return true;
                }
                // The target's pathing is halted so the arrow and camera stay on it. Character
                // clicks are enabled globally, concessions are disabled, and the loop makes only
                // the target character individually clickable.
                this.character.npcWalkScript.AstarScript.movementEnabled = false;
                this.tState.SetActive(true);
                this.t.SetupArrowAndDimmerOver3dObj(this.tState, this.character.transform);
                this.t.mainControl.camLookHere(this.character.transform.position, true, true);
                ddCharacter.clickable = true;
                ConcessionScript.clickable = false;
                this.enumerator2 = this.t.park.ddCharacters.GetEnumerator();
                try
                {
                    while (this.enumerator2.MoveNext())
                    {
                        this.char_2 = this.enumerator2.Current;
                        if (this.char_2 != this.character)
                        {
                            this.char_2.thisClickable = false;
                        }
                        else
                        {
                            this.char_2.thisClickable = true;
                        }
                    }
                }
                finally
                {
                    this.enumerator2.Dispose();
                }
                this.clickHandler = null;
                // Only a click on the target counts. The handler then completes the tutorial,
                // unsubscribes itself, logs the tap metric, re-enables the target's movement, and
                // makes every park character clickable again. Concessions stay unclickable until
                // step 4 sees the tutorial gone.
                this.clickHandler = delegate(ddCharacter ddCharClicked)
                {
                    if (ddCharClicked == this.character)
                    {
                        this.tState.CompleteAndDestroy();
                        this.character.OnClickReleasedCallback -= this.clickHandler;
                        Plugins.m.LogMetricGPC("FTUE", new string[] { "Tap_Jase_Open_1", "FTUE_1" });
                        this.character.npcWalkScript.AstarScript.movementEnabled = true;
                        ddCharacter.clickable = true;
                        foreach (ddCharacter current in this.t.park.ddCharacters)
                        {
                            current.thisClickable = true;
                        }
                    }
                };
                this.character.OnClickReleasedCallback += this.clickHandler;
                step = 4;
            }
            if (step == 4)
            {
                // Each frame while the tutorial object still exists, concessions are kept
                // unclickable and all menus are closed. Once the click handler destroys the
                // tutorial, this Unity truth test fails and the routine moves on.
                if (this.tState)
                {
                    ConcessionScript.clickable = false;
                    this.t.KillAllMenus(null);
                    this.current = null;
                    this.state = 4;
                    return true;
                }
                // Before waiting for the dialog menu to close, the routine re-enables concessions,
                // logs the dialog-start metric, and stores the metric names that the outer
                // OnSkippedDialog reads.
                ConcessionScript.clickable = true;
                Plugins.m.LogMetricGPC("FTUE", new string[] { "Jase_Conv_Start_5", "FTUE_1" });
                this.t.dialogSkipMetricSubEvent = "Jase_Conv_Skip_5";
                this.t.dialogSkipMetricParam_1 = "FTUE_1";
                // The delegate built here and the one removed in step 5 wrap the same method on
                // the same target, and delegates with the same target and method compare equal, so
                // the removal detaches this handler.
                CharacterDialogMenu.Ref.OnSkippedDialog += new Action<CharacterDialogMenuData>(this.t.OnSkippedDialog);
                this.current = this.t.StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref, null));
                this.state = 5;
                return true;
            }
            if (step == 5)
            {
                Plugins.m.LogMetricGPC("FTUE", new string[] { "Jase_Conv_End_5", "FTUE_1" });
                // Only the sub-event name is cleared; dialogSkipMetricParam_1 keeps its value.
                this.t.dialogSkipMetricSubEvent = string.Empty;
                CharacterDialogMenu.Ref.OnSkippedDialog -= new Action<CharacterDialogMenuData>(this.t.OnSkippedDialog);
                this.state = -1;
            }
            return false;
        }
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The routine shows Tutorial_SubmitItem2 until it reports active, then waits for the quest
    /// tray to be visible, forcing the tray open if it stays hidden. It then points at the quest
    /// button that has an item to submit, and completes when the quest menu displays that quest.
    /// </summary>
    private sealed class SubmitItemTutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal Tutorial tState;
        /// <summary>
        /// This counts seconds during which the tray is hidden and not animating. Any animating
        /// frame resets it to 0, and forcing the tray open sets it to -5, which delays any further
        /// forcing.
        /// </summary>
        internal float itemThatCantSubmitTimedOut;
        internal Quest questToSubmitQ;
        internal ObmeliaBtn questObmeliaBtn;
        internal List<Transform>.Enumerator enumerator1;
        internal Transform trans_2;
        internal ObmeliaBtn obmeliaBtn_1;
        internal FollowTransform fT;
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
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
        /// <summary>
        /// Step 0 fetches the tutorial and step 1 shows it. Step 2 waits for it to become active,
        /// step 3 waits for the tray and sets up the arrow, and steps 4 and 5 poll every 0.1
        /// seconds for completion.
        /// </summary>
        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                this.tState = Tutorial.Get("Tutorial_SubmitItem2", this.t.transform);
                if (!this.tState)
                {
                    return false;
                }
                this.current = null;
                this.state = 1;
                return true;
            }
            if (step == 1)
            {
                // Step 2 keeps polling tutorialActive every frame and hides the tutorial again as
                // soon as it is true, so it stays hidden until the tray check in step 3.
                this.tState.SetActive(true);
                step = 2;
            }
            if (step == 2)
            {
                if (!this.tState.tutorialActive)
                {
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                // The timer starts at zero each time step 3 is first entered.
                this.tState.SetActive(false);
                this.itemThatCantSubmitTimedOut = 0f;
                step = 3;
            }
            if (step == 3)
            {
                if (QuestMenu.Ref.questScrollVisible)
                {
                    this.tState.SetActive(true);
                    this.questToSubmitQ = QuestManager.GetQuestThatHasItemToSubmit();
                    this.questObmeliaBtn = null;
                    this.enumerator1 = QuestMenu.Ref.uiQuests.GetEnumerator();
                    try
                    {
                        while (this.enumerator1.MoveNext())
                        {
                            this.trans_2 = this.enumerator1.Current;
                            this.obmeliaBtn_1 = this.trans_2.GetComponent<ObmeliaBtn>();
                            // Matching is by reference against the quest that has an item to
                            // submit. With no match, questObmeliaBtn stays null and the tutorial
                            // is closed below rather than pointing at nothing.
                            if (this.obmeliaBtn_1.data as Quest == this.questToSubmitQ)
                            {
                                this.questObmeliaBtn = this.obmeliaBtn_1;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        this.enumerator1.Dispose();
                    }
                    // The matched button is the only entry in buttonsToPress; it is null when
                    // nothing matched.
                    this.tState.buttonsToPress = new List<ObmeliaBtn>
                    {
                        this.questObmeliaBtn
                    };
                    // A FollowTransform is added to the child named Arrow Pointing, so the arrow
                    // tracks the quest button when one was found.
                    this.fT = this.tState.FindRecursive("Arrow Pointing").gameObject.AddComponent<FollowTransform>();
                    if (this.questObmeliaBtn)
                    {
                        this.fT.toFollow = this.questObmeliaBtn.transform;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Button to press could not be found for Tutorial_SubmitItem2");
                        this.tState.CompleteAndDestroy();
                    }
                    // The handler writes the completion flag when the tutorial completes. On the
                    // missing-button path, CompleteAndDestroy has already run before the handler
                    // is assigned.
                    this.tState.OnCompleted = delegate(Tutorial tutt)
                    {
                        Client.SetBool("tutorialComplete_Tutorial_SubmitItem2", false);
                    };
                    // The routine waits 0.1 seconds before the completion polling in step 4.
                    this.current = new WaitForSeconds(0.1f);
                    this.state = 4;
                    return true;
                }
                // At 60 frames per second each hidden frame adds about 0.0167, so the seventh
                // frame passes 0.1 and the tray is forced open. The timer then drops to -5, so
                // forcing again needs about 5.1 seconds of hidden, non-animating frames.
                if (!QuestMenu.Ref.questScrollAnimating)
                {
                    this.itemThatCantSubmitTimedOut += UnityEngine.Time.deltaTime;
                    if (this.itemThatCantSubmitTimedOut > 0.1f)
                    {
                        UnityEngine.Debug.LogError("Item Submit Tutorial error, quest tray is not visible and is never going to open. Forcing quest tray open now.");
                        // Dropping the timer to -5 rather than 0 gives the forced opening time to
                        // take effect before the check can trigger again.
                        this.itemThatCantSubmitTimedOut = -5f;
                        QuestMenu.Ref.SetQuestsVisible(true, true);
                    }
                }
                else
                {
                    this.itemThatCantSubmitTimedOut = 0f;
                }
                this.current = null;
                this.state = 3;
                return true;
            }
            // Steps 4 and 5 share this polling body. A tutorial destroyed by either path,
            // completion here or the missing button in step 3, fails the truth test, and the
            // routine ends.
            if (step == 4 || step == 5)
            {
                if (this.tState)
                {
                    // The routine completes only when the quest menu is open, has a quest
                    // displayed, and that quest is the one chosen in step 3.
                    if (QuestMenu.Ref.isOpen && QuestMenu.Ref.questDisplayed && QuestMenu.Ref.questDisplayed == this.questToSubmitQ)
                    {
                        this.tState.CompleteAndDestroy();
                    }
                    this.current = new WaitForSeconds(0.1f);
                    this.state = 5;
                    return true;
                }
                // Ending here leaves the FollowTransform on the arrow; no component is removed.
                this.state = -1;
            }
            return false;
        }
        [DebuggerHidden]
        public void Dispose()
        {
            this.state = -1;
        }
        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
    private sealed partial class SubmitItem3TutorialRoutine : IDisposable, IEnumerator, IEnumerator<object>
    {
        /// <summary>
        /// The fields hold the tutorial, the button to press, the list enumerator and current
        /// objective, the objective's item and the arrow follower, alongside the resume step, the
        /// last yielded value and the owning component.
        /// </summary>
        internal Tutorial tState;
        internal ObmeliaBtn buttonToPress;
        internal List<Transform>.Enumerator enumerator1;
        internal Transform objective;
        internal ObmeliaBtn objectiveButton;
        internal ViewableItem objectiveItem;
        internal FollowTransform follow;
        internal int state;
        internal object current;
        internal ParkSceneTutorial t;
        /// <summary>
        /// This field is static, so a value stored in it is shared by every instance of this
        /// routine.
        /// </summary>
        private static Action<Tutorial> onCompleted;
        /// <summary>
        /// Both Current getters return the value stored by the last MoveNext.
        /// </summary>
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
}
