using UnityEngine;

/// <summary>
/// Tells the player a character has been unlocked: set data to the character, then open it.
/// </summary>
public class CharacterUnlockedNoticeMenu : MenuScript
{
	public static CharacterUnlockedNoticeMenu Ref;

	internal ViewableItem data;

	void Awake()
	{
		Ref = this;
	}

	public override void OpenMenu()
	{
		base.OpenMenu();
		transform.FindRecursive("TitleText").SetText(string.Format("{0} Unlocked!", data["Display Name"]));
		transform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(data), true);
	}
}
