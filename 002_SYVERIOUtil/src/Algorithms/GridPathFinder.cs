/*
 * Runs an A* search over a rectangular IAStarGrid, moving from each cell to its neighbours in the
 * surrounding 3 by 3 window. A cell whose IsValidPathPoint is false is never entered. In grid
 * mode, the default, only the four straight neighbours are used, so diagonal moves happen only
 * under the Euclidean or diagonal heuristic. Each FindPath call clears the open queue and the
 * closed list and asks the grid to reset its nodes. It then stores G, H and ParentNode on the
 * cells and rebuilds the route from ParentNode links once the end cell is popped.
 */
using System;
using System.Collections.Generic;
using SYVERIO.Util.Collections;

namespace SYVERIO.Util.Algorithms {
	public class GridPathFinder {
		private readonly IAStarGrid _grid;
		
		public GridPathFinder(IAStarGrid grid) {
			_grid = grid;
			HeuristicMethod = HEURISTIC_GRID;
			_open = new PriorityQueueB<IAStarPoint>(new NodeComparer());
			_closed = new List<IAStarPoint>();
		}
		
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
		/// The raw value 0, 1 or 2 picks the heuristic, and 0 also rules out diagonal moves; any
		/// other value throws NotSupportedException.
		/// </summary>
		public int HeuristicMethod { get; set; }

		public List<IAStarPoint> FindPath(IAStarPoint startNode, IAStarPoint endNode) {
            if (startNode == null || endNode == null) {
                return null;
            }
                
			_open.Clear();
			_closed.Clear();
			_grid.ResetNodes();
			
			_startNode = startNode;
			_endNode = endNode;
			
			_startNode.G = 0;
			_startNode.H = CallHeuristic(_startNode);
			
			// When start and end are the same cell the loop is skipped and the result is a path of
			// one cell.
			IAStarPoint node = _startNode;
			while (node != _endNode) {
				
				// The window is clamped to the grid: for a cell at (0,0) on a 10 by 10 grid it
				// spans x 0..1 and y 0..1, which gives three candidates besides the cell itself.
				int startY = Math.Max(0, node.Y - 1);
				int endY = Math.Min(_grid.RowCount - 1, node.Y + 1);
				int startX = Math.Max(0, node.X - 1);
				int endX = Math.Min(_grid.ColCount - 1, node.X + 1);
				
				for (int i = startY; i <= endY; i++) {
					for (int j = startX; j <= endX; j++) {
						// GetNode takes the column first, then the row.
						IAStarPoint test = _grid.GetNode(j, i);
						if (test == node ||
                            !test.IsValidPathPoint ||
							(node.Y != test.Y && node.X != test.X && HeuristicMethod == HEURISTIC_GRID)) {
							
							continue;
						}
						
						double cost = STRAIGHT_COST;
						// A move that changes both row and column is diagonal and costs about
						// 1.414 instead of 1.
						if (node.Y != test.Y && node.X != test.X) {
							cost = DIAGONAL_COST;
						}
						double g = node.G + cost;
						double h = CallHeuristic(test);
						double f = g + h;
						
						// A cell already seen is re-parented only when the new f is lower than its
						// stored F, and it is not pushed onto the queue again.
						if (IsOpen(test) || IsClosed(test)) {
							if (test.F > f) {
								test.G = g;
								test.H = h;
								test.ParentNode = node;
							}					
						} else {
							test.G = g;
							test.H = h;
							test.ParentNode = node;
							_open.Push(test);
						}
					}
				}
				_closed.Add(node);
				// No open cells left after an expansion means the end cannot be reached, so null
				// is returned.
				if (_open.Count == 0) {
					return null;
				}
				
				node = _open.Pop();
			}
			
			var path = new List<IAStarPoint>();
			
			node = _endNode;
			path.Add(_endNode);
			while (node != _startNode) {
				node = node.ParentNode;
				path.Insert(0, node);
			}
			return path;
		}
		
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
		
		/// <summary>
        /// Calculates the cost of the path going from A to B, moving only top to bottom and left to right
		/// </summary>
		private double HeuristicGrid(IAStarPoint node) {
			return (Math.Abs(node.Y - _endNode.Y) * STRAIGHT_COST) + (Math.Abs(node.X - _endNode.X) * STRAIGHT_COST);
		}

        /// <summary>
        /// Returns the heuristic cost of the A* path going only on the dialogs and top to bottom/left to right
        /// </summary>
        private double HeuristicDiagonal(IAStarPoint node) {
            var dy = Math.Abs(node.Y - _endNode.Y);
            var dx = Math.Abs(node.X - _endNode.X);
            // This is the octile estimate: for dx 3 and dy 1 it counts one diagonal step and two
            // straight ones, 1.414 + 2 = 3.414.
            var diagonalSteps = Math.Min(dy, dx);

            var allSteps = dy + dx;
            return DIAGONAL_COST * diagonalSteps + STRAIGHT_COST * (allSteps - 2 * diagonalSteps);
        }
 
        /// <summary>
        /// Returns the heuristic cost of the A* path going anywhere on the grid the straight way (possibly over non-walkable points)
        /// </summary>
        private double HeuristicEuclidian(IAStarPoint node) {
            var dy = node.Y - _endNode.Y;
            var dx = node.X - _endNode.X;

            return Math.Sqrt(dy*dy + dx*dx) * STRAIGHT_COST;
		}

        /// <summary>
        /// Comparer in case both f are the same, which is a perfectly valid case
        /// </summary>
        internal class NodeComparer : IComparer<IAStarPoint> {
            /// <summary>
            /// Returns 0 whenever neither F is greater than the other, which also covers NaN
            /// values.
            /// </summary>
            public int Compare(IAStarPoint a, IAStarPoint b) {
                if (a.F > b.F) {
                    return 1;
                }
                else if (a.F < b.F) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

    }


}
