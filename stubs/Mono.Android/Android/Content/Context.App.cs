// Stand-in for Android's android.content.Context (Mono.Android binding), its app side: starting
// activities and reading the app's resources through the device (StandIn).
using System;
using Android.Content.Res;

namespace Android.Content
{
	public partial class Context
	{
		public virtual void StartActivity(Type type) { StandIn.Phone.Current.StartActivity(type); }
		public virtual void StartActivity(Intent intent) { StandIn.Phone.Current.StartActivity(intent); }

		public Resources Resources { get { return new Resources(); } }
		public string GetString(int resId) { return StandIn.Res.GetString(resId); }

		public virtual Context ApplicationContext { get { return StandIn.Host.AppContext; } }
		public virtual Context BaseContext { get { return this; } }
	}
}
