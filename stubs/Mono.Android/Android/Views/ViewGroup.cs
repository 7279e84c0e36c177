// Stand-in for Android's android.view.ViewGroup and its LayoutParams (Mono.Android binding): holds
// child views in order; FindViewById searches the subtree.
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void AddView(View child) { AddView(child, child.LayoutParameters); }

		public void AddView(View child, LayoutParams p)
		{
			// This throws InvalidOperationException, whereas Android throws
			// Java.Lang.IllegalStateException.
			if (child.ParentGroup != null) throw new System.InvalidOperationException("The specified child already has a parent.");
			child.ParentGroup = this;
			// With no params the child keeps its own, possibly null, whereas Android would
			// generate the group's default layout params.
			if (p != null) child.LayoutParameters = p;
			Children.Add(child);
		}

		public void RemoveView(View view)
		{
			if (view == null || !Children.Remove(view)) return;
			view.ParentGroup = null;
			View root = Root;
			if (root.FocusedInTree != null && root.FocusedInTree.Root != root) root.FocusedInTree = null;
		}

		public override View FindViewById(int id)
		{
			if (Id == id) return this;
			foreach (View c in Children) {
				View v = c.FindViewById(id);
				if (v != null) return v;
			}
			return null;
		}

		public class LayoutParams
		{
			public const int MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public int BottomMargin { get; set; }
		}
	}
}
