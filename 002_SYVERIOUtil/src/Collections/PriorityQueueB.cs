/*
 * A min-heap kept in a list: index 0 holds the least item by the given comparer, and the children
 * of index p sit at 2p+1 and 2p+2. Push appends and sifts up, and Pop moves the last item to the
 * root and sifts down. Update restores order after the caller changes the item at an index in
 * place.
 */
using System.Collections.Generic;

namespace SYVERIO.Util.Collections {
    /// <summary>
    /// Binary heap over a List: the least item by the comparer sits at index 0.
    /// </summary>
    public class PriorityQueueB<T> : IPriorityQueue<T> {
        private readonly List<T> InnerList = new List<T>();
        private readonly IComparer<T> Comparer;

        public PriorityQueueB(IComparer<T> comparer) {
            Comparer = comparer;
        }

        public int Count {
            get { return InnerList.Count; }
        }

        public T this[int index] {
            get { return InnerList[index]; }
        }

        public void Clear() {
            InnerList.Clear();
        }

        public int Push(T item) {
            InnerList.Add(item);
            // Returns the index where the new item came to rest. Pushing 1 onto [2,5,3] appends it
            // at 3, swaps it with 5 at parent (3-1)/2=1, then with 2 at index 0, and returns 0.
            return Up(InnerList.Count - 1);
        }

        public T Pop() {
            // On an empty queue this index throws, unlike Peek, which gives default(T).
            T result = InnerList[0];
            int last = InnerList.Count - 1;
            InnerList[0] = InnerList[last];
            InnerList.RemoveAt(last);
            if (InnerList.Count > 0) {
                Down(0);
            }
            return result;
        }

        public T Peek() {
            return InnerList.Count > 0 ? InnerList[0] : default(T);
        }

        public void Update(int i) {
            Down(Up(i));
        }

        private int Up(int p) {
            while (p > 0) {
                int parent = (p - 1) / 2;
                // An item equal to its parent stops the climb, so equal items keep their order
                // along that path.
                if (Comparer.Compare(InnerList[p], InnerList[parent]) >= 0) {
                    break;
                }
                Swap(p, parent);
                p = parent;
            }
            return p;
        }

        private int Down(int p) {
            while (true) {
                int least = p, left = 2 * p + 1, right = left + 1;
                if (left < InnerList.Count && Comparer.Compare(InnerList[left], InnerList[least]) < 0) {
                    least = left;
                }
                if (right < InnerList.Count && Comparer.Compare(InnerList[right], InnerList[least]) < 0) {
                    least = right;
                }
                if (least == p) {
                    return p;
                }
                Swap(p, least);
                p = least;
            }
        }

        private void Swap(int a, int b) {
            T t = InnerList[a];
            InnerList[a] = InnerList[b];
            InnerList[b] = t;
        }
    }
}
