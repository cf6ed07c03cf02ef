// Stand-in for Prime31's cross-platform Facebook calls: never signed in, no launch link, no permissions; logged.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookCombo
	{
		public static void init()
		{
			Debug.Log("FacebookCombo.init");
		}

		/// <summary>
		/// The game was not launched from a Facebook link.
		/// </summary>
		public static string getAppLaunchUrl()
		{
			return string.Empty;
		}

		public static List<object> getSessionPermissions()
		{
			return new List<object>();
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Debug.Log("FacebookCombo.loginWithReadPermissions: " + string.Join(",", permissions) + ", no login on this machine");
		}

		public static void logout()
		{
			Debug.Log("FacebookCombo.logout: already signed out");
		}

		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			Debug.Log("FacebookCombo.showFacebookShareDialog refused: not signed in");
		}
	}
}
