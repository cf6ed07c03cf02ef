// Stand-in for Prime31's Facebook share popup: it offers no post (never signed in) and logs what it would have shown.
using UnityEngine;

namespace Prime31
{
	public class facebookPopup : MonoBehaviour
	{
		public void setupFacebookPopup(string message, string iconName, string imageURL)
		{
			Debug.Log("facebookPopup not shown, not signed in: " + message + " (" + iconName + ", " + imageURL + ")");
		}
	}
}
