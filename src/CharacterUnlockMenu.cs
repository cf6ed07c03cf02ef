using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shows what a locked character still needs ("Group_UnlockItems_&lt;character id&gt;", see
/// UnlockItemHelper): one row per component item with a submit button that hands in what the
/// player holds, and an info button that shows where to get more. The character is unlocked
/// once every component is handed in.
/// </summary>
public class CharacterUnlockMenu : MenuScript
{
	internal ddCharacter Char;
	/// <summary>
	/// The rows shown, each with the unlock data of its component (see UnlockItemHelper).
	/// </summary>
	internal Dictionary<Transform, SerializableSortedStrings> itemsShown = new Dictionary<Transform, SerializableSortedStrings>();

	Transform itemTemplate;

	void Awake()
	{
		itemTemplate = transform.FindRecursive("ItemTemplate");
		itemTemplate.SetActive(false);
	}

	public void OpenMenu(ddCharacter ddChar)
	{
		ClearRows();
		Char = ddChar;
		base.OpenMenu();

		transform.FindRecursive("TitleText").SetText(ddChar.data["Display Name"]);
		transform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(ddChar.data), true);

		List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(ddChar.data.ID);
		if (unlockData == null)
		{
			// Nothing is needed: the character is free.
			UnlockCharacter(ddChar.data);
			CloseButton();
			return;
		}
		unlockData.Sort(UnlockItemHelper.SortUnlockData());

		itemTemplate.SetActive(true);
		foreach (SerializableSortedStrings component in unlockData)
		{
			Transform row = itemTemplate.CopyNGUI();
			itemsShown.Add(row, component);
			ViewableItem item = GenericEditor.GetItem(component["ID"]);
			row.name = string.Format("{0} {1}", itemsShown.Count, item["Display Name"]);

			row.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(item), true);
			row.FindRecursive("Name").SetText(item["Display Name"]);
			ToolHelper.SetRarityIcon(row.FindRecursive("RarityCircle"), item);

			Transform thisRow = row;
			row.FindRecursive("SubmitButton").GetComponent<GpcBtn>().OnClickCallback = btn => SubmitItem(thisRow);
			row.FindRecursive("ItemInfoButton").GetComponent<GpcBtn>().OnClickCallback = btn =>
			{
				closeOnGetEscapeKeyUp = false;
				ItemLocateMenu.Ref.OpenMenu(item, "Character_Unlock", Char.data["Display Name"],
					() =>
					{
						this.InvokeGPC(0, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);
						// What was bought there can be handed in now.
						foreach (Transform shown in itemsShown.Keys) RefreshRow(shown);
					},
					() => { CloseButton(); return null; });
			};
			RefreshRow(row);
		}
		itemTemplate.SetActive(false);
		itemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	void RefreshRow(Transform row)
	{
		SerializableSortedStrings component = itemsShown[row];
		int left = component["Left"].Int();
		row.FindRecursive("Amount").SetText(string.Format("{0}/{1}", component["Used"], component["Total"]));
		// Something can be handed in while some is still needed and the player holds any.
		row.FindRecursive("SubmitButton").SetActive(left > 0 && Inventory.GetItemQuantity(component["ID"]) > 0);
		row.FindRecursive("Completed").SetActive(left <= 0);
	}

	/// <summary>
	/// Hands in as much of the component as is still needed and held.
	/// </summary>
	void SubmitItem(Transform row)
	{
		SerializableSortedStrings component = itemsShown[row];
		int count = Mathf.Min(component["Left"].Int(), Inventory.GetItemQuantity(component["ID"]));
		if (count <= 0 || !UnlockItemHelper.UseItemTowardsUnlock(Char.data.ID, component["ID"], count))
			return;

		SerializableSortedStrings updated = UnlockItemHelper.GetUnlockData(Char.data.ID).First(entry => entry["ID"] == component["ID"]);
		itemsShown[row] = updated;
		RefreshRow(row);
		MainControlScript.Save();

		if (UnlockItemHelper.GetUnlockData(Char.data.ID).All(entry => entry["Left"] == "0"))
		{
			UnlockCharacter(Char.data);
			CloseButton();
		}
	}

	/// <summary>
	/// Gives the player the character, with every unlock item counted as handed in, and shows the
	/// unlocked notice.
	/// </summary>
	public static void UnlockCharacter(ViewableItem character)
	{
		if (Inventory.GetItemQuantity(character.ID) <= 0)
			Inventory.IncrementItemQuantity(character.ID, 1);
		List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(character.ID);
		if (unlockData != null)
			foreach (SerializableSortedStrings entry in unlockData)
				UnlockItemHelper.SetUsedTowardsUnlockCount(character.ID, entry["ID"], entry["Total"].Int());

		Plugins.m.LogMetricGPC2("Character_Unlocked", character["Display Name"], null, null, null, null, null, null, null,
			MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
		MainControlScript.Save();

		if (CharacterUnlockedNoticeMenu.Ref != null)
		{
			CharacterUnlockedNoticeMenu.Ref.data = character;
			CharacterUnlockedNoticeMenu.Ref.OpenMenu();
		}
	}

	void ClearRows()
	{
		foreach (Transform row in itemsShown.Keys)
		{
			row.SetActive(false);
			Destroy(row.gameObject);
		}
		itemsShown.Clear();
	}

	protected override void CloseNow()
	{
		base.CloseNow();
		ClearRows();
	}
}
