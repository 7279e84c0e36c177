// Stand-in for Android's android.app.Dialog, AlertDialog (+ Builder) and ProgressDialog
// (Mono.Android binding): a window over its activity, on the device's screen from Show until
// Dismiss; an AlertDialog button runs its handler and dismisses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
	public class Dialog
	{
		internal View Content;

		public Dialog(Context context) { Context = context; }

		public Context Context { get; private set; }
		internal string Title;

		public void SetContentView(int layoutResID) { Content = StandIn.Inflater.Inflate(Context, layoutResID); }
		public void SetContentView(View view) { Content = view; }
		public void SetTitle(string title) { Title = title; }

		public View FindViewById(int id) { return Content?.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public void Show() { StandIn.Phone.Current.ShowDialog(this); }
		public void Dismiss() { StandIn.Phone.Current?.DismissDialog(this); }
	}

	public class AlertDialog : Dialog
	{
		public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;

		internal string Message;
		internal readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> Buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();

		protected AlertDialog(Context context) : base(context) { }

		public void SetMessage(string message) { Message = message; }

		internal void Press(int which)
		{
			var b = Buttons.Find(t => t.Item1 == which);
			if (b.Item3 != null) b.Item3(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public class Builder
		{
			readonly AlertDialog _d;

			public Builder(Context context) { _d = new AlertDialog(context); }

			public Builder SetTitle(string title) { _d.Title = title; return this; }
			public Builder SetMessage(string message) { _d.Message = message; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Add(ButtonPositive, text, handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Add(ButtonNegative, text, handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Add(ButtonNeutral, text, handler); }

			Builder Add(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_d.Buttons.RemoveAll(t => t.Item1 == which);
				_d.Buttons.Add(Tuple.Create(which, text, handler));
				return this;
			}

			/// <summary>
			/// Create returns the same dialog on every call, and the Builder's Set methods change
			/// that dialog directly. On Android, each create builds a new dialog.
			/// </summary>
			public AlertDialog Create() { return _d; }
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		public bool Indeterminate { get; set; }

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
		{
			var d = new ProgressDialog(context) { Indeterminate = indeterminate };
			d.SetTitle(title);
			d.SetMessage(message);
			d.Show();
			return d;
		}
	}
}
