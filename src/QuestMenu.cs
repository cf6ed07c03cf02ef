/*
 * Drives the quest side panel and the quest detail menu: a scroll of icons, one per accepted
 * quest, and, when an icon is tapped, a sorted list of that quest's objectives with progress
 * counts and action buttons. Static quest and inventory events rebuild the icon list and, when the
 * quest on screen is affected, the detail view too. An objective's button starts a coroutine that
 * closes this menu and waits for any quest-completed popup to finish. Depending on the objective,
 * it may then pan the camera and open the menu for that objective. Opening the icon scroll also
 * requests an interstitial ad.
 */
using RGAdWaterfall;
using RGPlugins.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestMenu : MenuScript
{
    /// <summary>
    /// Single instance reference, assigned in Awake; nothing in this class clears it.
    /// </summary>
    public static QuestMenu Ref = null;
    public Transform indicatorRoot;
    /// <summary>
    /// Quest shown in the detail view, or null once CloseButton runs; the event handlers compare
    /// against it to decide whether the open view needs rebuilding.
    /// </summary>
    internal Quest questDisplayed;
    internal UIDraggablePanel dragPanelQuests;
    internal UIDraggablePanel dragPanelObjectives;
    /// <summary>
    /// Duration in seconds of both the slide and the fade used when the icon scroll opens or
    /// closes.
    /// </summary>
    public float questScrollAnimTime = 0.4f;
    public Vector3 questTableOpen;
    public Vector3 questTableClosed;
    /// <summary>
    /// Open positions for the icon table, indexed by quest count minus one and clamped to the array
    /// bounds, so the last entry covers every count from its own index plus one upward.
    /// </summary>
    public Vector3[] questTableOpenPosPerNumQuests = new Vector3[4];
    public Transform indicatorAnyQuestHasCheckMark;
    /// <summary>
    /// Clones of QuestTemplate currently shown, one per accepted quest; each SetupQuestItems call
    /// destroys and rebuilds them.
    /// </summary>
    internal List<Transform> uiQuests = new List<Transform>();
    private List<Quest> allQuests = null;
    /// <summary>
    /// Clones of ObjectiveTemplate in the detail view; each ViewQuest call destroys and rebuilds
    /// them.
    /// </summary>
    internal List<Transform> uiObjectives = new List<Transform>();
    private UIPanel scrollPanelQuests;
    /// <summary>
    /// Resting local position of the quest drag panel, captured in Start; RefreshQuestIconItems
    /// measures scroll distance from it.
    /// </summary>
    private Vector3 ScrollParentOrgPosQuests;
    private Transform QuestTemplate;
    private Transform QuestTouchBlocker;
    /// <summary>
    /// True while the scroll is open or opening; ToggleQuestsVisible flips it through
    /// SetQuestsVisible.
    /// </summary>
    internal bool questScrollVisible = false;
    /// <summary>
    /// Guard set by AnimateQuestScroll and cleared by a delayed callback; while it is true
    /// SetQuestsVisible ignores requests.
    /// </summary>
    internal bool questScrollAnimating = false;
    private Transform NoQuestsLabel;
    private UILabel NumAcceptedQuests;
    private Transform ObjectiveTemplate;
    /// <summary>
    /// Resting position of the objectives panel, restored by ViewQuest so each quest shown starts
    /// at the same scroll position.
    /// </summary>
    private Vector3 ScrollParentOrgPosObjectives;
    private int transitionValue = -1;
    private ObmeliaBtn lastQuestIconClicked;
    public GameObject questOpenState;

    // Methods
    private void Awake()
    {
        Ref = this;
        // Child objects are looked up by name once; everything below assumes these names exist
        // under this menu, and NumAcceptedQuests under indicatorRoot.
        this.QuestTemplate = transform.FindRecursive("QuestTemplate");
        this.ObjectiveTemplate = transform.FindRecursive("ObjectiveTemplate");
        this.NoQuestsLabel = transform.FindRecursive("NoQuestsLabel");
        this.dragPanelQuests = transform.FindRecursive("ScrollParentQuests").GetComponent<UIDraggablePanel>();
        this.QuestTouchBlocker = transform.FindRecursive("QuestTouchBlocker");
        this.scrollPanelQuests = transform.FindRecursive("ActiveQuestsTable").GetComponent<UIPanel>();
        this.dragPanelObjectives = transform.FindRecursive("ScrollParentObjectives").GetComponent<UIDraggablePanel>();
        this.NumAcceptedQuests = indicatorRoot.FindRecursive("NumAcceptedQuests")
            .label();

        this.NumAcceptedQuests.text = "0";
        // Templates stay hidden and are only switched on briefly while clones are made, so every
        // copy starts active.
        this.QuestTemplate.SetActive(false);
        this.ObjectiveTemplate.SetActive(false);
        this.indicatorAnyQuestHasCheckMark.SetActive(false);

        // These handlers attach to static events, which is why OnDestroy removes the same four;
        // otherwise the events would keep calling into a destroyed menu.
        QuestManager.OnAcceptedCallback += OnQuestAccepted;
        QuestManager.OnCompletedCallback += OnQuestCompleted;
        QuestManager.OnObjectiveMet += OnObjectiveMet;
        Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
    }

    protected override void Start()
    {
        base.Start();
        // Both positions are read after base.Start and serve as the resting points later code
        // returns to or measures from.
        this.ScrollParentOrgPosQuests = this.dragPanelQuests.transform.localPosition;
        this.ScrollParentOrgPosObjectives = this.dragPanelObjectives.transform.localPosition;
        // Closes the scroll instantly, which skips the list rebuild and ad request inside
        // SetQuestsVisible, then builds the icon list anyway so the counter and check-mark
        // indicator are right while the scroll is hidden.
        this.SetQuestsVisible(false, false);
        this.SetupQuestItems();
    }

    private void OnDestroy()
    {
        QuestManager.OnAcceptedCallback -= OnQuestAccepted;
        QuestManager.OnCompletedCallback -= OnQuestCompleted;
        QuestManager.OnObjectiveMet -= OnObjectiveMet;
        Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
    }

    public override void CloseButton()
    {
        base.CloseButton();
        // With no quest on record, OnObjectiveMet, OnQuestCompleted and OnItemQuantityChanged stop
        // rebuilding a detail view that is no longer shown.
        this.questDisplayed = null;

        // Refresh NPC icons
        foreach (ddCharacter chara in MainControlScript.parkSceneController.ddCharacters)
        {
            // Every park character in parkSceneController.ddCharacters gets RefreshUI once the
            // detail view closes.
            chara.RefreshUI();
        }

        Vector3 panelPos = this.dragPanelQuests.transform.localPosition;
        // Puts the quest drag panel back at z -10, undoing the -250 that OpenMenu sets.
        panelPos.z = -10f;
        this.dragPanelQuests.transform.localPosition = panelPos;
        this.lastQuestIconClicked = null;
    }

    public override void OpenMenu()
    {
        // Check if other menus are open
        foreach (GameObject otherMenu in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            // if so, then close this menu and return
            if (otherMenu != this.menuRoot && otherMenu.activeInHierarchy)
            {
                // Only one root from MenuRootsToCheck may be visible: if another is active, this
                // menu hides its own root and returns before base.OpenMenu runs.
                this.menuRoot.SetActive(false);
                return;
            }
        }

        // Do normal open
        base.OpenMenu();

        // Move the panels forward a bit
        Vector3 panelPos = this.dragPanelQuests.transform.localPosition;
        // The quest drag panel sits at z -250 while the detail view is open; CloseButton restores
        // -10.
        panelPos.z = -250f;
        this.dragPanelQuests.transform.localPosition = panelPos;
    }

    public void ToggleQuestsVisible()
    {
        // Sends an analytics event with the player's XP and level appended, on every toggle, even
        // when the scroll does not move.
        Plugins.m.sendRGA("Home", "Quest;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");

        // If an animation is still running, SetQuestsVisible returns early and questScrollVisible
        // keeps its old value, so questOpenState below still matches the real state.
        this.SetQuestsVisible(!this.questScrollVisible, true);
        if (this.questOpenState)
            this.questOpenState.SetActive(this.questScrollVisible);
    }

    public void SetQuestsVisible(bool state, bool animate)
    {
        // Requests during a running animation are dropped, not queued, so a tap during the slide
        // has no effect.
        if (this.questScrollAnimating)
        {
            return;
        }
        this.questScrollVisible = state;
        if (state)
        {
            // The list is rebuilt before animating because AnimateQuestScroll picks its target
            // position and clip range from uiQuests.Count.
            this.SetupQuestItems();
            ShowQuestButtonAds();
        }
        // The touch blocker is active exactly while the scroll is shown.
        this.QuestTouchBlocker.SetActive(state);
        // The second argument is inverted: animate true means not instant.
        this.AnimateQuestScroll(state, !animate);
    }

    /// <summary>
    /// animate the quest panel open and close
    /// </summary>
    private void AnimateQuestScroll(bool state, bool instant)
    {
        // The guard is set even for instant moves, so any call, including the instant re-layout
        // from RefreshQuestIconItems, blocks SetQuestsVisible for questScrollAnimTime plus 0.05
        // seconds (0.45 s with the default 0.4).
        this.questScrollAnimating = true;
        this.InvokeGPC(this.questScrollAnimTime + 0.05f, delegate
        {
            this.questScrollAnimating = false;
        });

        float timer = 0f;
        Vector3 from = new Vector3();
        Vector3 to = new Vector3();
        if (state)
        {
            from = this.questTableClosed;
            // With a four-entry array: 0 or 1 quests use index 0, 3 quests use index 2, and 7
            // quests clamp to index 3.
            int index = Mathf.Clamp(this.uiQuests.Count - 1, 0, this.questTableOpenPosPerNumQuests.Length - 1);
            to = this.questTableOpenPosPerNumQuests[index];
            // Short lists shift the clip area: 0 or 1 quests give 300, 2 give 200, 3 give 100, and
            // 4 or more give 0.
            int topY = 0;
            switch (this.uiQuests.Count)
            {
                case 0:
                case 1:
                    {
                        topY = 300;
                        break;
                    }
                case 2:
                    {
                        topY = 200;
                        break;
                    }
                case 3:
                    {
                        topY = 100;
                        break;
                    }
                default:
                    {
                        topY = 0;
                        break;
                    }
            }
            // Sets the panel's clip rectangle with topY as the second component and 500 as the
            // last, recomputed on every opening.
            this.scrollPanelQuests.clipRange = new Vector4(0f, topY, 0f, 500f);
        }
        else
        {
            // Closing starts from wherever the table currently is rather than from an open preset.
            from = this.scrollPanelQuests.transform.localPosition;
            to = this.questTableClosed;
        }

        if (!instant)
        {
            // The fade and the slide share questScrollAnimTime.
            GameUtil.FadePanelsRecursive(this.scrollPanelQuests, state, this.questScrollAnimTime);
            this.InvokeRepeatingGPC(0f, this.questScrollAnimTime, delegate
            {
                // timer is captured by the closure and accumulates frame time: with 0.4 s and 0.1
                // s elapsed the table is a quarter of the way from 'from' to 'to', and
                // Vector3.Lerp clamps the fraction at 1 once timer passes the duration.
                timer += Time.deltaTime;
                this.scrollPanelQuests.transform.localPosition = Vector3.Lerp(from, to, (timer / this.questScrollAnimTime));
            });
        }
        else
        {
            // The instant path snaps to the target and fades with zero duration.
            this.scrollPanelQuests.transform.localPosition = to;
            GameUtil.FadePanelsRecursive(this.scrollPanelQuests, state, 0f);
        }
    }

    private void OnQuestAccepted(Quest quest)
    {
        // A newly accepted quest only changes the icon list; the detail view is left as it is.
        this.RefreshQuestIconItems();
    }

    private void OnQuestCompleted(Quest quest)
    {
        this.RefreshQuestIconItems();
        // Quests match when both characterID and questID agree; if the completed quest is the one
        // on screen, the detail view closes.
        if (this.questDisplayed != null && this.isOpen && quest.characterID == this.questDisplayed.characterID && quest.questID == this.questDisplayed.questID)
        {
            this.CloseButton();
        }
    }

    private void OnObjectiveMet(Quest quest, ViewableItem objective)
    {
        // The view is rebuilt only when the met objective belongs to the quest currently shown in
        // an open menu.
        if (this.questDisplayed != null && this.isOpen && quest.characterID == this.questDisplayed.characterID && quest.questID == this.questDisplayed.questID)
        {
            this.ViewQuest(quest);
        }
    }

    private void OnItemQuantityChanged(string itemID, int amount)
    {
        // Any accepted quest with an objective naming this item triggers an icon rebuild, because
        // the check marks come from DoesQuestHaveItemReadyToSubmit.
        List<Quest> allAcceptedQuests = QuestManager.GetQuests(QuestState.accepted);
        foreach (Quest quest in allAcceptedQuests)
        {
            foreach (ViewableItem objective in quest.objectives)
            {
                if (objective["Item"] == itemID)
                {
                    this.RefreshQuestIconItems();
                    // break leaves only the objective loop, so each accepted quest with a matching
                    // objective triggers its own RefreshQuestIconItems call.
                    break;
                }
            }
        }
        // Separately, the open detail view is rebuilt when one of its objectives uses the changed
        // item, so its counts and SUBMIT button follow the new inventory.
        if (this.isOpen && this.questDisplayed != null)
        {
            foreach (ViewableItem objective in this.questDisplayed.objectives)
            {
                if (objective["Item"] == itemID)
                {
                    this.ViewQuest(this.questDisplayed);
                    break;
                }
            }
        }
    }

    public void RefreshQuestIconItems()
    {
        // The old count and scroll position are saved first: SetupQuestItems rebuilds the grid,
        // and restoring the drag panel position keeps the player's scroll where it was.
        int prevNum = this.uiQuests.Count;
        Vector3 originalDragPanelPos = this.dragPanelQuests.transform.localPosition;
        this.SetupQuestItems();
        this.dragPanelQuests.transform.localPosition = originalDragPanelPos;

        if (this.questScrollVisible)
        {
            // Re-applies the open layout instantly so table position and clip range match the new
            // count.
            this.AnimateQuestScroll(true, true);

            // Applies only when the list had four or more entries and still has four or more after
            // shrinking. Example: 6 quests become 5 with the panel dragged 250 units from its rest
            // point, so it moves down by 100.
            if (prevNum >= 4 && this.uiQuests.Count >= 4 && this.uiQuests.Count < prevNum)
            {
                if (Vector3.Distance(this.dragPanelQuests.transform.localPosition, this.ScrollParentOrgPosQuests) > 100f)
                {
                    this.dragPanelQuests.MoveRelative(Vector3.down * 100f);
                }
            }
        }
    }

    private void SetupQuestItems()
    {
        foreach (Transform ui in this.uiQuests)
        {
            // Destroy is deferred until the end of the frame, so each old clone is deactivated
            // first to hide it at once.
            ui.SetActive(false);
            UnityEngine.Object.Destroy(ui.gameObject);
        }
        this.uiQuests.Clear();

        // allQuests holds the accepted quests in the order QuestManager returns them, which is
        // also the icon order.
        this.allQuests = QuestManager.GetQuests(QuestState.accepted);
        // With no accepted quests the counter shows 0, the empty label appears, the check-mark
        // indicator and the counter's parent are hidden, and no clones are made.
        if (this.allQuests == null || this.allQuests.Count <= 0)
        {
            this.NumAcceptedQuests.SetText(0f);
            this.NoQuestsLabel.SetActive(true);
            this.indicatorAnyQuestHasCheckMark.SetActive(false);
            this.NumAcceptedQuests.gameObject.transform.parent.SetActive(false); //hide maskedSprite for icon
            return;
        }
        this.NumAcceptedQuests.gameObject.transform.parent.SetActive(true); //show maskedSprite for icon

        // Setup list of quests user has accepted
        this.QuestTemplate.SetActive(true);
        bool hasItemReady = false;
        foreach (Quest quest in this.allQuests)
        {
            Transform uiQuest = this.QuestTemplate.CopyNGUI();
            this.uiQuests.Add(uiQuest);
            uiQuest.name = quest.data["Display Name"];
            // The icon path comes from the quest data through ToolHelper.GetIconPathWithName.
            uiQuest.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(quest.data), true);
            Transform check = uiQuest.FindRecursive("check");
            check.SetActive(false);
            // A quest's own check mark shows when QuestManager reports an item ready to submit;
            // any such quest also turns on the shared indicator after the loop.
            if (QuestManager.DoesQuestHaveItemReadyToSubmit(quest))
            {
                check.SetActive(true);
                hasItemReady = true;
            }
            else
            {
                check.SetActive(false);
            }

            ObmeliaBtn btn = uiQuest.GetComponent<ObmeliaBtn>();
            // Each button carries its Quest in data, which OnClickedQuest reads back.
            btn.data = quest;
            btn.OnClickCallback = this.OnClickedQuest;
        }

        this.indicatorAnyQuestHasCheckMark.SetActive(hasItemReady);
        // The counter shows the number of clones made.
        this.NumAcceptedQuests.SetText((float)this.uiQuests.Count);

        if (this.uiQuests.Count == 0)
        {
            this.NoQuestsLabel.SetActive(true);
        }
        else
        {
            this.NoQuestsLabel.SetActive(false);
        }

        this.QuestTemplate.SetActive(false);
        // Asks the grid to reposition on its next update, whereas ViewQuest calls Reposition at
        // once.
        this.QuestTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
    }

    private void OnClickedQuest(ObmeliaBtn btn)
    {
        Quest quest = btn.data as Quest;
        // Logs a tap metric with the quest display name and, in the last two slots, the player's
        // XP and level.
        Plugins.m.LogMetricGPC2("Quest_Tap", quest.data["Display Name"], null, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString());

        this.lastQuestIconClicked = btn;
        this.ViewQuest(quest);
    }

    public void ViewQuest(Quest quest)
    {
        if (QuestManager.debug)
        {
            Debug.Log("[QuestMenu.ViewQuest] \n" + quest.data);
        }
        // Set before OpenMenu and before any rebuild, so event handlers arriving later compare
        // against this quest.
        this.questDisplayed = quest;

        // If OpenMenu finds another menu open it hides this root and returns, yet the objective
        // list below is still built.
        if (!this.isOpen)
        {
            this.OpenMenu();
        }

        // Scroll position resets to the resting point each time a quest is shown.
        this.dragPanelObjectives.transform.localPosition = this.ScrollParentOrgPosObjectives;

        // Clear current list
        foreach (Transform ui in this.uiObjectives)
        {
            // Same deferred-destroy handling as the icon list.
            ui.SetActive(false);
            UnityEngine.Object.Destroy(ui.gameObject);
        }
        this.uiObjectives.Clear();

        this.FindRecursive("QuestName").SetText(quest.data["Display Name"]);

        // The copy is sorted, leaving quest.objectives in its own order.
        List<ViewableItem> objectives = new List<ViewableItem>(quest.objectives);
        // Objectives with prerequisites met sort before locked ones; within the same group,
        // incomplete ones sort before completed ones. Example: locked A, completed B and open C
        // sort to C, B, A. List.Sort is not stable, so objectives the comparer ranks equal may
        // change order.
        objectives.Sort(delegate(ViewableItem x, ViewableItem y)
        {
            bool xCanBeDone = quest.PrerequisitesCompletedForObjective(x);
            bool yCanBeDone = quest.PrerequisitesCompletedForObjective(y);

            if (xCanBeDone && !yCanBeDone)
            {
                return -1;
            }
            else if (!xCanBeDone && yCanBeDone)
            {
                return 1;
            }

            bool xComplete = quest.objectivesCompleted.Contains(x.ID);
            bool yComplete = quest.objectivesCompleted.Contains(y.ID);

            if (xComplete && !yComplete)
            {
                return 1;
            }
            else if (!xComplete && yComplete)
            {
                return -1;
            }

            return 0;
        });

        // Setup list of quests user has accepted
        this.ObjectiveTemplate.SetActive(true);
        foreach (ViewableItem objective in objectives)
        {
            // Both flags are computed once and drive the button label, the lock icons and the
            // completion icons below.
            bool completed = quest.objectivesCompleted.Contains(objective.ID);
            bool prereqsComplete = quest.PrerequisitesCompletedForObjective(objective);

            Transform uiObjective = this.ObjectiveTemplate.CopyNGUI();
            this.uiObjectives.Add(uiObjective);
            uiObjective.name = objective["Display Name"];

            // amountComplete is the progress stored on the quest; amountTotal never drops below 1,
            // so an Amount of zero or below shows as 1.
            int amountComplete = quest.objectivesAmount[objective.ID].Int();
            int amountTotal = Mathf.Max(1, objective["Amount"].Int());
            // The text is the display name, plus a new line and the description only when Desc is
            // non-empty.
            uiObjective.FindRecursive("ObjectiveText").SetText(string.Format("{0}{1}", objective["Display Name"], string.IsNullOrEmpty(objective["Desc"]) ? string.Empty : "\n" + objective["Desc"]));
            ObmeliaBtn doObjectiveBtn = uiObjective.FindRecursive("DoObjectiveButton").GetComponent<ObmeliaBtn>();
            ObmeliaBtn itemButton = uiObjective.FindRecursive("ItemInfoBtn").GetComponent<ObmeliaBtn>();
            // The item-info button starts hidden and is shown only for a Collect Item objective
            // lacking enough items.
            itemButton.SetActive(false);
            // data and data2 carry the quest and objective to OnClickedDoObjective; the Collect
            // Item branch below may replace this callback.
            doObjectiveBtn.data = quest;
            doObjectiveBtn.data2 = objective;
            doObjectiveBtn.OnClickCallback = this.OnClickedDoObjective;
            // Only for unlocked, unfinished objectives may the label become "In Progress" when the
            // work is already under way; otherwise it keeps the template text.
            if (prereqsComplete && !completed)
            {
                switch (objective["Objective"])
                {
                    case "Build Building":
                        if (!string.IsNullOrEmpty(objective["Building"]))
                        {
                            // Looks for an under-construction building with the objective's
                            // Building ID; the null checks skip entries with no data.
                            ConcessionData cd = MainControlScript.Instance.concessionDatas.FirstOrDefault(delegate(ConcessionData entry)
                            {
                                return entry != null && entry.data != null && entry.data.ID == objective["Building"] && entry.underConstruction == true;
                            });
                            if (cd != null)
                            {
                                doObjectiveBtn.FindRecursive("Text").SetText("In Progress");
                            }
                        }
                        break;
                    case "Complete Task":
                        {
                            // A Character ID takes precedence; with only a Task, the first park
                            // character whose list from TasksMenuScript.GetTasks contains that
                            // task is used.
                            if (!string.IsNullOrEmpty(objective["Task"]) || !string.IsNullOrEmpty(objective["Character"]))
                            {
                                ddCharacter chara = null;
                                if (!string.IsNullOrEmpty(objective["Character"]))
                                {
                                    chara = MainControlScript.parkSceneController.ddCharacters.Where(delegate (ddCharacter entry)
                                    {
                                        return entry.data.ID == objective["Character"];
                                    }).FirstOrDefault();
                                }
                                else if (!string.IsNullOrEmpty(objective["Task"]))
                                {
                                    chara = MainControlScript.parkSceneController.ddCharacters
                                        .Select(entry => new { entry, tasks = TasksMenuScript.GetTasks(entry.data.ID) })
                                        .Where(a => a.tasks != null && a.tasks.Exists(taskEntry => taskEntry.ID == objective["Task"]))
                                        .Select(a => a.entry)
                                        .FirstOrDefault();
                                }

                                if (chara)
                                {
                                    TaskData taskData = chara.GetCurrentTask();
                                    // Shows "In Progress" only when the character's current task
                                    // is the objective's Task.
                                    if (taskData != null && taskData.data.ID == objective["Task"])
                                    {
                                        doObjectiveBtn.FindRecursive("Text").SetText("In Progress");
                                    }
                                }
                            }
                        }
                        break;
                    case "Collect Item":
                        break;
                    case "Collect From Building":
                        {
                            // Uses the same building choice as the action coroutine, so the label
                            // and the tap point at the same building; a built one not ready to
                            // collect counts as in progress.
                            ConcessionData matchingCD = GetBuildingFromObjective(objective);
                            if (matchingCD != null && !matchingCD.underConstruction)
                            {
                                ConcessionScript script = matchingCD.sceneObject.GetComponent<ConcessionScript>();
                                if (script && !script.readyToCollect)
                                {
                                    doObjectiveBtn.FindRecursive("Text").SetText("In Progress");
                                }
                            }
                        }
                        break;
                    case "Clear Land Expansion":
                        {
                            // Passing true includes inactive children, so expansions on inactive
                            // objects are checked too.
                            ExpansionScript[] allLand = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
                            // A named expansion checks only that one; with no name, any expansion
                            // whose construction finish time is still in the future marks the
                            // objective in progress.
                            if (!string.IsNullOrEmpty(objective["Land Expansion"]))
                            {
                                foreach (ExpansionScript scr in allLand)
                                {
                                    if (scr.data.ID == objective["Land Expansion"])
                                    {
                                        if (scr.constructionFinishTime != null && scr.constructionFinishTime > InternetChecker.dateTimeNow)
                                        {
                                            doObjectiveBtn.FindRecursive("Text").SetText("In Progress");
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (ExpansionScript scr in allLand)
                                {
                                    if (scr.constructionFinishTime != null && scr.constructionFinishTime > InternetChecker.dateTimeNow)
                                    {
                                        doObjectiveBtn.FindRecursive("Text").SetText("In Progress");
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // The quantity counter shows when Amount is set, and always for Collect Item.
            if (!string.IsNullOrEmpty(objective["Amount"]) || objective["Objective"] == "Collect Item" /* this one has no amount field but has quantity amount */)
            {
                int itemQuantity = 0; // the actual amount the user has.
                int amountCompleteModified = 0; // the amount to display in ui

                switch (objective["Objective"])
                {
                    case "Collect Item":
                        // Collect Item progress comes from current inventory capped at the total:
                        // holding 7 of 5 shows 5/5, holding 2 shows 2/5.
                        itemQuantity = Inventory.GetItemQuantity(objective["Item"]);
                        amountCompleteModified = Mathf.Min(itemQuantity, amountTotal);
                        break;
                    case "Use Duck Call":
                    case "Consume Recipe":
                    case "Build Building":
                    case "Build Decoration":
                    case "Complete Task":
                    case "Collect From Building":
                    case "Bag Mini Game Animal":
                        // Every other type shows the progress stored on the quest, including the
                        // default case.
                        amountCompleteModified = amountComplete;
                        break;
                    default:
                        amountCompleteModified = amountComplete;
                        break;
                }

                if (objective["Objective"] == "Collect Item")
                {
                    doObjectiveBtn.FindRecursive("Text").SetText("SUBMIT");
                    // With enough items, the button's callback becomes
                    // OnClickedSubmitItemForObjective instead of the action coroutine; otherwise
                    // the button hides and the item-info button appears in its place.
                    if (itemQuantity >= Mathf.Max(1, objective["Amount"].Int()))
                    {
                        doObjectiveBtn.OnClickCallback = this.OnClickedSubmitItemForObjective;
                    }
                    else
                    {
                        doObjectiveBtn.SetActive(false);
                        itemButton.SetActive(true);
                        ViewableItem objectiveItem = GenericEditor.GetItem(objective["Item"]);
                        // The info button shows the required item's icon and rarity.
                        itemButton.FindRecursive("ItemIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(objectiveItem), true);
                        ToolHelper.SetRarityIcon(itemButton.FindRecursive("RarityCircle"), objectiveItem);
                        itemButton.OnClickCallback = delegate (ObmeliaBtn bttn)
                        {
                            // Escape-key closing of this menu is off while ItemLocateMenu is up;
                            // one callback restores closeOnGetEscapeKeyUpDefault through a
                            // zero-delay InvokeGPC, and the other calls CloseButton.
                            this.closeOnGetEscapeKeyUp = false;
                            if (this.questDisplayed != null && this.questDisplayed.data)
                            {
                                ItemLocateMenu.Ref.metricData_Buy_Item = questDisplayed.data["Display Name"];
                                ItemLocateMenu.Ref.OpenMenu(objectiveItem, "Quest", this.questDisplayed.data["Display Name"],
                                () =>
                                {
                                    this.InvokeGPC(0, () =>
                                    {
                                        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                                    });
                                }, () => { this.CloseButton(); return null; });
                            }
                        };
                    }
                }
                // Written as done/total, for example 2/5.
                uiObjective.FindRecursive("ItemQuantity").SetText(amountCompleteModified + "/" + amountTotal);
            }
            else
            {
                // Objectives without an amount show no counter.
                uiObjective.FindRecursive("ItemQuantity").SetActive(false);
            }

            Transform locked = uiObjective.FindRecursive("Locked");
            Transform unlocked = uiObjective.FindRecursive("Unlocked");
            Transform completeBool = uiObjective.FindRecursive("Completed");
            Transform incompleteBool = uiObjective.FindRecursive("Incomplete");

            // The unlocked icon shows when the objective is completed or its prerequisites are
            // met, while the completion icons follow completion alone, so a finished objective
            // shows both unlocked and complete.
            if (completed || prereqsComplete)
            {
                locked.SetActive(false);
                unlocked.SetActive(true);
            }
            else
            {
                locked.SetActive(true);
                unlocked.SetActive(false);
            }

            if (completed)
            {
                completeBool.SetActive(true);
                incompleteBool.SetActive(false);
            }
            else
            {
                completeBool.SetActive(false);
                incompleteBool.SetActive(true);
            }
        }
        this.ObjectiveTemplate.SetActive(false);
        // Repositions the rows immediately, then flags the drag panel to recompute its clipping.
        this.ObjectiveTemplate.transform.parent.GetComponent<UIGrid>().Reposition();
        this.dragPanelObjectives.repositionClipping = true;
    }

    /// <summary>
    /// Picks which placed concession with the objective's Building ID the player should be sent to;
    /// a ready-to-collect one is taken at once and ends the search. Otherwise a later candidate
    /// replaces the current choice unless both are under construction and the current finishes
    /// first, both are built and the current's next collect time is earlier, or the candidate is
    /// under construction while the current is built. Returns null when nothing matches.
    /// </summary>
    public ConcessionData GetBuildingFromObjective(ViewableItem objective)
    {
        ConcessionData matchingCD = null;
        ConcessionScript concessionScript = null;
        foreach (ConcessionData cd in MainControlScript.Instance.concessionDatas)
        {
            if (cd.data.ID != objective["Building"])
                continue;

            ConcessionScript script = cd.sceneObject.GetComponent<ConcessionScript>();

            // A ready-to-collect candidate bypasses these checks, and ties on time fall through to
            // replacement.
            if (matchingCD != null && !script.readyToCollect)
            {
                // Example: A under construction, then built B with next collect at 10, then built
                // C at 5; B replaces A because no rule skips it, and C replaces B for its earlier
                // collect time.
                if (matchingCD.underConstruction && cd.underConstruction && matchingCD.constructionFinishTime.time < cd.constructionFinishTime.time)
                    continue;
                else if (!matchingCD.underConstruction && !cd.underConstruction && concessionScript.nextCollectTime != null && script.nextCollectTime != null && concessionScript.nextCollectTime.time < script.nextCollectTime.time)
                    continue;
                else if (cd.underConstruction && !matchingCD.underConstruction) //under construction has the highest priority
                    continue;
            }
            
            matchingCD = cd;
            // concessionScript stays paired with matchingCD, because the next candidate's
            // collect-time check reads it.
            concessionScript = script;
            //if there is a collectible one, then we have already found our building
            if (script.readyToCollect)
                break;
        }
        return matchingCD;
    }

    private void OnClickedDoObjective(ObmeliaBtn btn)
    {
        // Started on GameUtil.surrogateMono, so the coroutine's lifetime follows that object
        // rather than this menu, which CloseButton shuts partway through.
        GameUtil.surrogateMono.StartCoroutine(OnClickedDoObjectiveCR(btn));
    }//  OnClickedDoObjective end

    private IEnumerator CloseButtonAndWaitForQuestCompleteMenuToClose()
    {
        // Most objective actions call this before panning the camera or opening another menu; it
        // yields every frame until this menu is closed and QuestCompletedMenu is neither running,
        // queued nor open.
        this.CloseButton();

        //if the QuestCompleteMenu is going to be opened as a result of completing this quest then we need to wait for it to close then do the objective
        while (this.isOpen || QuestCompletedMenu.Ref.running_TryOpenMenuCR || QuestCompletedMenu.completedQuestsQueue.Count > 0 || QuestCompletedMenu.Ref.isOpen)
        {
            yield return 0;
        }
    }

    private IEnumerator OnClickedDoObjectiveCR(ObmeliaBtn btn)
    {
        ViewableItem objective = btn.data2 as ViewableItem;
        // Captured before any CloseButton call, which sets questDisplayed to null; the Complete
        // Task branch later reads quest.data.
        Quest quest = this.questDisplayed;

        // Edit mode is cancelled first, then any remaining non-Normal state is forced to Normal,
        // so every action starts from the normal park state.
        if (ParkSceneScript.m.parkState != ParkSceneScript.ParkSceneStates.Normal)
        {
            if (ParkSceneScript.m.parkState == ParkSceneScript.ParkSceneStates.Edit)
                ParkSceneScript.m.CancelEditButton();
            if (ParkSceneScript.m.parkState != ParkSceneScript.ParkSceneStates.Normal)
                ParkSceneScript.m.SetState(ParkSceneScript.ParkSceneStates.Normal);
        }

        // Cases that find nothing to act on open no other menu, and in most of them this menu was
        // never closed.
        switch (objective["Objective"])
        {
            case "Build Building":
                if (!string.IsNullOrEmpty(objective["Building"]))
                {
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                    // Only an under-construction building goes to BUgMenu; otherwise the store
                    // opens on the building ID.
                    ConcessionData matchingCD = MainControlScript.Instance.concessionDatas.FirstOrDefault(delegate(ConcessionData entry)
                    {
                        return entry.data.ID == objective["Building"] && entry.underConstruction == true;
                    });
                    if (matchingCD != null)
                    {
                        MainControlScript.Instance.camLookHere(matchingCD.sceneObject.transform.position);
                        // The next menu opens only after the camera lerp finishes.
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
                        MainControlScript.parkSceneController.BUgMenu.OpenMenu(matchingCD);
                    }
                    else
                    {
                        MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
                    }
                }
                break;
            case "Build Decoration":
                if (!string.IsNullOrEmpty(objective["Decoration"]))
                {
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());
                    ParkSceneScript.m.StoreMenu.OpenMenu(objective["Decoration"]);
                }
                break;
            case "Complete Task":
                if (!string.IsNullOrEmpty(objective["Task"]) || !string.IsNullOrEmpty(objective["Character"]))
                {
                    // Same character lookup as in ViewQuest.
                    ddCharacter chara = null;
                    if (!string.IsNullOrEmpty(objective["Character"]))
                    {
                        chara = MainControlScript.parkSceneController.ddCharacters.Where(delegate (ddCharacter entry)
                        {
                            return entry.data.ID == objective["Character"];
                        }).FirstOrDefault();
                    }
                    else if (!string.IsNullOrEmpty(objective["Task"]))
                    {
                        chara = MainControlScript.parkSceneController.ddCharacters
                            .Select(entry => new { entry, tasks = TasksMenuScript.GetTasks(entry.data.ID) })
                            .Where(a => a.tasks != null && a.tasks.Exists(taskEntry => taskEntry.ID == objective["Task"]))
                            .Select(a => a.entry)
                            .FirstOrDefault();
                    }

                    if (chara)
                    {
                        yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                        // The task is read after the wait, reflecting any change made while the
                        // quest popup was open.
                        TaskData taskData = chara.GetCurrentTask();

                        // The camera pans only when the character's model is active.
                        if (chara.modelActive)
                        {
                            MainControlScript.Instance.camLookHere(chara.gameObject.transform.position);
                            yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
                        }
                        
                        // An existing task opens TaskInProgressMenu only when in progress; without
                        // a task, a character with zero copies in inventory goes to CharUnlockMenu
                        // and any other to TaskMenu with the objective's Task.
                        if (taskData != null)
                        {
                            if (taskData.inProgress)
                            {
                                TaskInProgressMenu.Ref.OpenMenu(chara);
                            }
                        }
                        else
                        {
                            if (Inventory.GetItemQuantity(chara.data.ID) <= 0)
                            {
                                MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu(chara);
                            }
                            else
                            {
                                MainControlScript.parkSceneController.TaskMenu.OpenMenu(chara, "Quest", quest.data["Display Name"], objective["Task"]);
                            }
                        }
                    }
                    else
                    {
                        // Open store to buy npc
                        List<ViewableItem> tempTasks = GenericEditor.GetGroup("Group_TempTasks_" + objective.ID);
                        ViewableItem firstTempTask = null;
                        if (tempTasks != null)
                        {
                            firstTempTask = tempTasks.FirstOrDefault();
                        }
                        ViewableItem npcItemToBuy = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault(delegate (ViewableItem a)
                        {
                            if (string.IsNullOrEmpty(a["Character"]))
                                return false;

                            //if there is a temp task its likely the character associated (dirty hack)
                            if (firstTempTask != null && firstTempTask["Character"] == a["Character"])
                                return true;
                            //if there is a character ID associated then this npc should be obtain able from the store
                            if (!string.IsNullOrEmpty(objective["Character"]))
                            {
                                if (objective["Character"] == a["Character"])
                                    return true;
                            }
                            //else if there is a task, try to find the character associated with that task
                            else if (!string.IsNullOrEmpty(objective["Task"]))
                            {
                                List<ViewableItem> tasksGroup = GenericEditor.GetGroup("Group_Tasks_" + a["Character"]);
                                if (tasksGroup != null)
                                {
                                    bool successfulTasksFound = tasksGroup.Any(b => b["Pointer"] == objective["Task"]);
                                    if (successfulTasksFound)
                                        return true;
                                }
                            }
                            return false;
                        });
                        // When no store entry matches, nothing opens and this menu stays open.
                        if (npcItemToBuy)
                        {
                            yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                            // If that character's building is already under construction it opens
                            // in BUgMenu; otherwise the store opens on it.
                            ConcessionData npcCD = MainControlScript.Instance.concessionDatas.FirstOrDefault(delegate (ConcessionData entry)
                            {
                                return entry.data.ID == npcItemToBuy.ID && entry.underConstruction == true;
                            });

                            if (npcCD != null)
                            {
                                MainControlScript.Instance.camLookHere(npcCD.sceneObject.transform.position);
                                yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
                                MainControlScript.parkSceneController.BUgMenu.OpenMenu(npcCD);
                            }
                            else
                            {
                                ParkSceneScript.m.StoreMenu.OpenMenu(npcItemToBuy.ID);
                            }
                        }
                    }
                }
                break;
            case "Collect Item":
                // This menu is not closed here; ItemLocateMenu opens over it, and questDisplayed
                // is still set.
                if (!string.IsNullOrEmpty(objective["Item"]))
                {
                    ViewableItem objectiveItem = GenericEditor.GetItem(objective["Item"]);
                    this.closeOnGetEscapeKeyUp = false;
                    ItemLocateMenu.Ref.metricData_Buy_Item = questDisplayed.data["Display Name"];
                    ItemLocateMenu.Ref.OpenMenu(objectiveItem, "Quest", quest.data["Display Name"],
                    () =>
                    {
                        this.InvokeGPC(0, () =>
                        {
                            closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                        });
                    }, () => { this.CloseButton(); return null; });
                }
                break;
            case "Collect From Building":
                if (!string.IsNullOrEmpty(objective["Building"]))
                {
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                    // Same GetBuildingFromObjective choice as the "In Progress" label in
                    // ViewQuest.
                    ConcessionData matchingCD = GetBuildingFromObjective(objective);

                    if (matchingCD != null)
                    {
                        MainControlScript.Instance.camLookHere(matchingCD.sceneObject.transform.position);
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

                        ConcessionScript script = matchingCD.sceneObject.GetComponent<ConcessionScript>();
                        // Under construction goes to BUgMenu, built but not ready goes to
                        // ConcessionMenu, and ready to collect only gets the camera pan.
                        if (matchingCD.underConstruction)
                        {
                            MainControlScript.parkSceneController.BUgMenu.OpenMenu(matchingCD);
                        }
                        else if (!script.readyToCollect)
                        {
                            MainControlScript.parkSceneController.ConcessionMenu.OpenMenu(matchingCD);
                        }
                    }
                    else
                    {
                        MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
                    }
                }
                break;
            case "Bag Mini Game Animal":
                if (!string.IsNullOrEmpty(objective["Building"]))
                {
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                    // Takes the first concession with this ID, whatever its construction state.
                    ConcessionData matchingCD = MainControlScript.Instance.concessionDatas.FirstOrDefault(delegate (ConcessionData entry)
                    {
                        return entry.data.ID == objective["Building"];
                    });
                    if (matchingCD != null)
                    {
                        MainControlScript.Instance.camLookHere(matchingCD.sceneObject.transform.position);
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

                        ConcessionScript script = matchingCD.sceneObject.GetComponent<ConcessionScript>();
                        if (matchingCD.underConstruction)
                        {
                            MainControlScript.parkSceneController.BUgMenu.OpenMenu(matchingCD);
                        }
                        else if (!script.waitingForConstructionFinishConfirm)
                        {
                            List<ViewableItem> gamesAvailable = GenericEditor.GetGroup("Group_MiniGames");
                            ViewableItem game = gamesAvailable.Where((entry) => entry["Mini Game Type"] == matchingCD.data["Building Type"]).FirstOrDefault();

                            LoadMiniGameMenu.Ref.OpenMenu(game);
                        }
                    }
                    else
                    {
                        MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
                    }
                }
                break;
            case "Use Duck Call":
                {
                    // This menu closes only when a Duck Hunting building exists; otherwise the
                    // store opens on the first building entry of that type while the menu stays
                    // open.
                    ConcessionData matchingCD = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data["Building Type"] == "Duck Hunting");
                    if (matchingCD != null)
                    {
                        yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                        MainControlScript.Instance.camLookHere(matchingCD.sceneObject.transform.position);
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

                        ConcessionScript script = matchingCD.sceneObject.GetComponent<ConcessionScript>();
                        if (matchingCD.underConstruction)
                        {
                            MainControlScript.parkSceneController.BUgMenu.OpenMenu(matchingCD);
                        }
                        else if (!script.waitingForConstructionFinishConfirm)
                        {
                            List<ViewableItem> gamesAvailable = GenericEditor.GetGroup("Group_MiniGames");
                            ViewableItem game = gamesAvailable.Where((entry) => entry["Mini Game Type"] == matchingCD.data["Building Type"]).FirstOrDefault();

                            LoadMiniGameMenu.Ref.OpenMenu(game);
                        }
                    }
                    else
                    {
                        ViewableItem building = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault((entry) => entry["Building Type"] == "Duck Hunting");
                        ParkSceneScript.m.StoreMenu.OpenMenu(building.ID);
                    }
                }
                break;
            case "Consume Recipe":
                {
                    // Unlike Use Duck Call, this closes the menu before looking for a Kitchen.
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                    ConcessionData matchingCD = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data["Building Type"] == "Kitchen");
                    if (matchingCD != null)
                    {
                        MainControlScript.Instance.camLookHere(matchingCD.sceneObject.transform.position);
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

                        ConcessionScript script = matchingCD.sceneObject.GetComponent<ConcessionScript>();
                        if (matchingCD.underConstruction)
                        {
                            MainControlScript.parkSceneController.BUgMenu.OpenMenu(matchingCD);
                        }
                        else if (!script.waitingForConstructionFinishConfirm)
                        {
                            // The crafting menu receives the kitchen's properties and the
                            // objective's Recipe.
                            CraftingMenu.Ref.OpenMenu(matchingCD.data.Properties, objective["Recipe"]);
                        }
                    }
                    else
                    {
                        ViewableItem building = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault((entry) => entry["Building Type"] == "Kitchen");
                        ParkSceneScript.m.StoreMenu.OpenMenu(building.ID);
                    }
                }
                break;
            case "Unlock Character":
                // A character already in the park gets the camera pan and, when not owned, the
                // unlock menu.
                ddCharacter chara2 = MainControlScript.parkSceneController.ddCharacters.FirstOrDefault(delegate (ddCharacter entry)
                {
                    return entry.data.ID == objective["Character"];
                });
                if (chara2 != null)
                {
                    yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                    MainControlScript.Instance.camLookHere(chara2.gameObject.transform.position);
                    yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
                    if (Inventory.GetItemQuantity(chara2.data.ID) <= 0)
                    {
                        MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu(chara2);
                    }
                }
                else
                {
                    // Otherwise the store opens on the building entry with the same Character;
                    // with no match, this menu stays open.
                    List<ViewableItem> gamesAvailable = GenericEditor.GetGroup("Group_Buildings");
                    ViewableItem npcItemToBuy = gamesAvailable.FirstOrDefault(delegate (ViewableItem entry)
                    {
                        return entry["Character"] == objective["Character"];
                    });
                    if (npcItemToBuy != null)
                    {
                        yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());
                        ParkSceneScript.m.StoreMenu.OpenMenu(npcItemToBuy.ID);
                    }
                }
                break;
            case "Clear Land Expansion":
                {
                    // A found expansion gets the camera pan and is selected; otherwise nothing
                    // happens and this menu stays open.
                    ExpansionScript expan = ExpansionScript.GetExpansion(objective["Land Expansion"]);
                    if (expan != null)
                    {
                        yield return GameUtil.surrogateMono.StartCoroutine(this.CloseButtonAndWaitForQuestCompleteMenuToClose());

                        MainControlScript.Instance.camLookHere(expan.gameObject.transform.position);
                        yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
                        expan.SelectExpansion();
                    }
                }
                break;
            default:
                break;
        }
    }

    private void OnClickedSubmitItemForObjective(ObmeliaBtn btn)
    {
        Quest quest = btn.data as Quest;
        ViewableItem objective = btn.data2 as ViewableItem;

        string itemID = objective["Item"];
        // Rechecked because inventory may change after the view was built, and only the required
        // amount is deducted: holding 8 with 5 needed removes 5, leaves 3 and advances the
        // objective by 5.
        int itemQuantity = Inventory.GetItemQuantity(itemID);
        int shouldBeQuantity = Mathf.Max(1, objective["Amount"].Int());
        if (itemQuantity >= shouldBeQuantity)
        {
            Inventory.IncrementItemQuantity(itemID, -shouldBeQuantity);
            // Inventory is deducted before the objective is advanced, and a false result only logs
            // a warning.
            bool success = quest.TryIncrementObjective(objective, shouldBeQuantity);
            if (!success)
            {
                Debug.LogWarning("Possible error for OnClickedSubmitItemForObjective quest = " + quest.name);
            }
            // Quests are refreshed only after a submission; the icon refresh below runs in either
            // case.
            QuestManager.RefreshQuests(true);
        }
        this.RefreshQuestIconItems();
    }

    #region Ads
    private void ShowQuestButtonAds()
    {
        RGPluginsLogs.Log("Show Ads On QuestButton !!");
        // Called each time SetQuestsVisible opens the scroll; the result arrives in
        // onExtAdSuccessEvent.
        AdsManager.ShowInterstitialsAd(AdsManager.QUEST_BUTTON_PLACEMENT, onExtAdSuccessEvent);
    }

    private void onExtAdSuccessEvent(RGAdMediationResult result)
    {
        // Both branches only log the placement, SDK and ad type, and the success branch adds the
        // reward currency and amount.
        if (result.IsSuccess)
        {
            string successLog = "RGAdMediationPlugin : Success : Placement : " + result.Placement + " SDK : " + result.SDKEnum + " AdType : " + result.SDKAdType + " CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;
            RGPluginsLogs.Log(successLog);
        }
        else
        {
            string failureLog = "RGAdMediationPlugin : Failure : Placement : " + result.Placement + " SDK : " + result.SDKEnum + " AdType : " + result.SDKAdType;
            RGPluginsLogs.Log(failureLog);
        }
    }
    #endregion
}
