// Stand-in for Android's android.widget layouts (Mono.Android binding): FrameLayout, LinearLayout,
// RelativeLayout, ScrollView and ViewFlipper with their LayoutParams; a ViewFlipper shows one child.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public enum Orientation { Vertical = 1 }

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Orientation Orientation { get; set; }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public enum LayoutRules { Below = 3, AlignParentLeft = 9 }

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public new class LayoutParams : MarginLayoutParams
		{
			internal readonly Dictionary<LayoutRules, int> Rules = new Dictionary<LayoutRules, int>();
			public LayoutParams(int width, int height) : base(width, height) { }
			public void AddRule(LayoutRules verb) { Rules[verb] = -1; }
			public void AddRule(LayoutRules verb, int anchor) { Rules[verb] = anchor; }
		}
	}

	public class ViewFlipper : FrameLayout
	{
		int _shown;

		public ViewFlipper(Context context) : base(context) { }
		public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Animation InAnimation { get; set; }
		public Animation OutAnimation { get; set; }

		public int DisplayedChild
		{
			get { return _shown; }
			// This wraps by modulo, so 5 with 3 children shows child 2, whereas Android's
			// ViewFlipper sends any index past the end to 0 and any negative index to the last
			// child.
			set { _shown = Children.Count == 0 ? 0 : (value % Children.Count + Children.Count) % Children.Count; }
		}

		internal View CurrentView { get { return Children.Count == 0 ? null : Children[DisplayedChild]; } }

		public void ShowNext() { DisplayedChild = _shown + 1; }
		public void ShowPrevious() { DisplayedChild = _shown - 1; }
	}
}
