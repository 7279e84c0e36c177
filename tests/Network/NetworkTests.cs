// The library's network jobs against the stub servers (stubs/Servers), started in-process on free ports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using GCMSharp.Client;
using Servers;
using StandIn;
using SYVERIO.Util;
using SYVERIO.Util.IO;
using SYVERIO.Util.Net;
using Xunit;

/// <summary>
/// Runs the library's HTTP downloads, event logging, game client, user model and push helpers
/// against one HTTP server and one game server, held in static fields and shared by every test.
/// Both servers bind port 0 so a free port is picked, and Url and GameClient read that port back.
/// Nick makes unique nicknames so tests that share the servers do not collide. Serve starts a
/// one-shot raw TCP server for broken responses, and WithDataDir points Host.DataDir at a fresh
/// temp folder for one test and then restores it. Tests that switch Host.NetworkOn off set it back
/// in a finally block.
/// </summary>
public class NetworkTests
{
	static readonly HttpServer Http = new HttpServer (0).Start ();
	static readonly GameServer Game = new GameServer (0).Start ();

	static string Url (string path) { return "http://127.0.0.1:" + Http.Port + path; }

	/// <summary>
	/// "U" plus the first 10 hex digits of a GUID gives 11 letters and digits, which passes the
	/// alphanumeric rule and the 15-character limit tested in UserAuthenticatesAndIsCached.
	/// </summary>
	static string Nick () { return "U" + Guid.NewGuid ().ToString ("N").Substring (0, 10); }

	/// <summary>
	/// The package name decides the per-app folder that Download.GetRootDir builds, as the path
	/// asserted in the SD card test shows.
	/// </summary>
	class GameContext : Context
	{
		public override string PackageName { get { return "com.example.game"; } }
	}

	class GameClient : RDClient
	{
		public readonly List<Response> Pushed = new List<Response> ();
		public readonly ManualResetEventSlim PushArrived = new ManualResetEventSlim ();

		/// <summary>
		/// Port 0 means the shared game server. Start runs in the constructor, so a new client can
		/// send commands right away.
		/// </summary>
		public GameClient (int port = 0) : base ("127.0.0.1", port == 0 ? Game.Port : port) { Start (); }

		public override RDGameType GameType { get { return RDGameType.RobotKing; } }

		/// <summary>
		/// Records each push and sets the event, so a test can block on PushArrived instead of
		/// polling Pushed.
		/// </summary>
		protected override void ProcessPushResponse (Response response)
		{
			Pushed.Add (response);
			PushArrived.Set ();
		}
	}

	// A server of the test's own on a free port: serve answers its first connection.
	static int Serve (Action<NetworkStream> serve)
	{
		var listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		// Accepts exactly one connection, hands its stream to serve, then stops listening. The
		// port is read after Start, because with port 0 the real port is only known once the
		// listener is bound.
		Task.Run (() => { using (var c = listener.AcceptTcpClient ()) serve (c.GetStream ()); listener.Stop (); });
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	static void WithDataDir (Action test)
	{
		string old = Host.DataDir;
		Host.DataDir = Directory.CreateTempSubdirectory ().FullName;
		// The old directory is restored even when the test throws, so later tests see the original
		// Host.DataDir.
		try { test (); } finally { Host.DataDir = old; }
	}

	[Fact]
	public async Task DownloadGetPostAndNetworkOff ()
	{
		var context = new GameContext ();
		// The expected answer is the Version from timetable.json in the test output folder.
		var version = Timetable.Load (Path.Combine (AppContext.BaseDirectory, "data", "timetable.json")).Version;
		Assert.Equal (version.ToString (), await Download.FromInternetToString (context, Url ("/c/njtrain/version.php")));
		// Captures the event count first. If 4 events are stored, the POST must answer "5" and its
		// fields must be stored at index 4.
		int count = Http.Events.Count;
		Assert.Equal ((count + 1).ToString (), await Download.FromInternetToString (context, Url ("/c/ev/l.php"), "guid=g&appid=1&eventid=7", "POST"));
		Assert.Equal ("7", Http.Events [count] ["eventid"]);
		// An unknown path throws WebException, but with the network off the same download returns
		// null instead.
		await Assert.ThrowsAsync<WebException> (() => Download.FromInternetToString (context, Url ("/nothing")));
		Assert.True (Download.IsInternetAvailable (context));
		Host.NetworkOn = false;
		try {
			Assert.False (Download.IsInternetAvailable (context));
			Assert.Null (await Download.FromInternetToString (context, Url ("/c/njtrain/version.php")));
		} finally {
			Host.NetworkOn = true;
		}
	}

	[Fact]
	public void DownloadToSDCardKeepsAnExistingFileUnlessOverwrite ()
	{
		WithDataDir (() => {
			var context = new GameContext ();
			string url = Url ("/rss/RailAdvisories_feed.xml");
			Assert.True (Download.SDCardWriteAvailable && Download.SDCardReadAvailable);
			Assert.Equal (Path.Combine (Host.DataDir, "sdcard", "Android", "data", "com.example.game"), Download.GetRootDir (context));
			string path = Download.FromInternetToSDCard (context, url, "feeds", "feed.xml");
			Assert.Equal (Path.Combine (Download.GetRootDir (context), "feeds", "feed.xml"), path);
			Assert.Contains ("<rss", File.ReadAllText (path));
			File.WriteAllText (path, "old");
			// Without the overwrite flag an existing file is left as it is. Passing true on the
			// next call replaces it.
			Download.FromInternetToSDCard (context, url, "feeds", "feed.xml");
			Assert.Equal ("old", File.ReadAllText (path));
			Download.FromInternetToSDCard (context, url, "feeds", "feed.xml", true);
			Assert.Contains ("<rss", File.ReadAllText (path));

			int port = Serve (s => {
				// Reads the request headers up to the blank line, then promises 100 bytes of body,
				// sends 4 and closes. The download must throw IOException and must not leave a
				// partial cut.xml behind.
				for (var r = new StreamReader (s); r.ReadLine () != "";) { }
				s.Write (Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n<rss"));
			});
			Assert.ThrowsAny<IOException> (() => Download.FromInternetToSDCard (context, "http://127.0.0.1:" + port + "/cut.xml", "feeds", "cut.xml"));
			Assert.False (File.Exists (Path.Combine (Download.GetRootDir (context), "feeds", "cut.xml")));
		});
	}

	[Fact]
	public async Task EventLoggerReturnsTheServersEventNumber ()
	{
		// Points EventLogger at the local HTTP server through this environment variable.
		Environment.SetEnvironmentVariable ("SYVERIO_EVENT_SERVER", "http://127.0.0.1:" + Http.Port);
		var context = new GameContext ();
		var guid = EventLogger.CreateID ();
		int number = await EventLogger.LogEvent (context, guid, 5, EventLogger.AppId.Zees, 9, 2);
		// The returned number is the server's event count, so it is a 1-based index and the stored
		// entry is at number - 1.
		Assert.Equal (Http.Events.Count, number);
		var sent = Http.Events [number - 1];
		// The assertion maps the arguments: 5 is refid, Zees is sent as appid 2, 9 is eventid and
		// the last 2 is extra.
		Assert.Equal (new[] { guid.ToString (), "2", "9", "5", "2" }, new[] { sent ["guid"], sent ["appid"], sent ["eventid"], sent ["refid"], sent ["extra"] });
		// A refid of 0 leaves the refid field out of the request.
		Assert.False (Http.Events [(await EventLogger.LogEvent (context, guid, 0, EventLogger.AppId.Derfwood, 1, -1)) - 1].ContainsKey ("refid"));
		Host.NetworkOn = false;
		try {
			// With the network off LogEvent returns -1 instead of an event number.
			Assert.Equal (-1, await EventLogger.LogEvent (context, guid, 0, EventLogger.AppId.Derfwood, 1, -1));
		} finally {
			Host.NetworkOn = true;
		}
	}

	[Fact]
	public void ClientRunsTheGameCommands ()
	{
		// The email holds '+' and the password holds '&', so both must survive the round trip
		// unchanged.
		string bn = Nick (), an = Nick (), email = an + "+tag@example.com", pw = "p&w";
		var bob = new GameClient ();
		// Bob logs in first and stays connected, so he is there to receive the push when alice
		// creates a game with him.
		int bobId = int.Parse (bob.LoginUser (bn + "@example.com", "pw", bn, "device-1") ["UserId"]);
		var alice = new GameClient ();
		var status = alice.GetServerStatus ();
		// UpdateRequired is false for CurrentVersion and true for any version below MinVersion.
		Assert.True (status.Online && status.Available && !status.UpdateRequired (status.CurrentVersion));
		Assert.True (status.UpdateRequired (status.MinVersion - 1));
		Assert.False (alice.CheckNickname (an).IsError);
		var login = alice.LoginUser (email, pw, an);
		Assert.Equal (new[] { an, email }, new[] { login ["Nickname"], login ["Email"] });
		int aliceId = int.Parse (login ["UserId"]);
		Assert.Equal (RDServerCommon.ERROR_AUTH_USERNAME_EXISTS, alice.CheckNickname (an).Error);
		// LoginUser with a known email and a wrong password fails as an invalid password; it does
		// not create a new account.
		Assert.Equal (RDServerCommon.ERROR_AUTH_INVALID_PASSWORD, alice.LoginUser (email, "p").Error);
		Assert.Equal (RDServerCommon.ERROR_AUTH_INVALID_PASSWORD, alice.AuthenticateUser (email, "wrong").Error);
		Assert.Equal (aliceId.ToString (), alice.AuthenticateUser (email, pw) ["UserId"]);
		Assert.True (alice.SetUser (RDUser.FromSave (RDGameType.RobotKing, email, an, aliceId, null)));
		Assert.Equal ("fb-" + an, alice.LinkFacebookAccount ("fb-" + an) ["FBID"]);
		Assert.Equal (an, alice.GetUserFrom (null, "fb-" + an) ["Nickname"]);
		Assert.Equal (bobId.ToString (), alice.GetUserFrom (bn) ["UserId"]);
		Assert.Equal (RDServerCommon.ERROR_AUTH_USERNAME_NEXISTS, alice.GetUserFrom (Nick ()).Error);

		var game = alice.CreateGameWith (bn).GameList [0];
		Assert.Equal (new[] { an, bn }, new[] { game.Player1, game.Player2 });
		Assert.True (bob.PushArrived.Wait (5000));
		Assert.True (bob.Pushed [0].Push);
		Assert.Equal (game.GameUid, bob.Pushed [0].GameList [0].GameUid);
		// An unknown opponent makes CreateGameWith return null rather than an error response.
		Assert.Null (alice.CreateGameWith (Nick ()));

		var declined = alice.CreateGameWith (bn).GameList [0];
		// The player who created the game cannot decline it; only the invited player can.
		Assert.Equal (RDServerCommon.ERROR_GAME_NO_DECLINE, alice.DeclineGame (declined.GameUid).Error);
		Assert.True (bob.DeclineGame (declined.GameUid).Acknowledged);
		var forfeit = alice.SubmitForfeit (game.GameUid).GameList [0];
		Assert.True (forfeit.Forfeit);
		// Alice forfeits, so bob is recorded as the winner.
		Assert.Equal (bobId, forfeit.WinnerId);
		Assert.Equal (RDServerCommon.ERROR_GAME_NOT_EXISTS, alice.SubmitForfeit ("no-such-game").Error);
		Assert.Equal (RDServerCommon.ERROR_GAME_NOT_EXISTS, alice.MarkEndAsSeen ("no-such-game").Error);
		// Without the flag the list holds one ended game until MarkEndAsSeen, after which the list
		// is null. Passing true still includes it.
		Assert.Single (alice.GetGameList (false).GameList);
		Assert.True (alice.MarkEndAsSeen (game.GameUid).Acknowledged);
		Assert.Null (alice.GetGameList (false).GameList);
		Assert.Equal (game.GameUid, alice.GetGameList (true).GameList [0].GameUid);
		var at = new DateTime (2026, 12, 18, 21, 15, 30, 250, DateTimeKind.Utc);
		var stream = new MemoryStream ();
		// Round-trips a UTC time carrying 250 ms through GameInfo's stream format to check that
		// milliseconds are kept.
		new GameInfo { Created = at, LastAction = at }.Serialize (stream);
		stream.Position = 0;
		Assert.Equal (at, GameInfo.Deserialize (stream).LastAction);

		Assert.True (alice.RegisterDevice ("task=register&devicetoken=t-" + an));
		Assert.True (alice.UnregisterDevice ("t-" + an));
		// The second unregister returns false because the token is already gone.
		Assert.False (alice.UnregisterDevice ("t-" + an));
		alice.Stop ();
		// Even after Stop, the test expects IsConnected to be true, and a second Stop is accepted.
		Assert.True (RDClient.CanConnect && alice.IsConnected);
		alice.Stop ();
		bob.Stop ();

		// A server that answers the status with an error, then cuts a response short.
		var cut = new ManualResetEventSlim ();
		var client = new GameClient (Serve (s => {
			Request.Deserialize (s);
			new Response (true).Serialize (s);
			Request.Deserialize (s);
			new Response (RDServerCommon.ERROR_INVALID_COMMAND).Serialize (s);
			cut.Wait (5000);
			// Once cut is set, three stray bytes are sent and the handler ends, which closes the
			// socket. The client must then drop its connection.
			s.Write (new byte[] { 0, 0, 1 });
		}));
		Assert.False (client.GetServerStatus ().Online);
		cut.Set ();
		// Polls up to 100 times at 50 ms each, about 5 seconds, for the disconnect.
		for (int i = 0; i < 100 && client.IsConnected; i++) Thread.Sleep (50);
		Assert.False (client.IsConnected);
	}

	[Fact]
	public void UserAuthenticatesAndIsCached ()
	{
		var client = new GameClient ();
		string nick = Nick (), email = nick + "@example.com";
		var underscore = new RDUser (RDGameType.RobotKing, email, "pw") { Nickname = "my_name" };
		underscore.Authenticate ();
		// Nicknames are checked on the client before any server call. An underscore is rejected,
		// yet "Player-01" passes ValidateNickname, so a hyphen is allowed.
		Assert.Equal ("Nickname must be alpha-numeric only.", underscore.Error);
		var tooLong = new RDUser (RDGameType.RobotKing, email, "pw") { Nickname = "Player-0123456789" };
		tooLong.Authenticate ();
		// "Player-" is 7 characters plus 10 digits, making 17, which is over the limit of 15.
		Assert.Equal ("Nickname must be at most 15 characters.", tooLong.Error);
		Assert.False (underscore.IsAuthenticated || tooLong.IsAuthenticated);
		// This email is not registered yet, so the server reports that it does not exist.
		Assert.Equal (RDServerCommon.ERROR_AUTH_EMAIL_NEXISTS, client.AuthenticateUser (email, "pw").Error);

		var user = new RDUser (RDGameType.RobotKing, email, "pw") { Nickname = nick };
		user.Authenticate ();
		Assert.Null (user.Error);
		// A successful Authenticate clears Error and sets a positive RDUserId; a failed one leaves
		// RDUserId at -1.
		Assert.True (user.IsAuthenticated && user.RDUserId > 0);
		var wrong = new RDUser (RDGameType.RobotKing, email, "bad") { Nickname = nick };
		wrong.Authenticate ();
		Assert.Equal (RDServerCommon.ERROR_AUTH_INVALID_PASSWORD, wrong.Error);
		Assert.Equal (-1, wrong.RDUserId);

		client.LinkFacebookAccount ("fb-" + nick);
		var loaded = RDUser.LoadUserInfo (RDGameType.RobotKing, null, "fb-" + nick);
		// Looked up by Facebook ID, the user comes back with its stored fields but is not
		// authenticated.
		Assert.Equal (new object[] { nick, user.RDUserId, email, "fb-" + nick, false }, new object[] { loaded.Nickname, loaded.RDUserId, loaded.Email, loaded.FBID, loaded.IsAuthenticated });
		var other = Nick ();
		client.LoginUser (other + "@example.com", "pw", other);
		var found = RDUser.FromNickname (RDGameType.RobotKing, other.ToLower ());
		Assert.True (found.IsAuthenticated);
		// A user with no linked Facebook account has an empty FBID, not null.
		Assert.Equal ("", found.FBID);
		Assert.Throws<Exception> (() => RDUser.FromNickname (RDGameType.RobotKing, Nick ()));
		client.Stop ();
		// The lookup ignores case and is cached: the client has stopped, yet the upper-case
		// nickname returns the same instance.
		Assert.Same (found, RDUser.FromNickname (RDGameType.RobotKing, other.ToUpper ()));

		var saved = RDUser.FromSave (RDGameType.RobotKing, email, nick, 7, null);
		Assert.True (saved.IsAuthenticated && saved.RDUserId == 7);
		Assert.True (RDUser.ValidateNickname ("Player-01"));
		Assert.False (RDUser.ValidateNickname ("my_name"));
	}

	[Fact]
	public void PushHelperRegistersEachTokenOnce ()
	{
		WithDataDir (() => {
			var context = new GameContext ();
			PushHelper.Context = context;
			PushHelper.Subscribe ("sender-1");
			// Subscribe stores a non-empty registration id, and Unsubscribe resets it to "".
			Assert.NotEqual ("", GCMRegistrar.GetRegistrationId (context));
			PushHelper.Unsubscribe ();
			Assert.Equal ("", GCMRegistrar.GetRegistrationId (context));

			var client = new GameClient ();
			string token = "token-" + Nick ();
			PushHelper.RegisterDevice (token);
			PushHelper.CreatePushUrl (token, out _, out var parameters);
			// RegisterDevice sends the parameters from CreatePushUrl to the game server and saves
			// the token in the SharedPreferences file.
			Assert.Equal (parameters, Game.Devices [token]);
			Assert.Contains ("devicetoken=" + token, parameters);
			Assert.Equal (token, context.GetSharedPreferences ("SharedPreferences", FileCreationMode.Private).GetString ("deviceToken", null));
			Game.Devices.Remove (token);
			// A token that is already registered is not sent again, so the entry removed on the
			// server stays missing.
			PushHelper.RegisterDevice (token);
			Assert.False (Game.Devices.ContainsKey (token));
			// With no argument, RegisterDevice sends the stored token again.
			PushHelper.RegisterDevice ();
			Assert.Equal (parameters, Game.Devices [token]);
			Assert.Equal (token, context.GetSharedPreferences ("SharedPreferences", FileCreationMode.Private).GetString ("deviceToken", null));
			PushHelper.RegisterDevice (token + "-2");
			Assert.True (Game.Devices.ContainsKey (token + "-2"));
			PushHelper.UnregisterDevice (token + "-2");
			Assert.False (Game.Devices.ContainsKey (token + "-2"));
			client.Stop ();

			var push = PushHelper.ProcessNotification (new Dictionary<string, object> {
				["aps"] = new Dictionary<string, object> { ["alert"] = "Your turn", ["sound"] = "ding", ["badge"] = 3 },
				["gameuid"] = "g-1" });
			// Alert, sound and badge come from "aps", and other top-level keys such as gameuid go
			// into CustomData.
			Assert.Equal (new object[] { "Your turn", "ding", 3, "g-1" }, new object[] { push.Alert, push.Sound, push.Badge, push.CustomData ["gameuid"] });
			Assert.True (push.HasAlert && push.HasSound && push.HasBadge);
			// A badge that is not a number, such as "x", leaves HasBadge false.
			var plain = PushHelper.ProcessNotification (new Dictionary<string, object> { ["aps"] = new Dictionary<string, object> { ["badge"] = "x" } });
			Assert.False (plain.HasAlert || plain.HasBadge || plain.HasSound);
		});
	}
}
