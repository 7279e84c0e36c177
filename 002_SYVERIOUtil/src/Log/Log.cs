/*
 * Acts as a static fan-out point for logging. The level methods drop messages below the configured
 * LogLevel and pass the rest to every Logger registered with Add. The logger list, the level and
 * AppName are process-wide shared state.
 */
using System;
using System.Collections.Generic;
using Android.Util;

namespace SYVERIO.Util.Log
{
	public sealed class Log
	{
		static String _appName = null;
		static List<Logger> _loggers = new List<Logger> ();
		static LogLevel _logLevel = LogLevel.Info;
		
		Log ()
		{
		}

		public static LogLevel LogLevel { 
			get { return _logLevel; }
			set { _logLevel = value; }
		}
		public static String AppName { 
			get {
				// When no name has been set, it is computed once on first read from the process's
				// main window title, with a fixed prefix.
				if (_appName == null)
					_appName = "rD." + System.Diagnostics.Process.GetCurrentProcess ().MainWindowTitle;
				return _appName;
			} 
			set { _appName = value; }
		}
		
		public static void Add(Logger logger)
		{
			// Contains stops a logger being registered twice. The start message goes straight to
			// the new logger, so LogLevel does not filter it.
			if (!_loggers.Contains(logger))
			{
				_loggers.Add(logger);
				logger.Info("Starting SYVERIO Logger");
			}
		}
		

		private static bool ShouldLog(LogLevel level)
		{
			// A message passes when the configured level is at or above the message's own level in
			// the enum's ordering.
			return LogLevel >= level;
		}
		
		public static void Verbose(String format, params Object[] args) 
		{
			// The format string is expanded before the level check, so the formatting cost and any
			// format exception happen even when the message is dropped.
			Verbose(String.Format(format, args));
		}
		public static void Verbose(String s) { if (ShouldLog(LogLevel.Verbose)) _loggers.ForEach(l => l.Verbose(s)); }
		
		public static void Debug(String format, params Object[] args) 
		{
			Debug(String.Format(format, args));
		}
		public static void Debug(String s) { if (ShouldLog(LogLevel.Debug)) _loggers.ForEach(l => l.Debug(s)); }
		
		public static void Error(String s) { Log.Error(s, null); }
		public static void Error(String s, Exception ex) { if (ShouldLog(LogLevel.Error)) _loggers.ForEach(l => l.Error(s, ex)); }
		
		public static void Error(Exception ex) { if (ShouldLog(LogLevel.Error)) _loggers.ForEach(l => l.Error(ex)); }
		
		public static void Info(String format, params Object[] args) 
		{
			Info(String.Format(format, args));
		}
		/// <summary>
		/// Null data is logged as an empty line rather than throwing.
		/// </summary>
		public static void Info(Object data) { Info((data ?? "").ToString()); }
		public static void Info(String s) { if (ShouldLog(LogLevel.Info)) _loggers.ForEach(l => l.Info(s)); }
		
	}
}
