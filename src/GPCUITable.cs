using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lays its active children out in a column, ordered by name, one cellHeight apart. Setting
/// repositionNow lays them out on the next LateUpdate and clears the flag.
/// </summary>
public class GPCUITable : MonoBehaviour
{
	public float cellHeight = 100f;
	public bool repositionNow = false;

	void LateUpdate()
	{
		if( !repositionNow )
			return;
		repositionNow = false;

		List<Transform> children = new List<Transform>();
		foreach( Transform child in transform )
		{
			if( child.gameObject.activeSelf )
				children.Add( child );
		}

		float y = 0f;
		foreach( Transform child in children.OrderBy( entry => entry.name ) )
		{
			Vector3 pos = child.localPosition;
			pos.x = 0f;
			pos.y = y;
			child.localPosition = pos;
			y -= cellHeight;
		}
	}
}
