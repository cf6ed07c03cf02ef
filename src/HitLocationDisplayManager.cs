using UnityEngine;

/// <summary>
/// Shows where shots hit; its camera draws on top of the hunt while playing.
/// </summary>
public class HitLocationDisplayManager : MonoBehaviour
{
	public static HitLocationDisplayManager m;

	public Camera displayCam;

	void Awake()
	{
		m = this;
	}
}
