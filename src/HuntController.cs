/*
 * Runs a timed duck or varmint shooting mini-game, and runs mission hunts (objectives, survival,
 * time trial) when miniGame is false. ChangeState steps through HuntState: initializing until
 * Update sees all bundles loaded, then weaponSelect, then play. In play, Update_StatePlay spawns
 * targets through updateDuckSpawns on a difficulty ramp and counts down maxPlayTime. When time
 * runs out, SetStateToResultsDelayed animates the HUD away and enters results, where the score
 * fills an XP bar that unlocks up to three reward crates. The static m, set in AWAKE, lets other
 * scripts call back in, and most members rely on singletons such as MiniGameManager.m,
 * BoostMangerScript.m and AUDIO.m.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RGSDK;
using UnityEngine;

/// <summary>
/// Overrides the MenuController hooks AWAKE, AllBundlesLoaded, Button_Pressed, BackButtonPressed
/// and OnLevelExit, and passes unhandled button names back to the base class.
/// </summary>
public class HuntController : MenuController
{
    #region constants

    const int gameOverTxtCharsPerLine = 26;
    const int txtObjectiveCharsPerLine = 45;
    /// <summary>
    /// Seconds the rare-animal popup stays after the intro camera zoom ends; CameraZoomInComplete
    /// schedules DestroyRareAnimalSprite with this delay.
    /// </summary>
    const float rareAnimalPopupDuration = 2f;
    const int tut_numBoostToGive = 5;
    const float cycleCurrentObjFrequency = 15;
    /// <summary>
    /// Share of the results XP bar filled per second of frame time. Because xpLerp starts at -0.25,
    /// the bar stays empty for about 0.25 / 0.15 ≈ 1.7 s, and filling it from 0 to 1 then takes
    /// about 6.7 s more.
    /// </summary>
    const float xpLerpFillSpeed = 0.15f;
    /// <summary>
    /// How many attack tips of each kind (dodge left, dodge right, block) freeze time; once a
    /// kind's counter reaches this, later tips of that kind only show their text without pausing.
    /// </summary>
    const int tipCountMax = 1;

    #endregion

    #region inspector
    /// <summary>
    /// Score and time-left HUD groups; ChangeState shows them only when entering play and hides
    /// them for every other state it enters.
    /// </summary>
    public GameObject hudScoreRoot;
    public GameObject hudTimeLeftRoot;
    /// <summary>
    /// Chooses the duck/varmint shoot path (true) over the mission path; AWAKE sets it true, and
    /// Start, WaitForReady, setupWeapon, SpawnAnimal, Update_StatePlay and CheckForGameOver branch
    /// on it.
    /// </summary>
    [HideInInspector]
    public bool miniGame = true;
    /// <summary>
    /// Boost-carrying prefabs picked by specialDuck while specialDuckTimer runs; duckBoostCall sets
    /// specialDuck from 0 to 3, so each cash array needs four entries.
    /// </summary>
    public GameObject[] duckPrefabsCash;
    /// <summary>
    /// Normal spawns use index 0 of the soft arrays: ducks in duck shoot, varmints otherwise.
    /// </summary>
    public GameObject[] duckPrefabsSoft;
    public GameObject[] varmintPrefabsSoft;
    public GameObject[] varmintPrefabsCash;
    /// <summary>
    /// Prize duck spawned in duck shoot once givePrizeDuck is set; spawning it restarts
    /// prizeDuckTimer at prizeDuckDelay.
    /// </summary>
    public GameObject duckPrefabBoost;
    public Transform xpBarFillFx;
    /// <summary>
    /// Set by Update when prizeDuckTimer runs out; cleared by the next duck-shoot spawn, which uses
    /// duckPrefabBoost.
    /// </summary>
    bool givePrizeDuck;
    /// <summary>
    /// Becomes true at the end of WaitForReady, after the weapons are attached and the animal AI
    /// and camera are enabled; AWAKE resets it.
    /// </summary>
    internal bool ready;
    /// <summary>
    /// Shared instance assigned in AWAKE; SetStateToResultsDelayed and the gamepad code reach the
    /// controller through it.
    /// </summary>
    public static HuntController m;
    public Camera HuntGuiCamera;
    public Tutorial tutBasics;
    public Tutorial tutShakingBush;
    public Tutorial tutDangerousHunts;
    public Tutorial tutRareAnimals;
    /// <summary>
    /// While any tutUseBoost field is non-null, SetScopeEnable keeps the scope off and leaves the
    /// fire button alone.
    /// </summary>
    public Tutorial tutUseBoost1;
    public Tutorial tutUseBoost2;
    public Tutorial tutUseBoost3;
    public Tutorial tutUseBoost4;
    public Tutorial tutUseBoost5;
    public Tutorial tutUseBoost6;
    public Tutorial tutUseBoost7;
    public Tutorial tutUseBoost8;
    #endregion

    #region fields
    /// <summary>
    /// Current phase. Only ChangeState writes it, and only after its exit and entry switches have
    /// run, so inside those switches it still holds the old state.
    /// </summary>
    public HuntState state;
    public Material xrayMaterial;
    public Material xrayCritMaterial;
    public Action<bool> OnShotMissOrDuckLeftLevel;
    public Action OnChangeStateToResults;
    /// <summary>
    /// Optional hook used by revealReward. It receives the crate index, whether the reward is
    /// granted and the looked-up properties, and its return value replaces them; returning null
    /// makes the reveal fail.
    /// </summary>
    public Func<int, bool, SerializableSortedStrings, SerializableSortedStrings> OnRevealRewardOverrideItem;
    public GameObject VFXbulletTrail;
    public GameObject VFXbulletTrailFat;
    public GameObject VFXclawSwipeTrail;
    public GameObject VFXboxAward;
    public GameObject VFXboxCollect;
    public GameObject VFXscore;
    public GameObject VFXguiImpact;
    public GameObject RoastDuckModel;
    public GameObject BurntDuckModel;
    /// <summary>
    /// Height of the scene object named Ground, or 0 without one; when miniGame is false, Start
    /// moves every spawn point to it.
    /// </summary>
    [HideInInspector]
    public float FloorHeight;
    public GameObject shadowBlobBeaver;
    public GameObject shadowBlobSmall;
    public GameObject navBotPrefab;
    /// <summary>
    /// Extra percent of each kill's multiplied base score, kept between 0 and 100 by
    /// setScoreBonusPercent.
    /// </summary>
    int scoreBonusPercent;
    [HideInInspector]
    public bool XRayBoostOn;
    [HideInInspector]
    public bool SteadyShotBoostOn;
    [HideInInspector]
    public bool DoubleDamageBoostOn;
    [HideInInspector]
    public bool SilenceBoostOn;
    [HideInInspector]
    public bool InvulnerableBoostOn;
    [HideInInspector]
    public bool TimeSlowBoostOn;
    [HideInInspector]
    public bool NoReloadBoostOn;
    [HideInInspector]
    public bool Scope2xBoostOn;
    [HideInInspector]
    public bool AnimalCallBoostOn;
    public Transform ChainLightningBoostTrans;
    public Transform FreezeTimeBoostTrans;
    public Transform IceShotBoostTrans;
    public Transform ExplosionBoostTrans;
    public BoostGuiButtonShakeScript ChainLightningGUIShakeScript;
    public BoostGuiButtonShakeScript FreezeTimeGUIShakeScript;
    public BoostGuiButtonShakeScript IceShotGUIShakeScript;
    public BoostGuiButtonShakeScript ExplosionGUIShakeScript;
    /// <summary>
    /// Set by SpawnAnimal when it spawns a flyer or an animal named rabbit, hare or turkey.
    /// </summary>
    [HideInInspector]
    public bool birdVarmintHunt;
    /// <summary>
    /// UI nodes looked up by child name in AWAKE and toggled by ChangeState, SetScopeEnable and the
    /// slow-motion code.
    /// </summary>
    GameObject uiPlay_main;
    GameObject uiPlay_hpBarRoot;
    GameObject uiPlay_objectiveRoot;
    GameObject uiPlay_scopedView;
    GameObject uiPlay_unscopedView;
    GameObject uiPause_root;
    GameObject uiPause_main;
    GameObject uiPause_exitConfirm;
    GameObject uiPause_boostPurchase;
    GameObject uiOver_objectivesComplete;
    public GameObject uiWeaponSelectRoot;
    public GameObject uiResultsRoot;
    public tk2dTextMesh gunZoomText;
    public Transform resultScore;
    public Transform resultXp;
    public Transform resultCash;
    public tk2dClippedSprite resultXpBar;
    /// <summary>
    /// Three entries each, one per reward crate. Crate i lights up when the XP bar passes (i+1)/3
    /// and can then be opened.
    /// </summary>
    public GameObject[] resultBoxes;
    public tk2dSprite[] resultFrames;
    public GameObject[] resultRewards;
    public GameObject leaderBoardButton;
    public GameObject facebookButton;
    /// <summary>
    /// Fetched by button name in AWAKE through GetButton.
    /// </summary>
    ReportButton btnPauseResume;
    ReportButton btnReload;
    ReportButton btnFire;
    ReportButton btnScopeInOut;
    ReportButton btnStrafeLeft;
    ReportButton btnStrafeRight;
    ReportButton btnDodgeLeft;
    ReportButton btnDodgeRight;
    ReportButton btnDodgeBlock;
    ReportButton btnGalleryPrizes;
    ReportButton btnResultsContextual;
    /// <summary>
    /// True while the scope view is on; only SetScopeEnable writes it, and only after applying its
    /// checks.
    /// </summary>
    [HideInInspector]
    public bool scoped;
    /// <summary>
    /// Scope state remembered when a reload or slow motion begins; WeaponReloadEnd turns the scope
    /// back on if it was set, while StopSloMo clears it.
    /// </summary>
    bool wasScoped;
    /// <summary>
    /// Created in AWAKE; SpawnAnimal parents living animals under the first, and AnimalKilled moves
    /// corpses under the second.
    /// </summary>
    Transform animalsAliveContainer;
    Transform animalsKilledContainer;
    /// <summary>
    /// Time-trial seconds remaining; CheckForGameOver ends the mission when it reaches 0 or less,
    /// and UpdateMissionTimerText formats it.
    /// </summary>
    float missionTimer;
    string gameOverTxt;
    /// <summary>
    /// Seconds Update_StateGameOver waits before handing the score on. Entering gameOver sets it to
    /// 0, and MissionOver then sets 2.5.
    /// </summary>
    float gameOverUiDelay;
    bool gameOver_showAddMoreTimePrompt;
    bool gameOver_didShowAddTimePrompt;
    bool gameOver_showObjectivesCompleteUI;
    StatsMesh hpBar;
    bool gettingAttacked;
    [HideInInspector]
    public HuntCamera huntCam;
    internal Transform weaponNode;
    AnimalSpawnPoint[] spawnPoints;
    AnimalExitPoint[] exitPoints;
    public projectileWeapon currentWeapon;
    public projectileWeapon otherWeapon;
    MissionObjective currentObjective;
    tk2dTextMesh txtObjective;
    tk2dTextMesh txtTimer;
    tk2dSprite rareAnimalSpawned;
    KillCountDisplayManager killCountDisplay;
    /// <summary>
    /// Animal currently attacking, read by the attack-tip coroutine; its corpse is kept in
    /// angryAnimalCorpse and sent off screen when the next attacker or corpse takes its place.
    /// </summary>
    AnimalAi _angryAnimal;
    AnimalAi angryAnimalCorpse;
    float timeSlowTimeScale;
    Transform boostTutorialDimmer;
    bool isDangerousHuntTutorial;
    /// <summary>
    /// Set when the mission's rare-animal roll succeeds; CO_ShowEarlyTutorials shows the
    /// rare-animal tutorial only then.
    /// </summary>
    bool rareAnimalDidSpawn;
    public BoxCollider WaterBoxCollider;
    /// <summary>
    /// Shot and reward statistics, reset by duckStatsInit and logged by debugPrintDuckStats.
    /// </summary>
    public int shotsFired;
    public int shotsHit;
    public int ducksKilled;
    public int totalBet;
    public float wonSoft;
    public float wonCash;
    public int wonBoosts;
    /// <summary>
    /// Score shown on the HUD and used for rewards, the XP target and achievements.
    /// realDuckHuntScore copies it after each scoring kill and is the value posted to the
    /// leaderboard and the social share.
    /// </summary>
    public int duckHuntScore;
    public int realDuckHuntScore;
    /// <summary>
    /// Game-time seconds played, grown each play frame while freezeTimer is 0 or less; play ends
    /// when it reaches maxPlayTime.
    /// </summary>
    float timePlaying;
    float maxPlayTime;
    internal float timeStartedGame;
    Transform timeLeftLabel;
    /// <summary>
    /// Spawns counted for the difficulty ramp, where lerpHard = numDucksSpawned / NumDuckMaxDiff.
    /// </summary>
    int numDucksSpawned;
    public int spawnDuckID;
    /// <summary>
    /// Countdown set by testReverseTime and reduced each frame in Update.
    /// </summary>
    public float reverseTimer;
    /// <summary>
    /// While this is above 0, timePlaying does not grow, so the time limit stops running.
    /// </summary>
    public float freezeTimer;
    /// <summary>
    /// Once spawnQuick sets this, updateDuckSpawns uses a 0.1 s delay and a cap of 50 alive instead
    /// of the difficulty values.
    /// </summary>
    bool spawnQuickBool;
    /// <summary>
    /// Seconds left in which new spawns use the boost-carrying prefab at index specialDuck; Update
    /// resets specialDuck to -1 when it expires.
    /// </summary>
    float specialDuckTimer;
    Transform score;
    /// <summary>
    /// Size of duckList after the last spawn or removal; a timed spawn happens only while it is
    /// below the alive cap.
    /// </summary>
    int ducksActive;
    /// <summary>
    /// Total spawns. In the varmint game, the first two timed respawns use the difficulty delay
    /// instead of the fixed 3 s.
    /// </summary>
    int numSpawned;
    /// <summary>
    /// Difficulty from 0 (easy) to 1 (hard), recomputed at the start of every updateDuckSpawns
    /// call.
    /// </summary>
    [HideInInspector]
    public float lerpHard;
    public GameObject BoostExplosionDuckBoostFXPrefab;
    public GameObject BoostFreezeDuckBoostFXPrefab;
    public GameObject BoostIceShotDuckBoostFXPrefab;
    public GameObject BoostChainLightningDuckBoostFXPrefab;
    GameObject duckContainer;
    /// <summary>
    /// Data of the running mini game from MiniGameManager, read by string keys for limits,
    /// thresholds, reward groups and cooldowns.
    /// </summary>
    ViewableItem miniGameData;
    public tk2dSprite crossHairWide;
    public tk2dSprite crossHairPrecise;
    /// <summary>
    /// Wide-crosshair scale captured in findCrossHair; setReticleScaleUp multiplies it.
    /// </summary>
    [HideInInspector]
    public Vector3 shotgunCrosshairBaseScale;
    float currentObjCycleTimer;
    float fps;
    float smoothFPS;
    Vector3 oldMousePos;
    float timePlayingRealTime;
    bool collectedGameOver;
    /// <summary>
    /// Results-bar progress that Update animates toward xpLerpTarg; the target is the score divided
    /// by three times the prize threshold, clamped to 0–1.
    /// </summary>
    internal float xpLerp;
    float xpLerpTarg;
    /// <summary>
    /// Number of crates that can be opened, from 0 to 3; crate index i opens only when i is below
    /// this.
    /// </summary>
    int cratesCanOpen;
    /// <summary>
    /// Set when SetStateToResultsDelayed starts so the sequence does not run twice; it also stops
    /// real play time from growing.
    /// </summary>
    internal bool goingToResultsState;
    int tipCount_dodgeR;
    int tipCount_dodgeL;
    int tipCount_block;
    /// <summary>
    /// Leading bullet icons hidden so the clip fills the last slots: 13 icons and a clip of 5 give
    /// 8, leaving icons 8–12 for ammo.
    /// </summary>
    int bulletIdxOffset;
    /// <summary>
    /// Slow-motion flag read by Update and DoSoundEvent; StartSloMo sets it together with slowMo,
    /// and StopSloMo clears both.
    /// </summary>
    [HideInInspector]
    public bool sloMo;
    [HideInInspector]
    public float sloMoTime;
    /// <summary>
    /// Unscaled seconds accumulated by Update; StartSloMo resets it to 0.
    /// </summary>
    [HideInInspector]
    public float sloMoRealTime;
    [HideInInspector]
    public float sloMoRealDelta;
    /// <summary>
    /// Length of the current slow-motion shot, taken from the projectile's bullet travel time.
    /// </summary>
    [HideInInspector]
    public float sloMoTotalTime;
    /// <summary>
    /// Value returned by HuntCamera.m.doDodge; the dodge handlers ignore requests while it is above
    /// 0.
    /// </summary>
    [HideInInspector]
    public float dodgeTimer;
    [HideInInspector]
    public float injuredTimer;
    /// <summary>
    /// Ducks or varmints spawned by updateDuckSpawns. An entry leaves when its duck is reported
    /// dead, and the list's size drives the alive cap.
    /// </summary>
    public List<AnimalAi> duckList = new List<AnimalAi>();
    public float chanceExplodePickup = 10f;
    public float chanceLightningPickup = 25f;
    public float chanceNoReloadPickup = 30f;
    public float chanceFreezeTimePickup = 10f;
    public float chanceScoreX2Pickup = 25f;
    /// <summary>
    /// The first prize duck comes 25 s into the scene, counted by Update in any state, and later
    /// ones come prizeDuckDelay after each prize spawn.
    /// </summary>
    float prizeDuckTimer = 25f;
    float prizeDuckDelay = 45f;
    public bool useAccelSloMoTime = true;
    /// <summary>
    /// Animals from SpawnAnimal that are still alive; AnimalKilled removes them, and pause, play,
    /// sound events and the game-over checks walk this list.
    /// </summary>
    [HideInInspector]
    public List<AnimalAi> animalsAlive = new List<AnimalAi>();
    /// <summary>
    /// Every animal spawned by SpawnAnimal, kept for the x-ray passes.
    /// </summary>
    public List<AnimalAi> allAnimals = new List<AnimalAi>();
    public bool testDeviceInput = true;
    ObjectiveDisplay[] pause_objectives = new ObjectiveDisplay[3];
    float gameOverTimer = 5f;
    List<GameObject> gameOver_windows = new List<GameObject>();
    List<GameObject> gameOver_objectives = new List<GameObject>();
    /// <summary>
    /// HUD ammo icons named Bullet0 to Bullet12, found in AWAKE.
    /// </summary>
    GameObject[] bullets = new GameObject[13];
    /// <summary>
    /// Per-animal spawn counts in survival mode, used to pick the least-spawned kind next.
    /// </summary>
    Dictionary<AnimalData, int> spawnCount = new Dictionary<AnimalData, int>();
    bool shootingDucks = true;
    /// <summary>
    /// Copied into numDucks in AWAKE. Once numDucks is 0 or less, updateDuckSpawns stops spawning
    /// and enters results after the last active duck is gone.
    /// </summary>
    int totalNumSpawnDucks = 100;
    /// <summary>
    /// Spawns needed to reach full difficulty; setupGamePlayStats replaces it with the data value
    /// or a per-mode default.
    /// </summary>
    int NumDuckMaxDiff = 60;
    int numDucksPerBoost = 13;
    /// <summary>
    /// Index into the cash prefab arrays, or -1 when no boost duck is active.
    /// </summary>
    int specialDuck = -1;
    int numDucks = 100;
    float spawnTimer = 1f;
    /// <summary>
    /// Easy and hard ends of the spawn-delay and alive-cap ramps. With the duck defaults at
    /// lerpHard 0.5, the delay lerps to 2.35 s and the cap to 8.
    /// </summary>
    float maxSpawnDelayEasy = 3f;
    float maxSpawnDelayHard = 0.5f;
    public float maxSpawnDelayEasyDuck = 4f;
    public float maxSpawnDelayHardDuck = 0.7f;
    public float maxSpawnDelayEasyVarmint = 5f;
    public float maxSpawnDelayHardVarmint = 0.5f;
    int maxAliveEasy = 2;
    int maxAliveHard = 10;
    public int maxAliveEasyDuck = 4;
    public int maxAliveHardDuck = 12;
    public int maxAliveEasyVarmint = 3;
    public int maxAliveHardVarmint = 8;
    /// <summary>
    /// The varmint popup wait lerps from 8 s down to 3 s with difficulty and is stored in
    /// varmintPopupWaitTime.
    /// </summary>
    public float popupTimeEasy = 8f;
    public float popupTimeHard = 3f;
    public int maxDiffNumSpawnDuck = 50;
    public int maxDiffNumSpawnVarmint = 40;
    public float duckStartSpeedMult = 0.35f;
    [HideInInspector]
    public float varmintPopupWaitTime = 5f;
    int objectiveIdx = -1;
    /// <summary>
    /// -1 means there was no previous play frame, so the first play frame counts deltaTime instead
    /// of a real-time difference.
    /// </summary>
    float timeLastFrame = -1f;
    bool tutorial_allowPauseFromAppLostFocus = true;
    /// <summary>
    /// Time scale saved on pause and restored on play; values of 0 or less are replaced by 1 so
    /// that resuming does not leave time stopped.
    /// </summary>
    float oldTimeScale = 1f;
    float dodgeTime = 0.8f;
    [HideInInspector]
    public float myTimeScale = 1f;
    [HideInInspector]
    public float myTimeDelta = 1f;
    /// <summary>
    /// Slow-motion scales. setSloMoSpeed starts at 0.015, or at 0.015 × 0.03 = 0.00045 when
    /// useAccelSloMoTime is on, and Update then eases the scale toward 0.05 by 2% of the gap each
    /// frame.
    /// </summary>
    float sloMoTimeScale = 0.015f;
    float sloMoTimeScaleFast = 0.05f;
    #endregion

    #region enums

    /// <summary>
    /// Phases of the hunt scene; ChangeState runs exit code for the old phase and entry code for
    /// the new one.
    /// </summary>
    public enum HuntState
    {
        initializing,
        weaponSelect,
        play,
        pause,
        gameOver,
        results
    }

    /// <summary>
    /// Kinds of event passed to living animals by DoSoundEvent.
    /// </summary>
    public enum events
    {
        sound,
        gunShot,
        animalCall,
        animalDeath,
    }

    #endregion

    #region public properties
    /// <summary>
    /// True from StartSloMo until StopSloMo; it blocks pausing and scoping and holds back
    /// Update_StateGameOver.
    /// </summary>
    public bool slowMo
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Animal currently attacking the player; SetAngryAnimal sets it, and the attack-tip coroutine
    /// stops once it is null or no longer attacking.
    /// </summary>
    [HideInInspector]
	public AnimalAi angryAnimal
	{
		get { return _angryAnimal; }
		set { _angryAnimal = value; }
	}
    #endregion

    /// <summary>
    /// Clears the stats for a new mini game; Start calls it before the first spawn.
    /// </summary>
    void duckStatsInit()
    {
        shotsFired = 0;
        shotsHit = 0;
        ducksKilled = 0;
        wonSoft = 0;
        wonCash = 0;
        wonBoosts = 0;
        duckHuntScore = realDuckHuntScore = 0;
        timePlaying = 0f;

        spawnDuckID = 0;
        numDucksSpawned = 0;
    }

    public void duckStatsShoot()
    {
        shotsFired++;
    }
    public void duckStatsShotHit()
    {
        shotsHit++;
    }

    public void duckStatsKilled()
    {
        ducksKilled++;
    }

    /// <summary>
    /// Logs the shot and reward stats when the duck budget runs out.
    /// </summary>
    void debugPrintDuckStats()
    {
        Debug.LogWarning(" === DUCK SHOOT STATS === ");
        Debug.Log(" === shots Fired = " + shotsFired);
        Debug.Log(" === shots Hit = " + shotsHit);
        Debug.Log(" === ducks Killed = " + ducksKilled);
        Debug.Log(" === Boosts collected = " + wonBoosts);
        Debug.Log(" === won Soft currency = " + wonSoft);
        Debug.Log(" === won Cash currency = " + wonCash);
    }

    /// <summary>
    /// Test hook; Update counts the 3 s down.
    /// </summary>
    void testReverseTime()
    {
        reverseTimer = 3f;
    }

    /// <summary>
    /// Stops the time limit for 8 s by setting freezeTimer, and plays a sound when AUDIO.m, FX.m
    /// and the clip all exist.
    /// </summary>
    public void testfreezeTime()
    {
        freezeTimer = 8;
        if(AUDIO.m != null && FX.m != null && FX.m.sfx_timeFreeze != null)
        {
            AUDIO.m.playMenuSound(FX.m.sfx_timeFreeze);
        }
    }

    /// <summary>
    /// Test hook that links the scene objects named pointOne and pointTwo with a bolt.
    /// </summary>
    void testLightning()
    {
        GameObject one = GameObject.Find("pointOne");
        GameObject two = GameObject.Find("pointTwo");
        chainLightning(one, two);
    }

    /// <summary>
    /// Spawns FX.m's lightning bolt at t1 and aims it at t2; nothing happens when FX.m, the prefab
    /// or either end is missing.
    /// </summary>
    public void chainLightning(GameObject t1, GameObject t2)
    {
        if(FX.m != null && FX.m.vfx_lightningBolt != null && t1 != null && t2 != null)
        {
            GameObject newObj = (GameObject)Instantiate(FX.m.vfx_lightningBolt, t1.transform.position, Quaternion.identity);
            if (newObj != null)
            {
                LightningBolt newLightning = newObj.GetComponent<LightningBolt>();
                if (newLightning != null)
                {
                    Debug.LogWarning("chainLightning() Created OK t1=" + t1.name + "   t2=" + t2.name);
                    newLightning.initLightning(t1.transform, t2.transform, 0.4f, 0.7f);
                }
            }
            else
            {
                Debug.LogWarning("chainLightning() NOT created");
            }
        }
    }

    void spawnQuick()
    {
        spawnQuickBool = true;
    }

    /// <summary>
    /// Sends ducks back toward the centre. A duck moving further from x = 0 is turned around and
    /// its target x is mirrored: a duck at x = 5 facing +x with target (12, 3, 0) ends up facing -x
    /// with target (-12, 3, 0). Ducks already heading inward are left alone.
    /// </summary>
    void ducksTurnBack()
    {
        if (duckContainer != null)
        {
            AnimalAi[] allDucks = duckContainer.GetComponentsInChildren<AnimalAi>();
            foreach (AnimalAi duck in allDucks)
            {
                Vector3 fwd = duck.gameObject.transform.forward;
                bool doFlip = false;
                if (fwd.x > 0)
                {
                    if (duck.gameObject.transform.position.x > 0)
                    {
                        doFlip = true;
                    }
                }
                if (fwd.x < 0)
                {
                    if (duck.gameObject.transform.position.x < 0)
                    {
                        doFlip = true;
                    }
                }
                if (doFlip)
                {
                    fwd = -fwd;
                    duck.gameObject.transform.forward = fwd;
                    duck.currentTargetPos = new Vector3(-duck.currentTargetPos.x, duck.currentTargetPos.y, duck.currentTargetPos.z);
                }
            }
        }
    }
    /// <summary>
    /// NoReload turns the ducks back. ScoreX2, ChainLightning, FreezeTime and Explosion select cash
    /// prefab 0, 1, 2 or 3 for the next 10 s of spawns; other values do nothing.
    /// </summary>
    public void duckBoostCall(DuckBoostFXType OneToTurnOn)
    {
        switch (OneToTurnOn)
        {
            case DuckBoostFXType.NoReload:
                ducksTurnBack();
                break;
            case DuckBoostFXType.ScoreX2:
                specialDuck = 0;
                specialDuckTimer = 10f;
                break;
            case DuckBoostFXType.ChainLightning:
                specialDuck = 1;
                specialDuckTimer = 10f;
                break;
            case DuckBoostFXType.FreezeTime:
                specialDuck = 2;
                specialDuckTimer = 10f;
                break;
            case DuckBoostFXType.Explosion:
                specialDuck = 3;
                specialDuckTimer = 10f;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Refreshes the HUD score text
    /// </summary>
    void updateScore()
    {
        // Does nothing until Start has found the ScoreLabel object.
        if(score == null)
        {
            return;
        }
        // Shows at least one digit with group separators: 0 shows as 0 and 12345 as 12,345, with
        // the separator taken from the current culture.
        string hudScore = String.Format("{0:###,##0}", duckHuntScore);
        score.SetText(hudScore);
    }

    /// <summary>
    /// Fills the spawn ramp and time limit from the mini-game data when present, otherwise from the
    /// per-mode inspector defaults.
    /// </summary>
    void setupGamePlayStats()
    {
        if(MiniGameManager.m == null)
        {
            // Without a MiniGameManager, the scene object is switched off.
            gameObject.SetActive(false);
            return;
        }
        if (miniGameData != null)
        {
            // Ranges are read as [easy, hard]; a limit of 2 minutes gives maxPlayTime 120 s.
            maxPlayTime = miniGameData["Time Limit in Minutes"].Float() * 60f;
			maxSpawnDelayEasy = miniGameData["Spawn Delay"].FloatRange()[0];
			maxSpawnDelayHard = miniGameData["Spawn Delay"].FloatRange()[1];
			maxAliveEasy = miniGameData["Max Alive"].IntRange()[0];
			maxAliveHard = miniGameData["Max Alive"].IntRange()[1];
			NumDuckMaxDiff = miniGameData["Max Difficulty After Number Of Kills"].Int();
        }
        else
        {
            if(MiniGameManager.m.duckShoot)
            {
                maxSpawnDelayEasy = maxSpawnDelayEasyDuck;
                maxSpawnDelayHard = maxSpawnDelayHardDuck;
                maxAliveEasy = maxAliveEasyDuck;
                maxAliveHard = maxAliveHardDuck;
                NumDuckMaxDiff = maxDiffNumSpawnDuck;
            }
            else
            {
                maxSpawnDelayEasy = maxSpawnDelayEasyVarmint;
                maxSpawnDelayHard = maxSpawnDelayHardVarmint;
                maxAliveEasy = maxAliveEasyVarmint;
                maxAliveHard = maxAliveHardVarmint;
                NumDuckMaxDiff = maxDiffNumSpawnVarmint;
            }
        }

        // The default branch does not set maxPlayTime, so a missing or non-positive limit falls
        // back to 120 s.
        if (maxPlayTime <= 0)
        {
            maxPlayTime = 120f;
        }
    }

    void changeStateResults()
    {
        ChangeState(HuntState.results);
    }
    
    /// <summary>
    /// Values outside 0–100 become 0, so 150 and -5 both give no bonus.
    /// </summary>
    public void setScoreBonusPercent(int bonus)
    {
        if(bonus >= 0 && bonus <= 100)
        {
            scoreBonusPercent = bonus;
        }
        else
        {
            scoreBonusPercent = 0;
        }
    }

    /// <summary>
    /// Called each play frame with deadDuck null to run the timed spawn, and with a duck's object
    /// when it is killed (shot true) or leaves. forceSpawn spawns regardless of timer and cap.
    /// Scoring, the alive cap and the remaining budget are all handled here. Returns the new
    /// AnimalAi, or null when nothing spawned.
    /// </summary>
    public AnimalAi updateDuckSpawns(GameObject deadDuck, bool shot, bool forceSpawn = false)
    {
        // Difficulty ramp: 30 spawns with NumDuckMaxDiff 60 give 0.5.
        lerpHard= numDucksSpawned / (float)NumDuckMaxDiff;
        lerpHard = Mathf.Clamp01(lerpHard);
        float curSpawnDelay = Mathf.Lerp(maxSpawnDelayEasy, maxSpawnDelayHard, lerpHard);
        float curMaxAlive = Mathf.Lerp(maxAliveEasy, maxAliveHard, lerpHard);
        varmintPopupWaitTime = Mathf.Lerp(popupTimeEasy, popupTimeHard, lerpHard);
        // The cap is truncated, so a lerped cap of 7.6 allows 7 alive.
        int maxDucksAlive = (int)curMaxAlive;
        if (spawnQuickBool)
        {
            curSpawnDelay =0.1f;
            maxDucksAlive = 50;
        }

        // Kills reach quests and achievements before the state check, so they still count after
        // play has ended.
        if(shot)
        {
            QuestManager.OnAnimalKilled(deadDuck);
            Achievements.OnAnimalKilled(deadDuck);
        }
        if (state == HuntState.results || state == HuntState.gameOver)
        {
            return null;
        }
        // Budget spent: go to results once every active duck is gone, otherwise keep waiting.
        if (numDucks <= 0)
        {
            if (ducksActive <= 0)
            {
                Debug.LogWarning("updateDuckSpawns() DUCK HUNT GAME OVER, NO MORE DUCKS! ");
                debugPrintDuckStats();
                ChangeState(HuntState.results);
            }
            return null;
        }
        bool immediateSpawn = false;
        if (deadDuck != null)
        {
            AnimalAi deadDuckAi = deadDuck.GetComponentInChildren<AnimalAi>();

            if (shot)
            {
                // Score for a kill is the base killScore (100 when unset or with no AI) times the
                // score-2x multiplier. To that are added 10 per multiplier for rainMaker, the
                // bonus percent of the multiplied base, and 10 per streak kill times the
                // multiplier. A base of 150 doubled gives 300; +20 for rainMaker, +30 at a 10%
                // bonus and +80 for a streak of 4 make 430.
                int scoreMultiplier = 1;
				if (BoostMangerScript.m.Score2xActive)
				{
					scoreMultiplier = 2;
				}

                int scoreFromKill = 100;
                if (deadDuckAi != null && deadDuckAi.killScore > 0)
                {
                    scoreFromKill = deadDuckAi.killScore;
                }
				int totalScoreFromKill = scoreFromKill * scoreMultiplier;

                duckHuntScore += totalScoreFromKill;

                if (currentWeapon.ability == projectileWeapon.weaponAbility.rainMaker)
                {
                    duckHuntScore += 10 * scoreMultiplier;
                }

                if (scoreBonusPercent > 0)
                {
                    // Multiplication happens before the integer division, so 150 × 15 / 100 adds
                    // 22.
                    duckHuntScore += totalScoreFromKill * scoreBonusPercent/100;
                }
                
                if(KillStreakScript.m != null && KillStreakScript.m.CurKillStreak > 0)
                {
                    duckHuntScore += (KillStreakScript.m.CurKillStreak * 10) * scoreMultiplier;
                }

                updateScore();
                realDuckHuntScore = duckHuntScore;
            }
            // The dead duck frees a slot; if the list is now under the cap, a replacement spawns
            // at once.
            if (deadDuckAi != null)
            {
                duckList.Remove(deadDuckAi);
            }
            ducksActive = duckList.Count;
            if (ducksActive < maxDucksAlive)
            {
                immediateSpawn = true;
            }
        }
        else
        {
            // Timed path: counts down by frame time. When the timer runs out and the list is under
            // the cap, it spawns and resets the timer: the first two varmint spawns use the
            // difficulty delay, everything else waits 3 s.
            spawnTimer -= Time.deltaTime;
            if ((spawnTimer <= 0 && ducksActive < maxDucksAlive) || immediateSpawn)
            {
                immediateSpawn = true;
                if (!MiniGameManager.m.duckShoot && numSpawned < 2)
                {
                    spawnTimer = curSpawnDelay;
                }
                else 
                {
                    spawnTimer = 3f;
                }                
            }
        }
        if (forceSpawn)
        {
            immediateSpawn = true;
        }
        
        if (immediateSpawn)
        {
            numDucksSpawned++;

            Debug.Log("difficulty =" + lerpHard + "   numSpawned=" + numDucksSpawned+ "   spawnDelay "+ curSpawnDelay);
            
            AnimalSpawnPoint spawnPt;
            bool thisDuckIsPopup = false;
            // Duck shoot uses non-popup spawn points in any zone; varmints use popup points half
            // of the time.
            if (MiniGameManager.m.duckShoot)
            {
                thisDuckIsPopup = false;
                int closestZone = 0;
                spawnPt = getAnySpawnPoint(thisDuckIsPopup, closestZone);
            }
            else
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    thisDuckIsPopup = true;
                }
                spawnPt = getAnySpawnPoint(thisDuckIsPopup);
            }

            Vector3 spawnPosition = spawnPt.transform.position;

            GameObject duckPrefab = duckPrefabsSoft[0];
            if (!MiniGameManager.m.duckShoot)
            {
                duckPrefab = varmintPrefabsSoft[0];
            }
            // A running boost window replaces the normal prefab with the cash prefab at
            // specialDuck.
            if (specialDuckTimer > 0)
            {
                if (MiniGameManager.m.duckShoot)
                {
                    duckPrefab = duckPrefabsCash[specialDuck];

                }
                else
                {
                    duckPrefab = varmintPrefabsCash[specialDuck];
                }
            }

            // In duck shoot, the prize duck takes priority over any other prefab and restarts the
            // prize countdown.
            if (givePrizeDuck && MiniGameManager.m.duckShoot)
            {
                givePrizeDuck = false;
                duckPrefab = duckPrefabBoost;
                prizeDuckTimer = prizeDuckDelay;
            }
            GameObject newBird = (GameObject)Instantiate(duckPrefab, spawnPosition, spawnPt.transform.rotation);
            if (newBird != null)
            {
                // Faces the spawn point's direction; ducks are doubled in size and varmints kept
                // at scale 1.
                newBird.transform.forward = spawnPt.transform.forward;
                if (MiniGameManager.m.duckShoot)
                {
                    newBird.transform.localScale = new Vector3(2f, 2f, 2f);
                }
                else
                {
                    newBird.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                AnimalAi newDuckAi = newBird.GetComponent<AnimalAi>();
                newDuckAi.enabled = true;
                newDuckAi.popup = thisDuckIsPopup;
                if (thisDuckIsPopup)
                {
                    // Popup varmints start in the popup state instead of their default.
                    newDuckAi.changeState(AnimalAi.animalStates.varmintShootPopup);
                }
                newDuckAi.spawnPoint = spawnPt;
                duckList.Add(newDuckAi);

                numSpawned++;
                ducksActive++;

                ducksActive = duckList.Count;

                // The container is created on the first spawn; ducksTurnBack finds the ducks
                // through it.
                if(duckContainer == null)
                {
                    duckContainer = new GameObject("duckContainer");
                    duckContainer.transform.position = Vector3.zero;
                }
                if(duckContainer != null)
                {
                    newBird.transform.parent = duckContainer.transform;
                }

                return newDuckAi;
            }
        }

        return null;
    }

    #region MenuController overrides
    /// <summary>
    /// Sets up the scene before Start: reads the mini-game data, tunes spawning, and sets m before
    /// base.AWAKE runs. It then fetches buttons and UI nodes by name and creates the animal
    /// containers. Without a MiniGameManager, the object is switched off and nothing else runs.
    /// </summary>
    protected override void AWAKE()
    {
        if (MiniGameManager.m == null)
        {
            gameObject.SetActive(false);
            return;
        }
        miniGameData = MiniGameManager.m.currentMiniGameData;

        if(leaderBoardButton == null)
        {
            leaderBoardButton = GameObject.Find("Leaderboards");
        }
        // The social and leaderboard buttons follow connectivity now and on later changes;
        // OnDestroy removes the handlers.
        bool online = InternetChecker.m.hasInternet;
        facebookButton.SetActive(online);
        leaderBoardButton.SetActive(online);

        InternetChecker.OnConnectionEstablishedCallback += onInternetStatusChanged;
        InternetChecker.OnConnectionFailedCallback += onInternetStatusChanged;

        ready = false;
        miniGame = true;
        // Fresh spawn budget and time-limit settings for this scene.
        numDucks = totalNumSpawnDucks;
        freezeTimer = 0;
        setupGamePlayStats();
        m=this;
        base.AWAKE();
        if(miniGameData == null)
        {
            Debug.LogError("tooldata miniGameData == null !!!!!!");
        }


        SetStartingMenu(this,false);
        huntCam = (HuntCamera)FindObjectOfType(typeof(HuntCamera));
        INPUT.touchCamera = _camera;

        btnPauseResume = GetButton("PauseResume");
        btnScopeInOut = GetButton("ScopeButton");
        btnReload = GetButton("Reload");
        btnFire = GetButton("FireWeapon");

        btnStrafeLeft = GetButton("StrafeLeft");
        btnStrafeRight = GetButton("StrafeRight");
        btnDodgeLeft = GetButton("DodgeLeft");
        btnDodgeRight = GetButton("DodgeRight");
        btnDodgeBlock = GetButton("DodgeBlock");

        btnResultsContextual = GetButton("Results Button");

        rareAnimalSpawned = GetSprite("RareAnimalPopup");

        // The pause menus start hidden; ChangeState shows them on pause.
        uiPause_root = GameUtil.FindChild(gameObject, "Pause UI");
        uiPause_main = GameUtil.FindChild(uiPause_root, "pauseMenu_main");
        uiPause_exitConfirm = GameUtil.FindChild(uiPause_root, "pauseMenu_exitConfirm");
        uiPause_boostPurchase = GameUtil.FindChild(uiPause_root, "PopupBoostMenu");
        uiPause_root.SetActive(false);
        uiPause_main.SetActive(false);
        uiPause_exitConfirm.SetActive(false);

        uiPlay_main = GameUtil.FindChild(gameObject, "Hunting UI");
        uiPlay_unscopedView = GameUtil.FindChild(uiPlay_main, "Unscoped");
        uiPlay_scopedView = GameUtil.FindChild(uiPlay_main, "Scoped");
        uiPlay_objectiveRoot = GameUtil.FindChild(uiPlay_main, "Objective");
        txtObjective = GameUtil.FindChild(uiPlay_main, "ObjText").GetComponent<tk2dTextMesh>();
        txtTimer = GameUtil.FindChild(uiPlay_main, "TxtTimer").GetComponent<tk2dTextMesh>();
        // Bullet icons must exist as Bullet0 to Bullet12 under the hunting UI.
        for (int i = 0; i < bullets.Length; ++i)
        {
            bullets[i] = GameUtil.FindChild(uiPlay_main, "Bullet" + i);
        }

        animalsAliveContainer = new GameObject("AnimalsAlive Container").transform;
        animalsKilledContainer = new GameObject("AnimalsKilled Container").transform;
		
        SetupBoostUI();

        killCountDisplay = (KillCountDisplayManager)FindObjectOfType(typeof(KillCountDisplayManager));
        // Objective missions do not use the kill counter, so its object is destroyed.
        if (killCountDisplay != null)
        {
            switch (PlayerData.m.currentMission.missionType)
            {
                case MissionType.survival:
                case MissionType.timeTrial:
                    break;
                case MissionType.useObjectives:
                    Destroy(killCountDisplay.gameObject);
                    break;
            }
        }

        SpawnEnvironmentEffects();
    }

    /// <summary>
    /// The static events hold this handler, so it is removed here to stop calls into a destroyed
    /// controller.
    /// </summary>
    private void OnDestroy()
    {
        InternetChecker.OnConnectionEstablishedCallback -= onInternetStatusChanged;
        InternetChecker.OnConnectionFailedCallback -= onInternetStatusChanged;
    }

    void SetupBoostUI()
    {
    }

    void SetupTutorials()
    {

    }

    /// <summary>
    /// Spawns the bundles, loads the tutorial, gathers spawn and exit points and clears the HUD
    /// texts. It then places the first duck or the mission animals, keeps the camera off until
    /// WaitForReady, and shows the right crosshair.
    /// </summary>
    void Start()
    {
      if (PlayerData.m != null)
        PlayerData.m.SpawnAllBundles();
      else 
          Debug.LogError("PlayerData.m is null at this point !");

      GameObject obj = Res.Load("DuckShootTutorial", string.Empty) as GameObject;
      obj.transform.position = Vector3.zero;

      xpBarFillFx.SetActive(false);

      // Forces the directional light to per-vertex lighting.
      GameObject.Find("Directional light").light.renderMode = LightRenderMode.ForceVertex;
      
        // Spawn and exit points are collected once here; later spawning picks from these arrays.
        spawnPoints = (AnimalSpawnPoint[])FindObjectsOfType(typeof(AnimalSpawnPoint));

        exitPoints = (AnimalExitPoint[])FindObjectsOfType(typeof(AnimalExitPoint));
        
        GameObject groundGo = GameObject.Find("Ground");
        FloorHeight = 0;
        if (groundGo != null)
        {
            FloorHeight = groundGo.transform.position.y;
        }
        timeLeftLabel = transform.FindRecursive("TimeLeftLabel");
       
		GameObject scoreDisplay = GameObject.Find("ScoreLabel");
		if (scoreDisplay != null)
		{
			score = scoreDisplay.transform;
		}
        if(score)
        {
            score.SetText(string.Empty);
        }

        timeLeftLabel.SetText(string.Empty);

        if (!miniGame)
        {
            // go through all spawn points, drop accordingly
            foreach (AnimalSpawnPoint sPoint in spawnPoints)
            {
                // Moves the point vertically onto the floor height, keeping x and z.
                Vector3 pos = sPoint.transform.position;
                pos.y = FloorHeight;
                sPoint.transform.position = pos;
            }
        }
        if (miniGame)
        {
            duckStatsInit();
            // The first duck is forced out and kept disabled until ChangeState(play) enables
            // duckList. It is then moved to the spawn point nearest the origin after a random unit
            // offset, so one of several near-equal points wins at random.
            if (miniGameData["Mini Game Type"] == "Duck Hunting")
            {
                AnimalAi duckInitial = updateDuckSpawns(null, false, true);
                if(duckInitial != null)
                {
                    duckInitial.enabled = false;

                    AnimalSpawnPoint startSpawn = null;
                    float proxDistance = float.MaxValue;
                    foreach (AnimalSpawnPoint point in spawnPoints)
                    {
                        float currProxDistance = (point.transform.position + UnityEngine.Random.onUnitSphere).sqrMagnitude;
                        if (currProxDistance < proxDistance)
                        {
                            proxDistance = currProxDistance;
                            startSpawn = point;
                        }
                    }
                    if (startSpawn != null)
                    {
                        duckInitial.spawnPoint = startSpawn;
                        duckInitial.transform.position = startSpawn.transform.position;
                        duckInitial.transform.forward = startSpawn.transform.forward;
                    }
                }
            }
        }
        else
        {
            // Mission animals: objectives and time trial spawn every listed animal now, while
            // survival spawns one at a time and has no rare-animal popup.
            switch (PlayerData.m.currentMission.missionType)
            {
                case MissionType.useObjectives:
                    Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.useObjectives");
                    SpawnAnimals_ObjectiveMission();
                    break;
                case MissionType.survival:
                    Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.survival");
                    Destroy(rareAnimalSpawned.gameObject);
                    StartCoroutine(CO_SpawnAnimals_SurvivalMode());
                    break;
                case MissionType.timeTrial:
                    Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.timeTrial");
                    SpawnAnimals_ObjectiveMission();
                    break;
            }
        }
        // The camera stays off until WaitForReady enables it.
        if (huntCam != null)
        {
            huntCam.enabled = false;
        }
        else
        {
            Debug.LogError("huntcam is null at this point!");
        }
        // If state still holds its default initializing value, ChangeState sees no change and
        // returns false.
        ChangeState(HuntState.initializing);

        findCrossHair();

        Debug.Log("HuntController Start DONE \n" + Time.timeSinceLevelLoad);
    }

    /// <summary>
    /// Each level load fetches the water collider if it is not set yet.
    /// </summary>
    void OnLevelWasLoaded(){
	    GetWaterCollision();
    }

    /// <summary>
    /// Caches the box collider of the object named WaterCollision; the field stays null when the
    /// scene has none.
    /// </summary>
    public void GetWaterCollision(){
	    //if we already have the reference, exit out of the function
	    if(WaterBoxCollider != null){
		    return;
	    }

	    GameObject waterGameObject = GameObject.Find("WaterCollision");
	    if(waterGameObject != null){	
		    WaterBoxCollider = waterGameObject.GetComponent<BoxCollider>();
	    }
    }

    /// <summary>
    /// Finds the two crosshair sprites under named children when they are not assigned. Duck shoot
    /// shows the wide one and records its base scale; the other games show the precise one.
    /// </summary>
    void findCrossHair()
    {
        if(crossHairWide == null){
            Transform tr = GameUtil.FindChild(transform, "Crosshair");
            crossHairWide = tr.GetComponentInChildren<tk2dSprite>();
        }
        if(crossHairPrecise == null){
            Transform tr = GameUtil.FindChild(transform, "CrosshairPrecise");
            crossHairPrecise = tr.GetComponentInChildren<tk2dSprite>();
        }
        if (crossHairWide == null || crossHairPrecise == null)
        {
            Debug.LogError("MISSING CROSSHAIR SPRITES!!!!");
        }
        else
        {
            if (MiniGameManager.m.duckShoot)
            {
                crossHairWide.renderer.enabled = true;
                crossHairPrecise.renderer.enabled = false;
                shotgunCrosshairBaseScale = crossHairWide.scale;
                setReticleScaleUp(1);
            }
            else  // shooting beavers/gophers standard precision shot
            {
                crossHairWide.renderer.enabled = false;
                crossHairPrecise.renderer.enabled = true;
            }
        }
    }
    /// <summary>
    /// Scales from the recorded base, so mul 1.5 gives 1.5 times the base and repeated calls do not
    /// compound.
    /// </summary>
    public void setReticleScaleUp(float mul)
    {
        crossHairWide.scale = (shotgunCrosshairBaseScale * mul);
    }

    //wide is for default... precise for rifles
    public void setCrossHairWide(bool precise)
    {
        // true shows the precise crosshair and hides the wide one; both sprites must be present.
        if (crossHairPrecise == null || crossHairWide == null)
        {
            Debug.LogWarning("missing crossHair sprite !!!!!!!!!!!!!!!!!!!!!");
            return;
        }
        crossHairWide.renderer.enabled = !precise;
        crossHairPrecise.renderer.enabled = precise;
    }

    //wide is for default... precise for rifles
    public void setCrossHairPrecise(bool precise)
    {
        // Same effect as setCrossHairWide, plus a log line; true shows the precise crosshair.
        if (crossHairPrecise == null || crossHairWide == null)
        {
            Debug.LogWarning("missing crossHair sprite !!!!!!!!!!!!!!!!!!!!!");
        }
        else
        {
            Debug.LogWarning("setCrossHairPrecise !!!!!!!!!!!!!!!!!!!!! = " + precise);
            crossHairWide.renderer.enabled = !precise;
            crossHairPrecise.renderer.enabled = precise;
        }
    }

    public void CycleCurrentObjective()
    {
    }

    /// <summary>
    /// Random exit point for a fleeing animal; returns the zero vector when the scene has none.
    /// </summary>
    public Vector3 GetExitPos()
    {
        if (exitPoints.Length > 0)
        {
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length
			// - 1 can come out.
			return exitPoints[UnityEngine.Random.Range(0, exitPoints.Length)].transform.position;
        }
        else
        {
            Debug.LogError("couldn't find exit node for ai to run to !!");
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Picks a spawn point of the requested kind (popup or not) in zone closestZone or beyond,
    /// starting at a random index. With 5 points and a start of 2, the order checked is 2, 1, 0, 4,
    /// 3. Returns null when no point fits.
    /// </summary>
    AnimalSpawnPoint getAnySpawnPoint(bool popUp, int closestZone = 0)
    {
        if (!popUp)
        {
            int spawnCtn = spawnPoints.Length;
            int startPos = UnityEngine.Random.Range(0, spawnCtn);
            // The random first pick is accepted straight away when it fits.
            if (!spawnPoints[startPos].popupPoint && spawnPoints[startPos].zone >= closestZone)
            {
                return spawnPoints[startPos];
            }

            // The backward walk checks the remaining Length - 1 points, so together with the
            // random start every point is checked once.
            int iterations = (spawnPoints.Length - 1);
            while (iterations > 0)
            {
                iterations--;
                startPos--;
                if (startPos < 0)
                {
                    startPos = spawnPoints.Length - 1;
                }
                if (!spawnPoints[startPos].popupPoint && spawnPoints[startPos].zone >= closestZone)
                {
                    return spawnPoints[startPos];
                }
            }
            return null;
        }
        else
        {
            int spawnCtn = spawnPoints.Length;
            int startPos = UnityEngine.Random.Range(0, spawnCtn);
            // Popup points are marked used once chosen, and the backward walk skips used ones, so
            // popups spread across free points.
            if (spawnPoints[startPos].popupPoint && (spawnPoints[startPos].zone >= closestZone))
            {
                spawnPoints[startPos].used = true;
                return spawnPoints[startPos];
            }

            int iterations = (spawnPoints.Length - 1);
            while (iterations > 0)
            {
                iterations--;
                startPos--;
                if (startPos < 0)
                {
                    startPos = spawnPoints.Length - 1;
                }
                if (spawnPoints[startPos].popupPoint && (spawnPoints[startPos].zone >= closestZone) && !spawnPoints[startPos].used)
                {
                    spawnPoints[startPos].used = true;
                    return spawnPoints[startPos];
                }
            }
            return null;
        }
    }

    // handles multiple animals spawning at the same location
    AnimalSpawnPoint getUnusedSpawnPoint(float proximity)
    {
        // For objective missions or while initializing, proximity maps to a zone: (proximity - 5)
        // / 10, truncated, so 27 gives 2 and 3 gives 0. It searches forward from a random index
        // for an unused point in that zone, then for any unused point, and finally falls back to a
        // random point.
        if (PlayerData.m.currentMission.missionType == MissionType.useObjectives || state == HuntState.initializing)
        {
            int spawnCtn = spawnPoints.Length;
            int startPos = UnityEngine.Random.Range(0, spawnCtn);
            int iterations = 0;
            float proximityZone = (proximity - 5) / 10f;
            int proxZone = (int)proximityZone;
            while (iterations < spawnCtn)
            {
                // A chosen point is marked used, so animals spawned together do not share it.
                if (!spawnPoints[startPos].used && (spawnPoints[startPos].zone == proxZone))
                {
                    spawnPoints[startPos].used = true;
                    return spawnPoints[startPos];
                }
                startPos++;
                if (startPos >= spawnCtn)
                {
                    startPos = 0;
                }
                iterations++;
            }
            Debug.LogWarning("WARNING, animal couldn't find an unused spawn point in requested range zone:" + proxZone);
            iterations = 0;
            // Second pass ignores the zone and takes the first unused point.
            while (iterations < spawnCtn)
            {
                if (!spawnPoints[startPos].used)
                {
                    spawnPoints[startPos].used = true;
                    return spawnPoints[startPos];
                }
                startPos++;
                if (startPos >= spawnCtn)
                {
                    startPos = 0;
                }
                iterations++;
            }
            Debug.LogWarning("WARNING, animal couldn't find ANY unused spawn point in this level... add more !!!");
        }
        else
        {
            List<AnimalSpawnPoint> rangedSpawnpoints = new List<AnimalSpawnPoint>();
            foreach (AnimalSpawnPoint spawnPoint in spawnPoints)
            {
                // For survival or time trial after the intro, only points beyond zone 3 are
                // candidates, and every point is a candidate when none qualify.
                if (spawnPoint.zone > 3)
                {
                    rangedSpawnpoints.Add(spawnPoint);
                }
            }
            if (rangedSpawnpoints.Count == 0)
            {
                rangedSpawnpoints = spawnPoints.ToList();
            }
            return rangedSpawnpoints[UnityEngine.Random.Range(0, rangedSpawnpoints.Count)];
        }
        // Reached only when both passes found nothing unused; a random point is returned even
        // though it is taken.
        return spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];
    }

    /// <summary>
    /// Keeps only the mission's shaking-bush group. Groups numbered 1, 2, 3 and so on are checked
    /// until a number is missing, and every group other than the mission's is destroyed.
    /// </summary>
    void SelectShakingBushGroup()
    {
        int groupCt = 1;
        while (true)
        {
            // The counter is post-incremented, so the first lookup uses 1.
            GameObject bushGr = GameObject.Find("Shaking Bush Group " + groupCt++);
            if (bushGr == null)
            {
                break;
            }
            if (bushGr.name != PlayerData.m.currentMission.shakingBushGroup)
            {
                Destroy(bushGr);
            }
        }
    }

    /// <summary>
    /// Returns a random bush tagged spawnbush that still has room (NumberToSpawn below MaxAnimals),
    /// checking each bush once in wrap-around order; returns null when none has room.
    /// </summary>
    BushShake FindShakingBush()
    {
        GameObject[] allBushes = GameObject.FindGameObjectsWithTag("spawnbush");
        int foundCt = allBushes.Length;
        if (foundCt > 0)
        {
            int startPos = UnityEngine.Random.Range(0, allBushes.Length);
            for (int i = 0; i < foundCt; i++)
            {
                BushShake bush = allBushes[startPos].GetComponent<BushShake>();
                if (bush != null)
                {
                    if (bush.NumberToSpawn < bush.MaxAnimals)
                    {
                        return bush;
                    }
                }
                else
                {
                    Debug.LogError("shaking bush missing component error");
                }
                // Wraps to index 0 after the last bush.
                startPos = (startPos + 1) % foundCt;
            }
        }
        return null;
    }

    void SpawnEnvironmentEffects()
    {
    }

    /// <summary>
    /// Creates an animal at the origin under the living container and adds it to animalsAlive and
    /// allAnimals. Flyers, and animals named rabbit, hare or turkey, may hide in a shaking bush:
    /// flyers whenever a bush has room, the others 80% of the time. Everything else is placed on a
    /// spawn point. Returns the new AnimalAi.
    /// </summary>
    AnimalAi SpawnAnimal(AnimalData animalToSpawn)
    {
        bool bushOk = false;
        bool foundBush = false;
        BushShake nbush = null;
        Vector3 spawnSpot = Vector3.zero;
        Quaternion spawnRot = Quaternion.identity;
        // Spawned at the origin first; the position is set below once a spot is chosen.
        AnimalAi animalClone = AnimalData.Instantiate(animalToSpawn, spawnSpot, spawnRot).myAI;
        animalClone.transform.parent = animalsAliveContainer;
        animalsAlive.Add(animalClone);
        allAnimals.Add(animalClone);
        string nam = animalToSpawn.name.ToLower();
        if (animalClone.canFly || nam.Contains("rabbit") || nam.Contains("hare") || nam.Contains("turkey"))
        {
            bushOk = true;
            birdVarmintHunt = true;
            nbush = FindShakingBush();
            if (nbush != null)
            {
                if (animalClone.canFly || UnityEngine.Random.value < 0.8f)
                {
                    foundBush = true;
                }
            }
        }

        if (!foundBush)
        {
            AnimalSpawnPoint spawnAt;
            // Mini games use any non-popup spawn point; missions ask for an unused point near the
            // animal's proximity zone.
            if (miniGame)
            {
                spawnAt = getAnySpawnPoint(false);
            }
            else
            {
                spawnAt = getUnusedSpawnPoint(animalClone.statProximity);
            }
            spawnSpot = spawnAt.transform.position;
            animalClone.transform.position = spawnSpot;

            // turn to face spawn direction (if any)
            Vector3 euls = spawnAt.transform.eulerAngles;
            // Only the yaw is kept, so the animal stands upright.
            euls.x = 0;
            euls.z = 0;
            animalClone.transform.eulerAngles = euls;
        }
        if (bushOk)
        {
            // An eligible animal joins the bush even when it was placed on a spawn point;
            // setMyBush is told whether the bush is its spawn spot.
            if (nbush != null)
            {
                if (nbush.addSpawnAnimal(animalClone.gameObject))
                {
                    animalClone.setMyBush(nbush, foundBush);
                }
            }
        }

        return animalClone;
    }

    /// <summary>
    /// Spawns each listed animal the number of times given in amountToSpawn (0 when absent), then
    /// handles the optional rare spawn. When the rare animal names an icon, the popup sprite is
    /// replaced with that icon.
    /// </summary>
    void SpawnAnimals_ObjectiveMission()
    {
        foreach (AnimalData animal in PlayerData.m.currentMission.animals.Values)
        {
            int numToSpawn = 0;
            // TryGetValue leaves 0 in numToSpawn when the animal has no entry.
            PlayerData.m.currentMission.amountToSpawn.TryGetValue(animal, out numToSpawn);

            Debug.Log("Spawn " + numToSpawn + " " + animal.name);

            for (int i = 0; i < numToSpawn; i++)
            {
                AnimalAi ai = SpawnAnimal(animal);
            }
        }
        Mission.RareAnimalSpawn rare = PlayerData.m.currentMission.TryGetRareAnimalSpawn();
        if (rare != null)
        {
            rareAnimalDidSpawn = true;

            if(!string.IsNullOrEmpty(rare.animal.rarePopupIcon))
            {
                // The icon collection is spawned only so the icon can be copied, then destroyed.
                GameObject iconUiCollection = MenuController.SpawnSpriteCollectionPrefab("RareAnimalIcons");
                tk2dSprite clone = MenuController.CreateIcon(MenuController.GetIcon(rare.animal.rarePopupIcon, iconUiCollection), rare.animal.rarePopupIcon, rareAnimalSpawned.transform.position, Quaternion.identity, rareAnimalSpawned.transform.parent);
                Destroy(rareAnimalSpawned.gameObject);
                rareAnimalSpawned = clone;
                Destroy(iconUiCollection.gameObject);
            }

            for (int i = 0; i < rare.amountToSpawn; i++)
            {
                SpawnAnimal(rare.animal);
            }
        }
        else
        {
            // No rare animal, so the popup sprite is removed.
            Destroy(rareAnimalSpawned.gameObject);
        }
    }

    /// <summary>
    /// Survival spawning: chooses uniformly among the animals spawned the fewest times and records
    /// the new count. It then waits for the animal to be ready and for initializing to end, and
    /// enables it. With counts deer 2, boar 1 and bear 1, only boar or bear can be picked.
    /// AnimalKilled starts it again for each kill.
    /// </summary>
    IEnumerator CO_SpawnAnimals_SurvivalMode()
    {
        int leastSpawnedCount = -1;

        foreach (AnimalData animal in PlayerData.m.currentMission.animals.Values)
        {
            int numTimeThisAnimalSpawned = 0;
            spawnCount.TryGetValue(animal, out numTimeThisAnimalSpawned);

            // -1 marks that no minimum has been found yet; animals never spawned count as 0.
            if (leastSpawnedCount == -1 || numTimeThisAnimalSpawned < leastSpawnedCount)
            {
                leastSpawnedCount = numTimeThisAnimalSpawned;
            }
        }

        List<AnimalData> possibleAnimals = new List<AnimalData>();
        foreach (AnimalData animal in PlayerData.m.currentMission.animals.Values)
        {
            int numTimeThisAnimalSpawned = 0;
            spawnCount.TryGetValue(animal, out numTimeThisAnimalSpawned);
            if (numTimeThisAnimalSpawned <= leastSpawnedCount)
            {
                possibleAnimals.Add(animal);
            }
        }

        // possibleAnimals holds at least the animal with the minimum count, as long as the mission
        // lists any animals.
        AnimalData animalToSpawn = possibleAnimals[UnityEngine.Random.Range(0, possibleAnimals.Count)];

        AnimalAi ai = SpawnAnimal(animalToSpawn);
        int numSpawns = 0;
        // Remove then Add, because Dictionary.Add throws on an existing key.
        if (spawnCount.TryGetValue(animalToSpawn, out numSpawns))
        {
            spawnCount.Remove(animalToSpawn);
        }
        numSpawns++;
        spawnCount.Add(animalToSpawn, numSpawns);
        
        // dont spawn another animal until this one is dead
        while (!ai.ready)
        {
            yield return null;
        }
        // The AI is enabled only after the scene has left initializing.
        while (state == HuntState.initializing)
        {
            yield return null;
        }
        ai.enabled=true;
        Debug.Log("animal/bird setup is READY!");
    }

    // ====================================================================================
    #region asset manager callbacks
    // ====================================================================================
    public override void AllBundlesLoaded()
    {
        // Called once the asset bundles are ready: resets sprites and scope, lays out the HUD,
        // then lets WaitForReady finish setup over later frames.
        Debug.Log("HuntController AllBundlesLoaded()");
        DATA.TurnOffOnSprite(gameObject);
        SetScopeEnable(false);
        FormatGUI();

        Debug.Log("HuntController WaitForReady()  num animalsAlive="+animalsAlive.Count);

        StartCoroutine(WaitForReady());
    }

    /// <summary>
    /// Holds setup until the animals (missions) or the chosen weapon (mini game) are ready. It then
    /// attaches the weapons, hides the UI, waits for touches to be released, and enables the AI and
    /// camera. ready is set after the next fixed update.
    /// </summary>
    IEnumerator WaitForReady()
    {
        if (!miniGame)
        {
            // dont leave load screen until all animals are ready
            // each animal will go through their own setup - temporary fly overs etc (when texture loading is complete)
            // then they will be ready to play 
            // when all the animals are 'ready' we let the player into the game...
            bool allReady = false;
            while (!allReady)
            {
                foreach (AnimalAi ai in animalsAlive)
                {
                    if (!ai.ready)
                    {
                        // get outta this loop.. start rechecking all animals again
                        allReady = false;
                        break;
                    }
                    allReady = true;
                }
                if (!allReady)
                {
                    yield return null;
                }

            }
        }
        Debug.Log("animalsDone, next = player");
        // now wait for player data to finish loading
        if (miniGame)
        {
            // currentWeapon is assigned elsewhere, so this waits for the weapon choice.
            while (currentWeapon == null)
            {
                yield return null;
            }

        }
        else
        {
            // Missions wait for the player data to finish loading.
            while (!PlayerData.m.ready)
            {
                yield return null;
            }
        }
        Debug.Log("player data ready");

        // now attach the weapon to the player camera
        setupWeapon();

        // The play and pause UI stay hidden until ChangeState enters play.
        uiPlay_main.SetActive(false);
        uiPause_root.SetActive(false);

        if (btnPauseResume != null)
            btnPauseResume.Enable(false);
            
        // wait until no touches are held, e.g. a button still held down when the previous scene exited
        float timeout = 60f;
        // Leaves when no touch is down, or after 60 s of frame time.
        while (Input.touchCount != 0 && (timeout -= Time.deltaTime) > 0)
        {
            yield return null;
        }

        // force enable all animal AI
        Debug.Log("enable ai");
        foreach (AnimalAi ai in animalsAlive)
        {
            ai.enabled = true;
        }
        huntCam.enabled = true;
        // ready becomes true only after a physics step with the AI and camera enabled.
        yield return new WaitForFixedUpdate();
        Debug.Log("HuntController WaitForReady()  EXIT OK");

        ready = true;
        // can display/start using hunt UI
    }

    /// <summary>
    /// Shows the early tutorials one at a time: dangerous hunts, then shaking bush, then rare
    /// animals if one spawned. Each one ends the loading screen, waits for the loading camera to
    /// turn off and gives control. The next tutorial starts only after the previous tutorial object
    /// is destroyed.
    /// </summary>
    IEnumerator CO_ShowEarlyTutorials()
    {
        if (tutShakingBush != null)
        {
            tutShakingBush.gameObject.SetActive(false);
        }
        if (tutRareAnimals != null)
        {
            tutRareAnimals.gameObject.SetActive(false);
        }
        // Sets isDangerousHuntTutorial before handing over control.
        if (tutDangerousHunts != null)
        {
            isDangerousHuntTutorial = true;
            LEVEL.m.EndLoading(Level.Hunting);
            while (LEVEL.m.LoadingScreen_Camera.enabled)
            {
                yield return null;
            }
            OnGotControl();
        }
        while (tutDangerousHunts != null)
        {
            // Yielding a number only waits one frame, so this polls once per frame until the
            // tutorial object is destroyed.
            yield return 10;
        }

        if (tutShakingBush != null)
        {
            tutShakingBush.gameObject.SetActive(true);
            LEVEL.m.EndLoading(Level.Hunting);
            while (LEVEL.m.LoadingScreen_Camera.enabled)
            {
                yield return null;
            }
            OnGotControl();
        }
        while (tutShakingBush != null)
        {
            yield return 10;
        }
        if (tutRareAnimals != null)
        {
            if (rareAnimalDidSpawn)
            {
                tutRareAnimals.gameObject.SetActive(true);
                LEVEL.m.EndLoading(Level.Hunting);
                while (LEVEL.m.LoadingScreen_Camera.enabled)
                {
                    yield return null;
                }
                OnGotControl();
            }
            else
            {
                // Without a rare animal, its tutorial is destroyed so the wait below ends.
                Destroy(tutRareAnimals.gameObject);
            }
        }
        while (tutRareAnimals != null)
        {
            yield return 10;
        }
    }

    /// <summary>
    /// End of the intro zoom: gives control, enters play, and removes the rare-animal popup after
    /// rareAnimalPopupDuration.
    /// </summary>
    public void CameraZoomInComplete()
    {
        OnGotControl();

        // finishedZoom lets Update_StatePlay start the mission end checks.
        huntCam.finishedZoom = true;
        ChangeState(HuntState.play);

        if (rareAnimalSpawned != null)
        {
            Invoke("DestroyRareAnimalSprite", rareAnimalPopupDuration);
        }
    }

    /// <summary>
    /// Maps the region to a zone by substring: american gives 0, north gives 1, africa gives 2. The
    /// checks run in that order, so North American gives 0. No match only logs a warning.
    /// </summary>
    void logCurrentMissionToServer(string missionGuid, string region)
    {
        string user_id = SystemInfo.deviceUniqueIdentifier;
        int zon = -1;
        if (region.ToLower().Contains("american"))
        {
            zon = 0;
        }
        else if (region.ToLower().Contains("north"))
        {
            zon = 1;
        }
        else if (region.ToLower().Contains("africa"))
        {
            zon = 2;
        }

        if (zon < 0)
        {
            Debug.LogWarning("FFFFFFFFFFFF FACEBOOKCONTROLLER logCurrentMissionToServer couldn't parse 'zone', NOT updating player mission to Server");
        }
    }

    void DestroyRareAnimalSprite()
    {
        if (rareAnimalSpawned != null)
        {
            Destroy(rareAnimalSpawned.gameObject);
        }
    }

    /// <summary>
    /// Parents both weapons under the camera hands and marks the first one active. Mini games use
    /// currentWeapon and otherWeapon as already set; missions use the player's weapons.
    /// </summary>
    public void setupWeapon()
    {
        weaponNode = HuntCamera.m.hands.transform;

        if (miniGame)
        {
            if (currentWeapon != null && initWeapon(currentWeapon, true))
            {
                currentWeapon.activeWeapon = true;
            }
            if (otherWeapon != null && initWeapon(otherWeapon, false))
            {
                print("setupWeapon() otherWeapon=" + otherWeapon.name);
                otherWeapon.activeWeapon = false;
            }
        }
        else
        {
            print("NOT DUCKHUNT  AGGG!!");
            if (initWeapon(PlayerData.m.currentWeapon, true))
            {
                currentWeapon.activeWeapon = true;
            }
            if (initWeapon(PlayerData.m.otherWeapon, false))
            {
                otherWeapon.activeWeapon = false;
            }
        }
    }
    
    /// <summary>
    /// Attaches a weapon to weaponNode at zero local position and rotation. updateWhenOffscreen
    /// keeps the skinned bounds current, and AlwaysAnimate keeps the animation running even when
    /// the renderer is judged off screen.
    /// </summary>
    bool initWeapon(projectileWeapon pwepn, bool current)
    {
        if (pwepn.gameObject == null)
        {
            Debug.LogError("null weapon gameobject !!!!");
            return false;
        }
        GameObject obj;
        // get the weapon gameobject
        obj = pwepn.gameObject;

        // attach it to the player hand
        if (weaponNode == null)
        {
            // Fills weaponNode when setupWeapon has not run yet.
            weaponNode = HuntCamera.m.hands.transform;
        }
        obj.transform.parent = weaponNode;
        // set up weapon xform
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;

        SkinnedMeshRenderer[] rends = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer rend in rends)
        {
            rend.updateWhenOffscreen = true;
        }

        obj.animation.cullingType = AnimationCullingType.AlwaysAnimate;
        projectileWeapon proj = obj.GetComponent<projectileWeapon>();

        return true;
    }
    
    // loads a weapon from the users toolbox
    bool initWeapon(Weapon wepn, bool current)
    {
        // Empty toolbox entries return false, so the caller leaves activeWeapon alone.
        if (UniqueToolItem.IsNullOrEmpty(wepn))
        {
            return false;
        }

        if (wepn.gameObject == null)
        {
            Debug.LogError("null weapon gameobject");
            return false;
        }
        GameObject obj;
        // get the weapon gameobject
        obj = wepn.gameObject;

        // attach it to the player hand
        obj.transform.parent = weaponNode;
        // set up weapon xform
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;

        SkinnedMeshRenderer[] rends = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer rend in rends)
        {
            rend.updateWhenOffscreen = true;
        }

        obj.animation.cullingType = AnimationCullingType.AlwaysAnimate;

        projectileWeapon proj = obj.GetComponent<projectileWeapon>();

        return true;
    }

    /// <summary>
    /// This is here in case anything changes from the shooting gallery and needs to be updated on the gui.
    /// </summary>
    /// <param name="prizeButton">Purchase button on the bottom corner.</param>
    /// <param name="bullseyeCounter">Label in the corner for number of bullseyes hit.</param>
    public void AddShootingGalleryUI(ReportButton prizeButton, Transform bullseyeCounter, tk2dSpriteCollectionData shootingGalleryCollection)
    {
        btnGalleryPrizes = prizeButton;
        btnGalleryPrizes.transform.parent = uiPlay_unscopedView.transform.Find("SnapLeft");
        bullseyeCounter.parent = uiPlay_main.transform.Find("SnapLeft");
        bullseyeCounter.localPosition = new Vector3(.099f, .704f, -.1f);

        // With a gallery collection, the timer icon becomes the bullet-counter sprite, loaded at
        // high resolution and shown at 0.65 scale.
        if (shootingGalleryCollection)
        {
            tk2dSprite timerIcon = GameUtil.FindChild(this.gameObject, "TimerIcon").GetComponent<tk2dSprite>();
            timerIcon.Collection = shootingGalleryCollection;
            timerIcon.SetSprite("bullet-counter");
            SpriteTextureLoader.m.LoadHiResTexture(timerIcon, true);
            timerIcon.scale = Vector3.one * 0.65f;
            timerIcon.transform.localPosition = new Vector3(-.158f, .032f, 0);
        }
 
    }

    /// <summary>
    /// Lays out the play HUD: the scope button is off in duck shoot, the swap button is destroyed
    /// unless both weapons exist, and the reload button moves right by the number of hidden bullet
    /// slots.
    /// </summary>
    public void FormatGUI()
    {
        Transform snapLeft_m = uiPlay_main.transform.FindChild("SnapLeft");
        Transform snapRight_m = uiPlay_main.transform.FindChild("SnapRight");
        Transform snapLeft_u = uiPlay_main.transform.FindChild("Unscoped/SnapLeft");
        Transform snapRight_u = uiPlay_main.transform.FindChild("Unscoped/SnapRight");
        GameObject swapWeapon = GameUtil.FindChild(uiPlay_main, "SwapWeapons");
        bool enabled = true;
        enabled = !MiniGameManager.m.duckShoot;
        if (btnScopeInOut != null)
        {
			btnScopeInOut.Enable(enabled);

            foreach (tk2dSprite spr in btnScopeInOut.GetComponentsInChildren<tk2dSprite>())
            {
                spr.renderer.enabled = enabled;
            }
        }

        // Swapping needs two weapons, so with either missing the button is disabled and removed.
        if (currentWeapon == null || otherWeapon == null)
        {
            if (swapWeapon != null)
            {
                swapWeapon.GetComponent<ReportButton>().Enable(false);
                Destroy(swapWeapon);
            }
        }

        Vector3 snapLeft_m_left = new Vector3(0.23f, 0.33f, 0.5f);
        Vector3 snapRight_u_right = new Vector3();

        float clipSize_left = -0.385f;
        float num_pos_x = 0.021f;
        if (currentWeapon != null)
        {
            // With 13 icons and a clip of 5, the offset of 8 puts reload at x = -0.385 + 8 × 0.021
            // + 0.015 = -0.202.
            bulletIdxOffset = bullets.Length - currentWeapon.statClipSize;
            Vector3 pos = btnReload.transform.localPosition;
            pos.x = clipSize_left + (bulletIdxOffset * num_pos_x) + 0.015f;
            btnReload.transform.localPosition = pos;
            // Starts with a full clip shown.
            RefreshBulletsGUI(currentWeapon.statClipSize);
        }

        float buttonScale = 0.22f;
    }

    #endregion
    #endregion
    #region update

    /// <summary>
    /// Each frame: handles Escape for the current state, smooths fps, runs the boost and prize
    /// timers, eases slow motion, then updates by state.
    /// </summary>
    void Update()
    {
        // Escape pauses during play only when no tutorial is active, resumes from pause, and
        // leaves weapon select.
        if (Input.GetKeyUp(KeyCode.Escape) && MainControlScript.gameInput.backButtonEnabled)
        {
            switch (state)
            {
                case HuntState.initializing:
                    break;
                case HuntState.weaponSelect:
                    Button_Pressed("ReturnTown");
                    break;
                case HuntState.play:
                    if (Tutorial.activeTutorial == null)
                    {
                        ChangeState(HuntState.pause);
                    }
                    break;
                case HuntState.pause:
                    ChangeState(HuntState.play);
                    break;
                case HuntState.gameOver:
                    break;
                case HuntState.results:
                    break;
                default:
                    break;
            }
        }
        fps = 1f / Time.deltaTime;
        // Moves 5% of the way to the current fps each frame: starting from 0 at 60 fps, it reads 3
        // after one frame.
        smoothFPS += (fps - smoothFPS) * 0.05f;

        if (reverseTimer > 0)
        {
            reverseTimer = reverseTimer - (Time.deltaTime);
        }

        // When the boost window runs out, specialDuck returns to -1 and spawns go back to the
        // normal prefab.
        if(specialDuckTimer > 0)
        {
            specialDuckTimer -= Time.deltaTime;
            if(specialDuckTimer <= 0)
            {
                specialDuck = -1;
            }
        }

        // Counts in every state, so the first prize duck may already be due when play begins.
        if(prizeDuckTimer > 0)
        {
            prizeDuckTimer -= Time.deltaTime;
            if(prizeDuckTimer <= 0)
            {
                givePrizeDuck = true;
            }
        }
        if (sloMo)
        {
            sloMoTime += Time.deltaTime;
            myTimeDelta = Time.deltaTime;
            // Dividing the scaled delta by the time scale gives the real step: 0.00024 at scale
            // 0.015 is 0.016 s.
            sloMoRealDelta = Time.deltaTime / Time.timeScale;
            sloMoRealTime += sloMoRealDelta;
            if (useAccelSloMoTime)
            {
                float newTimeScale = Time.timeScale;
                // Each frame moves 2% of the gap toward 0.05: from 0.00045, the next scale is
                // about 0.00144.
                newTimeScale += ((sloMoTimeScaleFast - newTimeScale) * 0.02f);
                Time.timeScale = myTimeScale = newTimeScale;
            }
        }
        else
        {
            sloMoRealTime += Time.deltaTime;
            sloMoRealDelta = Time.deltaTime;
        }

        switch (state)
        {
            case HuntState.initializing:
                // wait for all bundles to load
                if (DATA.m.allBundlesLoaded)
                {
                    ChangeState(HuntState.weaponSelect);
                }
                break;
            case HuntState.weaponSelect:
                break;
            case HuntState.results:
                // Fills the XP bar toward its target. Crossing each third lights crate 0, 1 or 2
                // and raises cratesCanOpen. With a target of 0.5, only crate 0 lights and the bar
                // stops half full.
                if (xpLerp < xpLerpTarg)
                {
                    float oldLerp = xpLerp;
                    xpLerp += Time.deltaTime * xpLerpFillSpeed;
                    if(xpLerp > 0 && xpLerp < xpLerpTarg)
                    {
                        xpBarFillFx.SetActive(true);
                        Vector3 pos = xpBarFillFx.position;
                        // The fill effect travels between x -0.9628 and 0.9628 in step with
                        // progress.
                        pos.x = Mathf.Lerp(-.9628f, .9628f, xpLerp);
                        xpBarFillFx.position = pos;
                    }
                    // Comparing old and new progress makes each crate fire only on the frame its
                    // threshold is crossed.
                    if (oldLerp <= 0.3333334f && xpLerp > 0.3333334f)
                    {
                        cratesCanOpen = 1;
                        resultBoxes[0].renderer.material.color = Color.white;
                        resultFrames[0].color = Color.white;
                        Instantiate(VFXboxAward, resultBoxes[0].transform.position, Quaternion.identity);
                        if (AUDIO.m != null)
                        {
                            AUDIO.m.playMenuSound(AUDIO.m.sfx_chestOpen);
                        }

                    }
                    if (oldLerp <= 0.666667f && xpLerp > 0.666667f)
                    {
                        cratesCanOpen = 2;
                        resultBoxes[1].renderer.material.color = Color.white;
                        resultFrames[1].color = Color.white;
                        Instantiate(VFXboxAward, resultBoxes[1].transform.position, Quaternion.identity);
                        if (AUDIO.m != null)
                        {
                            AUDIO.m.playMenuSound(AUDIO.m.sfx_chestOpen);
                        }
                    }
                    if (oldLerp <= 0.999999f && xpLerp > 0.999999f)
                    {
                        cratesCanOpen = 3;
                        resultBoxes[2].renderer.material.color = Color.white;
                        resultFrames[2].color = Color.white;
                        Instantiate(VFXboxAward, resultBoxes[2].transform.position, Quaternion.identity);
                        if (AUDIO.m != null)
                        {
                            AUDIO.m.playMenuSound(AUDIO.m.sfx_chestOpen);
                        }
                    }
                    // The clip rect width is the visible fraction of the bar.
                    resultXpBar.ClipRect = new Rect(0, 0, Mathf.Clamp01(xpLerp), 1f);
                    AUDIO.m.climbUp();
                    // Snaps to the target, stops the climbing sound, and flashes the XP label if
                    // any XP was earned.
                    if (xpLerp >= xpLerpTarg)
                    {
                        xpLerp = xpLerpTarg;
                        resultXpBar.ClipRect = new Rect(0, 0, Mathf.Clamp01(xpLerpTarg), 1f);
                        xpBarFillFx.SetActive(false);

                        if (AUDIO.m != null)
                        {
                            AUDIO.m.climbStop();
                            AUDIO.m.playMenuSound(AUDIO.m.sfx_xpRisingOver);
                        }
                        if (MiniGameManager.m.lastMiniGameXp > 0)
                        {
                            Instantiate(VFXscore, resultXp.gameObject.transform.position, Quaternion.identity);
                        }

                    }
                    // Shown XP follows the bar: target 0.5, progress 0.25 and 200 XP show 100.
                    float xpLerpScaled = (Mathf.Clamp01(xpLerp) / xpLerpTarg);
                    float dispXp = (xpLerpScaled * MiniGameManager.m.lastMiniGameXp);
                    string dispXpStr = Mathf.Max((int)dispXp, 0).ToString();
                    resultXp.SetText(dispXpStr);
                }
                break;

            case HuntState.play:
                Update_StatePlay();
                break;
            case HuntState.pause:
                break;
            case HuntState.gameOver:
                Update_StateGameOver();
                break;
        }
    }

    /// <summary>
    /// Play-state frame: spawns, counts real and game time, and ends play at the time limit. It
    /// also updates the timer label, toggles the scope on double tap, checks for mission end and
    /// reads the gamepad.
    /// </summary>
    void Update_StatePlay()
    {
        // spawn birds/varmints while shooting
        if (miniGame)
        {
            // A null deadDuck means only the timed spawn check runs.
            updateDuckSpawns(null, false);
        }

        // update play time stat
        if (Tutorial.activeTutorial == null || !Tutorial.activeTutorial.freezeTime)
        {
            // Real time uses the realtime-clock difference, so slow motion and the time scale do
            // not shorten it. Tutorials that freeze time and the results transition are skipped,
            // but timeLastFrame still moves on.
            if (!goingToResultsState)
            {
                if (timeLastFrame != -1)
                {
                    timePlayingRealTime += Time.realtimeSinceStartup - timeLastFrame;
                }
                else
                {
                    timePlayingRealTime += Time.deltaTime;
                }
            }
        }
        timeLastFrame = Time.realtimeSinceStartup;
        // Game time counts scaled frame time, so slow motion and time-slow boosts stretch the
        // limit.
        if (freezeTimer <= 0)
        {
            timePlaying += Time.deltaTime;
        }

        float timeLeft = maxPlayTime - timePlaying;
        // SetStateToResultsDelayed guards itself, so calling it every frame after time runs out
        // starts the sequence only once.
        if (timeLeft <= 0)
        {
            timeLeft = 0;
            SetStateToResultsDelayed();
        }


        // FormatTimeSpan is passed the time in minutes.
        timeLeftLabel.SetText(GameUtil.FormatTimeSpan(timeLeft / 60f));
        if ((INPUT.doubleTap))
        {
            if (scoped)
            {
                SetScopeEnable(false);
            }
            else
            {
                SetScopeEnable(true);
            }
        }
        // Mission end checks wait for the intro zoom to finish.
        if (huntCam.finishedZoom)
        {

            CheckForGameOver();
        }

		if (Input.GetJoystickNames().Length > 0) {

			// Fire and reload poll the gamepad buttons every frame while held; the scope toggles
			// once per press.
			if (Input.GetButton ("Fire1")){

				// Gamepad firing and reloading act only in mini games.
				if (m.miniGame)  {
					
					currentWeapon.changeState(projectileWeapon.weaponStates.shoot);
				}
				
			}

			//Fire3 = Reload
			if (Input.GetButton ("Fire3") && m.miniGame){
				
				//try to reload
				currentWeapon.changeState(projectileWeapon.weaponStates.reload);
				
			}
			

			// Scope
			if (Input.GetButtonDown ("Fire2") || Input.GetButtonDown ("Scope")) {
				
				if (!scoped) {
					
					SetScopeEnable (true);
					
				} else {
					
					SetScopeEnable (false);
				}
			}
			
		}
		
    }
    bool tutorial_playerGivenFreeCash{get{return Client.GetBool("tutorial_playerGivenFreeCash");}set{Client.GetBool("tutorial_playerGivenFreeCash", value);}}
    /// <summary>
    /// Waits while slow motion plays and until gameOverUiDelay runs out, then gives the score to
    /// MiniGameManager.m.GameOver.
    /// </summary>
    void Update_StateGameOver()
    {
        if (this.slowMo)
        {
            return;
        }
        if (gameOverUiDelay > 0)
        {
            gameOverUiDelay -= Time.deltaTime;
            if (gameOverUiDelay > 0)
            {
                return;
            }
        }        
        MiniGameManager.m.GameOver(duckHuntScore);
    }

    void UpdateMissionTimerText()
    {
        // Adds one second so the display rounds up: 64.3 s shows 1:05 and 8.5 s shows 09, with no
        // minutes part under a minute.
        float miniute = missionTimer + 1;
        int minuteDisplay = (int)miniute / 60;
        int secondDisplay = (int)miniute % 60;

        txtTimer.text = (minuteDisplay > 0 ? minuteDisplay.ToString() + ":" : string.Empty) +
                        (secondDisplay < 10 ? "0" + secondDisplay : secondDisplay.ToString());

        txtTimer.Commit();
    }

    void OnGUI()
	{
	}
#endregion
		     
    /// <summary>
    /// Continue on the results screen: enters gameOver, whose update hands the score back to
    /// MiniGameManager.
    /// </summary>
    void DoCollectGameOver()
    {
        ChangeState(HuntState.gameOver);
    }
    /// <summary>
    /// Finishes the results at once. The bar jumps to just below its target so Update completes it
    /// next frame. Crates are set from the target: 1 gives 3, at least 0.6666 gives 2, at least
    /// 0.3333 gives 1. Each crate still shown is then revealed, granted if its index is below
    /// cratesCanOpen and shown locked otherwise.
    /// </summary>
    void showUncollected()
    {
        if(xpLerp < xpLerpTarg)
        {
            xpLerp = xpLerpTarg - 0.001f;
        }
        if(xpLerpTarg == 1)
        {
            cratesCanOpen = 3;
        }
        else if(xpLerpTarg >= 0.6666f)
        {
            cratesCanOpen = 2;
        }
        else if(xpLerpTarg >= 0.3333f)
        {
            cratesCanOpen = 1;
        }

        bool revealed = false;
            for (int i = 0; i < 3; ++i)
            {
                // Crates already opened by tapping are inactive and so are skipped.
                if (resultBoxes[i].activeInHierarchy)
                {
                    resultBoxes[i].SetActive(false);
                    resultBoxes[i].collider.SetActive(false);
                    if (i < cratesCanOpen)
                    {
                        Instantiate(VFXboxCollect, resultBoxes[i].transform.position, Quaternion.identity);
                        revealReward(i, true);
                        resultFrames[i].color = Color.white;
                        revealed = true;
                    }
                    else
                    {
                        revealReward(i, false);
                        resultFrames[i].color = Color.grey;
                    }
                }
            }
            // Plays the win sound if any crate was granted here, otherwise the lose sound.
            if (revealed)
            {
                if (AUDIO.m != null)
                {
                    AUDIO.m.playMenuSound(AUDIO.m.sfx_chestWin, 0.8f);
                }
            }
            else 
            {
                if (AUDIO.m != null)
                {
                    AUDIO.m.playMenuSound(AUDIO.m.sfx_chestLose);
                }

            }

    }


    /// <summary>
    /// Looks up a crate's reward from the group Group_Rewards_&lt;crate+1&gt;_&lt;mini game ID&gt;
    /// and lets the override hook change it. It then grants or only previews the reward and fills
    /// the crate's name, rarity, icon and lock UI. Returns false when the data or reward is
    /// missing.
    /// </summary>
    bool revealReward(int crateID, bool grantIt)
    {
        Transform trItemNode = resultRewards[crateID].transform;
        trItemNode.SetActive(true);
        if (miniGameData != null)
        {
            string groupName = string.Format("{0}{1}_{2}", "Group_Rewards_", (crateID + 1), miniGameData.ID);

            ViewableItem itemDrop = Rewards.GetItemDrop(miniGameData, GenericEditor.GetGroup(groupName), true);
            SerializableSortedStrings rewardUiProps = itemDrop != null ? itemDrop.Properties : null;
            // The hook can change or replace the dropped item, or return null to cancel.
            if (OnRevealRewardOverrideItem != null)
            {
                rewardUiProps = OnRevealRewardOverrideItem(crateID, grantIt, rewardUiProps);
            }

            if (rewardUiProps == null)
            {
                Debug.LogError("Rewards.GetItemDrop() = NULL");
                return false;
            }

            string rewardIconNameUnreadable = null;
            SerializableSortedStrings rewardUiProps2 = null;
            if (grantIt)
            {
                rewardUiProps2 = Rewards.ApplyReward(rewardUiProps);             // NOTE REWARD IS GRANTED HERE !!!

                //Log Metric
                MainControlScript mcs = MainControlScript.Instance;
                // Each granted reward is logged with the mini game, weapon, reward name, amount,
                // and the player's XP and level.
                Plugins.m.LogMetricGPC2("Hunt_Reward"
                    , MiniGameManager.m.currentMiniGameData["Display Name"].Replace(' ', '_')
                    , MiniGameManager.m.currentWeaponData["Display Name"]
	                , rewardUiProps2["Display Name"]
                    , rewardUiProps2["Amount"].Int().ToString()
                    , null
                    , null
                    , null
                    , null
                    , mcs.PlayerXP.ToString()
                    , mcs.PlayerLevel.ToString()
                    , null);
            }
            else
            {
                // Not earned: builds the same UI data without applying the reward.
                rewardUiProps2 = Rewards.GetRewardUiData(rewardUiProps, true, false);
            }
            // The icon path comes from the applied or preview data, whichever branch ran.
            rewardIconNameUnreadable = ToolHelper.GetIconPathWithName(rewardUiProps2);
            Debug.Log(string.Format("BOX {0} PRIZE, grantIt {1} iconPath = {2}\nuiData\n{3}", crateID, grantIt, rewardIconNameUnreadable, rewardUiProps2));

            //
            // REWARD UI
            //

            string rewardName = string.Format("{0}{1}", (rewardUiProps2["Amount"].Int() <= 1 ? string.Empty : rewardUiProps2["Amount"] + " "), rewardUiProps2["Display Name"]);
            // Amounts above 1 prefix the name, so an amount of 3 for Shells shows 3 Shells, while
            // an amount of 1 shows only the name.
            tk2dTextMesh text_txtMesh = trItemNode.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
            if (text_txtMesh != null)
            {
                text_txtMesh.text = rewardName;
            }
            Transform prizeIcon = trItemNode.FindChild("prizeIcon");
            //
            // UI Visual Rarity Color
            //
            ToolHelper.SetRarityIcon(trItemNode.FindRecursive("RarityCircle"), rewardUiProps2);

            
            //
            // UI ICON
            //
            Transform trCircleHighlightEffect = trItemNode.FindRecursive("Circle Highlight Effect");
            // Non-white rarity colours light the highlight ring; plain items hide it and shrink
            // the icon to 0.4.
            Color iconColor = ToolHelper.GetItemRarityColor(rewardUiProps2);
            if (iconColor != Color.white)
            {
                trCircleHighlightEffect.SetActive(true);
                GameUtil.SetColorUIRecursive(trCircleHighlightEffect, iconColor);

            }
            else
            {
                trCircleHighlightEffect.SetActive(false);
                prizeIcon.localScale = Vector3.one * 0.4f;
            }
            prizeIcon.SetIconKeepSizePreserveRatio(rewardIconNameUnreadable);

            //
            // UI ICON PARENT (LOCK ICON)
            //
            Transform trItemIconRoot_Locked = trItemNode.FindRecursive("Locked");
            // Both lock roots are hidden first, then exactly one is shown: unlocked when granted,
            // locked otherwise.
            Transform trItemIconRoot_Unlocked = trItemNode.FindRecursive("Unlocked");
            trItemIconRoot_Locked.SetActive(false);
            trItemIconRoot_Unlocked.SetActive(false);
            if (!grantIt)
            {
                // grey out and lock rewards that were not earned
                trCircleHighlightEffect.SetActive(false);
                trItemNode.SetColorUIRecursive(GameUtil.ColorDisabled, false);
                trItemIconRoot_Locked.SetActive(true);
                Color color = Color.white;
                color.a = 0.78f;
                trItemIconRoot_Locked.SetColorUIRecursive(color);
            }
            else
            {
                trItemIconRoot_Unlocked.SetActive(true);
            }
            return true;
        }
        Debug.LogError("toolData miniGameData is NULL !!!!");
        return false;
    }

    /// <summary>
    /// Crate tap on the results screen: opens only crates below cratesCanOpen, hides the crate and
    /// its collider so it cannot be tapped again, and grants its reward.
    /// </summary>
    void openCrate(int crateID)
    {
        if (state != HuntState.results)
        {
            return;
        }
        if (crateID >= cratesCanOpen)
        {
            return;
        }
        Instantiate(VFXboxCollect, resultBoxes[crateID].transform.position, Quaternion.identity);
        if (AUDIO.m != null)
        {
            AUDIO.m.playMenuSound(AUDIO.m.sfx_chestWin);
        }

        resultBoxes[crateID].SetActive(false);
        resultBoxes[crateID].collider.SetActive(false);
        bool wasRevealed = revealReward(crateID, true);
        if (wasRevealed)
        {
            resultRewards[crateID].SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing and returns false when asked for the same state. Otherwise it runs exit work
    /// for the current state, which can refuse a pause, then entry work for the new one, and stores
    /// the new state last. Returns true when the change happened.
    /// </summary>
    public bool ChangeState(HuntState newState)
    {
        // A repeated request has no side effects.
        if (newState == state)
        {
            return false;
        }
        Debug.Log("HuntController ChangeState from " + state + " to " + newState + "\n" + Time.timeSinceLevelLoad);

        // clean up from old state
        switch (state)
        {
            // Leaving initializing sets up the weapon-select UI and its weapon cards.
            case HuntState.initializing:
                uiPause_main.SetActive(false);
                uiPause_root.SetActive(false);
                uiWeaponSelectRoot.SetActive(true);
                uiResultsRoot.SetActive(false);
               WeaponCardSelector.m.SpawnWeaponCards();
				BoostMangerScript.m.boostUi.SetActive(false);
                break;
            case HuntState.weaponSelect:
                // In duck shoot, the boost bar moves back to its home position for play.
                WeaponCardSelector.m.DestroyWeaponCards();
                if(MiniGameManager.m.duckShoot)
                {
                    BoostMangerScript.m.boostUi.transform.position = BoostMangerScript.m.posHome.position;
                }
                updateScore();
                break;
            case HuntState.results:
                // don't allow pause during results state
                if (newState == HuntState.pause)
                {
                    return false;
                }
                break;
            case HuntState.play:
                // don't allow pause during slo mo sequences
                if (slowMo && newState == HuntState.pause)
                {
                    return false;
                }
                break;
            case HuntState.gameOver:
                if (newState == HuntState.pause)
                {
                    return false;
                }
                if (AUDIO.m != null && FX.m != null && FX.m.sfx_gameOver != null)
                {
                    AUDIO.m.playMenuSound(FX.m.sfx_gameOver, 1, 1);
                }
                break;
            case HuntState.pause:
                if (newState == HuntState.pause)
                {
                    return false;
                }
                // Leaving pause restores normal time; entering play then applies oldTimeScale.
                Time.timeScale = 1;
                uiPause_main.SetActive(false);
                uiPause_root.SetActive(false);
                
                break;

        } // end switch old state

        // trigger new state
        switch (newState)
        {
            case HuntState.initializing:
                // Resets the time scale and delays popups during loading.
                Time.timeScale = oldTimeScale = 1;
                Plugins.m.setDelayPopups(true);
                ShotgunBulletMissManager.m.SetActive(false);
                BoostMangerScript.m.boostUi.SetActive(false);
                hudScoreRoot.SetActive(false);
                hudTimeLeftRoot.SetActive(false);
                break;
            case HuntState.weaponSelect:
                Time.timeScale = oldTimeScale = 1;
                Plugins.m.setDelayPopups(true);
                uiWeaponSelectRoot.SetActive(true);
                if(MiniGameManager.m.duckShoot)
                {
                    BoostMangerScript.m.boostUi.transform.position = BoostMangerScript.m.posWepSel.position;
                }
                BoostMangerScript.m.boostUi.SetActive(false);
                ShotgunBulletMissManager.m.SetActive(false);
                hudScoreRoot.SetActive(false);
                hudTimeLeftRoot.SetActive(false);
                break;

            // Results: stops the audio, shows the results UI, lets MiniGameManager set rewards
            // from the score, posts the leaderboard score and reports achievements. It then
            // prepares the XP bar and the grey crates.
            case HuntState.results:
                if (AUDIO.m != null)
                {
                    AUDIO.m.stopMusic();
                }
                if(AmbientSoundController2.m != null)
                    {
                        AmbientSoundController2.m.DestroyAmbientSound();
                    }
                AUDIO.m.stopAllSounds();
                AUDIO.m.climbStart();
                if (AUDIO.m != null)
                {
                    AUDIO.m.playMenuSound(AUDIO.m.sfx_resultMusic, 0.95f);
                }
                Plugins.m.setDelayPopups(false);
                Time.timeScale = oldTimeScale = 1;
                uiPause_main.SetActive(false);
                uiPause_root.SetActive(false);
                uiWeaponSelectRoot.SetActive(false);
                hudScoreRoot.SetActive(false);
                hudTimeLeftRoot.SetActive(false);
                uiResultsRoot.SetActive(true);
                // Optional listener told that results have begun, before the rewards are set.
                if (OnChangeStateToResults != null)
                {
                    OnChangeStateToResults();
                }
                for (int i = 0; i < 3; ++i)
                {
                    resultFrames[i].color = Color.grey;
                }
                MiniGameManager.m.setRewards(duckHuntScore);

				// The leaderboard gets realDuckHuntScore, on the duck board or the varmint board.
				if (MiniGameManager.m.duckShoot) {
					Plugins.m.postLeaderboardScore (Plugins.m.leaderboardDuckID, realDuckHuntScore);
				} else {
					Plugins.m.postLeaderboardScore (Plugins.m.leaderboardBeaverID, realDuckHuntScore);
				}

                //
                // ACHIEVEMENTS + QUESTS
                //

                // If play time is partial second, make it next highest second... should be more obvious on achievement log and in server data
                timePlayingRealTime = Mathf.CeilToInt(timePlayingRealTime);
                // Achievements receive the mini-game data, the score and the rounded real play
                // time.
                Achievements.OnMiniGameFinished(miniGameData, duckHuntScore, timePlayingRealTime);

                score.SetText(string.Empty);
                timeLeftLabel.SetText(string.Empty);

                ShotgunBulletMissManager.m.SetActive(false);
                string scoreTxtFromat = String.Format("{0:###,##0}", duckHuntScore);
                resultScore.SetText(scoreTxtFromat);
                scoreTxtFromat = Mathf.Max(MiniGameManager.m.lastMiniGameXp, 0).ToString();
                resultXp.SetText(scoreTxtFromat);
                scoreTxtFromat = MiniGameManager.m.lastMiniGameCash.ToString();
                resultCash.SetText(scoreTxtFromat);

                // XP-bar target: a score of 4500 with a threshold of 2000 gives 4500 / 6000 =
                // 0.75, enough for two crates. The button says COLLECT from one third up,
                // otherwise REVEAL.
                xpLerpTarg = ((float)duckHuntScore / (MiniGameManager.m.scorePrizeThreshold*3));
                xpLerpTarg = Mathf.Clamp01(xpLerpTarg);
                // A negative start delays the fill until the progress climbs past 0.
                xpLerp = -0.25f;
                resultXpBar.ClipRect = new Rect(0, 0, 0, 1f);
                cratesCanOpen = 0;
                // The button's name routes its next press to CollectReward.
                btnResultsContextual.Button_Name = "CollectReward";
                btnResultsContextual.SetText(xpLerpTarg >= 1.0f/3.0f ? "COLLECT" : "REVEAL");

                for (int i = 0; i < 3; i++)
                {
                    resultBoxes[i].SetActive(true);
                    resultBoxes[i].collider.SetActive(true);
                    // Each crate gets its own grey material copy; Update turns it white when its
                    // third is reached.
                    var newMat = new Material(resultBoxes[i].renderer.material);
                    newMat.color = Color.grey;
                    resultBoxes[i].renderer.material = newMat;
                }

                for (int i = 0; i < 3; ++i)
                {
                    resultRewards[i].SetActive(false);
                }
                for (int i = 0; i < 3; ++i)
                {
                    // Threshold labels show the prize threshold times 1, 2 and 3, so 2000 gives
                    // 2000, 4000 and 6000.
                    Transform trScoreThreshold = uiResultsRoot.FindRecursive("ScoreThreshold" + i);
                    int threshold = miniGameData["Score Prize Threshold"].Int() * (i + 1);
                    trScoreThreshold.FindRecursive("ThresholdValue").SetText(string.Format("Score {0}", threshold));
                    trScoreThreshold.FindRecursive("ThresholdValueBottom").SetText(string.Format("Unlocks with score {0}", threshold));
                }
                break;
            // Play: shows the HUD and boost bar, starts the music, restores time, and enables the
            // camera and every spawned duck and animal AI.
            case HuntState.play:
                if(MiniGameManager.m.duckShoot)
                {
                    BoostMangerScript.m.boostUi.SetActive(true);
                }
                ShotgunBulletMissManager.m.SetActive(true);
                if (AUDIO.m != null)
                {
                    AUDIO.m.playMusic(AUDIO.m.sfx_miniGameMusic, 0.6f);
                }
                if (oldTimeScale <= 0)
                {
                    Debug.LogWarning("Overriding oldTimeScale: " + oldTimeScale);
                    oldTimeScale = 1;
                }
                Time.timeScale = oldTimeScale;
                // Records when this stretch of play began, in real time.
                timeStartedGame = Time.realtimeSinceStartup;
                uiPlay_main.SetActive(true);
                if (btnPauseResume != null)
                {
                    btnPauseResume.Button_Name = "Pause";
                    btnPauseResume.SetText(btnPauseResume.Button_Name);
                    btnPauseResume.Enable(true);
                }

                uiPause_exitConfirm.SetActive(false);
                if (uiPause_boostPurchase)
                {
                    uiPause_boostPurchase.SetActive(false);
                }
                uiPause_main.SetActive(false);
                uiPause_root.SetActive(false);
                uiWeaponSelectRoot.SetActive(false);
                hudScoreRoot.SetActive(true);
                hudTimeLeftRoot.SetActive(true);
                huntCam.enabled = true;
                huntCam.camMode = HuntCamera.cameraModes.playing;
                HitLocationDisplayManager.m.displayCam.enabled = true;

                // Enables the first duck that Start kept disabled, along with any other spawned
                // ducks.
                foreach (AnimalAi d in duckList)
                {
                    d.enabled = true;
                }
                foreach (AnimalAi ai in animalsAlive)
                {
                    ai.enabled = true;
                }
                break;
            case HuntState.pause:
                // Saves the current time scale, replacing 0 or less with 1, before freezing time.
                oldTimeScale = Time.timeScale;
				if (oldTimeScale <= 0) {
					oldTimeScale = 1;
				}
                Time.timeScale = 0;
                btnPauseResume.Enable(false);
                SetScopeEnable(false);
                uiPlay_main.SetActive(false);
                uiPause_root.SetActive(true);
                uiPause_main.SetActive(true);
                uiPause_exitConfirm.SetActive(false);
                if (uiPause_boostPurchase)
                {
                    uiPause_boostPurchase.SetActive(false);
                }
                hudScoreRoot.SetActive(false);
                hudTimeLeftRoot.SetActive(false);
                huntCam.enabled = false;
                HitLocationDisplayManager.m.displayCam.enabled = false;

                foreach (AnimalAi ai in animalsAlive)
                {
                    ai.enabled = false;
                }
                // The pause screen shows only unlocked objectives, greyed according to their
                // success.
                foreach (ObjectiveDisplay objDisp in pause_objectives)
                {
                    if (objDisp != null)
                    {
                        objDisp.GrayOutBasedOn_success();
                        if (UniqueToolItem.IsNullOrEmpty(objDisp.objective) || !objDisp.objective.isUnlocked)
                        {
                            objDisp.root.gameObject.SetActive(false);
                        }
                    }
                }
                break;
            case HuntState.gameOver:
                // Game over: hides the play UI, drops the scope, idles the camera and stops duck
                // shooting.
                Plugins.m.setDelayPopups(false);
                SetScopeEnable(false);
                if (btnPauseResume != null)
                {
                    btnPauseResume.Enable(false);
                }
                uiPlay_main.SetActive(false);
                uiPause_root.SetActive(false);
                hudScoreRoot.SetActive(false);
                hudTimeLeftRoot.SetActive(false);
                gameOver_showAddMoreTimePrompt = false;              
                gameOverUiDelay = 0;
                shootingDucks = false;
                huntCam.camMode = HuntCamera.cameraModes.idle;
                break;
        }

        state = newState;
        Debug.Log(" exit ChangeState() OK  state =" + newState);
        return true;
    }

    /// <summary>
    /// Should be called when the timer is at zero for mini duck hunts.
    /// </summary>
    public void SetStateToResultsDelayed()
    {
        // Runs the time-up sequence once: hides the HUD and animates the end text, boost bar,
        // right HUD and hands for 1.75 s. Results follow 1.5 s after the animations end.
        SetScopeEnable(false);

        if(goingToResultsState)
        {
            //Do not proceed into updating anything if we're transitioning to another state.
            return;
        }
        goingToResultsState = true;

        float animDurations = 1.75f;
        float animStartTime = Time.realtimeSinceStartup;

        Transform trHuntingUIUnscoped = transform.FindChild("Hunting UI/Unscoped");
        trHuntingUIUnscoped.SetActive(false);
        btnPauseResume.SetActive(false);

        //
        //  ANIMATE SCREEN - GAME OVER / TIMES UP TEXT UI
        //
        Transform gameOverUi = null;
        // Picks the text to animate: TIME UP when the limit was reached, otherwise a fly-away or
        // miss text already showing, whose scheduled hide is cancelled.
        if (timePlaying >= maxPlayTime)
        {
            ShotgunBulletMissManager.m.TimesUpText.SetActive(true);
            gameOverUi = ShotgunBulletMissManager.m.TimesUpText.transform;
            ShotgunBulletMissManager.m.FlyAwayText.SetActive(false);
            ShotgunBulletMissManager.m.MissText.SetActive(false);
        }
        else if (ShotgunBulletMissManager.m.FlyAwayText.activeSelf)
        {
            gameOverUi = ShotgunBulletMissManager.m.FlyAwayText.transform;
            ShotgunBulletMissManager.m.CancelInvoke("TurnOffFlyAway");
        }
        else if (ShotgunBulletMissManager.m.MissText.activeSelf)
        {
            gameOverUi = ShotgunBulletMissManager.m.MissText.transform;
            ShotgunBulletMissManager.m.CancelInvoke("TurnOffMiss");
        }
        if (gameOverUi)
        {
            int animTime = 1;
            Vector3 startPos = gameOverUi.localPosition;
            Vector3 endPos = Vector3.zero;
            Vector3 startScale = gameOverUi.localScale;
            Vector3 endScale = startScale * 3;
            this.InvokeRepeatingGPC(0, animDurations, () =>
            {
                // Uses real time, so the move to the centre and the growth to 3 times size take 1
                // s whatever the time scale.
                gameOverUi.localPosition = Vector3.Lerp(startPos, endPos, Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime) / animTime));
                gameOverUi.localScale = Vector3.Lerp(startScale, endScale, Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime) / animTime));
            });
        }

        //
        //  ANIMATE SCREEN = BOOST UI
        //
        Transform boostUi = BoostMangerScript.m.boostUi.transform;
        this.InvokeRepeatingGPC(0, animDurations, () =>
        {
            // Slides down-left at 0.5 units per scaled second while the repeat runs.
            boostUi.Translate(new Vector3(-1, -1) * 0.5f * Time.deltaTime);
        });
        // ANIMATE SCREEN - Camera under bottom of screen
        Transform bottomRight = transform.FindChild("Hunting UI/SnapRight");
        this.InvokeRepeatingGPC(0, animDurations, () =>
        {
            bottomRight.Translate(new Vector3(1, -1) * 0.5f * Time.deltaTime);
        });

        //
        //  ANIMATE HANDS
        //
        Vector3 HandEndPos = new Vector3(325, 220f, 0);
        Vector3 HandStartPos = HuntController.m.weaponNode.localEulerAngles;
        this.InvokeRepeatingGPC(0, animDurations, () =>
        {
            // Hands turn toward a fixed pose over the 1.75 s, measured in real time.
            HuntController.m.weaponNode.localEulerAngles = Vector3.Lerp(HandStartPos, HandEndPos, Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime) / animDurations));
        });




        //
        //  TIME IS UP, PROCEED TO RESULTS SCREEN
        //
        this.InvokeGPC(animDurations + 1.5f, () =>
        {
            // Results come 3.25 s after the sequence started.
            ChangeState(HuntState.results);
        });
    }

    /// <summary>
    /// Shows the leaderboard and social buttons only while online; does nothing if either button is
    /// missing.
    /// </summary>
    public void onInternetStatusChanged(){
        if(!leaderBoardButton || !facebookButton){
            return;
        }

        if(!InternetChecker.m.hasInternet){
            leaderBoardButton.SetActive(false);
            facebookButton.SetActive(false);
        }else{
            leaderBoardButton.SetActive(true);
            facebookButton.SetActive(true);
        }
    }
	void OnApplicationPause(bool pause) {
		// A pause means the app is not playing, so the flag is flipped.
		OnAppPauseOrFocus(!pause);
	}

	void OnApplicationFocus(bool focus) {
		OnAppPauseOrFocus(focus);
	}
	
	void OnAppPauseOrFocus(bool gameIsPlaying) {
	}

    /// <summary>
    /// Handles named buttons after a click sound; names not listed go to the base class, whose
    /// result is returned.
    /// </summary>
    public override bool Button_Pressed(string button_name)
    {
        AUDIO.m.playMenuSound(AUDIO.m.sfx_ok, 0.8f, 1);

            bool ok = true;
            switch (button_name)
            {
                case "Pause":
                    ChangeState(HuntState.pause);
                    break;
                case "Resume":
                    // Resuming logs a pause metric with the play time and the player's XP and
                    // level.
                    ChangeState(HuntState.play);
                    {
						//Log Analytics
						MainControlScript mcs = MainControlScript.Instance;
						Plugins.m.LogMetricGPC2("Hunt_Pause"
                                           	,MiniGameManager.m.currentMiniGameData["Display Name"].Replace(' ','_')
                                            ,MiniGameManager.m.currentWeaponData["Display Name"]
                                            ,"Resume"
                                            ,timePlaying.ToString()
                                            ,null
                                            ,null
                                            ,null
                                            ,null
                                            ,mcs.PlayerXP.ToString()
                                            ,mcs.PlayerLevel.ToString()
                                            ,null);
                    }
                   
                    break;
                // Shares the final score through the plugin's social post, with duck or varmint
                // wording and icon.
                case "facebook_score":
                    AUDIO.m.playMenuSound(AUDIO.m.sfx_ok, 0.8f, 1);

                    string message = "";
                    string icon = "";
                    string heading = null;
                    if (MiniGameManager.m.duckShoot)
                    {
                        message = "My latest score in Duck Dynasty's 'Duck Shoot' is " + m.realDuckHuntScore;
                        icon = Plugins.m.URLduckShootIcon;
                        heading = "shoot-duck";
                    }
                    else
                    {
                        message = "My latest score in Duck Dynasty's 'Varmint Hunt' is " + m.realDuckHuntScore;
                        icon = Plugins.m.URLbeaverShootIcon;
                        heading = "shoot-beaver";
                    }

                    Plugins.m.doFacebookPopupPost(message, heading, icon, false);


                    break;
                case "ReturnTown":
                    // Logs from the pause screen or from the pre-hunt screen, then enters
                    // gameOver, which hands the score to MiniGameManager.
                    if (state == HuntState.pause)
                    {
                        MainControlScript mcs = MainControlScript.Instance;
                        Plugins.m.LogMetricGPC2("Hunt_Pause"
                            , MiniGameManager.m.currentMiniGameData["Display Name"].Replace(' ','_')
                            , MiniGameManager.m.currentWeaponData["Display Name"]
                            , "Return_To_Town"
                            , timePlaying.ToString()
                            , null
                            , null
                            , null
                            , null
                            , mcs.PlayerXP.ToString()
                            , mcs.PlayerLevel.ToString()
                            , null);
                    }
                    else
                    {
                        MainControlScript mcs = MainControlScript.Instance;
                        Plugins.m.LogMetricGPC2("PreHunt_Screen"
                            , "Back"
                            , null
                            , null
                            , null
                            , null
                            , null
                            , null
                            , null
                            , mcs.PlayerXP.ToString()
                            , mcs.PlayerLevel.ToString()
                            , null);
                    }
                    ChangeState(HuntState.gameOver);
                    break;
                case "leaderboard":
                    if (MiniGameManager.m.duckShoot)
                    {
                        Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardDuckID);

                    }
                    else
                    {
                        Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardBeaverID);
                    }
                    {
						//Log Analytics
						MainControlScript mcs = MainControlScript.Instance;
						Plugins.m.LogMetricGPC2("PreHunt_Screen"
                                           	, "Leaderboad"
                                            , null
                                            , null
                                            , null
                                            , null
                                            , null
                                            , null
                                            ,null
                                            ,mcs.PlayerXP.ToString()
                                            ,mcs.PlayerLevel.ToString()
                                            ,null);
                    }
                    break;

                case "CollectReward":     // collect button pressed on results screen
                    // Runs once: pays out cash and XP, reveals all crates, saves, and turns the
                    // button into Continue.
                    if (collectedGameOver == false)
                    {
                        collectedGameOver = true;

                        // Cash and XP come from MiniGameManager's last results, not from this
                        // controller's counters.
                        MainControlScript.Instance.AdjustSoftCurrency(MiniGameManager.m.lastMiniGameCash);
                        MainControlScript.Instance.AdjustXP(MiniGameManager.m.lastMiniGameXp);
                        showUncollected();           
                        MainControlScript.Save();
                        btnResultsContextual.Button_Name = "Results_Continue";
                        btnResultsContextual.SetText("CONTINUE");

                        if (Tutorial.activeTutorial)
                            Plugins.m.LogMetricGPC("FTUE", new string[] {
                                "Jase_Conv_Collect",
                                "FTUE_3"});
                    }
                    break;
                case "Results_Continue":
                    if (Tutorial.activeTutorial)
                        Plugins.m.LogMetricGPC("FTUE", new string[] {
                                "Jase_Conv_Continue",
                                "FTUE_3"});
                    DoCollectGameOver();
                    break;
                case "StartHunt":
                    {
					// Stores the next allowed play time as the ticks of now plus the cooldown, so
					// a 30-minute cooldown stores now + 30 minutes.
					MainControlScript mcs = MainControlScript.Instance;
					Client.SetString(string.Format("MiniGame_NextPlayTime_{0}",miniGameData.ID), InternetChecker.dateTimeNow.AddMinutes(miniGameData["Replay Cooldown Minutes"].Float()).Ticks.ToString());
						
					Plugins.m.LogMetricGPC2("Start_Hunt"
						,MiniGameManager.m.currentMiniGameData["Display Name"].Replace(' ','_')
						,MiniGameManager.m.currentWeaponData["Display Name"]
						,null
						,null
						,null
						,null
						,null
						,null
						,mcs.PlayerXP.ToString()
						,mcs.PlayerLevel.ToString()
						,null);
						
					Plugins.m.LogMetricGPC2("PreHunt_Screen"
						,"Start_Hunt"
						,null
						,null
						,null
						,null
						,null
						,null
                        ,null
						,mcs.PlayerXP.ToString()
						,mcs.PlayerLevel.ToString()
						,null);
					// Saves the cooldown before play begins.
					MainControlScript.Save();
                    ChangeState(HuntState.play);
                    }
                    break;
                case "Reload":
                    if (currentWeapon != null)
                    {
                        // Reload starts only when the weapon is not animating, or is in its aim or
                        // idle animation.
                        if (!currentWeapon.animation.isPlaying 
                            || currentWeapon.animation.IsPlaying("aim_" + currentWeapon.animNameType) 
                            || currentWeapon.animation.IsPlaying("idle_" + currentWeapon.animNameType))
                        {
                            currentWeapon.changeState(projectileWeapon.weaponStates.reload);
                        }
                    }
                    break;
                case "crate1":
                    openCrate(0);
                    break;
                case "crate2":
                    openCrate(1);
                    break;
                case "crate3":
                    openCrate(2);
                    break;
                case "SwapWeapons":
                    // Swapping is ignored while a swap is already running.
                    if(currentWeapon.state != projectileWeapon.weaponStates.swapDown && currentWeapon.state != projectileWeapon.weaponStates.swapUp)
                    {
                        currentWeapon.changeState(projectileWeapon.weaponStates.swapDown);
                    }
                    break;
                case "ScopeButton":
                    if (scoped)
                    {
                        SetScopeEnable(false);
                    }
                    else
                    {
                        SetScopeEnable(true);
                    }
                    break;
                case "StrafeLeft":
                    break;
                case "StrafeRight":
                    break;
                case "ZoomLevel":
                    // Drag ray casts turn off when the zoom control is released; Button_Down turns
                    // them on.
                    INPUT.rayCastOnDrag = false;
                    break;
                case "Exit":
                case "Exit_Cancelled":
                case "PurchaseBoost_Canceled":
                    // Exit toggles the confirm box unless the boost-purchase box is open, which it
                    // closes instead. The main pause menu shows whenever the confirm box is
                    // hidden.
                    if (uiPause_boostPurchase != null && uiPause_boostPurchase.activeInHierarchy)
                    {
                        uiPause_boostPurchase.SetActive(false);
                    }
                    else
                    {
                        uiPause_exitConfirm.SetActive(!uiPause_exitConfirm.activeInHierarchy);
                    }
                    uiPause_main.SetActive(!uiPause_exitConfirm.activeInHierarchy);
                    break;
                case "Exit_Confirmed":
                    // Disables this controller before loading the main menu.
                    enabled = false;
                    LEVEL.m.BeginLoading(Level.MainMenu);
                    break;
                case "PurchaseBoost":
                    PurchaseBoostButton();
                    break;
                default:
                    ok = base.Button_Pressed(button_name);
                    break;

            }
            return ok;
    }


    public void Button_Down(string button_name)
    {
        Debug.Log(button_name);
        // Actions that fire on button down, such as dodges, firing and boosts.
        switch (button_name)
        {
            case "StrafeLeft":
                break;
            case "StrafeRight":
                break;
            case "DodgeLeft":
                DodgingLeft();
                break;
            case "DodgeRight":
                DodgingRight();
                break;
            case "DodgeBlock":
                DodgingBlock();
                break;
            case "ZoomLevel":
                INPUT.rayCastOnDrag = true;
                break;
            case "FireWeapon":
                if (currentWeapon != null)
                {
                    // The weapon may stop a reload so the shot can go off.
                    currentWeapon.CheckIfReloadIsStopable();
                    if (currentWeapon.canShoot)
                    {
                        currentWeapon.changeState(projectileWeapon.weaponStates.shoot);
                    }
                }
                break;
            case "ChainLightningBoost":
                DuckFX.m.TurnOnFX(DuckBoostFXType.ChainLightning);
                break;
            case "ExplodeBoost":
                DuckFX.m.AllDucksInView(DuckBoostFXType.Explosion);
                break;

            default:
                break;
        }
    }
    
    public void SetScopeEnable(bool scopeOn)
    {
        // Turns the scope on or off. It is forced off during tutorials, and turns on only when the
        // weapon can zoom, slow motion is off, and the weapon is aiming or idle. The scope-off
        // visuals run only if it was on, and scoped records the final result.
        bool wasScoped = scoped;
        bool boostTutorial = tutUseBoost1 != null || tutUseBoost2 != null || tutUseBoost3 != null || tutUseBoost4 != null
            || tutUseBoost5 != null || tutUseBoost6 != null || tutUseBoost7 != null || tutUseBoost8 != null;
        if(boostTutorial)
        {
            scopeOn = false;
        }
        if(Tutorial.activeTutorial != null)
        {
            scopeOn = false;
        }
        if (scopeOn)
        {
            if (currentWeapon.canZoom() && !slowMo
                && (currentWeapon.state == projectileWeapon.weaponStates.aim || currentWeapon.state == projectileWeapon.weaponStates.idle))
            {
                // turn scope on
                uiPlay_unscopedView.SetActive(false);
                uiPlay_scopedView.SetActive(true);                    
                huntCam.ScopeOn();
            }
            else
            {
                scopeOn = false;
            }
        }
        // Scope-off visuals run only on a real change from on to off.
        if (!scopeOn && wasScoped)
        {
            uiPlay_unscopedView.SetActive(true);
            uiPlay_scopedView.SetActive(false);
            huntCam.ScopeOff();
        }
        // Re-enables and cancels the fire button so a held shot ends with the scope change.
        if (!boostTutorial)
        {
            // shoot shot from command button, recheck scope when button has finished cycle
            btnFire.Enable(true);
            btnFire.CancelButton();
        }
        scoped = scopeOn;
    }      

    public void SetStrafeButtonsEnabled(bool enable)
    {
        if (btnStrafeLeft == null || btnStrafeRight == null)
        {
            return;
        }
    }

    public void SetDodgeButtonsEnabled(bool enable)
    {
        if (btnDodgeLeft == null || btnDodgeRight == null)
        {
            return;
        }
        // Block turns off with the other dodge buttons but turns on only with the lean-block dodge
        // type.
        btnDodgeLeft.Enable(enable);
        btnDodgeRight.Enable(enable);
        if (!enable)
        {
            btnDodgeBlock.Enable(enable);
        }
        else if (HuntCamera.m.dodgeType == HuntCamera.dodgeTypes.leanBlock)
        {
            btnDodgeBlock.Enable(enable);
        }
    }

    void DodgingLeft()
    {
        // Ignored while a dodge is running; doDodge returns the new timer and takes direction,
        // duration and block.
        if (dodgeTimer > 0)
        {
            return;
        }
        dodgeTimer = HuntCamera.m.doDodge(false, dodgeTime,false);
    }

    void DodgingRight()
    {
        if (dodgeTimer > 0)
        {
            return;
        }
        dodgeTimer = HuntCamera.m.doDodge(true, dodgeTime,false);
        Debug.Log("DODGE RIGHT  timer="+dodgeTimer);
    }

    void DodgingBlock()
    {
        if (dodgeTimer > 0)
        {
            return;
        }
        dodgeTimer = HuntCamera.m.doDodge(false, dodgeTime,true);
        Debug.Log("DODGE BLOCK  timer=" + dodgeTimer);
    }

    
    public override void OnItemPurchased(StoreItem item)
    {

    }

    public override void OnPopupClosed(PopupDuckShoot pop)
    {
        base.OnPopupClosed(pop);
    }
    public override void BackButtonPressed()
    {
        base.BackButtonPressed();

        // Back in weapon select leaves the hunt; in pause it closes an open box first, otherwise
        // it resumes.
        switch (state)
        {
            case HuntState.initializing:
                break;
            case HuntState.weaponSelect:
                ChangeState(HuntState.gameOver);
                break;
            case HuntState.results:
                break;
            case HuntState.play:
                ChangeState(HuntState.pause);
                break;
            case HuntState.pause:
                if (uiPause_exitConfirm.activeInHierarchy)
                {
                    // Re-uses the button handler so the box toggling stays in one place.
                    Button_Pressed("Exit_Cancelled");
                }
                else if (uiPause_boostPurchase != null && uiPause_boostPurchase.activeInHierarchy)
                {
                    Button_Pressed("PurchaseBoost_Canceled");
                }
                else
                {
                    ChangeState(HuntState.play);
                }
                break;
        }


    }

    public override void OnLevelExit(Level nextLevel)
    {
        base.OnLevelExit(nextLevel);
    }

    public void PurchaseBoostButton()
    {
        // Opens the boost shop over the pause menu, pausing first if needed.
        if (state != HuntState.pause)
        {
            ChangeState(HuntState.pause);
        }
        uiPause_boostPurchase.SetActive(true);
    }

    #region Boost Management

    public void activateXray(bool xOn)
    {
        StartCoroutine(CO_activateXray(xOn));
    }

    /// <summary>
    /// Count stored through Client under tutorialBoostsGiven.
    /// </summary>
    internal int tut_numBoostsGiven
    {
        get
        {
            return Client.GetInt("tutorialBoostsGiven");
        }
        set
        {
            Client.SetInt("tutorialBoostsGiven", value);
        }
    }




    /// <summary>
    /// Allows one x-ray pass at a time; a second call logs an error and exits.
    /// </summary>
    private bool CO_activateXray_running = false; 
    /// <summary>
    /// Applies x-ray to a copy of allAnimals, one animal per frame. The copy is needed because the
    /// live list may change during the yields, and foreach over a changed List throws. A second
    /// pass over the live list fixes animals whose mode still differs.
    /// </summary>
    IEnumerator CO_activateXray(bool xOn)
    {
        if (CO_activateXray_running)
        {
            Debug.LogError("One instance of CO_activateXray already running");
            yield break;
        }
        CO_activateXray_running = true;

        int animalCount = allAnimals.Count;

        List<AnimalAi> allAnimal = new List<AnimalAi>(allAnimals);
        foreach (AnimalAi ai in allAnimal)
        {
            ApplyXRay(ai, xOn);
            yield return 0;
        }

        // check there's no new animals/ducks or billy duck who are still don't have the xray mats on
        foreach (AnimalAi ai in allAnimals)
        {
            if (ai != null)
            {
                // Catches animals added, or changed by others, while the first pass was yielding.
                if (ai.inXrayMode != xOn)
                {
                    Debug.LogWarning("Had to reapply xray " + xOn + " onto animal " + ai.name);
                    ApplyXRay(ai, xOn);
                    continue;
                }
            }
        }

        CO_activateXray_running = false;
    }

    /// <summary>
    /// Sets x-ray on or off for one animal. When on, every renderer except the brain (hidden),
    /// heart, lung, 2D sprites, particles and text gets new copies of xrayMaterial. When off, the
    /// skin bundle restores the normal skin.
    /// </summary>
    public void ApplyXRay(AnimalAi ai, bool xOn)
    {
        if (ai == null)
        {
            return;
        }
        ai.inXrayMode = xOn;
        ai.DisplayVitalOrgans(xOn);

        bool saveOriginalMats = false;
        bool matsStored = ai.storedMats;
        if (!matsStored)
        {
            if (xOn)
            {
                saveOriginalMats = true;
            }
        }
        saveOriginalMats = false;   // store mats from skinned bundle

        GameObject animal = ai.gameObject;
        // Holds true when the object starts inactive; the object is switched on for the material
        // change and back off afterwards.
        bool wasActive = animal.activeSelf == false;
        if (wasActive)
        {
            animal.SetActive(true);
        }

        int matCtr = 0;
        if (xOn)
        {
            Renderer[] allRenderers = animal.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in allRenderers)
            {
                int mats = rend.materials.Length;
                bool good = true;
                // The organ renderers keep their own materials so they show through the x-ray
                // body.
                if (rend.gameObject.transform == ai.transBrain)
                {
                    good = false;
                    rend.enabled=false;
                }
                else if (rend.gameObject.transform == ai.transHeart)
                {
                    good = false;
                }
                else if (rend.gameObject.transform == ai.transLung)
                {
                    good = false;
                }
                else if (rend.GetComponent<tk2dSprite>() != null)
                {
                    good = false;
                }
                else if (rend is ParticleRenderer)
                {
                    good = false;
                }
                else if (rend.GetComponent<tk2dTextMesh>() != null)
                {
                    good = false;
                }
                if (good && xOn)
                {
                    // store original mats if prev null
                    if (saveOriginalMats)
                    {
                        for (int k = 0; k < mats; k++)
                        {
                            ai.mats[matCtr++] = rend.materials[k];
                        }
                        ai.storedMats = true;
                    }

                    // apply X-RAY shader
                    Material[] setMats = new Material[mats];
                    for (int k = 0; k < mats; k++)
                    {
                        // Each slot gets its own copy of xrayMaterial.
                        setMats[k] = new Material(xrayMaterial);
                    }
                    if (mats > 0)
                    {
                        rend.materials = setMats;
                    }
                }
            }
        }
        else // xray off
        {
            ai.skinBundle.SetSkin(animal);
        }

        if (wasActive)
        {
            animal.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the flag, lets each living animal react, then sends an animal-call event from the
    /// camera position.
    /// </summary>
    void DoAnimalCall()
    {
        AnimalCallBoostOn = true;
        foreach (AnimalAi ai in animalsAlive)
        {
            ai.AnimalCallBoostSetUpStates();
        }
        StartCoroutine(DoSoundEvent(events.animalCall, Camera.main.transform.position));
    }

    /// <summary>
    /// Slows time and speeds the player and weapon animations by the inverse, so at scale 0.5 they
    /// play at speed 2 and look normal.
    /// </summary>
    void DoTimeSlowBoost()
    {
        TimeSlowBoostOn = true;
        Time.timeScale = timeSlowTimeScale;
        foreach (AnimationState animState in huntCam.player.GetComponentInChildren<Animation>())
        {
            animState.speed = 1f / timeSlowTimeScale;
        }
        if (currentWeapon != null)
        {
            foreach (AnimationState animState in currentWeapon.animation)
            {
                animState.speed = 1f / timeSlowTimeScale;
            }
        }
        if (otherWeapon != null)
        {
            foreach (AnimationState animState in otherWeapon.animation)
            {
                animState.speed = 1f / timeSlowTimeScale;
            }
        }
    }

    /// <summary>
    /// Undoes the time-slow boost: normal time and animation speed 1.
    /// </summary>
    public void EndTimeSlowBoost()
    {
        TimeSlowBoostOn = false;
        Time.timeScale = 1f;
        foreach (AnimationState animState in huntCam.player.GetComponentInChildren<Animation>())
        {
            animState.speed = 1f;
        }
        if (currentWeapon != null)
        {
            foreach (AnimationState animState in currentWeapon.animation)
            {
                animState.speed = 1f;
            }
        }
        if (otherWeapon != null)
        {
            foreach (AnimationState animState in otherWeapon.animation)
            {
                animState.speed = 1f;
            }
        }
    }

    #endregion

    /// <summary>
    /// Registers a kill: removes the animal from the living list, reports it to the mission with
    /// the weapon and hit spot, and moves the corpse. Only the latest angry corpse is kept. It then
    /// respawns by mission type: survival picks the next animal, time trial respawns the same kind.
    /// </summary>
    public void AnimalKilled(AnimalAi ai, AnimalHitLocations hitLocation)
    {
        animalsAlive.Remove(ai);
        PlayerData.m.currentMission.AnimalKilled(ai.myData, PlayerData.m.currentWeapon, hitLocation);
        ai.transform.parent = animalsKilledContainer;
        // When the attacker dies, the previous attacker's corpse leaves and this one takes its
        // place.
        if (ai == angryAnimal)
        {
            if (angryAnimalCorpse)
            {
                angryAnimalCorpse.MoveOffScreenAndDestroy();
            }
            angryAnimalCorpse = ai;
        }
        switch (PlayerData.m.currentMission.missionType)
        {
            case MissionType.useObjectives:
                break;
            case MissionType.survival:
                StartCoroutine(CO_SpawnAnimals_SurvivalMode());
                break;
            case MissionType.timeTrial:
                SpawnAnimal(ai.myData);
                break;
        }
        if (killCountDisplay != null)
        {
            killCountDisplay.AnimalKilled(ai.myData);
        }
    }

    /// <summary>
    /// The old angry corpse leaves before the new attacker is stored.
    /// </summary>
    public void SetAngryAnimal(AnimalAi ai)
    {
        if (angryAnimalCorpse != null)
        {
            angryAnimalCorpse.MoveOffScreenAndDestroy();
        }
        angryAnimal = ai;
    }

    /// <summary>
    /// Attack start: dodge buttons on, strafing off, and the objective panel hidden in objective
    /// and time-trial missions.
    /// </summary>
    public void AnimalAttackStarted()
    {
        Debug.Log("ANIMAL ATTACK STARTED!");
        gettingAttacked = true;
        SetStrafeButtonsEnabled(false);
        SetDodgeButtonsEnabled(true);
        switch (PlayerData.m.currentMission.missionType)
        {
            case MissionType.useObjectives:
            case MissionType.timeTrial:
                uiPlay_objectiveRoot.SetActive(false);
                break;
            case MissionType.survival:
                break;
        }
    }

    public void AnimalAttackEnded()
    {
        Debug.LogWarning("ANIMAL ATTACK ENDED!");
        gettingAttacked = false;
        SetStrafeButtonsEnabled(true);
        SetDodgeButtonsEnabled(false);
        switch (PlayerData.m.currentMission.missionType)
        {
            case MissionType.useObjectives:
            case MissionType.timeTrial:
                uiPlay_objectiveRoot.SetActive(true);
                uiPlay_hpBarRoot.SetActive(false);
                break;
            case MissionType.survival:
                break;
        }
    }

    /// <summary>
    /// Shows the objective panel after 5 s of frame time unless another attack has begun.
    /// </summary>
    IEnumerator CO_AnimalAttackEnded()
    {
        float waitTimer = 5f;
        while ((waitTimer -= Time.deltaTime) > 0)
        {
            yield return 0;
        }
        if (!gettingAttacked)
        {
            uiPlay_objectiveRoot.SetActive(true);
        }
    }

    /// <summary>
    /// An attack from the left shows the tip on the Dodge Right button; only the first tipCountMax
    /// tips of this kind freeze time.
    /// </summary>
    public void AnimalAboutToAttackLeft()
    {
        if (PlayerData.m.currentMission.showControlTips)
        {
            StartCoroutine(CO_AnimalAboutToAttack(btnDodgeRight, "Dodge Right", tipCount_dodgeR < tipCountMax));
            tipCount_dodgeR++;
        }
    }

    public void AnimalAboutToAttackRight()
    {
        if (PlayerData.m.currentMission.showControlTips)
        {
            StartCoroutine(CO_AnimalAboutToAttack(btnDodgeLeft, "Dodge Left", tipCount_dodgeL < tipCountMax));
            tipCount_dodgeL++;
        }
    }

    public void AnimalAboutToAttackBlockable()
    {
        if (PlayerData.m.currentMission.showControlTips)
        {
            StartCoroutine(CO_AnimalAboutToAttack(btnDodgeBlock, "Block", tipCount_block < tipCountMax));
            tipCount_block++;
        }
    }

    /// <summary>
    /// Attack tip: waits 1.25 / attackSpeed seconds (0.5 s at 2.5), then pulses the button and
    /// shows the message. For an early tip, time freezes if no button was touched. It then loops
    /// until a button is touched or the attack ends, restores time and clears the message.
    /// </summary>
    IEnumerator CO_AnimalAboutToAttack(ReportButton button, string message, bool freezeTime)
    {
        if (angryAnimal == null)
        {
            yield break;
        }
        Animation anim = button.GetComponentInChildren<Animation>();
        if (anim == null)
        {
            yield break;
        }
        AnimationState aState = anim["tk2dSpriteScalePulse"];
        if (aState == null)
        {
            yield break;
        }
        if (!freezeTime)
        {
            GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), message);
        }
        bool buttonTouched = false;
        // Scales with the attacker's speed, so faster attackers give a shorter warning.
        float timer = 1.25f / angryAnimal.myData.attackSpeed;
        while ((timer -= Time.deltaTime) > 0)
        {
            foreach (Cursor c in INPUT.Cursors.Values)
            {
                if (c.buttonTouched != null)
                {
                    buttonTouched = true;
                }
            }
            yield return 0;
        }
        anim.Play(aState.clip.name);
        if (freezeTime)
        {
            GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), message);
            if (!buttonTouched)
            {
                Debug.Log("Duck hunt control tips on screen, freeze time");
                // Freezes time until the player reacts.
                Time.timeScale = 0;
            }
        }
        timer = 0;
        while (!buttonTouched)
        {
            foreach (Cursor c in INPUT.Cursors.Values)
            {
                if (c.buttonTouched != null)
                {
                    buttonTouched = true;
                }
            }
            // A missing or calmed animal also ends the tip.
            if (angryAnimal == null || angryAnimal.state != AnimalAi.animalStates.attack)
            {
                buttonTouched = true;
            }
            timer += Time.deltaTime;
            if (timer > aState.length || buttonTouched)
            {
                timer = 0;
            }
            // The pulse is positioned by hand from timer and sampled each pass of the loop.
            aState.normalizedTime = timer / aState.length;
            anim.Sample();
            if (!buttonTouched)
            {
                yield return null;
            }
        }
        anim.Stop();
        if (freezeTime)
        {
            Debug.Log("Duck hunt control tips, set time scale back to 1");
            Time.timeScale = 1;
        }
        GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), string.Empty);
    }

    public void setWeaponRender(bool onOff)
    {
        if (currentWeapon != null)
        {
            currentWeapon.setWeaponRender(onOff);
        }
    }

    /// <summary>
    /// Decides whether a mission is over; mini games return at once. Objectives: over when every
    /// objective is failed or won, stopping at the first pending one; success if any was won, but
    /// lost if any objective ran out of time before the add-time prompt showed. Death ends the
    /// mission as a failure, and no living animals ends it too. Survival ends at death, as a
    /// success. Time trial ends at death or time out.
    /// </summary>
    void CheckForGameOver()
    {
        bool missionOver = true;
        bool success = false;
        if (miniGame)
        {
            return;
        }
        switch (PlayerData.m.currentMission.missionType)
        {
            case MissionType.useObjectives:
                missionOver = true;
                success = false;
                foreach (MissionObjective objective in PlayerData.m.currentMission.objectives)
                {
                    if (objective.state != MissionObjective.State.failed)
                    {
                        if (objective.state == MissionObjective.State.success)
                        {
                            success = true;
                        }
                        else
                        {
                            missionOver = false;
                            break;
                        }
                    }
                }
                // Once the add-time prompt has been shown, running out of time no longer cancels
                // success.
                if (!gameOver_didShowAddTimePrompt)
                {
                    foreach (MissionObjective objective in PlayerData.m.currentMission.objectives)
                    {
                        if (objective.timeLeft <= 0)
                        {
                            success = false;
                            break;
                        }
                    }
                }
                if (PlayerData.m.health <= 0)
                {
                    missionOver = true;
                    success = false;
                }
                // No living animals ends the mission without changing success.
                if (animalsAlive.Count == 0)
                {
                    missionOver = true;
                    Debug.LogWarning("All animals killed");
                }
                break;
            case MissionType.survival:
                // Survival always counts as a success; only death ends it.
                if (PlayerData.m.health > 0)
                {
                    missionOver = false;
                    success = true;
                }
                else
                {
                    missionOver = true;
                    success = true;
                }
                break;
            case MissionType.timeTrial:
                if (missionTimer <= 0 || PlayerData.m.health <= 0)
                {
                    missionOver = true;
                    success = true;
                }
                else
                {
                    missionOver = false;
                    success = true;
                }
                break;
        }
        if (missionOver)
        {
            MissionOver(success);
        }
    }

    /// <summary>
    /// Enters gameOver, delays the UI by 2.5 s and builds the end message.
    /// </summary>
    public void MissionOver(bool success)
    {
        ChangeState(HuntState.gameOver);
        gameOverUiDelay = 2.5f;
        Debug.LogWarning("MissionOver success = " + success);
        if (success)
        {
            switch (PlayerData.m.currentMission.missionType)
            {
                case MissionType.useObjectives:
                    gameOverTxt = "Objective Complete!";
                    gameOver_showObjectivesCompleteUI = true;
                    break;
                case MissionType.survival:
                    {
                        bool newRecord = PlayerData.m.currentMission.currentScore > PlayerData.m.currentMission.survival_highScore;
                        // Wave 1 with score 300 gives You survived 1 wave with a score of 300!,
                        // plus the record note when the score beats the high score.
                        gameOverTxt = "You survived " + PlayerData.m.currentMission.survival_currentWave + " wave"
                            + (PlayerData.m.currentMission.survival_currentWave == 1 ? string.Empty : "s")
                            + " with a score of " + PlayerData.m.currentMission.currentScore
                            + (newRecord ? ", your new record" : string.Empty) + "!";
                    }
                    break;
                case MissionType.timeTrial:
                    {
                        // A record needs a strictly higher score than the stored high score.
                        bool newRecord = PlayerData.m.currentMission.currentScore > PlayerData.m.currentMission.timeTrial_highScore;
                        gameOverTxt = "You scored " + PlayerData.m.currentMission.currentScore + " point"
                            + (PlayerData.m.currentMission.currentScore == 1 ? string.Empty : "s")
                            + (newRecord ? ", your new record" : string.Empty) + "!";
                    }
                    break;
            }
        }
        else
        {
            // Failure text priority: death, then no animals left, then time out (which flags the
            // add-time prompt the first time), otherwise all objectives failed.
            bool objectiveOutOfTime = false;
            foreach (MissionObjective objective in PlayerData.m.currentMission.objectives)
            {
                if (objective.timeLeft <= 0)
                {
                    objectiveOutOfTime = true;
                    break;
                }
            }
            if (PlayerData.m.health <= 0)
            {
                gameOverTxt = "Hunt failed!";
            }
            else if (animalsAlive.Count == 0)
            {
                gameOverTxt = "All animals hunted!";
            }
            else if (missionTimer <= 0 || objectiveOutOfTime)
            {
                gameOverTxt = "You ran out of time!";
                if (!gameOver_didShowAddTimePrompt)
                {
                    gameOver_didShowAddTimePrompt = true;
                    gameOver_showAddMoreTimePrompt = true;
                }
            }
            else
            {
                gameOverTxt = "All objectives failed!";
            }
        }
    }

    void GameOver_ShowUI()
    {
    }

    /// <summary>
    /// Shows the objectives-complete panel using the window for the success count (2 successes pick
    /// window 1) and animates each success in.
    /// </summary>
    void GameOver_ShowObjectivesComplete()
    {
        uiOver_objectivesComplete.SetActive(true);
        List<string> objectivesTxt = new List<string>();
        foreach (MissionObjective objective in PlayerData.m.currentMission.objectives)
        {
            if (objective.state == MissionObjective.State.success)
            {
                objectivesTxt.Add(objective.GetObjText(true, false));
            }
        }
        GameOver_DisplayWindow(objectivesTxt.Count - 1);
        foreach (GameObject obj in gameOver_objectives)
        {
            obj.SetActive(false);
        }
        StartCoroutine(CO_GameOver_ObjectivesAnimation(objectivesTxt));
    }

    /// <summary>
    /// Reveals objective rows 0.5 s apart with animations and a sound; rows beyond the success list
    /// stay hidden.
    /// </summary>
    IEnumerator CO_GameOver_ObjectivesAnimation(List<string> objectivesTxt)
    {
        for (int i = 0; i < gameOver_objectives.Count; i++)
        {
            if (i < objectivesTxt.Count)
            {
                gameOver_objectives[i].SetActive(true);
                GameUtil.SetText(GameUtil.FindChild(gameOver_objectives[i], "Text"), objectivesTxt[i], 53);
                foreach (Animation anim in gameOver_objectives[i].GetComponentsInChildren<Animation>())
                {
                    anim.Play();
                }
                AUDIO.m.DelayPlay(FX.m.sfx_gameOverShowObjectives, 0.2f);
                float timer = 0.5f;
                while ((timer -= Time.deltaTime) > 0)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Shows only window idx; -1 hides them all.
    /// </summary>
    void GameOver_DisplayWindow(int idx)
    {
        for (int i = 0; i < gameOver_windows.Count; i++)
        {
            if (i != idx)
            {
                gameOver_windows[i].SetActive(false);
            }
            else
            {
                gameOver_windows[i].SetActive(true);
            }
        }
    }

    void GameOver_ExtendMissionTime()
    {
    }

    void GameOver_CheckIfPlayerGaveUp()
    {
    }

    public void QueueEvent(events evt, Vector3 pos)
    {
        StartCoroutine(DoSoundEvent(evt, pos));
    }

	/// <summary>
	/// Waits for slow motion to end, then 0.25 s and one more frame, before telling each living
	/// animal about the event.
	/// </summary>
	public IEnumerator DoSoundEvent(events evt, Vector3 pos)
	{
        while (sloMo)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
        yield return null;
        foreach (AnimalAi ani in animalsAlive)
        {
            ani.OnGotEvent(evt, pos);
        }
    }

    /// <summary>
    /// Resets all 13 icons to the ammo sprite. Once the bundles are loaded, it shows icon i when
    /// bulletIdxOffset &lt;= i &lt; bulletsLeft + bulletIdxOffset, so an offset of 8 with 3 bullets
    /// left shows icons 8, 9 and 10.
    /// </summary>
    public void RefreshBulletsGUI(int bulletsLeft)
    {
        foreach (GameObject b in bullets)
        {
            b.SetActive(true);
            tk2dSprite spr = b.GetComponent<tk2dSprite>();
            string icon = "fire-button-ammo-shotgun";
            if(spr.spriteId != spr.GetSpriteIdByName(icon))
            {
                spr.SetSprite(icon);
            }
        }
        // Before the bundles load, every icon stays visible.
        if (!DATA.m.allBundlesLoaded)
        {
            return;
        }
        for (int i = 0; i < bullets.Length; ++i)
        {
            bullets[i].SetActive((i < bulletsLeft + bulletIdxOffset));
            if(i < bulletIdxOffset)
            {
                bullets[i].SetActive(false);
            }
        }
    }

    public void WeaponSwapEnded()
    {
    }

    /// <summary>
    /// Remembers the scope state, drops the scope and sets the scope button's sound to NotActive
    /// for the reload.
    /// </summary>
    public void WeaponReloadBegin()
    {
        wasScoped = scoped;
        SetScopeEnable(false);
        if (btnScopeInOut != null)
        {
            btnScopeInOut.soundClip = AudioClips.NotActive;
        }
    }

    public void WeaponReloadEnd()
    {
        if (wasScoped)
        {
            SetScopeEnable(true);
        }
        if (btnScopeInOut != null)
        {
            btnScopeInOut.soundClip = AudioClips.Select;
        }
    }

    /// <summary>
    /// Sets the scale to 0.015, or 0.015 × 0.03 = 0.00045 when accelerating slow motion is on.
    /// </summary>
    public void setSloMoSpeed()
    {
        Time.timeScale = myTimeScale = sloMoTimeScale;
        if (useAccelSloMoTime)
        {
            Time.timeScale = myTimeScale = sloMoTimeScale * 0.03f;
        }
    }

    /// <summary>
    /// Starts bullet-cam slow motion: sets both flags, slows time, hides the UI and pause button,
    /// drops the scope, and sets the total time to the projectile's travel time.
    /// </summary>
    public  void StartSloMo(Projectile proj)
    {
        Debug.Log("START SLOMO HuntController.StartSloMo():" + proj.name);
        slowMo = true;
        setSloMoSpeed();
        myTimeDelta = Time.deltaTime * myTimeScale;
        huntCam.StartSloMo(proj);
        sloMo = true;
        sloMoRealTime = 0;
        wasScoped = scoped;
        SetScopeEnable(false);
        uiPlay_main.SetActive(false);
		btnPauseResume.Enable(false);

        // The slow-motion timers measure against this travel time.
        float bulletTime = proj.bulletTravelTime;
        sloMoTotalTime = bulletTime;
        sloMoTime = 0;
    }

    /// <summary>
    /// Ends slow motion: restores normal time, or the time-slow boost scale if that boost is on.
    /// The UI returns unless the game is over, and the scope stays off.
    /// </summary>
    public void StopSloMo()
    {
        Debug.Log("STOP SLOMO");
        Time.timeScale = myTimeScale = 1;
        if(TimeSlowBoostOn)
        {
            Time.timeScale = timeSlowTimeScale;
        }
        huntCam.StopSloMo();
        sloMo = false;

        if (state != HuntState.gameOver)
        {
            uiPlay_main.SetActive(true);
            btnPauseResume.Enable(true);
        }
        SetScopeEnable(false);
        wasScoped = false;
        currentWeapon.SloMoStopped();
        slowMo = false;
    }

    /// <summary>
    /// Plays an impact sound, then returns if already dead. Otherwise it applies the damage
    /// (skipped while invulnerable or in game over), picks an ouch or death sound, plays the flesh
    /// hit, and starts the injured timer and recoil. Impact-sound odds: slashed 30%, pummelled 0.3
    /// × 0.7 = 21%, mauled 49%.
    /// </summary>
    public void damagePlayer(float damage)
    {
        AudioClip sound = FX.m.sfx_bodyMauled;
        if (UnityEngine.Random.value < 0.3f)
        {
            sound = FX.m.sfx_bodyPummelled;
        }
        if (UnityEngine.Random.value < 0.3f)
        {
            sound = FX.m.sfx_bodySlashed;
        }
        AUDIO.m.PlaySound(sound, HuntCamera.m.transform.position, UnityEngine.Random.Range(0.8f, 1f),
            UnityEngine.Random.Range(0.8f, 1.2f));
        // An already dead player still hears the impact but takes no more damage and no further
        // sounds.
        if (PlayerData.m.health <= 0)
        {
            return;
        }
        if (UnityEngine.Random.value < 0.5f)
        {
            sound = FX.m.sfx_playerOuch1;
        }
        else
        {
            sound = FX.m.sfx_playerOuch2;
        }
        // Damage lowers shared player health; crossing 0 switches to the death sound when one
        // exists.
        if (!InvulnerableBoostOn && state != HuntState.gameOver)
        {
            PlayerData.m.health -= damage;
            if (PlayerData.m.health <= 0)
            {
                Debug.Log("PLAYER IS DEAD ! Health<=0");
                if (FX.m.sfx_playerOuchDead != null)
                {
                    sound = FX.m.sfx_playerOuchDead;
                }
            }
        }

        float sfxVariedVol = UnityEngine.Random.Range(0.9f, 1.1f);
        AUDIO.m.PlaySound(sound, HuntCamera.m.transform.position, sfxVariedVol, 1.0f);

        sfxVariedVol = UnityEngine.Random.Range(0.8f, 1.2f);
        sound = FX.m.sfx_hitFlesh;
        AUDIO.m.PlaySound(sound, HuntCamera.m.transform.position, sfxVariedVol);


        // Injured timer of 1.5 s and a recoil kick of 5 on every damage call that gets this far.
        injuredTimer = 1.5f;
        huntCam.doWeaponRecoil(5f);
    }

}
