// Stand-in for Android's android.location.Location (Mono.Android binding): a provider and coordinates.
namespace Android.Locations
{
	public class Location
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; private set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}
