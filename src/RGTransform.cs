/*
 * Transform subclass whose Find caches results by child name in two parallel lists kept at
 * matching indices, so a repeated name returns the stored Transform without searching. A name that
 * wasn't found is stored too, so later calls return null for it without searching again.
 */
using UnityEngine;
using System.Collections.Generic;

public class RGTransform : Transform
{
	private List<string> m_FoundChildrenNames;
	private List<RGChildObject> m_FoundChildren;

	public new Transform Find(string a_Name)
	{	
		Debug.LogError("MY CLASS USED");
		if (m_FoundChildrenNames == null)
		{
			m_FoundChildrenNames = new List<string>();
		}

		if (m_FoundChildren == null)
		{
			m_FoundChildren = new List<RGChildObject>();
		}

		if (m_FoundChildrenNames.Contains(a_Name))
		{
			return m_FoundChildren[m_FoundChildrenNames.IndexOf(a_Name)].b_Transform;
		}
		else
		{
			Transform t_Transform = transform.Find(a_Name);
			m_FoundChildrenNames.Add(a_Name);
			RGChildObject t_RgChild = new RGChildObject(t_Transform);
			m_FoundChildren.Add(t_RgChild);
			return t_Transform;
		}
	}
}
public class RGChildObject
{
	public Transform b_Transform;

	public RGChildObject(Transform a_Transform)
	{
		b_Transform = a_Transform;
	}
}
