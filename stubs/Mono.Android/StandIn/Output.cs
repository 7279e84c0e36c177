// Device side (StandIn): the lines a user sees besides the screen (toasts, intents to other apps,
// ads, crashes), kept for tests and passed to listeners such as the device console.
using System;
using System.Collections.Generic;

namespace StandIn
{
	public static class Output
	{
		static readonly List<string> _lines = new List<string>();

		public static event Action<string> Written;

		public static void Write(string line)
		{
			lock (_lines) _lines.Add(line);
			Written?.Invoke(line);
		}

		public static List<string> Lines { get { lock (_lines) return new List<string>(_lines); } }

		public static void Clear() { lock (_lines) _lines.Clear(); }
	}
}
