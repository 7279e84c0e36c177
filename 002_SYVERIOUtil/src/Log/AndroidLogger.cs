/*
 * Sends log messages to Android's logcat at the matching priority, tagged with Log.AppName. One
 * shared instance is exposed through Default.
 */
using System;

using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SYVERIO.Util.Log
{
	public class AndroidLogger : SYVERIO.Util.Log.Logger {
		private static AndroidLogger _default = new AndroidLogger ();
		public static AndroidLogger Default { get { return _default; } }

		private AndroidLogger () : base()
		{
		}

		public override void Verbose (string s)
		{
			Android.Util.Log.Verbose (FormatAppName (Log.AppName), s);
		}

		public override void Debug (string s)
		{
			Android.Util.Log.Debug (FormatAppName (Log.AppName), s);
		}
		
		public override  void Info (string s)
		{
			Android.Util.Log.Info (FormatAppName (Log.AppName), s);
		}

		public override void Error (string s)
		{
			Android.Util.Log.Error (FormatAppName (Log.AppName), s);
		}

		public override void Error (Exception ex)
		{
			Error (null, ex);
		}

		/// <summary>
		/// The message and the exception are written as separate error entries. An empty message or
		/// a null exception is skipped, so Error(ex) logs only the exception's type, message and
		/// stack trace.
		/// </summary>
		public override void Error (string s, Exception ex)
		{			
			if (!string.IsNullOrEmpty (s))
				Error (s);
			if (ex != null)
				Error (string.Format ("{0}: {1}{2}{3}", ex.GetType (), ex.Message, System.Environment.NewLine, ex.StackTrace));
		}

		/// <summary>
		/// Returns the name unchanged, so the tag is exactly Log.AppName.
		/// </summary>
		private string FormatAppName (string appName)
		{
			return appName;
		}
	}
}
