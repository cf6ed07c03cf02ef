using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// The quests: the tray of accepted quests that the park's Quest Button slides in and out (outside the menu's
	/// root, so a quest in it is tapped while the menu is closed), and the menu that shows a quest's objectives.
	/// </summary>
	static QuestMenu QuestMenu(GameObject questButtonAnchor)
	{
		GameObject root = Menu(typeof(QuestMenu));
		var menu = root.transform.parent.GetComponent<QuestMenu>();
		Child(root, "QuestName", typeof(UILabel));
		GameObject objective = Child(Child(Child(root, "ScrollParentObjectives", typeof(UIPanel), typeof(UIDraggablePanel)), "Grid", typeof(UIGrid)), "ObjectiveTemplate");
		foreach (string label in new[] { "ObjectiveText", "ItemQuantity" }) Child(objective, label, typeof(UILabel));
		foreach (string state in new[] { "Locked", "Unlocked", "Completed", "Incomplete" }) Child(objective, state);
		Child(CodeButton(objective, "DoObjectiveButton"), "Text", typeof(UILabel));
		GpcBtn info = CodeButton(objective, "ItemInfoBtn");
		Child(info, "ItemIcon", typeof(UITexture));
		Child(info, "RarityCircle", typeof(UITexture));
		MessageButton(root, "CloseButton", menu, "CloseButton", typeof(GpcBtn));

		GameObject tray = Child(menu, "ActiveQuestsTable", typeof(UIPanel));
		GameObject quest = Child(Child(Child(tray, "ScrollParentQuests", typeof(UIDraggablePanel)), "Grid", typeof(UIGrid)), "QuestTemplate", typeof(GpcBtn), typeof(BoxCollider));
		Child(quest, "Icon", typeof(UITexture));
		Child(quest, "check");
		Child(tray, "NoQuestsLabel", typeof(UILabel)).GetComponent<UILabel>().text = "No quests";
		Child(tray, "QuestTouchBlocker");

		GameObject button = MessageButton(questButtonAnchor, "Quest Button", menu, "ToggleQuestsVisible", typeof(GpcBtn));
		menu.indicatorRoot = Child(button, "indicator").transform;
		Child(Child(menu.indicatorRoot, "Count"), "NumAcceptedQuests", typeof(UILabel));
		menu.indicatorAnyQuestHasCheckMark = Child(button, "exclamation").transform;
		return menu;
	}

	/// <summary>A completed quest: its name and icon, and a row for each reward.</summary>
	static GameObject QuestCompletedMenu()
	{
		GameObject root = Menu(typeof(QuestCompletedMenu));
		Child(root, "QuestName", typeof(UILabel));
		Child(root, "Icon", typeof(UITexture));
		GameObject reward = Child(Child(root, "Grid", typeof(UIGrid)), "RewardTemplate");
		Child(reward, "Icon", typeof(UITexture));
		Child(reward, "Amount", typeof(UILabel));
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>
	/// The pop-ups a reward flies in (ParkSceneScript.splashDooberTemplate and the perfect one), under the UI root:
	/// the reward's icon, amount, name and rarity, on a circle of its rarity, seen from the park's camera.
	/// </summary>
	static void SplashDooberTemplates(ParkSceneScript park, GameObject uiRoot, Camera parkCamera)
	{
		SplashDooberScript Template(string name)
		{
			var doober = Child(uiRoot, name, typeof(SplashDooberScript), typeof(Animation)).GetComponent<SplashDooberScript>();
			doober.attachObjCamera = parkCamera;
			// A tap on a waiting pop-up sends it on to the top bar.
			doober.gameObject.AddComponent<BoxCollider>();
			var tap = doober.gameObject.AddComponent<UIButtonMessage>();
			tap.target = doober.gameObject;
			tap.functionName = "OnGotClicked";
			doober.Icon = Child(doober, "Icon", typeof(UITexture)).transform;
			doober.AmountText = Child(doober, "AmountText", typeof(UILabel)).GetComponent<UILabel>();
			doober.NameText = Child(doober, "NameText", typeof(UILabel)).GetComponent<UILabel>();
			doober.RarityText = Child(doober, "RarityText", typeof(UILabel)).GetComponent<UILabel>();
			GameObject circles = Child(doober, "Rarity Circles");
			foreach (string rarity in new[] { "common", "uncommon", "rare" }) Child(circles, rarity, typeof(UISprite));
			Child(circles, "Circle Highlight Effect", typeof(UISprite));
			return doober;
		}
		park.splashDooberTemplate = Template("SplashDoober");
		park.splashDooberPerfectTemplate = Template("SplashDooberPerfect");
	}
}
