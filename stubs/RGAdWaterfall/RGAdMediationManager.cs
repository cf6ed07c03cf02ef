// Stand-in for the studio's ad waterfall (offer wall, rewarded video): no ad is ever filled; each request ends in a failed result.
using System;
using RGPlugins.Utilities;

namespace RGAdWaterfall
{
	public static class RGAdMediationManager
	{
		public static void ShowOfferwallAd(string placement, Action<RGAdMediationResult> onFinished)
		{
			RGPluginsLogs.Log("Offerwall not filled: " + placement);
			onFinished(RGAdMediationResult.NoFill(placement, RGAdType.Offerwall));
		}

		public static void ShowVideoRewardAd(string placement, Action<RGAdMediationResult> onFinished)
		{
			RGPluginsLogs.Log("Video reward not filled: " + placement);
			onFinished(RGAdMediationResult.NoFill(placement, RGAdType.VideoReward));
		}
	}
}
