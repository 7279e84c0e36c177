/*
 * Finds a route between two points with an A* search over a visibility graph. From each node the
 * search may move to any point in that node's VisibleNodes, and each move costs the straight-line
 * distance between the two points. FindPath clears its open priority queue (ranked by F) and its
 * closed list at the start of every call. It writes G, H and ParentNode directly onto the point
 * objects. Once the end node is popped, the route is rebuilt by following ParentNode links back to
 * the start, and HeuristicMethod picks the estimate used toward the end, Euclidean by default.
 */
using System;
using System.Collections.Generic;
using SYVERIO.Util.Collections;

namespace SYVERIO.Util.Algorithms {
    /// <summary>
    /// Return line-on-site path between A and B.
    /// </summary>
	public class EuclidianPathFinder {
	    public EuclidianPathFinder() {
			HeuristicMethod = HEURISTIC_EUCLIDIAN;
			_open = new PriorityQueueB<IAStarPoint>(new NodeComparer());
			_closed = new List<IAStarPoint>();
		}
		
		/// <summary>
		/// The open and closed sets and the endpoints are instance fields, so each FindPath call
		/// overwrites the state of the previous search.
		/// </summary>
		private PriorityQueueB<IAStarPoint> _open;
		private List<IAStarPoint> _closed;
		private IAStarPoint _startNode;
		private IAStarPoint _endNode;
		private const double STRAIGHT_COST = 1.0;
		private const double DIAGONAL_COST = 1.4142135623730950488016887242097;
		
		private const int HEURISTIC_GRID = 0;
		private const int HEURISTIC_EUCLIDIAN = 1;
		private const int HEURISTIC_DIAGONAL = 2;
		
		/// <summary>
		/// Takes the raw values 0 (grid), 1 (Euclidean) or 2 (diagonal), because the constants are
		/// private; any other value makes FindPath throw NotSupportedException on its first
		/// heuristic call.
		/// </summary>
		public int HeuristicMethod { get; set; }

		public List<IAStarPoint> FindPath(IAStarPoint startNode, IAStarPoint endNode) {
            if (startNode == null || endNode == null) {
                return null;
            }
			_open.Clear();
			_closed.Clear();
			
			_startNode = startNode;
			_endNode = endNode;
			
			_startNode.G = 0;
			_startNode.H = CallHeuristic(_startNode);
			
			IAStarPoint node = _startNode;
			// If start and end are the same object, the loop is skipped and the path holds only
			// that node.
			while (node != _endNode) {
				foreach (IAStarPoint lineOfSite in node.VisibleNodes) {
					if (lineOfSite == node ) {
						continue;
					}

			    	// The step cost is the Euclidean distance whatever heuristic is chosen; a move
			    	// from (0,0) to (3,4) adds 5 to G.
			    	double cost = HeuristicEuclidian(node, lineOfSite);
                    double g = node.G + cost;
				    double h = CallHeuristic(lineOfSite);
					double f = g + h;
						
					// A node already seen is re-parented only when the new f is lower than its
					// stored F, and it is not pushed onto the queue again.
					if (IsOpen(lineOfSite) || IsClosed(lineOfSite)) {
						if (lineOfSite.F > f) {
						    lineOfSite.G = g;
						    lineOfSite.H = h;
						    lineOfSite.ParentNode = node;
						}					
					} else {
						lineOfSite.G = g;
						lineOfSite.H = h;
						lineOfSite.ParentNode = node;
						_open.Push(lineOfSite);
					}
				}
				_closed.Add(node);

				if (_open.Count == 0) {
                    System.Console.WriteLine("no path found");
					return null;
				}
				
				node = _open.Pop();
			}
			
			var path = new List<IAStarPoint>();
			
			node = _endNode;
			path.Add(_endNode);
			// Follows ParentNode links from the end back to the start, inserting each at the front
			// so the list runs from start to end.
			while (node != _startNode) {
				node = node.ParentNode;
				path.Insert(0, node);
			}
			return path;
		}
		
		/// <summary>
		/// Scans the queue linearly through its indexer, so each neighbour check costs time in
		/// proportion to the open set's size.
		/// </summary>
		private bool IsOpen(IAStarPoint node) {
			for (int i = 0; i < _open.Count; i++) {
				if (_open[i] == node) {
					return true;
				}
			}
			return false;
		}
		
		private bool IsClosed(IAStarPoint node) {
			for (int i = 0; i < _closed.Count; i++) {
				if (_closed[i] == node) {
					return true;
				}
			}
			return false;
		}
		
		private double CallHeuristic(IAStarPoint node) {
			if (HeuristicMethod == HEURISTIC_GRID) {
				return HeuristicGrid(node);
			} else if (HeuristicMethod == HEURISTIC_DIAGONAL) {
				return HeuristicDiagonal(node);
			} else if (HeuristicMethod == HEURISTIC_EUCLIDIAN) {
				return HeuristicEuclidian(node);
			} else {
				throw new NotSupportedException("Unknown HEURISTIC_* method passed.");
			}
		}
		
		private double HeuristicGrid(IAStarPoint node) {
		    return HeuristicGrid(node, _endNode);
		}

		private double HeuristicGrid(IAStarPoint a, IAStarPoint b) {
			return (Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y)) * STRAIGHT_COST;
		}

        private double HeuristicDiagonal(IAStarPoint node) {
            return HeuristicDiagonal(node, _endNode);
        }

        private double HeuristicDiagonal(IAStarPoint a, IAStarPoint b) {
            var dy = Math.Abs(a.Y - b.Y);
            var dx = Math.Abs(a.X - b.X);
            var diagonalSteps = Math.Min(dy, dx);

            var allSteps = dy + dx;
            return DIAGONAL_COST * diagonalSteps + STRAIGHT_COST * (allSteps - 2 * diagonalSteps);
        }
 
        private double HeuristicEuclidian(IAStarPoint node) {
            return HeuristicEuclidian(node, _endNode);
		}

        private double HeuristicEuclidian(IAStarPoint a, IAStarPoint b) {
            var dy = a.Y - b.Y;
            var dx = a.X - b.X;

            return Math.Sqrt(dy * dy + dx * dx) * STRAIGHT_COST;
        }

        internal class NodeComparer : IComparer<IAStarPoint> {
            public int Compare(IAStarPoint a, IAStarPoint b) {
                return a.F.CompareTo(b.F);
            }
        }
	}
}
