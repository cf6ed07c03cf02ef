/*
 * Popup for one mini game, opened with its data item. On each open it reads the stored next-play
 * time for that game's ID and shows either the ready view or a locked view with a countdown;
 * Update switches to the ready view once that time passes. It rewires the confirm, speed-up and
 * complete-now buttons on each open: confirm starts the game, and the two timer buttons write the
 * updated play time back to storage and refresh concession indicators. While a child menu is open,
 * escape no longer closes this one, and the flag is restored after that child closes.
 */
using UnityEngine;

/// <summary>
/// This pops up when you click on any mini game icon
/// </summary>
public class LoadMiniGameMenu : MenuScript
{
	public static LoadMiniGameMenu Ref;
	ViewableItem data;
	public ViewableItem Data { get { return data; } }
	
	/// <summary>
	/// Stays null when no time is stored for the game; the locked view is only chosen when it is
	/// set.
	/// </summary>
	DateTimeWrapper nextPlayTime;
	public DateTimeWrapper NextPlayTime { get { return nextPlayTime; } }
	
	Transform uiLocked;
	Transform uiUnlocked;
	Transform uiShown;
	TimerBarScript timerBar;
	
	bool unlocked;
	
	void Awake()
	{
		Ref = this;
		
		uiLocked = transform.FindRecursive("uiLocked");
		uiUnlocked = transform.FindRecursive("uiUnlocked");
		timerBar = uiLocked.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
	}

	protected override void Start ()
	{
		base.Start();
	}
	
	public void OpenMenu(ViewableItem Data)
	{
		// Returns without opening while another popup is up or a purchase is running; only the
		// purchase case shows a notice.
		foreach (GameObject PopupMenuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
		{
			if ((PopupMenuRoot != menuRoot) && (PopupMenuRoot.activeInHierarchy))
			{
				return;
			}
		}
		if (Plugins.m.iapInProgress)
		{
			MainControlScript.parkSceneController.NoticeMenu.SetMessage("Transaction in progress, cannot load mini game", 4f);
			return;
		}
		
		base.OpenMenu();
		if (OnMiniGameEndReward.Instance != null)
		{
			OnMiniGameEndReward.Instance.InitRewarder();
		}
		
		data = Data;

		unlocked = true;
		nextPlayTime = null;
		// The value is a DateTime tick count stored as a string, and long.Parse throws if it is
		// not a number. A stored time still in the future locks the game.
		if (Client.HasKey(string.Format("MiniGame_NextPlayTime_{0}", data.ID)))
		{
			nextPlayTime = new DateTimeWrapper(new System.DateTime(long.Parse(Client.GetString(string.Format("MiniGame_NextPlayTime_{0}", data.ID)))));
			if (InternetChecker.dateTimeNow < nextPlayTime)
			{
				unlocked = false;
			}
		}
		
		if (unlocked)
		{
			uiShown = uiUnlocked;
			uiUnlocked.SetActive(true);
			uiLocked.SetActive(false);
		}
		else
		{
			uiShown = uiLocked;
			uiUnlocked.SetActive(false);
			uiLocked.SetActive(true);
			// The countdown runs toward nextPlayTime over the game's Replay Cooldown Minutes.
			timerBar.SetupTimer(nextPlayTime, data["Replay Cooldown Minutes"].Float());
			
			if (OnMiniGameEndReward.Instance != null)
			{
				OnMiniGameEndReward.Instance.AttemptMiniGame(); // check if can get quest check in again
			}
		}
		
		transform.FindRecursive("TitleText").SetText(data["Display Name"]);
		uiUnlocked.FindRecursive("Desc").SetText("Do you wish to load mini game?");
		uiLocked.FindRecursive("Desc").SetText("The mini game will be ready in...");
		
        GpcBtn ConfirmTextButton = transform.FindRecursive("Confirm").GetComponent<GpcBtn>();
        // These callbacks are replaced on every open and read the data field when clicked, so they
        // act on the game last opened.
        ConfirmTextButton.OnClickCallback = delegate(GpcBtn bttn) {	
			
			MainControlScript parkSceneController = MainControlScript.Instance;
			Plugins.m.LogMetricGPC2("Load_Mini_Game", data["Display Name"].Replace(' ', '_'), "Yes",
				null, null, null, null, null, null,
				parkSceneController.PlayerXP.ToString(), parkSceneController.PlayerLevel.ToString(), null);
			
			MiniGameManager.m.StartMiniGame(data);
			
			// Quest hack. has active quest 'Game of Chance'
			if (QuestManager.GetQuests(QuestState.accepted, 
				q => q.questID == "b881e3cc-418d-4474-88ff-ba1ff4aa8336").Count > 0)
			{
				Client.SetString("HACK_completeQuest", "b881e3cc-418d-4474-88ff-ba1ff4aa8336");
				MainControlScript.Save();
			}
		};
		
        GpcBtn SpeedUpButton = transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>();
        SpeedUpButton.OnClickCallback = delegate(GpcBtn bttn) {
			// Turned off so escape does not close this menu while the speed-up menu is on top.
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenu(nextPlayTime, delegate(float minutes) {
				Plugins.m.LogMetricGPC2("Speed_Up", "Mini Game", 
					data["Display Name"], TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"],
					null, null, null, null, null,
					MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
					
				// Writes back the ticks held by nextPlayTime after the speed-up, in the same key
				// format read on open.
				Client.SetString(string.Format("MiniGame_NextPlayTime_{0}", data.ID), nextPlayTime.time.Ticks.ToString());
				foreach (var ConcessionData in MainControlScript.Instance.concessionDatas)
				{
					ConcessionData.sceneObject.GetComponent<ConcessionScript>().RefreshIndicators(null);
				}
				
			}, delegate
			{
				// Restores the escape setting through a zero-delay InvokeGPC rather than directly
				// in the close callback.
				GPC_Class_Extenders.InvokeGPC(this, 0f, delegate {
					closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
				});
			});
		};
        GpcBtn CompleteNowButton = transform.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn>();
		TimerSpeedUpMenu.Ref.SetupCompleteNowButton(CompleteNowButton.transform, nextPlayTime, MainControlScript.CurrencyTypes.HardCurrency);
        CompleteNowButton.OnClickCallback = delegate(GpcBtn bttn) {
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(nextPlayTime, delegate(float minutes) {
				Plugins.m.LogMetricGPC2("Complete_Now", 
					data["Display Name"].Replace(' ', '_'), data["Display Name"].Replace(' ', '_'),
					null, null, null, null, null, null,
					MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(),
					"Sink", TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType, TimerSpeedUpMenu.Ref.lastCompleteNowCost, 
					null, -9999);
				
				Client.SetString(string.Format("MiniGame_NextPlayTime_{0}", data.ID), nextPlayTime.time.Ticks.ToString());
				foreach (var ConcessionData in MainControlScript.Instance.concessionDatas)
				{
					ConcessionData.sceneObject.GetComponent<ConcessionScript>().RefreshIndicators(null);
				}
				
			}, delegate
			{
				GPC_Class_Extenders.InvokeGPC(this, 0f, delegate {
					closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
				});
			},
			MainControlScript.CurrencyTypes.HardCurrency);
		};
	}
	
	public override void CloseButton()
	{
		// Every close through this button logs a No answer for the current game.
		base.CloseButton();
		
		MainControlScript parkSceneController = MainControlScript.Instance;
		Plugins.m.LogMetricGPC2("Load_Mini_Game", data["Display Name"].Replace(' ', '_'), "No",
			null, null, null, null, null, null,
			parkSceneController.PlayerXP.ToString(), parkSceneController.PlayerLevel.ToString(), null);
	}
	
	public void ViewPrize1()
	{
		ViewPrize("Easy Rewards", "Group_Rewards_1_");
	}
	public void ViewPrize2()
	{
		ViewPrize("Medium Rewards", "Group_Rewards_2_");
	}
	public void ViewPrize3()
	{
		ViewPrize("Hard Rewards", "Group_Rewards_3_");
	}
	/// <summary>
	/// The reward group is the substring plus the game ID, for example Group_Rewards_2_ followed by
	/// the ID for medium rewards.
	/// </summary>
	void ViewPrize(string title, string rewardGroupSubstring)
	{
		closeOnGetEscapeKeyUp = false;
		ViewPossibleRewardsMenu.Ref.OpenMenu(title, 
			data, rewardGroupSubstring + data.ID, 
			delegate
			{
				GPC_Class_Extenders.InvokeGPC(this, 0f, delegate {
					closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
				});
			});
	}
	
	void Update()
	{
		// Only checked while the locked view shows, which is only chosen when nextPlayTime was
		// set.
		if (isOpen && uiShown == uiLocked)
		{
			if (InternetChecker.dateTimeNow > nextPlayTime)
			{
				uiLocked.SetActive(false);
				uiUnlocked.SetActive(true);
				uiShown = uiUnlocked;
			}
		}
	}
}
