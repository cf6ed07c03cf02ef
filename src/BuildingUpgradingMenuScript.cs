using UnityEngine;

/// <summary>
/// Shows a building under construction: the time left (of its "Minutes to Complete"), a speed-up
/// and a complete-now button. The menu closes by itself once the construction is done.
/// </summary>
public class BuildingUpgradingMenuScript : MenuScript
{
	internal ConcessionData selectedBuildingData;

	public void OpenMenu(ConcessionData buildingData)
	{
		selectedBuildingData = buildingData;
		base.OpenMenu();

		transform.FindRecursive("TitleText").SetText(buildingData.data["Display Name"]);
		transform.FindRecursive("Timerbar").GetComponent<TimerBarScript>().SetupTimer(buildingData.constructionFinishTime,
			GameUtil.TimeSpanFromMinutes(buildingData.data["Minutes to Complete"].Float()).TotalSeconds);

		transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>().OnClickCallback = btn =>
		{
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenu(buildingData.constructionFinishTime, minutes =>
			{
				Plugins.m.LogMetricGPC2("Speed_Up", "Building Construction", buildingData.data["Display Name"], TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"], null, null, null, null, null,
					MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), null);
				MainControlScript.Save();
			}, RestoreEscape);
		};

		Transform completeNow = transform.FindRecursive("ButtonCompleteNow");
		TimerSpeedUpMenu.Ref.SetupCompleteNowButton(completeNow, buildingData.constructionFinishTime, MainControlScript.CurrencyTypes.HardCurrency);
		completeNow.GetComponent<GpcBtn>().OnClickCallback = btn =>
		{
			closeOnGetEscapeKeyUp = false;
			TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(buildingData.constructionFinishTime, minutes =>
			{
				Plugins.m.LogMetricGPC2("Complete_Now", "Building Construction", buildingData.data["Display Name"], null, null, null, null, null, null,
					MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(),
					"Sink", TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType, TimerSpeedUpMenu.Ref.lastCompleteNowCost, null);
				MainControlScript.Save();
			}, RestoreEscape, MainControlScript.CurrencyTypes.HardCurrency);
		};
	}

	void RestoreEscape()
	{
		// A frame later, so the key release that closed the speed-up menu does not close this one.
		this.InvokeGPC(0f, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault);
	}

	void Update()
	{
		if (isOpen && !closing && selectedBuildingData != null && InternetChecker.dateTimeNow >= selectedBuildingData.constructionFinishTime.time)
			CloseButton();
	}
}
