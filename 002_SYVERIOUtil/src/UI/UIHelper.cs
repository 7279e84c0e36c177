/*
 * Touch handler that darkens a view's background while it is pressed by multiplying it with grey,
 * removes the tint on release or cancel, and then passes the event on to the view.
 */
using System;
using Android.Views;
using Android.Graphics;

namespace SYVERIO.Util.UI
{
	public class UIHelper
	{
		public static void HandleTintViewPressDown (object sender, View.TouchEventArgs ea)
		{
			View view = sender as View;
			MotionEvent motionEvent = ea.Event;
			if(view == null) {
				Log.Log.Error(string.Format("TintViewPressDown received a non-View sender [{0}]", view));
			}
				
			if(motionEvent.Action == MotionEventActions.Down) {
				Color c = new Color(150,150,150, 255);
				view.Background.SetColorFilter(c, PorterDuff.Mode.Multiply);
				view.Invalidate();
			} else if(motionEvent.Action == MotionEventActions.Up || motionEvent.Action == MotionEventActions.Cancel) {
				view.Background.ClearColorFilter();
				view.Invalidate();
			} 
			
			// Forwarding the event keeps the view's own touch handling, such as clicks, working
			// while this handler is attached.
			view.OnTouchEvent(motionEvent);
		}
	}
}
