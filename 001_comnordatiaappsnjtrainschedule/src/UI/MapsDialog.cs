/*
 * A dialog with From, To and Close buttons. Each trip button shows its stop's name, or "not set"
 * for a null stop, and when pressed raises NavigateTo carrying that stop, which may be null. Close
 * raises CloseClick. Neither handler dismisses the dialog itself, so closing is left to the
 * subscribers.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using com.nordatia.apps.njtrainschedule.DBObjects;

namespace com.nordatia.apps.njtrainschedule.UI
{
	/// <summary>
	/// Offers the two stations of the trip to navigate to; a station not set gives a null Stop.
	/// </summary>
	public class MapsDialog : Dialog
	{
		#region Fields / Properties
		public event EventHandler<NavigateEventArgs> NavigateTo;

		public event EventHandler CloseClick;
		#endregion

		#region Constructor
		public MapsDialog(Context context, Stop from, Stop to) : base(context)
		{
			SetContentView(Resource.Layout.MapsDialog);
			SetTitle("Navigate To");

			Button fromButton = (Button)FindViewById(Resource.Id.maps_from);
			fromButton.Text = "From: " + (from == null ? "not set" : from.Name);
			// The delegate captures the constructor's from argument, so every press reports the
			// stop that was passed when the dialog was built.
			fromButton.Click += delegate(object sender, EventArgs e) { OnNavigateTo(from); };

			Button toButton = (Button)FindViewById(Resource.Id.maps_to);
			toButton.Text = "To: " + (to == null ? "not set" : to.Name);
			toButton.Click += delegate(object sender, EventArgs e) { OnNavigateTo(to); };

			FindViewById(Resource.Id.maps_close).Click += delegate(object sender, EventArgs e)
			{
				if (CloseClick != null)
				{
					CloseClick(this, EventArgs.Empty);
				}
			};
		}
		#endregion

		#region Private Methods
		private void OnNavigateTo(Stop stop)
		{
			if (NavigateTo != null)
			{
				NavigateTo(this, new NavigateEventArgs(stop));
			}
		}
		#endregion
	}

	public class NavigateEventArgs : EventArgs
	{
		public NavigateEventArgs(Stop stop)
		{
			Stop = stop;
		}

		public Stop Stop { get; private set; }
	}
}
