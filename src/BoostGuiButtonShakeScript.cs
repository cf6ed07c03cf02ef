using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes a boost button from side to side for a moment, when a boost particle reaches it, then
/// puts it back where it was.
/// </summary>
public class BoostGuiButtonShakeScript : MonoBehaviour
{
	public float duration = 0.4f;
	public float distance = 6f;
	public float frequency = 30f;

	Vector3 restPosition;
	bool shaking = false;

	public void Shake()
	{
		// A shake that is already running is restarted from the same rest position.
		if( !shaking )
			restPosition = transform.localPosition;
		StopAllCoroutines();
		StartCoroutine( ShakeCR() );
	}

	IEnumerator ShakeCR()
	{
		shaking = true;
		float timer = 0f;
		while( timer < duration )
		{
			// The swing fades out over the duration.
			float offset = Mathf.Sin( timer * frequency ) * distance * ( 1f - timer / duration );
			transform.localPosition = restPosition + new Vector3( offset, 0f, 0f );
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = restPosition;
		shaking = false;
	}
}
