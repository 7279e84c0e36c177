// The library's UI helpers on the device stand-in (StandIn.Phone), driven as a user would.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;
using SYVERIO.Util.UI;
using Xunit;

/// <summary>
/// Runs the library's UI helpers on a StandIn Phone. Each test starts PlainActivity, a layout with
/// one button that counts its clicks, and waits for the phone to go idle. Helpers are then created
/// through phone.Invoke, and the test checks the text that Screen or Run renders. The tests cover
/// dialog button indices, dismissing a loading dialog from other threads, and the press tint a
/// touch handler applies.
/// </summary>
public class UIHelpersTests
{
	public class PlainActivity : Activity
	{
		public Button Button;
		public int Clicks;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			var layout = new LinearLayout (this);
			Button = new Button (this) { Text = "Press" };
			Button.Click += (s, e) => Clicks++;
			layout.AddView (Button);
			SetContentView (layout);
		}
	}

	static Phone Start ()
	{
		var phone = new Phone ();
		phone.StartActivity (typeof (PlainActivity));
		// Waits up to 5 seconds, so OnCreate has finished before tests use phone.Top or its
		// Button.
		Assert.True (phone.WaitForIdle (5000));
		return phone;
	}

	[Fact]
	public void AlertDialogReportsPressedButtonIndex ()
	{
		using var phone = Start ();
		var clicked = new List<int> ();
		SYVERIO.Util.UI.AlertDialog ad = null;
		phone.Invoke (() => {
			ad = new SYVERIO.Util.UI.AlertDialog (phone.Top, "Title", "Message", "Close", "Retry", "Later");
			ad.Clicked += (s, e) => clicked.Add (e.ButtonIndex);
		});
		// Button indices follow constructor order: Close 0, Retry 1, Later 2. Tapping Retry,
		// Later, then Close must therefore record {1, 2, 0}.
		foreach (var button in new[] { "Retry", "Later", "Close" }) {
			ad.Show ();
			Assert.True (phone.WaitForIdle (5000));
			var screen = phone.Screen ();
			Assert.Contains ("-- Title --", screen);
			Assert.Contains ("Message", screen);
			Assert.Contains ("[Close] [Retry] [Later]", screen);
			// A tap closes the dialog, so its title leaves the screen before the next Show.
			Assert.DoesNotContain ("Title", phone.Run ("tap " + button));
		}
		Assert.Equal (new[] { 1, 2, 0 }, clicked);
		// Four buttons are more than the dialog supports, so the constructor throws
		// NotImplementedException.
		Assert.Throws<NotImplementedException> (() => new SYVERIO.Util.UI.AlertDialog (phone.Top, "T", "M", "A", "B", "C", "D"));
	}

	[Fact]
	public void LoadingDialogShowsUntilDismissed ()
	{
		using var phone = Start ();
		LoadingDialog ld = null;
		phone.Invoke (() => ld = new LoadingDialog (phone.Top));
		var screen = phone.Screen ();
		Assert.Contains ("-- Loading --", screen);
		Assert.Contains ("Please wait...", screen);
		// Dismiss is called from a separate thread, and the dialog must be gone once the phone is
		// idle.
		new Thread (ld.Dismiss).Start ();
		Assert.True (phone.WaitForIdle (5000));
		Assert.DoesNotContain ("Loading", phone.Screen ());

		phone.Invoke (() => ld = new LoadingDialog (phone.Top, "Alerts", "Retrieving"));
		Assert.Contains ("-- Alerts --", phone.Screen ());
		ld.Dismiss ();
		Assert.DoesNotContain ("Retrieving", phone.Run ("screen"));
	}

	[Fact]
	public void TintViewPressDownTintsWhilePressed ()
	{
		using var phone = Start ();
		var activity = (PlainActivity)phone.Top;
		phone.Invoke (() => activity.Button.Touch += UIHelper.HandleTintViewPressDown);
		Func<MotionEventActions, bool> touch = a => {
			bool r = false;
			phone.Invoke (() => r = activity.Button.DispatchTouchEvent (MotionEvent.Obtain (0, 0, a, 1, 1, 0)));
			return r;
		};
		touch (MotionEventActions.Down);
		// A Down event applies a #FF969696 Multiply tint without firing Click.
		Assert.Contains ("Button \"Press\" tint=#FF969696 Multiply", phone.Screen ());
		Assert.Equal (0, activity.Clicks);
		// Up removes the tint, and the button's own click still fires.
		touch (MotionEventActions.Up);
		Assert.DoesNotContain ("tint=", phone.Screen ());
		Assert.Equal (1, activity.Clicks);
		touch (MotionEventActions.Down);
		// Cancel also removes the tint but does not count as a click.
		touch (MotionEventActions.Cancel);
		Assert.DoesNotContain ("tint=", phone.Screen ());

		// A tap through the phone's command leaves no tint and fires one more click.
		Assert.DoesNotContain ("tint=", phone.Run ("tap Press"));
		Assert.Equal (2, activity.Clicks);
	}
}
