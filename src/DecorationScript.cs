using UnityEngine;

/// <summary>
/// On a placed decoration: its game data, and the messages sent to it when it is sold or put into
/// storage (both take it off the park).
/// </summary>
public class DecorationScript : MonoBehaviour
{
	internal ViewableItem data;

	/// <summary>
	/// Called by a SpawnPrefab of this decoration once its spawned part exists: starts the
	/// decoration's own animation so both parts play together.
	/// </summary>
	public void AnimReady()
	{
		Animation anim = GetComponent<Animation>();
		if (anim)
		{
			anim.Play();
		}
	}

	void SoldItem()
	{
		LayoutScript.Ref.destroyObject(gameObject);
	}

	void PlaceInStorage()
	{
		LayoutScript.Ref.destroyObject(gameObject);
	}
}
