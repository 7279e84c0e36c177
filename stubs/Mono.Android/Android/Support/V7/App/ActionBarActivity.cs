// Stand-in for the Android support library's android.support.v7.app.ActionBarActivity
// (Xamarin.Android.Support.v7.AppCompat binding): an Activity.
namespace Android.Support.V7.App
{
	public class ActionBarActivity : Android.App.Activity
	{
	}
}
