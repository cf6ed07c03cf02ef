/*
 * Drives the park scene's first-time tutorial. Awake registers popup and level-up callbacks and
 * starts the tutorial setup. Each Tutorial_Initial coroutine looks up its named Tutorial child,
 * records its step in doingInitTut, calls the shared intro setup and then narrows the UI so the
 * player can make only one press. Later steps read the flags of earlier steps to tell a continuous
 * run from one resumed after a load. Helpers stage the intro character and dam prop, hide panels,
 * play the intro movies and log FTUE metrics.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RGNUI;
using RGPlugins;
using RGPlugins.ADClassSpecifics;

public partial class ParkSceneTutorial : MonoBehaviour {
	// Constants
	private const string CharacterId1 = "8793dc5f-ab45-461d-a756-e90ad096ee67";	// Willie
	/// <summary>
	/// Matched against ddCharacter data IDs; Tutorial_Initial5 uses CharacterId1 to find its
	/// character in the park's list.
	/// </summary>
	private const string CharacterId2 = "c37757da-616f-4055-96db-1e157395ba64";	// Sticky
	private const string CharacterId3 = "0bc35370-1adf-488a-8f6e-a8e93b33e22c";	// Bob
	private const string timerSpeedUpId = "666c5f44-2b4a-4162-84c1-76e94960fa60";
	public const string BuildingId1 = "a32107b5-e194-4f5a-8935-1ada7e3a4647";
	public const string BuildingId2 = "d2bf52e7-a581-4618-a9b7-6d07f78c0af5";
	private const string PathPlacementStartingDialogID = "241173f4-4333-49b6-8fe4-268f72bbef20";
	private const string PathPlacementFinishingDialogID = "77460896-b3cd-40bb-861d-9c35233f8aea";
	private const string KitchenTutRecipeToCraftID = "e17ae4eb-38d6-4cc1-a1d9-515c77b3741f";
	public const string KitchenTutQuestTrigger = "e3afbbe2-7920-4d5d-ab18-fb30b55b62f3";
	private const string CharacterLocateTutQuestTrigger = "db649da6-f379-4f18-8719-b29fba730e67";
	private const string LandExpansionQuestID = "2e5248a4-4514-48f4-9ce4-d8dca9581e17";

	// Static
	public static ParkSceneTutorial Ref;

	// Publics
	public GameObject placeBuildingHighlightPrefab;
	/// <summary>
	/// Spawned at the dam prop's position when DestroyBeaverDamProp runs; if left unassigned, the
	/// prop is removed with no effect.
	/// </summary>
	public GameObject beaverDamExplosionPrefab;
	public GameObject pathPlacementInidcatorPrefab;
	/// <summary>
	/// Panels are looked up by GameObject name ("TopBar", "uiCommon", "uiNormalMode"), so renaming
	/// an entry breaks those lookups.
	/// </summary>
	public GameObject[] allUi;

	/// <summary>
	/// Loaded from Client in Awake; when true, Awake removes the numbered tutorial path objects.
	/// </summary>
	internal bool Tutorial_initialParkComplete;

	/// <summary>
	/// Keys "1" to "5" are added as each initial step starts, with the value true.ToString(). Steps
	/// 2 to 4 read "1" and "2" with Bool() to tell whether the player came through the earlier
	/// steps in this session.
	/// </summary>
	private SerializableSortedStrings doingInitTut = new SerializableSortedStrings();

	// Private
	private Transform[] pathPlacementIndicators;
	private Vector3[] pathPlacementLocations;
	private Vector3 pathPlacementNodeOffset;

	private MainControlScript mainControl;
	private ParkSceneScript park;
	private Camera cam;
	private UICamera uiCamScript;
	private bool canPopupsOpen = false;
	private GameObject beaverDamProp;
	private GameObject tutBuildings;
	private ddCharacter ddCharacter1;
	private ddCharacter ddCharacter2;
	private ddCharacter ddCharacter3;
	private string dialogSkipMetricSubEvent;
	private string dialogSkipMetricParam_1;
	private UIDraggablePanel taskMenuDragPanel;
	/// <summary>
	/// Guard for SetupCharacterAndBeaverDamForIntro, so the prop is loaded and the top bar hidden
	/// only once even though every initial step calls it.
	/// </summary>
	private bool setupBeaverDamAndCharacter = false;

	/// <summary>
	/// Both early exits deactivate the object before Ref is set, so Ref keeps its earlier value
	/// when there is no main controller or the async menu belongs to another scene.
	/// </summary>
	void Awake() {
		if (MainControlScript.Instance == null) {
			gameObject.SetActive(false);
			return;
		}
		if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) {
			gameObject.SetActive(false);
			return;
		}

		Ref = this;
		mainControl = MainControlScript.Instance;
		park = MainControlScript.parkSceneController;
		cam = GetComponent<Camera>();
		uiCamScript = GetComponent<UICamera>();
		ConcessionScript.clickable = true;
		ddCharacter.clickable = true;
		GameUtil.SetChildrenActive(transform, true);

		// The handler is registered first and the flag turned on after it, so popups are allowed
		// from the moment the callback is consulted.
		Popup.CanOpenPopupCallback += CanPopupOpen;
		canPopupsOpen = true;

		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;


		StartCoroutine(SetupTutorials());


		// Path objects are removed in consecutive numbered order and the loop stops at the first
		// gap: with Tutorial_Paths1, Tutorial_Paths2 and Tutorial_Paths4 present, the first two
		// are destroyed and Tutorial_Paths4 stays.
		Tutorial_initialParkComplete = Client.GetBool("Tutorial_initialParkComplete");
		if (Tutorial_initialParkComplete) {
			Transform paths = transform.FindChild("Tutorial_Paths1");
			int idx = 1;
			while (paths != null) {
				Destroy (paths.gameObject);
				idx++;
				paths = transform.FindChild("Tutorial_Paths" + idx);
			}
		}
	}

	/// <summary>
	/// Both events are static, so removing the handlers here stops them from calling into a
	/// destroyed instance.
	/// </summary>
	void OnDestroy() {
		Popup.CanOpenPopupCallback -= CanPopupOpen;
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
	}


	/// <summary>
	/// Logs a warning and ends at once, so no tutorial coroutine is started from here.
	/// </summary>
	private IEnumerator SetupTutorials() {
		Debug.LogWarning("ParkSceneTutorial.SetupTutorial Disabled: return");
		yield break;
	}

	/// <summary>
	/// Fades every non-null panel in allUi to the given state with zero duration, skipping the
	/// optional exception panel.
	/// </summary>
	private void EnableAllUi(bool state, GameObject exception = null) {
		foreach (GameObject obj in allUi) {
			if (obj != null) {
				if (exception == null || obj != exception) {
					GameUtil.FadePanelsRecursive(obj, state, 0.0f);
				}
			}
		}
	}


	/// <summary>
	/// Each call adds a new FollowTransform to the tutorial's arrow and dimmer. Both track the 3D
	/// target through the drag camera and the 2D camera, with the arrow 2 world units above the
	/// target and the dimmer 1.5 units above.
	/// </summary>
	private void SetupArrowAndDimmerOver3dObj(Tutorial tut, Transform trans) {
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = trans;
		follow.cam2D = cam;
		follow.cam3D = MainControlScript.Instance.CameraToDrag;
		follow.offsetSpace = Space.World;
		follow.offset = Vector3.up * 2.0f;

		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = trans;
		follow.cam2D = cam;
		follow.cam3D = MainControlScript.Instance.CameraToDrag;
		follow.offsetSpace = Space.World;
		follow.offset = Vector3.up * 1.5f;
	}

	/// <summary>
	/// Ignores the menu name and returns the single flag for every popup request.
	/// </summary>
	public bool CanPopupOpen(string menuName) {
		return canPopupsOpen;
	}

	Color OverrideCancelEditButtonColor() {
		return GameUtil.ColorDisabled;
	}

	/// <summary>
	/// A metric is logged only on reaching level 2 (with the "FTUE_1" parameter) or level 3
	/// (without it); other levels log nothing.
	/// </summary>
	void OnPlayerLevelUp() {
		if (mainControl.PlayerLevel == 2) {
			Plugins.m.LogMetricGPC("FTUE", "Level_2_Reached", "FTUE_1");
		}
		else if (mainControl.PlayerLevel == 3) {
			Plugins.m.LogMetricGPC("FTUE", "Level_3_Reached");
		}
	}

	/// <summary>
	/// dialogSkipMetricSubEvent has to be set before a skip, or only an error is logged. An empty
	/// parameter is replaced with "FTUE_1" and kept in the field, so later skips reuse it.
	/// </summary>
	void OnSkippedDialog(CharacterDialogMenuData dialog) {
		if (string.IsNullOrEmpty(dialogSkipMetricSubEvent)) {
			Debug.LogError("dialogSkipMetricSubEvent is null or empty, cannot log dialog skipped event");
			return;
		}

		ViewableItem characterItem = null;
		switch (dialog.currentEntry["Text Bubble Direction"]) {
		case "Left":
			if (CharacterDialogMenu.Ref.leftChar != null && CharacterDialogMenu.Ref.leftChar.activeChild != null) {
				characterItem = CharacterDialogMenu.Ref.leftChar.activeChild.data;
			}
			break;
		case "Right":
			if (CharacterDialogMenu.Ref.rightChar != null && CharacterDialogMenu.Ref.rightChar.activeChild != null) {
				characterItem = CharacterDialogMenu.Ref.rightChar.activeChild.data;
			}
			break;
		}
		string s = "Unknown";
		if (characterItem != null) {
			s = characterItem["Display Name"];
		}

		int skippedMsgIdx = 0;
		for (int i = 0; i < dialog.entryIdx + 1; i++) {
			if (!string.IsNullOrEmpty(dialog.dialogEntries[i]["Text"])) {
				skippedMsgIdx++;
			}
		}
		string msgIdx = "msg_" + skippedMsgIdx;
		if (string.IsNullOrEmpty(dialogSkipMetricParam_1)) {
			dialogSkipMetricParam_1 = "FTUE_1";
		}

		Plugins.m.LogMetricGPC("FTUE", dialogSkipMetricSubEvent, dialogSkipMetricParam_1);
	}

	/// <summary>
	/// The flag is set before any work is done, so a later call returns at once even if the prop
	/// failed to load.
	/// </summary>
	void SetupCharacterAndBeaverDamForIntro() {
		if (setupBeaverDamAndCharacter) {
			return;
		}

		setupBeaverDamAndCharacter = true;
		ddCharacter character = ddCharacter1;
		character.npcWalkScript.enabled = false;
		beaverDamProp = Res.Load("beaver-dam-busters", "Buildings/");
		if (beaverDamProp) {
			// Every component except the Transform is destroyed, leaving only the visual
			// hierarchy. The Transform is skipped because Unity does not allow it to be destroyed.
			Component[] components = beaverDamProp.GetComponents<Component>();
			foreach (Component comp in components) {
				if (comp as Transform == null) {
					Destroy (comp);
				}
			}

			// Placed under the placeable-object root at local (46, 0, 60); the intro steps aim the
			// characters at this position.
			beaverDamProp.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
			beaverDamProp.transform.localPosition = new Vector3(46.0f, 0.0f, 60.0f);
		}

		DisableTopBar();
	}

	/// <summary>
	/// Unity's null check also catches a prop that has already been destroyed. PlayVideo2 is called
	/// by name one second later, so renaming that method breaks the call.
	/// </summary>
	void DestroyBeaverDamProp() {
		if (!beaverDamProp) {
			return;
		}
		if (beaverDamExplosionPrefab != null) {
			GameObject blast = Instantiate(beaverDamExplosionPrefab, beaverDamProp.transform.position, Quaternion.identity) as GameObject;
		}
		Destroy(beaverDamProp);
		Invoke("PlayVideo2", 1.0f);
	}

	/// <summary>
	/// The integer "videoScale" plugin variable is cast straight to FullScreenMovieScalingMode.
	/// Hidden controls give the player no on-screen movie controls.
	/// </summary>
	void PlayVideo1() {
		int videoScale = RGPlugins.PluginsManager.GetVariableValue <int> ("videoScale");
		Handheld.PlayFullScreenMovie ("rgvideo_tut_1.mp4",Color.black,FullScreenMovieControlMode.Hidden, (FullScreenMovieScalingMode)videoScale);
	}
	void PlayVideo2() {
		int videoScale = RGPlugins.PluginsManager.GetVariableValue <int> ("videoScale");
		Handheld.PlayFullScreenMovie ("rgvideo_tut_2.mp4",Color.black,FullScreenMovieControlMode.Hidden, (FullScreenMovieScalingMode)videoScale);
	}

	/// <summary>
	/// The bar is deactivated, and each button in it, including inactive ones, is also made
	/// unclickable and disabled.
	/// </summary>
	private void DisableTopBar() {
		GameObject topBar = allUi.FirstOrDefault(entry => entry.name == "TopBar");
		topBar.SetActive(false);
		GameUtil.SetChildrenActive(topBar.transform, false);
		ObmeliaBtn[] btns = topBar.GetComponentsInChildren<ObmeliaBtn>(true);
		foreach (ObmeliaBtn btn in btns) {
			btn.clickable = false;
			btn.enabled = false;
			btn.SetActive(false);
		}
	}


	/// <summary>
	/// The first step. The first movie is queued half a second ahead, the step is recorded, and one
	/// frame passes before the shared intro setup runs.
	/// </summary>
	private IEnumerator Tutorial_Initial1() {
		Tutorial tut = Tutorial.Get("Tutorial_Initial1", transform);
		if (!tut) {
			yield break;
		}
		Invoke("PlayVideo1", 0.5f);
		SerializableSortedStrings _doingInitTut = doingInitTut;
		_doingInitTut.Add("1", true.ToString());
		yield return 0;
		SetupCharacterAndBeaverDamForIntro();

		// Turning off the QuestCompletedMenu handler and root activation keeps the quest and
		// crafting menus from taking over the screen during the scripted intro.
		QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;			// QuestMenu is still being setup (If game has already gone through a load, then we have to do this check
		QuestManager.OnCompletedCallback -= QuestCompletedMenu.OnQuestCompleted;
		CraftingMenu.Ref.doNotActivateMenuRootOnOpen = true;		// Ditto

		// Each character is turned toward the dam on the ground plane (y zeroed so it does not
		// tilt). A* rotation is switched off so pathing does not turn it away again.
		ddCharacter1.transform.position = new Vector3(490.25f, 0.0f, 510.92f);
		Vector3 dir = (beaverDamProp.transform.position - ddCharacter1.transform.position).normalized;
		dir.y = 0.0f;
		ddCharacter1.transform.forward = dir;
		ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;

		ddCharacter3.transform.position = new Vector3(490.13f, 0.0f, 514.31f);
		dir = (beaverDamProp.transform.position - ddCharacter3.transform.position).normalized;
		dir.y = 0.0f;
		ddCharacter3.transform.forward = dir;
		ddCharacter3.npcWalkScript.AstarScript.rotationEnabled = false;
		ddCharacter3.myUiRootParent.SetActive(false);

		// The tutorial buildings go under the placeable root at local (62.59, 0, 62.37), turned 90
		// degrees about Y.
		tutBuildings = Res.Load("Tutorial Buildings", "Buildings/");
		if (tutBuildings) {
			tutBuildings.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
			tutBuildings.transform.localPosition = new Vector3(62.59f, 0.0f, 62.37f);
			tutBuildings.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
		}

		tut.SetActive(true);
		ddCharacter character = ddCharacter1;
		SetupArrowAndDimmerOver3dObj(tut, character.transform);
		DisableTopBar();

		// A click on the character completes the step. OnCompleted then removes the click handler
		// so later clicks do not complete it again.
		Action<ddCharacter> OnClickedCharacter = delegate(ddCharacter ddChar) {
			tut.CompleteAndDestroy();
		};
		character.OnClickReleasedCallback += OnClickedCharacter;
		tut.OnCompleted = delegate(Tutorial tutt) {
			character.OnClickReleasedCallback -= OnClickedCharacter;
		};

		// The skip button is hidden only while the first dialog is open and shown again once it
		// closes, with a metric at each end.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref));
		Transform skipBtn = CharacterDialogMenu.Ref.FindRecursive("SkipDialogButton");
		skipBtn.SetActive(false);
		Plugins.m.LogMetricGPC("FTUE", "Willie_Start_Conv", "FTUE_1");
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
		skipBtn.SetActive(true);
		Plugins.m.LogMetricGPC("FTUE", "Willie_Conv_End", "FTUE_1");
	}

	private IEnumerator Tutorial_Initial2() {
		Tutorial tut = Tutorial.Get("Tutorial_Initial2", transform);
		if (!tut) {
			yield break;
		}
		SerializableSortedStrings _doingInitTut = doingInitTut;
		_doingInitTut.Add("2", true.ToString());
		yield return 0;
		SetupCharacterAndBeaverDamForIntro();

		// Polls once per frame until the tutorial reports its prerequisites are done.
		while (!tut.PrerequisitesCompleted()) {
			yield return 0;
		}

		UnityEngine.GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
		GameUtil.FadePanelsRecursive(uiCommon, true, 0.0f);
		// The quest menu is waited for only when step 1 ran in this session, then closed, so the
		// player must reopen it through the highlighted button.
		if (doingInitTut["1"].Bool()) {
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(QuestMenu.Ref));
		}
		QuestMenu.Ref.CloseButton();

		tut.SetActive(true);
		// uiNormalMode fades in over one second with its bottom anchors and top-right anchor
		// hidden, leaving the quest button as the only press the tutorial accepts.
		UnityEngine.GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
		ObmeliaBtn questBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
		GameUtil.FadePanelsRecursive(uiNormalMode, true, 1.0f);
		Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
		GameUtil.SetChildrenActive(botRight, false);
		Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
		GameUtil.SetChildrenActive(botLeft, false);
		questBtn.SetActive(true);
		uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);
		tut.buttonsToPress = new List<ObmeliaBtn> { questBtn };

		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = questBtn.transform;
		follow.offsetSpace = Space.Self;
		// The arrow sits 100 units above the button in its local space. The arrow and dimmer take
		// different z offsets (-1000 and -900).
		follow.offset = new Vector3(0, 100.0f, -1000.0f);

		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = questBtn.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0, 0, -900);
	}

	private IEnumerator Tutorial_Initial3() {
		Tutorial tut = Tutorial.Get("Tutorial_Initial3", transform);
		if (!tut) {
			yield break;
		}
		SerializableSortedStrings _doingInitTut = doingInitTut;
		_doingInitTut.Add("3", true.ToString());
		yield return 0;
		SetupCharacterAndBeaverDamForIntro();

		tut.SetActive(true);
		// Waits each frame until the Tutorial component reports itself active before the UI is
		// changed.
		while (!tut.tutorialActive) {
			yield return 0;
		}
		UnityEngine.GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
		GameUtil.FadePanelsRecursive(uiCommon, true, 0.0f);
		UnityEngine.GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
		ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
		GameUtil.FadePanelsRecursive(uiNormalMode, true, 1.0f);
		Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
		GameUtil.SetChildrenActive(botRight, false);
		Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
		GameUtil.SetChildrenActive(botLeft, false);
		questTrayBtn.SetActive(true);
		uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);


		if (!doingInitTut["2"].Bool()) {
			QuestMenu.Ref.SetQuestsVisible(true, true);	// For case where player comes back to this tutorial after a load
		}
		// Root activation is turned back on here so opening a quest shows the quest menu. The
		// first entry in the quest list becomes the required press.
		QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
		ObmeliaBtn questBtn = QuestMenu.Ref.uiQuests.FirstOrDefault().GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn> { questBtn };

		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = questBtn.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0, 0, -1000.0f);

		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = questBtn.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0, 0, -900);
	}

	private IEnumerator Tutorial_Initial4() {
		Tutorial tut = Tutorial.Get("Tutorial_Initial4", transform);
		if (!tut) {
			yield break;
		}
		SerializableSortedStrings _doingInitTut = doingInitTut;
		_doingInitTut.Add("4", true.ToString());
		yield return 0;
		SetupCharacterAndBeaverDamForIntro();

		tut.SetActive(true);
		while (!tut.tutorialActive) {
			yield return 0;
		}
		// Without step 2 in this session, the quest UI is rebuilt here and the first accepted
		// quest is opened directly.
		if (!doingInitTut["2"].Bool()) {
			UnityEngine.GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0.0f);


			UnityEngine.GameObject uiNormalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1.0f);
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

			QuestMenu.Ref.ViewQuest(QuestManager.GetQuests(QuestState.accepted).FirstOrDefault());
		}
		// The quest list, quest button and every objective's DoObjectiveButton are hidden, so the
		// menu's close button is the only required press.
		QuestMenu.Ref.SetQuestsVisible(false, false);
		UnityEngine.GameObject uiNormalModeBle = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
		ObmeliaBtn questBtn = uiNormalModeBle.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
		questBtn.SetActive(false);
		QuestMenu.Ref.uiObjectives.ForEach(a => a.FindRecursive("DoObjectiveButton").SetActive(false));
		ObmeliaBtn closeBtn = QuestMenu.Ref.FindRecursive("CloseButton").GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn> { closeBtn };

		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = closeBtn.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0, 0, -1000.0f);

		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = closeBtn.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0, 0, -900);
	}

	private IEnumerator Tutorial_Initial5() {
		Tutorial tut = Tutorial.Get("Tutorial_Initial5", transform);
		if (!tut) {
			yield break;
		}
		doingInitTut.Add("5", true.ToString());
		yield return 0;
		SetupCharacterAndBeaverDamForIntro();

		tut.SetActive(true);
		while (!tut.tutorialActive) {
			yield return 0;
		}
		// The character is found by ID in the park's list, not taken from the cached fields. Its
		// walking and the camera controls are stopped while all UI is hidden.
		ddCharacter character = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId1);
		character.npcWalkScript.enabled = false;
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		SetupArrowAndDimmerOver3dObj(tut, character.transform);
		EnableAllUi(false);

		Action<ddCharacter> OnClickedCharacter = delegate(ddCharacter ddChar) {
			tut.CompleteAndDestroy();
		};
		character.OnClickReleasedCallback += OnClickedCharacter;
		// On completion only uiCommon is faded back in, instantly; the other panels in allUi stay
		// as EnableAllUi left them.
		tut.OnCompleted = delegate(Tutorial tutt) {
			character.OnClickReleasedCallback -= OnClickedCharacter;
			UnityEngine.GameObject uiCommon = allUi.FirstOrDefault(entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0.0f);
		};
	}

	/// <summary>
	/// Returns StartInitialTutorial8's enumerator, so running this step runs that sequence.
	/// </summary>
	private IEnumerator Tutorial_Initial7() {
	    return StartInitialTutorial8();
	}
}
