// Stand-in for Android's android.os.Build, Build.VERSION and BuildVersionCodes: the device reports the host
// machine (name, OS) and a Jelly Bean API level.
using System.Runtime.InteropServices;

namespace Android.OS
{
	public enum BuildVersionCodes { Honeycomb = 11, JellyBean = 16 }

	public static class Build
	{
		public static string Manufacturer { get { return "StandIn"; } }
		public static string Product { get { return System.Environment.MachineName; } }
		public static string Model { get { return RuntimeInformation.OSDescription; } }

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.JellyBean; } }
			public static string Sdk { get { return ((int)SdkInt).ToString (); } }
		}
	}
}
