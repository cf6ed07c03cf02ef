// Stand-in for Prime31's Facebook Graph calls: never signed in; every request answers with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Requests to Facebook's servers. With no session each one calls back at once with an error
	/// and no result.
	/// </summary>
	public class Facebook
	{
		public static Facebook instance = new Facebook();

		const string notSignedIn = "Facebook: no session (not signed in on this machine)";

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			Debug.Log("Facebook.checkSessionValidityOnServer: no session");
			completionHandler(false);
		}

		public void getSessionPermissionsOnServer(Action<string, List<string>> completionHandler)
		{
			Debug.Log("Facebook.getSessionPermissionsOnServer: no session");
			completionHandler(notSignedIn, new List<string>());
		}

		public void graphRequest(string path, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook.graphRequest refused: " + path);
			completionHandler(notSignedIn, null);
		}

		public void postMessage(string message, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook.postMessage refused: " + message);
			completionHandler(notSignedIn, null);
		}

		public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook.postMessageWithLinkAndLinkToImage refused: " + caption);
			completionHandler(notSignedIn, null);
		}
	}
}
