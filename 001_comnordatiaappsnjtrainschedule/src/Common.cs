/*
 * Holds the app-wide static state for the train schedule app: the current activities, the saved
 * trip and display preferences, and a local SQLite copy of routes and stops. InitializeDB asks the
 * server for its data version and creates the tables in a new database file. When the server
 * number is higher, it downloads JSON, replaces every row and records the new version. It then
 * loads Routes and Stops into cached lists with id dictionaries, which GetRouteFromId and
 * GetStopFromId read. MainContext must be set before any preference or database call, since those
 * calls use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SQLite;

using SYVERIO.Util.Data;
using SYVERIO.Util.IO;
using SYVERIO.Util.Log;
using SYVERIO.Util.UI;

namespace com.nordatia.apps.njtrainschedule
{
	public sealed class Common
	{
		#region Constants

		public static readonly string AD_MOB_ID = "YOUR_ADMOB_ID";

		/// <summary>
		/// Both server URLs pass through ServerUrl once, during type initialization, so changing
		/// the environment variable later has no effect on them.
		/// </summary>
		private static readonly string URL_DB = ServerUrl("http://www.trainschedule.example/c/njtrain/phoneDB.php");

		private static readonly string URL_VERSION = ServerUrl("http://www.trainschedule.example/c/njtrain/version.php");

		public static readonly int ResultsFontSizeDefault = 13;

		public static readonly string LOCAL_DOCS = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

		public static readonly string LOCAL_DB = Path.Combine(LOCAL_DOCS, "rdts.db");

		#endregion

		#region Analysis disable ConvertToAutoProperty

		public static Activity MainContext { get; set; }

		public static Activity Context { get; set; }
		
		public static string StationFrom;

		public static string StationTo;

		public static int ResultsFontSize = ResultsFontSizeDefault;

		public static int MaxResultsDisplay = 15;

		public static bool DisplayTrainNumber = false;

		public static bool ArriveByFlag = false;
		#endregion

		#region Variables

		/// <summary>
		/// These are the cached query results and their id lookups; each stays null until the
		/// matching property is first enumerated.
		/// </summary>
		private static List<com.nordatia.apps.njtrainschedule.DBObjects.Stop> _stops = null;

		private static Dictionary<int, com.nordatia.apps.njtrainschedule.DBObjects.Stop> _stopsLookup = null;

		private static List<com.nordatia.apps.njtrainschedule.DBObjects.Route> _routes = null;

		private static Dictionary<int, com.nordatia.apps.njtrainschedule.DBObjects.Route> _routesLookup = null;

		/// <summary>
		/// A value of -1 means no remote version has been read yet; RemoteVersion retries the
		/// download for as long as it stays -1.
		/// </summary>
		private static int _remoteVersion = -1;

		private static SQLiteConnection _db = null;

		private static bool _dbInit = false;		

		#endregion

		#region Methods

		public static bool DatabaseInitialized { get { return _dbInit; } }

		/// <summary>
		/// Keeps the path from the first '/' after "://" and prefixes it with the environment
		/// value, with trailing slashes trimmed; for the version URL the path kept is
		/// "/c/njtrain/version.php". When the variable is unset or empty, the URL is returned
		/// unchanged.
		/// </summary>
		public static string ServerUrl(string url)
		{
			string server = System.Environment.GetEnvironmentVariable("NJTRAIN_SERVER");
			if (String.IsNullOrEmpty(server)) return url;

			return server.TrimEnd('/') + url.Substring(url.IndexOf('/', url.IndexOf("://") + 3));
		}

		public static void SavePreferences()
		{
			Log.Debug("Saving Preferences");

			var prefs = MainContext.GetPreferences(FileCreationMode.Private);
			var edit = prefs.Edit();

			edit.PutString(MainContext.GetString(Resource.String.StationFromPrefParam), StationFrom);
			edit.PutString(MainContext.GetString(Resource.String.StationToPrefParam), StationTo);
			edit.PutInt(MainContext.GetString(Resource.String.MaxTransfersPrefParam), MaxResultsDisplay);
			edit.PutBoolean(MainContext.GetString(Resource.String.ArriveByPrefParam), ArriveByFlag);
			edit.PutInt(MainContext.GetString(Resource.String.ResultsFontSizePrefParam), ResultsFontSize);
			edit.PutBoolean(MainContext.GetString(Resource.String.DisplayTrainNumberPrefParam), DisplayTrainNumber);

			edit.Commit();
		}

		public static void LoadPreferences()
		{
			Log.Debug("Loading Preferences");		

			var prefs = MainContext.GetPreferences(FileCreationMode.Private);

			StationFrom = prefs.GetString(MainContext.GetString(Resource.String.StationFromPrefParam), String.Empty);
			StationTo = prefs.GetString(MainContext.GetString(Resource.String.StationToPrefParam), String.Empty);
			MaxResultsDisplay = 15;			
			ArriveByFlag = prefs.GetBoolean(MainContext.GetString(Resource.String.ArriveByPrefParam), false);
			ResultsFontSize = prefs.GetInt(MainContext.GetString(Resource.String.ResultsFontSizePrefParam), ResultsFontSizeDefault);
			// DisplayTrainNumber falls back to the field's current value, which is false unless it
			// was set earlier.
			DisplayTrainNumber = prefs.GetBoolean(MainContext.GetString(Resource.String.DisplayTrainNumberPrefParam), DisplayTrainNumber);
		}

		/// <summary>
		/// Declared async void, so callers carry on as soon as the first await yields and never see
		/// its exceptions; DatabaseInitialized turns true only once the whole method has finished.
		/// </summary>
		public static async void InitializeDB()
		{
			int version = await RemoteVersion();

			// If the version request failed, version is -1, which no stored version matches, so a
			// new connection is opened; no update then runs, because LocalVersion < -1 is false.
			if ((_db != null) && (LocalVersion == version)) return;

			_db = new SQLiteConnection(LOCAL_DB);

			// Initialize DB if doesn't exist
			if (LocalVersion == 0)
			{
				_db.CreateTable<DBObjects.Route>();
				_db.CreateTable<DBObjects.Stop>();
				_db.CreateTable<DBObjects.Version>();
			}

			// For example, local 3 with server 4 shows the dialog and replaces all rows, while
			// local 4 with server 4 skips this block.
			if (LocalVersion < version)
			{
				var ld = new LoadingDialog(Context, "", "Updating local database...");

				await UpdateToRemoteVersion();

				ld.Dismiss();
			}
			
			// Clearing both caches and enumerating both properties rebuilds the lists and id
			// dictionaries from the current rows, so the two lookup methods work after this point.
			_routes = null; _stops = null;

			foreach (var x in Routes) {}
			foreach (var x in Stops) {}
			
			_dbInit = true;			
		}

		private static async Task UpdateToRemoteVersion()
		{
			// A null download leaves the old rows and version untouched.
			string js = await Download.FromInternetToString(MainContext, URL_DB);

			if (js == null)
			{
				Log.Error("Received no data from server");

				return;
			}

			SYVERIO.Util.Data.Json.RemoveSurroundingQuotes = true;
			var v = JsonValue.Parse(js);

			// Delete data
			try
			{
				// If any delete throws, the method stops before inserting anything. The version
				// row is written last, after all routes and stops, so LocalVersion advances only
				// when those inserts ran without an exception.
				_db.Execute("DELETE FROM Route");
				_db.Execute("DELETE FROM Stop");
				_db.Execute("DELETE FROM Version");
			}
			catch (Exception e)
			{
				Log.Error("Unable to load remote data", e);

				return;
			}

			// Process Routes
			var routes = v["Routes"];
			for (int i = 0; i < routes.Count; i++)
			{
				var route = routes[i];

				// Null route entries are skipped.
				if (route == null)  continue;

				_db.Insert(new DBObjects.Route { Id = (int) route["Id"], Name = (string) route["Name"], Color = (int) route["Color"] });
			}

			// Process Stops
			var stops = v["Stops"];
			for (int i = 0; i < stops.Count; i++)
			{
				var stop = stops[i];

				_db.Insert(new DBObjects.Stop 
				{ 
					Id = (int) stop["Id"], 
					Name = (string) stop["Name"], 
					Latitude = (float) stop["Latitude"],
					Longitude = (float) stop["Longitude"],
					ZoneId = (int) stop["ZoneId"]
				});
			}

			// Set new Version
			_db.Insert(new DBObjects.Version { Id = (int) v["Version"] });

			Log.Verbose("Updating Local Version to {0}", v["Version"]);
		}

		#endregion

		#region Properties

		public static IEnumerable<com.nordatia.apps.njtrainschedule.DBObjects.Stop> Stops
		{
			get
			{
				// An empty list counts as not loaded, so an empty Stop table is queried again on
				// every enumeration, unlike Routes, which loads only once.
				if ((_stops == null) || _stops.Count == 0)
				{
					Log.Debug("Loading Stops");

					_stops = _db.Query<com.nordatia.apps.njtrainschedule.DBObjects.Stop>("SELECT * FROM Stop ORDER BY Name");

					_stopsLookup = new Dictionary<int, DBObjects.Stop>();

					foreach (var r in _stops) { _stopsLookup[r.Id] = r; }
				}

				// This is an iterator, so the query runs on the first MoveNext, not when the
				// property is read.
				foreach (var x in _stops)
				{
					yield return x;
				}
			}
		}

		public static DBObjects.Stop GetStopFromId(int id)
		{
			// Returns null until Stops has been enumerated at least once, or when the id is
			// unknown.
			if ((_stopsLookup != null) && _stopsLookup.ContainsKey(id)) return _stopsLookup[id];

			return null;
		}

		public static IEnumerable<com.nordatia.apps.njtrainschedule.DBObjects.Route> Routes
		{
			get
			{
				if (_routes == null)
				{
					Log.Debug("Loading Routes");

					_routes = _db.Query<com.nordatia.apps.njtrainschedule.DBObjects.Route>("SELECT * FROM Route ORDER BY Name");

					_routesLookup = new Dictionary<int, DBObjects.Route>();

					foreach (var r in _routes) { _routesLookup[r.Id] = r; }
				}

				foreach (var x in _routes)
				{
					yield return x;
				}
			}
		}

		public static int LocalVersion
		{
			get
			{
				try
				{
					// Only the first Version row is read; an empty table gives 0.
					var version = _db.Query<DBObjects.Version>("SELECT * FROM Version").FirstOrDefault();
					if (version == null) return 0;

					return version.Id;
				}
				catch (Exception)
				{
					// Any query error, such as a missing table in a new file, is logged and
					// reported as version 0.
					Log.Error("Unable to get local db version. Database might not yet exist.");
				}

				return 0;
			}
		}

		public static async Task<int> RemoteVersion()
		{
			// On success the server is asked only once per process; a failed download or parse
			// leaves -1, so the next call tries again.
			if ((_remoteVersion == -1))
			{
				try
				{
					_remoteVersion = Int32.Parse(await Download.FromInternetToString(MainContext, URL_VERSION));
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
			}

			return _remoteVersion;
		}

		/// <summary>
		/// The lookup is filled by enumerating Routes; before that, or for an unknown id, this
		/// returns null.
		/// </summary>
		public static DBObjects.Route GetRouteFromId(int id)
		{
			if ((_routesLookup != null) && _routesLookup.ContainsKey(id)) return _routesLookup[id];

			return null;
		}

		#endregion
	}
}
