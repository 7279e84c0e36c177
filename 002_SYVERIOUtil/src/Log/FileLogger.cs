/*
 * Writes each log level's message as one formatted line appended to a file. The file is opened on
 * the first write and the writer is kept for later calls. The default path combines Log.AppName
 * with the current process id, so separate processes write separate files.
 */
using System;
using System.IO;
using Android.Util;

namespace SYVERIO.Util.Log
{
	public class FileLogger : Logger
	{
		public FileLogger (String filename)
		{
			Filename = filename;
		}

		public String Filename { get; private set; }

		private StreamWriter _sw;

		public static String DefaultFilename {
			get {
				return string.Format ("C:\\logs\\{0}.{1}.log", Log.AppName, System.Diagnostics.Process.GetCurrentProcess ().Id);
			}
		}

		public static FileLogger Default {
			get {
				return new FileLogger (DefaultFilename);
			}
		}

		public override void Verbose( String s) { Write(DefaultFormatting('V', s)); }
		public override void Debug(String s) { Write(DefaultFormatting('D', s)); }
		public override void Info(String s) { Write(DefaultFormatting('I', s)); }
		public override void Error(String s) { Write(DefaultFormatting('E', s)); }
		
		public override void Error(Exception ex) { Error(null, ex);	}
		public override void Error(String s, Exception ex) 
		{
			if (s != null)
				Error(s);
			// An exception becomes a single entry: its type name and message, then its stack trace
			// on the following lines.
			if (ex != null)
				Error(ex.GetType() + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
		}
		
		protected void Write(String s)
		{
			try {
					if (_sw == null) {
						// Append mode keeps the file's existing contents, and AutoFlush pushes
						// each line to disk at once. If opening throws, _sw stays null and the
						// next Write tries again.
						_sw = new StreamWriter (Filename, append: true);
						_sw.AutoFlush = true;
					}
					_sw.WriteLine (s);
			} catch(Exception ex) {
					Console.WriteLine("Unable to write to log file {0}: {1}\n{2}",
			                  Filename, ex.Message, ex.StackTrace);
			}
		}
		
	}
}
