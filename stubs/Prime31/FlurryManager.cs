// Stand-in for Prime31's Flurry analytics: the session start is logged, nothing is sent.
using UnityEngine;

namespace Prime31
{
	public class FlurryManager
	{
		public void StartFlurrySession()
		{
			Debug.Log("FlurryManager.StartFlurrySession");
		}
	}
}
