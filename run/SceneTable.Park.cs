using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>ParkScene: the park, its top bar and the menus the park holds.</summary>
	static void ParkScene()
	{
		Root("Main Camera", typeof(Camera)).tag = "MainCamera";
		Root("CameraDragPlane", typeof(BoxCollider));
		GameObject park = Root("ParkScene", typeof(ParkSceneScript), typeof(LayoutScript), typeof(PathNodesManager));
		var parkScript = park.GetComponent<ParkSceneScript>();
		parkScript.OtherNormalModeButtons = Child(park, "OtherNormalModeButtons");
		Child(parkScript.OtherNormalModeButtons, "Anchor Center");
		parkScript.EditModeButtons = Child(park, "EditModeButtons");
		Child(parkScript.EditModeButtons, "Normal");
		Child(parkScript.EditModeButtons, "Purchase");

		GameObject topBar = Child(park, "TopBar", typeof(UIPanel));
		parkScript.LevelText = Child(topBar, "Level", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.XPAmount = Child(topBar, "XP", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.SoftCurrencyText = Child(topBar, "SoftCurrency", typeof(UILabel)).GetComponent<UILabel>();
		parkScript.HardCurrencyText = Child(topBar, "HardCurrency", typeof(UILabel)).GetComponent<UILabel>();

		Each(typeof(StoreMenuScript), typeof(NoticeMenuScript), typeof(BuildingUpgradingMenuScript),
			typeof(ConcessionMenuScript), typeof(ExpansionMenuScript), typeof(SellMenuScript), typeof(TasksMenuScript),
			typeof(CharacterUnlockMenu), typeof(LevelUpMenuScript), typeof(InventoryStorageMenu), typeof(MessagePopupMenu));
	}
}
