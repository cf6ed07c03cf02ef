/*
 * Scales this object's AudioSource volume once, by the stored effects-volume option.
 */
using UnityEngine;

public class ApplySfxVolume : MonoBehaviour
{
	void Awake()
	{
		var audio = GetComponent<AudioSource>();
		if(audio)
		{
			audio.volume *= Client.GetFloat("Options_FxVol");
		}
	}
}
