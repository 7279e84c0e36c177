// Stand-in for Xamarin.Mobile's Xamarin.Geolocation (Geolocator, Position, PositionErrorEventArgs,
// GeolocationException): positions come from the device's GPS state (StandIn.Gps), set by the
// gps command: a fix, location off, or no fix (a faulted task).
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Geolocation
{
	public enum GeolocationError { PositionUnavailable, Unauthorized }

	public class GeolocationException : Exception
	{
		public GeolocationException(GeolocationError error) : base("A geolocation error occured: " + error) { Error = error; }
		public GeolocationError Error { get; private set; }
	}

	public class PositionErrorEventArgs : EventArgs
	{
		public PositionErrorEventArgs(GeolocationError error) { Error = error; }
		public GeolocationError Error { get; private set; }
	}

	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class Geolocator
	{
		public Geolocator(Context context) { }

		public double DesiredAccuracy { get; set; }
		public bool IsGeolocationAvailable { get { return true; } }
		public bool IsGeolocationEnabled { get { return StandIn.Gps.State != StandIn.GpsState.Off; } }

		public event EventHandler<PositionErrorEventArgs> PositionError;

		/// <summary>
		/// The timeout is ignored and the answer comes at once from StandIn.Gps, where
		/// Xamarin.Mobile waits up to timeout for a fix; PositionError is never raised here.
		/// </summary>
		public Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken)
		{
			if (cancelToken.IsCancellationRequested) return Task.FromCanceled<Position>(cancelToken);
			lock (typeof(StandIn.Gps)) {
				if (StandIn.Gps.State != StandIn.GpsState.Fix)
					return Task.FromException<Position>(new GeolocationException(GeolocationError.PositionUnavailable));
				return Task.FromResult(new Position { Latitude = StandIn.Gps.Latitude, Longitude = StandIn.Gps.Longitude });
			}
		}
	}
}
