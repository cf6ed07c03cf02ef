using UnityEngine;

public static partial class SceneTable
{
	/// <summary>The "Prefab" of the duck shoot's shotgun in Group_Weapons: PlayerData loads it from Resources.</summary>
	const string ShotgunPrefab = "Weapons/Double Barrel Shotgun";

	/// <summary>
	/// The mini game's scenes, in the order MiniGameManager loads them: 0LoadMiniGame (the hunt's level managers),
	/// DuckHunt or VarmintHunt added (the ground, the light, where animals come from and go to), then Hunting
	/// added (the hunter's camera, HuntController with its UI, and the hunt's managers).
	/// </summary>
	static void RegisterHunt()
	{
		Player.RegisterScene("0LoadMiniGame", () => Each(typeof(LEVEL), typeof(DATA), typeof(AUDIO), typeof(FX), typeof(PlayerData)));
		Player.RegisterScene("DuckHunt", () => HuntGrounds(false));
		Player.RegisterScene("VarmintHunt", () => HuntGrounds(true));
		Player.RegisterScene("Hunting", Hunting);
		Player.RegisterPrefab(ShotgunPrefab, () => Gun("Double Barrel Shotgun"));
		Player.RegisterPrefab("Weapons/Pump Shotgun", () => Gun("Pump Shotgun"));
		Player.RegisterPrefab("Duck", () => Animal("Duck", true));
		Player.RegisterPrefab("Prize Duck", () => Animal("Prize Duck", true, true));
		Player.RegisterPrefab("Varmint", () => Animal("Varmint", false));
		Player.RegisterPrefab("Weapon Card", WeaponCardPrefab);
	}

	/// <summary>
	/// DuckHunt / VarmintHunt: ducks rise in front of the hunter and fly off away from him; varmints pop up from
	/// holes or run across to the exits.
	/// </summary>
	static void HuntGrounds(bool varmints)
	{
		Root("Directional light", typeof(Light));
		Root("Ground");
		Root("WaterCollision", typeof(BoxCollider));
		Root("pointOne").transform.position = new Vector3(-5f, 8f, 40f);
		Root("pointTwo").transform.position = new Vector3(5f, 8f, 40f);
		Vector3[] spawns = { new Vector3(-8f, 3f, 40f), new Vector3(8f, 3f, 40f), new Vector3(0f, 4f, 45f) };
		foreach (Vector3 pos in spawns)
		{
			Root("Spawn Point", typeof(AnimalSpawnPoint)).transform.position = pos;
		}
		if (varmints)
		{
			foreach (Vector3 pos in spawns)
			{
				GameObject hole = Root("Popup Point", typeof(AnimalSpawnPoint));
				hole.transform.position = new Vector3(pos.x, 0f, pos.z - 10f);
				hole.GetComponent<AnimalSpawnPoint>().popupPoint = true;
			}
		}
		foreach (float x in new[] { -10f, 0f, 10f })
		{
			Root("Exit Point", typeof(AnimalExitPoint)).transform.position = new Vector3(x, varmints ? 0f : 14f, 150f);
		}
	}

	/// <summary>Hunting: the hunter's camera and hands, HuntController with its screens, and the hunt's managers.</summary>
	static void Hunting()
	{
		Camera guiCam = Root("Hunting GUI Camera", typeof(Camera)).GetComponent<Camera>();
		GameObject camObj = Root("Hunt Camera", typeof(Camera), typeof(HuntCamera));
		camObj.tag = "MainCamera";
		GameObject hands = Child(camObj, "Hands");
		camObj.GetComponent<HuntCamera>().hands = hands;
		// the gun in hand until PlayerData spawns the chosen one
		Gun("Hands Gun").transform.SetParent(hands.transform, false);
		Each(typeof(INPUT), typeof(KillStreakScript), typeof(DuckFX), typeof(HitLocationDisplayManager), typeof(ShotgunBulletMissManager));
		// HuntController's tutorial fields are the full hunting game's; here they point at this one holder, which
		// never wakes (live placeholder tutorials would take the screen)
		Root("Hunting Tutorials", typeof(Tutorial)).SetActive(false);

		GameObject root = Root("HuntController", typeof(HuntController));
		var hunt = root.GetComponent<HuntController>();
		hunt._camera = hunt.HuntGuiCamera = guiCam;
		// the special (cash) animals of the four boosts look like the plain ones
		GameObject duck = Player.Prefab("Duck"), varmint = Player.Prefab("Varmint");
		hunt.duckPrefabsSoft = new[] { duck };
		hunt.duckPrefabsCash = new[] { duck, duck, duck, duck };
		hunt.duckPrefabBoost = Player.Prefab("Prize Duck");
		hunt.varmintPrefabsSoft = new[] { varmint };
		hunt.varmintPrefabsCash = new[] { varmint, varmint, varmint, varmint };
		hunt.crossHairWide = Child(root, "Crosshair", typeof(tk2dSprite), typeof(MeshRenderer)).GetComponent<tk2dSprite>();
		hunt.crossHairPrecise = Child(root, "CrosshairPrecise", typeof(tk2dSprite), typeof(MeshRenderer)).GetComponent<tk2dSprite>();
		hunt.hudScoreRoot = Child(root, "HUD Score");
		Child(hunt.hudScoreRoot, "ScoreLabel", typeof(tk2dTextMesh));
		hunt.hudTimeLeftRoot = Child(root, "HUD Time Left");
		Child(hunt.hudTimeLeftRoot, "TimeLeftLabel", typeof(tk2dTextMesh));

		GameObject play = Child(root, "Hunting UI");
		GameObject unscoped = Child(play, "Unscoped");
		Child(unscoped, "SnapLeft");
		Button(Child(unscoped, "SnapRight"), "FireWeapon");
		Child(play, "Scoped");
		Child(Child(play, "Objective"), "ObjText", typeof(tk2dTextMesh));
		Child(play, "TxtTimer", typeof(tk2dTextMesh));
		GameObject snapLeft = Child(play, "SnapLeft");
		for (int i = 0; i < 13; i++)
		{
			Child(snapLeft, "Bullet" + i, typeof(tk2dSprite));
		}
		Button(snapLeft, "Reload");
		Button(Child(play, "SnapRight"), "PauseResume", "Pause");

		GameObject pause = Child(root, "Pause UI");
		GameObject pauseMain = Child(pause, "pauseMenu_main");
		Button(pauseMain, "Resume", "Resume");
		Button(pauseMain, "Exit", "Exit");
		Button(pauseMain, "PurchaseBoost", "Duck Calls");
		GameObject exitConfirm = Child(pause, "pauseMenu_exitConfirm");
		Button(exitConfirm, "Exit_Confirmed", "Yes");
		Button(exitConfirm, "Exit_Cancelled", "No");
		Button(Child(pause, "PopupBoostMenu"), "PurchaseBoost_Canceled", "Back");

		GameObject select = Child(root, "SelectWeapon", typeof(WeaponCardSelector));
		hunt.uiWeaponSelectRoot = select;
		var cards = select.GetComponent<WeaponCardSelector>();
		cards.GuiCam = guiCam;
		cards.weaponCardPrefab = Player.Prefab("Weapon Card");
		cards.xSeparation = 1f;
		Button(select, "StartHunt", "Start Hunt");
		Button(select, "ReturnTown", "Return to Town");
		hunt.leaderBoardButton = Button(select, "Leaderboards", null, "leaderboard").gameObject;

		GameObject results = Child(root, "ResultsScreen");
		hunt.uiResultsRoot = results;
		Button(results, "Results Button", "Collect");
		Button(results, "Leaderboards", null, "leaderboard");
		hunt.facebookButton = Button(results, "Facebook", null, "facebook_score").gameObject;
		hunt.resultScore = Child(results, "Score", typeof(tk2dTextMesh)).transform;
		hunt.resultXp = Child(results, "XP", typeof(tk2dTextMesh)).transform;
		hunt.resultCash = Child(results, "Cash", typeof(tk2dTextMesh)).transform;
		hunt.resultXpBar = Child(results, "XP Bar", typeof(tk2dClippedSprite)).GetComponent<tk2dClippedSprite>();
		hunt.resultBoxes = new GameObject[3];
		hunt.resultFrames = new tk2dSprite[3];
		hunt.resultRewards = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject threshold = Child(results, "ScoreThreshold" + i);
			Child(threshold, "ThresholdValue", typeof(tk2dTextMesh));
			Child(threshold, "ThresholdValueBottom", typeof(tk2dTextMesh));
			// a crate is tapped to open it
			hunt.resultBoxes[i] = Button(results, "prizeCrate" + (i + 1), null, "crate" + (i + 1)).gameObject;
			hunt.resultBoxes[i].AddComponent<MeshRenderer>();
			hunt.resultFrames[i] = Child(results, "Frame" + (i + 1), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			GameObject reward = Child(results, "Reward" + (i + 1));
			hunt.resultRewards[i] = reward;
			Child(reward, "TextMesh", typeof(tk2dTextMesh));
			Child(reward, "prizeIcon", typeof(UITexture));
			Child(reward, "RarityCircle", typeof(UITexture));
			Child(reward, "Circle Highlight Effect");
			Child(reward, "Locked");
			Child(reward, "Unlocked");
		}

		GameObject boosts = Child(root, "BoostManager", typeof(BoostMangerScript));
		var boostManager = boosts.GetComponent<BoostMangerScript>();
		boostManager.boostUi = Child(boosts, "BoostUi");
		foreach (string type in new[] { "ChainLightning", "Explosion", "FreezeTime", "IceShot", "NoReload", "ScoreX2" })
		{
			ReportButton call = Button(boostManager.boostUi, type);
			call.Report_To = boosts;
			Child(call, "Call", typeof(tk2dSprite));
		}
		Button(boostManager.boostUi, "PurchaseBoost");
	}

	/// <summary>
	/// The park's door to the hunt: the menu its building opens (the cooldown with its speed-ups, the prizes, play)
	/// and the list of a prize's possible rewards.
	/// </summary>
	static void MiniGameMenus(ParkSceneScript park)
	{
		GameObject root = Menu(typeof(LoadMiniGameMenu));
		var menu = root.transform.parent.GetComponent<LoadMiniGameMenu>();
		Child(root, "TitleText", typeof(UILabel));
		GameObject ready = Child(root, "uiUnlocked");
		Child(ready, "Desc", typeof(UILabel));
		CodeButton(ready, "Confirm");
		GameObject cooling = Child(root, "uiLocked");
		Child(cooling, "Desc", typeof(UILabel));
		TimerWithSpeedUps(cooling);
		foreach (string prize in new[] { "ViewPrize1", "ViewPrize2", "ViewPrize3" }) MessageButton(root, prize, menu, prize);
		MessageButton(root, "CloseButton", menu, "CloseButton");
		park.MenuRootsToCheck.Add(root);

		root = Menu(typeof(ViewPossibleRewardsMenu));
		Child(root, "TitleText", typeof(UILabel));
		GameObject row = Child(Child(Child(root, "DragPanel", typeof(UIPanel), typeof(UIDraggablePanel)), "Grid", typeof(UIGrid)), "ItemTemplate");
		Child(row, "Desc", typeof(UILabel));
		foreach (string icon in new[] { "Icon", "RarityCircle" }) Child(row, icon, typeof(UITexture));
		Child(row, "QuestionMarkIcon");
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		park.MenuRootsToCheck.Add(root);
	}

	/// <summary>A ReportButton of the hunt named after what it reports, with a text mesh when it shows a caption.</summary>
	static ReportButton Button(GameObject parent, string name, string caption = null, string reports = null)
	{
		GameObject go = Child(parent, name, typeof(ReportButton), typeof(BoxCollider));
		if (caption != null)
		{
			Child(go, "Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>().text = caption;
		}
		var button = go.GetComponent<ReportButton>();
		button.Button_Name = reports;
		return button;
	}

	/// <summary>A gun of the hunt: its animations play on the Animation, its model is the renderer.</summary>
	static GameObject Gun(string name)
	{
		return Root(name, typeof(projectileWeapon), typeof(Animation), typeof(MeshRenderer));
	}

	/// <summary>An animal of the mini game: what it is (AnimalData) and how it moves (AnimalAi); a prize duck drops a boost.</summary>
	static GameObject Animal(string name, bool flies, bool prize = false)
	{
		GameObject animal = Root(name, typeof(AnimalAi), typeof(AnimalData), typeof(MeshRenderer));
		var ai = animal.GetComponent<AnimalAi>();
		var data = animal.GetComponent<AnimalData>();
		ai.myData = data;
		data.myAI = ai;
		ai.canFly = flies;
		ai.boostDuck = prize;
		ai.largestRenderer = animal.GetComponent<MeshRenderer>();
		return animal;
	}

	/// <summary>WeaponCardSelector.weaponCardPrefab: one gun's card on the weapon select screen; tapping it picks the gun.</summary>
	static GameObject WeaponCardPrefab()
	{
		GameObject card = Root("Weapon Card", typeof(WeaponCard), typeof(ReportButton), typeof(BoxCollider));
		Child(card, "lockedSprite", typeof(tk2dSprite));
		return card;
	}
}
