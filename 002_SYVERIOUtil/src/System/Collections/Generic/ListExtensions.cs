/*
 * Adds List<T> helpers that test membership with List.Contains and its default equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
	public static class ListExtensions {
		public static void AddIfNotContains<T> (this List<T> me, T item)
		{
			if (!me.Contains (item))
				me.Add (item);
		}

		/// <summary>
		/// Scans that in order and stops at the first element found in me. An empty that gives
		/// false.
		/// </summary>
		public static bool ContainsAny<T> (this List<T> me, T[] that)
		{
			for (int i = 0; i < that.Length; i++)
				if (me.Contains (that [i]))
					return true;
			return false;
		}

		public static bool ContainsAny<T>(this List<T> me, List<T> that)
		{
			foreach (var item in that)
				if (me.Contains (item))
					return true;
			return false;
		}
	}
}
