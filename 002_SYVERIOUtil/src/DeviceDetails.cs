/*
 * Reports fixed platform flags for an Android build, plus app and device facts read from the
 * Android context and the Build class. Every member is static, and the private constructor blocks
 * instances.
 */
using System.Text;
using Android.App;

namespace SYVERIO.Util
{
	public sealed class DeviceDetails
	{
		private DeviceDetails ()
		{

		}

		public static bool IsiOS
		{
			get { return false; }
		}

		public static bool IsAndroid
		{
			get { return true; }
		}

		public static bool IsWindowsPhone
		{
			get { return false; }
		}

		public static string ApplicationName
		{
			get
			{
				var pm = Application.Context.PackageManager;
				return Application.Context.ApplicationInfo.LoadLabel (pm);
			}
		}

		public static string ApplicationVersion
		{
			get
			{
				var pm = Application.Context.PackageManager;
				// VersionName is the human-readable version string of the package, not the numeric
				// version code.
				var p = pm.GetPackageInfo (Application.Context.PackageName, Android.Content.PM.PackageInfoFlags.Activities);
				return p.VersionName;
			}
		}

		public static bool IsRetina
		{
			get { return false; }
		}

		public static bool IsTall
		{
			get { return false; }
		}

		public static DeviceType DeviceType
		{
			get { return DeviceType.Android; }
		}

		public static string DeviceId
		{
			get
			{
                // Any failure while reading the secure setting yields "unknown" instead of
                // throwing.
                try
                {
                    return Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                }
                catch { }
                return "unknown";
			}
		}

		public static string DeviceName
		{
			// A null manufacturer or product is replaced by "Unknown" on its side of the space.
			get { return (Android.OS.Build.Manufacturer ?? "Unknown") + " " + (Android.OS.Build.Product ?? "Unknown"); }
		}

		public static string DeviceModel
		{
			get { return Android.OS.Build.Model; }
		}

		public static string DeviceVersion
		{
			get { return Android.OS.Build.VERSION.Sdk; }
		}
	}
}
