// Stand-in for Android's android.net.ConnectivityManager: the active network follows the device's network switch.
namespace Android.Net
{
	public class ConnectivityManager
	{
		public NetworkInfo ActiveNetworkInfo { get { return StandIn.Host.NetworkOn ? new NetworkInfo (true) : null; } }
	}
}
