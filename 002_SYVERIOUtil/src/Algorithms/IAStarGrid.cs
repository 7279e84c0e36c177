/*
 * Grid of path-search nodes, read by column then row, with a reset for all nodes.
 */
namespace SYVERIO.Util.Algorithms
{
	public interface IAStarGrid
	{
		void ResetNodes ();
		int RowCount { get; }
		int ColCount { get; }
		IAStarPoint GetNode(int col, int row);
	}
}
