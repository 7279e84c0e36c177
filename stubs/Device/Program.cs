// The device: plays the phone the app runs on. `Device [--data DIR]` launches the app's
// MainLauncher activity on StandIn.Phone, then reads commands (one a line) from stdin and prints
// the screen after each; toasts, intents and ads print as they happen.
using System;
using StandIn;

static class Program
{
	static int Main(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--data" && i + 1 < args.Length) Host.DataDir = args[++i];
			else { Console.Error.WriteLine("usage: Device [--data DIR]"); return 2; }
		Console.Error.WriteLine("data folder: " + Host.DataDir);
		Output.Written += line => Console.WriteLine(line);
		var phone = new Phone();
		phone.Launch(typeof(com.nordatia.apps.njtrainschedule.Resource).Assembly);
		Console.WriteLine(phone.Screen());
		string cmd;
		while ((cmd = Console.ReadLine()) != null) {
			string screen = phone.Run(cmd);
			if (screen == null) return 0;
			Console.WriteLine(screen);
		}
		phone.Run("quit");
		return 0;
	}
}
