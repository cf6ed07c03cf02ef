using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random, when asked.
/// </summary>
public class PlaySound : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[0];

	public void PlayRandom()
	{
		Sound.Play(clips);
	}
}
