// Stand-in for Android's android.net.NetworkInfo: whether the network is connected.
namespace Android.Net
{
	public class NetworkInfo
	{
		internal NetworkInfo (bool connected) { IsConnected = connected; }

		public bool IsConnected { get; private set; }
	}
}
