using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace com.nordatia.apps.njtrainschedule.UI
{
	/// <summary>
	/// One journey of the search results: the route in its colour with departure and arrival,
	/// and for a transfer the second route with the transfer stop and its times.
	/// </summary>
	public class SearchResult : LinearLayout
	{
		#region Constructor
		public SearchResult(Context context, string routeName, int routeColor, string departureTime, string arrivalTime) : base(context)
		{
			Orientation = Orientation.Vertical;
			AddText(routeName).SetTextColor(new Color(unchecked((int)0xFF000000) | routeColor));
			AddText(string.Format("Depart {0} - Arrive {1}", departureTime, arrivalTime));
		}

		public SearchResult(Context context, string routeName, int routeColor, string departureTime, string arrivalTime,
		                    string transferRouteName, int transferRouteColor, string transferStop, string transferArriveTime, string transferDepartTime)
			: this(context, routeName, routeColor, departureTime, arrivalTime)
		{
			AddText(transferRouteName).SetTextColor(new Color(unchecked((int)0xFF000000) | transferRouteColor));
			AddText(string.Format("Transfer at {0}: arrive {1} - depart {2}", transferStop, transferArriveTime, transferDepartTime));
		}
		#endregion

		#region Private Methods
		private TextView AddText(string text)
		{
			TextView tv = new TextView(Context);
			tv.Text = text;
			tv.SetTextSize(ComplexUnitType.Dip, Common.ResultsFontSize);
			AddView(tv);
			return tv;
		}
		#endregion
	}
}
