// Stand-in for GCMSharp's GCMSharp.Client.GCMRegistrar (Google Cloud Messaging client): registration ids are
// made on this device and kept in its preferences; no push service is reached.
using System;
using Android.Content;

namespace GCMSharp.Client
{
	public static class GCMRegistrar
	{
		const string PREFS = "com.google.android.gcm", KEY = "regId";

		static ISharedPreferences Prefs (Context context) { return context.GetSharedPreferences (PREFS, FileCreationMode.Private); }

		public static void CheckDevice (Context context) { }

		public static void CheckManifest (Context context) { }

		public static string GetRegistrationId (Context context) { return Prefs (context).GetString (KEY, ""); }

		public static void Register (Context context, params string[] senderIds)
		{
			Prefs (context).Edit ().PutString (KEY, string.Join (",", senderIds) + ":" + Guid.NewGuid ().ToString ("N")).Commit ();
		}

		public static void UnRegister (Context context) { Prefs (context).Edit ().PutString (KEY, "").Commit (); }
	}
}
