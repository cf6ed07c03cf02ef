/*
 * Plays ambient audio around this object: an optional looping clip on an assigned AudioSource,
 * plus randomly chosen one-shot clips that Update fires at randomized intervals. Each one-shot
 * goes through OnStartRandomSound, which gates it by camera distance and volume options, and then
 * through PlaySound, which spawns a temporary AudioSource object under a shared parent found or
 * created by name. The options volume AUDIO.m.option_fxVol scales both the loop and the one-shots,
 * and DestroyAmbientSound tears down the parent and every sound under it.
 */
using UnityEngine;

// This script should be attached to an empty game object
// Then place your sounds in the arrays
// If the oneShot array size doesn't match oneShotVolume size an error will happen

public class AmbientSoundController2 : MonoBehaviour
{
    public AudioSource ambientAudioSource;
    public bool scareDiminish;

    public AudioClip constantLoop;
    public float constantHearRange = 40;
    public float constantVolume;
    public float flatVolumeRange;
    public AudioClip[] oneShots;
    public float[] oneShotVolumes;
    public float oneShotDelay = 5;
    public float pitchVariation = 0.15f;
    public float volVariation = 0.15f;
    public float maxHearRange = 35;

    public string parentName = "Temp FX Sounds";

    float tweakVolumeMultiply = 0.7f;
    float tweakDelayMultiply = 1.7f;
    float nextOneShotTimer;
    float adjustVolumeTimer;

    bool playingLoop;

    public GameObject parentObj;

    /// <summary>
    /// Holds whichever instance last ran Awake or Start.
    /// </summary>
    public static AmbientSoundController2 m;

    void Awake()
    {
        m = this;
    }

    void Start()
    {
        m = this;
        // Controllers with the same parentName share one parent, so its position follows whichever
        // one started last.
        parentObj = GameObject.Find(parentName);
        if (parentObj == null)
        {
            parentObj = new GameObject(parentName);
        }
        parentObj.transform.position = transform.position;
        if (oneShots.Length != oneShotVolumes.Length)
        {
            Debug.Log("Error, oneShots.Length  does not match oneShotVolumes.Length  XXXXXXXXXXXXXXXXXX");
            // Returning here skips the loop setup, but nextOneShotTimer keeps its default of 0, so
            // Update still tries a one-shot on its first frame.
            return;
        }
        if (constantLoop != null)
        {
            float vol = AUDIO.m.option_fxVol * constantVolume;
            ambientAudioSource.clip = constantLoop;
            ambientAudioSource.pitch = 1;
            ambientAudioSource.volume = vol;
            ambientAudioSource.loop = true;
            ambientAudioSource.Play();
            ambientAudioSource.maxDistance = constantHearRange;
            ambientAudioSource.rolloffMode = AudioRolloffMode.Linear;
            playingLoop = true;
            adjustVolumeTimer = Random.value;
        }

        nextOneShotTimer = oneShotDelay;
    }

    /// <summary>
    /// Copies settings but not scareDiminish or constantHearRange; the array fields end up
    /// referencing the same arrays as asc.
    /// </summary>
    public void Copy(AmbientSoundController2 asc)
    {
        ambientAudioSource = asc.ambientAudioSource;
        constantLoop = asc.constantLoop;
        oneShotDelay = asc.oneShotDelay;
        pitchVariation = asc.pitchVariation;
        volVariation = asc.volVariation;
        constantVolume = asc.constantVolume;
        maxHearRange = asc.maxHearRange;
        flatVolumeRange = asc.flatVolumeRange;
        oneShots = asc.oneShots;
        oneShotVolumes = asc.oneShotVolumes;
        parentName = asc.parentName;
        tweakDelayMultiply = asc.tweakDelayMultiply;
        tweakVolumeMultiply = asc.tweakVolumeMultiply;
    }

    float getVolumeRangeMult()
    {
        // With no main camera, distance is measured from the world origin.
        Vector3 camPos = Vector3.zero;
        if (Camera.main != null)
        {
            camPos = Camera.main.transform.position;
        }

        Vector3 dif = camPos - gameObject.transform.position;
        
        // Returns only 0 or 1: 0 beyond maxHearRange, otherwise 1.
        if(dif.magnitude > maxHearRange)
        {
            return 0;
        }

        if (dif.magnitude < flatVolumeRange)
        {
            return 1;
            
        }

        return 1;
    }

    void OnDrawGizmos()
	{
        if (constantLoop != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, constantHearRange);
        }

        if (oneShots != null && oneShots.Length > 0)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, maxHearRange);
        }

        Gizmos.DrawCube(transform.position, Vector3.one);
	}

    /// <summary>
    /// The parent is shared by name, so this also stops and removes temporary sounds spawned by
    /// other controllers that use the same parent.
    /// </summary>
    public void DestroyAmbientSound()
    {
        StopAmbientSoundLoop();
        if (parentObj != null)
        {
			AudioSource[] tempAS = parentObj.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < tempAS.Length; ++i)
            {
                tempAS[i].Stop();
            }
			
			Destroy(parentObj);
        }
        Destroy(this.gameObject);
    }

    public void StopAmbientSoundLoop()
    {
        // Mutes the loop rather than stopping it, so the source keeps playing at zero volume.
        if (ambientAudioSource != null)
        {
            ambientAudioSource.volume = 0;
        }
    }

    void OnStartRandomSound()
    {
        if (oneShots.Length > 0)
        {
            float vrMult = getVolumeRangeMult();
            vrMult *= tweakVolumeMultiply;
            // After the 0.7 tweak the multiplier is either 0 or 0.7, so this skips the sound only
            // when the camera is out of range.
            if (vrMult > 0.05)
            {

                if (scareDiminish)
                {
                    // Example: option_fxVol 3 gives 0.75, so the multiplier is scaled by 0.5;
                    // option_fxVol 4 gives 1; anything under 2 plays nothing.
                    float scaleme = AUDIO.m.option_fxVol * (1f/4f);
                    if (scaleme < 0.5f)
                    {
                        return;
                    }
                    else
                    {
                        vrMult *= (scaleme - 0.5f) * 2f;
                    }
                }

                int rnd = Random.Range(0, oneShots.Length);
                float vol1 = 1;
                // If the volumes array is shorter than oneShots, the clip falls back to volume 1.
                if (rnd < oneShotVolumes.Length)
                {
                    vol1 = oneShotVolumes[rnd];
                }
                float volVar = (Random.value - 0.5f) * volVariation * 2;
                vol1 += volVar;
                // Example: base 1 with volVariation 0.15 gives 0.85 to 1.15, then ×0.7 from
                // vrMult.
                vol1 = Mathf.Clamp(vol1, 0.1f, 2f);
                vol1 *= vrMult;

                Vector3 pos1 = transform.position;
                // Offsets are ±10 on x and z and 0 to 10 upward on y.
                pos1.x += (Random.value - 0.5f) * 20;
                pos1.y += (Random.value) * 10;
                pos1.z += (Random.value - 0.5f) * 20;

                float pitVar = (Random.value - 0.5f) * pitchVariation * 2;
                // The clamp keeps the final pitch passed below between 0.2 and 2.5.
                pitVar = Mathf.Clamp(pitVar, 0.2f - 1f, 2.5f - 1f);

                PlaySound(oneShots[rnd], pos1, 1 + pitVar, vol1, false);
            }
        }
        else
        {
            Debug.Log("Error, no ambient one-shot sounds assigned    XXXXXXXXXXXXXXXXXXX");
        }
    }

    void Update()
    {
        // Timing pauses only while a HuntController exists and is not in the play state.
        if (HuntController.m != null && HuntController.m.state != HuntController.HuntState.play)
        {
            return;
        }

        nextOneShotTimer -= Time.deltaTime;
        if (nextOneShotTimer < 0)
        {
            OnStartRandomSound();
            // With the defaults (5 × 1..2 × 1.7), the next attempt comes 8.5 to 17 seconds later.
            nextOneShotTimer = oneShotDelay * (1 + Random.value) * tweakDelayMultiply;
        }
    }

    void PlaySound(AudioClip sound, Vector3 pos, float pit, float vol, bool loop)
    {
        if (sound == null)
        {
            return;
        }

        GameObject tempAudioObj = new GameObject("Temp Sound : ");

        AudioSource tempAS = tempAudioObj.AddComponent<AudioSource>();

        if (tempAS == null)
        {
            Debug.LogError("ERROR, couldn't add a soundSource component");
            return;
        }

        tempAS.clip = sound;
        tempAudioObj.name = "Temp Sound : " + sound.name;
        // This is a second options multiplication; the one-shot volume computed by the caller does
        // not include it yet.
        tempAS.volume = vol * AUDIO.m.option_fxVol;
        tempAS.pitch = pit;
        tempAS.loop = loop;
        tempAS.maxDistance = maxHearRange;
        tempAS.rolloffMode = AudioRolloffMode.Linear;

        tempAudioObj.transform.position = pos;

        tempAS.priority = 20;
        tempAS.Play();
        if (parentObj != null)
        {
            tempAudioObj.transform.parent = parentObj.transform;
        }

        if (!loop)
        {
            // Looping sources are never scheduled for removal; they go only when the parent is
            // destroyed.
            Destroy(tempAudioObj, sound.length + 3);
        }
    }
}
