using UnityEngine;

/// <summary>
/// An icon in the UI that hovers over a world object and bobs up and down, e.g. the construction
/// sign over a land plot being cleared. Copies are made from a template with GetIcon.
/// </summary>
public class BounceIconScript : MonoBehaviour
{
	public UISprite icon;
	/// <summary>Height of the bounce in UI units, and bounces per second.</summary>
	public float bounceHeight = 10f;
	public float bounceSpeed = 1.5f;

	GameObject target;
	Vector3 offset;

	/// <summary>
	/// A copy of template showing the sprite iconName, kept over target at a world offset.
	/// </summary>
	public static BounceIconScript GetIcon(BounceIconScript template, string iconName, GameObject target, Vector3 offset)
	{
		GameObject copy = (GameObject)Instantiate(template.gameObject);
		copy.transform.parent = template.transform.parent;
		copy.transform.localScale = template.transform.localScale;
		copy.SetActive(true);

		BounceIconScript bounceIcon = copy.GetComponent<BounceIconScript>();
		bounceIcon.icon.spriteName = iconName;
		bounceIcon.target = target;
		bounceIcon.offset = offset;
		bounceIcon.Update();
		return bounceIcon;
	}

	void Update()
	{
		if (!target)
			return;

		Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position + offset);
		transform.position = ParkSceneScript.m.guiCam.ScreenToWorldPoint(screen);
		Vector3 local = transform.localPosition;
		local.y += Mathf.Abs(Mathf.Sin(Time.time * bounceSpeed * Mathf.PI)) * bounceHeight;
		local.z = 0f;
		transform.localPosition = local;
	}
}
