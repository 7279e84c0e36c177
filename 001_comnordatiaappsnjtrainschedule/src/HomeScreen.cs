/*
 * Start screen that registers itself with Common as both the main and the current activity, loads
 * the saved preferences, starts the database check and wires four buttons to their screens. The
 * trip planner and alerts buttons need a network connection; the settings and about buttons open
 * their screens directly.
 */
using System;
using System.Threading;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Content.PM;

using SYVERIO.Util.IO;
using SYVERIO.Util.UI;

namespace com.nordatia.apps.njtrainschedule
{
	[Activity(Label = "NJ Train Schedule", MainLauncher = true, Theme = "@style/NJTrainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class HomeScreen : ActionBarActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Both context properties must be set before LoadPreferences and InitializeDB run,
			// because those calls read them.
			Common.MainContext = this;

			Common.Context = this;
			
			Common.LoadPreferences();

			Common.InitializeDB();

			SetContentView(Resource.Layout.Home);

			var tripPlannerButton = FindViewById<Button>(Resource.Id.TripPlannerBtn);
			tripPlannerButton.Click += HandleTripPlannerClick;

			var alertsButton = FindViewById<Button>(Resource.Id.AlertsBtn);
			alertsButton.Click += HandleAlertsClick;

			var settingsButton = FindViewById<Button>(Resource.Id.SettingsBtn);
			settingsButton.Click += HandleSettingsClick;

			var aboutButton = FindViewById<Button>(Resource.Id.AboutBtn);
			aboutButton.Click += HandleAboutClick;

			// Text colors don't seem to function for some reason on Android < Honeycomb
			if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
			{
				tripPlannerButton.SetTextColor(Color.Black);
				alertsButton.SetTextColor(Color.Black);
				settingsButton.SetTextColor(Color.Black);
				aboutButton.SetTextColor(Color.Black);
			}
		}

		private void HandleTripPlannerClick(object sender, EventArgs e)
		{
			if (!Download.IsInternetAvailable(this))
			{
				// With no cached stops while offline, a pool thread checks connectivity every 250
				// ms and runs InitializeDB once the network returns; the error dialog appears
				// either way.
				if ((Common.Stops == null) || (Common.Stops.Count() == 0))
				{
					ThreadPool.QueueUserWorkItem(_ => 
					{
						while (!Download.IsInternetAvailable(this)) 
						{ 
							Thread.Sleep(250); 
						}

						Common.InitializeDB();

						return;
					});
				}

				var ad = new SYVERIO.Util.UI.AlertDialog(this, "Error", "Network connection is not available. Please try again when network becomes available.", "Close");
				ad.Show();

				return;
			}

			// InitializeDB returns at its first await, so this tap opens MainScreen only if an
			// earlier initialization has already finished; otherwise the user must tap again.
			if ((Common.Stops == null) || (Common.Stops.Count() == 0))
			{
				Common.InitializeDB();
			}

			if (Common.DatabaseInitialized) StartActivity(typeof(MainScreen));
		}

		private void HandleAlertsClick(object sender, EventArgs e)
		{
			if (Download.IsInternetAvailable(this))
			{
				StartActivity(typeof(Alerts));
			}
			else
			{
				var ad = new SYVERIO.Util.UI.AlertDialog(this, "Error", "Network connection is not available. Please try again when network becomes available.", "Close");
				ad.Show();
			}
		}

		private void HandleSettingsClick(object sender, EventArgs e)
		{
			StartActivity(typeof(SettingsScreen));
		}

		private void HandleAboutClick(object sender, EventArgs e)
		{
			StartActivity(typeof(AboutScreen));
		}
	}
}
