using UnityEngine;
using System;

/// <summary>
/// Plays one-off 2D effects on temporary objects that destroy themselves, and positional 3D
/// effects.
/// </summary>
public class Sound : MonoBehaviour {
	private const float fxMult = 1f;    //game wide multiplier to make a little easier to adjust game sounds
	public static Sound Ref;

	public AudioClip[] StandardSounds;
	static AudioClip[] 	StandardSoundsStatic;

	AudioListener _listener;
	public AudioListener listener{
		get{
			if( _listener == null ) {
				_listener = GameObject.FindObjectOfType<AudioListener>();
			}
			return _listener;
		}
	}

	public static Transform soundContainer;

	/// <summary>
	/// Returns 0 until an instance exists, so effects played that early are silent.
	/// </summary>
	public static float fxVolume{
		get{
			if(Ref) return Ref.audio.volume * fxMult;
			else return 0;
		}
	}

	void Start () {
		// Play(Sounds) looks clips up by enum value, so StandardSounds must stay in the same order
		// as the Sounds enum.
		StandardSoundsStatic = StandardSounds;
		// Only the first instance is kept as Ref; the clip table comes from whichever Start runs
		// last.
		if(Ref == null ) Ref = this;
		ApplyVolume();
	}

	public void ApplyVolume()
	{
		audio.volume 	= Client.GetFloat("Options_FxVol", 1.0f);
	}

	public static void Play(Sounds sound){
		if(sound != Sounds.NoSound && StandardSoundsStatic != null && (int)sound < StandardSoundsStatic.Length)
			PlayAsObject(StandardSoundsStatic[(int)sound], 4f);
	}

	public static void Play(AudioClip sound, float[] randomPitch = null){
		if(sound == null) return;
		PlayAsObject(sound, 4f, randomPitch);
	}
	
	public static void Play( AudioClip[] randomSoundList, float[] randomPitch = null ) {
		if( randomSoundList == null || randomSoundList.Length <= 0 )
			return;
		
		PlayAsObject( randomSoundList[UnityEngine.Random.Range( 0, randomSoundList.Length )], 4f, randomPitch );
	}

	public static void Play(AudioClip sound, float length, float[] randomPitch = null){
		if(sound == null) return;

		PlayAsObject(sound, length, randomPitch);
	}	

	/// <summary>
	/// Plays a sound on a new temp object in 3D space. NOTE: must manage any temp objects you make to prevent memory leaks.
	/// </summary>
	/// <param name="sound">Sound.</param>
	/// <param name="pos">Position.</param>
	/// <param name="pitch">Pitch.</param>
	/// <param name="parent">Parent.</param>
	public static void Play3D(AudioClip sound, Vector3 pos, float fxVolume, float pitch, GameObject parent, bool looping){
		if(sound == null || Sound.Ref == null) return;
		
		InitContainer();
		
		var soundName = "Sound" + sound.name;
		var go 				= new GameObject(soundName);

		//positional or inhierritance based
		if(parent == null)
		{
			go.transform.position = pos;
			go.transform.parent   = soundContainer.transform;
		}
		else
		{
			go.transform.position = parent.transform.position;
			go.transform.parent   = parent.transform;
		}

		var source			= go.AddComponent<AudioSource>();
		if(source != null) {
			source.clip 			= sound;
			source.volume 			= (fxVolume * Sound.fxVolume);
			source.minDistance		= Sound.Ref.audio.minDistance;
			source.maxDistance		= Sound.Ref.audio.maxDistance;
			source.rolloffMode 		= AudioRolloffMode.Linear;
			source.pitch 			= pitch;
			source.priority 		= 255;
			source.loop				= looping;
			source.Play();
		}
		else
		{
			MonoBehaviour.Destroy(go);
		}


		// The extra 0.1 s keeps the tail of the clip from being cut off.
		if(looping == false) MonoBehaviour.Destroy(go, sound.length + 0.1f);
	}

	public static void PlayAsObject(AudioClip clip, float length, float[] randomPitch = null){
		if(clip == null)
			return;
		
		//container is just a parent to parent all the temporary sound objects we create
		//ends up cleaning up the parent because they cant find any children anymore
		InitContainer();
				
		//create temporary object to play sound from
		var audioSource 	= new GameObject("Sound", new System.Type[]{typeof(AudioSource)} ).audio;
		audioSource.transform.parent = soundContainer;

		//parent to listener to make sure its 2d
		if(Sound.Ref && Sound.Ref.listener != null) {
			audioSource.transform.parent = Sound.Ref.listener.transform;
			audioSource.transform.localPosition = Vector3.zero;
		}

		//play sound
		audioSource.clip 	= clip;
		audioSource.volume 	= Sound.fxVolume;
		audioSource.loop    = false;

		float pitch = 1f;
		// With one value that value is the pitch; with two or more, a random pitch between the
		// first two is used. An empty array throws.
		if(randomPitch != null) {
			if(randomPitch.Length == 1) {
				pitch = randomPitch[0];
			}
			else {
				pitch = UnityEngine.Random.Range(randomPitch[0], randomPitch[1]);
			}
		}
		audioSource.pitch = pitch;
		audioSource.Play();
		
		//delete after
		audioSource.name = "Temp Sound: " + clip.name;
		// The length is the caller's, not the clip's, so longer clips are cut off; the default is
		// 4 s.
		MonoBehaviour.Destroy(audioSource.gameObject, length + 0.1f);
	}

	/// <summary>
	/// The container persists across scenes and is parented under Ref whenever Ref exists.
	/// </summary>
	private static void InitContainer() {
		if(soundContainer == null) {
			soundContainer = new GameObject("soundContainer").transform;
		}
		if(Sound.Ref) {
			soundContainer.parent = Sound.Ref.transform;
		}
		MonoBehaviour.DontDestroyOnLoad(soundContainer.gameObject);
	}
}
