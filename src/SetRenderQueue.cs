using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
/// <summary>
/// SetRenderQueue forces the assigned queues on start.
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
	protected List<int> m_queues = new List<int>();

	/// <summary>
	/// Set the render queues.
	/// </summary>
	protected void Awake ()
	{
		// With no queues set, the transparent queue 3000 is used.
		if (m_queues.Count == 0)
			m_queues.Add(3000);

		// Reading materials gives per-renderer copies, so shared materials stay untouched.
		Material[] materials = renderer.materials;

		// Extra materials repeat the last listed queue.
		while (m_queues.Count < materials.Length)
			m_queues.Add(m_queues[m_queues.Count - 1]);

		for (int i = 0; i < materials.Length; ++i)
			materials[i].renderQueue = m_queues[i];

		// Runs once on Awake, then removes itself.
		Destroy(this);
	}
}
