// Stand-in for Android's SharedPreferences (ISharedPreferences, ISharedPreferencesEditor, FileCreationMode):
// one file of name=value lines per name under the device's data folder (shared_prefs/).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public interface ISharedPreferences
	{
		string GetString (string key, string defValue);
		int GetInt (string key, int defValue);
		bool GetBoolean (string key, bool defValue);
		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor PutInt (string key, int value);
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		bool Commit ();
	}

	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string _file;
		readonly Dictionary<string, string> _values = new Dictionary<string, string> ();

		/// <summary>
		/// Each instance reloads the file, whereas Android shares one object per name.
		/// </summary>
		public SharedPreferences (string name)
		{
			_file = Path.Combine (StandIn.Host.DataDir, "shared_prefs", name + ".txt");
			if (File.Exists (_file))
				foreach (var l in File.ReadAllLines (_file)) {
					int i = l.IndexOf ('=');
					if (i > 0)
						_values [Unescape (l.Substring (0, i))] = Unescape (l.Substring (i + 1));
				}
		}

		static string Escape (string s) { return s.Replace ("\\", "\\\\").Replace ("\n", "\\n").Replace ("=", "\\e"); }
		static string Unescape (string s) { return s.Replace ("\\\\", "\0").Replace ("\\n", "\n").Replace ("\\e", "=").Replace ("\0", "\\"); }

		public string GetString (string key, string defValue) { string v; return _values.TryGetValue (key, out v) ? v : defValue; }
		public int GetInt (string key, int defValue) { string v; return _values.TryGetValue (key, out v) ? int.Parse (v) : defValue; }
		public bool GetBoolean (string key, bool defValue) { string v; return _values.TryGetValue (key, out v) ? bool.Parse (v) : defValue; }
		/// <summary>
		/// Edit returns this object, so Put calls show in the Get methods before Commit; on
		/// Android, an editor's changes appear only on commit.
		/// </summary>
		public ISharedPreferencesEditor Edit () { return this; }

		public ISharedPreferencesEditor PutString (string key, string value)
		{
			if (value == null) _values.Remove (key); else _values [key] = value;
			return this;
		}
		public ISharedPreferencesEditor PutInt (string key, int value) { _values [key] = value.ToString (); return this; }
		public ISharedPreferencesEditor PutBoolean (string key, bool value) { _values [key] = value.ToString (); return this; }

		public bool Commit ()
		{
			File.WriteAllLines (_file, _values.Select (p => Escape (p.Key) + "=" + Escape (p.Value)));
			return true;
		}
	}
}
