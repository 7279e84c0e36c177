/*
 * Loads a banner ad by calling the static loadAd methods of a Java class through JNI, passing the
 * view and, in one overload, a location. The class handle is looked up once. Each call resolves
 * its method ID from an exact JNI signature, and any failure is logged instead of rethrown.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Locations;
using SYVERIO.Util.Log;

namespace com.nordatia.apps.njtrainschedule
{
	public static class AdMobHelper
	{
		#region Class Constructor
		/// <summary>
		/// This is resolved once, when the class is first used, and both LoadAd overloads share it.
		/// </summary>
		private static IntPtr _helper = JNIEnv.FindClass("admobhelper/AdMobHelper");
		#endregion

		#region Public Methods
		public static void LoadAd (View view)
		{
			try
			{
				IntPtr _loadAdId;
				_loadAdId = JNIEnv.GetStaticMethodID (_helper, "loadAd", "(Landroid/view/View;)V");
				JNIEnv.CallStaticVoidMethod(_helper, _loadAdId, new JValue(view));
			}
			catch (Exception ex)
			{
				Log.Error("Unable to Load Ad", ex);
			}
		}
		public static void LoadAd (View view, Location location)
		{
			try
			{
				IntPtr _loadAdId;
				// The signature must match the Java overload exactly, or GetStaticMethodID throws
				// and the catch only logs the error.
				_loadAdId = JNIEnv.GetStaticMethodID (_helper, "loadAd", "(Landroid/view/View;Landroid/location/Location;)V");
				JNIEnv.CallStaticVoidMethod(_helper, _loadAdId, new JValue(view), new JValue(location));
			}
			catch (Exception ex)
			{
				Log.Error("Unable to Load Ad", ex);
			}
		}
		#endregion
	}
}
