// Stand-in for the phone itself (host side): its data folder, network switch, the app's files and context.
using System.IO;
using System.Reflection;

namespace StandIn
{
	public static class Host
	{
		static string _dataDir;
		static Assembly _appAssembly;
		static Android.Content.Context _appContext;

		public static bool NetworkOn { get; set; } = true;

		/// <summary>
		/// Android assigns the app's data folder; here it is STANDIN_DATA or device-data under the
		/// working directory, created with its subfolders.
		/// </summary>
		public static string DataDir {
			get {
				if (_dataDir == null)
					DataDir = System.Environment.GetEnvironmentVariable ("STANDIN_DATA") ?? "device-data";
				return _dataDir;
			}
			set {
				_dataDir = Path.GetFullPath (value);
				System.Environment.SetEnvironmentVariable ("HOME", _dataDir);
				foreach (var d in new[] { "shared_prefs", "databases", "sdcard", "Documents" })
					Directory.CreateDirectory (Path.Combine (_dataDir, d));
			}
		}

		public static Assembly AppAssembly {
			get { return _appAssembly ?? Assembly.GetEntryAssembly (); }
			set { _appAssembly = value; }
		}

		public static string AppDir {
			get { return _appAssembly != null ? Path.GetDirectoryName (_appAssembly.Location) : System.AppContext.BaseDirectory; }
		}

		public static Android.Content.Context AppContext {
			get { return _appContext ?? (_appContext = new Android.Content.Context ()); }
			set { _appContext = value; }
		}
	}
}
