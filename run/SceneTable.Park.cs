using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>ParkScene: the park, its top bar and the menus the park holds.</summary>
	static void ParkScene()
	{
		GameObject parkCamera = ParkCamera(Root("Main Camera", typeof(Camera)));
		parkCamera.tag = "MainCamera";
		Root("CameraDragPlane", typeof(BoxCollider));
		GameObject park = Root("ParkScene", typeof(ParkSceneScript), typeof(LayoutScript), typeof(PathNodesManager));
		var parkScript = park.GetComponent<ParkSceneScript>();
		parkScript.OtherNormalModeButtons = Child(park, "OtherNormalModeButtons");
		Child(parkScript.OtherNormalModeButtons, "Anchor Center");
		SplashDooberTemplates(parkScript, Root("UI Root", typeof(UIRoot), typeof(UIPanel)), parkCamera.GetComponent<Camera>());
		parkScript.CharacterContollerPrefab = Player.Prefab("Character Controller");

		GameObject topBar = Child(park, "TopBar", typeof(UIPanel));
		parkScript.LevelText = Child(topBar, "Level", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.XPAmount = Child(topBar, "XP", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.SoftCurrencyText = Child(topBar, "SoftCurrency", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.HardCurrencyText = Child(topBar, "HardCurrency", typeof(UILabel)).GetComponent<UILabel>();

		NoticeMenu();
		// The park's menus: while one of their roots is active, no other menu counts the park as free.
		parkScript.MenuRootsToCheck.Add(TasksMenu());
		parkScript.MenuRootsToCheck.Add(TaskInProgressMenu());
		parkScript.MenuRootsToCheck.Add(ItemLocateMenu());
		GameObject storeRoot = StoreMenu();
		parkScript.MenuRootsToCheck.Add(storeRoot);
		parkScript.MenuRootsToCheck.Add(BuildingUpgradingMenu());
		parkScript.MenuRootsToCheck.Add(ConcessionMenu());
		parkScript.MenuRootsToCheck.Add(TimerSpeedUpMenu());
		parkScript.MenuRootsToCheck.Add(PurchaseConfirmMenu());
		ParkButtons(parkScript, storeRoot.transform.parent.GetComponent<StoreMenuScript>());
		ParkEditing(parkScript);
		MiniGameMenus(parkScript);
		CharacterLocateMenu();
		parkScript.MenuRootsToCheck.Add(LevelUpMenu());
		parkScript.MenuRootsToCheck.Add(CharacterUnlockMenu());
		parkScript.MenuRootsToCheck.Add(QuestCompletedMenu());
		parkScript.MenuRootsToCheck.Add(QuestMenu(Child(parkScript.NormalModeButtons, "Anchor Bottom Left")).menuRoot);
		GameObject root = Menu(typeof(MessagePopupMenu));
		parkScript.MenuRootsToCheck.Add(root);
		Child(root, "TitleText", typeof(UILabel));
		Child(root, "Desc", typeof(UILabel));
		Child(Child(Child(root, "Options", typeof(UIGrid)), "Option Template", typeof(GpcBtn), typeof(BoxCollider)), "Label", typeof(UILabel));
		ParkEvents(parkScript, topBar, root.transform.parent.GetComponent<MessagePopupMenu>());
		parkScript.MenuRootsToCheck.Add(CharacterDialogMenu());
		parkScript.MenuRootsToCheck.Add(CraftingMenu());
		Child(Child(Root("RecipesActiveDisplay", typeof(RecipesActiveDisplay)), "Grid", typeof(UIGrid)), "Template");

		// Willie lives in the park from the start; the tutorial stands him at the beaver dam.
		parkScript.residentCharacterIDs = new[] { "8793dc5f-ab45-461d-a756-e90ad096ee67" };
		parkScript.residentCharacterSpawnPoint = new Vector3(60f, 0f, 50f);
		GameObject uiCommon = Child(park, "uiCommon", typeof(UIPanel)), popup = Child(park, "Popup", typeof(UIPanel));
		parkScript.allUi = new[] { uiCommon, parkScript.NormalModeButtons, parkScript.EditModeButtons, topBar, popup };
		ParkTutorial(parkScript, uiCommon, popup);
	}

	/// <summary>The cooking menu a Kitchen opens: a row per recipe under its title.</summary>
	static GameObject CraftingMenu()
	{
		GameObject root = Menu(typeof(CraftingMenu));
		Child(root, "TitleText", typeof(UILabel));
		Child(Child(Child(root, "ScrollParent", typeof(UIPanel), typeof(UIDraggablePanel)), "Grid", typeof(UIGrid)), "ItemTemplate");
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>The park's view: a perspective camera 30 up, looking down at 45 degrees over the middle of the land.</summary>
	internal static GameObject ParkCamera(GameObject camera)
	{
		camera.GetComponent<Camera>().orthographic = false;
		camera.transform.position = new Vector3(75f, 30f, 45f);
		camera.transform.eulerAngles = new Vector3(45f, 0f, 0f);
		return camera;
	}

	/// <summary>A menu's object, named after its type, and the MenuRoot it shows and hides (returned).</summary>
	static GameObject Menu(Type type)
	{
		GameObject menuRoot = Child(Root(type.Name, type, typeof(UIPanel)), "MenuRoot");
		menuRoot.transform.parent.GetComponent<MenuScript>().menuRoot = menuRoot;
		return menuRoot;
	}

	/// <summary>A scrolled row of items: a draggable panel with its scroll bar, over a UIGrid holding the item template.</summary>
	static UIDraggablePanel ScrollList(GameObject parent, out GameObject itemTemplate)
	{
		var panel = Child(parent, "Scroll Panel", typeof(UIPanel), typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
		panel.horizontalScrollBar = Child(parent, "Scroll Bar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		itemTemplate = Child(Child(panel, "Grid", typeof(UIGrid)), "ItemTemplate");
		return panel;
	}

	/// <summary>The level-up menu: the level reached, the row of what it unlocks, and the button that closes it.</summary>
	static GameObject LevelUpMenu()
	{
		GameObject root = Menu(typeof(LevelUpMenuScript));
		var menu = root.transform.parent.GetComponent<LevelUpMenuScript>();
		menu.LevelText = Child(root, "LevelText", typeof(UILabel)).GetComponent<UILabel>();
		ScrollList(root, out GameObject item);
		Child(item, "ItemName", typeof(UILabel));
		Child(item, "ItemIcon", typeof(UITexture));
		Child(Child(item, "Character"), "CharacterIcon", typeof(UITexture));
		var close = Child(root, "CloseButton", typeof(UIButtonMessage), typeof(BoxCollider)).GetComponent<UIButtonMessage>();
		close.target = menu.gameObject;
		close.functionName = "CloseButton";
		return root;
	}
}
