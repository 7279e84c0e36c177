// Stand-in for Android's android.util.AttributeSet and TypedValue units (Mono.Android binding): the
// attributes of an inflated layout element and the units of a text size.
namespace Android.Util
{
	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceURI, string name);
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }
}
