// Stand-in for Soomla's ad monetization reports: the player's level and XP are logged, nothing is sent.
using UnityEngine;

namespace Soomla.Store
{
	/// <summary>
	/// Receives the player's level and XP for ad targeting.
	/// </summary>
	public class AdMonetization
	{
		public static AdMonetization instance = new AdMonetization();

		public void SetLevel(string level)
		{
			Debug.Log("AdMonetization.SetLevel: " + level);
		}

		public void SetXP(string xp)
		{
			Debug.Log("AdMonetization.SetXP: " + xp);
		}
	}
}
