// Device side (StandIn): the Java classes the app reaches through JNIEnv. Only the ad helper is
// there (the ad service itself is not rebuilt): its loadAd calls print "ad: loadAd(VIEW[, LAT,LON])".
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Locations;
using Android.Views;

namespace StandIn
{
	public static class JavaSide
	{
		static readonly Dictionary<string, string[]> _classes = new Dictionary<string, string[]> {
			{ "admobhelper/AdMobHelper", new[] { "loadAd(Landroid/view/View;)V", "loadAd(Landroid/view/View;Landroid/location/Location;)V" } }
		};

		public static List<string> Calls { get; } = new List<string>();

		internal static void CheckClass(string name)
		{
			if (!_classes.ContainsKey(name)) throw new InvalidOperationException("java.lang.NoClassDefFoundError: " + name);
		}

		internal static void CheckMethod(string cls, string name, string sig)
		{
			if (!_classes[cls].Contains(name + sig)) throw new InvalidOperationException("java.lang.NoSuchMethodError: " + name + sig);
		}

		internal static void Call(string cls, string method, object[] args)
		{
			string name = method.Substring(0, method.IndexOf('('));
			var shown = args.Select(a => a is View v ? (Res.NameOf(v.Id) ?? v.GetType().Name) : a is Location l ? l.Latitude + "," + l.Longitude : Convert.ToString(a));
			string line = name + "(" + string.Join(", ", shown) + ")";
			lock (Calls) Calls.Add(cls + "." + line);
			Output.Write("ad: " + line);
		}
	}
}
