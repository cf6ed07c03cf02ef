/*
 * Base component that caches its own Transform and Renderer on first access, so subclasses that
 * read transform or renderer repeatedly don't query the GameObject each time; the setters replace
 * the cached reference.
 */
using UnityEngine;

public class RGMonoBase : MonoBehaviour
{
	private Transform m_Transform;
	private Renderer m_Renderer;
	
	public new Transform transform {
		get {
			if (m_Transform == null)
			{
				m_Transform = gameObject.transform;
			}
			return m_Transform;
		}
		set
		{
			if (m_Transform == null)
			{
				m_Transform = gameObject.transform;
			}
			m_Transform = value;
		}
	}
	
	public new Renderer renderer {
		get {
			if (m_Renderer == null)
			{
				m_Renderer = gameObject.renderer;
			}
			return m_Renderer;
		}
		set
		{
			if (m_Renderer == null)
			{
				m_Renderer = gameObject.renderer;
			}
			m_Renderer = value;
		}
	}
}
