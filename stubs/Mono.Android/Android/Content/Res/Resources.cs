// Stand-in for Android's android.content.res.Resources (Mono.Android binding): colours from the app's Resources/values files.
using Android.Graphics;

namespace Android.Content.Res
{
	public class Resources
	{
		public Color GetColor(int id) { return StandIn.Res.GetColor(id); }
	}
}
