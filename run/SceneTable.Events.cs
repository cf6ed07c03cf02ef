/*
 * Builds the objects that live and micro events need, each under the name the game asks for.
 * RegisterEvents adds three prefab builders; the duckling swarm's builder fetches the swarm
 * creature through Player.Prefab when it runs, so each spawned duckling is that creature.
 * ParkEvents runs during ParkScene, after the park's message popup is built, because it hangs the
 * prize template under that popup's menu root. It also wires the top bar, puts the event's map
 * spot on the ground and adds the live event menu that EventStartMenu builds to the park's menu
 * roots.
 */
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// What live and micro events bring to the park: the building of the Harvest Festival (Event Buildings/, with
	/// the event's character at its door), the Runaway Ducklings (Micro Events/) and the ducklings they send out.
	/// </summary>
	static void RegisterEvents()
	{
		Player.RegisterPrefab("Event Buildings/AcornStand", () =>
		{
			GameObject stand = Root("AcornStand", typeof(ddBuilding));
			// The pivot is a child of the stand, so it moves with the building wherever the event
			// places it.
			stand.GetComponent<ddBuilding>().characterHomePivot = Child(stand, "characterHomePivot").transform;
			return stand;
		});
		Player.RegisterPrefab("Swarm Creature", () =>
		{
			// This is the same body as the character controller: a capsule, a walker and the A*
			// mover, plus the secondary box collider, but with ddCharacterSwarm in place of
			// ddCharacter.
			GameObject creature = Root("Swarm Creature", typeof(CapsuleCollider), typeof(ddCharacterSwarm), typeof(ParkWalkerScript), typeof(AstarAIScript));
			creature.GetComponent<ddCharacterSwarm>().secondaryCollider = Child(creature, "secondaryCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
			return creature;
		});
		Player.RegisterPrefab(ToolHelper.dirMicroEvents + "Duckling Swarm", () =>
		{
			GameObject swarm = Root("Duckling Swarm", typeof(zombieEventManager));
			// The container holds the prefab object itself, not an instance. It is fetched when
			// the swarm is built rather than when it is registered.
			swarm.GetComponent<zombieEventManager>().npcPrefabContainer = Player.Prefab("Swarm Creature");
			return swarm;
		});
	}

	/// <summary>
	/// The park's side of events: where an event's building stands, the top bar's event currencies, the countdown
	/// icons, the event's menu, the micro event's start menu and the prize panel of a reward popup.
	/// </summary>
	static void ParkEvents(ParkSceneScript park, GameObject topBar, MessagePopupMenu popup)
	{
		park.topBarPanel = topBar.GetComponent<UIPanel>();
		GameObject currency = Child(Child(topBar, "Currencies", typeof(UIGrid)), "CurrencyTemplate");
		Child(currency, "GettCurrency");
		Child(currency, "Icon", typeof(UITexture));
		Child(currency, "CurrencyAmount", typeof(UILabel));
		// The template is set inactive as soon as it is built.
		currency.SetActive(false);

		GameObject spot = Root("EventMapLocation", typeof(EventMapLocation));
		// y is 0, the ground height shared by the park's other placed objects.
		spot.transform.position = new Vector3(90f, 0f, 90f);
		Child(Child(spot, "EventActiveRoot"), "BuildingSpawn");
		Child(spot, "EventInactiveRoot");
		CodeButton(spot, "EventButton");

		GameObject countdowns = Child(Root("SharedEventsActiveDisplay", typeof(SharedEventsActiveDisplay), typeof(UIPanel)), "Grid", typeof(UIGrid));
		// CodeButton returns the button's component, so .gameObject is needed to parent the icon
		// and timer under it.
		GameObject countdown = CodeButton(countdowns, "Template").gameObject;
		Child(countdown, "Icon", typeof(UITexture));
		Child(countdown, "TimerBar", typeof(TimerBarScript));

		// Adding the root means that while this menu is open, the park is not counted as free.
		park.MenuRootsToCheck.Add(EventStartMenu());

		GameObject micro = Menu(typeof(MicroEventStartMenu));
		foreach (string label in new[] { "TitleText", "Desc" }) Child(micro, label, typeof(UILabel));
		Child(micro, "Icon", typeof(UITexture));
		MessageButton(micro, "CloseButton", micro.transform.parent, "CloseButton");

		// The template goes under the popup's own MenuRoot, which was set when Menu built it in
		// ParkScene.
		popup.itemTemplate = Child(popup.menuRoot, "PrizeTemplate");
		GameObject prize = Child(popup.itemTemplate, "EventPrize");
		Child(prize, "Icon", typeof(UITexture));
		Child(prize, "ItemDesc", typeof(UILabel));
	}

	/// <summary>A live event's menu: the intro with its start button, and the main page with the prizes and the event's store.</summary>
	static GameObject EventStartMenu()
	{
		GameObject root = Menu(typeof(EventStartMenu));
		// Menu returns the MenuRoot, so the menu's component is looked up on its parent.
		var menu = root.transform.parent.GetComponent<EventStartMenu>();
		GameObject stage = Child(root, "3dRoot");
		Child(stage, "CharacterRoot");
		// The stage and both cameras are written through Set by member name.
		Set(menu, "_3dRoot", stage.transform);
		Set(menu, "_3dIntroCam", Child(stage, "IntroCam").transform);
		Set(menu, "_3dMainCam", Child(stage, "MainCam").transform);

		// The intro page and the main page are sibling children of the same MenuRoot.
		GameObject intro = Child(root, "uiIntro");
		foreach (string label in new[] { "TitleText", "Desc", "CharacterName", "Bullet 1 Text", "Bullet 2 Text" }) Child(intro, label, typeof(UILabel));
		foreach (string icon in new[] { "Bullet 1 Icon", "Bullet 2 Icon" }) Child(intro, icon, typeof(UITexture));
		Child(intro, "TimerBar", typeof(TimerBarScript));
		MessageButton(intro, "StartButton", menu, "StartEventButton");

		GameObject main = Child(root, "uiMain");
		foreach (string label in new[] { "Event Name", "Event Desc", "Collect Info", "Progress Text", "Amount", "Progress Value" }) Child(main, label, typeof(UILabel));
		foreach (string icon in new[] { "CharacterBackground", "Rewards Icon", "Currency Icon" }) Child(main, icon, typeof(UITexture));
		Child(main, "Progress Fill Bar", typeof(UISprite));
		Child(main, "Timer", typeof(TimerBarScript));
		MessageButton(main, "EventStoreButton", menu, "OnOpenEventStore");
		GameObject reward = Child(Child(main, "Rewards", typeof(UIGrid)), "RewardTemplate");
		// Only the reward template's transform is handed to the menu. Its labels, icons and lock
		// are children of it, so they are found under whatever row the menu makes from it.
		Set(menu, "uiMainRewardTemplate", reward.transform);
		foreach (string label in new[] { "Currency Reward Amount", "Currency Required", "RewardName" }) Child(reward, label, typeof(UILabel));
		foreach (string icon in new[] { "Icon", "Currency Reward Icon" }) Child(reward, icon, typeof(UITexture));
		foreach (string part in new[] { "Fill", "Completed" }) Child(reward, part);
		Child(reward, "Lock", typeof(Animation));
		Child(reward, "SlotGlow", typeof(TweenRotation));
		foreach (string sprite in new[] { "RewardlightPaper", "RewardBG" }) Child(reward, sprite, typeof(UISprite));
		MessageButton(root, "CloseButton", menu, "CloseButton");
		return root;
	}
}
