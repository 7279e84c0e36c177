// The app on the device stand-in (StandIn.Phone), started from HomeScreen and driven as a user would, against
// the stub servers started in-process (NJTRAIN_SERVER points at them), and DeviceDetails reading the app's manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using com.nordatia.apps.njtrainschedule;
using Servers;
using StandIn;
using SYVERIO.Util;
using Xunit;

public class AppTests
{
	/// <summary>
	/// The stub HTTP server, started once for all tests on a port the system picks (port 0),
	/// serving files from ServerData.
	/// </summary>
	static readonly HttpServer Server;
	// The server's data: a copy of the stub servers' own, so a test may change the feed.
	static readonly string ServerData = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// The app's data folder for every launch; the process id in its name keeps two test processes
	/// apart. Launch deletes the files in it but not the folders.
	/// </summary>
	static readonly string Data = Path.Combine(Path.GetTempPath(), "njtrain-app-tests-" + Environment.ProcessId);

	/// <summary>
	/// Runs before the first test. The data is copied before the server is built, since its
	/// constructor loads timetable.json. The port is read after Start, because 0 only asks the
	/// system to choose one.
	/// </summary>
	static AppTests()
	{
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
			File.Copy(f, Path.Combine(ServerData, Path.GetFileName(f)));
		Server = new HttpServer(0, ServerData).Start();
		Environment.SetEnvironmentVariable("NJTRAIN_SERVER", "http://127.0.0.1:" + Server.Port);
		Host.DataDir = Data;
	}

	// A new process of the app: its statics as they are at a start; the app's data cleared first unless kept.
	static Phone Launch(bool network = true, bool keep = false)
	{
		// Set again because DataTests points Host.DataDir at its own temp folder.
		Host.DataDir = Data;
		if (!keep)
			foreach (string f in Directory.GetFiles(Data, "*", SearchOption.AllDirectories)) File.Delete(f);
		// Each pair is a private static field of Common and its start value. A name that doesn't
		// exist makes GetField return null, and SetValue then throws.
		foreach (var (name, value) in new (string, object)[] { ("_db", null), ("_remoteVersion", -1), ("_dbInit", false), ("_stops", null), ("_routes", null) })
			typeof(Common).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		Common.StationFrom = Common.StationTo = null;
		Common.ArriveByFlag = Common.DisplayTrainNumber = false;
		Common.ResultsFontSize = Common.ResultsFontSizeDefault;
		var phone = new Phone();
		Host.NetworkOn = network;
		phone.Launch(typeof(HomeScreen).Assembly);
		NoFault(phone);
		return phone;
	}

	// Runs the commands; returns the screen after the last one.
	static string Run(Phone phone, params string[] commands)
	{
		string screen = null;
		// NoFault runs after each command, so a fault stops the test at the command that caused
		// it.
		foreach (string c in commands) { screen = phone.Run(c); NoFault(phone); }
		return screen;
	}

	static void NoFault(Phone phone)
	{
		// Looks at all output so far, not only the last command's.
		Assert.DoesNotContain(phone.Output, l => l.StartsWith("crash:") || l.StartsWith("error:") || l.StartsWith("busy:"));
	}

	// Output lines start on other threads (GPS) may land just after idle.
	static string Seen(Phone phone, string prefix)
	{
		// Polls up to 100 times at 50 ms, about 5 seconds, and returns the last matching line, or
		// null if none came. Any earlier line with the prefix ends the wait at once.
		for (int i = 0; i < 100 && !phone.Output.Any(l => l.StartsWith(prefix)); i++) Thread.Sleep(50);
		return phone.Output.LastOrDefault(l => l.StartsWith(prefix));
	}

	/// <summary>
	/// Each part is searched from one past the previous match's start, so matches may overlap but
	/// never go back. For screen "ab" with parts "a" and "b", the first match is at 0, the second
	/// search starts at 1 and finds 1 &gt; 0. A missing part gives -1, which fails.
	/// </summary>
	static void InOrder(string screen, params string[] parts)
	{
		int at = -1;
		foreach (string p in parts)
		{
			int i = screen.IndexOf(p, at + 1, StringComparison.Ordinal);
			Assert.True(i > at, "not in order: " + p + "\n" + screen);
			at = i;
		}
	}

	/// <summary>
	/// Chooses the departure station, then the arrival station, from the station list; callers may
	/// append more commands.
	/// </summary>
	static string[] Pick(string from, string to)
	{
		return new[] { "tap tp_from", "pick station_list " + from, "tap tp_to", "pick station_list " + to };
	}

	[Fact]
	public async Task StartShowsHomeAndDownloadsStationsUsedOffline()
	{
		using (var phone = Launch())
		{
			string home = phone.Screen();
			foreach (string b in new[] { "Trip Planner", "Alerts", "Settings", "About" })
				Assert.Contains("Button \"" + b + "\"", home);
		}
		// The server's own phoneDB answer is the reference the downloaded database is checked
		// against.
		var server = JsonValue.Parse(await new HttpClient().GetStringAsync("http://127.0.0.1:" + Server.Port + "/c/njtrain/phoneDB.php"));
		// The database sits under the test data folder, so Launch's file deletion clears it
		// between tests.
		Assert.Equal(Path.Combine(Data, "Documents", "rdts.db"), Common.LOCAL_DB);
		using (var db = new SQLite.SQLiteConnection(Common.LOCAL_DB))
		{
			Assert.Equal((int)server["Version"], db.ExecuteScalar<int>("SELECT Id FROM Version"));
			Assert.Equal(server["Routes"].Count, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Route"));
			Assert.Equal(server["Stops"].Count, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Stop"));
			Assert.Equal("Secaucus Junction", db.ExecuteScalar<string>("SELECT Name FROM Stop WHERE Id = 2"));
		}
		// The second launch keeps the files and has no network, so the stops and routes must come
		// from the saved database.
		using (var phone = Launch(network: false, keep: true))
		{
			Assert.Contains("TripPlannerBtn", phone.Screen());
			Assert.Equal(server["Stops"].Count, Common.Stops.Count());
			Assert.Equal("Northeast Corridor", Common.GetRouteFromId(1).Name);
		}
	}

	[Fact]
	public void DeviceDetailsReadsTheManifest()
	{
		using var phone = Launch();
		Assert.Equal("NJ Train Schedule", DeviceDetails.ApplicationName);
		Assert.Equal("1.2", DeviceDetails.ApplicationVersion);
	}

	[Fact]
	public void PlanTrip_TransferAndDirect_DepartAndArriveBy_CloseBackReverseReset()
	{
		using var phone = Launch();
		Run(phone, "tap Trip Planner");
		Run(phone, Pick("New York Penn Station", "Perth Amboy"));
		Assert.Contains("tp_date_view TextView \"Mon, Dec 21, 2026\"", Run(phone, "tap tp_date_view", "date 2026-12-21"));
		// Depart-by 5:30. In the list below each result starts on Northeast Corridor and changes
		// at Rahway to North Jersey Coast Line, sorted by departure; the second result is shaded
		// (#FFDDDDDD).
		Run(phone, "tap tp_time_view", "time 05:30", "tap tp_depart_by");
		string s = Run(phone, "tap tp_search");
		Assert.Contains("results_start TextView \"New York Penn Station\"", s);
		Assert.Contains("results_end TextView \"Perth Amboy\"", s);
		InOrder(s, "#1 SearchResult\n", "\"Northeast Corridor\" size=13dp color=#FFFF0000", "Depart 6:00 AM - Arrive 7:05 AM",
			"\"North Jersey Coast Line\" size=13dp color=#FF0000FF", "Transfer at Rahway: arrive 6:38 AM - depart 6:50 AM",
			"#2 SearchResult bg=#FFDDDDDD", "Depart 8:00 AM - Arrive 9:05 AM", "Transfer at Rahway: arrive 8:38 AM - depart 8:50 AM",
			"#3 SearchResult\n", "Depart 5:00 PM - Arrive 5:55 PM", "Transfer at Rahway: arrive 5:33 PM - depart 5:40 PM");
		// Back from the results returns to the form with no result left on it.
		s = Run(phone, "back");
		Assert.Contains("tp_search", s);
		Assert.DoesNotContain("SearchResult", s);

		// Only the arrival station changes, so the start stays New York Penn Station; Arrive By
		// 9:40 keeps journeys arriving by then.
		Run(phone, "tap tp_to", "pick station_list Trenton", "tap tp_arrive_by", "tap tp_time_view", "time 09:40");
		s = Run(phone, "tap tp_search");
		// Arrive-by results come latest departure first (8:00 before 6:00): only the two direct
		// trains, with no third result and no transfer.
		InOrder(s, "#1 SearchResult\n", "Depart 8:00 AM - Arrive 9:30 AM", "#2 SearchResult bg=#FFDDDDDD", "Depart 6:00 AM - Arrive 7:30 AM");
		Assert.DoesNotContain("#3 SearchResult", s);
		Assert.DoesNotContain("Transfer", s);

		// Closing the results and reversing swaps the two stations; tp_reset_date then puts the
		// date back to TODAY.
		s = Run(phone, "tap results_close", "tap tp_reverse");
		Assert.DoesNotContain("SearchResult", s);
		Assert.Contains("tp_from Button \"Trenton\"", s);
		Assert.Contains("tp_to Button \"New York Penn Station\"", s);
		Assert.Contains("tp_date_view TextView \"TODAY\"", Run(phone, "tap tp_reset_date"));

		// A route the local database does not know: its journeys are left out.
		phone.Dispose();
		using (var db = new SQLite.SQLiteConnection(Common.LOCAL_DB))
			db.Execute("DELETE FROM Route WHERE Id = 2");
		// keep leaves the altered database in place for this launch.
		using var again = Launch(keep: true);
		Run(again, "tap Trip Planner", "tap tp_depart_by", "tap tp_time_view", "time 05:30");
		foreach (var (from, to) in new[] { ("New York Penn Station", "Perth Amboy"), ("Perth Amboy", "Trenton") })
		{
			// The end station still shows, so the search ran, yet neither trip shows any result.
			s = Run(again, Pick(from, to).Append("tap tp_search").ToArray());
			Assert.Contains("results_end TextView \"" + to + "\"", s);
			Assert.DoesNotContain("SearchResult", s);
			Run(again, "back");
		}
	}

	[Fact]
	public void InvalidSearchAndOfflineSearchShowDialogs()
	{
		using var phone = Launch();
		// With only a departure station, the search gives the Invalid Search dialog and no
		// results.
		Run(phone, "tap Trip Planner", "tap tp_from", "pick station_list Rahway");
		string s = Run(phone, "tap tp_search");
		Assert.Contains("-- Invalid Search --", s);
		Assert.DoesNotContain("SearchResult", s);
		Assert.DoesNotContain("Invalid Search", Run(phone, "tap dialog_no_result_close"));
		// With the network off, a complete search gives the Error dialog instead of results.
		s = Run(phone, "network off", "tap tp_to", "pick station_list Trenton", "tap tp_search");
		Assert.Contains("-- Error --", s);
		Assert.Contains("No Network connection available to perform search.", s);
		Assert.DoesNotContain("Error", Run(phone, "tap Close"));
	}

	[Fact]
	public void NearestNonLightRailStation_FromFixAtStartOrFindIcon_GpsOffAndNoFix()
	{
		using var phone = Launch();
		// At Hoboken HBLR's own coordinates: the nearest stop that is not light rail is New York Penn Station.
		Run(phone, "gps 40.7362 -74.0290", "tap Trip Planner");
		Assert.Equal("toast: Departing station set to New York Penn Station.", Seen(phone, "toast: Departing"));
		Assert.Contains("tp_from Button \"New York Penn Station\"", phone.Screen());

		StandIn.Output.Clear();
		// A fix near Perth Amboy, then tp_find, sets the departing station again.
		Run(phone, "gps 40.5100 -74.2700", "tap tp_find");
		Assert.Equal("toast: Departing station set to Perth Amboy.", Seen(phone, "toast: Departing"));
		Assert.Contains("tp_from Button \"Perth Amboy\"", phone.Screen());

		// With GPS off, tp_find asks to enable it, and Yes sends the location-settings intent.
		string s = Run(phone, "gps off", "tap tp_find");
		Assert.Contains("Enable GPS to determine closest station?", s);
		Run(phone, "tap Yes");
		Assert.Contains("intent: android.settings.LOCATION_SOURCE_SETTINGS", phone.Output);

		StandIn.Output.Clear();
		// With GPS on but no fix, tp_find gives the Unable to determine location toast.
		Run(phone, "gps none", "tap tp_find");
		Assert.StartsWith("toast: Unable to determine location", Seen(phone, "toast: Unable"));
	}

	[Fact]
	public void NavigateToStation_UnsetStationOpensNothing_CloseCloses()
	{
		using var phone = Launch();
		Run(phone, "tap Trip Planner", "tap tp_to", "pick station_list Secaucus Junction");
		// The maps dialog lists both stations, showing the unset From as not set.
		string s = Run(phone, "tap tp_maps");
		Assert.Contains("maps_to Button \"To: Secaucus Junction\"", s);
		Assert.Contains("maps_from Button \"From: not set\"", s);
		// Tapping the unset station closes the dialog and opens no intent.
		Assert.DoesNotContain("maps_from", Run(phone, "tap maps_from"));
		Assert.DoesNotContain(phone.Output, l => l.StartsWith("intent:"));

		Run(phone, "tap tp_maps", "tap maps_to");
		// daddr carries the chosen station's coordinates, sent to the maps component.
		Assert.Contains("intent: android.intent.action.VIEW https://maps.google.com/maps?f=d&daddr=40.7612,-74.0758 component=com.google.android.apps.maps/com.google.android.maps.MapsActivity", phone.Output);
		Assert.DoesNotContain("maps_close", Run(phone, "tap tp_maps", "tap maps_close"));
		// Single: closing the dialog opened nothing further.
		Assert.Single(phone.Output, l => l.StartsWith("intent:"));
	}

	[Fact]
	public void AlertsMergedByTitleNewestFirst_TapOpensLink_OfflineError()
	{
		using var phone = Launch();
		string s = Run(phone, "tap Alerts");
		// Items with the same title are merged and shown newest first, so the 30-minute delay
		// appears and the 15-minute text does not.
		InOrder(s, "AlertItem \"Northeast Corridor delays - Trains are running up to 30 minutes late",
			"AlertItem \"Weekend track work - ", "AlertItem \"Elevator out of service - ");
		Assert.DoesNotContain("15 minutes", s);
		Assert.Equal(3, s.Split('\n').Count(l => l.Contains("AlertItem") && l.Contains("bg=@drawable/Red")));
		Run(phone, "tap Northeast Corridor delays");
		Assert.Contains("intent: android.intent.action.VIEW http://127.0.0.1/advisories/nec-delays-2", phone.Output);
		s = Run(phone, "back", "network off", "tap Alerts");
		Assert.Contains("Network connection is not available.", s);
		Assert.DoesNotContain("AlertItem", s);

		// An item without a link is still shown; a feed that can't be had gives the error dialog.
		string feed = Path.Combine(ServerData, "RailAdvisories_feed.xml"), text = File.ReadAllText(feed);
		// The server reads the feed file on each request, so this edit takes effect on the next
		// tap.
		File.WriteAllText(feed, text.Replace("<link>http://127.0.0.1/advisories/track-work</link>", ""));
		Assert.Contains("AlertItem \"Weekend track work - ", Run(phone, "tap Close", "network on", "tap Alerts"));
		// With the file gone, the server's handler throws and the connection closes with no
		// response.
		File.Delete(feed);
		s = Run(phone, "back", "tap Alerts");
		// The feed is restored before the asserts, so a failing assert doesn't leave it missing
		// for later tests.
		File.WriteAllText(feed, text);
		Assert.Contains("Unable to retrieve alerts from NJ Transit.", s);
		Assert.DoesNotContain("AlertItem", s);
		// The progress dialog is gone too.
		Assert.DoesNotContain("Retrieving Alerts", s);
	}

	[Fact]
	public void SettingsSavedAndUsedByNextSearch()
	{
		using var phone = Launch();
		string s = Run(phone, "tap Settings");
		Assert.Contains("settings_train_number CheckBox \"Show train numbers\" [ ]", s);
		Assert.Contains("settings_font_size EditText \"13\"", s);
		// Save returns to the home screen.
		Assert.Contains("TripPlannerBtn", Run(phone, "check settings_train_number", "type settings_font_size 18", "tap Save"));
		// A font size of "big" is not stored: the field shows 18 again and the checkbox stays set.
		s = Run(phone, "tap Settings", "type settings_font_size big", "tap Save", "tap Settings");
		Assert.Contains("[x]", s);
		Assert.Contains("settings_font_size EditText \"18\"", s);

		Run(phone, "back", "tap Trip Planner");
		Run(phone, Pick("New York Penn Station", "Trenton"));
		s = Run(phone, "tap tp_time_view", "time 05:30", "tap tp_depart_by", "tap tp_search");
		// With train numbers on, route names carry the number in brackets, and the result text
		// uses the saved 18dp.
		InOrder(s, "\"Northeast Corridor (3801)\" size=18dp", "\"Depart 6:00 AM - Arrive 7:30 AM\" size=18dp", "\"Northeast Corridor (3803)\" size=18dp");
	}

	[Fact]
	public void AboutOpensMailChooserFacebookTwitterAndCloses()
	{
		using var phone = Launch();
		Assert.Contains("EmailAddress TextView \"contact@trainapp.example\"", Run(phone, "tap About"));
		Run(phone, "tap EmailAddress", "tap Facebook", "tap Twitter");
		var intents = phone.Output.Where(l => l.StartsWith("intent:")).ToList();
		// Three intents in tap order: a mail chooser wrapping a SEND, then the two web pages.
		Assert.Equal(3, intents.Count);
		Assert.StartsWith("intent: android.intent.action.CHOOSER", intents[0]);
		Assert.Contains("android.intent.action.SEND type=text/plain android.intent.extra.EMAIL=contact@trainapp.example", intents[0]);
		Assert.Equal("intent: android.intent.action.VIEW https://www.facebook.com/exampletrainapp", intents[1]);
		Assert.Equal("intent: android.intent.action.VIEW http://www.twitter.com/exampletrainapp", intents[2]);
		Assert.Contains("TripPlannerBtn", Run(phone, "tap CloseButton"));
	}

	[Fact]
	public void RestartKeepsStationsArriveByAndSettings()
	{
		using (var phone = Launch())
		{
			Run(phone, "tap Trip Planner");
			Run(phone, Pick("Newark Penn Station", "Metropark"));
			// Stations, Arrive By and settings are set in the first process and read back by a
			// second one launched with keep.
			Run(phone, "tap tp_arrive_by", "back", "tap Settings", "check settings_train_number", "type settings_font_size 16", "tap Save");
		}
		using (var phone = Launch(keep: true))
		{
			string s = Run(phone, "tap Trip Planner");
			Assert.Contains("tp_from Button \"Newark Penn Station\"", s);
			Assert.Contains("tp_to Button \"Metropark\"", s);
			// Arrive By comes back selected, shown as focused.
			Assert.Contains("tp_arrive_by Button \"Arrive By\" focused", s);
			s = Run(phone, "back", "tap Settings");
			Assert.Contains("[x]", s);
			Assert.Contains("settings_font_size EditText \"16\"", s);
		}
	}

	[Fact]
	public void TripPlannerLoadsBannerAd()
	{
		using var phone = Launch();
		// The home screen requests no ad. The Trip Planner's banner request may log late, so Seen
		// waits for it.
		Assert.DoesNotContain(phone.Output, l => l.StartsWith("ad:"));
		Run(phone, "tap Trip Planner");
		Assert.Equal("ad: loadAd(tp_ad)", Seen(phone, "ad:"));
	}
}
