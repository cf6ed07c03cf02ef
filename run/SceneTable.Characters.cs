using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>The "Prefab" of each Group_Characters item, under Character Prefabs/.</summary>
	static readonly string[] CharacterPrefabs = { "Willie", "Earl", "Maggie", "Duckling", "Jase", "Bob" };

	/// <summary>
	/// A park character: the controller the park spawns (ParkSceneScript.CharacterContollerPrefab: ddCharacter walking
	/// with ParkWalkerScript, its overhead indicators and the moves it plays when a task is collected), the model
	/// holder it loads (ddCharacterModel) and each character's look, whose model (AssetResources.Assets[0]) carries
	/// the Animator; and the scene part of a task (Character Tasks/), where the character goes to work.
	/// </summary>
	static void RegisterCharacters()
	{
		Player.RegisterPrefab("Character Controller", () =>
		{
			GameObject controller = Root("Character Controller", typeof(CapsuleCollider), typeof(ddCharacter), typeof(ParkWalkerScript), typeof(AstarAIScript));
			var character = controller.GetComponent<ddCharacter>();
			character.secondaryCollider = Child(controller, "secondaryCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
			character.myUiRoot = Child(controller, "myUiRoot", typeof(UIPanel)).transform;
			foreach (string indicator in new[] { "lock", "busy", "collect", "exclamation", "newTask" })
				Child(character.myUiRoot, indicator, typeof(UISprite));
			var busyTimer = Child(character.myUiRoot.Find("busy"), "Timerbar", typeof(TimerBarScript)).GetComponent<TimerBarScript>();
			busyTimer.time = Child(busyTimer, "Time", typeof(UILabel)).GetComponent<UILabel>();
			character.TaskCompleteAnimData = new[] { "Cheer", "Wave", "Nod" }
				.Select(name => new ddAnimData { name = name, anim = ddCharAnims.Emote, duration = new[] { 1f } }).ToArray();
			return controller;
		});
		Player.RegisterPrefab("ddCharacterModel", () =>
		{
			GameObject model = Root("ddCharacterModel", typeof(ddCharacterModel));
			Child(model, "character_shadow");
			return model;
		});
		foreach (string prefab in CharacterPrefabs)
		{
			Player.RegisterPrefab(ToolHelper.dirCharacters + prefab, () =>
			{
				GameObject look = Root(prefab, typeof(AssetResources));
				GameObject model = Root(prefab + " Model", typeof(Animator));
				Child(model, "BONE_bip");
				look.GetComponent<AssetResources>().Assets.Add(model);
				return look;
			});
		}
		// Carve Duck Calls: the character walks to the duck call truck behind the factory.
		Player.RegisterPrefab(ToolHelper.dirCharacterTasks + "DuckCallTruck", () =>
		{
			GameObject truck = Root("DuckCallTruck", typeof(CharacterTask_GoToVehicleThenMoveAroundTown));
			truck.transform.position = new Vector3(70f, 0f, 60f);
			return truck;
		});
	}

	/// <summary>The tray with an icon for each character in the park.</summary>
	static void CharacterLocateMenu()
	{
		GameObject root = Root("CharacterLocateMenu", typeof(CharacterLocateMenu), typeof(UIPanel));
		GameObject template = Child(Child(Child(root, "ScrollParent"), "Grid", typeof(UIGrid)), "CharacterTemplate", typeof(GpcBtn), typeof(BoxCollider));
		Child(template, "Icon", typeof(UITexture));
		Child(Child(template, "ScaleFix"), "BackGround", typeof(UISprite));
	}

	/// <summary>A character's tasks: a row for each, with its rewards, time and level, and its start button.</summary>
	static GameObject TasksMenu()
	{
		GameObject root = Menu(typeof(TasksMenuScript));
		var menu = root.transform.parent.GetComponent<TasksMenuScript>();
		menu.labelCharacterName = Child(root, "CharacterName", typeof(UILabel)).GetComponent<UILabel>();
		menu.labelMenuDesc = Child(root, "MenuDesc", typeof(UILabel)).GetComponent<UILabel>();
		menu.menuPanel = Child(root, "Panel", typeof(UIPanel)).GetComponent<UIPanel>();
		menu.ScrollParent = Child(menu.menuPanel, "ScrollParent", typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
		GameObject row = menu.ItemTemplate = Child(Child(menu.ScrollParent, "Table", typeof(GPCUITable)), "ItemTemplate");
		foreach (string part in new[] { "BG Small", "BG Large", "uiLocked", "Label Chance", "Chance Item", "Required Item" }) Child(row, part);
		foreach (string label in new[] { "Name", "MinutesToComplete", "Level Unlocked", "XP Reward", "CurrencyReward", "Chance", "Label Req Item Name" })
			Child(row, label, typeof(UILabel));
		foreach (string icon in new[] { "CurrencyIcon", "Chance Icon", "RarityCircle", "Required Icon" }) Child(row, icon, typeof(UITexture));
		CodeButton(Child(row, "uiUnLocked"), "StartButton");
		MessageButton(Child(root, "Anchor Right"), "CloseButton", menu, "CloseButton");
		return root;
	}

	/// <summary>A running task: the character, the task, its time left with speed-up and complete-now, and its rewards.</summary>
	static GameObject TaskInProgressMenu()
	{
		GameObject root = Menu(typeof(TaskInProgressMenu));
		foreach (string label in new[] { "Character Name", "Desc" }) Child(root, label, typeof(UILabel));
		TimerWithSpeedUps(root);
		GameObject currency = Child(root, "CurrencyReward");
		Child(currency, "Amount", typeof(UILabel));
		Child(currency, "Icon", typeof(UITexture));
		Child(Child(root, "XP_Reward"), "Amount", typeof(UILabel));
		GameObject drops = Child(root, "DropChances");
		Child(drops, "Chance Icon", typeof(UITexture));
		Child(drops, "ChancePer", typeof(UILabel));
		Child(drops, "RarityCircle", typeof(UITexture));
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>A locked character: what it needs, a row for each part with its progress, submit and where to find it.</summary>
	static GameObject CharacterUnlockMenu()
	{
		GameObject root = Menu(typeof(CharacterUnlockMenu));
		Child(root, "TitleText", typeof(UILabel));
		Child(root, "Icon", typeof(UITexture));
		GameObject row = Child(Child(root, "Grid", typeof(UIGrid)), "ItemTemplate");
		foreach (string label in new[] { "Name", "Amount" }) Child(row, label, typeof(UILabel));
		foreach (string icon in new[] { "Icon", "RarityCircle" }) Child(row, icon, typeof(UITexture));
		Child(row, "Completed");
		CodeButton(row, "SubmitButton");
		CodeButton(row, "ItemInfoButton");
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>Where an item drops, a row for each place with its find button, and the row that buys it.</summary>
	static GameObject ItemLocateMenu()
	{
		GameObject root = Menu(typeof(ItemLocateMenu));
		var menu = root.transform.parent.GetComponent<ItemLocateMenu>();
		Child(root, "TitleText", typeof(UILabel));
		GameObject grid = Child(Child(root, "ScrollParent", typeof(UIDraggablePanel)), "Grid", typeof(UIGrid));
		GameObject buy = Child(grid, "PurchaseItem");
		Set(menu, "purchaseItem", buy.transform);
		Child(buy, "Icon", typeof(UITexture));
		Child(buy, "CurrencyIcon", typeof(UITexture));
		foreach (string label in new[] { "Cost", "Quantity" }) Child(buy, label, typeof(UILabel));
		MessageButton(buy, "Minus", menu, "MinusButton");
		MessageButton(buy, "Plus", menu, "PlusButton");
		MessageButton(buy, "Buy", menu, "PurchaseItem");
		GameObject row = Child(grid, "ItemTemplate");
		Child(row, "Desc", typeof(UILabel));
		Child(row, "Icon", typeof(UITexture));
		Child(row, "padlock");
		CodeButton(row, "FindItem");
		MessageButton(root, "CloseButton", menu, "CloseButton");
		return root;
	}
}
