using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;
using System.Linq;
using System.Text;

/// <summary>
/// Meant to exist once: Awake destroys any later copy, and the static members (Save, SaveNow,
/// LoadDefaults, gameInput), and even Load, act on Instance rather than on this.
/// </summary>
public class MainControlScript : MonoBehaviour
{
    /// <summary>
    /// EventCurrency and RealMoney have no field here. GetCurrency returns 0 and SetCurrency
    /// returns false for both, and the CurrencyTypes AdjustCurrency logs an error for
    /// EventCurrency. Event amounts are handled by the string-ID overloads instead.
    /// </summary>
    public enum CurrencyTypes { XP, SoftCurrency, EventCurrency, HardCurrency, RealMoney }
    /// <summary>
    /// NoControl makes LateUpdate skip wheel zoom, one-finger pan and pinch, and makes CheckCamPos
    /// do nothing; ClickControllerScript routing still runs in either state.
    /// </summary>
    public enum CamState { Normal, NoControl }
    /// <summary>
    /// Raised by AdjustLevel only when adjust is non-zero, once per call. AdjustXP's loop calls
    /// AdjustLevel(1) once per gained level, so a multi-level gain raises it several times.
    /// </summary>
    public static System.Action OnPlayerLevelUp;
    /// <summary>
    /// Raised at the end of Start after LoadGameData, so handlers can read loaded balances; findCam
    /// has not yet run when it fires.
    /// </summary>
    public static System.Action OnInitialized;
    /// <summary>
    /// Raised by the CurrencyTypes AdjustCurrency for every type, with values read through the
    /// checked getters before and after the change. A refused change reports equal old and new
    /// values, and EventCurrency or RealMoney report 0 and 0.
    /// </summary>
    public static System.Action<CurrencyTypes, int, int, bool> OnCurrencyAdjusted;
    /// <summary>
    /// Raised only by the string AdjustCurrency, after the amount has actually changed, with the
    /// ID, the old amount, the new amount and the selling flag. Refused calls and calls with an
    /// unknown ID stay silent.
    /// </summary>
    public static System.Action<string, int, int, bool> OnEventCurrencyAdjusted;
    
    /// <summary>
    /// Upper limit of the height clamp in checkCameraBounds, whose lower limit is the literal 20;
    /// keep it above 20 or the clamp range is inverted.
    /// </summary>
    public float maxCamRange = 80f;
    /// <summary>
    /// Margin taken off the minimum X limit by ZoomCam and ZoomFollow; following pos.x = 100 gives
    /// TweakCamMinX = 80.
    /// </summary>
    private float riverAllowance = 20f;
    public GameObject LandExpansionCamera;
    /// <summary>
    /// Persisted as bool text under the key Badadaboo by SaveNow and parsed back by Load;
    /// LoadDefaults resets it to false.
    /// </summary>
    public bool NewJob = false;
    /// <summary>
    /// Never cleared in this class once set. It is set by any checked getter that finds a mismatch,
    /// and by LoadGameData when a loaded field differs from its saved text. Update then quits and
    /// tears down, and SaveNow returns without writing.
    /// </summary>
    private bool crashAbortApplication = false;
    /// <summary>
    /// Makes the quit and delayed destroy in Update happen once, although Update keeps returning
    /// early on every later frame.
    /// </summary>
    private bool quittingApp = false;
    /// <summary>
    /// MAAH copy that PlayerLevel compares against _PlayerLevel. It is first assigned in
    /// LoadGameData and rebuilt from the field's text after every legitimate change, so the checked
    /// getters depend on Start having run.
    /// </summary>
    MAAH anitHackLevel;
    MAAH anitHackXp;
    /// <summary>
    /// Stored with an offset of 213 that PlayerLevel subtracts: LoadDefaults writes 214, which
    /// reads as level 1. The initial 1 is replaced by Load or LoadDefaults before the copy is
    /// built.
    /// </summary>
    private int _PlayerLevel = 1;
    /// <summary>
    /// Stored with an offset of 159: the raw value 159 reads as 0 XP, which is also what AdjustXP
    /// writes at the top level.
    /// </summary>
    private int _PlayerXP;
    MAAH anitHackSoftCurrency;
    /// <summary>
    /// Stored with an offset of 753: a starting balance of 500 from Group_General is kept as 1253,
    /// and PlayerSoftCurrency reads it back as 500.
    /// </summary>
    private int _PlayerSoftCurrency;
    MAAH anitHackHardCurrency;
    /// <summary>
    /// Stored with an offset of 951; a raw 1051 reads through PlayerHardCurrency as 100.
    /// </summary>
    private int _PlayerHardCurrency;
    /// <summary>
    /// Raw running total read through PlayerTotalSoftCurrency with an offset of 871, so the initial
    /// 871 reads as 0. Only Load and SaveNow touch it here, and no MAAH copy backs it.
    /// </summary>
    private int _PlayerTotalSoftCurrency = 871;
    /// <summary>
    /// Same pattern for the hard total, with an offset of 872, persisted under NapkinStaples.
    /// </summary>
    private int _PlayerTotalHardCurrency = 872;
    /// <summary>
    /// Rebuilt from Group_EventCurrencies on every SetupGameData. Lookups use FirstOrDefault on ID,
    /// so with duplicate IDs only the first entry is ever read or changed. Each amount is saved
    /// under its own ID as the key.
    /// </summary>
    public List<CurrencyDesc> EventCurrencies = new List<CurrencyDesc>();
    /// <summary>
    /// Read from the MainBuildingLevel key in Load.
    /// </summary>
    public int MainBuildingLevel = 1;

    /// <summary>
    /// SoundFXOn, MusicOn and PlayerHasPurchased are saved as bool text; PlayerHasPurchased uses
    /// the key HatesPizza.
    /// </summary>
    public bool SoundFXOn = true;
    public bool MusicOn = true;
    public bool PlayerHasPurchased = false;
    
    public bool DoNPCzoom;
    public GameObject LevelUpEffect;

    /// <summary>
    /// Each saved list is replaced wholesale by Load when its key exists. SaveNow serializes
    /// non-empty lists and deletes the key of an empty one. OnGotValidTime shifts the timers held
    /// in concessions, tasks, crafts and quests.
    /// </summary>
    public List<Decoration> decorations = new List<Decoration>();
    public List<ConcessionData> concessionDatas = new List<ConcessionData>();
    public List<TaskData> taskDatas = new List<TaskData>();
    public List<CraftItem> craftItems = new List<CraftItem>();
    public List<CollectionBonus> collectionBonuses = new List<CollectionBonus>();
    public List<Quest> quests = new List<Quest>();
    public List<DecorationDebug> decorationsDebug;

    /// <summary>
    /// Created on first use by the gameInput property; Update polls it and LateUpdate reads touches
    /// 0 and 1 from it.
    /// </summary>
    public GameInputClass GameInput;


    /// <summary>
    /// Checked read. When the field differs from the copy's value, or the copy reports invalid, it
    /// sets crashAbortApplication, logs only if CheatsUI.m exists, and overwrites the field with
    /// the copy's value. Reading can therefore change state, and the result comes from the repaired
    /// field.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            if (_PlayerLevel != anitHackLevel.value.Int() || anitHackLevel.IsValid() == false)
            {
                crashAbortApplication = true;
                if (CheatsUI.m)
                {
                    Debug.LogError(string.Format("crashAbortApplication _PlayerLevel valid {0}", anitHackLevel.IsValid()));
                }

                // Worked: a field of 300 with a copy of 214 flags the abort and returns 214 - 213
                // = 1.
                _PlayerLevel = anitHackLevel.value.Int();
            }

            return _PlayerLevel - 213;
        }
    }

    /// <summary>
    /// Same checked read as PlayerLevel, against anitHackXp; a raw 259 reads as 100 XP.
    /// </summary>
    public int PlayerXP
    {
        get
        {
            if (_PlayerXP != anitHackXp.value.Int() || anitHackXp.IsValid() == false)
            {
                crashAbortApplication = true;
                if (CheatsUI.m)
                {
                    Debug.LogError(string.Format("crashAbortApplication _PlayerXP valid {0}", anitHackXp.IsValid()));
                }

                _PlayerXP = anitHackXp.value.Int();
            }

            return _PlayerXP - 159;
        }
    }

    /// <summary>
    /// Plain read with no copy and no check; a raw 1371 would read as 500.
    /// </summary>
    public int PlayerTotalSoftCurrency
    {
        get { return _PlayerTotalSoftCurrency - 871; }
    }

    /// <summary>
    /// Checked read against anitHackSoftCurrency with an offset of 753; the mismatch path is the
    /// same as PlayerLevel's.
    /// </summary>
    public int PlayerSoftCurrency
    {
        get
        {
            if (_PlayerSoftCurrency != anitHackSoftCurrency.value.Int() || anitHackSoftCurrency.IsValid() == false)
            {
                crashAbortApplication = true;
                if (CheatsUI.m)
                {
                    Debug.LogError(string.Format("crashAbortApplication Soft Currency valid {0}", anitHackSoftCurrency.IsValid()));
                }

                _PlayerSoftCurrency = anitHackSoftCurrency.value.Int();
            }

            return _PlayerSoftCurrency - 753;
        }
    }

    /// <summary>
    /// Plain read of the hard total with an offset of 872.
    /// </summary>
    public int PlayerTotalHardCurrency
    {
        get { return _PlayerTotalHardCurrency - 872; }
    }

    /// <summary>
    /// Checked read against anitHackHardCurrency with an offset of 951.
    /// </summary>
    public int PlayerHardCurrency
    {
        get
        {
            if (_PlayerHardCurrency != anitHackHardCurrency.value.Int() || anitHackHardCurrency.IsValid() == false)
            {
                crashAbortApplication = true;
                if (CheatsUI.m)
                {
                    Debug.LogError(string.Format("crashAbortApplication HardCurrency valid {0}", anitHackHardCurrency.IsValid()));
                }

                _PlayerHardCurrency = anitHackHardCurrency.value.Int();
            }

            return _PlayerHardCurrency - 951;
        }
    }

    /// <summary>
    /// Returns the ExpTable list itself, so changes made by callers reach AdjustXP. Entry 0 is 0,
    /// entry n is the XP required while at level n, and the top reachable level is Count - 1.
    /// </summary>
    public List<int> ExperienceTable
    {
        get { return ExpTable; }
    }

    /// <summary>
    /// Lazy lookup cached in RefPtr. Unity's overloaded == makes a destroyed RefPtr count as null,
    /// so the scene is searched again. With no MainControlScript present, FindObjectOfType yields
    /// null, which SaveNow and gameInput test for.
    /// </summary>
    public static MainControlScript Instance
    {
        get
        {
            if (RefPtr == null)
            {
                RefPtr = FindObjectOfType(typeof(MainControlScript)) as MainControlScript;
            }

            return RefPtr;
        }
    }

    /// <summary>
    /// Creates the GameInputClass on the instance the first time it is needed, and returns null
    /// only when Instance is null.
    /// </summary>
    public static GameInputClass gameInput
    {
        get
        {
            if (Instance != null)
            {
                if (Instance.GameInput == null)
                {
                    Instance.GameInput = new GameInputClass();
                }

                return Instance.GameInput;
            }

            return null;
        }
    }

    /// <summary>
    /// False from Awake until Start has finished LoadGameData; OnApplicationPause ignores pause
    /// events until it is true.
    /// </summary>
    public bool initialized { get; private set; }

    /// <summary>
    /// A later copy destroys its GameObject at once and stops here, leaving RefPtr on the first.
    /// Otherwise the Instance call fills RefPtr from the scene and the object is kept across scene
    /// loads. Design data is then loaded before any save data, since Start's Load needs
    /// EventCurrencies and Group_General.
    /// </summary>
    void Awake()
    {
        if (RefPtr && RefPtr != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else if (Instance != null)
        {
            DontDestroyOnLoad(gameObject);
        }

        initialized = false;
        Debug.Log(this.GetType().Name + " Awake()");
        SetupGameData("Game_Data");
        camState = CamState.Normal;

        // The time-correction listener is attached only when launching without a required
        // connection. OnGotValidTime then shifts every timer by the gap between the old clock and
        // the real one.
        if (requireInternetOnAppLaunch == false)
        {
            InternetChecker.OnGotValidTime += OnGotValidTime;
        }

        Plugins.m.checkPendingAchievements();
    }

    /// <summary>
    /// Read in Awake and in HasValidTimeHasChanged. It must be set before Awake for the
    /// OnGotValidTime subscription to follow it, since Awake checks it only once.
    /// </summary>
    [NonSerialized]
    public static bool requireInternetOnAppLaunch = true;

    /// <summary>
    /// Loads fileName first (rawFile applies only to this attempt) and falls back to Game_Data.
    /// When both fail it logs, calls Application.Quit and returns, so tool data and the event
    /// currency list are not built. Otherwise it prepares layout and tool data, cancels pending
    /// notifications and rebuilds EventCurrencies.
    /// </summary>
    public void SetupGameData(string fileName, bool rawFile = false)
    {
        Debug.Log("[MainControlScript.SetupGameData] " + fileName);
        if (GenericEditor.LoadGameData(fileName, rawFile) == false && GenericEditor.LoadGameData("Game_Data") == false)
        {
            Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!! [MainControlScript.SetupGameData] Game_Data could not be loaded! Cannot play the game!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            Application.Quit();
            return;
        }

        LayoutScript.LoadToolData();
        SetupToolData();

        Plugins.m.CancelNotifications();

        Debug.Log("[MainControlScript.SetupGameData] done");


        List<ViewableItem> EventCurrenciesGroup = GenericEditor.GetGroup("Group_EventCurrencies");
        // EventCurrencies is replaced, so any amounts already loaded are dropped; Load must run
        // after this to restore saved amounts. A null group leaves the list empty.
        EventCurrencies = new List<CurrencyDesc>();
        if (EventCurrenciesGroup != null)
        {
            foreach (var entry in EventCurrenciesGroup)
            {
                EventCurrencies.Add(new CurrencyDesc() { ID = entry.ID, data = entry });
            }
        }
    }

    /// <summary>
    /// Without a GeneralSettings item this logs, quits and returns before anything below. Otherwise
    /// it builds ExpTable, tags items from three rarity pools, and copies shared task values into
    /// each task.
    /// </summary>
    void SetupToolData()
    {
        ToolHelper.generalSettings = GenericEditor.GetItem("GeneralSettings");
        if (ToolHelper.generalSettings == null)
        {
            Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!! [MainControlScript.SetupToolData] GeneralSettings could not be loaded! Cannot play the game!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            Application.Quit();
            return;
        }

        Debug.Log("[MainControlScript.SetupToolData] GeneralSettings loaded ok");


        // Cleared first so a second SetupGameData call does not append again. The leading 0 makes
        // ExpTable[level] the requirement at that level: group values 100 and 250 give [0, 100,
        // 250], so level 1 needs 100 XP and level 2 is the top.
        ExpTable.Clear();
        List<ViewableItem> items = GenericEditor.GetGroup("Group_ExpTable");
        ExpTable.Add(0);
        foreach (ViewableItem item in items)
        {
            ExpTable.Add(item.GetPropInt("Experience Required for Next Level"));
        }

        items = GenericEditor.GetGroup("Group_General");
        {

            // Each pool group lists entries whose Pointer names an item, and that item gains a
            // Rarity property; the three pools give rare, uncommon and common in that order. Every
            // Pointer must resolve to an item.
            var rareString = Rarity.rare.ToString();
            var uncommonString = Rarity.uncommon.ToString();
            var commonString = Rarity.common.ToString();

            List<ViewableItem> itemsWithRarity = GenericEditor.GetGroup("Group_ItemSubsetEntries_3b2175a3-ba71-49df-a1a8-3be45f0c8897");
            foreach (var item in itemsWithRarity)
            {
                var itemFromRarityPool = GenericEditor.GetItem(item["Pointer"]);
                itemFromRarityPool.Properties.Add("Rarity", rareString);
            }

            itemsWithRarity = GenericEditor.GetGroup("Group_ItemSubsetEntries_050a4428-15b4-487d-a983-85e94f94cbad");
            foreach (var item in itemsWithRarity)
            {
                var itemFromRarityPool = GenericEditor.GetItem(item["Pointer"]);
                itemFromRarityPool.Properties.Add("Rarity", uncommonString);
            }

            itemsWithRarity = GenericEditor.GetGroup("Group_ItemSubsetEntries_84adf7e1-50dd-426b-8ced-92ac38f03a9f");
            foreach (var item in itemsWithRarity)
            {
                var itemFromRarityPool = GenericEditor.GetItem(item["Pointer"]);
                itemFromRarityPool.Properties.Add("Rarity", commonString);
            }
        }

        // For each task whose Common Task Data names an existing item, the six duration and reward
        // properties are overwritten from that shared item. Then every property of the task with a
        // null or empty _baseValue is removed, not only those six, so a blank shared value leaves
        // the task without that property.
        List<ViewableItem> TasksGroup = GenericEditor.GetGroup("Group_Tasks");

        foreach (var item in TasksGroup)
        {
            ViewableItem dataItem = GenericEditor.GetItem(item["Common Task Data"]);

            if (dataItem != null)
            {
                item.Properties["Minutes to Complete"] = dataItem["Minutes to Complete"];
                item.Properties["XP Reward"] = dataItem["XP Reward"];
                item.Properties["Soft Currency Reward"] = dataItem["Soft Currency Reward"];
                item.Properties["Hard Currency Reward"] = dataItem["Hard Currency Reward"];
                item.Properties["Event Currency"] = dataItem["Event Currency"];
                item.Properties["Event Currency Reward"] = dataItem["Event Currency Reward"];
                item.Properties.Items.RemoveAll(entry => (string.IsNullOrEmpty(entry._baseValue)));
            }
        }
    }

    void SetUpStuffAfterPause()
    {

    }

    // Use this for initialization
    void Start()
    {
        // Start runs after every Awake, so design data is ready here. The save is loaded and
        // checked before initialized is set and OnInitialized fires; findCam runs last, so
        // handlers do not yet see the start camera position.
        Debug.Log(this.GetType().Name+" Start()");
        LoadGameData();

        initialized = true;
        if (OnInitialized != null) OnInitialized();

        findCam();
    }

    /// <summary>
    /// Static so it can run before any MainControlScript exists. In that case, and only when launch
    /// doesn't require a connection, it stores a flag and the old time's ticks, then saves.
    /// LoadGameData later finds the flag and replays OnGotValidTime with those ticks.
    /// </summary>
    public static void HasValidTimeHasChanged(DateTime oldTime)
    {
        if (requireInternetOnAppLaunch == false && Instance == null)
        {
            Client.SetBool("NeedToConvertToNewTime", true);
            Client.SetString("OldInvalidTimeToUseDuringConversion", oldTime.Ticks.ToString());
            Client.Ref.Save();
        }
    }

    /// <summary>
    /// Schedules one local push per running timer, measured against InternetChecker.dateTimeNow:
    /// constructions, expansions, mini game cooldowns, crafts and reward boxes. In-memory timers
    /// come from the lists, and persisted ones from Client keys holding DateTime ticks as text.
    /// Text that is not a whole number makes long.Parse throw and ends the pass.
    /// </summary>
    public void checkForPushMessageTimers()
    {
        DateTime now = InternetChecker.dateTimeNow;

        float minTime = 10f;
        // Comparing against this 0 skips timers with zero or fewer seconds left in the expansion,
        // mini game, craft and reward box loops.
        float maxtime = 0f;

        TimeSpan secondsRemaining;

        // check concession datas
        foreach(ConcessionData concessionData in concessionDatas)
        {
            // The delay is remaining seconds plus 5, truncated by the int cast: 120.7 s left gives
            // 125.
            if (concessionData.underConstruction)
            {
                secondsRemaining = concessionData.constructionFinishTime.time - now;
                string pushText = "Building " + concessionData.data.Name + " is ready!";
                
                Plugins.m.ScheduleLocalPush(pushText, (int)(secondsRemaining.TotalSeconds + 5));
            }
        }

        // check expansion areas
        List<ViewableItem> expansionsData = GenericEditor.GetGroup("Group_ExpansionData");
        foreach (var item in expansionsData)
        {
            // Expansion_<ID>_FinishTime is the same key OnGotValidTime rewrites; it holds ticks as
            // text.
            var key = string.Format("Expansion_{0}_{1}", item.ID, "FinishTime");
            if (Client.HasKey(key))
            {
                DateTime constructionFinishTimeToCheck = new DateTime(long.Parse(Client.GetString(key)));
                secondsRemaining = constructionFinishTimeToCheck - now;
                if (secondsRemaining.TotalSeconds > maxtime)
                {
                    string pushText = "Expansion area has been cleared!";

                    Plugins.m.ScheduleLocalPush(pushText, (int)(secondsRemaining.TotalSeconds + 5));
                }
            }
        }

        // check Mini Games
        List<ViewableItem> miniGamesData = GenericEditor.GetGroup("Group_MiniGames");
        foreach (var item in miniGamesData)
        {
            // Mini games, crafts and reward boxes use a 2-second margin instead of 5.
            var key = string.Format("MiniGame_NextPlayTime_{0}", item.ID);
            if (Client.HasKey(key))
            {
                DateTime nextPlayTimeToYeck = new DateTime(long.Parse(Client.GetString(key)));
                secondsRemaining = nextPlayTimeToYeck - now;
                if (secondsRemaining.TotalSeconds > maxtime)
                {
                    string pushText = item["Display Name"] + " is ready to play!";

                    Plugins.m.ScheduleLocalPush(pushText, (int)(secondsRemaining.TotalSeconds + 2));
                }
            }
        }

        foreach (var craftItem in craftItems)
        {
            // Only crafts with onTimer set are considered.
            if (craftItem.onTimer == true)
            {
                secondsRemaining = craftItem.finishTime.time - now;
                if (secondsRemaining.TotalSeconds > maxtime)
                {
                    string pushText = "Crafted item: " + craftItem.data.Name + " is ready!";

                    Plugins.m.ScheduleLocalPush(pushText, (int)(secondsRemaining.TotalSeconds + 2));
                }
            }
        }

        // check rewards boxes
        List<ViewableItem> rewardBoxesData = GenericEditor.GetGroup("Group_RewardsBoxes");
        foreach (var item in rewardBoxesData)
        {
            var key = string.Format("RewardsBoxNextCanOpenTime_{0}", item.ID);
            if (Client.HasKey(key))
            {
                DateTime cooldownTimeToCheck = new DateTime(long.Parse(Client.GetString(key)));
                secondsRemaining = cooldownTimeToCheck - now;
                if (secondsRemaining.TotalSeconds > maxtime)
                {
                    string pushText = item["Display Name"] + " is ready to open!";

                    Plugins.m.ScheduleLocalPush(pushText, (int)(secondsRemaining.TotalSeconds + 2));
                }
            }
        }
    }

    /// <summary>
    /// Moves every stored timer by difference = real now minus theOldTime, forward for a positive
    /// gap and back for a negative one. Worked: if the old clock read T and the real clock reads T
    /// + 5 min, a task due at T + 3 min moves to T + 8 min. The two conversion keys are deleted
    /// first, so the conversion counts as consumed even when the gap is ignored.
    /// </summary>
    private void OnGotValidTime(DateTime theOldTime)
    {
        Client.DeleteKey("NeedToConvertToNewTime");
        Client.DeleteKey("OldInvalidTimeToUseDuringConversion");

        StringBuilder sb = new StringBuilder();

        TimeSpan difference = InternetChecker.dateTimeNow - theOldTime;
        sb.AppendLine(string.Format("[MainControlScript] The application previously did not have internet and now it does. old time = {0} ; new time = {1} ; difference = {2}", theOldTime, InternetChecker.dateTimeNow, difference));

        // The gap is tested in absolute value: -10 s or +14 s changes nothing and returns after
        // logging, while +16 s shifts everything.
        if (Mathf.Abs((float)difference.TotalSeconds) < 15)//dont adjust timers if the time since last app run/model not active is less than 15 secs
        {
            sb.AppendLine("The time difference is not long enough to care about, not changing any timers.");
            Debug.LogWarning(sb);
            return;
        }
        else
        {
            sb.AppendLine("Converting from old invalid time to new valid time. The following timers have changed:\n");
        }
        
        sb.AppendLine("Buildings:");
        // Every concession is shifted, whether under construction or not, on both its finish time
        // and its last collect time.
        foreach (ConcessionData concessionData in concessionDatas)
        {
            sb.Append(string.Format("{0} constructionFinishTime goes from {1} to ", concessionData.data["Display Name"], concessionData.constructionFinishTime.time));
            concessionData.constructionFinishTime.time = concessionData.constructionFinishTime.time.Add(difference);
            sb.AppendLine(string.Format("{0}", concessionData.constructionFinishTime.time));

            sb.Append(string.Format("{0} lastCollectTime goes from {1} to ", concessionData.data["Display Name"], concessionData.lastCollectTime));
            concessionData.lastCollectTime = concessionData.lastCollectTime.Add(difference);
            sb.AppendLine(string.Format("{0}", concessionData.lastCollectTime));
            sb.AppendLine();
        }

        sb.AppendLine();
        sb.AppendLine("Tasks:");
        // Task start and finish times shift together, so each task keeps its duration.
        foreach (TaskData taskData in taskDatas)
        {
            sb.Append(string.Format("{0} timeStarted goes from {1} to ", taskData.data["Display Name"], taskData.timeStarted));
            taskData.timeStarted = taskData.timeStarted.Add(difference);
            sb.AppendLine(string.Format("{0}", taskData.timeStarted));

            sb.Append(string.Format("{0} finishTime goes from {1} to ", taskData.data["Display Name"], taskData.finishTime.time));
            taskData.finishTime.time = taskData.finishTime.time.Add(difference);
            sb.AppendLine(string.Format("{0}", taskData.finishTime.time));
        }

        sb.AppendLine();
        sb.AppendLine("Crafting Items:");
        // All craft items shift, whether onTimer is set or not.
        foreach (CraftItem craftItem in craftItems)
        {
            sb.Append(string.Format("{0} finishTime goes from {1} to ", craftItem.data["Display Name"], craftItem.finishTime.time));
            craftItem.finishTime.time = craftItem.finishTime.time.Add(difference);
            sb.AppendLine(string.Format("{0}", craftItem.finishTime.time));

            sb.Append(string.Format("{0} timeStarted goes from {1} to ", craftItem.data["Display Name"], craftItem.timeStarted));
            craftItem.timeStarted = craftItem.timeStarted.Add(difference);
            sb.AppendLine(string.Format("{0}", craftItem.timeStarted));
            sb.AppendLine();
        }

        sb.AppendLine();
        sb.AppendLine();
        sb.Append(string.Format("nextTimeToUpdateRecurringQuestPool goes from {0} to ", QuestManager.nextTimeToUpdateRecurringQuestPool));
        // The static recurring quest pool time shifts by the same gap.
        QuestManager.nextTimeToUpdateRecurringQuestPool = QuestManager.nextTimeToUpdateRecurringQuestPool.Add(difference);
        sb.AppendLine(string.Format("{0}", QuestManager.nextTimeToUpdateRecurringQuestPool));

        sb.AppendLine();
        sb.AppendLine("Quests:");
        foreach (Quest quest in quests)
        {
            // Accepted and completed quests shift timeAccepted, and only completed ones also shift
            // timeCompleted; quests in any other state are left alone.
            if (quest.state == QuestState.completed || quest.state == QuestState.accepted)
            {
                sb.Append(string.Format("{0} timeAccepted goes from {1} to ", quest.data["Display Name"], quest.timeAccepted));
                quest.timeAccepted = quest.timeAccepted.Add(difference);
                sb.AppendLine(string.Format("{0}", quest.timeAccepted));
            }   
            if(quest.state == QuestState.completed)
            {
                sb.Append(string.Format("{0} timeCompleted goes from {1} to ", quest.data["Display Name"], quest.timeCompleted));
                quest.timeCompleted= quest.timeCompleted.Add(difference);
                sb.AppendLine(string.Format("{0}", quest.timeCompleted));
            }
            sb.AppendLine();
        }

        sb.AppendLine();
        sb.AppendLine("Expansions:");
        // Expansion, mini game and reward box timers live only in Client, so each is parsed,
        // shifted and written back as ticks; entries without a key are skipped.
        List<ViewableItem> expansionsData = GenericEditor.GetGroup("Group_ExpansionData");
        foreach (var item in expansionsData)
        {
            var key = string.Format("Expansion_{0}_{1}", item.ID, "FinishTime");
            if (Client.HasKey(key))
            {
                DateTime constructionFinishTimeToChange = new DateTime(long.Parse(Client.GetString(key)));
                sb.Append(string.Format("expansion {0} constructionFinishTime goes from {1} to ", item.ID, constructionFinishTimeToChange));

                constructionFinishTimeToChange = constructionFinishTimeToChange.Add(difference);

                sb.AppendLine(string.Format("{0}", constructionFinishTimeToChange));

                Client.SetString(key, constructionFinishTimeToChange.Ticks.ToString());
                sb.AppendLine();
            }
        }

        // Live ExpansionScript objects re-read their finish time here. They see the new values
        // only because the loop above has already rewritten the keys.
        ExpansionScript[] expansionScripts = FindObjectsOfType<ExpansionScript>();
        foreach (var expansionScript in expansionScripts)
        {
            expansionScript.LoadConstructionFinishTime();
        }

        sb.AppendLine();
        sb.AppendLine("Mini Games:");
        List<ViewableItem> miniGamesData = GenericEditor.GetGroup("Group_MiniGames");
        foreach (var item in miniGamesData)
        {
            var key = string.Format("MiniGame_NextPlayTime_{0}", item.ID);
            if (Client.HasKey(key))
            {
                DateTime nextPlayTimeChange = new DateTime(long.Parse(Client.GetString(key)));
                sb.Append(string.Format("{0} nextPlayTime goes from {1} to ", item["Display Name"], nextPlayTimeChange));
                
                nextPlayTimeChange = nextPlayTimeChange.Add(difference);

                sb.AppendLine(string.Format("{0}", nextPlayTimeChange));
                Client.SetString(key, nextPlayTimeChange.Ticks.ToString());
                sb.AppendLine();
            }
        }

        sb.AppendLine();
        sb.AppendLine("Rewards Boxes:");
        List<ViewableItem> rewardBoxesData = GenericEditor.GetGroup("Group_RewardsBoxes");
        foreach (var item in rewardBoxesData)
        {
            var key = string.Format("RewardsBoxNextCanOpenTime_{0}", item.ID);
            if (Client.HasKey(key))
            {
                DateTime cooldownTimeChange = new DateTime(long.Parse(Client.GetString(key)));
                sb.Append(string.Format("{0} cooldownTime goes from {1} to ", item["Display Name"], cooldownTimeChange));

                cooldownTimeChange = cooldownTimeChange.Add(difference);

                sb.AppendLine(string.Format("{0}", cooldownTimeChange));
                Client.SetString(key, cooldownTimeChange.Ticks.ToString());
                sb.AppendLine();
            }
        }

        Debug.LogWarning(sb);

        // Written immediately rather than through the one-second Save delay; SaveNow does nothing
        // while crashAbortApplication is set.
        SaveNow();
    }

    /// <summary>
    /// Set while lookHereSmooth runs. A new glide is ignored while it is true, and
    /// WaitForCamLookLerpToFinishCR waits for it to clear.
    /// </summary>
    internal bool lookHereSmooth_coroutineRunning;

    /// <summary>
    /// Glides CameraToDrag so that targPos ends on its view line. The glide takes about one second,
    /// since lerp grows by Time.deltaTime each frame, and is shaped by GameUtil.easeInOut.
    /// Character, expansion purchase and building clicks are turned off for the glide and put back
    /// to their earlier values at the end.
    /// </summary>
    public IEnumerator lookHereSmooth(Vector3 targPos, bool keepCurrentHeight = false)
    {
        if (lookHereSmooth_coroutineRunning)
        {
            yield break;
        }

        lookHereSmooth_coroutineRunning = true;

        Transform cam = CameraToDrag.transform;

        float lerp = 0f;
        Vector3 startPos = cam.position;
        // Worked: a start height of 30 gives lent ≈ 42.4, so endPos sits 42.4 units back from
        // targPos along the current forward direction.
        float lent = startPos.y / 0.707f;//distance from look point to cameraToDrag at start
        Vector3 endPos = targPos - cam.forward * lent;
        Vector3 totalOffset = endPos - startPos;

        // endPos keeps the start height and the Y part of the offset is removed, so the glide is
        // purely horizontal.
        if (keepCurrentHeight)
        {
            endPos.y = startPos.y;
            totalOffset.y = 0f;
        }

        //turn off so you don't accidentally press a button
        oldCharClickable = ddCharacter.clickable;
        oldExpansionPurchaseAble = ExpansionScript.purchaseEnabled;
        oldBuildingClickable = ConcessionScript.clickable;

        ddCharacter.clickable = false;
        ExpansionScript.purchaseEnabled = false;
        ConcessionScript.clickable = false;

        // Each frame places the camera at startPos plus an eased share of totalOffset; the
        // rotation is never changed.
        while (lerp < 1f)
        {
            cam.position = startPos + totalOffset * GameUtil.easeInOut(lerp);
            lerp += Time.deltaTime;
            yield return null;
        }

        //turn back on
        ddCharacter.clickable = oldCharClickable;
        ExpansionScript.purchaseEnabled = oldExpansionPurchaseAble;
        ConcessionScript.clickable = oldBuildingClickable;

        // The loop's last applied lerp is below 1, so this final assignment puts the camera
        // exactly on endPos.
        cam.position = endPos;
        lookHereSmooth_coroutineRunning = false;
    }

    /// <summary>
    /// Waits one frame, then keeps waiting a frame at a time while a glide is flagged as running.
    /// </summary>
    public IEnumerator WaitForCamLookLerpToFinishCR()
    {
        yield return 1;
        while (lookHereSmooth_coroutineRunning)
        {
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Click flags saved by lookHereSmooth before it disables them, and restored when the glide
    /// ends.
    /// </summary>
    internal bool oldCharClickable;
    internal bool oldExpansionPurchaseAble;
    internal bool oldBuildingClickable;

    /// <summary>
    /// With lerpHere, starts the lookHereSmooth coroutine, which does nothing if a glide is already
    /// running. Otherwise it jumps at once using the same height / 0.707 distance.
    /// keepCurrentHeight defaults to true here, unlike lookHereSmooth's false.
    /// </summary>
    public void camLookHere(Vector3 targPos, bool lerpHere, bool keepCurrentHeight = true)
    {
        if (lerpHere)
        {
            StartCoroutine(lookHereSmooth(targPos, keepCurrentHeight));
        }
        else
        {
            Vector3 startPos = CameraToDrag.transform.position;
            float lent = startPos.y / 0.707f;

            CameraToDrag.transform.position = targPos - CameraToDrag.transform.forward * lent;

            // Restoring Y afterwards moves the camera only vertically, leaving the X and Z set by
            // the jump.
            if (keepCurrentHeight)
            {
                Vector3 newPos = CameraToDrag.transform.position;
                newPos.y = startPos.y;
                CameraToDrag.transform.position = newPos;
            }
        }
    }

    //this function returns true if targPos is on Screen
    public bool checkOnScreen(Vector3 targPos)
    {
        // A z of 0 or less means the point is at or behind the camera, so x and y are not checked.
        // Otherwise the pixel position must lie within 0..Screen.width and 0..Screen.height, edges
        // included.
        Vector3 camP = CameraToDrag.WorldToScreenPoint(targPos);

        if (camP.z <= 0f)
        {
            return false;
        }

        if (camP.x < 0f || camP.y < 0f)
        {
            return false;
        }
        if (camP.x > Screen.width || camP.y > Screen.height)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only acts when CameraToDrag is set. It jumps to CamStartLook if that object exists, builds a
    /// 20 by 20 X/Z box around the camera, widens the box to contain every camLimit-tagged object,
    /// then records the park pose. Worked: a camera at x = 50 with limits at x = 0 and x = 120
    /// gives MinX 0 and MaxX 120. checkCameraBounds clamps the look point, not the camera, against
    /// this box.
    /// </summary>
    public void findCam()
    {
        if (CameraToDrag)
        {
            GameObject ob = GameObject.Find("CamStartLook");
            if (ob != null)
            {
                camLookHere(ob.transform.position, false);
            }

            TempCamMaxX = CameraToDrag.transform.position.x + 10;
            TempCamMaxZ = CameraToDrag.transform.position.z + 10;
            TempCamMinX = CameraToDrag.transform.position.x - 10;
            TempCamMinZ = CameraToDrag.transform.position.z - 10;

            GameObject[] camLimits = GameObject.FindGameObjectsWithTag("camLimit");

            if (camLimits.Length > 0)
            {
                for (int i = 0; i < camLimits.Length; i++)
                {
                    Transform LimitPos = camLimits[i].transform;
                    if (LimitPos.position.x > TempCamMaxX)
                    {
                        TempCamMaxX = LimitPos.position.x;
                    }
                    if (LimitPos.position.z > TempCamMaxZ)
                    {
                        TempCamMaxZ = LimitPos.position.z;
                    }
                    if (LimitPos.position.x < TempCamMinX)
                    {
                        TempCamMinX = LimitPos.position.x;
                    }
                    if (LimitPos.position.z < TempCamMinZ)
                    {
                        TempCamMinZ = LimitPos.position.z;
                    }
                }
            }

            SaveParkCamSettings();
        }
    }

    /// <summary>
    /// Order matters: Load reads the fields, the version text is updated, MAAH copies are built
    /// from the loaded fields, the fields are compared with their saved text, and a pending time
    /// conversion runs last, once the timer lists exist. No checked getter may be read before the
    /// copies are built.
    /// </summary>
    public void LoadGameData()
    {		
        Load();

        // A Version stored as the integer 6 is first rewritten as the text 0.0.41, so the build
        // check below works on text.
        if (Client.GetInt("Version") == 6)
        {
            Debug.LogWarning(string.Format("[MainControlScript.LoadGameData] Game is converting old version (int)'6' to new version (string)'{0}'", "0.0.41"));
            Client.SetString("Version", "0.0.41");
        }

        // When the current build number is not found in Version, it is added as a comma-separated
        // token through AddToken and the change is logged.
        if (!Client.GetString("Version").Contains(Plugins.m.buildNumber))
        {
            string oldVersion = Client.GetString("Version");
            Client.SetString("Version", Client.GetString("Version").AddToken(Plugins.m.buildNumber, ","));
            Debug.LogWarning(string.Format("[MainControlScript.LoadGameData] Game is upgrading from old version '{0}' to new version '{1}'", oldVersion, Client.GetString("Version")));
        }

        anitHackHardCurrency = new MAAH(_PlayerHardCurrency.ToString());
        anitHackSoftCurrency = new MAAH(_PlayerSoftCurrency.ToString());
        anitHackLevel = new MAAH(_PlayerLevel.ToString());
        anitHackXp = new MAAH(_PlayerXP.ToString());

        // Each raw field's text must equal the text saved under its key. Any difference sets
        // crashAbortApplication, and the next Update then quits.
        if (_PlayerHardCurrency.ToString() != Client.GetString("SugarType"))
        {
            crashAbortApplication = true;
        }

        if (_PlayerSoftCurrency.ToString() != Client.GetString("HandkerchiefID"))
        {
            crashAbortApplication = true;
        }

        if (_PlayerXP.ToString() != Client.GetString("Softballs"))
        {
            crashAbortApplication = true;
        }

        if (_PlayerLevel.ToString() != Client.GetString("T Shirts"))
        {
            crashAbortApplication = true;
        }

        // Set by HasValidTimeHasChanged when no instance existed. Now that the lists are loaded,
        // the stored ticks are replayed through OnGotValidTime, which saves at the end.
        if (Client.HasKey("NeedToConvertToNewTime") == true)
        {
            Debug.LogWarning("Need To Convert To New Time, app started with internet, but previous play there was no internet");
            DateTime timeWhenWeGotNoInternet = new DateTime(Int64.Parse(Client.GetString("OldInvalidTimeToUseDuringConversion")));
            OnGotValidTime(timeWhenWeGotNoInternet);
        }
    }

    /// <summary>
    /// Refuses a change that would make the level negative, and returns false without any change
    /// when the copy is invalid. Otherwise the field and copy change together and the park scene is
    /// told. For a non-zero adjust, a Level_Up metric is logged, OnPlayerLevelUp fires and the new
    /// level is queued for LevelUpMenuScript. Ads receive the level even when adjust is 0.
    /// </summary>
    public bool AdjustLevel(int adjust)
    {
        // Reading PlayerLevel first runs the check, so a mismatch is flagged and repaired before
        // the change is applied.
        int oldLevel = PlayerLevel;

        if (oldLevel + adjust < 0)
        {
            return false;
        }

        if (anitHackLevel.IsValid() == true)
        {
            _PlayerLevel += adjust;
            // The copy is rebuilt right after the field changes; reading PlayerLevel between the
            // two lines would flag a mismatch.
            anitHackLevel = new MAAH(_PlayerLevel.ToString());
            int newLevel = PlayerLevel;

            if (parkSceneController)
            {
                parkSceneController.UpdateLevel(newLevel, oldLevel);
            }

            if (adjust != 0)
            {
                // Character count for the metric: unlocked ddCharacters when a park scene exists,
                // otherwise concessions whose data names a Character held in Inventory.
                int charactersCount = 0;
                var concessionsCount = concessionDatas.Count;

                if (parkSceneController)
                {
                    charactersCount = parkSceneController.ddCharacters.Count(entry => entry.unlocked);
                }
                else
                {
                    charactersCount = concessionDatas.Count(entry =>
                    {
                        if (!(bool)entry.data)
                        {
                            return false;
                        }
                        if (string.IsNullOrEmpty(entry.data["Character"]))
                        {
                            return false;
                        }
                        return Inventory.GetItemQuantity(entry.data["Character"]) > 0;
                    });
                }

                Plugins.m.LogMetricGPC2(
                    "Level_Up",
                    newLevel.ToString(),
                    PlayerXP.ToString(),
                    GetCurrency(CurrencyTypes.HardCurrency).ToString(),
                    GetCurrency(CurrencyTypes.SoftCurrency).ToString(),
                    charactersCount.ToString(),
                    concessionsCount.ToString(),
                    null,
                    null,
                    PlayerXP.ToString(),
                    newLevel.ToString(),
                    null
                );

                // A Plugins.m hook runs when the new level equals exactly 6, whether reached by
                // going up or down.
                if (newLevel == 6)
                {
                    Plugins.m.doReview(true);
                }

                if (OnPlayerLevelUp != null) OnPlayerLevelUp();

                LevelUpMenuScript.QueueLevel(newLevel);
            }

            if (AdMonetization.instance != null)
            {
                AdMonetization.instance.SetLevel(PlayerLevel.ToString());
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds adjust, then turns surplus XP into levels. While below the top level with XP at or
    /// above the current level's requirement, that requirement is subtracted and AdjustLevel(1)
    /// runs. Worked with [0, 100, 250, 400] at level 1 with 80 XP and adjust +300: XP becomes 380,
    /// then level 2 with 280, then level 3 with 30. Level 3 is the top, so XP is then set to 0.
    /// </summary>
    public bool AdjustXP(int adjust)
    {
        // A change that would take XP below 0 is refused before anything else.
        if (PlayerXP + adjust < 0)
        {
            return false;
        }

        int origPlayerLevel = PlayerLevel;

        bool result = false;
        // An origPlayerLevel at or above the table size leaves XP unchanged and the result false,
        // but the top-level handling and notifications below still run.
        if (origPlayerLevel < ExpTable.Count)
        {
            result = true;

            if (anitHackXp.IsValid() == true)
            {
                _PlayerXP += adjust;
                anitHackXp = new MAAH(_PlayerXP.ToString());
            }
			           
            while (PlayerLevel < (ExpTable.Count-1) && PlayerXP >= ExpTable[PlayerLevel])
            {
                // Field and copy change together on each pass, and AdjustLevel(1) raises the level
                // that the next loop test reads.
                _PlayerXP -= ExpTable[PlayerLevel];
                anitHackXp = new MAAH(_PlayerXP.ToString());

                AdjustLevel(1);
            }
        }

        float xpForNextLevel = 0f;
        // At the top level, XP is pinned to the raw 159, which reads as 0, and xpForNextLevel
        // stays 0 for the park scene's XP display.
        if (PlayerLevel >= (ExpTable.Count - 1))
        {
            // then we are at max level
            _PlayerXP = 159;
            anitHackXp = new MAAH(_PlayerXP.ToString());
        }
        else
        {
            xpForNextLevel = ExpTable[PlayerLevel];
        }
        
        if (parkSceneController)
        {
            parkSceneController.UpdateLevel(PlayerLevel, origPlayerLevel);
            parkSceneController.UpdateXP(PlayerXP, xpForNextLevel);
        }

        if (AdMonetization.instance != null)
        {
            AdMonetization.instance.SetXP(PlayerXP.ToString());
        }

        if (OnXPGoalReward.Instance != null)
        {           
            // Unity's Invoke runs InitRewarder by name 1.5 s later, after all level changes from
            // this call.
            OnXPGoalReward.Instance.Invoke("InitRewarder", 1.5f);
        }

        return result;
    }

    /// <summary>
    /// Reads the checked value before and after the matching adjuster, so OnCurrencyAdjusted can
    /// report both. Worked: a soft balance of 500 with adjust -200 returns true and reports
    /// (SoftCurrency, 500, 300, flag). EventCurrency logs an error and RealMoney does nothing; both
    /// return false but still raise the event with 0 and 0.
    /// </summary>
    public bool AdjustCurrency(int adjust, CurrencyTypes type, bool adjustmentFromSellingItem = false)
    {
        bool result = false;


        int oldValue = 0;
        int newValue = 0;

        switch (type)
        {
            case CurrencyTypes.SoftCurrency:
                oldValue = PlayerSoftCurrency;
                result = AdjustSoftCurrency(adjust);
                newValue = PlayerSoftCurrency;
                break;
            case CurrencyTypes.HardCurrency:
                oldValue = PlayerHardCurrency;
                result = AdjustHardCurrency(adjust);
                newValue = PlayerHardCurrency;
                break;
            case CurrencyTypes.XP:
                oldValue = PlayerXP;
                result = AdjustXP(adjust);
                newValue = PlayerXP;
                break;
            case CurrencyTypes.EventCurrency:
                Debug.LogError("To Adjust Event Currency you need to call AdjustCurrency ( int adjust, string eventCurrencyID )");
                break;
            default:
                break;
        }

        if (OnCurrencyAdjusted != null)
        {
            OnCurrencyAdjusted(type, oldValue, newValue, adjustmentFromSellingItem);
        }

        return result;
    }


    /// <summary>
    /// Changes the first EventCurrencies entry with this ID; an unknown ID returns false without
    /// any event. A result below 0 is refused unless CheatsUI.m exists with unlimitedCurrency on,
    /// in which case the amount may go negative. Event amounts have no offset and no MAAH copy.
    /// </summary>
    public bool AdjustCurrency(int adjust, string eventCurrencyID, bool adjustmentFromSellingItem = false)
    {

        int oldValue = 0;
        int newValue = 0;

        CurrencyDesc currDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);
        if (currDesc != null)
        {
            if (currDesc.Amount + adjust < 0)
            {
                if (!CheatsUI.m || !CheatsUI.m.unlimitedCurrency)
                {
                    // we dont want a Change to propagate to the Store, so we early out here
                    return false;
                }
            }

            oldValue = currDesc.Amount;
            currDesc.Amount += adjust;
            newValue = currDesc.Amount;

            // Listeners run before EventManager refreshes its currency display.
            if (OnEventCurrencyAdjusted != null)
            {
                OnEventCurrencyAdjusted(currDesc.ID, oldValue, newValue, adjustmentFromSellingItem);
            }

            EventManager.m.UpdateEventCurrencyUI();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Refuses a balance below 0 unless cheats allow unlimited currency; worked, a balance of 50
    /// with adjust -80 gives -30 and returns false. With an invalid copy it returns false and
    /// leaves the field unchanged. Otherwise field and copy change together and the park scene's
    /// display is updated.
    /// </summary>
    public bool AdjustSoftCurrency(int adjust)
    {
        if (PlayerSoftCurrency + adjust < 0)
        {
            if (!CheatsUI.m || !CheatsUI.m.unlimitedCurrency)
            {
                // we dont want a Change to propagate to the Store, so we early out here
                return false;
            }
        }

        if (anitHackSoftCurrency.IsValid() == true)
        {
            _PlayerSoftCurrency += adjust;
            anitHackSoftCurrency = new MAAH(_PlayerSoftCurrency.ToString());

            if (parkSceneController)
            {
                parkSceneController.UpdateSoftCurrency(PlayerSoftCurrency);
            }

            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Same negative-balance rule as AdjustSoftCurrency, applied to the hard field and its copy,
    /// and updates the park scene's hard currency display.
    /// </summary>
    public bool AdjustHardCurrency(int adjust)
    {
        if (PlayerHardCurrency + adjust < 0)
        {
            if (!CheatsUI.m || !CheatsUI.m.unlimitedCurrency)
            {
                // we dont want a Change to propagate to the Store, so we early out here
                return false;
            }
        }

        if (anitHackHardCurrency.IsValid() == true)
        {
            _PlayerHardCurrency += adjust;
            anitHackHardCurrency = new MAAH(_PlayerHardCurrency.ToString());

            if (parkSceneController)
            {
                parkSceneController.UpdateHardCurrency(PlayerHardCurrency);
            }
        }

        return true;
    }

    /// <summary>
    /// With CheatsUI.m present and unlimitedCurrency on, every check passes for every type.
    /// Otherwise the checked value must be at least value, and EventCurrency and RealMoney always
    /// fail here.
    /// </summary>
    public bool CheckCurrency(int value, CurrencyTypes type)
    {
        if (CheatsUI.m && CheatsUI.m.unlimitedCurrency)
        {
            return true;
        }

        switch (type)
        {
            case CurrencyTypes.SoftCurrency:
                return (PlayerSoftCurrency >= value);
            case CurrencyTypes.HardCurrency:
                return (PlayerHardCurrency >= value);
            case CurrencyTypes.XP:
                return (PlayerXP >= value);
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// An unknown ID reads as 0 with an error log, so only a value of 0 or less passes; this
    /// overload never consults the cheat flag.
    /// </summary>
    public bool CheckCurrency(int value, string eventCurrencyID)
    {
        return GetCurrency(eventCurrencyID) >= value;
    }

    /// <summary>
    /// Each read runs the getter's consistency check; EventCurrency and RealMoney give 0.
    /// </summary>
    public int GetCurrency(CurrencyTypes type)
    {
        switch (type)
        {
            case CurrencyTypes.SoftCurrency:
                return PlayerSoftCurrency;
            case CurrencyTypes.HardCurrency:
                return PlayerHardCurrency;
            case CurrencyTypes.XP:
                return PlayerXP;
            case CurrencyTypes.RealMoney:
                break;
            default:
                break;
        }

        return 0;
    }

    /// <summary>
    /// Turns a target into a delta for the matching adjuster: a balance of 300 with a target of
    /// 1000 calls AdjustSoftCurrency(700). It bypasses AdjustCurrency, so OnCurrencyAdjusted is not
    /// raised.
    /// </summary>
    public bool SetCurrency(CurrencyTypes type, int amount)
    {
        switch (type)
        {
            case CurrencyTypes.SoftCurrency:
                return AdjustSoftCurrency(amount - PlayerSoftCurrency);
            case CurrencyTypes.HardCurrency:
                return AdjustHardCurrency(amount - PlayerHardCurrency);
            case CurrencyTypes.XP:
                return AdjustXP(amount - PlayerXP);
            case CurrencyTypes.RealMoney:
                break;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Unlike the CurrencyTypes version, this goes through AdjustCurrency, so
    /// OnEventCurrencyAdjusted fires; an unknown ID returns false.
    /// </summary>
    public bool SetCurrency(string eventCurrencyID, int amount)
    {
        CurrencyDesc currDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);
        if (currDesc == null)
        {
            return false;
        }
        return AdjustCurrency(amount - currDesc.Amount, eventCurrencyID, false);
    }

    /// <summary>
    /// Searches EventCurrencies linearly by ID on every call.
    /// </summary>
    internal int GetCurrency(string eventCurrencyID)
    {

        CurrencyDesc currDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);

        if (currDesc != null)
        {
            return currDesc.Amount;
        }

        Debug.LogError("Invalid eventCurrencyID: " + eventCurrencyID);
        return 0;

    }

    /// <summary>
    /// Only the first object passed is stored. While one is held, later calls keep it and run
    /// checkCameraBounds instead.
    /// </summary>
    public void SetCamLockObject(GameObject obj)
    {
        if (CamLockObject == null)
        {
            CamLockObject = obj;
        }
        else
        {
            // leave this unlocked and at least keep it in bounds when the player sets it off screen
            checkCameraBounds();
        }
    }

    public void SetCamState(CamState newState)
    {
        camState = newState;
    }


    /// <summary>
    /// Ignored until Start has finished. Pausing clears FirstTimePlay; resuming cancels scheduled
    /// local notifications and checks pending achievements again.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (initialized == false)
        {
            return;
        }

        if (pause)
        {
            // Game Shut Down
            FirstTimePlay = false;
            doPush = true;
            doPush = false;
        }
        else
        {
            Plugins.m.CancelNotifications();
            Plugins.m.checkPendingAchievements();
        }
    } 

    /// <summary>
    /// Does nothing unless MusicOn is set; marks musicMuted so that UnMuteMusic later reapplies the
    /// volume.
    /// </summary>
    public void MuteMusic()
    {
        if (MusicOn)
        {
            musicMuted = true;
            MusicOn = false;
            if (parkSceneController)
            {
                parkSceneController.SetMusicVol(-1f);
            }

            MusicOn = true;
        }
    }

    /// <summary>
    /// Only acts after MuteMusic has set musicMuted; both methods call SetMusicVol(-1f) on the park
    /// scene when one exists.
    /// </summary>
    public void UnMuteMusic()
    {
        if (musicMuted)
        {
            musicMuted = false;
            if (parkSceneController)
            {
                parkSceneController.SetMusicVol(-1f);
            }
        }
    }

    /// <summary>
    /// Gates both the M key music toggle and gameInput.Update in Update; LateUpdate still reads
    /// touches from gameInput either way.
    /// </summary>
    public void setInput(bool ion)
    {
        inputOn = ion;
    }

    /// <summary>
    /// Per frame: abort handling first, then the M key toggle, expiry of collection bonuses, input
    /// polling, the multi-touch timestamp, and finally the deferred save once its time has passed.
    /// </summary>
    void Update()
    {
        // Once the flag is set, every frame returns here and nothing below runs. The first time,
        // it logs the four copies' validity when CheatsUI.m exists and calls Application.Quit,
        // which has no effect in the Editor. It then hands InvokeGPC a 3f delay with a delegate
        // that destroys the layout, the park controller and this object.
        if (crashAbortApplication)
        {
            if (!quittingApp)
            {
                if (CheatsUI.m)
                {
                    Debug.LogError(string.Format("crashAbortApplication HardCurrency valid {0}, SoftCurrency valid {1}, Level valid {2}, XP valid {3}", anitHackHardCurrency.IsValid(), anitHackSoftCurrency.IsValid(), anitHackLevel.IsValid(), anitHackXp.IsValid()));
                }

                quittingApp = true;
                Application.Quit();
                this.InvokeGPC(3f, delegate ()
                {
                    if (parkSceneController)
                    {
                        Destroy(LayoutScript.Ref);
                        Destroy(parkSceneController);
                        Destroy(parkSceneController.gameObject);
                    }

                    Destroy(this);
                    Destroy(gameObject);
                });
            }
            return;
        }

        if (inputOn)
		{
		    if (Input.GetKeyDown(KeyCode.M))
		    {
		        MusicOn = !MusicOn;
                // Save only schedules a write about a second later; the tail of this method
                // performs it.
                Save();
                if (parkSceneController)
		        {
		            parkSceneController.SetMusicVol(-1f);
		        }
		    }
		}

        UpdateCollectionBonuses();
        
        if (inputOn)
		{
		    gameInput.Update();
		}

        // Records the real time of the latest frame with two or more touches.
        if (Input.touchSupported && Input.touchCount > 1)
        {
            lastMultiTouchTime = Time.realtimeSinceStartup;
        }

        // Save sets saveAtTime one second ahead and each new Save pushes it back, so a burst of
        // changes gives one write a second after the last one. A value of 0 means nothing is
        // pending.
        if (saveAtTime > 0f && Time.realtimeSinceStartup > saveAtTime)
        {
            saveAtTime = 0f;
            SaveNow();
        }
    }

    internal float lastMultiTouchTime;

    /// <summary>
    /// Drag-plane points under touch 0 and touch 1, taken when a touch begins; one-finger pan and
    /// pinch measure against these anchors.
    /// </summary>
    public Vector3[] fingerTouchPos = new Vector3[2];
    /// <summary>
    /// The grabbed object's position minus the hit point, added to each drag-plane hit so the
    /// object keeps the offset at which it was grabbed.
    /// </summary>
    Vector3 dragObjectOffset = Vector3.zero;

    float dragPlaneOffset = 0f;

    /// <summary>
    /// Static, so every Save call shares one pending time.
    /// </summary>
    private static float saveAtTime;
    private static bool saveIt;

    /// <summary>
    /// Works in two steps. First the camera slides in X and Z so its look point, where the forward
    /// ray meets CameraDragPlane, ends inside the Temp X/Z box. Then height is clamped to
    /// 20..maxCamRange by moving along forward, which keeps the look point still. Worked: with
    /// forward.y = -0.7, a height of 90 and a max of 80, heightDiff is -10, the offset is forward ×
    /// 14.3 and Y drops by 10. When the ray misses, the box is applied to Vector3.zero.
    /// </summary>
    public void checkCameraBounds()
    {
        var camLookPos = GetCameraLookPos();
        var camLookPosDist = camLookPos;
        camLookPosDist.x = Mathf.Clamp(camLookPos.x, TempCamMinX, TempCamMaxX);
        camLookPosDist.z = Mathf.Clamp(camLookPos.z, TempCamMinZ, TempCamMaxZ);

        var camOffset = camLookPosDist - camLookPos;
        camOffset.y = 0;
        CameraToDrag.transform.Translate(camOffset, Space.World);

        var prevCamHeight = CameraToDrag.transform.position.y;
        camLookPosDist.y = Mathf.Clamp(prevCamHeight, 20, maxCamRange);
        float heightDiff = (camLookPosDist.y - prevCamHeight);

        if (Mathf.Abs(heightDiff) > 0f)
        {
            camOffset = CameraToDrag.transform.forward * heightDiff / CameraToDrag.transform.forward.y;
            CameraToDrag.transform.Translate(camOffset, Space.World);
        }
    }

    /// <summary>
    /// In Normal state with camera and plane present, while movingBack each call closes 10% (scale)
    /// of the remaining gap to the pose saved by ZoomCam, so the camera slows as it nears it.
    /// Otherwise it enforces bounds. movingBack stays set until camera input or a new zoom clears
    /// it.
    /// </summary>
    public void CheckCamPos(float scale = 0.1f)
    {
        // Check Min Max Camera
        switch (camState)
        {
            case CamState.Normal:
                if (CameraToDrag && CameraDragPlane)
                {
                    if (movingBack)
                    {
                        CameraToDrag.transform.position = Vector3.Lerp(CameraToDrag.transform.position, movingBackPos, scale);
                        CameraToDrag.transform.rotation = Quaternion.Lerp(CameraToDrag.transform.rotation, movingBackRot, scale);
                    }
                    else
                    {
                        checkCameraBounds();
                    }
                }
            break;
            case CamState.NoControl:
            break;
        }
    }

    bool zoomed = false;
    bool justFocus = false;

    /// <summary>
    /// Runs on each scene load. It resets the pan box to 0..1000 and the zoom flags, and rebuilds
    /// bounds with findCam only for ParkScene. It moves the previous scene name into
    /// lastLoadedLevelName unless that name contains Load1.
    /// </summary>
    public void OnLevelWasLoaded()
    {
        TempCamMinHeight = 10f;
        TempCamMaxX = 1000;
        TempCamMinX = 0;
        TempCamMaxZ = 1000;
        TempCamMinZ = 0;
        zoomed = false;
        justFocus = false;
        movingBack = false;
        
        if (Application.loadedLevelName == "ParkScene")
        {
            findCam();
        }

        if (loadedLevelName != null && !loadedLevelName.Contains("Load1"))
        {
            lastLoadedLevelName = loadedLevelName;
        }

        loadedLevelName = Application.loadedLevelName;
        Debug.Log("OnLevelWasLoaded = " + Application.loadedLevelName);
    }

    /// <summary>
    /// Keeps the current camera height, enters zoom mode on pos through ZoomCam, then sets
    /// justFocus.
    /// </summary>
    public void FocusCam( Vector3 pos )
    {
        pos.y = Instance.CameraToDrag.transform.position.y;

        Instance.ZoomCam(pos);
        justFocus = true;
    }

    /// <summary>
    /// The first call while not zoomed stashes the Tweak limits into the Temp fields (MinX less
    /// riverAllowance) and the current pose for the way back. Later calls while zoomed skip that,
    /// keeping the first stash. Because checkCameraBounds reads the Temp X/Z fields, the pan box
    /// becomes those Tweak values until EndZoomCam. ZoomFollow then narrows the Tweak limits to
    /// pos.
    /// </summary>
    public void ZoomCam(Vector3 pos, bool cancelOnArrival = false)
    {
        movingBack = false;

        if (zoomed == false)
        {
            TempCamMaxHeight = TweakCamMaxHeight;
            TempCamMinHeight = TweakCamMinHeight;
            TempCamMaxX = TweakCamMaxX;
            TempCamMinX = TweakCamMinX - riverAllowance;
            TempCamMaxZ = TweakCamMaxZ;
            TempCamMinZ = TweakCamMinZ;
            zoomed = true;

            movingBackPos = CameraToDrag.transform.position;
            movingBackRot = CameraToDrag.transform.rotation;
        }

        ZoomFollow(pos);
    }

    /// <summary>
    /// Collapses the Tweak limits onto pos: height min = max = pos.y, Z min = max = pos.z, and X
    /// from pos.x − riverAllowance to pos.x. It has no effect unless zoomed. Scroll and pinch need
    /// a height strictly between min and max, so height changes are refused while following.
    /// </summary>
    public void ZoomFollow(Vector3 pos)
    {
        if (zoomed == true)
        {

            TweakCamMaxHeight = pos.y;
            TweakCamMinHeight = pos.y;
            TweakCamMaxX = pos.x;
            TweakCamMinX = pos.x - riverAllowance;
            TweakCamMaxZ = pos.z;
            TweakCamMinZ = pos.z;
        }
    }
    
    /// <summary>
    /// Copies the stashed Temp values back into the Tweak limits. With moveBack, it lets
    /// CheckCamPos ease the camera back to the saved pose on frames without camera input. No effect
    /// when not zoomed.
    /// </summary>
    public void EndZoomCam(bool moveBack = true)
    {
        if (zoomed)
        {
            TweakCamMaxHeight = TempCamMaxHeight;
            TweakCamMinHeight = TempCamMinHeight;
            TweakCamMaxX = TempCamMaxX;
            TweakCamMinX = TempCamMinX;
            TweakCamMaxZ = TempCamMaxZ;
            TweakCamMinZ = TempCamMinZ;
            zoomed = false;

            movingBack = moveBack;
        }
    }
    
    /// <summary>
    /// While zoomed, the pose saved before zooming is recorded rather than the current zoomed one.
    /// </summary>
    public void SaveParkCamSettings()
    {
        if (zoomed)
        {
            parkCamPos = movingBackPos;

            parkCamRotation = movingBackRot;
        }
        else
        {
            // Save the current pos/rot
            parkCamPos = CameraToDrag.transform.position;
            parkCamRotation = CameraToDrag.transform.rotation;
        }
    }

    /// <summary>
    /// Restores the saved position, but the rotation is replaced by Euler(40, 45, 0) before it is
    /// applied; the zoom, focus and move-back flags are cleared.
    /// </summary>
    public void SetParkCamSettings()
    {
        CameraToDrag.transform.position = parkCamPos;

        parkCamRotation = Quaternion.Euler( new Vector3(40,45,0));

        CameraToDrag.transform.rotation = parkCamRotation;
        zoomed = false;
        justFocus = false;
        movingBack = false;
    }
    
    /// <summary>
    /// Point where the camera's forward ray hits CameraDragPlane's collider; Vector3.zero when
    /// either object is missing or the ray misses.
    /// </summary>
    public Vector3 GetCameraLookPos()
    {
        if (CameraToDrag && CameraDragPlane)
        {
            Ray cameraLookRay = new Ray(CameraToDrag.transform.position, CameraToDrag.transform.forward);
            RaycastHit camLook;
            if (CameraDragPlane.GetComponent<Collider>().Raycast(cameraLookRay, out camLook, Mathf.Infinity))
            {
                return camLook.point;
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Spawns Fireworks One Shot 5 units back in X and Z from the current look point, through
    /// InvokeRepeatingGPC with 1f and 5f. The point is captured once, so later camera moves do not
    /// change it. The captured playSound flag is shared by every run, so only the first spawn that
    /// has a PlaySound plays it.
    /// </summary>
    public void CreateFireworksOnScreen()
    {
        Vector3 camLook = GetCameraLookPos();
        camLook.x -= 5;
        camLook.z -= 5;

        var playSound = true;

        this.InvokeRepeatingGPC(1f, 5f, delegate ()
        {
            GameObject fw = Res.Load("Fireworks One Shot", string.Empty);
            if (fw)
            {
                fw.transform.position = camLook;
                fw.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0,360), 0);

                if (playSound)
                {
                    PlaySound play = fw.GetComponent<PlaySound>();
                    if (play)
                    {
                        play.PlayRandom();
                        playSound = false;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Runs after Update has polled gameInput, so touches read here belong to this frame. It pins
    /// the drag plane to Y 0, then either settles a deferred click or routes touch 0 by phase:
    /// Began picks a clicked object, Moved or Stationary drags it or moves the camera, and Ended
    /// and Canceled release. Frames where input moved the camera clamp bounds directly; the rest go
    /// through CheckCamPos.
    /// </summary>
    void LateUpdate()
    {
        if (CameraDragPlane)
        {
            Vector3 position = CameraDragPlane.transform.position;
            position.y = 0f;
            CameraDragPlane.transform.position = position;
        }

        bool ClickStatesSAreInvalid = false;
        GameInputClass.InputTouch t0 = gameInput.GetTouch(0);
        GameInputClass.InputTouch t1 = gameInput.GetTouch(1);

        // Determine touches and change states based on drag or click
        Ray ray;
        // A controller is tried only if its priority is at least the best so far. It then wins on
        // a higher priority or a smaller hit distance. Worked: A at priority 2 and 10 units, then
        // B at priority 2 and 5 units, picks B; C at priority 3 and 20 units would then win on
        // priority.
        float bestDepth = float.MaxValue;
        float bestPriority = float.MinValue;
        RaycastHit hit = new RaycastHit();
        bool animating = false;

        TouchedWorld = false;

        // While this flag is set, the frame's touches are ignored. A Released or ReleasedOff
        // object returns to Idle, a Clicked one moves to Held, and the flag is cleared so the next
        // frame runs normally.
        if (ClickControllerScript.WaitAFrameForClickControllerScript)
        {
            ClickControllerScript.WaitAFrameForClickControllerScript = false;//we skipped the GameInput.Update I'm going on the assumption that nothing that did occur in the GameInput is valid

            if (lastClicked)
            {
                if (lastClicked.state == ClickControllerScript.ClickStates.Released || lastClicked.state == ClickControllerScript.ClickStates.ReleasedOff)
                {
                    lastClicked.state = ClickControllerScript.ClickStates.Idle;
                }
                else if (lastClicked.state == ClickControllerScript.ClickStates.Clicked)
                {
                    lastClicked.state = ClickControllerScript.ClickStates.Held;
                }
            }
        }
        else
        {

            switch (camState)
            {
                case CamState.Normal:
                    // Zoom with Mouse Wheel Scroll
                    var axis = Input.GetAxis("Mouse ScrollWheel");

                    // The wheel axis moves the camera along forward at factor 1. A move that would
                    // leave the open height range is dropped, yet animating is still set so bounds
                    // get checked.
                    if (!Mathf.Approximately(axis, 0f))
                    {
                        var newPos = CameraToDrag.transform.position + CameraToDrag.transform.forward * axis * 1;//speed of zoom

                        if (newPos.y > TweakCamMinHeight && newPos.y < TweakCamMaxHeight) //apply the same bounds that pinching will
                        {
                            CameraToDrag.transform.position = newPos;
                        }

                        CamPos = CameraToDrag.transform.position;
                        CamRot = CameraToDrag.transform.rotation;

                        animating = true;
                        movingBack = false;
                    }

                    break;
                case CamState.NoControl:
                    break;
                default:
                    break;
            }

            // The previous drag target drops to Idle every frame; the drag branch sets DraggedOver
            // again if it is still under the finger.
            if (lastDraggedOver != null)
            {
                lastDraggedOver.state = ClickControllerScript.ClickStates.Idle;
            }

            // Remembers whether the finger had slid off the clicked object (HeldOff) before its
            // state is reset to Idle, so a release reports ReleasedOff instead of Released.
            var blockCurBuilding = false;
            if (lastClicked)
            {
                blockCurBuilding = (lastClicked.state == ClickControllerScript.ClickStates.HeldOff);
                lastClicked.state = ClickControllerScript.ClickStates.Idle;
            }
            switch (t0.phase)
            {
                // Canceled counts as a release only if the previous frame's phase was Moved or
                // Stationary; lastClicked is cleared either way.
                case TouchPhase.Canceled:
                    if (LastTouch == TouchPhase.Moved || LastTouch == TouchPhase.Stationary)
                    {
                        if (lastClicked != null)
                        {
                            if (blockCurBuilding)
                            {
                                lastClicked.state = ClickControllerScript.ClickStates.ReleasedOff;
                            }
                            else
                            {
                                lastClicked.state = ClickControllerScript.ClickStates.Released;
                            }
                        }
                    }
                    lastClicked = null;
                    break;
                case TouchPhase.Began:
                    lastClicked = null;

                    foreach (ClickControllerScript click in ClickControllerScript.clickControls)
                    {
                        // Destroyed controllers compare equal to null. They are only noted here
                        // and removed after the switch, because removing from the list inside this
                        // foreach would throw.
                        if (click == null)
                        {
                            ClickStatesSAreInvalid = true;
                        }
                        else if (click.gameObject.activeInHierarchy && click.check && click.priority >= bestPriority)
                        {
                            if (click.cam == null)
                            {
                                Debug.Log("Cam is null for " + click.gameObject.name);
                            }
                            else
                            {
                                ray = click.cam.ScreenPointToRay(t0.position);

                                bool found = click.collide.Raycast(ray, out hit, Mathf.Infinity);
                                float priority = click.priority;

                                // The secondary collider is tried only when the main one misses
                                // and half the priority can still compete; a hit there counts at
                                // half priority, so 6 becomes 3.
                                if (!found && click.secondaryCollide && (click.priority / 2) >= bestPriority)
                                {
                                    found = click.secondaryCollide.Raycast(ray, out hit, Mathf.Infinity);
                                    priority = click.priority / 2;
                                }

                                // Tertiary colliders skip the half-priority filter; the first one
                                // hit stops the loop and also counts at half priority.
                                if (!found && click.tertiaryCollider.Count > 0)
                                {
                                    foreach (Collider secondaryCollider in click.tertiaryCollider)
                                    {
                                        if (secondaryCollider)
                                        {
                                            found = secondaryCollider.Raycast(ray, out hit, Mathf.Infinity);
                                            priority = click.priority / 2;
                                            if (found)
                                                break;
                                        }
                                    }
                                }

                                if (found)
                                {
                                    if (priority > bestPriority || hit.distance < bestDepth)
                                    {
                                        bestPriority = priority;
                                        bestDepth = hit.distance;
                                        lastClicked = click;

                                        // For a draggable object, the grab offset is stored, and a
                                        // downward ray from just above the hit point measures the
                                        // height gap to the drag plane, or 0 when it misses.
                                        if (click.dragPlane)
                                        {
                                            dragObjectOffset = lastClicked.gameObject.transform.position - hit.point;
                                            ray.origin = hit.point + Vector3.up;
                                            ray.direction = -Vector3.up;
                                            RaycastHit plane;
                                            if (click.dragPlane.Raycast(ray, out plane, Mathf.Infinity))
                                            {
                                                dragPlaneOffset = plane.point.y - hit.point.y;
                                            }
                                            else
                                            {
                                                dragPlaneOffset = 0f;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A controller flagged dragCam gives up the touch so that it pans the camera;
                    // any other winner enters Clicked.
                    if (lastClicked != null)
                    {
                        if (lastClicked.dragCam)
                        {
                            lastClicked = null;
                        }
                        else
                        {
                            lastClicked.state = ClickControllerScript.ClickStates.Clicked;
                        }
                    }

                    // Total finger movement restarts with each new touch; it decides later whether
                    // the touch was a tap or a drag.
                    TouchedDelta = Vector2.zero;

                    // Anchors touch 0, and touch 1 when its phase is Began, Moved or Stationary,
                    // at their drag-plane points for later panning and pinching.
                    if (CameraToDrag != null && CameraDragPlane != null)
                    {
                        if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t0.position), out hit, Mathf.Infinity))
                        {
                            fingerTouchPos[0] = hit.point;
                            switch (t1.phase)
                            {
                                case TouchPhase.Canceled:
                                    break;
                                case TouchPhase.Began:
                                case TouchPhase.Moved:
                                case TouchPhase.Stationary:
                                    if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t1.position), out hit, Mathf.Infinity))
                                    {
                                        fingerTouchPos[1] = hit.point;
                                    }
                                    break;
                            }
                        }
                    }
                    else if ((Time.frameCount & 31) == 0)//check every 32 frames
                    {
                        // Without a camera or plane, the objects named Main Camera and
                        // CameraDragPlane are looked up again, only on frames whose count is a
                        // multiple of 32, such as 64 or 96.
                        if (CameraToDrag == null)
                        {
                            GameObject obj;
                            if (obj = GameObject.Find("Main Camera"))
                            {
                                CameraToDrag = obj.GetComponent<Camera>();
                            }
                        }

                        if (CameraDragPlane == null)
                        {
                            CameraDragPlane = GameObject.Find("CameraDragPlane");
                        }
                    }
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    // Movement is summed across the touch; the drag-off and tap tests compare its
                    // squared length with 5.
                    TouchedDelta += t0.deltaPosition;
                    if (lastClicked != null)
                    {
                        // The object follows the drag-plane hit plus the grab offset, with Y
                        // forced to 0. drag decides whether the transform moves or only
                        // dragPosition is published.
                        if (lastClicked.dragPlane != null)
                        {
                            lastClicked.state = ClickControllerScript.ClickStates.Dragging;

                            ray = lastClicked.cam.ScreenPointToRay(t0.position);
                            RaycastHit plane;

                            if (lastClicked.dragPlane.Raycast(ray, out plane, Mathf.Infinity))
                            {
                                lastClicked.dragPosition = plane.point + dragObjectOffset;
                                lastClicked.dragPosition.y = 0;
                                if (lastClicked.drag)
                                {
                                    lastClicked.gameObject.transform.position = lastClicked.dragPosition;
                                }
                            }

                            if (lastDraggedOver != null)
                            {
                                lastDraggedOver.state = ClickControllerScript.ClickStates.Idle;
                            }

                            // The drag-over search uses bestPriority and bestDepth, which still
                            // hold their initial values on this path, and skips the dragged object
                            // itself. The winner is marked DraggedOver and linked as
                            // lastClicked.draggedOver.
                            lastDraggedOver = null;

                            foreach (ClickControllerScript click in ClickControllerScript.clickControls)
                            {
                                if (click == null)
                                {
                                    ClickStatesSAreInvalid = true;
                                }
                                else
                                {
                                    if (click == lastClicked)
                                    {
                                        continue;
                                    }
                                    else if (click.gameObject.activeInHierarchy && click.check && click.priority >= bestPriority)
                                    {
                                        ray = click.cam.ScreenPointToRay(t0.position);
                                        if (click.collide.Raycast(ray, out hit, Mathf.Infinity))
                                        {
                                            if (click.priority > bestPriority || hit.distance < bestDepth)
                                            {
                                                bestPriority = click.priority;
                                                bestDepth = hit.distance;
                                                lastDraggedOver = click;
                                            }
                                        }
                                    }
                                }
                            }

                            if (lastDraggedOver != null)
                            {
                                lastDraggedOver.state = ClickControllerScript.ClickStates.DraggedOver;
                            }

                            lastClicked.draggedOver = lastDraggedOver;

                            if (CameraToDrag != null && CameraDragPlane != null)
                            {
                                switch (t1.phase)
                                {
                                    case TouchPhase.Began:
                                        if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t1.position), out hit, Mathf.Infinity))
                                        {
                                            fingerTouchPos[0] = hit.point;
                                        }
                                        break;
                                }
                            }
                        }
                        else if (TouchedDelta.sqrMagnitude > 5 && lastClicked.priority <= 2)
                        {
                            // A press at priority 2 or less whose total movement exceeds √5 ≈ 2.24
                            // is dropped, so the gesture can pan the camera on later frames;
                            // higher priorities stay held.
                            lastClicked.state = ClickControllerScript.ClickStates.Idle;
                            lastClicked = null;
                        }
                        else
                        {
                            // Otherwise the object stays held: Held while the finger is still over
                            // its collider, and HeldOff once it has slid off.
                            ray = lastClicked.cam.ScreenPointToRay(t0.position);
                            bool found = lastClicked.collide.Raycast(ray, out hit, Mathf.Infinity);
                            if (found)
                            {
                                lastClicked.state = ClickControllerScript.ClickStates.Held;
                            }
                            else
                            {
                                lastClicked.state = ClickControllerScript.ClickStates.HeldOff;
                            }
                        }
                    }
                    else if (CameraToDrag != null && CameraDragPlane != null)
                    {
                        // With nothing clicked, touch 0 moves the camera. When touch 1's phase is
                        // Began or Canceled, it pans so the anchored plane point returns under the
                        // finger: anchor (10, 0, 10) with hit (12, 0, 10) moves the camera by (-2,
                        // 0, 0). Touch 1 beginning also records its own anchor.
                        switch (camState)
                        {
                            case CamState.Normal:
                                switch (t1.phase)
                                {
                                    case TouchPhase.Began:
                                    case TouchPhase.Canceled:
                                        if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t0.position), out hit, Mathf.Infinity))
                                        {
                                            CameraToDrag.transform.position += fingerTouchPos[0] - hit.point;
                                            CamPos = CameraToDrag.transform.position;
                                            animating = true;
                                            movingBack = false;
                                        }

                                        if (t1.phase == TouchPhase.Began)
                                        if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t1.position), out hit, Mathf.Infinity))
                                        {
                                            fingerTouchPos[1] = hit.point;
                                        }
                                        break;
                                    case TouchPhase.Stationary:
                                        animating = true;
                                        movingBack = false;
                                        break;
                                    // Two-finger gesture, with oldFinger from touch 1 and
                                    // newFinger from touch 0. The camera turns around anchor 0 by
                                    // the angle between the anchored and current finger vectors,
                                    // with the sign taken from the cross product's Y. It then pans
                                    // as for one finger and moves toward anchor 0 by the fraction
                                    // 1 − old spread / new spread of its distance. Worked: spreads
                                    // 2 and 4 at distance 40 move it 20 closer. The Editor skips
                                    // that zoom step, and heights outside the open Tweak range are
                                    // refused.
                                    case TouchPhase.Moved:
                                        if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t1.position), out hit, Mathf.Infinity))
                                        {
                                            Vector3 oldFinger = hit.point;
                                            if (CameraDragPlane.GetComponent<Collider>().Raycast(CameraToDrag.ScreenPointToRay(t0.position), out hit, Mathf.Infinity))
                                            {
                                                Vector3 newFinger = hit.point;
                                                Vector3 lastFingerDelta = fingerTouchPos[1] - fingerTouchPos[0];
                                                Vector3 newFingerDelta = (oldFinger - newFinger);
                                                float rotationSign = Vector3.Cross(newFingerDelta,lastFingerDelta).y > 0 ? 1 : -1;

                                                if (CanRotateCam)
                                                {
                                                    CameraToDrag.transform.RotateAround(fingerTouchPos[0], Vector3.up, rotationSign * Vector3.Angle(newFingerDelta,lastFingerDelta));
                                                }

                                                CameraToDrag.transform.position += fingerTouchPos[0] - newFinger;
                                                var newPos = fingerTouchPos[0] - CameraToDrag.transform.position;
                                                newPos = newPos.normalized * (newPos.magnitude - newPos.magnitude / newFingerDelta.magnitude * lastFingerDelta.magnitude);
                                                if (UnityEngine.Application.isEditor)//editor default scale factor is exceptionally high
                                                {
                                                    newPos = Vector3.zero;
                                                }
                                                var finalPos = CameraToDrag.transform.position + newPos;

                                                if (finalPos.y > TweakCamMinHeight && finalPos.y < TweakCamMaxHeight)
                                                {
                                                    CameraToDrag.transform.position = finalPos;
                                                }

                                                CamPos = CameraToDrag.transform.position;
                                                CamRot = CameraToDrag.transform.rotation;

                                                animating = true;
                                                movingBack = false;
                                            }
                                        }
                                        break;
                                }
                                break;
                            case CamState.NoControl:
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Without a clicked object, a touch whose total movement stayed under √5 counts as
                // a world tap through TouchedWorld, which is cleared at the start of every
                // LateUpdate.
                case TouchPhase.Ended:
                    if (lastClicked != null)
                    {
                        if (blockCurBuilding)
                        {
                            lastClicked.state = ClickControllerScript.ClickStates.ReleasedOff;
                        }
                        else
                        {
                            lastClicked.state = ClickControllerScript.ClickStates.Released;
                        }
                    }
                    else if (TouchedDelta.sqrMagnitude < 5)
                    {
                        TouchedWorld = true;
                    }

                    break;
            }
            // Kept for the next frame's Canceled test.
            LastTouch = t0.phase;
            if (ClickStatesSAreInvalid)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int i = ClickControllerScript.clickControls.Count - 1; i >= 0; --i)
                {
                    if (ClickControllerScript.clickControls[i] == null)
                    {
                        ClickControllerScript.clickControls.RemoveAt(i);
                    }
                }
            }
        }

        if (!animating)
        {
            CheckCamPos();
        }
        else
        {
            checkCameraBounds();
        }
    }

    /// <summary>
    /// Runs every Update and walks backwards so RemoveAt does not skip entries. Bonuses whose
    /// finishTime is strictly earlier than now are dropped.
    /// </summary>
    void UpdateCollectionBonuses()
    {
        for (int i = collectionBonuses.Count - 1; i >= 0; i--)
        {
            if (InternetChecker.dateTimeNow > collectionBonuses[i].finishTime)
            {
                collectionBonuses.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Wipes every Client key, then writes starting values with their offsets: raw level 214 (level
    /// 1), raw XP 159 (0 XP), and the Group_General starting balances plus 753 and 951.
    /// Group_General must have at least one entry. Also sets effect volume to 1.0 and music volume
    /// to 0.25.
    /// </summary>
    public static void LoadDefaults()
    {
        Client.DeleteAll();

        Instance.NewJob = false;
        Instance._PlayerLevel = 214;
        Instance._PlayerXP = 159;
        List<ViewableItem> items = GenericEditor.GetGroup("Group_General");
        Instance._PlayerSoftCurrency = items[0].GetPropInt("Starting Soft Currency") + 753;
        Instance._PlayerHardCurrency = items[0].GetPropInt("Starting Hard Currency") + 951;

        // write to device memory
        Client.SetInt("T Shirts", Instance._PlayerLevel);
        Client.SetInt("Softballs", Instance._PlayerXP);
        Client.SetInt("HandkerchiefID", Instance._PlayerSoftCurrency);
        Client.SetInt("SugarType", Instance._PlayerHardCurrency);

        Client.SetFloat("Options_FxVol", 1.0f);
        Client.SetFloat("Options_MusicVol", 0.25f);

        Debug.Log("Starting a new game");
    }

    /// <summary>
    /// A save without a Version key is treated as new, and LoadDefaults runs instead. Otherwise raw
    /// fields are read with fallbacks of 213, 159, 753 and 951 for missing keys, which read as
    /// level 0 and zero balances. Totals and flags are read only when present, event amounts by ID,
    /// and each list in the format its flag names.
    /// </summary>
    public void Load()
    {
        if (Client.HasKey("Version") == false)
        {
            LoadDefaults();
            return;
        }

        // get device memory
        if (Client.HasKey("Badadaboo"))
        {
            Instance.NewJob = Boolean.Parse(Client.GetString("Badadaboo"));
        }

        Instance._PlayerLevel = Client.GetInt("T Shirts", 213);
        Instance._PlayerXP = Client.GetInt("Softballs", 159);
        Instance._PlayerSoftCurrency = Client.GetInt("HandkerchiefID", 753);
        Instance._PlayerHardCurrency = Client.GetInt("SugarType", 951);
        Instance.MainBuildingLevel = Client.GetInt("MainBuildingLevel");
        if (Client.HasKey("OrangeTacos"))
        {
            Instance._PlayerTotalSoftCurrency = Client.GetInt("OrangeTacos");
        }

        if (Client.HasKey("NapkinStaples"))
        {
            Instance._PlayerTotalHardCurrency = Client.GetInt("NapkinStaples");
        }

        // Needs EventCurrencies from SetupGameData. Entries whose ID has no key keep their current
        // amount, and saved IDs not in the list are not read.
        foreach (var currency in Instance.EventCurrencies)
        {
            if (Client.HasKey(currency.ID))
            {
                currency.Amount = Client.GetInt(currency.ID);
            }
        }

        // deserialize list
        if (Client.HasKey("decorations"))
        {
            // True means SaveNow wrote the list with SerializeList; without the flag the text is
            // parsed with DeserializeList_Json.
            if (Client.GetBool("ConvertedSerializedFormat_decorations"))
            {
                Instance.decorations = Decoration.DeserializeList(Client.GetString("decorations"));
            }
            else
            {
                Instance.decorations = Decoration.DeserializeList_Json(Client.GetString("decorations"));
            }
        }

        if (Client.HasKey("concessions"))
        {
            if (Client.GetBool("ConvertedSerializedFormat_concessions"))
            {
                Instance.concessionDatas = ConcessionData.DeserializeList(Client.GetString("concessions"));
            }
            else
            {
                Instance.concessionDatas = ConcessionData.DeserializeList_Json(Client.GetString("concessions"));
            }
        }

        if (Client.HasKey("tasks"))
        {
            if (Client.GetBool("ConvertedSerializedFormat_tasks"))
            {
                Instance.taskDatas = TaskData.DeserializeList(Client.GetString("tasks"));
            }
            else
            {
                Instance.taskDatas = TaskData.DeserializeList_Json(Client.GetString("tasks"));
            }
        }

        if (Client.HasKey("quests"))
        {
            if (Client.GetBool("ConvertedSerializedFormat_quests"))
            {
                Instance.quests = Quest.DeserializeList(Client.GetString("quests"));
            }
            else
            {
                Instance.quests = Quest.DeserializeList_Json(Client.GetString("quests"));
            }
        }

        if (Client.HasKey("craftItems"))
        {
            if (Client.GetBool("ConvertedSerializedFormat_craftItems"))
            {
                Instance.craftItems = CraftItem.DeserializeList(Client.GetString("craftItems"));
            }
            else
            {
                Instance.craftItems = CraftItem.DeserializeList_Json(Client.GetString("craftItems"));
            }
        }

        // Collection bonuses have a single format and no flag.
        if (Client.HasKey("collectionBonuses"))
        {
            Instance.collectionBonuses = CollectionBonus.DeserializeList(Client.GetString("collectionBonuses"));
        }

        // Boolean.Parse throws on text other than true or false, in any letter case.
        if (Client.HasKey("SoundFXOn"))
        {
            Instance.SoundFXOn = Boolean.Parse(Client.GetString("SoundFXOn"));
        }
        if (Client.HasKey("MusicOn"))
        {
            Instance.MusicOn = Boolean.Parse(Client.GetString("MusicOn"));
        }

        if (Client.HasKey("HatesPizza"))
        {
            Instance.PlayerHasPurchased = Boolean.Parse(Client.GetString("HatesPizza"));
        }

        // A missing key defaults to the current InternetChecker time.
        QuestManager.nextTimeToUpdateRecurringQuestPool = new DateTime(Int64.Parse(Client.GetString("Quest_nextTimeToUpdateRecurringQuestPool", InternetChecker.dateTimeNow.Ticks.ToString())));

        Debug.Log("Loading save game");
    }

    /// <summary>
    /// Only schedules a write one second ahead; Update calls SaveNow when that time passes.
    /// </summary>
    public static void Save()
    {
        saveAtTime = Time.realtimeSinceStartup + 1f;
    }

    /// <summary>
    /// Without an instance, it only flushes Client. While crashAbortApplication is set it writes
    /// nothing, so flagged values never reach storage. It stores raw fields with their offsets, not
    /// getter values, which is what LoadGameData compares against. Empty lists delete their key,
    /// and Client.Ref.Save runs last, after the event managers save.
    /// </summary>
    public static void SaveNow()
    {
        if (Instance == null)
        {
            if (Client.Ref != null)
            {
                Client.Ref.Save();
            }
            return;
        }

        if (Instance.crashAbortApplication)
        {
            return;
        }

        // write to device memory
        Client.SetString("Badadaboo", Instance.NewJob.ToString());
        Client.SetInt("T Shirts", Instance._PlayerLevel);
        Client.SetInt("Softballs", Instance._PlayerXP);
        Client.SetInt("HandkerchiefID", Instance._PlayerSoftCurrency);
        Client.SetInt("SugarType", Instance._PlayerHardCurrency);
        Client.SetInt("OrangeTacos", Instance._PlayerTotalSoftCurrency);
        Client.SetInt("NapkinStaples", Instance._PlayerTotalHardCurrency);
        foreach (var currency in Instance.EventCurrencies)
        {
            Client.SetInt(currency.ID, currency.Amount);
        }

        // serialize list and write to device memory
        if (Instance.decorations.Count > 0)
        {
            string decorationsString = Decoration.SerializeList(Instance.decorations);
            Client.SetString("decorations", decorationsString);
            // Marks the text as SerializeList output, which steers Load to DeserializeList.
            Client.SetBool("ConvertedSerializedFormat_decorations", true);
        }
        else
        {
            Client.DeleteKey("decorations");
        }

        if (Instance.concessionDatas.Count > 0)
        {
            string concessionsString = ConcessionData.SerializeList(Instance.concessionDatas);
            Client.SetString("concessions", concessionsString);
            Client.SetBool("ConvertedSerializedFormat_concessions", true);
        }
        else
        {
            Client.DeleteKey("concessions");
        }

        if (Instance.taskDatas.Count > 0)
        {
            string tasksString = TaskData.SerializeList(Instance.taskDatas);
            Client.SetString("tasks", tasksString);
            Client.SetBool("ConvertedSerializedFormat_tasks", true);
        }
        else
        {
            Client.DeleteKey("tasks");
        }

        if (Instance.quests.Count > 0)
        {
            string questsString = Quest.SerializeList(Instance.quests);
            Client.SetString("quests", questsString);
            Client.SetBool("ConvertedSerializedFormat_quests", true);
        }
        else
        {
            Client.DeleteKey("quests");
        }

        if (Instance.craftItems.Count > 0)
        {
            string craftItemsString = CraftItem.SerializeList(Instance.craftItems);
            Client.SetString("craftItems", craftItemsString);
            Client.SetBool("ConvertedSerializedFormat_craftItems", true);
        }
        else
        {
            Client.DeleteKey("craftItems");
        }

        if (Instance.collectionBonuses.Count > 0)
        {
            string collectionBonusesString = CollectionBonus.SerializeList(Instance.collectionBonuses);
            Client.SetString("collectionBonuses", collectionBonusesString);
        }
        else
        {
            Client.DeleteKey("collectionBonuses");
        }

        Client.SetString("SoundFXOn", Instance.SoundFXOn.ToString());
        Client.SetString("MusicOn", Instance.MusicOn.ToString());

        Client.SetString("HatesPizza", Instance.PlayerHasPurchased.ToString());

        Client.SetString("Quest_nextTimeToUpdateRecurringQuestPool", QuestManager.nextTimeToUpdateRecurringQuestPool.Ticks.ToString());

        EventManager.m.SaveAllEventData();
        MicroEventManager.m.SaveAllMicroEventData();

        Client.Ref.Save();
    }

    /// <summary>
    /// Clears both the Client store and Unity's PlayerPrefs and saves each, then quits by default;
    /// Application.Quit has no effect in the Editor.
    /// </summary>
    public static void ResetSave(bool quit = true)
    {
        Debug.Log("resetting save");
        
        Client.DeleteAll();
        Client.Ref.Save();
		
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        if (quit)
        {
            Application.Quit();
        }
    }

	/// <summary>
	/// Set through setInput; gates the M key toggle and gameInput.Update.
	/// </summary>
	private bool inputOn = true;

	/// <summary>
	/// Set by MuteMusic and cleared by UnMuteMusic.
	/// </summary>
	private bool musicMuted;
	public bool doPush = true;
    private float TempCamMinHeight = 10f;// the minimum height the camera can go 
	private float TempCamMaxHeight = 50f; // the maximum height the camera can go
	private float TempCamMaxX = 1000f; // the 3d postion where the camera can't go past on the east side
    private float TempCamMinX; // the 3d postion where the camera can't go past on the west side
	private float TempCamMaxZ = 1000f; // the 3d postion where the camera can't go past on the north side
	private float TempCamMinZ; // the 3d postion where the camera can't go past on the south side
    /// <summary>
    /// TweakCamMinX and TweakCamMinZ are swapped with the Temp fields by ZoomCam, ZoomFollow and
    /// EndZoomCam; the pan clamp itself reads the Temp fields.
    /// </summary>
    public float TweakCamMinX;
    public float TweakCamMinZ;
    /// <summary>
    /// True after EndZoomCam(true). Scroll, pan, pinch, a new zoom or a scene load clears it, and
    /// while it holds, CheckCamPos eases toward movingBackPos and movingBackRot.
    /// </summary>
    private bool movingBack;
    Vector3 movingBackPos;
    Quaternion movingBackRot;

	/// <summary>
	/// Filled by SetupToolData, read by AdjustXP, and exposed through ExperienceTable.
	/// </summary>
	internal List<int> ExpTable = new List<int>();


	// Display Variables
    private Vector3 CamPos = Vector3.zero;
	private Quaternion CamRot = Quaternion.identity;

    /// <summary>
    /// The open range (TweakCamMinHeight, TweakCamMaxHeight) gates wheel zoom and pinch height,
    /// 10..50 by default; checkCameraBounds then applies its own 20..maxCamRange clamp.
    /// </summary>
    public float TweakCamMaxHeight = 50f;
    public float TweakCamMinHeight = 10f;
    
    public float TweakCamMaxX = 1000f;
    public float TweakCamMaxZ = 1000f;
    public bool CanRotateCam = true; //use this when we don't want the camera rotating

    /// <summary>
    /// Must have a Collider, since the look-point, pan and pinch raycasts all use it. LateUpdate
    /// finds it again by name when it is missing.
    /// </summary>
    public GameObject CameraDragPlane;
	/// <summary>
	/// The camera that all panning, zooming and glides move; LateUpdate finds Main Camera again
	/// when it is missing.
	/// </summary>
	public Camera CameraToDrag;

    /// <summary>
    /// Set to Normal in Awake and changed through SetCamState.
    /// </summary>
    public CamState camState;

    /// <summary>
    /// Starts as Canceled, so the first frame's Canceled test does not report a release.
    /// </summary>
    private TouchPhase LastTouch = TouchPhase.Canceled;

    public bool FirstTimePlay = false;

    public bool allLoaded;
    private Vector3 parkCamPos;
    private Quaternion parkCamRotation;

    internal string loadedLevelName;
    internal string lastLoadedLevelName;

    /// <summary>
    /// Static; every method here tests it before sending level, XP, currency or music updates to
    /// the park scene.
    /// </summary>
    public static ParkSceneScript parkSceneController;
    /// <summary>
    /// The controller that has owned touch 0 since it began; cleared on cancel, when a low-priority
    /// press is dropped to pan, or when a dragCam controller wins.
    /// </summary>
    public ClickControllerScript lastClicked;
    public ClickControllerScript lastDraggedOver;

    /// <summary>
    /// Sum of touch 0's movement since it began.
    /// </summary>
    private Vector2 TouchedDelta;
    public bool TouchedWorld;

    private GameObject CamLockObject;
    /// <summary>
    /// Backing field of Instance.
    /// </summary>
    public static MainControlScript RefPtr;
}
