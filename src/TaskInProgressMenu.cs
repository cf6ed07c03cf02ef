/*
 * Shows a popup for a character's running task: its name, a countdown bar, a description, the
 * currency and XP rewards, an optional item drop chance, and two buttons that hand off to the
 * shared speed-up menu. Start must run first, because it sets the static Ref and subscribes to the
 * park scene's task-finished event, which closes the popup when the shown task ends. While the
 * speed-up menu is open, both buttons stop Escape from closing this popup and restore that on the
 * speed-up menu's close callback. If the task is past its finish time by then, they also close
 * this popup.
 */
using UnityEngine;
using GPConstants;

public class TaskInProgressMenu : MenuScript
{
    #region Constants

    #endregion Constants

    #region Vars

    /// <summary>
    /// Set in Start, so the instance that started last is the one held here.
    /// </summary>
    public static TaskInProgressMenu Ref;

    /// <summary>
    /// Set by OpenMenu and compared by reference in OnTaskFinished.
    /// </summary>
    TaskData currentTask;

    #endregion Vars

    #region Methods

    protected override void Start()
    {
        base.Start();
        Ref = this;
        // Lets OnTaskFinished close the popup once the task it shows is done.
        MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
    }

    public void OpenMenu(ddCharacter ddChar)
    {
        currentTask = ddChar.GetCurrentTask();
        // A character with no task, or with a task not marked in progress, only gets a logged
        // error, and the menu stays closed.
        if (currentTask == null || !currentTask.inProgress)
        {
            Debug.LogError($"cannot show task in progress for {ddChar.name}, in progress = {(currentTask != null ? currentTask.inProgress.ToString() : "null")}, data: {(currentTask != null ? currentTask.data.ToString() : "null")}");
            return;
        }
        OpenMenu();

        transform.FindRecursive("Character Name").SetText(ddChar.data["Display Name"]);
        var timerBar = transform.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
        // The bar's span is finish time minus start time, so a task from 10:00 to 10:30 gets a
        // 30-minute bar ending at finishTime.
        timerBar.SetupTimer(currentTask.finishTime, currentTask.finishTime - currentTask.timeStarted);

        transform.FindRecursive("Desc").SetText(currentTask.data["Display Name"]);

        var gpcBtn = transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>();
        gpcBtn.OnClickCallback = (bttn) =>
        {
            // Keeps Escape from closing this popup while the speed-up menu is shown on top of it.
            closeOnGetEscapeKeyUp = false;

            TimerSpeedUpMenu.Ref.OpenMenu(currentTask.finishTime, (min) =>
            {
                // success
                TasksMenuScript.LogMetricTimerSpeedUp(currentTask, false);
                currentTask.hasSpedUp = true;
            }, () =>
            {
                // Restoring the default Escape behaviour goes through InvokeGPC with a zero delay
                // rather than happening at once.
                this.InvokeGPC(0, () =>
                {
                    closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                });
                // If the speed-up left the task past its finish time, the popup closes and the
                // camera turns to the character 0.1 seconds later.
                if (InternetChecker.dateTimeNow > currentTask.finishTime)
                {
                    CloseButton();
                    this.InvokeGPC(0.1f, () =>
                    {
                        MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true);
                    });
                }
            });
        };

        gpcBtn = transform.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn>();
        // The Complete Now button is priced in hard currency from the finish time before it is
        // ever clicked.
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton(gpcBtn.transform, currentTask.finishTime, MainControlScript.CurrencyTypes.HardCurrency);
        gpcBtn.OnClickCallback = (bttn) =>
        {
            closeOnGetEscapeKeyUp = false;

            TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(currentTask.finishTime, (min) =>
            {
                // success
                TasksMenuScript.LogMetricTimerSpeedUp(currentTask, true);
            }, () =>
            {
                this.InvokeGPC(0, () =>
                {
                    closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                });
                if (InternetChecker.dateTimeNow > currentTask.finishTime)
                {
                    CloseButton();
                    this.InvokeGPC(0.1f, () =>
                    {
                        MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true);
                    });
                }
            }, MainControlScript.CurrencyTypes.HardCurrency);
        };

        var rewardTransform = transform.FindRecursive("CurrencyReward");
        // The event currency reward replaces soft currency only when the task names an event
        // currency and EventManager reports it active.
        if (string.IsNullOrEmpty(currentTask.data["Event Currency"]) || !EventManager.m.IsCurrencyActive(currentTask.data["Event Currency"]))
        {
            rewardTransform.FindRecursive("Amount").SetText(currentTask.data["Soft Currency Reward"]);
            rewardTransform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(MainControlScript.CurrencyTypes.SoftCurrency, true), true);
        }
        else
        {
            rewardTransform.FindRecursive("Amount").SetText(currentTask.data["Event Currency Reward"]);
            rewardTransform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(currentTask.data["Event Currency"], true), true);
        }

        rewardTransform = transform.FindRecursive("XP_Reward");
        // The XP row is hidden when the value is empty or not positive, for example "0".
        if (!string.IsNullOrEmpty(currentTask.data["XP Reward"]) && currentTask.data["XP Reward"].Int() > 0)
        {
            rewardTransform.SetActive(true);
            rewardTransform.FindRecursive("Amount").SetText(currentTask.data["XP Reward"]);
        }
        else
        {
            rewardTransform.SetActive(false);
        }

        var chances = transform.FindRecursive("DropChances");
        // The drop group is looked up by the task's ID, and when there is no group the drop-chance
        // block is hidden.
        var itemGroup = GenericEditor.GetGroup("Group_Rewards_" + currentTask.data.ID);
        if (itemGroup != null)
        {
            chances.SetActive(true);

            // we'll just show the first item if more than one has a drop chance
            var dropstrings = Rewards.GetAllPossibleRewardsData(itemGroup);
            // Only the first entry in the list is shown.
            var mostLikelyDrop = dropstrings[0];
            // If the icon cannot be set, the whole drop-chance block is hidden.
            if (!chances.FindRecursive("Chance Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(mostLikelyDrop), true))
            {
                chances.SetActive(false);
            }
            else
            {
                var chancePer = mostLikelyDrop["DropChance"];

                // DropChance is shown as stored with a percent sign added, so "25" becomes "25%".
                chances.FindRecursive("ChancePer").SetText(chancePer + "%");
                chances.FindRecursive("RarityCircle").SetRarityIcon(mostLikelyDrop);
            }             
        }
        else
        {
            chances.SetActive(false);
        }
    }

    public override void CloseButton()
    {
        base.CloseButton();
    }

    void OnTaskFinished(TaskData task)
    {
        // Finish events for other tasks, or events that arrive while the popup is closed, are
        // ignored.
        if (isOpen && task == currentTask)
        {
            CloseButton();
        }
    }
    #endregion Methods
}
