/*
 * Builds the park's editing interface and the menus it opens. ParkEditing puts the edit and
 * inventory buttons in the store button's parent, and puts the sell, storage, edit-paths and done
 * buttons on the edit bar. It builds the path editor's panel and its four arrows on the
 * PathNodesManager, and registers the sell, storage and expansion menu roots in MenuRootsToCheck.
 * It reads park.btn_Store and park.EditModeButtons, so both must already exist when ParkEditing
 * runs. SellMenu and InventoryStorageMenu return their menu components, while ExpansionMenu
 * returns its MenuRoot.
 */
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// Editing the park: the edit and inventory buttons, the edit bar's sell, store, paths and done buttons, the
	/// path editor's buttons and arrows, and the menus they open.
	/// </summary>
	static void ParkEditing(ParkSceneScript park)
	{
		// The edit and inventory buttons join the store button's parent, so btn_Store must be
		// created before this method runs.
		GameObject anchor = park.btn_Store.transform.parent.gameObject;
		park.btn_Edit = MessageButton(anchor, "btn_Edit", park, "EditButton", typeof(GpcBtn)).GetComponent<GpcBtn>();

		// The sell, storage and edit-paths buttons go under the edit bar's Normal child, while
		// Done goes directly on EditModeButtons.
		GameObject normal = park.EditModeButtons.FindRecursive("Normal").gameObject;
		var sell = SellMenu();
		park.btnEdit_Sell = MessageButton(normal, "btnEdit_Sell", sell, "OpenMenu", typeof(GpcBtn)).GetComponent<GpcBtn>();
		// One storage menu serves two buttons: the inventory button opens it, and the edit bar's
		// storage button sends StoreCurrentEditObjButton to it.
		var storage = InventoryStorageMenu();
		park.btn_inventory = MessageButton(anchor, "btn_inventory", storage, "OpenMenu", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btnEdit_Storage = MessageButton(normal, "btnEdit_Storage", storage, "StoreCurrentEditObjButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btnEdit_EditPaths = MessageButton(normal, "btnEdit_EditPaths", park, "EditPathsButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		MessageButton(park.EditModeButtons, "Done Button", park, "CancelAndConfirmEditButton");
		// Sell and storage return components, so their menuRoot is added; ExpansionMenu already
		// returns its root and has no button here.
		park.MenuRootsToCheck.AddRange(new[] { sell.menuRoot, storage.menuRoot, ExpansionMenu() });

		var paths = park.GetComponent<PathNodesManager>();
		paths.directionalArrowsRoot = Child(park, "DirectionalArrows", typeof(UIPanel)).transform;
		// Arrow0 .. Arrow3 stand a tile forward, right, back and left of the last tile.
		Vector3[] ways = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
		for (int i = 0; i < 4; i++)
		{
			// For example, i = 2 picks Vector3.back, so Arrow2 sits at local (0, 0, -3).
			GameObject arrow = Child(paths.directionalArrowsRoot, "Arrow" + i, typeof(BoxCollider));
			arrow.transform.localPosition = ways[i] * 3f;
			Child(arrow, "Image", typeof(UITexture));
		}
		paths.uiEditMode = Child(park, "uiEditPaths", typeof(UIPanel)).transform;
		// The path editor's panel is also the park's PathsModeButtons, so the park and the
		// PathNodesManager share one object.
		park.PathsModeButtons = paths.uiEditMode.gameObject;
		// Cancel, confirm and delete send to the PathNodesManager, but their GpcBtn handles are
		// stored on the park script.
		park.btnEditPaths_Cancel = MessageButton(paths.uiEditMode.gameObject, "Cancel Button", paths, "CancelButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btnEditPaths_Confirm = MessageButton(paths.uiEditMode.gameObject, "Confirm Button", paths, "ConfirmButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btnEditPaths_Delete = MessageButton(paths.uiEditMode.gameObject, "Delete Button", paths, "DeletePathsButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		paths.EditOptions = Child(paths.uiEditMode, "EditOptions");
		Child(paths.EditOptions, "bg", typeof(UIFollowTarget));
	}

	/// <summary>Selling the selected object: what it brings, yes and close.</summary>
	static SellMenuScript SellMenu()
	{
		GameObject root = Menu(typeof(SellMenuScript));
		var menu = root.transform.parent.GetComponent<SellMenuScript>();
		foreach (string label in new[] { "Desc", "SellPrice" }) Child(root, label, typeof(UILabel));
		Child(root, "CurrencyIcon", typeof(UITexture));
		MessageButton(root, "YesButton", menu, "YesButton");
		MessageButton(root, "CloseButton", menu, "CloseButton");
		return menu;
	}

	/// <summary>The stored objects and items: a tab for each kind and a button for each stored thing.</summary>
	static InventoryStorageMenu InventoryStorageMenu()
	{
		GameObject root = Menu(typeof(InventoryStorageMenu));
		var menu = root.transform.parent.GetComponent<InventoryStorageMenu>();
		MessageButton(root, "CloseButton", menu, "CloseButton");
		GameObject tabs = Child(root, "CategoryButtons");
		foreach (string kind in new[] { "Buildings", "Decorations", "Items", "Events" })
		{
			// For kind "Items", this makes ButtonItems, which sends ItemsButton to the menu, with
			// NewItemIndicator_Items under it.
			GameObject tab = MessageButton(tabs, "Button" + kind, menu, kind + "Button", typeof(GpcBtn));
			Child(tab, "SelectionIndicator");
			Child(tab, "NewItemIndicator_" + kind);
		}
		// This is set after the loop, once the tabs object holds all four tabs.
		Set(menu, "categoryButtonsRoot", tabs.transform);
		var panel = ScrollList(root, out GameObject template);
		Set(menu, "dragPanel", panel);
		// ScrollList puts the template directly under the grid, so the template's parent carries
		// the UIGrid.
		Set(menu, "grid", template.transform.parent.GetComponent<UIGrid>());
		Set(menu, "template", template.transform);
		GameObject empty = Child(root, "EmptyLabel", typeof(UILabel));
		empty.GetComponent<UILabel>().text = "Nothing in storage";
		Set(menu, "emptyLabel", empty.transform);
		// ScrollList makes a bare template; these two components make it a tappable button.
		template.AddComponent<GpcBtn>();
		template.AddComponent<BoxCollider>();
		foreach (string label in new[] { "Title", "Quantity" }) Child(template, label, typeof(UILabel));
		foreach (string icon in new[] { "Icon", "IconOnCircle", "EventCurrencyIcon" }) Child(template, icon, typeof(UITexture));
		Child(template, "RarityCircle", typeof(UISprite));
		Child(Child(template, "uiCharacterBuilding"), "CharacterIcon", typeof(UITexture));
		Child(template, "uiNotCharacterBuilding");
		return menu;
	}

	/// <summary>A land plot's menu: can't be bought yet, or clearing with its time left, speed-up and complete-now.</summary>
	static GameObject ExpansionMenu()
	{
		GameObject root = Menu(typeof(ExpansionMenuScript));
		Child(Child(root, "uiInvalidPurchase"), "Desc", typeof(UILabel)).GetComponent<UILabel>().text = "This land isn't next to yours yet";
		// Only the valid-purchase part gets the timer with its speed-ups; the invalid part only
		// shows its message.
		TimerWithSpeedUps(Child(root, "uiValidPurchase"));
		// CloseButton goes to the menu's own object, which holds ExpansionMenuScript, not to
		// MenuRoot.
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}
}
