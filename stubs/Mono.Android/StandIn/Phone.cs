// Device side (StandIn): the phone the app runs on. Launches the MainLauncher activity, keeps the
// activity stack and the dialogs on screen, runs the typed commands on the UI thread, waits until
// idle and prints the screen. The device console (stubs/Device) and tests drive this same class.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace StandIn
{
	public class Phone : IDisposable
	{
		class CommandException : Exception { public CommandException(string m) : base(m) { } }

		readonly UiThread _ui;
		readonly List<Activity> _stack = new List<Activity>();
		readonly List<Dialog> _shown = new List<Dialog>();

		public static Phone Current { get; private set; }

		public int IdleTimeoutMs { get; set; } = 30000;

		public Phone()
		{
			Current?.Dispose();
			Gps.State = GpsState.None;
			Host.NetworkOn = true;
			StandIn.Output.Clear();
			_ui = new UiThread(Crash);
			Current = this;
		}

		public List<string> Output { get { return StandIn.Output.Lines; } }

		public Activity Top { get { lock (_stack) return _stack.LastOrDefault(); } }

		// The dialogs showing over the top activity, oldest first.
		public List<Dialog> Dialogs
		{
			get {
				Activity top = Top;
				lock (_shown) return _shown.Where(d => !(d.Context is Activity) || d.Context == top).ToList();
			}
		}

		public bool OnUiThread { get { return Thread.CurrentThread == _ui.Thread; } }

		public static void RunOnUiThread(Action action)
		{
			Phone p = Current;
			if (p == null || p.OnUiThread) action(); else p._ui.Enqueue(action);
		}

		// Runs the action on the UI thread and waits for it; its exception is rethrown here.
		public void Invoke(Action action)
		{
			if (OnUiThread) { action(); return; }
			Exception err = null;
			using (var done = new ManualResetEventSlim()) {
				_ui.Enqueue(() => { try { action(); } catch (Exception e) { err = e; } finally { done.Set(); } });
				if (!done.Wait(IdleTimeoutMs)) throw new TimeoutException("UI thread did not answer");
			}
			if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
		}

		bool Idle
		{
			get {
				if (_ui.Busy) return false;
				lock (_shown) return !_shown.Any(d => d is ProgressDialog);
			}
		}

		// Idle: no queued UI work, no async-void operation outstanding and no progress dialog showing,
		// seen on several checks in a row (so work handed over between threads is not missed).
		public bool WaitForIdle(int timeoutMs)
		{
			var sw = Stopwatch.StartNew();
			int quiet = 0;
			while (sw.ElapsedMilliseconds < timeoutMs) {
				if (Idle) { if (++quiet >= 5) return true; } else quiet = 0;
				Thread.Sleep(20);
			}
			return false;
		}

		/// <summary>
		/// An uncaught exception is printed as a crash line and empties the activity stack and
		/// dialogs while the process runs on, where Android would end the app's process.
		/// </summary>
		void Crash(Exception e)
		{
			StandIn.Output.Write("crash: " + e.GetType().FullName + ": " + e.Message);
			Console.Error.WriteLine(e);
			lock (_stack) _stack.Clear();
			lock (_shown) _shown.Clear();
		}

		public void Launch(Assembly app)
		{
			Host.AppAssembly = app;
			Type main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (main == null) throw new InvalidOperationException("No activity with MainLauncher = true in " + app.GetName().Name);
			try { Invoke(() => StartActivity(main)); } catch (Exception e) { Crash(e); }
			WaitForIdle(IdleTimeoutMs);
		}

		public void StartActivity(Type activityType)
		{
			RunOnUiThread(() => {
				var a = (Activity)Activator.CreateInstance(activityType);
				Activity prev = Top;
				lock (_stack) _stack.Add(a);
				a.PerformCreate(null);
				if (prev != null) prev.PerformStop();
			});
		}

		// An intent naming an activity of the app starts it; any other goes to another app: printed.
		public void StartActivity(Intent intent)
		{
			Type t = intent.Component == null ? null : Host.AppAssembly?.GetType(intent.Component.ClassName);
			// Android would hand any other intent to a matching app, or throw
			// ActivityNotFoundException when none matches; here it is only written to the output.
			if (t != null && typeof(Activity).IsAssignableFrom(t)) StartActivity(t);
			else StandIn.Output.Write("intent: " + intent);
		}

		internal void Finish(Activity a)
		{
			RunOnUiThread(() => {
				lock (_stack) if (!_stack.Remove(a)) return;
				lock (_shown) _shown.RemoveAll(d => d.Context == a);
				_ui.Enqueue(a.PerformStop);
			});
		}

		internal void ShowDialog(Dialog d) { lock (_shown) if (!_shown.Contains(d)) _shown.Add(d); }
		internal void DismissDialog(Dialog d) { lock (_shown) _shown.Remove(d); }

		// Runs one command line; returns the screen after the device is idle, or null after quit.
		public string Run(string commandLine)
		{
			string line = commandLine.Trim();
			if (line == "quit") {
				try { Invoke(() => Top?.PerformStop()); } catch (Exception e) { Crash(e); }
				WaitForIdle(IdleTimeoutMs);
				Dispose();
				return null;
			}
			try { Invoke(() => Execute(line)); }
			catch (CommandException e) { StandIn.Output.Write("error: " + e.Message); }
			catch (Exception e) { Crash(e); }
			if (!WaitForIdle(IdleTimeoutMs)) StandIn.Output.Write("busy: not idle after " + IdleTimeoutMs + " ms");
			return Screen();
		}

		void Execute(string line)
		{
			string[] w = line.Split(new[] { ' ' }, 2);
			string arg = w.Length > 1 ? w[1].Trim() : "";
			string[] two = arg.Split(new[] { ' ' }, 2);
			switch (w[0]) {
			case "": case "screen":
				break;
			case "back":
				Back();
				break;
			case "tap":
				Tap(arg);
				break;
			case "type": {
				var e = (EditText)Find(two[0], v => v is EditText);
				e.RequestFocus();
				e.Text = two.Length > 1 ? two[1] : "";
				break;
			}
			case "check":
				Touch(Find(arg, v => v is CheckBox));
				break;
			case "pick":
				Pick((ListView)Find(two[0], v => v is ListView), two.Length > 1 ? two[1] : "");
				break;
			case "date": {
				DateTime d;
				if (!DateTime.TryParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) throw new CommandException("date YYYY-MM-DD");
				var p = (DatePickerDialog)Dialogs.LastOrDefault(x => x is DatePickerDialog) ?? throw new CommandException("no date picker open");
				p.Set(d.Year, d.Month - 1, d.Day);
				break;
			}
			case "time": {
				DateTime t;
				if (!DateTime.TryParseExact(arg, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) throw new CommandException("time HH:MM");
				var p = (TimePickerDialog)Dialogs.LastOrDefault(x => x is TimePickerDialog) ?? throw new CommandException("no time picker open");
				p.Set(t.Hour, t.Minute);
				break;
			}
			case "network":
				if (arg != "on" && arg != "off") throw new CommandException("network on|off");
				Host.NetworkOn = arg == "on";
				break;
			case "gps": {
				double lat, lon;
				if (arg == "off") Gps.State = GpsState.Off;
				else if (arg == "none") Gps.State = GpsState.None;
				else if (two.Length == 2 && double.TryParse(two[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
					&& double.TryParse(two[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)) Gps.SetFix(lat, lon);
				else throw new CommandException("gps LAT LON | gps off | gps none");
				break;
			}
			default:
				throw new CommandException("unknown command: " + w[0] + " (screen, back, quit, tap, type, check, pick, date, time, network, gps)");
			}
		}

		void Back()
		{
			Dialog d = Dialogs.LastOrDefault();
			if (d != null) { d.Dismiss(); return; }
			Activity a = Top;
			if (a != null && !a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back))) a.Finish();
		}

		void Tap(string name)
		{
			var ad = Dialogs.LastOrDefault() as AlertDialog;
			var b = ad?.Buttons.FirstOrDefault(t => string.Equals(t.Item2, name, StringComparison.OrdinalIgnoreCase));
			if (b != null) ad.Press(b.Item1);
			else Touch(Find(name, v => true));
		}

		static void Touch(View v)
		{
			// The events go straight to this view at 0,0, skipping the parents that Android's
			// window dispatch passes them through, so no parent can intercept them.
			v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0));
			v.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, 0, 0, 0));
		}

		static void Pick(ListView list, string item)
		{
			var items = Items(list);
			int pos = items.FindIndex(s => s == item);
			if (pos < 0) pos = items.FindIndex(s => string.Equals(s, item, StringComparison.OrdinalIgnoreCase));
			if (pos < 0 && (!int.TryParse(item, out pos) || pos < 0 || pos >= items.Count)) throw new CommandException("no item " + item);
			// Android passes the row view the adapter built and the adapter's item id; here a
			// fresh TextView holding the item text is passed, and the id equals the position.
			list.PerformItemClick(new TextView(list.Context) { Text = items[pos] }, pos, pos);
		}

		static List<string> Items(ListView l)
		{
			var r = new List<string>();
			for (int i = 0; l.Adapter != null && i < l.Adapter.Count; i++) r.Add(l.Adapter.ItemText(i));
			return r;
		}

		static string IdName(View v) { return Res.NameOf(v.Id) ?? (v.Id > 0 ? "#" + v.Id : null); }

		// Visible views in tree order.
		static IEnumerable<View> Visible(View v)
		{
			if (v == null || v.Visibility != ViewStates.Visible) yield break;
			yield return v;
			foreach (View c in Shown(v))
				foreach (View x in Visible(c)) yield return x;
		}

		// The children on screen: a ViewFlipper's displayed child only.
		static View[] Shown(View v)
		{
			return v is ViewFlipper f ? new[] { f.CurrentView } : v is ViewGroup g ? g.Children.ToArray() : new View[0];
		}

		// The top dialog first, then the activity: by id name, text, type name, then text prefix.
		View Find(string name, Func<View, bool> filter)
		{
			var scopes = new List<View>();
			Dialog d = Dialogs.LastOrDefault();
			if (d != null) scopes.Add(d.Content);
			scopes.Add(Top?.Content);
			foreach (View scope in scopes) {
				var all = Visible(scope).Where(filter).ToList();
				View v = all.FirstOrDefault(x => IdName(x) == name)
					?? all.FirstOrDefault(x => x is TextView t && t.Text == name)
					?? all.FirstOrDefault(x => x.GetType().Name == name)
					?? all.FirstOrDefault(x => x is TextView t && t.Text.Length > 0 && t.Text.StartsWith(name, StringComparison.OrdinalIgnoreCase));
				if (v != null) return v;
			}
			throw new CommandException("no view " + name);
		}

		public string Screen()
		{
			var o = new List<string>();
			try {
				Invoke(() => {
					Activity a = Top;
					o.Add("== " + (a == null ? "(no activity)" : a.GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? a.GetType().Name) + " ==");
					if (a != null) Print(a.Content, "", o);
					foreach (Dialog d in Dialogs) {
						o.Add("-- " + (string.IsNullOrEmpty(d.Title) ? d.GetType().Name : d.Title) + " --");
						var ad = d as AlertDialog;
						if (!string.IsNullOrEmpty(ad?.Message)) o.Add("  " + ad.Message);
						if (d is DatePickerDialog dp) o.Add(string.Format("  date {0:0000}-{1:00}-{2:00}", dp.Year, dp.Month + 1, dp.Day));
						if (d is TimePickerDialog tp) o.Add(string.Format("  time {0:00}:{1:00}", tp.Hour, tp.Minute));
						Print(d.Content, "  ", o);
						if (ad != null && ad.Buttons.Count > 0) o.Add("  " + string.Join(" ", ad.Buttons.Select(b => "[" + b.Item2 + "]")));
					}
				});
			} catch (TimeoutException) { o.Add("(UI thread busy)"); }
			return string.Join(Environment.NewLine, o);
		}

		static void Print(View v, string indent, List<string> o)
		{
			if (v == null || v.Visibility != ViewStates.Visible) return;
			string id = IdName(v);
			var t = v as TextView;
			if (id != null || (t != null && t.Text.Length > 0) || v is ListView) {
				var p = new List<string> { id ?? "-", v.GetType().Name };
				if (t != null) p.Add("\"" + t.Text + "\"");
				if (t != null && t.SizeSet) p.Add("size=" + t.TextSize + (t.SizeUnit == Android.Util.ComplexUnitType.Dip ? "dp" : t.SizeUnit.ToString().ToLowerInvariant()));
				if (t?.TextColor != null) p.Add("color=" + t.TextColor);
				if (v is CompoundButton c) p.Add(c.Checked ? "[x]" : "[ ]");
				if (v.Background is ColorDrawable cd) p.Add("bg=" + cd.Color);
				else if (v.Background != null && v.Background.Name.StartsWith("@drawable/")) p.Add("bg=" + v.Background.Name);
				if (v.Background?.Filter != null) p.Add("tint=" + v.Background.Filter + " " + v.Background.FilterMode);
				if (v.IsFocused) p.Add("focused");
				if (v is ListView l) p.Add("items: " + string.Join(" | ", Items(l)));
				o.Add(indent + string.Join(" ", p));
				indent += "  ";
			}
			foreach (View c in Shown(v)) Print(c, indent, o);
		}

		public void Dispose()
		{
			_ui.Stop();
			if (Current == this) Current = null;
		}
	}
}
