// Stand-in for Android's android.graphics.Color and PorterDuff (Mono.Android binding): an ARGB
// colour with its int conversions.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _argb;

		public Color(int argb) { _argb = argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { _argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }

		public static implicit operator int(Color c) { return c._argb; }
		public static explicit operator Color(int argb) { return new Color(argb); }

		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Red { get { return new Color(255, 0, 0); } }

		// "#RRGGBB" or "#AARRGGBB", as Color.parseColor reads them.
		public static Color ParseColor(string colorString)
		{
			// Names such as red, which Android's parseColor accepts, fail here in uint.Parse, and
			// a string lacking '#' is parsed rather than rejected.
			string hex = colorString.TrimStart('#');
			uint v = uint.Parse(hex, NumberStyles.HexNumber);
			if (hex.Length == 6) v |= 0xFF000000;
			else if (hex.Length != 8) throw new ArgumentException("Unknown color");
			return new Color(unchecked((int)v));
		}

		public override string ToString() { return "#" + _argb.ToString("X8"); }
	}

	public class PorterDuff
	{
		public enum Mode { Clear, SrcOver, Multiply, Screen }
	}
}
