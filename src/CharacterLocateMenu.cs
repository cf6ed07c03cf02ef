using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A tray with an icon for every character in the park. Tapping one moves the camera to the
/// character and opens what it is up to: its task in progress, its task menu, or the unlock menu
/// while it is locked. The tray is shown and hidden by ToggleScrollVisible.
/// </summary>
public class CharacterLocateMenu : MonoBehaviour
{
	public static CharacterLocateMenu Ref;

	internal bool scrollVisible = false;

	Transform template;
	Transform scroll;
	Dictionary<Transform, ddCharacter> uiItems = new Dictionary<Transform, ddCharacter>();

	void Awake()
	{
		Ref = this;
		template = transform.FindRecursive("CharacterTemplate");
		scroll = transform.FindRecursive("ScrollParent");
		template.SetActive(false);
		scroll.SetActive(false);
	}

	public void ToggleScrollVisible()
	{
		scrollVisible = !scrollVisible;
		scroll.SetActive(scrollVisible);
	}

	/// <summary>
	/// Adds the character's icon to the tray and returns it.
	/// </summary>
	public Transform AddUiItem(ddCharacter character)
	{
		template.SetActive(true);
		Transform ui = template.CopyNGUI();
		template.SetActive(false);
		ui.name = character.data["Display Name"];
		ui.FindChild("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(character.data), true);

		GpcBtn btn = ui.GetComponent<GpcBtn>();
		btn.data = character;
		btn.OnClickCallback = OnClickedCharacter;

		uiItems.Add(ui, character);
		template.parent.GetComponent<UIGrid>().repositionNow = true;
		return ui;
	}

	void LateUpdate()
	{
		// Icons of characters that have left the park are taken out of the tray.
		foreach (Transform ui in uiItems.Where(entry => entry.Value == null).Select(entry => entry.Key).ToList())
		{
			uiItems.Remove(ui);
			if (ui != null)
				Destroy(ui.gameObject);
			template.parent.GetComponent<UIGrid>().repositionNow = true;
		}
	}

	void OnClickedCharacter(GpcBtn btn)
	{
		ddCharacter character = btn.data as ddCharacter;
		if (character == null)
			return;
		if (scrollVisible)
			ToggleScrollVisible();
		GameUtil.surrogateMono.StartCoroutine(GoToCharacterCR(character));
	}

	IEnumerator GoToCharacterCR(ddCharacter character)
	{
		MainControlScript.Instance.camLookHere(character.transform.position, true);
		yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
		if (character == null)
			yield break;

		ParkSceneScript park = MainControlScript.parkSceneController;
		if (Inventory.GetItemQuantity(character.data.ID) <= 0)
		{
			park.CharUnlockMenu.OpenMenu(character);
			yield break;
		}
		TaskData task = character.GetCurrentTask();
		if (task == null)
			park.TaskMenu.OpenMenu(character, "Character_Locate", character.data["Display Name"]);
		else if (task.inProgress)
			TaskInProgressMenu.Ref.OpenMenu(character);
		else
			park.OnTaskCollected(task);
	}
}
