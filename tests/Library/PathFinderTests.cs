/*
 * Runs GridPathFinder on small character maps and EuclidianPathFinder on nodes joined by explicit
 * sight lists, through the IAStarPoint and IAStarGrid interfaces. A found path lists points from
 * start to end inclusive, and no path gives null. Node holds the A* costs (F = G + H) and parent
 * link, which Grid.ResetNodes clears.
 */
using System.Collections.Generic;
using System.Linq;
using SYVERIO.Util.Algorithms;
using Xunit;

public class PathFinderTests
{
	class Node : IAStarPoint
	{
		public int X { get; set; }
		public int Y { get; set; }
		public double G { get; set; }
		public double H { get; set; }
		public double F { get { return G + H; } }
		public IAStarPoint ParentNode { get; set; }
		public bool IsValidPathPoint { get; set; } = true;
		public List<IAStarPoint> Visible = new List<IAStarPoint> ();
		public IEnumerable<IAStarPoint> VisibleNodes { get { return Visible; } }
	}

	class Grid : IAStarGrid
	{
		public Node[,] N;
		// rows of the map: '#' is a wall
		public Grid (params string[] map)
		{
			// Nodes are indexed [column, row], so ColCount is dimension 0 and RowCount is
			// dimension 1; map[y][x] is row y, column x.
			N = new Node[map [0].Length, map.Length];
			for (int x = 0; x < map [0].Length; x++)
				for (int y = 0; y < map.Length; y++)
					N [x, y] = new Node { X = x, Y = y, IsValidPathPoint = map [y] [x] != '#' };
		}
		public void ResetNodes () { foreach (var n in N) { n.G = n.H = 0; n.ParentNode = null; } }
		public int RowCount { get { return N.GetLength (1); } }
		public int ColCount { get { return N.GetLength (0); } }
		public IAStarPoint GetNode (int col, int row) { return N [col, row]; }
	}

	static string Trace (List<IAStarPoint> path) { return string.Join (" ", path.Select (p => p.X + "," + p.Y)); }

	[Fact]
	public void GridPathGoesAroundWallsAndFailsWhenWalledOff ()
	{
		var g = new Grid ("...", "##.", "...");
		var path = new GridPathFinder (g).FindPath (g.N [0, 0], g.N [0, 2]);
		// Row 1 is walled at columns 0 and 1, so the path goes round through column 2, and with
		// the default heuristic it takes only straight steps.
		Assert.Equal ("0,0 1,0 2,0 2,1 2,2 1,2 0,2", Trace (path));
		g = new Grid ("...", "###", "...");
		Assert.Null (new GridPathFinder (g).FindPath (g.N [0, 0], g.N [0, 2]));
		// With HeuristicMethod 2 and the middle cell opened, the path steps diagonally into it and
		// out again.
		var f = new GridPathFinder (g) { HeuristicMethod = 2 };
		g.N [1, 1].IsValidPathPoint = true;
		Assert.Equal ("0,0 1,1 0,2", Trace (f.FindPath (g.N [0, 0], g.N [0, 2])));
		g = new Grid ("...#...", "...#...", "...#...", ".......");
		path = new GridPathFinder (g).FindPath (g.N [0, 0], g.N [6, 2]);
		// Straight steps from 0,0 to the wall's foot at 3,3 number at least 6, and from there to
		// 6,2 at least 4: 10 steps, 11 points.
		Assert.Equal (11, path.Count);
		Assert.Contains (g.N [3, 3], path);
		Assert.Same (g.N [6, 2], path [10]);
	}

	[Fact]
	public void EuclidianPathFollowsLinesOfSight ()
	{
		Node a = new Node { X = 0, Y = 0 }, b = new Node { X = 5, Y = 1 }, c = new Node { X = 1, Y = 5 }, d = new Node { X = 6, Y = 6 }, e = new Node { X = 9, Y = 9 };
		a.Visible.AddRange (new[] { b, c });
		b.Visible.AddRange (new[] { a, d });
		c.Visible.AddRange (new[] { a, b });
		d.Visible.AddRange (new[] { b, c });
		// Only b lists d among a's neighbours, so the path runs a, b, d; e is in no sight list, so
		// no path reaches it.
		Assert.Equal ("0,0 5,1 6,6", Trace (new EuclidianPathFinder ().FindPath (a, d)));
		Assert.Null (new EuclidianPathFinder ().FindPath (a, e));
	}
}
