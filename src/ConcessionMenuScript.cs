using UnityEngine;

/// <summary>
/// The menu of a built building: its name, and how long until it can be collected from again.
/// </summary>
public class ConcessionMenuScript : MenuScript
{
	public UILabel titleLabel;
	public UILabel collectTimeLabel;

	internal ConcessionData selectedBuildingData;

	public void OpenMenu(ConcessionData data)
	{
		selectedBuildingData = data;
		OpenMenu();
		titleLabel.text = data.data["Display Name"];
		Update();
	}

	void Update()
	{
		if (!isOpen || selectedBuildingData == null || !selectedBuildingData.sceneObject)
			return;

		ConcessionScript building = selectedBuildingData.sceneObject;
		if (building.nextCollectTime == null)
			collectTimeLabel.text = string.Empty;
		else if (building.readyToCollect)
			collectTimeLabel.text = "Ready to collect!";
		else
			collectTimeLabel.text = GameUtil.FormatTimeSpan(building.nextCollectTime.time - InternetChecker.dateTimeNow);
	}
}
