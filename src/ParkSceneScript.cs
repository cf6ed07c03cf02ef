/*
 * Controls the park scene. Awake registers this instance as the static m and with
 * MainControlScript, caches menu references, then copies remote tuning values from PluginsManager
 * into Plugins and replaces non-positive or placeholder values with defaults. The XP, level and
 * currency methods keep the newest text in pending string fields and write it to the HUD labels
 * only while the matching bRefresh flag is true. SetState first runs the exit branch for the
 * current parkState and then the entry branch for the new one, switching button groups, grid
 * guides, character visibility and concession indicators. It then shows or hides AccountInfo and
 * VisitButton by player level. Escape key releases are sent to the handler for whichever state is
 * active when the short delayed call runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using RGPlugins;
using RGAdWaterfall;
using Debug = UnityEngine.Debug;

public partial class ParkSceneScript : MonoBehaviour
{
	public Action<GameObject> OnEditConfirmed;

	/// <summary>
	/// Awake sets this to false, and HackAutoCompleteQuests waits until it becomes true; the
	/// private setter means only this partial class can change it.
	/// </summary>
	public bool loadedPark { get; private set; }

	/// <summary>
	/// Local positions given to AccountInfo and VisitButton each time UpdateLevel or SetState
	/// activates them after the level check.
	/// </summary>
	public Vector3 accountInfoPos = new Vector3(-6f, -258f, -3f);
	public Vector3 VisitButtonPos = new Vector3(-300f, 70f, -3f);
	
	public bool freeRotate;

	public Camera guiCam;
	private Camera mainCam;

	public AudioClip sfxStartConstruction;
	public AudioClip sfxQuestCompleted;

	public GameObject AccountInfo;
	public GameObject VisitButton;
	public GameObject[] ItemsNotInVisitMode;
	public GameObject IconPanelForVisitMode;
	public UILabel CollectionTime;
	public UILabel CollectionAmount;
	public UILabel CityName;
	public UITexture CityImage;
	public GameObject CollectionAmountText;
	public GameObject CollectionTimeText;
	public GameObject[] ItemsNotInCameraMode;

	public GameObject AchievementsButton;

	public GameObject StarterPackAnimButton;
	public GameObject PremiumPackAnimButton;
	public GameObject SadiePackAnimButton;

	//new main menu
	public MainMenuSlider MainMenuSlider;
	/// <summary>
	/// Gates the AccountInfo refresh in UpdateLevel and SetState, and whether entering Edit opens
	/// the main menu slider.
	/// </summary>
	private bool slider;

	public GameObject CharacterContollerPrefab;

	public GameObject prefabBuildingIndicators;

	public StoreMenuScript StoreMenu;
	public NoticeMenuScript NoticeMenu;
	public NoticeMenuScript BottomNoticeMenu;
	public BuildingUpgradingMenuScript BUgMenu;
	public ConcessionMenuScript ConcessionMenu;
	internal TasksMenuScript TaskMenu;
	internal CharacterUnlockMenu CharUnlockMenu;
	public BounceIconScript bounceIconTemplate;
	public ExpansionMenuScript ExpansionMenu;
	public SplashDooberScript splashDooberTemplate;
	public SplashDooberScript splashDooberPerfectTemplate;
	public SellMenuScript SellMenu;
	public GameObject NormalModeButtons;
	public GameObject EditModeButtons;
	public GameObject VisitModeButtons;
	public GameObject CameraModeButtons;
	public GameObject PathsModeButtons;

	public GpcBtn btnEdit_Sell;
	public GpcBtn btnEdit_Rotate;
	public GpcBtn btnEdit_Cancel;
	public GpcBtn btnEdit_Confirm;
	public GpcBtn btnEdit_EditPaths;
	public GpcBtn btnEdit_Storage;
	
	public GpcBtn btn_inventory;
	public GpcBtn btn_Inbox;
	public GpcBtn btn_Store;
	public GpcBtn btn_Video;
	public GpcBtn btn_Edit;
	public GpcBtn btn_Map;
	public GpcBtn btn_OfferWall;
	public GpcBtn btn_MainMenu;
	
	public GpcBtn btnEditPaths_Confirm;
	public GpcBtn btnEditPaths_Cancel;
	public GpcBtn btnEditPaths_Delete;
	
	public UISprite textureEdit_Storage;
	
	public Color editLabelColor;

	public List<GameObject> MenuRootsToCheck = new List<GameObject>();

	public GameObject OtherNormalModeButtons;
	public GameObject TLNormalModeButtons;

	public UIPanel topBarPanel;
	public UIPanel IconPanel;

	public UILabel LevelText;
	public UILabel SoftCurrencyText;
	public UILabel HardCurrencyText;
	public UIFilledSprite XPBar;
	public UILabel XPAmount;
	public GameObject MainMenuLowButton;
	public GameObject MainMenuButton;

	public AudioClip[] BGs;
	public int PlayCountForEachBG = 3;

	private int currentPlayCount;
	private AudioClip currentClip;

	private TakeSnapShot mSnapshot;
	
	public AudioSource Music;
	public AudioSource SFX;
	/// <summary>
	/// Music volume read from the "Options_MusicVol" client setting in Awake; SetMusicVol falls
	/// back to it when passed -1.
	/// </summary>
	float MusicVol;

	public GameObject Fireworks;
	public GameObject CollectFX;

	/// <summary>
	/// While a flag is false, the matching Update method still stores the new text in the pending
	/// fields below but leaves its labels unchanged.
	/// </summary>
	public bool bRefreshXP = true;
	public bool bRefreshHC = true;
	public bool bRefreshSC = true;
	/// <summary>
	/// Latest HUD values, kept even when the labels are not refreshed so they can be applied later.
	/// </summary>
	string newXPStr = string.Empty;
	string newLevelStr = string.Empty;
	string newHCStr = string.Empty;
	string newSCStr = string.Empty;
	float newXPFill = 0;

	internal List<ddCharacter> ddCharacters = new List<ddCharacter>();
	internal List<ParkWalkerScript> npcParkWalkers = new List<ParkWalkerScript>();

	internal MainControlScript mainControl;
	internal MainMenu mainMenu;
	internal GameObject allMenus_AnchorCenter;

	[HideInInspector]
	public GameObject CurrentEditObject;
	[HideInInspector]
	public int PurchasePrice;
	[HideInInspector]
	public MainControlScript.CurrencyTypes PurchasePriceType = MainControlScript.CurrencyTypes.SoftCurrency;
	internal string PurchasePriceEventCurrencyID;

	public List<GameObject> constructionPrefabs = new List<GameObject>();
	
	GameObject PurchaseConfirm;
	GameObject fences;

	internal Decoration currentEditDecoration;
	Decoration dummyDecorationToCheckForRedHighlight;
	Vector3 lastUpdateRedHighlightPos;
	bool lastUpdateRedHighlightResult;
	
	public GameObject EditOptions;

	/// <summary>
	/// Zoom range and far clip saved on entering the Camera state and restored by the Camera exit
	/// branch of SetState.
	/// </summary>
	private float defaultCameraZoomRange;
	private float defaultFarClip;

	public ParkSceneStates parkState;

	/// <summary>
	/// Static handle to the scene controller, assigned in Awake only when
	/// MainControlScript.Instance exists.
	/// </summary>
	public static ParkSceneScript m;

	Transform uiEditModeNormal;
	Transform uiEditModePurchase;

	public Action<TaskData> OnTaskFinished;
	public Action<TaskData> OnTaskCollectedCallback;

	public TweenScale PerfectIndicatorTween;
	private bool showAd;
	public bool preventFadeIn;
	private Vector3 preEditObjPos;
	public GameObject MainMenuActiveButton;
	internal bool zoomingCamera;
	private Vector3 oldCamPos;
	private Vector3 oldCamLook;
	private Quaternion oldCamRot;
	private float transitionTime;
	private float zoomFudge = 1.55f;

	private UITweener starterTween;
	/// <summary>
	/// Set to true in UpdateLevel at the moment the starter pack button is first activated,
	/// together with a timestamp in prevTime.
	/// </summary>
	private bool bTweenRepeate;
	private float TweenRepeateIntervalSec = 60f;
	private int TweenRepeateCount = 1;
	
	void Awake()
	{
		// Without a MainControlScript instance, the object deactivates itself and skips all setup,
		// so m and parkSceneController are not assigned.
		if (MainControlScript.Instance == null) {
			gameObject.SetActive(false);
			return;
		}

		m = this;

		loadedPark = false;

		// Set while loadedPark is false, at the start of scene setup.
		LoadingScreenScript.delayHide = true;

		MainControlScript.parkSceneController = this;

		mainControl = MainControlScript.Instance;
		
		bounceIconTemplate.gameObject.SetActive(false);
		
		if (mainControl.LandExpansionCamera) {
			mainControl.LandExpansionCamera.SetActive(false);
		}
		
		// The handler is added to a static event, so it runs on every escape key release for as
		// long as the subscription remains.
		GameInputClass.OnGetEscapeKeyUp += OnGetEscapeKeyUp;
		
		// The as-cast yields null when no such object is found, so TaskMenu and CharUnlockMenu can
		// be null.
		TaskMenu = FindObjectOfType(typeof(TasksMenuScript)) as TasksMenuScript;
		CharUnlockMenu = FindObjectOfType(typeof(CharacterUnlockMenu)) as CharacterUnlockMenu;

		// Looked up by the child name "Anchor Center" under OtherNormalModeButtons, so renaming
		// that child breaks this lookup.
		allMenus_AnchorCenter = OtherNormalModeButtons.FindChild("Anchor Center").gameObject;

		splashDooberTemplate.SetActive(false);
		splashDooberPerfectTemplate.SetActive(false);

		MusicVol = Client.GetFloat("Options_MusicVol");
		// Called after MusicVol is read, so -1 applies the stored option, or 0 when music is
		// switched off.
		SetMusicVol(-1);

		// Remote values are read first. The checks below then repair any that came back zero,
		// negative or as placeholder text.
		Plugins.m.auto_user_data_sync_freq = PluginsManager.GetVariableValue<int>("auto_user_data_sync_freq");
		Plugins.m.manual_user_data_sync_freq = PluginsManager.GetVariableValue<int>("manual_user_data_sync_freq");
		Plugins.m.sync_duration_sec = PluginsManager.GetVariableValue<int>("sync_duration_sec");
		Plugins.m.save_unlock_level = PluginsManager.GetVariableValue<int>("save_unlock_level");
		Plugins.m.name_mavis_level = PluginsManager.GetVariableValue<string>("name_mavis_level");
		Plugins.m.name_drac_level = PluginsManager.GetVariableValue<string>("name_drac_level");
		Plugins.m.image_mavis_url = PluginsManager.GetVariableValue<string>("image_mavis_url");
		Plugins.m.image_drac_url = PluginsManager.GetVariableValue<string>("image_drac_url");

		Plugins.show_game_service_outside = PluginsManager.GetVariableValue<int>("show_game_service_outside");

		Plugins.m.screenshot_trigger_time = PluginsManager.GetVariableValue<int>("screenshot_trigger_time");
		Plugins.m.screenshot_share_msg = PluginsManager.GetVariableValue<string>("screenshot_share_msg");
		Plugins.m.screenshot_share_title = PluginsManager.GetVariableValue<string>("screenshot_share_title");
		Plugins.m.screenshot_max_zoom = PluginsManager.GetVariableValue<int>("screenshot_max_zoom");

		Plugins.m.friends_city_reward_amount = PluginsManager.GetVariableValue<int>("friends_city_reward_amount");
		Plugins.m.friends_city_reward_type = PluginsManager.GetVariableValue<int>("friends_city_reward_type");
		Plugins.m.friends_city_reward_quantity = PluginsManager.GetVariableValue<int>("friends_city_reward_quantity");
		Plugins.m.friends_city_reward_interval = PluginsManager.GetVariableValue<int>("friends_city_reward_interval");

		Plugins.m.enable_invite_friends = PluginsManager.GetVariableValue<int>("enable_invite_friends");

		Plugins.m.enable_offerwall_dropdown = PluginsManager.GetVariableValue<int>("enable_offerwall_dropdown");
		Plugins.m.enable_video_reward_dropdown = PluginsManager.GetVariableValue<int>("enable_video_reward_dropdown");

		// Non-positive values take a fallback. For example, a sync_duration_sec of 0 or -5 both
		// become 60, and a zero sync frequency becomes 4.
		if (Plugins.m.auto_user_data_sync_freq <= 0) {
			Plugins.m.auto_user_data_sync_freq = 4;
		}

		if (Plugins.m.manual_user_data_sync_freq <= 0) {
			Plugins.m.manual_user_data_sync_freq = 4;
		}

		if (Plugins.m.save_unlock_level <= 0) {
			Plugins.m.save_unlock_level = 4;
		}

		if (Plugins.m.sync_duration_sec <= 0) {
			Plugins.m.sync_duration_sec = 60;
		}

		// Here, and for enable_invite_friends and friends_city_reward_type, negatives are only
		// clamped to 0 instead of taking a different default.
		if (Plugins.show_game_service_outside <= 0) {
			Plugins.show_game_service_outside = 0;
		}

		//20. Mavis name new
		if (String.IsNullOrEmpty(Plugins.m.name_mavis_level) || Plugins.m.name_mavis_level == "null"  || Plugins.m.name_mavis_level == " ") {
			// Null, empty, the literal text "null" or a single space all fall back to a fixed
			// default name; the drac name below follows the same rule.
			Plugins.m.name_mavis_level = "Willie";
		}

		//21. Drac name new
		if (String.IsNullOrEmpty(Plugins.m.name_drac_level) || Plugins.m.name_drac_level == "null"  || Plugins.m.name_drac_level == " ") {
			Plugins.m.name_drac_level = "Phil";
		}

		//22. Mavis Icon new
		if (Plugins.m.image_mavis_url == "null" || Plugins.m.image_mavis_url == " ") {
			// Only the literal "null" or a single space is cleared to an empty string; a null or
			// empty URL is left as it is.
			Plugins.m.image_mavis_url = string.Empty;
		}

		//23. Drac Icon new
		if (Plugins.m.image_drac_url == "null" || Plugins.m.image_drac_url == " ") {
			Plugins.m.image_drac_url = string.Empty;
		}

		//24. Screenshot trigger new
		if (Plugins.m.screenshot_trigger_time <= 0) {
			// A trigger time of zero or less becomes 10.
			Plugins.m.screenshot_trigger_time = 10;
		}

		if (Plugins.m.enable_invite_friends <= 0) {
			Plugins.m.enable_invite_friends = 0;
		}

		if (String.IsNullOrEmpty(Plugins.m.screenshot_share_msg) || Plugins.m.screenshot_share_msg == "null" || Plugins.m.screenshot_share_msg == " ") {
			Plugins.m.screenshot_share_msg = "Sharing a screenshot";
		}

		// The store link is appended on every Awake, after the fallback above, so it follows
		// either the remote text or the default message.
		Plugins.m.screenshot_share_msg += "    https://play.google.com/store/apps/details?id=com.example.parkgame";

		if (String.IsNullOrEmpty(Plugins.m.screenshot_share_title) || Plugins.m.screenshot_share_title == "null" || Plugins.m.screenshot_share_title == " ") {
			Plugins.m.screenshot_share_title = "Hotel Transylvania 2";
		}

		if (Plugins.m.screenshot_max_zoom <= 0) {
			// This value becomes mainControl.maxCamRange while the Camera state is active.
			Plugins.m.screenshot_max_zoom = 100;
		}

		if (Plugins.m.friends_city_reward_amount <= 0) {
			// Reward amount, quantity and interval default to 100, 3 and 300 when the remote value
			// is zero or negative.
			Plugins.m.friends_city_reward_amount = 100;
		}

		if (Plugins.m.friends_city_reward_type <= 0) {
			Plugins.m.friends_city_reward_type = 0;
		}

		if (Plugins.m.friends_city_reward_quantity <= 0) {
			Plugins.m.friends_city_reward_quantity = 3;
		}

		if(Plugins.m.friends_city_reward_interval <= 0) {
			Plugins.m.friends_city_reward_interval = 300;
		}

		// The tween is reset and disabled so that the perfect indicator does not play when the
		// scene starts.
		PerfectIndicatorTween.Reset();
		PerfectIndicatorTween.enabled = false;
	}

	IEnumerator HackAutoCompleteQuests()
	{
		// Polls every frame until the loading screen object is gone and loadedPark is true.
		while(LoadingScreenScript.m != null || !loadedPark) {
			yield return 0;
		}
		// The key is deleted before the quest is completed, so a stored quest id is acted on once.
		// Completion happens only if a matching quest exists and is in the accepted state.
		string hackCompleteQuest = Client.GetString("HACK_completeQuest");
		if(!string.IsNullOrEmpty(hackCompleteQuest)) {
			Client.DeleteKey("HACK_completeQuest");
			Quest q = mainControl.quests.FirstOrDefault(a => a.questID == hackCompleteQuest);
			if(q != null) {
				if(q.state == QuestState.accepted) {
					QuestManager.CompleteQuest(q);
					QuestManager.RefreshQuests(true);
				}
			}
		}
	}

	/// <summary>
	/// Loads the MainMenu scene additively and waits for it, then finds its MainMenu component and
	/// adds that menu root to MenuRootsToCheck.
	/// </summary>
	IEnumerator PrecacheMainMenu()
	{
		//Additively load the main menu
		yield return Application.LoadLevelAdditiveAsync("MainMenu");	//Precache the menu scene
		mainMenu = FindObjectOfType(typeof(MainMenu)) as MainMenu;		//Get a reference to the mainMenu object in that scene

		//Add the main menu to our list of menus;
		MenuRootsToCheck.Add(mainMenu.menuRoot);
	}

	/// <summary>
	/// Makes one location lookup for a fixed item id and ends without yielding a frame, so the
	/// whole coroutine completes in the frame it starts.
	/// </summary>
	IEnumerator PrecacheToolData()
	{
		DateTime startTime = InternetChecker.dateTimeNow;
		DateTime startBatchLoadTime = InternetChecker.dateTimeNow;
		int timeSliceMS = 5;

		startBatchLoadTime = InternetChecker.dateTimeNow;
		Rewards.GetLocationsItemCanBeDropped("f9bcaedc-47f0-4853-8188-1b44fc82cb56");	//Precache location data
		yield break;
	}

	/// <summary>
	/// -1 means use the stored MusicVol. For example, SetMusicVol(0.5f) sets 0.5 when music is on,
	/// and 0 whatever the argument when it is off. Nothing changes if MainControlScript has no
	/// instance.
	/// </summary>
	public void SetMusicVol(float volume = -1)
	{
		if(volume == -1) {
			volume = MusicVol;
		}

		if(!MainControlScript.Instance) {
			return;
		}

		if(!MainControlScript.Instance.MusicOn) {
			Music.volume = 0;
		} else {
			Music.volume = volume;
		}
	}

	/// <summary>
	/// For xp 50 and xpNextLvl 200, the text is "50/200" and the fill is 0.25. An xpNextLvl of zero
	/// or less shows "Max Level" with a fill of 0 and avoids the division.
	/// </summary>
	public void UpdateXP(float xp, float xpNextLvl)
	{
		float xpFill = 0;

		if(0 < xpNextLvl) {
			newXPStr = String.Format("{0}/{1}", xp, xpNextLvl);
			xpFill = xp / xpNextLvl;
			if(bRefreshXP) {
				XPAmount.text = String.Format("{0}/{1}", xp, xpNextLvl);
			}			
		} else {
			newXPStr = "Max Level";
			if(bRefreshXP) {
				XPAmount.text = "Max Level";
			}
		}

		newXPFill = xpFill;
		if(bRefreshXP) {
			XPBar.fillAmount = xpFill;
		}
	}

	/// <summary>
	/// The level label also follows bRefreshXP. All other work runs only when level differs from
	/// oldLevel, so calling with equal values just updates the text.
	/// </summary>
	public void UpdateLevel(int level, int oldLevel)
	{
		newLevelStr = level.ToString();
		if(bRefreshXP) {
			LevelText.text = level.ToString();
		}
		if(level != oldLevel) {

			//lets trigger the level up stuff for the recently unlocked items
			foreach(ddCharacter chr in ddCharacters) {
				chr.RefreshUI();
			}

			if(TaskMenu.isOpen) {
				TaskMenu.RefreshItems();
			}

			// With the default save_unlock_level of 4, reaching level 4 on a social-capable device
			// shows AccountInfo, and also VisitButton below, at their fixed positions.
			if(AccountInfo != null && slider) {
				if(Plugins.IsDeviceCapableForSocial()) {
					AccountInfo.SetActive(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level);
					if(AccountInfo.activeSelf) {
						AccountInfo.transform.localPosition = accountInfoPos;
					}
					MainMenuSlider.HideMainMenuElement("AccountInfo", false);
				}
			}

			// At or above the unlock level, every level change triggers TrySaveAndUpdate(true).
			if(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level) {
				RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
			}

			if(VisitButton != null) {
				if(Plugins.IsDeviceCapableForSocial()) {

					VisitButton.SetActive(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level);

					if(VisitButton.activeSelf) {
						VisitButton.transform.localPosition = VisitButtonPos;
					}
				}
			}

			// The starter pack button appears only when the JohnLukeId item count is zero or less,
			// the button is still inactive, and the player level reaches
			// starter_pack_anim_unlock_level.
			if(Inventory.GetItemQuantity(Plugins.m.JohnLukeId) <= 0) {
				if(StarterPackAnimButton != null) {
					if(!StarterPackAnimButton.activeSelf) {
						int starter_pack_anim_unlock_level = PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level");
						if(MainControlScript.Instance.PlayerLevel >= starter_pack_anim_unlock_level) {
							StarterPackAnimButton.SetActive(true);
							bTweenRepeate = true;
							// Marks when the button was shown; prevTime uses unscaled real time,
							// so it is not affected by Time.timeScale.
							prevTime = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}

	public void UpdateSoftCurrency(int sc)
	{
		// Concatenating with an empty string converts the integer to its text form.
		newSCStr = string.Empty + sc;
		if(bRefreshSC) {
			SoftCurrencyText.text = string.Empty + sc;
		}
	}

	public void UpdateHardCurrency(int hc)
	{
		newHCStr = string.Empty + hc;
		if(bRefreshHC) {
			HardCurrencyText.text = string.Empty + hc;
		}
	}

	public System.Func<Color> OverrideCancelButtonColor;

	/// <summary>
	/// The exit branch runs before parkState is replaced. Passing the current state therefore runs
	/// that state's exit and then its entry again.
	/// </summary>
	public void SetState(ParkSceneStates newState)
	{
		//switch out of anything?
		switch(parkState) {
			// Leaving Edit deselects the edited object first and then recalculates paths, so path
			// data reflects the final layout.
			case ParkSceneStates.Edit:
				SelectEditObject(null);
				LayoutScript.Ref.reCalcPaths();
				EditModeButtons.SetActive(false);
				if(mainControl.LandExpansionCamera) {
					mainControl.LandExpansionCamera.SetActive(false);
				}
				break;

			case ParkSceneStates.EditPaths:
				LayoutScript.Ref.reCalcPaths();
				break;

			case ParkSceneStates.Normal:
				IconPanel.SetActive(false);
				break;

			// Leaving the close-up fades the top bar and icon panels back in over transitionTime.
			case ParkSceneStates.CharacterCloseUp:
				GameUtil.FadePanel(this.topBarPanel, true, this.transitionTime);
				GameUtil.FadePanelsRecursive(this.IconPanel, true, this.transitionTime);
				IconPanel.SetActive(true);
				break;

			case ParkSceneStates.Visit:
				VisitModeButtons.SetActive(false);
				break;

			case ParkSceneStates.Camera:
				// Restores the values saved on entering Camera. If Camera was never entered
				// through SetState, the saved fields still hold 0.
				mainControl.maxCamRange = defaultCameraZoomRange;
				Camera.main.farClipPlane = defaultFarClip;
				if(CameraModeButtons) {
					CameraModeButtons.SetActive(false);
				}
				break;
		}

		//switch to the new state
		parkState = newState;
		switch(parkState) {
			case ParkSceneStates.Normal:
				// Entering Normal clears the last bought decoration, turns characters and their
				// secondary colliders back on, and re-enables concession indicators.
				StoreMenuScript.Ref.LastBoughtDecor = null;
				EditModeButtons.SetActive(false);
				NormalModeButtons.SetActive(true);
				OtherNormalModeButtons.SetActive(true);
				LayoutScript.TurnOffGridGuides();
				MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000);
				// preventFadeIn lets a caller keep the top bar from fading in on this transition.
				if(!this.preventFadeIn) {
					GameUtil.FadePanel(this.topBarPanel, true, 1);
				}
				IconPanel.SetActive(true);
				foreach(ddCharacter chr in ddCharacters) {
					chr.secondaryCollider.enabled = true;
					chr.SetRenderersEnabled(true);
				}

				foreach(ConcessionData data in mainControl.concessionDatas) {
					if(data.sceneObject) {
						ConcessionScript scr = data.sceneObject.GetComponent<ConcessionScript>();
						if(scr != null && scr.indicatorRoot != null) {
							scr.indicatorRoot.SetActive(true);
						}
					}
				}
				break;

			case ParkSceneStates.Edit:
				NormalModeButtons.SetActive(false);
				OtherNormalModeButtons.SetActive(true);
				EditModeButtons.SetActive(true);
				LayoutScript.TurnOnGridGuides();
				MainControlScript.parkSceneController.NoticeMenu.SetMessage("Edit Mode", 100000000);
				GameUtil.FadePanel(this.topBarPanel, false, 1);
				if(mainControl.LandExpansionCamera) {
					mainControl.LandExpansionCamera.SetActive(true);
				}

				if(slider) {
					OpenMainMenuSlider();
				}

				LayoutScript.Ref.lastDecorationPurchased = null;

				uiEditModeNormal.SetActive(true);
				uiEditModePurchase.SetActive(false);

				btnEdit_EditPaths.clickable = true;
				GPC_Class_Extenders.SetColorUIRecursive(btnEdit_EditPaths, Color.white, false);

				// With no object selected, rotate, cancel and sell are drawn in the disabled
				// colour.
				if(CurrentEditObject == null) {
					GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Rotate, GameUtil.ColorDisabled, true);
					GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Cancel, GameUtil.ColorDisabled, true);
					GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Sell, GameUtil.ColorDisabled, true);
				}

				StoreMenu.CloseButton();
				foreach(ddCharacter chr in ddCharacters) {
					chr.secondaryCollider.enabled = false;
					chr.SetRenderersEnabled(false);
				}
				foreach(ConcessionData data in mainControl.concessionDatas) {
					if(data.sceneObject) {
						ConcessionScript scr = data.sceneObject.GetComponent<ConcessionScript>();
						if(scr != null && scr.indicatorRoot != null) {
							scr.indicatorRoot.SetActive(false);
						}
					}
				}
				break;

			// Entering EditPaths starts path editing and logs a metric with the player's current
			// XP and level. Characters are hidden here, but concession indicators are left as they
			// were.
			case ParkSceneStates.EditPaths:
				NormalModeButtons.SetActive(false);
				OtherNormalModeButtons.SetActive(true);
				LayoutScript.TurnOnGridGuides();

				MainControlScript.parkSceneController.NoticeMenu.SetMessage("Path Builder", 100000000);

				this.btnEdit_EditPaths.SetActive(true);
				PathNodesManager.Ref.StartEditPaths();

				Plugins.m.LogMetricGPC2("Edit_Mode", "Path_Builder", null, null, null, null, null, null, null, mainControl.PlayerXP.ToString(), mainControl.PlayerLevel.ToString(), null);

				foreach(ddCharacter chr in ddCharacters) {
					chr.secondaryCollider.enabled = false;
					chr.SetRenderersEnabled(false);
				}

				break;

			case ParkSceneStates.CharacterCloseUp:
				NormalModeButtons.SetActive(false);
				LayoutScript.TurnOffGridGuides();
				MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000);
				GameUtil.FadePanel(this.topBarPanel, false, transitionTime);
				GameUtil.FadePanelsRecursive(this.IconPanel, false, transitionTime);
				// IconPanel is deactivated 0.15 s after the fade ends; with a transitionTime of
				// 0.5 it hides at 0.65 s, so the fade can be seen.
				GPC_Class_Extenders.InvokeGPC(this, transitionTime + 0.15f, delegate() {
					IconPanel.SetActive(false);
				});
				foreach(ConcessionData data in mainControl.concessionDatas) {
					if(data.sceneObject) {
						ConcessionScript scr = data.sceneObject.GetComponent<ConcessionScript>();
						// As in the Normal and Edit branches, this branch checks
						// indicatorRoot for null before using it.
						if(scr != null && scr.indicatorRoot != null) {
							scr.indicatorRoot.SetActive(false);
						}
					}
				}
				break;

			// Visit shows the normal and visit button groups but hides every entry in
			// ItemsNotInVisitMode.
			case ParkSceneStates.Visit:
				VisitModeButtons.SetActive(true);
				EditModeButtons.SetActive(false);
				NormalModeButtons.SetActive(true);
				OtherNormalModeButtons.SetActive(true);
				for(int i = 0; i < ItemsNotInVisitMode.Length; i++) {
					ItemsNotInVisitMode[i].SetActive(false);
				}
				IconPanelForVisitMode.SetActive(true);
				break;

			case ParkSceneStates.Camera:

				if(CameraModeButtons) {
					CameraModeButtons.SetActive(true);
				}
				VisitModeButtons.SetActive(false);
				EditModeButtons.SetActive(false);
				NormalModeButtons.SetActive(false);
				OtherNormalModeButtons.SetActive(false);
				for(int i = 0; i < ItemsNotInCameraMode.Length; i++) {
					ItemsNotInCameraMode[i].SetActive(false);
				}

				// The current values are saved before being raised. For example, a far clip of 500
				// becomes 1000, and the zoom range becomes screenshot_max_zoom, which is 100 by
				// default.
				defaultCameraZoomRange = mainControl.maxCamRange;
				defaultFarClip = Camera.main.farClipPlane;
				mainControl.maxCamRange = Plugins.m.screenshot_max_zoom;
				Camera.main.farClipPlane = defaultFarClip * 2f;

				break;

			// Any other state hides every button group and turns off the grid guides.
			default:
				if(CameraModeButtons) {
					CameraModeButtons.SetActive(false);
				}

				EditModeButtons.SetActive(false);
				NormalModeButtons.SetActive(false);
				OtherNormalModeButtons.SetActive(false);
				LayoutScript.TurnOffGridGuides();
				MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000);
				break;
		}

		// AccountInfo is re-evaluated after every transition except into Visit, and only when
		// slider is set.
		if(AccountInfo != null && parkState != ParkSceneStates.Visit && slider) {
			if(Plugins.IsDeviceCapableForSocial()) {
				AccountInfo.SetActive(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level);
				if(AccountInfo.activeSelf) {
					AccountInfo.transform.localPosition = accountInfoPos;
				}
				MainMenuSlider.HideMainMenuElement("AccountInfo", false);
			}
		}


		// The visit button is re-evaluated after every transition, by the same level rule as in
		// UpdateLevel.
		if(VisitButton != null) {
			if(Plugins.IsDeviceCapableForSocial()) {
				VisitButton.SetActive(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level);
				if(VisitButton.activeSelf) {
					VisitButton.transform.localPosition = VisitButtonPos;
				}
			}
		}
	}

	/// <summary>
	/// The action is delayed 0.05 s, and parkState is read when the delayed call runs. In Edit,
	/// escape is ignored while the sell, storage or message popup is open. In EditPaths, the path
	/// manager handles the key before the edit is closed.
	/// </summary>
	void OnGetEscapeKeyUp()
	{
		GPC_Class_Extenders.InvokeGPC(this, 0.05f, delegate() {
			if(parkState == ParkSceneStates.Edit) {
				if(!SellMenu.isOpen && !InventoryStorageMenu.Ref.isOpen && !MessagePopupMenu.Ref.isOpen) {
					CancelAndConfirmEditButton();
				}
			} else if(parkState == ParkSceneStates.EditPaths) {
				PathNodesManager.Ref.OnEscapeKeyUp();
				CancelAndConfirmEditButton();
			} else if(parkState == ParkSceneStates.Visit) {
				PopupToast.Ref.ShowGuiMessageBackBtnDisabled();
			} else if(parkState == ParkSceneStates.Camera) {
				ExitScreenShotMode();
			}
		});
	}

	Transform characterTransformReplacement;
	/// <summary>
	/// Real-time stamp recorded in UpdateLevel when the starter pack button is activated.
	/// </summary>
	float prevTime;
}
