// Stand-in for A* Pathfinding's path: the straight line from start to end; never in error.
using UnityEngine;

/// <summary>
/// A found path: its points from start to end. On open ground that is the straight line.
/// </summary>
public class Path
{
	public Vector3[] vectorPath;
	public bool error;

	public Path(Vector3 start, Vector3 end)
	{
		vectorPath = new Vector3[] { start, end };
	}
}
