// The library's example, as a game uses it: logging, a game-server client, signing users in, creating and listing games.
// Arguments: [host (127.0.0.1)] [port (RDServerCommon.PORT_RD)]; start the stub servers (stubs/Servers) first.
using System;
using System.Threading;
using SYVERIO.Util;
using SYVERIO.Util.Log;
using SYVERIO.Util.Net;

/// <summary>
/// A client bound to the Derfwood game type that prints each game the server pushes to it and then
/// signals Pushed, so Main can wait for the push.
/// </summary>
class GameClient : RDClient
{
	public readonly ManualResetEvent Pushed = new ManualResetEvent(false);

	public GameClient(string host, int port) : base(host, port) { }

	public override RDGameType GameType { get { return RDGameType.Derfwood; } }

	protected override void ProcessPushResponse(Response response)
	{
		foreach (var g in response.GameList)
			Console.WriteLine("Pushed game {0}: {1} invites {2}", g.GameUid, g.Player1, g.Player2);
		Pushed.Set();
	}
}

static class Program
{
	/// <summary>
	/// Builds a Derfwood user, authenticates it and prints either its id and email or its Error
	/// text. The user is returned whether or not Error is set.
	/// </summary>
	static RDUser SignIn(string email, string password, string nickname)
	{
		var user = new RDUser(RDGameType.Derfwood, email, password) { Nickname = nickname };
		user.Authenticate();
		Console.WriteLine(user.Error == null ? "Signed in {0} (user id {1}, {2})" : "Sign-in of {0} failed: {3}", user.Nickname, user.RDUserId, user.Email, user.Error);
		return user;
	}

	static void Main(string[] args)
	{
		Log.Add(ConsoleLogger.Default);
		string host = args.Length > 0 ? args[0] : "127.0.0.1";
		// Host defaults to the local machine and port to RDServerCommon.PORT_RD; a non-numeric
		// port argument makes int.Parse throw.
		int port = args.Length > 1 ? int.Parse(args[1]) : RDServerCommon.PORT_RD;

		// The opponent plays on a connection of its own, so the new game is pushed to it.
		var opponentClient = new GameClient(host, port);
		opponentClient.Start();
		var opponent = SignIn("bob@example.com", "bobs-secret", "Bob");

		var client = new GameClient(host, port);
		client.Start();
		var status = client.GetServerStatus();
		Console.WriteLine("Server status: {0} (online {1}, min version {2}, current version {3})", status.Status, status.Online, status.MinVersion, status.CurrentVersion);

		var user = SignIn("alice@example.com", "alices-secret", "Alice");
		client.SetUser(user);

		var created = client.CreateGameWith(opponent.Nickname);
		if (created != null)
			Console.WriteLine("Created game {0} with {1}", created.GameList[0].GameUid, created.GameList[0].Player2);
		// Waits at most 5000 ms for the opponent's connection to receive the new game; the result
		// of WaitOne is ignored, so a timeout just lets the program carry on.
		opponentClient.Pushed.WaitOne(5000);

		var list = client.GetGameList(true);
		// Prints the error text when the request failed, otherwise the number of games, counting a
		// null GameList as zero.
		Console.WriteLine("Games of {0}: {1}", user.Nickname, list.IsError ? "error " + list.Error : (list.GameList?.Count ?? 0).ToString());
		if (list.GameList != null)
			foreach (var g in list.GameList)
				Console.WriteLine("  {0}: {1} vs {2}, turn of user {3}, created {4}", g.GameUid, g.Player1, g.Player2, g.PlayerTurn, g.Created);
		client.Stop();
		opponentClient.Stop();
	}
}
