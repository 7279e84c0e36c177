/*
 * Small helpers for enum parsing, Unix-epoch times and wrapping Java strings.
 */
using System;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// This is not an extension method, so call it as EnumExtensions.EnumParse&lt;T&gt;(s,
        /// true).
        /// </summary>
        public static T EnumParse<T>(string s, bool ignoreCase)
        {
            return (T)Enum.Parse (typeof(T), s, ignoreCase);
        }
    }

    public static class DateTimeExtensions
    {
        static readonly DateTime EPOCH = new DateTime (1970,1,1,0,0,0,DateTimeKind.Utc);

        public static DateTime FromEpoch (this long ms)
        {
            // ms counts milliseconds since the Unix epoch in UTC, e.g. 86400000 is one day later.
            // The result is then converted to local time.
            return EPOCH.AddMilliseconds (ms).ToLocalTime();
        }
    }

    public static class StringExtensions
    {
        public static Java.Lang.String ToJavaString (this string me)
        {
            return new Java.Lang.String (me);
        }
    }
}
