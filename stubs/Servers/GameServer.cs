// Stand-in for the game server (RDServerCommon.PORT_RD): reads SYVERIO.Util.Net.Request and answers
// SYVERIO.Util.Net.Response on the library's own framing; users, games and devices kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SYVERIO.Util;
using SYVERIO.Util.Net;
using C = SYVERIO.Util.Net.RDServerCommon;

namespace Servers
{
	public class GameServer
	{
		class User { public int Id; public string Email, Password, Nickname, FBID = ""; }
		class Session { public NetworkStream Stream; public User User; public int GameType; }

		readonly TcpListener _listener;
		readonly List<User> _users = new List<User>();
		readonly List<(GameInfo Game, int Type)> _games = new List<(GameInfo, int)>();
		readonly List<Session> _sessions = new List<Session>();

		// Registered devices: token -> the registration's parameters.
		public readonly Dictionary<string, string> Devices = new Dictionary<string, string>();

		public GameServer(int port) { _listener = new TcpListener(IPAddress.Loopback, port); }

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		public GameServer Start()
		{
			_listener.Start();
			HttpServer.AcceptLoop(_listener, Serve);
			return this;
		}

		public void Stop()
		{
			_listener.Stop();
			lock (_users) _sessions.ForEach(s => s.Stream.Close());
		}

		void Serve(TcpClient client)
		{
			var session = new Session { Stream = client.GetStream() };
			lock (_users) _sessions.Add(session);
			try
			{
				while (true)
				{
					var request = Request.Deserialize(session.Stream);
					Response response;
					lock (_users) response = Handle(session, request.Command, request.Parameters ?? "");
					Send(session, response);
				}
			}
			catch (Exception) { }
			finally
			{
				lock (_users) _sessions.Remove(session);
				client.Close();
			}
		}

		static void Send(Session session, Response response)
		{
			lock (session) response.Serialize(session.Stream);
		}

		static Response Error(string code) => new Response(code);

		static Response Answer(User u) => new Response(true) { ["Email"] = u.Email, ["Nickname"] = u.Nickname, ["UserId"] = u.Id.ToString(), ["FBID"] = u.FBID };

		static Response Answer(GameInfo g) => new Response(true) { GameList = new List<GameInfo> { g } };

		User ByNick(string nick) => _users.Find(u => string.Equals(u.Nickname, nick, StringComparison.OrdinalIgnoreCase));

		Response Handle(Session s, string command, string parameters)
		{
			var p = HttpServer.Form(parameters);
			string V(string key) => p.GetValueOrDefault(key);
			var needsUser = new[] { C.COMMAND_GAMELIST, C.COMMAND_CREATE_GAME, C.COMMAND_FORFEIT_GAME, C.COMMAND_ENDSEEN, C.COMMAND_DECLINE_GAME };
			if (s.User == null && needsUser.Contains(command))
				return Error(C.ERROR_NOT_IDENTIFIED);
			var game = _games.Select(g => g.Game).FirstOrDefault(g => g.GameUid == V("gameuid") && (g.Player1 == s.User?.Nickname || g.Player2 == s.User?.Nickname));
			User user;
			switch (command)
			{
				case C.VALIDATE:
					if (!Enum.TryParse(V("GameType"), out RDGameType type)) return Error(C.ERROR_INVALID_PARAMETER);
					s.GameType = (int)type;
					return new Response(true);
				case C.COMMAND_USERID:
					s.User = _users.Find(u => u.Id.ToString() == parameters);
					return s.User != null || parameters == "0" ? new Response(true) : Error(C.ERROR_AUTH_USERNAME_NEXISTS);
				case C.COMMAND_SERVER_STATUS:
					return new Response(true) { ["Status"] = "Available", ["MinVersion"] = "1", ["CurrentVersion"] = "2" };
				case C.COMMAND_LOGIN:
					user = _users.Find(u => u.Email == V("e"));
					if (string.IsNullOrEmpty(V("p"))) return Error(C.ERROR_AUTH_PASSWORD_BLANK);
					if (user == null)
					{
						if (string.IsNullOrEmpty(V("e")) || !V("e").Contains('@')) return Error(C.ERROR_AUTH_INVALID_EMAIL);
						if (string.IsNullOrEmpty(V("u"))) return Error(C.ERROR_AUTH_USERNAME_BLANK);
						if (ByNick(V("u")) != null) return Error(C.ERROR_AUTH_USERNAME_EXISTS);
						_users.Add(user = new User { Id = _users.Count + 1, Email = V("e"), Password = V("p"), Nickname = V("u") });
					}
					else if (user.Password != V("p")) return Error(C.ERROR_AUTH_INVALID_PASSWORD);
					return Answer(s.User = user);
				case C.COMMAND_AUTH:
					if (V("fbid") != null)
					{
						if (s.User == null) return Error(C.ERROR_NOT_IDENTIFIED);
						s.User.FBID = V("fbid");
						return Answer(s.User);
					}
					user = _users.Find(u => u.Email == V("e"));
					if (user == null) return Error(C.ERROR_AUTH_EMAIL_NEXISTS);
					if (user.Password != V("p")) return Error(C.ERROR_AUTH_INVALID_PASSWORD);
					return Answer(s.User = user);
				case C.COMMAND_USERINFO:
					user = V("u") != null ? ByNick(V("u")) : _users.Find(u => u.FBID != "" && u.FBID == V("fbid"));
					return user == null ? Error(C.ERROR_AUTH_USERNAME_NEXISTS) : Answer(user);
				case C.COMMAND_CHECK_NICK:
					return ByNick(V("u")) == null ? new Response(true) : Error(C.ERROR_AUTH_USERNAME_EXISTS);
				case C.COMMAND_GAMELIST:
					return new Response(true) { GameList = _games.Where(g => g.Type.ToString() == V("g") && (V("c") == "all" || !g.Game.EndSeen))
						.Select(g => g.Game).Where(g => g.Player1 == s.User.Nickname || g.Player2 == s.User.Nickname).ToList() };
				case C.COMMAND_CREATE_GAME:
					user = ByNick(V("o"));
					if (user == null) return Error(C.ERROR_AUTH_USERNAME_NEXISTS);
					if (user == s.User) return Error(C.ERROR_INVALID_PARAMETER);
					game = new GameInfo { GameUid = Guid.NewGuid().ToString("N"), Player1 = s.User.Nickname, Player2 = user.Nickname,
						PlayerTurn = s.User.Id, Created = DateTime.Now, LastAction = DateTime.Now, CanDecline = true };
					_games.Add((game, s.GameType));
					foreach (var other in _sessions.Where(o => o.User == user))
						try { var push = Answer(game); push.Push = true; Send(other, push); } catch (Exception) { }
					return Answer(game);
				case C.COMMAND_FORFEIT_GAME:
					if (game == null) return Error(C.ERROR_GAME_NOT_EXISTS);
					if (game.WinnerId != 0) return Error(C.ERROR_GAME_NO_FORFEIT);
					game.Forfeit = true;
					game.WinnerId = ByNick(game.Player1 == s.User.Nickname ? game.Player2 : game.Player1).Id;
					game.LastAction = DateTime.Now;
					return Answer(game);
				case C.COMMAND_ENDSEEN:
					if (game == null) return Error(C.ERROR_GAME_NOT_EXISTS);
					game.EndSeen = true;
					return Answer(game);
				case C.COMMAND_DECLINE_GAME:
					if (game == null) return Error(C.ERROR_GAME_NOT_EXISTS);
					if (!game.CanDecline || game.Player2 != s.User.Nickname) return Error(C.ERROR_GAME_NO_DECLINE);
					_games.RemoveAll(g => g.Game == game);
					return new Response(true);
				case C.COMMAND_DEVICE_REGISTER:
					if (string.IsNullOrEmpty(V("devicetoken"))) return Error(C.ERROR_DEVICE_REGISTER_FAIL);
					Devices[V("devicetoken")] = parameters;
					return new Response(true);
				case C.COMMAND_DEVICE_UNREGISTER:
					return Devices.Remove(parameters) ? new Response(true) : Error(C.ERROR_DEVICE_UNREGISTER_FAIL);
				default:
					return Error(C.ERROR_INVALID_COMMAND);
			}
		}
	}
}
