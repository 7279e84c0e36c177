// Stand-in for Android's android.content.Context (Mono.Android binding), system services, prefs and package part;
// also android.content.ContentResolver (only passed along).
using Android.Content.PM;

namespace Android.Content
{
	public partial class Context
	{
		public const string ConnectivityService = "connectivity";

		public virtual object GetSystemService (string name)
		{
			// Any name but connectivity gives null in this stub, whereas Android returns the
			// matching system service.
			return name == ConnectivityService ? new Android.Net.ConnectivityManager () : null;
		}

		public virtual ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return new SharedPreferences (name);
		}

		public virtual PackageManager PackageManager { get { return new PackageManager (); } }

		public virtual string PackageName { get { return PackageManager.Manifest ().Attribute ("package").Value; } }

		public virtual ApplicationInfo ApplicationInfo { get { return new ApplicationInfo (); } }

		public virtual ContentResolver ContentResolver { get { return new ContentResolver (); } }
	}

	public class ContentResolver
	{
	}
}
