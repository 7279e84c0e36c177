/*
 * Reports an app event to an event server by posting form fields through
 * Download.FromInternetToString and reading back an integer.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace SYVERIO.Util.IO
{
    public sealed class EventLogger
    {
        public enum AppId
        {
            Derfwood = 1,
            Zees = 2
        }
                
        /// <summary>
        /// Read once when the type initializes. The host comes from the SYVERIO_EVENT_SERVER
        /// environment variable or a fixed default, and the path is appended to it.
        /// </summary>
        static readonly string EV_URL = (System.Environment.GetEnvironmentVariable ("SYVERIO_EVENT_SERVER") ?? "http://push.eventhost.example") + "/c/ev/l.php";

        private EventLogger()
        {

        }

        public static Guid CreateID ()
        {
            return Guid.NewGuid ();
        }

        public static async Task<int> LogEvent (Context context, Guid guid, int refid, AppId appId, int eventId, int extra)
        {
            var parameters = string.Format ("guid={0}&appid={1}&eventid={2}", guid.ToString (), (int)appId, eventId);
            // refid is sent only when positive, and extra only when 0 or more; for example, refid
            // 0 and extra 0 add just "&extra=0".
            if (refid > 0)
                parameters += "&refid=" + refid;
            if (extra > -1)
                parameters += "&extra=" + extra;
            
            Log.Log.Debug (EV_URL);
            Log.Log.Debug (parameters);

            string result = await Download.FromInternetToString (context, EV_URL, parameters, "POST");

            try {
                // A null or non-numeric reply yields -1. A WebException raised during the download
                // is not caught here.
                return Int32.Parse (result);
            } catch { }

            return -1;
        }
    }
}
