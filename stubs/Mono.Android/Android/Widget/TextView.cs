// Stand-in for Android's android.widget.TextView, Button, EditText, CompoundButton, CheckBox and
// ImageView (Mono.Android binding): text, size, colour and checked state that the device prints.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		string _text = "";
		float _size = 14;
		internal bool SizeSet;
		internal ComplexUnitType SizeUnit = ComplexUnitType.Sp;
		internal Color? TextColor;

		public TextView(Context context) : base(context) { }

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			string t = attrs?.GetAttributeValue(StandIn.Res.AndroidNs, "text");
			if (t != null) _text = StandIn.Res.Text(t);
		}

		public string Text { get { return _text; } set { _text = value ?? ""; } }

		/// <summary>
		/// This reads back the number last set, in its own unit, whereas Android's TextSize getter
		/// returns the size converted to pixels.
		/// </summary>
		public float TextSize { get { return _size; } set { SetTextSize(ComplexUnitType.Sp, value); } }

		public void SetTextSize(ComplexUnitType unit, float size) { _size = size; SizeUnit = unit; SizeSet = true; }

		public void SetTextColor(Color color) { TextColor = color; }

		/// <summary>
		/// This defaults to NoGravity here, whereas an Android TextView starts at Top | Start.
		/// </summary>
		public GravityFlags Gravity { get; set; }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Background = new Drawable("@android:drawable/btn_default"); }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Background = new Drawable("@android:drawable/btn_default"); }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CompoundButton : Button
	{
		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Checked = attrs?.GetAttributeValue(StandIn.Res.AndroidNs, "checked") == "true";
		}

		public bool Checked { get; set; }

		public void Toggle() { Checked = !Checked; }

		internal override bool PerformClick() { Toggle(); return base.PerformClick(); }
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
