// Stand-in for the schedule server's data and trip search (phoneDB.php, lookup.php): reads data/timetable.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
	public class Timetable
	{
		public class Route { public int Id { get; set; } public string Name { get; set; } public int Color { get; set; } }
		public class Stop { public int Id { get; set; } public string Name { get; set; } public double Latitude { get; set; } public double Longitude { get; set; } public int ZoneId { get; set; } }
		public class Train
		{
			public int Route { get; set; }
			public int Number { get; set; }
			public string[][] Stops { get; set; }
			public int At(string station) => Array.FindIndex(Stops, s => s[0] == station);
		}

		public int Version { get; set; }
		public List<Route> Routes { get; set; }
		public List<Stop> Stops { get; set; }
		public List<Train> Trains { get; set; }

		public static Timetable Load(string file) =>
			JsonSerializer.Deserialize<Timetable>(File.ReadAllText(file), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });

		public string PhoneDB() => JsonSerializer.Serialize(new { Version, Routes, Stops });

		// Direct trains calling at from and later at to; else one change where the second train leaves the
		// transfer station at or after the first arrives (the earliest arrival per first train).
		public string Lookup(string date, string from, string to, bool arriveBy)
		{
			if (from == to || !Stops.Any(s => s.Name == from) || !Stops.Any(s => s.Name == to))
				return "";
			string time = DateTime.ParseExact(date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToString("HH:mm:ss");
			var results = new List<Dictionary<string, object>>();
			foreach (var a in Trains)
			{
				int i = a.At(from), j = a.At(to);
				if (i < 0) continue;
				if (j > i) { results.Add(Journey(a, i, j)); continue; }
				if (j >= 0) continue;
				Dictionary<string, object> best = null;
				for (int k = i + 1; k < a.Stops.Length; k++)
					foreach (var b in Trains)
					{
						int m = b.At(a.Stops[k][0]), n = b.At(to);
						if (m < 0 || n <= m || b.At(from) >= 0 || string.CompareOrdinal(b.Stops[m][1], a.Stops[k][1]) < 0) continue;
						var r = Journey(a, i, k);
						r["ArrivalTime"] = b.Stops[n][1];
						r["IsTransfer"] = true;
						r["TransferRoute"] = b.Route;
						r["TransferTrain"] = b.Number;
						r["TransferArrivalTime"] = a.Stops[k][1];
						r["TransferDepartureTime"] = b.Stops[m][1];
						r["TransferStop"] = a.Stops[k][0];
						if (best == null || string.CompareOrdinal((string)r["ArrivalTime"], (string)best["ArrivalTime"]) < 0) best = r;
					}
				if (best != null) results.Add(best);
			}
			var found = results.Where(r => arriveBy ? string.CompareOrdinal((string)r["ArrivalTime"], time) <= 0
				: string.CompareOrdinal((string)r["DepartureTime"], time) >= 0).OrderBy(r => (string)r["DepartureTime"]);
			return JsonSerializer.Serialize(new { SearchResults = found });
		}

		static Dictionary<string, object> Journey(Train a, int i, int j) => new Dictionary<string, object> {
			["StartingRoute"] = a.Route, ["StartingTrain"] = a.Number, ["DepartureTime"] = a.Stops[i][1],
			["ArrivalTime"] = a.Stops[j][1], ["IsTransfer"] = false };
	}
}
