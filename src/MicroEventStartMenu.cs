using UnityEngine;

/// <summary>
/// Introduces a micro event the first time it starts: its name, description and icon. The event
/// itself starts when this menu closes (see MicroEventManager).
/// </summary>
public class MicroEventStartMenu : MenuScript
{
	public static MicroEventStartMenu Ref;

	internal MicroEventData eventData;

	void Awake()
	{
		Ref = this;
	}

	public void OpenMenu(MicroEventData microEvent)
	{
		eventData = microEvent;
		base.OpenMenu();
		transform.FindRecursive("TitleText").SetText(microEvent.data["Display Name"]);
		transform.FindRecursive("Desc").SetText(microEvent.data["Desc"]);
		transform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(microEvent.data), true);
	}
}
