// Stand-in for Android's android.util.Log: logcat-style lines on stderr.
using System;

namespace Android.Util
{
	public static class Log
	{
		static int Write (char level, string tag, string msg)
		{
			// A null msg prints as empty here, where Android's Log throws NullPointerException.
			var line = string.Format ("{0:MM-dd HH:mm:ss.fff} {1}/{2}: {3}", DateTime.Now, level, tag, msg);
			Console.Error.WriteLine (line);
			return line.Length;
		}

		public static int Verbose (string tag, string msg) { return Write ('V', tag, msg); }
		public static int Debug (string tag, string msg) { return Write ('D', tag, msg); }
		public static int Info (string tag, string msg) { return Write ('I', tag, msg); }
		public static int Error (string tag, string msg) { return Write ('E', tag, msg); }
	}
}
