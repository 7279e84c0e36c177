// Stand-in for the Android support library's android.support.v4.widget and .view namespaces
// (Xamarin.Android.Support.v4 binding): the code imports them but uses none of their types, so each
// holds one empty class to exist.
namespace Android.Support.V4.Widget
{
	internal static class Placeholder { }
}

namespace Android.Support.V4.View
{
	internal static class Placeholder { }
}
