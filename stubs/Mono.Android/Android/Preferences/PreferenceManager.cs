// Stand-in for Android's android.preference namespace: the code only imports it.
namespace Android.Preferences
{
	public class PreferenceManager
	{
	}
}
