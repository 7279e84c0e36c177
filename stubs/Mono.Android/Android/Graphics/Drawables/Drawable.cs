// Stand-in for Android's android.graphics.drawable.Drawable and ColorDrawable (Mono.Android
// binding): a background named by its resource or colour, with the colour filter the code set.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
		internal string Name;
		internal Color? Filter;
		internal PorterDuff.Mode FilterMode;

		internal Drawable(string name) { Name = name; }

		public void SetColorFilter(Color color, PorterDuff.Mode mode) { Filter = color; FilterMode = mode; }
		public void ClearColorFilter() { Filter = null; }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) : base(color.ToString()) { Color = color; }
		internal readonly Color Color;
	}
}
