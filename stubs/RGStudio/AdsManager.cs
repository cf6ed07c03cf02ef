// Stand-in for the studio's interstitial ads manager: no ad is ever filled; each request ends in a failed result.
using System;
using RGAdWaterfall;
using RGPlugins.Utilities;

/// <summary>
/// Interstitial ads by placement. The device may show ads, but none is ever filled, so each
/// request calls back at once with a failed result.
/// </summary>
public static class AdsManager
{
	public const string GAME_LAUNCH_PLACEMENT = "GameLaunch";
	public const string GAME_EXIT_PLACEMENT = "GameExit";
	public const string QUEST_BUTTON_PLACEMENT = "QuestButton";
	public const string BUCKS_STORE_PLACEMENT = "BucksStore";
	public const string COIN_STORE_PLACEMENT = "CoinStore";
	public const string GENERAL_STORE_PLACEMENT = "GeneralStore";
	public const string NOT_ENOUGH_SOFT_CURRENCY = "NotEnoughSoftCurrency";
	public const string MAIN_MENU_OFFERWALL = "MainMenuOfferwall";
	public const string MAIN_MENU_VIDEO_REWARD = "MainMenuVideoReward";

	public static void Initialize()
	{
		RGPluginsLogs.Log("AdsManager.Initialize");
	}

	public static bool IsDeviceCapableToShowAds()
	{
		return true;
	}

	public static void ShowInterstitialsAd(string placement, Action<RGAdMediationResult> onFinished)
	{
		RGPluginsLogs.Log("Interstitial not filled: " + placement);
		if (onFinished != null)
			onFinished(RGAdMediationResult.NoFill(placement, RGAdType.Interstitial));
	}
}
