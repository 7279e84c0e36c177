/*
 * Fetches remote content either into a file under the app's folder on external storage or into a
 * string. FromInternetToSDCard checks the storage state and builds the path from GetRootDir plus
 * an optional dir and the file name. It then streams an HTTP GET into a .part file and renames
 * that file when the copy is done. The FromInternetToString overloads funnel into the
 * four-argument form, which first checks for an active connected network. It then sends the
 * request with an optional form-encoded body and returns the trimmed response text or null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.OS;

using SYVERIO.Util.Log;
using Java.Net;

namespace SYVERIO.Util.IO
{
	public sealed class Download
	{
		private Download ()
		{

		}

		public static bool SDCardWriteAvailable
		{
			// "mounted" is the only state that allows writing; "mounted_ro" is also accepted for
			// reading below.
			get { return Android.OS.Environment.ExternalStorageState.Equals ("mounted"); }
		}

		public static bool SDCardReadAvailable
		{
			get { return new string[] { "mounted", "mounted_ro" }.Contains (Android.OS.Environment.ExternalStorageState); }
		}

		public static bool FileExists (string filename)
		{
			return File.Exists (filename);
		}

		/// <summary>
		/// The download is copied in chunks of this many bytes.
		/// </summary>
		private static readonly int BUFFER_LEN = 1024;
		/// <summary>
		/// Placed between the external storage path and the package name in GetRootDir.
		/// </summary>
		private static readonly string ROOT_DIR = "/Android/data/";

		public static string FromInternetToSDCard (Context context, string url, string dir, string fname)
		{
			return FromInternetToSDCard (context, url, dir, fname, false);
		}

		/// <summary>
		/// Returns the full path of the file. With overwrite false, an existing file is returned as
		/// is, without contacting the server. Throws IOException when storage is not writable.
		/// </summary>
		public static string FromInternetToSDCard (Context context, string url, string dir, string fname, bool overwrite)
		{
			if (!SDCardWriteAvailable)
				throw new IOException (string.Format ("Unable to write to SD Card ({0})", Android.OS.Environment.ExternalStorageState));

			string rootDir = GetRootDir (context);

			// Indexing the last char means rootDir and a non-null dir must be non-empty. A missing
			// trailing slash is added, so dir "img" and fname "a.png" give <root>/img/a.png.
			if ((rootDir.ToCharArray ())[rootDir.Length - 1] != '/')
				rootDir += "/";

			string fullPath = null;
			if (dir == null)
				fullPath = rootDir + fname;
			else
			{
				if ((dir.ToCharArray ())[dir.Length - 1] != '/')
					dir += "/";
				fullPath = rootDir + dir + fname;
			}

			if (FileExists (fullPath))
			{
				if (overwrite == false)
				{
					Log.Log.Debug ("File {0} exists, skipping", fullPath);
					return fullPath;
				}
				else
				{
					try {
						File.Delete (fullPath);
					} catch (Exception ex) {
						Log.Log.Error ("Unable to delete existing file " + fullPath + ", skipping download", ex);
					}
				} 
			}		

			Log.Log.Info ("Going to write {0} from {1}", fullPath, url);
			using (var httpCon = new URL (url).OpenConnection () as HttpURLConnection)
			{
				httpCon.RequestMethod = "GET";
				httpCon.DoInput = true;
				httpCon.Connect ();

				// CreateDirectory builds every missing level of the path, so dir may be nested.
				if (!Directory.Exists (Path.GetDirectoryName (fullPath)))
				{
					Log.Log.Verbose ("Creating Directory {0}", Path.GetDirectoryName (fullPath));
					Directory.CreateDirectory (Path.GetDirectoryName (fullPath));
				}

				byte[] buffer = new byte[BUFFER_LEN];
				int len1 = 0;

				using (var _is = httpCon.InputStream)
					using (var newFileFos = new Java.IO.FileOutputStream (fullPath + ".part"))
				{
					// Read returns the count actually filled, so only len1 bytes of each chunk are
					// written. A count of zero or less ends the copy.
					while ((len1 = _is.Read (buffer, 0, BUFFER_LEN)) > 0)
					{
						newFileFos.Write (buffer, 0, len1);
					}
					newFileFos.Flush ();
					newFileFos.Close ();
				}
				// Only a complete download takes the file's name.
				File.Move (fullPath + ".part", fullPath, true);
			}

			return fullPath;
		}

		public static async Task<string> FromInternetToString (Context context, string url)
		{
			return await FromInternetToString (context, url, "GET");
		}

		public static async Task<string> FromInternetToString (Context context, string url, string requestMethod)
		{
			return await Download.FromInternetToString (context, url, null, requestMethod);
		}

		/// <summary>
		/// Returns true only when a connectivity service exists and its active network reports
		/// connected. Any exception is logged and counted as offline.
		/// </summary>
		public static bool IsInternetAvailable (Context context)
		{
			try
			{
				ConnectivityManager connectivityManager
					= context.GetSystemService (Context.ConnectivityService) as ConnectivityManager;

				if (connectivityManager == null ||
				    connectivityManager.ActiveNetworkInfo == null)
					return false;
				else
					return connectivityManager.ActiveNetworkInfo.IsConnected;
			}
			catch (Exception ex) {
				Log.Log.Error ("Unable to determine network connectivity", ex);
			}

			return false;
		}

		public static bool InternetAvailable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns null without sending anything when connectivity cannot be determined or no
		/// network is connected. A non-200 status also gives null. A WebException from the response
		/// is logged and rethrown to the caller.
		/// </summary>
		public static async Task<string> FromInternetToString (Context context, string url, string parameters, string requestMethod)
		{
			Log.Log.Verbose ("FromInternetToString {0} {1} {2}", requestMethod, url, parameters);
			try {
				ConnectivityManager connectivityManager
				                            = context.GetSystemService (Context.ConnectivityService) as ConnectivityManager;
				Log.Log.Verbose ("    Received Connectivity Manager");
				if (connectivityManager == null)
				{
					Log.Log.Error ("Unable to obtain Connectivity Service from Dalvik");
					return null;
				}
				var activeNetInfo = connectivityManager.ActiveNetworkInfo;
				if (activeNetInfo == null || !activeNetInfo.IsConnected)
				{
					Log.Log.Verbose ("Ending FromInternetToString");
					return null;
				}
			} catch (Exception ex) {
				Log.Log.Error ("Unable to determine network connectivity", ex);
				Log.Log.Verbose ("Ending FromInternetToString");
				return null;
			}
                
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create (url);
			Log.Log.Verbose ("    Created WebRequest");

			httpWebRequest.Proxy = null;
			httpWebRequest.KeepAlive = true;
			httpWebRequest.UserAgent = "rD-Android";
			httpWebRequest.ContentType = "application/x-www-form-urlencoded";
			httpWebRequest.Method = requestMethod;

			// A non-null parameters string is sent as the UTF-8 request body, with ContentLength
			// set to its byte count; for example, "a=1&b=2" is 7 bytes.
			if (parameters != null)
			{
				var bytes = System.Text.Encoding.UTF8.GetBytes (parameters);
				httpWebRequest.ContentLength = bytes.Length;
				using (var writeStrm = await httpWebRequest.GetRequestStreamAsync ())
				{
					writeStrm.Write (bytes, 0, bytes.Length);
					writeStrm.Flush ();
				}
			}

			try {
				Log.Log.Verbose ("    Getting Response");
				using(HttpWebResponse response = await httpWebRequest.GetResponseAsync() as HttpWebResponse)
				{
					Log.Log.Verbose ("    Got Web Response");
					if (response == null)
					{
						Log.Log.Error ("Authentication Failed. No Response Received.");
					}

					if (response.StatusCode != HttpStatusCode.OK)
					{
						Log.Log.Error ("Error fetching HTTP RESPONSE: " + response.StatusCode + ": " + response.StatusDescription);
						return null;
					}

					string html = null;
					Log.Log.Verbose ("    Getting Response Stream");
					using (StreamReader rdr = new StreamReader (response.GetResponseStream ()))
					{
						Log.Log.Verbose ("        Reading Response Stream");
						// Leading and trailing whitespace is removed from the body before it is
						// returned.
						html = rdr.ReadToEnd ().Trim ();
						Log.Log.Verbose ("        Finished Reading Response Stream");
					}
					Log.Log.Verbose ("    Finished with Response Stream");

					response.Close ();

					return html;
				}
			} catch (WebException ex) {
				Log.Log.Error ("Unable to get a web response", ex);
				throw ex;
			}
		}

		public static string GetRootDir (Context context)
		{
			// For example, external path /storage/x and package p give /storage/x/Android/data/p,
			// with no trailing slash.
			return string.Format ("{0}{1}{2}", Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, ROOT_DIR, context.PackageName);
		}
	}
}
