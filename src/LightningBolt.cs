using UnityEngine;

/// <summary>
/// A lightning bolt between two objects: it stays stretched between them, flickering, for its life time.
/// </summary>
public class LightningBolt : MonoBehaviour
{
	Transform from;
	Transform to;
	float jitter;

	/// <summary>Strikes from start to end for lifeTime seconds, its middle jumping about by up to jitter.</summary>
	public void initLightning(Transform start, Transform end, float lifeTime, float jitter)
	{
		from = start;
		to = end;
		this.jitter = jitter;
		Destroy(gameObject, lifeTime);
		Update();
	}

	void Update()
	{
		if (from == null || to == null)
		{
			Destroy(gameObject);
			return;
		}
		Vector3 span = to.position - from.position;
		transform.position = from.position + span * 0.5f + Random.onUnitSphere * Random.value * jitter;
		if (span != Vector3.zero)
		{
			transform.forward = span;
		}
		transform.localScale = new Vector3(1f, 1f, span.magnitude);
	}
}
