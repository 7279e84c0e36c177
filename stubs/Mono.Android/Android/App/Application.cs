// Stand-in for Android's android.app.Application: its static Context is the device's application context.
namespace Android.App
{
	public class Application
	{
		public static Android.Content.Context Context { get { return StandIn.Host.AppContext; } }
	}
}
