/*
 * Downloads the rail advisories RSS feed on a pool thread and merges items that share a title into
 * one entry. Each entry keeps the data of its latest-dated item. The entries are sorted newest
 * first, and then one AlertItem per entry is added to the main layout on the UI thread.
 * ProcessFeed blocks on the network, so it must stay off the UI thread. Its view changes are
 * posted back through RunOnUiThread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Net;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V4.View;
using SYVERIO.Util.UI;
using SYVERIO.Util.Log;

namespace com.nordatia.apps.njtrainschedule
{
	/// <summary>
	/// Displays a list of alerts from NJ Transit
	/// </summary>
	[Activity (Label = "NJ Train Schedule | Alerts", ScreenOrientation=ScreenOrientation.Portrait, Theme = "@style/NJTrainTheme")]			
	public class Alerts : ActionBarActivity
	{
		private static readonly string RAIL_FEED_URL = Common.ServerUrl("https://www.njtransit.com/rss/RailAdvisories_feed.xml");
	    private List<Alert> _alerts;
		
		/// <summary>
		/// IndexOf plus one turns an abbreviation into a month number, for example "MAR" is 2 + 1 =
		/// 3. An unknown abbreviation gives 0, which makes the DateTime constructor throw.
		/// </summary>
		private List<string> MONTHS = new List<string>{ "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC"};
		
		#region Activity Code

	    protected override void OnCreate (Bundle bundle)
	    {
			base.OnCreate (bundle);
			
			Common.Context = this;
			SetContentView(Resource.Layout.Alerts);
			
			LoadingDialog ld = new LoadingDialog(this, "", "Retrieving Alerts from NJ Transit");
			
			// The feed is loaded here, off the UI thread, because XDocument.Load fetches it over
			// the network.
			ThreadPool.QueueUserWorkItem(_ => {
				
				try {
					ProcessFeed (RAIL_FEED_URL);
				} catch (Exception ex) {
					Log.Error("Unable to retrieve alerts", ex);
					RunOnUiThread(() => new SYVERIO.Util.UI.AlertDialog(this, "Error", "Unable to retrieve alerts from NJ Transit. Please try again later.", "Close").Show());
				}
				ld.Dismiss();
			});
		}
		
		private void ProcessFeed (string uri)
		{
			// This blocks until the whole feed is downloaded and parsed.
			XDocument doc = XDocument.Load(uri);
    		
			_alerts = new List<Alert> ();
    		// Each item element anywhere in the feed is treated as one advisory.
    		var result = from d in doc.Descendants("item")
                  		select d;
			
			foreach(XElement el in result)
			{
				Alert alert = new Alert();
				
				// Get title to ensure we don't duplicate (NJ Transit does this sometimes)
				alert.Title = el.Descendants("title").First().Value;
				
				// ensure no duplicates by title
				if (_alerts.Any(a => a.Title == alert.Title))
					alert = _alerts.Single(a => a.Title == alert.Title);
				else
					_alerts.Add(alert);
				
				// Transform string to DateTime				
				string publishDate = el.Descendants("pubDate").First().Value;
				
                DateTime result2;
				try
				{
					if (DateTime.TryParseExact(publishDate, "MMM dd, yyyy HH:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out result2) == false)
					{
						int year = 0;
						int month = 0;

						try
						{
							// The fallback reads fixed offsets in a "Mmm dd, yyyy hh:mm:ss PM"
							// layout: month at 0, day at 4, year at 8, hour at 13, minute at 16,
							// seconds at 19, and the AM/PM letter at 22. For example, hour 01 with
							// "P" becomes 13, and hour 12 with "A" becomes 0.
							year = int.Parse(publishDate.Substring(8, 4));
							month = MONTHS.IndexOf(publishDate.Substring(0, 3).ToUpper()) + 1;
							int day = int.Parse(publishDate.Substring(4, 2));
							int hour = int.Parse(publishDate.Substring(13, 2));
							int minute = int.Parse(publishDate.Substring(16, 2));
							int seconds = int.Parse(publishDate.Substring(19, 2));
						
							if (publishDate.Substring(22, 1).ToUpper() == "P" && hour < 12)
								hour += 12;
							else if (publishDate.Substring(22, 1).ToUpper() == "A" && hour == 12)
								hour = 0;
							result2 = new DateTime(year, month, day, hour, minute, seconds);
						} catch (Exception)
						{
							// doesn't matter, this alert just sorts first
							result2 = DateTime.MaxValue;
						}
					}
					
					// An item that is not dated later than the stored entry is skipped entirely.
					// The entry's date, description and link therefore come from the latest item
					// with that title. A new entry starts at MinValue, so its first item passes.
					if (alert.PublishDate < result2)
						alert.PublishDate = result2;
					else
						continue;
				} 
				catch (Exception ex)
				{
					// The entry is still kept, and MaxValue puts it at the top of the descending
					// sort.
					alert.PublishDate = DateTime.MaxValue;
					Log.Error(string.Format("Unable to parse {0} - {1}", publishDate, ex.Message));
				}
				
				alert.ShortDescription = el.Descendants("description").First().Value;
				
				// link element
				try
				{
					// If the link is missing or cannot be parsed, the exception is swallowed and
					// Uri stays null.
					alert.Uri = Android.Net.Uri.Parse(el.Descendants("link").First().Value);
				} 
				catch 
				{
				}
			}
			
			// Order the alerts by date descending
			_alerts = _alerts.OrderByDescending(a => a.PublishDate).ToList();
			
			// Views are added inside RunOnUiThread because Android allows changes to the view
			// hierarchy only on the UI thread.
			LinearLayout mainLayout = FindViewById<LinearLayout>(Resource.Id.mainLayout);
			
			int id = Int32.MinValue;
			
			// Show the alerts
			RunOnUiThread(() => {
						
				foreach (Alert alert in _alerts)
				{
					Log.Debug("Adding {0}/{1} - {2}", alert.Title, alert.PublishDate, alert.Uri);
					mainLayout.AddView(new AlertItem(this, alert.Title, alert.ShortDescription, alert.Uri));
					id++;
				}
			});
		}
		
		/// <summary>
		/// A mutable record that is merged across all feed items sharing a title. PublishDate
		/// starts at MinValue so the first dated item replaces it.
		/// </summary>
		private class Alert 
		{
			public string Title;
			public string ShortDescription;
			public Android.Net.Uri Uri;
			public DateTime PublishDate = DateTime.MinValue;
		}
		
		#endregion
	}
}
