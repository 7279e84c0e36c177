// Stand-in for Android's android.view.MotionEvent, KeyEvent, Keycode and Gravity (Mono.Android
// binding): the input events the device sends and the gravity flags views carry.
namespace Android.Views
{
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

	public class MotionEvent
	{
		public MotionEventActions Action { get; private set; }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent { Action = action };
		}
	}

	public enum Keycode { Unknown = 0, Back = 4 }

	public enum KeyEventActions { Down = 0, Up = 1 }

	public class KeyEvent
	{
		internal readonly KeyEventActions Action;
		internal readonly Keycode KeyCode;
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
	}

	[System.Flags]
	public enum GravityFlags
	{
		NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17,
		Top = 48, Bottom = 80, Start = 8388611, End = 8388613
	}
}
