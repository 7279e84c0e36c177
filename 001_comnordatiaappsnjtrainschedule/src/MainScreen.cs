/*
 * Runs the trip-planner screen of the train schedule app. A ViewFlipper holds a planner page and a
 * results page, and the planner's controls are wired to station pickers, date and time dialogs, a
 * nearest-station lookup and the search. Station names, the arrive-by choice and display settings
 * live in the shared static Common; handlers update it and persist it with Common.SavePreferences.
 * A search formats the stations and _date into LOOKUP_URL, downloads JSON and turns it into sorted
 * ServerResult objects, then adds a SearchResult view for each kept journey before flipping to the
 * results. Geolocation runs asynchronously and, when no departure station is set, writes the
 * closest stop back on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Preferences;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Support.V7.App;
using System.Diagnostics;
using SYVERIO.Util.Log;
using SYVERIO.Util.Data;
using SYVERIO.Util.IO;
using SYVERIO.Util.UI;
using RDUtil.MonoDroid;
using Animation = RDUtil.MonoDroid.Animation;

using com.nordatia.apps.njtrainschedule.DBObjects;
using Route = com.nordatia.apps.njtrainschedule.DBObjects.Route;
using Stop = com.nordatia.apps.njtrainschedule.DBObjects.Stop;
using com.nordatia.apps.njtrainschedule.UI;
using Xamarin.Geolocation;
using com.nordatia.apps.njtrainschedule.Json;
using System.Threading;

namespace com.nordatia.apps.njtrainschedule
{
	/// <summary>
	/// Portrait-only activity. Dialogs here are Android managed dialogs: they are opened with
	/// ShowDialog and a DialogType id, then built in OnCreateDialog.
	/// </summary>
	[Activity(Theme="@style/NJTrainTheme", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait, Label="NJ Train Schedule | Trip Planner")]
	public class MainScreen : ActionBarActivity
	{
		
		/// <summary>
		/// Holds the planner page and the results page. ShowNext moves to the results and
		/// ShowPrevious returns to the planner.
		/// </summary>
		private ViewFlipper _flipper = null;
		private View _tripPlanner = null;
		private RelativeLayout _searchResults = null;
		private TextView _dateView = null;
		private TextView _timeView = null;
		/// <summary>
		/// The moment the search is for. The date picker replaces the day, the time picker replaces
		/// hour and minute, and the whole value goes into the lookup URL.
		/// </summary>
		private DateTime _date;
		private Button _arriveBy = null;
		private Button _departBy = null;
		
		/// <summary>
		/// Last position fix. Both stay at Double.MinValue until HandlePositionReceived stores a
		/// result.
		/// </summary>
		private double _latitude = Double.MinValue;
		private double _longitude = Double.MinValue;
		
		/// <summary>
		/// True while the results page is shown, so OnKeyDown can turn Back into a return to the
		/// planner instead of leaving the activity.
		/// </summary>
		private bool _isShowingResults = false;
		/// <summary>
		/// Placeholders: {0} is _date as a 14-digit yyyyMMddHHmmss stamp, {1} and {2} are the
		/// station names, and {3} is 1 for arrive-by or 0 for depart-by.
		/// </summary>
		private static readonly string LOOKUP_URL = Common.ServerUrl("http://www.trainlookup.example/c/njtrain/lookup.php?date={0:yyyyMMddHHmmss}&from={1}&to={2}&arriveBy={3}");
		
		/// <summary>
		/// Set once the ad has been requested, so OnCreate asks for it a single time per instance.
		/// </summary>
		private bool _adLoaded = false;
		
		/// <summary>
		/// Format strings read from resources in OnCreate. The View variants format what the user
		/// sees: the date and time labels and the times in result rows.
		/// </summary>
		private string _dateFormat = null;
		private string _dateFormatView = null;
		private string _timeFormat = null;
		private string _timeFormatView = null;
		
		// GeoLocation Stuff
		private Geolocator _geolocator = null;
		/// <summary>
		/// Its token is passed to every GetPositionAsync call made by LoadLocation.
		/// </summary>
		private System.Threading.CancellationTokenSource _cancelGeo = null;
		
		/// <summary>
		/// The int value of each member is the id exchanged by ShowDialog, DismissDialog,
		/// RemoveDialog and OnCreateDialog, running from 0 for DIALOG_ABOUT to 8 for DIALOG_MAPS.
		/// </summary>
		enum DialogType
		{
			DIALOG_ABOUT = 0,
			DIALOG_TIME,
			DIALOG_DATE,
			DIALOG_PROGRESS,
			DIALOG_FROM_STATION_PICK,
			DIALOG_TO_STATION_PICK,
			DIALOG_NO_RESULT,
			DIALOG_SERVER_UNAVAILABLE,
			DIALOG_MAPS
		}
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
			// Set before anything else here touches Common, whose helpers work against this
			// activity.
			Common.Context = this;
			
			SetContentView(Resource.Layout.MainScreen);
			
			_dateFormat = GetString(Resource.String.date_format);
			_dateFormatView = GetString(Resource.String.date_format_view);
			_timeFormat = GetString(Resource.String.time_format);
			_timeFormatView = GetString(Resource.String.time_format_view);
			
			_flipper = FindViewById<ViewFlipper>(Resource.Id.view_flipper);
			_tripPlanner = FindViewById<View>(Resource.Id.trip_planner);
			_searchResults = FindViewById<RelativeLayout>(Resource.Id.search_results);
			
			// Asks for fixes accurate to about 100 m. The error handler is attached before
			// LoadLocation can make any position request.
			_geolocator = new Geolocator(this) {DesiredAccuracy = 100.0};
			_cancelGeo = new CancellationTokenSource();
			_geolocator.PositionError += HandlePositionError;
			
			// Only look up the nearest station when no departure station was restored, so a saved
			// choice is left alone.
			if (String.IsNullOrEmpty(Common.StationFrom))
			{
				LoadLocation();
			}
			
			// _date starts at now, so the date label reads TODAY until another day is picked.
			_date = DateTime.Now;
			
			_dateView = _tripPlanner.FindViewById<TextView>(Resource.Id.tp_date_view);
			_timeView = _tripPlanner.FindViewById<TextView>(Resource.Id.tp_time_view);
			_dateView.Text = "TODAY";
			_timeView.Text = _date.ToString(_timeFormatView);
			_dateView.Click += HandleDateViewClick;
			_timeView.Click += HandleTimeViewClick;
			
			// Hook up From Station Button
			Button stationFrom = _tripPlanner.FindViewById<Button>(Resource.Id.tp_from);
			stationFrom.Text = Common.StationFrom;
			stationFrom.Click += FromStationClick;
			
			// Hook up To Station Button
			Button stationTo = _tripPlanner.FindViewById<Button>(Resource.Id.tp_to);
			stationTo.Text = Common.StationTo;
			stationTo.Click += ToStationClick;
			
			// Hook up Search Button
			Button search = _tripPlanner.FindViewById<Button>(Resource.Id.tp_search);
			search.Click += SearchClick;
			
			// Hook up close search result button
			Button searchResultsClose = _searchResults.FindViewById<Button>(Resource.Id.results_close);
			searchResultsClose.Click += SearchCloseClick;
			
			// Hook up Reverse Button
			Button reverse = _tripPlanner.FindViewById<Button>(Resource.Id.tp_reverse);
			reverse.Click += ReverseClick;
			
			// Hook up Reset Date Button
			Button reset = _tripPlanner.FindViewById<Button>(Resource.Id.tp_reset_date);
			// Resets both date and time to the current moment and redraws the labels.
			reset.Click += delegate(object sender, EventArgs e) 
			{
				_date = DateTime.Now;
				DisplayTravelTime();
			};
			
			// Find button
			ImageView find = _tripPlanner.FindViewById<ImageView>(Resource.Id.tp_find);
			// Clearing StationFrom is what lets HandlePositionReceived call
			// DetermineNearestStation, since it only fills an empty departure station.
			find.Click += delegate(object sender, EventArgs e) 
			{
				RunOnUiThread(delegate() { 
					Toast message = Toast.MakeText(this, "Locating nearest station for departure.", ToastLength.Short);
					message.Show();
					Common.StationFrom = "";
					LoadLocation();
				});
			};
			
			// Maps button
			ImageView maps = _tripPlanner.FindViewById<ImageView>(Resource.Id.tp_maps);
			maps.Click += delegate(object sender, EventArgs e) 
			{
				RunOnUiThread(delegate() { 
					ShowDialog((int)DialogType.DIALOG_MAPS);
				});
			};
						
			_departBy = _tripPlanner.FindViewById<Button>(Resource.Id.tp_depart_by);
			// Both focus and click set the flag, so the choice sticks whether the button gains
			// focus by touch or by focus moving. Each change is saved at once.
			_departBy.FocusChange += delegate(object sender, View.FocusChangeEventArgs e) 
			{
				if (e.HasFocus)
				{
					Log.Debug ("Depart By Focused");
					Common.ArriveByFlag = false;
					Common.SavePreferences();
				}
			};
			
			_departBy.Click += delegate(object sender, EventArgs e) 
			{
				Log.Debug("Depart By Clicked");
				Common.ArriveByFlag = false;
				Common.SavePreferences();
			};
			
			_arriveBy = _tripPlanner.FindViewById<Button>(Resource.Id.tp_arrive_by);
			_arriveBy.Click += delegate(object sender, EventArgs e) 
			{
				Log.Debug("Arrive By Focused");
				Common.ArriveByFlag = true;
				Common.SavePreferences();
			};
			_arriveBy.FocusChange += delegate(object sender, View.FocusChangeEventArgs e) 
			{
				if (e.HasFocus)
				{
					Log.Debug ("Arrive By Clicked");
					Common.ArriveByFlag = true;
					Common.SavePreferences();
				}
			};
			
			// Requests the ad banner once; the flag is set inside the same UI-thread callback.
			if (!_adLoaded)
			{
				RunOnUiThread(() => {
					AdMobHelper.LoadAd(FindViewById<View>(Resource.Id.tp_ad));
					_adLoaded = true;
				});
			}
			
			// Restores the saved arrive-by or depart-by choice by focusing the matching button.
			SetArriveByFocus();
		}
		
		protected override void OnStop()
		{
			base.OnStop ();
			Log.Debug("OnStop Called");
			// Persists Common's state whenever the activity leaves the screen.
			Common.SavePreferences();
		}
		
		/// <summary>
		/// Focusing a button also fires its FocusChange handler, which writes the same value back
		/// to Common.ArriveByFlag and saves it.
		/// </summary>
		private void SetArriveByFocus()
		{
			Button buttonToFocus = _departBy;
			if (Common.ArriveByFlag)
			{
				buttonToFocus = _arriveBy;
			}
									
			buttonToFocus.RequestFocus();
		}
		
		private void DisplayTravelTime()
		{
			// Shows TODAY when _date falls on the current date and the formatted date otherwise.
			// The time label is always redrawn.
			DateTime newDateTime = DateTime.Today;
			if (newDateTime == _date.Date)
			{
				_dateView.Text = "TODAY";
			}
			else
			{
				_dateView.Text = _date.ToString(_dateFormatView);
			}
			
			_timeView.Text = _date.ToString(_timeFormatView);
		}
		
		private async Task<bool> PerformSearch(bool lastSearchOnly)
		{
			// Stops before the results page is touched when there is no network. The caller then
			// stays on the planner.
			if (!Download.IsInternetAvailable(this))
			{
				SYVERIO.Util.UI.AlertDialog alert = new SYVERIO.Util.UI.AlertDialog(this, 
				                                    "Error", 
				                                    "No Network connection available to perform search. Please try again later.",
				                                    "Close");
				alert.Show();
				return false;
			}
			
			// Set train direction view
			_searchResults.FindViewById<TextView>(Resource.Id.results_start).Text = Common.StationFrom;
			_searchResults.FindViewById<TextView>(Resource.Id.results_end).Text = Common.StationTo;
			
			// Search for trip
			Log.Debug("Searching from " + Common.StationFrom + " to " + Common.StationTo);
			// Spaces in station names become %20 so the query string stays valid.
			string url = string.Format(LOOKUP_URL, _date, Common.StationFrom, Common.StationTo, Common.ArriveByFlag ? 1 : 0).Replace(" ", "%20");
			string searchResult = null;
			// Three attempts: the post-decrement test passes for 3, 2 and 1. A download that
			// returns breaks out of the loop. Each failure is logged, or for a 404 reported with
			// the server-unavailable dialog, and the loop tries again.
			int retries = 3;
			while(retries-- > 0)
			{
				try
				{
					Log.Debug("Attemting search with {0}", url);
					searchResult = await Download.FromInternetToString(this, url);
					Log.Debug("Results: {0}", searchResult);
					break;
				}
				catch(System.Net.WebException x)
				{
					if (x.Message.Contains("404"))
					{
						ShowDialog((int)DialogType.DIALOG_SERVER_UNAVAILABLE);
					}
					else
					{
						Log.Error("Search resulted in an error", x);
					}
				}
				catch(Exception x)
				{
					Log.Error("Search resulted in an error", x);
				}
			}
			
			// Null after every attempt failed, or an empty reply. Both count as no result.
			if (String.IsNullOrEmpty(searchResult))
			{
				ShowDialog((int)DialogType.DIALOG_NO_RESULT);
				return false;
			}
			
			// Static parser setting, set before the parse so string values come back without their
			// quotes.
			SYVERIO.Util.Data.Json.RemoveSurroundingQuotes = true;
			List<ServerResult> searchResults = new List<ServerResult>();
			Dictionary<string, object> root = null;
			try
			{
				root = (Dictionary<string, object>)SYVERIO.Util.Data.Json.Parse(searchResult);
				Log.Verbose("Search Results parsed successfully!");
				
				// Json.Parse will unbox the json to a Dictionary<string, object>. The object portion will either be a type of Array or Dictionary
				// Arrays get unboxed to List<object> and Dictionaries get unboxed to Dictionary<string, object>.
				// Because they look the same, we need to pick the correct cast based on what the expected json result was
				if (root.ContainsKey("SearchResults"))
				{
					List<object> jsonSearchResults = (List<object>)root["SearchResults"];
					foreach (object jsonSearchResult in jsonSearchResults)
					{
						Dictionary<string, object> result = (Dictionary<string, object>)jsonSearchResult;
			
						ServerResult currentJourney = new ServerResult();
						
						// Each field is read through ToString and then parsed. A missing key or
						// malformed number throws and lands in the catch below, which abandons the
						// whole search.
						currentJourney.StartingRoute = int.Parse(result["StartingRoute"].ToString());
						currentJourney.StartingTrainNumber = int.Parse(result["StartingTrain"].ToString());
						currentJourney.DepartureTime = result["DepartureTime"].ToString();
						currentJourney.ArrivalTime = result["ArrivalTime"].ToString();
						currentJourney.IsTransfer = bool.Parse(result["IsTransfer"].ToString());
						
						// Transfer fields are read only for journeys flagged as transfers.
						if (currentJourney.IsTransfer)
						{
							currentJourney.TransferRoute = int.Parse(result["TransferRoute"].ToString());
							currentJourney.TransferTrainNumber = int.Parse(result["TransferTrain"].ToString());
							currentJourney.TransferArrivalTime = result["TransferArrivalTime"].ToString();
							currentJourney.TransferDepartureTime = result["TransferDepartureTime"].ToString();
							currentJourney.TransferStop = result["TransferStop"].ToString();
						}
						
						searchResults.Add(currentJourney);
					}
				}
				// Arrive-by lists the latest arrivals first, depart-by the earliest. Ties on
				// arrival put the later departure first in both cases. Times are compared as the
				// raw strings from the server.
				if (Common.ArriveByFlag)
				{
					searchResults = searchResults.OrderByDescending(sr => sr.ArrivalTime).ThenByDescending(sr => sr.DepartureTime).ToList();
				}
				else
				{
					searchResults = searchResults.OrderBy(sr => sr.ArrivalTime).ThenByDescending(sr => sr.DepartureTime).ToList();
				}
			}
			catch(Exception x)
			{
				Log.Error("Unable to parse reply from server", x);
				ShowDialog((int)DialogType.DIALOG_NO_RESULT);
				return false;
			}
			
			int searchResultCount = 0;
			// The first result row is placed below the no-result view, and each later row below
			// the one before it.
			int currentSearchResultViewId = _searchResults.FindViewById(Resource.Id.no_result_view).Id;
			// Clears rows from an earlier search. They carry ids 1, 2, 3 and so on, and removal
			// stops at the first missing id or after MaxResultsDisplay ids.
			while (searchResultCount < Common.MaxResultsDisplay)
			{
				if (_searchResults.FindViewById(searchResultCount + 1) == null)
				{
					break;
				}
				
				Log.Verbose ("Removing existing search result view");
				_searchResults.RemoveView(_searchResults.FindViewById(searchResultCount + 1)); 
				
				searchResultCount++;
			}
			searchResultCount = 0;
			int itemsCount = 0;
			string lastFromLine = "";
			string lastFromStop = "";
			string lastToStop = "";
			string lastTransferFromStop = "";
			string lastFromTime = "";
			foreach (ServerResult journey in searchResults)
			{
				// Budget check: a direct journey costs 1 and a transfer costs 3. With
				// MaxResultsDisplay 10, three transfers use 9, one more direct journey reaches 10,
				// and the next journey ends the list.
				if (itemsCount >= Common.MaxResultsDisplay)
				{
					return true;
				}
				// Get Route From Id
				Route startingRoute = Common.GetRouteFromId(journey.StartingRoute);
				// Journeys whose route id Common does not know are skipped without a row.
				if (startingRoute == null)
				{
					Log.Error("starting route is null for id " + journey.StartingRoute);
					continue;
				}
				
				Log.Verbose ("{0} line departing at {1}, arriving {2}", startingRoute.Name, journey.DepartureTime, journey.ArrivalTime);
						
				// Setup display name
				string startingRouteName = startingRoute.Name;
				if (Common.DisplayTrainNumber)
				{
					startingRouteName += string.Format(" ({0})", journey.StartingTrainNumber);
				}
				int startingRouteColor = startingRoute.Color;
				
				string departureTime = ParseTime(journey.DepartureTime).ToString(_timeFormatView);
				string arrivalTime = ParseTime(journey.ArrivalTime).ToString(_timeFormatView);
				// Consecutive journeys arriving at the same displayed time keep only the first.
				// Results are sorted by arrival, so equal arrivals sit next to each other.
				if (!arrivalTime.Equals(lastFromTime))
				{
					lastFromTime = arrivalTime;
					SearchResult searchResultView;
					if (journey.IsTransfer)
					{
						Route transferRoute = Common.GetRouteFromId(journey.TransferRoute);
						if (transferRoute == null)
						{
							Log.Error("transfer route is null for id " + journey.TransferRoute);
							continue;
						}
						
						string transferRouteName = transferRoute.Name;
						if (Common.DisplayTrainNumber)
						{
							transferRouteName += string.Format(" ({0})", journey.TransferTrainNumber);
						}
						int transferRouteColor = transferRoute.Color;
						
						string transferStop = journey.TransferStop;
						string transferArriveTime = ParseTime(journey.TransferArrivalTime).ToString(_timeFormatView);
						string transferDepartTime = ParseTime(journey.TransferDepartureTime).ToString(_timeFormatView);
						
						// A transfer that matches the last kept one in first line, departure,
						// transfer arrival and transfer stop is dropped.
						if (lastFromLine.Equals(startingRouteName) 
						    && lastFromStop.Equals(departureTime) 
						    && lastTransferFromStop.Equals(transferArriveTime)
						    && lastToStop.Equals(transferStop))
						{
							// This is a dupe, skip
							continue;
						}
						else
						{
							lastFromLine = startingRouteName;
							lastFromStop = departureTime;
							lastTransferFromStop = transferArriveTime;
							lastToStop = transferStop;
						}
						
						searchResultView = new SearchResult(this.BaseContext,
						                                    startingRouteName,
						                                    startingRouteColor,
						                                    departureTime,
						                                    arrivalTime,
						                                    transferRouteName,
						                                    transferRouteColor,
						                                    transferStop,
						                                    transferArriveTime,
						                                    transferDepartTime);
					}
					else
					{
						searchResultView = new SearchResult(this.BaseContext, 
						                                    startingRouteName, 
						                                    startingRouteColor,
						                                    departureTime,
						                                    arrivalTime);
					}
					
					// Odd row indexes (the second, fourth and so on) get the alternate background,
					// striping the list.
					if (searchResultCount % 2 == 1)
					{
						searchResultView.SetBackgroundColor(Resources.GetColor (Resource.Color.resultSearchAlt));
					}
					RelativeLayout.LayoutParams searchResultLayout = new RelativeLayout.LayoutParams(
						ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					searchResultLayout.AddRule(LayoutRules.Below, currentSearchResultViewId);
					searchResultLayout.AddRule(LayoutRules.AlignParentLeft);
					// Ids start at 1 so the clean-up loop above can find these rows again on the
					// next search.
					searchResultView.Id = searchResultCount + 1;
					_searchResults.AddView(searchResultView, searchResultLayout);
					
					currentSearchResultViewId = searchResultCount + 1;
				
					searchResultCount++;
					
					itemsCount += journey.IsTransfer ? 3 : 1;
				}
			}
			
			// Reached when the journeys run out before the budget. If nothing was parsed, the page
			// shows only its no-result view.
			return true;
		}
		
		/// <summary>
		/// Handles errors raised by the geolocator's event. The toast is posted through
		/// RunOnUiThread because the event may arrive off the UI thread.
		/// </summary>
		private void HandlePositionError(object sender, PositionErrorEventArgs e)
		{
			Log.Error("Unable to get position: " + e.Error);
			
			RunOnUiThread(delegate() { 
				Toast message = Toast.MakeText(this, "Unable to determine location: " + e.Error, ToastLength.Short);
				message.Show();
			});
		}
		
		/// <summary>
		/// Continuation of GetPositionAsync, so every UI change goes through RunOnUiThread. A
		/// faulted task is expected to wrap a GeolocationException, and its Error code is what gets
		/// shown.
		/// </summary>
		private void HandlePositionReceived(Task<Position> position)
		{
			if (position.IsFaulted)
			{
				string error = ((GeolocationException)position.Exception.InnerException).Error.ToString();
				
				Log.Error("Geolocation Error: " + error);
				
				RunOnUiThread(delegate() { 
					Toast message = Toast.MakeText(this, "Unable to determine location: " + error, ToastLength.Short);
					message.Show();
				});
				
				return;
			}
		
			if (position.IsCanceled)
			{
				Log.Error("Geolocation Cancelled");
				
				RunOnUiThread(delegate() { 
					Toast message = Toast.MakeText(this, "Unable to determine location.", ToastLength.Short);
					message.Show();
				});
				
				return;
			}
		
			// The fix is stored even when a departure station is already set. The nearest-station
			// search runs only when StationFrom is empty.
			_latitude = position.Result.Latitude;
			_longitude = position.Result.Longitude;
			
			Log.Verbose("Received Coordinates: {0},{1}", _longitude, _latitude);
			
			if (String.IsNullOrEmpty(Common.StationFrom))
			{
				DetermineNearestStation();
			}
			
			Location location = new Location("");
			location.Latitude = _latitude;
			location.Longitude = _longitude;			
		}
		
		/// <summary>
		/// Three cases: without geolocation support a toast is shown. If it is available but
		/// disabled, the user is asked, the location settings are opened and a fix is requested. If
		/// it is enabled, a fix is requested at once. Requests time out after 10000 ms and report
		/// through HandlePositionReceived.
		/// </summary>
		private void LoadLocation()
		{
			// Attempt Determine Closest Station To User
			if (_geolocator.IsGeolocationAvailable)
			{
				if (!_geolocator.IsGeolocationEnabled)
				{
					SYVERIO.Util.UI.AlertDialog alert = new SYVERIO.Util.UI.AlertDialog(this,
					                                    "NJ Train Schedule", 
					                                    "Enable GPS to determine closest station?", 
					                                    "Yes",
					                                    "No");
					alert.Clicked += delegate (object sender, AlertDialogEventArgs ea) 
					{
						RunOnUiThread(() => {
							Intent intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
							StartActivity(intent);
							// The request starts right after the settings screen is launched, not
							// after the user comes back.
							_geolocator.GetPositionAsync(10000, _cancelGeo.Token).ContinueWith(HandlePositionReceived);
						});
					};
					alert.Show();
				}
				else
				{
					_geolocator.GetPositionAsync(10000, _cancelGeo.Token).ContinueWith(HandlePositionReceived);
				}
			}
			else
			{
				RunOnUiThread(() => {
					Toast message = Toast.MakeText(this, "Your device does not support GPS.", ToastLength.Short);
					message.Show();
				});
				Log.Error("Device does not support GPS");
			}
		}
		
		/// <summary>
		/// Ranks stops by squared difference in degrees of longitude and latitude, skipping the
		/// square root since it does not change the order. For example, a stop 0.01 east and 0.02
		/// north scores 0.0001 + 0.0004 = 0.0005. Names containing HBLR are excluded, and First
		/// needs at least one stop to remain.
		/// </summary>
		private void DetermineNearestStation()
		{		
			// Order by closest Stop
			Stop closestStop = Common.Stops.Where(s => !s.Name.Contains("HBLR")).OrderBy(s =>
			                                        {
				double dLongitude = s.Longitude - _longitude;
				double dLatitude = s.Latitude - _latitude;
				return ((dLongitude * dLongitude) + (dLatitude * dLatitude));
			}).First();
			
			Log.Verbose("Setting from station to {0}", closestStop.Name);
			// Common, the button and preferences are updated on the UI thread because this runs
			// from the position continuation.
			RunOnUiThread(delegate() {
				Common.StationFrom = closestStop.Name;
				Toast message = Toast.MakeText(this, "Departing station set to " + Common.StationFrom + ".", ToastLength.Short);
				message.Show();
				
				Button stationFrom = _tripPlanner.FindViewById<Button>(Resource.Id.tp_from);
				stationFrom.Text = Common.StationFrom;
				
				Common.SavePreferences();
			});
		}
		
		/// <summary>
		/// Removing the maps dialog, rather than dismissing it, makes OnCreateDialog rebuild it
		/// next time with the current stations. A null stop means nothing was chosen, so nothing
		/// opens.
		/// </summary>
		private void HandleNavigateTo(object sender, NavigateEventArgs e)
		{
			RemoveDialog((int)DialogType.DIALOG_MAPS);
			Stop stopToNavigateTo = e.Stop;
			if (stopToNavigateTo == null)
			{
				return;
			}
			
			Log.Verbose("Opening Maps and Navigating to {0} {1},{2}", stopToNavigateTo.Name, stopToNavigateTo.Longitude, stopToNavigateTo.Latitude);
			// Builds a Google Maps directions URL with the stop as destination, latitude first,
			// and targets the Maps app's activity directly.
			Intent navigationIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("https://maps.google.com/maps?f=d&daddr={0},{1}",
			                                                                                stopToNavigateTo.Latitude,
			                                                                                stopToNavigateTo.Longitude)));
			navigationIntent.SetComponent(new ComponentName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity"));
			StartActivity(navigationIntent);
		}
		
		/// <summary>
		/// Expects HH:MM-style text: two hour digits at index 0 and two minute digits at index 3.
		/// Hours wrap modulo 24, so 25:10 becomes 01:10. The result carries today's date and is
		/// used only for its time.
		/// </summary>
		private DateTime ParseTime(string time)
		{
			int hours = int.Parse(time.Substring(0,2)) % 24;
			int minutes = int.Parse(time.Substring(3,2));
			return DateTime.Parse(String.Format("{0:00}:{1:00}:00", hours, minutes));
		}
		
		private void AboutClick(object sender, EventArgs e)
		{
			ShowDialog((int)DialogType.DIALOG_ABOUT);
		}
		
		private void FromStationClick(object sender, EventArgs e)
		{
			ShowDialog((int)DialogType.DIALOG_FROM_STATION_PICK);
		}
		
		private void ToStationClick(object sender, EventArgs e)
		{
			ShowDialog((int)DialogType.DIALOG_TO_STATION_PICK);
		}
		
		/// <summary>
		/// DatePickerDialog months are zero-based, hence the +1 here and the -1 when the dialog is
		/// built. For example, March arrives as 2 and becomes month 3. The chosen hour and minute
		/// are kept and seconds are cleared.
		/// </summary>
		private void SetDate(object sender, DatePickerDialog.DateSetEventArgs e) 
		{
			_date = new DateTime(e.Year, e.MonthOfYear + 1, e.DayOfMonth, _date.Hour, _date.Minute, 0);
			DisplayTravelTime();
		}

		/// <summary>
		/// Keeps the chosen day and replaces hour and minute, clearing seconds.
		/// </summary>
		private void SetTime(object sender, TimePickerDialog.TimeSetEventArgs e) 
		{
			_date = new DateTime(_date.Year, _date.Month, _date.Day, e.HourOfDay, e.Minute, 0);
			DisplayTravelTime ();
		}
		
		/// <summary>
		/// Android builds each id's dialog on first show. Dialogs closed with DismissDialog are
		/// reused as built, while the maps dialog is removed after use so its stops are looked up
		/// again.
		/// </summary>
		protected override Dialog OnCreateDialog(int id)
		{
			Dialog dialog = null;
			DialogType dialogId = (DialogType)id;
			switch (dialogId)
			{
				case DialogType.DIALOG_ABOUT:
					dialog = new Dialog(this);
					dialog.SetContentView(Resource.Layout.About);
					dialog.SetTitle("About");
					break;
				case DialogType.DIALOG_DATE:
					dialog = new DatePickerDialog(this, 
					                              SetDate, 
					                              _date.Year, 
					                              _date.Month - 1, 
					                              _date.Day);
					break;
				case DialogType.DIALOG_TIME:
					// false selects 12-hour display in the time picker.
					dialog = new TimePickerDialog(this, SetTime, _date.Hour, _date.Minute, false);
					break;
				case DialogType.DIALOG_NO_RESULT:
					dialog = new Dialog(this);
					dialog.SetContentView(Resource.Layout.Dialog_NoResult);
					dialog.SetTitle("Invalid Search");
					
					View closeButton = dialog.FindViewById(Resource.Id.dialog_no_result_close);
					closeButton.Click += delegate(object sender, EventArgs e) {
						DismissDialog((int)DialogType.DIALOG_NO_RESULT);
					};
					break;
				case DialogType.DIALOG_SERVER_UNAVAILABLE:
					dialog = new Dialog(this);
					dialog.SetContentView(Resource.Layout.Dialog_ServerUnavailable);
					dialog.SetTitle("Server Unavailable");
					
					dialog.FindViewById(Resource.Id.dialog_server_unavailable_close).Click += delegate(object sender, EventArgs e) {
						DismissDialog((int)DialogType.DIALOG_SERVER_UNAVAILABLE);
					};
					break;
				case DialogType.DIALOG_PROGRESS:
					ProgressDialog progressDialog = new ProgressDialog(this);
					progressDialog.SetMessage("Searching...");
					// Indeterminate means no progress amount is shown, only activity.
					progressDialog.Indeterminate = true;
					dialog = progressDialog;
					break;
				case DialogType.DIALOG_FROM_STATION_PICK:
					dialog = new StationPicker(this);
					dialog.SetTitle("Pick Station");
					((StationPicker)dialog).StationSelected += delegate(object sender, EventArgs e) {
						Button newFrom = (Button)_tripPlanner.FindViewById(Resource.Id.tp_from);
						Common.StationFrom = ((StationPicker)sender).SelectedStation;
						newFrom.Text = Common.StationFrom;
						DismissDialog((int)DialogType.DIALOG_FROM_STATION_PICK);
						Common.SavePreferences();
					};
					break;
				case DialogType.DIALOG_TO_STATION_PICK:
					dialog = new StationPicker(this);
					dialog.SetTitle("Pick Station");
					((StationPicker)dialog).StationSelected += delegate(object sender, EventArgs e) {
						Button newTo = (Button)_tripPlanner.FindViewById(Resource.Id.tp_to);
						Common.StationTo = ((StationPicker)sender).SelectedStation;
						newTo.Text = Common.StationTo;
						DismissDialog((int)DialogType.DIALOG_TO_STATION_PICK);
						Common.SavePreferences();
					};
					break;
				case DialogType.DIALOG_MAPS:
				
					// Matches the chosen stations to stops by case-insensitive name. A null or
					// unmatched name yields a null stop, which is passed on to MapsDialog.
					Stop closestStopFrom = Common.Stops.SingleOrDefault(s => ((Common.StationFrom ?? "").ToUpper().Equals(s.Name.ToUpper())));
					Stop closestStopTo = Common.Stops.SingleOrDefault(s => ((Common.StationTo ?? "").ToUpper().Equals(s.Name.ToUpper())));
					
					dialog = new MapsDialog(this, closestStopFrom, closestStopTo);
					((MapsDialog)dialog).NavigateTo += HandleNavigateTo;
					((MapsDialog)dialog).CloseClick += delegate(object sender, EventArgs e) {
						RemoveDialog((int)DialogType.DIALOG_MAPS);
					};
					
					break;
			}
			return dialog;
		}
		
		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			// Back on the results page returns to the planner and consumes the key. Every other
			// key gets the default handling.
			if (keyCode == Keycode.Back && _isShowingResults)
			{
				SearchCloseClick(this, EventArgs.Empty);
				return true;
			}
			
			return base.OnKeyDown (keyCode, e);
		}
		
		/// <summary>
		/// Swaps using the button texts rather than Common, so the stations shown are what get
		/// exchanged. Both are then written back to the buttons and saved.
		/// </summary>
		private void ReverseClick(object sender, EventArgs e)
		{
			Button stationFrom = _tripPlanner.FindViewById<Button>(Resource.Id.tp_from);
			Button stationTo = _tripPlanner.FindViewById<Button>(Resource.Id.tp_to);
			
			Common.StationFrom = stationTo.Text;
			Common.StationTo = stationFrom.Text;
			stationFrom.Text = Common.StationFrom;
			stationTo.Text = Common.StationTo;
			
			Common.SavePreferences();
		}
		
		/// <summary>
		/// An async void event handler. The spinner shows while PerformSearch is awaited and is
		/// hidden afterwards whether or not the page flipped. Only a true result flips to the
		/// results with a right-to-left slide.
		/// </summary>
		private async void SearchClick(object sender, EventArgs e)
		{
			FindViewById(Resource.Id.spinner_layout).Visibility = ViewStates.Visible;
			bool searchResult = await PerformSearch(false);
			if (searchResult)
			{
				Log.Debug("Flipping");
				_isShowingResults = true;
				_flipper.InAnimation = Animation.TransitionAnimation.inFromRightAnimation();
				_flipper.OutAnimation = Animation.TransitionAnimation.outToLeftAnimation();
				_flipper.ShowNext();
			}
			else
			{
				Log.Debug("Didnt flip");
			}
			FindViewById(Resource.Id.spinner_layout).Visibility = ViewStates.Invisible;
		}
		
		private void SearchCloseClick(object sender, EventArgs e)
		{
			_isShowingResults = false;
			
			// The flag is read before the flip and written back after it, because the flip can
			// move focus onto a depart or arrive button whose FocusChange handler overwrites it.
			// SetArriveByFocus then focuses the button for the saved choice.
			bool arriveBy = Common.ArriveByFlag;
			_flipper.InAnimation = Animation.TransitionAnimation.inFromLeftAnimation();
			_flipper.OutAnimation = Animation.TransitionAnimation.outToRightAnimation();
			_flipper.ShowPrevious();
			
			Common.ArriveByFlag = arriveBy;
			SetArriveByFocus();
		}

		/// <summary>
		/// Opens the date picker, seeded from _date when OnCreateDialog first builds it.
		/// </summary>
		private void HandleDateViewClick (object sender, EventArgs e)
		{
			ShowDialog((int)DialogType.DIALOG_DATE);
		}

		/// <summary>
		/// Opens the time picker, seeded from _date when OnCreateDialog first builds it.
		/// </summary>
		private void HandleTimeViewClick (object sender, EventArgs e)
		{
			ShowDialog((int)DialogType.DIALOG_TIME);
		}
	}
}
