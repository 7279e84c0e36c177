/*
 * Shows the about screen and connects its close button, e-mail address and two social icons to
 * click handlers. Each handler either finishes the activity or builds its own intent and hands
 * control to another app, so the handlers share no state. The layout has to be set before the
 * handlers can be attached.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Net;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Graphics;


using Android.Database;
using Android.Database.Sqlite;
using Android.Util;
using Android.Runtime;

using Android.Locations;

namespace com.nordatia.apps.njtrainschedule
{
	/// <summary>
	/// Displays the About Screen
	/// </summary>
	[Activity (Label = "NJ Train Schedule | About", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/NJTrainTheme")]			
	public class AboutScreen : ActionBarActivity
	{
		#region Activity Code

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// The layout must be set before the FindViewById calls below, because they look up
			// views inside it.
			SetContentView (Resource.Layout.AboutScreen);
			
			////////////////
			// Attach events
			////////////////
			
			FindViewById<Button>(Resource.Id.CloseButton).Click += HandleCloseClick;
			FindViewById<TextView>(Resource.Id.EmailAddress).Click += HandleEmailClick;
			FindViewById<ImageView>(Resource.Id.Facebook).Click += HandleFacebookClick;
			FindViewById<ImageView>(Resource.Id.Twitter).Click += HandleTwitterClick;
		}
		#endregion

		#region Control Event handlers
		void HandleCloseClick(object sender, EventArgs e)
		{
			Finish();
		}
		void HandleEmailClick(object sender, EventArgs e)
		{
			// ActionSend with a text/plain type lets any app that sends text handle this intent,
			// and the chooser lets the user pick which one.
			Intent email = new Intent(Intent.ActionSend);
			email.SetType("text/plain");
			email.PutExtra(Intent.ExtraEmail, new string[]{"contact@trainapp.example"});
			email.PutExtra(Intent.ExtraSubject, "NJ Train Schedule Feedback");
			StartActivity(Intent.CreateChooser(email, "Send Email"));			
		}
		void HandleFacebookClick(object sender, EventArgs e)
		{
			Intent intent = null;
			
			try
			{
				// GetPackageInfo throws when the Facebook app package is not installed, so the
				// catch falls back to the web page. The returned info is never read.
				PackageInfo info = ApplicationContext.PackageManager.GetPackageInfo("com.facebook.katana", 0);
				
				intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("fb://page/100000000000000"));
			}
			catch
			{
				intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://www.facebook.com/exampletrainapp"));
			}
			// Both branches assign intent, so StartActivity always receives a view intent with a
			// URI.
			StartActivity(intent);	
		}
		void HandleTwitterClick(object sender, EventArgs e)
		{
			// The web link opens in whichever installed app handles it.
			Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.twitter.com/exampletrainapp"));
			StartActivity(intent);	
		}
		#endregion

	}
}
