// Stand-in for A* Pathfinding's graph node: a walkable grid point with its connected area.
using UnityEngine;

namespace Pathfinding
{
	public class Node
	{
		public Vector3 position;
		public int area;
	}

	/// <summary>
	/// The answer of a nearest-node query.
	/// </summary>
	public struct NNInfo
	{
		public Node node;

		public NNInfo(Node node)
		{
			this.node = node;
		}
	}
}
