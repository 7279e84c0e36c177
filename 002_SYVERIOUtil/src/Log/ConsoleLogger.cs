using System;
using Android.Util;
using System.Diagnostics;

namespace SYVERIO.Util.Log
{
	public class ConsoleLogger : SYVERIO.Util.Log.Logger {
		private static ConsoleLogger _default = new ConsoleLogger ();
		public static ConsoleLogger Default { get { return _default; } }

		private ConsoleLogger () : base()
		{
		}

		public override void Verbose (string s)
		{
			Console.WriteLine (DefaultFormatting ('V', s));
		}

		public override void Debug (string s)
		{
			Console.WriteLine (DefaultFormatting ('D', s));
		}
		
		public override  void Info (string s)
		{
			Console.WriteLine (DefaultFormatting ('I', s));
		}

		public override void Error (string s)
		{
			Console.WriteLine (DefaultFormatting ('E', s));
		}

		public override void Error (Exception ex)
		{
			Error (null, ex);
		}

		/// <summary>
		/// The message and the exception go out as two separate E lines. An empty message or a null
		/// exception is left out.
		/// </summary>
		public override void Error (string s, Exception ex)
		{			
			if (!string.IsNullOrEmpty (s))
				Error (s);
			if (ex != null)
				Error (ex.GetType () + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
		}
	}
}
