// Stand-in for Android's android.os.Environment: external storage is the device's sdcard/ folder, always mounted.
using System.IO;

namespace Android.OS
{
	public static class Environment
	{
		public static string ExternalStorageState { get { return Directory.Exists (Path.Combine (StandIn.Host.DataDir, "sdcard")) ? "mounted" : "removed"; } }

		public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File (Path.Combine (StandIn.Host.DataDir, "sdcard")); } }
	}
}
