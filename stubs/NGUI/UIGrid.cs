// Stand-in for NGUI's UIGrid: lays its active children out in cells, in a row or a column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition(UIGrid grid, List<Transform> list);

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Orders the children by name instead of by their place under the grid.</summary>
	public bool sorted;
	/// <summary>Set to reposition on the next Update.</summary>
	public bool repositionNow;

	public OnReposition OnPreReposition;
	public OnReposition OnPostReposition;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Puts each active child in its cell: a row grows to the right, a column downward.</summary>
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		if (sorted)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}

		if (OnPreReposition != null)
		{
			OnPreReposition(this, list);
		}
		for (int i = 0; i < list.Count; i++)
		{
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * i, 0f, z)
				: new Vector3(0f, -cellHeight * i, z);
		}
		if (OnPostReposition != null)
		{
			OnPostReposition(this, list);
		}
	}
}
