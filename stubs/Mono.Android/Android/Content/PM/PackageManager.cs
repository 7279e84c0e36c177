// Stand-in for Android's android.content.pm package (PackageManager, PackageInfo, PackageInfoFlags, ApplicationInfo,
// ScreenOrientation): answers from the app's own Properties/AndroidManifest.xml; no other package is installed.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags { Activities = 1 }

	public enum ScreenOrientation { Portrait = 1 }

	public class PackageManager
	{
		internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

		internal static XElement Manifest ()
		{
			return XDocument.Load (Path.Combine (StandIn.Host.AppDir, "Properties", "AndroidManifest.xml")).Root;
		}

		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			var m = Manifest ();
			if (packageName != (string)m.Attribute ("package"))
				throw new NameNotFoundException (packageName);
			// Only VersionName is filled; Android's PackageInfo also carries the package name and
			// version code.
			return new PackageInfo { VersionName = (string)m.Attribute (A + "versionName") };
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException (string name) : base (name) { }
		}
	}

	public class PackageInfo
	{
		public string VersionName;
	}

	public class ApplicationInfo
	{
		public string LoadLabel (PackageManager pm)
		{
			return (string)PackageManager.Manifest ().Element ("application").Attribute (PackageManager.A + "label");
		}
	}
}
