/*
 * Sets up push notifications for the app on the device. It registers with GCMRegistrar, remembers
 * the device token in shared preferences and reports that token to the game server through
 * RDClient.CurrentClient. It also builds the registration query string from device details and
 * turns an incoming notification dictionary into PushData. Context must be set before any method
 * that reaches the registrar or the preferences.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Net;
using System.Text;
using Android.Content;
using SYVERIO.Util.IO;
using SYVERIO.Util.Net;

using SYVERIO.Util.Log;
using GCMSharp.Client;
using Android.Preferences;

namespace SYVERIO.Util
{
	public class PushHelper  {
		
		/// <summary>
		/// This is the preference key under which the last registered token is stored.
		/// </summary>
		static readonly string DEVICE_TOKEN_KEY="deviceToken";

		static readonly string APS_ROOT_KEY = "aps";
		static readonly string APS_ALERT_KEY = "alert";
		static readonly string APS_SOUND_KEY = "sound";
		static readonly string APS_BADGE_KEY = "badge";

		static readonly string PUSH_PROTOCOL = "http";
		static readonly string PUSH_HOST = "push.service.example";

		static readonly string APPLE_PUSH_BASE_URL = "c/rd/pusher/apns.php";
		static readonly string ANDROID_PUSH_BASE_URL = "";
		static readonly string WINDOWS_PHONE_PUSH_BASE_URL = "";

		PushHelper ()
		{
		}

		public static Context Context {
			get;
			set;
		}

		// Registration/Device Management
		public static void Subscribe(string senderId)
		{
			Log.Log.Verbose ("Subscribing for Push Notifications");
			GCMRegistrar.CheckDevice (Context);
			GCMRegistrar.CheckManifest (Context);
			string regId = GCMRegistrar.GetRegistrationId (Context);
			// Registration is requested only when no registration id is stored; otherwise the
			// existing id is just logged.
			if (regId == null || regId == "") {
				GCMRegistrar.Register (Context, senderId);
			} else {
				// Already Registered
				Log.Log.Verbose ("Already Registered for GCM with registration id {0}",regId);
			}
		}

		public static void Unsubscribe()
		{
			GCMRegistrar.UnRegister (Context);
		}

		public static void RegisterDevice()
		{
			RegisterDevice(null);
		}

		public static void RegisterDevice(String deviceToken)
		{
			string savedDeviceToken = SavedDeviceToken;
			// The effective token is the argument, or the saved one when the argument is null.
			if((deviceToken ?? savedDeviceToken) == null)
			{
				Log.Log.Error ("No Device Token specified. Ignoring call to register device.");
				return;
			}

			// Registration is skipped only when a saved token exists and equals the argument. A
			// call with a null token while a token is saved therefore resends the saved one.
			if (string.IsNullOrEmpty (savedDeviceToken) || savedDeviceToken != deviceToken) 
			{
				Log.Log.Verbose("Registering device for push notification with deviceToken {0}", deviceToken);
				String baseUrl, parameters;
				// Only the parameters go to the server, through the CDEVREG command; the base URL
				// is built just for the log line.
				CreatePushUrl(deviceToken ?? savedDeviceToken, out baseUrl, out parameters);
				Log.Log.Verbose("Device Register URL {0}{1}", baseUrl, parameters);

				try {
					RDClient.CurrentClient.RegisterDevice(parameters);
					// The token is saved only after the call returns without throwing, so a later
					// call with the same token is skipped.
					SavedDeviceToken = deviceToken ?? savedDeviceToken;
				} catch (Exception ex){
					// Any failure here unsubscribes from the registrar, including Send throwing
					// when no connection can be made.
					Log.Log.Error ("Error registering for Push Notifications",ex);
					Unsubscribe();
				}

			} else {
				Log.Log.Verbose("Device already registered for push notification.");
			}
		}//RegisterDevice
		
		public static void UnregisterDevice(String deviceToken)
		{
			// Errors are swallowed, so unregistering never throws to the caller.
			try {
                RDClient.CurrentClient.UnregisterDevice(deviceToken);
			} catch {
			}
		}

		static String SavedDeviceToken {
			get {
				// The preferences file is private, and Commit in the setter writes synchronously,
				// so the token is stored before the setter returns.
				ISharedPreferences pref = Context.GetSharedPreferences("SharedPreferences", FileCreationMode.Private);
				return pref.GetString(DEVICE_TOKEN_KEY, null);
			}
			set {
				ISharedPreferences pref = Context.GetSharedPreferences("SharedPreferences", FileCreationMode.Private);
				ISharedPreferencesEditor edit = pref.Edit();
				edit.PutString(DEVICE_TOKEN_KEY, value);
				edit.Commit ();
			}
		}

		public static PushData ProcessNotification (Dictionary<String, object> userInfo)
		{
			Log.Log.Verbose ("Received Remote Notification");
			
			var pushData = new PushData ();
			// Look for the aps key
			foreach (var key in userInfo.Keys) {
				// The APS_ROOT_KEY entry must be a Dictionary<String, object>. Its alert, sound
				// and badge values are copied into PushData when present.
				if (key.Equals (APS_ROOT_KEY)) {
					var aps = userInfo [APS_ROOT_KEY] as Dictionary<String, object>;
					if (aps.ContainsKey (APS_ALERT_KEY)) {
						pushData.Alert = aps[APS_ALERT_KEY].ToString();
						Log.Log.Verbose ("PUSH Alert: {0}", pushData.Alert);
					}
					if (aps.ContainsKey (APS_SOUND_KEY)) {
						pushData.Sound = aps[APS_SOUND_KEY].ToString();
						Log.Log.Verbose ("PUSH Sound: {0}", pushData.Sound);
					}
					if (aps.ContainsKey (APS_BADGE_KEY)) {
						String badge = aps[APS_BADGE_KEY].ToString ();
						int iBadge = -1;
						// A badge that is not an integer is ignored: "3" sets Badge to 3, while
						// "many" leaves it unchanged.
						if (int.TryParse (badge, out iBadge)) {
							pushData.Badge = iBadge;
							Log.Log.Verbose ("PUSH Badge: {0}", pushData.Badge);
						}
					}
				} else {
					// Every other top-level key is copied unchanged into CustomData under its
					// string form.
					pushData.CustomData [key.ToString()] = userInfo [key];
					Log.Log.Verbose ("Custom PUSH {0}: {1}", key, pushData.CustomData [key.ToString()]);
				}
			}
			
			return pushData;
		}//ProcessNotification
		
		public static string PushProtocol
		{
			get { return PUSH_PROTOCOL; }
		}
		
		public static string PushHost
		{
			get { return PUSH_HOST; }
		}
		
		public static string PushBaseUrl
		{
			get {
				// The platform checks run in order, so the first matching flag decides, and no
				// match gives null.
				if (DeviceDetails.IsiOS) return APPLE_PUSH_BASE_URL;
				if (DeviceDetails.IsAndroid) return ANDROID_PUSH_BASE_URL;
				if (DeviceDetails.IsWindowsPhone) return WINDOWS_PHONE_PUSH_BASE_URL;
				return null;
			}
		}
		
		public static bool PushAlert
		{
			get { return true; }
		}
		
		public static bool PushBadge
		{
			get { return true; }
		}
		
		public static bool PushSound
		{
			get { return false; }
		}
		
		public static void CreatePushUrl(string deviceToken, out string baseUrl, out string parameters)
		{
			baseUrl = String.Format("{0}://{1}/{2}", PushProtocol, PUSH_HOST, PushBaseUrl);
			
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("task={0}&devicetype={1}", "register", (int)DeviceDetails.DeviceType);
			
			// On iOS, angle brackets and spaces are removed from the token before encoding, so
			// "<ab cd>" becomes "abcd".
			if(DeviceDetails.IsiOS)
				deviceToken = deviceToken.Replace("<","").Replace(">","").Replace(" ","");
			
			sb.AppendFormat("&appname={0}", WebUtility.UrlEncode(DeviceDetails.ApplicationName));
			sb.AppendFormat("&appversion={0}", WebUtility.UrlEncode(DeviceDetails.ApplicationVersion));
			sb.AppendFormat("&deviceuid={0}", WebUtility.UrlEncode(DeviceDetails.DeviceId));
			sb.AppendFormat("&devicetoken={0}", WebUtility.UrlEncode(deviceToken));
			sb.AppendFormat("&devicename={0}", WebUtility.UrlEncode(DeviceDetails.DeviceName));
			sb.AppendFormat("&devicemodel={0}", WebUtility.UrlEncode(DeviceDetails.DeviceModel));
			
			sb.AppendFormat("&deviceversion={0}", WebUtility.UrlEncode(DeviceDetails.DeviceVersion));
			// With the current constants, this adds pushbadge=enabled, pushalert=enabled and
			// pushsound=disabled.
			sb.AppendFormat("&pushbadge={0}", PushBadge ? "enabled" : "disabled");
			sb.AppendFormat("&pushalert={0}", PushAlert ? "enabled" : "disabled");
			sb.AppendFormat("&pushsound={0}", PushSound ? "enabled" : "disabled");			
			
			parameters = sb.ToString();
		}//CreatePushUrl
	}
}
