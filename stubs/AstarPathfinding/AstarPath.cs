// Stand-in for A* Pathfinding's graph: open ground everywhere; the nearest node is the grid point nearest the position, all in one area.
using UnityEngine;
using Pathfinding;

/// <summary>
/// The walkable graph. Nothing blocks a straight line here, so every grid point is a walkable
/// node of one connected area.
/// </summary>
public class AstarPath
{
	public static AstarPath active = new AstarPath();

	/// <summary>
	/// Spacing of the grid nodes, in world units.
	/// </summary>
	public const float nodeSize = 1f;

	public NNInfo GetNearest(Vector3 position)
	{
		Node node = new Node();
		node.position = new Vector3(Mathf.Round(position.x / nodeSize) * nodeSize, position.y, Mathf.Round(position.z / nodeSize) * nodeSize);
		node.area = 1;
		return new NNInfo(node);
	}

	/// <summary>
	/// Every node is walkable and in the one area, so the constraint is met by the nearest node.
	/// </summary>
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint, Node hint)
	{
		return GetNearest(position);
	}

	public void Scan()
	{
		// Open ground has no obstacles to find: the graph is the same after every scan.
	}
}
