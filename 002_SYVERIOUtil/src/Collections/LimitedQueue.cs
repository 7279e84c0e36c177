/*
 * A Queue capped at Limit items: when it is full, Enqueue either drops the oldest item (the
 * default) or throws OverflowException.
 */
using System.Collections.Generic;

namespace SYVERIO.Util.Collections {
    public class LimitedQueue<T> : Queue<T> {
        public LimitedQueue(int limit) : this(limit, true) {
        }
        
        public LimitedQueue(int limit, bool dequeueAtLimit) {
            Limit = limit;
            DequeueAtLimit = dequeueAtLimit;
        }

        public int Limit {
            get;
            private set;
        }

        public bool DequeueAtLimit {
            get;
            private set;
        }

        /// <summary>
        /// This hides Queue.Enqueue, so only calls made through this type are checked; with a limit
        /// of 0 and dropping on, Dequeue on the empty queue throws.
        /// </summary>
        public new void Enqueue(T item) {
            if (Count >= Limit) {
                if (DequeueAtLimit == false) {
                    throw new System.OverflowException("LimitedQueue has reached is Limit, unable to add more items");
                } else {
                    Dequeue();
                }
            }
            base.Enqueue(item);
        }
    }
}
