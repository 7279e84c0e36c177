// Stand-in for Android's android.app.Activity and Xamarin's ActivityAttribute (Mono.Android
// binding): one screen of the app on the device's activity stack (StandIn.Phone), with its content
// view and its managed dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Activity : Context
	{
		readonly Dictionary<int, Dialog> _dialogs = new Dictionary<int, Dialog>();
		Context _base;
		internal View Content;

		/// <summary>
		/// Nothing checks that an override calls the base OnCreate, unlike Android, which throws
		/// SuperNotCalledException.
		/// </summary>
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStop() { }
		internal void PerformCreate(Bundle b) { OnCreate(b); }
		internal void PerformStop() { OnStop(); }

		public override Context BaseContext { get { return _base ?? (_base = new Context()); } }

		public void SetContentView(int layoutResID) { Content = StandIn.Inflater.Inflate(this, layoutResID); }
		public void SetContentView(View view) { Content = view; }

		public View FindViewById(int id) { return Content?.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public void RunOnUiThread(Action action) { StandIn.Phone.RunOnUiThread(action); }

		public virtual void Finish() { StandIn.Phone.Current.Finish(this); }

		public ISharedPreferences GetPreferences(FileCreationMode mode) { return GetSharedPreferences(GetType().Name, mode); }

		/// <summary>
		/// Every key gives false in this stub, whereas Android's default returns true for the back
		/// key.
		/// </summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }

		protected virtual Dialog OnCreateDialog(int id) { return null; }

		public void ShowDialog(int id)
		{
			Dialog d;
			if (!_dialogs.TryGetValue(id, out d)) {
				d = OnCreateDialog(id);
				if (d == null) return;
				_dialogs[id] = d;
			}
			d.Show();
		}

		public void DismissDialog(int id)
		{
			Dialog d;
			if (!_dialogs.TryGetValue(id, out d)) throw new ArgumentException("no dialog with id " + id + " was ever shown via Activity#showDialog");
			d.Dismiss();
		}

		public void RemoveDialog(int id)
		{
			Dialog d;
			if (_dialogs.TryGetValue(id, out d)) { d.Dismiss(); _dialogs.Remove(id); }
		}
	}
}
