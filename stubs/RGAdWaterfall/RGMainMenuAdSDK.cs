// Stand-in for the studio's main-menu video ad helper: no video is ever available; results are logged.
using RGAdWaterfall;
using RGPlugins.Utilities;

/// <summary>
/// Global: ParkSceneTutorial.Start.cs names it without importing RGAdWaterfall.Scipt.
/// </summary>
public static class RGMainMenuAdSDK
{
	public static bool isVideoAdAvail = false;

	/// <summary>
	/// The handler the store hands to a video reward request.
	/// </summary>
	public static void onExtAdSuccessEvent(RGAdMediationResult result)
	{
		RGPluginsLogs.Log("Main menu video ad " + (result.IsSuccess ? "succeeded" : "failed") + " : Placement : " + result.Placement + " Amount : " + result.RewardAmount);
	}
}
