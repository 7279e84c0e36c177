// Stand-in for Android's android.os.Bundle (Mono.Android binding): the saved state passed to
// OnCreate; the device starts activities fresh, so it passes null.
namespace Android.OS
{
	public class Bundle
	{
	}
}
