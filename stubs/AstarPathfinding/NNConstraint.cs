// Stand-in for A* Pathfinding's nearest-node constraint: settings the caller fills in; every node meets them here.

namespace Pathfinding
{
	public class NNConstraint
	{
		public int area = -1;
		public bool constrainArea;
		public bool constrainWalkability = true;

		/// <summary>
		/// A new constraint with the default settings each time, so a caller may change it.
		/// </summary>
		public static NNConstraint Default
		{
			get { return new NNConstraint(); }
		}
	}
}
