/*
 * Node for a grid path search: its position, the G, H and F cost values, a parent link and the
 * nodes it can see.
 */
using System.Collections.Generic;

namespace SYVERIO.Util.Algorithms
{
	public interface IAStarPoint
	{
		int X { get; set; }
		int Y { get; set; }
		double G { get; set; }
		double H { get; set; }
		double F { get; }
		IAStarPoint ParentNode { get; set; }
		bool IsValidPathPoint { get; }
		IEnumerable<IAStarPoint> VisibleNodes { get; }
	}
}
