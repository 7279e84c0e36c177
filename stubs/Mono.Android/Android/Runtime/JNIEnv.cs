// Stand-in for Xamarin.Android's Android.Runtime.JNIEnv and JValue: Java classes and static methods
// are looked up by name and calls are recorded; the device's Java side (StandIn.JavaSide) answers.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public struct JValue
	{
		internal readonly object Value;
		public JValue(object value) { Value = value; }
	}

	public static class JNIEnv
	{
		static readonly List<string> _names = new List<string>();

		static IntPtr Handle(string name)
		{
			lock (_names) { _names.Add(name); return (IntPtr)_names.Count; }
		}

		static string Name(IntPtr handle) { lock (_names) return _names[(int)handle - 1]; }

		public static IntPtr FindClass(string classname)
		{
			StandIn.JavaSide.CheckClass(classname);
			return Handle(classname);
		}

		public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string sig)
		{
			StandIn.JavaSide.CheckMethod(Name(jclass), name, sig);
			return Handle(name + sig);
		}

		public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
		{
			var args = new object[parms.Length];
			for (int i = 0; i < parms.Length; i++) args[i] = parms[i].Value;
			StandIn.JavaSide.Call(Name(jclass), Name(jmethod), args);
		}
	}
}
