// Device side (StandIn): the app's resources, found through its Resource class (by reflection, in
// StandIn.Host.AppAssembly) and read from AppDir/Resources: ids <-> names, values/ strings and colours.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;

namespace StandIn
{
	public static class Res
	{
		public const string AndroidNs = "http://schemas.android.com/apk/res/android";

		static Assembly _asm;
		static Dictionary<string, int> _ids = new Dictionary<string, int>();
		static Dictionary<int, string> _names = new Dictionary<int, string>();
		static Dictionary<string, string> _values = new Dictionary<string, string>();

		static void Load()
		{
			Assembly asm = Host.AppAssembly;
			if (asm == null || asm == _asm) return;
			lock (_ids) {
				if (asm == _asm) return;
				var ids = new Dictionary<string, int>();
				var names = new Dictionary<int, string>();
				var values = new Dictionary<string, string>();
				Type res = asm.GetType("com.nordatia.apps.njtrainschedule.Resource") ?? asm.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
				if (res != null)
					foreach (Type kind in res.GetNestedTypes())
						foreach (FieldInfo f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))) {
							string key = kind.Name.ToLowerInvariant() + "/" + f.Name;
							int v = (int)f.GetValue(null);
							ids[key] = v;
							names[v] = key;
						}
				string dir = Path.Combine(Host.AppDir, "Resources", "values");
				if (Directory.Exists(dir))
					foreach (string file in Directory.GetFiles(dir, "*.xml"))
						foreach (XElement e in XDocument.Load(file).Root.Elements())
							if (e.Attribute("name") != null) values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Value;
				_ids = ids; _names = names; _values = values; _asm = asm;
			}
		}

		static string Key(int id)
		{
			Load();
			string key;
			// A missing id throws KeyNotFoundException here, where Android's Resources throws
			// Resources.NotFoundException.
			if (!_names.TryGetValue(id, out key)) throw new KeyNotFoundException(string.Format("Resource ID #0x{0:x}", id));
			return key;
		}

		// The name of an id (or any resource) without its kind; null when the app has none.
		public static string NameOf(int id)
		{
			Load();
			string key;
			return _names.TryGetValue(id, out key) ? key.Substring(key.IndexOf('/') + 1) : null;
		}

		// "@+id/x", "@id/x" or "@string/x" etc. to its int.
		public static int IdOf(string reference)
		{
			Load();
			string key = reference.TrimStart('@', '+');
			int v;
			if (!_ids.TryGetValue(key, out v)) throw new KeyNotFoundException("No resource " + reference);
			return v;
		}

		public static int Id(string kind, string name) { return IdOf(kind + "/" + name); }

		static string Value(int id)
		{
			string key = Key(id), v;
			if (!_values.TryGetValue(key, out v)) throw new KeyNotFoundException("No value for " + key);
			return v;
		}

		public static string GetString(int id) { return Value(id); }

		/// <summary>
		/// The value text is parsed as it stands, so a colour that refers to another resource is
		/// not followed as Android follows it.
		/// </summary>
		public static Color GetColor(int id) { return Color.ParseColor(Value(id).Trim()); }

		// A layout attribute's text: "@string/x" is looked up, anything else is literal.
		public static string Text(string attr)
		{
			if (!attr.StartsWith("@string/")) return attr;
			Load();
			return _values["string/" + attr.Substring(8)];
		}

		public static string LayoutFile(int id)
		{
			return Path.Combine(Host.AppDir, "Resources", "layout", Key(id).Substring(7) + ".axml");
		}
	}
}
