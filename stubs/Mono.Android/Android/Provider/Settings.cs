// Stand-in for Android's android.provider.Settings.Secure: ANDROID_ID is a random 64-bit hex id made on the
// device's first use and kept in its data folder.
using System;
using System.IO;

namespace Android.Provider
{
	public class Settings
	{
		public class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString (Android.Content.ContentResolver resolver, string name)
			{
				if (name != AndroidId)
					return null;
				var f = Path.Combine (StandIn.Host.DataDir, "android_id");
				if (!File.Exists (f))
					File.WriteAllText (f, Random.Shared.NextInt64 ().ToString ("x16"));
				return File.ReadAllText (f);
			}
		}
	}
}
