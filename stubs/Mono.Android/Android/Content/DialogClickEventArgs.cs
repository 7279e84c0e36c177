// Stand-in for Android's DialogInterface.OnClickListener arguments (Mono.Android binding): which
// dialog button was pressed (-1 positive, -2 negative, -3 neutral).
using System;

namespace Android.Content
{
	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; private set; }
	}
}
