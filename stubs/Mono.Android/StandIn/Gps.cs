// Device side (StandIn): the phone's GPS state, set by the gps command and read by the
// Xamarin.Geolocation stand-in.
namespace StandIn
{
	public enum GpsState { None, Off, Fix }

	public static class Gps
	{
		public static GpsState State { get; set; }
		public static double Latitude { get; set; }
		public static double Longitude { get; set; }

		public static void SetFix(double latitude, double longitude)
		{
			lock (typeof(Gps)) { Latitude = latitude; Longitude = longitude; State = GpsState.Fix; }
		}
	}
}
