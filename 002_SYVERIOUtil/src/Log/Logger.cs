/*
 * Defines the level methods that loggers implement, plus a shared line format with the time, level
 * letter, app name and a cached process id.
 */
using System;
using System.Diagnostics;

namespace SYVERIO.Util.Log
{
	public abstract class Logger {
		private int _processId = -1;

		public Logger ()
		{
		}

		public abstract void Verbose (string s);

		public abstract void Debug (string s);

		public abstract void Info (string s);

		public abstract void Error (string s);

		public abstract void Error (string s, Exception ex);

		public abstract void Error (Exception ex);

		public int ProcessId
		{
			get
			{
				// -1 marks "not yet read". Setting 0 first means a failed lookup is cached as 0
				// and not retried.
				if (_processId == -1)
				{
					_processId = 0;
					try {
						_processId = Process.GetCurrentProcess ().Id;
					} catch { }
				}
				return _processId;
			}
		}

		public string DefaultFormatting (char type, string s)
		{
			// The app name is right-aligned in 8 characters and the id in 5; for example, level
			// 'I', app "App" and id 1234 give "I/     App ( 1234): hi" after the time stamp.
			return string.Format ("{0:MM-dd HH:mm:ss.fff} {1}/{2,8} ({3,5}): {4}", DateTime.Now, type, Log.AppName, ProcessId, s);
		}
	}
}
