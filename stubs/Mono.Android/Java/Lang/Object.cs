// Stand-in for Java's java.lang.Object, String and IllegalArgumentException (Mono.Android binding).
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public virtual void Dispose () { }
	}

	public sealed class String : Object
	{
		readonly string _s;

		public String (string s) { _s = s; }

		public override string ToString () { return _s; }
	}

	public class IllegalArgumentException : Exception
	{
	}
}
