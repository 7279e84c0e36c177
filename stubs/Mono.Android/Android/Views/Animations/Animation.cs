// Stand-in for Android's android.view.animation classes (Mono.Android binding): Animation,
// TranslateAnimation and AccelerateInterpolator hold their settings; the device draws nothing, so
// a view switch shows at once.
namespace Android.Views.Animations
{
	public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

	public interface IInterpolator { }

	public class AccelerateInterpolator : IInterpolator { }

	public abstract class Animation
	{
		public long Duration { get; set; }
		public IInterpolator Interpolator { get; set; }
	}

	public class TranslateAnimation : Animation
	{
		internal float[] Values;
		internal Dimension[] Types;

		public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue,
			Dimension fromYType, float fromYValue, Dimension toYType, float toYValue)
		{
			Types = new[] { fromXType, toXType, fromYType, toYType };
			Values = new[] { fromXValue, toXValue, fromYValue, toYValue };
		}
	}
}
