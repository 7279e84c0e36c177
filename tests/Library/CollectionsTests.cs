/*
 * PriorityQueueB pops in its comparer's order, which is reversed here so the largest comes first.
 * LimitedList throws OverflowException past its limit. LimitedQueue drops its oldest item by
 * default, and with false as second argument it throws instead.
 */
using System;
using System.Collections.Generic;
using SYVERIO.Util.Collections;
using Xunit;

public class CollectionsTests
{
	[Fact]
	public void PriorityQueuePopsInComparerOrder ()
	{
		var q = new PriorityQueueB<int> (Comparer<int>.Create ((a, b) => b.CompareTo (a)));
		foreach (var i in new[] { 4, 9, 1, 7, 3 })
			q.Push (i);
		Assert.Equal (9, q.Peek ());
		var popped = new List<int> ();
		while (q.Count > 0)
			popped.Add (q.Pop ());
		Assert.Equal (new[] { 9, 7, 4, 3, 1 }, popped);
	}

	[Fact]
	public void LimitedCollectionsStopOrDropAtTheirLimits ()
	{
		var list = new LimitedList<string> (2);
		list.Add ("a");
		list.Add ("b");
		Assert.Throws<OverflowException> (() => list.Add ("c"));
		var q = new LimitedQueue<int> (2);
		q.Enqueue (1); q.Enqueue (2); q.Enqueue (3);
		Assert.Equal (new[] { 2, 3 }, q.ToArray ());
		var strict = new LimitedQueue<int> (1, false);
		strict.Enqueue (1);
		Assert.Throws<OverflowException> (() => strict.Enqueue (2));
	}
}
