// Stand-in for Android's android.app.DatePickerDialog and TimePickerDialog (Mono.Android binding):
// hold a date (0-based month, as on Android) or a time; the device's date/time commands set it,
// raise DateSet/TimeSet and close the dialog.
using System;
using Android.Content;

namespace Android.App
{
	public class DatePickerDialog : AlertDialog
	{
		internal int Year, Month, Day;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			DateSet += callBack;
			UpdateDate(year, monthOfYear, dayOfMonth);
		}

		public event EventHandler<DateSetEventArgs> DateSet;

		void UpdateDate(int year, int monthOfYear, int dayOfMonth) { Year = year; Month = monthOfYear; Day = dayOfMonth; }

		internal void Set(int year, int monthOfYear, int dayOfMonth)
		{
			UpdateDate(year, monthOfYear, dayOfMonth);
			if (DateSet != null) DateSet(this, new DateSetEventArgs(year, monthOfYear, dayOfMonth));
			Dismiss();
		}

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
			public int Year { get; private set; }
			public int MonthOfYear { get; private set; }
			public int DayOfMonth { get; private set; }
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		internal int Hour, Minute;

		/// <summary>
		/// is24HourView is ignored here; on Android it chooses between a 24-hour and an AM/PM
		/// clock.
		/// </summary>
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			TimeSet += callBack;
			UpdateTime(hourOfDay, minute);
		}

		public event EventHandler<TimeSetEventArgs> TimeSet;

		void UpdateTime(int hourOfDay, int minuteOfHour) { Hour = hourOfDay; Minute = minuteOfHour; }

		internal void Set(int hourOfDay, int minute)
		{
			UpdateTime(hourOfDay, minute);
			if (TimeSet != null) TimeSet(this, new TimeSetEventArgs(hourOfDay, minute));
			Dismiss();
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
			public int HourOfDay { get; private set; }
			public int Minute { get; private set; }
		}
	}
}
