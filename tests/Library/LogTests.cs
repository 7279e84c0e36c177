/*
 * Logs through three loggers at once with the level at Info: Debug is dropped, Info and Error
 * pass, and Verbose passes once the level is lowered. The file and Console.Out get a padded form
 * with a process id in brackets, while a short tag form reaches Console.Error. The finally block
 * restores the level and console writers for later tests.
 */
using System;
using System.IO;
using SYVERIO.Util.Log;
using Xunit;

public class LogTests
{
	[Fact]
	public void LevelFiltersWhatEachLoggerWrites ()
	{
		var file = Path.Combine (Directory.CreateTempSubdirectory ().FullName, "app.log");
		TextWriter stdout = Console.Out, stderr = Console.Error, o = new StringWriter (), e = new StringWriter ();
		Console.SetOut (o);
		Console.SetError (e);
		try {
			Log.AppName = "App";
			Log.Add (new FileLogger (file));
			Log.Add (ConsoleLogger.Default);
			Log.Add (AndroidLogger.Default);
			Log.LogLevel = LogLevel.Info;
			Log.Debug ("hidden {0}", 1);
			Log.Info ("shown {0}", 2);
			Log.Error ("bad", new InvalidOperationException ("boom"));
			Log.LogLevel = LogLevel.Verbose;
			Log.Verbose ("chatty");
		} finally {
			Log.LogLevel = LogLevel.Info;
			Console.SetOut (stdout);
			Console.SetError (stderr);
		}
		string text;
		// FileShare.ReadWrite lets this read open the file while another handle still has it open
		// for writing.
		using (var r = new StreamReader (new FileStream (file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			text = r.ReadToEnd ();
		foreach (var output in new[] { text, o.ToString () }) {
			Assert.DoesNotContain ("hidden", output);
			Assert.Matches (@"I/\s*App \(\s*\d+\): shown 2", output);
			Assert.Matches (@"E/\s*App \(\s*\d+\): bad", output);
			Assert.Contains ("System.InvalidOperationException: boom", output);
			Assert.Contains ("V/     App", output);
		}
		Assert.Contains ("I/App: shown 2", e.ToString ());
		Assert.Contains ("E/App: System.InvalidOperationException: boom", e.ToString ());
		Assert.Contains ("V/App: chatty", e.ToString ());
		Assert.DoesNotContain ("hidden", e.ToString ());
	}
}
