using UnityEngine;

public static partial class SceneTable
{
	/// <summary>The "Prefab" of each Group_Characters item, under Character Prefabs/.</summary>
	static readonly string[] CharacterPrefabs = { "Willie" };

	/// <summary>
	/// A park character: the controller the park spawns (ParkSceneScript.CharacterContollerPrefab: ddCharacter walking
	/// with ParkWalkerScript), the model holder it loads (ddCharacterModel) and each character's look, whose model
	/// (AssetResources.Assets[0]) carries the Animator.
	/// </summary>
	static void RegisterCharacters()
	{
		Player.RegisterPrefab("Character Controller", () =>
		{
			GameObject controller = Root("Character Controller", typeof(CapsuleCollider), typeof(ddCharacter), typeof(ParkWalkerScript), typeof(AstarAIScript));
			controller.GetComponent<ddCharacter>().secondaryCollider = Child(controller, "secondaryCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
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
	}

	/// <summary>The tray with an icon for each character in the park.</summary>
	static void CharacterLocateMenu()
	{
		GameObject root = Root("CharacterLocateMenu", typeof(CharacterLocateMenu));
		GameObject template = Child(Child(Child(root, "ScrollParent"), "Grid", typeof(UIGrid)), "CharacterTemplate", typeof(GpcBtn), typeof(BoxCollider));
		Child(template, "Icon", typeof(UITexture));
		Child(Child(template, "ScaleFix"), "BackGround", typeof(UISprite));
	}
}
