// Stand-in for Android's android.view.View (Mono.Android binding): a node of the view tree that the
// device prints and taps; touch, click and focus events go to the handlers the code attached.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
	public class View
	{
		internal ViewGroup ParentGroup;
		internal View FocusedInTree;
		internal bool Pressed;

		public View(Context context) { Context = context; }

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			string id = attrs?.GetAttributeValue(StandIn.Res.AndroidNs, "id");
			if (id != null) Id = StandIn.Res.IdOf(id);
			string vis = attrs?.GetAttributeValue(StandIn.Res.AndroidNs, "visibility");
			if (vis == "invisible") Visibility = ViewStates.Invisible;
			if (vis == "gone") Visibility = ViewStates.Gone;
		}

		public Context Context { get; private set; }
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Drawable Background { get; set; }
		internal int[] Padding;

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<TouchEventArgs> Touch;

		public virtual View FindViewById(int id) { return Id == id ? this : null; }
		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public void SetBackgroundResource(int resid) { Background = new Drawable("@drawable/" + StandIn.Res.NameOf(resid)); }
		public void SetPadding(int left, int top, int right, int bottom) { Padding = new[] { left, top, right, bottom }; }
		public void Invalidate() { }

		internal bool IsFocused { get { return Root.FocusedInTree == this; } }

		internal View Root { get { View v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v; } }

		public bool RequestFocus()
		{
			// Any visible view takes focus here, whereas Android also requires the view to be
			// focusable, and in touch mode focusable in touch mode.
			if (Visibility != ViewStates.Visible) return false;
			View root = Root, old = root.FocusedInTree;
			if (old == this) return true;
			root.FocusedInTree = this;
			if (old != null && old.FocusChange != null) old.FocusChange(old, new FocusChangeEventArgs(false));
			if (FocusChange != null) FocusChange(this, new FocusChangeEventArgs(true));
			return true;
		}

		internal virtual bool PerformClick()
		{
			if (Click == null) return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		// The touch listener sees the event first; a handled event does not reach OnTouchEvent.
		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (Touch != null) {
				var args = new TouchEventArgs(true, e);
				Touch(this, args);
				if (args.Handled) return true;
			}
			return OnTouchEvent(e);
		}

		// A press followed by a release on the view is a click, as on Android.
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// Touch coordinates are dropped, so a release anywhere after a press counts as a
			// click, whereas Android also checks that the release falls inside the view.
			if (e.Action == MotionEventActions.Down) Pressed = true;
			else if (e.Action == MotionEventActions.Up && Pressed) { Pressed = false; PerformClick(); }
			else if (e.Action == MotionEventActions.Cancel) Pressed = false;
			// This always returns true, whereas Android's OnTouchEvent returns false for a view
			// that is neither clickable nor long-clickable.
			return true;
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; private set; }
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; private set; }
		}
	}

	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
}
