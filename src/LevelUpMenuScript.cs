/*
 * Shows a level-up popup for each level waiting in a static queue, one level per opening. Start
 * waits for the park to load plus half a second before the first attempt, and Update then retries
 * whenever the menu is closed and levels remain. OpenMenu backs out without dequeuing while
 * another popup, a doober or a quest completion is pending. Once shown, it removes the first
 * queued level, plays its sound and character models from the experience table, and lists
 * buildings and decorations unlocked at it. CloseButton tears these down and either shows the next
 * level or restores the park UI and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelUpMenuScript : MenuScript
{
	public static LevelUpMenuScript Ref;
	/// <summary>
	/// Static, so QueueLevel can add levels before this menu exists; levels are shown in the order
	/// they were added.
	/// </summary>
	public static List<int> queuedLevels = new List<int>();
	public static void QueueLevel(int level)
	{
		queuedLevels.Add(level);
	}
	
	private List<Transform> uiItems = new List<Transform>();
	private List<ddCharacterModel> characterModels = new List<ddCharacterModel>();
	private Transform ItemTemplate;
	private UIDraggablePanel dragPanel;
	private UIGrid grid;
	private UIScrollBar scrollBar;
	
	public Transform characters3dRoot;
	public UILabel LevelText;

	public AudioSource LevelUpSFX;
	
	private bool startDone;
	private int newLevel = 1;
	
	/// <summary>
	/// Sets Ref for other code and keeps the character models hidden until a level is actually
	/// shown.
	/// </summary>
	void Awake()
	{
		menuRoot.SetActive(true);
		Ref = this;
		characters3dRoot.SetActive(false);
	}

	protected override void Start ()
	{
		dragPanel = GetComponentInChildren<UIDraggablePanel>();
		grid = GetComponentInChildren<UIGrid>();
		scrollBar = GetComponentInChildren<UIScrollBar>();
		ItemTemplate = transform.FindRecursive("ItemTemplate");
		ItemTemplate.SetActive(false);
		
		base.Start();
		
		StartCoroutine(StartCR());
	}
	
	IEnumerator StartCR()
	{
		// wait for park loaded
		while (! MainControlScript.parkSceneController.loadedPark)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(0.5f);
		if (queuedLevels.Count != 0)
		{
			OpenMenu();
		}
		// Until this is set, Update never opens the menu, so levels queued during loading wait for
		// the coroutine.
		startDone = true;
	}
	
	public override void OpenMenu ()
	{
		if (queuedLevels.Count == 0)
		{
			// might have gotten a queued level and then close immediately from exit park
			if (isOpen)
			{
				CloseButton();
			}
			return;
		}
		if (doNotActivateMenuRootOnOpen)
		{
			return;
		}
		if (SplashDooberScript.queuedDoobers.Count > 0)
		{
			return;
		}
		// if quest completion menu is trying to open, then
		// don't show level up box. enemy blooper just got killed
		if (QuestCompletedMenu.Ref.running_TryOpenMenuCR)
		{
			return;
		}
		
		// already other popup menu open should delay opening
		foreach (GameObject PopupMenuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
		{
			// The level stays queued, so Update tries again on later frames while this menu is not
			// open.
			if ((PopupMenuRoot != menuRoot) && (PopupMenuRoot.activeInHierarchy))
			{
				menuRoot.SetActive(false);
				return;
			}
		}
		
		
		base.OpenMenu();
		characters3dRoot.SetActive(true);
		MainControlScript.parkSceneController.IconPanel.SetActive(false);
		MainControlScript.Instance.LevelUpEffect.SetActive(true);
		
		// during gameplay, LevelUpSFX is CrossfadeMusic
		MainControlScript.parkSceneController.CrossfadeMusic(LevelUpSFX);
		
		// get next level
		newLevel = queuedLevels[0];
		queuedLevels.RemoveAt(0);
		ViewableItem nextLevelEntry = 
		GenericEditor.GetGroup("Group_ExpTable")
		.FirstOrDefault(delegate(ViewableItem entry) {
			return entry["Level"].Int() == newLevel;
		});
		
		// With no matching table entry, no sound or characters appear, but unlocked items are
		// still listed.
		if (nextLevelEntry != null)
		{
			if (! string.IsNullOrEmpty(nextLevelEntry["Sound"]))
			{
				AudioClip audioClip = Resources.Load<AudioClip>("Audio Files/" + nextLevelEntry["Sound"]);
				if (audioClip != null)
				{
					Sound.Play(audioClip);
				}
				else
				{
					Debug.LogWarning("Missing resource: Audio Files/" + nextLevelEntry["Sound"]);
				}
			}
		
			// Each side reads its own columns, such as "Left Character" and "Left Character Action
			// Prefab"; the optional prefab comes from Dialog Actions and receives the new model
			// through a Setup message.
			string[] LeftRights = new string[] { "Left", "Right" };
			foreach (string LeftRight in LeftRights)
			{
				if (string.IsNullOrEmpty(nextLevelEntry[LeftRight + " Character"]))
				{
					continue;
				}
				
				var CharacterRoot = characters3dRoot.FindRecursive(LeftRight + "CharacterRoot");
				var CharacterAsset = GenericEditor.GetItem(nextLevelEntry[LeftRight + " Character"]);
				var CharacterModel = ddCharacterModel.CreateModel(CharacterAsset, CharacterRoot, true);
				characterModels.Add(CharacterModel);
				
				if (! string.IsNullOrEmpty(nextLevelEntry[LeftRight + " Character Action Prefab"]))
				{
					var lvlupItemGO = Res.Load(nextLevelEntry[LeftRight + " Character Action Prefab"], "Dialog Actions/");
					if (lvlupItemGO)
					{
						lvlupItemGO.SendMessage("Setup", CharacterModel);
					}
				}
			}
		}
		
		MainControlScript.Instance.CreateFireworksOnScreen();
		
		// grid move back to left
		Vector3 temp = grid.transform.localPosition;
		temp.x = -190;
		grid.transform.localPosition = temp;
		dragPanel.transform.localPosition = Vector3.zero;
		
		List<ViewableItem> allItems = GenericEditor.GetGroup("Group_Buildings");
		allItems.AddRange(GenericEditor.GetGroup("Group_Decorations"));
		
		foreach (ViewableItem item in allItems)
		{
			// Only items whose Level Unlocked equals exactly this level are listed.
			if (item["Level Unlocked"].Int() != newLevel)
			{
				continue;
			}
			var Tran = ItemTemplate.CopyNGUI();
			uiItems.Add(Tran);
			Tran.SetActive(true);
			Tran.FindRecursive("ItemName").SetText(item["Display Name"]);
			Tran.FindRecursive("ItemIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(item), true);
			
			// character bonus
			Transform BonusChar = Tran.FindRecursive("Character");
			ViewableItem bonusCharItem = null;
			if (! string.IsNullOrEmpty(item["Character"]))
			{
				bonusCharItem = GenericEditor.GetItem(item["Character"]);
			}
			if (bonusCharItem != null)
			{
				BonusChar.gameObject.SetActive(true);
				Tran.FindRecursive("CharacterIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(bonusCharItem), true);
			}
			else
			{
				BonusChar.gameObject.SetActive(false);
			}
		}
		
		grid.Reposition();
		
		// update position after size changed
		LevelText.text = string.Format("You have reached Level {0}!", newLevel);
		temp = grid.transform.localPosition;
		// Centers short rows: one item sits at 0, two at -190 + 95 = -95, and three or more start
		// at -190.
		if (uiItems.Count == 1)
		{
			temp.x = 0;
		}
		else if (uiItems.Count == 2)
		{
			temp.x = -190 + 95;
		}
		else
		{
			temp.x = -190;
		}
		grid.transform.localPosition = temp;
		
		grid.Reposition();
		
		// enable drag only if need to 
		dragPanel.enabled = true;
		// With fewer than four items, dragging is turned off and the scroll bar hidden 0.1 seconds
		// later.
		if (uiItems.Count < 4)
		{
			GPC_Class_Extenders.InvokeGPC(this, 0.1f, delegate{
				dragPanel.enabled = false;
				scrollBar.alpha = 0f;
			});
		}
		
		// do hackish work around to reposition clipping after dragpanel moved
		dragPanel.repositionClipping = true;
	}
	
	public override void CloseButton()
	{
		// destroy chars
		foreach (var CharModel in characterModels)
		{
			Destroy(CharModel.gameObject);
		}
		characterModels.Clear();
		
		// destroy ui children
		foreach (var Tran in uiItems)
		{
			Tran.gameObject.SetActive(false);
			Destroy(Tran.gameObject);
		}
		uiItems.Clear();
		
		// With more levels queued the menu stays open and OpenMenu refills it; only the last close
		// restores the icon panel, hides the effect and saves.
		if (queuedLevels.Count > 0)
		{
			OpenMenu();
		}
		else
		{
			MainControlScript.parkSceneController.IconPanel.SetActive(true);

			MainControlScript.parkSceneController.CrossfadeMusic(LevelUpSFX);
			MainControlScript.Instance.LevelUpEffect.SetActive(false);
			base.CloseButton();
			MainControlScript.Save();
		} 
	}
	
	protected override void CloseNow ()
	{
		base.CloseNow();
		characters3dRoot.SetActive(false);
	}

	public void Update()
	{
		if (startDone && ! isOpen && queuedLevels.Count > 0)
		{
			OpenMenu();
		}
	}

	
}
