/*
 * Every LateUpdate, also in the editor, moves this object between two local positions by the
 * sprite's fill amount, clamped to 0–1 with NaN read as 0, then adds the offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LerpPositionFromSpriteFill : MonoBehaviour
{
	public UISprite sprite;
	public Transform transform0;
	public Transform transform1;
	public Vector3 vector0, vector1, offset;
	
	Transform transform;
	float fillAmount;

	void LateUpdate ()
	{
		if (! transform)
		{
			transform = GetComponent<Transform>();
		}
		
		if (! sprite)
		{
			return;
		}
		
		// An assigned transform overrides its stored vector, so vector0 and vector1 only act as
		// fallbacks.
		if (transform0)
		{
			vector0 = transform0.localPosition;
		}
		
		if (transform1)
		{
			vector1 = transform1.localPosition;
		}
		
		fillAmount = sprite.fillAmount;
		
		if (float.IsNaN(fillAmount))
		{
			fillAmount = 0f;
		}
		
		transform.localPosition = Vector3.Lerp(
			vector0,
			vector1,
			Mathf.Clamp01(fillAmount)
			) + offset;
	}
}
