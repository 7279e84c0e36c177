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
			Log.AppName = "L1";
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
		using (var r = new StreamReader (new FileStream (file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			text = r.ReadToEnd ();
		foreach (var output in new[] { text, o.ToString () }) {
			Assert.DoesNotContain ("hidden", output);
			Assert.Matches (@"I/\s*L1 \(\s*\d+\): shown 2", output);
			Assert.Matches (@"E/\s*L1 \(\s*\d+\): bad", output);
			Assert.Contains ("System.InvalidOperationException: boom", output);
			Assert.Contains ("V/      L1", output);
		}
		Assert.Contains ("I/L1: shown 2", e.ToString ());
		Assert.Contains ("E/L1: System.InvalidOperationException: boom", e.ToString ());
		Assert.Contains ("V/L1: chatty", e.ToString ());
		Assert.DoesNotContain ("hidden", e.ToString ());
	}
}
