// Stand-in for the HTTP servers the code calls: the schedule server (/c/njtrain/version.php, phoneDB.php, lookup.php),
// the rail advisories feed (/rss/RailAdvisories_feed.xml) and the event logger (POST /c/ev/l.php); a minimal HTTP/1.1
// server on 127.0.0.1, one request per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	public class HttpServer
	{
		readonly TcpListener _listener;
		readonly string _dataDir;
		readonly Timetable _timetable;

		// The events the event logger received (their posted parameters); an event's number is its place here.
		public readonly List<Dictionary<string, string>> Events = new List<Dictionary<string, string>>();

		public HttpServer(int port, string dataDir = null)
		{
			_dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
			_timetable = Timetable.Load(Path.Combine(_dataDir, "timetable.json"));
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		public HttpServer Start()
		{
			_listener.Start();
			AcceptLoop(_listener, Serve);
			return this;
		}

		public void Stop() => _listener.Stop();

		// Serves each connection of a started listener on a pool thread until the listener stops.
		internal static void AcceptLoop(TcpListener listener, Action<TcpClient> serve)
		{
			Task.Run(async () => {
				while (true)
				{
					TcpClient c;
					try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
					_ = Task.Run(() => serve(c));
				}
			});
		}

		void Serve(TcpClient client)
		{
			using (client)
				try
				{
					var stream = client.GetStream();
					var reader = new StreamReader(stream, Encoding.UTF8);
					var request = reader.ReadLine()?.Split(' ');
					if (request == null || request.Length < 2) return;
					int length = 0;
					for (string h; !string.IsNullOrEmpty(h = reader.ReadLine());)
					{
						// Only a Content-Length body is read, so a chunked request body, which
						// HTTP/1.1 allows, is taken as empty.
						if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(h.Substring(15).Trim());
						if (h.StartsWith("Expect: 100", StringComparison.OrdinalIgnoreCase)) stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
					}
					var body = new char[length];
					reader.ReadBlock(body, 0, length);
					var target = request[1].Split('?', 2);
					var (status, type, text) = Handle(request[0], target[0], Form(target.Length > 1 ? target[1] : ""), Form(new string(body)));
					var bytes = Encoding.UTF8.GetBytes(text);
					stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
					stream.Write(bytes);
				}
				catch (Exception) { }
		}

		public static Dictionary<string, string> Form(string s) => s.Split('&', StringSplitOptions.RemoveEmptyEntries)
			.Select(p => p.Split('=', 2)).GroupBy(p => Unescape(p[0])).ToDictionary(g => g.Key, g => Unescape(g.Last().ElementAtOrDefault(1) ?? ""));

		static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

		(string, string, string) Handle(string method, string path, Dictionary<string, string> query, Dictionary<string, string> form)
		{
			const string Json = "application/json", Text = "text/plain";
			switch ((method, path))
			{
				case ("GET", "/c/njtrain/version.php"):
					return ("200 OK", Text, _timetable.Version.ToString());
				case ("GET", "/c/njtrain/phoneDB.php"):
					return ("200 OK", Json, _timetable.PhoneDB());
				case ("GET", "/c/njtrain/lookup.php"):
					query.TryGetValue("from", out var from);
					query.TryGetValue("to", out var to);
					return ("200 OK", Json, _timetable.Lookup(query["date"], from, to, query.GetValueOrDefault("arriveBy") == "1"));
				case ("GET", "/rss/RailAdvisories_feed.xml"):
					return ("200 OK", "application/rss+xml", File.ReadAllText(Path.Combine(_dataDir, "RailAdvisories_feed.xml")));
				case ("POST", "/c/ev/l.php"):
					lock (Events) { Events.Add(form); return ("200 OK", Text, Events.Count.ToString()); }
				default:
					return ("404 Not Found", Text, "Not Found");
			}
		}
	}
}
