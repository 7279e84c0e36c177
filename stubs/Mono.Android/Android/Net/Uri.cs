// Stand-in for Android's android.net.Uri (Mono.Android binding): a parsed URI string.
namespace Android.Net
{
	public class Uri
	{
		readonly string _s;
		Uri(string s) { _s = s; }
		public static Uri Parse(string uriString) { return new Uri(uriString); }
		public override string ToString() { return _s; }
	}
}
