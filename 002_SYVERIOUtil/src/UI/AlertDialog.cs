/*
 * Wraps an Android alert dialog with up to three buttons and reports clicks through one Clicked
 * event that carries a button index: 0 for the close button, and 1 and 2 for the first and second
 * additional buttons. The native dialog is built and shown on the activity's UI thread. The
 * constructor's UI-thread work must therefore have run before Show or a dismiss touches _alert.
 */
using System;
using Android.App;

namespace SYVERIO.Util.UI
{
	public class AlertDialog
	{
		private Android.App.AlertDialog _alert;
		private Android.App.Activity _activity;

		public AlertDialog(Android.App.Activity context, string title, string message, string closeButton, params string[] additionalButtons)
		{
			_activity = context;
			var bdr = new Android.App.AlertDialog.Builder(context);
			bdr.SetTitle(title);
			bdr.SetMessage(message);
			bdr.SetPositiveButton(closeButton, HandlePositiveClicked);
			if (additionalButtons != null && additionalButtons.Length > 0) {
				// Android dialogs have only positive, negative and neutral slots, so the close
				// button plus two extras is the limit.
				if (additionalButtons.Length > 2) {
					throw new NotImplementedException("Android Alert Dialogs can only handle 3 buttons");
				}
				bdr.SetNegativeButton(additionalButtons[0], HandleNegativeClicked);
				if (additionalButtons.Length > 1) {
					bdr.SetNeutralButton(additionalButtons[1], HandleNeutralClicked);
				}
			}

			context.RunOnUiThread (() => {
				_alert = bdr.Create();
			});
		}

		private void HandlePositiveClicked (object sender, Android.Content.DialogClickEventArgs ea)
		{
			// Raises index 0 without calling Dismiss itself, unlike the other two handlers.
			if (Clicked != null) {
				Clicked (this, new AlertDialogEventArgs (0));
			}
		}
		private void HandleNegativeClicked (object sender, Android.Content.DialogClickEventArgs ea)
		{
			_activity.RunOnUiThread (() => {
				_alert.Dismiss();
			});
			if (Clicked != null) {
				Clicked (this, new AlertDialogEventArgs (1));
			}
		}
		private void HandleNeutralClicked (object sender, Android.Content.DialogClickEventArgs ea)
		{
			_activity.RunOnUiThread (() => {
				_alert.Dismiss();
			});
			if (Clicked != null) {
				Clicked (this, new AlertDialogEventArgs (2));
			}
		}

		/// <summary>
		/// Lets code close the dialog and report any index as if that button were clicked. Clicked
		/// fires on the calling thread, possibly before the queued dismiss has run.
		/// </summary>
		public void DismissWithClickedEvent(int buttonIndex) {
			_activity.RunOnUiThread (() => {
				_alert.Dismiss();
			});
			if (Clicked != null) {
				Clicked (this, new AlertDialogEventArgs (buttonIndex));
			}
		}

		/// <summary>
		/// Occurs when a button is clicked.
		/// </summary>
		public event AlertDialogEventHandler Clicked;

		public delegate void AlertDialogEventHandler(object sender, AlertDialogEventArgs ea);

		public void Show() {
			_activity.RunOnUiThread (() => {
				_alert.Show();
			});
		}
	}

	public class AlertDialogEventArgs : EventArgs {
		public AlertDialogEventArgs (int buttonIndex) {
			ButtonIndex = buttonIndex;
		}
		public int ButtonIndex { get; private set; }
	}
}
