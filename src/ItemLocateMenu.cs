/*
 * Shows a popup listing every place an item can drop, lets the player buy the item outright, or
 * sends them to one of those places. OpenMenu gets the drop locations from Rewards and works out
 * once, through CanPlayerGetToLocation, whether each can be reached. It sorts them and builds one
 * row per location from a hidden template with SetupItem. A row's Find button stores its location
 * and closes the popup with the answer "LocateItem", and the close handler then starts
 * GoToItemLocation. That coroutine waits for an optional caller coroutine and for the menu to
 * finish closing, then moves the camera and opens the matching menu.
 */
using UnityEngine;
using System.Collections;

using Metrics;
using KUtil;
using System.Linq;
using System.Collections.Generic;
using Fabric;

public class ItemLocateMenu : MenuScript
{
	/// <summary>
	/// Set by the first instance to run Awake; any later instance destroys its own GameObject
	/// instead.
	/// </summary>
	public static ItemLocateMenu Ref;
	#region Editor fields
	/// <summary>
	/// Its name is rewritten in OpenMenu to carry a list position number, the same way the rows'
	/// names are.
	/// </summary>
	[SerializeField]
	private Transform purchaseItem;
	#endregion Editor fields

	#region Public/serialized members

	internal UIDraggablePanel ScrollParent;

	/// <summary>
	/// Rows made by SetupItem; they are destroyed and the list cleared at the start of each
	/// OpenMenu and in CloseNow.
	/// </summary>
	internal List<GameObject> uiItems = new List<GameObject> ();

	/// <summary>
	/// Cleared when the popup closes without locating anything, and again after GoToItemLocation
	/// finishes.
	/// </summary>
	internal string metricData_Task_Go;

	internal string metricData_Buy_Item;
	/// <summary>
	/// Stored by OpenMenu and only forwarded to the task menu in the Task case of GoToItemLocation.
	/// </summary>
	private string metricData_Task_Go_Parameter;
	private string metricData_Task_Go_Param_1;
	#endregion Public/serialized members

	#region Private references
	private Transform purchaseUi, currencyIcon;
	private UILabel costLabel, quantityLabel;
	private Transform template;
	/// <summary>
	/// Assigned inside the popup's open callback; the cost shown and PurchaseItem both read it.
	/// </summary>
	private ViewableItem itemToBeLocated = null;
	/// <summary>
	/// Set by a row's Find button just before the popup closes; GoToItemLocation reads it.
	/// </summary>
	private ViewableItem locationToFindItem = null;
	/// <summary>
	/// Captured in Awake so every opening scrolls the list back to its start.
	/// </summary>
	private Vector3 ScrollParentOrigPos;
	#endregion Private references

	#region Private members
	private System.Func<IEnumerator> onGoToItemLocationCallback = null;
	private int purchaseQuantity;

	/// <summary>
	/// Running counter used to prefix row names with their list position.
	/// </summary>
	private int itemListCount = 0;
	#endregion Private members

	/// <summary>
	/// Unknown tags leave the result true. Buildings, mini games and reward boxes count as
	/// reachable if the backing building is owned or the player level meets its "Level Unlocked".
	/// For example, at level 5 with an unowned building unlocked at 7, the result is false.
	/// </summary>
	public static bool CanPlayerGetToLocation (ViewableItem locationWhereItemCanBe)
	{
		bool canDoIt = true;
		switch (locationWhereItemCanBe ["Tag"])
		{
		case "Task":
			{
				canDoIt	= TasksMenuScript.CanPlayerDoTask (locationWhereItemCanBe, false);
				break;
			}
		case "Quest":
			{
				// Reachable only if a quest with this ID is accepted or completed.
				canDoIt = (QuestManager.GetQuests (QuestState.accepted | QuestState.completed, (entry) => entry.questID == locationWhereItemCanBe.ID).Any ());
				break;
			}
		case "Building":
			{
				canDoIt = Inventory.GetItemQuantity (locationWhereItemCanBe.ID) > 0;
				if (!canDoIt)
					canDoIt = MainControlScript.Instance.PlayerLevel >= locationWhereItemCanBe ["Level Unlocked"].Int ();
				break;
			}
		case "MiniGame":
			{
				List<ViewableItem> buildings = GenericEditor.GetGroup ("Group_Buildings");
				// Mini games are gated by the building whose "Building Type" matches the game's
				// "Mini Game Type"; with no such building the location is unreachable.
				ViewableItem		miniGamesBuilding = buildings.FirstOrDefault ((entry) => entry["Building Type"] == locationWhereItemCanBe["Mini Game Type"]);

				if (miniGamesBuilding != null)
				{
					canDoIt = Inventory.GetItemQuantity (miniGamesBuilding.ID) > 0;
					if (!canDoIt)
						canDoIt = MainControlScript.Instance.PlayerLevel >= miniGamesBuilding ["Level Unlocked"].Int ();
				}
				else
				{
					canDoIt = false;
				}
				break;
			}
		case "Rewards Box":
			{
				List<ViewableItem> buildings = GenericEditor.GetGroup ("Group_Buildings");
				// Reward boxes are gated by the "Rewards Depot" building the same way.
				ViewableItem		depotBuilding = buildings.FirstOrDefault ((entry) => entry["Building Type"] == "Rewards Depot");

				if (depotBuilding != null)
				{
					canDoIt = Inventory.GetItemQuantity (depotBuilding.ID) > 0;
					if (!canDoIt)
						canDoIt = MainControlScript.Instance.PlayerLevel >= depotBuilding ["Level Unlocked"].Int ();
				}
				else
				{
					canDoIt = false;
				}
				break;
			}
		default:
			{
				break;
			}
		}
		return canDoIt;
	}

	#region Mono
	private void Awake ()
	{
		if (Ref != null)
		{
			Destroy (gameObject);
			return;
		}

		Ref = this;

		purchaseUi = transform.FindRecursive("PurchaseItem");
		currencyIcon = transform.FindRecursive("CurrencyIcon");
		costLabel = transform.FindRecursive("Cost").label();
		quantityLabel = transform.FindRecursive("Quantity").label ();

		template = transform.FindRecursive("ItemTemplate");
		// Kept hidden; only the copies made by SetupItem are shown.
		template.SetActive(false);

		ScrollParent = transform.FindRecursive ("ScrollParent").GetComponent<UIDraggablePanel> ();
		ScrollParentOrigPos = ScrollParent.transform.localPosition;
	}

	protected override void Start ()
	{
		base.Start ();
	}
	#endregion Mono


	public override void CloseButton ()
	{
		Popup.Close ();
	}

	public void MinusButton ()
	{
		SetPurchaseQuantity (purchaseQuantity - 1);
	}

	public void PlusButton ()
	{
		SetPurchaseQuantity (purchaseQuantity + 1);
	}

	public void SetPurchaseQuantity (int amount)
	{
		// Quantity stays within 1 to 50, so PlusButton at 50 asks for 51 and stays at 50. The cost
		// label is recomputed for the clamped amount.
		purchaseQuantity = Mathf.Clamp (amount, 1, 50);

		quantityLabel.SetText((float)purchaseQuantity);
		costLabel.SetText ((float)ToolHelper.GetItemCost(itemToBeLocated, purchaseQuantity));
	}

	public void PurchaseItem ()
	{
		// This menu is hidden and Escape-to-close is turned off while the confirm menu is up. On
		// return it is shown again, and Escape is restored through a zero-delay call. A completed
		// purchase closes this menu too.
		HideMenu();
		closeOnGetEscapeKeyUp = false;
		PurchaseConfirmMenu.Ref.OpenMenu (itemToBeLocated.Properties, (didBuy) =>
			{
				this.InvokeGPC (0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);
				UnHideMenu();
				if (didBuy) CloseButton();
			}, purchaseQuantity);
	}

	public void OpenMenu (ViewableItem ItemToBeLocated, string metricData_Task_Go_Parameter, string metricData_Task_Go_Param_1, System.Action OnCloseCallback, System.Func<IEnumerator> OnGoToItemLocationCallback)
	{
		// Does nothing at all when this flag is set, not even clearing old rows.
		if (doNotActivateMenuRootOnOpen) return;
		foreach (var entry in uiItems)
		{
			Destroy (entry);
		}
		uiItems.Clear ();
		this.metricData_Task_Go_Parameter = metricData_Task_Go_Parameter;
		this.metricData_Task_Go_Param_1 = metricData_Task_Go_Param_1;
		onGoToItemLocationCallback	= OnGoToItemLocationCallback;
		Popup.Open ("ItemLocateMenu", ((obj) =>
			{
				OpenMenu ();
				// Must be set before SetPurchaseQuantity(1) below, since the cost is read from
				// this item.
				itemToBeLocated = ItemToBeLocated;

				currencyIcon.SetIconKeepSizePreserveRatio (itemToBeLocated ["Cost_Type"].ToEnumCurrencyType ().GetIconPath (true), true);

				SetPurchaseQuantity (1);

				purchaseUi.FindRecursive ("Icon").SetIconKeepSizePreserveRatio (itemToBeLocated.GetIconPath (), true);

				ScrollParent.transform.localPosition = ScrollParentOrigPos;
				ScrollParent.GetComponent<UIDraggablePanel> ().repositionClipping = true;

				// The title is the display name, plus " (rarity)" when "Rarity" is not empty.
				transform.FindRecursive ("TitleText").SetText (string.Format("{0}{1}", itemToBeLocated["Display Name"], !string.IsNullOrEmpty (itemToBeLocated ["Rarity"]) ? string.Format (" ({0})", itemToBeLocated ["Rarity"]) : string.Empty));

				List<ViewableItem> locationsItemCanBeDropped	= Rewards.GetLocationsItemCanBeDropped (itemToBeLocated.ID);
				if (locationsItemCanBeDropped != null)
				{
					// Each distinct location is checked once so the sort comparer only does
					// lookups; duplicates in the list share one entry.
					Dictionary<ViewableItem, bool>	locationsUnlockState	= new Dictionary<ViewableItem, bool> (locationsItemCanBeDropped.Count);
					foreach (ViewableItem entry in locationsItemCanBeDropped)
					{
						if (!locationsUnlockState.ContainsKey (entry))
							locationsUnlockState.Add (entry, CanPlayerGetToLocation (entry));
					}
					// Unlocked locations come before locked ones, then tags in the order Task,
					// Building, MiniGame, Rewards Box, Quest, other; ties are broken by display
					// name. A locked Task therefore sorts after an unlocked Quest.
					locationsItemCanBeDropped.Sort ((ViewableItem x, ViewableItem y) =>
						{
							bool	x_Unlocked	= locationsUnlockState [x];
							bool	y_Unlocked	= locationsUnlockState [y];

							if ( x_Unlocked && !y_Unlocked)
								return -1;
							if (!x_Unlocked &&  y_Unlocked)
								return 1;
		
							string	tag_X	= x ["Tag"];
							string	tag_Y	= y ["Tag"];

							if (tag_X == "Task" && tag_Y != "Task")
								return -1;
							if (tag_X != "Task" && tag_Y == "Task")
								return 1;
		
							if (tag_X == "Building" && tag_Y != "Building")
								return -1;
							if (tag_X != "Building" && tag_Y == "Building")
								return 1;

							if (tag_X == "MiniGame" && tag_Y != "MiniGame")
								return -1;
							if (tag_X != "MiniGame" && tag_Y == "MiniGame")
								return 1;
		
							if (tag_X == "Rewards Box" && tag_Y != "Rewards Box")
								return -1;
							if (tag_X != "Rewards Box" && tag_Y == "Rewards Box")
								return 1;
		
							if (tag_X == "Quest" && tag_Y != "Quest")
								return -1;
							if (tag_X != "Quest" && tag_Y == "Quest")
								return 1;

							return string.Compare (x ["Display Name"], y ["Display Name"]);
						});

					itemListCount	= 0;
					bool			addedMissingMine	= false;
					if (char.IsDigit (purchaseItem.name[0]))
					{
						//strip off the list position number from the existing template, so everything has a position number.
						//(but keep the "0 " locked mine button as item #0)
						purchaseItem.name	= purchaseItem.name.Substring (1);
					}
					// SetupItem can return null, and a skipped location uses no number. The
					// purchase entry takes the number before the first row that is a MiniGame, a
					// Rewards Box or locked. For unlocked Task, unlocked Building, MiniGame the
					// names become 0, 1, purchase 2, MiniGame 3.
					foreach (ViewableItem entry in locationsItemCanBeDropped)
					{
						GameObject	itemUI	= SetupItem (entry, locationsUnlockState [entry]);
						if (itemUI != null)
						{
							if (!addedMissingMine)
							{
								if( entry ["Tag"] == "MiniGame" ||
									entry ["Tag"] == "Rewards Box" ||
									!locationsUnlockState [entry])
								{
									addedMissingMine	= true;
									purchaseItem.name	= (itemListCount).ToString () + " " + purchaseItem.name;
									itemListCount++;
								}
							}
							itemUI.name	= (itemListCount).ToString () + " " + entry ["Display Name"];
							itemListCount++;
							uiItems.Add (itemUI);
						}
					}

					// Makes the grid lay out the newly added rows.
					template.parent.GetComponent<UIGrid>().repositionNow = true;
				}
			}),
			((obj) =>
					{
						// Only the "LocateItem" answer set by a Find button leads to navigation;
						// any other way of closing discards the metric strings.
						bool	doGo	= false;
						switch (Popup.Answer)
						{
						case "LocateItem":
							doGo	= true;
							break;
						default:
							doGo	= false;
							break;
						}

						// The caller's close callback runs before navigation starts, in both
						// cases.
						if (OnCloseCallback != null)
							OnCloseCallback ();
						
						if (doGo)
							StartCoroutine (GoToItemLocation ());
						else
						{
							metricData_Task_Go = "";
							metricData_Task_Go_Parameter = "";
							metricData_Task_Go_Param_1 = "";
						}

						base.CloseButton ();
					}));
	}

	/// <summary>
	/// Rows are also destroyed here so a closed menu leaves no copies behind.
	/// </summary>
	protected override void CloseNow ()
	{
		base.CloseNow ();
		foreach (var entry in uiItems)
		{
			Destroy (entry);
		}
		uiItems.Clear ();
	}

	/// <summary>
	/// The caller's enumerator is stepped by hand one frame per MoveNext, so what it yields is not
	/// handed to Unity. A 0.1 second pause follows it, then the coroutine waits until this menu is
	/// no longer open.
	/// </summary>
	private IEnumerator GoToItemLocation ()
	{
		if (onGoToItemLocationCallback != null)
		{
			var waitFirst = onGoToItemLocationCallback ();
			if (waitFirst != null)
			{
				while (waitFirst.MoveNext ())
					yield return 0;

				yield return new WaitForSeconds (0.1f);
			}
		}
		
		while (isOpen)
		{
			yield return 0;
		}

		switch(locationToFindItem ["Tag"])
		{
		case "Task":
			{
				// Picks park characters whose task list holds this location, either as a task ID
				// or as a task's "Pointer".
				List<ddCharacter>	ddCharsThatHaveTask	= MainControlScript.parkSceneController
					.ddCharacters.Select ((entry) => new { entry = entry, tasks = TasksMenuScript.GetTasks (entry.data.ID, false) })
					.Where ((a) => a.tasks != null && a.tasks.Any ((taskEntry) => taskEntry.ID == locationToFindItem.ID || taskEntry ["Pointer"] == locationToFindItem.ID))
					.Select ((a) => a.entry).ToList ();

				// Purchased characters come first, then those with an active model, then those not
				// already doing a task; the first after sorting is used.
				ddCharsThatHaveTask.Sort ((ddCharacter x, ddCharacter y) =>
					{
						bool	x_Purchased	= Inventory.GetItemQuantity (x.data.ID) > 0;
						bool	y_Purchased	= Inventory.GetItemQuantity (y.data.ID) > 0;

						if (x_Purchased && !y_Purchased)
							return -1;
						if (!x_Purchased && y_Purchased)
							return 1;

						if (x.modelActive && !y.modelActive)
							return -1;
						if (!x.modelActive && y.modelActive)
							return 1;

						bool	x_DoingTask	= x.IsDoingTask ();
						bool	y_DoingTask	= y.IsDoingTask ();

						if (x_DoingTask && !y_DoingTask)
							return 1;
						if (!x_DoingTask && y_DoingTask)
							return -1;

						return 0;
					});

				if (ddCharsThatHaveTask.Count > 0)
				{
					ddCharacter ddChar	= ddCharsThatHaveTask [0];
					TaskData	task	= ddChar.GetCurrentTask ();

					if (ddChar.modelActive)
					{
						MainControlScript.Instance.camLookHere (ddChar.transform.position, lerpHere: true);
						yield return GameUtil.surrogateMono.StartCoroutine (MainControlScript.Instance.WaitForCamLookLerpToFinishCR ());
					}

					// A character already on a task opens the in-progress menu only if that task
					// is in progress. A free character opens the task menu with the metric
					// parameters and this location's ID.
					if (task != null)
					{
						if (task.inProgress)
						{
							TaskInProgressMenu.Ref.OpenMenu (ddChar);
						}
					}
					else
					{
						MainControlScript.parkSceneController.TaskMenu.OpenMenu (ddChar, metricData_Task_Go_Parameter, metricData_Task_Go_Param_1, locationToFindItem.ID);
					}
				}
				break;
			}
		case "Quest":
			{
				Quest		quest	= null;
				Transform	trans	= null;
				// Uses the first quest with this ID; the camera moves to its character, and the
				// quest is shown only if it is accepted.
				foreach (Quest q in MainControlScript.Instance.quests)
				{
					if (q.questID == locationToFindItem.ID)
					{
						quest	= q;
						trans = q.ddChar.transform;
						break;
					}
				}

				if (trans != null)
				{
					MainControlScript.Instance.camLookHere (trans.position, lerpHere: true);
					yield return GameUtil.surrogateMono.StartCoroutine (MainControlScript.Instance.WaitForCamLookLerpToFinishCR ());
				}
				if (quest != null)
				{
					if (quest.GetState () == QuestState.accepted)
					{
						QuestMenu.Ref.ViewQuest (quest);
					}
				}
				break;
			}
		case "Rewards Box":
		case "MiniGame":
		case "Building":
			string			locationID	= locationToFindItem.ID;

			// Mini games and reward boxes are mapped to the building ID that backs them, as in
			// CanPlayerGetToLocation.
			switch (locationToFindItem ["Tag"])
			{
			case "MiniGame":
				{
						List<ViewableItem>	buildings			= GenericEditor.GetGroup ("Group_Buildings");
						ViewableItem		miniGamesBuilding	= buildings.FirstOrDefault ((entry) => entry["Building Type"] == locationToFindItem["Mini Game Type"]);

						locationID	= miniGamesBuilding.ID;
					break;
				}
			case "Rewards Box":
				{
						List<ViewableItem>	buildings		= GenericEditor.GetGroup ("Group_Buildings");
						ViewableItem		depotBuilding	= buildings.FirstOrDefault ((entry) => entry["Building Type"] == "Rewards Depot");

						locationID	= depotBuilding.ID;
					break;
				}
			default:
				{
					break;
				}
			}

			bool	built	= MainControlScript.Instance.concessionDatas.Any ((entry) => entry.data.ID == locationID);
			if (built)
			{
				ConcessionData	building	= null;
				// If one copy is ready to collect, it is chosen and the search stops. Otherwise
				// the last copy not under construction wins, or the first one found if all are
				// under construction. For A (building), B done, C done, C is chosen.
				foreach (ConcessionData cd in MainControlScript.Instance.concessionDatas)
				{
					if (cd.data.ID == locationID && cd.sceneObject != null)
					{
						if (building == null || cd.sceneObject.readyToCollect || !cd.underConstruction)
							building	= cd;

						if (cd.sceneObject.readyToCollect)
							break;
					}
				}

				MainControlScript.Instance.camLookHere (building.sceneObject.transform.position, lerpHere: true);
				yield return GameUtil.surrogateMono.StartCoroutine (MainControlScript.Instance.WaitForCamLookLerpToFinishCR ());

				// A building under construction opens its construction menu. Finished depots and
				// mini-game buildings open their own menus; a plain Building only gets the camera
				// move.
				if (building.underConstruction)
				{
					MainControlScript.parkSceneController.BUgMenu.OpenMenu (building);
				}
				else
				{
					if (locationToFindItem ["Tag"] == "Rewards Box")
					{
						DepotBuildingMenu.Ref.OpenMenu ();
					}
					else if (locationToFindItem ["Tag"] == "MiniGame")
					{
						LoadMiniGameMenu.Ref.OpenMenu (locationToFindItem);
					}
				}
			}
			else
			{
				// If the building is not built yet, the store opens at that building.
				MainControlScript.parkSceneController.StoreMenu.OpenMenu (locationID);
			}
			break;
		}

		metricData_Task_Go = "";
		metricData_Task_Go_Parameter = "";
		metricData_Task_Go_Param_1 = "";
	}

	/// <summary>
	/// Returns null to leave out Event Reward and Micro Event locations and Rewards Box entries
	/// when no depot is registered. It also leaves out Tasks that are not character tasks and
	/// cannot be done, even counting accepted quests' temporary tasks.
	/// </summary>
	private GameObject SetupItem (ViewableItem locationWhereItemCanBe, bool unlocked)
	{
		string			description	= locationWhereItemCanBe ["Display Name"];
		switch (locationWhereItemCanBe ["Tag"])
		{
		case "Event Reward":
		case "Micro Event":
			{
				return null;
			}
		case "Building":
			{
				description	= "Collect from " + description;
				break;
			}
		case "MiniGame":
			{
				description	= "Play " + description;
				break;
			}
		case "Rewards Box":
			{
				description	= "Open " + description;

				if (!ConcessionScript.buildingsOfEachType.ContainsKey ("Rewards Depot") || ConcessionScript.buildingsOfEachType["Rewards Depot"] == null)
					return null;

				break;
			}
		case "Task":
			{
				if (!Rewards.allCharacterTasks.Contains (locationWhereItemCanBe) &&
					!TasksMenuScript.CanPlayerDoTask (locationWhereItemCanBe, false, tempTasksToAddToCheck: QuestManager.GetAllQuestsTemporaryTasks (QuestState.accepted)))
					return null;
				break;
			}
		default:
			{
				break;
			}
		}

		Transform	item	= template.CopyNGUI ();
		item.SetActive (true);
		item.FindRecursive ("Desc").SetText (description);
		item.FindRecursive ("Icon").SetIconKeepSizePreserveRatio (locationWhereItemCanBe.GetIconPathWithName (), true);

		Transform	padlock		= item.FindRecursive ("padlock");
		GpcBtn		findButton	= item.FindRecursive ("FindItem").GetComponent <GpcBtn> ();
		// Closing with this answer sends control to OpenMenu's close handler, which starts the
		// navigation.
		findButton.OnClickCallback	= (bttn) =>
		{
			locationToFindItem	= locationWhereItemCanBe;
			Popup.Answer	= "LocateItem";
			Popup.Close ();
		};
		// Locked rows show the padlock instead of the Find button, so only reachable locations can
		// be navigated to.
		if (unlocked)
		{
			findButton.SetActive (true);
			padlock.SetActive (false);
		}
		else
		{
			findButton.SetActive (false);
			padlock.SetActive (true);
		}
		return item.gameObject;
	}
}
