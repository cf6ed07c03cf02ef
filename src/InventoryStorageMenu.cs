/*
 * Lists stored items from the player's inventory by category and moves park decorations into and
 * out of storage. GetItems builds each category's item list, and SetupItems turns it into grid
 * buttons, reusing hidden buttons from a pool. Inventory quantity events refresh single buttons
 * while the menu is open. When closed, they clear currentCategory so the next open rebuilds the
 * grid. Storing a placed decoration adjusts three inventory counters and saves. Taking an item out
 * goes through the edit-mode purchase flow at zero price.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


#endregion

public class InventoryStorageMenu : MenuScript
{
	/// <summary>
	/// Set in Awake, so it points at the most recently awakened instance.
	/// </summary>
	public static InventoryStorageMenu Ref;

	[SerializeField]
	private Transform template;

	[SerializeField]
	private Transform categoryButtonsRoot;

	[SerializeField]
	private Transform emptyLabel;

	[SerializeField]
	private UIDraggablePanel dragPanel;

	[SerializeField]
	private UIGrid grid;

	private string currentCategory;
	private Vector3 dragPanelOrigPos;

	/// <summary>
	/// Visible buttons keyed by item ID; a given ID can have at most one button here.
	/// </summary>
	private Dictionary<string, GpcBtn> uiItems = new Dictionary<string, GpcBtn>();
	/// <summary>
	/// Pool of hidden buttons left by RemoveUiItem; AddUiItem takes from it before copying the
	/// template.
	/// </summary>
	private List<GpcBtn> cachedUiItems = new List<GpcBtn>();

	#region Static Methods

	private static Dictionary<string, List<ViewableItem>> cachedCategoryItems = new Dictionary<string, List<ViewableItem>>();
	/// <summary>
	/// Returns a new list copied from the result, so callers can change it without touching the
	/// list it came from. Returns null when nothing matches.
	/// </summary>
	public static List<ViewableItem> GetItems(string cat)
	{
		List<ViewableItem> ret = null;
		if (!cachedCategoryItems.TryGetValue(cat, out ret))
		{
			switch (cat)
			{
			case "Group_Buildings":
			case "Group_Decorations":
			case "Group_Items":
				ret = GenericEditor.GetGroup(cat);
				break;
			// Several event groups may share a currency type, so the same item can be appended
			// more than once; Distinct removes the repeats.
			case "Event Items":
				List<ViewableItem> eventGroups = GenericEditor.GetGroup("Group_Events");
				if (eventGroups != null)
				{
					ret = new List<ViewableItem>();
					foreach (ViewableItem it in eventGroups)
					{
						ret.AddRange(GetEventCurrencyItems(it["Currency Type"]));
					}

					// Remove duplicates
					ret = ret.Distinct().ToList();
				}
				break;
			// Any other category string is treated as a single item ID, and it yields items only
			// when that item is tagged "Event".
			default:
				ViewableItem data = GenericEditor.GetItem(cat);
				if (data && data["Tag"] == "Event")
				{
					ret = GetEventCurrencyItems(data["Currency Type"]);
				}
				break;
			}
		}

		if (ret == null)
		{
			return null;
		}

		List<ViewableItem> ret2 = new List<ViewableItem>(ret);
		return ret2;
	}
	/// <summary>
	/// Collects buildings first, then decorations, whose "Event Currency" equals the given ID.
	/// Returns an empty list, never null, when neither group exists.
	/// </summary>
	public static List<ViewableItem> GetEventCurrencyItems(string eventCurrencyID)
	{
		List<ViewableItem> items = new List<ViewableItem>();
		List<ViewableItem> eventGroup = null;

		// Buildings/Decorations with Event Currency
		eventGroup = GenericEditor.GetGroup("Group_Buildings");
		if (eventGroup != null)
		{
			items.AddRange(eventGroup.Where(a => {
				if (a["Event Currency"] == eventCurrencyID)
				{
					return true;
				}
				return false;
			}));
		}
		eventGroup = GenericEditor.GetGroup("Group_Decorations");
		if (eventGroup != null)
		{
			items.AddRange(eventGroup.Where(a => {
				if (a["Event Currency"] == eventCurrencyID)
				{
					return true;
				}
				return false;
			}));
		}

		return items;
	}

	#endregion Static Methods


	#region MonoBehaviour Methods

	private void Awake()
	{
		Ref = this;
		template.SetActive(false);
		dragPanelOrigPos = dragPanel.transform.localPosition;

		// Passing true includes inactive children, so indicators under hidden buttons are also
		// switched off.
		foreach (Transform t in categoryButtonsRoot.GetComponentsInChildren<Transform>(true))
		{
			if (t.name.Contains("NewItemIndicator_"))
			{
				t.SetActive(false);
			}
		}

		Inventory.OnItemQuantityChanged += OnInventoryQuantityChanged;
	}
	private void OnDestroy()
	{
		// Matches the subscription in Awake; the event is static, so without this a destroyed menu
		// would still receive callbacks.
		Inventory.OnItemQuantityChanged -= OnInventoryQuantityChanged;
	}
	protected override void Start()
	{
		base.Start();
	}
	public override void CloseButton()
	{
		base.CloseButton();
	}
	protected override void OnGetEscapeKeyUp()
	{
		base.OnGetEscapeKeyUp();
	}

	#endregion MonoBehaviour Methods


	#region Buttons

	private void StoreCurrentEditObjButton()
	{
		if (ParkSceneScript.m.currentEditDecoration == null || !ParkSceneScript.m.currentEditDecoration.data)
		{
			return;
		}

		var deco = ParkSceneScript.m.currentEditDecoration;
		var item = deco.data;

		// Get character
		var character = GenericEditor.GetItem(item["Character"]);

		// Escape stays off while the popup is up. Each popup callback restores it through
		// InvokeGPC with a zero delay.
		closeOnGetEscapeKeyUp = false;

		//Log Metrics: Store current edited item (collection UI)
		var mainCtrl = MainControlScript.Instance;
		Plugins.m.LogMetricGPC2("Edit_Mode", "AddToInventory", item["Display Name"], null, null, null, null, null, null, mainCtrl.PlayerXP.ToString(), mainCtrl.PlayerLevel.ToString(), null);

		string reason = null;
		// On failure, reason holds the text that the else branch shows instead of the
		// confirmation.
		if (CanItemMoveToStorage(deco, out reason))
		{
			MessagePopupMenu.Ref.OpenMenu(
				"Inventory",
				string.Format("Do you want to move {0} into storage? You will not lose any progress and you can place it back at anytime for free!", item["Display Name"]),
				false,
				null,
				(string option) =>
				{
					this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);

					if (option == "Yes")
					{
						MoveItemToStorage(deco);
					}
				},
				"Yes", "No"
			);
		}
		else
		{
			MessagePopupMenu.Ref.OpenMenu("Inventory", reason, false, null, (string option) => { this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault); });
		}
	}

	void BuildingsButton()
	{
		OpenMenu("Group_Buildings");
	}
	void DecorationsButton()
	{
		OpenMenu("Group_Decorations");
	}
	void EventsButton()
	{
		OpenMenu("Event Items");
	}
	void ItemsButton()
	{
		OpenMenu("Group_Items");
	}
	#endregion Buttons


	#region Parent Class Methods/Overrides
	public override void OpenMenu()
	{
		// Forces a re-open: SetupItems returns early when the category is unchanged, so
		// currentCategory is cleared first. With no earlier category, it opens buildings.
		Plugins.m.sendRGA("Options", "Inventory;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");

		if (string.IsNullOrEmpty(currentCategory))
		{
			OpenMenu("Group_Buildings");
		}
		else
		{
			// Force a re-open
			string temp = currentCategory;
			currentCategory = null;
			OpenMenu(temp);
		}
	}

	#endregion Parent Class Methods/Overrides


	/// <summary>
	/// Does nothing while any other menu root in MenuRootsToCheck is active. The base open runs
	/// only when the menu is closed, so switching categories just rebuilds the grid.
	/// </summary>
	public void OpenMenu(string category)
	{
		foreach (var rt in MainControlScript.parkSceneController.MenuRootsToCheck)
		{
			if (rt && rt != this.menuRoot && rt.activeInHierarchy)
			{
				return;
			}
		}

		if (!isOpen)
		{
			base.OpenMenu();
		}

		SetupItems(category);
	}

	/// <summary>
	/// Rebuilds only when the category differs from currentCategory. Setting it to null or
	/// string.Empty elsewhere forces the next call to rebuild.
	/// </summary>
	private void SetupItems(string category)
	{
		if (currentCategory == category)
		{
			return;
		}

		var items = GetItems(category);

		// Clean up the UI
		foreach (var key in uiItems.Keys.ToArray())
		{
			this.RemoveUiItem(key);
		}

		currentCategory = category;

		foreach (var item in items)
		{
			this.SetupItem(item, null);
		}

		emptyLabel.SetActive(uiItems.Count <= 0);
		// Resets the scroll position so a new list starts at the top.
		dragPanel.transform.localPosition = dragPanelOrigPos;
		grid.Reposition();
		dragPanel.SetDragAmount(0, 0, true);

		string categoryButtonName = null;
		switch (category)
		{
			case "Group_Buildings":		categoryButtonName = "ButtonBuildings";		break;
			case "Group_Decorations":	categoryButtonName = "ButtonDecorations";	break;
			case "Group_Items":			categoryButtonName = "ButtonItems";			break;
			// Every category that is not one of the three groups, including single event IDs,
			// highlights the events button.
			default:					categoryButtonName = "ButtonEvents";		break;
		}
		
		// Update selection indicator
		foreach (Transform t in categoryButtonsRoot.GetComponentsInChildren<Transform>(true))
		{
			if (t.name.Contains("NewItemIndicator_"))
			{
				t.SetActive(false);
			}
			else if (t.name == "SelectionIndicator")
			{
				t.SetActive(t.parent.name == categoryButtonName);
			}
		}
	}
	/// <summary>
	/// For "Item" tags, the shown count is the inventory quantity. For other tags, it is the
	/// redeemable (stored) count over stored plus placed. For example, 2 stored and 3 placed in the
	/// park shows "2 / 5". A zero stored count removes the existing button.
	/// </summary>
	private void SetupItem(ViewableItem item, GpcBtn existingBtn)
	{
		int invQh = Inventory.GetItemQuantity(item.ID);
		int decoQh = 0;
		if (item["Tag"] == "Item")
		{
			decoQh = invQh;
		}
		else
		{
			decoQh = Inventory.GetItemRedeemableQuantity(item.ID);
			invQh = MainControlScript.Instance.decorations.Count(a => a != null && a.data && a.data.ID == item.ID);
		}

		var btn = existingBtn;
		if (decoQh <= 0)
		{
			if (btn)
			{
				this.RemoveUiItem(item.ID);
				grid.repositionNow = true;
			}
			return;
		}
		if (btn == null)
		{
			// Index is taken before AddUiItem adds the entry, so the first button is named "0 -
			// Name".
			var index = uiItems.Count;
			btn = this.AddUiItem(item.ID);
			btn.name = index + " - " + item.Name;
		}

		btn.data = item;
		btn.SetActive(true);

		var trEventCurrency = btn.FindRecursive("EventCurrencyIcon");
		var trQuantity = btn.FindRecursive("Quantity");

		var trCharBtn = btn.FindRecursive("uiCharacterBuilding");
		var trNoCharBtn = btn.FindRecursive("uiNotCharacterBuilding");
		var trCharIcon = btn.FindRecursive("CharacterIcon");

		var trIconBg = btn.FindRecursive("Icon");
		var trIconCircle = btn.FindRecursive("IconOnCircle");
		var trRarity = btn.FindRecursive("RarityCircle");

		// Setup the generic stuff
		btn.FindRecursive("Title").SetText(item["Display Name"]);

		if (!string.IsNullOrEmpty(item["Event Currency"]))
		{
			trEventCurrency.SetActive(true);

			var eventCurrency = GenericEditor.GetItem(item["Event Currency"]);
			trEventCurrency.SetIconKeepSizePreserveRatio(eventCurrency.GetIconPathWithName(), true);
		}
		else
		{
			trEventCurrency.SetActive(false);
		}

		// Handle quantities
		if (item["Tag"] == "Item")
		{
			trQuantity.SetText((float)decoQh);
		}
		else
		{
			trQuantity.SetText(string.Format("{0} / {1}", decoQh, decoQh + invQh));
		}
		
		// Handle character buttons/icons
		if (!string.IsNullOrEmpty(item["Character"]))
		{
			trCharBtn.SetActive(true);
			trNoCharBtn.SetActive(false);

			var character = GenericEditor.GetItem(item["Character"]);
			trCharIcon.SetIconKeepSizePreserveRatio(character.GetIconPathWithName(), true);
		}
		else
		{
			trCharBtn.SetActive(false);
			trNoCharBtn.SetActive(true);
		}

		// Handle icon and rarity circle
		Transform trShowIcon = null;
		// SetRarityIcon reports whether a rarity circle applies. If it does, the icon sits on the
		// circle and the plain background icon is hidden; otherwise the reverse.
		if (trRarity.SetRarityIcon(item))
		{
			trShowIcon = trIconCircle;
			trIconBg.SetActive(false);
		}
		else
		{
			trShowIcon = trIconBg;
			trIconCircle.SetActive(false);
		}

		trShowIcon.SetActive(true);
		trShowIcon.SetIconKeepSizePreserveRatio(item.GetIconPathWithName(), true);
	}
	/// <summary>
	/// Dictionary.Add throws if the ID already has a button, so callers either clear the grid or
	/// look the ID up first. Only freshly copied buttons subscribe to the click callback, so pooled
	/// buttons are not subscribed twice.
	/// </summary>
	private GpcBtn AddUiItem(string id)
	{
		GpcBtn btn = null;
		if (cachedUiItems.Count > 0)
		{
			btn = cachedUiItems[0];
			cachedUiItems.RemoveAt(0);
		}
		else
		{
			btn = template.CopyNGUI().GetComponent<GpcBtn>();
			btn.OnClickCallback += OnClickedUiItemButton;
		}

		uiItems.Add(id, btn);
		grid.repositionNow = true;
		return btn;
	}
	/// <summary>
	/// An unknown ID removes nothing. A found button is hidden, renamed and returned to the pool.
	/// </summary>
	private void RemoveUiItem(string id)
	{
		GpcBtn btn = null;
		uiItems.TryGetValue(id, out btn);
		uiItems.Remove(id);
		if (btn)
		{
			cachedUiItems.Add(btn);
			btn.name = "zz_Cached";
			btn.SetActive(false);
		}
	}
	private void OnClickedUiItemButton(GpcBtn btn)
	{
		// "Item" tags open the locate menu. Anything else is placed back into the park, and a
		// false result is reported as lack of room.
		var item = btn.data as ViewableItem;
		if (item["Tag"] == "Item")
		{
			closeOnGetEscapeKeyUp = false;
			ItemLocateMenu.Ref.OpenMenu(
				item,
				"Inventory",
				string.Empty,
				() => { this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault); },
				() => { CloseButton(); return null; }
			);
		}
		else
		{
			closeOnGetEscapeKeyUp = false;
			if (!MoveItemOutOfStorage(item))
			{
				MessagePopupMenu.Ref.OpenMenu(
					"Inventory",
					string.Format("You cannot place {0}, there is not enough room!", item["Display Name"]),
					false,
					null,
					(string option) => { this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault); }
				);
			}
			else
			{
				CloseButton();
			}
		}
	}

	/// <summary>
	/// While open, updates the matching button, or adds one looked up by ID when none is shown.
	/// While closed, it clears the category so the next open rebuilds.
	/// </summary>
	void OnInventoryQuantityChanged(string id, int newQuantity)
	{
		if (isOpen)
		{
			GpcBtn btn = null;
			uiItems.TryGetValue(id, out btn);
			if (btn)
			{
				SetupItem(btn.data as ViewableItem, btn);
			}
			else
			{
				SetupItem(GenericEditor.GetItem(id), null);
			}
		}
		else
		{
			currentCategory = null;
		}
	}

	/// <summary>
	/// Checks run in order, and the first failing check sets reason and returns false. Concession
	/// buildings under construction, objects in use by a task, and items linked to a character all
	/// stay in the park.
	/// </summary>
	public bool CanItemMoveToStorage(Decoration deco, out string reason)
	{
		var item = deco.data;
		reason = string.Empty;

		// Can't store buildings under construction
		if (deco.toolData.type == DecorationInfo.DecorationType.Concession)
		{
			var cs = deco.sceneObject.GetComponent<ConcessionScript>();
			if (cs.concessionData.underConstruction)
			{
				reason = "Building is under construction!";
				return false;
			}
		}

		// Can't move things that are in use
		if (CharacterTaskHelper.IsObjectInUse(deco.sceneObject))
		{
			reason = "Object is being used for task!";
			return false;
		}

		// Can't store the most valuable decor
		if (!string.IsNullOrEmpty(item["Character"]))
		{
			reason = "This is too important to put away!";
			return false;
		}

		// Fine to store it
		return true;
	}
	/// <summary>
	/// Order matters: collisions are cleared and the scene object notified before the counters
	/// change and the save. One item moves from placed to stored: quantity −1, redeemable +1,
	/// stored +1.
	/// </summary>
	private void MoveItemToStorage(Decoration deco)
	{
		var item = deco.data;

		// Make sure to set its tiles to be normal collision instead of temporary collision
		deco.hackFixDoNotUnsetCollisionsOnDestroy = false;
		LayoutScript.Ref.setCollisions(deco, false, false);

		// Let the building know it is being placed into storage
		deco.sceneObject.SendMessage("PlaceInStorage");

		// Update the inventory
		Inventory.IncrementItemQuantity(item.ID, -1);
		Inventory.IncrementItemRedeemableQuantity(item.ID, 1);
		Inventory.IncrementItemStoredQuantity(item.ID, 1);
		MainControlScript.Save();

		// Force UI refresh
		currentCategory = string.Empty;
		MainControlScript.parkSceneController.ResetEditModeMenu();
	}

	public bool MoveItemOutOfStorage(ViewableItem item)
	{
		return MoveItemOutOfStorage(item.Properties);
	}
	public bool MoveItemOutOfStorage(SerializableSortedStrings item)
	{
		// Only buildings and decorations can be placed. Other tags return false without touching
		// the purchase state.
		if (item["Tag"] != "Building" && item["Tag"] != "Decoration")
		{
			return false;
		}

		// Make it seem to edit mode that we are purchasing an item 0 cost
		MainControlScript.parkSceneController.PurchasePriceType = MainControlScript.CurrencyTypes.RealMoney;
		MainControlScript.parkSceneController.PurchasePrice = 0;

		GameObject newObj = null;
		// A null result means the decoration could not be placed; the method then returns false.
		if ((newObj = LayoutScript.Ref.PurchaseDecoration(item["Guid"], string.Empty)) != null)
		{
			MainControlScript mainControlScript = MainControlScript.Instance;

			//Log Metrics: purchased an item (collection UI)
			Plugins.m.LogMetricGPC2("InventoryItem_Placed", item["Tag"], item["Display Name"], null, null, null, null, null, null, mainControlScript.PlayerXP.ToString(), mainControlScript.PlayerLevel.ToString(), null);

			// Close myself
			CloseButton();

			// Let edit mode take control of things
			MainControlScript.parkSceneController.SelectEditObject(newObj);
			MainControlScript.parkSceneController.EditModeNewPurchase();

			currentCategory = string.Empty;
			return true;
		}

		return false;
	}
}
