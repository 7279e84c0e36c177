// Stand-in for Android's android.widget.Toast (Mono.Android binding): Show prints "toast: TEXT" to
// the device's output.
using Android.Content;

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		string _text;

		public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { _text = text }; }

		public void Show() { StandIn.Output.Write("toast: " + _text); }
	}
}
