// Stand-in for the studio's ad mediation result: plain data; the stand-in only ever reports "no ad".

namespace RGAdWaterfall
{
	public enum RGAdSDK
	{
		None
	}

	public enum RGAdType
	{
		Interstitial,
		Offerwall,
		VideoReward
	}

	/// <summary>
	/// How one ad request ended, and its reward when it was a success.
	/// </summary>
	public class RGAdMediationResult
	{
		public bool IsSuccess;
		public string Placement;
		public RGAdSDK SDKEnum;
		public RGAdType SDKAdType;
		public string CurrencyName = string.Empty;
		public float RewardAmount;

		/// <summary>
		/// No ad network filled the request.
		/// </summary>
		public static RGAdMediationResult NoFill(string placement, RGAdType adType)
		{
			RGAdMediationResult result = new RGAdMediationResult();
			result.Placement = placement;
			result.SDKAdType = adType;
			return result;
		}
	}
}
