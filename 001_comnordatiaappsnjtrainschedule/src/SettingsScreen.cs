/*
 * Lets the user change two result settings: OnCreate fills a checkbox and a text field from
 * Common's current values, and the Save button writes them back, persists them with
 * Common.SavePreferences and closes the screen.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;

namespace com.nordatia.apps.njtrainschedule
{
	/// <summary>
	/// Displays the Settings Screen
	/// </summary>
	[Activity (Label = "NJ Train Schedule | Settings", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/NJTrainTheme")]
	public class SettingsScreen : ActionBarActivity
	{
		#region Activity Code
		private CheckBox _trainNumber;
		private EditText _fontSize;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.SettingsScreen);

			_trainNumber = FindViewById<CheckBox>(Resource.Id.settings_train_number);
			_trainNumber.Checked = Common.DisplayTrainNumber;
			_fontSize = FindViewById<EditText>(Resource.Id.settings_font_size);
			_fontSize.Text = Common.ResultsFontSize.ToString();
			FindViewById<Button>(Resource.Id.settings_save).Click += HandleSaveClick;
		}
		#endregion

		#region Control Event handlers
		void HandleSaveClick(object sender, EventArgs e)
		{
			int fontSize;
			Common.DisplayTrainNumber = _trainNumber.Checked;
			// Text that is not a whole number, such as an empty field or "12.5", leaves the stored
			// font size unchanged, while the checkbox value is still saved.
			if (int.TryParse(_fontSize.Text, out fontSize))
			{
				Common.ResultsFontSize = fontSize;
			}
			// Saving comes before Finish, so both values are stored even though the screen closes
			// right after.
			Common.SavePreferences();
			Finish();
		}
		#endregion
	}
}
