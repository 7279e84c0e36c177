// Stand-in for Android's own resources, android.R (Mono.Android binding Android.Resource): the ids
// of the platform layouts the code names.
namespace Android
{
	public sealed class Resource
	{
		public static class Layout
		{
			public const int SimpleListItem1 = 0x01090003;
		}
	}
}
