using UnityEngine;

/// <summary>
/// The hunt's effect assets: the sounds of hits, the player's pain and game over, and the lightning bolt.
/// </summary>
public class FX : MonoBehaviour
{
	public static FX m;

	public AudioClip sfx_bodyMauled;
	public AudioClip sfx_bodyPummelled;
	public AudioClip sfx_bodySlashed;
	public AudioClip sfx_gameOver;
	public AudioClip sfx_gameOverShowObjectives;
	public AudioClip sfx_hitFlesh;
	public AudioClip sfx_playerOuch1;
	public AudioClip sfx_playerOuch2;
	public AudioClip sfx_playerOuchDead;
	public AudioClip sfx_timeFreeze;
	/// <summary>Prefab with a LightningBolt, drawn between chained ducks.</summary>
	public GameObject vfx_lightningBolt;

	void Awake()
	{
		m = this;
	}
}
