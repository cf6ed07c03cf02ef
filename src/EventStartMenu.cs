/*
 * Drives the live-event menu, which shows either an intro view or a main view listing event
 * rewards, plus a 3D model of the event character. OpenMenu records the open time and picks the
 * intro view until IntroMenuShown is saved as true, which CloseUiIntro sets each time the intro
 * view closes, including on every CloseNow. On the first Start in an app session, active events
 * whose saved open time is old enough are reopened through the TryOpenMenu coroutine. OpenUiMain
 * rebuilds reward items from a hidden template, and closing destroys those items and the character
 * model.
 */
using UnityEngine;
using RGSK;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
public class EventStartMenu : MenuScript {
    public string nextUnlockSpriteName = "paper_white";
    public string nextUnlockSpriteBGName = "item_bg_event";

    /// <summary>
    /// Set in Awake to the last instance that ran it.
    /// </summary>
    public static EventStartMenu Ref;
    [SerializeField] Transform _3dRoot;
    [SerializeField] Transform _3dIntroCam;
    [SerializeField] Transform _3dMainCam;
    [SerializeField] Transform uiMainRewardTemplate;
	/// <summary>
	/// Clones of uiMainRewardTemplate, one per reward that has UI data, built in ascending order of
	/// required currency; destroyed and cleared on each rebuild and on close.
	/// </summary>
	List<Transform> uiMainRewardItems = new List<Transform>();
    /// <summary>
    /// Sprite names and tint read from the template in OpenUiMain, used to restore reward items
    /// that come after the highlighted next reward.
    /// </summary>
    string defaultSprite;
    string defaultSpriteBG;
    public Color nextItemUnlockTint;
    Color defaultTint;
	
	Transform uiIntro;
	Transform uiMain;

	Transform characterSpawn;
	ddCharacterModel model;
	
	Transform uiShown;

    TimerBarScript timerBar;

    EventData mCurrentEvent;
    /// <summary>
    /// Set by OnOpenEventStore so that CloseNow opens the store once this menu has closed; CloseNow
    /// resets it.
    /// </summary>
    bool openStoreMenuOnCloseNow;

    /// <summary>
    /// Static, so the automatic reopen check in Start runs once per app session, not once per
    /// instance.
    /// </summary>
    private static bool initialAppLaunch = true;
	void Awake () {
        Ref = this;
		uiIntro = transform.FindRecursive("uiIntro");
		uiMain = transform.FindRecursive("uiMain");
		characterSpawn = _3dRoot.FindRecursive("CharacterRoot");
		
		// The template stays hidden; only copies made in OpenUiMain are shown.
		uiMainRewardTemplate.SetActive(false);
		_3dIntroCam.SetActive(false);
		_3dMainCam.SetActive(false);
	}

    protected override void Start()
    {
        base.Start();
        if (initialAppLaunch)
        {
            initialAppLaunch = false;

            EventData[] activatedEvents = EventManager.m.events.Where(a => a.active).ToArray();
            foreach (EventData data in activatedEvents)
            {
                // Events with no saved open time are skipped, so automatic reopening only applies
                // to events opened at least once before.
                if (string.IsNullOrEmpty(data.savedData["LastTimeEventMenuOpened"]))
                    continue;

                // The saved value is DateTime ticks written by OpenMenu. Example: last opened 3.5
                // days ago with a setting of 3 reopens the menu; 2 days ago does not.
                DateTime lastOpenTime = new DateTime(long.Parse(data.savedData["LastTimeEventMenuOpened"]));
                float automaticOpenAfterDays = data.data["Automatic Menu Reopen After Days"].Float();
                if (((InternetChecker.dateTimeNow - lastOpenTime).TotalDays >= automaticOpenAfterDays))
                {
                    StartCoroutine(TryOpenMenu(data));                    
                }
            }
        }
    }

    void OpenUiMain()
    {
        // Does nothing while the async menu belongs to another scene.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            return;

        uiMain.SetActive(true);
		_3dMainCam.SetActive(true);
		CloseUiIntro();

        // Restores the escape-to-close behaviour that OpenUiIntro turns off.
        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;

        // GetComponentInChildren skips inactive objects, so the intro view's timer bar,
        // deactivated just above, is not picked.
        TimerBarScript timerBar = GetComponentInChildren<TimerBarScript>();
        timerBar.SetupTimer(mCurrentEvent.endDate, mCurrentEvent.endDate - mCurrentEvent.startDate);
		
		uiMain.FindRecursive("Event Name").SetText(mCurrentEvent.data["Display Name"]);
        uiMain.FindRecursive("Event Desc").SetText(mCurrentEvent.data["Main Menu Desc"]);
		uiMain.FindRecursive("CharacterBackground").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(mCurrentEvent.data) + mCurrentEvent.data["Main Menu Character Background"]);
		uiMain.FindRecursive("Rewards Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(mCurrentEvent.data) + mCurrentEvent.data["Event Reward Icon"], false);
        uiMain.FindRecursive("Collect Info").SetText(mCurrentEvent.data["Main Menu Collect Info Text"]);
        uiMain.FindRecursive("Progress Text").SetText(mCurrentEvent.data["Main Menu Progress Info Text"]);

        UpdateUiMainCurrencyAmountDisplay();


        // Currency gathered so far; clamped to the highest reward threshold before the progress
        // bar is drawn.
        int collected = mCurrentEvent.savedData["CurrencyCollected"].Int();
        int maxCollected = 0;

		// Removes items from a previous open before rebuilding.
		foreach (Transform _uiMainRewardItem in uiMainRewardItems) {
			Destroy(_uiMainRewardItem.gameObject);
		}
		uiMainRewardItems.Clear();
		List<ViewableItem> rewards = GenericEditor.GetGroup("Group_EventRewards_" + mCurrentEvent.data.ID);
		if (rewards != null) {
			// Ascending by required currency, so the rewards list and the item list both run from
			// the cheapest reward to the dearest.
			rewards.Sort(
				(x,y) => {
					if (x["Event Currency Collected"].Int() < y["Event Currency Collected"].Int())
						return -1;
					return 1;
				}
			);
			foreach (ViewableItem viewableItem in rewards) {
                int needCollected = viewableItem["Event Currency Collected"].Int();
                // maxCollected ends as the largest threshold, which is the target of the progress
                // bar.
                if (needCollected > maxCollected)
                    maxCollected = needCollected;
                List<SerializableSortedStrings> rewardsData = Rewards.GetRewardsUiData(viewableItem, true, false, false, null, true);
				// Rewards that return no UI data get no item.
				if (rewardsData != null && rewardsData.Count > 0) {
					Transform item = uiMainRewardTemplate.CopyNGUI();
					uiMainRewardItems.Add(item);
					item.SetActive(true);
					item.name = viewableItem["Internal Name"];
					Transform amount = item.FindRecursive("Currency Reward Amount");
					amount.SetText(string.Empty);
					// Fill and Completed show, and Lock hides, exactly when the reward ID is in
					// the saved RewardsGiven value.
					item.FindRecursive("Fill").SetActive(mCurrentEvent.savedData["RewardsGiven"].Contains(viewableItem.ID));
					item.FindRecursive("Currency Required").SetText(needCollected);
					item.FindRecursive("Lock").SetActive(!mCurrentEvent.savedData["RewardsGiven"].Contains(viewableItem.ID));
					item.FindRecursive("Completed").SetActive(mCurrentEvent.savedData["RewardsGiven"].Contains(viewableItem.ID));
					// Rewards already given get their glow rotation stopped.
					if (mCurrentEvent.savedData["RewardsGiven"].Contains(viewableItem.ID)) {
						GameObject SlotGlow = item.FindRecursive("SlotGlow").gameObject;
                        SlotGlow.GetComponent<TweenRotation>().enabled = false;
					}
					// Only the first two reward entries are used. An item reward sets the main
					// icon and name; a currency or XP reward sets the amount text and the small
					// currency icon.
					for (int i = 0; i < rewardsData.Count && i < 2; i++) {
						if (rewardsData[i]["Reward Type"] == "Specific Building or Decoration" || rewardsData[i]["Reward Type"] == "Specific Item") {
							Transform icon = item.FindRecursive("Icon");
							icon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(rewardsData[i]));
							item.FindRecursive("RewardName").SetText(rewardsData[i]["Display Name"]);
						}
						else if (rewardsData[i]["Reward Type"] == "Soft Currency" || rewardsData[i]["Reward Type"] == "XP" 
                                || rewardsData[i]["Reward Type"] == "Hard Currency" || rewardsData[i]["Reward Type"] == "Event Currency") {
							amount.SetText("+ " + rewardsData[i]["Amount"]);
							Transform icon = item.FindRecursive("Currency Reward Icon");
							icon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(rewardsData[i]));
                            // With a single currency entry, the name is shown as well, and the
                            // icon and amount are moved to a local y of 13.
                            if (rewardsData.Count == 1)
                            {
                                item.FindRecursive("RewardName").SetText(rewardsData[i]["Display Name"]);
                                float offsetDiff = 13.0f;
                                Vector3 pos = icon.localPosition;
                                pos.y = offsetDiff;
                                icon.localPosition = pos;
                                pos = amount.localPosition;
                                pos.y = offsetDiff;
                                amount.localPosition = pos;
                            }
						}
					}
				}
			}
			// Flags the grid to lay out the new copies.
			UIGrid grid = uiMainRewardTemplate.parent.GetComponent<UIGrid>();
			grid.repositionNow = true;
		}

		//progress bar
		collected = Mathf.Min(collected, maxCollected);
		uiMain.FindRecursive("Progress Value").SetText(string.Format("{0} / {1}", collected, maxCollected));
		uiMain.FindRecursive("Progress Fill Bar").sprite().fillAmount = (float)collected / (float)maxCollected;
		
		// Includes inactive children, so every object named Currency Icon gets the event currency
		// icon, hidden ones too.
		Transform[] uiMainAllTransforms = uiMain.GetComponentsInChildren<Transform>(true);
		string eventCurrencyIconName = ToolHelper.GetIconPathWithName(mCurrentEvent.currencyData.data);
		foreach (Transform trans in uiMainAllTransforms) {
			if (trans.name == "Currency Icon") {
				trans.SetIconKeepSizePreserveRatio(eventCurrencyIconName);
			}
		}

        // The template itself is never altered here, so its sprites serve as the default look.
        GameObject rewardSprite = uiMainRewardTemplate.FindRecursive("RewardlightPaper").gameObject;

        UISprite spriteComponent = rewardSprite.GetComponent<UISprite>();
        defaultTint = spriteComponent.color;
        defaultSprite = spriteComponent.spriteName;

        rewardSprite = uiMainRewardTemplate.FindRecursive("RewardBG").gameObject;

        spriteComponent = rewardSprite.GetComponent<UISprite>();
        defaultSpriteBG = spriteComponent.spriteName;

        bool foundNext = false;

        // Pairs each item with rewards[i] by index. Only rewards needing more currency than was
        // collected are touched: the first gets the lock animation, the glow and the next-unlock
        // sprites, and later ones are reset to defaults. With 250 collected and thresholds of 100,
        // 300 and 500, the 300 item is highlighted and the 500 item is reset.
        for (int i = 0; i < uiMainRewardItems.Count; i++)
        {
            ViewableItem viewableItem = rewards[i];
            int needCollected = viewableItem["Event Currency Collected"].Int();

            if (needCollected > collected)
            {
                if (!foundNext)
                {
                    GameObject lockComp = uiMainRewardItems[i].FindRecursive("Lock").gameObject;

                    lockComp.GetComponent<Animation>().enabled = true;
                    lockComp.GetComponent<Animation>().Play("LockAnim");
                    GameObject SlotGlow = uiMainRewardItems[i].FindRecursive("SlotGlow").gameObject;
                    SlotGlow.GetComponent<TweenRotation>().enabled = true;
                    GameObject RewardlightPaper = uiMainRewardItems[i].FindRecursive("RewardlightPaper").gameObject;
                    UISprite spriteComp = RewardlightPaper.GetComponent<UISprite>();
                    spriteComp.spriteName = nextUnlockSpriteName;
                    GameObject RewardBG = uiMainRewardItems[i].FindRecursive("RewardBG").gameObject;
                    spriteComp = RewardBG.GetComponent<UISprite>();
                    spriteComp.spriteName = nextUnlockSpriteBGName;

                    foundNext = true;
                }
                else
                {
                    GameObject lockComp = uiMainRewardItems[i].FindRecursive("Lock").gameObject;
                    lockComp.GetComponent<Animation>().Stop();
                    lockComp.GetComponent<Animation>().enabled = false;
                    GameObject SlotGlow = uiMainRewardItems[i].FindRecursive("SlotGlow").gameObject;
                    SlotGlow.GetComponent<TweenRotation>().enabled = false;
                    GameObject RewardlightPaper = uiMainRewardItems[i].FindRecursive("RewardlightPaper").gameObject;
                    UISprite spriteComp = RewardlightPaper.GetComponent<UISprite>();
                    spriteComp.color = defaultTint;
                    spriteComp.spriteName = defaultSprite;
                    GameObject RewardBG = uiMainRewardItems[i].FindRecursive("RewardBG").gameObject;
                    spriteComp = RewardBG.GetComponent<UISprite>();
                    spriteComp.spriteName = defaultSpriteBG;
                }

            }
        }


        Spawn3dCharacter();
	}

	/// <summary>
	/// Also called by OpenUiIntro and CloseNow; destroying the items means each main view starts
	/// from an empty list.
	/// </summary>
	void CloseUiMain()
	{
		uiMain.SetActive(false);	
		_3dMainCam.SetActive(false);
		foreach (Transform _uiMainRewardItem in uiMainRewardItems) {
			Destroy(_uiMainRewardItem.gameObject);
		}
		uiMainRewardItems.Clear();		
	}

	void OpenUiIntro()
	{
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            return;

        uiIntro.SetActive(true);
		_3dIntroCam.SetActive(true);
		CloseUiMain();

        // The intro view cannot be closed with escape; OpenUiMain restores this.
        closeOnGetEscapeKeyUp = false;

        uiIntro.FindRecursive("TitleText").SetText(mCurrentEvent.data["Display Name"]);
		uiIntro.FindRecursive("Desc").SetText(mCurrentEvent.data["Intro Menu Desc"]);

		uiIntro.FindRecursive("CharacterName").SetText(mCurrentEvent.characterData["Display Name"]);
		TimerBarScript timerBar = uiIntro.FindRecursive("TimerBar").GetComponent<TimerBarScript>();
        timerBar.SetupTimer(mCurrentEvent.endDate, mCurrentEvent.endDate - mCurrentEvent.startDate);

		Spawn3dCharacter();

		// Fills the two bullet rows from data keys numbered 1 and 2.
		for (int i = 0; i < 2; i++) {
			uiIntro.FindRecursive(string.Format("Bullet {0} Text", i + 1)).SetText(mCurrentEvent.data[string.Format("Intro Menu Bullet Point {0} Text", i + 1)]);
			uiIntro.FindRecursive(string.Format("Bullet {0} Icon", i + 1)).SetIconKeepSizePreserveRatio("Icons/Items/" + mCurrentEvent.data[string.Format("Intro Menu Bullet Point {0} Icon", i + 1)]);
		}
	}
	
	void CloseUiIntro()
	{
		uiIntro.SetActive(false);
		_3dIntroCam.SetActive(false);
        // Marks the intro as seen whenever it closes, including through CloseNow, so later opens
        // go straight to the main view.
        mCurrentEvent.savedData["IntroMenuShown"] = true.ToString();
    }
	
	/// <summary>
	/// Closes the menu, then auto-accepts the event's initial quest if one is configured, and logs
	/// a start metric.
	/// </summary>
	void StartEventButton()
	{
		CloseButton();

        string questID = mCurrentEvent.data["Initial Quest Auto-Accepted"];
        if (!string.IsNullOrEmpty(questID))
        {
            string characterID = mCurrentEvent.data["Auto-Accepted Quest Character"];
            if (string.IsNullOrEmpty(characterID))
            {
                // Without a configured character, the first park character is used.
                characterID = ParkSceneScript.m.ddCharacters[0].data.ID;
            }
            // An existing quest with this ID is reused; a new one is added to the list only when
            // its data is present, and is accepted under the same condition.
            Quest quest = MainControlScript.Instance.quests.FirstOrDefault(a => a.questID == questID);
            if (quest == null)
            {                
                quest = new Quest(characterID, questID);
                if (quest.data)
                {
                    MainControlScript.Instance.quests.Add(quest);

                }
            }
            if (quest.data)
            {
                quest.AcceptQuest();
            }

        }

        MainControlScript control = MainControlScript.Instance;
        Plugins.m.LogMetricGPC2("Live_Event", mCurrentEvent.data["Display Name"], "Start", null, null, null, null, null, null
            , control.PlayerXP.ToString(), control.PlayerLevel.ToString(), null);
	}

	void Spawn3dCharacter()
	{
		// Keeps one model at a time: the old one is destroyed before a new one is created under
		// CharacterRoot.
		if (model)
			Destroy(model.gameObject);
        
		model = ddCharacterModel.CreateModel(mCurrentEvent.characterData, characterSpawn);
        if (model)
        {
            float characterScale = mCurrentEvent.data["Intro Menu Character Scale"].Float();
            // A non-positive scale setting falls back to 1.
            if (characterScale <= 0.0f)
                characterScale = 1.0f;
            model.transform.localScale = Vector3.one * characterScale;
            model.SetAnim(ddCharAnims.Idle);
        }
	}
	
    public IEnumerator TryOpenMenu(EventData currentEvent)
    {
        // Waits one frame here, then continues to the loop below.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            yield return 0;

        // The menu opens only after 0.2 s of continuous readiness, meaning the park is loaded and
        // no other menu root is active; any interruption restarts the countdown.
        float readyToOpenTimer = 0.2f;
        while (true)
        {
            if (ParkSceneScript.m && ParkSceneScript.m.loadedPark && !MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO && GO != menuRoot && GO.activeInHierarchy))  //we want no other game menu open 
            {

                // While this menu is already open, the coroutine ends if it is showing this event;
                // otherwise it keeps waiting for the menu to close.
                if (isOpen)
                {
                    if (mCurrentEvent == currentEvent)
                        yield break;
                    readyToOpenTimer = 0.2f;
                    yield return 0;
                }
                else
                {
                    if ((readyToOpenTimer -= Time.deltaTime) < 0)
                        break;
                    yield return 0;
                }
            }
            else
            {
                readyToOpenTimer = 0.2f;
                yield return 0;
            }
        }

        // A null tap parameter means no tap metric is logged.
        OpenMenu(currentEvent, null);   
    }

    public void OpenMenu(EventData currentEvent, string RGA_Param_1)
    {
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
		{
            return;
		}

        // Refuses to open while any other menu root is active.
        foreach (GameObject GO in MainControlScript.parkSceneController.MenuRootsToCheck)    // we want no other game menu open 
            if (GO && GO != menuRoot && GO.activeInHierarchy)
                return;

        base.OpenMenu();

        _3dRoot.SetActive(true);

		mCurrentEvent = currentEvent;
        // Stored as ticks; Start reads this value in a later session to decide on automatic
        // reopening.
        mCurrentEvent.savedData["LastTimeEventMenuOpened"] = InternetChecker.dateTimeNow.Ticks.ToString();
        

        if (!String.IsNullOrEmpty(RGA_Param_1))
        {
            MainControlScript control = MainControlScript.Instance;
            Plugins.m.LogMetricGPC2("Live_Event_Tap", mCurrentEvent.data["Display Name"], RGA_Param_1, null, null, null, null, null, null
                , control.PlayerXP.ToString(), control.PlayerLevel.ToString(), null);
        }

        // Opens the intro view until IntroMenuShown is saved as true, then the main view.
        if (mCurrentEvent.savedData["IntroMenuShown"].Bool()) {
			OpenUiMain();
		}
		else {
			OpenUiIntro();
		}
		
	}

    public void UpdateUiMainCurrencyAmountDisplay()
    {
        // Public and callable at any time; it does nothing while the menu is closed or no event is
        // set.
        if (isOpen && mCurrentEvent)
        {
            uiMain.FindRecursive("Amount").SetText(mCurrentEvent.currencyData.Amount);
        }
    }

	void OnOpenEventStore() {
        // CloseNow reads this flag after closing and opens the store.
        openStoreMenuOnCloseNow = true;
        CloseButton();
        MainControlScript control = MainControlScript.Instance;
        Plugins.m.LogMetricGPC2("Live_Event_Click", "Event_Store", null, null, null, null, null, null, null
            , control.PlayerXP.ToString(), control.PlayerLevel.ToString(), null);
    }

    public override void CloseButton()
    {
		base.CloseButton();
	}
	
	protected override void CloseNow()
	{
		base.CloseNow();
		// CloseUiIntro runs even when the main view was showing, so IntroMenuShown is set on every
		// close.
		CloseUiMain();
		CloseUiIntro();
		_3dRoot.SetActive(false);
		_3dIntroCam.SetActive(false);
		_3dMainCam.SetActive(false);
		if (model)
			Destroy(model.gameObject);

        if (openStoreMenuOnCloseNow)
        {
            openStoreMenuOnCloseNow = false;
            // Opens the store on the character-building category with the event currency ID.
            ParkSceneScript.m.StoreMenu.OpenMenu(StoreMenuScript.StoreCategories.charBuildings, mCurrentEvent.currencyData.ID);
        }
            
	}
}
