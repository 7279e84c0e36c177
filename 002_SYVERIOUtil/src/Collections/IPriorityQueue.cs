/*
 * Priority queue whose Push returns an int and whose Update takes an int.
 */
namespace SYVERIO.Util.Collections
{
	public interface IPriorityQueue<T>
	{	
		int Push(T item);		
		
		T Pop();
		
		T Peek();
		
		void Update(int i);
	}
}
