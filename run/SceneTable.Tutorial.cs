using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// ParkSceneTutorial: a Tutorial for each step, each with its text, its arrow and its dimmer. A step shows once the
	/// steps before it (its prerequisites) are done; a step that only talks closes with a tap on the screen
	/// (tapToClose). The buttons a step waits for are set here where its code does not set them. The props and
	/// prefabs the steps load are registered with the park's.
	/// </summary>
	static void ParkTutorial(ParkSceneScript park, GameObject uiCommon, GameObject popup)
	{
		GameObject root = Root("ParkSceneTutorial", typeof(ParkSceneTutorial), typeof(Camera), typeof(UICamera), typeof(UIPanel));
		var tutorial = root.GetComponent<ParkSceneTutorial>();
		tutorial.allUi = new[] { uiCommon, park.NormalModeButtons, park.EditModeButtons, park.LevelText.transform.parent.gameObject, popup };
		tutorial.placeBuildingHighlightPrefab = Player.Prefab("Placement Highlight");
		tutorial.pathPlacementInidcatorPrefab = Player.Prefab("Path Placement Indicator");
		tutorial.beaverDamExplosionPrefab = Player.Prefab("Beaver Dam Explosion");

		Tutorial last = null;
		Tutorial Step(string name, string text, params GpcBtn[] buttons)
		{
			last = TutorialStep(root, name, text, last);
			last.buttonsToPress.AddRange(buttons);
			return last;
		}
		Step("Tutorial_Initial1", "A beaver dam has flooded the pond. Tap Willie.");
		Step("Tutorial_Initial2", "Willie has a quest for you. Tap the quest button.");
		Step("Tutorial_Initial3", "Tap Willie's quest.");
		Step("Tutorial_Initial4", "Close the quest and get to work.");
		Step("Tutorial_Initial5", "Tap Willie.");
		Step("Tutorial_Initial6", "Start Willie's task.");
		Step("Tutorial_Initial7", "The dam is gone. Tap the store.");
		Step("Tutorial_Initial8", "Buy the Duck Call Factory.");
		Step("Tutorial_Initial9", "Drag the factory onto the marked spot.");
		Step("Tutorial_Initial10", "Tap the check mark to build it.");
		Step("Tutorial_Initial11", "Jase has come with the factory. Tap Jase.");
		Step("Tutorial_Initial12", "Jase needs a duck call. Tap it to see where to find one.");
		Step("Tutorial_Initial13", "Willie carves duck calls. Tap Find.");
		Step("Tutorial_Initial14a", "Each task can bring an item. Tap to go on.").tapToClose = true;
		Step("Tutorial_Initial14", "Start the task.");
		Step("Tutorial_Initial15", "Jase can join now. Tap Jase.");
		Step("Tutorial_Initial16", "Hand in the duck call.");
		Step("Tutorial_Paths1", "Visitors need paths. Tap Edit.", park.btn_Edit);
		Step("Tutorial_Paths2", "Tap Paths.", park.btnEdit_EditPaths);
		Step("Tutorial_Paths3", "Drag the path onto the marked spot.");
		Step("Tutorial_Paths4", "Tap the check mark.", park.btnEditPaths_Confirm);
		Step("Tutorial_Paths5", "Tap the arrow to lay the path over the marks.");
		Step("Tutorial_Paths6", "Tap the check mark to keep the path.", park.btnEditPaths_Confirm);
		Step("Tutorial_Initial17", "Tap the store.");
		Step("Tutorial_Initial18", "Tap Buildings.");
		Step("Tutorial_Initial19", "Buy the Fishing Hole.");
		Step("Tutorial_Initial20", "Place it with the check mark, then tap it.");
		Tutorial initialEnd = Step("Tutorial_Initial21", "Willie gave you the gold coins: finish it now.");

		// The feature tutorials, each once the park tutorial is done and its own step before it.
		last = initialEnd;
		Step("Tutorial_QuestIcon1", "Someone has a quest for you. Tap them.");
		last = initialEnd;
		Step("Tutorial_MiniGame1", "Your Duck Blind is ready. Tap it.");
		Step("Tutorial_MiniGame2", "Tap Play to go hunting.");
		last = initialEnd;
		Step("Tutorial_LandExpansion0", "Willie wants more land. Tap to go on.").tapToClose = true;
		Step("Tutorial_LandExpansion1", "Tap the land to clear it.");
		Step("Tutorial_LandExpansion2", "Tap Yes to buy the land.");
	}

	/// <summary>A tutorial step: its text, the arrow that points at what to tap and the dimmer behind it.</summary>
	static Tutorial TutorialStep(GameObject parent, string name, string text, Tutorial prerequisite)
	{
		var tutorial = Child(parent, name, typeof(Tutorial)).GetComponent<Tutorial>();
		Child(tutorial, "Text", typeof(UILabel)).GetComponent<UILabel>().text = text;
		Child(tutorial, "Arrow Pointing", typeof(UISprite));
		Child(tutorial, "Dimmer", typeof(UISprite));
		if (prerequisite != null) tutorial.prerequisites.Add(prerequisite);
		return tutorial;
	}

	/// <summary>The props and marks the park tutorial loads (Buildings/ props and its prefab fields); blank art.</summary>
	static void RegisterTutorialProps()
	{
		foreach (string prop in new[] { "beaver-dam-busters", "Tutorial Buildings" })
			Player.RegisterPrefab(ToolHelper.dirBuildings + prop, () => Root(prop));
		// The spot the first building goes on, coloured green once the building is there.
		Player.RegisterPrefab("Placement Highlight", () => Root("Placement Highlight", typeof(MeshRenderer)));
		Player.RegisterPrefab("Path Placement Indicator", () => Root("Path Placement Indicator"));
		Player.RegisterPrefab("Beaver Dam Explosion", () => Root("Beaver Dam Explosion"));
		Player.RegisterPrefab("DuckShootTutorial", DuckShootTutorialPrefab);
	}

	/// <summary>
	/// HuntController loads DuckShootTutorial into the hunt: start the hunt, shoot, use a duck call, and at the results
	/// open a prize and collect. Steps 5 and 8 stay hidden until the hunt calls for them.
	/// </summary>
	static GameObject DuckShootTutorialPrefab()
	{
		GameObject root = Root("DuckShootTutorial", typeof(DuckShootTutorial));
		Tutorial first = TutorialStep(root, "Tutorial Duck Shoot 1", "Tap Start Hunt.", null);
		Tutorial shoot = TutorialStep(root, "Tutorial Duck Shoot 4", "Turn to a duck and tap Fire. Tap to go on.", first);
		shoot.tapToClose = true;
		TutorialStep(root, "Tutorial Duck Shoot 5", "Missed! Ducks that get away are gone for good.", null).tapToClose = true;
		TutorialStep(root, "Tutorial Duck Shoot 7", "Here is a free duck call. Tap it to blow up the ducks in view.", shoot);
		Tutorial results = TutorialStep(root, "Tutorial Duck Shoot 8", "Points open prizes. Here's a head start. Tap to go on.", null);
		results.tapToClose = true;
		Tutorial prize = TutorialStep(root, "Tutorial Duck Shoot 9", "Tap the crate to open your prize.", results);
		TutorialStep(root, "Tutorial Duck Shoot 10", "Tap Collect to take your winnings home.", prize).tapToClose = true;
		return root;
	}

	/// <summary>CharacterDialogMenu: the two characters talking, who speaks and what, the next and skip buttons.</summary>
	static GameObject CharacterDialogMenu()
	{
		GameObject root = Menu(typeof(CharacterDialogMenu));
		Child(root, "LeftCharacterRoot");
		Child(root, "RightCharacterRoot");
		Child(root, "SpeakerName", typeof(UILabel));
		Child(root, "DialogText", typeof(UILabel));
		CodeButton(root, "NextButton");
		CodeButton(root, "SkipDialogButton");
		return root;
	}
}
