/*
 * Shows an indeterminate progress dialog as soon as it is constructed, with "Loading" and "Please
 * wait..." as the defaults, and closes it later on the UI thread.
 */
using Android.App;

namespace SYVERIO.Util.UI
{
	public class LoadingDialog
	{
		private ProgressDialog _loading;
		private Activity _activity;

		public LoadingDialog (Android.App.Activity context) : this(context, "Loading", "Please wait...") {

		}

		public LoadingDialog (Android.App.Activity context, string title, string message)
		{
			_activity = context;
			context.RunOnUiThread (() => {
				_loading = ProgressDialog.Show (context, title, message, true);
			}
			);
		}

		public void Dismiss() {
			_activity.RunOnUiThread (() => {
				try {
					_loading.Dismiss();
				} catch (Java.Lang.IllegalArgumentException ex) {
					Log.Log.Error("Unable to dismiss dialog", ex);
				}
			});
		}
	}
}
