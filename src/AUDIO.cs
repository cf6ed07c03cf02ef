using System.Collections;
using UnityEngine;

/// <summary>
/// Sound of the hunt: one-shot sounds on short-lived AudioSources under this object, a music source
/// and the rising "climb" tone of the results XP bar. Volumes follow the player's options.
/// </summary>
public class AUDIO : MonoBehaviour
{
	public static AUDIO m;

	public AudioClip sfx_ok;
	public AudioClip sfx_fail;
	public AudioClip sfx_chestOpen;
	public AudioClip sfx_chestWin;
	public AudioClip sfx_chestLose;
	/// <summary>Looped while the results XP bar fills; its pitch rises with the bar.</summary>
	public AudioClip sfx_xpRising;
	public AudioClip sfx_xpRisingOver;
	public AudioClip sfx_resultMusic;
	public AudioClip sfx_miniGameMusic;
	public AudioClip[] duckCalls = new AudioClip[0];

	/// <summary>Effects volume from the options, 0 to 1.</summary>
	public float option_fxVol = 1f;
	float option_musicVol = 1f;

	AudioSource music;
	AudioSource climb;
	Transform oneShots;

	void Awake()
	{
		m = this;
		option_fxVol = Client.GetFloat("Options_FxVol", 1f);
		option_musicVol = Client.GetFloat("Options_MusicVol", 1f);
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		climb = gameObject.AddComponent<AudioSource>();
		climb.loop = true;
		oneShots = new GameObject("One Shot Sounds").transform;
		oneShots.parent = transform;
	}

	public void playMenuSound(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		PlaySound(clip, transform.position, volume, pitch);
	}

	/// <summary>Plays clip once at pos; the source goes away when the clip is over.</summary>
	public void PlaySound(AudioClip clip, Vector3 pos, float volume, float pitch = 1f)
	{
		if (clip == null)
		{
			return;
		}
		GameObject go = new GameObject("Sound " + clip.name);
		go.transform.parent = oneShots;
		go.transform.position = pos;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume * option_fxVol;
		source.pitch = pitch;
		source.Play();
		Destroy(go, clip.length / Mathf.Max(pitch, 0.01f) + 0.1f);
	}

	public void DelayPlay(AudioClip clip, float delay)
	{
		StartCoroutine(CO_DelayPlay(clip, delay));
	}

	IEnumerator CO_DelayPlay(AudioClip clip, float delay)
	{
		yield return new WaitForSeconds(delay);
		playMenuSound(clip);
	}

	public void playMusic(AudioClip clip, float volume)
	{
		music.clip = clip;
		music.volume = volume * option_musicVol;
		music.Play();
	}

	public void stopMusic()
	{
		music.Stop();
	}

	/// <summary>Stops the music, the climb tone and every one-shot sound still playing.</summary>
	public void stopAllSounds()
	{
		stopMusic();
		climbStop();
		foreach (Transform sound in oneShots)
		{
			Destroy(sound.gameObject);
		}
	}

	public void climbStart()
	{
		climb.clip = sfx_xpRising;
		climb.volume = option_fxVol;
		climb.pitch = 1f;
		climb.Play();
	}

	/// <summary>Raises the climb tone a little; called each frame the bar fills.</summary>
	public void climbUp()
	{
		climb.pitch = Mathf.Min(climb.pitch + Time.deltaTime * 0.5f, 2f);
	}

	public void climbStop()
	{
		climb.Stop();
	}
}
