// Stand-in for Prime31's Facebook login on Android: the login never opens a session; logged.
using UnityEngine;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void loginWithPublishPermissions(string[] permissions)
		{
			Debug.Log("FacebookAndroid.loginWithPublishPermissions: " + string.Join(",", permissions) + ", no login on this machine");
		}
	}
}
