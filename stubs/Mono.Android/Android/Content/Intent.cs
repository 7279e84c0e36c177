// Stand-in for Android's android.content.Intent (Mono.Android binding): action, data, type,
// component and extras; printed as "ACTION DATA extras" when it leaves the app.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		readonly List<KeyValuePair<string, object>> _extras = new List<KeyValuePair<string, object>>();

		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; private set; }
		public ComponentName Component { get; private set; }

		/// <summary>
		/// SetType leaves Data in place, and setting Data leaves Type; on Android, setType and
		/// setData each clear the other.
		/// </summary>
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }
		public Intent PutExtra(string name, string value) { return Put(name, value); }
		public Intent PutExtra(string name, string[] value) { return Put(name, value); }

		Intent Put(string name, object value)
		{
			_extras.RemoveAll(e => e.Key == name);
			_extras.Add(new KeyValuePair<string, object>(name, value));
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);
		}

		/// <summary>
		/// Gives space-separated fields, not Android's "Intent { act=... }" form.
		/// </summary>
		public override string ToString()
		{
			var parts = new List<string> { Action };
			if (Data != null) parts.Add(Data.ToString());
			if (Type != null) parts.Add("type=" + Type);
			if (Component != null) parts.Add("component=" + Component);
			foreach (var e in _extras) {
				object v = e.Value;
				string s = v is string[] a ? string.Join(",", a) : v is Intent i ? "{" + i + "}" : v?.ToString();
				parts.Add(e.Key + "=" + s);
			}
			return string.Join(" ", parts);
		}
	}

	public class ComponentName
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public string PackageName { get; private set; }
		public string ClassName { get; private set; }
		public override string ToString() { return PackageName + "/" + ClassName; }
	}
}
