/*
 * A List whose own Add throws OverflowException once Count reaches the constructor's capacity;
 * calls made through a List<T> reference skip this check.
 */
using System;
using System.Collections.Generic;

namespace SYVERIO.Util.Collections {
    public class LimitedList<T> : List<T> {
        public LimitedList(int capacity) : base(capacity) {
        }

        public new void Add(T item) {
            if(Count >= Capacity) {
                throw new OverflowException("LimitedList has reached its Capacity. Unable to add another item.");
            }
            base.Add(item);
        }
    }
}
